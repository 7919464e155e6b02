/*
 * Cross-promotes other games in a strip that steps forward one row at a time in an endless loop.
 * Check_List downloads the game list only when the server's version differs from the saved one,
 * then builds rows in random order from the saved text, so the strip also works offline. Update
 * waits m_stopTime seconds and eases the table one step left. Swipe then snaps the table back and
 * rotates the row positions. In ICON_ANI mode, the row nearest the origin plays its frame strip
 * through uvRect. A press pauses stepping, and a click opens the store page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WidgetMoreGameAd : MonoBehaviour, MonoBehaviour_Event
{
	public enum AD_TYPE: int { LONG, ICON, ICON_ANI };
	public enum POPUP_TYPE: int { EXIT, OTHERS };
	

	
	/// <summary> 광고 타입. </summary>
	public AD_TYPE m_AD_TYPE = AD_TYPE.ICON_ANI;
	
	/// <summary> 멈추는 시간 설정. </summary>
	public float m_stopTime = 4f;

	/// <summary>
	/// Store id for each row name, read by Click_URL.
	/// </summary>
	public Dictionary<string, string> m_dicProduct = new Dictionary<string, string>();

	public UISprite 			m_frame;
	
	public GameObject 			m_item_panel;
	public GameObject 			m_item_table;
	public GameObject 			m_item_rowObj;

	/// <summary>
	/// Holds the template plus clones. Its key order drives the position rotation in Swipe.
	/// </summary>
	private Dictionary<string, GameObject> 	m_dicRow = new Dictionary<string, GameObject>();
	
	private bool m_tableRepaint = false;
	private int m_moveTarget = 0;
	private int m_moveOrigin = 0;
	private bool m_doScroll = false;
	/// <summary>
	/// Seconds left in a press pause. A value of zero or below means not paused.
	/// </summary>
	private float m_isScrollStop = -10f;
	/// <summary>
	/// Seconds since the last step ended. A new step starts once this exceeds m_stopTime.
	/// </summary>
	private float m_dtNext = -5f;

	/// <summary>
	/// Row nearest the origin, chosen by Swipe. Its texture and frame ratio are kept in _texture
	/// and _f_w for Update.
	/// </summary>
	private GameObject m_item_Fst = null;
	private UITexture _texture = null;
	/// <summary>
	/// Frame width as a fraction of the texture width (height / width). A value of 1 means a single
	/// frame.
	/// </summary>
	private float _f_w = 1f;
	
	void Start() 
	{
		int _sys_Mem = SystemInfo.systemMemorySize;
		
		// Outside the Windows editor, ICON_ANI falls back to ICON when the device reports under
		// 800 MB of memory.
		if (Application.platform != RuntimePlatform.WindowsEditor 
			&& _sys_Mem < 800 
			&& m_AD_TYPE == AD_TYPE.ICON_ANI)
		{
			m_AD_TYPE = AD_TYPE.ICON;
		}
		
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj); m_item_rowObj.SetActive(false);
		
		StartCoroutine(Check_List());
	}
	
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
	}

	void Swipe(bool _onlyFind = false)
	{
		m_doScroll = false;
		m_dtNext = 0f;
		
		// The table jumps back to the step's start. With the rotation below, the view looks
		// unchanged while every row has moved one slot.
		m_item_table.transform.localPosition = new Vector3(m_moveOrigin, 0, 0);
		
		Vector3 _pos = new Vector3();
		
		List<string> list = m_dicRow.Keys.ToList();
		if (_onlyFind == false)
		{
			// 뒤로 미루기
			for (int i = list.Count - 1; i >= 0; --i)
			{
				if (i == list.Count - 1)
				{
					_pos = m_dicRow[list[i]].transform.localPosition;
				}
				
				// Each row takes the previous key's position, and the first row takes the last
				// row's old one. For example, rows A, B and C at x 0, 136 and 272 end at 272, 0
				// and 136.
				m_dicRow[list[i]].transform.localPosition = i == 0 ? _pos : m_dicRow[list[i - 1]].transform.localPosition;
			}			
			
			if (m_item_Fst != null)
			{
				// The row leaving the front returns to its first frame.
				if (m_AD_TYPE == AD_TYPE.ICON_ANI)
				{
					_texture = m_item_Fst.transform.Find("poster").gameObject.GetComponent<UITexture>();
					if (_texture.mainTexture != null)
					{
						_f_w = (float)_texture.mainTexture.height / (float)_texture.mainTexture.width;
						_texture.uvRect = new Rect(0, 0, _f_w, 1f);
					}
				}
			}
		}
		
		m_item_Fst = null;
		// Picks the row nearest the origin, measured as row position plus table offset. If that
		// row's texture is not loaded yet, _f_w keeps its previous value.
		for (int i = list.Count - 1; i >= 0; --i)
		{
			if (m_item_Fst == null || (m_item_Fst.transform.localPosition + m_item_table.transform.localPosition).sqrMagnitude > (m_dicRow[list[i]].transform.localPosition + m_item_table.transform.localPosition).sqrMagnitude)
			{
				m_item_Fst = m_dicRow[list[i]];
				
				_texture = m_item_Fst.transform.Find("poster").gameObject.GetComponent<UITexture>();

				if (_texture.mainTexture == null) continue;
				
				_f_w = (float)_texture.mainTexture.height / (float)_texture.mainTexture.width;
			}	
		}
	}
	
	void Update () 
	{
		// A press pause also holds back the repaint below until the pause runs out.
		if (m_isScrollStop > 0)
		{
			m_isScrollStop -= Time.unscaledDeltaTime;
			return;
		}
		
		if (m_doScroll == false && m_dicRow.Count > 0 && m_dtNext > m_stopTime)
		{
			m_doScroll = true;
			
			int _width = m_item_rowObj.GetComponent<UISprite>().width;
			int _pad = (int)m_item_table.GetComponent<UITable>().padding.x;
			
			// Example: panel width 720, padding 10 and row width 116 give an origin of -(360 + 10)
			// = -370 and a target of -370 - (116 + 20) = -506.
			m_moveOrigin = -(int)(m_item_panel.GetComponent<UIPanel>().width / 2f + _pad);
			m_moveTarget = m_moveOrigin - (_width + _pad * 2);
		}
		else
		{
			if (m_doScroll == true)
			{
				// Each frame covers a tenth of the remaining gap. UICenterOnChild is off so it
				// does not pull against this motion.
				m_item_table.transform.localPosition += ((new Vector3(m_moveTarget, 0, 0)) - m_item_table.transform.localPosition) / 10f;
				m_item_panel.transform.localPosition *= 0.9f;
				
				m_item_table.GetComponent<UICenterOnChild>().enabled = false;
				
				// The step ends when the squared gap drops below 0.1, which is under about 0.32
				// units.
				if ((m_item_table.transform.localPosition.x - m_moveTarget) * (m_item_table.transform.localPosition.x - m_moveTarget) < 0.1f)
				{
					Swipe();
				}
			}
			
			m_dtNext += Time.unscaledDeltaTime;
			
			if (m_item_Fst != null)
			{
				if (m_AD_TYPE == AD_TYPE.ICON_ANI)
				{
					if (_f_w == 1f)
					{
						m_item_Fst = null;
					}
					else
					{
						// The frame advances every 0.1 s. For a texture 100 high and 400 wide,
						// _f_w is 0.25; at m_dtNext 0.25 s the frame index is 2, so x = 0.5, and %
						// 1 wraps the strip.
						_texture.uvRect = new Rect(_f_w * ((int)(m_dtNext / 0.1f)) % 1f, 0, _f_w, 1f);
					}
				}
			}
		}

		if (m_tableRepaint == true)
		{
			m_tableRepaint = false;
			m_item_table.GetComponent<UITable>().Reposition();
			m_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}
	}

	IEnumerator Check_List()
	{
		bool _is_new = false;
		
		if(Net_ST.I.IsConnect() == false)
		{
			if (Debug.isDebugBuild == true) STM.I.ShowToast("[오프라인] 기존의 리스트 불러오기", string.Empty);
		}
		else
		{
			Net_ST.QueueObj _result = new Net_ST.QueueObj();
			
			// Version 확인
			ScriptNet _sender = new ScriptNet();
			Net_ST.I.OfferWall_ver(_sender);
			
			yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
			
			// 순서 넘기기
			_result.m_msg_receive.NextToken();
			
			string 	_ver_new = _result.m_msg_receive.NextToken();
			string 	_ver_old = Net_ST.I.LOADTEXT("OFFERWALL_VER", string.Empty);
			
			// Only a changed version triggers the list download; otherwise, or on an error
			// reply, the saved list is reused.
			_is_new = (_result.IsError == MSG_TYPE.NONE && _ver_old != _ver_new);
			
			if (_is_new == true)
			{
				string _storeType = string.Empty;
				switch (Application.platform) 
				{ 
					case RuntimePlatform.Android: _storeType = "google"; break;
					case RuntimePlatform.IPhonePlayer: _storeType = "apple"; break;
					default: _storeType = string.Empty; break;
				} 
				Net_ST.I.OfferWall_list(_sender, _storeType);
				
				yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
				
				// On error the saved list stays as it is and no rows are rebuilt.
				if (_result.IsError != MSG_TYPE.NONE)
				{
					Debug.LogError("네트워크 에러 Check_List_0: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
					STM.I.Default_Event(this, transform, _result.m_netType, _result.m_msg_receive);
					yield break;		
				}
				
				// 순서 넘기기
				_result.m_msg_receive.NextToken();
				
				// The version is saved only together with a successfully received list.
				Net_ST.I.SAVETEXT("OFFERWALL_VER", _ver_new);
				Net_ST.I.SAVETEXT("OFFERWALL_LIST", _result.m_msg_receive.GetText());
			}
		}

		// List
		MSG_paser _msg = new MSG_paser(Net_ST.I.LOADTEXT("OFFERWALL_LIST", string.Empty), 0);
		int _max = 0;
		// An empty or unreadable list leaves _max at 0, so only the hidden template remains.
		try { _max = int.Parse(_msg.NextToken()); } catch { }

		m_dicProduct.Clear();
		
		foreach (GameObject obj in m_dicRow.Values)
			if (obj != m_item_rowObj)
				Destroy(obj);
		m_dicRow.Clear();
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);
		m_item_rowObj.SetActive(_max > 0);
		
		/// 랜덤 정렬 구현을 위해 목록의 게임을 순서대로 리스트에 담고
		/// 원하는 형식의 데이터를 사전에 넣은 후, 임의의 인덱스
		/// 접근을 위해 임시 리스트를 복사하여 출력 제어를 위한 변수 활용.
		List<int> 	m_shuffleIndex = new List<int>(_max);
		// Each parsed game gets a random unused slot. With three games, slots drawn as 1, 0, 2
		// mean the second game is shown first.
		Dictionary<int, string>	m_dicShuffle = new Dictionary<int, string>();

		for(int i = 0; i < _max; ++i) m_shuffleIndex.Add(i);
		// Each game takes five tokens: one skipped, the store id, one skipped, the icon file, one
		// skipped.
		for (int i = 0; i < _max; i++)
		{
			// 앞 member 은 제외
			_msg.NextToken();

			// _url_info_1가 id 값
			string _url_info_1 = _msg.NextToken();
			// _orientation 값 제외
			_msg.NextToken();
			// _icon_file 값 할당
			string _icon_file = _msg.NextToken();
			// playframe 값 제외 
			_msg.NextToken();

			int randIndex = m_shuffleIndex[Random.Range(0, m_shuffleIndex.Count)];
			m_shuffleIndex.Remove(randIndex);
			m_dicShuffle.Add(randIndex, _url_info_1 + "`" + _icon_file);
		}
		
		for (int i = 0; i < _max; i++)
		{
			string _url_info_1 = m_dicShuffle[i].Split('`')[0];
			string _icon_file = m_dicShuffle[i].Split('`')[1];
			string _name = "Item_" + i;
			
			#region ..... Item Setting ...........
			
			if (m_dicRow.ContainsKey(_name) == false)
			{
				GameObject obj = GameObject.Instantiate(m_item_rowObj); 
				obj.name = _name;
				
				obj.transform.parent = m_item_table.transform;
				obj.transform.localScale = m_item_table.transform.localScale;
				
				m_dicRow.Add(_name, obj); 
			}
			if (m_dicProduct.ContainsKey(_name) == false)
			{
				m_dicProduct.Add(_name, _url_info_1);
			}
			
			// 로딩 표시
			m_dicRow[_name].SetActive(false);
			// The mode selects an icon variant by inserting a suffix before the extension, so
			// "x.png" becomes "x_l.png", "x_i.png" or "x_a.png".
			switch (m_AD_TYPE)
			{
				case AD_TYPE.LONG: yield return StartCoroutine(ImageLoad(m_dicRow[_name],  _icon_file.Insert(_icon_file.LastIndexOf('.'), "_l"))); break;
				case AD_TYPE.ICON: yield return StartCoroutine(ImageLoad_ani_icon(m_dicRow[_name],  _icon_file.Insert(_icon_file.LastIndexOf('.'), "_i"))); break;
				case AD_TYPE.ICON_ANI: yield return StartCoroutine(ImageLoad_ani_icon(m_dicRow[_name],  _icon_file.Insert(_icon_file.LastIndexOf('.'), "_a"))); break;
			}

			#endregion
		}
		
		// Makes the first step start on the next frame once every row has loaded.
		m_dtNext = m_stopTime;
		
		// Moves any panel offset onto the table, so positions are measured from the panel origin.
		m_item_table.transform.localPosition += m_item_panel.transform.localPosition;
		m_item_panel.transform.localPosition = Vector3.zero;
	}
	
	IEnumerator ImageLoad(GameObject target, string url)
	{
		if (url != null)
		{
			target.SetActive(true);
			target.GetComponent<UISprite>().width = 716;

			yield return STM.I.Load_Texture(url, 
				(STM.Texture2DResult result) =>
				{
					if (result.m_texture != null)
					{
						target.transform.Find("poster").gameObject.GetComponent<UITexture>().mainTexture = result.m_texture;
					}
					else
					{
						target.SetActive(false);
					}

					m_tableRepaint = true;
				}
			);
			
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator ImageLoad_ani_icon(GameObject target, string url)
	{
		if (url != null)
		{
			target.SetActive(true);
			target.GetComponent<UISprite>().width = 116;
			
			yield return STM.I.Load_Texture(url, 
				(STM.Texture2DResult result) =>
				{
					if (result.m_texture != null)
					{
						UITexture texture = target.transform.Find("poster").gameObject.GetComponent<UITexture>();
						texture.mainTexture = result.m_texture;
						// Shows only the first frame, whose width is height / width of the strip.
						texture.uvRect = new Rect(0, 0, (float)texture.mainTexture.height / (float)texture.mainTexture.width, 1f);
					}
					else
					{
						target.SetActive(false);
					}
					
					m_tableRepaint = true;
				}
			);
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void Click_URL(GameObject _val_1)
	{
		string _url = m_dicProduct[_val_1.name];
		
		// Empty ids, and entries containing "comingsoon" in any letter case, do nothing when
		// tapped.
		if (string.IsNullOrEmpty(_url) || _url.ToLower().Contains("comingsoon")) return;
		
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				_url = "https://itunes.apple.com/app/id" + _url;
				break;
			default:
				_url = "market://details?id=" + _url + "&referrer=ow_" + G.BuildSettings.UrlEncodedProductName;
				break;
		}
		
		if (string.IsNullOrEmpty(_url)) return;
		
		Net_ST.I.Call_LogAdd(this, "크로스마케팅-배너(" + m_AD_TYPE.ToString() + ")", 1);
		Application.OpenURL(_url);
		
		if (Debug.isDebugBuild == true) Debug.Log("클릭 URL : " + _url);
	}
	
	public void Press_URL() 
	{
		// Pauses stepping for 4 s and lets UICenterOnChild snap while the user drags.
		m_isScrollStop = 4f;
		m_item_table.GetComponent<UICenterOnChild>().enabled = true;
	}
}
