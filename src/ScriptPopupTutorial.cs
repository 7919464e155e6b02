/*
 * Pages through a tutorial whose pages are the animation names of m_info_ani. Start reads the page
 * count, clamps the starting page and shows it, and the OK and back buttons move between pages. OK
 * on the last page closes the popup. If a callback was set, it is attached to the close tween's
 * onFinished, so it fires after the close animation, receiving m_Callback_return.
 */
using System;
using UnityEngine;

	public class ScriptPopupTutorial : MonoBehaviour, MonoBehaviour_Event
	{
		public enum UI_STATE
		{
			        CREATED = 0,
			        READY_TOUCH = 1,
			        CLOSE_ANI = 2,
			        CLOSED = 3
		}

		public ScriptPopupTutorial.UI_STATE m_UI_SATATE;

		public GameObject m_sprite_shadow;

		public GameObject m_buttonOk;
		public GameObject m_buttonR;
		public GameObject m_buttonL;

		public UILabel m_page_info;
		public AF_SPRITE_ANI m_info_ani;

		/// <summary>
		/// Replaced in Start by the number of animation names.
		/// </summary>
		private int m_pageMax = 1;
		private int m_pageNow;

		public string m_Callback_return;
	
		private EventDelegate m_Callback_Btn;

		// 초기화
		public void Init_Callback (MonoBehaviour _sender, string _Ok_method, string _Ok_return, int _start_page = 0)
		{
				if ((UnityEngine.Object)_sender != (UnityEngine.Object)null && _Ok_method != null) {
						m_Callback_return = _Ok_return;
						m_Callback_Btn = new EventDelegate (_sender, _Ok_method);
				}
				m_pageNow = _start_page;
		}

		// 초기화
		void Start ()
		{
				m_UI_SATATE = UI_STATE.CREATED;
	
				// 말 풍선 정보 변경
				m_pageMax = m_info_ani.Get_AniNAMEs ().Count;
				// Clamps the start page to the last page. For example, 3 animations with start
				// page 5 give min(2, 5) = 2, and the label shows "3/3".
				m_pageNow = Math.Min (m_pageMax - 1, m_pageNow);
			
				m_page_info.text = (m_pageNow + 1) + "/" + m_pageMax;
	
				// 보여줄 정보가 무엇인지 컨트롤
				m_info_ani.SetAnimation (m_info_ani.Get_AniNAMEs () [m_pageNow]);

				// Sets the arrow buttons for the starting page.
				InfoReset();
		}

		// 팝움창으 업데이트
		void Update ()
		{
				switch (m_UI_SATATE) {
		
				case UI_STATE.CREATED:
			
						if (false == m_sprite_shadow.GetComponent<TweenAlpha> ().isActiveAndEnabled) {
				
								m_UI_SATATE = UI_STATE.READY_TOUCH;
						}
			
						break;
		
				case UI_STATE.READY_TOUCH:
			
			
			
						break;
				}

				if (m_UI_SATATE == UI_STATE.READY_TOUCH
						&& true == STM.I.Is_PRESS_BACK (this)) {

						Close ();
				}
		}

		public void Event (MSG_TYPE _msg_type, MSG_paser _msg)
		{
		}

	public void Button_OK ()
	{
		// 최고 페이지면 닫기
		if (m_pageNow + 1 >= m_pageMax) {
			Close ();
			return;
		}

		// 변수 변경
		m_pageNow++;

		// 갱신
		InfoReset();
	}

	public void Button_BACK ()
	{
		// 최저 페이지면 진행하지 않기
		if (m_pageNow - 1 < 0) {
			return;
		}

		// 변수 변경
		m_pageNow--;

		// 갱신
		InfoReset();
	}

	// 튜토리얼 실제 처리 로직
	private void InfoReset()
	{
		// 버튼 컨트롤
		m_buttonR.SetActive (( m_pageNow < m_pageMax -1) );
		m_buttonL.SetActive (( m_pageNow > 0) );

		// 숫자 변경
		m_page_info.text = (m_pageNow + 1) + "/" + m_pageMax;

		// 이미지 컨트롤
		m_info_ani.SetAnimation (m_info_ani.Get_AniNAMEs () [m_pageNow]);
	}

	// 팝업창 닫기
	public void Close ()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
						return;
				}
		
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		
		gameObject.GetComponent<UIPlayTween> ().Play (true);

		// 콜백걸어주기
		if (null != m_Callback_Btn) {
			
			// The parameter reads this component's m_Callback_return field when the delegate runs.
			m_Callback_Btn.parameters [0].obj = (object)this.gameObject.GetComponent<ScriptPopupTutorial> ();
			m_Callback_Btn.parameters [0].field = "m_Callback_return";
			
			// 콜백
			EventDelegate.Add(gameObject.GetComponent<UIPlayTween> ().onFinished, m_Callback_Btn);
		}

        UnityEngine.Debug.Log ("튜토리얼 닫기 요청");
	}

	// 닫히는중 콜백
	public void Closed ()
	{
		// Destruction waits until the shadow alpha is below 0.1.
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
			
			m_UI_SATATE = UI_STATE.CLOSED;

			Destroy (gameObject);
		}
	}
	}
