// Stand-in for the sign-in services (Google Play Games, Game Center, Facebook) behind G.Platform.
// Sign-in answers per service from a host setting; the account id is a host setting too.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum ServiceType { Google, GameCenter, Facebook }

public class AuthResult
{
	public bool IsSuccess { get; internal set; }
	public bool IsGameCenterFail { get; internal set; }
}

public class SocialInfo
{
	public string Id { get; internal set; }
	public string Name { get; internal set; }
}

public class PlatformManager
{
	// Host settings: services whose sign-in fails, and the signed-in account.
	public static readonly HashSet<ServiceType> FailingServices = new HashSet<ServiceType>();
	public static string AccountId = "1000001";
	public static string AccountName = "Player";

	readonly HashSet<ServiceType> m_auth = new HashSet<ServiceType>();
	public readonly GameServiceManager Game = new GameServiceManager();

	public ServiceType GameType
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer ? ServiceType.GameCenter : ServiceType.Google; }
	}

	public bool IsAuth(ServiceType serviceType) { return m_auth.Contains(serviceType); }

	public IEnumerator ProcessAuth(ServiceType serviceType, AuthResult result)
	{
		Debug.Log("Platform: sign-in " + serviceType);
		yield return null;
		result.IsSuccess = !FailingServices.Contains(serviceType);
		result.IsGameCenterFail = !result.IsSuccess && serviceType == ServiceType.GameCenter;
		if (result.IsSuccess) m_auth.Add(serviceType);
		Debug.Log("Platform: sign-in " + serviceType + (result.IsSuccess ? " ok" : " failed"));
	}

	public IEnumerator ProcessGetSocialInfo(ServiceType serviceType, SocialInfo info)
	{
		if (IsAuth(serviceType))
		{
			string prefix = serviceType == ServiceType.Google ? "G_" : serviceType == ServiceType.GameCenter ? "GC_" : "FB_";
			info.Id = prefix + AccountId;
			info.Name = AccountName;
		}
		yield break;
	}
}

public class GameServiceManager
{
	public void ShowAchievementsUi(Action<bool> callback)
	{
		Debug.Log("Platform: achievements UI");
	}

	public void ShowLeaderboardUi(string leaderboardId)
	{
		Debug.Log("Platform: leaderboard UI " + leaderboardId);
	}
}
