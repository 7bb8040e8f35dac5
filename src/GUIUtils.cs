/*
 * Holds an attribute carrying an optional enum name, and a helper that builds a uniform GUI
 * scaling matrix.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute {
	public string enumName;

	public EnumFlagAttribute() { }

	public EnumFlagAttribute(string name) { enumName = name; }
}

public static class GUIUtils
{
	static float m_developmentScreenWidth = 768.0f;

	public static Matrix4x4 GetGUIMatrixForScreenSize( float? originalScale = null )
	{
		if ( originalScale == null )
		{
			originalScale = 1.0f;
		}

		float width = Screen.width;
		float height = Screen.height;
		float scale = originalScale.Value;
		// Scales by the shorter screen side over 768, so with a scale of 1.8, a portrait screen
		// 1536 wide gives 1.8 × 2 = 3.6.
		if ( height > width )
		{
			scale *= width / m_developmentScreenWidth;
		}
		else
		{
			scale *= height / m_developmentScreenWidth;
		}

		Vector3 scaleVector = new Vector3( scale, scale, 1.0f );
		return Matrix4x4.TRS( Vector3.zero,
            Quaternion.identity,
			scaleVector );
	}

}
