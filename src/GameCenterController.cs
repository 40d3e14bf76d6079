/*
 * Awake hides the social button and initializes or activates the Facebook SDK. Start activates
 * Google Play Games and, after one second of scaled time, signs in and sets socialInited.
 * ReportAchievement increments a Play Games achievement only after a successful sign-in.
 * ReportEvent sends a named event to both Facebook and AppMetrica, but not in debug builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterController : MonoBehaviour
{
	public GameObject buttonSocial;
	
	public static bool socialInited { get; private set; }

	private void Awake()
	{
		buttonSocial.SetActive(false);
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			FB.Init(() =>
			{
				FB.ActivateApp();
			});
		}
	}

	private void Start()
	{
		PlayGamesPlatform.Activate();
		StartCoroutine(LoginCoroutine());
	}

	void OnApplicationPause(bool value)
	{
		// Reports app activation again when the app resumes.
		if (!value && FB.IsInitialized)
		{
			FB.ActivateApp();
		}
	}

	IEnumerator LoginCoroutine()
	{
		// WaitForSeconds uses scaled time. Any exception thrown during setup is logged and not
		// rethrown.
		yield return new WaitForSeconds(1);
		try
		{
			SetupGameCenter();            
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	void SetupGameCenter()
	{
		// Social.Active is cast to PlayGamesPlatform, which relies on Activate having run in
		// Start.
		if (!(Social.Active as PlayGamesPlatform).localUser.authenticated)
		{
			(Social.Active as PlayGamesPlatform).Authenticate((bool success) =>
			{
				// socialInited is set only on success, but the button check runs either way.
				if (success)
				{
					socialInited = true;
				}
				else
				{
					Debug.Log("Authentication failed");
				}
				CheckAndSetButtonEnabled();
			});
		}
		else
		{
			socialInited = true;
			CheckAndSetButtonEnabled();
		}
	}

	private void CheckAndSetButtonEnabled()
	{
	}

	public void ShowAchievementsPanel()
	{
		Social.ShowAchievementsUI();
	}

	public static void ReportAchievement(AchievementStage stage, Action<bool> callback)
	{
		// Nothing is reported and the callback is not invoked until sign-in has succeeded.
		if (!socialInited)
			return;
		
		string code = stage.achievementData.numberInGameCenter.ToString();
		
		if (code.Length == 1)
			code = "0" + code;
		// Increments by 1 the Android ID of the condition at stage.indexInAchievement. Exceptions
		// are swallowed, and in that case the callback may never run.
		try
		{
			(Social.Active as PlayGamesPlatform).IncrementAchievement(stage.achievementData.conditions[stage.indexInAchievement].AndroidID, 1, callback);
		}
		catch (Exception)
		{
		}
	}
	
	//Not work in debug
	public static void ReportEvent(string code, Hashtable hash)
	{
		// Debug builds send nothing.
		if (Debug.isDebugBuild)
			return;
		
		// Each Hashtable key is converted to a string. Two keys with the same string form would
		// make Dictionary.Add throw.
		var keys = new Dictionary<string, object>();
		foreach (var key in hash.Keys)
		{
			keys.Add(key.ToString(), hash[key]);
		}
		FB.LogAppEvent(code, null, keys);
		
		AppMetrica.Instance.ReportEvent(code, hash);
	}
}
