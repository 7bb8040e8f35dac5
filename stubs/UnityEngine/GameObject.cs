// Stands in for UnityEngine.GameObject: components, hierarchy activation, SendMessage and cloning.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		// A prefab (template) object is not in the scene: it gets no messages and no search finds it.
		internal bool m_template;

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool Live => !m_template && !m_destroyed;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_template = EngineLoop.s_building > 0;
			transform = new Transform { m_gameObject = this };
			m_components.Add(transform);
			EngineLoop.s_objects.Add(this);
		}

		/// <summary>
		/// The whole name must match here, while Unity's GameObject.Find treats a name with '/' as
		/// a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.s_objects)
			{
				if (go.name == name && go.activeInHierarchy && go.Live)
				{
					return go;
				}
			}
			return null;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			m_activeSelf = value;
			ActivationChanged(was);
		}

		// Sends Awake/OnEnable or OnDisable through the subtree when its activity in the hierarchy changed.
		internal void ActivationChanged(bool was)
		{
			bool now = activeInHierarchy;
			if (!Live || was == now)
			{
				return;
			}
			if (now)
			{
				Activate();
			}
			else
			{
				Deactivate();
			}
		}

		internal void Activate()
		{
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour mb && activeInHierarchy)
				{
					mb.Awaken();
				}
			}
			foreach (Transform child in transform.m_children.ToArray())
			{
				if (child.gameObject.activeInHierarchy)
				{
					child.gameObject.Activate();
				}
			}
		}

		internal void Deactivate()
		{
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					mb.Disabled(true);
				}
			}
			foreach (Transform child in transform.m_children.ToArray())
			{
				if (child.gameObject.m_activeSelf)
				{
					child.gameObject.Deactivate();
				}
			}
		}

		internal override void DestroyNow()
		{
			if (activeInHierarchy && Live)
			{
				Deactivate();
			}
			transform.Detach();
			DestroyTree();
		}

		private void DestroyTree()
		{
			foreach (Transform child in transform.m_children.ToArray())
			{
				child.gameObject.DestroyTree();
			}
			foreach (Component c in m_components.ToArray())
			{
				c.DestroyNow();
			}
			m_destroyed = true;
			EngineLoop.s_objects.Remove(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default;
		}

		public Component GetComponent(Type type) => m_components.Find(type.IsInstanceOfType);

		public T[] GetComponents<T>() => m_components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.m_children)
			{
				child.gameObject.Collect(found, includeInactive);
			}
		}

		// Calls the named method on each behaviour that has it, with the value where the method takes one.
		public void SendMessage(string methodName, object value)
		{
			// When no behaviour has the method, nothing happens here, while Unity's SendMessage by
			// default logs an error for a message with no receiver.
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			{
				MethodInfo m = MonoBehaviour.FindMethod(mb.GetType(), methodName);
				if (m != null)
				{
					mb.Send(methodName, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
				}
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_type) == null)
				{
					AddComponent(req.m_type);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb && Live && activeInHierarchy)
			{
				mb.Awaken();
			}
			return c;
		}

		// Instantiate: copies the hierarchy, then the components' serialized fields with references into
		// the copy re-pointed, then wakes the copy if it is in the scene and active.
		internal GameObject Clone()
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(map);
			copy.name = name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopySerializedFields(c, pair.Value, map);
					if (c is Behaviour b)
					{
						((Behaviour)pair.Value).m_enabled = b.m_enabled;
					}
				}
			}
			if (copy.Live && copy.activeInHierarchy)
			{
				copy.Activate();
			}
			return copy;
		}

		private GameObject CloneTree(Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(name) { m_activeSelf = m_activeSelf, layer = layer };
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.CopyLocal(transform);
			foreach (Component c in m_components)
			{
				if (!(c is Transform))
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.m_gameObject = copy;
					copy.m_components.Add(cc);
					map[c] = cc;
				}
			}
			foreach (Transform child in transform.m_children)
			{
				GameObject childCopy = child.gameObject.CloneTree(map);
				childCopy.transform.m_parent = copy.transform;
				copy.transform.m_children.Add(childCopy.transform);
			}
			return copy;
		}
	}
}
