// Stand-in for the native push-notification plugin (GcmPlugin): registers nowhere; no message ever arrives.
using UnityEngine;

public class GcmPlugin
{
	static GcmPlugin instance;

	public static GcmPlugin Instance {
		get {
			if (instance == null) {
				instance = new GcmPlugin();
			}
			return instance;
		}
	}

	GameObject receiver;

	public void Register()
	{
	}

	/// <summary>Names the GameObject that push messages would be sent to.</summary>
	public void SetGameObject(GameObject gameObject)
	{
		receiver = gameObject;
	}
}
