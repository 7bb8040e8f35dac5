using UnityEngine;
using System.Collections.Generic;

// Blocks tk2d UI input, either everywhere, per layer (the items a UI camera sees) or per collider,
// by turning the UI cameras and colliders off. All three are counted, so each disable needs its own
// enable and overlapping users don't unblock each other.
public class InputLayerInterface
{
	private static InputLayerInterface s_instance;

	public static InputLayerInterface Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new InputLayerInterface();
			}
			return s_instance;
		}
	}

	private int m_allLayersDisabled;
	private Dictionary<tk2dUICamera, int> m_disabledLayers = new Dictionary<tk2dUICamera, int>();
	private Dictionary<Collider, int> m_disabledColliders = new Dictionary<Collider, int>();

	public void DisableAllLayers()
	{
		m_allLayersDisabled++;
		ApplyLayers();
	}

	public void EnableAllLayers()
	{
		if (m_allLayersDisabled > 0)
		{
			m_allLayersDisabled--;
		}
		ApplyLayers();
	}

	public void DisableLayer(tk2dUICamera layer)
	{
		Count(m_disabledLayers, layer, 1);
		ApplyLayers();
	}

	public void EnableLayer(tk2dUICamera layer)
	{
		Count(m_disabledLayers, layer, -1);
		ApplyLayers();
	}

	// A UI camera takes input while neither all layers nor its own are disabled.
	private void ApplyLayers()
	{
		foreach (tk2dUICamera layer in Object.FindObjectsOfType<tk2dUICamera>())
		{
			layer.enabled = m_allLayersDisabled == 0 && !m_disabledLayers.ContainsKey(layer);
		}
	}

	public void DisableCollider(Collider collider, bool debug)
	{
		int count = Count(m_disabledColliders, collider, 1);
		collider.enabled = false;
		if (debug)
		{
			DebugLog.Log("[InputLayerInterface] Disabled " + collider.name + " (" + (count + 1) + ")");
		}
	}

	public void EnableCollider(Collider collider, bool debug)
	{
		int count = Count(m_disabledColliders, collider, -1);
		if (count == 1)
		{
			collider.enabled = true;
		}
		if (debug)
		{
			DebugLog.Log("[InputLayerInterface] Enabled " + collider.name + " (" + (count > 0 ? count - 1 : 0) + ")");
		}
	}

	// Adds by to the key's count, dropping the key at zero; the count before.
	private static int Count<T>(Dictionary<T, int> counts, T key, int by)
	{
		int count;
		counts.TryGetValue(key, out count);
		if (count + by > 0)
		{
			counts[key] = count + by;
		}
		else
		{
			counts.Remove(key);
		}
		return count;
	}
}
