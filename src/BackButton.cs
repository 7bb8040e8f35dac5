/*
 * Routes the button's clicks to the status bar's back handler only while this component is
 * enabled.
 */
using UnityEngine;

public class BackButton : MonoBehaviour 
{
	[SerializeField]
	tk2dUIItem m_backButton;

	void OnEnable()
	{
		m_backButton.OnClick += StatusBar.Instance.BackButtonClick;
	}

	void OnDisable()
	{
		m_backButton.OnClick -= StatusBar.Instance.BackButtonClick;
	}
}
