/*
 * Stores colour swatches, each a set of tint colours with a similarity ordering, and measures hue
 * distance between swatches after a colour-blindness matrix is applied. A swatch index wraps
 * around the swatch count by modulo, while a tint index is used as given.
 */
using UnityEngine;

public class ColorGroup : ScriptableObject
{
	[System.Serializable]
	public class ColorSwatch
	{
		[SerializeField]
		private Color[] m_colors;

		[SerializeField]
		private int[] m_colorSimilarityIndex;

		public Color GetTintColor( int tintIndex )
		{
			return m_colors[tintIndex];
		}

		public void SetColorSimilarity( int[] vals )
		{
			m_colorSimilarityIndex = vals;
		}

		public int[] GetColorSimilarityOrdering()
		{
			return m_colorSimilarityIndex;
		}
	}

	[SerializeField]
	private ColorSwatch[] m_colors;

	public Color GetColor( int swatchIndex, int tintIndex )
	{
		return m_colors[swatchIndex % m_colors.Length].GetTintColor( tintIndex );
	}

	public ColorSwatch GetColor( int swatchIndex )
	{
		return m_colors[swatchIndex % m_colors.Length];
	}

	public ColorSwatch[] GetColors()
	{
		return m_colors;
	}

	public void SetColors( ColorSwatch[] cols )
	{
		m_colors = cols;
	}

	/// <summary>
	/// Uses tint 0 of the swatch after the matrix and returns hue in degrees from 0 up to 360, e.g.
	/// (1, 0, 0.5) gives (0 - 0.5) / 1 × 60 = -30, which becomes 330.
	/// </summary>
	public float GetHue( int swatchIndex, ColorBlindnessMatrix withMatrix )
	{
		var color = m_colors[swatchIndex % m_colors.Length].GetTintColor( 0 );

		color = withMatrix.Apply( color );

		var min = Mathf.Min( color.r, Mathf.Min( color.g, color.b ) );
		var max = Mathf.Max( color.r, Mathf.Max( color.g, color.b ) );

		var hue = 0.0f;

		// A grey colour, with max equal to min, has no hue and gets 0; ties go to the first
		// channel holding the maximum.
		if( max == min )
		{
			hue = 0.0f;
		}
		else if( color.r >= color.g && color.r >= color.b )
		{
			hue = ( color.g - color.b ) / ( max - min );
		}
		else if( color.g >= color.r && color.g >= color.b )
		{
			hue = 2.0f + ( color.b - color.r ) / ( max - min );
		}
		else
		{
			hue = 4.0f + ( color.r - color.g ) / ( max - min );
		}

		hue *= 60.0f;

		if( hue < 0.0f )
		{
			hue += 360.0f;
		}

		return hue;
	}

	/// <summary>
	/// Returns the shorter way round the hue circle, from 0 to 180; e.g. hues 350 and 10 differ by
	/// 340, giving 20.
	/// </summary>
	public float Compare( int swatchIndexA, int swatchIndexB, ColorBlindnessMatrix withMatrix )
	{
		float hueA = GetHue( swatchIndexA, withMatrix );
		float hueB = GetHue( swatchIndexB, withMatrix );

		float diff = Mathf.Abs( hueA - hueB );

		if( diff > 180.0f )
		{
			return 360.0f - diff;
		}

		return diff;
	}
}
