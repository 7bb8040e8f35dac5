using System;
using UnityEngine;

/// <summary>
/// Contains several classes which contain info on how to arrange the
/// themes on the unlock shop.
/// ThemeUISettings is the main settings object; it contains a bunch of
/// classes detailing how each part of the UI should be rendered with the theme.
/// If there's no mention of a certain element, it isn't changed from the
/// default wallpaper.
/// </summary>
[System.Serializable]
public class ThemeUISettings
{
	public enum ThemeElementType
	{
		BackgroundTiled,
		BackgroundFull,
		GenericButton,
		InGameTile,
		HeaderFooter,
		DottedPatternOverlay,
		ImageBackground,
		SecondaryHeader,
	}
	
	/// <summary>
	/// This class contains info for each element you can set.
	/// </summary>
	[System.Serializable]
	public class ThemeElement
	{
		[SerializeField]
		public ThemeElementType m_elementType;

		[SerializeField]
		public string m_replacementTextureName;

		[SerializeField]
		public float m_hueOffset;

		[SerializeField]
		public float m_saturationOffset;

		[SerializeField]
		public float m_lightnessOffset;

		/// <summary>
		/// When false, elements of this type have their renderer hidden under this theme.
		/// </summary>
		[SerializeField]
		public bool m_renderInTheme = true;
	};

	[SerializeField]
	ThemeElement[] m_themeElements;

	/// <summary>
	/// Returns the first entry of the given type, or null, in which case the element keeps its
	/// default look.
	/// </summary>
	public ThemeElement GetThemeElementForType( ThemeElementType t )
	{
		foreach(ThemeElement te in m_themeElements)
		{
			if(te.m_elementType == t)
			{
				return te;
			}
		}
		
		return null;
	}
}
