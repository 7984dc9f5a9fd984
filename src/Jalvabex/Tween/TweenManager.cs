/*
 * Holds the values and images a tween page reads, and loads the tween's asset bundle. Load clears
 * the previous tween. loadCoroutine then parses the JSON, copies the variables, and fetches each
 * distinct image url in turn. It then hands the bundle path to the base loader and raises
 * OnTweenObjectWasLoaded if state is Processing afterwards. Tween components reach this class
 * through TweenObject.manager, and its typed getters parse the stored object on each call. Clear
 * stops loading, releases bundles and destroys the fetched objects a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using Jalvabex.AssetBundles;
using Jalvabex.Controllers;
using Jalvabex.Network;
using UnityEngine;

namespace Jalvabex.Tween {
	public sealed class TweenManager : ControllerDeploymentAssetBundleManagerBase<TweenManager> {

		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event System.Action OnTweenObjectWasLoaded = () => { };

		/// <summary>
		/// The image fetch running inside loadCoroutine, kept so Clear can stop it.
		/// </summary>
		IEnumerator getTextureWorker;

		TweenBehaviour currentTween;

		/// <summary>
		/// Result slot of getTextureCoroutine; it stays null when the fetch fails, and
		/// loadCoroutine reads it right after.
		/// </summary>
		UnityEngine.Object tmpTexture;

		/// <summary>
		/// Both are null before a load and after Clear; the getters then return defaults and
		/// SetObject does nothing.
		/// </summary>
		Dictionary<string, object> variables;
		Dictionary<string, UnityEngine.Object> textures;

		string path = string.Empty;

		/// <summary>
		/// Maps each url to its fetched object, so repeated urls fetch once; a failed fetch is
		/// stored as null and not retried.
		/// </summary>
		Dictionary<string, UnityEngine.Object> pathAndTexturePairs;

		/// <summary>
		/// Fetches one image into tmpTexture, polling once per frame. A url whose filename
		/// AssetBundleManager recognizes as a bundle goes through the bundle loader; anything else
		/// is downloaded through NetworkManagerSecured.
		/// </summary>
		IEnumerator getTextureCoroutine(string path) {
			tmpTexture = null;
			bool hasFinished = false;
			string filename = AssetBundleManager.GetFilenameByUrl(path);
			bool isAssetBundle = AssetBundleManager.IsAssetBundle(filename);
			string assetBundlePath = null;
			int id = 0;

			if (isAssetBundle) {
				assetBundlePath = AssetBundleManager.GetUrlByFilename(filename);
				AssetBundleManager.Request(assetBundlePath, 300, string.Empty);
			} else {
				id = NetworkManagerSecured.Instance.Request(path, true, null, -1f);
			}

			while (!hasFinished) {
				if (isAssetBundle) {
					switch (AssetBundleManager.GetStatus(assetBundlePath)) {
						case AssetBundleManager.Status.Finished:
							UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle(assetBundlePath);
							if (ab != null) {
								Texture2D asTexture2D = ab.LoadMainAsset<Texture2D>();
								AnimationCard.AnimationCardData asAnimationCardData = ab.LoadMainAsset<AnimationCard.AnimationCardData>();
								// A bundle whose main asset loads as AnimationCardData yields that
								// object; otherwise it yields the Texture2D load, which may be
								// null.
								tmpTexture = asAnimationCardData != null ? asAnimationCardData : (UnityEngine.Object)asTexture2D;
							}
							hasFinished = true;
							break;
						// Access keeps polling; any other status ends the wait with no result.
						case AssetBundleManager.Status.Access:
							break;
						case AssetBundleManager.Status.NoAccess:
						case AssetBundleManager.Status.Error:
						case AssetBundleManager.Status.TimeOut:
						default:
							hasFinished = true;
							break;
					}
				} else {
					switch (NetworkManagerSecured.Instance.GetStatus(id)) {
						case NetworkManagerSecured.StatusType.Success:
							hasFinished = true;
							WWW www = NetworkManagerSecured.Instance.GetWww(id);
							if (www != null && string.IsNullOrEmpty(www.error)) {
								Texture2D sourceTexture = www.texture;
								// A fresh RGBA32 texture without mipmaps receives the pixels, and
								// the texture www returned is destroyed once its size has been
								// read.
								tmpTexture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGBA32, false);
								UnityEngine.Object.Destroy(sourceTexture);
								www.LoadImageIntoTexture(tmpTexture as Texture2D);
							}
							break;
						case NetworkManagerSecured.StatusType.Busy:
							break;
						case NetworkManagerSecured.StatusType.Idle:
						case NetworkManagerSecured.StatusType.Error:
						case NetworkManagerSecured.StatusType.TimeOut:
						default:
							hasFinished = true;
							break;
					}
				}
				yield return null;
			}

			if (isAssetBundle) {
				// Releases the bundle request made above once the wait has ended, whatever the
				// outcome.
				AssetBundleManager.Release(assetBundlePath);
			}
		}

		/// <summary>
		/// Destroys the given objects one frame after being started.
		/// </summary>
		IEnumerator releaseTextureCoroutine(ICollection<UnityEngine.Object> textures) {
			yield return null;
			foreach (UnityEngine.Object texture in textures) {
				UnityEngine.Object.Destroy(texture);
			}
			Debug.Log("!!! Texture Resources were destroyed.");
		}

		/// <summary>
		/// Restarting stops an older load, so only one load runs at a time. The previous tween's
		/// state is cleared first (nothing else clears it, and a manager left Processing refuses
		/// the next bundle).
		/// </summary>
		public override void Load(string json) {
			Clear();

			loadWorker = loadCoroutine(json);
			StartCoroutine(loadWorker);
		}

		/// <summary>
		/// Reads the page's tween parameters: "variable" (the keyed values the tween reads, such as
		/// card_num and callback), "image" (key -> image url, loaded into textures) and
		/// "tweenBehaviourAssetBundlePath" (the tween's bundle, which the base loads and
		/// instantiates). Example: {"variable":{"card_num":"1","callback":"dciapp://..."},
		/// "image":{"card_img_id[0]":"http://.../1_l.png"},"tweenBehaviourAssetBundlePath":"Tween/Gacha/Gacha/Main"}.
		/// </summary>
		protected override IEnumerator loadCoroutine(string json) {
			Dictionary<string, object> parameters = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			// JSON that is missing or not an object, or that has no bundle path, calls onError and
			// stops before any table is created.
			if (parameters == null || !(parameters.ContainsKey("tweenBehaviourAssetBundlePath"))) {
				onError();
				yield break;
			}

			variables = new Dictionary<string, object>();
			textures = new Dictionary<string, UnityEngine.Object>();
			pathAndTexturePairs = new Dictionary<string, UnityEngine.Object>();

			Dictionary<string, object> variable = parameters.ContainsKey("variable") ? parameters["variable"] as Dictionary<string, object> : null;
			if (variable != null) {
				foreach (KeyValuePair<string, object> pair in variable) {
					variables[pair.Key] = pair.Value;
				}
			}

			// One request per distinct url: keys that share an image share its texture.
			Dictionary<string, object> images = parameters.ContainsKey("image") ? parameters["image"] as Dictionary<string, object> : null;
			if (images != null) {
				foreach (KeyValuePair<string, object> pair in images) {
					string url = System.Convert.ToString(pair.Value);
					if (!pathAndTexturePairs.ContainsKey(url)) {
						getTextureWorker = getTextureCoroutine(url);
						// Fetches run one after another, and the loop resumes only when this one
						// completes.
						yield return StartCoroutine(getTextureWorker);
						getTextureWorker = null;
						pathAndTexturePairs[url] = tmpTexture;
					}
					// Example: keys a[0] and a[1] that name one url fetch once and share the same
					// object.
					textures[pair.Key] = pathAndTexturePairs[url];
				}
			}

			// The base loader gets the path lowercased, while path keeps its original case for
			// Clear.
			path = System.Convert.ToString(parameters["tweenBehaviourAssetBundlePath"]);
			yield return StartCoroutine(base.loadCoroutine(path.ToLower()));
			if (state == StateType.Processing) {
				OnTweenObjectWasLoaded();
			}
		}

		/// <summary>
		/// Returns the raw stored value, or null when the key is absent or no table exists.
		/// </summary>
		public object GetObject(string key) {
			object result = null;

			if (variables != null && variables.ContainsKey(key)) {
				result = variables[key];
			}

			return result;
		}

		public void SetObject(string key, object value) {
			if (variables != null) {
				if (variables.ContainsKey(key)) {
					variables[key] = value;
				} else {
					variables.Add(key, value);
				}
			}
		}

		/// <summary>
		/// Example: a stored 12 returns "12"; a missing key returns "", or null when
		/// asEmptyOnFailToLoad is false.
		/// </summary>
		public string GetString(string key, bool asEmptyOnFailToLoad = true) {
			object o = GetObject(key);

			if (o != null) {
				return o.ToString();
			}

			return asEmptyOnFailToLoad ? string.Empty : null;
		}

		public void SetString(string key, string value) {
			SetObject(key, value);
		}

		/// <summary>
		/// Parses the trimmed text; anything that is not a whole number, such as "3.7" or "abc",
		/// gives 0.
		/// </summary>
		public int GetInt(string key) {
			int result = 0;
			object o = GetObject(key);

			if (o != null) {
				int.TryParse(o.ToString().Trim(), out result);
			}

			return result;
		}

		public void SetInt(string key, int value) {
			SetObject(key, value);
		}

		/// <summary>
		/// Parses the trimmed text with float.TryParse under the current culture; a failure gives
		/// 0.
		/// </summary>
		public float GetFloat(string key) {
			float result = 0;
			object o = GetObject(key);
			if (o != null) {
				float.TryParse(o.ToString().Trim(), out result);
			}

			return result;
		}

		public void SetFloat(string key, float value) {
			SetObject(key, value);
		}

		/// <summary>
		/// True if any reading holds: nonzero as a float, nonzero as an int, or text bool.TryParse
		/// accepts as true, in any letter case. Examples: "0.5" is true through the float reading
		/// and "True" through the bool reading; "0", "no" and missing keys are false.
		/// </summary>
		public bool GetBool(string key) {
			bool formatedLikeBoolAsFloat = !(GetFloat(key) == 0);
			bool formatedLikeBoolAsInt = !(GetInt(key) == 0);
			bool formatedLikeBool = false;
			object o = GetObject(key);
			if (o != null) {
				bool.TryParse(o.ToString().Trim(), out formatedLikeBool);
			}

			return formatedLikeBoolAsFloat || formatedLikeBoolAsInt || formatedLikeBool;
		}

		public void SetBool(string key, bool value) {
			SetObject(key, value);
		}

		/// <summary>
		/// AnimationCardData stored under linkage wins and sets type to its class. Otherwise type
		/// is Texture2D and the result is the texture lookup, white by default. The SetTexture
		/// actions branch on this type.
		/// </summary>
		public UnityEngine.Object GetTexture(string linkage, out System.Type type, bool asWhiteTextureOnFailToLoad = true) {
			UnityEngine.Texture2D asTexture2D = GetTexture(linkage, asWhiteTextureOnFailToLoad);

			AnimationCard.AnimationCardData asAnimationCardData = GetAnimationCardData(linkage);
			if (asAnimationCardData != null) {
				type = typeof(AnimationCard.AnimationCardData);
				return asAnimationCardData;
			} else {
				type = typeof(UnityEngine.Texture2D);
				return asTexture2D;
			}
		}

		/// <summary>
		/// Falls back to Texture2D.whiteTexture, or to null when asked, for absent keys, null
		/// entries and entries that are not Texture2D, such as animation card data.
		/// </summary>
		public UnityEngine.Texture2D GetTexture(string linkage, bool asWhiteTextureOnFailToLoad = true) {
			Texture2D texture = asWhiteTextureOnFailToLoad ? Texture2D.whiteTexture : null;
			if (textures != null && textures.ContainsKey(linkage) && textures[linkage] != null && textures[linkage] is Texture2D) {
				texture = textures[linkage] as Texture2D;
			}
			return texture;
		}

		public AnimationCard.AnimationCardData GetAnimationCardData(string linkage) {
			if (textures != null && textures.ContainsKey(linkage) && textures[linkage] != null && textures[linkage] is AnimationCard.AnimationCardData) {
				return textures[linkage] as AnimationCard.AnimationCardData;
			}
			return null;
		}

		public void Clear() {
			// Stopping the outer load does not stop a fetch started by its own StartCoroutine, so
			// both are stopped.
			if (loadWorker != null) {
				StopCoroutine(loadWorker);
			}

			if (getTextureWorker != null) {
				StopCoroutine(getTextureWorker);
			}

			string fileName = AssetBundleManager.GetFilenameByUrl(path);
			string url = AssetBundleManager.GetUrlByFilename(fileName);
			AssetBundle assetBundle = AssetBundleManager.GetAssetBundle(url);
			if (assetBundle != null) {
				assetBundle.Unload(true);
			}

			AssetBundleManager.Release(url);

			if (pathAndTexturePairs != null) {
				var keys = pathAndTexturePairs.Keys;

				foreach (string key in keys) {
					AssetBundleManager.Release(AssetBundleManager.GetUrlByFilename(AssetBundleManager.GetFilenameByUrl(key)));
				}
			}

			if (textures != null) {
				// The values are copied before the dictionary is emptied, and they are destroyed
				// one frame later.
				StartCoroutine(releaseTextureCoroutine(new List<UnityEngine.Object>(textures.Values)));
				textures.Clear();
			}

			path = string.Empty;
			variables = null;
			textures = null;

			tmpTexture = null;

			state = StateType.Idle;

			currentTween = null;
		}

		protected override void Awake() {
			// Instances that the base's isManager rejects remove themselves before the base setup
			// runs.
			if (!isManager) {
				Destroy(this);
				return;
			}

			base.Awake();
		}

		protected override void OnDestroy() {
			if (!isManager) {
				return;
			}

			base.OnDestroy();
		}
	}
}
