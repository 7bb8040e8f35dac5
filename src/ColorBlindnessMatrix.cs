/*
 * Transforms a colour by a 3×3 matrix given as three rows of weights, one per output channel, and
 * sets alpha to 1.
 */
using UnityEngine;

public class ColorBlindnessMatrix : ScriptableObject
{
	[SerializeField]
	float[] m_red;

	[SerializeField]
	float[] m_green;

	[SerializeField]
	float[] m_blue;

	/// <summary>
	/// Each row needs at least three entries, weighting input r, g and b in that order.
	/// </summary>
	public Color Apply( Color input )
	{
		return new Color()
		{
			r = m_red[0] * input.r + m_red[1] * input.g + m_red[2] * input.b,
			g = m_green[0] * input.r + m_green[1] * input.g + m_green[2] * input.b,
			b = m_blue[0] * input.r + m_blue[1] * input.g + m_blue[2] * input.b,
			a = 1.0f
		};
	}
}
