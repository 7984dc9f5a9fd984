/*
 * Drives one share request as a short-lived GameObject. Create builds and configures it, Start
 * checks that the target service can be used, Update downloads up to two images, and SendShare
 * hands them to EasyShare. Every outcome goes through Done, which reports a code to finishCallback
 * once and destroys the object. OnDestroy reports UNKNOWN_ERROR if the object is destroyed any
 * other way.
 */
using UnityEngine;
using System;

public class EasyShareWorker : MonoBehaviour
{
	/// <summary>
	/// Codes passed to finishCallback; NO_ERROR_WITH_POST is sent only when the native response is
	/// exactly Done.
	/// </summary>
	public const int NO_ERROR = 0;
	public const int NO_ERROR_WITH_POST = -1;
	public const int OS_ERROR = -2;
	public const int NO_APP_ERROR = -3;
	public const int NETWORK_ERROR = -4;
	public const int UNKNOWN_ERROR = -5;

	public enum ShareType
	{
		Twitter,
		Facebook,
	};

	string message;
	string url;
	string extraUrl;

	WWW www;
	WWW extraWWW;
	ShareType shareType;
	Action<int> finishCallback;
	Action<Texture2D,Texture2D> processCallback;
	/// <summary>
	/// Seconds spent downloading, shared across both images, so timeout limits their total. For
	/// example, with a timeout of 10, a first image taking 6 seconds and a second taking 5 ends in
	/// NETWORK_ERROR.
	/// </summary>
	float time;
	float timeout = 10f;
	bool isSendingShare;

	public static EasyShareWorker Create(string message, string imageUrl, string extraImageUrl, ShareType shareType, GameObject parent = null, Action<int> finishCallback = null, Action<Texture2D,Texture2D> processCallback = null, float timeout = 10f)
	{

		GameObject go = new GameObject("EasyShareWorker");
		if (parent != null)
		{
			go.transform.SetParent(parent.transform);
		}

		EasyShareWorker worker = go.AddComponent<EasyShareWorker>();
		worker.message = message;
		worker.url = imageUrl;
		worker.extraUrl = extraImageUrl;
		worker.www = null;
		worker.extraWWW = null;
		worker.shareType = shareType;
		worker.finishCallback = finishCallback;
		worker.processCallback = processCallback;
		worker.time = 0f;
		worker.timeout = timeout;
		worker.isSendingShare = false;
		return worker;
	}

	void Start()
	{
		bool useImage = (url != null) ? true : false;
		int ret = CanShare(useImage);
		// Only a check result of 1 goes ahead. A negative result maps to OS_ERROR, and 0, which
		// CanShare also returns for an unhandled ShareType, maps to NO_APP_ERROR.
		if (ret != 1)
		{
			// Share error because can't share.
			Done((ret < 0) ? OS_ERROR : NO_APP_ERROR);
			return;
		}

		if (!useImage)
		{
			SendShare();
			return;
		}
		
		www = new WWW(url);
	}

	void OnApplicationPause(bool isPaused)
	{
		if (! isPaused && isSendingShare)
		{
			// OnShareResult() is not called on iOS in this case.
			OnShareResult(null);
		}
	}

	void Update()
	{
		// Need to wait for network communication before sending share.
		if ((www == null && extraWWW == null) || isSendingShare)
		{
			return;
		}

		time += Time.deltaTime;
		if (time > timeout)
		{
			Done(NETWORK_ERROR);
		}
		else if (extraWWW != null)
		{
			if (extraWWW.isDone)
			{
				if (extraWWW.error != null)
				{
					Done(NETWORK_ERROR);
					return;
				}
				
				// Both images are loaded, now share it!
				SendShare();
			}
		}
		else if (www != null)
		{
			if (www.isDone)
			{
				if (www.error != null)
				{
					Done(NETWORK_ERROR);
					return;
				}
				
				if (extraUrl == null)
				{
					SendShare();
				}
				else
				{
					// The second image is fetched only after the first one succeeds.
					extraWWW = new WWW(extraUrl);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (finishCallback != null)
		{
			finishCallback(UNKNOWN_ERROR);
			finishCallback = null;
		}

		if (www != null)
		{
			www.Dispose();
		}
		if (extraWWW != null)
		{
			extraWWW.Dispose();
		}
	}

	int CanShare(bool useImage)
	{
		int ret = 0;
		switch(shareType)
		{
		case ShareType.Twitter:
			ret = EasyShare.CheckTwitter(useImage);
			break;
		case ShareType.Facebook:
			ret = EasyShare.CheckFacebook(useImage);
			break;
		default:
			break;
		}
		return ret;
	}

	void SendShare()
	{
		isSendingShare = true;
		// Stores this GameObject's name and the method OnShareResult as the response target before
		// the share starts.
		EasyShare.SetResponse(this.name, "OnShareResult");

		Texture2D targetTexture = (www == null) ? null : www.texture;
		Texture2D extraTexture = (extraWWW == null) ? null : extraWWW.texture;

		switch(shareType)
		{
		case ShareType.Twitter:
			if (EasyShare.ShareTwitter(message, targetTexture, extraTexture, processCallback) < 0)
			{
				Done(NO_APP_ERROR);
			}
			break;
		case ShareType.Facebook:
			if (EasyShare.ShareFacebook(message, targetTexture, extraTexture, processCallback) < 0)
			{
				Done(NO_APP_ERROR);
			}
			break;
		default:
			Done(NO_APP_ERROR);
			break;
		}
	}

	void OnShareResult(string response)
	{
		// Any other response, including the null sent when the app resumes from pause, counts as
		// NO_ERROR.
		if (response == "Done")
		{
			Done(NO_ERROR_WITH_POST);
		}
		else
		{
			Done(NO_ERROR);
		}
	}

	/// <summary>
	/// Clearing finishCallback before Destroy stops OnDestroy from reporting a second code, and
	/// makes any later Done call report nothing.
	/// </summary>
	void Done(int errorCode)
	{
		if (finishCallback != null)
		{
			finishCallback(errorCode);
			// cancel callback and use GameObject Destroy. OnDestroy() has dispatch.
			finishCallback = null;
		}
		Destroy(this.gameObject);
	}
}
