/*
 * Shows the player's inventory as a table of item slots with a space gauge, and opens a detail
 * popup for a tapped slot. When the shadow fade tween ends, Update enters READY_TOUCH and requests
 * the inventory data once. The INVEN_NOW reply triggers SetLayout, which reads
 * Net_ST.I.JSON_INVEN_NOW, sizes the gauge and clones one row per known item. m_dic_Items keeps
 * each row with its JSON entry so ItemDetail can find the item id and total count. A failed reply
 * shows an OK popup whose callback closes this popup.
 */
using UnityEngine;

using System.Collections.Generic;
using LitJson;

public class ScriptPopupInven : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED
	};
	public UI_STATE m_UI_SATATE = UI_STATE.CREATED; 
    
    public GameObject m_sprite_shadow;

    public GameObject m_item_panel;
    public GameObject m_item_table;
    public GameObject m_row_item;

    public GameObject m_gage_space;

    public GameObject m_ItemDetail;

    bool m_tableRepaint;

    /// <summary>
    /// Maps each row to its JSON entry; rows for ids missing from the item table are never added.
    /// </summary>
    Dictionary<GameObject, JsonData> m_dic_Items = new Dictionary<GameObject, JsonData>();

    public UIToggle m_initTab;

    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;

        m_row_item.SetActive(false);
        m_initTab.startsActive = true;
    }

    //////////////////////////////////////////////////////////////////////////
    // 팝업 콜백
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type)
        {
            // Key given to both error popups in Event, so dismissing the error closes the
            // inventory.
            case "ok_인벤실패":
                Close();
                break;
            default:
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
                        // Runs only on the step out of CREATED, so the inventory is requested once
                        // per popup.
                        LoadInven();
                        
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

    //////////////////////////////////////////////////////////////////////////
    // 응답 처리
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.INVEN_DB: 
            {
                string result = _msg.NextToken();
                // Only a failure is handled here; a successful INVEN_DB reply draws nothing by
                // itself.
                if(result != "ok")
                {
                    STM.I.PopupOk(this, transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
                }
            } break;

            case MSG_TYPE.INVEN_NOW: 
            {
                string result = _msg.NextToken();
                if(result == "ok")
                {
                    SetLayout(0);
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                else
                {
                    STM.I.PopupOk(this, transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
                }
            } break;

            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                // Any other reply goes to the shared handler and input is enabled again.
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }
    //////////////////////////////////////////////////////////////////////////
    // 네트워크 연동 처리
    private void LoadInven()
    {
        Net_ST.I.Call_InvenDB(this);
        Net_ST.I.Call_InvenNow(this);
    }

    UILabel m_Label_Gem;
    UILabel m_Label_Gold;
    UILabel m_Label_Heart;
    UILabel m_Label_Heart_Sec;
    public void Link_Label(UILabel _Label_Gem, UILabel _Label_Gold, UILabel _Label_Heart, UILabel _Label_Heart_Sec)
    {
        m_Label_Gem = _Label_Gem;
        m_Label_Gold = _Label_Gold;
        m_Label_Heart = _Label_Heart;
        m_Label_Heart_Sec = _Label_Heart_Sec;
        Debug.Log("Link:" + m_Label_Gem + ":" + m_Label_Gold + ":" + m_Label_Heart + ":" + m_Label_Heart_Sec);
    }

    public void SetLayout(int _tabIndex)
    {
        m_tableRepaint = true;
        foreach (GameObject obj in m_dic_Items.Keys)
        {
            obj.SetActive(false);
            GameObject.Destroy(obj);
        }
        m_dic_Items.Clear();

        try
        {
            // 갯수 체크
            int max = (int) Net_ST.I.JSON_INVEN_NOW["max"];
            int count = Net_ST.I.JSON_INVEN_NOW["item_list"].Count;
            // Gauge width scales with the fill ratio in integer math; e.g. width 400, 30 items and
            // max 120 give 400*30/120 = 100. A max of 0 throws and is caught below.
            int sizeWidth = (int)((m_gage_space.GetComponent<UISprite>().width * count/ max));
            m_gage_space.transform.Find("sprite_공간_게이지").GetComponent<UISprite>().width = sizeWidth;
            m_gage_space.transform.Find("label_공간_수치").GetComponent<UILabel>().text = count + "/" + max;

            for(int i = 0; i <count; i++)
            {
                JsonData _obj = Net_ST.I.JSON_INVEN_NOW["item_list"][i];
                GameObject item = Design_AttachSlot(_obj);
                // Unknown ids get no row but still count toward the gauge above.
                if (item == null)
                {
                    continue;
                }
                
                m_dic_Items.Add(item, _obj);
                item.transform.parent = m_item_table.transform;
                item.transform.localScale = m_item_table.transform.localScale;
                item.SetActive(true);
            }
        }
        catch (System.Exception exception)
        {
            Debug.LogError("SetLayout 에러:" + exception.Message);
        }
    }
    GameObject Design_AttachSlot(JsonData _obj)
    {
        // Item table columns used: 0 is searched for the id, 2 names the atlas under
        // Resources/NguiAtlas, 3 is the sprite name and 4 the display name.
        int id = (int)_obj["id"];
        int row = STM.I.Table_FindRow("item", 0, id.ToString());
        if (row == -1)
        {
            Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + id + "]}");
            return null;
        }
        GameObject item = Instantiate(m_row_item);
        string name = STM.I.Table_Text("item", 4, row);
        string sprName = STM.I.Table_Text("item", 3, row);

        item.name = "Item_" + name;
        item.transform.Find("Label_갯수").GetComponent<UILabel>().text = _obj["count"].ToString();
        string atlasPath = "NguiAtlas/" + STM.I.Table_Text("item", 2, row);
        // The atlas is loaded per row from Resources; if it is not found, the as cast leaves the
        // icon's atlas null.
        item.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(atlasPath, typeof(UIAtlas)) as UIAtlas;
        item.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = sprName;

        return item;
    }
    public void ItemDetail(GameObject _obj)
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        // The detail popup needs price data, so taps are ignored until it is loaded.
        if(Net_ST.I.DIC_JSON_PRICE_DB == null)
        {
            return;
        }

        // _obj must be a row made by SetLayout, or the lookup throws.
        int id = (int)(m_dic_Items[_obj]["id"]);
        int count = 0;
        // Adds the counts from every slot with the same id; e.g. two stacks of 3 and 7 give 10.
        foreach(JsonData _j in m_dic_Items.Values)
        {
            if(id == (int)_j["id"])
            {
                count += (int)_j["count"];
            }
        }

        GameObject detail = Instantiate(m_ItemDetail);
        detail.SetActive(true);
        // Parented under this popup, so it is destroyed along with it.
        detail.transform.parent = this.transform;
        detail.transform.localScale = this.transform.localScale;
        detail.GetComponent<ScriptPopupInvenDetail>().InvenDetail_Init(this.gameObject, id, count, Net_ST.I.DIC_JSON_PRICE_DB[id]);
    }
    public void Test()
    {
        SetLayout(0);
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        this.GetComponent<UIPlayTween>().Play(true);
        Debug.Log("인벤 닫기 요청");
    }
    public void Closed()
    {
        // Destruction waits until the shadow is nearly transparent.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            GameObject.Destroy(this.gameObject);
        }
    }
}
