/*
 * Game globals: the service objects (ads, platform, store, Tapjoy), the build settings and the event
 * system. Init creates the services once, passes Tapjoy's currency spending on to the event system,
 * and reads the sample lobby's start-up settings (Resources/skeleton.json) into STD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum PublisherType
{
	Lanlarel,
	Pelnono,
	Norlavik,
	Selvavo,
	Beltenexmolpay,
}

public static class G
{
	public static AdsManager Ads;
	public static PlatformManager Platform;
	public static StoreManager Store;
	public static TapjoyManager TapjoyManager;
	public static BuildSettings BuildSettings = new BuildSettings();
	public static EventSystem EventSystem = new EventSystem();

	/// <summary>
	/// Runs its body only on the first call, because Ads is set before anything else; later calls
	/// return at once, so the Tapjoy handler is never subscribed twice.
	/// </summary>
	public static void Init()
	{
		if (Ads != null) return;
		Ads = new AdsManager();
		Platform = new PlatformManager();
		Store = new StoreManager();
		TapjoyManager = new TapjoyManager();
		// Each currency-spend event is raised with its compile-time type, so only listeners
		// registered for exactly that type receive it.
		TapjoyManager.SpendCurrency += e => EventSystem.Raise(e);
		STD.I.m_skeleton_json = Resources.Load<TextAsset>("skeleton").text;
	}
}

public class BuildSettings
{
	public PublisherType PublisherType = PublisherType.Lanlarel;
	public int ApkVersion_GOOGLE = 1;
	public int ApkVersion_APPLE = 1;
	public string UrlEncodedProductName = "Sample%20Game";
	public string ShareLink = "https://play.google.com/store/apps/details?id=com.example.game";
	public string PatchUrl_GOOGLE = "market://details?id=com.example.game";
	public string PatchUrl_APPLE = "itms-apps://itunes.apple.com/app/id000000000";
	public string LinkUrl_OUR_COMPANY = "https://www.example.com/games";
	public string LinkUrl_Media_FACEBOOK = "https://www.facebook.com/ExampleGameStudio/";
	public string LinkUrl_Media_YOUTUBE = "https://www.youtube.com/channel/CHANNEL_ID_PLACEHOLDER";
	public string LinkUrl_KO_TERMS_OF_USE = "https://www.example.com/ko/terms";
	public string LinkUrl_EN_TERMS_OF_USE = "https://www.example.com/en/terms";
	public string LinkUrl_KO_PRIVACY = "https://www.example.com/ko/privacy";
	public string LinkUrl_EN_PRIVACY = "https://www.example.com/en/privacy";
}

// 형식(T)별 리스너 목록. UnregisterListenerAll은 그 객체의 리스너를 모두 뺀다.
public class EventSystem
{
	/// <summary>
	/// Keyed by the exact event type; Raise looks up typeof(T), so a listener for a base type is
	/// not called for a derived event.
	/// </summary>
	private Dictionary<Type, List<Delegate>> m_listeners = new Dictionary<Type, List<Delegate>>();

	/// <summary>
	/// Duplicates are kept: registering the same listener twice makes each Raise call it twice.
	/// </summary>
	public void RegisterListener<T>(Action<T> _listener)
	{
		List<Delegate> _list;
		if (!m_listeners.TryGetValue(typeof(T), out _list)) m_listeners[typeof(T)] = _list = new List<Delegate>();
		_list.Add(_listener);
	}

	/// <summary>
	/// Removes, from every list, the delegates whose Target is _owner; emptied lists stay in the
	/// dictionary.
	/// </summary>
	public void UnregisterListenerAll(object _owner)
	{
		foreach (List<Delegate> _list in m_listeners.Values)
			_list.RemoveAll(d => d.Target == _owner);
	}

	/// <summary>
	/// Iterates a copy of the list, so a listener may register or unregister during the raise; one
	/// removed mid-raise still receives this event. With no listeners for T, it does nothing.
	/// </summary>
	public void Raise<T>(T _event)
	{
		List<Delegate> _list;
		if (!m_listeners.TryGetValue(typeof(T), out _list)) return;
		foreach (Delegate _d in _list.ToArray())
			((Action<T>)_d)(_event);
	}
}
