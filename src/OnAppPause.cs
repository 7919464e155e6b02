using UnityEngine;

public class OnAppPause : MonoBehaviour {
    public EventDelegate onPause;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnApplicationPause (bool pause) {
		if (pause && Singleton<GameManager>.Instance.PopupParent().childCount == 0) {
			onPause.Execute();
		}
	}
}
