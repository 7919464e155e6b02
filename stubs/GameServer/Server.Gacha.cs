/*
 * Stand-in for the game server's gacha boxes and daily attendance. Seed data "gacha": per box type a
 * list of [items "id:amount,...", whole-number weight, result text]. GACHA_MSG replies the list
 * (count, then items|weight per entry); GACHA draws one entry by weight, puts its items in the
 * inventory and replies its result text and the player's gem count. The first login of a day
 * advances login_reward, the attendance slot, round the login_goods slots, and gives that slot's
 * goods (an account's first login gives the first slot's).
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		public Random m_gachaRandom = new Random();

		partial void Regist_Gacha()
		{
			m_handlers["GACHA_MSG"] = (c, t) =>
			{
				NeedLogin(c);
				JsonArray _list = GachaList(t[0]);
				return _list.Count + string.Concat(_list.Select(_e => "|" + (string)_e[0] + "|" + (int)_e[1]));
			};
			m_handlers["GACHA"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				JsonArray _list = GachaList(t[0]);
				int _roll = m_gachaRandom.Next(_list.Sum(_e => (int)_e[1]));
				JsonNode _prize = _list.First(_e => (_roll -= (int)_e[1]) < 0);
				if (!GiveItems(_me, (string)_prize[0])) throw new Fail("SERVER_MSG_NOT_ENOUGH_VAL");
				return (string)_prize[2] + "|" + _me.GetInt("gem");
			};
			m_onLogin.Add(_a =>
			{
				string _last = string.IsNullOrEmpty(_a.m_lastLogin) ? _a.m_joinDate : _a.m_lastLogin;
				JsonArray _goods = Data["login_goods"].AsArray();
				bool _isNewDay = _last.Substring(0, 10) != Now().Substring(0, 10);
				if (_isNewDay)
					_a.m_values["login_reward"] = ((_a.GetInt("login_reward") + 1) % _goods.Count).ToString();
				// 그날 출석한 칸(첫 로그인이면 첫 칸)의 상품
				if (_isNewDay || string.IsNullOrEmpty(_a.m_lastLogin))
					GiveItems(_a, (string)_goods[_a.GetInt("login_reward")][1]);
			});
		}

		private JsonArray GachaList(string _type)
		{
			JsonNode _list = Data["gacha"][_type];
			if (_list == null) throw new Fail("SERVER_MSG_WRONG_REQUEST");
			return _list.AsArray();
		}
	}
}
