using System;
using System.IO;
using Host;
using UnityEngine;

// The game booted through the host's scene, on a fresh data folder of its own.
public sealed class BootedGame : IDisposable
{
	private readonly string m_data = Path.Combine(Path.GetTempPath(), "wordfill-tests", Guid.NewGuid().ToString("N"));

	public BootedGame()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Directory.Delete(m_data, true);
	}
}
