// Stand-in for the Unity engine: Resources.Load returns a prefab the host registered under the path,
// else a TextAsset read from DataFolder (path.txt, then .json).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static readonly string[] s_extensions = { ".txt", ".json" };

		public static string DataFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static void RegisterPrefab(string path, GameObject prefab) { s_prefabs[path] = prefab; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// A component type asks for that component of the registered prefab's root.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_prefabs.TryGetValue(path, out GameObject prefab) && prefab != null)
			{
				if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
				if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
			}
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in s_extensions)
			{
				string file = Path.Combine(DataFolder, path + ext);
				if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			}
			return null;
		}
	}
}
