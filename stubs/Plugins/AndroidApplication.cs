// Stand-in for the native Android paths helper (AndroidApplication): paths under Application.temporaryCachePath.
using UnityEngine;

public static class AndroidApplication
{
	public static string ExternalTemporaryCachePath {
		get { return Application.temporaryCachePath; }
	}
}
