// Stand-in for the Applilink ad SDK (UnityApplilink, UnityApplilinkPlugin, its initializer and listener components): sends nothing.
using UnityEngine;

public static class UnityApplilink
{
	public static void SetUserId(string userId)
	{
	}
}

public class UnityApplilinkPlugin
{
	public enum Env
	{
		STAGING,
		PRODUCTION,
	}
}

public class UnityApplilinkInitializer : MonoBehaviour
{
}

public class UnityApplilinkListener : MonoBehaviour
{
}
