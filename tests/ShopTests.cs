/*
 * Drives the DrillerMain inventory, full shop and lite shop popups against the in-process server,
 * checking what the popups show and what the server's single account holds. The helpers read and
 * change that account under h.Server.m_lock. This lets a test alter money or slots behind the
 * client, as when a stack shrinks after its detail opened. Static flags on StoreManager,
 * TapjoyManager, RewardAdManager and Commands choose payment, ad and timing behaviour. Each test
 * puts them back in a finally block, so a failed assert leaves them unchanged for later tests.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class ShopTests
{
	const string PP = "DrillerMain/PopupParent/";

	/// <summary>
	/// This method's name hides the Lobby class inside ShopTests, hence global::Lobby below.
	/// </summary>
	static Harness Lobby(RuntimePlatform platform = RuntimePlatform.WindowsEditor)
	{
		var h = new Harness("DrillerMain", platform: platform);
		global::Lobby.Ready(h, 0);
		return h;
	}

	static GameServer.Server.Account Me(Harness h)
	{
		// Single throws unless the server holds exactly one account, the one the lobby logged in
		// with.
		lock (h.Server.m_lock) return h.Server.m_accounts.Values.Single();
	}

	static void SetMoney(Harness h, string money, int value)
	{
		lock (h.Server.m_lock) Me(h).m_values[money] = value.ToString();
	}

	/// <summary>
	/// Every slot of the item is summed, so split stacks count together: slots [101,1] and [101,2]
	/// give 3.
	/// </summary>
	static int Owned(Harness h, int id)
	{
		lock (h.Server.m_lock) return h.Server.Slots(Me(h)).Where(s => s[0] == id).Sum(s => s[1]);
	}

	static bool Has(Harness h, string path) => h.Find(path) != null;

	[Fact]
	public void Inventory_lists_items_shows_a_detail_and_sells_part_of_a_stack()
	{
		using var h = Lobby();
		const string inv = PP + "PopupInven(Clone)/";
		h.Run("tap DrillerMain/UI/Menu/Show_Inven");
		Assert.True(h.RunUntil(() => Has(h, inv + "Panel_list/Table/Item_파워 드릴")), h.Show() + h.Output);
		Assert.Equal("3", h.LabelText(inv + "Panel_list/Table/Item_파워 드릴/Label_갯수"));
		Assert.Equal("3/20", h.LabelText(inv + "Sprite_공간/label_공간_수치"));
		// The gauge width scales 400 by slots used: 400 × 3 / 20 = 60 in integer arithmetic.
		Assert.Equal(400 * 3 / 20, h.Get<UISprite>(inv + "Sprite_공간/sprite_공간_게이지").width);

		const string det = inv + "PopupInvenDetail(Clone)/";
		h.Run("tap " + inv + "Panel_list/Table/Item_파워 드릴");
		Assert.Equal("파워 드릴", h.LabelText(det + "Label_name"));
		Assert.Equal("한 판 동안 드릴이 더 세진다", h.LabelText(det + "Label_desc"));
		Assert.Equal("item_drill", h.Get<UISprite>(det + "Sprite_icon").spriteName);
		h.Run("tap " + det + "BtnSell");
		// The first sell tap shows the slider. At 0.5 it offers 2 of the 3 drills for 100 gold,
		// and the second tap sells them, leaving 1 drill and 100 gold.
		h.Run("slide \"" + det + "Group_control/Slider\" 0.5");
		Assert.Equal("100", h.LabelText(det + "Group_control/Sprite_gold/Label_금액"));
		h.Run("tap " + det + "BtnSell");
		Assert.True(h.RunUntil(() => !Has(h, det.TrimEnd('/'))), h.Show());
		Assert.Equal("1", h.LabelText(inv + "Panel_list/Table/Item_파워 드릴/Label_갯수"));
		Assert.Equal(1, Owned(h, 101));
		Assert.Equal(100, Me(h).GetInt("gold"));

		// two taps on sell in one frame sell once
		lock (h.Server.m_lock) h.Server.Slots(Me(h)).Add(new[] { 101, 2 });
		h.Run("tap " + inv + "Panel_list/Table/Item_파워 드릴");
		h.Run("tap " + det + "BtnSell");
		// SendMessage calls OnClick at once, so both clicks land before any reply. Only one sale
		// goes through: 3 drills become 2 and gold rises by 50 once.
		h.Find(det + "BtnSell").SendMessage("OnClick");
		h.Find(det + "BtnSell").SendMessage("OnClick");
		Assert.True(h.RunUntil(() => !Has(h, det.TrimEnd('/'))), h.Show());
		Assert.Equal((2, 150), (Owned(h, 101), Me(h).GetInt("gold")));

		// the server's stack shrank after the detail opened: selling more than owned fails
		h.Run("tap " + inv + "Panel_list/Table/Item_미사일");
		// The missiles are removed on the server after the detail opened, so the client still
		// offers its old count.
		lock (h.Server.m_lock) h.Server.Slots(Me(h)).RemoveAll(s => s[0] == 102);
		h.Run("tap " + det + "BtnSell");
		h.Run("tap " + det + "BtnSell");
		Assert.True(h.RunUntil(() => Has(h, det + "PopupOk(Clone)")), h.Show());
		Assert.Equal(STM.I.Trans("판매할 아이템의 수량이 부족합니다."), h.LabelText(det + "PopupOk(Clone)/Label_text"));
		Assert.Equal(150, Me(h).GetInt("gold"));
	}

	[Fact]
	public void Full_shop_buys_items_and_a_package()
	{
		using var h = Lobby();
		const string shop = PP + "PopupShop(Clone)/";
		const string drill = shop + "Panel_shop0/Table/Item_파워 드릴/";
		// the package tab is picked while the shop fades in, and its list arrives before the fade ends
		Commands.FramesAfter = 0;
		try
		{
			h.Run("open PopupShop");
			h.Frames(1);
			h.Run("tap " + shop + "Tab 2");
		}
		finally { Commands.FramesAfter = 30; }
		// The real-time wait lets the server's reply reach the client before the next frame
		// handles it.
		Thread.Sleep(300);
		h.Frames(1);
		Assert.True(h.RunUntil(() => Has(h, drill.TrimEnd('/'))), h.Show() + h.Output);
		h.Run("tap " + shop + "Tab 0");
		Assert.Equal("3", h.LabelText(drill + "Sprite_보유백판/Label_개수"));
		Assert.Equal("100", h.LabelText(drill + "Sprite_금액백판/Label_금액"));
		Assert.Equal("icon_gold", h.Get<UISprite>(drill + "Sprite_금액백판/Sprite_아이콘").spriteName);
		Assert.False(h.Find(shop + "Panel_shop0/Table/Item_방패/Sprite_보유백판").activeSelf);
		Assert.Equal("10", h.LabelText(shop + "Panel_shop1/Table/Item_행운 상자/Sprite_금액백판/Label_금액"));

		SetMoney(h, "gold", 150);
		h.Run("tap " + drill.TrimEnd('/'));
		// OK is clicked directly so that the missile row click lands before the purchase reply.
		h.Find(shop + "PopupOk(Clone)/BtnOk").SendMessage("OnClick");
		// another row picked before the reply asks nothing
		h.Find(shop + "Panel_shop0/Table/Item_미사일").SendMessage("OnClick");
		Assert.True(h.RunUntil(() => h.Output.Contains("FlyItem: 101") && !Has(h, shop + "PopupOk(Clone)")), h.Show() + h.Output);
		Assert.Equal("4", h.LabelText(drill + "Sprite_보유백판/Label_개수"));
		// 150 gold less the drill's price of 100 leaves 50.
		Assert.Equal(50, Me(h).GetInt("gold"));

		// With no gems the missile purchase is refused by a popup beginning "gem", and the missile
		// count stays 1.
		SetMoney(h, "gem", 0);
		h.Run("tap " + shop + "Panel_shop0/Table/Item_미사일");
		h.Run("tap " + shop + "PopupOk(Clone)/BtnOk");
		Assert.True(h.RunUntil(() => Has(h, shop + "PopupOk(Clone)")), h.Show());
		Assert.StartsWith("gem", h.LabelText(shop + "PopupOk(Clone)/Label_text"));
		Assert.Equal(1, Owned(h, 102));
		h.Run("tap " + shop + "PopupOk(Clone)/BtnOk");

		const string p2 = shop + "Panel_shop2/Table/Item_P2";
		h.Run("tap " + shop + "Tab 2");
		Assert.True(h.RunUntil(() => Has(h, p2)), h.Show());
		Assert.Equal("02월 28일 까지\r\n한정 판매 !!", h.LabelText(p2 + "/Sprite_정보백판/Label_마감날짜"));
		var row = h.Find(p2);
		h.Run("tap " + shop + "Tab 0");
		h.Run("tap " + shop + "Tab 2");
		// Switching tabs keeps the same row object, so the package list is not rebuilt.
		Assert.True(row != null && h.Find(p2) == row, "the package list was loaded again");

		const string det = shop + "PopupShopDetail(Clone)/";
		h.Run("tap " + p2);
		Assert.Equal("상자 패키지", h.LabelText(det + "Label_name"));
		// The detail shows the price and the full price; the full price carries the [s] strike
		// tag.
		Assert.Equal(("150", "[s]750"), (h.LabelText(det + "Label_price"), h.LabelText(det + "Label_price_del")));
		Assert.True(Has(h, det + "Panel_list/Table/Item_행운 상자") && Has(h, det + "Panel_list/Table/Item_랭킹 티켓"), h.Show(det));
		// This is exactly the package price, so the purchase leaves 0 gold.
		SetMoney(h, "gold", 150);
		h.Run("tap " + det + "BtnBuy");
		h.Run("tap " + det + "PopupOk(Clone)/BtnOk");
		Assert.True(h.RunUntil(() => Owned(h, 202) == 5 && h.LabelText(shop + "Panel_shop1/Table/Item_랭킹 티켓/Sprite_보유백판/Label_개수") == "5"), h.Show());
		Assert.Equal("3", h.LabelText(shop + "Panel_shop1/Table/Item_행운 상자/Sprite_보유백판/Label_개수"));
		Assert.Equal(0, Me(h).GetInt("gold"));
	}

	[Fact]
	public void Buying_fills_stacks_and_fails_when_the_inventory_is_full()
	{
		using var h = Lobby();
		const string shop = PP + "PopupShop(Clone)/";
		h.Run("open PopupShop");
		Assert.True(h.RunUntil(() => Has(h, shop + "Panel_shop0/Table/Item_방패")), h.Show());
		SetMoney(h, "gold", 1000);
		// 20 slots match the capacity the inventory label shows as /20: nineteen stacks of 99 of
		// item 104 and one stack of 98 of item 103.
		lock (h.Server.m_lock) Me(h).m_inven = Enumerable.Range(0, 19).Select(i => new[] { 104, 99 }).Append(new[] { 103, 98 }).ToList();
		h.Run("tap " + shop + "Panel_shop0/Table/Item_방패");
		h.Run("tap " + shop + "PopupOk(Clone)/BtnOk");
		// The bought shield joins the 98 stack, making 99 without taking a new slot.
		Assert.True(h.RunUntil(() => Owned(h, 103) == 99), h.Output);
		h.Run("tap " + shop + "Panel_shop0/Table/Item_방패");
		h.Run("tap " + shop + "PopupOk(Clone)/BtnOk");
		Assert.True(h.RunUntil(() => Has(h, shop + "PopupOk(Clone)")), h.Show());
		// The second shield finds no room. The popup begins "full" and the slot count stays 20.
		Assert.StartsWith("full", h.LabelText(shop + "PopupOk(Clone)/Label_text"));
		Assert.Equal(20, Me(h).m_inven.Count);
		Assert.Equal(800, Me(h).GetInt("gold"));
		// 202 is priced but not for sale on its own
		h.Run("tap " + shop + "PopupOk(Clone)/BtnOk");
		h.Run("tap " + shop + "Panel_shop1/Table/Item_랭킹 티켓");
		h.Run("tap " + shop + "PopupOk(Clone)/BtnOk");
		Assert.True(h.RunUntil(() => Has(h, shop + "PopupOk(Clone)")), h.Show());
		Assert.StartsWith("fail", h.LabelText(shop + "PopupOk(Clone)/Label_text"));
	}

	[Fact]
	public void Shop_lite_gem_label_stars_molpay_video_tapjoy_and_restore()
	{
		using var h = Lobby();
		const string lite = PP + "PopupShopLite(Clone)/";
		h.Run("tap DrillerMain/UI/Menu/Show_Shop");
		Assert.True(h.RunUntil(() => Net_ST.I.JSON_INVEN_NOW != null), h.Show() + h.Output);
		// The gem label follows the client's INVEN_GEM within one frame, without a server round
		// trip.
		Net_ST.I.INVEN_GEM = 42;
		h.Frames(1);
		Assert.Equal("42", h.LabelText(lite + "Label_gem"));
		// Under the default publisher the MolPay button is hidden and calling its handler logs
		// nothing. Only after PublisherType becomes Beltenexmolpay does the call start a purchase,
		// which fails as unpaid.
		Assert.False(h.Find(lite + "BtnMolPay").activeSelf);
		h.Run("call " + lite.TrimEnd('/') + " Shop_Mol_PinPay");
		Assert.DoesNotContain("MolPay:", h.Output);
		G.BuildSettings.PublisherType = PublisherType.Beltenexmolpay;
		h.Run("call " + lite.TrimEnd('/') + " Shop_Mol_PinPay");
		Assert.Contains("MolPay: buy 100 Star unpaid", h.Output);
		Assert.Equal(STM.I.Trans("실패"), h.LabelText(lite + "PopupOk(Clone)/Label_text"));
		h.Run("tap " + lite + "PopupOk(Clone)/BtnOk");

		// While StoreManager.Paid is false, a star purchase fails and gems stay at 42.
		h.Run("tap " + lite + "Stars/Star1");
		Assert.Equal(STM.I.Trans("실패"), h.LabelText(lite + "PopupOk(Clone)/Label_text"));
		Assert.Equal(42, Net_ST.I.INVEN_GEM);
		h.Run("tap " + lite + "PopupOk(Clone)/BtnOk");
		try
		{
			StoreManager.Paid = true;
			h.Run("tap " + lite + "Stars/Star0");
		}
		finally { StoreManager.Paid = false; }
		Assert.True(h.RunUntil(() => Me(h).GetInt("gem") == 142 && Has(h, lite + "PopupOk(Clone)")), h.Output);
		h.Run("tap " + lite + "PopupOk(Clone)/BtnOk");

		h.Run("tap " + lite + "BtnVideo");
		// The video adds 15 gems, 142 to 157, both on the server and in the label.
		Assert.True(h.RunUntil(() => Me(h).GetInt("gem") == 157 && h.LabelText(lite + "Label_gem") == "157"), h.Output);
		h.Run("tap " + lite + "PopupOk(Clone)/BtnOk");

		try
		{
			TapjoyManager.PendingBalance = 7;
			h.Run("tap " + lite + "BtnTapjoy");
		}
		finally { TapjoyManager.PendingBalance = 0; }
		// Tapjoy credits its pending 7 gems, 157 to 164, and reports them as "7Jewel".
		Assert.True(h.RunUntil(() => Me(h).GetInt("gem") == 164 && Has(h, lite + "PopupOk(Clone)/Label_text")
			&& h.LabelText(lite + "PopupOk(Clone)/Label_text") == "7Jewel"), h.Show() + h.Output);
		h.Run("tap " + lite + "PopupOk(Clone)/BtnOk");

		h.Run("tap " + lite + "BtnRestore");
		// Restore leaves a loading popup under its own button.
		Assert.True(Has(h, lite + "BtnRestore/PopupLoading(Clone)"), h.Show());
	}

	[Fact]
	public void Video_ad_on_android_rewards_only_a_finished_video()
	{
		using var h = Lobby(RuntimePlatform.Android);
		const string lite = PP + "PopupShopLite(Clone)/";
		h.Run("tap DrillerMain/UI/Menu/Show_Shop");
		int gem = Me(h).GetInt("gem");
		try
		{
			RewardAdManager.NextResultSuccess = false;
			h.Run("tap " + lite + "BtnVideo");
			Assert.Contains("RewardAd: failed", h.Output);
			// A failed video is logged and grants nothing.
			Assert.Equal(gem, Me(h).GetInt("gem"));
			h.Run("tap " + lite + "PopupOk(Clone)/BtnOk");
			RewardAdManager.NextResultSuccess = true;
			h.Run("tap " + lite + "BtnVideo");
		}
		finally { RewardAdManager.NextResultSuccess = true; }
		// A finished video adds 15 on the server and in the client alike.
		Assert.True(h.RunUntil(() => Me(h).GetInt("gem") == gem + 15 && Net_ST.I.INVEN_GEM == gem + 15), h.Output);
	}

	[Fact]
	public void Lobby_tapjoy_check_grants_the_pending_balance()
	{
		// The balance is set before the harness is built, so the lobby's start-up check already
		// finds it.
		TapjoyManager.PendingBalance = 30;
		try
		{
			using var h = Lobby();
			// The check is at least 30 because the player may already own gems; client and server
			// must agree.
			Assert.True(h.RunUntil(() => Has(h, PP + "PopupOk(Clone)") && Net_ST.I.INVEN_GEM >= 30 && Net_ST.I.INVEN_GEM == Me(h).GetInt("gem")), h.Show() + h.Output);
			Assert.Equal("30 " + STM.I.Trans("별"), h.LabelText(PP + "PopupOk(Clone)/Label_text"));
		}
		finally { TapjoyManager.PendingBalance = 0; }
	}
}
