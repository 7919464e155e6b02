// The popup prefabs: each holds just the objects and components its script looks up or binds, named
// as the script finds them, each popup built the way B.Popup lays out.
using System.Collections.Generic;
using UnityEngine;
using static B;

/// <summary>
/// Builds every popup prefab in code and keeps each one in a single table keyed by name. BuildAll
/// runs the builders once, in an order that has any prefab a later builder reads through All
/// already built. It then maps Resources paths to the built prefabs and to the placeholder atlases.
/// Most builders start from B.Popup and fill the script's fields with widgets named as the script
/// finds them. Many also add a close button and row templates inside a scroll table. Get returns
/// null for an unknown name, while the All indexer throws.
/// </summary>
public static class Prefabs
{
	/// <summary>Every prefab by name, for `open` and the scene builders.</summary>
	public static readonly Dictionary<string, GameObject> All = new Dictionary<string, GameObject>();
	/// <summary>
	/// Set on the first BuildAll call, so later calls skip building and reuse the same objects in
	/// All; being static, it lasts for the whole process.
	/// </summary>
	static bool s_built;

	/// <summary>
	/// Returns null for a name that is not there; code that indexes All directly gets a
	/// KeyNotFoundException instead.
	/// </summary>
	public static GameObject Get(string name) => All.TryGetValue(name, out var go) ? go : null;

	/// <summary>Builds every prefab once per process (prefabs survive Host.Reset) and registers the
	/// ones loaded by path with Resources.</summary>
	public static void BuildAll()
	{
		if (!s_built)
		{
			s_built = true;
			// Atlases run first because Flag's row sprite reads s_atlases["Flag"] while it is
			// being built.
			Atlases();
			// The order matters: Gacha, Inven, Option, Shop and ShopLite read finished prefabs
			// through All. So PopupGachaDetail, PopupInvenDetail, PopupTutorial, PopupLanguage and
			// PopupShopDetail come ahead of them, and MailPrefabs.Detail comes ahead of Mail's
			// Get.
			foreach (var b in new System.Func<GameObject>[] { Ok, Text, Exit, EyeCatch, Loading, Attendance, BannerBig,
				Coupon, FiveStar, Flag, GachaDetail, Gacha, InvenDetail, Inven, Tutorial, Language, LeaveAccount, MailPrefabs.Detail, Mail,
				Option, Policy, Ranking_Detail, Ranking, ShopDetail, Shop, ShopLite, Social, CharacterSelect, OfflineIcon })
			{
				var go = b();
				// Keyed by the GameObject name passed to Popup or Prefab, not by the builder's own
				// name; a repeated name would replace the earlier entry.
				All[go.name] = go;
			}
		}
		// Registration runs on every call, outside the once-only block; PopupRanking_Detail is
		// registered under its own Resources path here, apart from the STM paths.
		Resources.RegisterPrefab("Prefabs/Ui_Popup/PopupRanking_Detail", All["PopupRanking_Detail"]);
		// Each key is a Resources path and each value is a key of All, so a value with no built
		// prefab throws here.
		foreach (var kv in STMPaths)
			Resources.RegisterPrefab(kv.Key, All[kv.Value]);
		// Each atlas is registered under NguiAtlas plus its key, for example the Flag atlas at
		// NguiAtlas/Flag, using the prefab root that holds the UIAtlas.
		foreach (var kv in s_atlases)
			Resources.RegisterPrefab("NguiAtlas/" + kv.Key, kv.Value.gameObject);
	}

	/// <summary>The paths STM loads its popups from.</summary>
	public static readonly Dictionary<string, string> STMPaths = new Dictionary<string, string>
	{
		{ "Prefabs/Ui_Popup/PopupOk", "PopupOk" },
		{ "Prefabs/Ui_Popup/PopupText", "PopupText" },
		{ "Prefabs/Ui_Popup/PopupExit", "PopupExit" },
		{ "Prefabs/Ui_Popup/PopupEyeCatch", "PopupEyeCatch" },
		{ "Prefabs/Ui_Popup/PopupLoading", "PopupLoading" },
	};

	/// <summary>
	/// Atlases by key: Atlases fills it, and Flag and BuildAll's registration read it.
	/// </summary>
	static readonly Dictionary<string, UIAtlas> s_atlases = new Dictionary<string, UIAtlas>();

