/*
 * The framework's popup, translation and table helper. A popup is a copy of the Resources prefab
 * POPUP_PATH + name under the given parent. A table is Resources/Table/name.json (a string array per
 * row), read once. The back key is true once, in the frame the key comes up, and only for the top
 * popup under the popup parent (tag PopupParent).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class STM
{
	public class Texture2DResult
	{
		public Texture2D m_texture;
	}

	public const string POPUP_PATH = "Prefabs/Ui_Popup/";
	const string TABLE_PATH = "Table/";

	private static STM instance;

	/// <summary>
	/// Cache of parsed tables by name; a table is read from Resources on first use and kept until
	/// Table_Clear empties this, after which the next read loads it again.
	/// </summary>
	private Dictionary<string, List<string[]>> m_tables = new Dictionary<string, List<string[]>>();
	// 뒤로가기를 받는 팝업들 (STM이 만든 것과 Is_PRESS_BACK을 부른 것)
	private HashSet<GameObject> m_popups = new HashSet<GameObject>();
	/// <summary>
	/// m_isBackUsed and m_backFrame together let only the first caller in the frame of the key
	/// release get true; any later caller that frame gets false.
	/// </summary>
	private bool m_isBackUsed;
	private int m_backFrame;
	/// <summary>
	/// -1 means the column is not resolved yet; it is resolved again whenever Net_ST.I.m_LANG
	/// differs from m_lang_name.
	/// </summary>
	private int m_lang_x = -1;
	private string m_lang_name;

	public static STM I
	{
		get
		{
			if (instance == null) instance = new STM();
			return instance;
		}
	}

	#region ## 팝업
	GameObject Make_Popup(string _name, Transform _parent)
	{
		GameObject _prefab = Resources.Load(POPUP_PATH + _name) as GameObject;
		// Passing false keeps the prefab's local position, rotation and scale under the new
		// parent.
		GameObject _popup = UnityEngine.Object.Instantiate(_prefab, _parent, false);
		_popup.SetActive(true);
		// Registering the copy makes it a candidate in the top-popup walk of Is_PRESS_BACK.
		m_popups.Add(_popup);
		return _popup;
	}

	// 핸들러가 없으면 닫기만 한다 (프리팹의 버튼이 Close에 묶여 있다).
	public GameObject PopupOk(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _Ok_method = null, string _Ok_return = null)
	{
		GameObject _popup = Make_Popup("PopupOk", _parent);
		_popup.GetComponent<ScriptPopupOk>().init_ok(_sender, _Ok_method, _Ok_return, Trans(_title), Trans(_text));
		return _popup;
	}

	public GameObject PopupYesNo(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _Yes_method, string _Yes_return, string _No_method = null, string _No_return = null)
	{
		// Yes/No reuses the PopupOk prefab and only calls a different init on it.
		GameObject _popup = Make_Popup("PopupOk", _parent);
		_popup.GetComponent<ScriptPopupOk>().init_yes_no(_sender, _Yes_method, _Yes_return, _No_method, _No_return, Trans(_title), Trans(_text));
		return _popup;
	}

	public GameObject PopupText(MonoBehaviour _sender, Transform _parent, string _Ok_method, string _Ok_return, string _title, string _text, string _order, bool _isMultiLine = true)
	{
		GameObject _popup = Make_Popup("PopupText", _parent);
		// Title and order are translated, but _text is passed as given.
		_popup.GetComponent<ScriptPopupText>().init_ok(_sender, _Ok_method, _Ok_return, Trans(_title), _text, Trans(_order), _isMultiLine);
		return _popup;
	}

	public GameObject PopupExit(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _Yes_method, string _Yes_return, string _No_method, string _No_return, ScriptPopupExit.POPUP_TYPE _type = ScriptPopupExit.POPUP_TYPE.EXIT)
	{
		GameObject _popup = Make_Popup("PopupExit", _parent);
		_popup.GetComponent<ScriptPopupExit>().init_yes_no(_sender, _Yes_method, _Yes_return, _No_method, _No_return, Trans(_title), Trans(_text), _type);
		return _popup;
	}

	public GameObject PopupEyecatch(Transform _parent, bool _isOut = false, string _moveScene = null)
	{
		GameObject _popup = Make_Popup("PopupEyeCatch", _parent);
		_popup.GetComponent<ScriptPopupEyeCatch>().Init(_isOut, _moveScene);
		return _popup;
	}

	public GameObject PopupLoading(Transform _parent)
	{
		return Make_Popup("PopupLoading", _parent);
	}

	// 토스트는 출력만 한다 (팝업 부모에 아무것도 붙이지 않는다).
	public void ShowToast(string _text, string _sub = "")
	{
		Debug.Log("[Toast] " + _text + (string.IsNullOrEmpty(_sub) ? string.Empty : " " + _sub));
	}

	// 서버 오류(SERVER_MSG_*)는 팝업으로 알리고, 나머지는 지나간다.
	public void Default_Event(MonoBehaviour _sender, Transform _parent, MSG_TYPE _msg_type, MSG_paser _msg)
	{
		switch (_msg_type)
		{
		case MSG_TYPE.SERVER_MSG_NOT_FOUND_ID:
			PopupOk(_sender, _parent, "서버 오류", "계정 정보를 찾을 수 없습니다.");
			break;
		case MSG_TYPE.SERVER_MSG_LOG_OUT_FIRST:
			PopupOk(_sender, _parent, "서버 오류", "다른 기기에서 접속 중입니다.");
			break;
		case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL:
			PopupOk(_sender, _parent, "서버 오류", "이미 사용 중인 값입니다.");
			break;
		default:
			// Any other SERVER_MSG_ type gets a generic message with the enum name appended, for
			// example "[SERVER_MSG_X]"; types that are not errors show nothing.
			if (_msg_type.ToString().StartsWith("SERVER_MSG_"))
				PopupOk(_sender, _parent, "서버 오류", Trans("요청을 처리하지 못했습니다.") + "\n[" + _msg_type + "]");
			break;
		}
	}

	// 뒤로가기: 키가 올라온 프레임에 맨 위 팝업(그 안의 호출자)에게 한 번만 참.
	// 팝업이 없으면 팝업 부모 밖의 호출자(로비)가 받는다.
	public bool Is_PRESS_BACK(MonoBehaviour _caller)
	{
		// Every object that polls the back key is registered, so a non-prefab panel can also be
		// picked as the top popup.
		m_popups.Add(_caller.gameObject);
		if (!Input.GetKeyUp(KeyCode.Escape))
		{
			// Cleared on each frame the key is not released, so the next release can be claimed
			// again.
			m_isBackUsed = false;
			return false;
		}
		if (m_isBackUsed && m_backFrame == Time.frameCount) return false;

		GameObject _parentObj = GameObject.FindGameObjectWithTag("PopupParent");
		bool _isTop;
		if (_parentObj == null)
		{
			// With no popup parent in the scene, the first caller in the release frame gets true.
			_isTop = true;
		}
		else
		{
			m_popups.RemoveWhere(go => go == null);
			Transform _parent = _parentObj.transform;
			Transform _top = _parent;
			// Walks down from the popup parent, at each level taking the last active child (the
			// one drawn on top); below the parent only registered popups count. For example, with
			// active children A and B, where B holds an active registered C, the walk picks B and
			// then C, so C is the top.
			for (Transform _next = _parent; _next != null; )
			{
				_top = _next;
				_next = null;
				for (int i = _top.childCount - 1; i >= 0; i--)
				{
					Transform _child = _top.GetChild(i);
					if (_child.gameObject.activeSelf && (_top == _parent || m_popups.Contains(_child.gameObject)))
					{
						_next = _child;
						break;
					}
				}
			}
			// If the parent has no active child, only a caller outside the parent (such as the
			// lobby) gets true; otherwise the caller must be the top popup or lie inside it.
			_isTop = (_top == _parent) ? !IsUnder(_caller.transform, _parent) : IsUnder(_caller.transform, _top);
		}
		if (_isTop)
		{
			m_isBackUsed = true;
			m_backFrame = Time.frameCount;
		}
		return _isTop;
	}

	/// <summary>
	/// Counts _t itself as under _root, so the top popup's own script passes.
	/// </summary>
	static bool IsUnder(Transform _t, Transform _root)
	{
		for (; _t != null; _t = _t.parent)
		{
			if (_t == _root) return true;
		}
		return false;
	}
	#endregion

	#region ## 테이블, 번역
	List<string[]> Table(string _name)
	{
		List<string[]> _rows;
		if (!m_tables.TryGetValue(_name, out _rows))
		{
			TextAsset _asset = Resources.Load<TextAsset>(TABLE_PATH + _name);
			// A missing asset is cached as an empty table, so later lookups return -1 or ""
			// without loading it again.
			_rows = _asset == null ? new List<string[]>() : Newtonsoft.Json.JsonConvert.DeserializeObject<List<string[]>>(_asset.text);
			m_tables[_name] = _rows;
		}
		return _rows;
	}

	public void Table_Clear()
	{
		m_tables.Clear();
	}

	// _x 열에서 _value를 가진 첫 행, 없으면 -1
	public int Table_FindRow(string _table, int _x, string _value)
	{
		List<string[]> _rows = Table(_table);
		for (int i = 0; i < _rows.Count; i++)
		{
			// Short rows are skipped instead of indexed past their end.
			if (_x < _rows[i].Length && _rows[i][_x] == _value) return i;
		}
		return -1;
	}

	public string Table_Text(string _table, int _x, int _y)
	{
		List<string[]> _rows = Table(_table);
		// Out-of-range cells, including row -1 from Table_FindRow, give "", which callers treat as
		// not found.
		if (_y < 0 || _y >= _rows.Count || _x < 0 || _x >= _rows[_y].Length) return string.Empty;
		return _rows[_y][_x];
	}

	// 언어 테이블의 열 (Net_ST.I.m_LANG = TABLE_LANG_X 이름의 소문자). -1을 넣으면 다시 찾는다.
	public int Lang_X
	{
		get
		{
			if (m_lang_x < 0 || m_lang_name != Net_ST.I.m_LANG)
			{
				m_lang_name = Net_ST.I.m_LANG;
				TABLE_LANG_X _x;
				// The parse ignores case, so m_LANG "ko" maps to TABLE_LANG_X.KO; an unknown name
				// falls back by system language.
				if (!Enum.TryParse(m_lang_name, true, out _x))
					_x = Application.systemLanguage == SystemLanguage.Korean ? TABLE_LANG_X.KO : TABLE_LANG_X.EN;
				m_lang_x = (int)_x;
			}
			return m_lang_x;
		}
		// Setting -1 forces the column to be looked up again on the next read.
		set { m_lang_x = value; }
	}

	// 한국어 문장을 키로 현재 언어의 문장을 찾는다. 없으면 그대로.
	public string Trans(string _text)
	{
		if (string.IsNullOrEmpty(_text)) return _text;
		// Finds the row whose Korean column equals _text and reads the current language's column;
		// if there is no row (-1) or the cell is empty, _text is returned unchanged.
		int _row = Table_FindRow("lang", (int)TABLE_LANG_X.KO, _text);
		string _trans = Table_Text("lang", Lang_X, _row);
		return string.IsNullOrEmpty(_trans) ? _text : _trans;
	}
	#endregion

	#region ## 리소스, 연출, 알림
	public IEnumerator Load_Texture(string _url, Action<Texture2DResult> _callback)
	{
		WWW _www = new WWW(_url);
		yield return _www;
		Texture2DResult _result = new Texture2DResult();
		// On a load error the texture stays null, but the callback is still called.
		if (string.IsNullOrEmpty(_www.error)) _result.m_texture = _www.texture;
		_callback(_result);
	}

	// 아이템 아이콘이 _from에서 _to로 날아간다 (GameManager 아래의 잠깐 있는 오브젝트).
	public void FlyItem(MonoBehaviour _sender, Vector3 _from, Vector3 _to, string _item_id, Action _onEnd)
	{
		GameManager _gm = Singleton<GameManager>.Instance;
		// Runs on the GameManager singleton, so the flight continues even if _sender is destroyed.
		_gm.StartCoroutine(Fly(_gm.transform, _from, _to, _item_id, _onEnd));
	}

	IEnumerator Fly(Transform _parent, Vector3 _from, Vector3 _to, string _item_id, Action _onEnd)
	{
		Debug.Log("FlyItem: " + _item_id);
		GameObject _go = new GameObject("FlyItem_" + _item_id);
		_go.transform.parent = _parent;
		// Sprite name from column 3 of the item row whose column 0 is _item_id; "" when no row
		// matches.
		_go.AddComponent<UISprite>().spriteName = Table_Text("item", 3, Table_FindRow("item", 0, _item_id));
		// Uses unscaled time, so the 0.5 second flight also runs while timeScale is 0; the last
		// frame can stop short of _to, since the object is destroyed right after.
		for (float _t = 0f; _t < 0.5f; _t += Time.unscaledDeltaTime)
		{
			_go.transform.position = Vector3.Lerp(_from, _to, _t / 0.5f);
			yield return null;
		}
		UnityEngine.Object.Destroy(_go);
		if (_onEnd != null) _onEnd();
	}

	public void Local_PUSH(string _id, string _title, string _text, int _delaySec)
	{
		LocalNotification.Schedule(_id, _title, _text, _delaySec);
	}

	public void Local_PUSH_CancelAll()
	{
		LocalNotification.CancelAll();
	}
	#endregion
}
