/*
 * Places the banner ad at the chosen position, or keeps it disabled when show is false.
 */
using UnityEngine;

public class SetBannerAdPosition : MonoBehaviour {
	public BannerAdPositionType position;
	public bool show;
	// Use this for initialization
	void Start () {
		if (show == false) {
			G.Ads.BannerAd.SetEnable (false);
			return;
		}
		// The banner is disabled, moved and its view state set, and then ShowAgain re-enables it
		// one second later.
		G.Ads.BannerAd.SetEnable (false);
        G.Ads.BannerAd.ChangeAdPosition (position);
		G.Ads.BannerAd.SetViewStateRef (true, position);
		// Invoke looks the method up by name, so renaming ShowAgain breaks the delayed show.
		Invoke ("ShowAgain", 1);
	}

	void ShowAgain() {
		G.Ads.BannerAd.SetEnable (true);
        G.Ads.BannerAd.SetViewStateRef(true, position);
	}

	// Update is called once per frame
	void Update () {
	}
}
