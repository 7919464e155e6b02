// Mailbox, coupons and ranking reward mails, played through the lobby.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MailTests
{
	/// <summary>
	/// The paths nest: D is the detail popup under the mail popup, so both must exist for D to
	/// resolve.
	/// </summary>
	const string PP = "DrillerMain/PopupParent/";
	const string M = PP + "PopupMail(Clone)";
	const string D = M + "/PopupMailDetail(Clone)";
	const string C = PP + "PopupCoupon(Clone)";

	/// <summary>
	/// Assumes the server holds exactly one account; Single throws otherwise.
	/// </summary>
	static GameServer.Server.Account Me(Harness h) => h.Server.m_accounts.Values.Single();

	/// <summary>
	/// Each server mail becomes its title plus a trailing "*" while unread, e.g. "m:안녕하세요*"; these
	/// strings are what the tests compare.
	/// </summary>
	static string[] Box(Harness h) => h.Server.Box(Me(h)).Select(m => m.m_title + (m.m_isNew ? "*" : "")).ToArray();

	static void OpenMail(Harness h)
	{
		h.Run("tap DrillerMain/UI/Menu/Show_Mail");
		Assert.True(h.RunUntil(() => h.Get<ScriptPopupMail>(M).m_UI_SATATE == ScriptPopupMail.UI_STATE.READY_TOUCH && h.Find(M + "/Panel_list/Table/Item_0") != null), h.Show());
		Ok(h, M);	// the unread mails are announced
	}

	/// <summary>Waits for the OK popup under the parent, returns its text and taps it away.</summary>
	static string Ok(Harness h, string parent)
	{
		string p = parent + "/PopupOk(Clone)";
		Assert.True(h.RunUntil(() => h.Find(p) != null), h.Show());
		// Fifteen frames let the popup settle before its label is read; the wait for it to vanish
		// afterwards keeps the next call from finding this same popup.
		h.Frames(15);
		string text = h.LabelText(p + "/Label_text");
		h.Run("tap " + p + "/BtnOk");
		Assert.True(h.RunUntil(() => h.Find(p) == null));
		return text;
	}

	static void Detail(Harness h, string row)
	{
		h.Run("tap " + M + "/Panel_list/Table/" + row + "/Button_확인");
		Assert.True(h.RunUntil(() => h.Find(D) != null && h.Get<ScriptPopupMailDetail>(D).m_UI_SATATE == ScriptPopupMailDetail.UI_STATE.READY_TOUCH), h.Show());
	}

	[Fact]
	public void Mailbox_lists_opens_receives_deletes_and_the_count_follows_the_server()
	{
		using var h = new Harness();
		Lobby.Ready(h, 30);
		// A fresh guest starts with three mails, the same three that Box lists.
		Assert.Equal("3", h.LabelText("DrillerMain/UI/Menu/Show_Mail/MailCount/Label"));
		OpenMail(h);
		const string T = M + "/Panel_list/Table/";
		Assert.Equal("가입 선물", h.LabelText(T + "Item_0/Label_타이틀"));
		Assert.Equal(("안녕하세요", "DrillKing"), (h.LabelText(T + "Item_1/Label_타이틀"), h.LabelText(T + "Item_1/Label_발송자")));
		Assert.Equal("MoleMan", h.LabelText(T + "Item_2/Label_발송자"));

		Detail(h, "Item_0");
		Assert.Equal(("가입 선물", "운영자"), (h.LabelText(D + "/Label_title"), h.LabelText(D + "/Label_sender")));
		Assert.Equal("별 x100, 파워 드릴 x2", h.LabelText(D + "/Label_attach"));
		// Drills are summed over every slot with item 101, each slot being [item id, count], so
		// the attachment's 2 shows up whichever slot receives it.
		int gem = Me(h).GetInt("gem"), drills = h.Server.Slots(Me(h)).Where(s => s[0] == 101).Sum(s => s[1]);
		h.Run("tap " + D + "/BtnReceive");
		Ok(h, M);
		Assert.Null(h.Find(D));
		Assert.Equal(gem + 100, Me(h).GetInt("gem"));
		Assert.Equal(drills + 2, h.Server.Slots(Me(h)).Where(s => s[0] == 101).Sum(s => s[1]));
		// Receiving marks the mail read rather than removing it; the other two stay unread.
		Assert.Equal(new[] { "i:가입 선물", "m:안녕하세요*", "v:방문*" }, Box(h));

		Detail(h, "Item_1");
		Assert.Equal("같이 드릴 게임 해요!", h.LabelText(D + "/Label_text"));
		h.Run("tap " + D + "/BtnDelete");
		Ok(h, M);
		Assert.Null(h.Find(T + "Item_1"));
		Assert.Equal(new[] { "i:가입 선물", "v:방문*" }, Box(h));

		h.Run("tap " + M + "/BtnReceiveAll");
		Ok(h, M);
		// The visit mail carries no stars, so receive-all clears its unread flag while gems stay
		// at gem + 100.
		Assert.Equal(new[] { "i:가입 선물", "v:방문" }, Box(h));
		Assert.Equal(gem + 100, Me(h).GetInt("gem"));

		// Removing read mails first asks for confirmation, then reports the result in a second OK
		// popup, handled by Ok.
		h.Run("tap " + M + "/BtnRemoveRead");
		Assert.True(h.RunUntil(() => h.Find(M + "/PopupOk(Clone)/BtnOk") != null));
		h.Frames(15);
		h.Run("tap " + M + "/PopupOk(Clone)/BtnOk");
		Ok(h, M);
		Assert.Empty(Box(h));
		Assert.Null(h.Find(T + "Item_0"));

		h.Run("tap " + M + "/BtnClose");
		// the stars received show on the lobby's label
		Assert.True(h.RunUntil(() => h.Find(M) == null && h.LabelText("DrillerMain/UI/Top/MoneyPanel/Label_gem") == (gem + 100).ToString()), h.Show());
		// The mailbox is changed under the server's m_lock so the write does not overlap the
		// server's own handling of client requests.
		lock (h.Server.m_lock)
			h.Server.SendMail(Me(h), "G1", "Quartz", "m:hi", "hello", "");
		// Reloading the scene makes the lobby read the count again; only the new mail is unread.
		SceneManager.LoadScene("DrillerMain");
		h.Frames(1);
		Lobby.Ready(h, 30);
		Assert.Equal("1", h.LabelText("DrillerMain/UI/Menu/Show_Mail/MailCount/Label"));
	}

	[Fact]
	public void Receiving_into_a_full_inventory_fails_and_keeps_the_mails()
	{
		using var h = new Harness();
		Lobby.Ready(h, 30);
		lock (h.Server.m_lock)
			Me(h).m_inven = Enumerable.Range(0, 20).Select(i => new[] { 104, 99 }).ToList();
		int gem = Me(h).GetInt("gem");
		OpenMail(h);
		h.Run("tap " + M + "/BtnReceiveAll");
		Assert.Equal(STM.I.Trans("인벤내 공간이 부족합니다."), Ok(h, M));
		// All three mails stay unread and gems are unchanged: the failed receive-all grants
		// nothing.
		Assert.Equal(new[] { "i:가입 선물*", "m:안녕하세요*", "v:방문*" }, Box(h));
		Assert.Equal(gem, Me(h).GetInt("gem"));
	}

	static string UseCoupon(Harness h, string code)
	{
		h.Run("type " + C + "/Input_coupon " + code);
		h.Run("tap " + C + "/BtnUse");
		return Ok(h, C);
	}

	[Fact]
	public void A_good_coupon_code_is_sent_cleaned_and_its_items_arrive_as_a_mail()
	{
		using var h = new Harness();
		Lobby.Ready(h, 30);
		h.Run("tap DrillerMain/UI/Menu/Show_Coupon");
		Assert.True(h.RunUntil(() => h.Find(C) != null && h.Get<ScriptPopupCoupon>(C).m_UI_SATATE == ScriptPopupCoupon.UI_STATE.READY_TOUCH));
		// The bar in the code is the reply token separator; the success text shows the code still
		// reaches the server in usable form.
		Assert.Equal(STM.I.Trans("쿠폰이 정상 등록 되었습니다.\n메일함을 확인하세요"), UseCoupon(h, "WELCOME|2026"));
		var mail = h.Server.Box(Me(h))[0];
		Assert.Equal(("i:환영 쿠폰", "1:100", true), (mail.m_title, mail.m_items, mail.m_isNew));
	}

	[Fact]
	public void Coupon_failures_show_their_popups()
	{
		using var h = new Harness();
		Lobby.Ready(h, 30);
		h.Run("tap DrillerMain/UI/Menu/Show_Coupon");
		Assert.True(h.RunUntil(() => h.Find(C) != null && h.Get<ScriptPopupCoupon>(C).m_UI_SATATE == ScriptPopupCoupon.UI_STATE.READY_TOUCH));
		Assert.Equal(STM.I.Trans("쿠폰 번호가 올바르지 않습니다."), UseCoupon(h, "NOPE"));
		Assert.Equal(STM.I.Trans("쿠폰의 유효기간이 만료되었습니다."), UseCoupon(h, "XMAS2020"));
		// The first use succeeds; a second use of the same code, then another code of the same
		// kind, must both be refused.
		UseCoupon(h, "GIFT-0001");
		Assert.Equal(STM.I.Trans("이미 사용된 쿠폰입니다"), UseCoupon(h, "GIFT-0001"));
		Assert.Equal(STM.I.Trans("같은 종류의 쿠폰을 이미 사용하셨습니다."), UseCoupon(h, "GIFT-0002"));
		// One pre-registration coupon blocks every other pre-registration coupon, and the message
		// names the one already used.
		UseCoupon(h, "PRE-GOOGLE");
		Assert.Equal(STM.I.Trans("다른 [구글 사전예약] 사전예약쿠폰을 이미 사용하셨습니다."), UseCoupon(h, "PRE-APPLE"));
		// The newest mails come first: the two coupon rewards ahead of the joining gift.
		Assert.Equal(new[] { "i:구글 사전예약*", "i:선물 쿠폰*", "i:가입 선물*" }, Box(h).Take(3));
	}

	[Fact]
	public void Rank_mails_give_their_stars_at_ready_and_are_deleted()
	{
		using var h = new Harness();
		Lobby.Ready(h, 30);
		var me = Me(h);
		lock (h.Server.m_lock)
		{
			// last week's play: points in the weekly table and a login before its reset
			me.m_values["score_week"] = "5000";
			// More than a week since the last login puts it before the weekly reset, in the
			// yyyy-MM-dd-HH-mm form the server keeps.
			me.m_lastLogin = DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd-HH-mm");
			h.Server.SendMail(me, "admin", "운영자", "i:Rank [2026-12-07-score_week,300,0]", "", "gem:10");
			// a rank right before the closing bracket
			h.Server.SendMail(me, "admin", "운영자", "i:Rank [2016-12-05 09:44-10_wave,20]", "", "gem:5");
		}
		int gem = Net_ST.I.INVEN_GEM;
		SceneManager.LoadScene("DrillerMain");
		h.Frames(1);
		Lobby.Ready(h, 30);
		string star = STM.I.Trans("별");
		var pp = GameObject.FindGameObjectWithTag("PopupParent").transform;
		string[] Texts() => Enumerable.Range(0, pp.childCount).Select(i => pp.GetChild(i).GetComponent<ScriptPopupOk>()).Where(p => p != null)
			.Select(p => p.m_textLabel.GetComponent<UILabel>().text).OrderBy(t => t).ToArray();
		// Popup texts are sorted, so their order of appearance does not matter; 5 + 10 from the
		// mails plus 30 for weekly rank 6 give the 45 stars.
		Assert.True(h.RunUntil(() => !h.Server.Box(me).Any(m => m.m_title.Contains("Rank")) && Net_ST.I.INVEN_GEM == gem + 45
			&& Texts().SequenceEqual(new[] { "Rank : 20\r\n" + star + " : 5", "Rank : 6\r\n" + star + " : 30", star + " : 10" })), h.Show() + h.Output);
		Assert.True(h.RunUntil(() => Me(h).GetInt("gem") == gem + 45));
		// The weekly score is reset once its reward is given.
		Assert.Equal(0, me.GetInt("score_week"));
	}
}
