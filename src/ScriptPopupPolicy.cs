/*
 * Shows the terms-agreement popup, which hides the default banner ad while open and, after its
 * closing animation, reports agree or back to a method the caller chose. Init_Callback stores the
 * target method and the two return strings. Click_Apply or the back key copies one of those
 * strings into m_Callback_return, and Close binds that field to the delegate and queues the
 * delegate on the tween's finish list. The OK button is shown only while both agreement toggles
 * are checked.
 */
using System;
using UnityEngine;

public class ScriptPopupPolicy : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED,
		OPEN_ANI,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	}

	public ScriptPopupPolicy.UI_STATE m_UI_SATATE;

	public GameObject m_sprite_shadow;

	public GameObject m_toggle_apply1;

	public GameObject m_toggle_apply2;

	public GameObject m_buttonOk;

	private string m_Callback_return_ok;

	private string m_Callback_return_cancel;

	private EventDelegate m_Callback_Btn;

	/// <summary>
	/// The callback delegate reads this field by name when it fires; Start clears it.
	/// </summary>
	public string m_Callback_return = string.Empty;

	/// <summary>
	/// Without a sender and a method no callback is stored, so the popup closes without reporting
	/// anything.
	/// </summary>
	public void Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _Cancel_return)
	{
		if (_sender != null && _Ok_method != null)
		{
			this.m_Callback_return_ok = _Ok_return;
			this.m_Callback_return_cancel = _Cancel_return;
			this.m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
		}
	}

	private void OnDestroy()
	{
		// Shows the banner again whenever the popup is destroyed, undoing the hide in Start.
		G.Ads.BannerAd.SetViewStateRef(true, BannerAdPositionType.Default, -1, null);
	}

	private void Start()
	{
		G.Ads.BannerAd.SetViewStateRef(false, BannerAdPositionType.Default, -1, null);
		this.m_UI_SATATE = ScriptPopupPolicy.UI_STATE.CREATED;
		this.m_Callback_return = string.Empty;
	}

	private void Update()
	{
		// Checked every frame, so unchecking either toggle hides OK again.
		this.m_buttonOk.SetActive(this.m_toggle_apply1.GetComponent<UIToggle>().value && this.m_toggle_apply2.GetComponent<UIToggle>().value);
		switch (this.m_UI_SATATE)
		{
		case ScriptPopupPolicy.UI_STATE.CREATED:
			if (!this.m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
			{
				this.m_UI_SATATE = ScriptPopupPolicy.UI_STATE.READY_TOUCH;
			}
			break;
		case ScriptPopupPolicy.UI_STATE.READY_TOUCH:
			break;
		}
		if (this.m_UI_SATATE == ScriptPopupPolicy.UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
		{
			this.Close_Back();
		}
	}
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
    }

	#region APPLY

	public void Click_Apply()
	{
		if (this.m_UI_SATATE != ScriptPopupPolicy.UI_STATE.READY_TOUCH)
		{
			return;
		}
		// The return value is set before Close, because the delegate that Close queues reads this
		// field.
		this.m_Callback_return = this.m_Callback_return_ok;
		this.Close();
	}

	public void Close_Back()
	{
		if (this.m_UI_SATATE != ScriptPopupPolicy.UI_STATE.READY_TOUCH)
		{
			return;
		}
		// Back counts as declining and reports the cancel string.
		this.m_Callback_return = this.m_Callback_return_cancel;
		this.Close();
	}

	#endregion

	public void CALL_TERMS_OF_USE()
	{
		// Any language other than ko gets the English page.
		Application.OpenURL((Net_ST.I.m_LANG != "ko") ? G.BuildSettings.LinkUrl_EN_TERMS_OF_USE : G.BuildSettings.LinkUrl_KO_TERMS_OF_USE);
	}

	public void CALL_PRIVACY()
	{
		Application.OpenURL((Net_ST.I.m_LANG != "ko") ? G.BuildSettings.LinkUrl_EN_PRIVACY : G.BuildSettings.LinkUrl_KO_PRIVACY);
	}

	private void Close()
	{
		if (this.m_UI_SATATE != ScriptPopupPolicy.UI_STATE.READY_TOUCH)
		{
			return;
		}
		this.m_UI_SATATE = ScriptPopupPolicy.UI_STATE.CLOSE_ANI;
		base.GetComponent<UIPlayTween>().Play(true);
		// The callback is queued on onFinished, so the caller hears the result only after the
		// close tween ends; the READY_TOUCH guard above means it is queued once.
		if (this.m_Callback_Btn != null)
		{
			this.m_Callback_Btn.parameters[0].obj = base.gameObject.GetComponent<ScriptPopupPolicy>();
			this.m_Callback_Btn.parameters[0].field = "m_Callback_return";
			EventDelegate.Add(base.GetComponent<UIPlayTween>().onFinished, this.m_Callback_Btn);
		}
		Debug.Log("약관동의 닫기 요청");
	}

	public void Closed()
	{
		// Destruction waits until the shadow alpha falls below 0.1.
		if (this.m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			this.m_UI_SATATE = ScriptPopupPolicy.UI_STATE.CLOSED;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
