// Stands in for UnityEngine.Component, Behaviour and Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.transform;
		public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

		internal override void DestroyNow()
		{
			m_destroyed = true;
			m_gameObject.m_components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					EnabledChanged();
				}
			}
		}

		public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;

		internal virtual void EnabledChanged() { }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

		public Transform parent
		{
			get => m_parent;
			set => SetParent(value, true);
		}

		/// <summary>
		/// Nothing stops p from being this transform or one of its descendants, while Unity refuses
		/// a parent that would make a loop.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			Detach();
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = Vector3.Scale(scale, Inverse(ps));
			}
			gameObject.ActivationChanged(was);
		}

		internal void Detach()
		{
			m_parent?.m_children.Remove(this);
			m_parent = null;
		}

		internal void CopyLocal(Transform t)
		{
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
		}

		private Matrix4x4 LocalMatrix => Matrix4x4.TRS(localPosition, localRotation, localScale);

		public Matrix4x4 localToWorldMatrix => m_parent == null ? LocalMatrix : m_parent.localToWorldMatrix * LocalMatrix;

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Matrix4x4 inv = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Inverse(localScale))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(localRotation), Vector3.one)
					* Matrix4x4.TRS(-localPosition, Quaternion.identity, Vector3.one);
				return m_parent == null ? inv : inv * m_parent.worldToLocalMatrix;
			}
		}

		// A zero scale has no inverse; it is taken as zero so positions stay finite.
		private static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z);

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

		public Vector3 position
		{
			get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
			set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}

		public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

		public Vector3 localEulerAngles
		{
			get => localRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
	}
}
