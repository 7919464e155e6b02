/*
 * Lists reward tiers in a popup built from the RANK_INFO text passed in by ScriptPopupRanking.
 * Init sets the title and parses at once, cloning m_row_info for each tier with its condition,
 * item name, count and icon. The table is laid out in the next Update. Opening, back-button and
 * closing use the same READY_TOUCH-gated states as the ranking popup.
 */
using UnityEngine;
using System;
using System.Globalization;
public class ScriptPopupRanking_Detail : MonoBehaviour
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
    /// Close acts only in READY_TOUCH, which is reached once the shadow fade-in ends.
    /// </summary>
    public UI_STATE m_UI_SATATE;
    /// <summary>
    /// Set by Parsing_Info; Update clears it and repositions the table and scroll view once.
    /// </summary>
    bool m_tableinfoRepaint;
    public UILabel m_titleLabel;
    public GameObject m_sprite_shadow;
    public GameObject m_info_panel;
    public GameObject m_info_table;
    /// <summary>
    /// Template cloned once per tier; Start hides it so only the clones show.
    /// </summary>
    public GameObject m_row_info;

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
    void Start ()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        m_row_info.SetActive(false);
    }

    /// <summary>
    /// Called from ScriptPopupRanking right after Instantiate, before Start has run, so the rows
    /// are built before the template is hidden; each clone is activated on its own.
    /// </summary>
    public void Init(string _title, string _info)
    {
        m_titleLabel.GetComponent<UILabel>().text = _title;

        Parsing_Info(_info);
    }

    void Update () 
    {
        if (m_tableinfoRepaint)
        {
            m_tableinfoRepaint = false;
            // Runs a frame after the rows were parented, so UITable sees the new children.
            m_info_table.GetComponent<UITable>().Reposition();
            m_info_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                // Leaves CREATED when the shadow's TweenAlpha has finished and disabled itself.
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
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

    void Parsing_Info(string _text)
    {
        // Reads from the start of the text: tier count, then condition, value and item list for
        // each tier.
        MSG_paser msg = new MSG_paser(_text, 0);
        m_tableinfoRepaint = true;
        string count_info = msg.NextToken();
        int _count = int.Parse(count_info);

        for (int i = 0; i < _count; i++)
        {
            try
            {
                string type = msg.NextToken();
                string rank = msg.NextToken();
                // Item list entries are "id:count" separated by commas, for example "gem:5".
                string[] item_reward = msg.NextToken().Split(',');

                GameObject _row = Instantiate(m_row_info);

                // Only the first entry that resolves to a table row fills the row, because the
                // loop breaks after it.
                foreach (var item in item_reward)
                {
                    string item_id = item.Split(':')[0];
                    string item_count = item.Split(':')[1];
                    // gold, gem and heart use fixed rows 0 to 2; numeric ids are found through
                    // column 0 of the item table; other text is skipped.
                    int item_row = -1;
                    switch (item_id)
                    {
                        case "gold": 
                            item_row = 0;
                            break;
                        case "gem":
                            item_row = 1;
                            break;
                        case "heart":
                            item_row = 2;
                            break;
                        default:
                            {
                                int _item_id = 0;
                                if (!int.TryParse(item_id, out _item_id))//오브젝트타입
                                    continue;

                                item_row = STM.I.Table_FindRow("item", 0, "" + _item_id);
                            }
                            break;
                    }
                    if (item_row == -1)
                    {
                        Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + item_id + "]}");
                        continue;
                    }

                    // Condition text that matches no case uses the percent wording. Example: value
                    // "10" with the rank-within condition gives "10 Rank Higher".
                    switch (type)
                    {
                        case "A% 이내":
                        default:
                            _row.transform.Find("Label_순위").GetComponent<UILabel>().text = "In the " + rank + "% Rank";
                            break;
                        case "A점 이상":
                            _row.transform.Find("Label_순위").GetComponent<UILabel>().text = rank + " Score Higher";
                            break;
                        case "A위 이내":
                            _row.transform.Find("Label_순위").GetComponent<UILabel>().text = rank + " Rank Higher";
                            break;
                        case "A위 이외":
                            _row.transform.Find("Label_순위").GetComponent<UILabel>().text = rank + " Rank Lower";
                            break;
                    }
                    // Item table columns: 4 is the display name, 2 the atlas, 3 the sprite name.
                    _row.transform.Find("Label_아이템명").GetComponent<UILabel>().text = STM.I.Table_Text("item", 4, item_row);
                    _row.transform.Find("Label_갯수").GetComponent<UILabel>().text = "x" + item_count;
                    string atlas_path = "NguiAtlas/" + STM.I.Table_Text("item", 2, item_row);
                    _row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(atlas_path, typeof(UIAtlas)) as UIAtlas;
                    _row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, item_row);

                    break;
                }
                
                // localScale is set again after parenting, because assigning a parent keeps the
                // world-space scale.
                _row.transform.parent = m_info_table.transform;
                _row.transform.localScale = m_info_table.transform.localScale;
                _row.SetActive(true);
            }
            catch (Exception e)
            {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                // Rethrowing stops the remaining tiers; rows built before the failure stay in the
                // table.
                throw;
            }
        }
        try
        {
            String finish_day = msg.NextToken();

            if (!string.IsNullOrEmpty(finish_day))
            {
                TimeSpan _time = DateTime.ParseExact(finish_day, "yyyy-MM-dd-HH", System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) - DateTime.Now;
                finish_day = string.Empty;

                if (_time.Days > 0)
                    finish_day += _time.Days + "d ";
                if (_time.Hours > 0)
                    finish_day += _time.Hours + "h ";
                finish_day += _time.Minutes + "m ";
            }
        }
        catch (Exception e)
        {
            Debug.Log("랭킹 초기화가 없는 영구테이블:" + e.Message);
        }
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
        // Waits until the shadow alpha is below 0.1, so the popup is destroyed only after it has
        // faded.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
