/*
 * Persistent bootstrap component that survives scene loads, brings up the purchase, network, ad,
 * system-data, push, sound and localization subsystems in a fixed order, starts the startup check
 * coroutine and then switches to the Splash scene. It also forwards app pause and resume to
 * DNSound, tears down sound and purchase state when destroyed, and uploads any pending crash logs
 * before clearing all of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
/**
 * SWFCManager
 * SWFCフロー全体に関わる処理
 */
public class SWFCManager : MonoBehaviour
{
	/// <summary>
	/// Static reference to this manager's GameObject, set in initGcmPlugin and handed to GcmPlugin.
	/// </summary>
	private static GameObject objectInstance;
	private AlertDialog pushDialog;

	private static string SENDER_ID = "YOUR_GCM_SENDER_ID";

	void Awake()
	{
		// Keeps this object, and the coroutines it starts, alive across the Splash load at the end
		// of Start; without it, OnDestroy would run on that load and unload all sound.
		DontDestroyOnLoad(this.gameObject);
	}

	void Start()
	{
        // PurchasePluginの初期化
        initPurchaseManager();

        // 解像度の維持
        Screen.SetResolution(Screen.width, Screen.height, false);

		// ネットワーク状態を検知するChecker
        initNetworkManager();

		// StartCoroutine runs SendLog synchronously up to its first yield, so the log check, the
		// upload call and, when nothing is sent, the log removal all happen here, before the ad,
		// system-data and later plugins are initialized.
		StartCoroutine(SendLog());

		// AdPluginの初期化
       	initAdPluginManager();
		// SysdataPluginの初期化
		initSysdataPlugin();
		// gcmPluginの初期化
        initGcmPlugin();
		// DNSound初期化
		initDNSound();
		// Localization初期化
		initLocalization();
		// StatusBar
		initStatusBarBehaviour();

		// 初期化コールバック（バージョン、サーバー、アセットチェック）
		StartCoroutine(InitCheck.Init());

        // Runs after every init step and the InitCheck coroutine have been started, so those
        // coroutines carry on while the Splash scene loads.
        Application.LoadLevel("Splash");
	}

	void OnDestroy()
	{
		// Unloads all sounds before shutting DNSound down, then releases the purchase manager.
		DNSound.UnloadAll();
		DNSound.End();

		PurchaseManager.Dealloc();
	}

	/**
	 * GCMのコールバック
	 */
	private void CallBack(string str){
		// Expects a JSON object with a string "function" entry: non-object JSON leaves dict null,
		// and a missing key throws, either way before the log line runs.
		Dictionary<string, object> dict = Json.Deserialize(str) as Dictionary<string, object>;
		string function = (string)dict["function"];

		if(function.Equals("Push")){
		}

		DebugEx.Log("[SWFCManager CallBack] "+str);
	}

	/**
	 * AdPluginのインスタンス生成
	 */
	private void initAdPluginManager() {
		// スキャノング（停止処理）
		AdPluginManager.Launch( SystemData.stopAd(), SystemData.GetUserId(), SysdataPlugin.Instance.GetDeepParam() );
	}

    /**
     * NetworkManagerの初期化
     */
    private void initNetworkManager() {
        NetworkManager.Initialize();
    }

	/**
     * SysdataPluginのインスタンス生成
	 */
	private void initSysdataPlugin() {
        SysdataPlugin.Instance.Initialize();
		SvnGetWebVer.Execute( this, false );
	}

    /**
	 * PurchasePluginのインスタンス生成
     * プラグインにて購入情報復元チェック処理
	 */
	private void initPurchaseManager() {
        PurchaseManager.Initialize();
	}

	/**
	 * GcmPluginのインスタンス生成
	 */
	private void initGcmPlugin()
	{
		// Register時はActivityが必要ないケースがあるため、事前に登録しておく
		GcmPlugin.Instance.Register(SENDER_ID);

		objectInstance = this.gameObject;
		GcmPlugin.Instance.SetGameObject(objectInstance);
	}

