// Stands in for UnityEngine.MonoBehaviour: messages by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		internal bool m_awoken, m_onEnableSent, m_started;

		// The most-derived declaration of a method by name, non-public included (a subclass's private
		// Awake hides its base class's one).
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!s_methods.TryGetValue((type, name), out MethodInfo found))
			{
				for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					found = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name);
				}
				s_methods[(type, name)] = found;
			}
			return found;
		}

		// Calls a message if the class has one; an exception in it is logged and play goes on.
		internal object Send(string message, params object[] args)
		{
			MethodInfo m = FindMethod(GetType(), message);
			if (m == null || m.GetParameters().Length != args.Length)
			{
				return null;
			}
			try
			{
				return m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal void Awaken()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				EngineLoop.s_behaviours.Add(this);
				Send("Awake");
			}
			if (m_enabled && !m_onEnableSent && gameObject.activeInHierarchy && !m_destroyed)
			{
				m_onEnableSent = true;
				Send("OnEnable");
			}
		}

		internal void Disabled(bool deactivated)
		{
			if (m_onEnableSent)
			{
				m_onEnableSent = false;
				Send("OnDisable");
			}
			if (deactivated)
			{
				StopAllCoroutines();
			}
		}

		internal override void EnabledChanged()
		{
			if (m_enabled && gameObject.activeInHierarchy && gameObject.Live)
			{
				Awaken();
			}
			else if (!m_enabled)
			{
				Disabled(false);
			}
		}

		internal override void DestroyNow()
		{
			Disabled(true);
			if (m_awoken && !m_destroyed)
			{
				Send("OnDestroy");
			}
			EngineLoop.s_behaviours.Remove(this);
			EngineLoop.s_invokes.RemoveAll(i => i.m_owner == this);
			base.DestroyNow();
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);

		public Coroutine StartCoroutine(string methodName)
		{
			// A name with no matching method throws a NullReferenceException in this stub, unlike
			// Unity, which logs an error instead.
			return Run((IEnumerator)FindMethod(GetType(), methodName).Invoke(this, null), methodName);
		}

		private Coroutine Run(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy || !gameObject.Live)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = this, m_routine = routine, m_method = methodName };
			EngineLoop.s_coroutines.Add(c);
			c.Resume();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineLoop.s_coroutines.ToArray())
			{
				if (c.m_owner == this && c.m_method == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineLoop.s_coroutines.ToArray())
			{
				if (c.m_owner == this)
				{
					c.Stop();
				}
			}
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.s_invokes.Add(new Invocation { m_owner = this, m_method = methodName, m_time = Time.time + time, m_frame = Time.frameCount });
		}
	}

	internal sealed class Invocation
	{
		internal MonoBehaviour m_owner;
		internal string m_method;
		internal float m_time;
		internal int m_frame;

		internal bool Due => Time.time >= m_time && Time.frameCount > m_frame;
	}
}
