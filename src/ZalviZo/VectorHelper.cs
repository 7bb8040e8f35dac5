/*
 * Computes points on straight lines and quadratic curves, and provides coroutines that move a
 * transform along them over a duration. The parameter t is clamped to 0 to 1.
 */
using UnityEngine;
using System.Collections;

namespace ZalviZo
{
	public static class VectorHelper
	{
		public static Vector3 GetPointOnQuadraticCurve(Vector3 p0, Vector3 p1, Vector3 p2, float t)
		{
			t = Mathf.Clamp01(t);
			// Quadratic Bezier form: at t = 0.5 the result is 0.25·p0 + 0.5·p1 + 0.25·p2, so p1
			// pulls the path toward it.
			return Mathf.Pow(1f - t, 2) * p0 + 2f * (1f - t) * t * p1 + Mathf.Pow(t, 2) * p2;
		}
	
		public static Vector3 GetPointOnLine(Vector3 p0, Vector3 p1, float t)
		{
			t = Mathf.Clamp01(t);
			return (1f - t) * p0 + t * p1;
		}
	
		public static IEnumerator InterpolateOverQuadraticCurve( Transform t, float duration, Vector3 p0, Vector3 p1, Vector3 p2 )
		{
			float time = 0f;
			// Time advances by frame time each frame. The final assignment snaps to the end point
			// because the last sampled t is below 1, and a duration of zero or less skips the loop
			// entirely.
			while (time < duration)
			{
				t.position = VectorHelper.GetPointOnQuadraticCurve(p0, p1, p2, time/duration);
				time += Time.deltaTime;
				yield return null;
			}
			t.position = p2;
		}
	
		public static IEnumerator InterpolateToPoint( Transform t, float duration, Vector3 p0, Vector3 p1 )
		{
			float time = 0f;
			while (time < duration)
			{
				t.position = VectorHelper.GetPointOnLine(p0, p1, time/duration);
				time += Time.deltaTime;
				yield return null;
			}
			t.position = p1;
		}
	}
}