	/// <summary>Blank placeholder atlases: the item icons' atlases (item table column 2) and the flags.</summary>
	static void Atlases()
	{
		// Both atlases are blank, and each sprite entry carries only a name.
		s_atlases["ItemAtlas"] = Atlas("ItemAtlas", "icon_gold", "icon_gem", "icon_heart");
		s_atlases["Flag"] = Atlas("Flag", "none", "us", "in", "gb", "de", "fr", "kr", "br", "jp", "ca", "tw", "ru", "cn", "es", "it", "mx");
	}

	/// <summary>
	/// Every close button made here is named BtnClose; Policy is the only builder that passes
	/// Close_Back instead of the default Close.
	/// </summary>
	static void Close(GameObject root, MonoBehaviour s, string method = "Close") => Btn(root, "BtnClose", s, method);

	// ---- popups STM opens ----

	static GameObject Ok()
	{
		var root = Popup<ScriptPopupOk>("PopupOk", out var s, out var shadow);
		s.m_titleLabel = Label(root, "Label_title").gameObject;
		s.m_textLabel = Label(root, "Label_text").gameObject;
		// OK, Cancel and BtnClose are all bound to the same Close method.
		s.m_BtnOk = Btn(root, "BtnOk", s, "Close");
		s.m_BtnCancel = Btn(root, "BtnCancel", s, "Close");
		s.m_BtnClose = Btn(root, "BtnClose", s, "Close");
		// The shadow's UIEventTrigger also calls Close, so a tap on the dimmed background closes
		// the popup; only Ok and Exit add this here.
		EventDelegate.Add(shadow.GetComponent<UIEventTrigger>().onClick, Ed(s, "Close"));
		return root;
	}

	static GameObject Text()
	{
		var root = Popup<ScriptPopupText>("PopupText", out var s, out _);
		s.m_bodyFramel = Sprite(root, "Sprite_body");
		s.m_titleLabel = Label(root, "Label_title").gameObject;
		// The input's child named Label is the label UIInput draws its text through, and the
		// script keeps both the input object and that label.
		var input = Obj(root, "Input_text");
		s.m_textlabel = Label(input, "Label").GetComponent<UILabel>();
		input.AddComponent<UIInput>().label = s.m_textlabel;
		s.m_textInput = input;
		s.m_BtnOk = Btn(root, "BtnOk", s, "Button_OK");
		Close(root, s);
		return root;
	}

	static GameObject Exit()
	{
		var root = Popup<ScriptPopupExit>("PopupExit", out var s, out var shadow);
		s.m_frame = Sprite(root, "Sprite_frame");
		s.m_titleLabel = Label(root, "Label_title").gameObject;
		s.m_textLabel = Label(root, "Label_text").gameObject;
		s.m_BtnOk = Btn(root, "BtnOk", s, "Close");
		s.m_BtnCancel = Btn(root, "BtnCancel", s, "Close");
		s.m_BtnClose = Btn(root, "BtnClose", s, "Close");
		EventDelegate.Add(shadow.GetComponent<UIEventTrigger>().onClick, Ed(s, "Close"));
		s.FbNativeAd = Obj(root, "FbNativeAd").AddComponent<FbNativeAdTarget>();
		s.m_item_panel = Table(root, "Panel_list", out s.m_item_table);
		// A press anywhere on the list panel calls Press_URL, separate from the clicks on the rows
		// themselves.
		EventDelegate.Add(s.m_item_panel.AddComponent<UIEventTrigger>().onPress, Ed(s, "Press_URL"));
		// Row passes the row object to Click_URL, and B.Child's naming rule makes the poster child
		// a UITexture.
		s.m_item_rowObj = Row(s.m_item_table, "Item_0", s, "Click_URL", "poster");
		s.m_item_rowObj.AddComponent<UICenterOnChild>().enabled = false;
		// The three-item list repeats the same template layout under its own panel and table.
		s.m_3_item_panel = Table(root, "Panel_list3", out s.m_3_item_table);
		s.m_3_item_rowObj = Row(s.m_3_item_table, "Item_0", s, "Click_URL", "poster");
		s.m_3_item_scroll = Sprite(root, "Scroll_list3").gameObject;
		s.m_other_star = Sprite(root, "Sprite_other_star").gameObject.AddComponent<AF_SPRITE_ANI>();
		s.m_other_time = Label(root, "Label_other_time");
		// self is true, so Click_OUR_COMPANY receives the button object as its argument.
		Btn(root, "BtnOurCompany", s, "Click_OUR_COMPANY", true);
		return root;
	}