    /**
     * DNSoundの初期化
     */
    private void initDNSound()
    {
        // DNSound lives on its own persistent GameObject, so it outlives scene changes
        // independently of this manager.
        GameObject dnsObj = new GameObject("DNSound");
        dnsObj.AddComponent<DNSound>();
        DontDestroyOnLoad(dnsObj);

        StartCoroutine(SoundAssetBundleManager.InitSound());
	}

	/**
	 * Localization初期化
	 */
	private void initLocalization()
	{
		Localization.Init();
	}

	/**
	 * StatusBar
	 */
	private void initStatusBarBehaviour()
	{
	}

    public void OnApplicationPause(bool pauseStatus)
    {
        DebugEx.Log("OnApplicationPause SWFCMANAGER");
        // True means the app is going to the background, so sound is suspended; false means it has
        // returned, so sound resumes and the stored sound settings are applied again.
        if (pauseStatus) DNSound.Suspend();
        else
        {
            DNSound.Resume();

            // レジュームした時はDNBDBの設定を反映（BG画面からの復帰か考慮）
            SoundAssetBundleManager.SetSoundSetting();
        }
    }

    IEnumerator SendLog()
    {
		string logCrash = LogFile.GetLogFileString(LogFile.LOG_TYPE.FATAL);
		string logContra = LogFile.GetLogFileString(LogFile.LOG_TYPE.CONTRACTED);

		// Uploads only when the FATAL or the CONTRACTED log exists and holds more than an empty {}
		// object; the ERROR log alone never triggers a send.
		if((LogFile.Exist(LogFile.LOG_TYPE.FATAL) && !string.IsNullOrEmpty(logCrash) && logCrash != "{}")
		|| (LogFile.Exist(LogFile.LOG_TYPE.CONTRACTED) && !string.IsNullOrEmpty(logContra) && logContra != "{}"))
		{
			string data = "{\"platform\":\"Android\","
						+"\"applicationVersion\":\""+SysdataPlugin.Instance.GetVersionName()+"\","
						+"\"operationSystem\":\""+SystemInfo.operatingSystem+"\","
						+"\"deviceModel\":\""+SystemInfo.deviceModel+"\","
						+"\"processorType\":\""+SystemInfo.processorType+"\","
						+"\"systemMemorySize\":\""+SystemInfo.systemMemorySize.ToString()+"\","
						+"\"graphicsDeviceName\":\""+SystemInfo.graphicsDeviceName+"\","
						+"\"graphicsDeviceVendor\":\""+SystemInfo.graphicsDeviceVendor+"\","
                        +"\"graphicsMemorySize\":\""+SystemInfo.graphicsMemorySize.ToString()+"\",";
			// Every brace becomes a bracket, nested ones included, so a log read as {"a","b"} is
			// sent as ["a","b"]; each log is read again here instead of reusing logCrash and
			// logContra.
			data += "\"scenes\":"+LogFile.GetLogFileString(LogFile.LOG_TYPE.FATAL).Replace("{","[").Replace("}","]")+",";
			data += "\"contra\":"+LogFile.GetLogFileString(LogFile.LOG_TYPE.CONTRACTED).Replace("{","[").Replace("}","]")+",";
			data += "\"swfs\":"+LogFile.GetLogFileString(LogFile.LOG_TYPE.ERROR).Replace("{","[").Replace("}","]");
			data += "}";
			
			DebugEx.Log("<color=lime>set_log player_id="+SystemData.GetUserId()+"&data="+data+"</color>");
			NetworkManager.RequestPostHttp("swfc_log", NetworkManager.GetUri(NetworkManager.GetContentUrl("api::set_log"), null, false), "player_id="+SystemData.GetUserId()+"&data="+data, 60);
			
			// Yields one frame after issuing the request, before the removal below.
			yield return 0;
		}
	
		// Reached whether or not anything was sent, so all three log types are cleared on every
		// start.
		LogFile.RemoveAllLog(LogFile.LOG_TYPE.FATAL);
		LogFile.RemoveAllLog(LogFile.LOG_TYPE.CONTRACTED);
		LogFile.RemoveAllLog(LogFile.LOG_TYPE.ERROR);
    }
}
