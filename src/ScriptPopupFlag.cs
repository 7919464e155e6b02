/*
 * Builds a scrollable grid of flag sprites, saves the one the player taps as the chosen flag, then
 * closes with a tween. Start hides the template row and calls SetLayout, which clones the template
 * once per sprite name. Two dictionaries map each clone to its object name and to its sprite name.
 * Update keeps the list panel drawn above the popup and lays out the table once after a rebuild.
 * It also moves from CREATED to READY_TOUCH once the shadow fade tween has disabled itself. Close
 * only runs in READY_TOUCH and starts the closing tween; Closed destroys the popup once the shadow
 * has faded.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class ScriptPopupFlag : MonoBehaviour, MonoBehaviour_Event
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

    public GameObject m_lang_item_panel;
    public GameObject m_lang_item_table;
    public GameObject m_RowBase_item;

    /// <summary>
    /// Set by SetLayout and cleared by the next Update, so table layout and scroll reset happen
    /// once, on the frame after the rows are created.
    /// </summary>
    bool m_tableRepaint;

    Dictionary<GameObject, string> m_dic_Items = new Dictionary<GameObject, string>();
    /// <summary>
    /// Maps each flag row to its sprite name; ClickFlag reads this to know which flag was tapped.
    /// </summary>
    Dictionary<GameObject, string> m_dic_ids = new Dictionary<GameObject, string>();

    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;

        m_RowBase_item.SetActive(false);

        SetLayout();
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps the list panel one depth above this popup so the rows draw on top; e.g. popup
        // depth 10 and list depth 5 gives the list depth 11.
        if (GetComponent<UIPanel>().depth >= m_lang_item_panel.GetComponent<UIPanel>().depth)
        {
            m_lang_item_panel.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;
        }
        
        // 테이블 다시 그려요.
        if (m_tableRepaint)
        {
            m_tableRepaint = false;
            m_lang_item_table.GetComponent<UITable>().Reposition();
            m_lang_item_panel.GetComponent<UIScrollView>().ResetPosition();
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

    public void SetLayout()
    {
        m_tableRepaint = true;
        // Destroys rows from an earlier build before the dictionaries are cleared, so repeated
        // calls don't stack duplicate rows.
        foreach (GameObject obj in m_dic_Items.Keys)
        {
            obj.SetActive(false);
            GameObject.Destroy(obj);
        }
        m_dic_Items.Clear();
        m_dic_ids.Clear();
        try
        {
            UIAtlas atlas = m_RowBase_item.GetComponent<UISprite>().atlas;
            // These names are placed first, in this order; the atlas loop below skips them so each
            // sprite appears only once.
            List<string> itemList = new List<string>() {"none", "us", "in", "gb", "de", "fr", "kr", "br", "jp", "ca", "tw", "ru", "cn" };

            foreach (string spritename in itemList)
            {
                GameObject item = UnityEngine.GameObject.Instantiate(m_RowBase_item);
                item.transform.parent = m_lang_item_table.transform;
                item.transform.localScale = m_lang_item_table.transform.localScale;

                item.name = "Item_"+spritename;
                item.GetComponent<UISprite>().spriteName = spritename;

                m_dic_Items.Add(item, item.name);
                m_dic_ids.Add(item, spritename.ToString());
                item.SetActive(true);
            }
            // Every other sprite in the template's atlas is appended after the fixed list, in
            // atlas order.
            foreach(UISpriteData spritedata in atlas.spriteList)
            {
                if (itemList.Contains(spritedata.name))
                {
                    continue;
                }
                GameObject item = UnityEngine.GameObject.Instantiate(m_RowBase_item);
                item.transform.parent = m_lang_item_table.transform;
                item.transform.localScale = m_lang_item_table.transform.localScale;

                item.name = "Item_" + spritedata.name;
                item.GetComponent<UISprite>().spriteName = spritedata.name;

                m_dic_Items.Add(item, item.name);
                m_dic_ids.Add(item, spritedata.name);
                item.SetActive(true);
            }
        }
        catch (Exception exception)
        {
            // Any failure, such as a missing UISprite or atlas, is only logged; rows created
            // before it stay in the table.
            Debug.LogError("SetLayout 에러:" + exception.Message);
        }
    }

    public void ClickFlag(UnityEngine.GameObject _select)
    {
        STM.I.Lang_X = -1;
        // Throws if _select is not a row made by SetLayout; the sprite name is lowercased before
        // it is kept in m_FLAG and saved under SELECT_FLAG.
        Net_ST.I.m_FLAG = m_dic_ids[_select].ToLower();
        Net_ST.I.SAVETEXT("SELECT_FLAG", Net_ST.I.m_FLAG);
        Close();
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {

    }

    public void Close()
    {
        // Ignores taps and back presses while the open tween runs or the popup is already closing.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        this.GetComponent<UIPlayTween>().Play(true);
    }

    public void Closed()
    {
        // Does nothing until the shadow alpha drops under 0.1, so the popup is only destroyed
        // after the fade-out.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            GameObject.Destroy(this.gameObject);
        }
    }
}
