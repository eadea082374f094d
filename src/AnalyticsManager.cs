using UnityEngine;
using Prime31;
using System.Collections.Generic;


public class AnalyticsManager : M8.SingletonBehaviour<AnalyticsManager>
{
	public string flurryIosId_PRODUCTION;
	public string flurryIosId_DEV;
	public string flurryAndroidId_PRODUCTION;
	public string flurryAndroidId_DEV;
	public string flurryIosId { get { return isDev ? flurryIosId_DEV : flurryIosId_PRODUCTION; } }
	public string flurryAndroidId { get { return isDev ? flurryAndroidId_DEV : flurryAndroidId_PRODUCTION; } }

	[SerializeField]
	GoogleAnalyticsV4 googleAnalyicsPrefab;

	public long sessionTimeoutMillis = 2 * 1000 * 60;
	public bool isDev = true;
	public bool doSendMessages = true;

	public void TrackUserFlow(string inName)
	{
#if UNITY_IPHONE || UNITY_ANDROID
		googleAnalyicsPrefab.LogScreen(inName);
#endif
	}

	public void TrackEvent(string inName, bool isTimed = false, Dictionary<string, string> inParams = null)
	{
#if UNITY_IPHONE || UNITY_ANDROID
		if (!doSendMessages)
			return;
		if (inParams == null)
		{
			FlurryAnalytics.logEvent(inName, isTimed);
		}
		else
		{
			if (inParams == null)
				inParams = new Dictionary<string, string>();
			FlurryAnalytics.logEvent(inName, inParams, isTimed);
		}
#endif
	}

	public void EndEvent(string inName, Dictionary<string, string> inParams = null)
	{
#if UNITY_IPHONE || UNITY_ANDROID
		if (!doSendMessages)
			return;
		FlurryAnalytics.endTimedEvent(inName, inParams);
#endif
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		if (!doSendMessages)
			return;

		if (null == googleAnalyicsPrefab)
			googleAnalyicsPrefab = FindObjectOfType<GoogleAnalyticsV4>();
#if UNITY_IPHONE || UNITY_ANDROID
		// make sure sessions are tracked correctly
		FlurryAnalytics.setContinueSessionMillis(sessionTimeoutMillis);
		string flurryId = string.Empty;
#if UNITY_IPHONE
		flurryId = flurryIosId;
#elif UNITY_ANDROID
		flurryId = flurryAndroidId;
#endif

		FlurryAnalytics.startSession(flurryId, false);
#else
		isDev = false;
		doSendMessages = false;
#endif
	}
}
