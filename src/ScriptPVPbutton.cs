/*
 * Drives a test panel for player-versus-player play through a shared PVP_INFO record kept by
 * Net_ST. Button handlers send requests to list rooms, join, leave, end a match, or send an
 * emotion, text or data. Event parses the replies token by token, writes room, score and opponent
 * fields, and moves STATE between OFF, JOIN_ROOM and BATTLE. Update reads that state every frame,
 * shows or hides the panel widgets to match, and copies scores and names into labels. Text to send
 * is gathered through a popup whose return string comes back through CallBack.
 */
using UnityEngine;
using System;

public class ScriptPVPbutton : MonoBehaviour, MonoBehaviour_Event {
    /// <summary>
    /// Transform that every popup from this panel is created under.
    /// </summary>
    public GameObject m_PopupParent;

    public GameObject m_Ani_pvp;
    public GameObject m_Text_Elo_me;
    public GameObject m_Text_Elo_enemy;
    public GameObject m_Text_Nick_enemy;
    public GameObject m_Text_MoreInfo_enemy;
    public GameObject m_Panel_Battle;
    /// <summary>
    /// Turned on by an incoming emotion and turned off again when the state is JOIN_ROOM.
    /// </summary>
    public GameObject m_Ani_Emotion;
    
    #region Unity Event
    void Start() {
        // 어뷰징 방지로, 퀵로그인 끈다.
        Net_ST.I.OFF_Set_Quick_Login();

        // 이벤트 받기 등록
        Net_ST.I.Regist_AlertForm_PVP(this);

        // 등급 라벨 끄기
        m_Text_Elo_me.SetActive(false);
        m_Text_Elo_enemy.SetActive(false);
    }

    /// <summary>
    /// The part before the first '|' must match one of the return tags given to the text popup in
    /// Sample_SEND_MESSAGE or Sample_SEND_DATA, and the part after it is forwarded as the payload.
    /// Other tags are ignored.
    /// </summary>
    public void CallBack( string _type ) {
        if ( string.IsNullOrEmpty( _type ) ) {
            return;
        }

        string[] _words = _type.Split( new char[] { '|' }, 2 );
        switch ( _words[0] ) {
        case "ok_메세지전송":   Sample_PVP_MESSAGE( _words[1] );    break;
        case "ok_데이터전송":   Sample_PVP_DATA( _words[1] );       break;
        }
    }
    #endregion
    
