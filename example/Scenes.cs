// The scenes, built in code as a scene file would hold them: the two lobbies and the sample panels'
// test scene, each with just the objects and components that its scripts read or bind.
using UnityEngine;
using UnityEngine.SceneManagement;
using static B;

public static class Scenes
{
	/// <summary>Builds the prefabs (once) and registers every scene's builder.</summary>
	public static void RegisterAll()
	{
		Prefabs.BuildAll();
		SceneManager.RegisterScene("DrillerMain", DrillerMain);
		SceneManager.RegisterScene("SkeletonMain", SkeletonMain);
		SceneManager.RegisterScene("MainTestScene", MainTestScene);
		SceneManager.RegisterScene("game_scene", () => Obj(null, "game_scene")); // the game itself is not in the files
		foreach (var ci in new[] { "CiScene", "CI" }) // the logo scene: it moves on to the lobby
			SceneManager.RegisterScene(ci, () => SceneManager.LoadScene("DrillerMain"));
	}

	static GameObject PopupParent(GameObject root)
	{
		var pp = Obj(root, "PopupParent");
		pp.tag = "PopupParent";
		return pp;
	}

	/// <summary>The lobby buttons, each bound to its handler and named after it.</summary>
	static void Buttons(GameObject parent, MonoBehaviour s, params string[] methods)
	{
		foreach (var m in methods)
			Btn(parent, m, s, m);
	}

	static readonly string[,] s_lobbyPrefabs =
	{
		{ "m_Eyecatch", "PopupEyeCatch" }, { "m_PopupAttendance", "PopupAttendance" }, { "m_PopupInven", "PopupInven" },
		{ "m_PopupShop", "PopupShopLite" }, { "m_PopupCoupon", "PopupCoupon" }, { "m_PopupGacha", "PopupGacha" },
		{ "m_PopupRanking", "PopupRanking" }, { "m_PopupLeaveAccount", "PopupLeaveAccount" }, { "m_PopupMail", "PopupMail" },
		{ "m_PopupBigBanner", "PopupBannerBig" }, { "m_PopupOption", "PopupOption" }, { "m_PopupPolicy", "PopupPolicy" },
		{ "m_PopupTutorial", "PopupTutorial" }, { "m_PopupFiveStar", "PopupFiveStar" }, { "m_PopupSocial", "PopupSocial" },
	};

	/// <summary>What both lobbies hold under the same field names: the popup parent, the top bar
	/// (nick, stage, rank, gem, top message), the menu buttons, the reward boxes, the media buttons and
	/// the popup prefabs. Returns the UI object; the menu is UI/Menu.</summary>
	static GameObject Lobby(GameObject root, MonoBehaviour s, params string[] buttons)
	{
		Set(s, "m_PopupParent", PopupParent(root));
		var ui = Obj(root, "UI");
		var top = Obj(ui, "Top");
		Set(s, "m_nickname", Label(top, "Label_nick"));
		Set(s, "m_stage_now", Label(top, "Label_stage"));
		Set(s, "m_rank_now", Label(top, "Label_rank"));
		var money = Obj(top, "MoneyPanel");
		Set(s, "m_MoneyPanel", money);
		var gem = Label(money, "Label_gem").gameObject;
		gem.AddComponent<StarLabelRefresher>();
		Set(s, "m_Gem", gem);
		var msg = Sprite(top, "TopMessage").gameObject;
		var tw = msg.AddComponent<TweenPosition>();
		tw.from = new Vector3(0f, 100f, 0f);
		tw.duration = 0.5f;
		tw.enabled = false;
		Label(msg, "Label");
		Set(s, "m_top_message", msg);

		var menu = Obj(ui, "Menu");
		Buttons(menu, s, buttons);
		Guard(Find(menu, "Show_Shop"));
		Guard(Find(menu, "Show_Ranking"));
		Sprite(Find(menu, "Show_Mail"), "MailCount", "badge", false);
		Label(Find(menu, "Show_Mail/MailCount"), "Label", "0");
		// the reward boxes loop their animation from 40009, as the scene sets them
		Set(s, "m_RewardBox_Time", Prefabs.Ani(Btn(menu, "Show_Gacha_Time", s, "Show_Gacha_Time"), 40009, loop: true));
		Set(s, "m_RewardBox_Per", Prefabs.Ani(Btn(menu, "Show_Gacha_Per", s, "Show_Gacha_Per"), 40009, loop: true));
		Set(s, "m_Media_FB", Btn(menu, "Media_FB", s, "Click_Media"));
		Set(s, "m_Media_YT", Btn(menu, "Media_YT", s, "Click_Media"));
		Set(s, "FbNativeAdCover", Obj(root, "FbNativeAdCover").AddComponent<FbNativeAdCoverNgui>());
		for (int i = 0; i < s_lobbyPrefabs.GetLength(0); i++)
			Set(s, s_lobbyPrefabs[i, 0], Prefabs.Get(s_lobbyPrefabs[i, 1]));
		return ui;
	}

