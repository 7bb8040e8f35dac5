// Stands in for UnityEngine.Object and ScriptableObject: names, destroyed-is-null, Destroy, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string m_name = "";
		internal bool m_destroyed;

		public virtual string name { get => m_name; set => m_name = value; }

		private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && m_destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				EngineLoop.s_pendingDestroys.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow() => m_destroyed = true;

		// No scene is ever unloaded in the stand-in, so every object already outlives loads.
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go)
			{
				return go.Clone();
			}
			if (original is Component c)
			{
				GameObject clone = c.gameObject.Clone();
				return clone.GetComponents<Component>()[c.gameObject.m_components.IndexOf(c)];
			}
			Object copy = original.CloneAsset();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal virtual Object CloneAsset()
		{
			Object copy = (Object)Activator.CreateInstance(GetType(), true);
			CopySerializedFields(this, copy, null);
			return copy;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.s_objects)
			{
				if (go.activeInHierarchy && go.Live)
				{
					foreach (Component c in go.m_components)
					{
						if (type.IsInstanceOfType(c))
						{
							return c;
						}
					}
				}
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in EngineLoop.s_objects)
			{
				if (go.activeInHierarchy && go.Live)
				{
					foreach (Component c in go.m_components)
					{
						if (c is T t)
						{
							found.Add(t);
						}
					}
				}
			}
			return found.ToArray();
		}

		// Serialized fields as Unity keeps them: public or [SerializeField], not static, const, readonly or [NonSerialized].
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && IsSerializable(f.FieldType))
					{
						yield return f;
					}
				}
			}
		}

		private static bool IsSerializable(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType)
			{
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		internal static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
			}
		}

		// References into the cloned hierarchy are re-pointed through the map; other objects are shared,
		// plain serializable classes, arrays and lists are copied as Unity's serializer would.
		private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _:
					return value;
				case Array a:
					Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
					{
						arr.SetValue(CloneValue(a.GetValue(i), map, depth), i);
					}
					return arr;
				case IList list:
					IList copy = (IList)Activator.CreateInstance(list.GetType());
					foreach (object item in list)
					{
						copy.Add(CloneValue(item, map, depth));
					}
					return copy;
			}
			Type t = value.GetType();
			if (t.IsValueType || depth >= 10)
			{
				return value;
			}
			object inner = Activator.CreateInstance(t, true);
			CopySerializedFields(value, inner, map, depth + 1);
			return inner;
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only constructs the object in this stub; Unity's CreateInstance also calls the new
		/// ScriptableObject's Awake and OnEnable.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
