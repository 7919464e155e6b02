// Stand-in for the Unity engine: SceneManager. A scene is built by the builder the host registered
// under its name (none: an empty scene). A single load destroys the scene's objects but those kept by
// DontDestroyOnLoad; an additive one only adds. Asked for during a frame, a load happens at the end of
// that frame (LoadSceneAsync: see AsyncOperation); asked for outside a frame, LoadScene happens at once.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static readonly List<AsyncOperation> s_loads = new List<AsyncOperation>();

		public static void RegisterScene(string name, Action builder) { s_builders[name] = builder; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Console.WriteLine("LoadScene: " + sceneName);
			if (Host.s_inFrame) s_loads.Add(new AsyncOperation { m_scene = sceneName, m_additive = mode == LoadSceneMode.Additive, progress = 0.9f });
			else Build(sceneName, mode == LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Console.WriteLine("LoadScene: " + sceneName);
			var op = new AsyncOperation { m_scene = sceneName, m_additive = mode == LoadSceneMode.Additive };
			s_loads.Add(op);
			return op;
		}

		// End of frame: loading operations reach 0.9; those allowed to activate are built.
		internal static void ProcessLoads()
		{
			foreach (AsyncOperation op in s_loads.ToArray())
			{
				if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
				if (!op.allowSceneActivation) continue;
				s_loads.Remove(op);
				Build(op.m_scene, op.m_additive);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		internal static void ResetState() { s_loads.Clear(); }

		static void Build(string name, bool additive)
		{
			if (!additive)
				foreach (GameObject go in Host.Roots()) if (!go.m_dontDestroy) Host.DestroyNow(go);
			if (!s_builders.TryGetValue(name, out Action builder)) return;
			Host.s_defer++;
			try { builder(); }
			finally { Host.s_defer--; Host.Flush(); }
		}
	}
}
