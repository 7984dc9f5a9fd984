//========================================================================================================================
/**
* @file		SwfCamera.cs
* @brief	SwfCameraをゲームに応用するためのユーティリティクラス
*/
//========================================================================================================================
#region Using

using MiniJSON;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Scaleform;

#endregion // Using


//========================================================================================================================
public class SwfCamera : Scaleform.SFCamera
{
	#region Types
	/// <summary>
	/// Carries the outcome of loading. GetTexture, GetAssetBundle and PlaySwf raise IsErrorOccured,
	/// Update reads it on the next frame to redirect to Url or report the missing file, and
	/// ClearSwf resets both fields.
	/// </summary>
	protected class SwfCreationError
	{
		internal string Url { get; set; }		// 404エラー発生時に読み込むURL
		internal bool IsErrorOccured { get; set; }		// 必要なアセットファイルを発見できなかった

		internal void Clear()
		{
			Url = null;
			IsErrorOccured = false;
		}
	}

	#endregion // Types

	/// <summary>
	/// Lifecycle of one movie: LoadSwf moves Empty through ParsingData to ParsedData, Update moves
	/// ParsedData to Creating once every asset has arrived, PlaySwf moves Creating to Showing, and
	/// ClearSwf returns to Empty.
	/// </summary>
	public enum StateType
	{
		Empty,
		ParsingData,
		ParsedData,
		Creating,
		Showing
	}
	
	#region Constants

	protected const FilterMode FILTER_MODE = FilterMode.Point;			// テクスチャの補完方法
	protected const float TEXTURE_EDGE_UV_EPSILON = 0.005f;					// テクスチャ端のUV余白
	protected const float TEXTURE_REPLACING_TRIAL_DURATION = 0.07f;			// テクスチャ割り当ての試行間隔(秒)
	
	#endregion // Constants


	#region Variables

	protected SwfMovie movie;
	protected string MoviePath;
	protected bool? IsAssetBundleReady;		// nullならアセットバンドル不使用、trueならアセットバンドルが使用できる状態になっている、falseならアセットバンドルを使用していてまだ使用できない。
	protected Dictionary<string, object> MovieParams;
	protected Dictionary<string, Texture2D> MovieTextures;
	/// <summary>
	/// Number of entries in the image object of the JSON parameters; Update compares it with
	/// MovieTextures.Count to know that every texture coroutine has stored its result.
	/// </summary>
	protected int TexturesNum;

	protected string JsonParam;
	protected bool RenderTextureMode;
	protected RenderTexture RenderTexture;
	protected Color32 BackgroundColor;

	protected StateType State;
	protected SwfCreationError CreationError;

	protected string LatestLanguage;

	#endregion // Variables

	#region Initialize and Start

	/// <summary>
	/// The dictionaries and the error holder are created before ClearSwf runs, because ClearSwf
	/// calls Clear on them and would fail on null.
	/// </summary>
	public void Awake()
	{
		MovieParams = new Dictionary<string, object>();
		MovieTextures = new Dictionary<string, Texture2D>();
		CreationError = new SwfCreationError();
		LatestLanguage = String.Empty;

		ClearSwf();

		base.Awake();
	}
	
	/// <summary>
	/// Fills the Scaleform init parameters, then returns the base Start enumerator so Unity runs it
	/// as this component's Start coroutine.
	/// </summary>
	public IEnumerator Start()
	{
		SetScaleformSettings();

        useGUILayout = false;

		return base.Start( );
	}

	#endregion // Initialize and Start