	static GameObject EyeCatch()
	{
		// Built without B.Popup, so it has no shadow and no UIEventTrigger, and its play tween has
		// neither a direction nor an onFinished delegate set here.
		var root = Prefab("PopupEyeCatch");
		root.AddComponent<UIPanel>();
		var s = root.AddComponent<ScriptPopupEyeCatch>();
		s.m_sprite = Sprite(root, "Sprite_ani").gameObject;
		s.m_sprite.AddComponent<AF_SPRITE_ANI>();
		s.m_frame_back = Sprite(root, "Sprite_back").gameObject;
		var fade = s.m_sprite.AddComponent<TweenAlpha>();
		// The fade starts disabled, so the tween does not run by itself as soon as the prefab
		// becomes live.
		fade.from = 0f; fade.to = 1f; fade.duration = 0.3f; fade.enabled = false;
		root.AddComponent<UIPlayTween>().tweenTarget = s.m_sprite;
		return root;
	}

	static GameObject Loading()
	{
		// No script and no Popup layout: just a shadow sprite and a fixed text label.
		var root = Prefab("PopupLoading");
		root.AddComponent<UIPanel>();
		Sprite(root, "Sprite_shadow");
		Label(root, "Label_loading", "Loading...");
		return root;
	}

	// ---- popups the lobbies open ----

	static GameObject Attendance()
	{
		var root = Popup<ScriptPopupAttendance>("PopupAttendance", out var s, out _);
		s.m_panel = Obj(root, "Panel_days");
		// Seven days, Day0 to Day6. Each day holds Sprite item, Label count and a hidden Sprite
		// check that shows check, with the spaces in the names kept.
		for (int i = 0; i < 7; i++)
		{
			var day = Sprite(s.m_panel, "Day" + i).gameObject;
			Sprite(day, "Sprite item");
			Label(day, "Label count");
			Sprite(day, "Sprite check", "check", false);
		}
		// Looks up Day0 again by name; it is the object created on the loop's first pass.
		s.m_day_zero_name = s.m_panel.transform.Find("Day0").gameObject;
		s.m_check = Sprite(root, "Sprite_check_ani", "check").gameObject;
		s.m_check.AddComponent<AF_SPRITE_ANI>();
		Close(root, s);
		return root;
	}

	static GameObject BannerBig()
	{
		var root = Popup<ScriptPopupBannerBig>("PopupBannerBig", out var s, out _);
		s.m_label_title = Label(root, "Label_title");
		s.m_texture_poster = Texture(root, "Texture_poster").gameObject;
		// UITexture is an NGUI UIWidget, so Bind adds no UISprite here, only the collider, the
		// UIButton and the Click_URL delegate.
		Bind(s.m_texture_poster, s, "Click_URL");
		var off = Sprite(root, "Toggle_offview").gameObject;
		s.m_toggle = off.AddComponent<UIToggle>();
		// The toggle object already has its UISprite, so Bind adds only the collider, the UIButton
		// and the Click_OffView delegate.
		Bind(off, s, "Click_OffView");
		Close(root, s);
		return root;
	}

	static GameObject Coupon()
	{
		var root = Popup<ScriptPopupCoupon>("PopupCoupon", out var s, out _);
		s.m_textbox_coupon_id = Obj(root, "Input_coupon");
		// The UIInput's label is the Label child created in this same step.
		s.m_textbox_coupon_id.AddComponent<UIInput>().label = Label(s.m_textbox_coupon_id, "Label");
		Btn(root, "BtnUse", s, "Click_UseCoupon");
		Close(root, s);
		return root;
	}

	static GameObject FiveStar()
	{
		var root = Popup<ScriptPopupFiveStar>("PopupFiveStar", out var s, out _);
		// Only the title text is set here; the script gets no field links, just four button
		// delegates.
		Label(root, "Label_title", "별점 평가");
		Btn(root, "BtnRating", s, "Button_RATING");
		Btn(root, "BtnAfter", s, "Button_AFTER");
		Btn(root, "BtnNever", s, "Button_NEVER");
		Close(root, s);
		return root;
	}

