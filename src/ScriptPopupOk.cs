/*
 * Shows a message popup with one or two buttons and sends each way of dismissing it to NGUI event
 * delegates that the caller supplies. The caller picks one init_ok or init_yes_no overload. That
 * overload wires delegates onto the OK, cancel, close and shadow click lists and fills the title
 * and text labels. Update keeps the popup in CREATED until the shadow's opening fade stops, and
 * from then on treats the back key as a close-button click. Close plays the popup's tween forward,
 * but only from READY_TOUCH, and Closed destroys the object once the shadow has faded below 0.1
 * alpha.
 */
using System;
using UnityEngine;

public class ScriptPopupOk : MonoBehaviour
{
	public enum UI_STATE
	{
		CREATED,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	}

	/// <summary>
	/// Lifecycle state: CREATED until the opening fade ends, READY_TOUCH while input is accepted,
	/// CLOSE_ANI after Close, and CLOSED just before destruction.
	/// </summary>
	public ScriptPopupOk.UI_STATE m_UI_SATATE;

	public GameObject m_titleLabel;

	public GameObject m_textLabel;

	public GameObject m_sprite_shadow;

	public GameObject m_BtnOk;

	/// <summary>
	/// String handed to the OK delegate, which reads this field by name when it fires, so it must
	/// stay public under this exact name.
	/// </summary>
	public string m_Ok_return;

	public GameObject m_BtnCancel;

	public string m_Cancel_return;

	public GameObject m_BtnClose;

	/// <summary>
	/// Wires the named method on _sender to the OK, close and shadow taps, so every way of
	/// dismissing reports _Ok_return. With a null sender or method, only the labels and layout
	/// change.
	/// </summary>
	public void init_ok(MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _title, string _text)
	{
		if (_sender != null && _Ok_method != null)
		{
			this.m_Ok_return = _Ok_return;
			// The target method is expected to take one parameter, since parameters[0] is indexed;
			// binding that parameter to this component's m_Ok_return field passes the string when
			// the click fires.
			EventDelegate okEvent = new EventDelegate(_sender, _Ok_method);
			okEvent.parameters[0].obj = base.gameObject.GetComponent<ScriptPopupOk>();
			okEvent.parameters[0].field = "m_Ok_return";
			EventDelegate.Add(this.m_BtnOk.GetComponent<UIButton>().onClick, okEvent);
			EventDelegate.Add(this.m_BtnClose.GetComponent<UIButton>().onClick, okEvent);
			EventDelegate.Add(this.m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, okEvent);
		}
		// Cancel is hidden below, so OK is re-anchored symmetrically at 115 units on each side to
		// take the freed space.
		this.m_BtnOk.GetComponent<UISprite>().leftAnchor.absolute = -115;
		this.m_BtnOk.GetComponent<UISprite>().rightAnchor.absolute = 115;
		this.m_BtnCancel.SetActive(false);
		this.m_titleLabel.GetComponent<UILabel>().text = _title;
		this.m_textLabel.GetComponent<UILabel>().text = _text;
	}

	/// <summary>
	/// Works like the string overload but takes a ready-made delegate whose parameters the caller
	/// has already set; a null delegate leaves the buttons unwired.
	/// </summary>
	public void init_ok(MonoBehaviour _sender, EventDelegate _ok_ED, string _title, string _text)
	{
		if (_ok_ED != null)
		{
			EventDelegate.Add(this.m_BtnOk.GetComponent<UIButton>().onClick, _ok_ED);
			EventDelegate.Add(this.m_BtnClose.GetComponent<UIButton>().onClick, _ok_ED);
			EventDelegate.Add(this.m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, _ok_ED);
		}
		this.m_BtnOk.GetComponent<UISprite>().leftAnchor.absolute = -115;
		this.m_BtnOk.GetComponent<UISprite>().rightAnchor.absolute = 115;
		this.m_BtnCancel.SetActive(false);
		this.m_titleLabel.GetComponent<UILabel>().text = _title;
		this.m_textLabel.GetComponent<UILabel>().text = _text;
	}

