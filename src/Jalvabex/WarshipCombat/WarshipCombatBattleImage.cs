/*
 * Loads battle textures from asset bundles. Initialize replaces the shared static LoadImageDic and
 * starts one LoadImage coroutine for each entry of ImageDic and AddImageDic. SetImage waits until
 * a key leaves the Access state and passes its texture to a callback. Keys with the same URL share
 * one download: later keys wait in loadingValueList and get the texture when the first download
 * succeeds. imageCount counts distinct downloads, and IsLoadComplete turns true when it comes back
 * to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.AssetBundles;
using System;

namespace Jalvabex.WarshipCombat
{
	public class WarshipCombatBattleImage : MonoBehaviour {
		public delegate void LoadComplete (Texture2D tex);

		/// <summary>
		/// Static so the static SetImage can read it without an instance.
		/// </summary>
		public static Dictionary<string, TextureContainer> LoadImageDic;

		private int imageCount = 0;

		public struct TextureContainer
		{
			public enum Status
			{
				None,
				Access,
				Success,
				Failure
			}

			public Status StatusParam;
			public Texture2D Texture;

			public TextureContainer(Status status, Texture2D texture)
			{
				this.StatusParam = status;
				this.Texture = texture;
			}
		}

		public void Initialize()
		{
			this.imageCount = 0;
			this.isLoadComplete = false;

			LoadImageDic = new Dictionary<string, TextureContainer> ();

			var dic = WarshipCombatBattleParams.ImageDic as Dictionary<string, object>;

			foreach (KeyValuePair<string, object> p in dic) {
				StartCoroutine (LoadImage (p.Key, p.Value.ToString(), dic));
			}

			foreach (KeyValuePair<string, string> p in WarshipCombatBattleParams.AddImageDic)
			{
				StartCoroutine (LoadImage (p.Key, p.Value.ToString(), WarshipCombatBattleParams.AddImageDic));
			}
		}

		/// <summary>
		/// Waits one frame, then ends without calling method if the key is unknown or its texture
		/// is null. The callback therefore runs at most once and only with a loaded texture.
		/// </summary>
		public static IEnumerator SetImage(string key, LoadComplete method)
		{
			yield return 0;

			if (!LoadImageDic.ContainsKey (key)) {
				Debug.Log ("KEY NOT FOUND key : " +key);
				yield break;
			}
			while (LoadImageDic [key].StatusParam == TextureContainer.Status.Access) {
				yield return 0;
			}
			if (LoadImageDic [key].Texture == null) {
				Debug.Log ("TEXTURE IS NULL key : " + key);
				yield break;
			}
					
			method (LoadImageDic [key].Texture);
		}

		Dictionary<string, System.Collections.Generic.List<string>> loadingValueList 
		= new Dictionary<string, System.Collections.Generic.List<string>>();

		private IEnumerator LoadImage(string key, string value, IDictionary imageDic)
		{
			if (!imageDic.Contains (key)) {
				Debug.Log (key + " is not found");
				yield break;
			}

			string url = imageDic [key].ToString ();
			string filename = AssetBundleManager.GetFilenameByUrl (url);
			// Takes the part of the URL from img/ up to its last slash, for example img/ship for a
			// URL ending in img/ship/x.png, and adds a slash and the filename. The URL must
			// contain img/ and have a slash after it.
			string assetBundleUrl =AssetBundleManager.BaseUrl + url.Substring(url.IndexOf ("img/"), url.LastIndexOf ("/")
				- url.IndexOf ("img/")) + "/" + filename;

			if (LoadImageDic.ContainsKey (key))//이미 로딩중인것
				yield break;
			
			LoadImageDic.Add (key, new TextureContainer (TextureContainer.Status.Access, null));

			// Each coroutine runs synchronously up to its first yield, so the first key for a URL
			// always reaches Request. Later keys with the same URL only register here and exit
			// without counting another download.
			if (loadingValueList.ContainsKey (value)) {
				loadingValueList [value].Add (key);
				yield break;
			} else {
				loadingValueList.Add (value, new List<string> ());
				++imageCount;
			}

			AssetBundleManager.Request(assetBundleUrl, 300);

			yield return 0;

			while (AssetBundleManager.GetStatus (assetBundleUrl) == AssetBundleManager.Status.Access) {
				
				yield return 0;
			}
			Texture2D tex = null;

			switch (AssetBundleManager.GetStatus (assetBundleUrl)) {
			case AssetBundleManager.Status.Finished:
				Debug.Log ("Load Image Finished");
				AssetBundle bundle = AssetBundleManager.GetAssetBundle (assetBundleUrl);

				if (bundle == null) {
					Debug.LogWarning ("AssetBundle is null." + assetBundleUrl);
					LoadImageDic [key] = new TextureContainer (TextureContainer.Status.Failure, null);
					AssetBundleManager.Release (assetBundleUrl);
					break;
				}
				
				tex = bundle.LoadMainAsset<Texture2D> ();


				LoadImageDic [key] = new TextureContainer (TextureContainer.Status.Success, tex);
				// On success the same texture is copied to every key that was waiting on this URL.
				foreach (var tempKey in loadingValueList[value]) {
					LoadImageDic[tempKey] = new TextureContainer (TextureContainer.Status.Success, tex);
				}

				AssetBundleManager.Release (assetBundleUrl);
				break;
			case AssetBundleManager.Status.NoAccess:
			case AssetBundleManager.Status.Error:
			case AssetBundleManager.Status.TimeOut:
				Debug.Log ("Load Image Error " + AssetBundleManager.GetStatus (assetBundleUrl) 
					+ " key: " + key + " url: " + assetBundleUrl);
				LoadImageDic [key] = new TextureContainer (TextureContainer.Status.Failure, null);
				AssetBundleManager.Release (assetBundleUrl);
				break;
			}

			// Decremented whatever the outcome, so IsLoadComplete turns true even if some images
			// failed.
			--this.imageCount;
			this.Check ();
		}

		private void Check()
		{
			Debug.Log ("CHECK IAMGE " + this.imageCount);
			if (this.imageCount == 0) {
				this.isLoadComplete = true;
			}
		}

		private bool isLoadComplete = false;

		public bool IsLoadComplete()
		{
			return this.isLoadComplete;
		}
	}
}
