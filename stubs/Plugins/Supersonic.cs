// Stand-in for the Supersonic ads SDK (Supersonic, SupersonicEvents, SupersonicError, SupersonicPlacement): never initialises, shows no ad, raises no event.
using System;
using System.Collections.Generic;

public class Supersonic
{
	static Supersonic agent;

	public static Supersonic Agent {
		get {
			if (agent == null) {
				agent = new Supersonic();
			}
			return agent;
		}
	}

	public void showOfferwall()
	{
	}

	public void showRewardedVideo()
	{
	}
}

public static class SupersonicEvents
{
	public static event Action onOfferwallInitSuccessEvent;
	public static event Action<SupersonicError> onOfferwallInitFailEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action onOfferwallClosedEvent;
	public static event Action<SupersonicError> onOfferwallShowFailEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action<SupersonicError> onGetOfferwallCreditsFailEvent;

	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	/// <summary>
	/// Nothing raises this here, so handlers waiting for a rewarded-video reward never run; the
	/// Supersonic SDK raises it when a viewer earns one.
	/// </summary>
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action onVideoStartEvent;
	public static event Action onVideoEndEvent;
}

public class SupersonicError
{
	readonly int code;
	readonly string description;

	public SupersonicError(int code, string description)
	{
		this.code = code;
		this.description = description;
	}

	public int getCode()
	{
		return code;
	}

	public string getDescription()
	{
		return description;
	}
}

public class SupersonicPlacement
{
}