	static GameObject Flag()
	{
		var root = Popup<ScriptPopupFlag>("PopupFlag", out var s, out _);
		s.m_lang_item_panel = Table(root, "Panel_list", out s.m_lang_item_table);
		// A plain button rather than B.Row because it has no children; self is true, so ClickFlag
		// receives the row.
		s.m_RowBase_item = Btn(s.m_lang_item_table, "Item", s, "ClickFlag", true);
		// Points the row's sprite at the Flag placeholder atlas, which Atlases must already have
		// built.
		s.m_RowBase_item.GetComponent<UISprite>().atlas = s_atlases["Flag"];
		Close(root, s);
		return root;
	}

	static GameObject Gacha()
	{
		var root = Popup<ScriptPopupGacha>("PopupGacha", out var s, out _);
		// A reference to the prefab stored in All, not an instance made here.
		s.m_GachaDetail = All["PopupGachaDetail"];
		s.m_gacha_name = Label(root, "Label_title");
		s.m_percent_button = Btn(root, "BtnPercent", s, "ShowTable");
		s.m_percent_panel = Obj(root, "Percent");
		s.m_item_panel = Table(s.m_percent_panel, "Panel_list", out s.m_item_table);
		// The row template is a bare sprite, not a button; its three children all start with
		// Label, so B.Child makes each one a UILabel.
		s.m_row_item = Sprite(s.m_item_table, "Item").gameObject;
		foreach (var c in new[] { "Label_순번", "Label_아이템", "Label_확률" })
			Child(s.m_row_item, c);
		Btn(root, "BtnOpen", s, "OpenGacha");
		Close(root, s);
		return root;
	}

	static GameObject GachaDetail()
	{
		var root = Popup<ScriptPopupGachaDetail>("PopupGachaDetail", out var s, out _);
		var box = Sprite(root, "Sprite_box").gameObject;
		// A looping animation starting at 40007 goes on the box, which Bind then turns into the
		// Button_Open button; the box already has a UISprite, so none is added.
		s.m_sprite = Ani(box, 40007, loop: true);
		Bind(box, s, "Button_Open");
		s.m_resultPopup = Obj(root, "Result");
		s.m_titleLabel = Label(s.m_resultPopup, "Label_title").gameObject;
		s.m_textLabel = Label(s.m_resultPopup, "Label_text").gameObject;
		// The close button sits inside Result, not on the root.
		Close(s.m_resultPopup, s);
		return root;
	}

	static GameObject Inven()
	{
		var root = Popup<ScriptPopupInven>("PopupInven", out var s, out _);
		s.m_initTab = Sprite(root, "Tab 0").gameObject.AddComponent<UIToggle>();
		s.m_item_panel = Table(root, "Panel_list", out s.m_item_table);
		// Row passes the row to ItemDetail; by prefix, Label_갯수 becomes a UILabel and Sprite_아이콘 a
		// UISprite.
		s.m_row_item = Row(s.m_item_table, "Item", s, "ItemDetail", "Label_갯수", "Sprite_아이콘");
		var gage = Sprite(root, "Sprite_공간");
		gage.width = 400;
		s.m_gage_space = gage.gameObject;
		// The Label test ignores case, so label_공간_수치 still gets a UILabel, while sprite_공간_게이지
		// falls through to a UISprite.
		Child(s.m_gage_space, "sprite_공간_게이지");
		Child(s.m_gage_space, "label_공간_수치");
		s.m_ItemDetail = All["PopupInvenDetail"];
		Close(root, s);
		return root;
	}

