/*
 * Shows a quit prompt that also lists other games. init_yes_no sets it up either as an exit prompt
 * with ads or as a list-only screen, and wires its buttons to the caller's methods. On enable,
 * Check_List fetches the list from the server only when its version changed, caches it, and builds
 * two tables whose icons load one after another; Scroll_List then steps through the first table.
 * Opening the link in Click_OUR_COMPANY and coming back more than five seconds later grants
 * m_addGem gems if the saved next-reward time has passed, then moves that time a day ahead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class ScriptPopupExit : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	}
	public enum POPUP_TYPE
	{
		EXIT,
		OTHERS
	}

	public UI_STATE m_UI_SATATE;
	public UISprite m_frame;
	public GameObject m_titleLabel;
	public GameObject m_textLabel;
	public GameObject m_sprite_shadow;
	
	// Change Scene할대 BackKey 옵션
	public GameObject m_BtnOk;
	public string m_Ok_return;
	public GameObject m_BtnCancel;
	public string m_Cancel_return;

	public GameObject m_BtnClose;
	public FbNativeAdTarget FbNativeAd;

	public GameObject m_item_panel;
	public GameObject m_item_table;
	public GameObject m_item_rowObj;

	public GameObject m_3_item_panel;
	public GameObject m_3_item_table;
	public GameObject m_3_item_rowObj;
	public GameObject m_3_item_scroll;

	/// <summary>
	/// Maps a row name such as "Item_0" to the id or URL that Click_URL opens for that row.
	/// </summary>
	private Dictionary<string, string> m_dicProduct = new Dictionary<string, string>();
	/// <summary>
	/// The template row is always kept here under its own name and is counted, so one loaded row
	/// makes Count 2.
	/// </summary>
	private Dictionary<string, GameObject> m_dicRow = new Dictionary<string, GameObject>();
	/// <summary>
	/// Set by ImageLoad whenever an icon load ends; Update then re-lays out both tables once and
	/// clears it.
	/// </summary>
	private bool m_tableRepaint;

	private Dictionary<string, GameObject> m_3_dicRow = new Dictionary<string, GameObject>();

	public void init_yes_no(MonoBehaviour _sender, string _Yes_method, string _Yes_return, string _No_method, string _No_return, string _title, string _text, POPUP_TYPE _view_type)
	{
		m_popup_type = _view_type;

		switch(m_popup_type)
		{
		case POPUP_TYPE.EXIT:
			// The exit prompt has no second table, so the frame is shortened by that panel's
			// height.
			m_frame.height -= (int)m_3_item_panel.GetComponent<UIPanel>().height;
			m_3_item_panel.SetActive(false);
			m_3_item_scroll.SetActive(false);
			FbNativeAd.gameObject.SetActive(false);
			break;
		case POPUP_TYPE.OTHERS:
			// Lowers the banner's visibility reference; OnDestroy raises it again for this type.
			G.Ads.BannerAd.SetViewStateRef(false);
			FbNativeAd.gameObject.SetActive(false);
			m_textLabel.GetComponent<UILabel>().topAnchor.absolute = (int)m_frame.bottomAnchor.absolute;
			m_BtnOk.SetActive(false);
			m_BtnCancel.SetActive(false);
			m_textLabel.SetActive(false);
			break;
		}

		//ChangeScene이벤트추가
		if(_sender != null && _Yes_method != null)
		{
			m_Ok_return = _Yes_return;
			m_Cancel_return = _No_return;

			// OK버튼에 클릭 이벤트 함수 셋
			EventDelegate _buttonEvent_YES = new EventDelegate(_sender, _Yes_method);
			// parameters[0] is bound to a field by name, so the caller's method must take one
			// parameter and receives the value m_Ok_return holds at click time.
			_buttonEvent_YES.parameters[0].obj = gameObject.GetComponent<ScriptPopupExit>();
			_buttonEvent_YES.parameters[0].field = "m_Ok_return";
			EventDelegate.Add(m_BtnOk.GetComponent<UIButton>().onClick, _buttonEvent_YES);

			// NO 버튼으로 설정(보석X보석이 NO버튼 기능)
			if(_No_method != null)
			{
				EventDelegate _buttonEvent_NO = new EventDelegate(_sender, _No_method);
				_buttonEvent_NO.parameters[0].obj = gameObject.GetComponent<ScriptPopupExit>();
				_buttonEvent_NO.parameters[0].field = "m_Cancel_return";

				// 아래 3기능도 NO버튼으로 설정(보석X보석이 닫기버튼 기능)
				//     Close버튼 + 팝업그림자 터치 + 취소버튼
				EventDelegate.Add(m_BtnCancel.GetComponent<UIButton>().onClick, _buttonEvent_NO);
				EventDelegate.Add(m_BtnClose.GetComponent<UIButton>().onClick, _buttonEvent_NO);
				EventDelegate.Add(m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, _buttonEvent_NO);
			}
		}

		m_titleLabel.GetComponent<UILabel>().text = _title;
		m_textLabel.GetComponent<UILabel>().text = _text;
	}
	
	void ActiveFbNativeAd()
	{
		FbNativeAd.gameObject.SetActive(true);
		FbNativeAdObject.Attach(FbNativeAd, "종료팝업");
	}


	void OnEnable()
	{
		// OnEnable runs before init_yes_no and Start, so only the template rows are registered
		// here before the list load starts.
		m_dicRow.Clear();
		m_3_dicRow.Clear();
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);
		m_item_rowObj.SetActive(false);

		m_3_dicRow.Add(m_3_item_rowObj.name, m_3_item_rowObj);
		m_3_item_rowObj.SetActive(false);

		StartCoroutine(Check_List());
	}
	
	void OnDestroy()
	{
		if(m_popup_type == POPUP_TYPE.OTHERS)
			G.Ads.BannerAd.SetViewStateRef(true);

		// Hides the single banner that Start shows for the exit prompt.
		if(m_popup_type == POPUP_TYPE.EXIT)
			G.Ads.BannerAd.HideSingle();
	}
	
	public void Event( MSG_TYPE _msg_type, MSG_paser _msg )
	{
	}
	
	
	public void CallBack(string _type)
	{
		Debug.Log("CallBack: " + _type);
		
		if(string.IsNullOrEmpty(_type)) 
			return;	
		
		// Only the part before the first '|' selects the action.
		switch(_type.Split('|')[0])
		{
		case "ok_추천게임_방문보상":
		{
			var _data = new Dictionary<string, string>();
			_data.Add("gem", "0");
			StartCoroutine(Net_ST.I.OFF_Load(_data, delegate
			{
				// Adds to the loaded value, e.g. a stored "100" with m_addGem 20 is saved as
				// "120"; m_addGem is then zeroed.
				_data["gem"] = (int.Parse(_data["gem"])+m_addGem).ToString();
				StartCoroutine(Net_ST.I.OFF_Save(_data));
				m_addGem = 0;
			}));
		}break;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		m_UI_SATATE = UI_STATE.CREATED;
		m_item_rowObj.SetActive(false);
		m_3_item_rowObj.SetActive(false);


		string _timeStr = Net_ST.I.LOADTEXT("OTHER_GAME_NEXT_REWARD_TIME");
		// With no saved next-reward time, the reward is available immediately.
		if(string.IsNullOrEmpty(_timeStr))
			m_reloadTime = DateTime.Now;
		else
			m_reloadTime = DateTime.ParseExact(_timeStr, "yyyyMMddHHmmss", CultureInfo.InvariantCulture,  DateTimeStyles.None);


		// Start reads m_popup_type, so init_yes_no must be called before the first frame.
		if(m_popup_type == POPUP_TYPE.EXIT)
		{
			ActiveFbNativeAd();
			G.Ads.BannerAd.ShowSingle(BannerAdPositionType.Top, -1, GoogleMobileAds.Api.AdSize.MediumRectangle);
		}
	}

	/// <summary>
	/// Stays a day ahead until Click_OUR_COMPANY sets it, so the five-second test in
	/// OnApplicationPause fails unless that link was opened.
	/// </summary>
	private DateTime m_clickTime = DateTime.Now.AddDays(1);
	private DateTime m_reloadTime = DateTime.Now.AddDays(1);
	private POPUP_TYPE m_popup_type;
	private Coroutine m_co_Wheel;

	private int m_addGem = 20;
	public AF_SPRITE_ANI m_other_star;
	public UILabel m_other_time;


	void Update()
	{
		switch(m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			if(m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
			{
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;
		}

		if(m_tableRepaint)
		{
			m_tableRepaint = false;
			m_item_table.GetComponent<UITable>().Reposition();
			m_item_panel.GetComponent<UIScrollView>().ResetPosition();

			m_3_item_table.GetComponent<UITable>().Reposition();
			m_3_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}


		if(m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			if(STM.I.Is_PRESS_BACK(this))
			{
				// The back key acts like the close button and fires whatever No callback
				// init_yes_no attached.
				m_BtnClose.GetComponent<UIButton>().SendMessage("OnClick");
				return;
			}
		}


		// Days are folded into hours: 1 day 2 h 5 min 9 s shows "26:05:09". Once the time has
		// passed, the star is fully opaque and the gem amount is shown.
		if(m_reloadTime > DateTime.Now)
		{
			TimeSpan _ts = m_reloadTime - DateTime.Now;
			m_other_star.m_Color.a = 0.2f;
			m_other_time.text = string.Format("{0}:{1}:{2}", _ts.Hours + _ts.Days*24, _ts.Minutes.ToString("D2"), _ts.Seconds.ToString("D2"));
		}
		else
		{
			m_other_star.m_Color.a = 1;
			m_other_time.text = m_addGem.ToString();
		}
	}

	IEnumerator Scroll_List()
	{
		// Count includes the template row, so one loaded row or fewer leaves nothing to cycle.
		if(m_dicRow.Count <= 2)
			yield break;

		while(true)
		{
			foreach(GameObject _go in m_dicRow.Values)
			{
				// UICenterOnChild is enabled for one frame to centre this row, then switched off.
				// Each row stays for 3 unscaled seconds, and the loop runs until Press_URL stops
				// it.
				_go.GetComponent<UICenterOnChild>().enabled = true;
				yield return new WaitForEndOfFrame();
				_go.GetComponent<UICenterOnChild>().enabled = false;
				yield return new WaitForUnscaledSeconds(3f);
			}
		}
	}

	IEnumerator Check_List()
	{
		bool _is_new = false;
		if(Net_ST.I.IsConnect() == false)
		{
			if(Debug.isDebugBuild == true)
				STM.I.ShowToast("[오프라인] 기존의 리스트 불러오기");
		}
		else
		{
			Net_ST.QueueObj _result = new Net_ST.QueueObj();
			var _sender = new ScriptNet();
			Net_ST.I.OfferWall_ver(_sender);
			yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
			// The first token of the version reply is skipped; the second is compared with the
			// cached version. An error reply keeps the cached list.
			_result.m_msg_receive.NextToken();
			string _ver_new = _result.m_msg_receive.NextToken();
			string _ver_old = Net_ST.I.LOADTEXT("OFFERWALL_VER");
			_is_new = (_result.IsError == MSG_TYPE.NONE && _ver_old != _ver_new);

			if(_is_new == true)
			{
				string _storeType = String.Empty;
				switch(Application.platform)
				{
				case RuntimePlatform.Android:
					_storeType = "google";
					break;
				case RuntimePlatform.IPhonePlayer:
					_storeType = "apple";
					break;
				default:
					_storeType = String.Empty;
					break;
				}
				Net_ST.I.OfferWall_list(_sender, _storeType);
				yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
				// On error the coroutine ends, so the cached list, the rows and the scrolling are
				// left as they were.
				if(_result.IsError != MSG_TYPE.NONE)
				{
					Debug.LogError("네트워크 에러 Check_List_0: " + _result.m_netType.ToString() +"["+ _result.m_msg_sand + "]");
					STM.I.Default_Event(this, this.transform, _result.m_netType, _result.m_msg_receive);
					yield break;
				}
				
				// The first token of the list reply is dropped, and the rest is cached together
				// with the new version.
				_result.m_msg_receive.NextToken();
				Net_ST.I.SAVETEXT("OFFERWALL_VER", _ver_new);
				Net_ST.I.SAVETEXT("OFFERWALL_LIST", _result.m_msg_receive.GetText());
			}
		}

		// Offline or with an unchanged version, the cached list is used. Its first token is the
		// row count; if it does not parse, _max stays 0 and the templates stay hidden.
		var _msg = new MSG_paser(Net_ST.I.LOADTEXT("OFFERWALL_LIST"), 0);
		int _max = 0;
		try
		{
			_max = int.Parse(_msg.NextToken());
		}
		catch
		{}

		m_dicProduct.Clear();
		// Rows from an earlier pass are destroyed, leaving only the template.
		foreach(var _go in m_dicRow.Values)
		{
			if(_go != m_item_rowObj)
				Destroy(_go);
		}
		m_dicRow.Clear();
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);
		m_item_rowObj.SetActive(_max > 0);


		foreach(var _go in m_3_dicRow.Values)
		{
			if(_go != m_3_item_rowObj)
				Destroy(_go);
		}
		m_3_dicRow.Clear();
		m_3_dicRow.Add(m_3_item_rowObj.name, m_3_item_rowObj);
		m_3_item_rowObj.SetActive(_max > 0);


		for(int i=0; i<_max; i++)
		{
			// Each record has five tokens; only the second (id) and the fourth (icon) are used.
			_msg.NextToken();
			string _id = _msg.NextToken();
			_msg.NextToken();
			string _icon = _msg.NextToken();
			_msg.NextToken();

			{
				string _key = "Item_" + i;
				
				if(m_dicRow.ContainsKey(_key) == false)
				{
					GameObject _go = GameObject.Instantiate(m_item_rowObj);
					_go.name = _key;
					_go.transform.parent = m_item_table.transform;
					_go.transform.localScale = m_item_table.transform.localScale;
					m_dicRow.Add(_key, _go);
				}
				
				if(m_dicProduct.ContainsKey(_key) == false)
				{
					m_dicProduct.Add(_key, _id);
				}
				
				// Rows stay hidden until their icon loads, and each load is awaited, so icons
				// appear one at a time in order.
				m_dicRow[_key].SetActive(false);
				yield return StartCoroutine(ImageLoad(m_dicRow[_key], _icon));
			}
			
			{
				string _key = "Item_" + i;
				
				if(m_3_dicRow.ContainsKey(_key) == false)
				{
					GameObject _go = GameObject.Instantiate(m_3_item_rowObj);
					_go.name = _key;
					_go.transform.parent = m_3_item_table.transform;
					_go.transform.localScale = m_3_item_table.transform.localScale;
					m_3_dicRow.Add(_key, _go);
				}
				
				m_3_dicRow[_key].SetActive(false);
				// The second table uses a variant icon with "_i" before the extension, e.g.
				// "a/b.png" becomes "a/b_i.png".
				yield return StartCoroutine(ImageLoad(m_3_dicRow[_key], _icon.Insert(_icon.LastIndexOf('.'),"_i")));
			}
		}

		m_co_Wheel = StartCoroutine(Scroll_List());
	}

	IEnumerator ImageLoad(GameObject target, string url)
	{
		if(url != null)
		{
			yield return STM.I.Load_Texture(url, delegate(STM.Texture2DResult result)
			{
				// A failed load hides the row; either way the tables are re-laid out in the next
				// Update.
				if(result.m_texture != null)
				{
					target.transform.Find("poster").gameObject.GetComponent<UITexture>().mainTexture = result.m_texture;
					target.SetActive(true);
				}
				else
				{
					target.SetActive(false);
				}
				m_tableRepaint = true;
			});
			yield return new WaitForEndOfFrame();
		}
	}

	public void Click_URL(GameObject _val_1)
	{
		string _url = m_dicProduct[_val_1.name];
		
		// Empty ids and ids containing "comingsoon" open nothing.
		if(string.IsNullOrEmpty(_url) || _url.ToLower().Contains("comingsoon"))
			return;

		// Anything not starting with "http" is treated as a store id. iPhone gets an App Store
		// link; every other platform gets a market link with a referrer built from the product
		// name.
		if(_url.Length < 4 || _url.Substring(0, 4).ToLower() != "http")
		{
			switch(Application.platform)
			{
			case RuntimePlatform.Android:
			default:
				_url = "market://details?id=" + _url + "&referrer=ow_" + G.BuildSettings.UrlEncodedProductName;
				break;
			case RuntimePlatform.IPhonePlayer:
				_url = "https://itunes.apple.com/app/id" + _url;
				break;
			}
		}
		
		
		if(string.IsNullOrEmpty(_url))
			return;
		
		// Logs the click under the exit label or the list label before opening the link.
		Net_ST.I.Call_LogAdd(this, "크로스마케팅-" + (m_popup_type == POPUP_TYPE.EXIT ? "종료" : "모어게임"), 1);
		
		Application.OpenURL(_url);
	}

	public void Click_OUR_COMPANY(GameObject _val_1)
	{
		// Starts the window that OnApplicationPause measures on return.
		m_clickTime = DateTime.Now;
		Application.OpenURL(G.BuildSettings.LinkUrl_OUR_COMPANY + "?referrer=ow_" + G.BuildSettings.UrlEncodedProductName);
	}
	
	public void Press_URL()
	{
		// Touching the list stops the automatic stepping for good, and nothing here restarts it.
		if(m_co_Wheel == null)
			return;

		StopCoroutine(m_co_Wheel);
		m_co_Wheel = null;
	}






	public void Close()
	{
		// Ignored during the opening fade and while the popup is already closing.
		if(m_UI_SATATE != UI_STATE.READY_TOUCH)
			return;
		
		// 이후 삭제
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play(true);
		
		Debug.Log("게임종료 닫기 요청");
	}
	
	public void Closed()
	{
		// Destroys the popup only once the shadow's alpha has fallen below 0.1.
		if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy(gameObject);
		}
	}

	private void OnApplicationPause(bool isPaused)
	{
		if(isPaused == false)
		{
			// 트리거가 걸렸다면
			if(m_reloadTime <= DateTime.Now)
			{
				// 5초이상 지난 후라면
				if((DateTime.Now - m_clickTime).TotalSeconds > 5)
				{
					m_reloadTime = DateTime.Now.AddDays(1);
					Net_ST.I.SAVETEXT("OTHER_GAME_NEXT_REWARD_TIME", m_reloadTime.ToString("yyyyMMddHHmmss"));
					STM.I.PopupOk(this, this.transform, "보상 받기", "★  " + m_addGem, "CallBack", "ok_추천게임_방문보상");
				}
			}

			// Reset on every resume, so each reward needs a fresh link click.
			m_clickTime = DateTime.Now.AddDays(1);
		}
	}
}
