/*
 * Net_ST: inventory, shop and package requests, and the state built from their replies
 * (DIC_JSON_PRICE_DB, JSON_INVEN_NOW).
 */
using System;
using System.Collections.Generic;
using LitJson;

public partial class Net_ST
{
	public JsonData JSON_INVEN_NOW;
	public Dictionary<int, JsonData> DIC_JSON_PRICE_DB;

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
		Send(_sender, MSG_TYPE.PAKAGE_BUY, _pid);
	}

	public void Inven_DataUpdate(MSG_paser _msg)
	{
		throw new NotImplementedException("Inventory, shops and packages");
	}
}