	static GameObject InvenDetail()
	{
		var root = Popup<ScriptPopupInvenDetail>("PopupInvenDetail", out var s, out _);
		var b = Sprite(root, "Sprite_base");
		b.height = 500;
		s.m_group_base = b.gameObject;
		s.m_label_name = Label(root, "Label_name");
		s.m_label_desc = Label(root, "Label_desc");
		s.m_label_count = Label(root, "Label_count");
		s.m_sprite_icon = Sprite(root, "Sprite_icon");
		s.m_button_use = Btn(root, "BtnUse", s, "Click_Use");
		s.m_button_sell = Btn(root, "BtnSell", s, "Click_Sell");
		var g = Sprite(root, "Group_control");
		g.height = 150;
		s.m_group_control = g.gameObject;
		var slider = Sprite(s.m_group_control, "Slider").gameObject.AddComponent<UISlider>();
		// Moving the slider fires Change_SellCount through onChange.
		EventDelegate.Add(slider.onChange, Ed(s, "Change_SellCount"));
		s.m_control_slider = slider;
		Btn(s.m_group_control, "BtnLeft", s, "Click_Left");
		Btn(s.m_group_control, "BtnRight", s, "Click_Right");
		s.m_label_sell_count = Label(s.m_group_control, "Label_sell_count");
		// The gem, gold and heart price marks are UISprites made by B.Child, and each one then
		// gets its own Label_금액 child as a UILabel.
		s.m_sell_gem = Child(s.m_group_control, "Sprite_gem");
		s.m_sell_gold = Child(s.m_group_control, "Sprite_gold");
		s.m_sell_heart = Child(s.m_group_control, "Sprite_heart");
		foreach (var go in new[] { s.m_sell_gem, s.m_sell_gold, s.m_sell_heart })
			Child(go, "Label_금액");
		Close(root, s);
		return root;
	}

	static GameObject Tutorial()
	{
		var root = Popup<ScriptPopupTutorial>("PopupTutorial", out var s, out _);
		// Starts at animation 0 of the tutorial group, without looping.
		s.m_info_ani = Ani(Sprite(root, "Sprite_info").gameObject, 0, "tutorial");
		s.m_page_info = Label(root, "Label_page");
		s.m_buttonOk = Btn(root, "BtnOk", s, "Button_OK");
		// The right arrow calls Button_OK just as the OK button does, and the left arrow calls
		// Button_BACK.
		s.m_buttonR = Btn(root, "BtnRight", s, "Button_OK");
		s.m_buttonL = Btn(root, "BtnLeft", s, "Button_BACK");
		Close(root, s);
		return root;
	}

	static GameObject Language()
	{
		var root = Popup<ScriptPopupLanguage>("PopupLanguage", out var s, out _);
		s.m_lang_item_panel = Table(root, "Panel_list", out s.m_lang_item_table);
		// The row's Label child becomes a UILabel, and ClickLang receives the row itself.
		s.m_RowBase_item = Row(s.m_lang_item_table, "Item", s, "ClickLang", "Label");
		Close(root, s);
		return root;
	}

	static GameObject LeaveAccount()
	{
		var root = Popup<ScriptPopupLeaveAccount>("PopupLeaveAccount", out var s, out _);
		var input = Obj(root, "Input_testament");
		s.m_textbox_testament = input.AddComponent<UIInput>();
		s.m_textbox_testament.label = Label(input, "Label");
		Btn(root, "BtnLeave", s, "Click_LeaveAccount");
		Close(root, s);
		return root;
	}

	static GameObject Mail()
	{
		var root = Popup<ScriptPopupMail>("PopupMail", out var s, out _);
		// Uses Get rather than All, so a missing detail prefab leaves this field null instead of
		// throwing.
		s.m_MailDetail = Get("PopupMailDetail");
		s.m_item_panel = Table(root, "Panel_list", out s.m_item_table);
		// Three row templates share one table and differ only in the label children they carry.
		s.m_row_item = MailRow(s, "Item_item", "Label_타이틀");
		s.m_row_msg = MailRow(s, "Item_msg", "Label_타이틀", "Label_발송자");
		s.m_row_visit = MailRow(s, "Item_visit", "Label_발송자");
		Btn(root, "BtnReceiveAll", s, "Click_Mail_ReceiveAll");
		Btn(root, "BtnRemoveRead", s, "Click_ReadMail_Remove");
		Close(root, s);
		return root;
	}

	static GameObject MailRow(ScriptPopupMail s, string name, params string[] labels)
	{
		// The row itself is a plain sprite; only its Button_확인 child is clickable.
		var row = Sprite(s.m_item_table, name).gameObject;
		Child(row, "Label_수신일자");
		Child(row, "Sprite_새메일");
		// B.Child makes the button a UISprite, then Bind adds the collider and UIButton and passes
		// the row, not the button, to Click_ViewDetail.
		Bind(Child(row, "Button_확인"), s, "Click_ViewDetail", row);
		foreach (var l in labels)
			Child(row, l);
		return row;
	}

