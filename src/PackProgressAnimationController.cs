/*
 * Drives a pack progress strip: a row of level dots followed by a reward marker, with a player
 * marker that moves along the row. BuildPackProgress must run first, because it spawns the dots
 * that the move coroutine indexes into and places the marker on the current board.
 * IncrementProgressAnimationCoroutine then tweens the marker one slot forward, and the in and out
 * coroutines play the show and hide clips. The move and in/out coroutines do nothing while the
 * active hierarchy is inactive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

public class PackProgressAnimationController : MonoBehaviour {

  [SerializeField]
  private GameObject m_activeHierarchy;
  [SerializeField]
  private Transform m_initialPosition;
  [SerializeField]
  private Animation m_animation;
  [SerializeField]
  private AnimationClip m_animateInClip;
  [SerializeField]
  private AnimationClip m_animateOutClip;
  [SerializeField]
  private GameObject m_levelIndicator;
  [SerializeField]
  private GameObject m_rewardIndicator;
  [SerializeField]
  private FixedLayout m_dotFixedLayout;
  [SerializeField]
  private Transform m_playerProgressIndicatorTransform;
  [SerializeField]
  private AnimationCurve m_tweenCurve;
  [SerializeField]
  private float m_animateTime;
  [SerializeField, NamedText]
  private string m_packNamedTextKey;
  [SerializeField]
  private tk2dTextMesh m_packCategoryTextMesh;
  [SerializeField]
  private tk2dTextMesh m_packNumberTextMesh;

  /// <summary>
  /// Holds every indicator spawned by BuildPackProgress in layout order: one per board first, then
  /// the reward marker last.
  /// </summary>
  private List<GameObject> m_spawnedObjects = new List<GameObject>();

  public void SetActiveState() {
    m_activeHierarchy.SetActive(true);
    // Snaps the hierarchy back to its start point so that the in animation begins from a known
    // place.
    m_activeHierarchy.GetComponent<Transform>().position = m_initialPosition.position;
  }

  public IEnumerator IncrementProgressAnimationCoroutine(BoardGroup bg, BoardTemplate bt) {

    if (m_activeHierarchy.activeInHierarchy) {
      // Targets the slot after the current board. When the current board is the last one, that
      // slot is the reward marker; for example, 5 boards with current index 4 give target 5.
      int targetIndex = bg.IndexOf(GameState.Instance.GetGameDataLanguageCode(), bt) + 1;
      var initialPosition = m_playerProgressIndicatorTransform.position;
      var targetPosition = m_spawnedObjects[targetIndex].GetComponent<Transform>().position;
      
      var timePassed = 0f;
      
      while (timePassed < m_animateTime) {
        // Normalized time runs from 0 toward 1, and the curve turns it into the lerp factor.
        var progress = m_tweenCurve.Evaluate(timePassed / m_animateTime);
        m_playerProgressIndicatorTransform.position = Vector3.Lerp(initialPosition, targetPosition, progress);
        yield return null;
        // Time is added after the yield, so the first frame is drawn at curve position 0.
        timePassed += Time.deltaTime;
      }
      // The loop exits before normalized time reaches 1, so the exact end position is set here.
      m_playerProgressIndicatorTransform.position = targetPosition;
    }
  }

  public IEnumerator AnimateInCoroutine() {
    if (m_activeHierarchy.activeInHierarchy) {
      m_animation.Play(m_animateInClip.name);
      // Waits until the clip stops, so a caller can chain the in animation, the marker move and
      // the out animation in order.
      while (m_animation.isPlaying) {
        yield return null;
      }
    }
  }

  public IEnumerator AnimateOutCoroutine() {
    if (m_activeHierarchy.activeInHierarchy) {
      m_animation.Play(m_animateOutClip.name);
      while (m_animation.isPlaying) {
        yield return null;
      }
    }
  }

  public IEnumerator BuildPackProgress(BoardGroup bg, BoardTemplate bt) {
    
    // Destroy any spawned objects
    foreach (var go in m_spawnedObjects) {
      Destroy(go);
    }
    m_spawnedObjects.Clear();

    var layoutTransform = m_dotFixedLayout.GetComponent<Transform>();
    // Unity defers Destroy to the end of the frame, so this waits until the destroyed children
    // have left the layout before new ones are added and counted.
    while (layoutTransform.childCount > 0) {
      yield return null;
    }

    // Flag completed level indicators
    var currentIndex = bg.IndexOf(GameState.Instance.GetGameDataLanguageCode(), bt);
    var cg = GameState.Instance.GetCurrentlySelectedCategoryGroup();
    m_packCategoryTextMesh.text = LanguageProvider.Instance.GetNamedTextImmediate(cg.CategoryTitle);
    var packText = LanguageProvider.Instance.GetNamedTextImmediate(m_packNamedTextKey);
    // The pack number is the group's one-based position within its category; for example, the
    // third group fills the format with "3".
    m_packNumberTextMesh.text = string.Format(packText, (Array.IndexOf(cg.BoardGroups, bg) + 1).ToString());
    
    var numberOfBoards = bg.GetNumBoards(GameState.Instance.GetGameDataLanguageCode());
    for (int i = 0; i < numberOfBoards; i++) {
      var levelIndicatorInstance = Instantiate(m_levelIndicator) as GameObject;
      m_spawnedObjects.Add(levelIndicatorInstance);
      var lic = levelIndicatorInstance.GetComponent<LevelIndicatorControl>();
      // Indicators up to and including the current board are shown as complete, so current index 2
      // marks dots 0, 1 and 2.
      lic.SetComplete(i <= currentIndex);
      var levelIndicatorTransform = levelIndicatorInstance.GetComponent<Transform>();
      levelIndicatorTransform.parent = layoutTransform;
    }
    var rewardIndicatorInstance = Instantiate(m_rewardIndicator) as GameObject;
    m_spawnedObjects.Add(rewardIndicatorInstance);
    var rewardIndicatorTransform = rewardIndicatorInstance.GetComponent<Transform>();
    rewardIndicatorTransform.parent = layoutTransform;

    // Position indicator on this indicatin
    m_dotFixedLayout.SetNumberOfColumns(m_spawnedObjects.Count);
    m_dotFixedLayout.RepositionChildren();
    // Placing the marker has to come after RepositionChildren so that it reads the dot's final
    // position.
    var currentTransform = m_spawnedObjects[currentIndex].GetComponent<Transform>();
    m_playerProgressIndicatorTransform.position = currentTransform.position;
  }
}
