/*
 * Exercises lobby-level flows: the share sheet, the media buttons, the five-star rating prompt,
 * back-key handling of the popup stack and quitting, and the default server error popup. Each test
 * starts a Harness and waits for a ready lobby with Lobby.Ready. It then drives the game with
 * harness commands such as "tap" and "back". It checks the printed OpenURL lines, the values saved
 * through Net_ST, or the popup tree under PP.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FrameworkTests
{
	const string PP = "DrillerMain/PopupParent/";

	[Fact]
	public void Share_hands_the_translated_text_and_the_link_to_the_share_sheet()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		h.Run("tap DrillerMain/UI/Menu/Show_Message");
		Assert.Contains("Space-themed, easy and fun!", h.Output);
		// The shared text ends with CRLF and then the share link.
		Assert.Contains("blocks!\r\n" + G.BuildSettings.ShareLink, h.Output);
	}

	[Fact]
	public void Media_button_opens_facebook_and_youtube_in_turn()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		// Only one media button is active; tapping it hides it and the other one is tapped next.
		string first = h.Find("DrillerMain/UI/Menu/Media_FB").activeSelf ? "Media_FB" : "Media_YT";
		string second = first == "Media_FB" ? "Media_YT" : "Media_FB";
		h.Run("tap DrillerMain/UI/Menu/" + first);
		Assert.False(h.Find("DrillerMain/UI/Menu/" + first).activeSelf);
		h.Run("tap DrillerMain/UI/Menu/" + second);
		Assert.Contains("OpenURL: " + G.BuildSettings.LinkUrl_Media_FACEBOOK, h.Output);
		Assert.Contains("OpenURL: " + G.BuildSettings.LinkUrl_Media_YOUTUBE, h.Output);
	}

	/// <summary>The lobby is loaded again (back from a game) until it has been ready n times.</summary>
	static void ReadyAgain(Harness h, int n)
	{
		// Each single load of the lobby followed by Ready counts as one more ready.
		for (int i = 0; i < n; i++)
		{
			SceneManager.LoadScene("DrillerMain");
			Lobby.Ready(h);
		}
	}

	static bool FiveStarOpen(Harness h) => h.Find(PP + "PopupFiveStar(Clone)") != null;

	[Fact]
	public void Five_star_prompt_opens_on_the_fourth_ready_and_rating_ends_it()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		// Three readies in all open no prompt; the fourth does.
		ReadyAgain(h, 2);
		Assert.False(FiveStarOpen(h));
		ReadyAgain(h, 1);
		Assert.True(FiveStarOpen(h));
		h.Run("tap " + PP + "PopupFiveStar(Clone)/BtnRating");
		Assert.Contains("OpenURL: " + G.BuildSettings.PatchUrl_GOOGLE, h.Output);
		// Rating saves "end", and four more readies open no prompt.
		Assert.Equal("end", Net_ST.I.LOADTEXT("FIVE_STAR_VIEW"));
		ReadyAgain(h, 4);
		Assert.False(FiveStarOpen(h));
	}

	[Fact]
	public void Five_star_later_asks_again_four_readies_on_and_never_stops_it()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		ReadyAgain(h, 3);
		h.Run("tap " + PP + "PopupFiveStar(Clone)/BtnAfter");
		// "Later" saves "0": three more readies give nothing, the fourth asks again.
		Assert.Equal("0", Net_ST.I.LOADTEXT("FIVE_STAR_VIEW"));
		ReadyAgain(h, 3);
		Assert.False(FiveStarOpen(h));
		ReadyAgain(h, 1);
		h.Run("tap " + PP + "PopupFiveStar(Clone)/BtnNever");
		Assert.Equal("end", Net_ST.I.LOADTEXT("FIVE_STAR_VIEW"));
	}

	[Fact]
	public void Back_closes_only_the_top_popup_and_in_an_empty_lobby_asks_to_quit()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		h.Run("tap DrillerMain/UI/Menu/Show_SandMail");
		h.Run("tap DrillerMain/UI/Menu/Show_LeaveAccount");
		// Back closes only PopupOk, the top popup, and leaves PopupText; no exit popup opens while
		// any popup was open.
		h.Run("back");
		Assert.Null(h.Find(PP + "PopupOk(Clone)"));
		Assert.NotNull(h.Find(PP + "PopupText(Clone)"));
		Assert.Null(h.Find(PP + "PopupExit(Clone)"));
		h.Run("back");
		Assert.Equal(0, h.Find("DrillerMain/PopupParent").transform.childCount);
		h.Run("back");
		// Cancel closes the exit popup without quitting; OK sets QuitRequested.
		h.Run("tap " + PP + "PopupExit(Clone)/BtnCancel");
		Assert.Null(h.Find(PP + "PopupExit(Clone)"));
		Assert.False(Host.QuitRequested);
		h.Run("back");
		h.Run("tap " + PP + "PopupExit(Clone)/BtnOk");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void A_server_error_reply_opens_the_default_error_popup()
	{
		using var h = new Harness();
		Lobby.Ready(h);
		// the server comes back without the player's account: the next request is refused
		h.Server.Stop();
		Assert.True(h.RunUntil(() => !Net_ST.I.IsConnect()));
		h.StartServer();
		Assert.True(h.RunUntil(() => Net_ST.I.IsConnect()));
		h.Run("tap DrillerMain/UI/Menu/Show_Gacha_Time");
		// The refusal shows as the message key inside the popup tree's dump.
		Assert.True(h.RunUntil(() => h.Show("DrillerMain/PopupParent").Contains("[SERVER_MSG_NEED_LOGIN]")), h.Show());
	}
}
