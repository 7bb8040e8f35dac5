namespace ZalviZo
{
	using UnityEngine;

	/// <summary>
	/// Custom GameObject activator delegate.
	/// </summary>
	public delegate void ActivatorCallback();

	/// <summary>
	/// Routes activation through a CustomActivator when one is present. Otherwise the object is
	/// switched at once.
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Activate a gameobject that implments CustomActivator
		/// </summary>
		/// <param name="g">G.</param>
		/// <param name="active">If set to <c>true</c> active.</param>
		/// <param name="delay">Delay.</param>
        /// <param name="callback">Callback.</param>
		public static void CustomActivate(this GameObject g, bool active, float? delay = null, ActivatorCallback callback = null)
		{
			CustomActivator activator = g.GetComponent<CustomActivator>();

			if (activator != null)
			{
				if (active)
				{
                    // Activated before Show, because the activator only animates when the object
                    // is active in the hierarchy.
                    g.SetActive(true);
                    activator.Show(delay, callback);
				}
				else
				{
                    // The object stays active here. The activator deactivates it once hidden.
                    activator.Hide(callback);
				}
			}
			else
			{
				if (active)
				{
					// Without an activator, the callback runs synchronously right after the state
					// change.
					g.SetActive(true);

                    if (callback != null)
                    {
                        callback();
                    }
				}
				else
				{
					g.SetActive(false);

                    if (callback != null)
                    {
                        callback();
                    }
				}
			}
		}

		/// <summary>
		/// Checks if a GameObject is active or not.
		/// </summary>
		/// <returns><c>true</c>, if activated was ised, <c>false</c> otherwise.</returns>
		/// <param name="g">G.</param>
		public static bool IsActivated(this GameObject g)
		{
			// With an activator, its own flag is used instead of activeInHierarchy, so an object
			// still waiting to show reads as inactive.
			CustomActivator activator = g.GetComponent<CustomActivator>();

			if (activator != null)
			{
				return activator.IsActive();
			}
			else
			{
				return g.activeInHierarchy;
			}
		}
	}

	public abstract class CustomActivator : MonoBehaviour
	{
		protected bool m_active;

        /// <summary>
        /// Show the gameObject, activating the gameObject afterwards if it is inactive.
        /// </summary>
        /// <param name="delay">Delay before the returning the callback.</param>
        /// <param name="callback">The callback to invoke, null to ignore.</param>
        public abstract void Show(float? delay, ActivatorCallback callback = null);

        /// <summary>
        /// Hide the gameObject, disabling it afterwards once hidden.
        /// </summary>
        /// <param name="callback">The callback to invoke, null to ignore.</param>
        public abstract void Hide(ActivatorCallback callback = null);

        /// <summary>
        /// Determines whether this content is active and visible.
        /// </summary> 
        /// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
        public abstract bool IsActive();

        /// <summary>
        /// Any deactivation, including one from a parent, clears the flag. Overrides should call
        /// base.
        /// </summary>
        public virtual void OnDisable()
        {
        	m_active = false;
        }
	}
}
