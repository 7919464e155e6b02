// Stand-in for the ad plug-ins (banner, rewarded video, Facebook native ad) behind G.Ads.
// No ad network runs here: the managers keep their state and print what they would show.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
		public readonly int Width, Height;
		public AdSize(int width, int height) { Width = width; Height = height; }
		public override string ToString() { return Width + "x" + Height; }
	}
}

public enum BannerAdPositionType { Default, Top, Bottom }

public class AdsManager
{
	public readonly BannerAdManager BannerAd = new BannerAdManager();
	public readonly RewardAdManager RewardAd = new RewardAdManager();
	public readonly FbNativeAdManager FbNativeAd = new FbNativeAdManager();
}

public class BannerAdManager
{
	public bool Started { get; private set; }
	public bool Enabled { get; private set; } = true;
	public BannerAdPositionType Position { get; private set; } = BannerAdPositionType.Bottom;
	// Each SetViewStateRef(false) hides the banner until a matching SetViewStateRef(true).
	public int HideCount { get; private set; }
	public bool SingleShown { get; private set; }
	public bool Visible { get { return Started && Enabled && HideCount == 0; } }

	public void Start() { Change(() => Started = true); }
	public void SetEnable(bool enable) { Change(() => Enabled = enable); }
	public void ChangeAdPosition(BannerAdPositionType position) { Change(() => Position = position); }

	public void SetViewStateRef(bool view, BannerAdPositionType position = BannerAdPositionType.Default, int offset = -1, GoogleMobileAds.Api.AdSize size = null)
	{
		Change(() =>
		{
			HideCount = view ? Math.Max(0, HideCount - 1) : HideCount + 1;
			if (position != BannerAdPositionType.Default) Position = position;
		});
	}

	public void ShowSingle(BannerAdPositionType position, int offset, GoogleMobileAds.Api.AdSize size)
	{
		SingleShown = true;
		Debug.Log("BannerAd: single banner " + size + " at " + position);
	}

	public void HideSingle()
	{
		if (SingleShown) Debug.Log("BannerAd: single banner hidden");
		SingleShown = false;
	}

	void Change(Action change)
	{
		bool was = Visible;
		BannerAdPositionType at = Position;
		change();
		if (was != Visible || (Visible && at != Position))
			Debug.Log(Visible ? "BannerAd: shown at " + Position : "BannerAd: hidden");
	}
}

public class RewardAdResult
{
	public bool IsSuccess { get; private set; }
	public RewardAdResult(bool success) { IsSuccess = success; }

	public string GetAdResultMessage(int reward)
	{
		return IsSuccess ? "리워드 동영상 광고\r\n보상: ★" + reward : "광고를 불러오지 못했습니다.\r\n잠시 후 다시 시도해 주세요.";
	}
}

public class RewardAdManager
{
	// Host setting: whether the next rewarded video is watched to the end.
	public static bool NextResultSuccess = true;

	public IEnumerator ProcessShow(Action<RewardAdResult> callback, string placement)
	{
		Debug.Log("RewardAd: showing video [" + placement + "]");
		yield return null;
		RewardAdResult result = new RewardAdResult(NextResultSuccess);
		Debug.Log("RewardAd: " + (result.IsSuccess ? "rewarded" : "failed"));
		if (callback != null) callback(result);
	}
}

public class FbNativeAdManager
{
	public bool IsLoading { get; set; }
}

// The NGUI cover and the target that a native ad is drawn into.
public class FbNativeAdCoverNgui : MonoBehaviour {}

public class FbNativeAdTarget : MonoBehaviour {}

public static class FbNativeAdObject
{
	public static void Attach(FbNativeAdTarget target, string placement)
	{
		Debug.Log("FbNativeAd: attached to " + target.name + " [" + placement + "]");
	}
}
