// Stand-in for the Unity engine: GameObject (components, tag, layer, SetActive, SendMessage, Find by
// name/tag), Component, and Transform (hierarchy, Find by name and path, local and world position and
// scale without rotation).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true, m_prefab, m_dontDestroy;
		readonly Transform m_transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			Attach(m_transform);
			Host.s_objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return m_active && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); } }
		internal bool IsAsset { get { return m_transform.root.gameObject.m_prefab; } }
		internal bool IsLive { get { return !m_destroyed && !IsAsset; } }

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			m_active = value;
			Host.RefreshTree(this);
		}

		internal void Attach(Component c)
		{
			c.m_go = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) Host.s_behaviours.Add(mb);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb) Host.Refresh(mb);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in m_components) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in m_components) if (c is T t) l.Add(t); return l.ToArray(); }

		// Calls the method on every MonoBehaviour of an active object that has it.
		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (Component c in m_components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_destroyed) found |= Host.Call(mb, methodName, true, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.s_objects.ToArray())
				if (go.IsLive && go.activeInHierarchy && (go.name == name || name.Contains('/') && Path(go) == name.TrimStart('/'))) return go;
			return null;
		}
		static string Path(GameObject go) { return go.m_transform.m_parent == null ? go.name : Path(go.m_transform.m_parent.gameObject) + "/" + go.name; }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Host.s_objects.ToArray())
				if (go.IsLive && go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }

		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_go.GetComponent(type); }
		public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
		public void SendMessage(string methodName) { m_go.SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
	}

	public sealed class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }

		/// <summary>
		/// lossyScale and position leave out rotation, since this stub has none, unlike Unity,
		/// where a parent's rotation also changes the child's world position and scale.
		/// </summary>
		public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
			set { localPosition = m_parent == null ? value : Div(value - m_parent.position, m_parent.lossyScale); }
		}
		internal static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			Vector3 pos = position, scale = lossyScale;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays) { position = pos; localScale = p == null ? scale : Div(scale, p.lossyScale); }
			Host.RefreshTree(gameObject);
		}

		// By name among the direct children, or by a path "a/b" from here; inactive children included.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.name == part && !c.m_destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}
}
