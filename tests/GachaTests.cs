// Gacha boxes, daily attendance and the weekly reward, played through the lobby.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GachaTests
{
	const string PP = "DrillerMain/PopupParent/";

	/// <summary>
	/// Single throws unless the server holds exactly one account.
	/// </summary>
	static GameServer.Server.Account Me(Harness h) => h.Server.m_accounts.Values.Single();

	/// <summary>
	/// Runs a coroutine to its end in place, ignoring whatever it yields.
	/// </summary>
	static void Drain(IEnumerator e) { while (e.MoveNext()) { } }

	/// <summary>
	/// Seeds "0" so the key exists, lets OFF_Load fill in the local value, and parses it as ticks.
	/// </summary>
	static long LastWeek()
	{
		var d = new Dictionary<string, string> { { "last_week", "0" } };
		Drain(Net_ST.I.OFF_Load(d, null, false));
		return long.Parse(d["last_week"]);
	}

	static void AssertNextDrawTime(long ticks)
	{
		var t = new DateTime(ticks);
		// A draw falls on Wednesday or Saturday at 12:30:00, within a week of now, allowing one
		// minute in the past.
		Assert.True(t.DayOfWeek == DayOfWeek.Wednesday || t.DayOfWeek == DayOfWeek.Saturday, t.ToString());
		Assert.Equal((12, 30, 0), (t.Hour, t.Minute, t.Second));
		Assert.InRange(t, DateTime.Now.AddMinutes(-1), DateTime.Now.AddDays(7));
	}

	/// <summary>Money (0 gold, 1 gem, 2 heart) and inventory counts by item id.</summary>
	static Dictionary<int, int> Holdings(Harness h)
	{
		var a = Me(h);
		var d = new Dictionary<int, int> { { 0, a.GetInt("gold") }, { 1, a.GetInt("gem") }, { 2, a.GetInt("heart") } };
		// Each slot is [item id, count]; several slots of one id add up.
		foreach (var s in h.Server.Slots(a))
			d[s[0]] = d.GetValueOrDefault(s[0]) + s[1];
		return d;
	}

	[Fact]
	public void Video_box_shows_the_odds_and_draws_for_100_points()
	{
		using var h = new Harness();
		Lobby.Ready(h, 30);
		h.Run("tap DrillerMain/UI/Menu/Show_Gacha_Per");
		const string G = PP + "PopupGacha(Clone)";
		var gacha = h.Get<ScriptPopupGacha>(G);
		// Waits for four odds entries and the ready state before tapping.
		Assert.True(h.RunUntil(() => gacha.infoList.Count == 4 && gacha.m_UI_SATATE == ScriptPopupGacha.UI_STATE.READY_TOUCH));
		Assert.Equal("동영상 뽑기", h.LabelText(G + "/Label_title"));
		h.Run("tap " + G + "/BtnPercent");
		var table = gacha.m_item_table.transform;
		var rows = Enumerable.Range(0, table.childCount).Select(i => table.GetChild(i)).Where(t => t.name == "Item(Clone)" && t.gameObject.activeSelf)
			.Select(t => string.Join(" ", new[] { "Label_순번", "Label_아이템", "Label_확률" }.Select(l => t.Find(l).GetComponent<UILabel>().text)));
		Assert.Equal(new[] { "1 . 별 x10 41.7%", "2 . 골드 x500 33.3%", "3 . 파워 드릴 x1, 미사일 x1 16.7%", "4 . 행운 상자 x1 8.3%" }, rows);

		STD.I.PLAYING_POINT = 99;
		h.Run("tap " + G + "/BtnOpen");
		// At 99 points the box does not open: points unchanged and no detail popup.
		Assert.Equal(99, STD.I.PLAYING_POINT);
		Assert.Null(h.Find(PP + "PopupGachaDetail(Clone)"));

		var before = Holdings(h);
		STD.I.PLAYING_POINT = 150;
		h.Find(G + "/BtnOpen").SendMessage("OnClick");
		// One draw costs 100 points: 150 becomes 50.
		Assert.Equal(50, STD.I.PLAYING_POINT);
		const string D = PP + "PopupGachaDetail(Clone)";
		Assert.True(h.RunUntil(() => h.Find(D) != null));
		// the box closes with the result: a tap while it fades out draws nothing more
		STD.I.PLAYING_POINT = 150;
		h.Find(G + "/BtnOpen").SendMessage("OnClick");
		Assert.Equal(150, STD.I.PLAYING_POINT);
		var detail = h.Get<ScriptPopupGachaDetail>(D);
		Assert.True(h.RunUntil(() => h.Find(G) == null && detail.m_UI_SATATE == ScriptPopupGachaDetail.UI_STATE.SHOW_LOOP_ANI));
		Assert.Equal("gacha_ani_loop", detail.m_sprite.GetAnimationName());
		h.Run("tap " + D + "/Sprite_box");
		Assert.Equal(40008, detail.m_sprite.GetAnimationID());
		Assert.True(h.RunUntil(() => detail.m_resultPopup.activeSelf));
		Assert.True(detail.m_sprite.m_isPause);
		Assert.Equal("동영상 뽑기 뽑기 결과", h.LabelText(D + "/Result/Label_title"));
		var text = h.LabelText(D + "/Result/Label_text");
		// The prize is the server's normal-box row whose third field matches the shown text.
		var prize = h.Server.Data["gacha"]["normal"].AsArray().Single(e => (string)e[2] == text);
		var after = Holdings(h);
		// Its first field lists "id:count" pairs, e.g. "1:10" for ten gems; subtracting them
		// brings the holdings back to those before the draw.
		foreach (var it in ((string)prize[0]).Split(',').Select(x => x.Split(':').Select(int.Parse).ToArray()))
			after[it[0]] -= it[1];
		// Zero entries are dropped on both sides so items that appear at 0 do not break the
		// comparison.
		Assert.Equal(before.Where(kv => kv.Value != 0).OrderBy(kv => kv.Key), after.Where(kv => kv.Value != 0).OrderBy(kv => kv.Key));
		// The client's gem count matches the server's after the draw.
		Assert.Equal(Me(h).GetInt("gem"), Net_ST.I.INVEN_GEM);
	}

	[Fact]
	public void Time_box_off_mobile_gives_50_gems()
	{
		using var h = new Harness();
		Lobby.Ready(h, 30);
		int gem = Me(h).GetInt("gem");
		h.Run("tap DrillerMain/UI/Menu/Show_Gacha_Time");
		Assert.Contains("50", h.LabelText(PP + "PopupOk(Clone)/Label_text"));
		Assert.True(h.RunUntil(() => h.LabelText("DrillerMain/UI/Top/MoneyPanel/Label_gem") == (gem + 50).ToString()));
		Assert.Equal(gem + 50, Me(h).GetInt("gem"));
		// Off mobile no ad plays: 50 gems are added and heart2 stays at 5.
		Assert.Equal(5, Me(h).GetInt("heart2"));
	}

	[Fact]
	public void Time_box_on_android_follows_the_reward_ad_and_spends_a_heart2()
	{
		using var h = new Harness(platform: RuntimePlatform.Android);
		Lobby.Ready(h, 30);
		// Gems start at 0, so each case's expected total is absolute.
		Me(h).m_values["gem"] = "0";
		try
		{
			// Cases: a watched ad spends a heart2 (5 to 4) and adds 50 gems; a failed ad changes
			// nothing; with no heart2 left the server refuses and gems stay 50.
			foreach (var (success, heart2Before, heart2, gem) in new[] { (true, 5, 4, 50), (false, 4, 4, 50), (true, 0, 0, 50) })
			{
				Me(h).m_values["heart2"] = heart2Before.ToString();
				RewardAdManager.NextResultSuccess = success;
				h.Run("tap DrillerMain/UI/Menu/Show_Gacha_Time");
				Assert.Equal(STM.I.Trans(new RewardAdResult(success).GetAdResultMessage(50)), h.LabelText(PP + "PopupOk(Clone)/Label_text"));
				Assert.True(h.RunUntil(() => (Me(h).GetInt("heart2"), Me(h).GetInt("gem")) == (heart2, gem)), h.Output);
				if (heart2Before == 0)
					Assert.True(h.RunUntil(() => h.Show().Contains("SERVER_MSG_NOT_ENOUGH_VAL")), h.Show());
				Assert.True(h.TapThrough(() => h.Find(PP + "PopupOk(Clone)") == null));
			}
		}
		finally
		{
			// Restores the static ad result so other tests see success.
			RewardAdManager.NextResultSuccess = true;
		}
	}

	[Fact]
	public void Attendance_checks_the_days_up_to_the_count_and_closes_for_the_day()
	{
		// No scene at start, so the account and login uid can be set before the lobby loads.
		using var h = new Harness(scene: null);
		// a player who last came yesterday (or earlier) on day 1: today's first login makes it day 2
		var a = new GameServer.Server.Account { m_uid = "G1", m_joinDate = "2000-01-01-00-00", m_lastLogin = "2000-01-01-00-00" };
		a.m_values["login_reward"] = "1";
		h.Server.m_accounts[a.m_uid] = a;
		Net_ST.I.SAVETEXT("LOGIN_UID", a.m_uid);
		SceneManager.LoadScene("DrillerMain");
		const string A = PP + "PopupAttendance(Clone)";
		Assert.True(h.TapThrough(() => h.Find(A) != null), h.Output);
		var att = h.Get<ScriptPopupAttendance>(A);
		Assert.True(h.RunUntil(() => att.m_check.activeSelf && att.m_UI_SATATE == ScriptPopupAttendance.UI_STATE.READY_TOUCH));

		Assert.Equal("2", a.Get("login_reward"));
		Assert.Equal(300, a.GetInt("gem"));	// day 2's goods, 1:300
		Assert.Equal(2, STD.I.m_attendanceCount);
		Transform Day(int i) => att.m_panel.transform.Find("Day" + i);
		// Days 0 and 1 are checked, the later two not.
		Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => Day(i).Find("Sprite check").gameObject.activeSelf));
		Assert.Equal(Day(2).position, att.m_check.transform.position);
		Assert.Equal("TOUCH_IN", att.m_check.GetComponent<AF_SPRITE_ANI>().GetAnimationName());
		// Gold shows its count label; the drill item's label is disabled.
		Assert.Equal(("icon_gold", "x500", true), (Day(1).Find("Sprite item").GetComponent<UISprite>().spriteName,
			Day(1).Find("Label count").GetComponent<UILabel>().text, Day(1).Find("Label count").GetComponent<UILabel>().enabled));
		Assert.Equal(("item_drill", false), (Day(3).Find("Sprite item").GetComponent<UISprite>().spriteName,
			Day(3).Find("Label count").GetComponent<UILabel>().enabled));

		var day = DateTime.Now.Date;
		h.Run("tap " + A + "/BtnClose");
		var lobby = h.Get<DrillerMainScene>("DrillerMain");
		Assert.True(h.RunUntil(() => h.Find(A) == null && lobby.m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH));
		// The date is captured before closing, so a midnight change is tolerated.
		Assert.Contains(Net_ST.I.LOADTEXT("ATTENDANCE_DATE"), new[] { day.ToString(), DateTime.Now.Date.ToString() });
		// the next start the same day: no popup
		STD.I.m_isView_MainAttendance = VIEW_STATE.NONE;
		h.Run("call DrillerMain Show_Attendence");
		Assert.Null(h.Find(A));
		// Already shown today: no popup, but the view state still becomes OPENED.
		Assert.Equal(VIEW_STATE.OPENED, STD.I.m_isView_MainAttendance);
	}

	[Fact]
	public void Weekly_reward_is_set_the_first_time_and_gives_100_stars_once_passed()
	{
		using (var h = new Harness())
		{
			Lobby.Ready(h, 30);
			// On the first visit the server's last_week is filled with the next draw time,
			// matching the local value, with no star reward.
			Assert.True(h.RunUntil(() => Me(h).Get("last_week") != string.Empty));
			AssertNextDrawTime(LastWeek());
			Assert.Equal(LastWeek().ToString(), Me(h).Get("last_week"));
			Assert.DoesNotContain("GetStar", h.Output);
		}
		using (var h = new Harness(scene: null))
		{
			// Saves a draw time a minute past before the lobby loads, so this visit finds the draw
			// passed.
			Drain(Net_ST.I.OFF_Save(new Dictionary<string, string> { { "last_week", DateTime.Now.AddMinutes(-1).Ticks.ToString() } }, null, false));
			SceneManager.LoadScene("DrillerMain");
			Lobby.Ready(h, 30);
			Assert.True(h.RunUntil(() => h.Find(PP + "PopupOk(Clone)") != null && Me(h).GetInt("gem") == 200), h.Output);	// the first day's 100 and the reward's
			Assert.Equal(("Reward", "100 Star"), (h.LabelText(PP + "PopupOk(Clone)/Label_title"), h.LabelText(PP + "PopupOk(Clone)/Label_text")));
			// After the reward a new next draw time is set.
			AssertNextDrawTime(LastWeek());
		}
	}
}
