/*
 * Runs the main menu as a step-by-step startup sequence, then leaves it in an idle state where the
 * player opens menus. Update advances the sequence one step per frame, but only while no popup is
 * open under m_PopupParent. Most Show_ methods open a popup and mark the step SHOWING. When that
 * popup closes, it sends a token back through CallBack, which marks the step OPENED, and the next
 * Update moves on with SetState. The login steps run as coroutines that call SetState themselves
 * when they finish. Shared progress flags live on STD.I, and device-stored values are read and
 * written through Net_ST.I LOADTEXT and SAVETEXT.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class SceneMain : MonoBehaviour, MonoBehaviour_Event
{
    /// <summary>
    /// Steps of the startup sequence in the order they run. The order matters, because Check_Online
    /// treats every value strictly between CHECK_POLICY and READY_TOUCH as a network-dependent
    /// step.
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
    /// Which social media icon is showing. NONE appears only before Click_Media has made its first
    /// choice.
    /// </summary>
    public enum TYPE_MEDIA
    {
        NONE,
        FACEBOOK,
        YOUTUBE
    }
    /// <summary>
    /// Current step of the startup sequence. Update and SetState both read it, and the Show_ menu
    /// methods refuse to open unless it is READY_TOUCH.
    /// </summary>
    public UI_STATE m_UI_SATATE;
    public TYPE_MEDIA m_MEDIA;

    /// <summary>
    /// Every popup is made a child of this object. A non-zero child count stops the state machine
    /// in Update and stops Make_Popup from opening a second popup.
    /// </summary>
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
    public GameObject m_MoneyPanel;

    public GameObject m_top_message;
    public GUITexture m_flag;
    public UILabel m_nickname;
    public UILabel m_MailCount;

    public UILabel m_stage_now;
    public UILabel m_rank_now;
    /// <summary>
    /// Last rank written to m_rank_now. Starting at -1 makes the first Update rewrite the label
    /// whenever the stored rank holds any other value.
    /// </summary>
    int m_rank = -1;
    public GameObject m_Gem;
    public FbNativeAdCoverNgui FbNativeAdCover;

    public GameObject m_Media_FB;
    public GameObject m_Media_YT;

    /// <summary>
    /// Reward box animations. The gacha handlers open only when a box exists and shows the expected
    /// animation id.
    /// </summary>
    public AF_SPRITE_ANI m_RewardBox_Time;
    public AF_SPRITE_ANI m_RewardBox_Per;

    #region 표준


    /// <summary>
    /// G.Init runs before the network connect and the alert registration that use it. The policy
    /// flag is reset to NONE so the policy check is evaluated again each time this scene starts.
    /// When m_MEDIA is still NONE, the Click_Media call only picks a random icon and opens no link.
    /// </summary>
    void Start()
    {
        G.Init();
        Net_ST.I.Connect(true, this);
        Net_ST.I.Regist_AlertForm(this);
        STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
        m_UI_SATATE = UI_STATE.CREATED;
        m_stage_now.text = STD.I.PLAYING_STAGE;
        STM.I.PopupEyecatch(m_PopupParent.transform);
        Click_Media();
        G.Ads.BannerAd.Start();
    }

    /// <summary>
    /// Network message handler for this scene. It handles the admin mail reply and server alerts
    /// itself, ignores three error types, and passes everything else to STM.I.Default_Event.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.MAIL_ADMIN:
                switch (_msg.NextToken())
                {
                    case "ok":
                        {
                            STM.I.PopupOk(this, m_PopupParent.transform, "문의메일 발송성공", "빠른시일내 답변 드리겠습니다.");
                        }
                        break;
                    default:
                        {
                            STM.I.PopupOk(this, m_PopupParent.transform, "메일발송 실패", "서버에 문의 메일이 설정되어있지 않습니다.");
                        }
                        break;
                }
                break;
            case MSG_TYPE.SERVER_ALERT:
                {
                    // The tween is played forward, reset to its start and played again, so the
                    // banner replays from the beginning even if an earlier alert's tween has not
                    // finished.
                    m_top_message.GetComponent<TweenPosition>().PlayForward();
                    m_top_message.GetComponent<TweenPosition>().ResetToBeginning();
                    m_top_message.GetComponent<TweenPosition>().Play();
                    m_top_message.transform.Find("Label").GetComponent<UILabel>().text = _msg.NextToken();
                }
                break;
            // These errors are ignored here, because the login and link coroutines read them from
            // their own results and react there.
            case MSG_TYPE.SERVER_MSG_NOT_FOUND_ID:
            case MSG_TYPE.SERVER_MSG_LOG_OUT_FIRST:
            case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL:
                break;
            default:
                STM.I.Default_Event(this, m_PopupParent.transform, _msg_type, _msg);
                break;
        }
    }
    /// <summary>
    /// Popup result handler. Each popup is given "CallBack" plus a token, and the popup returns
    /// that token here when it closes. A null or empty token does nothing. Tokens that match no
    /// case, or are handled with no action, are ignored.
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log(String.Format("CallBack: {0}", _type));
        if (string.IsNullOrEmpty(_type))
        {
            return;
        }
        // Tokens may carry data after a '|'. Only the part before the first '|' chooses the case.
        var tokenArr = _type.Split('|');
        switch (tokenArr[0])
        {
            case "ok_추천게임창닫음":
                STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
                break;
            case "ok_튜토리얼종료":
                STM.I.PopupEyecatch(m_PopupParent.transform, true, "GameScene_guide");
                break;
            case "ok_게임종료":
                Net_ST.I.Exit();
                Application.Quit();
                break;
            case "ok_게임종료취소":
                break;
            case "ok_로고로이동":
                SceneManager.LoadScene("CiScene");
                break;
            case "ok_탈퇴한다":
                Make_Popup(m_PopupLeaveAccount, true);
                break;
            case "ok_문의한다":
                break;
            case "ok_건의한다":
                // Everything after the first '|' is kept, so "ok_건의한다|slow|menu" sends "slow|menu"
                // as the mail body.
                string _text = _type.Substring(_type.IndexOf('|') + 1);
                Debug.Log("내용전달 : " + _text);
                Net_ST.I.Call_MailAdmin(this, "건의합니다", _text, "신고");
                break;
            case "ok_닉네임변경_입력":
                // Opens a text input whose result comes back as "ok_닉네임변경_요청|<text>", which the
                // next case hands to Call_NickChange.
                STM.I.PopupText(this, m_PopupParent.transform, "CallBack", "ok_닉네임변경_요청", "닉네임 설정", string.Empty, "변경할 닉네임");
                break;
            case "ok_닉네임변경_요청":
                string _nick = _type.Substring(_type.IndexOf('|') + 1);
                StartCoroutine(Call_NickChange(_nick));
                break;
            case "ok_약관동의":
                STD.I.m_isView_MainPolicy = VIEW_STATE.OPENED;
                STD.I.MAINMENU_POLICY = true;
                break;
            case "ok_약관거부":
                // Refusing the policy shows a notice whose OK returns to the logo scene. The flag
                // goes back to NONE so the policy is asked again next time.
                STM.I.PopupOk(this, m_PopupParent.transform, "게임진행 안내", "약관 동의가 필요합니다.\r\n게임을 종료합니다.", "CallBack", "ok_로고로이동");
                STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
                break;
            case "ok_전면팝업종료":
                STD.I.m_isView_MainNotice = VIEW_STATE.OPENED;
                break;
            case "ok_출석보상팝업종료":
                // Saving today's date here is what lets Show_Attendence skip the popup for the
                // rest of the day.
                Net_ST.I.SAVETEXT("ATTENDANCE_DATE", DateTime.Now.Date.ToString());
                STD.I.m_isView_MainAttendance = VIEW_STATE.OPENED;
                break;
            case "ok_내부오퍼월팝업종료":
                STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
                break;
            case "ok_소셜로그인시도":
                // Restarts the social login step after Check_Social has switched this device to
                // another account.
                SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Sets the new step, runs the offline check, then starts that step's work. Steps that show a
    /// popup instead wait for Update to call their Show_ method. Several cases call SetState again,
    /// so one call can move through several steps in a row.
    /// </summary>
    void SetState(UI_STATE _satate)
    {
        m_UI_SATATE = _satate;
        // Check_Online may itself call SetState(READY_TOUCH) while the device is offline. The
        // comparison below then sees the changed state and stops, so the step's work is not
        // started.
        Check_Online();
        if (m_UI_SATATE != _satate) return;
        // In debug builds, each state change is shown as a toast.
        if (Debug.isDebugBuild) STM.I.ShowToast(m_UI_SATATE.ToString(), string.Empty);
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                break;
            case UI_STATE.CHECK_POLICY:
                break;
            case UI_STATE.CHECK_NOTICE:

                try
                {
                    // A missing "view_bigbanner" key, or a value that cannot be cast to bool,
                    // lands in the catch, which skips the banner just as false does. When the
                    // value is true, the step stays here and Update opens the banner.
                    var isViewBigbanner = (bool)JsonMapper.ToObject(STD.I.m_skeleton_json)["view_bigbanner"];
                    if (!isViewBigbanner)
                    {
                        SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
                    }
                }
                catch
                {
                    Debug.LogError("SetState 오류: skeleton_json 에 view_bigbanner 값이 없음");
                    SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
                }
                break;
            case UI_STATE.CHECK_LOGIN_SOCIAL:
                StartCoroutine(Check_Login_Social());
                break;
            case UI_STATE.CHECK_JOIN:
                // A successful quick join goes on to the login step. A failed one drops straight
                // to the idle state.
                StartCoroutine(Net_ST.I.QUICK_JOIN(
                    delegate (Net_Result result)
                    {
                        SetState(result.IsSuccess ? UI_STATE.CHECK_LOGIN : UI_STATE.READY_TOUCH);
                    }));
                break;
            case UI_STATE.CHECK_LOGIN:
                StartCoroutine(Check_Login());
                break;
            case UI_STATE.CHECK_SOCIAL:
                StartCoroutine(Check_Social());
                break;
            case UI_STATE.CHECK_OTHRTGAME:

                try
                {
                    var isViewMoregame = (bool)JsonMapper.ToObject(STD.I.m_skeleton_json)["view_moregame"];
                    if (!isViewMoregame)
                    {
                        SetState(UI_STATE.CHECK_ATTENDANCE);
                    }
                }
                catch
                {
                    Debug.LogError("SetState 오류: skeleton_json 에 view_moregame 값이 없음");
                    SetState(UI_STATE.CHECK_ATTENDANCE);
                }
                break;
            case UI_STATE.CHECK_ATTENDANCE:
                try
                {
                    var isViewAttendance = (bool)JsonMapper.ToObject(STD.I.m_skeleton_json)["view_attendance"];
                    if (!isViewAttendance)
                    {
                        SetState(UI_STATE.READY_TOUCH);
                    }
                }
                catch
                {
                    Debug.LogError("SetState 오류: skeleton_json 에 view_attendance 값이 없음");
                    SetState(UI_STATE.READY_TOUCH);
                }
                break;
            case UI_STATE.READY_TOUCH:
                // Entering idle marks the device as already played, loads the sample offline
                // values and advances the five-star counter.
                Net_ST.I.SAVETEXT("IS_FIRST_PLAY", "false");
                Sample_OffLine_GET();
                Show_FiveStar();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// While a network-dependent step is active (CHECK_NOTICE through CHECK_ATTENDANCE) and the
    /// connection is down, the sequence jumps straight to READY_TOUCH.
    /// </summary>
    void Check_Online()
    {
        if (m_UI_SATATE > UI_STATE.CHECK_POLICY && m_UI_SATATE < UI_STATE.READY_TOUCH)
        {
            if (!Net_ST.I.IsConnect())
            {
                if (Debug.isDebugBuild) STM.I.ShowToast("[오프라인 감지] READY_TOUCH 상태로 변환", string.Empty);
                SetState(UI_STATE.READY_TOUCH);
            }
        }
    }
    /// <summary>
    /// Connection state seen in the previous frame, used to spot the moment the connection comes
    /// back.
    /// </summary>
    bool m_lastConnectState;
    void Update()
    {
        var _nowConnect = Net_ST.I.IsConnect();
        // When the connection returns during idle, the money panel data is requested again. This
        // happens once per reconnect, not every frame.
        if (_nowConnect == true && m_lastConnectState == false)
        {
            if (m_UI_SATATE == UI_STATE.READY_TOUCH)
            {
                Net_ST.I.Call_InvenMoney(null);
            }
        }
        m_lastConnectState = _nowConnect;




        // Builds an English ordinal suffix only when the rank changes. For example, 21 gives 21%10
        // == 1, so "21st", and 112 gives 112%100 == 12, so "112th".
        if (m_rank != STD.I.PLAYING_RANK)
        {
            string extend = "th";
            m_rank = STD.I.PLAYING_RANK;
            if (m_rank % 10 == 1) extend = "st";
            if (m_rank % 10 == 2) extend = "nd";
            if (m_rank % 10 == 3) extend = "rd";
            // 11, 12 and 13 (and 111, 112, 113 and so on) override the suffix from the last digit,
            // giving "11th" rather than "11st".
            if (m_rank % 100 == 11 || m_rank % 100 == 12 || m_rank % 100 == 13) extend = "th";
            m_rank_now.text = m_rank + extend;
        }

        // While any popup is open, the state machine and the back button check wait. Nothing
        // further down in this method runs.
        if (m_PopupParent.transform.childCount != 0)
        {
            return;
        }
        // Runs the offline check every frame, so a connection lost during a waiting step still
        // ends the sequence.
        Check_Online();
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                SetState(UI_STATE.CHECK_POLICY);
                break;
            case UI_STATE.CHECK_POLICY:
                Show_Policy();
                break;
            case UI_STATE.CHECK_NOTICE:
                Show_BigBanner();
                break;
            case UI_STATE.CHECK_LOGIN_SOCIAL:
                break;
            case UI_STATE.CHECK_JOIN:
                break;
            case UI_STATE.CHECK_LOGIN:
                break;
            case UI_STATE.CHECK_SOCIAL:
                break;
            case UI_STATE.CHECK_OTHRTGAME:
                Show_Othergame();
                break;
            case UI_STATE.CHECK_ATTENDANCE:
                Show_Attendence();
                break;
            case UI_STATE.READY_TOUCH:
                break;
            default:
                break;
        }


        // The back key asks whether to quit only in idle and only when no popup is open. In debug
        // builds the open popups are listed first.
        if (m_UI_SATATE == UI_STATE.READY_TOUCH)
        {
            if (STM.I.Is_PRESS_BACK(this))
            {
                if (Debug.isDebugBuild)
                {
                    for (int i = 0; i < m_PopupParent.transform.childCount; i++)
                    {
                        STM.I.ShowToast(i + " : " + m_PopupParent.transform.GetChild(i).name);
                    }
                }
                if (m_PopupParent.transform.childCount == 0)
                {
                    STM.I.PopupExit(this, m_PopupParent.transform, "게임 종료", "게임을 종료 하시겠습니까?", "CallBack", "ok_게임종료", "CallBack", "ok_게임종료취소");
                }
            }
        }
        {
            //닉네임
            if (STD.I.m_myNick != m_nickname.text)
            {
                m_nickname.enabled = false;
                m_nickname.text = STD.I.m_myNick;
                m_nickname.enabled = true;
            }
        }

        {
            //우편함
            if (STD.I.m_myNewMail != m_MailCount.text)
            {
                // The mail badge's parent is hidden when the count is exactly "0". The label
                // updates only when the stored count has changed.
                m_MailCount.transform.parent.gameObject.SetActive(STD.I.m_myNewMail != "0");
                m_MailCount.text = STD.I.m_myNewMail;
            }

        }
    }
    #endregion

    #region UI_STATE

    /// <summary>
    /// Social login step. It uses the social account saved on the device, or if none is saved it
    /// gets one from Google on Android or Game Center on iOS. It then logs in with it and goes to
    /// CHECK_OTHRTGAME. A device with no social account falls back to the guest login step.
    /// </summary>
    IEnumerator Check_Login_Social()
    {
        string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
        string _s_id = Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
        // With no saved social type, a saved guest uid wins, and the guest login step is used
        // before any platform sign-in is tried.
        if (string.IsNullOrEmpty(_s_type))
        {
            {
                var userId = Net_ST.I.LOADTEXT("LOGIN_UID", string.Empty);
                if (!string.IsNullOrEmpty(userId))
                {
                    Debug.LogWarning("Check_Login_Social 진행중에 소셜이 빈값이라 조인하려했지만 게스트계정이발견되어 로그인으로 이동");
                    SetState(UI_STATE.CHECK_LOGIN);
                    yield break;
                }

                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        // Sign-in is tried at most once here. Its result only goes to the log, and
                        // the IsAuth check below decides what happens next.
                        if (!G.Platform.IsAuth(ServiceType.Google))
                        {
                            yield return StartCoroutine(ProcessStartAuth(ServiceType.Google, result =>
                            {
                                Debug.Log("구글 로그인:" + result.IsSuccess);
                            }));
                        }
                        if (G.Platform.IsAuth(ServiceType.Google))
                        {
                            SocialInfo _info = new SocialInfo();
                            yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, _info));
                            // The platform id is stored only when it differs from the saved one
                            // and both type and id are non-empty.
                            if (_s_id != _info.Id)
                            {
                                _s_type = "google";
                                _s_id = _info.Id;
                                if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
                                {
                                    Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                                    Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                                }
                            }
                        }
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        if (!G.Platform.IsAuth(ServiceType.GameCenter))
                        {
                            yield return StartCoroutine(ProcessStartAuth(ServiceType.GameCenter, result =>
                            {
                                Debug.Log("게임센터 로그인:" + result.IsSuccess);
                            }));
                        }
                        if (G.Platform.IsAuth(ServiceType.GameCenter))
                        {
                            SocialInfo _info = new SocialInfo();
                            yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, _info));
                            if (_s_id != _info.Id)
                            {
                                _s_type = "gamecenter";
                                _s_id = _info.Id;
                                if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
                                {
                                    Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                                    Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                                }
                            }
                        }
                        break;
                }
            }
        }

        // Still no social type, for example on other platforms or after a failed sign-in, so the
        // guest login step is used.
        if (string.IsNullOrEmpty(_s_type))
        {
            SetState(UI_STATE.CHECK_LOGIN);
            yield break;
        }
        // Build type string sent with the social login. Platforms other than Android and iOS
        // report "pc_web".
        var _apkType = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                _apkType = "android_free";
                break;
            case RuntimePlatform.IPhonePlayer:
                _apkType = "ios_free";
                break;
            default:
                _apkType = "pc_web";
                break;
        }
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();
        Net_ST.I.Call_SocialLogin(_sender, _s_type, _s_id, string.Empty, _apkType);
        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != MSG_TYPE.NONE)
        {
            // The server does not know this social id, so the saved social data is cleared and
            // guest login is tried instead.
            if (_result.m_netType == MSG_TYPE.SERVER_MSG_NOT_FOUND_ID)
            {
                if (Debug.isDebugBuild) STM.I.ShowToast("네트워크 에러 Check_Login  - 소셜정보가 있지만 서버에는 없으므로 소셜정보를지운다");
                Net_ST.I.SAVETEXT("SOCIAL_TYPE", string.Empty);
                Net_ST.I.SAVETEXT("SOCIAL_ID", string.Empty);
                // Check_Login is started directly rather than through SetState, so m_UI_SATATE
                // stays CHECK_LOGIN_SOCIAL until that coroutine moves it on.
                StartCoroutine(Check_Login());
                yield break;
            }
            Debug.LogError("네트워크 에러 Check_Login_2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
            // Any other login error shows the default error handling, then a notice whose OK
            // returns to the logo scene.
            STM.I.PopupOk(this, m_PopupParent.transform, "소셜 로그인 실패", "게임을 재시작 합니다.", "CallBack", "ok_로고로이동");
            yield break;
        }
        else
        {
            Debug.Log("로그인 - " + _result.m_msg_receive.GetText());
            // The reply is read by position: four tokens are skipped before the nickname and six
            // more before the new mail count. A change in the reply layout would shift both
            // values.
            _result.m_msg_receive.Skip(4);
            STD.I.m_myNick = _result.m_msg_receive.NextToken();
            _result.m_msg_receive.Skip(6);
            STD.I.m_myNewMail = _result.m_msg_receive.NextToken();
            SetState(UI_STATE.CHECK_OTHRTGAME);
        }
        yield break;
    }
    /// <summary>
    /// Guest login step. On failure it moves to the join step. On success it loads offline data
    /// with no keys and then moves to CHECK_SOCIAL.
    /// </summary>
    IEnumerator Check_Login()
    {
        bool _skip = false;
        yield return StartCoroutine(Net_ST.I.QUICK_LOGIN(
            delegate (Net_Result result)
            {
                if (!result.IsSuccess)
                {
                    SetState(UI_STATE.CHECK_JOIN);
                    _skip = true;
                    return;
                }
            }));

        // _skip is read after the login coroutine has finished, so a failure reported through the
        // delegate stops the offline load from starting.
        if (_skip) yield break;
        StartCoroutine(Net_ST.I.OFF_Load(null, delegate ()
        {
            SetState(UI_STATE.CHECK_SOCIAL);
        }, false));
        yield break;
    }
    /// <summary>
    /// After a guest login, signs in to the platform account and links it to this account when its
    /// id differs from the saved one. It then goes to CHECK_OTHRTGAME, except when the account has
    /// to be switched.
    /// </summary>
    IEnumerator Check_Social()
    {
        string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
        string _s_id = Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
        SocialInfo _info = new SocialInfo();
        bool _is_LinkNow = false;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                if (!G.Platform.IsAuth(ServiceType.Google))
                {
                    yield return StartCoroutine(ProcessStartAuth(ServiceType.Google, result =>
                    {
                        Debug.Log("구글 로그인:" + result.IsSuccess);
                    }));
                }
                if (G.Platform.IsAuth(ServiceType.Google))
                {
                    yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, _info));
                    // An empty saved id makes any platform id count as new, so a first-time
                    // sign-in always tries a link.
                    if ((_s_id != _info.Id))
                    {
                        _is_LinkNow = true;
                        _s_type = "google";
                        _s_id = _info.Id;
                    }
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                if (!G.Platform.IsAuth(ServiceType.GameCenter))
                {
                    yield return StartCoroutine(ProcessStartAuth(ServiceType.GameCenter, result =>
                    {
                        Debug.Log("구글 로그인:" + result.IsSuccess);
                    }));
                }
                if (G.Platform.IsAuth(ServiceType.GameCenter))
                {
                    yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, _info));
                    if ((_s_id != _info.Id))
                    {
                        _is_LinkNow = true;
                        _s_type = "gamecenter";
                        _s_id = _info.Id;
                    }
                }
                break;
        }

        if (_is_LinkNow)
        {
            Net_ST.QueueObj _result = new Net_ST.QueueObj();
            ScriptNet _sender = new ScriptNet();
            Net_ST.I.Call_SocialLink(_sender, _s_type, _s_id, false);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
            if (_result.IsError != MSG_TYPE.NONE)
            {
                // The platform account is already linked to another account. Logging out lets this
                // device switch over to that account.
                if (_result.m_netType == MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL)
                {
                    Net_ST.I.Call_Logout(_sender);
                    yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
                    if (_result.IsError == MSG_TYPE.NONE)
                    {
                        // After a successful logout, the local account is reset and the new social
                        // data is saved. The popup's "ok_소셜로그인시도" token then restarts the social
                        // login step, and this coroutine ends without moving to CHECK_OTHRTGAME.
                        Net_ST.I.ACCOUNT_Init();
                        Net_ST.I.Call_Logout(this);
                        if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
                        {
                            Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                            Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                        }
                        STM.I.PopupOk(this,
                            m_PopupParent.transform,
                            "데이터 동기화",
                            ("[" + _s_type + "]\r\n" + _info.Name),
                            "CallBack", "ok_소셜로그인시도");
                        yield break;
                    }
                }
                else
                {
                    // Other link errors get the default error handling, and the sequence still
                    // moves on to CHECK_OTHRTGAME.
                    Debug.LogError("네트워크 에러 Check_Social: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                    STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
                }
            }
            else
            {
                // A link reply is accepted only when its first token is "ok". Otherwise the saved
                // social data is left as it was.
                string _msg = _result.m_msg_receive.NextToken();
                if (_msg == "ok")
                {
                    if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
                    {
                        Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                        Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                    }
                }
                else
                {
                    Debug.Log("소셜 연결 실패:" + _msg);
                }
            }
        }
        // Reached after a successful link, no link needed, a failed link, or a failed logout.
        SetState(UI_STATE.CHECK_OTHRTGAME);
        yield break;
    }
    /// <summary>
    /// Waits for the platform sign-in to finish, then passes the filled AuthResult to the optional
    /// callback.
    /// </summary>
    IEnumerator ProcessStartAuth(ServiceType serviceType, System.Action<AuthResult> completeAction = null)
    {
        AuthResult authResult = new AuthResult();

        yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));

        if (completeAction != null)
        {
            completeAction(authResult);
        }
    }
    /// <summary>
    /// Reads the nickname from the server, then asks whether to change it. "Yes" leads to the
    /// nickname input and then to Call_NickChange. Offline it does nothing.
    /// </summary>
    IEnumerator Call_NickFind()
    {
        if (!Net_ST.I.IsConnect()) yield break;
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();
        Net_ST.I.Call_PrivateValGet(_sender, "nick");
        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != MSG_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
            yield break;
        }
        string _nick = _result.m_msg_receive.NextToken();

        STM.I.PopupYesNo(this, m_PopupParent.transform, "개인변수[닉] 작업 요령", "현재 닉네임 : [" + _nick + "]?\n닉네임을 변경할까요?", "CallBack", "ok_닉네임변경_입력");
    }
    /// <summary>
    /// Sets the nickname on the server. Only after the server accepts it are the local copy and the
    /// offline store updated. On an error the local nickname stays as it was.
    /// </summary>
    IEnumerator Call_NickChange(string _nick)
    {
        Debug.Log("변경할 닉네임 : " + _nick);
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();
        Net_ST.I.Call_PrivateValSet(_sender, "nick", _nick);
        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != MSG_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
            yield break;
        }

        STD.I.m_myNick = _nick;
        Debug.Log("변경한 닉네임 : " + _nick);
        STM.I.PopupOk(this, m_PopupParent.transform, "닉네임 변경 완료", "[" + _nick + "]");
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("nick", STD.I.m_myNick);
        // Stores the new nickname in the offline data and logs the saved keys so the write can be
        // checked.
        StartCoroutine(Net_ST.I.OFF_Load(_data, delegate ()
        {
            string _log = "[닉네임이 제대로 저장되었나, 확인해보세요]";
            foreach (string _key in _data.Keys)
            {
                _log += ("  [" + _key + ":" + _data[_key] + "]");
            }
            Debug.LogWarning(_log);
        }, false));
    }
    #endregion

    #region 공지사항
    /// <summary>
    /// Policy step. Only with a Korean system language, and before the policy has been accepted, is
    /// the policy popup shown. Otherwise the step is skipped. While SHOWING, nothing happens until
    /// the popup's callback sets OPENED.
    /// </summary>
    public void Show_Policy()
    {
        switch (STD.I.m_isView_MainPolicy)
        {
            case VIEW_STATE.NONE:
                {
                    // MAINMENU_POLICY becomes true on acceptance, so later runs skip the popup
                    // even though m_isView_MainPolicy is reset in Start.
                    if (Application.systemLanguage == SystemLanguage.Korean && STD.I.MAINMENU_POLICY == false)
                    {
                        //한국어이고, 팝업을안띄웠다면
                        Make_Popup(m_PopupPolicy).GetComponent<ScriptPopupPolicy>().Init_Callback(this, "CallBack", "ok_약관동의", "ok_약관거부");
                        STD.I.m_isView_MainPolicy = VIEW_STATE.SHOWING;
                    }
                    else
                    {
                        //아니면 패스
                        SetState(UI_STATE.CHECK_NOTICE);
                    }
                }
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.CHECK_NOTICE);
                break;
            default:
                break;
        }
    }
    #endregion
    #region 전면팝업

    /// <summary>
    /// Notice step. It opens the big banner once, then moves to the social login step when the
    /// banner's close callback has set OPENED.
    /// </summary>
    public void Show_BigBanner()
    {
        switch (STD.I.m_isView_MainNotice)
        {
            case VIEW_STATE.NONE:
                {
                    Make_Popup(m_PopupBigBanner).GetComponent<ScriptPopupBannerBig>().Init_Callback(this, "CallBack", "ok_전면팝업종료");
                    STD.I.m_isView_MainNotice = VIEW_STATE.SHOWING;
                }
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Shows the tutorial the first time only. When it has already been viewed, its end callback
    /// runs at once and opens the eyecatch.
    /// </summary>
    public void Show_Tutorial()
    {
        if (Net_ST.I.LOADTEXT("TUTORIAL_VIEW", "false") == "true")
        {
            CallBack("ok_튜토리얼종료");
            return;
        }
        GameObject _win = Make_Popup(m_PopupTutorial, false);
        // If another popup is open, nothing is shown and the viewed flag stays unset, so the
        // tutorial can still appear on a later call.
        if (_win == null) return;
        _win.GetComponent<ScriptPopupTutorial>().Init_Callback(this, "CallBack", "ok_튜토리얼종료");

        Net_ST.I.SAVETEXT("TUTORIAL_VIEW", "true");
    }

    #region 별점
    /// <summary>
    /// Counts visits to idle in "FIVE_STAR_VIEW". Starting from "0", the fifth visit stores 5 and
    /// opens the rating popup, and the sixth stores 6, which is reset to "0". The value "end" stops
    /// counting for good.
    /// </summary>
    public void Show_FiveStar()
    {
        string _val = Net_ST.I.LOADTEXT("FIVE_STAR_VIEW", "0");
        switch (_val)
        {
            case "end":
                CallBack("ok_별점평가종료");
                return;
        }

        int resultInt = 0;
        // The counter is saved after incrementing, so the first call turns "0" into "1".
        if (int.TryParse(_val, out resultInt))
        {
            Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", (++resultInt) + "");
            if (resultInt == 5)
            {
                Make_Popup(m_PopupFiveStar, false).GetComponent<ScriptPopupFiveStar>().Init_Callback(this, "CallBack", "ok_별점평가종료");
                return;
            }
            // Values above 5 start the cycle again, so the popup returns every fifth visit.
            if (resultInt > 5)
            {
                Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "0");
            }
        }
        else
        {
            // A stored value that is neither "end" nor a number ends the rating prompts.
            Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");//파싱실패시 별점 끝
        }
        CallBack("ok_별점평가종료");
    }
    #endregion
    #region 내부광고
    /// <summary>
    /// Other-games step. It shows the recommendation popup once, then moves to attendance when its
    /// close callback has set OPENED.
    /// </summary>
    public void Show_Othergame()
    {
        switch (STD.I.m_isView_MainOthergame)
        {
            case VIEW_STATE.NONE:
                {
                    Show_Othergame_Must();
                    STD.I.m_isView_MainOthergame = VIEW_STATE.SHOWING;
                }
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.CHECK_ATTENDANCE);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Both buttons of this popup return the same token, so closing it in any way counts as viewed.
    /// </summary>
    public void Show_Othergame_Must()
    {
        STM.I.PopupExit(this, m_PopupParent.transform, "추천 게임", "---", "CallBack", "ok_추천게임창닫음", "CallBack", "ok_추천게임창닫음", ScriptPopupExit.POPUP_TYPE.OTHERS);
    }
    #endregion

    #region 출석보상
    /// <summary>
    /// Attendance step. The popup is skipped when today's date is already saved. Otherwise the
    /// popup is shown, and its close callback saves the date and sets OPENED, which leads on to
    /// idle.
    /// </summary>
    public void Show_Attendence()
    {
        switch (STD.I.m_isView_MainAttendance)
        {
            case VIEW_STATE.NONE:
                {
                    // Compares the saved string with today's date turned to a string the same way,
                    // so both must use the same format for the skip to happen.
                    if (Net_ST.I.LOADTEXT("ATTENDANCE_DATE", string.Empty) == DateTime.Now.Date.ToString())
                    {
                        STD.I.m_isView_MainAttendance = VIEW_STATE.OPENED;
                    }
                    else
                    {
                        Make_Popup(m_PopupAttendance, false).GetComponent<ScriptPopupAttendance>().Init_Callback(this, "CallBack", "ok_출석보상팝업종료");
                        STD.I.m_isView_MainAttendance = VIEW_STATE.SHOWING;
                    }
                }
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.READY_TOUCH);
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Menu buttons such as this one do nothing until the startup sequence has reached idle.
    /// </summary>
    public void Show_Mail()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;
        Make_Popup(m_PopupMail);
    }

    public void Show_Inven()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        Make_Popup(m_PopupInven);
    }

    public void Show_Coupon()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;
        Make_Popup(m_PopupCoupon);
    }

    /// <summary>
    /// The shop also needs a live connection. It returns when Make_Popup refuses because another
    /// popup is open.
    /// </summary>
    public void Show_Shop()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH || !Net_ST.I.IsConnect()) return;
        GameObject _win = Make_Popup(m_PopupShop);
        if (_win == null) return;
        // Gives the shop the gem display so it can update it.
        _win.GetComponent<ScriptPopupShopLite>().Link_Label(m_Gem);
    }

    public void Show_Option()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        Make_Popup(m_PopupOption);
    }

    /// <summary>
    /// Opens the device share sheet with translated text and the share link.
    /// </summary>
    public void Show_Message()
    {
        Debug.Log("메세지보내기 팝업");
        Device.ShareText(STM.I.Trans("스켈레톤 프로젝트"), STM.I.Trans("일거리가 점점 줄어든다!\r\n게임개발만 집중한다!\r\n행복해진다!!  \r\n " + G.BuildSettings.ShareLink));
    }




    /// <summary>
    /// Opens the gacha popup only in idle, with the reward box present and on animation 40009.
    /// </summary>
    public void Show_Gacha_Per()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;
        if (m_RewardBox_Per == null || m_RewardBox_Per.GetAnimationID() != 40009)
        {
            return;
        }

        GameObject _win = Make_Popup(m_PopupGacha);
        if (_win == null) return;
        _win.GetComponent<ScriptPopupGacha>().Init("동영상 뽑기 (바꿔줄것)", "normal");
    }

    /// <summary>
    /// Time reward box: shows a rewarded video, and on success spends a heart2 and grants gems. A
    /// loading popup covers the wait and is destroyed in every path.
    /// </summary>
    public void Show_Gacha_Time()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;
        if (m_RewardBox_Time == null || m_RewardBox_Time.GetAnimationID() != 40009)
        {
            return;
        }

        GameObject _loading = STM.I.PopupLoading(transform);
        // In the Windows editor the ad is skipped and the reward is granted directly.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            StartCoroutine(Dec_Heart2_AD());
            Destroy(_loading);
        }
        else
        {
            Debug.Log("OnRewardVideoAdButtonClicked");

            // The ad result popup is shown whether or not the ad succeeded, and the reward runs
            // only on success.
            StartCoroutine(G.Ads.RewardAd.ProcessShow((result) =>
            {
                STM.I.PopupOk(this, m_PopupParent.transform, "광고 보상", result.GetAdResultMessage(50), "CallBack", "ok_패키지실패");

                if (result.IsSuccess)
                {
                    StartCoroutine(Dec_Heart2_AD());
                }

                Destroy(_loading);
            }, "동영상 광고 - 무료상자 Time"));
        }
    }

    /// <summary>
    /// Subtracts one "heart2" on the server. Only if that succeeds are 50 gems added and the money
    /// data refreshed.
    /// </summary>
    IEnumerator Dec_Heart2_AD()
    {
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();
        // Clears coroutines tied to this component with Net_ST before sending the request.
        Net_ST.I.Clear_Coroutine(this);
        Net_ST.I.Call_PrivateValAdd(_sender, "heart2", -1);
        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != MSG_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Dec_Heart2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            STM.I.Default_Event(this, transform, _result.m_netType, _result.m_msg_receive);
            yield break;
        }
        Net_ST.I.Call_PrivateValAdd(this, "gem", 50);
        Net_ST.I.Call_InvenMoney(this);
    }
    /// <summary>
    /// Ranking needs idle, a connection and a nickname. Without a nickname, the nickname input
    /// opens instead.
    /// </summary>
    public void Show_Ranking()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH || !Net_ST.I.IsConnect()) return;
        if (string.IsNullOrEmpty(STD.I.m_myNick))
        {
            CallBack("ok_닉네임변경_입력");
            return;
        }
        GameObject _win = Make_Popup(m_PopupRanking);
        if (_win == null) return;
        _win.GetComponent<ScriptPopupRanking>().Init("주간 랭킹", "score_week");
    }

    /// <summary>
    /// Opens the social popup, signing in to the platform first if needed. A failed sign-in shows a
    /// Game Center message or a general one, depending on the result.
    /// </summary>
    public void Show_Social()
    {
        Debug.Log("소셜 팝업창 호출");
        GameObject _loading = STM.I.PopupLoading(transform);
        if (G.Platform.IsAuth(G.Platform.GameType))
        {
            Make_Popup(m_PopupSocial);
            Destroy(_loading);
        }
        else
        {
            StartCoroutine(ProcessStartAuth(G.Platform.GameType, result =>
            {
                Debug.Log(G.Platform.GameType.ToString() + " 로그인:" + result.IsSuccess);
                Destroy(_loading);
                if (result.IsSuccess)
                {
                    Make_Popup(m_PopupSocial);
                }
                else if (result.IsGameCenterFail)
                {
                    STM.I.PopupOk(this, m_PopupParent.transform, "연결 실패", "Game Center 로그인을 해주세요.");
                }
                else
                {
                    STM.I.PopupOk(this, m_PopupParent.transform, "연결 실패", "소셜 연동에 실패했습니다.");
                }
            }));
        }
    }

    /// <summary>
    /// Same quit prompt as the back key, shown only when no popup is open.
    /// </summary>
    public void Show_Back()
    {
        if (m_PopupParent.transform.childCount == 0)
        {
            STM.I.PopupExit(this, m_PopupParent.transform, "게임 종료", "게임을 종료 하시겠습니까?", "CallBack", "ok_게임종료", "CallBack", "ok_게임종료취소");
        }
    }
    public void Show_Test()
    {
        SceneManager.LoadScene("MainTestScene");
    }
    /// <summary>
    /// Loads nick, gem and gold from offline storage, using the given defaults. It then copies nick
    /// and gem into the shared state, seeds gold when gem is 0, and asks for a nickname when none
    /// is stored.
    /// </summary>
    public void Sample_OffLine_GET()
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("nick", string.Empty);
        _data.Add("gem", "0");
        _data.Add("gold", "0");
        StartCoroutine(Net_ST.I.OFF_Load(_data, delegate ()
        {
            STD.I.m_myNick = _data["nick"];
            Net_ST.I.INVEN_GEM = int.Parse(_data["gem"]);
            string _log = "[GET]";
            foreach (string _key in _data.Keys)
            {
                _log += ("  [" + _key + ":" + _data[_key] + "]");
            }
            Debug.LogWarning(_log);
            // A gem value of 0, which is also the default when no data exists, triggers the sample
            // save of 100 gold.
            if (int.Parse(_data["gem"]) == 0)
            {
                Sample_OffLine_SET();
            }

            // An empty nickname starts the server lookup, which leads to the nickname change
            // prompt.
            if (string.IsNullOrEmpty(STD.I.m_myNick))
            {
                StartCoroutine(Call_NickFind());
            }
        }, false));
    }
    /// <summary>
    /// Writes a fixed gold value of 100 to offline storage and logs the written keys.
    /// </summary>
    public void Sample_OffLine_SET()
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("gold", "100");
        StartCoroutine(Net_ST.I.OFF_Save(_data, delegate ()
        {
            string _log = "[SET]";
            foreach (string _key in _data.Keys)
            {
                _log += ("  [" + _key + ":" + _data[_key] + "]");
            }
            Debug.LogWarning(_log);
        }, false));
    }

    /// <summary>
    /// Clears the stored banner off-time value.
    /// </summary>
    public void Show_BigBanner_reset()
    {
        Net_ST.I.SAVETEXT("BIG_BANNER_OFFTIME", string.Empty);
    }
    /// <summary>
    /// 새창: 회원탈퇴 확인 물어보기
    /// </summary>
    public void Show_LeaveAccount()
    {
        STM.I.PopupYesNo(this, m_PopupParent.transform,
            "안내", "계정 탈퇴를 진행하시겠습니까?\n탈퇴를 결정하신 이후 철회는 불가능합니다.",
            "CallBack", "ok_탈퇴한다");
    }
    /// <summary>
    /// 새창: 신고 및 건의 메세지 입력창 보이기
    /// </summary>
    public void Show_SandMail()
    {
        STM.I.PopupText(this, m_PopupParent.transform, "CallBack", "ok_건의한다",
            "신고및 건의", "이런점이 불만 입니다.", "신고및 건의사항을 적어주세요", true);
    }

    /// <summary>
    /// Called from Start and from the media button. The first call picks Facebook or YouTube at
    /// random without opening anything. Each later click opens the shown link and switches the icon
    /// to the other one.
    /// </summary>
    public void Click_Media()
    {
        switch (m_MEDIA)
        {
            case TYPE_MEDIA.NONE:
                // Random.Range with ints excludes the upper bound, so this yields 0 or 1, giving
                // even odds.
                m_MEDIA = UnityEngine.Random.Range(0, 2) == 0 ? TYPE_MEDIA.FACEBOOK : TYPE_MEDIA.YOUTUBE;
                break;
            case TYPE_MEDIA.FACEBOOK:
                Application.OpenURL(G.BuildSettings.LinkUrl_Media_FACEBOOK);
                m_MEDIA = TYPE_MEDIA.YOUTUBE;
                break;
            case TYPE_MEDIA.YOUTUBE:
                Application.OpenURL(G.BuildSettings.LinkUrl_Media_YOUTUBE);
                m_MEDIA = TYPE_MEDIA.FACEBOOK;
                break;
        }
        m_Media_FB.SetActive(m_MEDIA == TYPE_MEDIA.FACEBOOK);
        m_Media_YT.SetActive(m_MEDIA == TYPE_MEDIA.YOUTUBE);
    }
    #region 작업용 팝업 생성 & 삭제기능

    /// <summary>
    /// Instantiates a popup under m_PopupParent and returns it. Unless _isMust is true, it returns
    /// null when a popup is already open, so callers must handle null.
    /// </summary>
    GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
    {
        if (!_isMust)
        {
            if (m_PopupParent.transform.childCount != 0)
            {
                //팝업창이 생성중이면 만들지 않는다.
                if (Debug.isDebugBuild)
                    for (int i = 0; i < m_PopupParent.transform.childCount; i++)
                    {
                        STM.I.ShowToast(i + " : " + m_PopupParent.transform.GetChild(i).name);
                    }
                return null;
            }
        }
        //팝업창이 생성되지 않았을때만 만든다.
        GameObject _win = Instantiate(_Prefab);
        _win.SetActive(true);
        // Parenting under m_PopupParent is what makes the popup count toward the child-count
        // checks in Update and Make_Popup.
        _win.transform.parent = m_PopupParent.transform;
        // Copies the parent's local scale onto the popup rather than keeping the prefab's scale.
        _win.transform.localScale = m_PopupParent.transform.localScale;
        return _win;
    }
    #endregion

    /// <summary>
    /// 씬종료시 해야할 일들
    /// 1. 리소스 메니져 해제
    /// </summary>
    void OnDestroy()
    {
        // Clears resources held by AF_STM when this scene object is destroyed.
        AF_STM.I.Resource_Clear();
    }
}
