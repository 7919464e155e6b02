// Ranking and nickname: the weekly ranking popup and its reward list in both lobbies, and
// the nickname a lobby asks for before it shows the ranking.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a lobby harness, seeds accounts directly in h.Server.m_accounts, and checks
/// both the popups and the server's stored values.
/// </summary>
public class RankTests
{
	const string DM = "DrillerMain/PopupParent/";
	const string SK = "SkeletonMain/PopupParent/";

	/// <summary>A returning player: an account on the server with a nick and weekly points, whose uid and nick the device keeps.</summary>
	static GameServer.Server.Account Player(Harness h, string uid, string nick, int points = 0, bool mine = true)
	{
		var a = new GameServer.Server.Account { m_uid = uid, m_joinDate = "2026-12-01-00-00" };
		a.m_values["nick"] = nick;
		a.m_values["score_week"] = points.ToString();
		// The account is always registered on the server. With mine true, the device also keeps
		// its uid and offline nick, so the lobby logs in as this account instead of creating one.
		h.Server.m_accounts[uid] = a;
		if (mine)
		{
			Net_ST.I.SAVETEXT("LOGIN_UID", uid);
			Net_ST.I.SAVETEXT("OFF_DATA", "{\"nick\":\"" + nick + "\"}");
		}
		return a;
	}

	/// <summary>
	/// TapThrough taps past start-up popups until ready holds. A failure reports the scene dump and
	/// the harness output.
	/// </summary>
	static void Ready(Harness h, System.Func<bool> ready) => Assert.True(h.TapThrough(ready), h.Show() + h.Output);

	/// <summary>
	/// Only active children count, in child order, so rows kept inactive change neither the length
	/// nor the indices used below.
	/// </summary>
	static Transform[] Rows(Harness h, string table) =>
		Enumerable.Range(0, h.Find(table).transform.childCount).Select(i => h.Find(table).transform.GetChild(i)).Where(t => t.gameObject.activeSelf).ToArray();

	static string Text(Transform t, string path) => t.Find(path).GetComponent<UILabel>().text;
	static string Icon(Transform t, string path) => t.Find(path).GetComponent<UISprite>().spriteName;

	[Fact]
	public void Ranking_shows_my_rank_the_rows_with_their_rewards_the_reset_time_and_the_reward_list()
	{
		using var h = new Harness("DrillerMain");
		Player(h, "P1", "Rocky", 3000);
		var lobby = h.Get<DrillerMainScene>("DrillerMain");
		Ready(h, () => lobby.m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH);
		h.Run("tap DrillerMain/UI/Menu/Show_Ranking");
		const string P = DM + "PopupRanking(Clone)/";
		Assert.True(h.RunUntil(() => Rows(h, P + "Panel_list/Table").Length == 20), h.Show());
		Assert.Equal("주간 랭킹", h.LabelText(P + "Label_title"));
		Assert.Equal(new[] { "7", "Rocky", "3000", "22" }, new[] { "Label_my_rank", "Label_my_nick", "Label_my_point", "Label_full_user" }.Select(l => h.LabelText(P + l)));
		// rank 7 of 22 is not in the top 20%, but 3000 points hold the points tier
		var my = h.Find(P + "Sprite_my_reward").transform;
		Assert.Equal(("x500", "icon_gold"), (Text(my, "Label_갯수"), Icon(my, "Sprite_아이콘")));
		// Days and hours are optional and each part ends in a space, e.g. "2d 5h 13m " or just
		// "13m ".
		Assert.Matches(@"^(\d+d )?(\d+h )?\d+m $", h.LabelText(P + "Label_finish_day"));

		var rows = Rows(h, P + "Panel_list/Table");
		// My own row shows "my" in place of a rank number, as Row(6) checks.
		string Row(int i) => string.Join(" ", Text(rows[i], "Label_<#112>순위"), Text(rows[i], "Label_<#112>닉네임"), Text(rows[i], "Label_<#112>점수"));
		Assert.Equal("1 DrillKing 9800", Row(0));
		Assert.Equal("my Rocky 3000", Row(6));
		Assert.Equal("8 Quartz 2900", Row(7));
		Assert.Equal(("x100", "icon_gem"), (Text(rows[0], "Sprite_보상박스/Label_갯수"), Icon(rows[0], "Sprite_보상박스/Sprite_아이콘")));
		Assert.Equal(("x50", "icon_gem"), (Text(rows[2], "Sprite_보상박스/Label_갯수"), Icon(rows[2], "Sprite_보상박스/Sprite_아이콘")));
		// With 22 ranked users the top 20% reaches rank 4 (22 × 0.2 = 4.4), so row 3 earns drills.
		// Row 2 shows gems, because the rank-3 tier is listed above the 20% tier.
		Assert.Equal(("x2", "item_drill"), (Text(rows[3], "Sprite_보상박스/Label_갯수"), Icon(rows[3], "Sprite_보상박스/Sprite_아이콘")));
		// rank 8: no tier holds, so no reward box
		Assert.False(rows[7].Find("Sprite_보상박스").gameObject.activeSelf);
		// Opening the ranking also stores the current rank, which the top bar shows.
		Assert.Equal(7, STD.I.PLAYING_RANK);
		Assert.Equal("7st", h.LabelText("DrillerMain/UI/Top/Label_rank"));

		h.Run("tap " + P + "BtnReward");
		const string D = DM + "PopupRanking_Detail(Clone)/";
		// The detail popup replaces the ranking popup (checked last) and lists the five tiers in
		// order.
		Assert.True(h.RunUntil(() => h.Find(D + "Panel_list/Table") != null && Rows(h, D + "Panel_list/Table").Length == 5), h.Show());
		var tiers = Rows(h, D + "Panel_list/Table");
		Assert.Equal(new[] { "1 Rank Higher 별 x100", "3 Rank Higher 별 x50", "In the 20% Rank 파워 드릴 x2", "3000 Score Higher 골드 x500", "20 Rank Lower 하트 x1" },
			tiers.Select(t => Text(t, "Label_순위") + " " + Text(t, "Label_아이템명") + " " + Text(t, "Label_갯수")));
		Assert.Null(h.Find(DM + "PopupRanking(Clone)"));
	}