	static GameObject Option()
	{
		var root = Popup<ScriptPopupOption>("PopupOption", out var s, out _);
		s.m_Label_title = Label(root, "Label_title", "옵션");
		s.m_group_BGM = OnOff(root, "Group_BGM", s, "Button_BGM");
		s.m_group_SFX = OnOff(root, "Group_SFX", s, "Button_FX");
		s.m_group_NOTI = OnOff(root, "Group_NOTI", s, "Button_NOTI");
		var vib = OnOff(root, "Group_Vibration", null, null); // bound below to its own VibrationOption
		var v = vib.AddComponent<VibrationOption>();
		// OnOff created the On and Off children, so both Find calls return them here.
		v.on = vib.transform.Find("On").gameObject;
		v.off = vib.transform.Find("Off").gameObject;
		// The group already has its sprite, collider and UIButton from OnOff's Btn call, whose
		// null target added no delegate; this Bind reuses them and adds only ChangeOption.
		Bind(vib, v, "ChangeOption");
		// Both are prefab references taken from All, and BuildAll built both before Option.
		s.m_PopupTutorial = All["PopupTutorial"];
		s.m_PopupLanguage = All["PopupLanguage"];
		s.versionNo = Label(root, "Label_version");
		var sens = Obj(root, "Sensitivity");
		s.sensitivity = Sprite(sens, "Slider").gameObject.AddComponent<UISlider>();
		// The Ex.TestSlider on the parent points at the same slider whose onChange calls
		// OnSensitivityChange.
		sens.AddComponent<Ex.TestSlider>().m_slider = s.sensitivity;
		EventDelegate.Add(s.sensitivity.onChange, Ed(s, "OnSensitivityChange"));
		Btn(root, "BtnLanguage", s, "Button_Language");
		Btn(root, "BtnSupport", s, "Button_Support");
		Btn(root, "BtnTutorial", s, "Button_Tutorial");
		Btn(root, "BtnSocial", s, "Button_Social");
		Close(root, s);
		return root;
	}

	/// <summary>
	/// A button group with On and Off sprite children; with a null target, B.Bind adds no click
	/// delegate.
	/// </summary>
	static GameObject OnOff(GameObject root, string name, MonoBehaviour s, string method)
	{
		var g = Btn(root, name, s, method);
		Sprite(g, "On", "on");
		Sprite(g, "Off", "off");
		return g;
	}

	static GameObject Policy()
	{
		var root = Popup<ScriptPopupPolicy>("PopupPolicy", out var s, out _);
		s.m_toggle_apply1 = Sprite(root, "Toggle_apply1").gameObject;
		s.m_toggle_apply1.AddComponent<UIToggle>();
		s.m_toggle_apply2 = Sprite(root, "Toggle_apply2").gameObject;
		s.m_toggle_apply2.AddComponent<UIToggle>();
		s.m_buttonOk = Btn(root, "BtnOk", s, "Click_Apply");
		Btn(root, "BtnTerms", s, "CALL_TERMS_OF_USE");
		Btn(root, "BtnPrivacy", s, "CALL_PRIVACY");
		// Its BtnClose calls Close_Back, and the Popup play tween's onFinished still gets Closed
		// if the script defines it.
		Close(root, s, "Close_Back");
		return root;
	}

	static GameObject Ranking()
	{
		var root = Popup<ScriptPopupRanking>("PopupRanking", out var s, out _);
		s.m_titleLabel = Label(root, "Label_title");
		s.m_finishDayLabel = Label(root, "Label_finish_day");
		s.m_info_full_user = Label(root, "Label_full_user");
		s.m_my_rank = Label(root, "Label_my_rank");
		s.m_my_nick = Label(root, "Label_my_nick");
		s.m_my_point = Label(root, "Label_my_point");
		s.m_my_reward = Sprite(root, "Sprite_my_reward").gameObject;
		Child(s.m_my_reward, "Label_갯수");
		Child(s.m_my_reward, "Sprite_아이콘");
		s.m_item_panel = Table(root, "Panel_list", out s.m_item_table);
		s.m_row_rank = Sprite(s.m_item_table, "Item").gameObject;
		// The two Sprite_보상박스 paths make one box: the second path finds it through transform.Find
		// and adds only Sprite_아이콘 next to Label_갯수.
		foreach (var c in new[] { "Label_<#112>순위", "Label_<#112>닉네임", "Label_<#112>점수", "Sprite_보상박스/Label_갯수", "Sprite_보상박스/Sprite_아이콘" })
			Child(s.m_row_rank, c);
		Btn(root, "BtnReward", s, "Show_RewardList");
		Close(root, s);
		return root;
	}

