/*
 * Redeems a coupon. The typed code goes to the server, and the reply comes back through Event,
 * whose first token picks a failure or success popup. The back key is accepted only after the
 * opening shadow fade ends. Close plays the tween in reverse, and Closed destroys the popup once
 * the shadow has faded.
 */
using UnityEngine;

public class ScriptPopupCoupon : MonoBehaviour, MonoBehaviour_Event {

	public enum UI_STATE
	{
		CREATED,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	}

	public UI_STATE m_UI_SATATE;
	public GameObject m_sprite_shadow;
	public GameObject m_textbox_coupon_id;

	// Use this for initialization
	void Start () {
		m_UI_SATATE = UI_STATE.CREATED;
	}

	public void CallBack(string _type)
	{
		Debug.Log("CallBack: " + _type);
	}

	
	// Update is called once per frame
	void Update () {

		switch(m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			// The shadow's TweenAlpha disables itself when the opening fade ends; until then the
			// back key and Close are ignored.
			if(m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
			{
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;
		case UI_STATE.READY_TOUCH:
			break;
		}

		if(m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			if(STM.I.Is_PRESS_BACK(this))
			{
				Close();
				return;
			}
		}
	}
	
	public void Event( MSG_TYPE _msg_type, MSG_paser _msg )
	{
		if(_msg_type != MSG_TYPE.COUPON)
		{
			STM.I.Default_Event(this, this.transform, _msg_type, _msg);
			// Other messages go to the shared handler, and the popup is made touchable again.
			m_UI_SATATE = UI_STATE.READY_TOUCH;
			return;
		}

		Debug.Log("[쿠폰]:" + _msg.GetText());
		switch(_msg.NextToken())
		{
		case "fake":
			STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "쿠폰 번호가 올바르지 않습니다.");
			break;
		case "dateover":
			STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "쿠폰의 유효기간이 만료되었습니다.");
			break;
		case "used":
			STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "이미 사용된 쿠폰입니다");
			break;
		case "already_pre":
			// This case reads one more token and places it inside the message.
			STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "다른 [" + _msg.NextToken() + "] 사전예약쿠폰을 이미 사용하셨습니다.");
			break;
		case "already_etc":
			STM.I.PopupOk(this, this.transform, "쿠폰등록 실패", "같은 종류의 쿠폰을 이미 사용하셨습니다.");
			break;
		case "success":
			STM.I.PopupOk(this, this.transform, "쿠폰등록 성공", "쿠폰이 정상 등록 되었습니다.\n메일함을 확인하세요");
			break;
		}
	}

	public void Click_UseCoupon()
	{
		string _coupon_id = Net_ST.I.CPC(m_textbox_coupon_id.GetComponent<UIInput>().value);
		Net_ST.I.Call_UseCoupon(this, _coupon_id);
	}

	public void Close()
	{
		if(m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;

		// 이후 삭제
		m_UI_SATATE = ScriptPopupCoupon.UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play(true);

		Debug.Log("쿠폰 닫기 요청");
	}

	public void Closed()
	{
		// Acts only once the shadow is nearly invisible, so a call while the fade is still running
		// leaves the popup alive.
		if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}
}
