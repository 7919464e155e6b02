/*
 * Plays the draw animation and then shows the result text. After Init sets the title and text,
 * Update moves from CREATED to SHOW_LOOP_ANI when the shadow tween ends. Button_Open swaps the
 * looping animation for a one-shot one; once the sprite reports it is paused, the animation is
 * hidden and the result popup is shown. Back and Close only work in READY_TOUCH, reached after the
 * shadow tween is inactive again.
 */
using UnityEngine;

public class ScriptPopupGachaDetail : MonoBehaviour
{
    public enum UI_STATE
    {
        CREATED = 0,
        OPEN_ANI,
        SHOW_LOOP_ANI,
        SHOW_END_ANI,
        SHOW_RESULT,
        READY_TOUCH,
        CLOSE_ANI,
        CLOSED
    };
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;

    public AF_SPRITE_ANI m_sprite;
    public GameObject m_resultPopup;

    public GameObject m_titleLabel;
    public GameObject m_textLabel;
    public GameObject m_sprite_shadow;

    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        m_sprite.gameObject.SetActive(true);
        m_resultPopup.SetActive(false);
    }
    public void Init(string _title, string _text)
    {
        m_titleLabel.GetComponent<UILabel>().text = _title;
        m_textLabel.GetComponent<UILabel>().text = _text;
    }
    // Update is called once per frame
    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED: // 쉐도우가 꺼지면
                {
                    if (!m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
                    {
                        m_UI_SATATE = UI_STATE.SHOW_LOOP_ANI;
                    }
                }
                break;
            case UI_STATE.SHOW_END_ANI:
                {
                    // m_isPause is taken as the end of the one-shot animation started in
                    // Button_Open.
                    if (m_sprite.m_isPause){
                        m_sprite.gameObject.SetActive(false);
                        m_resultPopup.SetActive(true);
                        m_UI_SATATE = UI_STATE.SHOW_RESULT;
                    }
                }
                break;
            case UI_STATE.SHOW_RESULT:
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
    public void Button_Open()
    {
        if(m_UI_SATATE != UI_STATE.SHOW_LOOP_ANI)
        {
            return;
        }

        // Ignores taps until the sprite is actually playing the loop animation.
        if (m_sprite.GetAnimationName() != "gacha_ani_loop")
        {
            return;
        }
        m_UI_SATATE = UI_STATE.SHOW_END_ANI;
        m_sprite.SetAnimation(40008);
        // Turning looping off lets the animation stop at its end, which Update detects through
        // m_isPause.
        m_sprite.m_isLoop = false;
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        this.GetComponent<UIPlayTween>().Play(true);
        Debug.Log("뽑기상세 닫기 요청");
    }
    public void Closed()
    {
        // Destroys the popup only once the shadow has faded under 0.1 alpha.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            GameObject.Destroy(this.gameObject);
        }
    }
}
