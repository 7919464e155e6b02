// Small builders for scene objects and prefabs: what a scene or prefab file would hold, made in code.
using System;
using System.Reflection;
using UnityEngine;

public static class B
{
	/// <summary>A child object (or a root when parent is null).</summary>
	public static GameObject Obj(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		if (!active)
			go.SetActive(false);
		return go;
	}

	/// <summary>A prefab root: an asset, never live in the scene.</summary>
	public static GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		Host.MarkPrefab(go);
		return go;
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		var l = Obj(parent, name).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	public static UISprite Sprite(GameObject parent, string name, string sprite = "", bool active = true)
	{
		var s = Obj(parent, name, active).AddComponent<UISprite>();
		s.spriteName = sprite;
		return s;
	}

	public static UITexture Texture(GameObject parent, string name)
	{
		return Obj(parent, name).AddComponent<UITexture>();
	}

	/// <summary>An EventDelegate as the editor binds it; arg fills the first parameter.</summary>
	public static EventDelegate Ed(MonoBehaviour target, string method, object arg = null)
	{
		var ed = new EventDelegate(target, method);
		if (arg != null)
			ed.parameters[0].obj = (UnityEngine.Object)arg;
		return ed;
	}

	/// <summary>A button (sprite, collider, UIButton) whose onClick runs target.method; self passes the button.</summary>
	public static GameObject Btn(GameObject parent, string name, MonoBehaviour target, string method, bool self = false, bool active = true)
	{
		var go = Obj(parent, name, active);
		Bind(go, target, method, self ? go : null);
		return go;
	}

	/// <summary>Makes an existing object a button bound to target.method.</summary>
	public static UIButton Bind(GameObject go, MonoBehaviour target, string method, object arg = null)
	{
		if (go.GetComponent<UISprite>() == null && go.GetComponent<UIWidget>() == null)
			go.AddComponent<UISprite>();
		if (go.GetComponent<BoxCollider>() == null)
			go.AddComponent<BoxCollider>();
		var b = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
		if (target != null)
			EventDelegate.Add(b.onClick, Ed(target, method, arg));
		return b;
	}

	/// <summary>A table row template: button bound to target.method(row), hidden children named as the script finds them.</summary>
	public static GameObject Row(GameObject table, string name, MonoBehaviour target, string method, params string[] children)
	{
		var row = Btn(table, name, target, method, true);
		foreach (var c in children)
			Child(row, c);
		return row;
	}

	/// <summary>A child by slash path; the last part's prefix picks the widget: Label_/label_ a UILabel, else a UISprite.</summary>
	public static GameObject Child(GameObject parent, string path)
	{
		var go = parent;
		foreach (var part in path.Split('/'))
		{
			var t = go.transform.Find(part);
			if (t != null) { go = t.gameObject; continue; }
			go = Obj(go, part);
			if (part.StartsWith("Label", StringComparison.OrdinalIgnoreCase))
				go.AddComponent<UILabel>();
			else if (part == "poster")
				go.AddComponent<UITexture>();
			else
				go.AddComponent<UISprite>();
		}
		return go;
	}

	/// <summary>A scroll panel with its table inside.</summary>
	public static GameObject Table(GameObject parent, string panelName, out GameObject table)
	{
		var panel = Obj(parent, panelName);
		panel.AddComponent<UIPanel>();
		panel.AddComponent<UIScrollView>();
		table = Obj(panel, "Table");
		table.AddComponent<UITable>();
		return panel;
	}

	/// <summary>A blank placeholder atlas holding the given sprite names.</summary>
	public static UIAtlas Atlas(string name, params string[] sprites)
	{
		var root = Prefab(name);
		var atlas = root.AddComponent<UIAtlas>();
		foreach (var s in sprites)
			atlas.spriteList.Add(new UISpriteData { name = s });
		return atlas;
	}

	/// <summary>
	/// The popup convention: root (UIPanel, script, UIPlayTween) and its shadow (UISprite, TweenAlpha
	/// fading in 0 to 1, UIEventTrigger). The play tween plays the shadow's fade backwards and its
	/// onFinished holds the script's Closed.
	/// </summary>
	public static GameObject Popup<T>(string name, out T script, out GameObject shadow) where T : MonoBehaviour
	{
		var root = Prefab(name);
		root.AddComponent<UIPanel>();
		shadow = Obj(root, "Sprite_shadow");
		var sp = shadow.AddComponent<UISprite>();
		sp.alpha = 0f;
		var fade = shadow.AddComponent<TweenAlpha>();
		fade.from = 0f;
		fade.to = 1f;
		fade.duration = 0.3f;
		shadow.AddComponent<BoxCollider>();
		shadow.AddComponent<UIEventTrigger>();
		script = root.AddComponent<T>();
		Set(script, "m_sprite_shadow", shadow);
		var play = root.AddComponent<UIPlayTween>();
		play.tweenTarget = shadow;
		play.playDirection = AnimationOrTween.Direction.Reverse;
		if (typeof(T).GetMethod("Closed") != null)
			EventDelegate.Add(play.onFinished, new EventDelegate(script, "Closed"));
		return root;
	}

	/// <summary>Sets a field by name (public or [SerializeField]); used where the same field is on many scripts.</summary>
	public static void Set(object target, string field, object value)
	{
		var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (f == null)
			throw new MissingFieldException(target.GetType().Name, field);
		f.SetValue(target, value);
	}
}
