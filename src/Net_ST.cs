/*
 * The game server's client (singleton Net_ST.I). Connect opens a TCP connection to the server that
 * GAME_SERVER ("host:port") or m_SERVER names, and a background thread keeps it: it reads lines into
 * a queue and reconnects while the server is away. A hidden DontDestroyOnLoad object made by Connect
 * hands the queued lines out on the main thread each frame.
 *
 * A line is "seq|MSG_TYPE|tokens...". A request gets a new seq; its reply carries the same seq and
 * either the request's type or a SERVER_MSG_ error type. Net_ST updates its own state from a reply
 * first (login, money, player data, and the area handlers in m_onReceive), then gives it to the
 * Receive_Coroutine that waits for it (into a QueueObj), else to the sender's Event. Pushes have seq
 * 0: SERVER_ALERT goes to the Regist_AlertForm forms, PVP messages to the Regist_AlertForm_PVP form.
 * A request sent while offline ends its Receive_Coroutine with SERVER_MSG_OFFLINE; nobody else
 * hears of it.
 *
 * The text store (LOADTEXT/SAVETEXT) lives in PlayerPrefs. The player's data (OFF_Load/OFF_Save) is
 * kept there under OFF_DATA and, when online, in the account's values on the server.
 * Area files (Net_ST.Mail.cs, ...) add their requests; those whose replies change Net_ST's state fill
 * m_onReceive in their Init_* (Init_Inven, Init_Gacha).
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;

public partial class Net_ST
{
	private static Net_ST instance;

	public static Net_ST I
	{
		get
		{
			if (instance == null) instance = new Net_ST();
			return instance;
		}
	}

	/// <summary> Receive_Coroutine 의 결과: IsError 는 성공이면 NONE, 아니면 오류 타입 </summary>
	public class QueueObj
	{
		public MSG_TYPE IsError = MSG_TYPE.NONE;
		public MSG_TYPE m_netType = MSG_TYPE.NONE;
		public string m_msg_sand = string.Empty;
		public MSG_paser m_msg_receive = new MSG_paser(string.Empty, 0);
		public bool m_isDone;
	}

	/// <summary> 큐에 쌓인 줄을 메인 스레드에서 매 프레임 나눠준다 </summary>
	public class Dispatcher : MonoBehaviour
	{
		void Update()
		{
			Net_ST.I.Dispatch();
		}
	}

	class Request
	{
		public object m_sender;
		public string m_line;
		public QueueObj m_wait;
		public bool m_isFail;
	}

	// 접속 설정 (환경변수 GAME_SERVER 가 우선)
	public string m_SERVER = "127.0.0.1:9710";

	public string m_LANG = string.Empty;
	public string m_FLAG = string.Empty;

	public int INVEN_GEM;
	public Dictionary<string, Texture2D> eventImage = new Dictionary<string, Texture2D>();

	// 영역별 상태 갱신: (받은 메세지, 보낸 메세지 - 푸시는 null)
	private Dictionary<MSG_TYPE, Action<MSG_paser, MSG_paser>> m_onReceive = new Dictionary<MSG_TYPE, Action<MSG_paser, MSG_paser>>();

	private bool m_isQuickLogin;
	private bool m_isConnect;
	private int m_seq;
	private Dictionary<int, Request> m_requests = new Dictionary<int, Request>();
	private List<MonoBehaviour_Event> m_alertForms = new List<MonoBehaviour_Event>();
	private MonoBehaviour_Event m_pvpForm;
	private Dispatcher m_dispatcher;

	// 스레드 쪽: "+" 연결됨, "-" 끊김, 그 밖은 받은 줄
	private ConcurrentQueue<string> m_queue = new ConcurrentQueue<string>();
	private object m_lock = new object();
	private Thread m_thread;
	private TcpClient m_client;
	private StreamWriter m_writer;
	private string m_address;
	private volatile bool m_isExit;
	private AutoResetEvent m_wake = new AutoResetEvent(false);

	partial void Init_Inven();
	partial void Init_Gacha();

	private Net_ST()
	{
		Init_Inven();
		Init_Gacha();
	}

	#region 연결
	public void Connect(bool _isQuickLogin, MonoBehaviour _form)
	{
		m_isQuickLogin = _isQuickLogin;
		bool _isStart = m_dispatcher == null;
		if (_isStart)
		{
			GameObject _go = new GameObject("Net_ST");
			UnityEngine.Object.DontDestroyOnLoad(_go);
			m_dispatcher = _go.AddComponent<Dispatcher>();
			m_LANG = LOADTEXT("SELECT_LANG", Application.systemLanguage == SystemLanguage.Korean ? "ko" : "en");
			m_FLAG = LOADTEXT("SELECT_FLAG", string.Empty);
		}
		m_isExit = false;
		lock (m_lock)
		{
			// 앱이 새로 시작했거나 접속할 곳이 바뀌었으면 끊고 새로 붙는다 (새 세션)
			if (m_client != null && (_isStart || m_address != Address()))
			{
				m_client.Close();
				m_isConnect = false;
			}
		}
		m_wake.Set();
		if (m_thread == null || !m_thread.IsAlive)
		{
			m_thread = new Thread(Run);
			m_thread.IsBackground = true;
			m_thread.Start();
		}
	}

	public bool IsConnect()
	{
		return m_isConnect;
	}

	public void Exit()
	{
		m_isExit = true;
		lock (m_lock)
		{
			if (m_client != null) m_client.Close();
		}
	}

	/// <summary> 다시 연결될 때 자동 로그인 하지 않는다 </summary>
	public void OFF_Set_Quick_Login()
	{
		m_isQuickLogin = false;
	}

	public void Regist_AlertForm(MonoBehaviour_Event _form)
	{
		if (!m_alertForms.Contains(_form)) m_alertForms.Add(_form);
	}

	public void Regist_AlertForm_PVP(MonoBehaviour_Event _form)
	{
		m_pvpForm = _form;
	}

	private string Address()
	{
		string _env = Environment.GetEnvironmentVariable("GAME_SERVER");
		return string.IsNullOrEmpty(_env) ? m_SERVER : _env;
	}

	private void Run()
	{
		while (!m_isExit)
		{
			string _address = Address();
			TcpClient _client = new TcpClient();
			try
			{
				int _colon = _address.LastIndexOf(':');
				_client.Connect(_address.Substring(0, _colon), int.Parse(_address.Substring(_colon + 1)));
			}
			catch (Exception)
			{
				_client.Close();
				// 서버가 없으면 잠시 뒤 다시 (Connect 가 깨우면 바로)
				m_wake.WaitOne(500);
				continue;
			}
			StreamReader _reader = new StreamReader(_client.GetStream(), new UTF8Encoding(false));
			lock (m_lock)
			{
				m_client = _client;
				m_address = _address;
				m_writer = new StreamWriter(_client.GetStream(), new UTF8Encoding(false));
				m_writer.NewLine = "\n";
				m_writer.AutoFlush = true;
			}
			m_queue.Enqueue("+");
			try
			{
				string _line;
				while ((_line = _reader.ReadLine()) != null) m_queue.Enqueue(_line);
			}
			catch (Exception)
			{
			}
			lock (m_lock)
			{
				m_client = null;
				m_writer = null;
			}
			_client.Close();
			m_queue.Enqueue("-");
		}
	}
	#endregion

	#region 보내기, 받기
	private void Send(object _sender, MSG_TYPE _type, params object[] _tokens)
	{
		string _line = (++m_seq) + "|" + _type;
		foreach (object _token in _tokens) _line += "|" + _token;
		Request _req = new Request { m_sender = _sender, m_line = _line, m_isFail = !m_isConnect };
		m_requests[m_seq] = _req;
		if (_req.m_isFail) return;
		lock (m_lock)
		{
			try
			{
				if (m_writer != null) m_writer.WriteLine(_line);
			}
			catch (Exception)
			{
			}
		}
	}

	// 내부 코루틴용: 보내고 바로 기다릴 QueueObj 를 돌려준다
	private QueueObj Request_Wait(MSG_TYPE _type, params object[] _tokens)
	{
		ScriptNet _sender = new ScriptNet();
		QueueObj _result = new QueueObj();
		Send(_sender, _type, _tokens);
		Receive_Coroutine(_sender, _result);
		return _result;
	}

	/// <summary> _sender 가 마지막으로 보낸 요청의 응답을 기다려 _result 에 채운다 </summary>
	public IEnumerator Receive_Coroutine(object _sender, QueueObj _result)
	{
		_result.m_isDone = false;
		int _seq = -1;
		foreach (KeyValuePair<int, Request> _kv in m_requests)
		{
			if (_kv.Value.m_sender == _sender && _kv.Value.m_wait == null && _kv.Key > _seq) _seq = _kv.Key;
		}
		if (_seq < 0)
		{
			Finish(_result, MSG_TYPE.SERVER_MSG_OFFLINE, string.Empty, string.Empty);
		}
		else if (m_requests[_seq].m_isFail)
		{
			Finish(_result, MSG_TYPE.SERVER_MSG_OFFLINE, m_requests[_seq].m_line, string.Empty);
			m_requests.Remove(_seq);
		}
		else
		{
			m_requests[_seq].m_wait = _result;
		}
		return Wait(_result);
	}

	private IEnumerator Wait(QueueObj _result)
	{
		while (!_result.m_isDone) yield return null;
	}

	/// <summary> _sender 의 기다리던 요청을 잊는다 (응답은 버려진다) </summary>
	public void Clear_Coroutine(object _sender)
	{
		foreach (int _seq in new List<int>(m_requests.Keys))
		{
			if (m_requests[_seq].m_sender == _sender && m_requests[_seq].m_wait != null) m_requests.Remove(_seq);
		}
	}

	private static void Finish(QueueObj _result, MSG_TYPE _type, string _sand, string _line)
	{
		_result.m_netType = _type;
		_result.IsError = _type.ToString().StartsWith("SERVER_MSG_") ? _type : MSG_TYPE.NONE;
		_result.m_msg_sand = _sand;
		_result.m_msg_receive = new MSG_paser(_line, 2);
		_result.m_isDone = true;
	}

	private static bool Alive(object _o)
	{
		if (_o == null) return false;
		// 파괴된 유니티 오브젝트는 null 과 같다
		UnityEngine.Object _u = _o as UnityEngine.Object;
		return (object)_u == null || _u != null;
	}

	private void Dispatch()
	{
		string _line;
		while (m_queue.TryDequeue(out _line))
		{
			if (_line == "+")
			{
				m_isConnect = true;
				Login_Again();
			}
			else if (_line == "-")
			{
				m_isConnect = false;
				foreach (int _seq in new List<int>(m_requests.Keys)) m_requests[_seq].m_isFail = true;
			}
			else
			{
				Receive(_line);
			}
		}
		// 실패한 요청: 기다리는 쪽은 오류로 끝내고 나머지는 잊는다
		foreach (int _seq in new List<int>(m_requests.Keys))
		{
			Request _req = m_requests[_seq];
			if (!_req.m_isFail) continue;
			m_requests.Remove(_seq);
			if (_req.m_wait != null) Finish(_req.m_wait, MSG_TYPE.SERVER_MSG_OFFLINE, _req.m_line, string.Empty);
		}
	}

	private void Receive(string _line)
	{
		string[] _tokens = _line.Split('|');
		int _seq;
		MSG_TYPE _type;
		if (_tokens.Length < 2 || !int.TryParse(_tokens[0], out _seq) || !Enum.TryParse(_tokens[1], out _type)) return;
		Request _req = null;
		if (_seq != 0 && !m_requests.Remove(_seq, out _req)) return;

		Update_State(_type, _line, _req);

		if (_req == null)
		{
			if (_type == MSG_TYPE.SERVER_ALERT)
			{
				m_alertForms.RemoveAll(_form => !Alive(_form));
				foreach (MonoBehaviour_Event _form in m_alertForms.ToArray()) _form.Event(_type, new MSG_paser(_line, 2));
			}
			else if (Alive(m_pvpForm))
			{
				m_pvpForm.Event(_type, new MSG_paser(_line, 2));
			}
			return;
		}
		if (_req.m_wait != null)
		{
			Finish(_req.m_wait, _type, _req.m_line, _line);
		}
		else if (Alive(_req.m_sender) && _req.m_sender is MonoBehaviour_Event)
		{
			((MonoBehaviour_Event)_req.m_sender).Event(_type, new MSG_paser(_line, 2));
		}
	}

	// Net_ST 자신의 상태를 먼저 갱신
	private void Update_State(MSG_TYPE _type, string _line, Request _req)
	{
		MSG_paser _msg = new MSG_paser(_line, 2);
		MSG_paser _sand = _req == null ? null : new MSG_paser(_req.m_line, 2);
		switch (_type)
		{
		case MSG_TYPE.QUICK_LOGIN:
		case MSG_TYPE.SOCIAL_LOGIN:
			// 1 uid, 2 타입, 3 소셜id, 4 가입일, 5 닉, 6 gem, 7 gold, 8 heart, 9 heart2, 10 login_reward, 11 최근접속, 12 새 메일
			_msg.Skip(4);
			STD.I.m_myNick = _msg.NextToken();
			_msg.Skip(6);
			STD.I.m_myNewMail = _msg.NextToken();
			break;
		case MSG_TYPE.KILL_ME:
			if (_msg.NextToken() == "ok") ACCOUNT_Init();
			break;
		case MSG_TYPE.VALUE_GET:
		case MSG_TYPE.VALUE_ADD:
			if (_sand != null) Set_OffValue(_sand.NextToken(), _msg.NextToken());
			break;
		case MSG_TYPE.VALUE_SET:
			if (_sand != null) Set_OffValue(_sand.NextToken(), _sand.NextToken());
			break;
		case MSG_TYPE.INVEN_MONEY:
			int.TryParse(_msg.NextToken(), out INVEN_GEM);
			break;
		case MSG_TYPE.MAIL_READ:
			// 받은 첨부가 별일 수 있으니 돈을 다시 묻는다
			if (_msg.NextToken() == "ok") Call_InvenMoney(null);
			break;
		case MSG_TYPE.OFF_LOAD:
			int _count = int.Parse(_msg.NextToken());
			for (int i = 0; i < _count; i++) Set_OffValue(_msg.NextToken(), _msg.NextToken());
			break;
		}
		Action<MSG_paser, MSG_paser> _area;
		if (m_onReceive.TryGetValue(_type, out _area)) _area(new MSG_paser(_line, 2), _req == null ? null : new MSG_paser(_req.m_line, 2));
	}

	/// <summary> 사용자 글을 한 줄의 토큰으로 쓸 수 있게: '|' 와 줄바꿈을 뺀다 </summary>
	public string CPC(string _text)
	{
		if (_text == null) return string.Empty;
		return _text.Replace("|", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
	}
	#endregion

	#region 텍스트 저장소
	public string LOADTEXT(string _key, string _default = "")
	{
		return PlayerPrefs.HasKey(_key) ? PlayerPrefs.GetString(_key) : _default;
	}

	public void SAVETEXT(string _key, string _value)
	{
		PlayerPrefs.SetString(_key, _value);
		PlayerPrefs.Save();
	}

	private Dictionary<string, string> Load_OffData()
	{
		string _json = LOADTEXT("OFF_DATA", string.Empty);
		return string.IsNullOrEmpty(_json) ? new Dictionary<string, string>() : JsonMapper.ToObject<Dictionary<string, string>>(_json);
	}

	private void Set_OffValue(string _key, string _value)
	{
		if (string.IsNullOrEmpty(_key)) return;
		Dictionary<string, string> _data = Load_OffData();
		_data[_key] = _value;
		SAVETEXT("OFF_DATA", JsonMapper.ToJson(_data));
		if (_key == "gem") int.TryParse(_value, out INVEN_GEM);
	}
	#endregion

	#region 계정
	private string ApkType()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android: return "android_free";
		case RuntimePlatform.IPhonePlayer: return "ios_free";
		default: return "pc_web";
		}
	}

	// 연결되면 저장된 계정으로 다시 로그인 (Connect 의 플래그가 켜져 있을 때)
	private void Login_Again()
	{
		if (!m_isQuickLogin) return;
		string _s_type = LOADTEXT("SOCIAL_TYPE", string.Empty);
		string _s_id = LOADTEXT("SOCIAL_ID", string.Empty);
		string _uid = LOADTEXT("LOGIN_UID", string.Empty);
		if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id)) Send(null, MSG_TYPE.SOCIAL_LOGIN, _s_type, _s_id, string.Empty, ApkType());
		else if (!string.IsNullOrEmpty(_uid)) Send(null, MSG_TYPE.QUICK_LOGIN, _uid);
	}

	/// <summary> 서버가 만든 게스트 계정을 저장한다 </summary>
	public IEnumerator QUICK_JOIN(Action<Net_Result> _callback)
	{
		QueueObj _result = Request_Wait(MSG_TYPE.QUICK_JOIN, ApkType());
		while (!_result.m_isDone) yield return null;
		bool _ok = _result.IsError == MSG_TYPE.NONE;
		if (_ok) SAVETEXT("LOGIN_UID", _result.m_msg_receive.NextToken());
		if (_callback != null) _callback(new Net_Result(_ok));
	}

	/// <summary> 저장된 게스트 계정으로 로그인: STD 의 닉과 새 메일 수가 채워진다 </summary>
	public IEnumerator QUICK_LOGIN(Action<Net_Result> _callback)
	{
		string _uid = LOADTEXT("LOGIN_UID", string.Empty);
		bool _ok = false;
		if (!string.IsNullOrEmpty(_uid))
		{
			QueueObj _result = Request_Wait(MSG_TYPE.QUICK_LOGIN, _uid);
			while (!_result.m_isDone) yield return null;
			_ok = _result.IsError == MSG_TYPE.NONE;
		}
		if (_callback != null) _callback(new Net_Result(_ok));
	}

	/// <summary> 저장된 계정과 플레이어 데이터를 지운다 </summary>
	public void ACCOUNT_Init()
	{
		SAVETEXT("LOGIN_UID", string.Empty);
		SAVETEXT("SOCIAL_TYPE", string.Empty);
		SAVETEXT("SOCIAL_ID", string.Empty);
		SAVETEXT("OFF_DATA", string.Empty);
		STD.I.m_myNick = string.Empty;
		STD.I.m_myNewMail = "0";
		INVEN_GEM = 0;
	}

	public void Call_SocialLogin(object _sender, string _s_type, string _s_id, string _name, string _apkType)
	{
		Send(_sender, MSG_TYPE.SOCIAL_LOGIN, _s_type, _s_id, CPC(_name), _apkType);
	}

	public void Call_SocialLink(object _sender, string _s_type, string _s_id, bool _isForce)
	{
		Send(_sender, MSG_TYPE.SOCIAL_LINK, _s_type, _s_id, _isForce);
	}

	public void Call_Logout(object _sender)
	{
		Send(_sender, MSG_TYPE.LOG_OUT);
	}

	public void KILL_ME(object _sender, string _text)
	{
		Send(_sender, MSG_TYPE.KILL_ME, CPC(_text));
	}
	#endregion

	#region 플레이어 데이터
	/// <summary>
	/// 플레이어 데이터 읽기: 온라인이면 서버의 값으로 저장소를 갱신하고(_data 가 null 이면 전부),
	/// _data 의 키마다 저장소의 값을 채운다 (없으면 넣어 둔 기본값). 끝나면 _callback.
	/// _isServer 가 false 면 저장소만 읽는다.
	/// </summary>
	public IEnumerator OFF_Load(Dictionary<string, string> _data, Action _callback, bool _isServer = true)
	{
		if (_isServer && m_isConnect)
		{
			QueueObj _result = Request_Wait(MSG_TYPE.OFF_LOAD, _data == null ? new object[0] : new List<string>(_data.Keys).ToArray());
			while (!_result.m_isDone) yield return null;
		}
		if (_data != null)
		{
			Dictionary<string, string> _saved = Load_OffData();
			foreach (string _key in new List<string>(_data.Keys))
			{
				if (_saved.ContainsKey(_key)) _data[_key] = _saved[_key];
			}
		}
		if (_callback != null) _callback();
	}

	/// <summary> 플레이어 데이터 쓰기: 저장소에, 온라인이면 서버에도. 끝나면 _callback. </summary>
	public IEnumerator OFF_Save(Dictionary<string, string> _data, Action _callback = null, bool _isServer = true)
	{
		List<object> _tokens = new List<object>();
		_tokens.Add(_data.Count);
		foreach (KeyValuePair<string, string> _kv in _data)
		{
			Set_OffValue(_kv.Key, _kv.Value);
			_tokens.Add(CPC(_kv.Key));
			_tokens.Add(CPC(_kv.Value));
		}
		if (_isServer && m_isConnect)
		{
			QueueObj _result = Request_Wait(MSG_TYPE.OFF_SAVE, _tokens.ToArray());
			while (!_result.m_isDone) yield return null;
		}
		if (_callback != null) _callback();
	}

	public void Call_PrivateValGet(object _sender, string _key)
	{
		Send(_sender, MSG_TYPE.VALUE_GET, _key);
	}

	public void Call_PrivateValSet(object _sender, string _key, string _value)
	{
		Send(_sender, MSG_TYPE.VALUE_SET, _key, CPC(_value));
	}

	public void Call_PrivateValAdd(object _sender, string _key, int _value)
	{
		Send(_sender, MSG_TYPE.VALUE_ADD, _key, _value);
	}

	/// <summary> 공용 값: "login_goods", "event_urls|big_google", "event_urls|big_apple", "event_urls|small" </summary>
	public void Call_PublicValue(object _sender, string _key)
	{
		Send(_sender, MSG_TYPE.PUBLIC_VALUE, _key);
	}

	public void Call_LogAdd(object _sender, string _key, int _count)
	{
		Send(_sender, MSG_TYPE.LOG_ADD, CPC(_key), _count);
	}

	public void Call_MailAdmin(object _sender, string _title, string _text, string _type)
	{
		Send(_sender, MSG_TYPE.MAIL_ADMIN, CPC(_title), CPC(_text), CPC(_type));
	}

	public void Call_InvenMoney(object _sender)
	{
		Send(_sender, MSG_TYPE.INVEN_MONEY);
	}

	public void OfferWall_ver(object _sender)
	{
		Send(_sender, MSG_TYPE.OFFERWALL_VER);
	}

	/// <summary> _storeType: "google", "apple" 또는 "" </summary>
	public void OfferWall_list(object _sender, string _storeType)
	{
		Send(_sender, MSG_TYPE.OFFERWALL_LIST, _storeType);
	}
	#endregion
}