	/// <summary>
	/// Yes goes only to the OK button, while No goes to cancel, close and shadow, so dismissing
	/// without choosing counts as No. If _No_method is null, close and shadow taps invoke nothing.
	/// If _sender or _Yes_method is null, nothing is wired at all. Cancel stays active and the OK
	/// anchors keep their authored values.
	/// </summary>
	public void init_yes_no(MonoBehaviour _sender, string _Yes_method, string _Yes_return, string _No_method, string _No_return, string _title, string _text)
	{
		if (_sender != null && _Yes_method != null)
		{
			this.m_Ok_return = _Yes_return;
			this.m_Cancel_return = _No_return;
			EventDelegate okEvent = new EventDelegate(_sender, _Yes_method);
			okEvent.parameters[0].obj = base.gameObject.GetComponent<ScriptPopupOk>();
			okEvent.parameters[0].field = "m_Ok_return";
			EventDelegate.Add(this.m_BtnOk.GetComponent<UIButton>().onClick, okEvent);
			if (_No_method != null)
			{
				EventDelegate cancelEvent = new EventDelegate(_sender, _No_method);
				cancelEvent.parameters[0].obj = base.gameObject.GetComponent<ScriptPopupOk>();
				cancelEvent.parameters[0].field = "m_Cancel_return";
				EventDelegate.Add(this.m_BtnCancel.GetComponent<UIButton>().onClick, cancelEvent);
				EventDelegate.Add(this.m_BtnClose.GetComponent<UIButton>().onClick, cancelEvent);
				EventDelegate.Add(this.m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, cancelEvent);
			}
		}
		this.m_titleLabel.GetComponent<UILabel>().text = _title;
		this.m_textLabel.GetComponent<UILabel>().text = _text;
	}

	/// <summary>
	/// Delegate version of the yes/no wiring; a null cancleEvent leaves cancel, close and shadow
	/// with no handler.
	/// </summary>
	public void init_yes_no(MonoBehaviour _sender, EventDelegate okEvent, EventDelegate cancleEvent, string _title, string _text)
	{
		EventDelegate.Add(this.m_BtnOk.GetComponent<UIButton>().onClick, okEvent);
		if (cancleEvent != null)
		{
			EventDelegate.Add(this.m_BtnCancel.GetComponent<UIButton>().onClick, cancleEvent);
			EventDelegate.Add(this.m_BtnClose.GetComponent<UIButton>().onClick, cancleEvent);
			EventDelegate.Add(this.m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, cancleEvent);
		}
		this.m_titleLabel.GetComponent<UILabel>().text = _title;
		this.m_textLabel.GetComponent<UILabel>().text = _text;
	}

	private void Start()
	{
		this.m_UI_SATATE = ScriptPopupOk.UI_STATE.CREATED;
	}

	private void Update()
	{
		if (this.m_UI_SATATE == ScriptPopupOk.UI_STATE.CREATED)
		{
			// The popup accepts input only after the shadow's TweenAlpha is no longer active and
			// enabled, which marks the end of the opening fade.
			if (!this.m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
			{
				this.m_UI_SATATE = ScriptPopupOk.UI_STATE.READY_TOUCH;
			}
		}
		if (this.m_UI_SATATE == ScriptPopupOk.UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
		{
			// The back key goes through the close button's OnClick, so it fires the same delegates
			// as a tap on close.
			this.m_BtnClose.GetComponent<UIButton>().SendMessage("OnClick");
		}
	}

	public void Button_OK()
	{
	}

	public void Button_CANCEL()
	{
	}

	public void Close()
	{
		// Runs only from READY_TOUCH, so a tap during the opening fade or a second close request
		// does nothing.
		if (this.m_UI_SATATE != ScriptPopupOk.UI_STATE.READY_TOUCH)
		{
			return;
		}
		this.m_UI_SATATE = ScriptPopupOk.UI_STATE.CLOSE_ANI;
		base.GetComponent<UIPlayTween>().Play(true);
		Debug.Log("확인팝업 닫기 요청");
	}

	public void Closed()
	{
		// Destroys the popup only once the shadow is nearly transparent; a call while alpha is 0.1
		// or more leaves it alive.
		if (this.m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			this.m_UI_SATATE = ScriptPopupOk.UI_STATE.CLOSED;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