	public void Update()
	{
		// Errors raised by the coroutines are handled here once: pending requests are dropped, and
		// ClearSwf resets CreationError so this branch does not run again. When JSON parameters
		// carried sf_error_url, that page is opened; otherwise the movie path is reported as
		// IOFileNotFound.
		if( CreationError.IsErrorOccured )
		{
			NetworkManager.ResetAllRequest();
			AssetBundleManager.ResetAllRequest();
			
			if (string.IsNullOrEmpty(JsonParam) == false)
			{
				if( string.IsNullOrEmpty(CreationError.Url) == false )
				{
					BaseSystem.LoadUrl(CreationError.Url);
					ClearSwf();
				}
				else
				{
					BaseSystem.OnError(BaseSystem.ErrorType.IOFileNotFound, MoviePath);
					ClearSwf();
				}
			}
			else
			{
				// swf本体がなくて404になったからUrl引数がないのに、LoadUrlする訳にいかないよね！
				BaseSystem.OnError(BaseSystem.ErrorType.IOFileNotFound, MoviePath);
				ClearSwf();
			}
		}

		if( SFCamera.SFMgr != null && SFCamera.SFMgr.IsSFInitialized() )
		{
			// True when no asset bundle is used (null) or when the bundle has finished loading
			// (true); false only while GetAssetBundle is still waiting.
			bool isAssetBundleSkipAndReady = IsAssetBundleReady == null || (IsAssetBundleReady != null && IsAssetBundleReady == true);	// Swf内で使っているアセットが全部完了していて、movieがまだ作成されていなければ作る。
			// The movie is built once, after parsing and after every texture has arrived. With
			// three images TexturesNum is 3, and creation waits until MovieTextures holds three
			// entries; with no images 0 equals 0, so creation starts on the first frame with an
			// initialized manager.
			bool isCreateSwf = movie == null && TexturesNum == MovieTextures.Count && isAssetBundleSkipAndReady && State == StateType.ParsedData;
			if (isCreateSwf)
			{
				// Creating is set first so that this block does not run again on the next frame,
				// and because PlaySwf only proceeds in this state.
				State = StateType.Creating;
				// Any language code containing ja selects Japanese and anything else selects
				// Default; ApplyLanguage is called only when the choice differs from the last one
				// applied.
				string lang = SystemData.GetLanguage().Contains("ja") ? "Japanese" : "Default";
				if( lang != LatestLanguage )
				{
					SFCamera.SFMgr.ApplyLanguage( lang );
					LatestLanguage = lang;
				}

				// When BaseSystem is available with Swf content, the movie is not started here.
				// BaseSystem.EndProcessing is called instead, and the state stays Creating, which
				// is the only state in which PlaySwf proceeds.
				if(BaseSystem.IsAvailable && BaseSystem.Content == BaseSystem.ContentType.Swf)
				{
					BaseSystem.EndProcessing();
				}
				else
				{
				    PlaySwf();
				}
			}
		}

		base.Update();
	}
	void OnDestroy()
	{
		ClearSwf();
		
		base.OnDestroy();
	}

	public RenderTexture LoadSwf(string moviePath, Color32 backgroundColor, string jsonParam = null, bool renderTextureMode = false, RenderTexture renderTexture = null)
	{
		// A second call while a load is being parsed or is waiting to be created is ignored, and
		// the caller's render texture is handed back unchanged.
		if (State == StateType.ParsingData || State == StateType.ParsedData)
			return renderTexture;

		ClearSwf();
		State = StateType.ParsingData;

		MoviePath = moviePath;
		BackgroundColor = backgroundColor;
		JsonParam = jsonParam;
		RenderTextureMode = renderTextureMode;
		RenderTexture = renderTexture;

		// In render texture mode, a 1024 by 1024 texture is made when none was passed, and Create
		// allocates it before use.
		if (RenderTextureMode)
		{
			if (RenderTexture == null)
			{
				CreateRenderTexture();
			}
			RenderTexture.Create();
		}

		IDictionary paramJson = null;

		if( string.IsNullOrEmpty( JsonParam ) == false )
		{
			paramJson = Json.Deserialize( JsonParam ) as IDictionary;

			if( paramJson != null )
			{
				// sf_error_url is kept so that Update can open it if the load later fails.
				if (paramJson.Contains ("sf_error_url") && paramJson ["sf_error_url"] is string)
				{
					CreationError.Url = ((string)paramJson ["sf_error_url"]);
				}
				if (paramJson.Contains("variable") && paramJson["variable"] is IDictionary)
				{
					var dictVariable = (IDictionary)paramJson ["variable"];
					foreach (string key in dictVariable.Keys)
					{
						if (key == "txt_skip" || key == "txt_next")
							continue;	// スキップボタン、次へボタンのラベルは言語ごとに切替えるので、不要です！
						var v = dictVariable [key];
						MovieParams.Add (key, v);
					}
				}
				// Each image key is fetched by its own GetTexture coroutine, started by name so
				// that the string StopCoroutine calls in ClearSwf can stop it.
				if (paramJson.Contains("image") && paramJson["image"] is IDictionary)
				{
					var dictVariable = (IDictionary)paramJson ["image"];
					TexturesNum = dictVariable.Count;
					foreach (string key in dictVariable.Keys)
					{
						var url = Convert.ToString (dictVariable [key]);
						StartCoroutine ("GetTexture", new KeyValuePair<string, string> (key, url));
					}
				}
				// rootPath is split on cache and on both base server swf/ prefixes, and the first
				// remaining piece names the movie. For a rootPath made of a base server followed
				// by swf/event01/, the only piece is event01/, so MoviePath becomes
				// Swf/event01/Unity.swf.
				if (paramJson.Contains("rootPath") && paramJson["rootPath"] is string)
				{
					var rootPath = ((string)paramJson ["rootPath"]);
					var splitString = new string[]{
						"cache",
						NetworkManager.GetBaseServer (false) + "swf/",
						NetworkManager.GetBaseServer (true) + "swf/"
					};
					var split = rootPath.Split (splitString, StringSplitOptions.RemoveEmptyEntries);
					if (split != null && split.Length >= 1)
					{
						MoviePath = "Swf/" + split [0] + "Unity.swf";
					}
					var filename = AssetBundleManager.GetFilenameByPath (MoviePath);
					// If the movie file comes in an asset bundle, IsAssetBundleReady becomes
					// false, and Update waits until GetAssetBundle sets it to true.
					if (AssetBundleManager.IsAssetBundle (filename))
					{
						IsAssetBundleReady = false;
						StartCoroutine ("GetAssetBundle", filename);
					}
				}
			}
		}

		// ParsedData is set while textures and the bundle may still be loading; Update holds
		// creation back until they are done.
		State = StateType.ParsedData;

		// Returns the stored texture: the newly created one when render texture mode was requested
		// without a texture, otherwise the value that was passed in.
		return RenderTexture;
	}

