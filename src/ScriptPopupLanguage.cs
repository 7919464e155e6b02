/*
 * Lists every TABLE_LANG_X value as a row cloned from a hidden template. When the player picks
 * one, it saves the choice and sends them to the CI scene to restart. SetLayout builds the rows
 * and fills two maps keyed by row object, one for the shown name and one for the enum name.
 * ClickLang reads both maps for the clicked row, and the confirm popup's callback loads the scene.
 * Update keeps the list panel drawn above this popup and repositions the table once after each
 * rebuild.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

/// <summary>
/// 인게임 페이지 언어 선택 팝업
/// </summary>
public class ScriptPopupLanguage : MonoBehaviour, MonoBehaviour_Event {
    #region ## 정의
    public enum UI_STATE {
        CREATED,
        READY_TOUCH,
        CLOSE_ANI,
        CLOSED,
    }

    #endregion

    #region ## 변수
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;
    public GameObject m_sprite_shadow;

    //프로퍼티
    public GameObject m_lang_item_panel;
    public GameObject m_lang_item_table;
    public GameObject m_RowBase_item;

    /// <summary>
    /// Set by SetLayout so that Update repositions the table on the following frame, once the new
    /// rows exist.
    /// </summary>
    private bool m_tableRepaint;
    private Dictionary<GameObject, string> m_dic_Items = new Dictionary<GameObject, string>();
    /// <summary>
    /// Shares its keys with m_dic_Items: that map holds the text shown, and this one holds the enum
    /// name that becomes the saved language code.
    /// </summary>
    private Dictionary<GameObject, string> m_dic_ids = new Dictionary<GameObject, string>();
    #endregion

    #region ## 초기, 콜백, 업데이트
    // Use this for initialization
    void Start () {
        m_UI_SATATE = UI_STATE.CREATED;

        // The template row stays hidden; only its clones are shown.
        m_RowBase_item.SetActive(false);

        SetLayout();
    }

    public void CallBack(string _type) {
        Debug.Log("CallBack: " + _type);

        switch (_type) {
            case "ok_CI페이지로이동":
                SceneManager.LoadScene("CiScene");
                break;
        }
    }

    // Update is called once per frame
    void Update() {
        //이렇게라도 앞에 오도록 함
        if (GetComponent<UIPanel>().depth >= m_lang_item_panel.GetComponent<UIPanel>().depth) {
            // Keeps the list panel's depth one above this popup's, so the rows draw in front: a
            // popup at depth 10 lifts the list to 11.
            m_lang_item_panel.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;
        }

        if (m_tableRepaint) {
            m_tableRepaint = false;
            m_lang_item_table.GetComponent<UITable>().Reposition();
            m_lang_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch (m_UI_SATATE) {
            case UI_STATE.CREATED:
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

    public void SetLayout() {
        m_tableRepaint = true;

        //기존 아이템 삭제
        foreach (GameObject go in m_dic_Items.Keys) {
            // Old rows are also disabled because Destroy only takes effect at the end of the
            // frame, and they would otherwise still be laid out.
            go.SetActive(false);
            Destroy(go);
        }
        m_dic_Items.Clear();
        m_dic_ids.Clear();

        try {
            foreach (TABLE_LANG_X lang in Enum.GetValues(typeof(TABLE_LANG_X))) {
                //언어 텍스트
                string dbStr = STM.I.Table_Text("lang", (int)lang
                    , 0);

                //복사해서 UI출력
                GameObject row = Instantiate(m_RowBase_item);
                // Clones go under the table with its scale so that UITable can lay them out
                // alongside each other.
                row.transform.parent = m_lang_item_table.transform;
                row.transform.localScale = m_lang_item_table.transform.localScale;
                row.name = "Item_" + (int)lang;

                // Each language's name is read from row 0, in the column given by that enum
                // value's integer.
                row.transform.GetChild(0).GetComponent<UILabel>().text = dbStr;

                m_dic_Items.Add(row, dbStr);
                m_dic_ids.Add(row, lang.ToString());
                row.SetActive(true);
            }
        } catch (Exception e) {
            Debug.LogError("SetLayout 에러:" + e.Message);
        }
    }

    /// <summary>
    /// 언어 클릭
    /// </summary>
    public void ClickLang(GameObject _select) {
        //강제로 다시 표시하게
        STM.I.Lang_X = -1;
        // Lang_X is set to -1 just before this to force the text to show again. The enum name is
        // lowercased and saved under SELECT_LANG so that the choice outlives the restart.
        Net_ST.I.m_LANG = m_dic_ids[_select].ToLower();
        Net_ST.I.SAVETEXT("SELECT_LANG", Net_ST.I.m_LANG);
        STM.I.PopupOk(this, transform, m_dic_Items[_select], "게임을 재시작 합니다.", "CallBack", "ok_CI페이지로이동");
    }

    /// <summary>
    /// Replies are ignored; this popup sends no server requests.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg) {
    }

    //종료요청
    public void Close() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play();
        Debug.Log("상점라이트 닫기 요청");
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
