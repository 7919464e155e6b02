/*
 * Shows one inventory item's name, description, count and icon from the item table, and lets the
 * player sell part of the stack for the gem, gold or heart prices in the server's price JSON.
 * InvenDetail_Init must run first: it stores the parent inventory popup, the price data and the
 * stack size, and hides the sell controls. The first Click_Sell opens the slider group, and moving
 * the slider runs Change_SellCount. The second Click_Sell sends the item id and count to the
 * server. The INVEN_SELL reply comes back through Event, which refreshes the parent inventory and
 * closes this popup on success.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using LitJson;

public class ScriptPopupInvenDetail : MonoBehaviour, MonoBehaviour_Event {
    #region ## 정의
    public enum UI_STATE {
        CREATED,
        OPEN_ANI,
        READY_TOUCH,
        CALL_INVEN_USE,
        CALL_INVEN_SELL,
        CLOSE_ANI,
        CLOSED,
    }

    #endregion

    #region ## 변수
    /// <summary>
    /// Close only acts in READY_TOUCH, so while a sell request is pending (CALL_INVEN_SELL) both
    /// the back button and Close are ignored until Event resets the state.
    /// </summary>
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;
    public GameObject m_sprite_shadow;

    //프로퍼티
    public GameObject m_popup_inven;
    public UILabel m_label_name;
    public UILabel m_label_desc;
    public UILabel m_label_count;
    public UISprite m_sprite_icon;

    public UILabel m_label_sell_count;              //판매 갯수
    public GameObject m_sell_gem;
    public GameObject m_sell_gold;
    public GameObject m_sell_heart;

    public GameObject m_group_base;
    public GameObject m_group_control;
    public UISlider m_control_slider;

    public GameObject m_button_use;
    public GameObject m_button_sell;

    private int m_item_id;
    private int m_item_max = 1;
    /// <summary>
    /// Chosen sell count. Change_SellCount keeps it between 1 and m_item_max by mapping the
    /// slider's 0..1 range onto that span.
    /// </summary>
    private int m_sell_count = 1;

    /// <summary>
    /// Server price record for this item, read through the keys is_sell, sell_gem, sell_gold and
    /// sell_heart. Change_SellCount does nothing while it is null.
    /// </summary>
    public JsonData JSON_ITEM_PRICE = null;

    #endregion

    #region ## 초기, 콜백, 업데이트
    // Use this for initialization
    void Start () {
        m_UI_SATATE = UI_STATE.CREATED;

        // Slider value 0 maps to a sell count of 1.
        m_control_slider.value = 0;
    }

    public void CallBack(string _type) {
        Debug.Log("CallBack: " + _type);

        switch (_type) {
            case "ok_삭제":
                Close();
                break;
        }
    }

    // Update is called once per frame
    void Update () {
        switch (m_UI_SATATE) {
            case UI_STATE.CREATED:
                // The popup accepts touches once the shadow's fade-in tween has finished and
                // disabled itself.
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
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
            //인벤에서 아이템 판매
            case MSG_TYPE.INVEN_SELL:
                // Any reply ends the pending request, so the state goes back to READY_TOUCH first;
                // Close below needs that state to act.
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                string result = _msg.NextToken();
                switch (result) {
                    case "ok":
                        // Asks the parent inventory popup to lay itself out again, so it reflects
                        // the sale, before this detail closes.
                        m_popup_inven.GetComponent<ScriptPopupInven>().SetLayout(0);
                        Close();
                        break;
                    case "fail":
                        STM.I.PopupOk(this, transform, "아이템 판매 실패", "판매할 아이템의 수량이 부족합니다.", "CallBack", "ok_판매실패");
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


    public void InvenDetail_Init(GameObject _parent, int _item_id, int _item_max, JsonData _json_price_db) {
        try {
            //초기세팅
            m_popup_inven = _parent;

            //아이템 가격
            JSON_ITEM_PRICE = _json_price_db;

            //판매기본
            m_item_id = _item_id;
            m_item_max = _item_max;
            // One slider step per item: with 5 items the slider snaps to 0, 0.25, 0.5, 0.75 and 1.
            m_control_slider.numberOfSteps = m_item_max;

            //판매가능 확인
            m_button_sell.SetActive((bool)JSON_ITEM_PRICE["is_sell"]);

            //판매존 미열개
            m_group_control.SetActive(false);
            // The control group starts hidden, so its height is taken off the background.
            // Click_Sell adds the same height back when it opens the group, which keeps the two
            // sizes in step.
            m_group_base.GetComponent<UISprite>().height -= m_group_control.GetComponent<UISprite>().height;

            //테이블 데이터 가져오기
            int row = STM.I.Table_FindRow("item", 0, m_item_id.ToString());
            // -1 means no item row has this id in column 0, so the popup removes itself instead of
            // showing empty labels.
            if (row == -1) {
                Debug.LogError($"InvenDetail_Init 에러 {{서버와 클라간 아이템 테이블 불일치 [id:{m_item_id}]}}");
                Destroy(gameObject);
                return;
            }

            //이름 출력
            m_label_name.text = STM.I.Table_Text("item", 4, row);

            //설명 출력
            m_label_desc.text = STM.I.Table_Text("item", 6, row);

            //갯수 출력
            m_label_count.text = m_item_max.ToString();

            //이미지 출력
            string imageResourceName = "NguiAtlas/" + STM.I.Table_Text("item", 2, row);
            // The atlas path comes from column 2 and the sprite name from column 3 of the same
            // item row.
            m_sprite_icon.atlas = Resources.Load(imageResourceName, typeof(UIAtlas)) as UIAtlas;
            m_sprite_icon.spriteName = STM.I.Table_Text("item", 3, row);
        } catch (Exception e) {
            Debug.LogError("InvenDetail_Init 에러:" + e.Message);
            Destroy(gameObject);
        }
    }

    public void Click_Left() {
        // Moves the slider by one step, since 1/(max-1) is one step's width: with max 5 each click
        // moves it by 0.25.
        m_control_slider.value -= (1f / ((float)m_item_max - 1));
    }

    public void Click_Right() {
        m_control_slider.value += (1f / ((float)m_item_max - 1));
    }

    /// <summary>
    /// 판매 슬라이더가 움직일 때마다
    /// </summary>
    public void Change_SellCount() {
        if (JSON_ITEM_PRICE == null) return;

        // Maps slider 0..1 onto 1..max and rounds. For example, with max 5, a value of 0.5 gives
        // round(1 + 2) = 3, and 0.6 gives round(3.4) = 3.
        m_sell_count = (int)Mathf.Round(1f + m_control_slider.value * (m_item_max - 1));
        m_label_sell_count.text = m_sell_count.ToString();

        bool is_sell = false;   //판매가능 여부

        //젬
        is_sell = ((int)JSON_ITEM_PRICE["sell_gem"] == 0 ? false : true);
        m_sell_gem.SetActive(is_sell);
        
        if (is_sell == false) {
            m_sell_gem.GetComponent<UISprite>().width = 0;
        } else {
            m_sell_gem.transform.Find("Label_금액").GetComponent<UILabel>().text = ((int)JSON_ITEM_PRICE["sell_gem"] * m_sell_count).ToString();            
        }


        //골드
        is_sell = ((int)JSON_ITEM_PRICE["sell_gold"] == 0 ? false : true);
        m_sell_gold.SetActive(is_sell);

        if (is_sell == false) {
            m_sell_gold.GetComponent<UISprite>().width = 0;
        } else {
            m_sell_gold.transform.Find("Label_금액").GetComponent<UILabel>().text = ((int)JSON_ITEM_PRICE["sell_gold"] * m_sell_count).ToString();
        }

        //하트
        is_sell = ((int)JSON_ITEM_PRICE["sell_heart"] == 0 ? false : true);
        m_sell_heart.SetActive(is_sell);

        if (is_sell == false) {
            m_sell_heart.GetComponent<UISprite>().width = 0;
        } else {
            m_sell_heart.transform.Find("Label_금액").GetComponent<UILabel>().text = ((int)JSON_ITEM_PRICE["sell_heart"] * m_sell_count).ToString();
        }
    }

    /// <summary>
    /// 사용하기
    /// </summary>
    public void Click_Use() {

    }

    /// <summary>
    /// 판매하기
    /// </summary>
    public void Click_Sell() {

        // Selling takes two steps. The first press hides the use button and reveals the quantity
        // controls; only a press while they are shown and touch is ready sends the request.
        if (!m_group_control.activeInHierarchy) {
            m_button_use.SetActive(false);
            m_group_control.SetActive(true);
            m_group_base.GetComponent<UISprite>().height += m_group_control.GetComponent<UISprite>().height;
        } else if (m_UI_SATATE == UI_STATE.READY_TOUCH) {
            // The payload is the item id and the count joined by a colon, e.g. 1203:3 sells three
            // of item 1203.
            Net_ST.I.Call_InvenSell(this, m_item_id + ":" + m_sell_count);
            m_UI_SATATE = UI_STATE.CALL_INVEN_SELL;
        }
    }

    //종료요청
    public void Close() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play();
        Debug.Log("인벤상세 닫기 요청");
    }

    //종료확인
    public void Closed() {
        // Destroys the object only once the shadow alpha has faded below 0.1; calls made earlier
        // in the fade do nothing.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
    #endregion
}