	static GameObject Ranking_Detail()
	{
		// BuildAll also registers this prefab under its own Resources path.
		var root = Popup<ScriptPopupRanking_Detail>("PopupRanking_Detail", out var s, out _);
		s.m_titleLabel = Label(root, "Label_title");
		s.m_info_panel = Table(root, "Panel_list", out s.m_info_table);
		s.m_row_info = Sprite(s.m_info_table, "Item").gameObject;
		foreach (var c in new[] { "Label_순위", "Label_아이템명", "Label_갯수", "Sprite_아이콘" })
			Child(s.m_row_info, c);
		Close(root, s);
		return root;
	}

	/// <summary>
	/// Item row paths shared by Shop and ShopLite, and by ShopDetail without the Sprite_보유백판 entry;
	/// the two Sprite_금액백판 entries resolve to one box.
	/// </summary>
	static readonly string[] s_itemRow = { "Sprite_보유백판/Label_개수", "Sprite_아이콘", "Sprite_정보백판/Label_아이템이름", "Sprite_금액백판/Sprite_아이콘", "Sprite_금액백판/Label_금액" };
	/// <summary>
	/// Package row paths; as in the item row, both Sprite_금액백판 entries land in a single box.
	/// </summary>
	static readonly string[] s_pakageRow = { "Sprite_정보백판/Label_상품이름", "Sprite_정보백판/Label_마감날짜", "Sprite_할인률/Label_퍼센트", "Sprite_금액백판/Sprite_아이콘", "Sprite_금액백판/Label_금액" };

	/// <summary>A package row: its own UITexture shows the package image.</summary>
	static GameObject PakageRow(GameObject table, MonoBehaviour s)
	{
		// A UITexture counts as a widget, so Bind adds no UISprite, and the row is passed to
		// ShopDetail_Pakage.
		var row = Texture(table, "Item").gameObject;
		Bind(row, s, "ShopDetail_Pakage", row);
		foreach (var c in s_pakageRow)
			Child(row, c);
		return row;
	}

	static GameObject Shop()
	{
		var root = Popup<ScriptPopupShop>("PopupShop", out var s, out _);
		for (int i = 0; i < 3; i++)
		{
			var tab = Sprite(root, "Tab " + i).gameObject;
			var t = tab.AddComponent<UIToggle>();
			// Group 1 makes the three tabs exclusive, and only Tab 0 starts on.
			t.group = 1;
			t.startsActive = i == 0;
			// Each tab's onChange calls ToggleChange with that tab's own object as the argument.
			EventDelegate.Add(t.onChange, Ed(s, "ToggleChange", tab));
		}
		s.m_shop_0_item_panel = Table(root, "Panel_shop0", out s.m_shop_0_item_table);
		s.m_shop_0_row_item = Row(s.m_shop_0_item_table, "Item", s, "ShopDetail", s_itemRow);
		s.m_shop_1_item_panel = Table(root, "Panel_shop1", out s.m_shop_1_item_table);
		s.m_shop_1_row_item = Row(s.m_shop_1_item_table, "Item", s, "ShopDetail", s_itemRow);
		s.m_shop_2_item_panel = Table(root, "Panel_shop2", out s.m_shop_2_item_table);
		// The third panel holds a package row instead of an item row.
		s.m_shop_2_row_item = PakageRow(s.m_shop_2_item_table, s);
		// Both detail fields point at the one PopupShopDetail prefab.
		s.m_ShopDetail = s.m_ShopDetail_Pakage = All["PopupShopDetail"];
		Close(root, s);
		return root;
	}

	static GameObject ShopDetail()
	{
		var root = Popup<ScriptPopupShopDetail>("PopupShopDetail", out var s, out _);
		s.m_label_name = Label(root, "Label_name");
		s.m_label_desc = Label(root, "Label_desc");
		s.m_label_per = Label(root, "Label_per");
		s.m_label_price_del = Label(root, "Label_price_del");
		s.m_label_price = Label(root, "Label_price");
		s.m_item_panel = Table(root, "Panel_list", out s.m_item_table);
		s.m_row_item = Sprite(s.m_item_table, "Item").gameObject;
		Child(s.m_row_item, "Button_낱개구입").AddComponent<UIButton>();
		// Skips Sprite_보유백판/Label_개수, the only entry with that prefix, so the detail row shows no
		// held count.
		foreach (var c in s_itemRow)
			if (!c.StartsWith("Sprite_보유백판"))
				Child(s.m_row_item, c);
		Btn(root, "BtnLink", s, "Click_Link");
		Btn(root, "BtnBuy", s, "Click_Buy");
		Close(root, s);
		return root;
	}

