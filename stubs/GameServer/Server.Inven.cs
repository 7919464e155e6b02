/*
 * Stand-in for the game server's inventory, shop and packages (part of the GameServer stand-in).
 * Each account has slots [id, count] (at most "stack" per slot, at most "max" slots), filled with
 * the "start" items the first time it is used; money is the account's gem/gold/heart values.
 * Prices and packages come from the "inven" section of server_data.json. A price is paid in the
 * first currency with a positive buy price (gem, gold, heart), as the shop shows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		public partial class Account
		{
			public List<int[]> m_inven;
		}

		static readonly string[] s_money = { "gem", "gold", "heart" };
		// 아이템 표의 돈 행: 0 gold, 1 gem, 2 heart
		static readonly string[] s_moneyById = { "gold", "gem", "heart" };

		JsonObject Inven { get { return Data["inven"].AsObject(); } }

		public List<int[]> Slots(Account _a)
		{
			if (_a.m_inven == null)
			{
				_a.m_inven = new List<int[]>();
				AddItems(_a, Inven["start"].AsArray().Select(_i => new[] { (int)_i[0], (int)_i[1] }));
			}
			return _a.m_inven;
		}

		/// <summary> 모두 들어가면 넣고 true, 칸이 모자라면 그대로 두고 false </summary>
		bool AddItems(Account _a, IEnumerable<int[]> _items)
		{
			int _stack = (int)Inven["stack"];
			List<int[]> _slots = Slots(_a).Select(_s => (int[])_s.Clone()).ToList();
			foreach (int[] _item in _items)
			{
				int _n = _item[1];
				foreach (int[] _s in _slots.Where(_s => _s[0] == _item[0]))
				{
					int _k = Math.Min(_n, _stack - _s[1]);
					_s[1] += _k;
					_n -= _k;
				}
				for (; _n > 0; _n -= _stack) _slots.Add(new[] { _item[0], Math.Min(_n, _stack) });
			}
			if (_slots.Count > (int)Inven["max"]) return false;
			_a.m_inven = _slots;
			return true;
		}

		/// <summary> "id:count,..." 를 준다: 돈(0 gold, 1 gem, 2 heart)은 계정 값에, 나머지는 인벤에. 인벤이 모자라면 아무것도 주지 않고 false </summary>
		bool GiveItems(Account _a, string _items)
		{
			int[][] _list = _items.Split(',').Select(_x => _x.Split(':').Select(int.Parse).ToArray()).ToArray();
			if (!AddItems(_a, _list.Where(_i => _i[0] >= s_moneyById.Length))) return false;
			foreach (int[] _i in _list.Where(_i => _i[0] < s_moneyById.Length)) _a.m_values[s_moneyById[_i[0]]] = (_a.GetInt(s_moneyById[_i[0]]) + _i[1]).ToString();
			return true;
		}

		/// <summary> 인벤 JSON|gem </summary>
		string InvenData(Account _a)
		{
			JsonArray _list = new JsonArray(Slots(_a).Select(_s => (JsonNode)new JsonObject { ["id"] = _s[0], ["count"] = _s[1] }).ToArray());
			return new JsonObject { ["max"] = (int)Inven["max"], ["item_list"] = _list }.ToJsonString() + "|" + _a.GetInt("gem");
		}

		JsonNode Price(string _uid)
		{
			return Inven["price"].AsArray().FirstOrDefault(_p => _p["uid"].ToString() == _uid);
		}

		/// <summary> _count 개 값을 치른다: null 이면 치렀고, 아니면 모자라거나(화폐 이름) 살 수 없는("fail") 이유 </summary>
		string Pay(Account _a, JsonNode _price, int _count, Func<bool> _give)
		{
			string _m = s_money.FirstOrDefault(_k => (int)_price["buy_" + _k] > 0);
			if (_m == null || _count <= 0) return "fail";
			int _cost = (int)_price["buy_" + _m] * _count;
			if (_a.GetInt(_m) < _cost) return _m;
			if (!_give()) return "full";
			_a.m_values[_m] = (_a.GetInt(_m) - _cost).ToString();
			return null;
		}

		partial void Regist_Inven()
		{
			m_handlers["INVEN_DB"] = (c, t) =>
			{
				NeedLogin(c);
				return "ok|" + Inven["price"].ToJsonString();
			};
			m_handlers["INVEN_NOW"] = (c, t) => "ok|" + InvenData(NeedLogin(c));
			m_handlers["INVEN_SELL"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				string[] _item = t[0].Split(':');
				JsonNode _price = Price(_item[0]);
				int _id = int.Parse(_item[0]), _n = int.Parse(_item[1]);
				List<int[]> _slots = Slots(_me);
				if (_price == null || !(bool)_price["is_sell"] || _n <= 0 || _slots.Where(_s => _s[0] == _id).Sum(_s => _s[1]) < _n) return "fail";
				for (int i = _slots.Count - 1, _left = _n; i >= 0 && _left > 0; i--)
				{
					if (_slots[i][0] != _id) continue;
					int _k = Math.Min(_left, _slots[i][1]);
					_slots[i][1] -= _k;
					_left -= _k;
				}
				_slots.RemoveAll(_s => _s[1] == 0);
				foreach (string _m in s_money) _me.m_values[_m] = (_me.GetInt(_m) + (int)_price["sell_" + _m] * _n).ToString();
				return "ok|" + InvenData(_me);
			};
			m_handlers["INVEN_BUY"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				string[] _item = t[0].Split(':');
				JsonNode _price = Price(_item[0]);
				int _n = int.Parse(_item[1]);
				if (_price == null || !(bool)_price["is_buy"]) return "buy|fail";
				return "buy|" + (Pay(_me, _price, _n, () => AddItems(_me, new[] { new[] { int.Parse(_item[0]), _n } })) ?? "ok|" + InvenData(_me));
			};
			m_handlers["PAKAGE_DB"] = (c, t) =>
			{
				NeedLogin(c);
				JsonArray _list = Inven["pakage"].DeepClone().AsArray();
				foreach (JsonNode _p in _list) _p["img_url"] = ImageUrl((string)_p["img_url"], 512, 128);
				return "db|" + _list.ToJsonString();
			};
			m_handlers["PAKAGE_BUY"] = (c, t) =>
			{
				Account _me = NeedLogin(c);
				JsonNode _p = Inven["pakage"].AsArray().FirstOrDefault(_x => (string)_x["pid"] == t[0]);
				if (_p == null) return "buy|fail";
				IEnumerable<int[]> _items = ((string)_p["data"]).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(_x => _x.Split(':').Select(int.Parse).ToArray());
				return Pay(_me, _p, 1, () => AddItems(_me, _items)) == null ? "buy|ok|" + InvenData(_me) : "buy|fail";
			};
		}
	}
}
