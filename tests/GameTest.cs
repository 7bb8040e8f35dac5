using System;
using System.IO;
using Host;
using UnityEngine;

// A test class whose tests start the game through the host's scene, on a fresh data folder of its own.
public abstract class GameTest : IDisposable
{
	protected readonly string m_data = Path.Combine(Path.GetTempPath(), "wordfill-tests", Guid.NewGuid().ToString("N"));

	public virtual void Dispose()
	{
		Server.StandInServer.Down = false;
		EngineLoop.Reset();
		Directory.Delete(m_data, true);
	}
}

// The game booted through the host's scene, for a test of its own.
public sealed class BootedGame : GameTest
{
	public BootedGame()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
	}
}
