/*
 * Shows the prize list and odds for one draw type and spends points to request a draw. Init sets
 * the title and asks the server for the list. The GACHA_MSG reply is parsed into infoList, each
 * entry's weight becomes a percentage of the total, and one row per entry is cloned into the
 * table. OpenGacha deducts 100 points and sends the draw request; the GACHA reply opens a
 * ScriptPopupGachaDetail with the result text and closes this popup. Input is only accepted in
 * READY_TOUCH, which Update enters after the shadow fade tween ends and Event sets again after
 * every reply.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
public class ScriptPopupGacha : MonoBehaviour, MonoBehaviour_Event
{
    public enum UI_STATE
    {
        CREATED = 0,
        READY_TOUCH,
        CLOSE_ANI,
        CLOSED
    };
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;

    public GameObject m_GachaDetail;

    public UILabel m_gacha_name;
    public GameObject m_sprite_shadow;

    public GameObject m_percent_button;
    public GameObject m_percent_panel;

    public GameObject m_item_panel;
    public GameObject m_item_table;
    public GameObject m_row_item;

    /// <summary>
    /// Set after rows are added; the next Update repositions the table and resets the scroll view
    /// once.
    /// </summary>
    bool m_tableRepaint;

    string m_gacha_type = string.Empty;
    /// <summary>
    /// Parsed entries; _Percent holds the raw weight until GachaParsing rewrites it as text such as
    /// 30.0%.
    /// </summary>
    public List<GachaListInfo> infoList = new List<GachaListInfo>();
    public class GachaListInfo
    {
        public string _ItemText = string.Empty;
        public string _Percent = "0";
    }

    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;

        m_row_item.SetActive(false);
        m_percent_panel.SetActive(false);
    }
    /// <summary>
    /// The type given here is kept and reused by OpenGacha for the draw request.
    /// </summary>
    public void Init(string _gacha_name, string _gacha_type)
    {
        m_gacha_name.text = _gacha_name;
        m_gacha_type = _gacha_type;
        LoadGachaList(m_gacha_type);
    }
    //////////////////////////////////////////////////////////////////////////
    // 팝업 콜백
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type)
        {
            case "ok_새메일":
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // 테이블 다시 그려요.
        if (m_tableRepaint)
        {
            m_tableRepaint = false;
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED: // 쉐도우가 꺼지면
                {
                    if (!m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
                    {
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                        
                    }
                }
                break;
            case UI_STATE.READY_TOUCH:
                break;
        }
        // 백버튼 입력
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.GACHA_MSG:
                GachaParsing(_msg);
                break;
            case MSG_TYPE.GACHA:
                // The first token is passed unchanged as the body text of the detail popup.
                string itemList = _msg.NextToken();
                Debug.Log(itemList);
                GameObject detail = Instantiate(m_GachaDetail);
                detail.GetComponent<ScriptPopupGachaDetail>().Init(m_gacha_name.text + " 뽑기 결과", itemList);
                detail.SetActive(true);
                // The detail popup is parented beside this one rather than under it, so it stays
                // when this popup is destroyed.
                detail.transform.parent = this.transform.parent;
                detail.transform.localScale = this.transform.parent.localScale;
                // Forces READY_TOUCH so the guard in Close lets the closing tween start.
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                Close();
                return;
            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
        m_UI_SATATE = UI_STATE.READY_TOUCH;
    }

    private void LoadGachaList(string _gacha_type)
    {
        Net_ST.I.Call_GachaInfo(this, _gacha_type);
    }
    private void GachaParsing(MSG_paser msg)
    {
        m_tableRepaint = true;
        Debug.Log("뽑기 리스트 겟.");
        // Reply layout: an entry count, then for each entry a comma-separated list of id:amount
        // pairs followed by a weight token.
        int countList = int.Parse(msg.NextToken());
                        
        for (int i = 0; i < countList; i++)
        {
            GachaListInfo _obj = new GachaListInfo();
            string[] temp = msg.NextToken().Split(',');
            foreach(string item in temp)
            {
                // Column 0 of the item table is searched for the id; ids not found are logged and
                // left out of the text, but the entry is still listed.
                int row = STM.I.Table_FindRow("item", 0, item.Split(':')[0]);
                if (row == -1)
                {
                    Debug.LogWarning("InvenDetail_Init 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + item.Split(':')[0] + "]}");
                    continue;
                }
                // Builds text such as NameA x2, NameB x1, using column 4 of the item table as the
                // display name.
                _obj._ItemText += (_obj._ItemText.Length == 0 ? string.Empty : ", ") + STM.I.Table_Text("item", 4, row) + " x" + item.Split(':')[1];
            }
            _obj._Percent = msg.NextToken();
            infoList.Add(_obj);
        }

        // Weights must parse as whole numbers here; e.g. weights 30 and 90 sum to 120, giving
        // 25.0% and 75.0%.
        float all_sum = 0;
        for(int i = 0; i < infoList.Count; i++)
        {
            all_sum += int.Parse(infoList[i]._Percent);
        }
        for (int i = 0; i < infoList.Count; i++)
        {
            try
            {
                GachaListInfo _obj = infoList[i];
                float temp = (float.Parse(_obj._Percent) / all_sum) * 100.0f;
                // Overwrites the weight with one-decimal percentage text, so an entry's weight can
                // only be converted once.
                _obj._Percent = String.Format("{0:F1}", temp) + "%";
                GameObject _setObj = Design_Init(i + 1, Instantiate(m_row_item), _obj);

                _setObj.transform.parent = m_item_table.transform;
                _setObj.transform.localScale = m_item_table.transform.localScale;
                _setObj.SetActive(true);
            }
            catch (Exception exception)
            {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + exception.Message);
                // The failing row index is logged and the exception is rethrown to the caller of
                // Event.
                throw;
            }
        }
    }
    GameObject Design_Init(int num, GameObject _row, GachaListInfo _obj)
    {
        // The row template needs children with these exact names; num is 1-based.
        _row.transform.Find("Label_순번").GetComponent<UILabel>().text = num + " .";
        _row.transform.Find("Label_아이템").GetComponent<UILabel>().text = _obj._ItemText;
        _row.transform.Find("Label_확률").GetComponent<UILabel>().text = _obj._Percent;
        return _row;
    }

    public void OpenGacha()
    {
        if(m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        // Nothing happens below 100 points; otherwise 100 is deducted locally before the draw
        // request, e.g. 250 becomes 150.
        if(STD.I.PLAYING_POINT < 100)
        {
            return;
        }
        STD.I.PLAYING_POINT = STD.I.PLAYING_POINT -= 100;
        if(STD.I.PLAYING_POINT < 0 )
        {
            STD.I.PLAYING_POINT = 0;
        }
        Net_ST.I.Call_GachaUse(this, m_gacha_type);
    }

    public void ShowTable()
    {
        m_percent_button.SetActive(false);
        m_percent_panel.SetActive(true);
        // Shifts the popup up 240 units to make room for the odds panel; hiding the button stops
        // that button from shifting it again.
        transform.localPosition = transform.localPosition + new Vector3(0, 240, 0);
    }

    public void Close()
    {
        if(m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        this.GetComponent<UIPlayTween>().Play(true);
        Debug.Log("뽑기 닫기 요청");
    }
    public void Closed()
    {
        // Earlier calls are ignored; the popup is destroyed only once the shadow alpha is under
        // 0.1.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            GameObject.Destroy(this.gameObject);
        }
    }
}
