/*
 * One mail opened from ScriptPopupMail: the MAIL_GET reply (sender nick, title with its type prefix,
 * text, attached items "id:count,...") fills the labels. Receive asks the server for the attachment
 * and Delete removes the mail through the parent, whose Event shows the results; both then close.
 */
using UnityEngine;

public class ScriptPopupMailDetail : MonoBehaviour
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
	public UILabel m_label_title;
	public UILabel m_label_sender;
	public UILabel m_label_text;
	public UILabel m_label_attach;

	private ScriptPopupMail m_parent;
	private string m_mail_id;

	void Start()
	{
		m_UI_SATATE = UI_STATE.CREATED;
	}

	public void MailDetail_Init(ScriptPopupMail _parent, string _mail_id, MSG_paser _msg)
	{
		m_parent = _parent;
		m_mail_id = _mail_id;
		m_label_sender.text = _msg.NextToken();
		string _title = _msg.NextToken();
		m_label_title.text = _title.Substring(_title.IndexOf(':') + 1);
		m_label_text.text = _msg.NextToken();

		// 첨부: "id:개수,..." -> "이름 x개수, ..."
		string _attach = string.Empty;
		foreach (string _item in _msg.NextToken().Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			string[] _pair = _item.Split(':');
			string _name = STM.I.Table_Text("item", 4, STM.I.Table_FindRow("item", 0, _pair[0]));
			_attach += (_attach.Length == 0 ? string.Empty : ", ") + (_name.Length == 0 ? _pair[0] : _name) + " x" + _pair[1];
		}
		m_label_attach.text = _attach;
	}

	void Update()
	{
		if (m_UI_SATATE == UI_STATE.CREATED && m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
		{
			m_UI_SATATE = UI_STATE.READY_TOUCH;
		}
		if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
		{
			Close();
		}
	}

	/// <summary> [받기] 첨부를 받는다: 결과는 메일함이 알린다 </summary>
	public void Click_Receive()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;
		Net_ST.I.Call_MailRead(m_parent, m_mail_id);
		Close();
	}

	/// <summary> [삭제] </summary>
	public void Click_Delete()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;
		m_parent.MailRemove(m_mail_id);
		Close();
	}

	public void Close()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play(true);
	}

	public void Closed()
	{
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}
}
