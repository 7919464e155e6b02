// Replacement for the NGUI UI plug-in, written from its callers: buttons, event triggers, text
// inputs, toggles and sliders hold their value and run their EventDelegate lists on the messages a
// tap sends (OnClick, OnPress) or when their value changes (popups, ScriptOfflineGuard, host input).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// The colour of the widget on the button's object.
	public Color defaultColor
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	public void OnClick() { if (enabled) EventDelegate.Execute(onClick); }
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	public void OnClick() { EventDelegate.Execute(onClick); }
	public void OnPress(bool pressed) { EventDelegate.Execute(pressed ? onPress : onRelease); }
}

// The label shows the value, or defaultText while the value is empty.
public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public string value { get { return mValue; } set { mValue = value ?? ""; UpdateLabel(); } }
	public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

	void UpdateLabel() { if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText; }
}

// Before Start, value is startsActive (set quietly); Start applies it and runs onChange. Turning one toggle of a group on turns the
// others off, and a grouped toggle cannot be turned off directly. onChange runs on every change.
public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; else if (group == 0 || value) Set(value); }
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Start() { mIsActive = !startsActive; mStarted = true; Set(startsActive); }
	public void OnClick() { if (enabled) value = !value; }

	void Set(bool state)
	{
		if (!mStarted) { mIsActive = startsActive = state; return; }
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle t in list.ToArray())
				if (t != null && t != this && t.group == group) t.Set(false);
		mIsActive = state;
		EventDelegate.Execute(onChange);
	}
}

// value is 0..1, read snapped to numberOfSteps; onChange runs when the read value changes.
public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue = 1f;
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before != this.value) EventDelegate.Execute(onChange);
		}
	}
}
