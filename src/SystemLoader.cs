using System.Collections.Generic;
using ZalviZo;

// Starts each registered system once all of its dependencies report loaded; polled every frame,
// since loads may finish over several frames.
public class SystemLoader : Singleton<SystemLoader>
{
	private class RegisteredSystem
	{
		public LoadableSystem m_system;
		public string m_name;
		public bool m_started;
		public bool m_missingDependencyLogged;
	}

	// Filled from other objects' Awake, which may run before this object's own.
	private List<RegisteredSystem> m_systems = new List<RegisteredSystem>();
	private bool m_allLoadedLogged;

	public void RegisterLoadable(LoadableSystem system, string name)
	{
		RegisteredSystem registered = new RegisteredSystem();
		registered.m_system = system;
		registered.m_name = name;
		m_systems.Add(registered);
		DebugLog.Log("[SystemLoader] Registered " + name);
	}

	public bool IsInitialised()
	{
		foreach (RegisteredSystem registered in m_systems)
		{
			if (!registered.m_system.IsLoaded())
			{
				return false;
			}
		}
		return true;
	}

	void Update()
	{
		// Indexed, so a system registered by a StartLoad is picked up in the same pass.
		for (int i = 0; i < m_systems.Count; ++i)
		{
			RegisteredSystem registered = m_systems[i];
			if (!registered.m_started && DependenciesLoaded(registered))
			{
				// Marked first, so a StartLoad that throws is not retried every frame.
				registered.m_started = true;
				DebugLog.Log("[SystemLoader] Starting " + registered.m_name);
				registered.m_system.StartLoad();
			}
		}

		if (!m_allLoadedLogged && IsInitialised())
		{
			m_allLoadedLogged = true;
			DebugLog.Log("[SystemLoader] All " + m_systems.Count + " systems loaded");
		}
	}

	// A null dependency is an absent singleton: it never loads, so the dependent never starts.
	private bool DependenciesLoaded(RegisteredSystem registered)
	{
		foreach (LoadableSystem dependency in registered.m_system.GetDependencies())
		{
			if (dependency == null)
			{
				if (!registered.m_missingDependencyLogged)
				{
					registered.m_missingDependencyLogged = true;
					DebugLog.LogError("[SystemLoader] " + registered.m_name + " has a missing dependency");
				}
				return false;
			}
			if (!dependency.IsLoaded())
			{
				return false;
			}
		}
		return true;
	}
}
