/*
 * Holds a popup prefab plus callbacks receiving the UIPopUp for the start, shown, about-to-dismiss
 * and dismissed stages. The two-argument constructor fills only shown and dismissed.
 */
using UnityEngine;
using System;

namespace ZalviZo
{
	public class UIPopupData
	{
		public GameObject Prefab;
		public Action<UIPopUp> PopupStartCallback;
		public Action<UIPopUp> PopupShownCallback;
		public Action<UIPopUp> PopupDismissedCallback;
		public Action<UIPopUp> PopupWillBeDismissedCallback;
		
		public UIPopupData() {}
		public UIPopupData(Action<UIPopUp> shownCallback, Action<UIPopUp> dismissCallback)
		{
			PopupShownCallback = shownCallback;
			PopupDismissedCallback = dismissCallback;
		}
	}
}
