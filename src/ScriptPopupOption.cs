/*
 * Runs the options popup: sound, effect and notification toggles, drag sensitivity, the language
 * and tutorial sub-popups, a prefilled support e-mail, and linking the account to a Facebook
 * login. The toggle buttons flip flags held by STD.I, and ResetState redraws every On/Off child
 * from those flags. Social linking is a chain of coroutines. Check_Social may run
 * ProcessStartAuth, then fetches the social id, asks the server to link it, and reports results
 * through CallBack, which shows popups or logs out and reloads a scene. Update uses the same
 * CREATED to READY_TOUCH gate as the other popups and treats the back key as Close.
 */
using Ex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScriptPopupOption : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	}

	public ScriptPopupOption.UI_STATE m_UI_SATATE;

	public UILabel m_Label_title;

	public GameObject m_sprite_shadow;

	public GameObject m_group_BGM;

	public GameObject m_group_SFX;

	public GameObject m_group_NOTI;

	public GameObject m_PopupTutorial;

	public GameObject m_PopupLanguage;

	public UILabel versionNo;

	public UISlider sensitivity;

	/// <summary>
	/// Recipient of the mailto link that Button_Support builds.
	/// </summary>
	public string m_support_mail = "cs@support.example";

	/// <summary>
	/// Takes the value from a TestSlider on the slider's parent rather than from the UISlider
	/// itself.
	/// </summary>
	public void OnSensitivityChange()
	{
		Singleton<DataManager>.Instance.DragSensitivity = sensitivity.transform.parent.GetComponent<TestSlider>().GetValue();
	}

	/// <summary>
	/// Converts the stored sensitivity to a slider value by subtracting 100 and dividing by 100;
	/// for example, 150 gives 0.5 and 100 gives 0.
	/// </summary>
	public void LoadSensitivity()
	{
		sensitivity.value = (Singleton<DataManager>.Instance.DragSensitivity - 100f) / 100f;
	}

	private void Start()
	{
		this.m_UI_SATATE = ScriptPopupOption.UI_STATE.CREATED;
		// Sensitivity and toggle visuals load before the first frame, so the popup opens showing
		// the stored values.
		LoadSensitivity();
		this.ResetState();
	}

	private void Update()
	{
		switch (this.m_UI_SATATE)
		{
		case ScriptPopupOption.UI_STATE.CREATED:
			if (!this.m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
			{
				this.m_UI_SATATE = ScriptPopupOption.UI_STATE.READY_TOUCH;
			}
			break;
		case ScriptPopupOption.UI_STATE.READY_TOUCH:
			break;
		}
		// The version label is rebuilt every frame. Every non-iPhone platform, the editor
		// included, shows the Google build number; a value of 42 gives the label Ver.1(sv.42).
		int _version = 0;
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			_version = G.BuildSettings.ApkVersion_GOOGLE;
		}
		else
		{
			_version = G.BuildSettings.ApkVersion_APPLE;
		}
		if (versionNo != null)
		{
			versionNo.text = "Ver.1(sv." + _version.ToString() + ")";
		}
		if (this.m_UI_SATATE == ScriptPopupOption.UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
		{
			this.Close();
		}
	}

	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
	}

	public void CallBack(string _type)
	{
		Debug.Log("CallBack: " + _type);
		// The callback string is separated by '|'. The first token picks the case, and the
		// re-login case reads two more tokens, so it needs at least three fields or the Split
		// indexing throws.
		switch (_type.Split('|')[0])
		{
		case "ok_소셜_연동실패":
			STM.I.PopupOk(this, base.transform, "연결 실패", "소셜 연동에 실패했습니다.", null, null);
			break;
		case "ok_소셜_연동실패_GameCenter":
			STM.I.PopupOk(this, base.transform, "연결 실패", "Game Center 로그인을 해주세요.", null, null);
			break;
		case "ok_소셜로_재그인":
		{
			// The account is reset and logged out before the social type and id are saved and
			// CiScene is loaded; if either value is empty, nothing is saved.
			Net_ST.I.ACCOUNT_Init();
			Net_ST.I.Call_Logout(this);
			string _s_type = _type.Split('|')[1];
			string _s_id = _type.Split('|')[2];
			if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
			{
				Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
				Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
			}
			SceneManager.LoadScene("CiScene");
			break;
		}
		}
	}

	public void Button_BGM()
	{
		// Each toggle flips its stored flag and then redraws all three groups.
		STD.I.OPTION_BGM = !STD.I.OPTION_BGM;
		this.ResetState();
	}

	public void Button_FX()
	{
		STD.I.OPTION_FX = !STD.I.OPTION_FX;
		this.ResetState();
	}

	public void Button_NOTI()
	{
		STD.I.OPTION_NOTI = !STD.I.OPTION_NOTI;
		this.ResetState();
	}

	public void Button_Language()
	{
		this.Make_Popup(this.m_PopupLanguage);
	}

	public void Button_Support()
	{
		string _subject = string.Empty;
		string _body = string.Empty;
		// When no LOGIN_UID is saved, the id falls back to 'type - id' from the stored social
		// login; with neither saved, the id reads ' - '.
		string _user_id = Net_ST.I.LOADTEXT("LOGIN_UID", string.Empty);
		if (string.IsNullOrEmpty(_user_id))
		{
			_user_id = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty) + " - " + Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
		}
		// Korean system language gets a Korean template and every other language gets English;
		// only Android adds the payment receipt line.
		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			_subject = this.EscapeURL("버그 리포트 / 기타 문의사항");
			_body = this.EscapeURL("________\n\n유저 ID : " + _user_id + "\n\n유저 정보: 유저 닉네임 / 이용 국가\n\nDevice Model : " + SystemInfo.deviceModel
				+ "\n\nDevice OS : " + SystemInfo.operatingSystem + "\n\n"
				+ ((Application.platform != RuntimePlatform.Android) ? string.Empty : "결제 문제: 구글 결제 영수증 번호를 적어주세요.\n\n")
				+ "요청 사항: \n\n________");
		}
		else
		{
			_subject = this.EscapeURL("Bug report / Other inquiry");
			_body = this.EscapeURL("________\n\n※ Contents in only English writing\n\nUser ID : " + _user_id + "\n\nUser info: Nickname  / country \n\nDevice Model : " + SystemInfo.deviceModel
				+ "\n\nDevice OS : " + SystemInfo.operatingSystem + "\n\n"
				+ ((Application.platform != RuntimePlatform.Android) ? string.Empty : "Payment issue: Attach a google wallet receipt number.\n\n")
				+ "Requests : \n\n________");
		}
		// Subject and body are escaped separately, while the address and the separators are added
		// unescaped.
		Application.OpenURL("mailto:" + this.m_support_mail + "?subject=" + _subject + "&body=" + _body);
	}

	public void Button_Tutorial()
	{
		this.Make_Popup(this.m_PopupTutorial);
	}

	public void Button_Social()
	{
		base.StartCoroutine(this.Check_Social());
	}

	private IEnumerator Check_Social()
	{
		string _s_type = "facebook";
		string _s_id = string.Empty;
		// Authentication is attempted only in the Windows editor, on Android and on iPhone; on
		// other platforms an unauthenticated user makes the coroutine end without any message.
		if (!G.Platform.IsAuth(ServiceType.Facebook))
		{
			if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// Waits for the login to finish; failure popups come from ProcessStartAuth, and
				// this lambda only logs the outcome.
				yield return base.StartCoroutine(this.ProcessStartAuth(ServiceType.Facebook, delegate(AuthResult result)
				{
					Debug.Log("페북 로그인:" + result.IsSuccess.ToString());
				}));
			}
		}
		if (G.Platform.IsAuth(ServiceType.Facebook))
		{
			SocialInfo _info = new SocialInfo();
			yield return base.StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Facebook, _info));
			_s_id = _info.Id;
			if (Debug.isDebugBuild)
			{
				STM.I.ShowToast("페북아이디 : " + _s_id, string.Empty);
			}
			if (string.IsNullOrEmpty(_s_id))
			{
				this.CallBack("ok_소셜_연동실패");
			}
			else
			{
				// The link request is sent first, and Receive_Coroutine then waits for the reply
				// and fills _result.
				Net_ST.QueueObj _result = new Net_ST.QueueObj();
				Net_ST.I.Call_SocialLink(this, _s_type, _s_id, false);
				yield return base.StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
				if (_result.IsError != 0)
				{
					// An already-in-use reply is dropped without any message; any other network
					// error goes to the shared default handler.
					if (_result.m_netType != MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL)
					{
						Debug.LogError("네트워크 에러 Check_Social: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
						STM.I.Default_Event(this, base.transform, _result.m_netType, _result.m_msg_receive);
					}
				}
				else
				{
					// Only a reply whose first token is ok counts as linked, and only then are the
					// type and id saved locally.
					if (_result.m_msg_receive.NextToken() == "ok")
					{
						if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
						{
							Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
							Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
						}
						STM.I.PopupOk(this, base.transform, "연결 성공", "소셜 계정이 등록되었습니다.", null, null);
					}
					else
					{
						this.CallBack("ok_소셜_연동실패");
					}
				}
			}
		}
		yield break;
	}

	private IEnumerator ProcessStartAuth(ServiceType serviceType, Action<AuthResult> completeAction = null)
	{
		AuthResult authResult = new AuthResult();
		yield return base.StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));
		if (completeAction != null)
		{
			// The callback runs before the failure popups, whatever the outcome.
			completeAction(authResult);
		}
		if (!authResult.IsSuccess)
		{
			if (authResult.IsGameCenterFail)
			{
				this.CallBack("ok_소셜_연동실패_GameCenter");
			}
			else
			{
				this.CallBack("ok_소셜_연동실패");
			}
		}
		yield break;
	}

	private string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	private GameObject Make_Popup(GameObject _Prefab)
	{
		GameObject _win = UnityEngine.Object.Instantiate<GameObject>(_Prefab);
		_win.SetActive(true);
		// The new popup is parented to this one, copies its scale, sits one unit lower on z, and
		// gets a panel depth 10 above this popup's, so it draws on top.
		_win.transform.parent = base.transform;
		_win.transform.localScale = base.transform.localScale;
		_win.transform.localPosition = base.transform.localPosition + new Vector3(0f, 0f, -1f);
		_win.GetComponent<UIPanel>().depth = base.GetComponent<UIPanel>().depth + 10;
		return _win;
	}

	private void ResetState()
	{
		// Each group has On and Off children, and exactly one of each pair is shown.
		this.m_group_BGM.transform.Find("On").gameObject.SetActive(STD.I.OPTION_BGM);
		this.m_group_BGM.transform.Find("Off").gameObject.SetActive(!STD.I.OPTION_BGM);
		this.m_group_SFX.transform.Find("On").gameObject.SetActive(STD.I.OPTION_FX);
		this.m_group_SFX.transform.Find("Off").gameObject.SetActive(!STD.I.OPTION_FX);
		this.m_group_NOTI.transform.Find("On").gameObject.SetActive(STD.I.OPTION_NOTI);
		this.m_group_NOTI.transform.Find("Off").gameObject.SetActive(!STD.I.OPTION_NOTI);
	}

	public void Close()
	{
		// Ignored outside READY_TOUCH, which blocks repeated closes and closing during the opening
		// fade.
		if (this.m_UI_SATATE != ScriptPopupOption.UI_STATE.READY_TOUCH)
		{
			return;
		}
		this.m_UI_SATATE = ScriptPopupOption.UI_STATE.CLOSE_ANI;
		base.GetComponent<UIPlayTween>().Play(true);
		Debug.Log("옵션 닫기 요청");
	}

	public void Closed()
	{
		// Destruction waits until the shadow alpha is below 0.1.
		if (this.m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			this.m_UI_SATATE = ScriptPopupOption.UI_STATE.CLOSED;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
