using UnityEngine;

//used by inspector to read/write to PlayerFont
public class NamedText : PropertyAttribute
{
	/// <summary>
	/// Carries no data; only the attribute's presence on a field matters.
	/// </summary>
	public NamedText()
	{}
}
