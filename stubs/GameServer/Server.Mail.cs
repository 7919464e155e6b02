/*
 * Stand-in for the game server's mailbox, coupons and ranking reward mails. Seed data "mail":
 * "welcome" (the mails a new account finds: [sender id, nick, title with its v:/m:/i: prefix, text,
 * items "id:count,..."]), "coupons" (code -> group, name, until yyyy-MM-dd, items, single: one
 * account ever), "rank_reward" (per rank table [[last rank or 0 for any, gem], ...]).
 *   MAIL_LIST start|length -> count|id|date|new|sender id|nick|title|items|... (newest first)
 *   MAIL_GET id -> nick|title|text|items
 *   MAIL_READ id|id... -> ok (the new ones' items go to the inventory and they are read) or fail (no room)
 *   MAIL_DEL id|id... -> ok
 *   COUPON code -> fake|dateover|used|already_pre|NAME|already_etc|success (its items come as a mail;
 *   an account uses one coupon per group)
 * The first login after a rank table's weekly reset mails "i:Rank [date-table,RANK,0]" with "gem:N"
 * to an account that scored, and clears its points. The login reply's new-mail count is the box's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		public class Mail
		{
			public int m_id;
			public string m_date, m_senderId, m_nick, m_title, m_text, m_items;
			public bool m_isNew = true;
		}

		public partial class Account
		{
			public List<Mail> m_mails;
			public Dictionary<string, string> m_couponGroups = new Dictionary<string, string>();
		}

		public HashSet<string> m_usedCoupons = new HashSet<string>();
		private int m_nextMail = 1;

		/// <summary> 우편함 (새 계정은 환영 메일로 채운다) </summary>
		public List<Mail> Box(Account _a)
		{
			if (_a.m_mails == null)
			{
				_a.m_mails = new List<Mail>();
				foreach (JsonNode _m in Data["mail"]["welcome"].AsArray())
					SendMail(_a, (string)_m[0], (string)_m[1], (string)_m[2], (string)_m[3], (string)_m[4]);
			}
			return _a.m_mails;
		}

		public Mail SendMail(Account _a, string _senderId, string _nick, string _title, string _text, string _items)
		{
			Mail _mail = new Mail { m_id = m_nextMail++, m_date = Now(), m_senderId = _senderId, m_nick = Clean(_nick), m_title = Clean(_title), m_text = Clean(_text), m_items = _items };
			Box(_a).Insert(0, _mail);
			return _mail;
		}

		partial void Regist_Mail()
		{
			m_newMailCount = _a => Box(_a).Count(_m => _m.m_isNew);
			m_handlers["MAIL_LIST"] = (c, t) =>
			{
				List<Mail> _box = Box(NeedLogin(c));
				return _box.Count + string.Concat(_box.Skip(int.Parse(t[0])).Take(int.Parse(t[1])).Select(_m =>
					string.Join("|", "", _m.m_id, _m.m_date, _m.m_isNew ? "true" : "false", _m.m_senderId, _m.m_nick, _m.m_title, _m.m_items)));
			};
			m_handlers["MAIL_GET"] = (c, t) =>
			{
				Mail _m = Box(NeedLogin(c)).FirstOrDefault(_x => _x.m_id.ToString() == t[0]);
				if (_m == null) throw new Fail("SERVER_MSG_WRONG_REQUEST");
				return string.Join("|", _m.m_nick, _m.m_title, _m.m_text, _m.m_items);
			};
			m_handlers["MAIL_READ"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				List<Mail> _new = Box(_me).Where(_m => _m.m_isNew && t.Contains(_m.m_id.ToString())).ToList();
				string _items = string.Join(",", _new.Select(_m => _m.m_items).Where(_i => _i != string.Empty)).Replace("gem:", "1:");
				if (_items != string.Empty && !GiveItems(_me, _items)) return "fail";
				foreach (Mail _m in _new) _m.m_isNew = false;
				return "ok";
			};
			m_handlers["MAIL_DEL"] = (c, t) =>
			{
				Box(NeedLogin(c)).RemoveAll(_m => t.Contains(_m.m_id.ToString()));
				return "ok";
			};
			m_handlers["COUPON"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				JsonNode _cp = Data["mail"]["coupons"][t[0]];
				if (_cp == null) return "fake";
				if (string.CompareOrdinal((string)_cp["until"], DateTime.Now.ToString("yyyy-MM-dd")) < 0) return "dateover";
				if (m_usedCoupons.Contains(t[0])) return "used";
				string _group = (string)_cp["group"], _used;
				if (_me.m_couponGroups.TryGetValue(_group, out _used))
					return _group == "pre" ? "already_pre|" + (string)Data["mail"]["coupons"][_used]["name"] : "already_etc";
				_me.m_couponGroups[_group] = t[0];
				if ((bool?)_cp["single"] == true) m_usedCoupons.Add(t[0]);
				SendMail(_me, "admin", "운영자", "i:" + (string)_cp["name"], "쿠폰 " + t[0], (string)_cp["items"]);
				return "success";
			};
			m_onLogin.Add(RankReward);
		}

		// 지난 로그인 뒤에 주간 순위가 초기화되었으면 그 순위의 보상 메일
		private void RankReward(Account _a)
		{
			if (string.IsNullOrEmpty(_a.m_lastLogin)) return;
			DateTime _last = DateTime.ParseExact(_a.m_lastLogin, "yyyy-MM-dd-HH-mm", CultureInfo.InvariantCulture).ToUniversalTime();
			foreach (KeyValuePair<string, JsonNode> _kv in Data["mail"]["rank_reward"].AsObject())
			{
				JsonNode _table = Data["rank"]?[_kv.Key];
				if (_table == null || _a.GetInt(_kv.Key) <= 0) continue;
				DateTime _reset = DateTime.UtcNow.Date.AddHours((int)_table["reset_hour"]);
				while (_reset.DayOfWeek.ToString() != (string)_table["reset_day"] || _reset > DateTime.UtcNow) _reset = _reset.AddDays(-1);
				if (_last >= _reset) continue;
				int _rank = RankList(_kv.Key, _a).FindIndex(_e => _e.m_account == _a) + 1;
				JsonNode _tier = _kv.Value.AsArray().First(_r => (int)_r[0] == 0 || _rank <= (int)_r[0]);
				SendMail(_a, "admin", "운영자", "i:Rank [" + _reset.ToString("yyyy-MM-dd") + "-" + _kv.Key + "," + _rank + ",0]", "", "gem:" + (int)_tier[1]);
				_a.m_values[_kv.Key] = "0";
			}
		}
	}
}
