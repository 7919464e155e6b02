/*
 * Drives the lobby scene end to end against the in-process game server. Each test builds a
 * Harness, then Lobby.Ready taps through the start-up popups until the scene reports READY_TOUCH,
 * and the test checks the server's accounts and the lobby's labels. Lobby.Restart acts as a second
 * launch on the same device: it clears the game's statics and host state but keeps the PlayerPrefs
 * file and the server, so saved ids and accounts carry over. Tests switch Application.platform,
 * overwrite the prefs file or stop the server between restarts to change what the next launch
 * sees.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The lobby as a player starts it: reaching READY_TOUCH, and starting the app again.</summary>
static class Lobby
{
	public static DrillerMainScene Scene(Harness h) => h.Get<DrillerMainScene>("DrillerMain");

	/// <summary>Taps through the start-up popups until the lobby is ready, then lets it settle.</summary>
	public static DrillerMainScene Ready(Harness h, int settleFrames = 10)
	{
		// The failure message carries the scene dump and all console output; TapThrough allows up
		// to 3000 frames by default before giving up.
		Assert.True(h.TapThrough(() => Scene(h).m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH), h.Show() + h.Output);
		// Extra frames after READY_TOUCH let the lobby's follow-up work run before callers read
		// labels; the mail tests pass 30.
		h.Frames(settleFrames);
		return Scene(h);
	}

	/// <summary>The app starts again on the same device (same PlayerPrefs, same server).</summary>
	public static void Restart(Harness h)
	{
		// Unlike Harness.Dispose, this leaves the server and the prefs file alone, so the next
		// start sees the saved LOGIN_UID and the same accounts.
		Harness.ResetGame();
		Host.Reset();
		SceneManager.LoadScene("DrillerMain");
	}

	/// <summary>
	/// The server account is looked up by the LOGIN_UID the client saved, so it only works while
	/// that key holds an id the server knows.
	/// </summary>
	public static GameServer.Server.Account Account(Harness h) => h.Server.m_accounts[Net_ST.I.LOADTEXT("LOGIN_UID")];
}

public class LobbyTests
{
	[Fact]
	public void First_run_joins_as_guest_and_the_second_run_logs_in_with_the_saved_id()
	{
		using var h = new Harness();
		h.Frames(1);
		Assert.NotNull(h.Find("DrillerMain/PopupParent/PopupEyeCatch(Clone)"));
		var lobby = Lobby.Ready(h);
		// Each name is printed as a start-up popup is closed, so all three popups must have
		// appeared and been tapped away.
		foreach (var shown in new[] { "ok_전면팝업종료", "ok_추천게임창닫음", "ok_출석보상팝업종료" })
			Assert.Contains("CallBack: " + shown, h.Output);
		// the failed login (no saved id yet) joins first, then logs in and checks the social account once
		Assert.Equal(new[] { "POLICY", "NOTICE", "LOGIN_SOCIAL", "LOGIN", "JOIN", "LOGIN", "SOCIAL", "OTHRTGAME", "ATTENDANCE" },
			Regex.Matches(h.Output, @"\[Toast\] CHECK_(\w+)").Select(m => m.Groups[1].Value));
		var me = Lobby.Account(h);
		Assert.Single(h.Server.m_accounts);
		Assert.Equal("100", h.LabelText("DrillerMain/UI/Top/MoneyPanel/Label_gem"));	// the first day's attendance, 1:100
		Assert.Equal(h.Server.m_newMailCount(me).ToString(), h.LabelText("DrillerMain/UI/Menu/Show_Mail/MailCount/Label"));
		h.Run("call DrillerMain CallBack ok_닉네임변경_요청|Miner");
		Assert.True(h.RunUntil(() => me.Get("nick") == "Miner"), h.Output);

		// The second launch must reuse the saved id: still one account, the changed nick shown,
		// and the only connected client bound to the first account.
		Lobby.Restart(h);
		Lobby.Ready(h);
		Assert.Single(h.Server.m_accounts);
		Assert.Equal("Miner", h.LabelText("DrillerMain/UI/Top/Label_nick"));
		Assert.Same(me, h.Server.m_clients.Single().m_account);
	}

	[Fact]
	public void Android_signs_in_with_google_links_the_guest_and_logs_in_socially_next_time()
	{
		using var h = new Harness(platform: RuntimePlatform.Android);
		Lobby.Ready(h);
		Assert.Contains("Platform: sign-in Google ok", h.Output);
		// the server did not know the google id: the saved social keys were cleared and a guest joined
		Assert.Contains("소셜정보를지운다", h.Output);
		var me = Lobby.Account(h);
		// The server keeps the social id as "G_" followed by the platform account id, and the
		// client saves that same value under SOCIAL_ID.
		Assert.Equal("G_" + PlatformManager.AccountId, me.m_socialId);
		Assert.Equal(me.m_socialId, Net_ST.I.LOADTEXT("SOCIAL_ID"));

		Lobby.Restart(h);
		Lobby.Ready(h);
		Assert.Single(h.Server.m_accounts);
		Assert.Same(me, h.Server.m_clients.Single().m_account);
	}

	[Fact]
	public void A_google_id_linked_elsewhere_logs_out_the_guest_and_signs_in_with_it()
	{
		using var h = new Harness(platform: RuntimePlatform.Android);
		Lobby.Ready(h);
		var linked = Lobby.Account(h);
		linked.m_values["nick"] = "Linked";
		// another device: a guest on PC, then the same player's google account on Android
		File.WriteAllText(h.PrefsFile, "{}");
		Application.platform = RuntimePlatform.WindowsEditor;
		Lobby.Restart(h);
		Lobby.Ready(h);
		Assert.NotSame(linked, Lobby.Account(h));
		Application.platform = RuntimePlatform.Android;
		Lobby.Restart(h);
		Lobby.Ready(h);
		Assert.Equal("Linked", h.LabelText("DrillerMain/UI/Top/Label_nick"));
		Assert.Same(linked, h.Server.m_clients.Single().m_account);
		// After the social login finds the linked account, the saved guest uid is blank while
		// SOCIAL_ID holds the linked id.
		Assert.Equal("", Net_ST.I.LOADTEXT("LOGIN_UID"));
		Assert.Equal(linked.m_socialId, Net_ST.I.LOADTEXT("SOCIAL_ID"));
	}

	[Fact]
	public void Offline_lobby_is_ready_and_asks_for_its_money_when_the_server_comes_up()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		string saved = h.LabelText("DrillerMain/UI/Top/MoneyPanel/Label_gem");
		var old = h.Server;
		// With the server stopped, the next launch runs offline; the gem change exists only on the
		// server, so the offline label must still show the locally saved value.
		old.Stop();
		Lobby.Account(h).m_values["gem"] = "70";
		Lobby.Restart(h);
		Lobby.Ready(h);
		Assert.False(Net_ST.I.IsConnect());
		Assert.Equal(saved, h.LabelText("DrillerMain/UI/Top/MoneyPanel/Label_gem"));
		// The new server listens on the port GAME_SERVER names and takes over the old accounts, so
		// the reconnected lobby can fetch the 70 gems.
		h.StartServer().m_accounts = old.m_accounts;
		Assert.True(h.RunUntil(() => h.LabelText("DrillerMain/UI/Top/MoneyPanel/Label_gem") == "70"), h.Output);
	}

	[Fact]
	public void Server_alert_shows_in_the_top_message()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		h.Server.Alert("점검 안내");
		Assert.True(h.RunUntil(() => h.LabelText("DrillerMain/UI/Top/TopMessage/Label") == "점검 안내"));
	}

	[Fact]
	public void Report_mail_reaches_the_server_and_the_lobby_shows_the_answer()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		h.Run("tap DrillerMain/UI/Menu/Show_SandMail");
		h.Run("type DrillerMain/PopupParent/PopupText(Clone)/Input_text 버튼이 작아요");
		h.Run("tap DrillerMain/PopupParent/PopupText(Clone)/BtnOk");
		Assert.True(h.RunUntil(() => h.Server.AdminMails.Contains("[신고] 건의합니다: 버튼이 작아요")), h.Output);
		Assert.True(h.RunUntil(() => h.Find("DrillerMain/PopupParent/PopupOk(Clone)") != null));
		Assert.Equal(STM.I.Trans("문의메일 발송성공"), h.LabelText("DrillerMain/PopupParent/PopupOk(Clone)/Label_title"));
	}

	[Fact]
	public void Offline_data_buttons_save_and_load_the_player_data()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		// Show_BigBanner_reset: BannerTests.Not_today_hides_a_banner_until_tomorrow_and_the_reset_brings_it_back
		h.Run("tap DrillerMain/UI/Menu/Show_Test_OffLine_SET");
		Assert.True(h.RunUntil(() => Lobby.Account(h).Get("gold") == "2"), h.Output);
		Lobby.Account(h).m_values["gem"] = "40";
		h.Run("tap DrillerMain/UI/Menu/Show_Test_OffLine_GET");
		Assert.True(h.RunUntil(() => h.Output.Contains("[GET]  [nick:]  [gem:40]  [gold:2]") && Net_ST.I.INVEN_GEM == 40), h.Output);
	}
}
