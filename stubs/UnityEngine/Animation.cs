// Stands in for Unity's legacy Animation, AnimationClip, AnimationState, AnimationCurve and Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationState
	{
		internal AnimationClip m_clip;
		internal bool m_playing;
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length => m_clip.length;
		public string name { get; internal set; }
	}

	// A clip plays once: it ends (and rewinds) when its length has passed at its state's speed.
	// Clips are added by the host with AddClip, or by setting clip.
	public class Animation : Behaviour
	{
		[SerializeField] private List<string> m_names = new List<string>();
		[SerializeField] private List<AnimationClip> m_clips = new List<AnimationClip>();
		[SerializeField] private AnimationClip m_clip;
		private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		private readonly List<string> m_queue = new List<string>();

		public AnimationClip clip
		{
			get => m_clip;
			set
			{
				m_clip = value;
				if (value != null && !m_names.Contains(value.name))
				{
					AddClip(value, value.name);
				}
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				int i = m_names.IndexOf(name);
				if (i >= 0 && !m_states.ContainsKey(name))
				{
					m_states[name] = new AnimationState { m_clip = m_clips[i], name = name };
				}
				return i >= 0 ? m_states[name] : null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states.Values)
				{
					if (s.m_playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_states.Remove(newName);
			int i = m_names.IndexOf(newName);
			if (i >= 0)
			{
				m_clips[i] = clip;
				return;
			}
			m_names.Add(newName);
			m_clips.Add(clip);
		}

		public bool IsPlaying(string name) => m_states.TryGetValue(name, out AnimationState s) && s.m_playing;

		public bool Play() => m_clip != null && Play(m_clip.name);

		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null)
			{
				Debug.LogWarning($"The animation state {name} could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in m_states.Values)
			{
				if (s != state)
				{
					s.m_playing = false;
				}
			}
			state.m_playing = true;
			EngineLoop.s_animations.Add(this);
			return true;
		}

		public void PlayQueued(string name)
		{
			if (isPlaying)
			{
				m_queue.Add(name);
			}
			else
			{
				Play(name);
			}
		}

		/// <summary>
		/// This stub ignores fadeLength and does no blending: the queued clip starts at full weight
		/// once nothing plays. Unity instead cross-fades into it over fadeLength seconds.
		/// </summary>
		public void CrossFadeQueued(string name, float fadeLength) => PlayQueued(name);

		public void Stop()
		{
			m_queue.Clear();
			foreach (AnimationState s in m_states.Values)
			{
				s.m_playing = false;
				s.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states.Values)
			{
				s.time = 0f;
			}
		}

		// Posing has nothing to do: the stand-in clips carry no curves.
		public void Sample() { }

		// Advances playing states; returns false once nothing plays or waits in the queue. A disabled or
		// inactive Animation stops.
		internal bool Advance(float dt)
		{
			if (!isActiveAndEnabled)
			{
				Stop();
				return false;
			}
			foreach (AnimationState s in m_states.Values)
			{
				if (s.m_playing)
				{
					s.time += dt * s.speed;
					if (s.time >= s.length || s.time < 0f)
					{
						s.m_playing = false;
						s.time = 0f;
					}
				}
			}
			if (!isPlaying && m_queue.Count > 0)
			{
				string next = m_queue[0];
				m_queue.RemoveAt(0);
				Play(next);
			}
			return isPlaying;
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// Evaluates Hermite segments between keys and holds the end values outside them.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float t)
		{
			if (keys == null || keys.Length == 0)
			{
				return 0f;
			}
			if (t <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				if (t < keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
					return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
						+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
