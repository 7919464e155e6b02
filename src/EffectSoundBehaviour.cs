using UnityEngine;


public class EffectSoundBehaviour : MonoBehaviour {

	public AudioSource source;

	bool previousState = true;

	// Use this for initialization
	void Start () {
		if (source == null)
		{
			source = this.GetComponent<AudioSource>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (this.previousState != STD.I.OPTION_FX ) {
			ChangeStatus();
		}
	}

	public void ChangeStatus()
	{
		this.source.enabled = this.previousState = STD.I.OPTION_FX;
	}

}
