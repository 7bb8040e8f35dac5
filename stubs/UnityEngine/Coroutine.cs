// Stands in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A running coroutine. What it yielded decides when it goes on: a Coroutine or an IEnumerator
	// (run as a nested coroutine) when that has finished, WaitForSeconds after that simulated time,
	// WaitForEndOfFrame at the end of this frame, anything else on the next frame.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_method;
		internal bool m_done;
		private object m_wait;
		private int m_frame;
		private float m_until;

		internal void Resume()
		{
			try
			{
				if (!m_routine.MoveNext())
				{
					Stop();
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Stop();
				return;
			}
			m_wait = m_routine.Current;
			m_frame = Time.frameCount;
			if (m_wait is WaitForSeconds w)
			{
				m_until = Time.time + w.m_seconds;
			}
			else if (m_wait is IEnumerator nested)
			{
				m_wait = m_owner.StartCoroutine(nested);
			}
		}

		internal bool Ready(bool endOfFrame)
		{
			switch (m_wait)
			{
				case Coroutine c when !endOfFrame:
					return c.m_done;
				case WaitForEndOfFrame _:
					return endOfFrame || Time.frameCount > m_frame;
				case var _ when endOfFrame:
					return false;
				case WaitForSeconds _:
					return Time.time >= m_until && Time.frameCount > m_frame;
				default:
					return Time.frameCount > m_frame;
			}
		}

		internal void Stop()
		{
			m_done = true;
			EngineLoop.s_coroutines.Remove(this);
		}
	}
}
