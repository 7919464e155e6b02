// Replacement for the NGUI UI plug-in, written from its callers: UITable.Reposition lays the active
// children out in one row with `padding` around each widget; UIScrollView.ResetPosition puts the
// scroll view back where it started; UICenterOnChild, when switched on, centres the scroll view above
// it on its nearest active child.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public Vector2 padding = Vector2.zero;

	public void Reposition()
	{
		float x = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			UIWidget w = t.GetComponent<UIWidget>();
			float cw = (w != null ? w.width : 0) + padding.x * 2f;
			t.localPosition = new Vector3(x, 0f, t.localPosition.z);
			x += cw;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	bool mHasOrigin;
	Vector3 mOrigin;

	void Awake() { Remember(); }
	void Remember() { if (!mHasOrigin) { mHasOrigin = true; mOrigin = transform.localPosition; } }

	public void ResetPosition() { Remember(); transform.localPosition = mOrigin; }
}

public class UICenterOnChild : MonoBehaviour
{
	void OnEnable()
	{
		Transform panel = transform;
		while (panel != null && panel.GetComponent<UIScrollView>() == null) panel = panel.parent;
		if (panel == null) return;
		Vector3 best = Vector3.zero;
		bool found = false;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform c = transform.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			Vector3 p = Vector3.zero;
			for (Transform t = c; t != panel; t = t.parent) p += t.localPosition;
			if (!found || (p + panel.localPosition).sqrMagnitude < (best + panel.localPosition).sqrMagnitude) best = p;
			found = true;
		}
		if (found) panel.localPosition = -best;
	}
}
