using UnityEngine;

/// <summary>
/// Unlockable Theme defines the information about a theme which is
/// read by the theme manager, and individual elements.
/// This can be created in the asset tool.
/// </summary>
public class UnlockableTheme : ScriptableObject
{
	/// <summary>
	/// The settings when applying this theme to a UI element.
	/// </summary>
	[SerializeField]
	public ThemeUISettings m_themeSettings;

	/// <summary>
	/// How much is this object in coins.
	/// </summary>
	[SerializeField]
	public int m_cost;

	/// <summary>
    /// The product ID to use when purchasing this theme from the MagPortal
	/// </summary>
	[SerializeField]
	public string m_magPurchaseProduct;

	/// <summary>
	/// The player can receive a free copy of this theme by completing all the stages.
	/// </summary>
	[SerializeField]
	public bool m_unlockableFromLevelCompletion;

	/// <summary>
	/// The return of unlocked themes!
	/// </summary>
	[SerializeField]
	public bool m_alwaysUnlocked;

	/// <summary>
	/// Reference to the asset bundle this will display in the store.
	/// </summary>
	[SerializeField]
	public string m_previewIconReference;
}
