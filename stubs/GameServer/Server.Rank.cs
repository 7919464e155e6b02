/*
 * Stand-in for the game server's rankings. Each table of server_data.json's "rank" section has
 * reward tiers [condition text, value, "id:count,..."], seeded players [nick, points], and the day
 * and UTC hour its week ends (the reset date it hands out). A table holds its seeded players and every
 * account with a nick, ranked by points (the account's value under the table's name); seeded nicks
 * count as taken (SetValue).
 *   RANK_INFO type -> tier count|condition|value|items|...|reset date (yyyy-MM-dd-HH, UTC)
 *   RANK_MY type|start|length -> my rank:my points|user count|row count|nick|points|...
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		partial void Regist_Rank()
		{
			m_handlers["RANK_INFO"] = (c, t) =>
			{
				JsonNode _table = RankTable(t[0]);
				JsonArray _tiers = _table["rewards"].AsArray();
				DateTime _reset = DateTime.UtcNow.Date.AddHours((int)_table["reset_hour"]);
				while (_reset.DayOfWeek.ToString() != (string)_table["reset_day"] || _reset <= DateTime.UtcNow) _reset = _reset.AddDays(1);
				return _tiers.Count + string.Concat(_tiers.Select(_r => "|" + (string)_r[0] + "|" + (int)_r[1] + "|" + (string)_r[2])) + "|" + _reset.ToString("yyyy-MM-dd-HH");
			};
			m_handlers["RANK_MY"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				var _list = RankList(t[0], _me);
				var _page = _list.Skip(int.Parse(t[1])).Take(int.Parse(t[2])).ToList();
				return (_list.FindIndex(_e => _e.m_account == _me) + 1) + ":" + _me.GetInt(t[0]) + "|" + _list.Count + "|" + _page.Count + string.Concat(_page.Select(_e => "|" + _e.m_nick + "|" + _e.m_point));
			};
		}

		private JsonNode RankTable(string _type)
		{
			JsonNode _table = Data["rank"][_type];
			if (_table == null) throw new Fail("SERVER_MSG_WRONG_REQUEST");
			return _table;
		}

		/// <summary> 순위표: 시드 플레이어와 닉이 있는 계정(와 나), 점수 높은 순 </summary>
		private List<(string m_nick, int m_point, Account m_account)> RankList(string _type, Account _me)
		{
			var _seed = RankTable(_type)["users"].AsArray().Select(_u => ((string)_u[0], (int)_u[1], (Account)null));
			var _players = m_accounts.Values.Where(_a => _a == _me || _a.Get("nick") != string.Empty).Select(_a => (_a.Get("nick"), _a.GetInt(_type), _a));
			return _seed.Concat(_players).OrderByDescending(_e => _e.Item2).ToList();
		}

		/// <summary> 순위표에 시드된 닉은 계정이 쓸 수 없다 </summary>
		private bool RankNickSeeded(string _nick)
		{
			return Data["rank"].AsObject().Any(_t => _t.Value["users"].AsArray().Any(_u => (string)_u[0] == _nick));
		}
	}
}
