// The stand-in engine's frame loop, scene and prefab building, and host input; driven by the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	// BuildScene(build)   runs build, which makes the scene's objects with messages held, then wakes them
	//                     (Awake, OnEnable) as a scene load would; Start comes in the first frame.
	// BuildPrefab(build)  runs build and returns its GameObject as a prefab: outside the scene, no messages,
	//                     for Instantiate (whose copies are in the scene).
	// Frame()             one frame: Start for new behaviours, Update, Invoke timers, coroutines, animations,
	//                     LateUpdate, OnGUI, end-of-frame coroutines, destroys; then time moves on by Time.Step.
	// RunUntilIdle(max)   at least one frame, then frames until nothing waits (coroutines, Invoke timers,
	//                     animations, destroys, presses, unstarted behaviours, HTTP answers on their way
	//                     or not yet read by a frame) or max simulated seconds passed; true if idle. While
	//                     answers are on their way, frames keep in step with real time.
	// RunFor(seconds)     frames for that much simulated time.
	// Pause(paused)       OnApplicationPause(paused) to every awake behaviour on an active object; a pause saves PlayerPrefs.
	// PressBack()         Input.GetKeyDown(KeyCode.Escape) is true in the next frame.
	// PressGui(label)     GUILayout.Button(label) returns true once in the next OnGUI pass.
	// GuiDrawn            labels and "[button]"s drawn in the last OnGUI pass.
	// Notice              what the engine was told: "OpenURL <url>", "Quit".
	// Reset()             forgets the scene (all objects count as destroyed), timers, time and presses.
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static readonly List<Object> s_pendingDestroys = new List<Object>();
		internal static readonly HashSet<Animation> s_animations = new HashSet<Animation>();
		internal static int s_building;
		private static bool s_backPending;
		private static bool s_guiPressed;
		private static int s_requestsOnTheirWay, s_answersUnread;

		public static IReadOnlyList<string> GuiDrawn { get; private set; } = new string[0];
		public static event Action<string> Notice;

		internal static void Tell(string what) => Notice?.Invoke(what);

		// The stand-ins' HTTP tells when a request goes out and when its answer is in, from any thread.
		internal static void RequestSent() => Interlocked.Increment(ref s_requestsOnTheirWay);

		internal static void AnswerIn()
		{
			Interlocked.Increment(ref s_answersUnread);
			Interlocked.Decrement(ref s_requestsOnTheirWay);
		}

		public static void BuildScene(Action build)
		{
			HashSet<GameObject> before = new HashSet<GameObject>(s_objects);
			Held(build);
			List<GameObject> made = s_objects.FindAll(go => !before.Contains(go));
			made.ForEach(go => go.m_template = false);
			foreach (GameObject go in made)
			{
				Transform p = go.transform.parent;
				if ((p == null || !made.Contains(p.gameObject)) && go.activeInHierarchy)
				{
					go.Activate();
				}
			}
		}

		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			HashSet<GameObject> before = new HashSet<GameObject>(s_objects);
			GameObject prefab = null;
			Held(() => prefab = build());
			s_objects.RemoveAll(go => !before.Contains(go));
			return prefab;
		}

		private static void Held(Action build)
		{
			s_building++;
			try
			{
				build();
			}
			finally
			{
				s_building--;
			}
		}

		private static bool CanRun(MonoBehaviour mb) => !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy && mb.gameObject.Live;

		public static void Frame()
		{
			Time.frameCount++;
			Interlocked.Exchange(ref s_answersUnread, 0);
			Input.s_back = s_backPending;
			s_backPending = false;
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_started && CanRun(mb))
				{
					mb.m_started = true;
					if (mb.Send("Start") is IEnumerator routine)
					{
						mb.StartCoroutine(routine);
					}
				}
			}
			SendToStarted("Update");
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.Due && s_invokes.Remove(i))
				{
					i.m_owner.Send(i.m_method);
				}
			}
			ResumeCoroutines(false);
			foreach (Animation a in new List<Animation>(s_animations))
			{
				if (a.m_destroyed || !a.Advance(Time.deltaTime))
				{
					s_animations.Remove(a);
				}
			}
			SendToStarted("LateUpdate");
			Array.ForEach(Object.FindObjectsOfType<Camera>(), c => c.Render());
			GUILayout.s_drawn.Clear();
			s_guiPressed = GUILayout.s_press != null;
			SendToStarted("OnGUI");
			GuiDrawn = GUILayout.s_drawn.ToArray();
			GUILayout.s_press = null;
			ResumeCoroutines(true);
			while (s_pendingDestroys.Count > 0)
			{
				Object[] doomed = s_pendingDestroys.ToArray();
				s_pendingDestroys.Clear();
				foreach (Object o in doomed)
				{
					if (!o.m_destroyed)
					{
						o.DestroyNow();
					}
				}
			}
			Input.s_back = false;
			Time.time += Time.Step;
		}

		// As in the engine, a behaviour enabled during a pass gets the message from the next pass on.
		private static void SendToStarted(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.FindAll(b => b.m_started && CanRun(b)))
			{
				if (CanRun(mb))
				{
					mb.Send(message);
				}
			}
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!c.m_done && c.Ready(endOfFrame))
				{
					c.Resume();
				}
			}
		}

		private static bool Busy => s_coroutines.Count > 0 || s_invokes.Count > 0 || s_animations.Count > 0 || s_pendingDestroys.Count > 0
			|| s_backPending || GUILayout.s_press != null || s_guiPressed || s_behaviours.Exists(mb => !mb.m_started && CanRun(mb))
			|| s_requestsOnTheirWay > 0 || s_answersUnread > 0;

		public static bool RunUntilIdle(float maxSeconds = 10f)
		{
			float end = Time.time + maxSeconds;
			do
			{
				Frame();
				if (s_requestsOnTheirWay > 0)
				{
					Thread.Sleep((int)(Time.Step * 1000f));
				}
			}
			while (Busy && Time.time < end);
			return !Busy;
		}

		public static void RunFor(float seconds)
		{
			for (float end = Time.time + seconds; Time.time < end;)
			{
				Frame();
			}
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.gameObject.activeInHierarchy && mb.gameObject.Live)
				{
					mb.Send("OnApplicationPause", paused);
				}
			}
			if (paused)
			{
				PlayerPrefs.Save();
			}
		}

		public static void PressBack() => s_backPending = true;

		public static void PressGui(string label) => GUILayout.s_press = label;

		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				go.m_components.ForEach(c => c.m_destroyed = true);
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_pendingDestroys.Clear();
			s_animations.Clear();
			s_building = 0;
			s_backPending = false;
			s_guiPressed = false;
			Input.s_back = false;
			GUILayout.s_press = null;
			GuiDrawn = new string[0];
			Time.time = 0f;
			Time.frameCount = 0;
		}
	}
}
