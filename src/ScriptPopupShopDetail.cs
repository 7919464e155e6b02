/*
 * Shows one package's contents and lets the player buy it. ScriptPopupShop creates it and calls
 * InvenDetail_Init, which fills the labels and builds one row per contained item from the
 * package's "data" string and the item price map. A purchase goes through a yes/no prompt;
 * CallBack then sends the package pid, and Event handles the PAKAGE_BUY reply by updating
 * inventory and telling the parent shop to rebuild its item rows. Like the shop, it accepts back
 * and close only in READY_TOUCH, and it destroys itself once its shadow has faded.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ScriptPopupShopDetail : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED,
	}
	public UI_STATE m_UI_SATATE;

	// 페이드인/아웃 체크용
	public GameObject m_sprite_shadow;

	// 팝업 고유의 데이타들
	public GameObject m_popup_inven;

	public UILabel m_label_name;
	public UILabel m_label_desc;
	public UILabel m_label_per;
	public UILabel m_label_price_del;
	public UILabel m_label_price;

    public GameObject m_item_panel;
	public GameObject m_item_table;
	public GameObject m_row_item;

	/// <summary>
	/// Ids already given a row. The first entry for an id wins, and later repeats in "data" are
	/// skipped.
	/// </summary>
	private Dictionary< string, string > m_dicAttach = new Dictionary< string, string >();
	private Dictionary< GameObject, LitJson.JsonData > m_dic_Items = new Dictionary<GameObject, LitJson.JsonData>();

	public Dictionary< int, LitJson.JsonData> DIC_JSON_PRICE_DB;
    public LitJson.JsonData JSON_PAKAGE_DB;

	void Start ()
	{
		m_UI_SATATE = UI_STATE.CREATED;
		m_row_item.SetActive(false);
	}
	
	public void CallBack( string _type )
	{
		Debug.Log( "CallBack: " +  _type );
		switch( _type )
		{
		case "ok_패키지구매":
			// The package is identified only by its pid; the result comes back to Event as
			// PAKAGE_BUY.
			Net_ST.I.Call_PakageBuy( this,  JSON_PAKAGE_DB["pid"].ToString() );
			break;
		// Sent by the success popup's OK button, so the detail closes only after the player
		// acknowledges the purchase.
		case "ok_구매성공":
			Close();
			break;
		}
	}

	void Update () 
	{
		switch( m_UI_SATATE )
		{
		case UI_STATE.CREATED:
			if( !m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled )
			{
				m_UI_SATATE = UI_STATE.READY_TOUCH;
			}
			break;
		case UI_STATE.READY_TOUCH:
			break;
		}

		// 뒤로가기 처리 하는 부분
		if( m_UI_SATATE == UI_STATE.READY_TOUCH )
		{
			if( STM.I.Is_PRESS_BACK( this ) )
			{
				Close();	
			}
		}
	}
	
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
        switch (_msg_type)
        {
            case MSG_TYPE.PAKAGE_BUY:


                // The expected tokens are "buy", then the result. A different first token is only
                // logged, and the second token is still read.
                if (_msg.NextToken() != "buy")
                {
                    Debug.LogError("ScriptPopupInvenDetail 판매실패 - 정상적으로는 발생하기 힘든 상황 원인파악 할것!!");
                }

                // Touch is re-enabled before the result is shown, so the Close reached from the
                // success popup passes the READY_TOUCH check.
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                switch (_msg.NextToken())
                {
                case "ok":
                    STM.I.PopupOk(this, transform, "아이템 구매 완료", "패키지 상품을 구매하였습니다.", "CallBack", "ok_구매성공");
                    // Inven_DataUpdate receives the rest of the message first; the parent shop's
                    // item rows are rebuilt after it (the full shop or the lite shop, whichever
                    // opened this detail).
                    Net_ST.I.Inven_DataUpdate(_msg);
                    m_popup_inven.SendMessage("SetLayout");
                    break;
                case "fail":
                    STM.I.PopupOk(this, transform, "아이템 판매 실패", "판매할 아이템의 수량이 부족합니다.", "CallBack", "ok_판매실패");
                    break;
                }

                break;

            default:
			    STM.I.Default_Event( this, transform, _msg_type, _msg );
			    m_UI_SATATE = UI_STATE.READY_TOUCH;
			    break;	
		}
	}

	public void InvenDetail_Init(  GameObject _parent, LitJson.JsonData _json_pakage_db, Dictionary< int, LitJson.JsonData > _DIC_JSON_PRICE_DB )
	{
		try
		{
            m_popup_inven = _parent;
            JSON_PAKAGE_DB = _json_pakage_db;
        
			
            DIC_JSON_PRICE_DB = _DIC_JSON_PRICE_DB;
            m_label_name.text = (string)JSON_PAKAGE_DB["name"];
            m_label_desc.text = (string)JSON_PAKAGE_DB["desc"];
            m_label_per.text = ((int)JSON_PAKAGE_DB["cost_per"]).ToString() + "%";

            // 화폐 파싱 < 료금우선 보석->금->하트 >
            int buy_price = (int)JSON_PAKAGE_DB["buy_gem"];
            if (buy_price <= 0) buy_price = (int)JSON_PAKAGE_DB["buy_gold"];
            if (buy_price <= 0) buy_price = (int)JSON_PAKAGE_DB["buy_heart"];
			m_label_price_del.text = "[s]" + buy_price * 100 / ((int)JSON_PAKAGE_DB["cost_per"]);
			m_label_price.text = buy_price.ToString();

			// "data" is a comma list of id:count pairs. Outer commas are trimmed and empty pieces
			// skipped, so ",101:2,205:1," yields rows for 101 and 205.
			string[] arr = ( (string)JSON_PAKAGE_DB["data"] ).Trim(new char[]{',' }).Split(new char[]{','});

			foreach (string element in arr)
			{
				// Each pair has its own try, so a malformed pair or an id missing from the price
				// map logs an error and moves on. The outer catch destroys the popup only when
				// reading the package fields fails.
				try
				{
				if( string.IsNullOrEmpty( element ) )
				{
					continue;
				}

				string[] parse = element.Trim().Split(new char[]{ ':' });
				string parse_id = parse[0];
				string parse_count  = parse[1];

				int id_key = int.Parse( parse_id );

				int item_row = STM.I.Table_FindRow("item", 0, parse_id);	
				if( item_row == -1 )
				{
					Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + parse_id + "]}" );
					continue;
				}

				// 화폐 파싱 < 료금우선 보석->금->하트 >
				int buy_type = 0;
				int item_price = 0;
				// Same gem, gold, heart order as the shop. A contained item with no positive price
				// gets no row, even though it is in the package.
				if( (int)DIC_JSON_PRICE_DB[ id_key ]["buy_gem"] > 0 )
				{
					item_price = (int)DIC_JSON_PRICE_DB[ id_key ][ "buy_gem" ];
					buy_type = 1;
				}
				else if( (int)DIC_JSON_PRICE_DB[ id_key ]["buy_gold"] > 0 )
				{
					item_price = (int)DIC_JSON_PRICE_DB[ id_key ][ "buy_gold" ];
					buy_type = 0;
				}
				else if( (int)DIC_JSON_PRICE_DB[ id_key ]["buy_heart"] > 0 )
				{
					item_price = (int)DIC_JSON_PRICE_DB[ id_key ][ "buy_heart" ];
					buy_type = 2;
				}
				else
				{
					continue;
				}

				
				// The duplicate check comes after pricing, so an id is only recorded once it
				// actually gets a row.
				if( m_dicAttach.ContainsKey( parse_id ) )
				{
					continue;
				}

				m_dicAttach.Add( parse_id, parse_count );

				GameObject go = GameObject.Instantiate( m_row_item );

				string item_name	= STM.I.Table_Text( "item", 4, item_row );
				string icon_atlas	= "NguiAtlas/" + STM.I.Table_Text( "item", 2, item_row );

                // The single-buy button shows only when the item's is_buy flag is true.
                go.transform.Find("Button_낱개구입").gameObject.SetActive( (bool)DIC_JSON_PRICE_DB[ id_key ]["is_buy"] );

				go.name = "Item_" + item_name;
				go.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(icon_atlas,typeof(UIAtlas)) as UIAtlas;
				go.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text( "item", 3, item_row );
				
				go.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text = STM.I.Table_Text( "item", 4, item_row );
				go.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text( "item", 3, buy_type );
				go.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text = item_price.ToString();
				m_dic_Items.Add( go, DIC_JSON_PRICE_DB[ id_key ] );

				go.transform.parent = m_item_table.transform;
				go.transform.localScale = m_item_table.transform.localScale;
				go.SetActive(true);
				}
				catch( System.Exception e ) 
				{
					Debug.LogError("InvenDetail_Init 에러 :" + e.Message );
				}
			}
		}
		catch( System.Exception e )
		{
			Debug.LogError( "InvenDetail_Init 에러:" + e.Message );
			// 이 팝업은 문제시 꺼준다.
			Destroy( gameObject );
		}
	}

	public void Click_Link()
	{

		// Opens the package's info_url with Application.OpenURL.
		Application.OpenURL( (string)JSON_PAKAGE_DB["info_url"] );
	}

	public void Click_Buy()
	{
		// Only asks for confirmation. The purchase is sent from CallBack when the prompt returns
		// ok_패키지구매.
		STM.I.PopupYesNo( this, transform, "패키지 상품 구매", (string)JSON_PAKAGE_DB["name"] + " 상품을\n구매 하시겠습니까?", "CallBack", "ok_패키지구매", null, null );
	}
	
	public void Close()
	{
        // Only accepted from READY_TOUCH, as in the shop; Closed destroys the popup once its
        // shadow alpha drops under 0.1.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
		m_UI_SATATE = UI_STATE.CLOSE_ANI;
		GetComponent<UIPlayTween>().Play( true );
		Debug.Log( "상점상세 닫기 요청" );
	}
	
	public void Closed()
	{
		if( m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f )
		{
			m_UI_SATATE = UI_STATE.CLOSED;
			Destroy( gameObject );
		}
	}
}
