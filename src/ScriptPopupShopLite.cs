/*
 * Drives the lite shop popup: it loads package and inventory data from the server, builds one row
 * per purchasable package, and handles gem, package, store, ad and Tapjoy purchases. Server
 * replies arrive through Event, which shows errors or the item fly effect and always returns the
 * popup to READY_TOUCH. Touch-driven actions run only in READY_TOUCH, which Update enters once the
 * shadow fade tween stops. Code that changes the layout sets m_tableRepaint so the next Update
 * repositions the table. Closing plays a tween, and Closed destroys the object once the shadow has
 * faded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Globalization;
using LitJson;

public class ScriptPopupShopLite : UnityEngine.MonoBehaviour, MonoBehaviour_Event
{
		public enum UI_STATE
		{
			        CREATED = 0,
			        READY_TOUCH = 1,
			        CLOSE_ANI = 2,
			        CLOSED = 3
		}

		/// <summary>
		/// Gates input: CREATED while fading in, READY_TOUCH when buttons and back key work,
		/// CLOSE_ANI while the close tween plays, CLOSED just before destruction.
		/// </summary>
		public ScriptPopupShopLite.UI_STATE m_UI_SATATE;
	
		public GameObject m_sprite_shadow;

		public GameObject m_shop_0_item_panel;
		public GameObject m_shop_0_item_table;
		public GameObject m_RowBase_item;

		public GameObject m_RowBase_event;

		public GameObject m_ShopDetail;

		public GameObject m_ShopDetail_Pakage;

		public GameObject m_Restore_button;

		public UILabel 	m_Label_Gem;

		public UIPanel	listPanel;

		/// <summary>
		/// World position that purchased items fly toward; set by Link_Label, used by the INVEN_BUY
		/// success branch.
		/// </summary>
		private Vector3 		m_Fly_item_target;

		/// <summary>
		/// Row chosen in ShopDetail; CallBack and the INVEN_BUY reply both look it up in
		/// m_dic_Items, so it must be a key there by then.
		/// </summary>
		private GameObject 	m_Buy_Target;

		/// <summary>
		/// Deferred layout flag; Update consumes it at most once per frame, so rows added in a loop
		/// cause only one reposition.
		/// </summary>
		private bool 			m_tableRepaint;

		public Dictionary<string, JsonData> DIC_JSON_PAKAGE_DB;
	
		private Dictionary<GameObject, JsonData>	m_dic_Items		= new Dictionary<GameObject, JsonData>();
		/// <summary>
		/// Maps each spawned package row to its JSON record; SetLayout_pakage rebuilds it and
		/// ShopDetail_Pakage reads it.
		/// </summary>
		private Dictionary<GameObject, JsonData>	m_dic_Package	= new Dictionary<GameObject, JsonData>();

		public Transform rowParent;

		public Transform itemListParent;

		// 초기화
		void Start ()
		{
				// Tapjoy currency spends are credited as gems in OnSpendTapjoyCurrency.
				G.EventSystem.RegisterListener<OnSpendTapjoyCurrency>(OnSpendTapjoyCurrency); // NOTE : 탭조이 재화소모시 호출되는 콜백

				m_UI_SATATE = UI_STATE.CREATED;

				// Starts empty; the package DB request fills it.
				DIC_JSON_PAKAGE_DB = new Dictionary<string, JsonData> ();

				// 패키지DB 호출
				Net_ST.I.Call_PakageDB(this);

				// 인벤호출
				LoadInven();
		}

		// 팝업 콜백 처리
		public void CallBack (string _type)
		{
				UnityEngine.Debug.Log ("CallBack: " + _type);

				switch (_type) {

				case "ok_아이템구입":

						// Sends the item uid with ":1" appended; m_Buy_Target was stored by
						// ShopDetail before it opened the confirmation popup.
						Net_ST.I.Call_InvenBuy (this, m_dic_Items [m_Buy_Target] ["uid"] + ":1");

						break;
				}
		}

		// 업데이트
		void Update ()
		{
				// 아이템 테이블 리포지션
				if (m_tableRepaint) {

						m_tableRepaint = false;

						// Reposition the table first, then reset the scroll view, so the scroll
						// bounds match the new row layout.
						m_shop_0_item_table.GetComponent<UITable> ().Reposition ();
						m_shop_0_item_panel.GetComponent<UIScrollView> ().ResetPosition ();
				}

				switch (m_UI_SATATE) {
		
				case UI_STATE.CREATED:
			
						// Input is unlocked only after the shadow's fade-in tween has finished and
						// disabled itself.
						if (false == m_sprite_shadow.GetComponent<TweenAlpha> ().isActiveAndEnabled) {
				
								m_UI_SATATE = UI_STATE.READY_TOUCH;
						}
			
						break;
		
				case UI_STATE.READY_TOUCH:
			
			
			
						break;
				}

				// Refreshed every frame, so gem changes from purchases, ads or Tapjoy show without
				// an explicit redraw.
				m_Label_Gem.text = Net_ST.I.INVEN_GEM.ToString ();

				// 백키 처리(저장 고려)
				if (UI_STATE.READY_TOUCH == m_UI_SATATE
						&& true == STM.I.Is_PRESS_BACK (this)) {

						Close ();
				}
		}

		// 이벤트 리스너
		public void Event (MSG_TYPE _msg_type, MSG_paser _msg)
		{
				switch (_msg_type) {
						// 패키지 DB
				case MSG_TYPE.PAKAGE_DB:
					
						// Every handled reply below ends by setting READY_TOUCH again, unlocking
						// touch input.
						m_UI_SATATE = UI_STATE.READY_TOUCH;
					
						break;
					
						// 패키지 구입
				case MSG_TYPE.PAKAGE_BUY:
					
						m_UI_SATATE = UI_STATE.READY_TOUCH;
					
						break;
					
						// 인벤 DB
				case MSG_TYPE.INVEN_DB:
						// 인벤 수신 결과 문제 메시지 출력
						if ("ok" != _msg.NextToken ()) {
								// 오류 메시지 출력
								STM.I.PopupOk (this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
						}
						m_UI_SATATE = UI_STATE.READY_TOUCH;

						break;

						// 인벤 지금
				case MSG_TYPE.INVEN_NOW:

						if ("ok" == _msg.NextToken ()) {

						} else {

								// 오류 메시지 출력
								STM.I.PopupOk (this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
						}

						m_UI_SATATE = UI_STATE.READY_TOUCH;

						break;

						// 인벤 구입
				case MSG_TYPE.INVEN_BUY:

						string result = _msg.NextToken ();
					
						switch (result) {
								// 아이템 지급
						case "ok":
							
								// 아이템획득 연출
								STM.I.FlyItem (this, m_Buy_Target.transform.position, m_Fly_item_target, "" + m_dic_Items [m_Buy_Target] ["uid"], null);
					
								break;
					
						default:
							
								// 오류 메시지 출력
								STM.I.PopupOk (this, this.transform, "아이템 구입 실패", result + "로 아이템 구입을 \r\n 실패했습니다.", "CallBack", "ok_구입실패");
					
								break;
						}
						m_UI_SATATE = UI_STATE.READY_TOUCH;
					
						break;
					
				default:
					
						// Unhandled message types go to the shared default handler.
						STM.I.Default_Event (this, this.transform, _msg_type, _msg);
					
						break;
				}
		}

		// 토글 변경 델리게이트
		public void ToggleChange (GameObject _go)
		{
				// 상점에서만 사용하는 토글

				if (_go.name == "Tab 2" && DIC_JSON_PAKAGE_DB == null) {
			
						// The package DB is requested only when the tab is switched on, not when
						// it is switched off.
						if (_go.GetComponent<UIToggle> ().value) {
				
								DIC_JSON_PAKAGE_DB = new Dictionary<string, JsonData> ();
				
								Net_ST.I.Call_PakageDB (this);
						}
				}
		}

		// 인벤호출
		void LoadInven ()
		{
				Net_ST.I.Call_InvenDB (this);
				Net_ST.I.Call_InvenNow (this);
		}

		public void SetLayout()
		{
			
		}

		// 패키지 그리기
		public void SetLayout_pakage ()
		{
				// 아이템 테이블 리포지션
				m_tableRepaint = true;

				// 리셋
				foreach (var i in m_dic_Package.Keys) {

						// Deactivating hides the old row in this frame; Destroy runs later, so
						// enumerating Keys here stays valid, and Clear then empties the map.
						i.SetActive (false);

						GameObject.Destroy (i);
				}
				m_dic_Package.Clear ();

				try {

						foreach (var kv in DIC_JSON_PAKAGE_DB) {
				
								int 	costType = 0;
								int 	cost = 0;
				
								// 넘어보이는 문제 수정
								if ((int)DIC_JSON_PAKAGE_DB [kv.Key] ["buy_gem"] > 0) {
										
										cost		= (int)DIC_JSON_PAKAGE_DB [kv.Key] ["buy_gem"];
										costType	= 1;

								} else if ((int)DIC_JSON_PAKAGE_DB [kv.Key] ["buy_gold"] > 0) {

										cost		= (int)DIC_JSON_PAKAGE_DB [kv.Key] ["buy_gold"];
										costType	= 0;

								} else if ((int)DIC_JSON_PAKAGE_DB [kv.Key] ["buy_heart"] > 0) {

										cost		= (int)DIC_JSON_PAKAGE_DB [kv.Key] ["buy_heart"];
										costType	= 2;
								} else {
									
										continue;
								}

								// 필수
								GameObject go = UnityEngine.Object.Instantiate (m_RowBase_event);
								// Parenting to the table lets UITable include the row when Update
								// repositions it.
								go.transform.parent = m_shop_0_item_table.transform;
								go.transform.localScale = m_shop_0_item_table.transform.localScale;
								go.name = "Item_" + kv.Key;

								// 하고싶은일

								DateTime date_limite = DateTime.ParseExact ((string)DIC_JSON_PAKAGE_DB [kv.Key] ["date_limite"], "yyyy-MM-dd[HH]", System.Globalization.CultureInfo.InvariantCulture);

								go.transform.Find ("Sprite_정보백판").Find ("Label_상품이름").GetComponent<UILabel> ().text = (string)DIC_JSON_PAKAGE_DB [kv.Key] ["name"];
								go.transform.Find ("Sprite_정보백판").Find ("Label_마감날짜").GetComponent<UILabel> ().text = date_limite.ToString ("MM월 dd일 ") + "까지\r\n한정 판매 !!";
								go.transform.Find ("Sprite_할인률").Find ("Label_퍼센트").GetComponent<UILabel> ().text = ((int)DIC_JSON_PAKAGE_DB [kv.Key] ["cost_per"]).ToString () + "%";
								go.transform.Find ("Sprite_정보백판").Find ("Label_상품이름").GetComponent<UILabel> ().text = (string)DIC_JSON_PAKAGE_DB [kv.Key] ["name"];
								// costType selects the currency icon: 1 gem, 0 gold, 2 heart.
								go.transform.Find ("Sprite_금액백판").Find ("Sprite_아이콘").GetComponent<UISprite> ().spriteName = STM.I.Table_Text ("item", 3, costType);
								go.transform.Find ("Sprite_금액백판").Find ("Label_금액").GetComponent<UILabel> ().text = cost.ToString ();

								// 이미지 적용
								StartCoroutine (TextureLoad (go.GetComponent<UITexture> (), (string)DIC_JSON_PAKAGE_DB [kv.Key] ["img_url"]));

								m_dic_Package.Add (go, DIC_JSON_PAKAGE_DB [kv.Key]);

								go.SetActive(true);
						}
				} catch (Exception e) {

						// An exception stops the rebuild; rows added before it stay in
						// m_dic_Package.
						Debug.LogError ("SetLayout 에러:" + e.Message);
				}
		}

		public void Link_Label(GameObject _target)
		{
				// 아이템 날아가는 타겟 좌표
				m_Fly_item_target = _target.gameObject.transform.position;
		}

		public void ShopDetail(GameObject _obj)
		{
				// 터치 잠금
				if( UI_STATE.READY_TOUCH != m_UI_SATATE) 	return;

				// 구입 대상 저장
				m_Buy_Target = _obj;

				// The popup's "ok_아이템구입" reply reaches CallBack, which sends the purchase.
				STM.I.PopupYesNo (this, this.transform, "상품 구매", _obj.transform.Find ("Sprite_정보백판").Find ("Label_아이템이름").GetComponent<UILabel> ().text + " 상품을\n구매 하시겠습니까?", "CallBack", "ok_아이템구입");
		}

	public void Shop_Mol_PinPay()
	{
		// MolPay is offered only for this publisher build.
		if (G.BuildSettings.PublisherType != PublisherType.Beltenexmolpay)
		{
			return;
		}

		MolPayStoreManager storeManager = G.Store.GetMolPayStore();
		storeManager.BuyMolPinPay(100f, "Star", (molPayResult) =>
		{
			if (molPayResult.IsSuccess)
			{ // NOTE : 성공 리턴값 체크
				// Credits the amount reported by the payment result, not the requested 100.
				Singleton<GameManager>.Instance.GetStar(molPayResult.VirtualCurrencyAmount, true);
			}
			STM.I.PopupOk(this, this.transform, "별 구매", molPayResult.IsSuccess ? molPayResult.VirtualCurrencyAmount.ToString() : "실패");

		});
	}

	// 인앱결제 연동
	public void ShopDetail_Cash_Remove_AD()
	{
		G.Store.BuyItem("InAppProductNonConsumableTest", this.transform, null);
	}

	public void ShopDetail_Cash_Buy_Gem_0()
	{
		G.Store.BuyItem("InAppProductConsumableTest", this.transform, (result) =>
			{
				STM.I.PopupOk(this, this.transform, "별 구매", result.IsSuccess ? "성공" : "실패");
			});
	}

		public void OnBuyStarClick(GameObject sender)
		{
				int index = -1;

				// The button's index among itemListParent's children selects the product. If the
				// sender is not a direct child, index stays -1 and no case sets a product.
				for (int i = 0; i < itemListParent.childCount; i++)
				{
						GameObject candidate = itemListParent.GetChild(i).gameObject;

						if (candidate == sender)
						{
								index = i;
								break;
						}
				}


				string productId = string.Empty;
				int amount = 0;

				switch (index)
				{
				case 0:
						productId = "sg_item_1100";
						amount = 100;
						break;

				case 1:
						productId = "sg_item_5500";
						amount = 550;
						break;

				case 2:
						productId = "sg_item_11000";
						amount = 1200;
						break;
				}

				// NOTE : 일반 상품일경우 해당 메서드 호출
				G.Store.BuyItem(productId, this.transform, (result) =>
					{
						if (result.IsSuccess)
						{
								// Adds stars locally first, then saves through a coroutine on this
								// component.
								Net_ST.I.INVEN_GEM += amount;
								Debug.Log("별 구입완료- "+Net_ST.I.INVEN_GEM);
								StartCoroutine(Singleton<DataManager>.Instance.SaveGem(true));
								Debug.Log("별 세이브 완료- "+Net_ST.I.INVEN_GEM);
								// NOTE : 별 구입 완료 - 서버 접속이 필요할 경우 해당 부분에 처리
								GameObject go = STM.I.PopupOk(this, this.transform, "알림", STM.I.Trans("별") + " " + amount.ToString());
								go.layer = 5;
						}
						else
						{
								GameObject go = STM.I.PopupOk(this, this.transform, "알림", "실패");
								go.layer = 5;
						}
					});
		}

		public void Cash_RESTORE()
		{
		}

		// 패키지 구입 처리
		public void ShopDetail_Pakage(GameObject _obj)
		{
				// 터치 잠금
				if (UI_STATE.READY_TOUCH != m_UI_SATATE) {
						return;
				}

				// 방어코드
				if (null == Net_ST.I.DIC_JSON_PRICE_DB) {
						return;
				}

				// 로드
				GameObject _detail = UnityEngine.Object.Instantiate(this.m_ShopDetail_Pakage);
				_detail.SetActive(true);
				_detail.transform.parent = this.transform;
				_detail.transform.localScale = this.transform.localScale;

				// 스크립트 연결
				_detail.GetComponent<ScriptPopupShopDetail>().InvenDetail_Init(
						this.gameObject,
						m_dic_Package[_obj],
						Net_ST.I.DIC_JSON_PRICE_DB
						);
		}

	// 텍스쳐 불러오기
	public IEnumerator TextureLoad(UITexture target, string url)
	{

		yield return StartCoroutine(ImageLoad(target, url));

	}
	
	private IEnumerator ImageLoad(UITexture texture, string url)
	{
		if (null != url) {

			// Images are cached by URL in Net_ST, so rebuilding rows does not download them again.
			if (Net_ST.I.eventImage.ContainsKey (url)) {
	
				texture.mainTexture = Net_ST.I.eventImage [url];

				m_tableRepaint = true;
			
				yield break;
			}

				using (WWW www = new WWW(url)) {
					// 대기
					while (false == www.isDone) {
						
						// Waits on the request until it completes.
						yield return www;
					}
					
					// On a download error the texture is left as it was and nothing is cached.
					if (null != www.error) {
						
						yield break;
					}
					
					// 텍스쳐는 한 번만 읽는다 (읽을 때마다 새로 만든다)
					Texture2D _texture = www.texture;

					texture.mainTexture = _texture;

					m_tableRepaint = true;
					
					// Stores the texture so later rows with the same URL use the cache branch.
					Net_ST.I.eventImage [url] = _texture;
				}
				
				yield return new WaitForEndOfFrame ();
		}
	}

	public void Show_VideoAd()
	{
		// Outside mobile builds no ad plays; the 15-gem reward is granted directly.
		if (!Application.isMobilePlatform)
		{
			STM.I.PopupOk(this, transform, "광고 보상", "리워드 동영상 광고\r\n보상: ★15");
			Net_ST.I.Call_PrivateValAdd ((MonoBehaviour)this, "gem", 15);
			Net_ST.I.Call_InvenMoney (this);
			return;
		}

		GameObject loading = STM.I.PopupLoading(transform);
		UnityEngine.Debug.Log("OnRewardVideoAdButtonClicked");

		// Background music is switched off during the ad, and the saved setting is restored in the
		// callback whatever the result.
		bool setting = STD.I.OPTION_BGM;

		if (setting)
		{
			STD.I.OPTION_BGM = false;
		}

		StartCoroutine(G.Ads.RewardAd.ProcessShow((result) =>
			{
				STM.I.PopupOk(this, transform, "광고 보상", result.GetAdResultMessage(15));

				if (result.IsSuccess)
				{
					// 보상 지급
					Net_ST.I.Call_PrivateValAdd (this, "gem", 15);
					Net_ST.I.Call_InvenMoney (this);
				}
				else
				{
					// 보상 실패
				}

				STD.I.OPTION_BGM = setting;
				// The loading popup stays up until the ad flow reports back.
				Destroy(loading);
			}, "동영상 광고 - 상점"));
	}

		public void Show_Tapjoy()
		{
				UnityEngine.Debug.Log("탭조이 오퍼월 호출");
				StartCoroutine(G.TapjoyManager.ProcessShowPlacement(this.transform));
		}

		public void Show_Restore()
		{
				Cash_RESTORE();
		}

		public IEnumerator ProcessShowLoading(Transform _parent)
		{
				var loading = STM.I.PopupLoading(_parent);
				// Unscaled wait, so the loading popup still closes while time scale is zero.
				yield return new WaitForUnscaledSeconds(2f);
				GameObject.Destroy(loading);
		}

		private void OnSpendTapjoyCurrency(OnSpendTapjoyCurrency e)
		{
				string title = "탭조이 차감";
				string message = string.Format("{0}Jewel", e.Balance);

				// The event's balance is credited as gems, and the money display is then
				// refreshed.
				Net_ST.I.Call_PrivateValAdd ((MonoBehaviour)this, "gem", e.Balance);
				Net_ST.I.Call_InvenMoney (this);

				UnityEngine.Debug.Log(title + " :: " + message);
				STM.I.PopupOk(this, transform, title, message);
		}

		// 팝업창 닫기
		public void Close ()
		{
				// Ignored while fading in or already closing, so the close tween cannot start
				// twice.
				if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
						return;
				}
		
				m_UI_SATATE = UI_STATE.CLOSE_ANI;
		
				gameObject.GetComponent<UIPlayTween> ().Play (true);
		
				UnityEngine.Debug.Log ("상점라이트 닫기 요청");
		}

		// 닫히는중 콜백
		public void Closed ()
		{
				// Runs only once the shadow alpha has dropped below 0.1; earlier calls do nothing.
				if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
				{
						// Listeners are removed before destruction so events no longer reach this
						// component.
						G.EventSystem.UnregisterListenerAll(this);
						m_UI_SATATE = UI_STATE.CLOSED;

						Destroy (gameObject);
				}
		}
}
