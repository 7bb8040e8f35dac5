// The SDK plugins' way of answering, shared by their stand-ins: on the main thread, a frame after the call.
using System;
using System.Collections;
using UnityEngine;

namespace StandIns
{
	// A coroutine per answer on a hidden object, so the engine loop counts it as waiting until it has run.
	internal sealed class Later : MonoBehaviour
	{
		static Later s_runner;

		internal static void Run(Action action)
		{
			if (s_runner == null)
			{
				GameObject go = new GameObject("SdkStandIns");
				DontDestroyOnLoad(go);
				s_runner = go.AddComponent<Later>();
			}
			s_runner.StartCoroutine(NextFrame(action));
		}

		static IEnumerator NextFrame(Action action)
		{
			yield return null;
			action();
		}
	}
}