    #region Event
    /// <summary>
    /// Each message is read with NextToken in a fixed order. The first token is checked against the
    /// expected command word, and every later read must follow the server's field order. A mismatch
    /// returns without touching PVP_INFO.
    /// </summary>
    public void Event( MSG_TYPE _msg_type, MSG_paser _msg ) {
        switch ( _msg_type ) {
        case MSG_TYPE.PVP_ROOMS: {
                // 스크립트 불일치
                if ( _msg.NextToken() != "rooms" ) {
                    return;
                }

                // 빈방 리스트 콜백
                string _room_list = _msg.NextToken();
                // The reply is a comma list of room ids and the first entry is always the one
                // taken, so "7,9,12" picks and stores room 7.
                STM.I.PopupOk( this, m_PopupParent.transform
                             , "PVP_ROOM"
                             , "[" + _room_list + "]\n중에 [" + _room_list.Split( ',' )[0] + "]방 선택"
                             , null
                             , null
                             );
                Net_ST.I.PVP_INFO.m_ROOM_id = _room_list.Split( ',' )[0];
                Net_ST.I.PVP_INFO.Init();
            }
            break;
        // After "in" come a result word and, for ok or already, the player's score token.
        case MSG_TYPE.PVP_IN: {
                // 스크립트 불일치
                if ( _msg.NextToken() != "in" ) {
                    return;
                }

                // 입장 콜백
                switch ( _msg.NextToken() ) {
                case "ok": {// 입장 성공
                        // The popup text uses the room id stored when the room list arrived.
                        STM.I.PopupOk( this, m_PopupParent.transform
                                     , "PVP_IN"
                                     , Net_ST.I.PVP_INFO.m_ROOM_id + " 방에 입장"
                                     , null
                                     , null
                                     );

                        // 정보 갱신
                        Net_ST.I.PVP_INFO.m_ME_score = _msg.NextToken();
                        // Both ok and already leave the player in JOIN_ROOM with the score that
                        // followed, so Update then shows the own-score label and hides the enemy
                        // one.
                        Net_ST.I.PVP_INFO.STATE = NetBattle.PVP_STATE.JOIN_ROOM;
                    }
                    break;
                case "already": {// 이미 입장이 되어 있다.
                        STM.I.PopupOk( this, m_PopupParent.transform
                                     , "PVP_IN"
                                     , "이미 " + Net_ST.I.PVP_INFO.m_ROOM_id + " 방에 입장중!"
                                     , null
                                     , null
                                     );

                        // 정보 갱신
                        Net_ST.I.PVP_INFO.m_ME_score = _msg.NextToken();
                        Net_ST.I.PVP_INFO.STATE = NetBattle.PVP_STATE.JOIN_ROOM;
                    }
                    break;
                default: {// 입장 실패
                        STM.I.PopupOk( this, m_PopupParent.transform
                                     , "PVP_IN"
                                     , Net_ST.I.PVP_INFO.m_ROOM_id + " 입장 실패"
                                     , null
                                     , null
                                     );

                        // Any answer other than ok or already counts as a failure and resets the
                        // shared record.
                        Net_ST.I.PVP_INFO.Init();
                    }
                    break;
                }
            }
            break;
        case MSG_TYPE.PVP_OUT: {
                // 스크립트 불일치
                if ( _msg.NextToken() != "out" ) {
                    return;
                }

                // 퇴장 콜백
                switch ( _msg.NextToken() ) {
                // Only "ok" is handled; any other reply to a leave leaves the state as it is.
                case "ok": {// 퇴장 성공
                        // 로컬 이펙트
                        STM.I.PopupOk( this, m_PopupParent.transform
                                     , "PVP_OUT"
                                     , Net_ST.I.PVP_INFO.m_ROOM_id + " 방에서 퇴장."
                                     , null
                                     , null
                                     );

                        // 정보 초기화
                        Net_ST.I.PVP_INFO.Init();
                    }
                    break;
                }
            }
            break;
        // After "msg" comes a kind word: text, match or result.
        case MSG_TYPE.PVP_MSG: {
                // 스크립트 불일치
                if ( _msg.NextToken() != "msg" ) {
                    return;
                }

                // 메세지 콜백
                switch ( _msg.NextToken() ) {
                case "text": {
                        // Only text payloads go to the parser, which reads the remaining tokens
                        // itself.
                        Sample_PVP_PARSE( _msg );
                    }
                    break;
                // Four tokens follow in order: enemy id, score, nickname and extra info. STATE is
                // set to BATTLE last, so Update shows the battle panel and enemy labels on the
                // next frame.
                case "match": {
                        // 상대 정보 파악
                        Net_ST.I.PVP_INFO.m_ENEMY_id = _msg.NextToken();
                        Net_ST.I.PVP_INFO.m_ENEMY_score = _msg.NextToken();
                        Net_ST.I.PVP_INFO.m_ENEMY_nick = _msg.NextToken();
                        Net_ST.I.PVP_INFO.m_ENEMY_moreinfo = _msg.NextToken();

                        Net_ST.I.PVP_INFO.STATE = NetBattle.PVP_STATE.BATTLE;
                    }
                    break;
                // After any outcome word, even one not listed, PVP_INFO.Init runs once the popup
                // is up. The nickname fallback keeps the popup text readable.
                case "result": {
                        // 닉네임 못읽어 왔을 경우 대비
                        if (string.IsNullOrEmpty(Net_ST.I.PVP_INFO.m_ENEMY_nick)) {
                            Net_ST.I.PVP_INFO.m_ENEMY_nick = "Enemy";
                        }

                        // 누군가 이겼음 알림
                        switch ( _msg.NextToken() ) {
                        case "win": {
                                // The token holds the new scores as "mine,enemy", while the labels
                                // still hold the scores from before the match. A label of 1500 and
                                // a token of 1520,1480 therefore show me:1500=>1520, followed by
                                // the enemy's old label =>1480.
                                string[] _score_str = _msg.NextToken().Split( ',' );
                                STM.I.PopupOk( this, m_PopupParent.transform
                                             , "PVP 승리!! ^-^"
                                             , "me:" + m_Text_Elo_me.GetComponent<UILabel>().text + "=>" + _score_str[0]
                                               + "\n"
                                               + Net_ST.I.PVP_INFO.m_ENEMY_nick + ":" + m_Text_Elo_enemy.GetComponent<UILabel>().text + "=>" + _score_str[1]
                                             , null
                                             , null
                                             );
                            }
                            break;
                        case "lost": {
                                string[] _score_str = _msg.NextToken().Split( ',' );
                                STM.I.PopupOk( this, m_PopupParent.transform
                                             , "PVP 패배!! T^T"
                                             , "me:" + m_Text_Elo_me.GetComponent<UILabel>().text + "=>" + _score_str[0]
                                               + "\n"
                                               + Net_ST.I.PVP_INFO.m_ENEMY_nick + ":" + m_Text_Elo_enemy.GetComponent<UILabel>().text + "=>" + _score_str[1]
                                             , null
                                             , null
                                             );
                            }
                            break;
                        // A draw shows the same two score lines as win and lost, under its own
                        // title.
                        case "draw": {
                                string[] _score_str = _msg.NextToken().Split( ',' );
                                STM.I.PopupOk( this, m_PopupParent.transform
                                             , "PVP 무승부!!"
                                             , "PVP 비겼음... ㅍ_ㅍ \n me: "
                                               + m_Text_Elo_me.GetComponent<UILabel>().text + "=>" + _score_str[0]
                                               + "\n"
                                               + Net_ST.I.PVP_INFO.m_ENEMY_nick + ":" + m_Text_Elo_enemy.GetComponent<UILabel>().text + "=>" + _score_str[1]
                                             , null
                                             , null
                                             );
                            }
                            break;
                        // A cancel carries no score token, so none is read.
                        case "cancel": {
                                STM.I.PopupOk( this, m_PopupParent.transform
                                             , "PVP 취소!!"
                                             , "PVP 없던일로 하자... ㅍ_ㅍ ?!??!!"
                                             , null
                                             , null
                                             );
                            }
                            break;
                        }

                        // 정보 초기화
                        Net_ST.I.PVP_INFO.Init();
                    }
                    break;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Each frame maps STATE onto widget visibility, calling SetActive only when activeInHierarchy
    /// differs. It then copies score and name fields into labels where they differ, so the labels
    /// trail PVP_INFO by at most one frame.
    /// </summary>
    void Update() {
        // 정보 체크
        switch (Net_ST.I.PVP_INFO.STATE) {
        // OFF leaves m_Ani_Emotion as it is; only JOIN_ROOM hides it.
        case NetBattle.PVP_STATE.OFF: {
                // 내 ELO 라벨만 투명하게
                if (m_Ani_pvp.activeInHierarchy) {
                    m_Ani_pvp.SetActive(false);
                }

                // 등급 라벨 끄기
                if (m_Text_Elo_me.activeInHierarchy) {
                    m_Text_Elo_me.SetActive(false);
                }
                if (m_Text_Elo_enemy.activeInHierarchy) {
                    m_Text_Elo_enemy.SetActive(false);
                }
                if (m_Panel_Battle.activeInHierarchy) {
                    m_Panel_Battle.SetActive(false);
                }
            }
            break;
        case NetBattle.PVP_STATE.JOIN_ROOM: {
                // 내 ELO 라벨 보이게
                if (!m_Ani_pvp.activeInHierarchy) {
                    m_Ani_pvp.SetActive(true);
                }

                if (!m_Text_Elo_me.activeInHierarchy) {
                    m_Text_Elo_me.SetActive(true);
                }
                if (m_Text_Elo_enemy.activeInHierarchy) {
                    m_Text_Elo_enemy.SetActive(false);
                }
                if (m_Panel_Battle.activeInHierarchy) {
                    m_Panel_Battle.SetActive(false);
                }

                if (m_Ani_Emotion.activeInHierarchy) {
                    m_Ani_Emotion.SetActive(false);
                }
            }
            break;
        // The emotion animation is left alone in BATTLE, so one started by Sample_PVP_PARSE keeps
        // playing.
        case NetBattle.PVP_STATE.BATTLE: {
                // 내 ELO 라벨만 투명하게
                if (m_Ani_pvp.activeInHierarchy) {
                    m_Ani_pvp.SetActive(false);
                }

                if (!m_Text_Elo_me.activeInHierarchy) {
                    m_Text_Elo_me.SetActive(true);
                }
                if (!m_Text_Elo_enemy.activeInHierarchy) {
                    m_Text_Elo_enemy.SetActive(true);
                }
                if (!m_Panel_Battle.activeInHierarchy) {
                    m_Panel_Battle.SetActive(true);
                }
            }
            break;
        }

        // 스코어가 일치하지 않으면 갱신
        if ( m_Text_Elo_me.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ME_score ) {
            m_Text_Elo_me.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ME_score;
        }

        if ( m_Text_Elo_enemy.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ENEMY_score ) {
            m_Text_Elo_enemy.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ENEMY_score;
        }
        if ( m_Text_Nick_enemy.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ENEMY_nick ) {
            m_Text_Nick_enemy.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ENEMY_nick;
        }
        if ( m_Text_MoreInfo_enemy.GetComponent<UILabel>().text != Net_ST.I.PVP_INFO.m_ENEMY_moreinfo ) {
            m_Text_MoreInfo_enemy.GetComponent<UILabel>().text = Net_ST.I.PVP_INFO.m_ENEMY_moreinfo;
        }
    }
    #endregion

    #region Sample_Function
    // PVP 토글
    public void Sample_PVP_TOGGLE() {
        // 방 번호 등록이 안되어 있을 경우 캬온
        if ( string.IsNullOrEmpty( Net_ST.I.PVP_INFO.m_ROOM_id ) ) {
            // One button steps through the whole flow. Without a room id it asks for the room
            // list; after that, OFF joins, JOIN_ROOM leaves and BATTLE opens the message popup.
            // Each request's answer arrives through Event.
            Net_ST.I.Pvp_rooms( this );
        }
        else {
            switch (Net_ST.I.PVP_INFO.STATE) {
            case NetBattle.PVP_STATE.OFF:               Net_ST.I.Pvp_in(this, Net_ST.I.PVP_INFO.m_ROOM_id, Net_ST.I.m_FLAG );    break;
            case NetBattle.PVP_STATE.JOIN_ROOM:         Net_ST.I.Pvp_out( this );                                                       break;
            case NetBattle.PVP_STATE.BATTLE:            Sample_SEND_MESSAGE();                                                          break;
            }
        }
    }

    // PVP 메세지 전송
    public void Sample_SEND_MESSAGE() {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if (Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE) {
            return;
        }

        // The return tag given here comes back through CallBack, which forwards the typed text to
        // Sample_PVP_MESSAGE.
        STM.I.PopupText( this, m_PopupParent.transform
                       , "CallBack", "ok_메세지전송"
                       , "게임메세지 전송"
                       , string.Empty
                       , "상대에게 보낼 메세지를 기입~♡"
                       , true
                       );
    }

    // PVP 데이터 전송
    public void Sample_SEND_DATA() {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if (Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE) {
            return;
        }

        // This tag routes the typed text to Sample_PVP_DATA.
        STM.I.PopupText( this, m_PopupParent.transform
                       , "CallBack", "ok_데이터전송"
                       , "게임정보 전송"
                       , string.Empty
                       , "상대에게 보낼 정보를 기입~☆"
                       , true
                       );
    }

    // PVP 승리
    public void Sample_PVP_WIN() {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }

        // No state changes here; PVP_INFO is reset only in the result branch of Event.
        Net_ST.I.Pvp_end(this, PVP_RESULT.win, "서버측에 남길 승리에 대한 자료");
    }
    
    // PVP 패배
    public void Sample_PVP_LOST() {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }

        Net_ST.I.Pvp_end(this, PVP_RESULT.lost, "서버측에 남길 패배에 대한 자료");
    }
    
    // PVP 무승부
    public void Sample_PVP_DRAW() {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }
      
        Net_ST.I.Pvp_end(this, PVP_RESULT.draw, "서버측에 남길 패배에 대한 자료");
    }

    // PVP 포기
    public void Sample_PVP_CANCEL() {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }
      
        Net_ST.I.Pvp_end(this, PVP_RESULT.cancel, "서버측에 남길 패배에 대한 자료");
    }
    
