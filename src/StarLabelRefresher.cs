using UnityEngine;


[RequireComponent (typeof (UILabel))]
public class StarLabelRefresher : MonoBehaviour {

	UILabel label;
	// Use this for initialization
	void Start ()
	{
		label = this.GetComponent<UILabel> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		label.text = Net_ST.I.INVEN_GEM.ToString();
	}
}
