using UnityEngine;

public class DonnotDestroyOnLoad : MonoBehaviour {
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad( this.gameObject );
	}
	
	// Update is called once per frame
	void Update () {
	}
}
