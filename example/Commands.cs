// The host's typed commands (one a line): they pass taps, keys and text on to the game as Unity's
// input would, and print what is on screen. PATH is a slash path from a scene root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Commands
{
	/// <summary>Frames run after each command, so its results show.</summary>
	public static int FramesAfter = 30;
	/// <summary>Real milliseconds slept per frame, so server replies arrive between frames.</summary>
	public static int SleepMs = 3;
	/// <summary>The in-process server, if the host started one (for `alert`).</summary>
	public static GameServer.Server Server;
	public static bool Quit;

	public const string Help = "commands: frames N | tap PATH | call PATH METHOD [ARG] | type PATH TEXT | toggle PATH on|off"
		+ " | slide PATH VALUE | back | pause | resume | open PREFAB | show [PATH] | alert TEXT | tapjoy N | quit";

	public static void Step(int n)
	{
		for (int i = 0; i < n && !Host.QuitRequested; i++)
		{
			Host.Frame();
			if (SleepMs > 0)
				Thread.Sleep(SleepMs);
		}
	}

	public static void Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
			return;
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		var t = Tokens(rest);
		switch (cmd)
		{
		case "frames": Step(int.Parse(rest)); return;
		case "show": Console.Write(Show(rest.Length == 0 ? null : Need(rest))); return;
		case "quit": Quit = true; return;
		case "help": Console.WriteLine(Help); return;
		case "tap": Tap(Need(rest)); break;
		case "call": Call(Need(t[0]), t[1], t.Count > 2 ? t[2] : null); break;
		case "type": Need(t[0]).GetComponent<UIInput>().value = AfterFirst(rest); break;
		case "toggle": Need(t[0]).GetComponent<UIToggle>().value = t[1] == "on"; break;
		case "slide": Need(t[0]).GetComponent<UISlider>().value = float.Parse(t[1], CultureInfo.InvariantCulture); break;
		case "back": Host.PressBack(); break;
		case "pause": Host.SetPaused(true); break;
		case "resume": Host.SetPaused(false); break;
		case "open": Open(rest); break;
		case "alert": (Server ?? throw new InvalidOperationException("the server runs in its own console: type alert there")).Alert(rest); break;
		case "tapjoy": TapjoyManager.PendingBalance = int.Parse(rest); break;
		default: throw new ArgumentException("unknown command '" + cmd + "'; " + Help);
		}
		Step(FramesAfter);
	}

	/// <summary>Splits on spaces; "double quotes" keep a token with spaces.</summary>
	static List<string> Tokens(string s)
	{
		var list = new List<string>();
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == ' ')
				continue;
			int end = s[i] == '"' ? s.IndexOf('"', i + 1) : s.IndexOf(' ', i);
			if (end < 0)
				end = s.Length;
			list.Add(s[i] == '"' ? s.Substring(i + 1, end - i - 1) : s.Substring(i, end - i));
			i = end;
		}
		return list;
	}

	/// <summary>The text after the first token, without surrounding quotes.</summary>
	static string AfterFirst(string s)
	{
		int end = s.StartsWith("\"") ? s.IndexOf('"', 1) + 1 : s.IndexOf(' ');
		var text = end <= 0 ? string.Empty : s.Substring(end).Trim();
		return text.Length > 1 && text[0] == '"' && text[^1] == '"' ? text.Substring(1, text.Length - 2) : text;
	}

	/// <summary>The object at a slash path from a scene root (the first part names the root), or null.</summary>
	public static GameObject Find(string path)
	{
		var parts = path.Trim('/').Split('/', 2);
		foreach (var root in Host.Roots())
		{
			if (root == null || root.name != parts[0])
				continue;
			if (parts.Length == 1)
				return root;
			var t = root.transform.Find(parts[1]);
			if (t != null)
				return t.gameObject;
		}
		return null;
	}

	static GameObject Need(string path) => Find(path.Trim('"')) ?? throw new ArgumentException("no object at " + path);

	/// <summary>A touch: the press and the release, then the click.</summary>
	static void Tap(GameObject go)
	{
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick");
	}

	/// <summary>Runs METHOD on the object's components as a bound button (or SendMessage) would; the
	/// argument is the object at ARG when one is there, else the text itself.</summary>
	static void Call(GameObject go, string method, string arg)
	{
		int n = arg == null ? 0 : 1;
		bool found = false;
		foreach (var c in go.GetComponents<MonoBehaviour>())
		{
			var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == n
					&& (n == 0 || Arg(arg, x.GetParameters()[0].ParameterType, out _)));
			if (m == null)
				continue;
			found = true;
			object[] args = null;
			if (n == 1)
			{
				Arg(arg, m.GetParameters()[0].ParameterType, out var v);
				args = new[] { v };
			}
			var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
			if (r is IEnumerator e)
				c.StartCoroutine(e);
		}
		if (!found)
			throw new ArgumentException("no method " + method + " on " + go.name);
	}

	static bool Arg(string arg, Type type, out object value)
	{
		value = null;
		var go = Find(arg);
		if (type == typeof(GameObject)) value = go;
		else if (typeof(Component).IsAssignableFrom(type)) value = go == null ? null : go.GetComponent(type);
		else if (type == typeof(string)) value = arg;
		else if (type.IsEnum && Enum.TryParse(type, arg, true, out var e)) value = e;
		else
		{
			try { value = Convert.ChangeType(arg, type, CultureInfo.InvariantCulture); }
			catch (Exception) { }
		}
		return value != null;
	}

	/// <summary>Puts a prefab (by name, or a Resources path) under the popup parent, as a scene holds it.</summary>
	static void Open(string name)
	{
		var prefab = Prefabs.Get(name) ?? Resources.Load<GameObject>(name) ?? throw new ArgumentException("no prefab " + name);
		var parent = GameObject.FindGameObjectWithTag("PopupParent") ?? throw new InvalidOperationException("no popup parent");
		var go = UnityEngine.Object.Instantiate(prefab, parent.transform, false);
		go.SetActive(true);
		// The full shop flies bought items to the lobby's gem label, which a scene links.
		var shop = go.GetComponent<ScriptPopupShop>();
		if (shop != null)
		{
			var gem = parent.transform.parent.Find("UI/Top/MoneyPanel/Label_gem");
			shop.Link_fly_target(gem != null ? gem.gameObject : parent);
		}
	}

	/// <summary>The active objects as an indented tree, with labels' texts, sprites' names and toggles' states.</summary>
	public static string Show(GameObject go = null)
	{
		var sb = new StringBuilder();
		if (go != null)
			Show(go, 0, sb);
		else
			foreach (var root in Host.Roots())
				Show(root, 0, sb);
		return sb.ToString();
	}

	static void Show(GameObject go, int depth, StringBuilder sb)
	{
		if (go == null || !go.activeSelf)
			return;
		sb.Append(' ', depth * 2).Append(go.name);
		var label = go.GetComponent<UILabel>();
		if (label != null && label.enabled)
			sb.Append(" \"").Append(label.text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
		var sprite = go.GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			sb.Append(" [").Append(sprite.spriteName).Append(']');
		var toggle = go.GetComponent<UIToggle>();
		if (toggle != null)
			sb.Append(toggle.value ? " (on)" : " (off)");
		sb.Append('\n');
		for (int i = 0; i < go.transform.childCount; i++)
			Show(go.transform.GetChild(i).gameObject, depth + 1, sb);
	}
}
