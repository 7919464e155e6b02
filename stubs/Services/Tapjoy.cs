// Stand-in for the Tapjoy offer wall behind G.TapjoyManager.
// The currency earned on the offer wall is a host setting (PendingBalance); Check spends it.
using System;
using System.Collections;
using UnityEngine;

public class OnSpendTapjoyCurrency
{
	public int Balance { get; private set; }
	public OnSpendTapjoyCurrency(int balance) { Balance = balance; }
}

public class TapjoyManager
{
	public static int PendingBalance;

	public event Action<OnSpendTapjoyCurrency> SpendCurrency;

	public void Check()
	{
		if (PendingBalance <= 0) return;
		int balance = PendingBalance;
		PendingBalance = 0;
		Debug.Log("Tapjoy: spent " + balance);
		if (SpendCurrency != null) SpendCurrency(new OnSpendTapjoyCurrency(balance));
	}

	public IEnumerator ProcessShowPlacement(Transform parent)
	{
		Debug.Log("Tapjoy: offer wall");
		yield return null;
		Check();
	}
}
