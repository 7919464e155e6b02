/*
 * Stand-in for the game server's PVP rooms. server_data.json's "pvp" section names the rooms, the
 * start score and the Elo factor k. A room holds up to two seats; two seats are a match. The score
 * is the server's (per account), changed only by a match's result.
 *   PVP_ROOMS -> rooms|free room ids, comma list (rooms with fewer than two seats)
 *   PVP_IN room|moreinfo -> in|ok|score, in|already|score (the account is seated), in|fail;
 *     a second seat pushes PVP_MSG msg|match|enemy uid|score|nick|moreinfo to both (after the reply)
 *   PVP_MSG payload... -> ok; pushes msg|text|payload... to the other seat
 *   PVP_END win|lost|draw|cancel|data -> ok; pushes msg|result|word|mine,enemy to each side (the
 *     word from that side's view; cancel has no scores) and empties the room
 *   PVP_OUT -> out|ok (out|fail when not seated); leaving a match, or disconnecting, cancels it
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		public partial class Account
		{
			public int? m_pvpScore;
		}

		public class PvpSeat
		{
			public Client m_client;
			public Account m_account;
			public string m_info;
		}

		public Dictionary<string, List<PvpSeat>> PvpRooms = new Dictionary<string, List<PvpSeat>>();

		partial void Regist_Pvp()
		{
			foreach (var _id in Data["pvp"]["rooms"].AsArray()) PvpRooms[(string)_id] = new List<PvpSeat>();
			m_onDisconnect.Add(_c => PvpLeave(_c));
			m_handlers["PVP_ROOMS"] = (c, t) => "rooms|" + string.Join(",", PvpRooms.Where(_r => _r.Value.Count < 2).Select(_r => _r.Key));
			m_handlers["PVP_IN"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				if (PvpRooms.Values.Any(_r => _r.Any(_s => _s.m_account == _me))) return "in|already|" + PvpScore(_me);
				List<PvpSeat> _room;
				if (!PvpRooms.TryGetValue(t[0], out _room) || _room.Count >= 2) return "in|fail";
				_room.Add(new PvpSeat { m_client = c, m_account = _me, m_info = t.Length > 1 ? t[1] : string.Empty });
				if (_room.Count == 2)
				{
					_room[0].m_client.Push("PVP_MSG", PvpMatch(_room[1]));
					c.m_afterReply.Add("0|PVP_MSG|" + PvpMatch(_room[0]));
				}
				return "in|ok|" + PvpScore(_me);
			};
			m_handlers["PVP_MSG"] = (c, t) =>
			{
				PvpEnemy(c).m_client.Push("PVP_MSG", "msg|text|" + string.Join("|", t));
				return "ok";
			};
			m_handlers["PVP_END"] = (c, t) =>
			{
				PvpSeat _enemy = PvpEnemy(c);
				List<PvpSeat> _room = PvpRoom(c);
				PvpSeat _me = _room.First(_s => _s.m_client == c);
				double _s = t[0] == "win" ? 1 : t[0] == "lost" ? 0 : t[0] == "draw" ? 0.5 : t[0] == "cancel" ? -1 : throw new Fail("SERVER_MSG_WRONG_REQUEST");
				_room.Clear();
				if (_s < 0)
				{
					foreach (PvpSeat _p in new[] { _me, _enemy }) _p.m_client.Push("PVP_MSG", "msg|result|cancel");
					return "ok";
				}
				int _a = PvpScore(_me.m_account), _b = PvpScore(_enemy.m_account);
				_me.m_account.m_pvpScore = PvpElo(_a, _b, _s);
				_enemy.m_account.m_pvpScore = PvpElo(_b, _a, 1 - _s);
				_me.m_client.Push("PVP_MSG", "msg|result|" + t[0] + "|" + _me.m_account.m_pvpScore + "," + _enemy.m_account.m_pvpScore);
				_enemy.m_client.Push("PVP_MSG", "msg|result|" + (t[0] == "win" ? "lost" : t[0] == "lost" ? "win" : "draw") + "|" + _enemy.m_account.m_pvpScore + "," + _me.m_account.m_pvpScore);
				return "ok";
			};
			m_handlers["PVP_OUT"] = (c, t) => PvpLeave(c) ? "out|ok" : "out|fail";
		}

		public int PvpScore(Account _a)
		{
			return _a.m_pvpScore ?? (int)Data["pvp"]["score"];
		}

		private int PvpElo(int _mine, int _enemy, double _result)
		{
			double _expect = 1 / (1 + Math.Pow(10, (_enemy - _mine) / 400.0));
			return (int)Math.Round(_mine + (int)Data["pvp"]["k"] * (_result - _expect), MidpointRounding.AwayFromZero);
		}

		private string PvpMatch(PvpSeat _s)
		{
			return "msg|match|" + _s.m_account.m_uid + "|" + PvpScore(_s.m_account) + "|" + _s.m_account.Get("nick") + "|" + _s.m_info;
		}

		private List<PvpSeat> PvpRoom(Client _c)
		{
			return PvpRooms.Values.FirstOrDefault(_r => _r.Any(_s => _s.m_client == _c));
		}

		// 대전 중인 상대 (아니면 거절)
		private PvpSeat PvpEnemy(Client _c)
		{
			List<PvpSeat> _room = PvpRoom(_c);
			if (_room == null || _room.Count < 2) throw new Fail("SERVER_MSG_WRONG_REQUEST");
			return _room.First(_s => _s.m_client != _c);
		}

		// 방에서 나간다: 대전 중이었으면 상대에게 취소
		private bool PvpLeave(Client _c)
		{
			List<PvpSeat> _room = PvpRoom(_c);
			if (_room == null) return false;
			if (_room.Count == 2) _room.First(_s => _s.m_client != _c).m_client.Push("PVP_MSG", "msg|result|cancel");
			_room.Clear();
			return true;
		}
	}
}
