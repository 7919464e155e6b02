// Replacement for the NGUI UI plug-in, written from its callers: UITweener moves its factor 0..1 over
// `duration` (after `delay`) on the frame time, samples TweenAlpha (the UIWidget/UIPanel alpha on its
// object) or TweenPosition (localPosition), disables itself when done and runs onFinished.
// UIPlayTween.Play(bool) plays the tweens of its target in the prefab's direction and runs its
// onFinished once all of them are done (popups' Close, ScriptPopupEyeCatch, lobby scenes).
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	internal UIPlayTween mPlayer;
	float mDir = 1f;
	float mStartTime;
	bool mStarted;

	protected virtual void Start() { DoUpdate(); }
	protected virtual void Update() { DoUpdate(); }

	void DoUpdate()
	{
		float delta = Time.unscaledDeltaTime;
		float time = Time.unscaledTime;
		if (!mStarted) { delta = 0f; mStarted = true; mStartTime = time + delay; }
		if (time < mStartTime) return;
		mFactor += duration > 0f ? mDir * delta / duration : mDir;
		if (duration > 0f && mFactor >= 0f && mFactor <= 1f) { OnUpdate(mFactor, false); return; }

		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor, true);
		enabled = false;
		EventDelegate.Execute(onFinished);
		UIPlayTween p = mPlayer;
		mPlayer = null;
		if (p != null) p.TweenFinished();
	}

	public void Play(bool forward = true)
	{
		mDir = forward ? 1f : -1f;
		if (!enabled) { enabled = true; mStarted = false; }
		DoUpdate();
	}

	public void PlayForward() { Play(true); }

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDir < 0f ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : 1f; }
		set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	int mActive;

	// Play(true) plays in playDirection, Play(false) against it.
	public void Play(bool forward = true)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweens = go.GetComponents<UITweener>();
		if (tweens.Length == 0) { EventDelegate.Execute(onFinished); return; }
		if (!go.activeSelf) go.SetActive(true);

		bool fwd = playDirection == AnimationOrTween.Direction.Reverse ? !forward : forward;
		mActive = tweens.Length;
		foreach (UITweener tw in tweens)
		{
			tw.mPlayer = this;
			tw.Play(fwd);
		}
	}

	internal void TweenFinished() { if (--mActive == 0) EventDelegate.Execute(onFinished); }
}
