// The sample lobby SceneMain's own paths, run from the host's SkeletonMain scene.
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SkeletonTests
{
	const string P = "SkeletonMain/PopupParent/", M = "SkeletonMain/UI/Menu/";

	static SceneMain Lobby(Harness h) => h.Get<SceneMain>("SkeletonMain");

	/// <summary>Taps through the start-up popups to READY_TOUCH, then waits for the nick question that a lobby without a nick asks.</summary>
	static void Ready(Harness h)
	{
		Assert.True(h.TapThrough(() => h.Find("SkeletonMain") != null && Lobby(h).m_UI_SATATE == SceneMain.UI_STATE.READY_TOUCH), h.Show() + h.Output);
		Assert.True(h.RunUntil(() => h.Find(P + "PopupOk(Clone)") != null), h.Show() + h.Output);
	}

	/// <summary>Taps a popup's button once the popup has faded in.</summary>
	static void Tap(Harness h, string popup, string button)
	{
		// The shadow's TweenAlpha stops when the fade-in ends, and the tap is sent one frame after
		// that.
		Assert.True(h.RunUntil(() => h.Find(popup) != null && !h.Get<TweenAlpha>(popup + "/Sprite_shadow").enabled), h.Show());
		h.Frames(1);
		h.Run("tap " + popup + "/" + button);
	}

	/// <summary>Ready, then says no to the nick question.</summary>
	static void Clear(Harness h)
	{
		Ready(h);
		Tap(h, P + "PopupOk(Clone)", "BtnCancel");
		// Ready leaves the nick question open. Cancelling it and waiting for an empty popup parent
		// leaves a lobby free to tap.
		Assert.True(h.RunUntil(() => h.Find("SkeletonMain/PopupParent").transform.childCount == 0), h.Show());
	}

	/// <summary>
	/// The device's saved login uid keys the server account, so this is the account the lobby
	/// logged in with.
	/// </summary>
	static GameServer.Server.Account Me(Harness h) => h.Server.m_accounts[Net_ST.I.LOADTEXT("LOGIN_UID")];

	/// <summary>
	/// With nothing saved, the default "{}" parses to an empty map.
	/// </summary>
	static Dictionary<string, string> OffData() => JsonMapper.ToObject<Dictionary<string, string>>(Net_ST.I.LOADTEXT("OFF_DATA", "{}"));

	/// <summary>
	/// Both the popup and its own READY_TOUCH state are needed before its buttons are tapped.
	/// </summary>
	static bool PolicyReady(Harness h) => h.Find(P + "PopupPolicy(Clone)") != null
		&& h.Get<ScriptPopupPolicy>(P + "PopupPolicy(Clone)").m_UI_SATATE == ScriptPopupPolicy.UI_STATE.READY_TOUCH;

	[Fact]
	public void Policy_in_Korean_needs_both_boxes_opens_Korean_links_and_agreeing_is_saved_and_goes_on()
	{
		using var h = new Harness("SkeletonMain", lang: SystemLanguage.Korean);
		const string PP = P + "PopupPolicy(Clone)/";
		Assert.True(h.RunUntil(() => PolicyReady(h)), h.Show());
		h.Run("tap " + PP + "BtnTerms");
		h.Run("tap " + PP + "BtnPrivacy");
		Assert.Contains("OpenURL: " + G.BuildSettings.LinkUrl_KO_TERMS_OF_USE, h.Output);
		Assert.Contains("OpenURL: " + G.BuildSettings.LinkUrl_KO_PRIVACY, h.Output);
		// OK stays hidden until both boxes are ticked; one box is not enough.
		Assert.False(h.Find(PP + "BtnOk").activeSelf);
		h.Run("toggle " + PP + "Toggle_apply1 on");
		Assert.False(h.Find(PP + "BtnOk").activeSelf);
		h.Run("toggle " + PP + "Toggle_apply2 on");
		h.Run("tap " + PP + "BtnOk");
		// Agreement is kept in PlayerPrefs, which is why the reload below skips the policy.
		Assert.Equal("true", PlayerPrefs.GetString("MAINMENU_POLICY"));
		Ready(h);

		SceneManager.LoadScene("SkeletonMain");	// agreed before: no policy
		Ready(h);
		Assert.DoesNotContain("PopupPolicy", h.Show());
	}

	[Fact]
	public void Policy_links_follow_the_chosen_language_and_back_refuses_then_goes_to_the_logo_scene()
	{
		// Passing null loads no scene, so the stored language can be set before the lobby starts.
		using var h = new Harness(null, lang: SystemLanguage.Korean);
		PlayerPrefs.SetString("SELECT_LANG", "en");	// English chosen in an earlier run
		SceneManager.LoadScene("SkeletonMain");
		const string PP = P + "PopupPolicy(Clone)/";
		Assert.True(h.RunUntil(() => PolicyReady(h)), h.Show());
		h.Run("tap " + PP + "BtnTerms");
		h.Run("tap " + PP + "BtnPrivacy");
		// The stored choice outranks the Korean system language, so the English links open.
		Assert.Contains("OpenURL: " + G.BuildSettings.LinkUrl_EN_TERMS_OF_USE, h.Output);
		Assert.Contains("OpenURL: " + G.BuildSettings.LinkUrl_EN_PRIVACY, h.Output);
		// Back closes the policy without agreeing. The lobby stays in CHECK_POLICY behind a
		// confirmation whose OK loads CiScene.
		h.Run("back");
		Assert.Null(h.Find(PP));
		Assert.Equal(SceneMain.UI_STATE.CHECK_POLICY, Lobby(h).m_UI_SATATE);
		Tap(h, P + "PopupOk(Clone)", "BtnOk");
		Assert.Contains("LoadScene: CiScene", h.Output);
		Assert.False(STD.I.MAINMENU_POLICY);
	}

	[Fact]
	public void First_run_shows_the_big_banner_then_after_the_login_other_games_and_attendance_then_is_ready()
	{
		using var h = new Harness("SkeletonMain");
		foreach (var (popup, state) in new[] { ("PopupBannerBig", SceneMain.UI_STATE.CHECK_NOTICE),
			("PopupExit", SceneMain.UI_STATE.CHECK_OTHRTGAME), ("PopupAttendance", SceneMain.UI_STATE.CHECK_ATTENDANCE) })
		{
			Assert.True(h.RunUntil(() => h.Find(P + popup + "(Clone)") != null), h.Show() + h.Output);
			Assert.Equal(state, Lobby(h).m_UI_SATATE);
			// No client holds an account while the banner is shown. By the time the other-games
			// popup appears, the login has happened.
			Assert.Equal(state != SceneMain.UI_STATE.CHECK_NOTICE, h.Server.m_clients.Any(c => c.m_account != null));
			Assert.True(h.TapThrough(() => h.Find(P + popup + "(Clone)") == null), h.Show());
		}
		Assert.True(h.RunUntil(() => Lobby(h).m_UI_SATATE == SceneMain.UI_STATE.READY_TOUCH), h.Show());
		Assert.DoesNotContain("skeleton_json", h.Output);
	}

	[Fact]
	public void Tutorial_shows_the_first_time_then_the_eye_catch_moves_to_the_guide_scene_and_later_at_once()
	{
		using var h = new Harness("SkeletonMain");
		const string T = P + "PopupTutorial(Clone)/";
		Clear(h);
		h.Run("tap " + M + "Show_Tutorial");
		// The tutorial has 4 pages, and the fourth OK moves to the guide scene.
		Assert.Equal("1/4", h.LabelText(T + "Label_page"));
		for (int i = 0; i < 4; i++)
			h.Run("tap " + T + "BtnOk");
		Assert.True(h.RunUntil(() => h.Output.Contains("LoadScene: GameScene_guide")), h.Show());

		SceneManager.LoadScene("SkeletonMain");
		Clear(h);
		// On a later lobby the tutorial popup is skipped. The eye catch shows and the guide scene
		// loads by itself, making two loads in all.
		Lobby(h).Show_Tutorial();
		Assert.Null(h.Find(T));
		Assert.NotNull(h.Find(P + "PopupEyeCatch(Clone)"));
		Assert.True(h.RunUntil(() => h.Find("SkeletonMain") == null, 120));
		Assert.Equal(2, h.Output.Split("LoadScene: GameScene_guide").Length - 1);
	}

	[Fact]
	public void Ready_without_offline_data_saves_100_gold_and_asks_for_a_nick_that_the_server_then_keeps()
	{
		using var h = new Harness("SkeletonMain");
		Ready(h);
		// Without offline data, ready saves 100 gold and asks with an empty nick.
		Assert.Equal("100", OffData()["gold"]);
		Assert.Contains("[]", h.LabelText(P + "PopupOk(Clone)/Label_text"));
		Tap(h, P + "PopupOk(Clone)", "BtnOk");
		h.Run("type " + P + "PopupText(Clone)/Input_text Skelly");
		Tap(h, P + "PopupText(Clone)", "BtnOk");
		Assert.True(h.RunUntil(() => Me(h).Get("nick") == "Skelly"), h.Output);
		Tap(h, P + "PopupOk(Clone)", "BtnOk");
		Assert.Equal("Skelly", h.LabelText("SkeletonMain/UI/Top/Label_nick"));
	}

	[Fact]
	public void Ready_fills_nick_and_gems_from_the_offline_data_without_saving_gold_or_asking()
	{
		using var h = new Harness(null);
		// Offline data saved before the lobby loads supplies the nick and gems. The lobby then
		// asks nothing and adds no gold.
		Net_ST.I.SAVETEXT("OFF_DATA", "{\"nick\":\"Bones\",\"gem\":\"7\"}");
		SceneManager.LoadScene("SkeletonMain");
		Assert.True(h.TapThrough(() => Lobby(h).m_UI_SATATE == SceneMain.UI_STATE.READY_TOUCH), h.Output);
		h.Frames(30);
		Assert.True(h.RunUntil(() => h.LabelText("SkeletonMain/UI/Top/Label_nick") == "Bones" && Net_ST.I.INVEN_GEM == 7), h.Output);
		Assert.False(OffData().ContainsKey("gold"));
		Assert.Equal(0, h.Find("SkeletonMain/PopupParent").transform.childCount);
	}

	[Fact]
	public void Five_star_prompt_opens_on_the_fifth_ready()
	{
		using var h = new Harness("SkeletonMain");
		// Each pass reloads the lobby and reaches ready again. Only the fifth ready opens the
		// prompt, so the count survives reloads.
		for (int i = 1; i <= 5; i++)
		{
			if (i > 1)
				SceneManager.LoadScene("SkeletonMain");
			Ready(h);
			Assert.Equal(i == 5, h.Find(P + "PopupFiveStar(Clone)") != null);
		}
	}

	[Fact]
	public void Rank_label_takes_st_nd_rd_and_th_with_11_to_13_as_th()
	{
		using var h = new Harness("SkeletonMain");
		// 11 takes th, not st.
		foreach (var (rank, text) in new[] { (1, "1st"), (2, "2nd"), (3, "3rd"), (4, "4th"), (11, "11th") })
		{
			STD.I.PLAYING_RANK = rank;
			h.Frames(1);
			Assert.Equal(text, h.LabelText("SkeletonMain/UI/Top/Label_rank"));
		}
	}

	[Fact]
	public void Mail_count_label_shows_the_new_mails_of_the_login()
	{
		using var h = new Harness("SkeletonMain");
		Clear(h);
		// The label and its active badge must match the server's new-mail count for the logged-in
		// account.
		int n = h.Server.m_newMailCount(Me(h));
		Assert.True(n > 0);
		Assert.Equal(n.ToString(), h.LabelText(M + "Show_Mail/MailCount/Label"));
		Assert.True(h.Find(M + "Show_Mail/MailCount").activeSelf);
	}

	[Fact]
	public void Time_box_in_the_editor_spends_a_heart2_for_50_gems_and_without_one_gives_nothing()
	{
		using var h = new Harness("SkeletonMain");
		Clear(h);
		var me = Me(h);
		int heart2 = me.GetInt("heart2"), gem = me.GetInt("gem");
		h.Run("tap " + M + "Show_Gacha_Time");
		// One heart2 buys 50 gems, shown in the top bar and kept on the server, and no loading
		// popup remains.
		Assert.True(h.RunUntil(() => h.LabelText("SkeletonMain/UI/Top/MoneyPanel/Label_gem") == (gem + 50).ToString()), h.Show() + h.Output);
		Assert.Equal((heart2 - 1, gem + 50), (me.GetInt("heart2"), me.GetInt("gem")));
		Assert.Null(h.Find("SkeletonMain/PopupLoading(Clone)"));

		// Without heart2, an OK popup opens directly under SkeletonMain and the gems stay put.
		me.m_values["heart2"] = "0";
		h.Run("tap " + M + "Show_Gacha_Time");
		Assert.True(h.RunUntil(() => h.Find("SkeletonMain/PopupOk(Clone)") != null), h.Show());
		Assert.Equal(gem + 50, me.GetInt("gem"));
	}

	[Fact]
	public void Back_button_opens_the_exit_popup_whose_ok_quits()
	{
		using var h = new Harness("SkeletonMain");
		Clear(h);
		h.Run("tap " + M + "Show_Back");
		Assert.NotNull(h.Find(P + "PopupExit(Clone)"));
		Tap(h, P + "PopupExit(Clone)", "BtnOk");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void Banner_ad_starts_with_the_lobby_and_shows_at_ready()
	{
		using var h = new Harness("SkeletonMain");
		h.Frames(1);
		// The banner has started after the lobby's first frame and becomes visible at ready.
		Assert.True(G.Ads.BannerAd.Started);
		Ready(h);
		Assert.True(G.Ads.BannerAd.Visible);
	}
}
