/*
 * Shows the player's mailbox as a scrolling table with three kinds of row. From it the player can
 * open single mails, claim all attachments and delete read mail, all through server requests whose
 * replies arrive in Event. MailParsing rebuilds every row from the MAIL_LIST reply. Rows are keyed
 * Item_<index>, and the same key maps to the row object in m_dicRow and to the parsed mail in
 * m_dicProduct, so the two maps must change together. Clicking a row stores its mail id and
 * requests the mail; the MAIL_GET reply opens a detail popup. Table relayout waits for Update
 * through m_tableRepaint.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Globalization;

public class ScriptPopupMail : MonoBehaviour, MonoBehaviour_Event {
    #region ## 정의
    /// <summary>
    /// Chosen in MailParsing from the title prefix before the first colon: v, m or i.
    /// </summary>
    public enum ROW_TYPE {
        ITEM,
        MSG,
        VISIT,
    }

    public enum UI_STATE {
        CREATED,
        READY_TOUCH,
        CLOSE_ANI,
        CLOSED,
    }

    /// <summary>
    /// Fields of one mail entry, filled token by token from the MAIL_LIST reply.
    /// </summary>
    public struct item_obj {
        public ROW_TYPE type;
        public string mail_id;
        public DateTime date;
        public bool is_new;
        public string sender_id;
        public string sender_nick;
        public string title;
        public string text;
        public string attach;
    }
    #endregion

    #region ## 변수
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;

    public GameObject m_MailDetail;
    public GameObject m_sprite_shadow;
    public GameObject m_item_panel;
    public GameObject m_item_table;
    public GameObject m_row_item;

    //메시지용, 타입3
    public GameObject m_row_msg;

    //방문자용, 타입1
    public GameObject m_row_visit;

    /// <summary>
    /// Page size of the last request; MailParsing reads at most this many entries.
    /// </summary>
    private int m_mail_length;
    /// <summary>
    /// Total mail count reported by the first token of the MAIL_LIST reply.
    /// </summary>
    private int m_mail_full;
    private bool m_tableRepaint;
    /// <summary>
    /// Both maps share the keys Item_0, Item_1 and so on, in reply order.
    /// </summary>
    private Dictionary<string, GameObject> m_dicRow = new Dictionary<string, GameObject>();                 //번호, 로우용 객체
    private Dictionary<string, item_obj> m_dicProduct = new Dictionary<string, item_obj>();      //번호, 객체

    /// <summary>
    /// Id of the mail whose detail was last requested; MailDetail hands it to the detail popup when
    /// the reply arrives.
    /// </summary>
    private string m_click_mail_id = string.Empty;
    #endregion

    #region ## 초기, 콜백, 업데이트
    void Start() {
        m_UI_SATATE = UI_STATE.CREATED;

        // Requests the first 20 mails. The list is requested again once the fade-in ends.
        LoadMailList(0, 20);
        m_row_item.SetActive(false);
        m_row_msg.SetActive(false);
        m_row_visit.SetActive(false);
    }

    public void CallBack(string _type) {
        Debug.Log("CallBack: " + _type);

        switch (_type) {
            case "ok_새메일":
                break;
            case "ok_읽은메일지운다":
                string del_mailid = string.Empty;
                // Keys are copied first because entries are removed from both maps inside the
                // loop, and a dictionary cannot be changed while it is being enumerated.
                List<string> temp_del = new List<string>();                     //삭제하려는 놈들 리스트 담아두고
                foreach (string kv_temp in m_dicRow.Keys) {
                    temp_del.Add(kv_temp);
                }
                foreach (string kv_temp in temp_del) {
                    try {
                        //만일 이미 읽었으면 삭제
                        if (m_dicRow[kv_temp].transform.Find("Sprite_새메일").gameObject.activeInHierarchy) {
                            continue;
                        } else {
                            // Rows whose new-mail marker is hidden count as read. Their ids are
                            // joined with '|', so ids a, b and c become a|b|c.
                            del_mailid = del_mailid + (string.IsNullOrEmpty(del_mailid) ? string.Empty : "|") + m_dicProduct[kv_temp].mail_id;
                            Destroy(m_dicRow[kv_temp]);
                            m_dicRow.Remove(kv_temp);
                            m_dicProduct.Remove(kv_temp);
                        }
                    } catch (Exception e) {
                        Debug.LogError("ok_읽은메일지운다 에러:" + e.Message);
                    }
                }

                // Removed rows leave gaps in the table, so it is repositioned on the next Update.
                m_tableRepaint = true;
                if (!string.IsNullOrEmpty(del_mailid)) {
                    Net_ST.I.Call_MailDel(this, del_mailid);
                }
                break;
        }
    }

    // Update is called once per frame
    void Update() {
        // Relayout runs once per request, after rows were added or removed.
        if (m_tableRepaint) {
            m_tableRepaint = false;
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch (m_UI_SATATE) {
            case UI_STATE.CREATED:
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                    // Requests the first 20 mails again when the fade-in ends; MailParsing
                    // replaces whatever the earlier reply built.
                    LoadMailList(0, 20);
                }
                break;
            case UI_STATE.READY_TOUCH:
                break;
        }

        //뒤로가기 버튼 처리
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this)) {
            Close();
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg) {
        switch (_msg_type) {
            case MSG_TYPE.MAIL_LIST:
                MailParsing(_msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;

            case MSG_TYPE.MAIL_GET:
                MailDetail(_msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;

            case MSG_TYPE.MAIL_DEL:
                // Any MAIL_DEL reply is reported as a successful deletion.
                STM.I.PopupOk(this, transform, "메일 삭제", "메일이 삭제 되었습니다.", "CallBack", "ok_삭제");
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                m_tableRepaint = true;
                break;

            case MSG_TYPE.MAIL_READ:
                // Only ok and fail are handled; any other result leaves the state unchanged.
                string result = _msg.NextToken();
                switch (result) {
                    case "ok":
                        STM.I.PopupOk(this, transform, "모두 받기", "메일의 데이터를 모두 받았습니다.", "CallBack", "ok_수령");
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                        break;
                    case "fail":
                        STM.I.PopupOk(this, transform, "받기 실패", "인벤내 공간이 부족합니다.", "CallBack", "ok_수령실패");
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                        break;
                }
                break;

            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }
    #endregion

    #region ## 사용자 함수
    /// <summary>
    /// 메일 리스트 호출.<br/>
    /// _length 만큼 _startPos에서 _length 만큼 추가로 
    /// </summary>
    /// <param name="_startPos"></param>
    /// <param name="_length"></param>
    void LoadMailList(int _startPos, int _length) {
        // Stored so that MailParsing knows how many entries to read from the reply.
        m_mail_length = _length;
        Net_ST.I.Call_MailList(this, _startPos, _length);
    }

    /// <summary>
    /// 메일 UI상에서 지움.
    /// </summary>
    public void MailRemove(string _mail_id) {
        // Finds the row key by scanning for the mail id; the first match wins.
        string designName = string.Empty;
        foreach (string kv_val in m_dicProduct.Keys) {
            if (m_dicProduct[kv_val].mail_id == _mail_id) {
                designName = kv_val;
                break;
            }
        }

        Destroy(m_dicRow[designName]);
        m_dicRow.Remove(designName);
        m_dicProduct.Remove(designName);

        // Removes the row locally first, then asks the server to delete the same id.
        m_tableRepaint = true;
        Net_ST.I.Call_MailDel(this, _mail_id);
    }

    /// <summary>
    /// UI 갱신.<br/>
    /// _isAppend가 false면 기존 정보를 삭제 하고 다시 갱신.<br/>
    /// -->Append기능은 우선 추구하지 않음
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="_isAppend"></param>
    void MailParsing(MSG_paser msg, bool _isAppend = false) {
        if (_isAppend == false) {
            // Without append, every old row and entry is dropped first, so keys start again at
            // Item_0.
            m_dicProduct.Clear();
            foreach (GameObject go in m_dicRow.Values) {
                Destroy(go);
            }
            m_dicRow.Clear();
        }

        m_tableRepaint = true;
        int new_mail = 0;
        m_mail_full = int.Parse(msg.NextToken());
        // Reads at most min(reported count, page size) entries: 35 mails with a page of 20 gives
        // 20.
        for (int _i = 0, temp = Math.Min(m_mail_full, m_mail_length); _i < temp; _i++) {
            try {
                //m_mail_full 갯수가 늘어나지않으니 여기서 비는값을 체크해 준다.
                string mail_id = msg.NextToken();
                // An empty id ends the loop early when the reply holds fewer entries than its
                // count says.
                if (string.IsNullOrEmpty(mail_id)) {
                    break;
                }

                item_obj _mailObj;
                _mailObj = new item_obj();
                _mailObj.mail_id = mail_id;
                // Tokens come in a fixed order: id, date as yyyy-MM-dd-HH-mm, true/false new flag,
                // sender id, nickname, title, attachment. A bad date or flag throws, and the
                // rethrow below stops parsing.
                _mailObj.date = DateTime.ParseExact(msg.NextToken(), "yyyy-MM-dd-HH-mm"
                    , CultureInfo.InvariantCulture, DateTimeStyles.None);
                _mailObj.is_new = bool.Parse(msg.NextToken());
                if (_mailObj.is_new) {
                    new_mail++;
                }
                _mailObj.sender_id = msg.NextToken();
                _mailObj.sender_nick = msg.NextToken();
                _mailObj.title = msg.NextToken();
                _mailObj.attach = msg.NextToken().Trim();

                //방문자 메일 체크
                string[] title_divide = _mailObj.title.Split(new char[] { ':' }, 2);       //타입지정을 타이틀 앞에 붙여넣는데 :으로 구분함
                // A title of m:Hello splits into m and Hello. A title with no colon keeps its
                // whole text and falls into the item case with a warning. Only the first colon
                // divides, so m:a:b shows a:b.
                _mailObj.title = title_divide[title_divide.Length > 1 ? 1 : 0];         //2개이상이면 첫번째껀 타입지정자가 들어있는 것

                //추가할 원본object
                GameObject _sample = null;
                switch (title_divide[0]) {
                    case "v":
                        _mailObj.type = ROW_TYPE.VISIT;
                        _sample = Design_Init(Instantiate(m_row_visit), _mailObj);
                        break;
                    case "m":
                        _mailObj.type = ROW_TYPE.MSG;
                        _sample = Design_Init(Instantiate(m_row_msg), _mailObj);
                        break;
                    // Any unknown prefix is treated as an item mail.
                    default:
                    case "i":
                        _mailObj.type = ROW_TYPE.ITEM;
                        _sample = Design_Init(Instantiate(m_row_item), _mailObj);
                        if (title_divide[0] != "i") {
                            Debug.LogWarning($"경고: [{_mailObj.title}] 메일의 타이틀이 타입구분 지정자가 빠져있음");
                        }
                        break;
                }

                //_sample 테이블에 추가
                string dicKeyName = "Item_" + _i;
                // After the clear above these keys are absent, so each new row is parented,
                // scaled, shown and stored.
                if (m_dicRow.ContainsKey(dicKeyName) == false) {
                    _sample.name = dicKeyName;
                    _sample.transform.parent = m_item_table.transform;
                    _sample.transform.localScale = m_item_table.transform.localScale;
                    _sample.SetActive(true);
                    m_dicRow.Add(dicKeyName, _sample);
                }
                if (m_dicProduct.ContainsKey(dicKeyName) == false) {
                    m_dicProduct.Add(dicKeyName, _mailObj);
                }
            } catch (Exception e) {
                Debug.Log($"ScriptPopupMail.파싱 [{_i}]열 에러:" + e.Message);
                // The rethrow leaves Event before it resets the state to READY_TOUCH.
                throw;
            }
        }

        if (new_mail > 0) {
            STM.I.PopupOk(this, transform, "새 메일 확인", "확인하지 않은 메일이 " + new_mail + "통 있습니다."
                , "CallBack", "ok_새메일");
        }
    }

    /// <summary>
    /// Fills a cloned row: the date as yyyy/MM/dd, the new-mail marker, and the confirm button at
    /// full opacity for new mail or half for read mail. Visit rows show only the sender, message
    /// rows the title and sender, and item rows only the title.
    /// </summary>
    GameObject Design_Init(GameObject _row, item_obj _obj) {
        _row.transform.Find("Label_수신일자").GetComponent<UILabel>().text 
            = _obj.date.ToString("yyyy/MM/dd");
        _row.transform.Find("Sprite_새메일").gameObject.SetActive(_obj.is_new);

        Color temp = _row.transform.Find("Button_확인").GetComponent<UISprite>().color;
        temp.a = _obj.is_new ? 1f : 0.5f;
        _row.transform.Find("Button_확인").GetComponent<UISprite>().color = temp;

        switch (_obj.type) {
            case ROW_TYPE.VISIT:
                _row.transform.Find("Label_발송자").GetComponent<UILabel>().text = _obj.sender_nick;
                break;
            case ROW_TYPE.MSG:
                _row.transform.Find("Label_타이틀").GetComponent<UILabel>().text = _obj.title;
                _row.transform.Find("Label_발송자").GetComponent<UILabel>().text = _obj.sender_nick;
                break;
            case ROW_TYPE.ITEM:
                _row.transform.Find("Label_타이틀").GetComponent<UILabel>().text = _obj.title;
                break;
        }

        return _row;
    }

    /// <summary>
    /// [확인] 버튼 눌러 메시지내용 출력
    /// </summary>
    public void Click_ViewDetail(GameObject _val_1) {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }

        // The clicked object's name must be a row key such as Item_3, or the lookup throws.
        m_click_mail_id = m_dicProduct[_val_1.name].mail_id;
        Net_ST.I.Call_MailGet(this, m_click_mail_id);
    }

    /// <summary>
    /// 읽은 메일 삭제
    /// </summary>
    public void Click_ReadMail_Remove() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }

        // Deletion happens in CallBack only after the player confirms this popup.
        STM.I.PopupYesNo(this, transform, "메일 삭제 경고"
            , "읽은 메일을 삭제 하시겠습니까?"
            , "CallBack", "ok_읽은메일지운다");
    }

    /// <summary>
    /// 보운 메일 모두받기
    /// </summary>
    public void Click_Mail_ReceiveAll() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }

        // Clears every row's new-mail marker locally and sends all listed ids, read or not, joined
        // by '|' in one request.
        string read_mailid = string.Empty;

        List<string> temp_read = new List<string>();                     //받으려는 놈들 리스트 담아두고
        foreach (string kv_temp in m_dicRow.Keys) {
            temp_read.Add(kv_temp);
        }
        foreach (string kv_temp in temp_read) {
            try {
                m_dicRow[kv_temp].transform.Find("Sprite_새메일").gameObject.SetActive(false);
                read_mailid = read_mailid + (string.IsNullOrEmpty(read_mailid) ? string.Empty : "|") + m_dicProduct[kv_temp].mail_id;
            } catch (Exception e) {
                Debug.LogError("ok_모두받기 에러:" + e.Message);
            }
        }

        Net_ST.I.Call_MailRead(this, read_mailid);
    }

    private void MailDetail(MSG_paser msg) {
        // The detail popup becomes a child of this popup with the same scale, and receives the
        // stored mail id with the reply.
        GameObject _detail = Instantiate(m_MailDetail);
        _detail.SetActive(true);
        _detail.transform.parent = transform;
        _detail.transform.localScale = transform.localScale;

        _detail.GetComponent<ScriptPopupMailDetail>().MailDetail_Init(this, m_click_mail_id, msg);
    }

    //종료요청
    public void Close() {
        // Ignored unless the popup is idle, so a pending request cannot be cut off.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play();
        Debug.Log("메일 닫기 요청");
    }

    //종료확인
    public void Closed() {
        // Destroys the object only after the shadow has faded below 0.1 alpha.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
    #endregion
}
