/*
 * Shows the active hierarchy when complete and the inactive one otherwise, so only one of the two
 * is visible.
 */
using UnityEngine;

public class LevelIndicatorControl : MonoBehaviour {

	[ SerializeField ] private GameObject m_activeHierarchy;
	[ SerializeField ] private GameObject m_inactiveHierarchy;

	public void SetComplete ( bool complete ) {
		m_activeHierarchy.SetActive( complete );
		m_inactiveHierarchy.SetActive( !complete );
	}

}
