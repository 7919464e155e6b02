// Replacement for the NGUI UI plug-in, written from its callers: the widgets keep the state the
// scripts set and read (alpha, color, size, depth, anchors' absolute, text, sprite, texture); nothing
// is drawn. UIRect is the common base that TweenAlpha fades (UIWidget or UIPanel).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint { public int absolute; }

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public override float alpha { get { return color.a; } set { color.a = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int maxLineCount;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	public int depth;
	public float width;
	public float height;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

[Serializable]
public class UISpriteData { public string name = "Sprite"; }

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}
