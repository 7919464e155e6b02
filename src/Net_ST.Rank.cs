/*
 * Net_ST: ranking requests. Replies go to the sender's Event (RANK_INFO, RANK_MY).
 */
public partial class Net_ST
{
	public void Call_RankInfo(object _sender, string _rank_type)
	{
		Send(_sender, MSG_TYPE.RANK_INFO, _rank_type);
	}

	public void Call_RankMy(object _sender, string _rank_type, int _startPos, int _length)
	{
		Send(_sender, MSG_TYPE.RANK_MY, _rank_type, _startPos, _length);
	}
}
