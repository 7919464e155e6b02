/*
 * Runs the main menu of the game as a frame-driven state machine that walks the player through
 * policy, notice banner, social or guest login, account join, social linking, a recommended-game
 * popup and attendance, and ends in READY_TOUCH, where the menu buttons work. Update advances the
 * state only while m_PopupParent has no children, so each popup blocks progress until it is
 * closed. Popup close buttons report back through CallBack with a "key|payload" string, which
 * flips the shared STD.I view flags that the Show_* methods read on the next frame. Network steps
 * run as coroutines that call SetState when their replies arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Receives server messages through Event and popup results through CallBack; one instance drives
/// the whole main-menu flow.
/// </summary>
public class DrillerMainScene : MonoBehaviour, MonoBehaviour_Event
{
	public enum TYPE_MEDIA
	{
		NONE,
		FACEBOOK,
		YOUTUBE
	}

	/// <summary>
	/// The declaration order is significant: Update compares states with &lt; and &gt;, so
	/// inserting or reordering members changes which states count as "between policy and ready" for
	/// the offline fallback.
	/// </summary>
	public enum UI_STATE
	{
		CREATED,
		CHECK_POLICY,
		CHECK_NOTICE,
		CHECK_LOGIN_SOCIAL,
		CHECK_JOIN,
		CHECK_LOGIN,
		CHECK_SOCIAL,
		CHECK_OTHRTGAME,
		CHECK_ATTENDANCE,
		READY_TOUCH
	}

	/// <summary>
	/// Current menu state; written only through SetState outside of Start.
	/// </summary>
	public DrillerMainScene.UI_STATE m_UI_SATATE;

	/// <summary>
	/// NONE until Start's call to Click_Media picks one at random; after that it alternates between
	/// FACEBOOK and YOUTUBE.
	/// </summary>
	public DrillerMainScene.TYPE_MEDIA m_MEDIA = DrillerMainScene.TYPE_MEDIA.NONE;

	public GameObject m_PopupParent;

	public GameObject m_PopupAttendance;

	public GameObject m_PopupInven;

	public GameObject m_PopupShop;

	public GameObject m_PopupCoupon;

	public GameObject m_PopupGacha;

	public GameObject m_PopupRanking;

	public GameObject m_PopupLeaveAccount;

	public GameObject m_PopupMail;

	public GameObject m_PopupBigBanner;

	public GameObject m_PopupOption;

	public GameObject m_PopupPolicy;

	public GameObject m_PopupTutorial;

	public GameObject m_PopupFiveStar;

	public GameObject m_PopupSocial;

	public GameObject m_Eyecatch;

	public GameObject m_MailCount;

	public GameObject m_MoneyPanel;

	public GameObject m_top_message;

	public UILabel m_nickname;

	public UILabel m_stage_now;

	public UILabel m_rank_now;

	public GameObject m_Gem;

	public FbNativeAdCoverNgui FbNativeAdCover;

	public GameObject m_Media_FB;

	public GameObject m_Media_YT;

	public AF_SPRITE_ANI m_RewardBox_Time;

	public AF_SPRITE_ANI m_RewardBox_Per;

	/// <summary>
	/// Connection state seen on the previous frame, used by Update to detect a reconnect.
	/// </summary>
	private bool m_lastConnectState;

	/// <summary>
	/// Objects that HideMainScene deactivates, for example while the game scene is loaded
	/// additively on top of this one.
	/// </summary>
	public GameObject[] HideFromOriginal;

    public UILabel mineralLabel;
    public GameObject characterSelectPopup;
    public Camera shipDpCamera;

    /// <summary>
    /// Last rank written to m_rank_now; -1 makes the first frame write the label unless
    /// STD.I.PLAYING_RANK is also -1.
    /// </summary>
    private int m_rank = -1;

	/// <summary>
	/// Counter for the offline save test; it is incremented before each use, so the first save
	/// writes 2.
	/// </summary>
	private int m_test_save_value = 1;

    /// <summary>
    /// Set by the tutorial-end callback; LoadSceneAsyncToGame waits on it before fading out and
    /// activating the game scene.
    /// </summary>
    private bool loadGameScene = false;

	/// <summary>
	/// Keeps WeekAttendCheck to a single run per component instance, even though READY_TOUCH can be
	/// entered more than once.
	/// </summary>
	private bool checkedOnce = false;

    public void Show_CharacterSelect()
    {
        // Instantiates directly instead of through Make_Popup, so it opens even when another popup
        // is already showing.
        Instantiate(characterSelectPopup, m_PopupParent.transform,false);
    }

    public void UpgradeMineral()
    {
    }

    private void RefreshMineralUpgrade()
    {
    }

    private IEnumerator WeekAttendCheck()
    {
		// The flag is set before the asynchronous load starts, so a second call made while the
		// load is still pending also exits here.
		if (this.checkedOnce)
		{
			yield break;
		}
		this.checkedOnce = true;
		Dictionary<string, string> data = new Dictionary<string, string>();
		// "0" is the default value handed to OFF_Load, so a missing or unparsable entry leaves
		// ticks at 0 and is treated as the first run.
		data.Add("last_week", "0");
        // WeekAttendCheck only starts the load and then ends, so ReadyTouchRoutine moves on before
        // this callback runs.
        StartCoroutine(Net_ST.I.OFF_Load(data, delegate
        {
            long ticks = 0L;
            try
            {
                ticks = long.Parse(data["last_week"]);
            }
            catch (Exception)
            {
            }
            DateTime lastWeek = new DateTime(ticks);
            DateTime date = DateTime.Now;
            // Picks whichever of the next Wednesday or Saturday 12:30 comes first as the next
            // reward time. On Thursday 10:00, Wednesday is 6 days away and Saturday is 2, so
            // Saturday wins.
            DateTime wednesday = GetNearDayOfWeek(DayOfWeek.Wednesday, 12, 30);
            DateTime saturday = GetNearDayOfWeek(DayOfWeek.Saturday, 12, 30);
            // Acts only after the stored reward time has passed; a future value means this
            // period's reward was already given.
            if (lastWeek <= date)
            {
                date = ((wednesday < saturday) ? wednesday : saturday);
                // GetNearDayOfWeek keeps the current time of day, so the date is rebuilt at
                // exactly 12:30:00 before saving.
                DateTime nextWeek = new DateTime(date.Year, date.Month, date.Day, 12, 30, 0);
                // On the first run there is no earlier period, so only the next reward time is
                // stored and no stars are given.
                if (ticks <= 0)
                {
                    Dictionary<string, string> saveData = new Dictionary<string, string>();
                    saveData.Add("last_week", nextWeek.Ticks.ToString());
                    StartCoroutine(Net_ST.I.OFF_Save(saveData));
                }
                else
                {
                    Dictionary<string, string> saveData = new Dictionary<string, string>();
                    saveData.Add("last_week", nextWeek.Ticks.ToString());
                    // Gives 100 stars locally and saves the next reward time, so the reward can
                    // only be claimed again after that time passes.
                    Singleton<GameManager>.Instance.GetStar(100);
                    STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("보상 받기"), 100 + " " + STM.I.Trans("별"), null, null);
                    StartCoroutine(Net_ST.I.OFF_Save(saveData));
                }
            }
        }));
    }

	/// <summary>
	/// Returns now moved forward to the next target weekday at the current time of day. If today is
	/// the target and hour:minute has already passed, it returns the same weekday next week.
	/// Otherwise it steps one day at a time, so on the target day before the cutoff it returns
	/// today. Example: Wednesday 13:00 with a 12:30 cutoff gives next Wednesday, while Wednesday
	/// 11:00 gives today.
	/// </summary>
	private DateTime GetNearDayOfWeek(DayOfWeek target, int hour, int minute)
	{
		DateTime result = DateTime.Now;
		if (result.DayOfWeek == target && (result.Hour > hour || (result.Hour == hour && result.Minute >= minute)))
		{
			result = result.AddDays(7);
		}
		else
		{
			while (result.DayOfWeek != target)
			{
				result = result.AddDays(1);
			}
		}
		return result;
	}

	private void Start()
	{
		G.Init();
		// Registers this object as the receiver for network events and server alerts, which arrive
		// in Event.
		Net_ST.I.Connect(true, this);
		Net_ST.I.Regist_AlertForm(this);
		// Starts the policy step from NONE on every scene load, so Show_Policy passes straight
		// through to CHECK_NOTICE.
		STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
		this.m_UI_SATATE = DrillerMainScene.UI_STATE.CREATED;
		this.m_stage_now.text = STD.I.PLAYING_STAGE;
        // The eyecatch is created under m_PopupParent, so Update's state machine stays in CREATED
        // until the eyecatch removes itself.
        STM.I.PopupEyecatch(this.m_PopupParent.transform, false, null);
        Singleton<GameManager>.Instance.PlayBGM();
        // With m_MEDIA at NONE this only picks which media icon to show and opens no link.
        Click_Media();
    }

	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		switch (_msg_type)
		{
		// The reply to Call_MailAdmin, which is sent from the "ok_건의한다" callback; the first token
		// is "ok" on success.
		case MSG_TYPE.MAIL_ADMIN:
		{
			if (_msg.NextToken() == "ok")
			{
				STM.I.PopupOk(this, this.m_PopupParent.transform, "문의메일 발송성공", "빠른시일내 답변 드리겠습니다.", null, null);
			}
			else
			{
				STM.I.PopupOk(this, this.m_PopupParent.transform, "메일발송 실패", "서버에 문의 메일이 설정되어있지 않습니다.", null, null);
			}
			break;
		}
		case MSG_TYPE.SERVER_ALERT:
			// Rewinds and replays the slide-in tween so a new alert animates even if the previous
			// one is still showing.
			this.m_top_message.GetComponent<TweenPosition>().PlayForward();
			this.m_top_message.GetComponent<TweenPosition>().ResetToBeginning();
			this.m_top_message.GetComponent<TweenPosition>().Play(true);
			this.m_top_message.transform.Find("Label").GetComponent<UILabel>().text = _msg.NextToken();
			return;
		// These three types skip STM.I.Default_Event here; the login and link coroutines read them
		// from their own QueueObj results and handle them there.
		case MSG_TYPE.SERVER_MSG_NOT_FOUND_ID:
			break;
		case MSG_TYPE.SERVER_MSG_LOG_OUT_FIRST:
			break;
		case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL:
			break;
		default:
			STM.I.Default_Event(this, this.m_PopupParent.transform, _msg_type, _msg);
			break;
		}
	}

	/// <summary>
	/// Loads game_scene additively with activation held back. While allowSceneActivation is false,
	/// Unity stops progress at 0.9. After loading, it waits for loadGameScene, fades
	/// widgetSuperParent to near-transparent, and then lets the scene activate. The 2 second delay
	/// comes before the load starts.
	/// </summary>
	private IEnumerator LoadSceneAsyncToGame()
    {
        Debug.Log("AsyncStart !@#@#%#@^$#%@#$%@!");
        yield return new WaitForSeconds(2f);
        Debug.Log("AsyncStart2 !@#@#%#@^$#%@#$%@!");
        AsyncOperation operation = SceneManager.LoadSceneAsync("game_scene", LoadSceneMode.Additive);
        Debug.Log("AsyncStart3 !@#@#%#@^$#%@#$%@!");
        operation.allowSceneActivation = false;
        while (operation.progress < 0.9f)
        {
            Debug.Log(operation.progress + "% Loaded");
            yield return null;
        }
        // When started from CallBack, loadGameScene is already true, so this loop passes on its
        // first check.
        while (!this.loadGameScene)
        {
            Debug.Log("Async load Ready");
            yield return null;
        }
        Debug.Log("Async start");
        TweenAlpha tw = this.widgetSuperParent.GetComponent<TweenAlpha>();
        tw.ResetToBeginning();
        tw.PlayForward();
        // Waits for the fade to finish before activation so that the menu does not remain visible
        // over the game scene.
        while (widgetSuperParent.alpha > 0.01f)
        {
            Debug.Log("Alpha");
            yield return null;
        }
        operation.allowSceneActivation = true;
    }

    /// <summary>
    /// Fades out and then loads game_scene in single mode, which replaces this scene, unlike the
    /// additive path above.
    /// </summary>
    private IEnumerator LoadGame()
    {
        TweenAlpha tw = this.widgetSuperParent.GetComponent<TweenAlpha>();
        tw.ResetToBeginning();
        tw.PlayForward();
        while (widgetSuperParent.alpha > 0.01f)
        {
            Debug.Log("Alpha");
            yield return null;
        }
        SceneManager.LoadScene("game_scene");
    }

    /// <summary>
    /// Keeps LoadSceneAsyncToGame from being started twice when the tutorial-end callback fires
    /// more than once.
    /// </summary>
    private bool sceneLoadCalled = false;

    /// <summary>
    /// Root widget whose TweenAlpha fades the menu out before the game scene is shown.
    /// </summary>
    public UIWidget widgetSuperParent;

    public void HideMainScene()
	{
		for (int i = 0; i < HideFromOriginal.Length; i++)
		{
			HideFromOriginal[i].SetActive(false);
		}
	}

    /// <summary>
    /// Dispatches popup results. Only the part before the first '|' is matched, and payload
    /// handlers take the text after it. Unknown keys and null or empty input do nothing.
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        if (string.IsNullOrEmpty(_type))
        {
            return;
        }
        switch (_type.Split('|')[0])
        {
            case "ok_추천게임창닫음":
                STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
                return;
            case "ok_튜토리얼종료":
                // Sets the flag before starting the loader, so its wait loop is already released
                // when it reaches that point.
                this.loadGameScene = true;
                if (!this.sceneLoadCalled)
                {
                    this.sceneLoadCalled = true;
                    base.StartCoroutine(this.LoadSceneAsyncToGame());
                }
                return;
            case "ok_게임종료":
                Net_ST.I.Exit();
                Application.Quit();
                return;
            case "ok_게임종료취소":
                return;
            case "ok_로고로이동":
                SceneManager.LoadScene("CiScene");
                return;
            // Opens with _isMust true because the yes/no popup that sent this key may still be a
            // child of m_PopupParent.
            case "ok_탈퇴한다":
                this.Make_Popup(this.m_PopupLeaveAccount, true);
                return;
            case "ok_문의한다":
                return;
            case "ok_건의한다":
                {
                    // IndexOf returns -1 when there is no '|', so Substring(0) would return the
                    // whole key as the text.
                    string _text = _type.Substring(_type.IndexOf('|') + 1);
                    Debug.Log("내용전달 : " + _text);
                    Net_ST.I.Call_MailAdmin(this, "건의합니다", _text, "신고");
                    return;
                }
            case "ok_닉네임변경_입력":
                // The text popup reports back with "ok_닉네임변경_요청", so the entered nickname arrives
                // as its payload.
                STM.I.PopupText(this, this.m_PopupParent.transform, "CallBack", "ok_닉네임변경_요청", "닉네임 설정", string.Empty, STM.I.Trans("랭킹에 등록할 닉네임 설정"), false);
                return;
            case "ok_닉네임변경_요청":
                {
                    string _nick = _type.Substring(_type.IndexOf('|') + 1);
                    // Length is counted in UTF-16 chars and must be 2 to 10. Invalid input reopens
                    // the same input popup, which loops until a valid name is entered or the popup
                    // is dismissed.
                    if (_nick.Length > 10 || _nick.Length < 2)
                    {
                        STM.I.PopupText(this, this.m_PopupParent.transform, "CallBack", "ok_닉네임변경_요청", "닉네임 설정", string.Empty, "잘못된 닉네임입니다. (2~10 글자)", false);
                    }
                    else if (NickNameChecker.badNameCheck(_nick))
                    {
                        STM.I.PopupOk(this, Singleton<GameManager>.Instance.PopupParent(), "닉네임 설정", "금지된 단어를 사용한 닉네임입니다.", null, null);
                    }
                    else
                    {
                        // The server-side set in Call_NickChange also decides whether the name is
                        // already taken.
                        StartCoroutine(Call_NickChange(_nick));
                    }
                    return;
                }
            case "ok_약관동의":
                STD.I.m_isView_MainPolicy = VIEW_STATE.OPENED;
                STD.I.MAINMENU_POLICY = true;
                return;
            case "ok_약관거부":
                // Declining the policy routes through "ok_로고로이동", which reloads CiScene.
                STM.I.PopupOk(this, this.m_PopupParent.transform, "게임진행 안내", "약관 동의가 필요합니다.\r\n게임을 종료합니다.", "CallBack", "ok_로고로이동");
                return;
            case "ok_전면팝업종료":
                // Changing the flag to OPENED lets Show_BigBanner advance to CHECK_LOGIN_SOCIAL on
                // the next empty-popup frame.
                STD.I.m_isView_MainNotice = VIEW_STATE.OPENED;
                return;
            case "ok_출석보상팝업종료":
                // Saves today's date in the same DateTime.Now.Date.ToString() format that
                // Show_Attendence compares against, so the popup is skipped for the rest of the
                // day.
                Net_ST.I.SAVETEXT("ATTENDANCE_DATE", DateTime.Now.Date.ToString());
                STD.I.m_isView_MainAttendance = VIEW_STATE.OPENED;
                return;
            case "ok_내부오퍼월팝업종료":
                STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
                return;
            case "ok_소셜로그인시도":
                // Used by Check_Social after it switches to an account that is already linked, so
                // that login restarts with the newly saved social id.
                SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
                return;
        }
    }

    /// <summary>
    /// Stores the new state and starts any work tied to entering it. States that need a popup are
    /// handled instead by Update while no popup is open. Each call starts a new coroutine, so
    /// entering the same state twice runs its work twice.
    /// </summary>
    private void SetState(DrillerMainScene.UI_STATE _satate)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            STM.I.ShowToast(_satate.ToString(), string.Empty);
        }
        this.m_UI_SATATE = _satate;
        switch (this.m_UI_SATATE)
        {
            case DrillerMainScene.UI_STATE.CREATED:
                break;
            case DrillerMainScene.UI_STATE.CHECK_POLICY:
                break;
            case DrillerMainScene.UI_STATE.CHECK_NOTICE:
                break;
            case DrillerMainScene.UI_STATE.CHECK_LOGIN_SOCIAL:
                base.StartCoroutine(this.Check_Login_Social());
                break;
            case DrillerMainScene.UI_STATE.CHECK_JOIN:
                base.StartCoroutine(Net_ST.I.QUICK_JOIN(delegate (Net_Result result)
                {
                    // A failed quick join gives up on the network and goes to READY_TOUCH; a
                    // successful one goes to CHECK_LOGIN.
                    SetState((!result.IsSuccess) ? UI_STATE.READY_TOUCH : UI_STATE.CHECK_LOGIN);
                }));
                break;
            case DrillerMainScene.UI_STATE.CHECK_LOGIN:
                base.StartCoroutine(this.Check_Login());
                break;
            case DrillerMainScene.UI_STATE.CHECK_SOCIAL:
                base.StartCoroutine(this.Check_Social());
                break;
            case DrillerMainScene.UI_STATE.CHECK_OTHRTGAME:
                break;
            case DrillerMainScene.UI_STATE.CHECK_ATTENDANCE:
                break;
            case DrillerMainScene.UI_STATE.READY_TOUCH:
                Net_ST.I.SAVETEXT("IS_FIRST_PLAY", "false");
                base.StartCoroutine(ReadyTouchRoutine());
                break;
        }
    }

	/// <summary>
	/// Runs the ready-state steps one after another; each is yielded as a nested coroutine, so it
	/// starts only when the previous one ends.
	/// </summary>
	private IEnumerator ReadyTouchRoutine()
	{
		yield return Singleton<DataManager>.Instance.LoadAllNetworkData();
		yield return this.WeekAttendCheck();
		yield return this.TapjoyCheck();
		yield return this.WaitFiveStar();
		yield return this.RankingReceiver();
	}

	private IEnumerator RankingReceiver()
	{
		base.GetComponent<RankingEmailReceiver>().LoadMailList(0, 20);
		yield return null;
	}

	private IEnumerator TapjoyCheck()
	{
		// The listener is only registered around the Check call, and UnregisterListenerAll(this)
		// removes it again right after.
		G.EventSystem.RegisterListener<OnSpendTapjoyCurrency>(this.OnSpendTapjoyCurrency);
		G.TapjoyManager.Check();
		G.EventSystem.UnregisterListenerAll(this);
		yield return null;
	}

	private void OnSpendTapjoyCurrency(OnSpendTapjoyCurrency e)
	{
		string _title = "광고 보상";
		string _message = string.Format("{0} " + STM.I.Trans("별"), e.Balance);
		// Adds the reported balance to the server-side "gem" value and then refreshes the
		// displayed money.
		Net_ST.I.Call_PrivateValAdd(this, "gem", e.Balance);
		Net_ST.I.Call_InvenMoney(this);
		Debug.Log(_title + " :: " + _message);
		GameObject _popup = STM.I.PopupOk(this, this.m_PopupParent.transform, _title, _message, null, null);
		// Raises the panel depth by 100 so that the reward notice draws above any popup that is
		// already open.
		_popup.GetComponent<UIPanel>().depth += 100;
	}

	/// <summary>
	/// Counts visits to READY_TOUCH in "FIVE_STAR_VIEW" and shows the rating popup on the 4th visit
	/// of each 5. Trace: a stored 3 becomes 4 and the popup opens, while a stored 4 becomes 5 and
	/// is reset to "0". "end" skips the popup. A non-numeric value is turned into "end".
	/// </summary>
	private IEnumerator WaitFiveStar()
	{
		string _state = Net_ST.I.LOADTEXT("FIVE_STAR_VIEW", "0");
		if (_state == "end")
		{
			this.CallBack("ok_별점평가종료");
			yield break;
		}
		int _count = 0;
		if (int.TryParse(_state, out _count))
		{
			_count++;
			Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", _count.ToString());
			while (true)
			{
				// If another popup is open, Make_Popup returns null, so the routine retries every
				// second until the rating popup can be shown.
				if (_count == 4)
				{
					GameObject go = this.Make_Popup(this.m_PopupFiveStar, false);
					if (go != null)
					{
						go.GetComponent<ScriptPopupFiveStar>().Init_Callback(this, "CallBack", "ok_별점평가종료");
						yield break;
					}
					yield return new WaitForSeconds(1f);
				}
				else if (_count > 4)
				{
					Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "0");
					yield break;
				}
				else yield break;
			}
		}
		// Reached only when the stored value is neither "end" nor a number.
		Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");
		this.CallBack("ok_별점평가종료");
		yield return null;
	}

    private void Update()
    {
        // Tracks the rising edge of the connection state so that the money refresh fires once per
        // reconnect in READY_TOUCH, not on every connected frame.
        bool isConnect = Net_ST.I.IsConnect();
        if (isConnect && !this.m_lastConnectState && this.m_UI_SATATE == UI_STATE.READY_TOUCH)
        {
            Net_ST.I.Call_InvenMoney(null);
        }
        this.m_lastConnectState = isConnect;
        if (this.m_rank != STD.I.PLAYING_RANK)
        {
            // Updates the label only when the rank changes; "st" is appended to every rank value.
            this.m_rank_now.text = (this.m_rank = STD.I.PLAYING_RANK) + "st";
        }
        // All state advancement and back-button handling happens only when no popup is open, so
        // any popup stops the flow until it closes.
        if (this.m_PopupParent.transform.childCount == 0)
        {
            // When the connection is lost during the network or popup steps (any state after
            // CHECK_POLICY and before READY_TOUCH), the flow jumps straight to READY_TOUCH.
            if (this.m_UI_SATATE > DrillerMainScene.UI_STATE.CHECK_POLICY && this.m_UI_SATATE < DrillerMainScene.UI_STATE.READY_TOUCH && !Net_ST.I.IsConnect())
            {
                if (UnityEngine.Debug.isDebugBuild)
                {
                    STM.I.ShowToast("[오프라인 감지] READY_TOUCH 상태로 변환", string.Empty);
                }
                this.SetState(DrillerMainScene.UI_STATE.READY_TOUCH);
            }
            switch (this.m_UI_SATATE)
            {
                case DrillerMainScene.UI_STATE.CREATED:
                    this.SetState(DrillerMainScene.UI_STATE.CHECK_POLICY);
                    break;
                case DrillerMainScene.UI_STATE.CHECK_POLICY:
                    {
                        Show_Policy();
                        break;
                    }
                case DrillerMainScene.UI_STATE.CHECK_NOTICE:
                    {
                        Show_BigBanner();
                        break;
                    }
                case DrillerMainScene.UI_STATE.CHECK_LOGIN_SOCIAL:
                    break;
                case DrillerMainScene.UI_STATE.CHECK_JOIN:
                    break;
                case DrillerMainScene.UI_STATE.CHECK_LOGIN:
                    break;
                case DrillerMainScene.UI_STATE.CHECK_SOCIAL:
                    break;
                case DrillerMainScene.UI_STATE.CHECK_OTHRTGAME:
                    {
                        Show_Othergame();
                        break;
                    }
                case DrillerMainScene.UI_STATE.CHECK_ATTENDANCE:
                    {
                        Show_Attendence();
                        break;
                    }
                case DrillerMainScene.UI_STATE.READY_TOUCH:
                    break;
            }
            // Back press in READY_TOUCH asks for confirmation to exit. The childCount check is
            // redundant inside this block, which already requires no children.
            if (this.m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
            {
                for (int i = 0; i < this.m_PopupParent.transform.childCount; i++)
                {
                    if (UnityEngine.Debug.isDebugBuild)
                    {
                        STM.I.ShowToast(i + " : " + this.m_PopupParent.transform.GetChild(i).name, string.Empty);
                    }
                }
                if (this.m_PopupParent.transform.childCount == 0)
                {
                    STM.I.PopupExit(this, this.m_PopupParent.transform, "게임 종료", "게임을 종료 하시겠습니까?", "CallBack", "ok_게임종료", "CallBack", "ok_게임종료취소", ScriptPopupExit.POPUP_TYPE.EXIT);
                }
            }
            // Copies the nickname from STD.I whenever it differs, which covers changes made by
            // login or by the nickname popup.
            if (STD.I.m_myNick != this.m_nickname.text)
            {
                this.m_nickname.enabled = false;
                this.m_nickname.text = STD.I.m_myNick;
                this.m_nickname.enabled = true;
            }
        }
    }

	/// <summary>
	/// Logs in with a stored social id, or otherwise with the device platform account. If nothing
	/// is stored and a guest LOGIN_UID exists, it moves to guest login. Otherwise it authenticates
	/// with Google on Android or Game Center on iPhone and saves that id. Other platforms get no
	/// social id, so they fall through to CHECK_LOGIN.
	/// </summary>
	private IEnumerator Check_Login_Social()
	{
		string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
		string _s_id = Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
		if (string.IsNullOrEmpty(_s_type))
		{
			if (!string.IsNullOrEmpty(Net_ST.I.LOADTEXT("LOGIN_UID", string.Empty)))
			{
				// A saved guest account takes priority over starting a new social login.
				Debug.LogWarning("Check_Login_Social 진행중에 소셜이 빈값이라 조인하려했지만 게스트계정이발견되어 로그인으로 이동");
				this.SetState(DrillerMainScene.UI_STATE.CHECK_LOGIN);
				yield break;
			}
			if (Application.platform != RuntimePlatform.Android)
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					if (!G.Platform.IsAuth(ServiceType.GameCenter))
					{
						yield return base.StartCoroutine(this.ProcessStartAuth(ServiceType.GameCenter, delegate (AuthResult result)
						{
							Debug.Log("게임센터 로그인:" + result.IsSuccess.ToString());
						}));
					}
					if (G.Platform.IsAuth(ServiceType.GameCenter))
					{
						SocialInfo _info = new SocialInfo();
						yield return base.StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, _info));
						// Saves the id only when it differs from the stored one; here the stored
						// id is normally empty, so it is written.
						if (_s_id != _info.Id)
						{
							_s_type = "gamecenter";
							_s_id = _info.Id;
							Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
							Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
						}
					}
				}
			}
			else
			{
				if (!G.Platform.IsAuth(ServiceType.Google))
				{
					yield return base.StartCoroutine(this.ProcessStartAuth(ServiceType.Google, delegate (AuthResult result)
					{
						Debug.Log("구글 로그인:" + result.IsSuccess.ToString());
					}));
				}
				if (G.Platform.IsAuth(ServiceType.Google))
				{
					SocialInfo _info = new SocialInfo();
					yield return base.StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, _info));
					if (_s_id != _info.Id)
					{
						_s_type = "google";
						_s_id = _info.Id;
						Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
						Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
					}
				}
			}
		}
		if (string.IsNullOrEmpty(_s_type))
		{
			this.SetState(DrillerMainScene.UI_STATE.CHECK_LOGIN);
		}
		else
		{
			// The client type sent with the login is chosen by platform: Android, iPhone, or
			// "pc_web" for everything else.
			string _apkType = string.Empty;
			if (Application.platform != RuntimePlatform.Android)
			{
				if (Application.platform != RuntimePlatform.IPhonePlayer)
				{
					_apkType = "pc_web";
				}
				else
				{
					_apkType = "ios_free";
				}
			}
			else
			{
				_apkType = "android_free";
			}
			Net_ST.QueueObj _result = new Net_ST.QueueObj();
			Net_ST.I.Call_SocialLogin(this, _s_type, _s_id, string.Empty, _apkType);
			yield return base.StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
			if (_result.IsError != MSG_TYPE.NONE)
			{
				if (_result.m_netType == MSG_TYPE.SERVER_MSG_NOT_FOUND_ID)
				{
					// The server does not know this social id, so the stored id is cleared and a
					// new account is joined.
					this.SetState(DrillerMainScene.UI_STATE.CHECK_JOIN);
					Debug.LogError("네트워크 에러 Check_Login  - 소셜정보가 있지만 서버에는 없으므로 소셜정보를지운다");
					Net_ST.I.SAVETEXT("SOCIAL_TYPE", string.Empty);
					Net_ST.I.SAVETEXT("SOCIAL_ID", string.Empty);
				}
				else
				{
					Debug.LogError("네트워크 에러 Check_Login_2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
					STM.I.Default_Event(this, this.m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
					// Any other error sends the player back to CiScene through the restart popup.
					STM.I.PopupOk(this, this.m_PopupParent.transform, "소셜 로그인 실패", "게임을 재시작 합니다.", "CallBack", "ok_로고로이동");
				}
			}
			else
			{
				Debug.Log("로그인 - " + _result.m_msg_receive.GetText());
				// Reply tokens are read by position: the nickname is the token after Skip(4), and
				// the new-mail count is the token after a further Skip(6).
				_result.m_msg_receive.Skip(4);
				STD.I.m_myNick = _result.m_msg_receive.NextToken();
				_result.m_msg_receive.Skip(6);
				string _newMail = _result.m_msg_receive.NextToken();
				// The mail badge is hidden when the count is "0".
				this.m_MailCount.SetActive(_newMail != "0");
				this.m_MailCount.transform.Find("Label").GetComponent<UILabel>().text = _newMail;
				this.SetState(DrillerMainScene.UI_STATE.CHECK_OTHRTGAME);
			}
		}
		yield break;
	}

	/// <summary>
	/// Quick guest login. A failure switches to CHECK_JOIN, and the state check below then stops
	/// this routine. On success it runs an offline load with no keys and then moves to
	/// CHECK_SOCIAL.
	/// </summary>
	private IEnumerator Check_Login()
	{
		yield return StartCoroutine(Net_ST.I.QUICK_LOGIN(delegate (Net_Result result)
		{
			if (!result.IsSuccess)
			{
				SetState(DrillerMainScene.UI_STATE.CHECK_JOIN);
			}
			// Runs for both success and failure, so the badge shows whatever STD.I.m_myNewMail
			// holds at that moment.
			this.m_MailCount.SetActive(STD.I.m_myNewMail != "0");
			this.m_MailCount.transform.Find("Label").GetComponent<UILabel>().text = STD.I.m_myNewMail;
		}));
		// Also stops when Update's offline fallback has already moved the state elsewhere while
		// the login was pending.
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.CHECK_LOGIN)
		{
			yield break;
		}
        StartCoroutine(Net_ST.I.OFF_Load(null, delegate
        {
            SetState(DrillerMainScene.UI_STATE.CHECK_SOCIAL);
        }));
        yield break;
	}

	/// <summary>
	/// Links the current platform account to the logged-in account when its id differs from the
	/// stored one. If the id already belongs to another account, it logs out, resets local account
	/// data, saves the new id and restarts social login. Every other outcome, including a failed
	/// link or a failed logout, continues to CHECK_OTHRTGAME.
	/// </summary>
	private IEnumerator Check_Social()
	{
		string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
		string _s_id = Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
		SocialInfo _info = new SocialInfo();
		bool _is_LinkNow = false;
		if (Application.platform != RuntimePlatform.Android)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (!G.Platform.IsAuth(ServiceType.GameCenter))
				{
					yield return base.StartCoroutine(this.ProcessStartAuth(ServiceType.GameCenter, delegate (AuthResult result)
					{
						Debug.Log("구글 로그인:" + result.IsSuccess.ToString());
					}));
				}
				if (G.Platform.IsAuth(ServiceType.GameCenter))
				{
					yield return base.StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, _info));
					if (_s_id != _info.Id)
					{
						_is_LinkNow = true;
						_s_type = "gamecenter";
						_s_id = _info.Id;
					}
				}
			}
		}
		else
		{
			if (!G.Platform.IsAuth(ServiceType.Google))
			{
				yield return base.StartCoroutine(this.ProcessStartAuth(ServiceType.Google, delegate (AuthResult result)
				{
					Debug.Log("구글 로그인:" + result.IsSuccess.ToString());
				}));
			}
			if (G.Platform.IsAuth(ServiceType.Google))
			{
				yield return base.StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, _info));
				if (_s_id != _info.Id)
				{
					_is_LinkNow = true;
					_s_type = "google";
					_s_id = _info.Id;
				}
			}
		}
		if (_is_LinkNow)
		{
			Net_ST.QueueObj _result = new Net_ST.QueueObj();
			Net_ST.I.Call_SocialLink(this, _s_type, _s_id, false);
			yield return base.StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
			if (_result.IsError != MSG_TYPE.NONE)
			{
				if (_result.m_netType == MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL)
				{
					// The result object is reused for the logout reply, so IsError now reflects
					// the logout and not the link.
					Net_ST.I.Call_Logout(this);
					yield return base.StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
					if (_result.IsError == MSG_TYPE.NONE)
					{
						Net_ST.I.ACCOUNT_Init();
						Net_ST.I.Call_Logout(this);
						Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
						Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
						// Returning here prevents the CHECK_OTHRTGAME transition at the end of
						// this method.
						CallBack("ok_소셜로그인시도");
						yield break;
					}
				}
				else
				{
					Debug.LogError("네트워크 에러 Check_Social: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
					STM.I.Default_Event(this, this.m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
				}
			}
			else
			{
				string _msg = _result.m_msg_receive.NextToken();
				// The ids are stored only when the server replies "ok", so a refused link is tried
				// again on the next visit.
				if (_msg == "ok")
				{
					Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
					Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
				}
				else
				{
					Debug.Log("소셜 연결 실패:" + _msg);
				}
			}
		}
		this.SetState(DrillerMainScene.UI_STATE.CHECK_OTHRTGAME);
		yield break;
	}

	/// <summary>
	/// Runs platform authentication for one service and passes the filled AuthResult to the
	/// optional callback once it finishes.
	/// </summary>
	private IEnumerator ProcessStartAuth(ServiceType serviceType, Action<AuthResult> completeAction = null)
	{
		AuthResult authResult = new AuthResult();
		yield return base.StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));
		if (completeAction != null)
		{
			completeAction(authResult);
		}
	}

	/// <summary>
	/// Reads the server-side "nick" value and offers to change it; it does nothing while
	/// disconnected.
	/// </summary>
	private IEnumerator Call_NickFind()
	{
		if (!Net_ST.I.IsConnect())
		{
			yield break;
		}
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		Net_ST.I.Call_PrivateValGet(this, "nick");
		yield return base.StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
		if (_result.IsError != MSG_TYPE.NONE)
		{
			Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
			STM.I.Default_Event(this, this.m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
		}
		else
		{
			string _nick = _result.m_msg_receive.NextToken();
			STM.I.PopupYesNo(this, this.m_PopupParent.transform, "개인변수[닉] 작업 요령", "현재 닉네임 : [" + _nick + "]?\n닉네임을 변경할까요?", "CallBack", "ok_닉네임변경_입력", null, null);
		}
		yield break;
	}

	/// <summary>
	/// Writes the nickname on the server. Every error shows the duplicate-name message. On success
	/// it updates STD.I.m_myNick, which Update copies to the label.
	/// </summary>
	private IEnumerator Call_NickChange(string _nick)
	{
		Debug.Log("변경할 닉네임 : " + _nick);
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		Net_ST.I.Call_PrivateValSet(this, "nick", _nick);
		yield return base.StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
		if (_result.IsError != MSG_TYPE.NONE)
		{
			Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
			STM.I.PopupOk(this, this.m_PopupParent.transform, "닉네임 설정", "중복된 닉네임입니다.", null, null);
		}
		else
		{
			STD.I.m_myNick = _nick;
			Debug.Log("변경한 닉네임 : " + _nick);
			Dictionary<string, string> _data = new Dictionary<string, string>();
			_data.Add("nick", STD.I.m_myNick);
            // Reads "nick" back through OFF_Load and logs each key and value once its callback
            // runs, so the stored value can be compared by hand.
            StartCoroutine(Net_ST.I.OFF_Load(_data, delegate
			{
				string _log = "[닉네임이 제대로 저장되었나, 확인해보세요]";
				foreach (string _key in _data.Keys)
				{
					_log += ("  [" + _key + ":" + _data[_key] + "]");
				}
				Debug.LogWarning(_log);
			}));
		}
		yield break;
	}

	/// <summary>
	/// Both NONE and OPENED advance to CHECK_NOTICE; any other view state leaves the flow waiting.
	/// </summary>
	public void Show_Policy()
	{
		switch (STD.I.m_isView_MainPolicy)
		{
			case VIEW_STATE.NONE:
				SetState(DrillerMainScene.UI_STATE.CHECK_NOTICE);
				break;
			case VIEW_STATE.OPENED:
				SetState(DrillerMainScene.UI_STATE.CHECK_NOTICE);
				break;
		}
    }

	/// <summary>
	/// NONE opens the banner and marks it SHOWING, which makes later frames wait. The banner's
	/// close callback sets OPENED, and the next empty-popup frame then moves to CHECK_LOGIN_SOCIAL.
	/// </summary>
	public void Show_BigBanner()
	{
		VIEW_STATE isView_MainNotice = STD.I.m_isView_MainNotice;
		if (isView_MainNotice != VIEW_STATE.NONE)
		{
			if (isView_MainNotice == VIEW_STATE.OPENED)
			{
				this.SetState(DrillerMainScene.UI_STATE.CHECK_LOGIN_SOCIAL);
			}
		}
		else
		{
			// Update calls this only when m_PopupParent is empty, so Make_Popup does not return
			// null on that path.
			this.Make_Popup(this.m_PopupBigBanner, false).GetComponent<ScriptPopupBannerBig>().Init_Callback(this, "CallBack", "ok_전면팝업종료");
			STD.I.m_isView_MainNotice = VIEW_STATE.SHOWING;
		}
	}

	/// <summary>
	/// Sets missileTimeElapsed to 60 and goes straight to the tutorial-end path, which loads the
	/// game scene.
	/// </summary>
	public void Show_Tutorial()
	{
        Singleton<GameManager>.Instance.missileTimeElapsed = 60f;
        CallBack("ok_튜토리얼종료");
	}

	/// <summary>
	/// Same shared "FIVE_STAR_VIEW" counter as WaitFiveStar, but with a cycle of six. A stored 4
	/// becomes 5 and opens the popup, while a stored 5 becomes 6 and is reset to "0". The callback
	/// is skipped only when the popup actually opens.
	/// </summary>
	public void Show_FiveStar()
	{
		string _val = Net_ST.I.LOADTEXT("FIVE_STAR_VIEW", "0");
		if (_val == "end")
		{
			this.CallBack("ok_별점평가종료");
		}
		else
		{
			int _count = 0;
			if (int.TryParse(_val, out _count))
			{
				Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", (++_count).ToString());
				if (_count == 5)
				{
					GameObject _popup = this.Make_Popup(this.m_PopupFiveStar, false);
					if (_popup != null)
					{
						_popup.GetComponent<ScriptPopupFiveStar>().Init_Callback(this, "CallBack", "ok_별점평가종료");
					}
					return;
				}
				else if (_count > 5)
				{
					Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "0");
				}
			}
			else
			{
				Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");
			}
			this.CallBack("ok_별점평가종료");
		}
	}

	/// <summary>
	/// Follows the same NONE, SHOWING, OPENED pattern as Show_BigBanner and leads to
	/// CHECK_ATTENDANCE.
	/// </summary>
	public void Show_Othergame()
	{
		VIEW_STATE isView_MainOthergame = STD.I.m_isView_MainOthergame;
		if (isView_MainOthergame != VIEW_STATE.NONE)
		{
			if (isView_MainOthergame == VIEW_STATE.OPENED)
			{
				this.SetState(DrillerMainScene.UI_STATE.CHECK_ATTENDANCE);
			}
		}
		else
		{
			this.Show_Othergame_Must();
			STD.I.m_isView_MainOthergame = VIEW_STATE.SHOWING;
		}
	}

	public void Show_Othergame_Must()
	{
		// Both buttons report the same key, so closing the popup either way marks it OPENED.
		STM.I.PopupExit(this, this.m_PopupParent.transform, "추천 게임", "---", "CallBack", "ok_추천게임창닫음", "CallBack", "ok_추천게임창닫음", ScriptPopupExit.POPUP_TYPE.OTHERS);
	}

	/// <summary>
	/// NONE either opens the attendance popup or, if today's date was already saved, marks it
	/// OPENED without showing it. OPENED moves to READY_TOUCH on the following empty-popup frame.
	/// SHOWING waits for the popup's callback.
	/// </summary>
	public void Show_Attendence()
	{
		switch (STD.I.m_isView_MainAttendance)
		{
			case VIEW_STATE.NONE:
				{
					if (Net_ST.I.LOADTEXT("ATTENDANCE_DATE", string.Empty) == DateTime.Now.Date.ToString())
					{
						STD.I.m_isView_MainAttendance = VIEW_STATE.OPENED;
						return;
					}
					this.Make_Popup(this.m_PopupAttendance, false).GetComponent<ScriptPopupAttendance>().Init_Callback(this, "CallBack", "ok_출석보상팝업종료");
					STD.I.m_isView_MainAttendance = VIEW_STATE.SHOWING;
					break;
				}
			case VIEW_STATE.OPENED:
				this.SetState(DrillerMainScene.UI_STATE.READY_TOUCH);
				break;
		}
	}

	/// <summary>
	/// The menu buttons below act only in READY_TOUCH, and Make_Popup refuses to open them while
	/// another popup is showing.
	/// </summary>
	public void Show_Mail()
	{
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH)
		{
			return;
		}
		this.Make_Popup(this.m_PopupMail, false);
	}

	public void Show_Inven()
	{
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH)
		{
			return;
		}
		this.Make_Popup(this.m_PopupInven, false);
	}

	public void Show_Coupon()
	{
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH)
		{
			return;
		}
		this.Make_Popup(this.m_PopupCoupon, false);
	}

	public void Show_Shop()
	{
		// The shop also needs a live connection, and it receives the gem label so that the label
		// can be updated.
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH || !Net_ST.I.IsConnect())
		{
			return;
		}
		GameObject _popup = this.Make_Popup(this.m_PopupShop, false);
		if (_popup == null)
		{
			return;
		}
		_popup.GetComponent<ScriptPopupShopLite>().Link_Label(this.m_Gem);
	}

	public void Show_Option()
	{
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH)
		{
			return;
		}
		this.Make_Popup(this.m_PopupOption, false);
	}

	public void Show_Message()
	{
		Debug.Log("메세지보내기 팝업");
		Device.ShareText(STM.I.Trans("Drill Crush"), STM.I.Trans("우주를 테마로! 쉽고 재미있게!\r\n벽돌을 부수는 드릴 VS 블럭!") + "\r\n" + G.BuildSettings.ShareLink);
	}

	public void Show_Gacha_Per()
	{
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH)
		{
			return;
		}
		// Opens only when the sprite animation id is 40009; any other id leaves the button inert.
		if (this.m_RewardBox_Time == null || this.m_RewardBox_Per.GetAnimationID() != 40009)
		{
			return;
		}
		GameObject _popup = this.Make_Popup(this.m_PopupGacha, false);
		if (_popup == null)
		{
			return;
		}
        _popup.GetComponent<ScriptPopupGacha>().Init("동영상 뽑기", "normal");
    }

	public void Show_Gacha_Time()
	{
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH)
		{
			return;
		}
		if (this.m_RewardBox_Time == null || this.m_RewardBox_Time.GetAnimationID() != 40009)
		{
			return;
		}
		// Off mobile there are no ads, so 50 gems are granted straight away.
		if (!Application.isMobilePlatform)
		{
			STM.I.PopupOk(this, this.m_PopupParent.transform, "광고 보상", "리워드 동영상 광고\r\n보상: ★50", null, null);
            Net_ST.I.Call_PrivateValAdd(this, "gem", 50);
			Net_ST.I.Call_InvenMoney(this);
		}
		else
		{
			GameObject _loading = STM.I.PopupLoading(base.transform);
			Debug.Log("OnRewardVideoAdButtonClicked");
			// Background music is switched off for the ad and restored to its earlier setting in
			// the completion callback.
			bool setting = STD.I.OPTION_BGM;
			if (setting)
			{
				STD.I.OPTION_BGM = false;
			}
			StartCoroutine(G.Ads.RewardAd.ProcessShow(delegate (RewardAdResult result)
			{
				STM.I.PopupOk(this, this.m_PopupParent.transform, "광고 보상", result.GetAdResultMessage(50), null, null);
				if (result.IsSuccess)
				{
					StartCoroutine(this.Dec_Heart2_AD());
				}
				STD.I.OPTION_BGM = setting;
				UnityEngine.Object.Destroy(_loading);
			}, "동영상 광고 - 무료상자 Time"));
		}
	}

	/// <summary>
	/// Takes one "heart2" first and adds 50 "gem" only if that server call succeeds, so a failed
	/// decrement grants nothing.
	/// </summary>
	private IEnumerator Dec_Heart2_AD()
	{
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		Net_ST.I.Clear_Coroutine(this);
		Net_ST.I.Call_PrivateValAdd(this, "heart2", -1);
        yield return base.StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
		if (_result.IsError != MSG_TYPE.NONE)
		{
			Debug.LogError("네트워크 에러 Dec_Heart2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
			STM.I.Default_Event(this, base.transform, _result.m_netType, _result.m_msg_receive);
		}
		else
		{
			Net_ST.I.Call_PrivateValAdd(this, "gem", 50);
			Net_ST.I.Call_InvenMoney(this);
		}
		yield break;
	}

	public void Show_Ranking()
	{
		if (this.m_UI_SATATE != DrillerMainScene.UI_STATE.READY_TOUCH || !Net_ST.I.IsConnect())
		{
			return;
		}
		// A player without a nickname is sent to nickname entry before the ranking popup can open.
		if (string.IsNullOrEmpty(STD.I.m_myNick))
		{
			this.CallBack("ok_닉네임변경_입력");
		}
		else
		{
			GameObject _popup = this.Make_Popup(this.m_PopupRanking, false);
			if (_popup == null)
			{
				return;
			}
			_popup.GetComponent<ScriptPopupRanking>().Init("주간 랭킹", "score_week");
		}
	}

	public void Show_Social()
	{
		Debug.Log("소셜 팝업창 호출");
		GameObject _loading = STM.I.PopupLoading(base.transform);
		// When already authenticated, opens the social popup at once; otherwise it authenticates
		// first. The loading popup is destroyed on either path.
		if (G.Platform.IsAuth(G.Platform.GameType))
		{
			this.Make_Popup(this.m_PopupSocial, false);
			UnityEngine.Object.Destroy(_loading);
		}
		else
		{
			StartCoroutine(this.ProcessStartAuth(G.Platform.GameType, delegate (AuthResult result)
			{
				Debug.Log(G.Platform.GameType.ToString() + " 로그인:" + result.IsSuccess.ToString());
				UnityEngine.Object.Destroy(_loading);
				if (result.IsSuccess)
				{
					this.Make_Popup(this.m_PopupSocial, false);
				}
				else if (result.IsGameCenterFail)
				{
					STM.I.PopupOk(this, this.m_PopupParent.transform, "연결 실패", "Game Center 로그인을 해주세요.", null, null);
				}
				else
				{
					STM.I.PopupOk(this, this.m_PopupParent.transform, "연결 실패", "소셜 연동에 실패했습니다.", null, null);
				}
			}));
		}
	}

	public void Show_Test()
	{
		SceneManager.LoadScene("MainTestScene");
	}

	public void Show_Test_OffLine_GET()
	{
		Dictionary<string, string> _data = new Dictionary<string, string>();
		_data.Add("nick", string.Empty);
		_data.Add("gem", "0");
		_data.Add("gold", "0");
        StartCoroutine(Net_ST.I.OFF_Load(_data, delegate
        {
            STD.I.m_myNick = _data["nick"];
            // int.Parse throws if the loaded "gem" value is not numeric.
            Net_ST.I.INVEN_GEM = int.Parse(_data["gem"]);
            string _log = "[GET]";
            foreach (string _key in _data.Keys)
            {
                _log += ("  [" + _key + ":" + _data[_key] + "]");
            }
            UnityEngine.Debug.LogWarning(_log);
        }));
    }

    public void Show_Test_OffLine_SET()
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        // The prefix increment gives gem and gold the same value, starting at 2.
        _data.Add("gem", (++this.m_test_save_value).ToString());
        _data.Add("gold", this.m_test_save_value.ToString());
        StartCoroutine(Net_ST.I.OFF_Save(_data, delegate
        {
            string _log = "[SET]";
            foreach (string _key in _data.Keys)
            {
                _log += ("  [" + _key + ":" + _data[_key] + "]");
            }
            UnityEngine.Debug.LogWarning(_log);
        }));
    }

    /// <summary>
    /// Clears "BIG_BANNER_OFFTIME" by saving an empty string.
    /// </summary>
    public void Show_BigBanner_reset()
	{
		Net_ST.I.SAVETEXT("BIG_BANNER_OFFTIME", string.Empty);
	}

	public void Show_LeaveAccount()
	{
		STM.I.PopupYesNo(this, this.m_PopupParent.transform, "안내", "계정 탈퇴를 진행하시겠습니까?\n탈퇴를 결정하신 이후 철회는 불가능합니다.", "CallBack", "ok_탈퇴한다", null, null);
	}

	public void Show_SandMail()
	{
		// Submitting sends "ok_건의한다|text", which CallBack forwards as the admin mail whose reply
		// arrives as MAIL_ADMIN.
		STM.I.PopupText(this, this.m_PopupParent.transform, "CallBack", "ok_건의한다", "신고및 건의", "이런점이 불만 입니다.", "신고및 건의사항을 적어주세요", true);
	}

	public void Click_Media()
	{
		// NONE only chooses a random starting icon: Random.Range(0, 2) returns 0 or 1, and 0
		// selects FACEBOOK. The other cases open the current link and switch to the other one.
		switch (this.m_MEDIA)
		{
			case DrillerMainScene.TYPE_MEDIA.NONE:
				{
					this.m_MEDIA = ((UnityEngine.Random.Range(0, 2) != 0) ? DrillerMainScene.TYPE_MEDIA.YOUTUBE : DrillerMainScene.TYPE_MEDIA.FACEBOOK);
					break;
				}
			case DrillerMainScene.TYPE_MEDIA.FACEBOOK:
				Application.OpenURL("https://www.facebook.com/ExampleGameStudio/");
				this.m_MEDIA = DrillerMainScene.TYPE_MEDIA.YOUTUBE;
				break;
			case DrillerMainScene.TYPE_MEDIA.YOUTUBE:
				Application.OpenURL("https://www.youtube.com/channel/CHANNEL_ID_PLACEHOLDER");
				this.m_MEDIA = DrillerMainScene.TYPE_MEDIA.FACEBOOK;
				break;
		}
		// Exactly one icon is active after any call, matching the link the next click will open.
		this.m_Media_FB.SetActive(this.m_MEDIA == DrillerMainScene.TYPE_MEDIA.FACEBOOK);
		this.m_Media_YT.SetActive(this.m_MEDIA == DrillerMainScene.TYPE_MEDIA.YOUTUBE);
	}

	/// <summary>
	/// Opens a popup under m_PopupParent unless another popup is already there, in which case it
	/// returns null. _isMust bypasses that check. Callers that use the result must handle null.
	/// </summary>
	private GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
	{
		if (!_isMust && this.m_PopupParent.transform.childCount != 0)
		{
			for (int i = 0; i < this.m_PopupParent.transform.childCount; i++)
			{
				if (UnityEngine.Debug.isDebugBuild)
				{
					STM.I.ShowToast(i + " : " + this.m_PopupParent.transform.GetChild(i).name, string.Empty);
				}
			}
			return null;
		}
		// Instantiates with worldPositionStays false so that the popup takes the parent's UI
		// layout.
		GameObject _win = UnityEngine.Object.Instantiate<GameObject>(_Prefab, this.m_PopupParent.transform, false);
		// Activates the instance in case the prefab is saved inactive.
		_win.SetActive(true);
		return _win;
	}

	private void OnDestroy()
	{
		AF_STM.I.Resource_Clear();
	}
}
