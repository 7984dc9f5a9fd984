/*
 * Loads a Scaleform SWF movie from a JSON description, fetches its images and an optional asset
 * bundle in coroutines, and creates the movie once everything has arrived. LoadSwf parses the JSON
 * into variables, image downloads and a movie path, moving State from Empty to ParsedData. Update
 * then polls each frame until the texture count, bundle readiness and state allow creation, and
 * PlaySwf builds the movie, pushes the variables and starts texture replacement. Any coroutine can
 * raise the shared CreationError flag. Update answers it by loading a fallback URL or reporting
 * the missing file, then calls ClearSwf, which frees every resource and returns State to Empty.
 */
namespace JALVABEX.App
{
    using JALVABEX.AssetBundle;
    using JALVABEX.Core;
    using MiniJSON;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class SwfCamera : Scaleform.SFCamera
    {
        /// <summary>
        /// Lifecycle of one load: LoadSwf goes from Empty to ParsingData to ParsedData within a
        /// single call, Update moves ParsedData to Creating, PlaySwf moves Creating to Showing, and
        /// ClearSwf returns any state to Empty.
        /// </summary>
        public enum StateType
        {
            Empty,
            ParsingData,
            ParsedData,
            Creating,
            Showing,
        }

        /// <summary>
        /// Failure record written by the download coroutines and PlaySwf and read by Update; Url
        /// comes from the JSON sf_error_url entry and is the page loaded when a failure occurs.
        /// </summary>
        protected class SwfCreationError
        {
            internal string Url { get; set; }
            internal bool IsErrorOccured { get; set; }

            internal void Clear()
            {
                this.Url = null;
                this.IsErrorOccured = false;
            }
        }

        protected const FilterMode FILTER_MODE = FilterMode.Point;
        protected const float TEXTURE_EDGE_UV_EPSILON = 0.005f;
        /// <summary>
        /// Seconds to wait between attempts in ReplaceTextureTenaciously when the manager refuses a
        /// texture replacement.
        /// </summary>
        protected const float TEXTURE_REPLACING_TRIAL_DURATION = 0.070f;
        protected SwfMovie movie;
        protected string MoviePath;
        /// <summary>
        /// Three states: null means no asset bundle was asked for, false means GetAssetBundle is
        /// still loading it, and true means it has finished. Update treats null and true alike as
        /// ready.
        /// </summary>
        protected bool? IsAssetBundleReady;
        protected Dictionary<string, object> MovieParams;
        /// <summary>
        /// Downloaded images keyed by linkage name; PlaySwf hands each one to the movie and
        /// ClearSwf destroys them.
        /// </summary>
        protected Dictionary<string, Texture2D> MovieTextures;
        /// <summary>
        /// Number of images the JSON declared. Creation waits until MovieTextures.Count reaches it,
        /// so with three images declared and two arrived, Update keeps waiting.
        /// </summary>
        protected int TexturesNum;
        /// <summary>
        /// Set only when LoadSwf received JSON; Update uses it to choose between the fallback URL
        /// and the file-not-found report.
        /// </summary>
        protected string JsonParam;
        protected bool RenderTextureMode;
        protected RenderTexture RenderTexture;
        protected Color32 BackgroundColor;
        protected StateType State;
        protected SwfCreationError CreationError;
        /// <summary>
        /// Language last applied to the manager. It starts empty, so the first creation always
        /// applies one.
        /// </summary>
        protected string LatestLanguage;

        public SwfCamera()
        {
        }

        /// <summary>
        /// When true, Update calls GL.InvalidateState every frame so Unity discards its cached
        /// render state; Awake turns it on.
        /// </summary>
        public bool InvalidateCache
        {
            get;
            set;
        }

        /// <summary>
        /// The collections and error record must exist before ClearSwf runs, because it clears
        /// MovieParams and MovieTextures and calls CreationError.Clear, which would throw on null
        /// fields.
        /// </summary>
        public void Awake()
        {
            this.MovieParams = new Dictionary<string, object>();
            this.MovieTextures = new Dictionary<string, Texture2D>();
            this.CreationError = new SwfCreationError();
            this.LatestLanguage = string.Empty;
            this.InvalidateCache = true;
            this.ClearSwf();

            base.Awake();
        }

        /// <summary>
        /// Applies the Scaleform settings before handing back the base start routine, so InitParams
        /// are filled before that routine runs.
        /// </summary>
        public IEnumerator Start()
        {
            this.SetScaleformSettings();

            return base.Start();
        }

        public void Update()
        {
            if (this.InvalidateCache)
            {
                GL.InvalidateState();
            }
            // The flag stays set until ClearSwf runs, which every branch below calls once the
            // error has been handled.
            if (this.CreationError.IsErrorOccured)
            {
                // Pending network and bundle requests are dropped before recovering, because other
                // image downloads of the failed load may still be in flight.
                NetworkManager.ResetAllRequest();
                AssetBundleManager.ResetAllRequest();
                if (!string.IsNullOrEmpty(this.JsonParam))
                {
                    // With JSON but no sf_error_url, nothing is loaded, but the state is still
                    // cleared.
                    if( !string.IsNullOrEmpty(this.CreationError.Url) )
                    {
                        Controller.LoadUrl(this.CreationError.Url, null, true);
                    }
                    this.ClearSwf();
                }
                else
                {
                    // Without JSON there is no fallback URL, so the movie path is reported as
                    // missing. This must run before ClearSwf, which sets MoviePath to null.
                    Controller.OnError(Controller.ErrorType.IOFileNotFound, this.MoviePath);
                    this.ClearSwf();
                }
            }

            if (Scaleform.SFCamera.SFMgr != null && Scaleform.SFCamera.SFMgr.IsSFInitialized())
            {
                bool isAssetBundleReady = !this.IsAssetBundleReady.HasValue || (this.IsAssetBundleReady.HasValue && this.IsAssetBundleReady.Value);
                // Creation needs four things: no movie exists yet, every declared image has
                // arrived, any requested bundle has loaded, and LoadSwf has finished parsing.
                // Setting State to Creating right away makes later frames fail this test, so
                // creation starts once per load.
                bool judgeToCreateMovie = (this.movie == null && this.TexturesNum == this.MovieTextures.Count && isAssetBundleReady && this.State == StateType.ParsedData);
                if (judgeToCreateMovie)
                {
                    this.State = StateType.Creating;

                    // Any language string containing "ja" selects Japanese and anything else
                    // Default. The manager is told only when the choice differs from the last one
                    // applied, so two loads under the same setting apply it once.
                    var language = SystemData.GetLanguage().Contains("ja") ? "Japanese" : "Default";
                    
                    if (language != this.LatestLanguage)
                    {
                        Scaleform.SFCamera.SFMgr.ApplyLanguage(language);
                        this.LatestLanguage = language;
                    }

                    // SWF puts up before video end.
                    if (Controller.IsAvailable && Controller.Content == Controller.ContentType.Swf)
                    {
                        // PlaySwf is not called in this branch. State stays Creating, which is the
                        // state PlaySwf requires, so a later PlaySwf call can still create the
                        // movie.
                        Controller.EndProcessing();
                    }
                    else
                    {
                        this.PlaySwf();
                    }
                }
            }

            base.Update();
        }

        private void OnDestroy()
        {
            // Releases the movie, textures and named coroutines before the base teardown.
            ClearSwf();

            base.OnDestroy();
        }

        public RenderTexture LoadSwf(string moviePath, Color32 backgroundColor, string jsonParam = null, bool renderTextureMode = false, RenderTexture renderTexture = null)
        {
            // A load that is parsing or parsed but not yet created is kept as it is. The new
            // arguments are ignored, and the render texture passed in is returned, not the stored
            // one.
            if (this.State == StateType.ParsingData || this.State == StateType.ParsedData)
            {
                return renderTexture;
            }

            // Discards any earlier movie, including one being shown, before the new parameters are
            // stored.
            this.ClearSwf();

            this.State = StateType.ParsingData;

            this.MoviePath = moviePath;
            this.BackgroundColor = backgroundColor;
            this.JsonParam = jsonParam;
            this.RenderTextureMode = renderTextureMode;

            this.RenderTexture = renderTexture;

            // In render-texture mode a missing target is replaced by one built with
            // CreateRenderTexture's defaults (1024 by 1024), and Create allocates the hardware
            // texture before anything draws into it.
            if (this.RenderTextureMode)
            {
                if (this.RenderTexture == null)
                {
                    this.CreateRenderTexture();
                }
                this.RenderTexture.Create();

            }

            IDictionary data = null;

            // Without JSON, or with JSON that does not parse to a dictionary, no variables, images
            // or bundle are set up. TexturesNum then stays 0, and the movie at moviePath can be
            // created on the next eligible Update.
            if (!string.IsNullOrEmpty(this.JsonParam))
            {
                data = Json.Deserialize(this.JsonParam) as IDictionary;

                if (data != null)
                {
                    // Stored after ClearSwf has reset the record, so the URL applies to this load
                    // only.
                    if (data.Contains("sf_error_url") && data["sf_error_url"] is string)
                    {
                        CreationError.Url = (string)data["sf_error_url"];
                    }

                    if (data.Contains("variable") && (data["variable"] is IDictionary))
                    {
                        IDictionary variables = (IDictionary)data["variable"];
                        // Keys txt_skip and txt_next are left out; every other entry becomes a
                        // _root variable when PlaySwf runs.
                        foreach (string key in variables.Keys)
                        {
                            if (key == "txt_skip" || key == "txt_next")
                            {
                                continue;
                            }
                            object value = variables[key];
							MovieParams.Add(key, value);
                        }
                    }

                    if (data.Contains("image") && (data["image"] is IDictionary))
                    {
                        IDictionary images = (IDictionary)data["image"];
                        // Each image gets its own GetTexture coroutine. They are started by name
                        // so that ClearSwf can stop them all with StopCoroutine on the same name.
                        TexturesNum = images.Count;
                        foreach (string imageKey in images.Keys)
                        {
                            string imageUrl = System.Convert.ToString(images[imageKey]);
                            StartCoroutine("GetTexture", new KeyValuePair<string, string>(imageKey, imageUrl));
                        }
                    }

                    // Evaluates in SWF.
                    if (data.Contains("rootPath") && (data["rootPath"] is string))
                    {
                        string imageMainUrl = (string)data["rootPath"];
                        // The root path is split on the cache marker and on both base server
                        // prefixes, and the first remaining piece names the movie. For example, a
                        // base prefix plus "swf/" followed by "menu/top" gives
                        // "Swf/menu/topUnity.swf". If nothing remains, the moviePath argument is
                        // kept.
                        string[] hosts = new string[] { "cache", 
                                                        NetworkManager.GetBaseServer(false) + "swf/",
                                                        NetworkManager.GetBaseServer(true) + "swf/" };
                        string[] filenames = imageMainUrl.Split(hosts, StringSplitOptions.RemoveEmptyEntries);
                        if (filenames != null && filenames.Length >= 1)
                        {
                            this.MoviePath = "Swf/" + filenames[0] + "Unity.swf";
                        }

                        // The bundle is fetched only when the resulting path maps to an asset
                        // bundle. IsAssetBundleReady becomes false, so Update waits until
                        // GetAssetBundle sets it true.
                        string assetBundlefilename = AssetBundleManager.GetFilenameByPath(this.MoviePath);
                        if (AssetBundleManager.IsAssetBundle(assetBundlefilename))
                        {
                            this.IsAssetBundleReady = false;

                            StartCoroutine("GetAssetBundle", assetBundlefilename);
                        }
                    }
                }
            }

            // Coroutines started above keep running after this point. ParsedData only means
            // parsing is done; Update still waits for their results.
            this.State = StateType.ParsedData;

            return this.RenderTexture;
        }

        public void PlaySwf()
        {
            // Update sets Creating just before calling this, so a call in any other state, such as
            // a repeat after the movie is shown, does nothing.
            if (this.State != StateType.Creating)
            {
                return;
            }

            if (!string.IsNullOrEmpty(this.MoviePath))
            {
                // Outside render-texture mode the movie is created without a target. Otherwise it
                // renders into RenderTexture, with its viewport covering the whole texture, for
                // example 0,0 to 1024,1024 with the defaults.
                if (!this.RenderTextureMode)
                {
                    this.movie = SwfUtil.CreateSwf<SwfMovie>(this.MoviePath, true, this.BackgroundColor);
                }
                else
                {
                    this.movie = SwfUtil.CreateSwf<SwfMovie>(this.MoviePath, true, this.BackgroundColor, this.RenderTexture);
                    this.movie.SetViewport(0, 0, this.RenderTexture.width, this.RenderTexture.height);
                }
            }

            // A null movie, whether from an empty path or a failed create, raises the error flag
            // and leaves State at Creating; Update recovers on its next frame.
            if (this.movie != null)
            {
                // Variables are set before textures. Texture replacement runs as coroutines
                // because it must wait for the movie to register its root value.
                foreach(string str in this.MovieParams.Keys)
                {
                    this.movie.SetVariable(str, this.MovieParams[str]);
				}

                foreach(string linkage in this.MovieTextures.Keys)
                {
                    StartCoroutine( "ReplaceTextureTenaciously", new KeyValuePair<string, Texture2D>( linkage, this.MovieTextures[linkage] ) );
                }

                this.State = StateType.Showing;
            }
            else
            {
                this.CreationError.IsErrorOccured = true;
            }
        }

        public SwfMovie GetSwf()
        {
            return this.movie;
        }

        public void ClearSwf()
        {
            if (this.movie != null)
            {
                this.movie.Destroy();
            }
            this.movie = null;
            this.MoviePath = null;
            this.MovieParams.Clear();
            foreach (KeyValuePair<string, Texture2D> pair in this.MovieTextures)
            {
                if (pair.Value != null)
                {
                    // These textures are made at run time by this class and are shared with the
                    // bundle texture store, so destroying them here also affects
                    // SwfAssetBundleManager, which is cleared just below.
                    UnityEngine.Object.Destroy(pair.Value);
                }
            }
            this.MovieTextures.Clear();
            this.TexturesNum = 0;

            SwfAssetBundleManager.Clear();

            this.RenderTextureMode = false;
            this.RenderTexture = null;
            this.JsonParam = null;

            this.BackgroundColor = new Color32(0, 0, 0, 0);

            this.CreationError.Clear();

            // Back to null, meaning no bundle is pending.
            this.IsAssetBundleReady = default(bool?);
            // StopCoroutine with a name only stops coroutines started with that name, which is why
            // LoadSwf and PlaySwf use the string form of StartCoroutine.
            StopCoroutine("ReplaceTextureTenaciously");
            StopCoroutine("GetAssetBundle");
            StopCoroutine("GetTexture");
            AssetBundleManager.ResetAllRequest();

            this.State = StateType.Empty;
        }

        /// <summary>
        /// Builds a new RenderTexture with the given size and depth buffer bits. The defaults give
        /// 1024 by 1024, 24-bit depth, 8x antialiasing, clamped wrapping and bilinear filtering. It
        /// is not allocated here; LoadSwf calls Create afterwards.
        /// </summary>
        protected void CreateRenderTexture(int width = 1024, int height = 1024, int depth = 24, int antiAliasing = 8, TextureWrapMode wrapMode = TextureWrapMode.Clamp, FilterMode filterMode = FilterMode.Bilinear, int anisoLevel = 0)
        {
            this.RenderTexture = new RenderTexture(width, height, depth);
            this.RenderTexture.antiAliasing = antiAliasing;
            this.RenderTexture.filterMode = filterMode;
            this.RenderTexture.wrapMode = wrapMode;
            this.RenderTexture.anisoLevel = anisoLevel;
        }

        protected IEnumerator ReplaceTextureTenaciously(object linkageAndTexturePair)
        {
            if (Scaleform.SFCamera.SFMgr == null)
            {
                yield break;
            }

            var kvp = (KeyValuePair<string, Texture2D>)linkageAndTexturePair;

            // GetValue stays null until the movie's ASBridge_RegisterSwf stores the SWF root, so
            // this polls once per frame until the SWF has registered.
            while (this.movie == null || this.movie.GetValue() == null)
            {
                Debug.Log("!!! LOG FOR SCALEFORM !!!! ---> 初期化が出来ていない(画像を置き換え) !!!");
                yield return 0;
            }
            // Replacement is retried every 0.07 seconds until the manager accepts it. The retry
            // has no limit of its own; ClearSwf stopping the coroutine by name ends it.
            while (!Scaleform.SFCamera.SFMgr.ReplaceTexture(this.movie.GetID(), kvp.Key, kvp.Value))
            {
                Debug.Log ("!!! LOG FOR SCALEFORM !!!! ---> テクスチャ割り当て失敗 key:" + kvp.Key + ", value:" + kvp.Value);
                yield return new WaitForSeconds(TEXTURE_REPLACING_TRIAL_DURATION);
            }
        }

        protected IEnumerator GetAssetBundle(object filenameObject)
        {
            string filename = filenameObject as string;
            string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);
            StartCoroutine(AssetBundleManager.Request(url, 300));
            // Polls the bundle request each frame while it is in progress. Finished marks the
            // bundle ready; any other outcome frees the request and raises the error flag.
            while (AssetBundleManager.CheckWwwAccessMode(filename) == AssetBundleConst.Status.Access)
            {
                yield return null;
            }

            if (AssetBundleManager.CheckWwwAccessMode(filename) == AssetBundleConst.Status.Finished)
            {
                Debug.Log ("GetAssetBundle finished. " + filename);
                this.IsAssetBundleReady = true;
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
            var kvp = (KeyValuePair<string, string>)linkageAndUrlPairObject;
            string linkage = kvp.Key;
            string url = kvp.Value;

            // A linkage that already holds a texture is treated as a failure of the whole load.
            if (MovieTextures.ContainsKey(linkage))
            {
                CreationError.IsErrorOccured = true;
                yield break;
            }

            Debug.Log ("SwfCamera.GetTexture name:" + linkage + ", url:" + url);

            string filename = AssetBundleManager.GetFilenameByPath(url);
            bool isAssetBundle = AssetBundleManager.IsAssetBundle(filename);
            // Bundled images are requested by bundle path. SetLoading marks the path so that
            // several linkages pointing at the same bundle issue only one request; the others wait
            // for its texture to appear in SwfAssetBundleManager.
            if (isAssetBundle)
            {
                url = AssetBundleManager.GetPathByFilename(filename);
                if (!SwfAssetBundleManager.IsLoadingTexture(url))
                {
                    Debug.Log ("AssetBundleManager.Request " + url);
                    SwfAssetBundleManager.SetLoading(url);
                    StartCoroutine(AssetBundleManager.Request(AssetBundleManager.BaseUrl + url, 300));
                }
            }
            else
            {
                // Plain images are requested over HTTP with the linkage name as the request key,
                // so the status checks below look it up by linkage rather than by URL.
                NetworkManager.RequestHttp(linkage, url);
            }

            // Polls once per frame until this linkage has a texture. After a failure the loop
            // keeps polling until Update sees the flag and ClearSwf stops this coroutine by name.
            while (MovieTextures != null && !MovieTextures.ContainsKey(linkage))
            {
                if (isAssetBundle)
                {
                    // A texture already made for the same bundle path by another linkage's
                    // coroutine is reused instead of being downloaded again.
                    if (SwfAssetBundleManager.IsTextureExist(url))
                    {
                        Debug.Log ("SwfAssetBundleManager.IsTextureExist " + url);
                        MovieTextures.Add(linkage, SwfAssetBundleManager.GetTexture(url));
                    }
                    else
                    {
                        AssetBundleConst.Status status = AssetBundleManager.CheckWwwAccessMode(url);
                        bool isFailed = false;
                        switch (status)
                        {
                            case AssetBundleConst.Status.Finished:
                                Debug.Log ("AssetBundleConst.Status.Finished " + url);
                                UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
                                // A finished request that yields no bundle counts as failed, and
                                // DeleteCache is started for its URL.
                                if (ab == null)
                                {
                                    AssetBundleManager.ResetRequest(url);
                                    StartCoroutine(AssetBundleManager.DeleteCache(AssetBundleManager.BaseUrl + url));
                                    isFailed = true;
                                }
                                else
                                {
                                    // The bundle's main asset is copied into a new flipped
                                    // texture, which is stored both in the shared store and for
                                    // this linkage. The bundle is then unloaded with false, which
                                    // frees the bundle but keeps the assets already loaded from
                                    // it.
                                    var tmpTexture = ab.mainAsset as Texture2D;
                                    int? size = (linkage.Contains("bg")) ? 512 : default(int?);
                                    Texture2D assignedTexture = CreateFixedTexture(tmpTexture,size);
                                    Debug.Log ("CreateFixedTexture finished " + url);

                                    SwfAssetBundleManager.SetTexture(url, assignedTexture);
                                    MovieTextures.Add(linkage, assignedTexture);

                                    ab.Unload(false);
    
                                    // free
                                    AssetBundleManager.ResetRequest(url);
                                }
                                break;
                            case AssetBundleConst.Status.Access:
                                Debug.Log("AssetBundle Downloading.... " + url);
                                break;
                            case AssetBundleConst.Status.TimeOut:
                                // A timeout also deletes the cached bundle before failing;
                                // NoAccess and Error fail without touching the cache.
                                StartCoroutine(AssetBundleManager.DeleteCache(AssetBundleManager.BaseUrl + url));
                                isFailed = true;
                                break;
                            case AssetBundleConst.Status.NoAccess:
                            case AssetBundleConst.Status.Error:
                                isFailed = true;
                                break;
                        }

                        if (isFailed)
                        {
                            AssetBundleManager.ResetRequest(url);
                            Debug.LogWarning("SwfCamera.GetTexture : Failed to get texture for SWFCamera using AssetBundleManager. url:" + url + ", status:" + status.ToString());
                            Debug.LogWarning("Failed to get texture for SWFCamera. url:" + url + ", status:" + status.ToString());
                            this.CreationError.IsErrorOccured = true;
                        }
                    }
                }
                else
                {
                    NetworkConst.Status status = NetworkManager.CheckWwwAccessMode(linkage);
                    bool isFailed = false;
                    switch (status)
                    {
                        case NetworkConst.Status.Finished:
                            WWW www = NetworkManager.GetWwwData(linkage);
                            if( www == null )
                            {
                                isFailed = true;
                                break;
                            }

                            // The downloaded texture only supplies the size. An RGBA32 texture
                            // without mipmaps is made at that size and the original is destroyed.
                            // The image bytes are then decoded again into the new texture, which
                            // is flipped, and the temporary copy is destroyed.
                            Texture2D wwwTexture = www.texture;
                            var tmpTexture = new Texture2D((int)wwwTexture.width, (int)wwwTexture.height, TextureFormat.RGBA32, false);
                            UnityEngine.Object.Destroy(wwwTexture);
                            www.LoadImageIntoTexture(tmpTexture);
                            int? size = (linkage.Contains("bg")) ? 512 : default(int?);
                            Texture2D assignedTexture = CreateFixedTexture(tmpTexture,size);
                            UnityEngine.Object.Destroy(tmpTexture);
                            MovieTextures.Add(linkage, assignedTexture);

                            // free
                            NetworkManager.ResetRequest(linkage);
                            break;
                        case NetworkConst.Status.Access:
                            string message = "File Downloading.... " + url;
                            Debug.Log(message);
                            break;
                        case NetworkConst.Status.NoAccess:
                        case NetworkConst.Status.TimeOut:
                        case NetworkConst.Status.Error:
                            isFailed = true;
                            break;
                    }

                    if (isFailed)
                    {
                        NetworkManager.ResetRequest(linkage);
                        Debug.LogWarning("SwfCamera.GetTexture : Failed to get texture for SWFCamera using NetworkManager. url:" + url + ", status:" + status.ToString());
                        this.CreationError.IsErrorOccured = true;
                    }
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Returns a new texture of the same size and format, without mipmaps, with the rows in
        /// reverse order. Row y receives source row height - y - 1, so with height 4, rows 0, 1, 2,
        /// 3 take source rows 3, 2, 1, 0.
        /// </summary>
        protected Texture2D CreateFixedTexture(Texture2D tmpTexture, int? size = null)
        {
            Texture2D texture = new Texture2D(tmpTexture.width, tmpTexture.height, tmpTexture.format, false);

            for (int y = 0; y < tmpTexture.height; ++y)
            {
                for (int x = 0; x < tmpTexture.width; ++x)
                {
                    // Set the pixel values
                    texture.SetPixel(x, y, tmpTexture.GetPixel(x, tmpTexture.height - y - 1));
                }
            }

            // Apply uploads the pixels set above; without it the changes exist only in CPU memory.
            texture.Apply();

            // Return the new texture
            return texture;
        }

        /// <summary>
        /// Only assigns settings. Where a field is assigned twice, the later value is the one in
        /// effect.
        /// </summary>
        protected void SetScaleformSettings()
        {
			// Engineのキー ---- ここから
			Scaleform.SFCamera.SF_SetKey("YOUR_SCALEFORM_LICENSE_KEY");
			// Engineのキー ---- ここまで

			Scaleform.SFCamera.SF_SetTextureCount(500); //すべてのFlashのテクスチャの合計値を書き込む、16ビットテクスチャを使わない場合は0でOK

            // これから作成するFlashのレンダリングフレームを指定
			 this.WhenToRender = Scaleform.SFCamera.RenderTime.OnStart;
			
			// FlashのAS2/AS3設定
			this.InitParams.TheASVersion = Scaleform.SFInitParams.ASVersion.AS2;
			
			// Flashの音機能: OFF
            this.InitParams.InitSound = 0;

			// FlashのVieo機能: OFF
            this.InitParams.InitVideo = 0;

			// UseDynamicShaderCompilation: ON, 合流してOPTIONAL_LINE_STYLEで分岐(Scaleform.SFInitParams.UseDynamicShaderCompilationがTrueの場合に有効にする)
            this.InitParams.UseDynamicShaderCompilation = 1;

			// FlashのVideo音
            this.InitParams.TheVideoSoundSystem = Scaleform.SFInitParams.VideoSoundSystem.None;

			// IME機能: OFF
            this.InitParams.IsInitIME = 0;

			// Flash/ActionScriptの解析機能
            this.InitParams.AmpProfiling = Scaleform.SFInitParams.EnableAmpProfiling.Yes;
			
			// FlashのSWFライブラリにあるアセットのロード方法を指定可能な機能、サーバなどにアップロードを楽にするための機能
            this.InitParams.ProgLoading = Scaleform.SFInitParams.EnableProgressiveLoading.Yes;
			
            this.InitParams.CacheTextureHeight = 1024;
            this.InitParams.CacheTextureWidth = 1024;
            this.InitParams.CacheMaxNumTextures = 1; // ONの場合は1で固定
            this.InitParams.CacheMaxSlotHeight = 48; // 24以上は32の倍数で定義する

			// FlashのFont設定
			this.InitParams.SetFontPackParams = 1; //フォント設定を使用する
			this.InitParams.IsEnableDynamicCache = 1; //ダイナミックキャッシュを使用する
			this.InitParams.SetFontPackParams = 1;
            
			this.InitParams.PackNominalSize = 32;
            this.InitParams.PackPadPixels = 2;
            this.InitParams.PackTextureWidth = 512;
            this.InitParams.PackTextureHeight = 512;
            this.InitParams.GlyphCountLimit = 1000;
			
			// FlashのSound音量を設定
            this.InitParams.SoundVolume = 0.0f;
            // Sound is muted with zero volume, alongside sound support being turned off above.
            this.InitParams.IsMute = 1;

			// FlashのEdgeAA
			this.InitParams.TolEpsilon              = 1e-005f;        // Default 1e-005
            this.InitParams.TolCurveTolerance       = 1.0f;           // Default 1.0
            this.InitParams.TolCollinearityTolerance = 1.0f;          // Default 1.0
            this.InitParams.TolIntersectionEpsilon  = 0.001f;         // Default 0.001
            this.InitParams.TolFillLowerScale       = 0.707f;         // Default 0.707
            this.InitParams.TolFillUpperScale       = 1.414f;         // Default 1.414
            this.InitParams.TolFillAliasedLowerScale = 0.5f;          // Default 0.5
            this.InitParams.TolFillAliasedUpperScale = 2.0f;          // Default 2.0

            // These overwrite the fill scales assigned above, so the range in effect is 0.35 to
            // 2.8 rather than 0.707 to 1.414.
            this.InitParams.TolFillLowerScale       = 0.35f;          // Default 0.707
            this.InitParams.TolFillUpperScale       = 2.8f;           // Default 1.414

            this.InitParams.TolStrokeLowerScale         = 0.99f;      // Default 0.99
            this.InitParams.TolStrokeUpperScale         = 1.01f;      // Default 1.01
            this.InitParams.TolHintedStrokeLowerScale   = 0.999f;     // Default 0.999
            this.InitParams.TolHintedStrokeUpperScale   = 1.001f;     // Default 1.001
            this.InitParams.TolScale9LowerScale         = 0.995f;     // Default 0.995
            this.InitParams.TolScale9UpperScale         = 1.005f;     // Default 1.005

            this.InitParams.TolEdgeAAScale          = 0.95f;          // Default 0.95
            this.InitParams.TolMorphTolerance       = 0.0f;           // Default 0.0

            this.InitParams.TolMinDet3D             = 0.001f;         // Default 0.001
            this.InitParams.TolMinScale3D           = 0.05f;          // Default 0.05

            this.InitParams.UseSystemFontProvider = 1;
        }
    }
}
