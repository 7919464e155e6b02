// Stand-in for the Unity engine: UnityEngine.Object with Unity's null semantics (a destroyed object
// equals null), Destroy at the end of the frame, DontDestroyOnLoad, and Instantiate,
// which copies a hierarchy and its components' serialized fields, pointing references into the copied
// hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Host.QueueDestroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return Clone(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return Clone(original, parent, worldPositionStays); }

		static T Clone<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Other objects, such as a ScriptableObject, get a shallow MemberwiseClone with the
			// same name, whereas Unity copies their serialized data into a new object named with
			// (Clone).
			if (src == null) return (T)original.MemberwiseClone();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			Host.s_defer++;
			try
			{
				GameObject copy = CloneTree(src, map, pairs);
				copy.name = src.name + "(Clone)";
				foreach (var (from, to) in pairs)
				{
					CopyFields(from, to, map);
					if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
				}
				if (parent != null)
				{
					copy.transform.SetParent(parent, false);
					if (worldPositionStays) { copy.transform.position = src.transform.position; copy.transform.localScale = Transform.Div(src.transform.lossyScale, parent.lossyScale); }
				}
				Host.s_deferred.Add(copy);
				return (T)map[original];
			}
			finally { Host.s_defer--; Host.Flush(); }
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, m_active = src.m_active };
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cc = CloneTree(child.gameObject, map, pairs);
				cc.transform.m_parent = go.transform;
				go.transform.m_children.Add(cc.transform);
			}
			return go;
		}

		static readonly Type[] s_baseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(object) };
		static readonly Dictionary<Assembly, bool> s_copyable = new Dictionary<Assembly, bool>();

		// Unity's rules: public fields and [SerializeField] ones; the engine's own components keep all their state.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && Array.IndexOf(s_baseTypes, t) < 0; t = t.BaseType)
			{
				bool native = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!native && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (CopyValue(f.GetValue(from), map, out object v)) f.SetValue(to, v);
				}
			}
		}

		// False: a type Unity does not serialize (System collections, other libraries); the copy keeps its own.
		static bool CopyValue(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			// Delegates are passed on by reference, so a copy calls the original's targets; Unity
			// does not serialize delegates, so its copy starts with null there.
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return true;
			if (v is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
			if (map.TryGetValue(v, out result)) return true;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = result = na;
				for (int i = 0; i < a.Length; i++) { object e = a.GetValue(i); na.SetValue(CopyValue(e, map, out object ne) ? ne : e, i); }
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = result = nl;
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, out object ne) ? ne : e);
				return true;
			}
			// Any class from an assembly referencing UnityEngine is deep-copied here,
			// [Serializable] or not, and a shared instance stays shared through map; Unity copies
			// only [Serializable] classes, inline, so sharing is lost.
			if (!Copyable(t.Assembly)) { result = null; return false; }
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			map[v] = result = n;
			CopyFields(v, n, map);
			return true;
		}

		static bool Copyable(Assembly asm)
		{
			if (!s_copyable.TryGetValue(asm, out bool ok))
				s_copyable[asm] = ok = asm == typeof(Object).Assembly || asm.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine");
			return ok;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Only the one-type form exists here; Unity also has m_Type1 and m_Type2 and constructors
		/// taking two or three types.
		/// </summary>
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
