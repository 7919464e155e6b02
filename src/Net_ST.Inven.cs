/*
 * Net_ST: inventory, shop and package requests, and the state built from their replies
 * (DIC_JSON_PRICE_DB, JSON_INVEN_NOW, INVEN_GEM).
 * Replies: INVEN_DB "ok|가격 JSON 배열", INVEN_NOW and INVEN_SELL "ok|인벤 JSON|gem",
 * INVEN_BUY and PAKAGE_BUY "buy|ok|인벤 JSON|gem" (else "fail" or "buy|실패 사유"), PAKAGE_DB "db|패키지 JSON 배열".
 */
using System.Collections.Generic;
using LitJson;

public partial class Net_ST
{
	public JsonData JSON_INVEN_NOW;
	public Dictionary<int, JsonData> DIC_JSON_PRICE_DB;

	partial void Init_Inven()
	{
		m_onReceive[MSG_TYPE.INVEN_DB] = (_msg, _sand) =>
		{
			if (_msg.NextToken() != "ok") return;
			JsonData _list = JsonMapper.ToObject(_msg.NextToken());
			DIC_JSON_PRICE_DB = new Dictionary<int, JsonData>();
			for (int i = 0; i < _list.Count; i++) DIC_JSON_PRICE_DB[(int)_list[i]["uid"]] = _list[i];
		};
		m_onReceive[MSG_TYPE.INVEN_NOW] = m_onReceive[MSG_TYPE.INVEN_SELL] = (_msg, _sand) =>
		{
			if (_msg.NextToken() == "ok") Inven_DataUpdate(_msg);
		};
		m_onReceive[MSG_TYPE.INVEN_BUY] = m_onReceive[MSG_TYPE.PAKAGE_BUY] = (_msg, _sand) =>
		{
			if (_msg.NextToken() == "buy" && _msg.NextToken() == "ok") Inven_DataUpdate(_msg);
		};
	}

	public void Call_InvenDB(object _sender)
	{
		Send(_sender, MSG_TYPE.INVEN_DB);
	}

	public void Call_InvenNow(object _sender)
	{
		Send(_sender, MSG_TYPE.INVEN_NOW);
	}

	/// <summary> _item: "id:count" </summary>
	public void Call_InvenBuy(object _sender, string _item)
	{
		Send(_sender, MSG_TYPE.INVEN_BUY, _item);
	}

	/// <summary> _item: "id:count" </summary>
	public void Call_InvenSell(object _sender, string _item)
	{
		Send(_sender, MSG_TYPE.INVEN_SELL, _item);
	}

	public void Call_PakageDB(object _sender)
	{
		Send(_sender, MSG_TYPE.PAKAGE_DB);
	}

	public void Call_PakageBuy(object _sender, string _pid)
	{
		Send(_sender, MSG_TYPE.PAKAGE_BUY, CPC(_pid));
	}

	/// <summary> 응답의 남은 "인벤 JSON|gem" 으로 JSON_INVEN_NOW 와 INVEN_GEM 을 갱신 </summary>
	public void Inven_DataUpdate(MSG_paser _msg)
	{
		JSON_INVEN_NOW = JsonMapper.ToObject(_msg.NextToken());
		string _gem = _msg.NextToken();
		if (_gem != string.Empty) Set_OffValue("gem", _gem);
	}
}
