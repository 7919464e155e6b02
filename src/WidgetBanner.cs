/*
 * Shows a vertical list of event banners supplied by the server. Start requests the
 * "event_urls|small" public value, and the reply comes back through Event, which runs Init to
 * rebuild one row per banner from the template row. Rows load their images one at a time, first
 * from Net_ST's shared eventImage cache and otherwise by download, adding each download to that
 * cache. Each loaded image sets m_tableRepaint, and Update then repositions the table once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WidgetBanner : MonoBehaviour, MonoBehaviour_Event 
{
	public GameObject m_item_panel;
	public GameObject m_item_table;
	public GameObject m_item_rowObj;

	/// <summary>
	/// Set by image loads and cleared by Update, so several loads in one frame cause a single
	/// Reposition.
	/// </summary>
	private bool 							m_tableRepaint = false;
	/// <summary>
	/// Rows keyed by object name. The template stays in it so that Init destroys only the clones.
	/// </summary>
	private Dictionary<string, GameObject> 	m_dicRow = new Dictionary<string, GameObject>();

	private Dictionary<string, string> m_dicProduct = new Dictionary<string, string>();
	
	void Start() 
	{
		// The template stays hidden until a reply reports at least one banner.
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj); m_item_rowObj.SetActive(false);
		Net_ST.I.Call_PublicValue(this, "event_urls|small"); Debug.Log("[스몰 배너 콜]");
	}

	void Update () 
	{
		if (m_tableRepaint == true)
		{
			m_tableRepaint = false;
			m_item_table.GetComponent<UITable>().Reposition();
			m_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}
	}
	
	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		switch (_msg_type)
		{
			case MSG_TYPE.PUBLIC_VALUE:
				Debug.Log("[URLs]:" + _msg.GetText());
				StartCoroutine(Init( _msg ));
				break;
																
			default: STM.I.Default_Event(this, transform, _msg_type, _msg); break;
		}
	}

	public void Click_URL(GameObject _val_1)
	{
		Application.OpenURL(m_dicProduct[_val_1.name]);
	}
	
	IEnumerator Init(MSG_paser _msg)
	{
		// The reply holds the tag "event_urls", a count, then three tokens per banner: one
		// skipped, the image URL and the link URL. A wrong tag is only logged, and parsing
		// continues.
		if (_msg.NextToken().Equals("event_urls") == false) { Debug.LogError("네트워크 에러 event_urls: 원하지않는값 전달"); }
		
		int _max = int.Parse(_msg.NextToken());

		m_dicProduct.Clear();
		
		foreach (GameObject obj in m_dicRow.Values)
			if (obj != m_item_rowObj)
				Destroy(obj);
		m_dicRow.Clear();
		m_dicRow.Add(m_item_rowObj.name, m_item_rowObj);
		m_item_rowObj.SetActive(_max > 0);

		for (int i = 0; i < _max; i++)
		{
			_msg.NextToken();
			string _url_img = _msg.NextToken();
			string _url_link = _msg.NextToken();
			string _name = "Item_" + i;
			
			// Rows are named Item_0, Item_1 and so on. If the template already has one of these
			// names, it is reused instead of cloned.
			if (m_dicRow.ContainsKey(_name) == false)
			{
				GameObject obj = GameObject.Instantiate(m_item_rowObj); obj.name = _name;
				
				obj.transform.parent = m_item_table.transform;
				obj.transform.localScale = m_item_table.transform.localScale;
				
				m_dicRow.Add(_name, obj);
			}
			if (m_dicProduct.ContainsKey(_name) == false)
			{
				m_dicProduct.Add(_name, _url_link);
			}
			
			// Waits for this image before the next row starts, so banners appear in order.
			yield return StartCoroutine(TextureLoad(m_dicRow[_name], _url_img));
		}
	}
	
	public IEnumerator TextureLoad(GameObject target, string url)
	{
		// The row stays hidden until ImageLoad shows it, so a failed download leaves it hidden.
		target.SetActive(false);
		yield return StartCoroutine(ImageLoad(target, url));
	}
	
	IEnumerator ImageLoad(GameObject target, string url)
	{
		if (url != null)
		{
			if (Net_ST.I.eventImage.ContainsKey(url))
			{
				UITexture texture = target.transform.Find("poster").gameObject.GetComponent<UITexture>();
				texture.mainTexture = Net_ST.I.eventImage[url];

				// Row and collider heights follow the image height, so rows stack at their real
				// size and a tap anywhere on the poster hits the row.
				target.GetComponent<UISprite>().height = texture.mainTexture.height;
				target.GetComponent<BoxCollider>().size = new Vector3(target.GetComponent<BoxCollider>().size.x, (float)texture.mainTexture.height, 0);

				target.SetActive(true);
				
				m_tableRepaint = true;
				yield break;
			}
			else
			{
				using (WWW www = new WWW(url))
				{
					while (www.isDone == false)
						yield return www;

					// On error nothing is cached, so a later Init tries the download again.
					if (www.error != null) 
						yield break;

					// www.texture makes a new texture on each read, so it is read once.
					Texture2D _texture = www.texture;
					UITexture texture = target.transform.Find("poster").gameObject.GetComponent<UITexture>();
					texture.mainTexture = _texture;

					target.GetComponent<UISprite>().height = _texture.height;
					target.GetComponent<BoxCollider>().size = new Vector3(target.GetComponent<BoxCollider>().size.x, (float)_texture.height, 0);
					
					target.SetActive(true);
					
					m_tableRepaint = true;
					Net_ST.I.eventImage.Add(url, _texture);
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
	}

	public void Release()
	{
		m_item_panel = null;
		m_item_table = null;
		m_item_rowObj = null;
		
		m_dicRow.Clear();
		m_dicRow = null;
		
		m_dicProduct.Clear();
		m_dicProduct = null;
		
		// Only this component is destroyed; the row objects stay.
		Destroy(this);
	}
}
