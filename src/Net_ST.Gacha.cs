/*
 * Net_ST: gacha requests. Replies go to the sender's Event (GACHA_MSG, GACHA); a GACHA reply
 * (result text, gem count) also sets the saved gem (INVEN_GEM), as its prize may hold gems.
 */
public partial class Net_ST
{
	partial void Init_Gacha()
	{
		m_onReceive[MSG_TYPE.GACHA] = (_msg, _sand) =>
		{
			_msg.NextToken();
			Set_OffValue("gem", _msg.NextToken());
		};
	}

	public void Call_GachaInfo(object _sender, string _gacha_type)
	{
		Send(_sender, MSG_TYPE.GACHA_MSG, _gacha_type);
	}

	public void Call_GachaUse(object _sender, string _gacha_type)
	{
		Send(_sender, MSG_TYPE.GACHA, _gacha_type);
	}
}
