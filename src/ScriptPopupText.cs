/*
 * Shows a text-input popup that returns the typed text to a caller-chosen method. init_ok binds an
 * NGUI EventDelegate whose first parameter reads this component's m_Ok_return field. On OK, the
 * input is appended to that field after a '|' and the delegate runs, so the caller receives
 * "return|text". Without a sender or method, OK only closes the popup.
 */
using System;
using UnityEngine;

	public class ScriptPopupText : MonoBehaviour
	{
		public enum UI_STATE
		{
			CREATED = 0,
			READY_TOUCH = 1,
			CLOSE_ANI = 2,
			CLOSED = 3
		}

		public ScriptPopupText.UI_STATE m_UI_SATATE;

		public UISprite m_bodyFramel;
		public GameObject m_titleLabel;
		public GameObject m_textInput;
		public UILabel m_textlabel;

		public GameObject m_sprite_shadow;

		public GameObject m_BtnOk;
	
		public string m_Ok_return;

		private EventDelegate eventBtn;

		public void init_ok (MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _title, string _text = "", string _order = "", bool _isMultiLine = true)
		{
			if ((UnityEngine.Object)_sender != (UnityEngine.Object)null && _Ok_method != null) {
				m_Ok_return = _Ok_return;
				this.eventBtn = new EventDelegate (_sender, _Ok_method);
				// Binding the parameter to the field, not a fixed value, means the delegate reads
				// m_Ok_return when it runs, after Button_OK has appended the input.
				this.eventBtn.parameters [0].obj = (object)this.gameObject.GetComponent<ScriptPopupText> ();
				this.eventBtn.parameters [0].field = "m_Ok_return";
			}
			this.m_titleLabel.GetComponent<UILabel> ().text = _title;
			this.m_textInput.GetComponent<UIInput> ().value = _text;
			this.m_textInput.GetComponent<UIInput> ().defaultText = _order;
			// Single-line mode caps the label at one line; multi-line passes 0.
			this.m_textlabel.maxLineCount = _isMultiLine ? 0 : 1;
           
            // The frame height is fixed regardless of the text or line mode.
            this.m_bodyFramel.height = 280;
		}

		// 초기화
		void Start ()
		{
			m_UI_SATATE = ScriptPopupText.UI_STATE.CREATED;
		}

		// 팝움창으 업데이트
		void Update ()
		{
			if (ScriptPopupText.UI_STATE.CREATED == m_UI_SATATE) 
			{
				// Input unlocks once the shadow fade-in tween stops.
				if(false == m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
				{
					m_UI_SATATE = ScriptPopupText.UI_STATE.READY_TOUCH;
				}
			}

			if (m_UI_SATATE == ScriptPopupText.UI_STATE.READY_TOUCH
				&& true == STM.I.Is_PRESS_BACK (this)) {

				Close ();
			}
	}

	public void Button_OK ()
	{
		if (m_UI_SATATE != ScriptPopupText.UI_STATE.READY_TOUCH) {
						return;
				}
		Close ();

		// For example, return "ok_name" with input "Tom" becomes "ok_name|Tom", which a receiver
		// can split on '|'.
		m_Ok_return = m_Ok_return + "|" + m_textInput.GetComponent<UIInput>().value;

		// 콜백함수를 포함하지 않으면 닫기만 한다.
		if (null != this.eventBtn) {
			this.eventBtn.Execute ();
		}
	}		
	// 팝업창 닫기
	public void Close ()
	{
				if (m_UI_SATATE != ScriptPopupText.UI_STATE.READY_TOUCH) {
						return;
				}
		
				m_UI_SATATE = ScriptPopupText.UI_STATE.CLOSE_ANI;
		
				gameObject.GetComponent<UIPlayTween> ().Play (true);

                UnityEngine.Debug.Log ("텍스트팝업 닫기 요청");
		}

	// 닫히는중 콜백
	public void Closed ()
	{
		// Closed does nothing until the shadow alpha falls below 0.1.
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
			
			m_UI_SATATE = UI_STATE.CLOSED;

			Destroy (gameObject);
		}
	}
	}
