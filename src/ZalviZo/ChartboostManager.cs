/*
 * An AdProvider for Chartboost that holds a prefab, a settings asset, a spawned object and a setup
 * flag.
 */
using UnityEngine;

namespace ZalviZo
{
	public class ChartboostManager : AdProvider 
	{		
		[SerializeField] GameObject m_chartboostPrefab;			
		[SerializeField] ScriptableObject m_chartboostSettingsScriptableObject;

		GameObject m_chartboostGameObject;
		
		bool m_setUp = false;
	}
}
