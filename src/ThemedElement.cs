using UnityEngine;
using System.Collections;

/// <summary>
/// Theme elements each contain a list of primitives (such as renderers) which
/// should be changed within that type. For example, there may be several prices
/// on an interface, but each of them should all change together.
/// </summary>
public class ThemedElement : MonoBehaviour 
{
	[SerializeField]
	ThemeUISettings.ThemeElementType m_elementType;

	[SerializeField]
	Renderer m_renderer;

	[SerializeField]
	bool m_hideIfNotInTheme;

	[SerializeField]
	bool m_showIfNoTheme = true;

	[SerializeField]
	bool m_hideShowOnly;

	[SerializeField]
	bool m_animatable = false;

	Material m_previousMaterial;
	
	void Awake()
	{
		if(m_renderer == null)
		{
			m_renderer = GetComponent<Renderer>();
		}
		
		ThemeManager.Instance.RegisterElement(this);
	}
	
	void OnDestroy()
	{
		if(!ThemeManager.Instance.Null())
		{
			ThemeManager.Instance.DeRegisterElement(this);
		}
	}

	public void ApplyTheme(UnlockableTheme theme)
	{
		// On reset to no theme, the material saved before the first theme was applied is restored.
		if(theme == null)
		{
			if(m_previousMaterial != null)
			{
				m_renderer.sharedMaterial = m_previousMaterial;
			}
		}

		if(theme == null)
		{
			if(m_showIfNoTheme)
			{
				m_renderer.enabled = true;
			}
			else
			{
				m_renderer.enabled = false;
			}
		}

		if(theme != null)
		{
			ThemeUISettings.ThemeElement themeElement = theme.m_themeSettings.GetThemeElementForType(m_elementType);
			
			if(themeElement != null)
			{
				// Only the first themed pass saves the material, so swapping theme to theme never
				// stores a themed one.
				if(m_previousMaterial == null)
				{
					m_previousMaterial = m_renderer.sharedMaterial;
				}

				if(themeElement.m_renderInTheme)
				{
					ResourcesTextureCache.LoadedTextureAsset lta = null;
					// The current shared material is passed as the cache key, which after an
					// earlier theme is a cached themed material.
					Material themedMaterial = ThemeManager.Instance.GetCachedMaterial(m_renderer.sharedMaterial, themeElement.m_replacementTextureName, themeElement.m_hueOffset, themeElement.m_lightnessOffset, themeElement.m_saturationOffset, out lta);
					// Runs on the ThemeManager so the wait survives this object being deactivated.
					ThemeManager.Instance.StartCoroutine(WaitToActivate(themedMaterial, lta));
				}
				else
				{
					m_renderer.enabled = false;
				}
			}
			else
			{
				if(m_hideIfNotInTheme)
				{
					m_renderer.enabled = false;
				}
			}
		}
	}

	IEnumerator WaitToActivate(Material m, ResourcesTextureCache.LoadedTextureAsset lta)
	{
		//it will be null if its the one built in to the game or something similar
		if(lta != null)
		{
			// The material is not applied until any async texture fetch finishes, so the old
			// texture never gives way to a missing one.
			bool everWaited = false;
			while(lta.m_asyncFetchInProgress)
			{
				everWaited = true;
				yield return null;
			}

			//a single yield return null currently doesn't seem to update
			//correctly, so add 1 more if we wait for an async load
			if(everWaited)
			{
				yield return null;
			}
		}
		m_renderer.enabled = true;

		if(m != null)
		{
			if(!m_hideShowOnly)
			{
				if(m_animatable)
				{
					// Animatable elements get their own copy, so changing it does not affect other
					// users of the cached material.
					m_renderer.sharedMaterial = Material.Instantiate(m);
				}
				else
				{
					m_renderer.sharedMaterial = m;
				}
			}
		}
	}
}
