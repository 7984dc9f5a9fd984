/*
 * Wraps a native Android share plugin behind static methods that check for and post to Twitter and
 * Facebook, plus a helper that turns a texture into a PNG file for sharing. EasyShare forwards
 * each call to the nested NativePlugin. NativePlugin calls static methods of a Java class through
 * AndroidJavaClass, passing the current Unity activity as the first argument. Init must run before
 * any check, share or clear call, because the Java objects stay null until then. The texture
 * overloads first save the image with EncodeToPNGFile and then share it by file path.
 */
using UnityEngine;
using System;
using System.IO;

public class EasyShare
{
	private static string FILE_NAME = "ShareImage.png";
	private static string SAVE_NAME = FILE_NAME;
	/// <summary>
	/// Evaluated when the class is first initialized. Every EncodeToPNGFile call writes to this one
	/// path, so each new image replaces the previous one.
	/// </summary>
	private static string SAVE_PATH = Application.persistentDataPath + "/" + SAVE_NAME;

	// init function
	public static void Init()
	{
		NativePlugin.Init();
	}

	// response setting
	public static void SetResponse(string gameObjectName, string functionName)
	{
		NativePlugin.setResponse(gameObjectName, functionName);
	}
	public static string GetResponseGameObjectName()
	{
		return NativePlugin.getResponseGameObjectName();
	}
	public static string GetResponseFunctionName()
	{
		return NativePlugin.getResponseFunctionName();
	}

	// twitter functions
	public static int CheckTwitter(bool useImage = true)
	{
		return NativePlugin.checkTwitter(useImage);
	}
	public static int ShareTwitter(string message, string imagePath = null)
	{
		return NativePlugin.shareTwitter(message, imagePath);
	}

	/// <summary>
	/// A null sourceTexture, or an encode that fails, leaves imagePath null, so the path overload
	/// is called with a null path.
	/// </summary>
	public static int ShareTwitter(string message, Texture2D sourceTexture, Texture2D extraTexture = null, Action<Texture2D,Texture2D> processCallback = null)
	{
		string imagePath = null;
		if (sourceTexture != null)
		{
			imagePath = EncodeToPNGFile(sourceTexture, extraTexture, processCallback);
		}
		return ShareTwitter(message, imagePath);
	}

	// facebook functions
	public static int CheckFacebook(bool useImage = true)
	{
		return NativePlugin.checkFacebook(useImage);
	}
	public static int ShareFacebook(string message, string imagePath = null)
	{
		return NativePlugin.shareFacebook(message, imagePath);
	}
	public static int ShareFacebook(string message, Texture2D sourceTexture, Texture2D extraTexture = null, Action<Texture2D,Texture2D> processCallback = null)
	{
		string imagePath = null;
		if (sourceTexture != null)
		{
			imagePath = EncodeToPNGFile(sourceTexture, extraTexture, processCallback);
		}
		return ShareFacebook(message, imagePath);
	}
	
	// other functions
	public static void ClearShare(string imagePath)
	{
		NativePlugin.clearShare(imagePath);

	}

	/// <summary>
	/// Copies the pixels into a new RGB24 texture, which drops any alpha, so the callback draws on
	/// the copy and leaves sourceTexture unchanged. Apply runs after the callback so its changes
	/// are encoded. Returns SAVE_PATH, or null after logging any exception.
	/// </summary>
	public static string EncodeToPNGFile(Texture2D sourceTexture, Texture2D extraTexture = null, Action<Texture2D,Texture2D> processCallback = null)
	{
		// make the file on persistent storage and return the path to it.
		try
		{
			int width = sourceTexture.width;
			int height = sourceTexture.height;

			Texture2D newTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
			newTexture.SetPixels(sourceTexture.GetPixels(0, 0, width, height));

			if (processCallback != null)
			{
				processCallback(newTexture, extraTexture);
			}
			newTexture.Apply();

			byte[] ary = newTexture.EncodeToPNG();

			Directory.CreateDirectory(Path.GetDirectoryName(SAVE_PATH));
			File.WriteAllBytes(SAVE_PATH, ary);

			return SAVE_PATH;
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
			return null;
		}		
	}
	

	// Native plugin stuff
	public class NativePlugin
	{
		/// <summary>
		/// Set only by Init; every check, share and clear call depends on them.
		/// </summary>
		static AndroidJavaObject activity = null;	
		static AndroidJavaObject easyShareClass = null;
		/// <summary>
		/// Only stored and returned here; setResponse and the getters do not pass these names to
		/// the Java side.
		/// </summary>
		static string responseGameObjectName;
		static string responseFunctionName;
		static AndroidJavaObject activityClass = null;

		public static void Init()
		{
			activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
			easyShareClass = new AndroidJavaClass("jp.garvetra.easyshare.plugin.EasyShare");
		}

		public static void setResponse(string gameObjectName, string functionName)
		{
			responseGameObjectName = gameObjectName;
			responseFunctionName = functionName;
		}
		public static string getResponseGameObjectName()
		{
			return responseGameObjectName;
		}
		public static string getResponseFunctionName()
		{
			return responseFunctionName;
		}

		public static int checkTwitter(bool useImage)
		{
			return easyShareClass.CallStatic<int>("checkTwitter", activity, useImage);
		}
		public static int shareTwitter(string message, string imagePath)
		{
			return easyShareClass.CallStatic<int>("shareTwitter", activity, message, imagePath);
		}
		public static int checkFacebook(bool useImage)
		{
			return easyShareClass.CallStatic<int>("checkFacebook", activity, useImage);
		}
		public static int shareFacebook(string message, string imagePath)
		{
			return easyShareClass.CallStatic<int>("shareFacebook", activity, message, imagePath);
		}

		/// <summary>
		/// The int result of the Java call is discarded.
		/// </summary>
		public static void clearShare(string imagePath)
		{
			easyShareClass.CallStatic<int>("clearShare", activity, imagePath);
		}
	}
}
