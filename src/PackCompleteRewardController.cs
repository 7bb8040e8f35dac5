/*
 * Picks one pack-complete reward from static data, shows its text, animates a token into place and
 * then grants the reward. LoadRewardData must store the container before Initialise runs.
 * Initialise picks the highest-scoring eligible reward and resets the token, and DoRewardAnimation
 * later moves the token and calls AwardReward only when a reward was picked. A reward's score is
 * the sum of its point conditions whose eligibility conditions all hold.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalviZo;

public class PackCompleteRewardController : MonoBehaviour {

	[ SerializeField ] private Transform m_moveTransform;
	[ SerializeField ] private Transform m_initialPosition;
	[ SerializeField ] private Transform m_targetPosition;
	[ SerializeField ] private tk2dTextMesh m_rewardTextMesh;
	[ SerializeField ] private float m_startDelay;
	[ SerializeField ] private float m_endDelay;
	[ SerializeField ] private float m_animateTime;
	[ SerializeField ] private AnimationCurve m_animationCurve;

	private PackCompletePointBasedReward m_currentReward;
	/// <summary>
	/// Shared by all instances and set only through LoadRewardData; Initialise dereferences it.
	/// </summary>
	private static PackCompletePointBasedContainer s_allRewardData;

	[JsonObject(MemberSerialization.OptIn)]
	[Serializable]
	public class PackCompletePointBasedContainer {
		[JsonProperty] [SerializeField] private PackCompletePointBasedReward[] m_choices;

		/// <summary>
		/// Returns the eligible choice with the most points, or null when no choice is eligible.
		/// The comparison is strict, so a tie keeps the earlier choice: for points 5 (eligible), 8
		/// (not eligible) and 5 (eligible), the first is returned.
		/// </summary>
		public PackCompletePointBasedReward GetSelection() {
			PackCompletePointBasedReward selected = null;
			int largest = int.MinValue;
			foreach ( PackCompletePointBasedReward choice in m_choices ) {
				if ( ( choice.GetPoints() > largest ) && ( choice.IsEligible() ) ) {
					selected = choice;
					largest = choice.GetPoints();
				}
			}
			return selected;
		}
	}

	public enum PackCompleteRewardType {
		Coins,
		Theme
	}

	[JsonObject(MemberSerialization.OptIn)]
	[Serializable]
	public class PackCompletePointBasedReward {
		[JsonProperty] [SerializeField] private PackCompleteRewardType m_rewardType;
		[JsonProperty] [SerializeField] private string m_spitfireProductId;
		[JsonProperty] [SerializeField] private int m_genericInt;
		[JsonProperty] [SerializeField] private PointSelectCondition[] m_conditions;
		[JsonProperty] [SerializeField] private EligibilityCondition[] m_eligibilityConditions;
		[JsonProperty] [SerializeField] [NamedText] private string m_namedText;

		/// <summary>
		/// Example: conditions worth 3 (valid) and 4 (with a failing eligibility condition) give a
		/// total of 3.
		/// </summary>
		public int GetPoints () {
			int totalPoints = 0;
			foreach ( PointSelectCondition condition in m_conditions ) {
				if ( condition.IsEligible() ) {
					totalPoints += condition.GetPoints();
				}
			}
			return totalPoints;
		}

		/// <summary>
		/// Every condition must hold, and an empty array counts as eligible. Because &amp;= does
		/// not short-circuit, GetIsValid is called on every condition even after one fails.
		/// </summary>
		public bool IsEligible () {
			bool isValid = true;
			foreach ( EligibilityCondition condition in m_eligibilityConditions ) {
				isValid &= condition.GetIsValid();
			}
			return isValid;
		}

		public string GetText() {
			switch ( m_rewardType ) {
			case PackCompleteRewardType.Coins:
				// The named text is a format string whose {0} receives the coin amount in
				// m_genericInt; theme rewards show no text.
				return string.Format ( LanguageProvider.Instance.GetNamedTextImmediate( m_namedText ), m_genericInt );

			case PackCompleteRewardType.Theme:
			default:
				return string.Empty;
			}
		}

		public void AwardReward() {
			switch ( m_rewardType ) {
				case PackCompleteRewardType.Coins:
					// The local currency is adjusted by the coin amount before the configured
					// product is purchased with quantity "1"; the callback ignores the result.
					SaveDataManager.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange( m_genericInt, null );
					Spitfire.CommerceMethods.PurchaseProduct( Spitfire.CommerceMethods.GetProductWithName( m_spitfireProductId ), "1", delegate(bool success) {} );
					break;

				case PackCompleteRewardType.Theme:
				default:
					break;
			}
		}
	}

	[ JsonObject( MemberSerialization.OptIn ) ]
	[Serializable]
	public class PointSelectCondition {
		[JsonProperty] [SerializeField] private int m_points;
		[JsonProperty] [SerializeField] private EligibilityCondition[] m_eligibilityConditions;

		public int GetPoints() {
			if ( IsEligible() ) {
				return m_points;
			}
			return 0;
		}

		public bool IsEligible () {
			bool valid = true;
			foreach (EligibilityCondition condition in m_eligibilityConditions) {
				valid &= condition.GetIsValid();
			}
			return valid;
		}
	}

	public static void LoadRewardData ( PackCompletePointBasedContainer data ) {
		s_allRewardData = data;
	}

	public IEnumerator DoRewardAnimation () {

		if ( m_currentReward != null ) {

			yield return new WaitForSeconds( m_startDelay );

			Vector3 initialPosition = m_initialPosition.position;
			Vector3 targetPosition = m_targetPosition.position;

			float time = 0f;
			// Time advances after each yield, so the first frame evaluates the curve at 0. The
			// loop exits before progress reaches 1, which is why the token is snapped to the
			// target afterwards; a non-positive m_animateTime skips the loop entirely.
			while ( time < m_animateTime ) {
				float progress = m_animationCurve.Evaluate( time / m_animateTime );

				m_moveTransform.position = Vector3.Lerp( initialPosition, targetPosition, progress );
				m_moveTransform.localScale = Vector3.Lerp( Vector3.one, Vector3.zero, progress );

				yield return null;
				time += Time.deltaTime;
			}

			m_moveTransform.localScale = Vector3.zero;
			m_moveTransform.position = targetPosition;

			// The reward is granted only once the token has reached the target and shrunk to zero
			// scale.
			m_currentReward.AwardReward();

			yield return new WaitForSeconds( m_endDelay );
		}
	}

	public void Initialise () {
		// A null selection leaves the text unchanged and turns DoRewardAnimation into a no-op.
		m_currentReward = s_allRewardData.GetSelection();

		if ( m_currentReward != null ) {
			m_rewardTextMesh.text = m_currentReward.GetText().ToUpper();
		}

		m_moveTransform.position = m_initialPosition.position;
		m_moveTransform.localScale = Vector3.one;
	}
}