	static GameObject ShopLite()
	{
		var root = Popup<ScriptPopupShopLite>("PopupShopLite", out var s, out _);
		s.m_Label_Gem = Label(root, "Label_gem");
		// The table's panel fills both the UIPanel field and the panel object field, and the
		// table's transform serves as the row parent.
		s.listPanel = Table(root, "Panel_list", out s.m_shop_0_item_table).GetComponent<UIPanel>();
		s.m_shop_0_item_panel = s.listPanel.gameObject;
		s.rowParent = s.m_shop_0_item_table.transform;
		s.m_RowBase_item = Row(s.m_shop_0_item_table, "Item", s, "ShopDetail", s_itemRow);
		// Row and PakageRow build their templates active, so both are hidden afterwards to keep
		// the templates themselves from showing.
		s.m_RowBase_item.SetActive(false);
		s.m_RowBase_event = PakageRow(s.m_shop_0_item_table, s);
		s.m_RowBase_event.SetActive(false);
		s.m_ShopDetail = s.m_ShopDetail_Pakage = All["PopupShopDetail"];
		var stars = Obj(root, "Stars");
		s.itemListParent = stars.transform;
		for (int i = 0; i < 3; i++)
			Btn(stars, "Star" + i, s, "OnBuyStarClick", true);
		s.m_Restore_button = Obj(root, "BtnRestore");
		// The restore button is bound to its own RestoreClick component, not to the popup script.
		Bind(s.m_Restore_button, s.m_Restore_button.AddComponent<RestoreClick>(), "Cash_RESTORE");
		// Btn returns the button object, which also gets a MolPayShow component.
		Btn(root, "BtnMolPay", s, "Shop_Mol_PinPay").AddComponent<MolPayShow>();
		Btn(root, "BtnVideo", s, "Show_VideoAd");
		Btn(root, "BtnTapjoy", s, "Show_Tapjoy");
		Btn(root, "BtnRemoveAD", s, "ShopDetail_Cash_Remove_AD");
		Btn(root, "BtnGem0", s, "ShopDetail_Cash_Buy_Gem_0");
		Close(root, s);
		return root;
	}

	static GameObject Social()
	{
		var root = Popup<ScriptPopupSocial>("PopupSocial", out var s, out _);
		Btn(root, "BtnAchievement", s, "Show_Achievement");
		Btn(root, "BtnLeaderboard", s, "Show_Leaderboard");
		Close(root, s);
		return root;
	}

	/// <summary>The character-select screen has no script in the files: a panel that pauses the game while it lives.</summary>
	static GameObject CharacterSelect()
	{
		var root = Prefab("PopupCharacterSelect");
		root.AddComponent<UIPanel>();
		Label(root, "Label_title", "캐릭터 선택");
		for (int i = 0; i < 3; i++)
			Sprite(root, "Character" + i, "character_" + i);
		root.AddComponent<PopupPauseBehaviour>();
		// The close target is a CharacterSelectClose on the root, whose Close destroys the whole
		// root object.
		Btn(root, "BtnClose", root.AddComponent<CharacterSelectClose>(), "Close");
		return root;
	}

	/// <summary>The offline marker ScriptOfflineGuard clones beside its button.</summary>
	static GameObject OfflineIcon()
	{
		var root = Prefab("OfflineIcon");
		// The whole marker is a single sprite on the prefab root, named offline.
		root.AddComponent<UISprite>().spriteName = "offline";
		return root;
	}

	/// <summary>A sprite animation, started on the given animation as a scene or prefab sets it.</summary>
	public static AF_SPRITE_ANI Ani(GameObject go, int startID, string group = null, bool loop = false)
	{
		// Only sets the start animation, the group and the loop flag; callers that omit them get a
		// null group and no looping.
		var a = go.AddComponent<AF_SPRITE_ANI>();
		a.m_startID = startID;
		a.m_aniGroup = group;
		a.m_isLoop = loop;
		return a;
	}
}
