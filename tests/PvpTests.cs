// The PVP test panel (MainTestScene, opened from the lobby) against a second player that is a raw
// protocol peer on the same server.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Xunit;

/// <summary>
/// Each test opens the lobby's hidden PVP panel and plays the second side through a Peer on the
/// same in-process server, so both sides of a match can be checked.
/// </summary>
public class PvpTests
{
	const string P = "MainTestScene/PVP/", PP = "MainTestScene/PopupParent/";

	/// <summary>
	/// Peer speaks the server's line protocol directly. Every line is fields joined by '|'. A
	/// request carries its own sequence number first, its reply begins with that same number, and a
	/// push begins with 0.
	/// </summary>
	sealed class Peer : IDisposable
	{
		readonly TcpClient m_tcp;
		readonly StreamReader m_r;
		readonly StreamWriter m_w;
		/// <summary>
		/// Lines read while Next waits for a different prefix. Push serves them first, so nothing
		/// that arrived early is lost.
		/// </summary>
		readonly System.Collections.Generic.Queue<string> m_pushes = new();
		/// <summary>
		/// Last sequence number used. It is pre-incremented, so the first request is numbered 1.
		/// </summary>
		int m_seq;
		public string Uid;

		public Peer(int port, string nick)
		{
			// With the 5000 ms receive timeout, a reply or push that never comes makes ReadLine
			// throw instead of blocking the test forever.
			m_tcp = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 };
			m_r = new StreamReader(m_tcp.GetStream(), new UTF8Encoding(false));
			// AutoFlush sends each request at once. If a request stayed in the buffer, Next would
			// wait for a reply to something the server never received.
			m_w = new StreamWriter(m_tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
			// The order matters. The join reply's payload becomes the uid, the login uses it, and
			// only then is the nick set that the other side shows for the enemy.
			Uid = Ask("QUICK_JOIN|pc_web");
			Ask("QUICK_LOGIN|" + Uid);
			Ask("VALUE_SET|nick|" + nick);
		}

		/// <summary>Sends a request and returns its reply's tokens after the type, or the error type (pushes on the way are kept for Push).</summary>
		public string Ask(string request)
		{
			m_w.WriteLine(++m_seq + "|" + request);
			// Splitting into at most three fields keeps the payload whole: "3|T|a|b" gives "3",
			// "T" and "a|b". Matching "3|" rather than "3" keeps a reply numbered 30 from being
			// taken for 3.
			var parts = Next(m_seq + "|").Split('|', 3);
			// For an error reply, its type is returned in place of a payload, so callers detect
			// failures by comparing that string.
			return parts[1].StartsWith("SERVER_MSG_") ? parts[1] : parts[2];
		}

		/// <summary>The next push's tokens after the type.</summary>
		public string Push() => (m_pushes.Count > 0 ? m_pushes.Dequeue() : Next("0|")).Split('|', 3)[2];

		string Next(string prefix)
		{
			string line;
			while (!(line = m_r.ReadLine()).StartsWith(prefix))
				m_pushes.Enqueue(line);
			return line;
		}

		/// <summary>
		/// Closing the socket is how a test makes this player leave. The last test shows the server
		/// then cancelling the match.
		/// </summary>
		public void Dispose() => m_tcp.Close();
	}

	static Harness Open()
	{
		var h = new Harness("DrillerMain");
		Lobby.Ready(h, 0);
		h.Run("call DrillerMain Show_Test");
		Assert.True(h.RunUntil(() => h.Find(P + "Sample_PVP_TOGGLE") != null), h.Show());
		return h;
	}