	static GameObject Find(GameObject go, string path) => go.transform.Find(path).gameObject;

	/// <summary>A button that ScriptOfflineGuard greys out while offline.</summary>
	static void Guard(GameObject button)
	{
		button.AddComponent<ScriptOfflineGuard>().m_Icon = Prefabs.Get("OfflineIcon");
	}

	static void DrillerMain()
	{
		var root = Obj(null, "DrillerMain");
		var s = root.AddComponent<DrillerMainScene>();
		root.AddComponent<RankingEmailReceiver>();
		s.shipDpCamera = Obj(root, "Camera").AddComponent<Camera>();
		var ui = Lobby(root, s, "Show_Mail", "Show_Inven", "Show_Shop", "Show_Coupon", "Show_Option", "Show_Message",
			"Show_Ranking", "Show_Social", "Show_Test", "Show_Test_OffLine_GET", "Show_Test_OffLine_SET",
			"Show_BigBanner_reset", "Show_LeaveAccount", "Show_SandMail", "Show_Tutorial", "Show_CharacterSelect",
			"Show_FiveStar", "Show_Othergame_Must", "UpgradeMineral");
		s.m_MailCount = Find(ui, "Menu/Show_Mail/MailCount");
		s.mineralLabel = Label(s.m_MoneyPanel, "Label_mineral");
		s.HideFromOriginal = new[] { Find(ui, "Top"), Find(ui, "Menu") };
		// the whole UI fades out before the game scene loads
		s.widgetSuperParent = ui.AddComponent<UIWidget>();
		var fade = ui.AddComponent<TweenAlpha>();
		fade.from = 1f; fade.to = 0f; fade.duration = 0.5f; fade.enabled = false;
		var sound = Obj(root, "Sound");
		sound.AddComponent<AudioSource>();
		sound.AddComponent<EffectSoundBehaviour>();
		s.characterSelectPopup = Prefabs.Get("PopupCharacterSelect");
	}

	static void SkeletonMain()
	{
		var root = Obj(null, "SkeletonMain");
		var s = root.AddComponent<SceneMain>();
		Obj(root, "Camera").AddComponent<Camera>();
		var ui = Lobby(root, s, "Show_Mail", "Show_Inven", "Show_Shop", "Show_Coupon", "Show_Option", "Show_Message",
			"Show_Ranking", "Show_Social", "Show_Back", "Show_Test", "Sample_OffLine_GET", "Sample_OffLine_SET",
			"Show_BigBanner_reset", "Show_LeaveAccount", "Show_SandMail", "Show_Tutorial", "Show_FiveStar",
			"Show_Othergame_Must");
		s.m_MailCount = Find(ui, "Menu/Show_Mail/MailCount/Label").GetComponent<UILabel>();
		s.m_flag = Obj(Find(ui, "Top"), "Flag").AddComponent<GUITexture>();
	}

