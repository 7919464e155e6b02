/*
 * Net_ST: mailbox and coupon requests. Replies go to the sender's Event (MAIL_LIST, MAIL_GET,
 * MAIL_READ, MAIL_DEL, COUPON).
 */
public partial class Net_ST
{
	public void Call_MailList(object _sender, int _startPos, int _length)
	{
		Send(_sender, MSG_TYPE.MAIL_LIST, _startPos, _length);
	}

	public void Call_MailGet(object _sender, string _mail_id)
	{
		Send(_sender, MSG_TYPE.MAIL_GET, _mail_id);
	}

	/// <summary> _mail_ids: '|' 로 이은 메일 id 들 </summary>
	public void Call_MailRead(object _sender, string _mail_ids)
	{
		Send(_sender, MSG_TYPE.MAIL_READ, _mail_ids);
	}

	/// <summary> _mail_ids: '|' 로 이은 메일 id 들 </summary>
	public void Call_MailDel(object _sender, string _mail_ids)
	{
		Send(_sender, MSG_TYPE.MAIL_DEL, _mail_ids);
	}

	public void Call_UseCoupon(object _sender, string _coupon_id)
	{
		Send(_sender, MSG_TYPE.COUPON, CPC(_coupon_id));
	}
}
