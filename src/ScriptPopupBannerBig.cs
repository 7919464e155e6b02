/*
 * Shows full-screen promotional banners one after another. Start requests the banner list for the
 * current platform and loads today's hide list. Event builds an ordered list of image URLs plus a
 * record for each, skipping hidden ones, and starts a download per banner. Update shows the
 * current title and swaps in the texture once it has downloaded, and Close moves to the next
 * banner or plays the closing tween after the last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScriptPopupBannerBig : MonoBehaviour, MonoBehaviour_Event {
    /// <summary> 현재 UI 상태 </summary>
    public enum UI_STATE {
        CREATED = 0,    // 생성 완료
        READY_TOUCH,    // 터치 중
        CLOSE_ANI,      // 닫힘 에니메이션 중
        CLOSED,         // 소멸 준비 완료
    }
    
    /// <summary>
    /// One banner entry, keyed by its image URL; m_banner stays null until its download succeeds.
    /// </summary>
    private class Obj_banner {
        public string   m_link_img;
        public string   m_link_move;
        public string   m_link_title;    

        public Texture2D m_banner = null;
    }

    #region public_param
    public UI_STATE     m_UI_SATATE         = UI_STATE.CREATED;
    
    public UIToggle     m_toggle            = null;
    public UILabel      m_label_title       = null;
    public GameObject   m_texture_poster    = null;
    public GameObject   m_sprite_shadow     = null;

    /// <summary>
    /// Index into m_dicProduct of the banner on screen.
    /// </summary>
    int                 m_showNum               = 0;
    private List<string>        m_dicProduct        = new List<string>();
    private Dictionary<string, Obj_banner> eventImage = new Dictionary<string, Obj_banner>();

    private List<string>        m_ignoreList        = new List<string>();
    #endregion

    #region callback
    //------------------------------------------------------------------------- Call Back
    /// <summary> 팝업 처리 결과를 콜백으로 반환할 때 사용 </summary>
    public string           m_Callback_return;
    private EventDelegate   m_Callback_Btn          = null;

    /// <summary> 콜백 초기화 </summary>
    public void Init_Callback( MonoBehaviour _sender, string _Ok_method, string _Ok_return ) {
        // 널 참조 체크
        if ( _sender != null && _Ok_method != null ) {
            m_Callback_return = _Ok_return;
            m_Callback_Btn = new EventDelegate( _sender, _Ok_method );
        }
    }
    #endregion

    #region Unity_Function
    void OnDestroy() {
        G.Ads.BannerAd.SetViewStateRef(true);
    }

    void Start() {
        // The false passed here is paired with true in OnDestroy, so the two calls bracket the
        // popup's lifetime.
        G.Ads.BannerAd.SetViewStateRef(false);

        #region 빅배너
        string urlEvent = string.Empty;
        // Android and every platform other than iPhone use the same key; iPhone uses its own.
        switch ( Application.platform ) {
        case RuntimePlatform.Android:
        default:
            {
                urlEvent = "big_google";
            }
            break;
        case RuntimePlatform.IPhonePlayer:
            {
                urlEvent = "big_apple";
            }
            break;
        }

        // 불러오기
        Net_ST.I.Call_PublicValue( this, "event_urls|" + urlEvent );

        //////////////////
        // 보지않기체크 //
        //////////////////
        if (System.DateTime.Now.ToString("yyyyMMdd") == Net_ST.I.LOADTEXT("BIG_BANNER_OFFTIME", "0")) {
            // The saved stamp is compared with today in yyyyMMdd form, and the default "0" never
            // matches. On any later day the list stays empty, so hidden banners return.
            m_ignoreList = new List<string>(Net_ST.I.LOADTEXT("BIG_BANNER_OFFLIST", string.Empty).Split(','));
        }
        #endregion
    }

    void Update() {
        switch ( m_UI_SATATE ) {
        case UI_STATE.CREATED:          {
                if ( !m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled ) {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
            }
            break;
        default: break;
        }
        
        // 페이지 전환
        if ( m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK( this ) ) {
            Close();
        }

        #region 광고 배너
        // The title updates at once, but the texture waits for its download. The early returns
        // come at the end of Update, so nothing else is skipped.
        if ( m_dicProduct.Count > m_showNum ) {
            m_label_title.text = eventImage[m_dicProduct[m_showNum]].m_link_title;
            var texture = m_texture_poster.GetComponent<UITexture>();
            var url = m_dicProduct[m_showNum];
            if(eventImage[url].m_banner == null) {
                return;
            }
            // 같은 이미지일 경우 Texture를 변경하지 않는다.
            if ( texture.mainTexture == eventImage[url].m_banner ) {
                return;
            }
            texture.mainTexture = eventImage[url].m_banner;
        }
        #endregion
    }
    #endregion

    #region Event
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg) {
        switch (_msg_type) {
        case MSG_TYPE.PUBLIC_VALUE:
            {
                #region 광고배너
                Debug.Log( "[URLs]:" + _msg.GetText() );

                if ( !_msg.NextToken().Equals( "event_urls" ) ) {
                    Debug.LogError( "네트워크 에러 event_urls: 원하지않는값 전달" );
                }

                // After the event_urls word and a count come triples of title, image URL and link
                // URL.
                int length = int.Parse( _msg.NextToken() );
                for (int i = 0; i < length; i++ ) {
                    var eventData = new Obj_banner();
                    eventData.m_link_title = _msg.NextToken();
                    eventData.m_link_img    = _msg.NextToken();
                    eventData.m_link_move   = _msg.NextToken();


                    if(m_ignoreList.Contains(eventData.m_link_img)) {
                        continue;
                    }
                    
                    m_dicProduct.Add(eventData.m_link_img);
                    // Image URLs must be unique, since Dictionary.Add throws on a repeat.
                    eventImage.Add(eventData.m_link_img, eventData);
                    StartCoroutine(ImageLoad(eventData.m_link_img));
                }
                // With no banner left to show, the state is forced to READY_TOUCH so Close passes
                // its guard. With zero banners, Close goes straight to the closing tween.
                if ( m_dicProduct.Count == 0 ) {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                    Close();
                }
                #endregion
            }
            break;
        default:
            {
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                // Setting READY_TOUCH after any other event lets the popup close without waiting
                // for the open tween.
                m_UI_SATATE = UI_STATE.READY_TOUCH;
            }
            break;
        }
    }
    #endregion

    #region 배너 관련 이벤트
    IEnumerator ImageLoad( string url ) {
        if ( url != null ) {
            yield return STM.I.Load_Texture( url, ( STM.Texture2DResult result ) => {    
                // A failed download leaves m_banner null, so Update never shows that banner's
                // image.
                if(result.m_texture != null) {
                    eventImage[url].m_banner = result.m_texture;
                }
            });
            // 일정 시간 간격으로 체크하지 않으면 제대로 다운로드 하지 못한다.
            yield return new WaitForEndOfFrame();
        }
    }

    // 자세히 보기 버튼을 누르면 링크 URL로 이동을 한다
    public void Click_URL() {
        string url = eventImage[m_dicProduct[m_showNum]].m_link_move;
        if ( string.IsNullOrEmpty( url ) ) {
            return;
        }
        // 크로스마케팅 슬라이드 유입 로그 남기기
        Net_ST.I.Call_LogAdd(this, "크로스마케팅-전면배너", 1);
        Application.OpenURL(url);
    }

    // 닫기 및 오늘 하루 보지 않기를 선택하면 다음 배너를 보여준다.
    public void Click_OffView() {
        // The current banner is added only once, then the whole list and today's stamp are saved.
        if(!m_ignoreList.Contains(eventImage[m_dicProduct[m_showNum]].m_link_img)) {
            m_ignoreList.Add(eventImage[m_dicProduct[m_showNum]].m_link_img);
        }
        Net_ST.I.SAVETEXT("BIG_BANNER_OFFLIST", string.Join(",", m_ignoreList.ToArray()));
        Net_ST.I.SAVETEXT("BIG_BANNER_OFFTIME", System.DateTime.Now.ToString("yyyyMMdd"));

        // 광고 끝나고 다음 광고 배너가 뜨기전에 다음 버튼 이벤트가 발생하는 경우를 방지하기 위해 지연시간넣어줌
        StartCoroutine(Close_delay());
    }
    IEnumerator Close_delay () {
        yield return new WaitForUnscaledSeconds(0.3f);
        Close();
    }
    #endregion

    public void Close() {
        // 닫기 가능 상태가 아니면 자신 스크립트가 파괴될 수 있으므로 리턴
        if ( m_UI_SATATE != UI_STATE.READY_TOUCH ) {
            return;
        }

        // 이미지를 불러온 수 만큼 배너를 보여준다.
        if ( m_dicProduct.Count > m_showNum + 1 ) {
            m_toggle.value = false;

            m_showNum++;
        } else {
            // 배너를 다 보여줬으면 창을 닫는다.
            // Make close animation
            m_UI_SATATE = UI_STATE.CLOSE_ANI;
            GetComponent<UIPlayTween>().Play( true );
            if ( m_Callback_Btn != null ) {
                m_Callback_Btn.parameters[ 0 ].obj      = gameObject.GetComponent<ScriptPopupBannerBig>();
                m_Callback_Btn.parameters[ 0 ].field    = "m_Callback_return";
                EventDelegate.Add( GetComponent<UIPlayTween>().onFinished, m_Callback_Btn );
            }
            Debug.Log( "빅배너 닫기 요청" );
        }
    }

    public void Closed() {
        // 닫기 가능 상태가 아니면 자신 스크립트가 파괴될 수 있으므로 리턴
        if ( m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f ) {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy( gameObject );
        }
    }
}
