/*
 * Requests the mail list from the server and, when the reply event arrives, reads each mail's
 * tokens in order. Any mail whose title holds "Rank" is treated as a past ranking reward. A "gem"
 * reward grants stars, deletes the mail and shows a result popup. m_mail_length carries the
 * requested count from LoadMailList to the parser.
 */
using UnityEngine;
using System;

public class RankingEmailReceiver : MonoBehaviour, MonoBehaviour_Event {
	int m_mail_length;
	int m_mail_full;

	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
		// The loop body runs once: the trailing break leaves it after the switch, and only
		// MAIL_LIST messages are handled.
		do {
			switch(_msg_type) {
			case MSG_TYPE.MAIL_LIST:
				MailParsing(_msg);
				break;
			}
			break;
		} while(true);
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	/** 메일 리스트를 요청하고 순차적으로 파싱한다. */
	public void LoadMailList(int _startPos, int _length)
    {
		// Stored here because the reply only reports the total mail count, and parsing must stop
		// at the number requested.
		m_mail_length = _length;
		Net_ST.I.Call_MailList(this, _startPos, _length);
	}

    void MailParsing(MSG_paser msg)
    {
        // The first token is the total mail count, and the loop reads min(total, requested) mails.
        // For example, a total of 7 with 5 requested parses 5.
        m_mail_full = int.Parse(msg.NextToken());
        for (int i = 0; i < Math.Min(m_mail_full, m_mail_length); i++)
        {
            try
            {
                string mail_id = msg.NextToken();
                // An empty id means the reply ran out of mails before the expected count.
                if (string.IsNullOrEmpty(mail_id))
                {
                    break;
                }
                // All seven tokens of a mail are read in this order so the tokenizer stays aligned
                // with the next mail, even though only id, title and data are passed on.
                string mail_id_parent = msg.NextToken();
                bool mail_is_read = bool.Parse(msg.NextToken());
                string mail_inven_json = msg.NextToken();
                string mail_message_code = msg.NextToken();
                string mail_title = msg.NextToken();
                string mail_data = msg.NextToken().Trim();
                ReceiveRankingInfo(mail_id, mail_title, mail_data);
            }
            catch (Exception e)
            {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                // The failing row index is logged, and then the exception is rethrown, which stops
                // parsing of the remaining mails.
                throw;
            }
        }
    }

	void ReceiveRankingInfo(string mail_id, string title, string data)
    {
		if( title.Contains("Rank") )
        {

			//ex) Rank [2016-12-05 09:44-2,20._3] - gem:50
			// Rank [2016-12-05 09:44-100_sec_space,300000,0]
			// Rank [2016-12-05 09:44-10_wave,20]
			int start = -1;
			int end = -1;
			// Keeps the last '[' and the last ']' in the title, so the text between them is the
			// mode and rank part.
			for (int i = 0; i < title.Length; i++) {
				if (title[i] == '[') {
					start = i;
				} else if (title[i] == ']') {
					end = i;
				}
			}

			Debug.Log ("메일 : " + title + " - " + data);
			// Example: the title "Rank [x,20]" gives "x,20", which splits into { "x", "20" }, so
			// rank is 20. The title must contain both brackets and a comma, or Substring and the
			// index into the array throw.
			string mode_rank = title.Substring(start + 1, end - start - 1);
			string[] mode_rank_arr = mode_rank.Split (',');
			int rank = int.Parse (mode_rank_arr[1]);

			// data is expected as "kind:amount". For example, "gem:50" grants 50 stars and deletes
			// the mail on the server.
			string[] arr = data.Split (':');
			if(arr[0] == "gem")
            {
				Singleton<GameManager>.Instance.GetStar(int.Parse (arr[1]), true);
				Net_ST.I.Call_MailDel(this, mail_id);
			}

            // Ranks above 100 show only the star amount, and ranks up to 100 also show the rank
            // line. arr[1] is read here whatever the reward kind, so data needs a colon.
            if(rank > 100) {
				STM.I.PopupOk (this, Singleton<GameManager>.Instance.PopupParent(), "지난 랭킹 게임", STM.I.Trans ("별") + " : " + arr [1]);
			} else {
				STM.I.PopupOk (this, Singleton<GameManager>.Instance.PopupParent(), "지난 랭킹 게임", "Rank : " + mode_rank_arr[1] + "\r\n" + STM.I.Trans ("별") + " : " + arr [1]);
			}
		}
	}
}
