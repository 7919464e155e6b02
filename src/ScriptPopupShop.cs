/*
 * Runs the shop popup. Once the opening fade ends, it asks Net_ST for inventory data and builds
 * the item tabs from Net_ST.I.DIC_JSON_PRICE_DB. The package tab is built from a package list that
 * is fetched the first time Tab 2 is switched on. Server replies arrive through Event, which
 * rebuilds the rows and sets m_UI_SATATE back to READY_TOUCH; purchases, back and close are only
 * accepted in that state. Each spawned row is stored as a key in m_dic_Items or m_dic_Package with
 * its JSON, so a click handler can map the clicked row back to its data. Rebuilds and image loads
 * only raise m_tableRepaint, and Update lays out all three tables on the next frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

public class ScriptPopupShop : MonoBehaviour, MonoBehaviour_Event 
{
	/// <summary>
	/// Lifecycle: CREATED until the shadow fade tween stops, READY_TOUCH while input is allowed,
	/// CALL_INVEN_BUY while a purchase waits for its reply, CLOSE_ANI after Close starts the
	/// closing tween, and CLOSED just before the object is destroyed.
	/// </summary>
	public enum UI_STATE
	{
		CREATED,
		READY_TOUCH,
		CALL_INVEN_BUY,
		CLOSE_ANI,
		CLOSED,
	}
	public UI_STATE m_UI_SATATE;

	// 페이드인/아웃 체크용
	public GameObject m_sprite_shadow;

	// 팝업 고유의 데이타들
	public GameObject m_shop_0_item_panel;
	/// <summary>
	/// Each tab has a scroll panel, a UITable and a hidden row template that gets cloned. Tab 0
	/// takes items whose item-table column 1 is in SetLayout's type list, tab 1 takes every other
	/// item, and tab 2 takes packages.
	/// </summary>
	public GameObject m_shop_0_item_table;
	public GameObject m_shop_0_row_item; 

	public GameObject m_shop_1_item_panel;
	public GameObject m_shop_1_item_table;
	public GameObject m_shop_1_row_item; 

	public GameObject m_shop_2_item_panel;
	public GameObject m_shop_2_item_table;
	public GameObject m_shop_2_row_item; 

	public GameObject m_ShopDetail;
	public GameObject m_ShopDetail_Pakage;
	
	
	/// <summary>
	/// End point of the fly effect after a successful item buy. It is set through Link_fly_target
	/// and dereferenced in Event, so it has to be linked before a purchase completes.
	/// </summary>
	GameObject m_Target_gameobject;
	/// <summary>
	/// The row picked in ShopDetail. Both CallBack and the INVEN_BUY reply look it up in
	/// m_dic_Items, so it must still be a live key when they run.
	/// </summary>
	GameObject m_Buy_Target;

	/// <summary>
	/// Each map links a row object to its price or package JSON. Every rebuild destroys all keys
	/// and clears the map.
	/// </summary>
	private Dictionary< GameObject, LitJson.JsonData > m_dic_Items = new Dictionary<GameObject, LitJson.JsonData>();
	private Dictionary< GameObject, LitJson.JsonData > m_dic_Package = new Dictionary<GameObject, LitJson.JsonData>();
    /// <summary>
    /// Raised by any change to table contents. Update consumes it once, so several changes in one
    /// frame cost a single reposition.
    /// </summary>
    private bool m_tableRepaint;

    /// <summary>
    /// Null until Tab 2 is first switched on. Creating it in ToggleChange is also what stops later
    /// toggles from requesting the list again.
    /// </summary>
    public Dictionary <string, LitJson.JsonData> DIC_JSON_PAKAGE_DB;

	void Start ()
	{
		m_UI_SATATE = UI_STATE.CREATED;

		// Templates are hidden so they never appear as rows themselves; clones are switched on in
		// the build loops.
		m_shop_0_row_item.SetActive(false);
		m_shop_1_row_item.SetActive(false);
		m_shop_2_row_item.SetActive(false);
	}
	
	public void CallBack( string _type )
	{
		Debug.Log( "CallBack: " +  _type );
		switch( _type )
		{
        case "ok_아이템구입":
            // Sends the chosen row's uid with a fixed count of 1, e.g. uid 205 becomes "205:1".
            // The result comes back to Event as INVEN_BUY.
            Net_ST.I.Call_InvenBuy(this, m_dic_Items[m_Buy_Target]["uid"] + ":1");
            m_UI_SATATE = UI_STATE.CALL_INVEN_BUY;
			break;
		}
	}

	void Update () 
	{
        if (m_tableRepaint)
        {
            m_tableRepaint = false;

            // Each table is repositioned first, then its scroll view is reset, so every tab
            // returns to its start after a change.
            m_shop_0_item_table.GetComponent<UITable>().Reposition();
            m_shop_0_item_panel.GetComponent<UIScrollView>().ResetPosition();

            m_shop_1_item_table.GetComponent<UITable>().Reposition();
            m_shop_1_item_panel.GetComponent<UIScrollView>().ResetPosition();

            m_shop_2_item_table.GetComponent<UITable>().Reposition();
            m_shop_2_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }
		switch( m_UI_SATATE )
		{
		case UI_STATE.CREATED:
			// Inventory is only requested once the shadow's fade tween has disabled itself.
			// Leaving CREATED right away makes LoadInven run a single time.
			if( !m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled )
			{
				m_UI_SATATE = UI_STATE.READY_TOUCH;
				LoadInven();
			}
			break;
		case UI_STATE.READY_TOUCH:
			break;
		}

		// 뒤로가기 처리 하는 부분
		if( m_UI_SATATE == UI_STATE.READY_TOUCH )
		{
			// Back is only honoured in READY_TOUCH, so it cannot interrupt the opening fade or a
			// close already in progress.
			if( STM.I.Is_PRESS_BACK( this ) )
			{
				Close();	
			}
		}
	}
	
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		switch( _msg_type )
		{
        case MSG_TYPE.PAKAGE_DB:
            // Tokens are read in order: a tag first, then, for "db", a JSON array of packages,
            // each stored under its "pid".
            switch (_msg.NextToken())
            {
                case "db":
                    string json_string = _msg.NextToken();
                    LitJson.JsonData item_json = LitJson.JsonMapper.ToObject(json_string);
                    // Any previous list is dropped first, so each reply fully replaces the
                    // packages shown.
                    DIC_JSON_PAKAGE_DB.Clear();
                    int count = item_json.Count;
                    for (int i = 0; i < count; i++)
                    {
                        DIC_JSON_PAKAGE_DB.Add((string)item_json[i]["pid"], item_json[i]);
                    }
                    SetLayout_pakage();
                    // Still opening: the state stays, so Update still asks for the inventory.
                    if (m_UI_SATATE != UI_STATE.CREATED) m_UI_SATATE = UI_STATE.READY_TOUCH;
                    break;
                default:
                    STM.I.PopupOk(this, transform, "패키지상품 정보 오류", "패키지 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_패키지실패");
	       		break;
            }
            break;
        case MSG_TYPE.PAKAGE_BUY:
            break;

		case MSG_TYPE.INVEN_DB:
			// Only a failure is handled here. Rows are built on the INVEN_NOW reply, because
			// SetLayout reads owned counts from Net_ST.I.JSON_INVEN_NOW.
			if( _msg.NextToken() != "ok" )
			{
				STM.I.PopupOk( this, transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패" );
			}
			break;
		case MSG_TYPE.INVEN_NOW:
			if( _msg.NextToken() == "ok" )
			{
				SetLayout();
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			else
			{
				STM.I.PopupOk( this, transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패" );
			}
			break;
		case MSG_TYPE.INVEN_BUY:
			// Reply tokens: "buy", then either "ok" or a failure token that is placed into the
			// failure message.
			switch( _msg.NextToken() )
			{
			case "buy":
				string slot_type = _msg.NextToken();
				switch( slot_type )
				{
				case "ok":
					// The fly effect reads the bought row's position before SetLayout destroys
					// that row, so these two calls must stay in this order.
					STM.I.FlyItem( this, m_Buy_Target.transform.position, m_Target_gameobject.gameObject.transform.position, m_dic_Items[m_Buy_Target]["uid"].ToString(), null );
					SetLayout();
					break;
				default:
					STM.I.PopupOk( this, transform, "아이템 구입 실패", slot_type + "로 아이템 구입을 \r\n 실패했습니다.", "CallBack", "ok_구입실패" );
					break;
				}
				// Both outcomes re-enable touch.
				m_UI_SATATE = UI_STATE.READY_TOUCH;

				break;
			default:
				STM.I.PopupOk( this, transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패" );
				m_UI_SATATE = UI_STATE.READY_TOUCH;
				break;
			}
			break;
		default:
			// Unhandled message types go to the shared handler and also set the popup back to
			// READY_TOUCH.
			STM.I.Default_Event( this, transform, _msg_type, _msg );
			m_UI_SATATE = UI_STATE.READY_TOUCH;
			break;	
		}
	}

	public void ToggleChange(GameObject _go)
	{

        // Acts only when Tab 2 is switched on and no package map exists yet. Because the map is
        // created before the reply arrives, a second toggle never sends another request, even if
        // the first reply failed.
        if (_go.name == "Tab 2" && DIC_JSON_PAKAGE_DB == null && _go.GetComponent<UIToggle>().value)
        {
            DIC_JSON_PAKAGE_DB = new Dictionary<string, JsonData >();

            Net_ST.I.Call_PakageDB(this);
        }
	}
	
	private void LoadInven()
	{
		// Both requests go out back to back; the INVEN_NOW reply is the one that builds the item
		// rows.
		Net_ST.I.Call_InvenDB( this );
		Net_ST.I.Call_InvenNow( this );
	}
	
	public void SetLayout()
	{
		m_tableRepaint = true;
		foreach( GameObject element in m_dic_Items.Keys )
		{
			// Old rows are hidden immediately, because Destroy only removes them after the current
			// frame.
			element.SetActive( false );
			Destroy( element );
		}
		m_dic_Items.Clear();

		List< string > list_type = new List<string>();
		// Item types in this list go to tab 0 and everything else goes to tab 1, so adding a type
		// string moves those items to tab 0.
		list_type.AddRange( new string[] { "normal" } );

		// A bad entry, such as a missing field or a wrong JSON type, ends the whole loop at the
		// catch; rows already built stay.
		try
		{
			Dictionary< int, LitJson.JsonData > DIC_JSON_PRICE_DB = Net_ST.I.DIC_JSON_PRICE_DB;
			foreach( int pk in DIC_JSON_PRICE_DB.Keys )
			{
				// Items that are in the price list but missing from the local item table are
				// logged and skipped.
				int item_row = STM.I.Table_FindRow("item", 0, pk.ToString());	
				if( item_row == -1 )
				{
					Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + pk + "]}" );
					continue;
				}
				// 화폐 파싱 < 료금우선 보석->금->하트 >
				int buy_type = 0;
				int buy_price = 0;

				// The first positive price wins, in the order gem, gold, heart. For example,
				// buy_gem 0, buy_gold 500 and buy_heart 3 shows 500 with buy_type 0. An item with
				// no positive price gets no row.
				if( (int)DIC_JSON_PRICE_DB[ pk ]["buy_gem"] > 0 )
				{
					buy_price = (int)DIC_JSON_PRICE_DB[ pk ]["buy_gem"];
					buy_type = 1;
				}
				else if( (int)DIC_JSON_PRICE_DB[ pk ]["buy_gold"] > 0 )
				{
					buy_price = (int)DIC_JSON_PRICE_DB[ pk ]["buy_gold"];
					buy_type = 0;
				}
				else if( (int)DIC_JSON_PRICE_DB[ pk ]["buy_heart"] > 0 )
				{
					buy_price = (int)DIC_JSON_PRICE_DB[ pk ]["buy_heart"];
					buy_type = 2;
				}
				else
				{
					continue;
				}

				GameObject go;
				if( list_type.Contains( STM.I.Table_Text("item",1,item_row) ) )
				{
					go = GameObject.Instantiate( m_shop_0_row_item );
					go.transform.parent = m_shop_0_item_table.transform;
					go.transform.localScale = m_shop_0_item_table.transform.localScale;
				}
				else
				{
					go = GameObject.Instantiate( m_shop_1_row_item );
					go.transform.parent = m_shop_1_item_table.transform;
					go.transform.localScale = m_shop_1_item_table.transform.localScale;
				}

				string item_name_table 			= STM.I.Table_Text( "item", 4, item_row );
				string icon_atlas	= "NguiAtlas/" + STM.I.Table_Text( "item", 2, item_row );

				go.name = "Item_" + item_name_table;

                int item_inven = 0;
                // The owned count sums every inventory entry with this id, e.g. stacks of 3 and 2
                // show 5. The owned badge is hidden at 0.
                int inven_count = Net_ST.I.JSON_INVEN_NOW["item_list"].Count;
                for (int i = 0; i < inven_count; i++)
                {
                    if ((int)Net_ST.I.JSON_INVEN_NOW["item_list"][i]["id"] == pk)
                    {
                        item_inven += (int)Net_ST.I.JSON_INVEN_NOW["item_list"][i]["count"];
                    }
                }
				go.transform.Find("Sprite_보유백판").gameObject.SetActive( item_inven > 0 );
				go.transform.Find("Sprite_보유백판").Find("Label_개수").GetComponent<UILabel>().text = item_inven.ToString();

				go.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(icon_atlas,typeof(UIAtlas)) as UIAtlas;
				go.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text( "item", 3, item_row );

				go.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text = STM.I.Table_Text( "item", 4, item_row );
				// buy_type is used as the item-table row whose column 3 gives the currency icon's
				// sprite name.
				go.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text( "item", 3, buy_type );
				go.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text = buy_price.ToString();

				// Registering the row lets ShopDetail and CallBack find its price JSON, and lets
				// the next rebuild destroy it.
				m_dic_Items.Add( go, DIC_JSON_PRICE_DB[ pk ] );
				go.SetActive(true);
			}
		}
		catch( System.Exception e )
		{
			Debug.LogError( "SetLayout 에러:" + e.Message );
		}
	}
	
	public void SetLayout_pakage()
	{
		m_tableRepaint = true;
		foreach (GameObject element in m_dic_Package.Keys)
		{
			element.SetActive(false);
			Destroy(element);
		}
		m_dic_Package.Clear();

		try
		{
			// Packages use the same gem, gold, heart price order as items, and every package goes
			// to tab 2.
			foreach (string pk in DIC_JSON_PAKAGE_DB.Keys)
			{

				// 화폐 파싱 < 료금우선 보석->금->하트 >
				int buy_type = 0;
                int buy_price = 0;

				if ((int)DIC_JSON_PAKAGE_DB[pk]["buy_gem"] > 0)
				{
                    buy_price = (int)DIC_JSON_PAKAGE_DB[pk]["buy_gem"];
					buy_type = 1;
				}
				else if ((int)DIC_JSON_PAKAGE_DB[pk]["buy_gold"] > 0)
				{
                    buy_price = (int)DIC_JSON_PAKAGE_DB[pk]["buy_gold"];
					buy_type = 0;
				}
				else if ((int)DIC_JSON_PAKAGE_DB[pk]["buy_heart"] > 0)
				{
                    buy_price = (int)DIC_JSON_PAKAGE_DB[pk]["buy_heart"];
					buy_type = 2;
				}
				else
				{
					continue;
				}

				GameObject go = GameObject.Instantiate(m_shop_2_row_item);
				go.transform.parent = m_shop_2_item_table.transform;
				go.transform.localScale = m_shop_2_item_table.transform.localScale;

				go.name = "Item_" + pk;
				// date_limite must match yyyy-MM-dd[HH] exactly, with literal brackets; any other
				// shape throws and stops the remaining packages. Only month and day are shown.
				DateTime dt = DateTime.ParseExact((string)DIC_JSON_PAKAGE_DB[pk]["date_limite"], "yyyy-MM-dd[HH]", CultureInfo.InvariantCulture, DateTimeStyles.None);
				
				go.transform.Find("Sprite_정보백판").Find("Label_상품이름").GetComponent<UILabel>().text = (string)DIC_JSON_PAKAGE_DB[pk]["name"];
				go.transform.Find("Sprite_정보백판").Find("Label_마감날짜").GetComponent<UILabel>().text = dt.ToString("MM월 dd일 ") + "까지\r\n한정 판매 !!";
				
                go.transform.Find("Sprite_할인률").Find("Label_퍼센트").GetComponent<UILabel>().text = ((int)DIC_JSON_PAKAGE_DB[pk]["cost_per"]).ToString() + "%";

                go.transform.Find("Sprite_정보백판").Find("Label_상품이름").GetComponent<UILabel>().text = (string)DIC_JSON_PAKAGE_DB[pk]["name"];
				go.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, buy_type);
				go.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text = buy_price.ToString();

			    // The banner loads asynchronously onto the row's own UITexture. The row shows at
			    // once, and the tables are laid out again when the image arrives.
			    StartCoroutine(TextureLoad(go.GetComponent<UITexture>(), (string)DIC_JSON_PAKAGE_DB[pk]["img_url"]));
				m_dic_Package.Add(go, DIC_JSON_PAKAGE_DB[pk]);
				go.SetActive(true);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("SetLayout 에러:" + e.Message);
		}
	}

	public void Link_fly_target( GameObject _Target_Gem )
	{
		m_Target_gameobject = _Target_Gem;
	}

	/// <summary>
	/// Only asks for confirmation. The purchase is sent from CallBack when the prompt returns
	/// ok_아이템구입.
	/// </summary>
	public void ShopDetail( GameObject _obj )
	{
		if( m_UI_SATATE != UI_STATE.READY_TOUCH )
		{
			return;
		}
		m_Buy_Target = _obj;
		STM.I.PopupYesNo( this, transform, "상품 구매", _obj.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text + " 상품을\n구매 하시겠습니까?", "CallBack", "ok_아이템구입", null, null );

	}
	/// <summary>
	/// Opens the detail popup as a child of this popup and passes this GameObject, so the detail
	/// can rebuild this popup's item rows after a purchase. Nothing opens without the item price
	/// map, because the detail prices each contained item from it.
	/// </summary>
	public void ShopDetail_Pakage( GameObject _obj )
	{
		if( m_UI_SATATE != UI_STATE.READY_TOUCH )
		{
			return;
		}
		// 가격데이터가 없으면 생성 안함.
		if( Net_ST.I.DIC_JSON_PRICE_DB == null )
		{
			return;
		}
		GameObject go = GameObject.Instantiate( m_ShopDetail_Pakage );
		go.SetActive(true);
		go.transform.parent = transform;
		go.transform.localScale = transform.localScale;
		go.GetComponent<ScriptPopupShopDetail>().InvenDetail_Init( gameObject, m_dic_Package[ _obj ], Net_ST.I.DIC_JSON_PRICE_DB );
	}

    public IEnumerator TextureLoad(UITexture target,string url)
	{
		yield return StartCoroutine(ImageLoad(target,url));
	}
	
	IEnumerator ImageLoad(UITexture texture,string url)
	{
        // Textures are cached in Net_ST.I.eventImage by url, so a second load reuses them without
        // a request. A failed download leaves the texture unchanged and caches nothing.
        if (url != null)
        {
            if (Net_ST.I.eventImage.ContainsKey(url))
            {
                texture.mainTexture = Net_ST.I.eventImage[url];
                m_tableRepaint = true;
            }
            else
            {
                using (WWW www = new WWW(url))
                {
                    while (!www.isDone)
                    {
                        yield return www;
                    }

                    if (www.error != null)
                    {
                        yield break;
                    }
                    else
                    {
                        // One read of www.texture, which makes a new texture each time; two rows
                        // with the same url may both download it, the last one is cached.
                        Texture2D _texture = www.texture;
                        texture.mainTexture = _texture;
                        m_tableRepaint = true;
                        Net_ST.I.eventImage[url] = _texture;
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }
	}

	public void Close()
	{
		// Only accepted from READY_TOUCH. The closing tween plays forward, and destruction is left
		// to Closed.
		if( m_UI_SATATE != UI_STATE.READY_TOUCH )
		{
			return;
		}
		
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play( true );
		Debug.Log( "상점 닫기 요청" );
	}
	
	public void Closed()
	{
		// Destroys only once the shadow's alpha is under 0.1, so a call made while it is still
		// visible does nothing.
		if( m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f )
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy( gameObject );
		}
	}
}
