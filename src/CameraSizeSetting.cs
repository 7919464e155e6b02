using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraSizeSetting : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Camera camera = this.GetComponent<Camera>();
		camera.orthographicSize = (float)Screen.height / (float)Screen.width * 350f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
