/*
 * Persistent MonoBehaviour that, when it starts, uploads the stored scene and SWF logs along with
 * device details, then clears the scene log. It also logs JSON callback strings passed in from the
 * plugin. Awake keeps the object across scene loads, and Start launches the upload coroutine once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
/// <summary>
/// 多次元型SWFC内部クラス
/// </summary>
namespace JALVABEX.Core{
	
	public class SWFCManager : MonoBehaviour 
	{
		void Awake()
		{
			// Keeps this object, and so the running upload coroutine, alive when scenes change.
			DontDestroyOnLoad(gameObject);
		}
		
		void Start(){
			//ログ送信を開始
			StartCoroutine(SendLog());
		}

		#region Plugin

		/// <summary>
		/// プラグインからのコールバック
		/// </summary>
		/// <param name='str'>
		/// Plugin側から渡されるJsonString
		/// </param>
		private void CallBack(string str)
		{
			// The callback string is expected to be a JSON object with a "function" key; the raw
			// text is logged whatever the function is.
			Dictionary<string, object> dic = Json.Deserialize (str) as Dictionary<string, object>;
			string function = (string)dic["function"];
			if (function.Equals("Push")) {
			}
			Debug.Log("[SWFCManager CallBack] "+str);
		}
		#endregion

		/// <summary>
		/// ログ送信
		/// </summary>
		/// <returns>
		/// The log.
		/// </returns>
		private IEnumerator SendLog()
		{
			//ログの送信を行う
			string nowScenesLog = LogManager.GetLogFileString(LogManager.LogType.Scenes);
			
			//今までのログを送信
			if(LogManager.Exist(LogManager.LogType.Scenes) &&  !string.IsNullOrEmpty(nowScenesLog) && nowScenesLog != "{}"){
				// Uploads only when a scene log exists and is neither empty nor "{}". The device
				// fields end with a trailing comma so the scenes and swfs keys can follow.
				string statuData = 
					"{" +
					"\"platform\":\"Android\"," +
					"\"operationSystem\":\"" + SystemInfo.operatingSystem + "\"," +
					"\"deviceModel\":\"" + SystemInfo.deviceModel + "\"," +
					"\"processorType\":\"" + SystemInfo.processorType + "\"," +
					"\"systemMemorySize\":\"" + SystemInfo.systemMemorySize + "\"," +
					"\"graphicsDeviceName\":\"" + SystemInfo.graphicsDeviceName + "\"," +
					"\"graphicsDeviceVendor\":\"" + SystemInfo.graphicsDeviceVendor + "\"," +
					"\"graphicsMemorySize\":\"" + SystemInfo.graphicsMemorySize + "\"," +
					"";
				
				// Every brace in each log file becomes a bracket, so {a,b} is sent as [a,b].
				string data = statuData + "" + 
							  "\"scenes\":" + LogManager.GetLogFileString(LogManager.LogType.Scenes).Replace("{", "[").Replace("}","]") + "," + 
							  "\"swfs\":" + LogManager.GetLogFileString(LogManager.LogType.Swf).Replace("{", "[").Replace("}","]") +
							  "";	
				
				data = data + "}";
				Debug.Log("<color=lime>set_log player_id="+ SystemData.GetUserId() +"&data="+data+"</color>");
				NetworkManager.RequestPostHttp("swfc_log",
					NetworkManager.GetUri(NetworkManager.GetContentUrl("api::set_log"), null, false),
					"player_id="+SystemData.GetUserId()+"&data="+data,
					60);
				yield return 0;
			}
			
			// Runs after the yield when a log was sent, or at once otherwise; only the scene log
			// is cleared, and the Swf log stays.
			LogManager.RemoveAllLog(LogManager.LogType.Scenes);
		}
	}
}
