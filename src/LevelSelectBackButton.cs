/*
 * While this component is enabled, the status bar's back button clears the selected pack and asks
 * GameState to move to the lowest selectable screen.
 */
using UnityEngine;

public class LevelSelectBackButton : MonoBehaviour {
	
	[SerializeField] private Transform m_fromTransform;
	
	private void OnEnable()
    {
        StatusBar.Instance.OnBackButtonClick += BackButtonClick;
    }

    private void OnDisable()
    {
        StatusBar.Instance.OnBackButtonClick -= BackButtonClick;
    }
	
	private void BackButtonClick()
	{
		GameState.Instance.SelectBoardGroup (null);
		GameState.Instance.GoToLowestSelectable (false);
	}
}
