// Options, language, flags, social, leave account and the move to the game, played through the lobby.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionTests
{
	const string PP = "DrillerMain/PopupParent/";
	const string O = PP + "PopupOption(Clone)/";

	/// <summary>
	/// Builds its own Harness, waits for READY_TOUCH, then taps until the popup parent is empty so
	/// each test starts with nothing open; the caller disposes it. The global:: prefix reaches the
	/// Lobby class that this method's name hides.
	/// </summary>
	static Harness Lobby(RuntimePlatform platform = RuntimePlatform.WindowsEditor, SystemLanguage lang = SystemLanguage.English)
	{
		var h = new Harness("DrillerMain", true, platform, lang);
		global::Lobby.Ready(h, 30);
		Assert.True(h.TapThrough(() => h.Find("DrillerMain/PopupParent").transform.childCount == 0), h.Show());
		return h;
	}

	/// <summary>
	/// A group counts as on only when its On child is active and Off inactive; any other mix reads
	/// as off.
	/// </summary>
	static bool On(Harness h, string group) => h.Find(O + group + "/On").activeSelf && !h.Find(O + group + "/Off").activeSelf;

	[Fact]
	public void Option_toggles_save_redraw_and_drive_sound_and_reminders()
	{
		using var h = Lobby();
		h.Run("tap DrillerMain/UI/Menu/Show_Option");
		Assert.True(On(h, "Group_BGM") && On(h, "Group_SFX") && On(h, "Group_NOTI"));
		// The version label combines a fixed "Ver.1" with the build settings' Google APK version.
		Assert.Equal("Ver.1(sv." + G.BuildSettings.ApkVersion_GOOGLE + ")", h.LabelText(O + "Label_version"));
		h.Run("tap " + O + "Group_BGM");
		h.Run("tap " + O + "Group_SFX");
		h.Run("tap " + O + "Group_NOTI");
		Assert.False(On(h, "Group_BGM") || On(h, "Group_SFX") || On(h, "Group_NOTI"));
		// Options are stored as the strings "true" and "false", one key per toggle.
		Assert.Equal("false false false", string.Join(" ", new[] { "OPTION_BGM", "OPTION_FX", "OPTION_NOTI" }.Select(k => PlayerPrefs.GetString(k))));
		Assert.False(h.Get<AudioSource>("GameManager").enabled);
		Assert.False(h.Get<AudioSource>("DrillerMain/Sound").enabled);
		// Turning reminders off leaves nothing scheduled.
		Assert.Empty(LocalNotification.Scheduled);
		h.Run("tap " + O + "Group_NOTI");
		h.Run("tap " + O + "Group_SFX");
		Assert.True(On(h, "Group_NOTI"));
		Assert.True(h.Get<AudioSource>("DrillerMain/Sound").enabled);
		// Turning reminders back on schedules one weekly reminder per day, its id "weekPush0"
		// followed by a DayOfWeek name, each due within seven days.
		var days = LocalNotification.Scheduled.Select(n => n.Id.Substring("weekPush0".Length)).OrderBy(d => d);
		Assert.Equal(Enum.GetNames(typeof(DayOfWeek)).OrderBy(d => d), days);
		Assert.All(LocalNotification.Scheduled, n => Assert.InRange(n.DelaySeconds, 0, 7 * 86400));
	}

	[Fact]
	public void Sensitivity_slider_saves_and_comes_back()
	{
		using var h = Lobby();
		h.Run("tap DrillerMain/UI/Menu/Show_Option");
		Assert.Equal(0.5f, h.Get<UISlider>(O + "Sensitivity/Slider").value, 3);
		h.Run("slide " + O + "Sensitivity/Slider 0.25");
		// The slider's 0 to 1 value is saved scaled: 0.25 is stored as 125.
		Assert.Equal(125f, PlayerPrefs.GetFloat(DrillDefine.DRAG_SENSITIVITY_KEY));
		h.Run("tap " + O + "BtnClose");
		Assert.True(h.RunUntil(() => h.Find(O) == null));
		h.Run("tap DrillerMain/UI/Menu/Show_Option");
		Assert.Equal(0.25f, h.Get<UISlider>(O + "Sensitivity/Slider").value, 3);
	}

	[Fact]
	public void Support_opens_mailto_with_escaped_subject_and_body()
	{
		using var h = Lobby(RuntimePlatform.Android, SystemLanguage.Korean);
		h.Run("tap DrillerMain/UI/Menu/Show_Option");
		h.Run("tap " + O + "BtnSupport");
		// Substring(9) drops the "OpenURL: " prefix, leaving the mailto URL itself.
		string url = h.Output.Split('\n').Last(l => l.StartsWith("OpenURL: mailto:")).Trim().Substring(9);
		Assert.DoesNotContain(" ", url);
		Assert.DoesNotContain("+", url);
		// Each query part is split at its first "=" and unescaped; the first is the subject, the
		// second the body.
		var q = url.Substring(url.IndexOf('?') + 1).Split('&').Select(p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1))).ToArray();
		Assert.StartsWith("mailto:cs@support.example?subject=", url);
		Assert.Equal("버그 리포트 / 기타 문의사항", q[0]);
		Assert.Contains("유저 ID : " + PlayerPrefs.GetString("LOGIN_UID") + "\n", q[1]);
		Assert.Contains("결제 문제", q[1]);
	}

	[Fact]
	public void Tutorial_pages_move_with_ok_and_back_and_close_at_the_end()
	{
		using var h = Lobby();
		h.Run("tap DrillerMain/UI/Menu/Show_Option");
		h.Run("tap " + O + "BtnTutorial");
		string T = O + "PopupTutorial(Clone)/";
		// OK moves forward and Left back: pages go 1, 2, 3, back to 2, then 3 and 4, and OK on the
		// last page closes the tutorial.
		Assert.Equal("1/4", h.LabelText(T + "Label_page"));
		Assert.False(h.Find(T + "BtnLeft").activeSelf);
		h.Run("tap " + T + "BtnOk");
		h.Run("tap " + T + "BtnOk");
		h.Run("tap " + T + "BtnLeft");
		Assert.Equal("2/4", h.LabelText(T + "Label_page"));
		h.Run("tap " + T + "BtnOk");
		h.Run("tap " + T + "BtnOk");
		Assert.Equal("4/4", h.LabelText(T + "Label_page"));
		Assert.False(h.Find(T + "BtnRight").activeSelf);
		h.Run("tap " + T + "BtnOk");
		Assert.True(h.RunUntil(() => h.Find(T) == null));
	}

	[Fact]
	public void Facebook_link_through_sign_in_with_success_and_failure_popups()
	{
		using var h = Lobby();
		try
		{
			h.Run("tap DrillerMain/UI/Menu/Show_Option");
			// Listed services fail their sign-in; the set is static and outlives the harness, so
			// the finally block clears it for later tests.
			PlatformManager.FailingServices.Add(ServiceType.Facebook);
			h.Run("tap " + O + "BtnSocial");
			Assert.Equal("Could not link the social account.", h.LabelText(O + "PopupOk(Clone)/Label_text"));
			h.Run("tap " + O + "PopupOk(Clone)/BtnOk");
			Assert.True(h.RunUntil(() => h.Find(O + "PopupOk(Clone)") == null));
			PlatformManager.FailingServices.Clear();
			h.Run("tap " + O + "BtnSocial");
			Assert.True(h.RunUntil(() => h.Find(O + "PopupOk(Clone)") != null));
			Assert.Equal("Connected", h.LabelText(O + "PopupOk(Clone)/Label_title"));
			var me = h.Server.m_accounts[PlayerPrefs.GetString("LOGIN_UID")];
			// The server records the link as type "facebook" and the id "FB_" followed by the
			// platform account id.
			Assert.Equal("facebook|FB_" + PlatformManager.AccountId, me.m_socialType + "|" + me.m_socialId);
			Assert.Equal("facebook", PlayerPrefs.GetString("SOCIAL_TYPE"));
		}
		finally { PlatformManager.FailingServices.Clear(); }
	}

	[Fact]
	public void Language_pick_saves_restarts_and_translates()
	{
		using var h = Lobby();
		h.Run("tap DrillerMain/UI/Menu/Show_Option");
		h.Run("tap " + O + "BtnLanguage");
		string L = O + "PopupLanguage(Clone)/";
		Assert.Equal("한국어", h.LabelText(L + "Panel_list/Table/Item_0/Label"));
		Assert.Equal("English", h.LabelText(L + "Panel_list/Table/Item_1/Label"));
		h.Run("tap " + L + "Panel_list/Table/Item_0");
		// The pick is saved at once as "ko"; confirming the restart popup reloads through CiScene.
		Assert.Equal("ko", PlayerPrefs.GetString("SELECT_LANG"));
		Assert.Equal("게임을 재시작 합니다.", h.LabelText(L + "PopupOk(Clone)/Label_text"));
		h.Run("tap " + L + "PopupOk(Clone)/BtnOk");
		Assert.Contains("LoadScene: CiScene", h.Output);
		// The null-conditional covers frames during the reload when DrillerMain does not exist
		// yet.
		Assert.True(h.TapThrough(() => h.Find("DrillerMain")?.GetComponent<DrillerMainScene>().m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH
			&& h.Find("DrillerMain/PopupParent").transform.childCount == 0), h.Show());
		h.Run("back");
		// The back key opens the exit popup, whose Korean title shows the new language took effect
		// after the restart.
		Assert.Equal("게임 종료", h.LabelText(PP + "PopupExit(Clone)/Label_title"));
	}

	[Fact]
	public void Flag_popup_lists_fixed_flags_then_atlas_and_saves_pick()
	{
		using var h = Lobby();
		h.Run("open PopupFlag");
		var table = h.Find(PP + "PopupFlag(Clone)/Panel_list/Table").transform;
		var names = Enumerable.Range(0, table.childCount).Select(i => table.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name);
		// Only active rows count: the fixed list comes first in this order, then the atlas
		// entries.
		Assert.Equal("none us in gb de fr kr br jp ca tw ru cn es it mx".Split(' ').Select(n => "Item_" + n), names);
		h.Run("tap " + PP + "PopupFlag(Clone)/Panel_list/Table/Item_es");
		Assert.Equal("es", PlayerPrefs.GetString("SELECT_FLAG"));
		Assert.True(h.RunUntil(() => h.Find(PP + "PopupFlag(Clone)") == null));
	}

	[Fact]
	public void Social_signs_in_then_opens_screens_and_failures_show_popups()
	{
		// Added before the harness is built so the sign-in during start-up already fails.
		PlatformManager.FailingServices.Add(ServiceType.GameCenter);
		try
		{
			using var h = Lobby(RuntimePlatform.IPhonePlayer);
			h.Run("tap DrillerMain/UI/Menu/Show_Social");
			Assert.Equal("Please sign in to Game Center.", h.LabelText(PP + "PopupOk(Clone)/Label_text"));
			h.Run("tap " + PP + "PopupOk(Clone)/BtnOk");
			Assert.True(h.RunUntil(() => h.Find(PP + "PopupOk(Clone)") == null));
			h.Run("open PopupSocial");
			h.Run("tap " + PP + "PopupSocial(Clone)/BtnAchievement");
			Assert.Equal("Please sign in to Game Center.", h.LabelText(PP + "PopupSocial(Clone)/PopupOk(Clone)/Label_text"));
			// While signed out, the achievements screen must not open; only the popup shows.
			Assert.DoesNotContain("Platform: achievements UI", h.Output);
			PlatformManager.FailingServices.Clear();
			h.Run("tap " + PP + "PopupSocial(Clone)/BtnLeaderboard");
			Assert.Contains("Platform: leaderboard UI", h.Output);
			h.Run("tap " + PP + "PopupSocial(Clone)/BtnAchievement");
			Assert.Contains("Platform: achievements UI", h.Output);
		}
		finally { PlatformManager.FailingServices.Clear(); }
	}

	[Fact]
	public void Leave_account_sends_cleaned_farewell_and_server_forgets_account()
	{
		using var h = Lobby();
		string uid = PlayerPrefs.GetString("LOGIN_UID");
		Assert.True(h.Server.m_accounts.ContainsKey(uid));
		h.Run("tap DrillerMain/UI/Menu/Show_LeaveAccount");
		h.Run("tap " + PP + "PopupOk(Clone)/BtnOk");
		string A = PP + "PopupLeaveAccount(Clone)/";
		// The farewell holds a bar and a newline; the server's record shows both removed, giving
		// "byeallfolks".
		h.Get<UIInput>(A + "Input_testament").value = "bye|all\nfolks";
		h.Run("tap " + A + "BtnLeave");
		Assert.True(h.RunUntil(() => h.Find(A + "PopupOk(Clone)") != null));
		Assert.Contains(uid + ": byeallfolks", h.Server.Farewells);
		Assert.False(h.Server.m_accounts.ContainsKey(uid));
		h.Run("tap " + A + "PopupOk(Clone)/BtnOk");
		// Carriage returns are removed so the check holds whatever line ending the output uses.
		Assert.Contains("LoadScene: CI\n", h.Output.Replace("\r", ""));
	}

	[Fact]
	public void Tutorial_end_moves_to_game_scene_character_select_and_hide()
	{
		using var h = Lobby();
		h.Run("tap DrillerMain/UI/Menu/Show_Tutorial");
		// Reaching the game scene is allowed up to 200 frames.
		Assert.True(h.RunUntil(() => h.Find("game_scene") != null, 200));
		// Moving to the game fades the lobby UI out instead of removing it.
		Assert.True(h.Get<UIWidget>("DrillerMain/UI").alpha < 0.01f);
		h.Run("tap DrillerMain/UI/Menu/Show_CharacterSelect");
		Assert.NotNull(h.Find(PP + "PopupCharacterSelect(Clone)"));
		h.Run("tap " + PP + "PopupCharacterSelect(Clone)/BtnClose");
		Assert.Null(h.Find(PP + "PopupCharacterSelect(Clone)"));
		h.Run("call DrillerMain HideMainScene");
		Assert.False(h.Find("DrillerMain/UI/Top").activeSelf || h.Find("DrillerMain/UI/Menu").activeSelf);
	}
}
