// The SDK plugins' way of answering, shared by their stand-ins: on the main thread, a frame after the call.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace StandIns
{
	// A coroutine per answer on a hidden object, so the engine loop counts it as waiting until it has run.
	internal sealed class Later : MonoBehaviour
	{
		static Later s_runner;

		internal static void Run(Action action)
		{
			When(Task.CompletedTask, action);
		}

		// The answer to work done off the main thread: in the first frame after the task has finished.
		internal static void When(Task task, Action action)
		{
			if (s_runner == null)
			{
				GameObject go = new GameObject("SdkStandIns");
				DontDestroyOnLoad(go);
				s_runner = go.AddComponent<Later>();
			}
			s_runner.StartCoroutine(After(task, action));
		}

		static IEnumerator After(Task task, Action action)
		{
			do
			{
				yield return null;
			}
			while (!task.IsCompleted);
			action();
		}
	}
}
