using UnityEngine;

namespace ZalviZo
{
	// The popup part of a popup prefab. Data is set by UIPopupManager before the popup becomes
	// active, so Awake, OnEnable and Start of its components can read it. No messages of its own,
	// since subclasses declare their own Start.
	public class UIPopUp : MonoBehaviour
	{
		public UIPopupData Data { get; internal set; }

		public void DismissPopup()
		{
			Singleton<UIPopupManager>.Instance.DismissPopup(this);
		}

		// Called on the prefab: a button in the scene that shows this popup names it as its click target.
		public void DisplayPopup()
		{
			Singleton<UIPopupManager>.Instance.DisplayPopup(gameObject);
		}
	}
}
