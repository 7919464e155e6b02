/*
 * Asks for a store rating. Button_RATING opens the store page, and all three buttons save a
 * FIVE_STAR_VIEW value before closing. Closing plays the tween in reverse, and a callback stored
 * by Init_Callback runs when that tween finishes.
 */
using UnityEngine;

public class ScriptPopupFiveStar : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	}
	
	public UI_STATE m_UI_SATATE;
	public GameObject m_sprite_shadow;
	
	// Change Scene할대 BackKey 옵션
	public string m_Callback_return;
	private EventDelegate m_Callback_Btn;

	/// ChangeScene이벤트 추가
	public void Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return)
	{
		// Without a sender or method nothing is stored, and Close attaches no callback.
		if(_sender != null && _Ok_method != null)
		{
			m_Callback_return = _Ok_return;
			m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
		}
	}
	
	
	// Use this for initialization
	void Start()
	{
		m_UI_SATATE = UI_STATE.CREATED;
	}
	
	// Update is called once per frame
	void Update()
	{
		switch(m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			// The back key and Close are ignored until the opening shadow fade disables itself.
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
	
	/// 모든 이벤트는 UIScreen의 멀티캐스팅으로 이곳으로 전송된다.
	public void Event( MSG_TYPE _msg_type, MSG_paser _msg )
	{
	}

	public void Button_NEVER()
	{
		Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");
		Close();
	}
	
	public void Button_AFTER()
	{
		// Saves "0" where the other two buttons save "end".
		Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "0");
		Close();
	}

	public void Button_RATING()
	{
		// iPhone opens PatchUrl_APPLE; Android and every other platform open PatchUrl_GOOGLE.
		switch(Application.platform)
		{
		case RuntimePlatform.Android:
		default:
			Application.OpenURL(G.BuildSettings.PatchUrl_GOOGLE);
			break;
		case RuntimePlatform.IPhonePlayer:
			Application.OpenURL(G.BuildSettings.PatchUrl_APPLE);
			break;
		}
		Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");
		Close();
	}
	
	
	
	/// 백키나 닫기 버튼 이벤트 공용함수
	public void Close()
	{
		if(m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;
		
		// 이후 삭제
		m_UI_SATATE = ScriptPopupFiveStar.UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play(true);

		// ChangeScene이벤트 추가
		if(m_Callback_Btn != null)
		{
			// parameters[0] is bound to m_Callback_return by name, so the method must take one
			// parameter and receives that field's value when the tween ends.
			m_Callback_Btn.parameters[0].obj = gameObject.GetComponent<ScriptPopupFiveStar>();
			m_Callback_Btn.parameters[0].field = "m_Callback_return";

			// 이벤트 추가
			EventDelegate.Add(GetComponent<UIPlayTween>().onFinished, m_Callback_Btn);
		}
		
		Debug.Log("튜토리얼 닫기 요청");
	}
	
	/// UIPlayTween 의 OnFinish에서 자동호출됨
	public void Closed()
	{
		// A finish while the shadow is still visible does not destroy the popup.
		if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}
}