	[Fact]
	public void Sample_lobby_shows_the_ranking_only_online_and_the_last_tier_below_the_top_20()
	{
		using var h = new Harness("SkeletonMain");
		Player(h, "P1", "Rocky");
		var lobby = h.Get<SceneMain>("SkeletonMain");
		Ready(h, () => lobby.m_UI_SATATE == SceneMain.UI_STATE.READY_TOUCH);
		h.Run("tap SkeletonMain/UI/Menu/Show_Ranking");
		const string P = SK + "PopupRanking(Clone)/";
		// With 0 points this player is last, rank 22 of 22.
		Assert.True(h.RunUntil(() => h.Find(P + "Label_my_rank") != null && h.LabelText(P + "Label_my_rank") == "22"), h.Show() + h.Output);
		Assert.Equal(("x1", "icon_heart"), (Text(h.Find(P + "Sprite_my_reward").transform, "Label_갯수"), Icon(h.Find(P + "Sprite_my_reward").transform, "Sprite_아이콘")));
		// Rank 22 lies past the 20 listed rows, so no row is marked as mine.
		Assert.DoesNotContain(Rows(h, P + "Panel_list/Table"), r => Text(r, "Label_<#112>순위") == "my");
		h.Run("tap " + P + "BtnClose");
		Assert.Equal("22nd", h.LabelText("SkeletonMain/UI/Top/Label_rank"));

		h.Server.Stop();
		// Once the client sees the server gone, the menu button opens no popup at all.
		Assert.True(h.RunUntil(() => !Net_ST.I.IsConnect()));
		h.Run("tap SkeletonMain/UI/Menu/Show_Ranking");
		Assert.Equal(0, h.Find("SkeletonMain/PopupParent").transform.childCount);
	}

