/*
 * Lets the player delete their account, sending a farewell note typed into a text box along with
 * the request. Click_LeaveAccount passes the text through Net_ST.I.CPC, calls KILL_ME and marks
 * the request as pending. The server's KILL_ME reply comes back through Event, where an ok result
 * shows a confirm popup. That popup's callback loads the CI scene so the game starts over.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 계정 탈퇴 팝업
/// </summary>
public class ScriptPopupLeaveAccount : MonoBehaviour, MonoBehaviour_Event {
    #region ## 정의
    public enum UI_STATE {
        CREATED,
        OPEN_ANI,
        READY_TOUCH,
        /// <summary>
        /// Set while the deletion request is pending; Close ignores calls in this state.
        /// </summary>
        CALL_KILLME,
        CLOSE_ANI,
        CLOSED,
    }

    #endregion

    #region ## 변수
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;
    public GameObject m_sprite_shadow;

    //프로퍼티
    public UIInput m_textbox_testament;
    #endregion

    #region ## 초기, 콜백, 업데이트
    // Use this for initialization
    void Start() {
        m_UI_SATATE = UI_STATE.CREATED;
    }

    public void CallBack(string _type) {
        Debug.Log("CallBack: " + _type);

        switch (_type) {
            case "ok_프로그램리셋":
                SceneManager.LoadScene("CI");
                Close();
                break;
        }
    }

    // Update is called once per frame
    void Update() {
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

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg) {

        switch (_msg_type) {
            //탈퇴하기
            case MSG_TYPE.KILL_ME:
                // The ok result shows the confirm popup; any other result makes the popup accept
                // touches again.
                string result = _msg.NextToken();
                switch (result) {
                    case "ok":
                        STM.I.PopupOk(this, transform, "탈퇴 완료", "게임 초기화면으로 이동합니다.", "CallBack", "ok_프로그램리셋");
                        break;
                    default:
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                        break;
                }
                break;

            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                // Other message types go to the shared handler, after which the popup accepts
                // touches again.
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }

    /// <summary>
    /// 계정 탈퇴
    /// </summary>
    public void Click_LeaveAccount() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }
        string box_str = Net_ST.I.CPC(m_textbox_testament.value);
        Net_ST.I.KILL_ME(this, box_str);
        // Blocks Close and the back button until a reply changes the state.
        m_UI_SATATE = UI_STATE.CALL_KILLME;
    }

    //종료요청
    public void Close() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play();
        Debug.Log("계정탈퇴 닫기 요청");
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
