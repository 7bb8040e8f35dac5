using UnityEngine;

namespace ZalviZo
{
    /// <summary>
    /// This will navigate to a Screen (users of the UIScreen monobehaviours) using the UIScreenManager
    /// (assumes UIScreenManager is alive in this context).
    /// </summary>
    public class NavigateToScreenButton : MonoBehaviour {
		[SerializeField] UIScreen m_screen;
		[SerializeField] tk2dUIItem m_uiItem;

		// Use this for initialization
		void Start ()
		{
			// Falls back to the tk2dUIItem on this object when none is assigned in the inspector.
			if( m_uiItem == null ) m_uiItem = GetComponent<tk2dUIItem>();
			m_uiItem.OnClick += () => {
				// The manager instance is looked up on each click, not once at Start.
				UIScreenManager.Instance.ShowScreen( m_screen );
			};
		}
	}
}
