/*
 * Holds settings for an event: a board group, a named text reference, an integer start value and a
 * count of levels per day.
 */
using UnityEngine;

public class SpecialEvent : ScriptableObject
{
	[SerializeField]
	private BoardGroup m_boardsInEvent;

	[SerializeField]
	private string m_namedTextReference;

	[SerializeField]
	private int m_dateToStart;

	[SerializeField]
	private int m_levelsPerDay;

	void Start() {
	
	}
	
	void Update() {
	
	}
}