	public void PlaySwf()
	{
		if (State != StateType.Creating)
			return;

		// An empty MoviePath leaves movie null, which raises the error flag below so that Update
		// handles the failure on the next frame.
		if (string.IsNullOrEmpty (MoviePath) == false)
		{
			if (RenderTextureMode == false)
			{				
				movie = SwfUtil.CreateSwf<SwfMovie>( MoviePath, true, BackgroundColor, null, ScaleModeType.NoScaleWithSizeFix );
			}
			else
			{
				movie = SwfUtil.CreateSwf<SwfMovie>(MoviePath, true, BackgroundColor, RenderTexture, ScaleModeType.NoScaleWithSizeFix);
				// The viewport matches the render texture size, which is 1024 by 1024 when
				// CreateRenderTexture made it.
				movie.SetViewport(0, 0, RenderTexture.width, RenderTexture.height);
			}
		}

		if (movie != null)
		{
			// JSON variables are pushed into the new movie, and each downloaded texture is handed
			// to a retrying coroutine because the movie may not yet accept replacements.
			foreach(var key in MovieParams.Keys)
				movie.SetVariable(key, MovieParams[key]);
			foreach(var key in MovieTextures.Keys)
				StartCoroutine("ReplaceTextureTenaciously", new KeyValuePair<string, Texture2D>(key, MovieTextures[key]));

			State = StateType.Showing;
		}
		else
		{
			CreationError.IsErrorOccured = true;
		}
	}

	public SwfMovie GetSwf()
	{
		return movie;
	}

	/// <summary>
	/// Returns the camera to Empty: destroys the movie and every downloaded texture, forgets all
	/// parameters, resets error and asset bundle state, and stops the loading coroutines by the
	/// names they were started with. Awake, OnDestroy, Update's error handling and every new
	/// LoadSwf go through here.
	/// </summary>
	public void ClearSwf()
	{
		DebugEx.Log("SwfCamera : ClearSwf()");
		if (movie != null)
			movie.Destroy();
		movie = null;
		MoviePath = null;

		MovieParams.Clear();
		// Textures in MovieTextures are destroyed here, including ones also registered with
		// SwfAssetBundleManager, before the dictionary and that manager are cleared.
		foreach ( var pair in MovieTextures )
		{
			if ( pair.Value != null )
			{
				Destroy( pair.Value );
			}
		}
		MovieTextures.Clear();
		TexturesNum = 0;
		SwfAssetBundleManager.Clear();

		RenderTextureMode = false;
		RenderTexture = null;
		JsonParam = null;
		BackgroundColor = new Color32(0, 0, 0, 0);

		CreationError.Clear();
		IsAssetBundleReady = null;

		StopCoroutine("ReplaceTextureTenaciously");
		StopCoroutine("GetAssetBundle");
		StopCoroutine("GetTexture");

		AssetBundleManager.ResetAllRequest();

		State = StateType.Empty;
	}

	#region Utilities

