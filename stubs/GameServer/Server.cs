/*
 * Stand-in for the game's server: a TCP server on 127.0.0.1, one thread per client, its state in
 * memory, seeded from server_data.json. A message is one UTF-8 line "seq|TYPE|tokens..."; the reply
 * carries the request's seq and type (or an error type SERVER_MSG_... with no tokens), and pushes
 * carry seq 0 (SERVER_ALERT, PVP_MSG). Images are blank PNG placeholders written to a temp folder
 * and handed out as file:// URLs (ImageUrl).
 *
 * Console: `dotnet run --project stubs/GameServer -- [port]` (default 9710); a typed line
 * `alert TEXT` pushes SERVER_ALERT TEXT to every client.
 *
 * Adding an area (Server.Mail.cs, Server.Inven.cs, Server.Rank.cs, Server.Gacha.cs, Server.Pvp.cs):
 *   public partial class Server {
 *       partial void Regist_Mail() { m_handlers["MAIL_LIST"] = (c, t) => ...; }
 *   }
 * A handler gets the client (c.m_account is the logged-in Account or null; NeedLogin(c) throws
 * SERVER_MSG_NEED_LOGIN) and the request's tokens after its type, and returns the reply's tokens
 * joined by '|', or null for no reply; `throw new Fail("SERVER_MSG_...")` replies with that error.
 * Handlers run one at a time under m_lock, so they use the state freely. Area state goes in a
 * partial of Account (per player) or in Server fields; seed data is read from Data (the JSON file,
 * one section per area). Hooks: m_newMailCount (the login reply's new-mail count), m_onLogin (runs
 * before the reply is made, with the account's previous last login), m_onDisconnect.
 * c.Push(type, payload) sends a push to that client; lines a handler adds to c.m_afterReply go to
 * the requesting client right after its reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public partial class Server
	{
		public class Fail : Exception
		{
			public string m_type;
			public Fail(string _type) : base(_type) { m_type = _type; }
		}

		public partial class Account
		{
			public string m_uid;
			public string m_socialType = string.Empty;
			public string m_socialId = string.Empty;
			public string m_joinDate;
			public string m_lastLogin = string.Empty;
			public Dictionary<string, string> m_values = new Dictionary<string, string>();

			public string Get(string _key)
			{
				string _v;
				return m_values.TryGetValue(_key, out _v) ? _v : string.Empty;
			}

			public int GetInt(string _key)
			{
				int _v;
				int.TryParse(Get(_key), out _v);
				return _v;
			}
		}

		public class Client
		{
			public Account m_account;
			internal TcpClient m_tcp;
			internal StreamWriter m_writer;
			public List<string> m_afterReply = new List<string>();

			public void Push(string _type, string _payload)
			{
				Write("0|" + _type + "|" + _payload);
			}

			internal void Write(string _line)
			{
				lock (m_writer)
				{
					try { m_writer.WriteLine(_line); } catch (Exception) { }
				}
			}
		}

		public int Port;
		public JsonObject Data;
		public object m_lock = new object();
		public Dictionary<string, Func<Client, string[], string>> m_handlers = new Dictionary<string, Func<Client, string[], string>>();
		public Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		public List<Client> m_clients = new List<Client>();
		public Func<Account, int> m_newMailCount = _a => 0;
		public List<Action<Account>> m_onLogin = new List<Action<Account>>();
		public List<Action<Client>> m_onDisconnect = new List<Action<Client>>();
		// 로그 (키별 합계), 운영자 메일, 탈퇴 사유
		public Dictionary<string, int> Logs = new Dictionary<string, int>();
		public List<string> AdminMails = new List<string>();
		public List<string> Farewells = new List<string>();

		private TcpListener m_listener;
		private int m_nextUid = 100001;

		partial void Regist_Mail();
		partial void Regist_Inven();
		partial void Regist_Rank();
		partial void Regist_Gacha();
		partial void Regist_Pvp();

		public static Server Start(int port, string dataFile = null)
		{
			Server _server = new Server();
			_server.Data = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "server_data.json"))).AsObject();
			_server.Regist_Core();
			_server.Regist_Mail();
			_server.Regist_Inven();
			_server.Regist_Rank();
			_server.Regist_Gacha();
			_server.Regist_Pvp();
			_server.m_listener = new TcpListener(IPAddress.Loopback, port);
			_server.m_listener.Start();
			_server.Port = ((IPEndPoint)_server.m_listener.LocalEndpoint).Port;
			Thread _accept = new Thread(_server.Accept);
			_accept.IsBackground = true;
			_accept.Start();
			return _server;
		}

		public void Stop()
		{
			m_listener.Stop();
			lock (m_lock)
			{
				foreach (Client _c in m_clients.ToArray()) _c.m_tcp.Close();
			}
		}

		/// <summary> 모든 클라이언트에 SERVER_ALERT </summary>
		public void Alert(string text)
		{
			lock (m_lock)
			{
				foreach (Client _c in m_clients) _c.Push("SERVER_ALERT", Clean(text));
			}
		}

		public static void Main(string[] args)
		{
			Server _server = Start(args.Length > 0 ? int.Parse(args[0]) : 9710);
			Console.WriteLine("GameServer on 127.0.0.1:" + _server.Port);
			string _line;
			while ((_line = Console.ReadLine()) != null)
			{
				if (_line.StartsWith("alert ")) _server.Alert(_line.Substring(6));
			}
			Thread.Sleep(Timeout.Infinite);
		}

		private void Accept()
		{
			while (true)
			{
				TcpClient _tcp;
				try { _tcp = m_listener.AcceptTcpClient(); } catch (Exception) { return; }
				Client _c = new Client { m_tcp = _tcp, m_writer = new StreamWriter(_tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true } };
				lock (m_lock) m_clients.Add(_c);
				Thread _thread = new Thread(() => Serve(_c));
				_thread.IsBackground = true;
				_thread.Start();
			}
		}

		private void Serve(Client _c)
		{
			try
			{
				StreamReader _reader = new StreamReader(_c.m_tcp.GetStream(), new UTF8Encoding(false));
				string _line;
				while ((_line = _reader.ReadLine()) != null)
				{
					string _reply = Handle(_c, _line);
					if (_reply != null) _c.Write(_reply);
					foreach (string _later in _c.m_afterReply) _c.Write(_later);
					_c.m_afterReply.Clear();
				}
			}
			catch (Exception) { }
			lock (m_lock)
			{
				m_clients.Remove(_c);
				foreach (Action<Client> _hook in m_onDisconnect) _hook(_c);
			}
			_c.m_tcp.Close();
		}

		private string Handle(Client _c, string _line)
		{
			string[] _tokens = _line.Split('|');
			if (_tokens.Length < 2) return null;
			string _head = _tokens[0] + "|" + _tokens[1] + "|";
			Func<Client, string[], string> _handler;
			lock (m_lock)
			{
				if (!m_handlers.TryGetValue(_tokens[1], out _handler)) return _tokens[0] + "|SERVER_MSG_WRONG_REQUEST|";
				try
				{
					string _payload = _handler(_c, _tokens.Skip(2).ToArray());
					return _payload == null ? null : _head + _payload;
				}
				catch (Fail _f)
				{
					return _tokens[0] + "|" + _f.m_type + "|";
				}
				catch (Exception _e)
				{
					Console.WriteLine("[error] " + _line + " : " + _e.Message);
					return _tokens[0] + "|SERVER_MSG_WRONG_REQUEST|";
				}
			}
		}

		#region 도움 함수
		public static Account NeedLogin(Client _c)
		{
			if (_c.m_account == null) throw new Fail("SERVER_MSG_NEED_LOGIN");
			return _c.m_account;
		}

		/// <summary> 한 토큰으로 쓸 수 있게 '|' 와 줄바꿈을 뺀다 </summary>
		public static string Clean(string _text)
		{
			return (_text ?? string.Empty).Replace("|", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
		}

		public static string Now()
		{
			return DateTime.Now.ToString("yyyy-MM-dd-HH-mm");
		}

		/// <summary> 빈 PNG 를 임시 폴더에 만들고 file:// URL 을 준다 </summary>
		public static string ImageUrl(string _name, int _width = 64, int _height = 64)
		{
			string _dir = Path.Combine(Path.GetTempPath(), "GameServer_img");
			Directory.CreateDirectory(_dir);
			string _path = Path.Combine(_dir, _name);
			// 크기가 바뀌었으면 다시 쓴다 (다른 서버가 읽는 중일 수 있어 옮겨서 바꾼다)
			byte[] _png = BlankPng(_width, _height);
			if (!File.Exists(_path) || !File.ReadAllBytes(_path).AsSpan().SequenceEqual(_png))
			{
				string _tmp = _path + "." + Guid.NewGuid().ToString("N");
				File.WriteAllBytes(_tmp, _png);
				File.Move(_tmp, _path, true);
			}
			return new Uri(_path).AbsoluteUri;
		}

		private static byte[] BlankPng(int _width, int _height)
		{
			MemoryStream _raw = new MemoryStream();
			using (ZLibStream _z = new ZLibStream(_raw, CompressionLevel.Fastest, true))
			{
				byte[] _row = new byte[1 + _width * 4];
				for (int y = 0; y < _height; y++) _z.Write(_row, 0, _row.Length);
			}
			MemoryStream _png = new MemoryStream();
			_png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] _ihdr = new byte[13];
			Big(_ihdr, 0, (uint)_width);
			Big(_ihdr, 4, (uint)_height);
			_ihdr[8] = 8;
			_ihdr[9] = 6;
			Chunk(_png, "IHDR", _ihdr);
			Chunk(_png, "IDAT", _raw.ToArray());
			Chunk(_png, "IEND", new byte[0]);
			return _png.ToArray();
		}

		private static void Big(byte[] _b, int _at, uint _v)
		{
			_b[_at] = (byte)(_v >> 24);
			_b[_at + 1] = (byte)(_v >> 16);
			_b[_at + 2] = (byte)(_v >> 8);
			_b[_at + 3] = (byte)_v;
		}

		private static void Chunk(Stream _s, string _type, byte[] _data)
		{
			byte[] _b = new byte[12 + _data.Length];
			Big(_b, 0, (uint)_data.Length);
			Encoding.ASCII.GetBytes(_type).CopyTo(_b, 4);
			_data.CopyTo(_b, 8);
			uint _crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + _data.Length; i++)
			{
				_crc ^= _b[i];
				for (int k = 0; k < 8; k++) _crc = (_crc & 1) != 0 ? (_crc >> 1) ^ 0xEDB88320 : _crc >> 1;
			}
			Big(_b, 8 + _data.Length, ~_crc);
			_s.Write(_b, 0, _b.Length);
		}
		#endregion

		#region 계정, 값, 공용 값, 로그, 운영자 메일, 돈, 다른 게임
		private void Regist_Core()
		{
			m_handlers["QUICK_JOIN"] = (c, t) =>
			{
				// 새 게스트는 곧 로그인하므로 지금 세션은 로그아웃
				c.m_account = null;
				Account _a = new Account { m_uid = "G" + (m_nextUid++), m_joinDate = Now() };
				foreach (KeyValuePair<string, JsonNode> _kv in Data["new_account"].AsObject()) _a.m_values[_kv.Key] = (string)_kv.Value;
				m_accounts[_a.m_uid] = _a;
				return _a.m_uid;
			};
			m_handlers["QUICK_LOGIN"] = (c, t) =>
			{
				Account _a;
				if (!m_accounts.TryGetValue(t[0], out _a)) throw new Fail("SERVER_MSG_NOT_FOUND_ID");
				return Login(c, _a);
			};
			m_handlers["SOCIAL_LOGIN"] = (c, t) =>
			{
				Account _a = FindSocial(t[0], t[1]);
				if (_a == null) throw new Fail("SERVER_MSG_NOT_FOUND_ID");
				return Login(c, _a);
			};
			m_handlers["SOCIAL_LINK"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				Account _other = FindSocial(t[0], t[1]);
				if (_other != null && _other != _me)
				{
					if (t[2] != "True") throw new Fail("SERVER_MSG_ALREADY_USE_VAL");
					_other.m_socialType = _other.m_socialId = string.Empty;
				}
				_me.m_socialType = t[0];
				_me.m_socialId = t[1];
				return "ok";
			};
			m_handlers["LOG_OUT"] = (c, t) =>
			{
				c.m_account = null;
				return "ok";
			};
			m_handlers["KILL_ME"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				m_accounts.Remove(_me.m_uid);
				Farewells.Add(_me.m_uid + ": " + t[0]);
				Console.WriteLine("[kill_me] " + _me.m_uid + ": " + t[0]);
				c.m_account = null;
				return "ok";
			};
			m_handlers["VALUE_GET"] = (c, t) => NeedLogin(c).Get(t[0]);
			m_handlers["VALUE_SET"] = (c, t) =>
			{
				SetValue(NeedLogin(c), t[0], t[1]);
				return "ok";
			};
			m_handlers["VALUE_ADD"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				int _v = _me.GetInt(t[0]) + int.Parse(t[1]);
				if (_v < 0) throw new Fail("SERVER_MSG_NOT_ENOUGH_VAL");
				_me.m_values[t[0]] = _v.ToString();
				return _v.ToString();
			};
			m_handlers["OFF_LOAD"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				List<string> _keys = t.Length == 0 ? _me.m_values.Keys.ToList() : t.Where(_me.m_values.ContainsKey).ToList();
				return _keys.Count + string.Concat(_keys.Select(_k => "|" + _k + "|" + _me.m_values[_k]));
			};
			m_handlers["OFF_SAVE"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				for (int i = 0; i < int.Parse(t[0]); i++) SetValue(_me, t[1 + i * 2], t[2 + i * 2]);
				return "ok";
			};
			m_handlers["PUBLIC_VALUE"] = (c, t) => PublicValue(string.Join("|", t));
			m_handlers["LOG_ADD"] = (c, t) =>
			{
				int _n;
				Logs.TryGetValue(t[0], out _n);
				Logs[t[0]] = _n + int.Parse(t[1]);
				Console.WriteLine("[log] " + t[0] + " +" + t[1]);
				return "ok";
			};
			m_handlers["MAIL_ADMIN"] = (c, t) =>
			{
				// 받을 주소가 설정되어 있을 때만 받는다
				if (string.IsNullOrEmpty((string)Data["admin_mail"])) return "fail";
				string _mail = "[" + t[2] + "] " + t[0] + ": " + t[1];
				AdminMails.Add(_mail);
				Console.WriteLine("[admin mail to " + (string)Data["admin_mail"] + "] " + _mail);
				return "ok";
			};
			m_handlers["INVEN_MONEY"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				return _me.GetInt("gem") + "|" + _me.GetInt("gold") + "|" + _me.GetInt("heart") + "|" + _me.GetInt("heart2");
			};
			m_handlers["OFFERWALL_VER"] = (c, t) => "ok|" + (string)Data["offerwall"]["ver"];
			m_handlers["OFFERWALL_LIST"] = (c, t) =>
			{
				// 게임마다: 이름, 스토어 id, 방향, 아이콘 URL, 아이콘 애니 프레임 수 (시드 데이터의 값)
				JsonArray _games = Data["offerwall"]["games"].AsArray();
				string _store = t.Length > 0 && t[0] == "apple" ? "apple" : "google";
				StringBuilder _sb = new StringBuilder("ok|" + _games.Count);
				foreach (JsonNode _g in _games)
				{
					string _icon = (string)_g["icon"];
					string _ext = Path.GetExtension(_icon);
					string _base = _icon.Substring(0, _icon.Length - _ext.Length);
					ImageUrl(_base + "_i" + _ext, 128, 128);
					ImageUrl(_base + "_l" + _ext, 256, 64);
					ImageUrl(_base + "_a" + _ext, 256, 64);
					_sb.Append("|" + (string)_g["name"] + "|" + (string)_g[_store] + "|" + (string)_g["orientation"] + "|" + ImageUrl(_icon) + "|" + (int)_g["frames"]);
				}
				return _sb.ToString();
			};
		}

		private Account FindSocial(string _type, string _id)
		{
			if (string.IsNullOrEmpty(_id)) return null;
			return m_accounts.Values.FirstOrDefault(_a => _a.m_socialType == _type && _a.m_socialId == _id);
		}

		/// <summary> 로그인 응답: uid|타입|소셜id|가입일|닉|gem|gold|heart|heart2|login_reward|최근접속|새메일수 </summary>
		private string Login(Client _c, Account _a)
		{
			if (_c.m_account != null && _c.m_account != _a) throw new Fail("SERVER_MSG_LOG_OUT_FIRST");
			_c.m_account = _a;
			foreach (Action<Account> _hook in m_onLogin) _hook(_a);
			string _reply = string.Join("|", _a.m_uid, string.IsNullOrEmpty(_a.m_socialType) ? "guest" : _a.m_socialType, _a.m_socialId, _a.m_joinDate,
				_a.Get("nick"), _a.GetInt("gem"), _a.GetInt("gold"), _a.GetInt("heart"), _a.GetInt("heart2"), _a.GetInt("login_reward"),
				string.IsNullOrEmpty(_a.m_lastLogin) ? _a.m_joinDate : _a.m_lastLogin, m_newMailCount(_a));
			_a.m_lastLogin = Now();
			return _reply;
		}

		/// <summary> 개인 값 쓰기: 닉네임은 계정마다 달라야 한다 </summary>
		public void SetValue(Account _a, string _key, string _value)
		{
			// 빈 닉은 아무도 갖지 않은 것; 순위표에 시드된 닉도 이미 쓰는 것
			if (_key == "nick" && _value != string.Empty && (RankNickSeeded(_value) || m_accounts.Values.Any(_o => _o != _a && _o.Get("nick") == _value))) throw new Fail("SERVER_MSG_ALREADY_USE_VAL");
			_a.m_values[_key] = Clean(_value);
		}

		private string PublicValue(string _key)
		{
			if (_key == "login_goods")
			{
				// login_goods|개수|LoN|id:count|...
				JsonArray _goods = Data["login_goods"].AsArray();
				return "login_goods|" + _goods.Count + string.Concat(_goods.Select(_g => "|" + (string)_g[0] + "|" + (string)_g[1]));
			}
			if (_key.StartsWith("event_urls|"))
			{
				// event_urls|개수|제목|이미지 URL|링크 URL|...
				JsonNode _list = Data["event_urls"][_key.Substring(11)];
				if (_list == null) throw new Fail("SERVER_MSG_WRONG_REQUEST");
				JsonArray _banners = _list.AsArray();
				return "event_urls|" + _banners.Count + string.Concat(_banners.Select(_b =>
					"|" + (string)_b["title"] + "|" + ImageUrl((string)_b["img"], (int?)_b["w"] ?? 64, (int?)_b["h"] ?? 64) + "|" + (string)_b["link"]));
			}
			throw new Fail("SERVER_MSG_WRONG_REQUEST");
		}
		#endregion
	}
}