    //////////////////////////////////////////////////////////////////////////

    // 감정 전송
    public void Sample_PVP_EMOTION( GameObject _sender ) {
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }

        // The sender's name must hold exactly one comma, and the part after it is sent, so a
        // button named "Emo,3" sends "E|3".
        if ( _sender.name.Split( ',' ).Length != 2 ) {
            return;
        }
        Net_ST.I.Pvp_msg( this, "E|" + _sender.name.Split( ',' )[1] );
    }

    // 메세지 전송
    public void Sample_PVP_MESSAGE( string _msg ) {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }

        // The one-letter prefix matches the type token that Sample_PVP_PARSE switches on: E for
        // emotion, M for message, D for data.
        Net_ST.I.Pvp_msg( this, "M|" + _msg );
    }

    // 데이터 전송
    public void Sample_PVP_DATA( string _data ) {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }

        Net_ST.I.Pvp_msg( this, "D|" + _data );
    }

    // 메세지 파서
    public void Sample_PVP_PARSE( MSG_paser _msg ) {
        // 현 상태가 BATTLE -> 대전 중이어야만 전송 가능
        if ( Net_ST.I.PVP_INFO.STATE != NetBattle.PVP_STATE.BATTLE ) {
            return;
        }

        string _type = _msg.NextToken();

        // 리스트
        switch ( _type ) {
        case "E":   // 감정 전송 이에요
            {
                // 잠깐 보여줬다가 꺼져요!
                m_Ani_Emotion.SetActive( true );
                // The token is an offset added to PVE_ATTANDANCE_IN, so 3 plays the animation
                // three enum values after it; a non-numeric token makes int.Parse throw.
                m_Ani_Emotion.GetComponent<AF_SPRITE_ANI>().SetAnimation( AF_SPRITE_ANI.ANI_NAME.PVE_ATTANDANCE_IN + int.Parse( _msg.NextToken() ) );
            }
            break;
        case "M":   // 메세지 전송 이에요
            {
                // 그대로 받아서 출력하면 됩니다.
                STM.I.PopupOk( this, m_PopupParent.transform
                               , "적이 보낸 메세지"
                               , _msg.NextToken()
                               , null
                               , null
                               );
            }
            break;
        case "D":   // 데이터 전송 이에요
            {
                // 그대로 받아서 출력하면 됩니다.
                STM.I.PopupOk( this, m_PopupParent.transform
                               , "적이 보낸 데이터"
                               , _msg.NextToken()
                               , null
                               , null
                               );
            }
            break;
        }
    }
    #endregion
}
