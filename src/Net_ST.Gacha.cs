/*
 * Net_ST: gacha requests. Replies go to the sender's Event (GACHA_MSG, GACHA).
 */
public partial class Net_ST
{
	public void Call_GachaInfo(object _sender, string _gacha_type)
	{
		Send(_sender, MSG_TYPE.GACHA_MSG, _gacha_type);
	}

	public void Call_GachaUse(object _sender, string _gacha_type)
	{
		Send(_sender, MSG_TYPE.GACHA, _gacha_type);
	}
}