	protected void CreateRenderTexture(int width = 1024, int height = 1024, int depth = 24, int antiAliasing = 8,
		TextureWrapMode wrapMode = TextureWrapMode.Clamp, FilterMode filterMode = FilterMode.Bilinear, int anisoLevel = 0)
	{
		// The defaults give a 1024 by 1024 texture with a 24 bit depth buffer and 8x antialiasing,
		// clamped and bilinear; the caller still has to call Create.
		RenderTexture = new RenderTexture(width, height, depth);
		RenderTexture.antiAliasing = antiAliasing;
		RenderTexture.filterMode = filterMode;
		RenderTexture.wrapMode = wrapMode;
		RenderTexture.anisoLevel = anisoLevel;
	}

    /// <summary>
    /// Waits each frame until the movie exists and has a value, then calls ReplaceTexture every
    /// TEXTURE_REPLACING_TRIAL_DURATION seconds until it returns true or ClearSwf stops the
    /// coroutine. The parameter is an object because the coroutine is started by name with a single
    /// argument.
    /// </summary>
    protected IEnumerator ReplaceTextureTenaciously(object linkageAndTexturePair)
	{
		if (SFCamera.SFMgr == null)
			yield break;

		KeyValuePair<string, Texture2D> kvp = (KeyValuePair<string, Texture2D>)linkageAndTexturePair;

		while(movie == null || movie.GetValue() == null)
		{
			DebugEx.Log("!!! LOG FOR SCALEFORM !!!! ---> 初期化が出来ていない(画像を置き換え) !!!");
			yield return 0;
		}

		while(!SFCamera.SFMgr.ReplaceTexture(movie.GetID(), kvp.Key, kvp.Value))
		{
			DebugEx.Log("!!! LOG FOR SCALEFORM !!!! ---> テクスチャ割り当て失敗 key:" + kvp.Key + ", value:" + kvp.Value);
			yield return new WaitForSeconds(TEXTURE_REPLACING_TRIAL_DURATION);
		}
		
		yield break;
	}

