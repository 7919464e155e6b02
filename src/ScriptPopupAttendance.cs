/*
 * Shows the daily attendance reward grid. Start requests the reward list; Event fills each day
 * slot's item icon and count from it, then requests the player's attendance count and marks those
 * days with checks. Update waits for the shadow's open tween to stop, keeps the check animation
 * looping and closes on the back key. Close plays the closing tween and fires any stored callback
 * when it ends, and Closed destroys the popup once the shadow has faded.
 */
using UnityEngine;
using System;

public class ScriptPopupAttendance : MonoBehaviour, MonoBehaviour_Event {
    /// <summary> 현재 UI 상태 </summary>
    public enum UI_STATE {
        CREATED = 0,    // 생성 완료
        OPEN_ANI,       // 오픈 에니메이션 중
        READY_TOUCH,    // 터치 중
        CALL_REWARD,    // 로컬 처리 중
        CLOSE_ANI,      // 닫힘 에니메이션 중
        CLOSED,         // 소멸 준비 완료
    }

    #region public_param
    public UI_STATE     m_UI_SATATE         = UI_STATE.CREATED;
    
    public GameObject   m_sprite_shadow     = null;
    public GameObject   m_panel             = null;
    public GameObject   m_check             = null;
    /// <summary>
    /// Its name minus the last character is the prefix for every day slot, so a name like Day0
    /// gives Day and slots are found as Day0, Day1 and so on.
    /// </summary>
    public GameObject   m_day_zero_name     = null;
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
    void Start() {
        m_check.SetActive( false );

        // 불러오기
        Net_ST.I.Call_PublicValue( this, "login_goods" );
        Debug.Log( "[로그인 굿즈 콜]" );
        
        // 생성 완료..
        m_UI_SATATE     = UI_STATE.CREATED;
    }
    
    void Update() {
        switch ( m_UI_SATATE ) {
        case UI_STATE.CREATED:          {
                // Input is accepted only once the shadow's TweenAlpha has finished and disabled
                // itself.
                if ( !m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled ) {
                    m_UI_SATATE     = UI_STATE.READY_TOUCH;
                }
            }
            break;
        case UI_STATE.READY_TOUCH:      {
                // 이벤트가 오기 전까지는 아무 반응도 하지 않는다구!
            }
            break;
        }

        // Whenever the check animation pauses it is restarted with looping on, so the check keeps
        // animating.
        if ( m_check.GetComponent<AF_SPRITE_ANI>().m_isPause ) {
            m_check.GetComponent<AF_SPRITE_ANI>().m_isLoop = true;
            m_check.GetComponent<AF_SPRITE_ANI>().SetAnimation( AF_SPRITE_ANI.ANI_NAME.TOUCH_IN );
        }

        // 페이지 전환
        if ( m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK( this ) ) {
            Close();
        }
    }
    #endregion

    #region Event
    public void Event( MSG_TYPE _msg_type, MSG_paser _msg ) {
        switch ( _msg_type ) {
        case MSG_TYPE.PUBLIC_VALUE:
            {
                Debug.Log( "[login_goods]:" + _msg.GetText() );
                Parse( _msg );
                // The attendance count is requested only after the reward list has been laid out,
                // so check marks land on slots that are already filled.
                Net_ST.I.Call_PrivateValGet( this, "login_reward" );
            }
            break;
        case MSG_TYPE.VALUE_GET:
            {
                int checkDay = int.Parse( _msg.NextToken() );
                STD.I.m_attendanceCount = checkDay;
                string str_Name_Day = m_day_zero_name.name.Substring( 0, m_day_zero_name.name.Length - 1 );
                // The loop runs from 0 through checkDay inclusive. For checkDay 2, slots 0 and 1
                // get their static check sprite and slot 2 gets the animated m_check moved onto
                // it.
                for ( int i = 0, nMax = checkDay ; i <= nMax ; i++ ) {
                    Transform nameTrans = m_panel.transform.Find( str_Name_Day + i );

                    // 최고로 최근에 확인한 날짜는 체크 표시를 생성해줍니다.
                    if ( i == nMax ) {
                        m_check.SetActive( true );
                        m_check.transform.position = nameTrans.position;
                    }
                    else {
                        nameTrans.Find( "Sprite check" ).gameObject.SetActive( true );
                    }
                }
            }
            break;
        default:
            {
                STM.I.Default_Event( this, transform.parent, _msg_type, _msg );
            }
            break;
        }
    }
    #endregion

    void Parse( MSG_paser _msg ) {
        // A wrong first token is logged, but parsing still goes on.
        if ( !_msg.NextToken().Equals( "login_goods" ) ) {
            Debug.LogError( "네트워크 에러 login_goods: 원하지않는값 전달" );
        }

        string str_Name_Day = m_day_zero_name.name.Substring( 0, m_day_zero_name.name.Length - 1 );

        int nMax = int.Parse( _msg.NextToken() );
        // Each entry is a slot name and an item written as id:count. The id is looked up in column
        // 0 of the item table, whose columns 2 and 3 give the atlas and the sprite name; a slot
        // name such as Lo3 maps to slot 3.
        for ( int i = 0 ; i < nMax ; i++ ) {
            // An error in one entry is swallowed and skips only that slot, while an empty slot
            // name ends the loop.
            try {
                string    str_Name = _msg.NextToken();
                string      str_Item = _msg.NextToken();

                if ( string.IsNullOrEmpty( str_Name ) ) {
                    break;
                }

                int         nRow = STM.I.Table_FindRow( "item", 0, str_Item.Split( ':' )[0] );
                int         gatNumber = int.Parse( str_Name.Replace( "Lo", string.Empty ) );

                Transform   nameTrans       = m_panel.transform.Find( str_Name_Day + gatNumber );
                UISprite    SpriteItem      = nameTrans.Find( "Sprite item" ).GetComponent<UISprite>();
                UILabel     LabelCount      = nameTrans.Find( "Label count" ).GetComponent<UILabel>();

                int         count           = int.Parse( str_Item.Split( ':' )[1] );
                string      iconAtlasName   = "NguiAtlas/" + STM.I.Table_Text( "item", 2, nRow );
                SpriteItem.atlas            = Resources.Load( iconAtlasName, typeof( UIAtlas ) ) as UIAtlas;
                SpriteItem.spriteName       = STM.I.Table_Text( "item", 3, nRow );
                // The count label shows only for counts above one, so x1 is hidden.
                LabelCount.enabled          = ( count > 1 ? true : false );
                LabelCount.text             = "x" + count;
            }
            catch {
            }
        }
    }

    public void Close() {
        // 닫기 가능 상태가 아니면 자신 스크립트가 파괴될 수 있으므로 리턴
        if ( m_UI_SATATE != UI_STATE.READY_TOUCH ) {
            return;
        }

        // Make close animation
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play( true );
        if ( m_Callback_Btn != null ) {
            // The callback's first parameter is bound to this component's m_Callback_return field.
            // Adding it to onFinished delays the call until the closing tween ends.
            m_Callback_Btn.parameters[ 0 ].obj      = gameObject.GetComponent<ScriptPopupAttendance>();
            m_Callback_Btn.parameters[ 0 ].field    = "m_Callback_return";
            EventDelegate.Add( GetComponent<UIPlayTween>().onFinished, m_Callback_Btn );
        }
        Debug.Log( "출석보상 닫기 요청" );
    }

    public void Closed() {
        // 닫기 가능 상태가 아니면 자신 스크립트가 파괴될 수 있으므로 리턴
        if ( m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f ) {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy( gameObject );
        }
    }

}
