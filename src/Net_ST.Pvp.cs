/*
 * Net_ST: PVP requests and the match record PVP_INFO. Replies go to the sender's Event; the
 * server's pushes (seq 0) go to the Regist_AlertForm_PVP form.
 */
public partial class Net_ST
{
	public NetBattle PVP_INFO = new NetBattle();

	public void Pvp_rooms(object _sender)
	{
		Send(_sender, MSG_TYPE.PVP_ROOMS);
	}

	/// <summary> _moreinfo: 상대에게 보일 추가 정보 (국기) </summary>
	public void Pvp_in(object _sender, string _room_id, string _moreinfo)
	{
		Send(_sender, MSG_TYPE.PVP_IN, CPC(_room_id), CPC(_moreinfo));
	}

	public void Pvp_out(object _sender)
	{
		Send(_sender, MSG_TYPE.PVP_OUT);
	}

	/// <summary> _msg: "E|n", "M|text", "D|data" - 그대로 상대에게 간다 </summary>
	public void Pvp_msg(object _sender, string _msg)
	{
		Send(_sender, MSG_TYPE.PVP_MSG, _msg.Replace("\r", string.Empty).Replace("\n", string.Empty));
	}

	public void Pvp_end(object _sender, PVP_RESULT _result, string _data)
	{
		Send(_sender, MSG_TYPE.PVP_END, _result, CPC(_data));
	}
}
