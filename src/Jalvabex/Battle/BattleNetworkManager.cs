/*
 * Loads support-card images from asset bundles for a battle and caches them by URL. Initialize
 * collects the card IDs that support_ability in BaseDic flags as support cards, then starts one
 * LoadImage coroutine per ID. Each coroutine maps its key to a URL through ImageDic, requests the
 * bundle, polls until the request settles and stores a TextureContainer in TextureDic. A shared
 * countdown drops by one as each LoadImage call ends, and isLoadComplete reports when it reaches
 * zero. GetTexture and GetAnimation read the cache afterwards with the same key-to-URL mapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Jalvabex.AssetBundles;

namespace Jalvabex.Battle {
	/// <summary>
	/// Battle network manager.
	/// </summary>
	public class BattleNetworkManager : MonoBehaviour {
		/// <summary>
		/// バトルマネージャー
		/// </summary>
		public BattleManager BMgr = null;

		/// <summary>
		/// BattleSettingInfo METAの配列
		/// </summary>
		public System.Collections.IDictionary BaseDic = null;

		/// <summary>
		/// 画像情報
		/// </summary>
		public System.Collections.IDictionary ImageDic = null;

		/// <summary>
		/// Cache entry per URL. It is Access while a request is in flight, then Success with either
		/// Texture or AnimationData set, or Failure with both null.
		/// </summary>
		[System.Serializable]
		public struct TextureContainer {
			public enum Status {
				None,
				Access,
				Success,
				Failure,
			}
			public Status StatusParam;
			public Texture2D Texture;
			public Jalvabex.AnimationCard.AnimationCardData AnimationData;
			public TextureContainer(Status status, Texture2D texture, Jalvabex.AnimationCard.AnimationCardData animationData = null) {
				StatusParam = status;
				Texture = texture;
				AnimationData = animationData;
			}
		}

		/// <summary>
		/// テクスチャ配列
		/// </summary>
		public Dictionary<string, TextureContainer> TextureDic = null;

		//  サポートのロード情報
		private List<string> supportCardIdList = null;
		/// <summary>
		/// supportCardCount is the number of loads Initialize starts. supportCardCountRestNow
		/// starts equal to it and counts down as loads finish.
		/// </summary>
		private int supportCardCount = 0;
		private int supportCardCountRestNow = 0;
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="bMgr">Battle Mgr.</param>
		/// <param name="baseDic">Base dictionary.</param>
		/// <param name="imageDic">Image dictionary.</param>
		public void Initialize(BattleManager bMgr, IDictionary baseDic, IDictionary imageDic) {
			BMgr = bMgr;
			BaseDic = baseDic;
			ImageDic = imageDic;

			TextureDic = new Dictionary<string, TextureContainer>();

			supportCardIdList = new List<string>();

			SetSupportCardCount();

			// StartCoroutine runs each LoadImage up to its first yield before returning, so one
			// URL's Access entry is already in TextureDic when the next coroutine starts. A
			// repeated card ID therefore takes the already-exists path and finishes at once.
			for (int i = 0; i < supportCardCount; ++i) {
				// サポートスキルの(対象キー) = support_skill_ずかん番号
				StartCoroutine(
						LoadImage("support_skill_" + supportCardIdList[i])
						);
			}
		}

		/// <summary>
		/// 画像を返す
		/// </summary>
		/// ハズレキー　＝　support_skill_図鑑番号
		public Texture2D GetTexture(string key) {
			for (int i = 0; i < supportCardCount; ++i) {
				Debug.Log("support_skill_" + supportCardIdList[i]);
			}
			// A key found in ImageDic maps to its URL; any other key is used as the URL itself.
			// Entries still at Access or at Failure hold a null Texture, so this returns null
			// during loading as well as for unknown keys.
			string url = (ImageDic != null && ImageDic.Contains(key)) ? ImageDic[key].ToString() : key;
			if (TextureDic.ContainsKey(url) == false) {
				Debug.LogWarning("Texture Missing");
				return null;
			} else {
				return TextureDic[url].Texture;
			}

		}
		public Jalvabex.AnimationCard.AnimationCardData GetAnimation(string key) {
			for (int i = 0; i < supportCardCount; ++i) {
				Debug.Log("support_skill_" + supportCardIdList[i]);
			}
			string url = (ImageDic != null && ImageDic.Contains(key)) ? ImageDic[key].ToString() : key;
			if (TextureDic.ContainsKey(url) == false) {
				Debug.LogWarning("AnimationData Missing");
				return null;
			} else {
				return TextureDic[url].AnimationData;
			}
		}

		/// <summary>
		/// サポートのロード枚数
		/// ここでは描画されないカードは弾かれる
		/// </summary>
		void SetSupportCardCount() {
			supportCardCount = supportCardCountRestNow = 0;
			if (BaseDic.Contains("support_ability") == false) {
				//  サポート設定自体がない
				return;
			}

			System.Collections.IDictionary supportAbilityPerSideDic = BaseDic["support_ability"] as System.Collections.IDictionary;
			int count = 0;

			for (int i = 0; i < BattleDefine.SIDE.Length; ++i) {
				// Expects support_ability to hold a list for every name in BattleDefine.SIDE. Only
				// entries whose is_support_card is the string "1" are counted: with two flagged
				// cards on one side and one on the other, count ends at 3.
				System.Collections.IList supportAbilityArray = supportAbilityPerSideDic[BattleDefine.SIDE[i]] as System.Collections.IList;
				foreach ( System.Collections.IDictionary supportDic in supportAbilityArray ) {
					if (supportDic.Contains("is_support_card") && supportDic["is_support_card"].ToString().Equals("1")) {
						supportCardIdList.Add(supportDic["card_id"].ToString());
						count ++ ;
					}
				}
			}
			Debug.Log("SetSupportCardCount " + count);
			supportCardCount = supportCardCountRestNow = count;

		}

		/// <summary>
		/// バトル画像の読み込みが終わったかを返す
		/// </summary>
		/// <returns><c>true</c>, 終わってる, <c>false</c> そうでない.</returns>
		public bool isLoadComplete() {
			// The test uses <= 0 because LoadImage calls made outside Initialize also decrement
			// the counter and can push it below zero.
			return supportCardCountRestNow <= 0;
		}

		public delegate void LoadImageMethod(Texture2D tex);

		/// <summary>
		/// 画像
		/// </summary>
		/// <returns>The image.</returns>
		/// <param name="key">Key.</param>
		public IEnumerator LoadImage(string key, LoadImageMethod method = null) {
			// start
			Debug.LogWarning("<color=lime>" + key + " assetbundle start</color>");

			if (ImageDic.Contains(key) == false) {
				Debug.LogWarning(key + " is not found.");
				
				if(method != null) {
					method.Invoke(null);
				}
				// Every exit from LoadImage decrements the countdown exactly once, including this
				// missing-key path and the cached path below. A key absent from ImageDic therefore
				// still counts as finished.
				supportCardCountRestNow -= 1;
				yield break;
			} 
			string originalUrl = ImageDic[key].ToString();

			if (TextureDic.ContainsKey(originalUrl) == true) {
				Debug.LogWarning("<color=lime>Url : " + originalUrl + " is already exists.</color>");
				if (method != null) {
					method.Invoke(TextureDic[originalUrl].Texture);
				}
				supportCardCountRestNow -= 1;
				yield break;
			}
			// The URL is registered before the first yield, so a later call for the same URL sees
			// an entry and does not start a second download.
			TextureDic.Add(originalUrl, new TextureContainer(TextureContainer.Status.Access, null));

			string pathUrl = AssetBundleManager.GetFilenameByUrl(originalUrl);
			// Rebuilds the download path from the part of the URL that runs from "img/" up to its
			// last slash. For .../img/card/s/a.png that part is img/card/s, giving BaseUrl +
			// "img/card/s/" + the name from GetFilenameByUrl. A URL without "img/" makes IndexOf
			// return -1, and Substring then throws.
			pathUrl = AssetBundleManager.BaseUrl + originalUrl.Substring(
					originalUrl.IndexOf("img/"), originalUrl.LastIndexOf("/") - originalUrl.IndexOf("img/")
					) + "/" + pathUrl;
			AssetBundleManager.Request(pathUrl, 30);	//  hard dl time limit

			yield return 0;

			Texture2D tex = null;
			while (true) {
				var status = AssetBundleManager.GetStatus(pathUrl);
				if (status == AssetBundleManager.Status.Access) {
					// req中
					yield return 0;
					continue;
				} else if ((status == AssetBundleManager.Status.TimeOut) || (status == AssetBundleManager.Status.NoAccess) || (status == AssetBundleManager.Status.Error)) {
					//  失敗
					Debug.LogError("Error Load Image " + status + " key: " + key + ", url: " + pathUrl);
					TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Failure, null);
					AssetBundleManager.Release(pathUrl);
					break;
				} else if (status == AssetBundleManager.Status.Finished) {
					// 成功
					UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle(pathUrl);

					if (ab == null) {
						// ないよ
						Debug.LogWarning("AssetBundle is null. key : " + key);
						TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Failure, null);
					} else {
						// OK
						Debug.Log("Success Load AssetBundle. key : " + key + ", url : " + pathUrl);

						// The main asset is tried first as a Texture2D and then as
						// AnimationCardData. A texture wins when both load, and only a texture is
						// passed to the callback.
						Texture2D texture = ab.LoadMainAsset<Texture2D>();
						Jalvabex.AnimationCard.AnimationCardData animationCardData = ab.LoadMainAsset<Jalvabex.AnimationCard.AnimationCardData>();
						if (texture != null) {
							TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Success, texture);
							tex = texture;
							Debug.LogError("LoadSupportcardAnimation TEXTURE");
						} else if (animationCardData != null) {
							Debug.LogError("LoadSupportcardAnimation ANIMATION");
							TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Success, null, animationCardData);
						} else {
							Debug.LogError("LoadSupportcardAnimation ERROR!!!!!!");
							TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Failure, null);
						}

						// Unload(false) releases the bundle but keeps already loaded assets alive
						// for the cache.
						ab.Unload(false);
					}
					AssetBundleManager.Release(pathUrl);
					break;
				} else {
					// Any other status ends polling and leaves the entry at Access.
					break;
				}
			}

			if (method != null) {
				method.Invoke(tex);
			}
			supportCardCountRestNow--;
		}
	}
}
