// Stand-in for the native ad-network bridge (AdPluginManager): reports nothing to any network.
using UnityEngine;

public class AdPluginManager : MonoBehaviour
{
	/// <summary>Launch report; stopAd lists the networks the server turned off.</summary>
	public static void Launch(int[] stopAd, string userId, string reEngagementParam)
	{
	}
}
