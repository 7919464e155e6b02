/*
 * Shows one leaderboard. Init sends a reward-rules request and a request for the first 20 ranks,
 * and both replies arrive through Event. Parsing_Reward turns the RANK_INFO reply into
 * m_listReward and the reset countdown, and keeps its text for the reward-tier popup. Parsing_Rank
 * turns the RANK_MY reply into the player's header and cloned rows. Set_ICON matches each rank or
 * score against m_listReward, so icons appear only once the rules are parsed. m_UI_SATATE controls
 * closing: only READY_TOUCH accepts back or Close, and Closed destroys the object after the fade.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System;

public class ScriptPopupRanking : MonoBehaviour, MonoBehaviour_Event
{
    public enum ROW_TYPE
    {
        ITEM, MSG, VISIT
    }
    public enum UI_STATE
    {
        CREATED, READY_TOUCH, CLOSE_ANI, CLOSED
    }
    /// <summary>
    /// Runs CREATED, READY_TOUCH, CLOSE_ANI, CLOSED in that order; Close acts only in READY_TOUCH,
    /// so input during the opening tween, or a second close, is ignored.
    /// </summary>
    public UI_STATE m_UI_SATATE;
    /// <summary>
    /// Set when rows are added; Update clears it and lays the table out on the next frame.
    /// </summary>
    bool m_tableRepaint;
    public UILabel m_titleLabel;
    public UILabel m_finishDayLabel;
    public GameObject m_sprite_shadow;
    public GameObject m_item_panel;
    public GameObject m_item_table;
    /// <summary>
    /// Template row cloned once per rank; Start hides it so only the clones show.
    /// </summary>
    public GameObject m_row_rank;
    public UILabel m_info_full_user;
    public UILabel m_my_rank;
    public UILabel m_my_nick;
    public UILabel m_my_point;
    public GameObject m_my_reward;

    public struct item_obj
    {
        public ROW_TYPE type;
        public string mail_id;
        public DateTime date;
        public bool is_new;
        public string sander_id;
        public string sander_nick;
        public string title;
        public string text;
        public string attach;
    }

    public enum REWARD_TYPE
    {
        PER_UP,
        POINT_UP,
        RANK_UP,
        RANK_DOWN
    }
    public struct reward_obj
    {
        public REWARD_TYPE type;
        public int a_val;
        public int item_row;
        public int item_count;
    }    
    /// <summary>
    /// Tiers kept in the order the server sends them; Set_ICON uses the first one that matches.
    /// </summary>
    List<reward_obj> m_listReward = new List<reward_obj>();

    /// <summary>
    /// Page start index; Parsing_Rank adds it to each row's position to get the displayed rank.
    /// </summary>
    int m_mail_startPos = 0;
    int m_mail_length = 0;

    string m_click_rank_type = string.Empty;
    /// <summary>
    /// RANK_INFO text passed to the detail popup, which parses it again from its start.
    /// </summary>
    string m_reward_info = string.Empty;

    void Start ()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        m_row_rank.SetActive(false);
    }

    public void Init(string _title, string _type)
    {
        m_click_rank_type = _type;
        // The rules request goes out before the rank request, because Set_ICON finds nothing while
        // m_listReward is empty.
        Net_ST.I.Call_RankInfo(this, m_click_rank_type);
        // First page: ranks 1 to 20.
        LoadRank(0, 20);
        m_titleLabel.GetComponent<UILabel>().text = _title;
    }

    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type)
        {
        case "ok_방문":
            break;
        }
    }

    void Update () 
    {
        if (m_tableRepaint) { 
            m_tableRepaint = false;
            // Runs a frame after the rows were parented, so UITable sees the new children; the
            // scroll view is then reset to its start.
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch (m_UI_SATATE)
        {
        case UI_STATE.CREATED:
            // The opening state ends once the shadow's TweenAlpha has disabled itself.
            if(m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                m_UI_SATATE = UI_STATE.READY_TOUCH;
            break;

        case UI_STATE.READY_TOUCH:
            break;
        }
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.RANK_INFO:
                {
                    Parsing_Reward(_msg);
                }
                break;
            case MSG_TYPE.RANK_MY:
                {
                    Parsing_Rank(_msg);
                    // A reply also unlocks input, even if the opening tween is still running.
                    if (m_UI_SATATE == UI_STATE.CREATED)
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;
            default:
                {
                    STM.I.Default_Event(this, this.transform, _msg_type, _msg);
                    if (m_UI_SATATE == UI_STATE.CREATED)
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;
        }
    }

    void OnDragFinished()
    {
    }

    void LoadRank(int _startPos, int _length)
    {
        m_mail_startPos = _startPos;
        m_mail_length = _length;

        Net_ST.I.Call_RankMy(this, m_click_rank_type, m_mail_startPos, m_mail_length);
    }

    void Parsing_Reward(MSG_paser msg)
    {
        // Stored before any token is read, so the detail popup can read the same count and tier
        // layout from the first token.
        m_reward_info = msg.GetText();

        String count_info = msg.NextToken();
        // Layout: tier count, then condition, value and item list for each tier, then the reset
        // date. A count that cannot be parsed throws out of the method.
        int reward_count = int.Parse(count_info);
        m_listReward.Clear();
        for (int i = 0; i < reward_count; i++)
        {
            try
            {
                reward_obj _obj = new reward_obj();

                String condition = msg.NextToken();
                _obj.a_val = int.Parse(msg.NextToken());

                String item_list = msg.NextToken();
                // Entries are "id:count" separated by commas, for example "gold:100,gem:5".
                string[] reward_items = item_list.Split(',');
                // Only the first entry that resolves to a table row is used, because the loop
                // breaks after filling the tier.
                foreach (var item in reward_items)
                {
                    string item_id = item.Split(':')[0];
                    _obj.item_count = int.Parse((item.Split(':'))[1]);

                    // gold, gem and heart map to fixed rows 0 to 2; numeric ids are looked up in
                    // column 0 of the item table; any other text is skipped.
                    int index = -1;
                    switch (item_id)
                    {
                        case "gold":
                            index = 0;
                            break;
                        case "gem":
                            index = 1;
                            break;
                        case "heart":
                            index = 2;
                            break;
                        default:
                            {
                                int _item_id = 0;
                                if (!int.TryParse(item_id, out _item_id))//오브젝트타입
                                    continue;

                                index = STM.I.Table_FindRow("item", 0, _item_id.ToString());
                            }
                            break;
                    }
                    if (index == -1)
                    {
                        Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + item_id + "]}");
                        continue;
                    }
                    _obj.item_row = index;

                    // Condition text that matches no case becomes PER_UP.
                    switch (condition)
                    {
                        case "A% 이내":
                        default:
                            _obj.type = REWARD_TYPE.PER_UP;
                            break;
                        case "A점 이상":
                            _obj.type = REWARD_TYPE.POINT_UP;
                            break;
                        case "A위 이내":
                            _obj.type = REWARD_TYPE.RANK_UP;
                            break;
                        case "A위 이외":
                            _obj.type = REWARD_TYPE.RANK_DOWN;
                            break;
                    }

                    break;
                }
                m_listReward.Add(_obj);
            }
            catch (Exception e)
            {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                // Rethrowing skips the remaining tiers and the countdown, leaving m_listReward
                // partly filled.
                throw;
            }
        }
        try
        {
            String finish_day = msg.NextToken();

            if (!string.IsNullOrEmpty(finish_day))
            {
                // AssumeUniversal turns the UTC hour into local time before DateTime.Now is
                // subtracted. Example: 1 day, 3 hours and 20 minutes left gives "1d 3h 20m "; a
                // zero day or hour part is left out, and minutes are always shown.
                TimeSpan _time = DateTime.ParseExact(finish_day, "yyyy-MM-dd-HH", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) - DateTime.Now;
                finish_day = string.Empty;

                if (_time.Days > 0)
                    finish_day += _time.Days + "d ";
                if (_time.Hours > 0)
                    finish_day += _time.Hours + "h ";
                finish_day += _time.Minutes + "m ";
            }
            
            // An empty token clears the label.
            m_finishDayLabel.text = finish_day;
        }
        catch (Exception e)
        {
            // A missing or malformed date is only logged, and the label keeps its text.
            Debug.Log("랭킹 초기화가 없는 영구테이블:" + e.Message);
        }
    }

    void Parsing_Rank(MSG_paser msg)
    {
        m_tableRepaint = true;
        // Layout: "rank:point", user count, row count, then a nick and a point for each row. These
        // reads are outside the try block, so a failure ends the method before any rows are built.
        String my_rank_point = msg.NextToken();
        int user_count = int.Parse(msg.NextToken());
        int _count = int.Parse(msg.NextToken());

        // Header errors are swallowed so the rows are still built.
        try
        {
            m_info_full_user.text = user_count.ToString();
            m_my_nick.text = STD.I.m_myNick;
            int my_rank = int.Parse(my_rank_point.Split(':')[0]);
            int my_point = int.Parse(my_rank_point.Split(':')[1]);
            STD.I.PLAYING_RANK = my_rank;
            m_my_rank.text = my_rank.ToString();
            m_my_point.text = my_point.ToString();

            Set_ICON(user_count, my_rank, my_point, m_my_reward.transform);
        }
        catch (Exception)
        {            
        }

        for (int i = 0; i < _count; i++) {
            try
            {
                GameObject _row = Instantiate(m_row_rank);
                                
                string my_nick = msg.NextToken();
                // Rank comes from the position in the page, not from the server; for example,
                // start 0 and i 2 give rank 3.
                int _rank = m_mail_startPos + 1 + i;
                int _point = int.Parse(msg.NextToken());

                // The player's own row shows "my" instead of a number.
                _row.transform.Find("Label_<#112>순위").GetComponent<UILabel>().text = my_nick == STD.I.m_myNick ? "my" : _rank.ToString();
                _row.transform.Find("Label_<#112>닉네임").GetComponent<UILabel>().text = my_nick;
                _row.transform.Find("Label_<#112>점수").GetComponent<UILabel>().text = _point.ToString();

                Set_ICON(user_count, _rank, _point, _row.transform.Find("Sprite_보상박스"));

                // Assigning a parent keeps the world-space scale, so localScale is set again
                // afterwards.
                _row.transform.parent = m_item_table.transform;
                _row.transform.localScale = m_item_table.transform.localScale;
                _row.SetActive(true);
            }
            catch (Exception e)
            {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                // Rethrowing stops the loop; rows cloned before the failure stay in the table.
                throw;
            }
        }        
    }

    /// <summary>
    /// Walks m_listReward from index 0 and fills _icon from the first tier whose condition holds.
    /// An empty list or a zero user count throws at once, and the empty catch leaves the icon
    /// unchanged.
    /// </summary>
    public void Set_ICON(int _userCount, int _rank, int _point, Transform _icon)
    {
        try
        {
            int list_i = 0;
            var obj = m_listReward[list_i];
            bool is_work = true;
            while (is_work)
            {
                switch (obj.type)
                {
                    case REWARD_TYPE.PER_UP:
                        {
                            // Integer percent: rank 15 of 200 users gives 15*100/200 = 7, which
                            // matches when a_val is 7 or more.
                            if ((_rank * 100 / _userCount) <= obj.a_val)
                                is_work = false;
                        }
                        break;
                    case REWARD_TYPE.POINT_UP:
                        {
                            if (_point >= obj.a_val)
                                is_work = false;
                        }
                        break;
                    case REWARD_TYPE.RANK_UP:
                        {
                            if (_rank <= obj.a_val)
                                is_work = false;
                        }
                        break;

                    case REWARD_TYPE.RANK_DOWN:
                        {
                            if (_rank > obj.a_val)
                                is_work = false;
                        }
                        break;
                }
                // On a match, sets the count label, loads the atlas named in item column 2 and the
                // sprite named in column 3, then stops.
                if (!is_work)
                {
                    _icon.Find("Label_갯수").GetComponent<UILabel>().text = "x" + obj.item_count;
                    string atlas_path = "NguiAtlas/" + STM.I.Table_Text("item", 2, obj.item_row);
                    _icon.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(atlas_path, typeof(UIAtlas)) as UIAtlas;
                    _icon.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, obj.item_row);
                    break;
                }
                list_i++;

                // When no tier matched, the icon is hidden; the read past the end of the list then
                // throws and ends the loop through the empty catch.
                if (m_listReward.Count <= list_i)
                {
                    _icon.gameObject.SetActive(false);
                }

                obj = m_listReward[list_i];
            }
        }
        catch 
        {
        }
    }

    public void Show_RewardList()
    {
        // The detail popup receives the raw rules text, not the parsed list.
        GameObject _prb = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupRanking_Detail");
        GameObject popup_obj = Instantiate(_prb);

        popup_obj.GetComponent<ScriptPopupRanking_Detail>().Init("랭킹 보상", m_reward_info);
        
        popup_obj.SetActive(true);
        popup_obj.transform.parent = this.transform.parent;
        popup_obj.transform.localScale = this.transform.localScale;
        // z is moved by -1 and the panel depth is copied, so the detail popup lies over this one.
        popup_obj.transform.localPosition = this.transform.localPosition + new Vector3(0, 0, -1);
        popup_obj.GetComponent<UIPanel>().depth = this.transform.GetComponent<UIPanel>().depth;

        // Close acts only in READY_TOUCH; before that, both popups stay open.
        Close();
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
            return;

        m_UI_SATATE = UI_STATE.CLOSE_ANI;

        // Plays the attached tween forward to start the closing animation.
        GetComponent<UIPlayTween>().Play(true);
        Debug.Log("랭킹 닫기 요청");
    }

    public void Closed()
    {
        // Calls are ignored until the shadow alpha falls below 0.1, so the object is destroyed
        // only after the fade.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
