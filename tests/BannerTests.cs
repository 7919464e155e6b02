// Event banners, other games and the exit popup: big banner, other-games popup (OTHERS at
// start-up, EXIT on back) and its visit reward, the test scene's small banners and more-games strip, eye-catch.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BannerTests
{
	/// <summary>
	/// Hierarchy path of the big banner popup's clone under the lobby's popup parent; it ends in
	/// '/' so a child name can be appended directly.
	/// </summary>
	const string BIG = "DrillerMain/PopupParent/PopupBannerBig(Clone)/";
	/// <summary>
	/// EXIT is the exit / other-games popup; L1 and L3 are row prefixes of its two tables
	/// (Panel_list and Panel_list3), completed with a row index and optionally "/poster".
	/// </summary>
	const string EXIT = "DrillerMain/PopupParent/PopupExit(Clone)/", L1 = EXIT + "Panel_list/Table/Item_", L3 = EXIT + "Panel_list3/Table/Item_";

	/// <summary>
	/// Gives null when the object is missing, through the ?. operator; a found object without a
	/// UITexture is not guarded.
	/// </summary>
	static Texture Tex(Harness h, string path) => h.Find(path)?.GetComponent<UITexture>().mainTexture;
	/// <summary>
	/// False both for a missing object and for one inactive in the hierarchy, i.e. itself or any
	/// parent inactive.
	/// </summary>
	static bool On(Harness h, string path) => h.Find(path) is GameObject go && go.activeInHierarchy;
	static string Title(Harness h) => h.Find(BIG + "Label_title")?.GetComponent<UILabel>().text;
	/// <summary>
	/// Waits until the server has counted the log key exactly once, so a second logging of the same
	/// key (n == 2) makes the wait fail.
	/// </summary>
	static void Logged(Harness h, string key) => Assert.True(h.RunUntil(() => h.Server.Logs.TryGetValue(key, out var n) && n == 1), h.Output);
	static void Shows(Harness h, string title) => Assert.True(h.RunUntil(() => Title(h) == title), h.Show() + h.Output);
	/// <summary>
	/// Split yields one more piece than there are "OpenURL:" markers, so this is the open count
	/// plus one; it is only compared with itself, so the offset cancels.
	/// </summary>
	static int Opens(Harness h) => h.Output.Split("OpenURL:").Length;

	/// <summary>Runs the start-up, closing the big banners, until the condition holds.</summary>
	static void Until(Harness h, Func<bool> cond) => Assert.True(h.RunUntil(() =>
	{
		// Clicks close only on frames whose number is a multiple of ten (0, 10, 20...), while the
		// condition is checked every frame, for at most 1500 frames.
		if (Host.FrameCount % 10 == 0 && h.Find(BIG + "BtnClose") is GameObject b) b.SendMessage("OnClick");
		return cond();
	}, 1500), h.Show() + h.Output);

	/// <summary>
	/// Waits until the first `rows` rows of the second table have a poster texture; tests pass 2
	/// once the server's list has shrunk to two games.
	/// </summary>
	static void ToOthers(Harness h, int rows = 3) =>
		Until(h, () => Enumerable.Range(0, rows).All(i => Tex(h, L3 + i + "/poster") != null));

	/// <summary>
	/// Ready means the lobby reached READY_TOUCH with nothing left under PopupParent, tapping
	/// through whatever popups open on the way.
	/// </summary>
	static void Ready(Harness h) => Assert.True(h.TapThrough(() =>
		h.Get<DrillerMainScene>("DrillerMain").m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH
		&& h.Find("DrillerMain/PopupParent").transform.childCount == 0), h.Show() + h.Output);

	/// <summary>
	/// Opens MainTestScene from a fully ready lobby, unlike ComponentTests' version, which calls
	/// Show_Test two frames after start.
	/// </summary>
	static Harness TestScene()
	{
		var h = new Harness();
		Ready(h);
		h.Run("call DrillerMain Show_Test");
		return h;
	}

	[Fact]
	public void Big_banner_shows_each_banner_opens_its_link_and_closes_after_the_last()
	{
		using var h = new Harness();
		// ?.height stays null, so the comparison is false, until a poster texture exists; 960
		// identifies the first banner's image.
		Assert.True(h.RunUntil(() => Tex(h, BIG + "Texture_poster")?.height == 960), h.Show() + h.Output);
		var first = Tex(h, BIG + "Texture_poster");
		// Title check after the poster, so both the image and the label belong to the first
		// banner.
		Shows(h, "New Season");
		h.Run("tap " + BIG + "Texture_poster");
		Assert.Contains("OpenURL: https://example.com/event/1", h.Output);
		Logged(h, "크로스마케팅-전면배너");
		h.Run("tap " + BIG + "BtnClose");
		Shows(h, "Space Sale");
		// The same child keeps its path, so only a different texture reference proves the second
		// banner's image replaced the first.
		Assert.True(h.RunUntil(() => Tex(h, BIG + "Texture_poster") != first));
		h.Run("tap " + BIG + "BtnClose");
		// Closing the last banner removes the whole popup and reports the end callback.
		Assert.Null(h.Find(BIG));
		Assert.Contains("CallBack: ok_전면팝업종료", h.Output);
	}

	[Fact]
	public void Not_today_hides_a_banner_until_tomorrow_and_the_reset_brings_it_back()
	{
		using var h = new Harness();
		Shows(h, "New Season");
		// Captured before hiding, so that if midnight passes during the test either date is
		// accepted for the saved off-time.
		var day = DateTime.Now;
		h.Run("tap " + BIG + "Toggle_offview");
		Shows(h, "Space Sale");
		h.Run("tap " + BIG + "Toggle_offview");
		Assert.Null(h.Find(BIG));
		Assert.Contains(Net_ST.I.LOADTEXT("BIG_BANNER_OFFTIME"), new[] { day.ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd") });
		// both hidden today: the popup closes at once
		h.Run("open PopupBannerBig");
		Assert.True(h.RunUntil(() => h.Find(BIG) == null));
		// saved yesterday: both are back
		Net_ST.I.SAVETEXT("BIG_BANNER_OFFTIME", DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
		// With yesterday's date saved, the hidden state no longer applies and both banners are
		// shown again.
		h.Run("open PopupBannerBig");
		Shows(h, "New Season");
		// The toggle hides New Season and moves on to Space Sale, so this single close already
		// ends the popup.
		h.Run("tap " + BIG + "Toggle_offview");
		h.Run("tap " + BIG + "BtnClose");
		Assert.Null(h.Find(BIG));
		h.Run("open PopupBannerBig");
		// Only Space Sale is left for today, so it is the first one shown.
		Shows(h, "Space Sale");
		h.Run("tap " + BIG + "BtnClose");
		// The reset clears the hidden state, so the next open starts again from New Season.
		h.Run("call DrillerMain Show_BigBanner_reset");
		h.Run("open PopupBannerBig");
		Shows(h, "New Season");
	}

	[Fact]
	public void Other_games_list_rows_and_icons_in_order_steps_through_them_and_opens_the_store()
	{
		using var h = new Harness();
		// Closes the start-up banners until the first table's second row is active.
		Until(h, () => On(h, L1 + 1));
		// At that point the second table's first row is already on while the first table's third
		// row is not yet.
		Assert.True(On(h, L3 + 0) && !On(h, L1 + 2));
		ToOthers(h);
		// In this start-up (OTHERS) mode the popup has the "More games" title and no OK button.
		Assert.Equal("More games", h.LabelText(EXIT + "Label_title"));
		Assert.False(On(h, EXIT + "BtnOk"));
		// Rows of the first table carry 64-pixel-wide icons, those of the second 128-pixel-wide
		// posters, pairwise for rows 0 to 2.
		for (int i = 0; i < 3; i++)
			Assert.Equal((64, 128), (Tex(h, L1 + i + "/poster").width, Tex(h, L3 + i + "/poster").width));
		// the first table centres one row every 3 seconds, until it is pressed
		var panel = h.Find(EXIT + "Panel_list").transform;
		// X(i) is the panel offset that centres row i: the negative of the row's local x.
		float X(int i) => -h.Find(L1 + i).transform.localPosition.x;
		// The panel settles on row 1 within 120 frames, holds it for 85 more frames and reaches
		// row 2 within the next 10, which bounds the stepping period as the harness counts frames.
		Assert.True(h.RunUntil(() => panel.localPosition.x == X(1), 120));
		h.Frames(85);
		Assert.Equal(X(1), panel.localPosition.x);
		Assert.True(h.RunUntil(() => panel.localPosition.x == X(2), 10));
		// Pressing the list stops the stepping: 120 frames later the panel is still centred on row
		// 2.
		h.Run("call " + EXIT.TrimEnd('/') + " Press_URL");
		h.Frames(120);
		Assert.Equal(X(2), panel.localPosition.x);

		h.Run("tap " + L1 + 1);
		// Store links carry a referrer of "ow_" followed by the URL-encoded product name.
		Assert.Contains("OpenURL: market://details?id=com.example.stardrop&referrer=ow_" + G.BuildSettings.UrlEncodedProductName, h.Output);
		Logged(h, "크로스마케팅-모어게임");
		int opens = Opens(h);
		h.Run("tap " + L3 + 2);
		// Tapping the second table's third row opens no link, so the OpenURL count is unchanged.
		Assert.Equal(opens, Opens(h));
		h.Run("tap " + EXIT + "BtnClose");
		Assert.Contains("CallBack: ok_추천게임창닫음", h.Output);
	}

	[Fact]
	public void Other_games_are_fetched_only_on_a_new_version_and_cached_for_offline()
	{
		using var h = new Harness();
		ToOthers(h);
		// After the first fetch the server's list version is saved locally.
		Assert.Equal("3", Net_ST.I.LOADTEXT("OFFERWALL_VER"));
		h.Run("tap " + EXIT + "BtnClose");
		Ready(h);
		// A game removed from the server without a version change is not seen: the cached three
		// rows (row 2 on) are still shown.
		h.Server.Data["offerwall"]["games"].AsArray().RemoveAt(0);
		h.Run("back");
		ToOthers(h);
		Assert.True(On(h, L1 + 2));
		h.Run("tap " + EXIT + "BtnClose");
		// A new version makes the popup fetch again, so only two rows remain.
		h.Server.Data["offerwall"]["ver"] = "4";
		h.Run("back");
		ToOthers(h, 2);
		Assert.False(On(h, L1 + 2));
		h.Run("tap " + EXIT + "BtnClose");
		// Offline, the list comes from the cache: still two rows, and the saved version stays "4".
		h.Server.Stop();
		Assert.True(h.RunUntil(() => !Net_ST.I.IsConnect()));
		h.Run("back");
		ToOthers(h, 2);
		Assert.Equal("4", Net_ST.I.LOADTEXT("OFFERWALL_VER"));
		Assert.True(On(h, L1 + 0) && On(h, L1 + 1), h.Show());
	}

	[Fact]
	public void Back_key_in_an_empty_lobby_opens_the_exit_popup_with_app_store_links()
	{
		using var h = new Harness(platform: RuntimePlatform.IPhonePlayer);
		ToOthers(h);
		h.Run("tap " + EXIT + "BtnClose");
		Ready(h);
		h.Run("back");
		// Back in an empty lobby opens the exit popup with only the first table; Panel_list3 stays
		// off.
		Assert.True(h.RunUntil(() => On(h, L1 + 2)), h.Show() + h.Output);
		Assert.False(On(h, EXIT + "Panel_list3"));
		// The single banner ad is shown while the exit popup is open and hidden again once it
		// closes.
		Assert.True(G.Ads.BannerAd.SingleShown);
		h.Run("tap " + L1 + 0);
		Assert.Contains("OpenURL: https://itunes.apple.com/app/id1000000001", h.Output);
		Logged(h, "크로스마케팅-종료");
		h.Run("tap " + EXIT + "BtnClose");
		Assert.Null(h.Find(EXIT));
		Assert.False(G.Ads.BannerAd.SingleShown);
	}

	[Fact]
	public void A_visit_of_more_than_five_seconds_gives_gems_once_a_day()
	{
		using var h = new Harness();
		ToOthers(h);
		// the visit's length as the popup reads it: its click time moved back while away
		void Visit(int seconds)
		{
			// The private click time is rewound through reflection between pause and resume, so
			// the resume handler sees that many seconds away.
			h.Run("tap " + EXIT + "BtnOurCompany");
			h.Run("pause");
			typeof(ScriptPopupExit).GetField("m_clickTime", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(h.Get<ScriptPopupExit>(EXIT.TrimEnd('/')), DateTime.Now.AddSeconds(-seconds));
			h.Run("resume");
		}
		// Before any reward has been taken, the time label shows "20".
		Assert.Equal("20", h.LabelText(EXIT + "Label_other_time"));
		// Four seconds away is too short: no OK popup, though the company link still opened.
		Visit(4);
		Assert.Contains("OpenURL: https://www.example.com/games?referrer=ow_" + G.BuildSettings.UrlEncodedProductName, h.Output);
		Assert.Null(h.Find(EXIT + "PopupOk(Clone)"));
		Visit(6);
		Assert.Equal("★  20", h.LabelText(EXIT + "PopupOk(Clone)/Label_text"));
		int gem = Lobby.Account(h).GetInt("gem");
		// Confirming adds 20 gems on the server, and the label turns into a countdown of 23 or 24
		// hours (h:mm:ss).
		h.Run("tap " + EXIT + "PopupOk(Clone)/BtnOk");
		Assert.True(h.RunUntil(() => Lobby.Account(h).GetInt("gem") == gem + 20
			&& System.Text.RegularExpressions.Regex.IsMatch(h.LabelText(EXIT + "Label_other_time"), @"^2[34]:\d\d:\d\d$")), h.Output);
		// The next reward time is saved as yyyyMMddHHmmss more than 23 hours ahead.
		Assert.True(DateTime.ParseExact(Net_ST.I.LOADTEXT("OTHER_GAME_NEXT_REWARD_TIME"), "yyyyMMddHHmmss", null) > DateTime.Now.AddHours(23));
		// A second long visit the same day gives no popup.
		Visit(6);
		Assert.Null(h.Find(EXIT + "PopupOk(Clone)"));
	}

	[Fact]
	public void Small_banners_show_in_order_from_the_image_cache_and_open_links()
	{
		using var h = TestScene();
		const string T = "MainTestScene/WidgetBanner/Panel_list/Table/";
		Assert.True(h.RunUntil(() => On(h, T + "Item_1")), h.Show() + h.Output);
		// Item_0 is 120 high and Item_1 100, checked in this order.
		Assert.Equal(new[] { 120, 100 }, new[] { 0, 1 }.Select(i => h.Get<UISprite>(T + "Item_" + i).height));
		// Snapshot of the downloaded image cache; the shown poster must be one of these exact
		// texture objects.
		var cached = Net_ST.I.eventImage.Values.ToList();
		Assert.Contains(Tex(h, T + "Item_1/poster"), cached);
		h.Run("tap " + T + "Item_1");
		Assert.Contains("OpenURL: https://example.com/small/2", h.Output);
		// the test scene again: its rows come from the cache
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainTestScene");
		Assert.True(h.RunUntil(() => On(h, T + "Item_1")));
		Assert.Contains(Tex(h, T + "Item_0/poster"), cached);
	}

	[Fact]
	public void More_games_strip_shuffles_steps_pauses_on_press_and_opens_the_store()
	{
		using var h = TestScene();
		const string W = "MainTestScene/WidgetMoreGameAd/", T = W + "Panel_list/Table/";
		Assert.True(h.RunUntil(() => Enumerable.Range(0, 3).All(i => Tex(h, T + "Item_" + i + "/poster") != null)), h.Show() + h.Output);
		var ad = h.Get<WidgetMoreGameAd>(W.TrimEnd('/'));
		// Values are compared after an ordinal sort, so the shuffled row order does not matter;
		// keys are row names under Table.
		Assert.Equal(new[] { "com.example.blockblast", "com.example.stardrop", "comingsoon" }, ad.m_dicProduct.Values.OrderBy(v => v, StringComparer.Ordinal));
		// Each poster shows a quarter of its texture's width.
		Assert.Equal(0.25f, h.Get<UITexture>(T + "Item_0/poster").uvRect.width);
		var row = h.Find(T + "Item_0").transform;
		float x = row.localPosition.x;
		Assert.True(h.RunUntil(() => row.localPosition.x != x, 90));
		x = row.localPosition.x;
		// Five frames short of the stop time, taking 30 frames per second of m_stopTime, the row
		// has not moved.
		h.Frames((int)(ad.m_stopTime * 30) - 5);
		Assert.Equal(x, row.localPosition.x);
		Assert.True(h.RunUntil(() => row.localPosition.x != x, 90));
		x = row.localPosition.x;
		// Pressing pauses the strip: the row holds still for 170 frames.
		h.Run("call " + W.TrimEnd('/') + " Press_URL");
		h.Frames(170);
		Assert.Equal(x, row.localPosition.x);

		// The first real product; its key is the row's child name, which is tapped to open its
		// store page.
		var id = ad.m_dicProduct.First(kv => kv.Value != "comingsoon");
		h.Run("tap " + T + id.Key);
		Assert.Contains("OpenURL: market://details?id=" + id.Value + "&referrer=ow_" + G.BuildSettings.UrlEncodedProductName, h.Output);
		Logged(h, "크로스마케팅-배너(ICON_ANI)");
	}

	[Fact]
	public void Eye_catch_plays_and_loads_its_scene_once_the_native_ad_has_loaded()
	{
		// Starts directly in SkeletonMain, where the eye-catch plays its "in" animation with its
		// backing sprite.
		using var h = new Harness("SkeletonMain");
		const string E = "SkeletonMain/PopupParent/PopupEyeCatch(Clone)/";
		h.Frames(1);
		Assert.StartsWith("eyecatch_in_", h.Get<UISprite>(E + "Sprite_ani").spriteName);
		Assert.True(On(h, E + "Sprite_back"));
		// The opening eye-catch removes itself within 60 frames.
		Assert.True(h.RunUntil(() => h.Find(E) == null, 60));
		Net_ST.I.SAVETEXT("TUTORIAL_VIEW", "true");
		G.Ads.FbNativeAd.IsLoading = true;
		h.Run("call SkeletonMain Show_Tutorial");
		// Showing the tutorial plays the "out" animation, held at frame 7 without its backing
		// sprite.
		Assert.Equal("eyecatch_out_7", h.Get<UISprite>(E + "Sprite_ani").spriteName);
		Assert.False(On(h, E + "Sprite_back"));
		// While the native ad is loading the scene load waits; two frames after it clears,
		// LoadScene is logged.
		Assert.DoesNotContain("LoadScene: GameScene_guide", h.Output);
		G.Ads.FbNativeAd.IsLoading = false;
		h.Frames(2);
		Assert.Contains("LoadScene: GameScene_guide", h.Output);
	}
}
