using UnityEngine;
using System.Collections.Generic;

namespace ZalviZo
{
	// Shows popup prefabs as a stack under this object: a new popup goes on top of any showing
	// one, and dismissing the top one uncovers the one below. What a popup covers takes no input.
	public class UIPopupManager : Singleton<UIPopupManager>
	{
		private class ShownPopup
		{
			public GameObject m_instance;
			public UIPopUp m_popup;
		}

		private List<ShownPopup> m_popups = new List<ShownPopup>();

		public bool IsCurrentlyShowingPopup
		{
			get { return m_popups.Count > 0; }
		}

		public void DisplayPopup(GameObject prefab)
		{
			DisplayPopup(prefab, new UIPopupData());
		}

		public void DisplayPopup(GameObject prefab, UIPopupData data)
		{
			// Instantiated inactive, so the data is in place and the popup is on the stack before
			// its Awake, OnEnable and Start run, and it can dismiss itself from any of them.
			bool prefabActive = prefab.activeSelf;
			prefab.SetActive(false);
			ShownPopup shown = new ShownPopup();
			shown.m_instance = SpawningHelpers.InstantiateUnderWithPrefabTransforms(prefab, transform);
			prefab.SetActive(prefabActive);

			shown.m_popup = shown.m_instance.GetComponentInChildren<UIPopUp>(true);
			if (shown.m_popup == null)
			{
				shown.m_popup = shown.m_instance.AddComponent<UIPopUp>();
			}
			data.Prefab = prefab;
			shown.m_popup.Data = data;
			LockInputUnder(m_popups.Count, true);
			m_popups.Add(shown);
			DebugLog.Log("[UIPopupManager] Display " + prefab.name);

			if (data.PopupStartCallback != null)
			{
				data.PopupStartCallback(shown.m_popup);
			}
			shown.m_instance.CustomActivate(true, null, () => {
				if (m_popups.Contains(shown) && data.PopupShownCallback != null)
				{
					data.PopupShownCallback(shown.m_popup);
				}
			});
		}

		public void DismissCurrentPopup()
		{
			if (m_popups.Count > 0)
			{
				Dismiss(m_popups[m_popups.Count - 1]);
			}
		}

		// A popup already dismissed is ignored.
		public void DismissPopup(UIPopUp popup)
		{
			ShownPopup shown = m_popups.Find(s => s.m_popup == popup);
			if (shown != null)
			{
				Dismiss(shown);
			}
		}

		// Taken off the stack at once, so a popup displayed by a callback or by the button that
		// dismissed this one stays.
		private void Dismiss(ShownPopup shown)
		{
			bool top = m_popups.IndexOf(shown) == m_popups.Count - 1;
			m_popups.Remove(shown);
			if (top)
			{
				LockInputUnder(m_popups.Count, false);
			}
			UIPopupData data = shown.m_popup.Data;
			DebugLog.Log("[UIPopupManager] Dismiss " + data.Prefab.name);

			if (data.PopupWillBeDismissedCallback != null)
			{
				data.PopupWillBeDismissedCallback(shown.m_popup);
			}
			shown.m_instance.CustomActivate(false, null, () => {
				Destroy(shown.m_instance);
				if (data.PopupDismissedCallback != null)
				{
					data.PopupDismissedCallback(shown.m_popup);
				}
			});
		}

		// Under the popup at this place in the stack: the popup below it, or for the first one every
		// input layer but the popups' own (the layer of this object).
		private void LockInputUnder(int index, bool locked)
		{
			if (index > 0)
			{
				foreach (Collider collider in m_popups[index - 1].m_instance.GetComponentsInChildren<Collider>(true))
				{
					if (locked)
					{
						InputLayerInterface.Instance.DisableCollider(collider, false);
					}
					else
					{
						InputLayerInterface.Instance.EnableCollider(collider, false);
					}
				}
				return;
			}
			tk2dCamera popupCamera = tk2dCamera.CameraForLayer(gameObject.layer);
			foreach (tk2dUICamera layer in FindObjectsOfType<tk2dUICamera>())
			{
				if (layer.gameObject == popupCamera.gameObject)
				{
					continue;
				}
				if (locked)
				{
					InputLayerInterface.Instance.DisableLayer(layer);
				}
				else
				{
					InputLayerInterface.Instance.EnableLayer(layer);
				}
			}
		}
	}
}
