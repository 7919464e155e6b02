using UnityEngine;

public class MolPayShow : MonoBehaviour {

	public bool show = true;
	
	// Use this for initialization
	void Start () {	
		if(G.BuildSettings.PublisherType == PublisherType.Beltenexmolpay)
		{
			this.gameObject.SetActive(show);
			//해당 퍼블리셔만
		}
		else
		{
			this.gameObject.SetActive(!show);
			//다른 퍼블리셔
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
