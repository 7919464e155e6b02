using UnityEngine;

public class FrameRate : MonoBehaviour {

	public bool vsync = false;

	public int frameRate = 60;

	void Awake()
    {
        if (vsync)
        {
            Application.targetFrameRate = frameRate;
            QualitySettings.vSyncCount = 1;
        }
        else
        {
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 0;
        }
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