	[Fact]
	public void A_lobby_without_a_nick_asks_for_one_until_it_is_long_enough_allowed_and_free()
	{
		using var h = new Harness("DrillerMain");
		// Because mine is false, the lobby logs in as a new account, found below as the one that
		// is not other.
		var other = Player(h, "P9", "Taken", mine: false);
		var lobby = h.Get<DrillerMainScene>("DrillerMain");
		Ready(h, () => lobby.m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH);
		var me = h.Server.m_accounts.Values.Single(a => a != other);

		// the only popup: the nick input again, or an OK popup's text
		string Top()
		{
			var pp = h.Find("DrillerMain/PopupParent").transform;
			// Any other count is returned as text, so a stray or missing popup fails the wait with
			// a readable message.
			if (pp.childCount != 1)
				return pp.childCount + " popups";
			var top = pp.GetChild(0);
			return top.name == "PopupOk(Clone)" ? Text(top, "Label_text") : top.name;
		}
		// Enter types the nick, confirms it, and waits for the expected top popup. On failure it
		// reports the nick and what was shown.
		void Enter(string nick, string expected)
		{
			h.Run("type " + DM + "PopupText(Clone)/Input_text " + nick);
			h.Run("tap " + DM + "PopupText(Clone)/BtnOk");
			Assert.True(h.RunUntil(() => Top() == expected), nick + ": " + Top());
		}
		h.Run("tap DrillerMain/UI/Menu/Show_Ranking");
		Assert.True(h.RunUntil(() => h.Find(DM + "PopupText(Clone)") != null), h.Show());
		// "A" and the 11-letter "Abcdefghijk" are both refused with the input shown again and no
		// message.
		Enter("A", "PopupText(Clone)");
		Enter("Abcdefghijk", "PopupText(Clone)");
		Enter("MrAdmin", STM.I.Trans("금지된 단어를 사용한 닉네임입니다."));
		h.Run("tap " + DM + "PopupOk(Clone)/BtnOk");
		foreach (var held in new[] { "Taken", "MoleMan" })
		{
			// After an OK popup the input is gone, so its callback is called by name to open it
			// again.
			h.Run("call DrillerMain CallBack ok_닉네임변경_입력");
			// "Taken" belongs to the other account, and "MoleMan" is reported as a duplicate as
			// well.
			Enter(held, STM.I.Trans("중복된 닉네임입니다."));
			h.Run("tap " + DM + "PopupOk(Clone)/BtnOk");
		}
		// None of the refused nicks reached the server account.
		Assert.Equal("", me.Get("nick"));

		h.Run("tap DrillerMain/UI/Menu/Show_Ranking");
		h.Run("type " + DM + "PopupText(Clone)/Input_text Rocky");
		h.Run("tap " + DM + "PopupText(Clone)/BtnOk");
		// Only once the nick is stored on the server and shown in the top bar does the ranking
		// button open the ranking.
		Assert.True(h.RunUntil(() => me.Get("nick") == "Rocky" && h.LabelText("DrillerMain/UI/Top/Label_nick") == "Rocky"), h.Show() + h.Output);
		h.Run("tap DrillerMain/UI/Menu/Show_Ranking");
		Assert.True(h.RunUntil(() => h.Find(DM + "PopupRanking(Clone)") != null), h.Show());
	}

	[Fact]
	public void Sample_lobby_asks_with_the_current_nick_and_saves_the_new_one()
	{
		using var h = new Harness("SkeletonMain");
		var lobby = h.Get<SceneMain>("SkeletonMain");
		Ready(h, () => lobby.m_UI_SATATE == SceneMain.UI_STATE.READY_TOUCH);
		Assert.True(h.RunUntil(() => h.Find(SK + "PopupOk(Clone)/Label_text") != null), h.Show());
		h.Frames(30);
		// A lobby with no nick asks with nothing between the brackets.
		Assert.Equal("현재 닉네임 : []?\n닉네임을 변경할까요?", h.LabelText(SK + "PopupOk(Clone)/Label_text"));
		h.Run("tap " + SK + "PopupOk(Clone)/BtnOk");
		h.Run("type " + SK + "PopupText(Clone)/Input_text Rocky");
		h.Run("tap " + SK + "PopupText(Clone)/BtnOk");
		Assert.True(h.RunUntil(() => h.Find(SK + "PopupOk(Clone)/Label_text") != null && h.LabelText(SK + "PopupOk(Clone)/Label_text") == "[Rocky]"), h.Show());
		Assert.Equal("Rocky", h.Server.m_accounts.Values.Single().Get("nick"));
		h.Run("tap " + SK + "PopupOk(Clone)/BtnOk");
		Assert.Equal("Rocky", h.LabelText("SkeletonMain/UI/Top/Label_nick"));
	}
}
