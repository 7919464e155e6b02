/*
 * Registers itself with BackKeyManager on Start so Escape runs onBackKey, but an empty or missing
 * handler list is only logged and never registered.
 */
using UnityEngine;

public class BackKeyBehaviour : MonoBehaviour {

	public EventDelegate[] onBackKey;

	public bool isPopup = false;

	public float delay = 0.05f;

	void Start () {
		if (onBackKey == null || onBackKey.Length == 0) {
			Debug.LogError (this.gameObject.name + " - Need backkey event handler");
			return;
		}
		BackKeyManager.Instance.RegisterBackKeyStack (this);
	}


	void Update () {
	}
}
