/*
 * Shows a popup with a title, body text and two option buttons, all filled from a
 * GenericTwoOptionPopupData held in the inherited Data. On Start the four text keys are looked up
 * through LanguageProvider, shown in upper case, and the button click handlers are hooked. Either
 * click first dismisses the current popup through UIPopupManager and then invokes the matching
 * callback from the data, if there is one.
 */
using System;
using UnityEngine;
using ZalviZo;

public class GenericTwoOptionPopup : UIPopUp
{
	#region ClassPrivateMembers

	[SerializeField]
	private tk2dTextMesh m_title;
	[SerializeField]
	private tk2dTextMesh m_body;
	[SerializeField]
	private tk2dTextMesh m_positive;
	[SerializeField]
	private tk2dTextMesh m_negative;
	[SerializeField]
	private tk2dUIItem m_positiveButton;
	[SerializeField]
	private tk2dUIItem m_negativeButton;

	#endregion
	
	#region ClassProtectedMethods

	private void Start()
	{
		// Without data no text is set and no click handlers are added, so the buttons do nothing.
		if (Data != null)
		{
            // The cast throws if Data is any other UIPopupData type, so callers must pass this
            // nested class.
            var popupData = (GenericTwoOptionPopupData)Data;

            m_title.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(popupData.m_titleRef).ToUpper();
            m_body.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(popupData.m_bodyRef).ToUpper();
            m_positive.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(popupData.m_positiveOptionRef).ToUpper();
            m_negative.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(popupData.m_negativeOptionRef).ToUpper();
			m_positiveButton.OnClick += PositiveClick;
			m_negativeButton.OnClick += NegativeClick;
		}
	}

	#endregion
	
	#region ClassPrivateMethods

	private void PositiveClick()
	{
		// Dismissal comes before the callback, so the callback runs after this popup has been
		// asked to close.
		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();

        var popupData = (GenericTwoOptionPopupData)Data;
        if (popupData.m_positiveAction != null)
        {
            popupData.m_positiveAction();
        }
	}

	private void NegativeClick()
	{
		Singleton<UIPopupManager>.Instance.DismissCurrentPopup();

        var popupData = (GenericTwoOptionPopupData)Data;
        if (popupData.m_negativeAction != null)
        {
            popupData.m_negativeAction();
        }
	}

    #endregion

    /// <summary>
    /// Carries the LanguageProvider keys for the four labels and the two callbacks that the buttons
    /// trigger.
    /// </summary>
    public class GenericTwoOptionPopupData : UIPopupData
    {
        public string m_titleRef;
        public string m_bodyRef;
        public string m_positiveOptionRef;
        public string m_negativeOptionRef;
        /// <summary>
        /// Either action may be null; the click handlers then only dismiss the popup.
        /// </summary>
        public Action m_positiveAction;
        public Action m_negativeAction;

        public GenericTwoOptionPopupData(string titleRef, string bodyRef, string positiveOptionRef, string negativeOptionRef, Action positiveAction, Action negativeAction)
        {
            m_titleRef = titleRef;
            m_bodyRef = bodyRef;
            m_positiveOptionRef = positiveOptionRef;
            m_negativeOptionRef = negativeOptionRef;
            m_positiveAction = positiveAction;
            m_negativeAction = negativeAction;
        }
    }
}
