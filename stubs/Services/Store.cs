// Stand-in for in-app billing and the MolPay store behind G.Store.
// No payment can be made here: every purchase answers unpaid unless a test sets Paid.
using System;
using UnityEngine;

public class PurchaseResult
{
	public bool IsSuccess { get; private set; }
	public PurchaseResult(bool success) { IsSuccess = success; }
}

public class MolPayResult
{
	public bool IsSuccess { get; private set; }
	public int VirtualCurrencyAmount { get; private set; }
	public MolPayResult(bool success, int amount) { IsSuccess = success; VirtualCurrencyAmount = amount; }
}

public class StoreManager
{
	// Only tests set this; the game always sees unpaid purchases.
	public static bool Paid = false;

	readonly MolPayStoreManager m_molPay = new MolPayStoreManager();

	public MolPayStoreManager GetMolPayStore() { return m_molPay; }

	public void BuyItem(string productId, Transform parent, Action<PurchaseResult> callback)
	{
		Debug.Log("Store: buy " + productId + (Paid ? " paid" : " unpaid"));
		if (callback != null) callback(new PurchaseResult(Paid));
	}
}

public class MolPayStoreManager
{
	public void BuyMolPinPay(float amount, string currency, Action<MolPayResult> callback)
	{
		Debug.Log("MolPay: buy " + amount + " " + currency + (StoreManager.Paid ? " paid" : " unpaid"));
		if (callback != null) callback(new MolPayResult(StoreManager.Paid, StoreManager.Paid ? (int)amount : 0));
	}
}
