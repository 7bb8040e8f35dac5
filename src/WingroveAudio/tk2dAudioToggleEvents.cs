/*
 * Posts a WingroveAudio event when the toggle button on the same object changes state, with
 * separate enable flags and event names for on and off.
 */
using UnityEngine;


namespace WingroveAudio
{
[AddComponentMenu("WingroveAudio/Event Triggers/tk2D Toggle Events Trigger")]
public class tk2dAudioToggleEvents : MonoBehaviour
{
	public bool m_fireEventOnToggleOn;
	public string m_toggleOnEvent;

	public bool m_fireEventOnToggleOff;
	public string m_toggleOffEvent;

	void Awake()
	{
		tk2dUIToggleButton button = GetComponent<tk2dUIToggleButton>();
		// Without a toggle button on the same object, the component stays inert.
		if (button != null)
		{
			button.OnToggle += HandleToggle;
		}
	}

	private void HandleToggle(tk2dUIToggleButton toggle)
	{
		// Nothing is posted while no WingroveRoot instance exists.
		if ( WingroveRoot.Instance != null )
		{
			if ( toggle.IsOn )
			{
				if ( m_fireEventOnToggleOn )
				{
					WingroveRoot.Instance.PostEvent( m_toggleOnEvent );
				}
			}
			else
			{
				if ( m_fireEventOnToggleOff )
				{
					WingroveRoot.Instance.PostEvent( m_toggleOffEvent );
				}
			}

			
		}
	}

}
}