	/// <summary>Waits for the OK popup, returns "title: text" and taps its OK.</summary>
	static string TakePopup(Harness h)
	{
		Assert.True(h.RunUntil(() => h.Find(PP + "PopupOk(Clone)") != null), h.Show());
		h.Frames(15);
		string s = h.LabelText(PP + "PopupOk(Clone)/Label_title") + ": " + h.LabelText(PP + "PopupOk(Clone)/Label_text");
		h.Run("tap " + PP + "PopupOk(Clone)/BtnOk");
		// Waiting for the popup to close keeps the next TakePopup from reading this same popup
		// again.
		Assert.True(h.RunUntil(() => h.Find(PP + "PopupOk(Clone)") == null));
		return s;
	}

	/// <summary>
	/// Find is checked first so a missing object is not dereferenced. activeInHierarchy is false
	/// whenever a parent is inactive.
	/// </summary>
	static bool Active(Harness h, string name) => h.Find(P + name) != null && h.Find(P + name).activeInHierarchy;

	/// <summary>From OFF with room 1 chosen: I join, then the peer joins and both get the match.</summary>
	static void Match(Harness h, Peer peer)
	{
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		Assert.Equal("PVP_IN: 1 방에 입장", TakePopup(h));
		peer.Ask("PVP_IN|1|kr");
		Assert.StartsWith("msg|match|", peer.Push());
		Assert.True(h.RunUntil(() => Active(h, "Panel_Battle")), h.Show());
	}

	[Fact]
	public void Rooms_join_and_match_show_both_players()
	{
		using var h = Open();
		using var peer = new Peer(h.Server.Port, "Rival");
		// 1200 differs from the 1000 the player has, so the enemy score label can be told apart
		// from mine.
		lock (h.Server.m_lock) h.Server.m_accounts[peer.Uid].m_pvpScore = 1200;
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		// The toggle cycles. The first tap fetches the room list and picks room 1, the second
		// joins it, and a later one leaves.
		Assert.Equal("PVP_ROOM: [1,2,3]\n중에 [1]방 선택", TakePopup(h));
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		Assert.Equal("PVP_IN: 1 방에 입장", TakePopup(h));
		Assert.Equal("1000", h.LabelText(P + "Label_elo_me"));
		Assert.True(Active(h, "Label_elo_me") && Active(h, "Ani_pvp") && !Active(h, "Label_elo_enemy"));

		peer.Ask("PVP_IN|1|kr");
		// The match push gives the peer my uid, score, nick and flag, in that order.
		Assert.Equal("msg|match|" + Net_ST.I.LOADTEXT("LOGIN_UID") + "|1000|" + STD.I.m_myNick + "|" + Net_ST.I.m_FLAG, peer.Push());
		Assert.True(h.RunUntil(() => Active(h, "Panel_Battle")), h.Show());
		Assert.Equal(new[] { "1000", "1200", "Rival", "kr" },
			new[] { "Label_elo_me", "Label_elo_enemy", "Label_nick_enemy", "Label_moreinfo_enemy" }.Select(l => h.LabelText(P + l)));
		Assert.False(Active(h, "Ani_pvp"));
	}

	[Fact]
	public void In_battle_emotions_messages_and_data_reach_the_other_side()
	{
		using var h = Open();
		using var peer = new Peer(h.Server.Port, "Rival");
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		TakePopup(h);
		Match(h, peer);

		peer.Ask("PVP_MSG|E|2");
		Assert.True(h.RunUntil(() => Active(h, "Ani_emotion")));
		Assert.Equal("PVE_EMOTION_2", h.Get<AF_SPRITE_ANI>(P + "Ani_emotion").GetAnimationName());
		h.Run("tap " + P + "Panel_Battle/Emo,1");
		Assert.Equal("msg|text|E|1", peer.Push());

		// Both buttons share the text popup, and what is typed is sent prefixed with M or D.
		foreach (var (button, text, sent) in new[] { ("Sample_SEND_MESSAGE", "hello", "M|hello"), ("Sample_SEND_DATA", "hp=30", "D|hp=30") })
		{
			h.Run("tap " + P + "Panel_Battle/" + button);
			h.Run("type " + PP + "PopupText(Clone)/Input_text " + text);
			h.Run("tap " + PP + "PopupText(Clone)/BtnOk");
			Assert.Equal("msg|text|" + sent, peer.Push());
		}
		peer.Ask("PVP_MSG|M|hi there");
		Assert.Equal("Rival's message: hi there", TakePopup(h));
		peer.Ask("PVP_MSG|D|x=1");
		Assert.Equal("Rival's data: x=1", TakePopup(h));
	}

