/*
 * Controls the social popup, which opens the platform's achievements or leaderboard screen. If the
 * player is not signed in, it starts authentication first and shows the screen only on success.
 * Failures are sent as callback strings to CallBack, which shows the matching error popup. It uses
 * the same fade-in, READY_TOUCH and close-tween lifecycle as the other popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	public class ScriptPopupSocial : MonoBehaviour, MonoBehaviour_Event
	{
		public enum UI_STATE
		{
			        CREATED = 0,
			        READY_TOUCH = 1,
			        CLOSE_ANI = 2,
			        CLOSED = 3
		}

		public ScriptPopupSocial.UI_STATE m_UI_SATATE;

		public GameObject m_sprite_shadow;

		// 초기화
		void Start ()
		{
				m_UI_SATATE = UI_STATE.CREATED;

		}

		// 팝업 콜백 처리
		public void CallBack (string _type)
		{
			UnityEngine.Debug.Log ("CallBack: " + _type);
			// Only the part before any '|' decides the case, so "ok_소셜_연동실패|extra" still shows the
			// generic failure popup.
			string baseType = _type.Split(new char[]{'|'})[0];
			switch (baseType) {

			case "ok_소셜_연동실패":
				STM.I.PopupOk(this, transform, "연결 실패", "소셜 연동에 실패했습니다.");
				break;
			case "ok_소셜_연동실패_GameCenter":
				STM.I.PopupOk(this, transform, "연결 실패", "Game Center 로그인을 해주세요.");
				break;
			}
		}

		// 팝움창으 업데이트
		void Update ()
		{
				switch (m_UI_SATATE) {
		
				case UI_STATE.CREATED:
			
						// Touch and back key stay locked until the shadow's fade-in tween has
						// stopped.
						if (false == m_sprite_shadow.GetComponent<TweenAlpha> ().isActiveAndEnabled) {
				
								m_UI_SATATE = UI_STATE.READY_TOUCH;
						}
			
						break;
		
				case UI_STATE.READY_TOUCH:
			
			
			
						break;
				}

				if (m_UI_SATATE == UI_STATE.READY_TOUCH
						&& true == STM.I.Is_PRESS_BACK (this)) {

						Close ();
				}
		}

		public void Event (MSG_TYPE _msg_type, MSG_paser _msg)
		{
		}

	// 업적 확인
	public void Show_Achievement()
	{

		UnityEngine.Debug.Log("업적창 호출");

		// Validate login
		if (G.Platform.IsAuth(G.Platform.GameType)) 
		{
			// Already signed in: opens the achievements screen immediately.
			G.Platform.Game.ShowAchievementsUi(null);		
		}
		else
		{
			StartCoroutine(ProcessStartAuth(G.Platform.GameType, (result) => 
			{
				UnityEngine.Debug.Log(G.Platform.GameType + " 로그인:" + result.IsSuccess);

				// Validate acceptance login
				if (result.IsSuccess) 
				{
					G.Platform.Game.ShowAchievementsUi(null);		
				}
			})
			);
		}
	}

	// 리더보드
	public void Show_Leaderboard()
	{
		UnityEngine.Debug.Log("리더보드창 호출");

		// Validate login
		if (G.Platform.IsAuth(G.Platform.GameType)) 
		{
			// Both paths pass the same leaderboard id string.
			G.Platform.Game.ShowLeaderboardUi("LeaderboardId");		
		}
		else
		{
			StartCoroutine(ProcessStartAuth(G.Platform.GameType, (result) => 
				{
					UnityEngine.Debug.Log(G.Platform.GameType + " 로그인:" + result.IsSuccess);

					// Validate acceptance login
					if (result.IsSuccess) 
					{
						G.Platform.Game.ShowLeaderboardUi("LeaderboardId");		
					}
				}));
		}
	}

	IEnumerator ProcessStartAuth(ServiceType serviceType, System.Action<AuthResult> completeAction = null)
	{
		AuthResult authResult = new AuthResult();
		
		// Waits for the platform auth to finish filling authResult.
		yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));
		
		if (completeAction != null) 
		{
			// The caller's action runs before any failure popup, and on both success and failure.
			completeAction.Invoke(authResult);
		}
		
		// Validate fail
		if (!authResult.IsSuccess) 
		{
			// A Game Center failure gets its own message; all other failures use the generic one.
			if (authResult.IsGameCenterFail) 
			{
				CallBack("ok_소셜_연동실패_GameCenter");
			}
			else 
			{
				CallBack("ok_소셜_연동실패");
			}			
		}
	}

	// 팝업창 닫기
	public void Close ()
	{
		// Closing is accepted only in READY_TOUCH, so repeated presses start the tween once.
		if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
						return;
				}
		
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		
		gameObject.GetComponent<UIPlayTween> ().Play (true);
		
		UnityEngine.Debug.Log ("옵션 닫기 요청");
	}

	// 닫히는중 콜백
	public void Closed ()
	{
		// The object is destroyed only after the shadow has faded below 0.1 alpha.
		if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
			
			m_UI_SATATE = UI_STATE.CLOSED;

			Destroy (gameObject);
		}
	}
}
