using UnityEngine;

public class ApplicationPause : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	void OnApplicationPause(bool isPaused)
    {
    }
}