	/// <summary>
	/// Starts the bundle request and polls its status each frame. Finished marks the bundle ready
	/// for Update; any other status after Access resets the request and raises the creation error.
	/// </summary>
	protected IEnumerator GetAssetBundle(object filenameObject)
	{
		string filename = filenameObject as string;
		string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);
		StartCoroutine(AssetBundleManager.Request(url));
		while (AssetBundleManager.CheckWwwAccessMode(filename) == AssetBundleConst.Status.Access)
		{
			yield return null;
		}
		if (AssetBundleManager.CheckWwwAccessMode(filename) == AssetBundleConst.Status.Finished)
		{
			DebugEx.Log("GetAssetBundle finished. " + filename);
			IsAssetBundleReady = true;
		}
		else
		{
			AssetBundleManager.ResetRequest(url);
			CreationError.IsErrorOccured = true;
			yield break;
		}
	}
	
	protected IEnumerator GetTexture(object linkageAndUrlPairObject)
	{
		KeyValuePair<string, string> kvp = (KeyValuePair<string, string>)linkageAndUrlPairObject;
		string linkage = kvp.Key;
		string url = kvp.Value;

		// A linkage that is already in MovieTextures is treated as a failed load.
		if(MovieTextures.ContainsKey(linkage) == true)
		{
			CreationError.IsErrorOccured = true;
			yield break;
		}
		DebugEx.Log("SwfCamera.GetTexture name:" + linkage + ", url:" + url);

		var filename = AssetBundleManager.GetFilenameByPath (url);
		var isAssetBundle = AssetBundleManager.IsAssetBundle (filename);
		// Asset bundle textures are requested once per path: SetLoading marks the path, so another
		// GetTexture for the same path only waits for the shared result.
		if (isAssetBundle)
		{
			url = AssetBundleManager.GetPathByFilename (filename);
			if (SwfAssetBundleManager.IsLoadingTexture(url) == false)
			{
				DebugEx.Log("AssetBundleManager.Request " + url);
				SwfAssetBundleManager.SetLoading(url);
				StartCoroutine(AssetBundleManager.Request(AssetBundleManager.BaseUrl + url));
			}
		}
		else
		{
			NetworkManager.RequestHttp( linkage, url );
		}

		// The loop ends once the texture is stored under its linkage. After an error it keeps
		// polling until Update's ClearSwf stops it by name on the next frame.
		while (MovieTextures != null && MovieTextures.ContainsKey(linkage) == false)
		{
			if (isAssetBundle)
			{
				// A texture that another coroutine has already built for this path is reused
				// rather than downloaded again.
				if (SwfAssetBundleManager.IsTextureExist (url))
				{
					DebugEx.Log("SwfAssetBundleManager.IsTextureExist " + url);
					MovieTextures.Add(linkage, SwfAssetBundleManager.GetTexture (url));
				}
				else
				{
					AssetBundleConst.Status status = AssetBundleManager.CheckWwwAccessMode (url);
					switch (status)
					{
					case AssetBundleConst.Status.Finished:
					{
						DebugEx.Log("AssetBundleConst.Status.Finished " + url);
						AssetBundle ab = AssetBundleManager.GetAssetBundle (url);
						// A finished request without a bundle falls through to TimeOut and then
						// NoAccess: the cached file is deleted, the request is reset and the error
						// is raised.
						if (ab == null)
						{
							AssetBundleManager.ResetRequest (url);
							goto case AssetBundleConst.Status.TimeOut;
						}
						else
						{
							var tmpTexture = ab.mainAsset as Texture2D;
							// The texture is flipped into a new texture and shared through
							// SwfAssetBundleManager. The bundle is unloaded with false so the
							// loaded texture objects stay alive.
							var assignedTexture = CreateFixedTexture (tmpTexture, linkage.Contains ("bg") ? 512 : (int?)null);
							DebugEx.Log("CreateFixedTexture finished " + url);
							SwfAssetBundleManager.SetTexture (url, assignedTexture);
							MovieTextures.Add (linkage, assignedTexture);
							ab.Unload (false);

							AssetBundleManager.ResetRequest (url);
						}
						break;
					}
					case AssetBundleConst.Status.Access:
						DebugEx.Log("AssetBundle Downloading.... " + url);
						break;
					case AssetBundleConst.Status.TimeOut:
						StartCoroutine (AssetBundleManager.DeleteCache (AssetBundleManager.BaseUrl + url));
						goto case AssetBundleConst.Status.NoAccess;
					case AssetBundleConst.Status.NoAccess:
					case AssetBundleConst.Status.Error:
						AssetBundleManager.ResetRequest (url);
						DebugEx.LogWarning ("SwfCamera.GetTexture : Failed to get texture for SWFCamera using AssetBundleManager. url:" + url + ", status:" + status);
						DebugEx.LogWarning("Failed to get texture for SWFCamera. url:" + url + ", status:" + status);
						CreationError.IsErrorOccured = true;
						break;
					}
				}
			}
			else
			{
				NetworkConst.Status status = NetworkManager.CheckWwwAccessMode(linkage);
				switch( status )
				{
				case NetworkConst.Status.Finished:
				{
					WWW www = NetworkManager.GetWwwData( linkage );
					if( www == null )
					{
						goto case NetworkConst.Status.Error;
					}
					
					// The WWW texture is used only for its size. The image is loaded into an
					// ARGB32 copy and flipped by CreateFixedTexture, and both intermediate
					// textures are destroyed, so only the flipped one is kept.
					Texture2D wwwTexture = www.texture;
					Texture2D tmpTexture = new Texture2D( wwwTexture.width, wwwTexture.height, TextureFormat.ARGB32, false );
					Destroy( wwwTexture );
					www.LoadImageIntoTexture( tmpTexture );
					
					Texture2D assignedTexture = CreateFixedTexture (tmpTexture, linkage.Contains ("bg") ? 512 : (int?)null);
					Destroy( tmpTexture );
					MovieTextures.Add(linkage, assignedTexture);

					NetworkManager.ResetRequest( linkage );
					break;
				}
				case NetworkConst.Status.Access:
					DebugEx.Log("File Downloading.... " + url);
					break;
				case NetworkConst.Status.NoAccess:
				case NetworkConst.Status.TimeOut:
				case NetworkConst.Status.Error:
					NetworkManager.ResetRequest( linkage );
					DebugEx.LogWarning("SwfCamera.GetTexture : Failed to get texture for SWFCamera using NetworkManager. url:" + url + ", status:" + status);
					CreationError.IsErrorOccured = true;
					break;
				}
			}
			yield return 0;
		}
		yield break;
	}

	// テクスチャのアップロードに不具合が出る事への暫定対応
	protected Texture2D CreateFixedTexture(Texture2D tmpTexture, int? size = null)
	{
		// Copies the image upside down into a new texture of the same size and format: row y of
		// the result takes row height - y - 1 of the source, so with height 4 row 0 gets row 3 and
		// row 3 gets row 0. Apply then uploads the pixels.
		int width = tmpTexture.width;
		int height = tmpTexture.height;
		Texture2D assignedTexture = new Texture2D(width, height, tmpTexture.format, false);
		
		for(int y = 0; y < height; ++y)
		{
            for(int x = 0; x < width; ++x)
			{
				assignedTexture.SetPixel(x, y, tmpTexture.GetPixel(x, height - y - 1));
			}
		}
		assignedTexture.Apply();
		return assignedTexture;
	}


	/// <summary>
	/// Sets the Scaleform init parameters: ActionScript 2, no sound, video or IME, rendering at
	/// both render and update time, one 1024 by 1024 font cache texture, 512 by 512 font packing,
	/// muted audio, and geometry tolerances.
	/// </summary>
	protected void SetScaleformSettings()
	{
        SF_SetKey("YOUR_SCALEFORM_LICENSE_KEY");
        SF_SetTextureCount(500);

        WhenToRender = RenderTime.RenderAndUpdateTime;

        InitParams.TheASVersion = SFInitParams.ASVersion.AS2;
        InitParams.InitSound = false;
		InitParams.InitVideo = false;
		InitParams.UseDynamicShaderCompilation = true;
		InitParams.IsEnableDynamicCache = false;
		InitParams.TheVideoSoundSystem = SFInitParams.VideoSoundSystem.None;
		InitParams.IsInitIME = false;
		InitParams.AmpProfiling = SFInitParams.EnableAmpProfiling.Enable;		
		InitParams.ProgLoading = SFInitParams.EnableProgressiveLoading.Enable;

		// =====RenderTexture設定の予備です!フォントの精細になど=====
		// RenderTexhtureを用いる場合は、必要になるかも

		InitParams.TheFontCacheConfig.TextureHeight = 1024;
        InitParams.TheFontCacheConfig.TextureWidth = 1024;
        InitParams.TheFontCacheConfig.MaxNumTextures = 1;
        InitParams.TheFontCacheConfig.MaxSlotHeight = 48;
        InitParams.SetFontCacheParams = true;
        
		InitParams.TheFontPackParams.NominalSize = 32; // note, this is overridden by FontConfig
        InitParams.TheFontPackParams.PadPixels = 2;
        InitParams.TheFontPackParams.TextureWidth = 512;
        InitParams.TheFontPackParams.TextureHeight = 512;
        InitParams.SetFontPackParams = true;

        InitParams.GlyphCountLimit = 1000;


		InitParams.SoundVolume = 0;
        InitParams.IsMute = true;

		InitParams.TheToleranceParams.Epsilon = 0.00001f;
		InitParams.TheToleranceParams.CurveTolerance = 1.000f;
		InitParams.TheToleranceParams.CollinearityTolerance = 1.0f;
		InitParams.TheToleranceParams.IntersectionEpsilon = 0.001f;
		InitParams.TheToleranceParams.FillLowerScale = 0.707f;
		InitParams.TheToleranceParams.FillUpperScale = 1.414f;
		InitParams.TheToleranceParams.FillAliasedLowerScale = 0.5f;
		InitParams.TheToleranceParams.FillAliasedUpperScale = 2.0f;
		// These second assignments replace the 0.707 and 1.414 set above, so 0.35 and 2.8 are the
		// values in effect.
		InitParams.TheToleranceParams.FillLowerScale = 0.35f;
		InitParams.TheToleranceParams.FillUpperScale = 2.8f;
		InitParams.TheToleranceParams.StrokeLowerScale = 0.99f;
		InitParams.TheToleranceParams.StrokeUpperScale = 1.01f;
		InitParams.TheToleranceParams.HintedStrokeLowerScale = 0.999f;
		InitParams.TheToleranceParams.HintedStrokeUpperScale = 1.001f;
		InitParams.TheToleranceParams.Scale9LowerScale = 0.995f;
		InitParams.TheToleranceParams.Scale9UpperScale = 1.005f;
		InitParams.TheToleranceParams.EdgeAAScale = 0.95f;
		InitParams.TheToleranceParams.MorphTolerance = 0.0f;
		InitParams.TheToleranceParams.MinDet3D = 0.001f;
		InitParams.TheToleranceParams.MinScale3D = 0.05f;
		InitParams.UseSystemFontProvider = true;
	}

	#endregion // Utilities
}
