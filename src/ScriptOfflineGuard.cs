/*
 * Adds an offline marker to a button. On start it clones a prefab as a sibling drawn one depth
 * above the button, and each frame it keeps the clone on the button's scale and position while
 * polling the connection. When the connection state flips, the button fades to 0.2 alpha and is
 * disabled, or is restored, and the icon is shown or hidden to match. The icon's visibility also
 * follows this object's enable, disable and destroy.
 */
using UnityEngine;

public class ScriptOfflineGuard : MonoBehaviour {
    public GameObject m_Icon;
    GameObject m_InstantIcon;

    /// <summary>
    /// Starts true, so a first frame spent offline counts as a change in Update and applies the
    /// faded, disabled look.
    /// </summary>
    bool m_isOnline = true;

    void Start() {
        // 아이콘 생성
        m_InstantIcon = Instantiate(m_Icon);
        m_InstantIcon.SetActive(false);

        m_InstantIcon.transform.parent = transform.parent;

        // Depth 지정
        // NGUI 컨텐츠
        if (transform.GetComponent<AF_NGUI>() != null)
            m_InstantIcon.GetComponent<UISprite>().depth 
                = transform.GetComponent<AF_NGUI>().depth + 1;
        // NGUI 버튼
        else
            m_InstantIcon.GetComponent<UISprite>().depth 
                = transform.GetComponent<UISprite>().depth + 1;
    }

    void Update() {
        // 아이콘 지속 위치 보정
        if (m_InstantIcon != null) {
            m_InstantIcon.transform.localScale
                = transform.localScale;

            m_InstantIcon.transform.localPosition
                = transform.localPosition + new Vector3(0.0f, 0.0f, -1.0f);
        }

        // 네트워크 상태 검사
        bool isOnline = Net_ST.I.IsConnect();
        if (m_isOnline != isOnline) {
            m_isOnline = isOnline;

            // ON -> OFF, 유효 상태 전환
            var c = GetComponent<UIButton>().defaultColor;
            c.a = m_isOnline ? 1.0f : 0.2f;
            GetComponent<UIButton>().defaultColor = c;

            GetComponent<UIButton>().enabled = m_isOnline;

            // 아이콘 On / Off
            if (m_InstantIcon != null) {
                m_InstantIcon.SetActive(m_isOnline == false);
            }
        }
    }
    
    void OnEnable() {
        // 오프라인 상태인데 다시 액티브가 되었음을 대비
        if (Net_ST.I.IsConnect() == false && m_InstantIcon != null) {
            m_InstantIcon.SetActive(true);
        }
    }
    
    void OnDisable() {
        if (Net_ST.I.IsConnect() == false && m_InstantIcon != null) {
            m_InstantIcon.SetActive(false);
        }
    }

    void OnDestroy() {
        // 아이콘 파괴
        if (m_InstantIcon != null) {
            Destroy(m_InstantIcon);
        }
    }
}
