// Stand-in for the Unity engine: the player loop, driven by the host one frame at a time. Awake and
// OnEnable run when an object becomes active in the scene (deferred while a scene is built or an
// object copied); each frame runs Start, Update, Invokes, coroutines, the destruction asked for
// (OnDisable, OnDestroy), end-of-frame coroutines (then their destruction), and the scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public static float FrameStep { get; set; } = 1f / 30f;
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; set; }

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_routines = new List<Coroutine>();
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static readonly List<Object> s_toDestroy = new List<Object>();
		internal static readonly List<GameObject> s_deferred = new List<GameObject>();
		internal static int s_defer;
		internal static bool s_inFrame;
		static bool s_backPending;
		const float Eps = 1e-4f;

		internal class Invocation { public MonoBehaviour owner; public string method; public float time; }

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			FrameCount++;
			// Time moves by the fixed FrameStep on each call, unlike Unity, where deltaTime
			// follows the real time between frames.
			Time.Advance(FrameStep);
			Input.s_back = s_backPending;
			s_backPending = false;
			s_inFrame = true;
			try
			{
				// Each frame sends only Start and Update to behaviours; unlike Unity, the loop
				// sends no FixedUpdate or LateUpdate.
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (mb.m_on && !mb.m_started) { mb.m_started = true; Call(mb, "Start"); }
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (mb.m_on && mb.m_started) Call(mb, "Update");

				foreach (Invocation inv in s_invokes.ToArray())
				{
					if (!s_invokes.Contains(inv) || Time.time + Eps < inv.time) continue;
					s_invokes.Remove(inv);
					if (!inv.owner.m_destroyed) Call(inv.owner, inv.method);
				}

				foreach (Coroutine c in s_routines.ToArray())
				{
					if (c.m_done || c.m_endOfFrame || c.m_waitCo != null) continue;
					if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) { c.m_done = true; continue; }
					bool ready = c.m_waitOp != null ? c.m_waitOp.isDone
						: FrameCount > c.m_waitFrame && (c.m_waitUntil < 0f || Time.time + Eps >= c.m_waitUntil);
					if (ready) Step(c);
				}
				DestroyQueued();
				foreach (Coroutine c in s_routines.Where(r => r.m_endOfFrame && !r.m_done).ToArray()) Step(c);
				DestroyQueued();
				SceneManager.ProcessLoads();
			}
			finally
			{
				s_inFrame = false;
				Input.s_back = false;
				s_routines.RemoveAll(c => c.m_done);
			}
		}

		public static void PressBack() { s_backPending = true; }

		public static void SetPaused(bool paused)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_awoken && !mb.m_destroyed && mb.m_go.IsLive && mb.m_go.activeInHierarchy)
					Call(mb, "OnApplicationPause", true, paused);
		}

		public static void Reset()
		{
			foreach (GameObject go in Roots()) DestroyNow(go);
			s_toDestroy.Clear();
			s_routines.Clear();
			s_invokes.Clear();
			s_deferred.Clear();
			s_defer = 0;
			s_backPending = false;
			Input.s_back = false;
			FrameCount = 0;
			Time.Reset();
			QuitRequested = false;
			SceneManager.ResetState();
			PlayerPrefs.Load();
		}

		public static void MarkPrefab(GameObject root)
		{
			root.m_prefab = true;
			RefreshTree(root);
		}

		public static GameObject[] Roots() { return s_objects.Where(go => go.transform.m_parent == null && go.IsLive).ToArray(); }

		// ---- engine internals ----

		internal static void Flush()
		{
			while (s_defer == 0 && s_deferred.Count > 0)
			{
				GameObject[] list = s_deferred.ToArray();
				s_deferred.Clear();
				foreach (GameObject go in list) if (!go.m_destroyed) RefreshTree(go);
			}
		}

		internal static void RefreshTree(GameObject go)
		{
			if (s_defer > 0) { s_deferred.Add(go); return; }
			foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
			foreach (Transform t in go.transform.m_children.ToArray()) RefreshTree(t.gameObject);
		}

		// Brings Awake/OnEnable/OnDisable up to date with the object's state.
		internal static void Refresh(MonoBehaviour mb)
		{
			GameObject go = mb.m_go;
			if (s_defer > 0) { s_deferred.Add(go); return; }
			if (!mb.m_awoken && Live(mb)) { mb.m_awoken = true; Call(mb, "Awake"); }
			bool on = mb.m_awoken && mb.m_enabled && Live(mb);
			if (!go.activeInHierarchy || !go.IsLive) StopCoroutines(mb);
			if (on == mb.m_on) return;
			mb.m_on = on;
			Call(mb, on ? "OnEnable" : "OnDisable");
		}

		static bool Live(MonoBehaviour mb) { return !mb.m_destroyed && mb.m_go.IsLive && mb.m_go.activeInHierarchy; }

		static void StopCoroutines(MonoBehaviour mb) { foreach (Coroutine c in s_routines) if (c.m_owner == (object)mb) c.m_done = true; }

		static void DestroyQueued()
		{
			for (int i = 0; i < s_toDestroy.Count; i++) DestroyNow(s_toDestroy[i]);
			s_toDestroy.Clear();
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			// Destroying an object whose GameObject is an asset is silently skipped here, whereas
			// Unity refuses it and logs an error.
			if (go != null && go.IsAsset) return;
			if (!s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
		}

		// All OnDisable, then all OnDestroy, while the whole hierarchy is still there; then it is gone.
		internal static void DestroyNow(Object obj)
		{
			// A Transform is skipped without a message, whereas Unity logs an error saying a
			// Transform cannot be destroyed and the GameObject should be destroyed instead.
			if (ReferenceEquals(obj, null) || obj.m_destroyed || obj is Transform) return;
			var objects = new List<GameObject>();
			if (obj is GameObject go) Collect(go, objects);
			Component[] comps = obj is Component one ? new[] { one } : objects.SelectMany(g => g.m_components).ToArray();
			foreach (Component c in comps)
				if (c is MonoBehaviour mb && mb.m_on) { mb.m_on = false; Call(mb, "OnDisable"); }
			foreach (Component c in comps)
				if (c is MonoBehaviour mb)
				{
					if (mb.m_awoken) Call(mb, "OnDestroy");
					StopCoroutines(mb);
					s_invokes.RemoveAll(i => i.owner == (object)mb);
				}
			foreach (Component c in comps) { c.m_destroyed = true; if (obj is Component) c.m_go.m_components.Remove(c); }
			foreach (GameObject g in objects) { g.m_destroyed = true; s_objects.Remove(g); }
			if (objects.Count > 0) objects[0].transform.m_parent?.m_children.Remove(objects[0].transform);
			obj.m_destroyed = true;
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.m_children) Collect(t.gameObject, list);
		}

		// Runs a coroutine until its next yield and records what it waits for.
		internal static void Step(Coroutine c)
		{
			c.m_endOfFrame = false;
			c.m_waitOp = null;
			c.m_waitUntil = -1f;
			while (!c.m_done)
			{
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); c.m_done = true; return; }
				if (c.m_done) return;
				if (!more)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count > 0) continue;
					c.m_done = true;
					foreach (Coroutine w in c.m_waiters.ToArray())
						if (!w.m_done && w.m_waitCo == c) { w.m_waitCo = null; Step(w); }
					return;
				}
				object y = top.Current;
				c.m_waitFrame = FrameCount;
				switch (y)
				{
					case IEnumerator e: c.m_stack.Push(e); continue;
					case Coroutine co:
						if (co.m_done) continue;
						c.m_waitCo = co;
						co.m_waiters.Add(c);
						return;
					case WaitForSeconds w: c.m_waitUntil = Time.time + w.m_seconds; return;
					case WaitForEndOfFrame _: c.m_endOfFrame = true; return;
					case AsyncOperation op: c.m_waitOp = op; return;
					default: return;
				}
			}
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

		// Sends a message: the instance method of that name (any access, base classes too) with no
		// parameter, or with one when an argument is given. Exceptions are logged, as Unity does.
		internal static bool Call(MonoBehaviour mb, string name, bool withArg = false, object arg = null)
		{
			Type type = mb.GetType();
			if (!s_methods.TryGetValue((type, name, withArg), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && !x.IsGenericMethod && x.GetParameters().Length <= (withArg ? 1 : 0));
				s_methods[(type, name, withArg)] = m;
			}
			if (m == null) return false;
			try
			{
				object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { arg } : null, null);
				// A message that returns IEnumerator starts as a coroutine whatever its name,
				// whereas Unity does this for Start but reports an error for Awake, OnEnable or
				// Update written as coroutines.
				if (r is IEnumerator e && !mb.m_destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
			}
			catch (Exception e) { LogException(e); }
			return true;
		}

		internal static void LogException(Exception e) { Debug.LogError(e.ToString()); }
	}
}
