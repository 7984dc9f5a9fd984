/*
 * Launches the embedded Contra game from scene parameters and, when it ends, returns to a web page
 * with its results. Start waits until content loading allows it. BeginGame then reads optional
 * JSON overrides from BaseSystem.SceneParams, fills a ContraGameParam with URLs, version,
 * language, user and sound settings, and starts the game in landscape. The game reports back
 * through callbacks: Finished runs EndGame, which restores sound, logs in again, waits for
 * LoginFlag and posts the game and stat data to a callback URL. Error runs EndGameError, which
 * restores sound and raises a generic error. paramsDic carries the parsed JSON from the start step
 * to the end step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

using LORBERIA;

public class ContraGameStart : MonoBehaviour
{
	/// <summary>
	/// Start assigns this with SpinnerDialog.Create, replacing any value set in the inspector. It
	/// is then hidden after launch, and shown and dismissed again by the end coroutines.
	/// </summary>
	public SpinnerDialog SpinnerDialog;

	/// <summary>
	/// Found by name in Start and reactivated by EndGame and EndGameError once the game ends. If no
	/// object named _EventSystem exists, those SetActive calls throw a NullReferenceException.
	/// </summary>
	private GameObject eventSystem;
	/// <summary>
	/// Set only by IsExistAssetBundle, on a 404, a timeout or a request error. BeginGame checks it
	/// right before launching and skips the start when it is true.
	/// </summary>
	bool errorFlag = false;

	// json格納ディクショナリ
	private IDictionary paramsDic;

	/// <summary>
	/// EndGame polls this every frame after starting the re-login and only posts the results once
	/// it is true.
	/// </summary>
	public bool LoginFlag = false;
	
	/// <summary>
	/// Runs once as a coroutine. It polls every frame until either asset bundles are not in use or
	/// content loading is Running, then waits one second and runs BeginGame to completion before
	/// leaving the loop.
	/// </summary>
	IEnumerator Start()
	{
		SpinnerDialog = SpinnerDialog.Create();
		eventSystem = GameObject.Find("_EventSystem");
		BaseSystem.SpreadContentArea(true);
		
		DNSound.StopMaster();
		
		while(true)
		{
			//アセットバンドルを利用しない場合や、コンテンツ読み込み状態がRunningの場合には実行される
			if (!BaseSystem.IsAvailable || (BaseSystem.IsAvailable && BaseSystem.ContentLoadingState == BaseSystem.ContentLoadingStateType.Running))
			{
				yield return new WaitForSeconds (1.0f);					
				yield return StartCoroutine(BeginGame());
				break;
			}
			yield return 0;
		}
		
	}
	
	private string GetAssetPath(IDictionary paramsDic ,string key){
		string assetpath = string.Empty;
		if(paramsDic.Contains(key) && ! string.IsNullOrEmpty(paramsDic[key].ToString())){
			
			if(paramsDic[key].ToString().StartsWith("http://") || paramsDic[key].ToString().StartsWith("https://")){
				assetpath = paramsDic[key].ToString();
				DebugEx.Log("start with http:// or https:// " + assetpath);
			}else{
			assetpath = NetworkManager.GetBaseServer(false) + paramsDic[key].ToString();
				DebugEx.Log("not start with http https " + assetpath);
			}
		}
		return assetpath;
	}
	
	/// <summary>
	/// Falls back to defaultPath only when the key is absent. A key that is present but empty goes
	/// through GetAssetPath and yields an empty string instead.
	/// </summary>
	private string GetAssetPathOrDefault(IDictionary paramsDic ,string key ,string defaultPath){
		return paramsDic.Contains(key) ? GetAssetPath(paramsDic ,key) : defaultPath;
	}
	
	/// <summary>
	/// Every default is derived from the base server, and each can be overridden from the JSON in
	/// SceneParams["json"]; an empty SceneParams or the string "0" means no overrides. If
	/// entry_date cannot be parsed or assetbundle_version is not an integer, the exception ends the
	/// coroutine before the game starts.
	/// </summary>
	IEnumerator BeginGame()
	{
		BaseSystem.SpreadContentArea(false);
		
		// AssetBundleサーバーURL
		string assetPathAndroid = NetworkManager.GetBaseServer(false) + "android/";

		// AssetBundleサーバーURL
		string assetPathIos = NetworkManager.GetBaseServer(false) + "ios/";

		// SNS用の画像を保存するディレクトリ
		string picturePath = NetworkManager.GetBaseServer(false) + "cm/picture";

		string htmlBase = NetworkManager.GetBaseServer(false) + "cm/html";
		
		// AssetBundleのバージョン
		string assetBundleVersion = "913";
		
		// サバイバルデーモンの入場日時
		string entryDate = string.Empty;
		
		// サバイバルデーモンのアプリ名変更有効フラグ
		string logoChange = string.Empty;

		// Keeps the default DateTime value unless entry_date is supplied, and is passed to the
		// game as EXTERNAL_APP_STARTUP_TIME.
		DateTime entryDateTime = new DateTime();
		// Count is checked first, so the json lookup only happens when SceneParams has entries.
		if(BaseSystem.SceneParams.Count != 0 && (string)BaseSystem.SceneParams["json"] != "0")
		{
			DebugEx.Log("EXIST PARAMS " + BaseSystem.SceneParams["json"]);
			
			string paramsjson = (string)BaseSystem.SceneParams["json"];
			paramsDic = ((IDictionary)MiniJSON.Json.Deserialize(paramsjson));
			
			// AssertPath
			assetPathAndroid = GetAssetPathOrDefault(paramsDic ,"assetpath_android" ,assetPathAndroid);
			
			// AssertPath
			assetPathIos = GetAssetPathOrDefault(paramsDic ,"assetpath_ios" ,assetPathIos);
			
			// 新試験運用サーバー変更に伴いディレクトリ変更
			picturePath = GetAssetPathOrDefault(paramsDic ,"picture_path" ,picturePath);
			
			htmlBase = GetAssetPathOrDefault(paramsDic ,"html_base" ,htmlBase);
			
			// entry_date
			if(paramsDic.Contains("entry_date") && ! string.IsNullOrEmpty(paramsDic["entry_date"].ToString()))
			{
				entryDate = paramsDic["entry_date"].ToString();
				// entryDate keeps the raw text for logging, while entryDateTime holds the parsed
				// value used by the game.
				entryDateTime = DateTime.Parse(paramsDic["entry_date"].ToString());
			}
			
			// assetbundle_version
			if(paramsDic.Contains("assetbundle_version") && ! string.IsNullOrEmpty(paramsDic["assetbundle_version"].ToString()))
			{
				assetBundleVersion = paramsDic["assetbundle_version"].ToString();
			}

			// logo_change
			if(paramsDic.Contains("logo_change") && ! string.IsNullOrEmpty(paramsDic["logo_change"].ToString()))
			{			
				// Case-sensitive match on the text form: only exactly true turns the flag on. Any
				// other non-empty value clears it, and an absent key leaves it empty too.
				if(paramsDic["logo_change"].ToString().Equals("true"))
				{
					logoChange = "logoChange";
					DebugEx.Log("LOGOCHANGE TRUE");
				}
				else
				{
					logoChange = string.Empty;
					DebugEx.Log("LOGOCHANGE FALSE");
				}
			}

			
			
		}
		else
		{
			DebugEx.Log("NONE PARAMS");
		}
		
		// Only the Android URL reaches the game, as EXTERNAL_ASSETBUNDLE_URL; the iOS URL is
		// resolved and logged but never added to the parameters.
		DebugEx.Log("AssetPathAndroid " + assetPathAndroid);
		DebugEx.Log("AssetPathIos " + assetPathIos);
		DebugEx.Log("PicturePath " + picturePath);
		DebugEx.Log("HtmlBase " + htmlBase);
		DebugEx.Log("EntryDate " + entryDate);
		DebugEx.Log("AssetBundleVersion " + assetBundleVersion);
		DebugEx.Log("LogoChange " + logoChange);
		
		// CMサウンドを停止
		DNSound.End();
		
		Contra.ContraGameParam param = new Contra.ContraGameParam();
		
		param.gameTitle = "ContraGame";

		// ゲームコールバック設定

		param.gameCallback.callbackError = ContraGameCallback_Error;
		param.gameCallback.callbackFinished = ContraGameCallback_Finished;
		param.gameCallback.callbackPaused = ContraGameCallback_Paused;
		
		// ゲームパラメータ設定
		

		param.externalParam.Add("EXTERNAL_ASSETBUNDLE_URL", assetPathAndroid);

		param.externalParam.Add("EXTERNAL_APP_LOGO_CHANGE", logoChange);						// サバイバルデーモンのアプリ名変更有効フラグ(ContraGame起動時にタイトルへ反映）

		// AssetBundleのバージョン
		param.externalParam.Add("EXTERNAL_ASSETBUNDLE_VERSION", Convert.ToInt32(assetBundleVersion));
		
		param.externalParam.Add("EXTERNAL_APP_USER_ID", SystemData.GetUserId());
		// ConvertLanguage maps the saved language to the integer code the game receives.
		param.externalParam.Add("EXTERNAL_APP_LANGUAGE",ConvertLanguage());
		
		// With sound on, SE uses the saved volume, and BGM gets 0 while other audio is playing,
		// otherwise the saved volume. With sound off, both are passed as 0.
		if(!SystemData.GetSoundOff())
		{
			// BGMとSEの音量を変更する
			if(!DNSound.IsOtherAudioPlaying())
			{
				DebugEx.Log("contra other audio NOT playing");
				param.externalParam.Add("EXTERNAL_SOUND_VOLUME_BGM", SystemData.GetBgmVolume());
			}
			else
			{
				DebugEx.Log("contra other audio playing");
				param.externalParam.Add("EXTERNAL_SOUND_VOLUME_BGM", 0.0f);
			}
			param.externalParam.Add("EXTERNAL_SOUND_VOLUME_SE", SystemData.GetSeVolume());
		}
		else
		{
			// BGM_OFF
			param.externalParam.Add("EXTERNAL_SOUND_VOLUME_BGM", 0.0f);
			// SE_OFF
			param.externalParam.Add("EXTERNAL_SOUND_VOLUME_SE", 0.0f);
		}
		
		// 新試験運用サーバー変更に伴いディレクトリ変更
		param.externalParam.Add("EXTERNAL_SNS_PICTURE_BASE_URL", picturePath);

		param.externalParam.Add("EXTERNAL_SNS_HTML_BASE_URL", htmlBase);
		
		
		// サバイバルデーモンの入場日時を加算
		param.externalParam.Add("EXTERNAL_APP_STARTUP_TIME", entryDateTime);
		param.externalParam.Add("EXTERNAL_SNS_FB_NAME", "Star Wars Force Collection");
		// Lets one frame pass before the errorFlag check and the launch.
		yield return 0;
		
		// Only when no error has been flagged does it switch to landscape, start the game and hide
		// the main content pane behind it. The spinner is hidden in either case.
		if ( ! errorFlag ){
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			
			Contra.ContraGame.StartGame(param);
			
			//フリップ中のMain画面を非表示にする
			GameObject.Find("/_CanvasMain/_Layers/_LayerMain/_PaneContent/_Content").gameObject.SetActive(false);
		}
		
		SpinnerDialog.Hide();
	}
	
	/// <summary>
	/// Checks that a bundle URL exists by requesting it under the fixed key
	/// check_contra_assetbundle and polling each frame. On Finished it reads the status line from
	/// the NULL header, or from STATUS when NULL is absent, and takes the second space-separated
	/// token as the code: HTTP/1.1 404 Not Found gives 404, which raises IOFileNotFound. A timeout
	/// or request error raises its matching error, and every failure sets errorFlag. NoAccess and
	/// other states keep polling.
	/// </summary>
	IEnumerator IsExistAssetBundle (string str)
	{
		DebugEx.Log("IsExist " + str);
		// Check resource
		NetworkManager.RequestHttp("check_contra_assetbundle", str, null);

		bool break_flag = false;
		while (true)
		{
			NetworkConst.Status status1 = NetworkManager.CheckWwwAccessMode ("check_contra_assetbundle");
			
			switch(status1)
			{
			case NetworkConst.Status.Finished:
				
				WWW www = NetworkManager.GetWwwData ("check_contra_assetbundle");
				string key = string.Empty;
				
				if (www.responseHeaders.ContainsKey("NULL")) {
					key = "NULL";
				}

				else if (www.responseHeaders.ContainsKey("STATUS")) {
					key = "STATUS";
				}


				// 最初のレスポンスで HTTP/**** 200 OK が移る
				string res = string.Empty;
				foreach( KeyValuePair<string,string> kv in www.responseHeaders ){
					res += kv.Key + " -> " + kv.Value + "\n";
				}
				
				DebugEx.Log("IsExist WWW " + res);				
				
				string[] status = www.responseHeaders[key].Split(' ');
			
				int error_code = Convert.ToInt32(status[1]);
				
				if(error_code == 404)
				{
					BaseSystem.OnError(BaseSystem.ErrorType.IOFileNotFound);
					errorFlag = true;
				}
			
				
				DebugEx.Log("STATUS CODE IS " + Convert.ToInt32(status[1]) + " ISEXISTASSETBUNDLE");			
				
				break_flag = true;
				break;
			case NetworkConst.Status.TimeOut:
				DebugEx.Log("TIMEOUT ISEXISTASSETBUNDLE");
				BaseSystem.OnError(BaseSystem.ErrorType.NetworkTimeOut);
				errorFlag = true;
				break_flag = true;
				break;
			case NetworkConst.Status.NoAccess:
				break;
			case NetworkConst.Status.Error:
				DebugEx.Log("ERROR ISEXISTASSETBUNDLE");
				BaseSystem.OnError(BaseSystem.ErrorType.IOFileNotFound);
				errorFlag = true;
				break_flag = true;
				break;
			default:
				break;
			}
			
			if (break_flag)
			{
				// Clears every pending request, not only this one, once a result has been reached.
				NetworkManager.ResetAllRequest();
				break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Runs after the game reports Finished. The game is ended and input re-enabled before sound is
	/// reinitialised, and the re-login is started with this component. Both data strings are read
	/// before ClearDailyStatData is called, so the values posted are the ones captured first.
	/// </summary>
	IEnumerator EndGame()
	{
		SpinnerDialog.Show();
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 1");
		Contra.ContraGame.EndGame();
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 2");
		eventSystem.SetActive(true);
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 3");
		
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 4");
		yield return StartCoroutine(SoundInit());
		
		// 再ログインを行う
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 5");
		Login.LoginAuthorize.Execute(this,false,false);
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 6");
		DebugEx.Log("END CONTRA : \"data\":\"" + Contra.ContraGame.GetGameData() + Contra.ContraGame.GetStatData() + "\"");
		
		String statData =  Contra.ContraGame.GetStatData();
		String gameData =  Contra.ContraGame.GetGameData();
		
		//SDが終了した場合のみ、DailyStatDataをリセットする
		//最終的にサーバに送信しているデータを残す
		Contra.ContraGame.ClearDailyStatData();
		
		// Holds the upload frame by frame until LoginFlag turns true, with no timeout.
		while (! LoginFlag)
		{
			DebugEx.Log ("Before Login");
			yield return 0;
		}			
		
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 7");

		// コールバックURL
		string callback = NetworkManager.GetUri (NetworkManager.GetContentUrl("home::home"), null);
		if(paramsDic != null && paramsDic.Contains("callback")  && ! string.IsNullOrEmpty(paramsDic["callback"].ToString()))
		{
			if(paramsDic["callback"].ToString().StartsWith("http://") || paramsDic["callback"].ToString().StartsWith("https://")){
				callback = paramsDic["callback"].ToString() + "?PHPSESSID=" + SWFCCommon.setting.PHP_SESSION_ID + "&opensocial_viewer_id=" + SWFCCommon.setting.PHP_USER_ID;
			}else{
				callback = NetworkManager.GetUri (paramsDic["callback"].ToString(), null);
			}
		}
		
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGame 8");
		// Logs only the part before the first question mark, which keeps the appended session
		// query out of the log.
		DebugEx.Log("END CONTRA CALLBACK URL " + callback.Split('?')[0]);
		
		// リリースビルドではデバッグログを削除
		if( !UnityEngine.Debug.isDebugBuild)
		{
			LogFile.RemoveAllLog(LogFile.LOG_TYPE.LOG_CONTRA);
		}
		
		SpinnerDialog.Dismiss();
		// Navigates to the callback with gamedata encrypted using the user token and then
		// URI-escaped, and statdata only URI-escaped.
		BaseSystem.LoadUrl (callback ,
		                    new Dictionary<string, string> () {
			{ "gamedata", Uri.EscapeDataString(NetworkManager.CryptEnc (gameData ,SystemData.GetUserToken())) },
			{ "statdata", Uri.EscapeDataString(statData) }
		});
	}
	
	/// <summary>
	/// Runs after the game reports an error. It performs the same teardown and sound restore as
	/// EndGame, but skips the re-login and the data upload, and ends by raising an Unknown error
	/// through BaseSystem.
	/// </summary>
	IEnumerator EndGameError()
	{
		SpinnerDialog.Show();
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGameError 1");
		Contra.ContraGame.EndGame();
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGameError 2");
		eventSystem.SetActive(true);
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGameError 3");

		yield return StartCoroutine(SoundInit());
		
		SpinnerDialog.Dismiss();
		LogFile.AddLog(LogFile.LOG_TYPE.LOG_CONTRA,"EndGameError 4");
		BaseSystem.OnError(BaseSystem.ErrorType.Unknown);
		
		// リリースビルドではデバッグログを削除
		if( !UnityEngine.Debug.isDebugBuild)
		{
			LogFile.RemoveAllLog(LogFile.LOG_TYPE.LOG_CONTRA);
		}
	}
	
	//ゲーム中のストップ音声を消すべく、Cmスフィアへ復帰の際にもサウンド設定をかけてみる。。。。
	IEnumerator SoundInit()
	{
		// システムSEと一緒に初期化も行っておく
		DNSound.End();
		// A frame passes between stopping sound and InitSound. SetSoundSetting runs only after the
		// InitSound coroutine has finished, so the settings apply to the reinitialised sound.
		yield return 0;
		yield return StartCoroutine(SoundAssetBundleManager.InitSound());
		SoundAssetBundleManager.SetSoundSetting();
	}
	
	/// <summary>
	/// Both Finished and Error restore portrait first, then hand off to a coroutine, because this
	/// void callback cannot yield.
	/// </summary>
	private void ContraGameCallback_Finished()
	{
        UnityEngine.Debug.Log("<color=lime>ContraGameCallback_END</color>");
		ResetOrientation();
		StartCoroutine(EndGame() );
	}
	
       	/// <summary>
       	/// Pause notifications are only logged.
       	/// </summary>
       	private void ContraGameCallback_Paused( bool isPause )
       	{
        UnityEngine.Debug.Log("<color=lime>ContraGameCallback_PAUSE</color>");
	}
	
	private void ContraGameCallback_Error( string errorCode )
	{
        UnityEngine.Debug.LogError("<color=lime>ContraGameCallback_Error = </color>" + errorCode );
        ResetOrientation();
		StartCoroutine(EndGameError() );
	}
	
	/// <summary>
	/// Forces portrait and turns off autorotation in every direction, which leaves the screen
	/// locked in portrait after the game's landscape mode.
	/// </summary>
	private void ResetOrientation()
	{
		Screen.orientation = ScreenOrientation.Portrait;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}

	/// <summary>
	/// Any language other than ja, de or fr, including an empty or unknown code, gets the same
	/// value as en.
	/// </summary>
	private int ConvertLanguage()
	{
		int lang = 10;
		string language = SystemData.GetLanguage();
		
		if(language == "ja")
		{
			lang = 22; //ja
		}
		else if(language == "de")
		{
			lang = 15; //de
		}
		else if(language == "fr")
		{
			lang = 14; //fr
		}
		else
		{
			lang = 10; //en
		}
		return lang;
	}
}