	/// <summary>What Show_Test loads: the sample panels and the small components, as a scene holds them.</summary>
	static void MainTestScene()
	{
		var root = Obj(null, "MainTestScene");
		var cam = Obj(root, "Camera");
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraSizeSetting>();
		var pp = PopupParent(root);

		// PVP test panel
		var p = Obj(root, "PVP");
		var pvp = p.AddComponent<ScriptPVPbutton>();
		pvp.m_PopupParent = pp;
		pvp.m_Ani_pvp = Sprite(p, "Ani_pvp").gameObject;
		pvp.m_Ani_pvp.AddComponent<AF_SPRITE_ANI>();
		pvp.m_Text_Elo_me = Label(p, "Label_elo_me").gameObject;
		pvp.m_Text_Elo_enemy = Label(p, "Label_elo_enemy").gameObject;
		pvp.m_Text_Nick_enemy = Label(p, "Label_nick_enemy").gameObject;
		pvp.m_Text_MoreInfo_enemy = Label(p, "Label_moreinfo_enemy").gameObject;
		pvp.m_Ani_Emotion = Sprite(p, "Ani_emotion", "", false).gameObject;
		pvp.m_Ani_Emotion.AddComponent<AF_SPRITE_ANI>();
		Guard(Btn(p, "Sample_PVP_TOGGLE", pvp, "Sample_PVP_TOGGLE"));
		pvp.m_Panel_Battle = Obj(p, "Panel_Battle", false);
		Buttons(pvp.m_Panel_Battle, pvp, "Sample_SEND_MESSAGE", "Sample_SEND_DATA", "Sample_PVP_WIN", "Sample_PVP_LOST",
			"Sample_PVP_DRAW", "Sample_PVP_CANCEL");
		for (int i = 0; i < 4; i++)
			Btn(pvp.m_Panel_Battle, "Emo," + i, pvp, "Sample_PVP_EMOTION", true);

		// small banners
		var wb = Obj(root, "WidgetBanner").AddComponent<WidgetBanner>();
		wb.m_item_panel = Table(wb.gameObject, "Panel_list", out wb.m_item_table);
		wb.m_item_rowObj = Row(wb.m_item_table, "Item_0", wb, "Click_URL", "poster");

		// more games strip
		var mg = Obj(root, "WidgetMoreGameAd").AddComponent<WidgetMoreGameAd>();
		mg.m_frame = Sprite(mg.gameObject, "Sprite_frame");
		mg.m_item_panel = Table(mg.gameObject, "Panel_list", out mg.m_item_table);
		mg.m_item_panel.GetComponent<UIPanel>().width = 720f;
		mg.m_item_table.GetComponent<UITable>().padding = new Vector2(10f, 0f);
		mg.m_item_table.AddComponent<UICenterOnChild>();
		mg.m_item_rowObj = Row(mg.m_item_table, "Item_0", mg, "Click_URL", "poster");
		EventDelegate.Add(mg.m_item_rowObj.AddComponent<UIEventTrigger>().onPress, Ed(mg, "Press_URL"));

		// small components
		Label(root, "Label_star").gameObject.AddComponent<StarLabelRefresher>();
		var vib = Obj(root, "Vibration");
		var v = vib.AddComponent<VibrationOption>();
		v.on = Sprite(vib, "On", "on").gameObject;
		v.off = Sprite(vib, "Off", "off").gameObject;
		Bind(vib, v, "ChangeOption");
		var restore = Obj(root, "Restore");
		var rc = restore.AddComponent<RestoreClick>();
		Bind(restore, rc, "Cash_RESTORE");
		Btn(root, "MolPay", null, null).AddComponent<MolPayShow>();
		var ad = Obj(root, "BannerAd").AddComponent<SetBannerAdPosition>();
		ad.position = BannerAdPositionType.Bottom;
		ad.show = true;
		Obj(root, "FrameRate").AddComponent<FrameRate>();
		Obj(null, "KeepOnLoad").AddComponent<DonnotDestroyOnLoad>();
		var sound = Obj(root, "Sound");
		sound.AddComponent<AudioSource>();
		sound.AddComponent<EffectSoundBehaviour>();
		Obj(root, "Docs").AddComponent<DocsDownloader>();

		// back key and pause: a screen handler that stays (vibration switch), a popup handler that runs
		// once, a helper active while no popup is open, and a pause handler; the last three each show
		// a loading popup under their own object (RestoreClick)
		Obj(root, "BackKeyManager").AddComponent<BackKeyManager>();
		var screen = Obj(root, "BackKeyScreen").AddComponent<BackKeyBehaviour>();
		screen.delay = 0.5f;
		screen.onBackKey = new[] { Ed(v, "ChangeOption") };
		var popup = Obj(root, "BackKeyPopup").AddComponent<BackKeyBehaviour>();
		popup.isPopup = true;
		popup.onBackKey = new[] { Ed(popup.gameObject.AddComponent<RestoreClick>(), "Show_Restore") };
		var helper = Obj(root, "BackKeyHelper").AddComponent<BackKeyHelper>();
		helper.popupParent = pp;
		helper.isPopup = true;
		helper.activationDepth = 0;
		helper.backKeyEvent = new[] { Ed(helper.gameObject.AddComponent<RestoreClick>(), "Show_Restore") };
		var pause = Obj(root, "AppPause");
		pause.AddComponent<OnAppPause>().onPause = Ed(pause.AddComponent<RestoreClick>(), "Show_Restore");
	}
}
