using System;
using System.Diagnostics;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

// Steps the tests take through the host's scene.
internal static class TestSteps
{
	// Frames until the condition holds, in step with real time, since backend answers come over HTTP.
	public static void Until(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
			EngineLoop.Frame();
			Thread.Sleep(5);
		}
		EngineLoop.RunUntilIdle();
	}

	public static void Tap(string name)
	{
		Shell.Tap(name);
		EngineLoop.RunUntilIdle();
	}
}
