using System;
using UnityEngine;

public class ScriptPopupMailDetail : MonoBehaviour
{
	public void MailDetail_Init(ScriptPopupMail _parent, string _mail_id, MSG_paser _msg)
	{
		throw new NotImplementedException("Mailbox, coupons and ranking reward mails");
	}
}
