/*
 * Clicking the start screen's back button opens a two-option popup built from named-text title,
 * body and button labels. The callback passed after the labels quits the application, and the
 * second callback is null.
 */
using UnityEngine;

public class StartScreenBackButton : MonoBehaviour
{
	[SerializeField] [NamedText] private string m_quitPopupTitle;
	[SerializeField] [NamedText] private string m_quitPopupBody;
	[SerializeField] [NamedText] private string m_quitPopupQuitButton;
	[SerializeField] [NamedText] private string m_quitPopupCancelButton;
    [SerializeField] private GameObject m_quitGamePopup;
	[SerializeField] private tk2dUIItem m_uiItem;
	
	private void Start () {
		m_uiItem.OnClick += HandleClick;
	}
	
	private void HandleClick () {
		GenericTwoOptionPopup.GenericTwoOptionPopupData data = new GenericTwoOptionPopup.GenericTwoOptionPopupData(
			m_quitPopupTitle,
			m_quitPopupBody,
			m_quitPopupQuitButton,
			m_quitPopupCancelButton,
			( ()=>{
				// Application.Quit is ignored when running inside the Unity editor.
				Application.Quit();
			}),
			null
			);
		ZalviZo.UIPopupManager.Instance.DisplayPopup(m_quitGamePopup,data);
	}
	
	private static System.Action ack;
}