	[Fact]
	public void Results_show_old_and_new_scores_on_both_sides_and_reset_the_panel()
	{
		using var h = Open();
		using var peer = new Peer(h.Server.Port, "Rival");
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		TakePopup(h);
		// Scores carry over between rounds, and the same number of points moves both ways. A win
		// takes 1000/1000 to 1016/984, a loss moves 17 each way to 999/1001, and a draw keeps
		// both.
		var results = new[]
		{
			("Sample_PVP_WIN", "PVP win!! ^-^: me:1000=>1016\nRival:1000=>984"),
			("Sample_PVP_LOST", "PVP lost!! T^T: me:1016=>999\nRival:984=>1001"),
			("peer draw", "PVP draw!!: PVP 비겼음... ㅍ_ㅍ \n me: 999=>999\nRival:1001=>1001"),
			("Sample_PVP_CANCEL", "PVP cancelled!!: PVP 없던일로 하자... ㅍ_ㅍ ?!??!!"),
		};
		foreach (var (button, popup) in results)
		{
			Match(h, peer);
			// No button of mine ends in a draw; the peer ends it by sending PVP_END with draw.
			if (button == "peer draw")
				peer.Ask("PVP_END|draw|x");
			else
				h.Run("tap " + P + "Panel_Battle/" + button);
			Assert.Equal(popup, TakePopup(h));
			// Left unread, this push is what the next round's Match would take for the match
			// notice.
			peer.Push();	// the peer's own result
			Assert.True(h.RunUntil(() => !Active(h, "Panel_Battle") && !Active(h, "Label_elo_me")), h.Show());
			// Each result returns the state to OFF, which is what lets the next Match join again.
			Assert.Equal(NetBattle.PVP_STATE.OFF, Net_ST.I.PVP_INFO.STATE);
		}

		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		Assert.Equal("PVP_IN: 1 방에 입장", TakePopup(h));
		// 999 is the score the lost round set, kept through the draw and the cancel.
		Assert.Equal("999", h.LabelText(P + "Label_elo_me"));
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		Assert.Equal("PVP_OUT: 1 방에서 퇴장.", TakePopup(h));
	}

	[Fact]
	public void A_full_room_refuses_a_second_joiner_is_matched_and_a_leaving_enemy_cancels()
	{
		using var h = Open();
		using var a = new Peer(h.Server.Port, "PeerA");
		using var b = new Peer(h.Server.Port, "PeerB");
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		TakePopup(h);
		a.Ask("PVP_IN|1|");
		b.Ask("PVP_IN|1|");
		// B's join filled room 1 and paired it with A, so room 1 now holds two players and my join
		// is refused.
		b.Push();	// matched with PeerA
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		Assert.Equal("PVP_IN: 1 입장 실패", TakePopup(h));

		a.Dispose();
		b.Push();	// the match is cancelled: room 1 is free again
		// B waits alone in room 1 again, so my join is accepted this time and pairs us.
		b.Ask("PVP_IN|1|");
		h.Run("tap " + P + "Sample_PVP_TOGGLE");
		Assert.Equal("PVP_IN: 1 방에 입장", TakePopup(h));
		Assert.True(h.RunUntil(() => Active(h, "Panel_Battle")), h.Show());
		Assert.StartsWith("msg|match|", b.Push());
		// The enemy leaving mid-battle shows me the same popup as the cancel button does.
		b.Ask("PVP_OUT");
		Assert.Equal("PVP cancelled!!: PVP 없던일로 하자... ㅍ_ㅍ ?!??!!", TakePopup(h));
	}
}
