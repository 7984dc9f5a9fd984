// Stand-in for the AppsFlyer attribution SDK (AppsFlyer, AppsFlyerTrackerCallbacks): sends nothing.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
	}

	public static void setAppID(string appId)
	{
	}

	public static void setCustomerUserID(string userId)
	{
	}

	public static void setCurrencyCode(string currencyCode)
	{
	}

	public static void trackAppLaunch()
	{
	}

	/// <summary>
	/// Event values are dropped; AppsFlyer would report them.
	/// </summary>
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
	}
}

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
