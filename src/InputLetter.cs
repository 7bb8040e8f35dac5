/*
 * A single keyboard key that shows one character on all its text meshes and forwards clicks to its
 * owning InputKeyboard only while activated. Activate sets the flag and swaps between optional
 * activated and deactivated child objects.
 */
using UnityEngine;

public class InputLetter : MonoBehaviour 
{
	[SerializeField] tk2dUIItem m_uiItem;
	[SerializeField] tk2dTextMesh[] m_textMeshes;
	[SerializeField] GameObject m_deactivatedHierarchy;
	[SerializeField] GameObject m_activatedHierarchy;

	bool m_activated;
	InputKeyboard m_keyboard;
	char m_character;
	
	void Awake()
	{
		m_uiItem.OnClick += OnClick;
	}

	/// <summary>
	/// Clicks on a deactivated key are ignored, so used letters cannot be entered twice.
	/// </summary>
	void OnClick()
	{
		if(m_activated)
		{
			m_keyboard.PressLetter(this);
		}
	}

	public void SetUp(char letter, InputKeyboard keyboard)
	{
		m_character = letter;

		foreach(tk2dTextMesh t in m_textMeshes)
			t.text = letter.ToString();

		m_keyboard = keyboard;
	}

	public char GetCharacter()
	{
		return m_character;
	}

	public bool IsActivated()
	{
		return m_activated;
	}

	/// <summary>
	/// Either child object may be unassigned; a null one is skipped.
	/// </summary>
	public void Activate(bool activated)
	{
		m_activated = activated;
		if(m_deactivatedHierarchy != null)
			m_deactivatedHierarchy.SetActive(!activated);

		if(m_activatedHierarchy != null)
			m_activatedHierarchy.SetActive(activated);
	}
}
