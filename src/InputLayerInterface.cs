using UnityEngine;
using System.Collections.Generic;

// Blocks tk2d UI input, either everywhere or per collider. Both are counted, so each disable
// needs its own enable and overlapping users don't unblock each other.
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
	private Dictionary<Collider, int> m_disabledColliders = new Dictionary<Collider, int>();

	public void DisableAllLayers()
	{
		m_allLayersDisabled++;
	}

	public void EnableAllLayers()
	{
		if (m_allLayersDisabled > 0)
		{
			m_allLayersDisabled--;
		}
	}

	public void DisableCollider(Collider collider, bool debug)
	{
		int count;
		m_disabledColliders.TryGetValue(collider, out count);
		m_disabledColliders[collider] = count + 1;
		if (debug)
		{
			DebugLog.Log("[InputLayerInterface] Disabled " + collider.name + " (" + (count + 1) + ")");
		}
	}

	public void EnableCollider(Collider collider, bool debug)
	{
		int count;
		if (m_disabledColliders.TryGetValue(collider, out count))
		{
			if (count > 1)
			{
				m_disabledColliders[collider] = count - 1;
			}
			else
			{
				m_disabledColliders.Remove(collider);
			}
		}
		if (debug)
		{
			DebugLog.Log("[InputLayerInterface] Enabled " + collider.name + " (" + (count > 0 ? count - 1 : 0) + ")");
		}
	}

	// What a tap on a tk2dUIItem asks before it is delivered.
	public bool IsInputAllowed(tk2dUIItem item)
	{
		if (m_allLayersDisabled > 0)
		{
			return false;
		}
		Collider collider = item.GetComponent<Collider>();
		return collider == null || !m_disabledColliders.ContainsKey(collider);
	}
}
