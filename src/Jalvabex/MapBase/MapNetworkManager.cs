/*
 * Gives a generic map base its network side: callback URLs read from the map parameters, a status
 * POST to the server with retry dialogs, and textures loaded from asset bundles. Initialize must
 * run first, because it builds urlDic and TextureDic and reads the time-out message. Most button
 * callbacks go through CallbackNoActionEvent, which starts CallbackStatusNoAction and then waits
 * frame by frame on MapParams.CommunicationStatus and IsCommunication before it loads the callback
 * URL. CallbackStatusNoAction sends the status through the Post coroutine, which polls
 * NetworkManager and runs the handler stored under the final status. LoadImage fills the
 * TextureDic cache and GetTexture reads it.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Jalvabex.AssetBundles;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Localizations;

namespace Jalvabex.MapBase {
	public abstract class MapNetworkManager<T> : MapBase<T> where T : MapManager<T>
	{
		/*-----------------------------------------------------*/
		/*                        定数	                       */
		/*-----------------------------------------------------*/
		


		/// <summary>
		/// ステータスコード(強制で再ログイン)
		/// </summary>
		public enum ErrorCode
		{
			LoginSession = 503,
		}

		/// <summary>
		/// Maps callback key to URL. Initialize fills it only with the keys from its fixed list
		/// that exist in VariableDic.
		/// </summary>
		protected Dictionary<string,string> urlDic;
		protected string errorMessage;
		/// <summary>
		/// Keyed by the resolved image URL, not by the image key. An entry is added when a load
		/// starts, so its presence alone does not mean a texture exists.
		/// </summary>
		public Dictionary<string, TextureContainer> TextureDic;

		/// <summary>
		/// リトライ回数
		/// </summary>
		/// <value>The retry count.</value>
		protected int retryCommunicationCount;
		
		public delegate void PostMethod(WWW www);
		public delegate void LoadImageMethod(Texture2D tex);


		/*-----------------------------------------------------*/
		/*                    ステータス設定                     */
		/*-----------------------------------------------------*/
		

		/// <summary>
		/// Statusを設定します.
		/// </summary>
		public abstract void CallbackStatus(bool isScreen = false ,bool isEvent = false);

		/*-----------------------------------------------------*/
		/*                     初期化処理                       */
		/*-----------------------------------------------------*/
		
		/// <summary>
		/// Initialize the specified mapManager.
		/// </summary>
		/// <param name="mapManager">Map manager.</param>
		public override void Initialize(T mapManager)
		{
			// The base initialization runs first, so mapManager and its MapParams are available to
			// the lines below.
			base.Initialize(mapManager);
			urlDic = new Dictionary<string, string>();
			TextureDic = new Dictionary<string,TextureContainer>();
			IDictionary dic = mapManager.MapParams.VariableDic;
			string[] urlArray = {"callback_ui_left",
				"callback_ui_right",
				"callback_ep_end",
				"callback_bp_end",
				"callback_map_goal",
				"callback_map_goal_negative",
				"callback_status",
				"callback_event_end",
				"callback_map_event",
				"callback_map_event_avoid",
				"callback_map_event_skip",
				"callback_map_event_max_skip",
				"callback_time_up",
				"callback_popup_negative",
				"callback_popup_positive",
				"callback_atk_dialog",
				"callback_atk_dialog_skip",
				"callback_atk_dialog_avoid",
				"callback_atk_dialog_avoid_skip",
				"callback_atk_dialog_normal",
				"callback_atk_dialog_normal_skip",
				"callback_atk_dialog_max",
				"callback_atk_dialog_max_skip",
				"callback_encount_bounty_boss","callback_uppoint"};

			// Keys missing from VariableDic are skipped, so callbacks that index urlDic directly
			// throw KeyNotFoundException for them, while GetUrl returns an empty string.
			foreach(string key in urlArray)
			{
				if(dic.Contains(key))
				{
					urlDic.Add(key,dic[key].ToString());
				}
			}
			if(mapManager.MapParams.VariableDic.Contains("time_out_error_message"))
			{
				// The double-backslash form is replaced first; reversing the order would leave a
				// stray backslash. A message stored as the text a\\nb becomes a, a line break,
				// then b.
				errorMessage = mapManager.MapParams.VariableDic["time_out_error_message"].ToString().Replace("\\\\n", "\n").Replace("\\n", "\n"); 
			}
			// Resets the retry counter that is sent as retry_cnt in each status POST. The counter
			// rises on every finished, failed or timed-out response and returns to zero only on a
			// fully successful status update.
			retryCommunicationCount = 0;
		}

		/// <summary>
		/// Gets the URL.
		/// </summary>
		/// <returns>The URL.</returns>
		/// <param name="key">Key.</param>
		private string GetUrl(string key)
		{
			// An unknown key gives an empty string rather than an exception, and that empty string
			// is handed to Controller.LoadUrl unchanged.
			if(urlDic.ContainsKey(key))
			{
				return urlDic[key];
			}
			else
			{
				return string.Empty;
			}
		}

		/*-----------------------------------------------------*/
		/*                 コールバック処理                     */
		/*-----------------------------------------------------*/

		/// <summary>
		/// UIの左ボタン押下時のコールバック.
		/// </summary>
		public void CallbackNoCommunication(string key)
		{
			// Loads the URL at once, with no status POST first; CheckEventEnd uses it for the
			// event-end link.
			string url = GetUrl(key);
			Controller.LoadUrl(url);
		}
		/// <summary>
		/// Same as CallbackNoCommunication, but the status is sent first. The retry action starts a
		/// fresh coroutine for the same key, so each retry from the error dialog repeats the whole
		/// POST-then-load sequence.
		/// </summary>
		public void CallbackCommunication(string key)
		{
			UnityAction action = new UnityAction(()=>{
				string url = GetUrl(key);
				Controller.LoadUrl(url);
			});
			StartCoroutine(CallbackNoActionEvent(action,new UnityAction(()=>{
				CallbackCommunication(key);
			})));
		}

		/// <summary>
		/// UIの右ボタン押下時のコールバック.
		/// </summary>
		public virtual void CallbackUiRight()
		{
			// The second lambda is the retry action. Pressing retry in the error dialog calls this
			// method again, which starts a new CallbackNoActionEvent coroutine. CallbackEpEnd,
			// CallbackBpEnd, CallbackGoalMap, CallbackGoalMapNegative and both popup callbacks
			// follow the same pattern with their own keys.
			StartCoroutine(CallbackNoActionEvent(new UnityAction(()=>{
				Debug.Log("<color=lime>CallbackUiRight</color>");
				Controller.LoadUrl(urlDic["callback_ui_right"]);
			}),()=>{
				CallbackUiRight();
			}));
		}

		/// <summary>
		/// B-EV終了時の
		/// </summary>
		public void CallbackEpEnd()
		{
			StartCoroutine(CallbackNoActionEvent(new UnityAction(()=>{

				Debug.Log("<color=lime>CallbackEPEND</color>");
				Controller.LoadUrl(urlDic["callback_ep_end"]);
			}),()=>{
				CallbackEpEnd();
			}));
		}

		/// <summary>
		/// B-BP終了時
		/// </summary>
		public void CallbackBpEnd()
		{
			StartCoroutine(CallbackNoActionEvent(new UnityAction(()=>{

				Debug.Log("<color=lime>CallbackBPEND</color>");
				Controller.LoadUrl(urlDic["callback_bp_end"]);
			}),()=>{
				CallbackBpEnd();
			}));
		}

		/// <summary>
		/// 制限時間終了.
		/// </summary>
		public virtual void CallbackTimeUp()
		{
			// Shows the connecting UI and leaves at once, without posting the status first.
			mapManager.MapUiManager.Connect();
			Controller.LoadUrl(urlDic["callback_time_up"]);
		}


		/// <summary>
		/// ゴールのコールバック.
		/// </summary>
		public void CallbackGoalMap()
		{
			StartCoroutine(CallbackNoActionEvent(new UnityAction(()=>{
				Debug.Log("<color=lime>CallbackGoalMap</color>");
				Controller.LoadUrl(urlDic["callback_map_goal"]);
			}),()=>{
				CallbackGoalMap();
			}));
		}

		/// <summary>
		/// Uses the same log text as CallbackGoalMap but loads the callback_map_goal_negative URL.
		/// </summary>
		public void CallbackGoalMapNegative()
		{
			StartCoroutine(CallbackNoActionEvent(new UnityAction(()=>{
				Debug.Log("<color=lime>CallbackGoalMap</color>");
				Controller.LoadUrl(urlDic["callback_map_goal_negative"]);
			}),()=>{
				CallbackGoalMapNegative();
			}));
		}

		/// <summary>
		/// ポップアップ時のネガティブアクション
		/// </summary>
		public void CallbackPopupNegative()
		{
			StartCoroutine(CallbackNoActionEvent(new UnityAction(()=>{
				Debug.Log("<color=lime>CallbackPopupNegative</color>");
				Controller.LoadUrl(urlDic["callback_popup_negative"]);
			}),()=>{
				CallbackPopupNegative();
			}));
		}

		/// <summary>
		/// ポップアップ時のポジティブアクション
		/// </summary>
		public void CallbackPopupPositive()
		{
			StartCoroutine(CallbackNoActionEvent(new UnityAction(()=>{
				Debug.Log("<color=lime>CallbackPopupPositive</color>");
				Controller.LoadUrl(urlDic["callback_popup_positive"]);
			}),()=>{
				CallbackPopupPositive();
			}));
		}
		
		/*-----------------------------------------------------*/
		/*                     POST処理                        */
		/*-----------------------------------------------------*/
		
		/// <summary>
		/// エラー判定.
		/// </summary>
		/// <returns><c>true</c> if this instance is error the specified www.</returns>
		/// <param name="www">Www.</param>
		protected bool isError(WWW www,ref string error)
		{
			// The error text is set before any check, so callers get errorMessage even when the
			// response is fine. The method returns true for a null response, a non-empty WWW
			// error, or a null or empty body.
			error = errorMessage;
			if (www == null) {
				return true;
			}
			if (!string.IsNullOrEmpty(www.error) ) {
				return true;
			}
			if (www.text == null || www.text.Equals(string.Empty)){
				return true;
			}
			return false;
		}
		

		/// <summary>
		/// Returns true only when the response holds reload_flag with the exact value "0". It then
		/// shows a dialog whose action reloads the Opening scene, and the Finished handler stops
		/// before its success steps.
		/// </summary>
		protected bool CheckReloadFlag(Dictionary<string, string> wwwDic)
		{
			IDictionary dic = mapManager.MapParams.VariableDic;
			if(wwwDic.ContainsKey("reload_flag") 
			   && wwwDic["reload_flag"].Equals("0"))
			{
				mapManager.MapUiManager.Error(
					new UnityAction(()=>{

						Controller.LoadScene("Opening");
					}),
					null,
					LocalizationManager.Instance.GetValue("UNITY_CLIENT_TITLE"),
					string.Empty,
					(MapUtil.CheckKey("time_out_retry_header")) ? dic["time_out_retry_header"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
					(MapUtil.CheckKey("time_out_error_message")) ? errorMessage : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fires on either the server flag is_event_end or the local IsEndEvent. The dialog's
		/// button loads the event-end URL directly, without another status POST. Header and body
		/// come from the response, with localized fallbacks.
		/// </summary>
		protected bool CheckEventEnd(Dictionary<string, string> wwwDic)
		{
			IDictionary dic = mapManager.MapParams.VariableDic;
			if(MapUtil.GetBoolInDictionary("is_event_end", wwwDic) || mapManager.MapParams.IsEndEvent)
			{
				mapManager.MapUiManager.Error(
					new UnityAction(()=>{
						CallbackNoCommunication("callback_event_end");
					}),
					null,
					(MapUtil.CheckKey("ui_event_end_text")) ? dic["ui_event_end_text"].ToString() : string.Empty,
					string.Empty,
					MapUtil.CheckKeyInDictionary("event_end_header", wwwDic) ? wwwDic["event_end_header"] : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
					MapUtil.CheckKeyInDictionary("event_end_text", wwwDic) ? wwwDic["event_end_text"] : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Access is set before the POST starts so that a stale Error or TimeOut from an earlier
		/// request does not end the wait at once. CallbackStatusNoAction is called while
		/// IsCommunication is still false, so its guard lets the request through, and the flag is
		/// raised only afterwards.
		/// </summary>
		public IEnumerator CallbackNoActionEvent(UnityAction action,UnityAction retryAction)
		{
			Debug.Log("<color=lime>CallbackNoActionEvent</color>");
			this.mapManager.MapParams.CommunicationStatus = NetworkManager.Status.Access;

			CallbackStatusNoAction(true,()=>{
				retryAction();
			});
			
			this.mapManager.MapParams.IsCommunication = true;
			yield return 0;
			// Waits one frame at a time. Error or TimeOut clears the flag and ends without running
			// action; the error dialog offers retry instead. Finished keeps waiting until
			// IsCommunication is cleared elsewhere, and only then does action load the URL.
			while(this.mapManager.MapParams.IsCommunication)
			{
				switch(this.mapManager.MapParams.CommunicationStatus)
				{
				case NetworkManager.Status.NoAccess:
				case NetworkManager.Status.Access:
				case NetworkManager.Status.Finished:
					break;
				case NetworkManager.Status.Error:
				case NetworkManager.Status.TimeOut:
					Debug.Log ("COM ERROR");
					this.mapManager.MapParams.IsCommunication = false;
					yield break;
				default:
					break;
				}
				yield return 0;
			}
			action();
		}

		/// <summary>
		/// Callbacks the status not action.
		/// </summary>
		public virtual void CallbackStatusNoAction(bool isScreen = false , UnityAction retryAction = null)
		{
			
			
			IDictionary tmpVariableDic = mapManager.MapParams.VariableDic;
			Debug.Log("<color=lime>CallbackStatusNoAction</color>",this.gameObject);

			// Stops a second status request while one is marked as running. Nothing is posted and
			// retryAction is not called.
			if(this.mapManager.MapParams.IsCommunication)
			{
				Debug.Log ("<color=blue>------ COMMUNICATION ------</color>");
				return;
			}
			// Shows the connecting UI. Only the success path in the Finished handler calls
			// Disconnect; the error, reload and event-end paths leave it to their dialogs.
			mapManager.MapUiManager.Connect();
			Dictionary<string, string> postDic = GetCallbackStatusPostParam();



			#region postMethod
			// Post indexes this dictionary by status, so Finished, Error and TimeOut must all be
			// present.
			Dictionary<NetworkManager.Status,PostMethod> PostMethodDic = new Dictionary<NetworkManager.Status,PostMethod>();
			PostMethodDic[NetworkManager.Status.Finished] = 
				new PostMethod((www) =>
				               {
					Debug.Log("map status Finished");
					string error= string.Empty;
					// Incremented before the checks. If reload or event end stops the handler
					// early, the counter stays raised.
					retryCommunicationCount ++;
					if(isError(www, ref error))
					{
						mapManager.MapUiManager.Error(
							new UnityAction(()=>{
								/* リトライ */
								retryAction();
							}),
							new UnityAction(()=>{
								CallbackCommunication("callback_ui_left");
				}),
						(MapUtil.CheckKey("ui_retry")) ? tmpVariableDic["ui_retry"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),
						(MapUtil.CheckKey("ui_left_button")) ? tmpVariableDic["ui_left_button"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),
						(MapUtil.CheckKey("time_out_retry_header")) ? tmpVariableDic["time_out_retry_header"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
						(MapUtil.CheckKey("time_out_error_message")) ? errorMessage : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));
						return;
					}

					
					// Parses the body only after isError has ruled out a null or empty response.
					Dictionary<string,string> wwwDic = GetWwwDic(www);
					
					if(CheckReloadFlag(wwwDic))
					{
						return;
					}
					
					
					if(CheckEventEnd(wwwDic))
					{
						return;
					}
					
					// Success steps: ExecCount goes back to 1, so the next POST sends exec_cnt 0.
					// Move points and money history are cleared, so the next POST reports only
					// what happens after this one.
					mapManager.MapParams.ExecCount = 1;
					mapManager.MapPlayer.MovePointClear();
					retryCommunicationCount = 0;
					mapManager.MapParams.MoneyHistory.Clear();
					mapManager.MapUiManager.Disconnect(isScreen);
				});
			// Error and TimeOut handlers are identical apart from the log text. Each shows a
			// retry/home dialog whose left button runs CallbackCommunication on callback_ui_left.
			PostMethodDic[NetworkManager.Status.Error] = 
				new PostMethod((www) => {
					Debug.Log("map status Error");
					retryCommunicationCount ++;
					mapManager.MapUiManager.Error(
						new UnityAction(()=>{
							/* リトライ */
							retryAction();
						}),
						new UnityAction(()=>{
							CallbackCommunication("callback_ui_left");
			}),
					(MapUtil.CheckKey("ui_retry")) ? tmpVariableDic["ui_retry"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),
					(MapUtil.CheckKey("ui_left_button")) ? tmpVariableDic["ui_left_button"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),
					(MapUtil.CheckKey("time_out_retry_header")) ? tmpVariableDic["time_out_retry_header"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
					(MapUtil.CheckKey("time_out_error_message")) ? errorMessage : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));
					return;
				});
			PostMethodDic[NetworkManager.Status.TimeOut] = 
				new PostMethod((www) => {
					Debug.Log("map status TimeOut");
					retryCommunicationCount ++;
					mapManager.MapUiManager.Error(
						new UnityAction(()=>{
							/* リトライ */
							retryAction();
						}),
						new UnityAction(()=>{
							CallbackCommunication("callback_ui_left");
			}),
					(MapUtil.CheckKey("ui_retry")) ? tmpVariableDic["ui_retry"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),
					(MapUtil.CheckKey("ui_left_button")) ? tmpVariableDic["ui_left_button"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),
					(MapUtil.CheckKey("time_out_retry_header")) ? tmpVariableDic["time_out_retry_header"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
					(MapUtil.CheckKey("time_out_error_message")) ? errorMessage : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));

					return;
				});
			#endregion
			#region postAfterMethod
			UnityAction PostAfterMethod = new UnityAction(()=>{
				Debug.Log("map status POST AFTER ");
			});
			#endregion
			// Requires callback_status to have been in VariableDic at Initialize; otherwise
			// indexing urlDic throws before the coroutine starts.
			StartCoroutine(Post("map_status",urlDic["callback_status"],postDic,PostMethodDic,PostAfterMethod));
		}

		/// <summary>
		/// Parses a URL-encoded body. Parts without '=' are skipped, only values are unescaped, and
		/// text after a second '=' is dropped. For example, a=1&amp;b=x%20y&amp;c gives a→"1" and
		/// b→"x y". A repeated key makes Dictionary.Add throw.
		/// </summary>
		protected virtual Dictionary<string, string> GetWwwDic(WWW www)
		{
			Debug.Log("WWW "+ www.text + " " + www.text.Equals(string.Empty));
			string[] rawParams = www.text.Split('&');
			Debug.Log("WWW unescape " + Uri.UnescapeDataString(www.text));

			Dictionary<string , string > wwwDic = new Dictionary<string, string> ();
			foreach(string str in rawParams)
			{
				if(!str.Contains("="))
				{
					continue;
				}
				string [] param = str.Split('=');
				wwwDic.Add(param[0],Uri.UnescapeDataString(param[1]));
			}

			return wwwDic;
		}

		/// <summary>
		/// Builds the form fields for the status POST from the player's moves and MapParams.
		/// </summary>
		protected virtual Dictionary<string, string> GetCallbackStatusPostParam()
		{
			MapParams<T> mapCommonClass = this.mapManager.MapParams;

			Dictionary<string,string> postDic = new Dictionary<string, string>();
			int i = 0;
			// Each move point becomes movedN with the value x_y, numbered from 0 in MovePoint
			// order, for example moved0=3_4 and moved1=3_5.
			foreach(MapUtil.Point point in mapManager.MapPlayer.MovePoint)
			{
				postDic.Add("moved"+i++,point.x + "_" + point.y);
			}

			// An x of -1 marks an unset position, which is sent as the text undefined; the two
			// checks below follow the same rule.
			if(mapCommonClass.TogetherAllyPosition.x != -1)
			{
				postDic.Add("together_ally_position" , mapCommonClass.TogetherAllyPosition.x + "_" + mapCommonClass.TogetherAllyPosition.y);
			}
			else{
				postDic.Add("together_ally_position" , "undefined");
			}
			
			if(mapCommonClass.TellAllyBossPosition.x != -1)
			{
				postDic.Add("tell_ally_boss_position" , mapCommonClass.TellAllyBossPosition.x + "_" + mapCommonClass.TellAllyBossPosition.y);
			}else
			{
				postDic.Add("tell_ally_boss_position" , "undefined");
			}
			
			if(mapCommonClass.GetBountyPointPosition.x != -1)
			{
				postDic.Add("get_bounty_point_position" , mapCommonClass.GetBountyPointPosition.x + "_" + mapCommonClass.GetBountyPointPosition.y);
			}else
			{
				postDic.Add("get_bounty_point_position" , "undefined");
			}
			
			postDic.Add("is_target_search" , (mapCommonClass.IsTargetSearch) ? "true" : "undefined");
			postDic.Add("ui_highspeed_flag" , (mapCommonClass.IsHighSpeed) ? "true" : "undefined");
			postDic.Add("battle_skip_flag", (mapCommonClass.IsBattleSkip) ? "1" : "0");
			// ExecCount is reset to 1 after a success, so this field counts executions since the
			// last successful status update minus one.
			postDic.Add("exec_cnt" , (mapCommonClass.ExecCount - 1).ToString());
			postDic.Add("money_now" , mapCommonClass.MoneyNow.ToString());
			postDic.Add("token" , "undefined");
			postDic.Add("loaded" , "false");
			// Random.Range with int bounds excludes the upper bound, so the value is 1 to 999999.
			postDic.Add("rv" , UnityEngine.Random.Range(1 , 1000000).ToString());

			DateTime now = DateTime.Now;
			// Cuts the last three characters from the culture-formatted time and appends a colon
			// and the milliseconds, so the exact text depends on the current culture.
			string nowStr = now.ToString().Substring(0 , now.ToString().Length - 3) + ":" + now.Millisecond.ToString();

			postDic.Add("date" , nowStr);
			postDic.Add("retry_cnt" , retryCommunicationCount.ToString());
			
			Debug.Log("<color=lime>RETRY COUNT : "+ retryCommunicationCount +"</color>");
			
			
			IDictionary dic = mapManager.MapParams.VariableDic;

			// d_money is sent only when VariableDic has money_now; every d_ field below is always
			// sent.
			if(dic.Contains("money_now"))
			{
				postDic.Add("d_money",dic["money_now"].ToString());
			}
			postDic.Add("d_ep",mapManager.MapParams.EpNow.ToString());

			postDic.Add("d_exp",mapManager.MapParams.ExpNow.ToString());

			postDic.Add("d_money_min",mapManager.MapParams.AddMoneyMin.ToString());

			postDic.Add("d_money_max",mapManager.MapParams.AddMoneyMax.ToString());

			string moneyHistory = string.Empty;

			// Each value is followed by ", ", so 10 and 20 give "10, 20, ", and an empty history
			// gives an empty string.
			foreach(long value in mapManager.MapParams.MoneyHistory)
			{
				moneyHistory += value + ", ";
			}
			postDic.Add("d_money_history",moneyHistory);

			postDic.Add("d_move_clear_count",mapManager.MapParams.MapMoveClearCount.ToString());

			Debug.Log("POST PARAM EXEC_CNT "+ postDic["exec_cnt"]);
			return postDic;
		}

		
		/// <summary>
		/// Sends one POST under key and polls it once per frame. key must be unique among running
		/// requests, since status and data are looked up by it.
		/// </summary>
		public IEnumerator Post(string key, string url ,Dictionary<string, string> postDic , Dictionary<NetworkManager.Status, PostMethod> postMethodDic , UnityAction postAfterMethod)
		{
			Debug.Log("POST "+ key + " " + url);
			NetworkManager.RequestPostHttp (key, url, postDic, 60);
			yield return 0;
			// The forced collection runs once, one frame after the request starts.
			GC.Collect();
			while (true)
			{
				// Status is read again on each check. The final value is copied into
				// CommunicationStatus, which is what CallbackNoActionEvent watches.
				if (NetworkManager.CheckWwwAccessMode (key) != NetworkManager.Status.Access) {
					
					mapManager.MapParams.CommunicationStatus = NetworkManager.CheckWwwAccessMode (key);
					// NoAccess has no case here, so it ends the loop without running any handler.
					switch (NetworkManager.CheckWwwAccessMode (key)) {
					case NetworkManager.Status.Finished:
						{
							WWW www = NetworkManager.GetWwwData (key);
							Debug.Log("<color=lime>FINISHED SUCCESS</color>");
							postMethodDic [NetworkManager.Status.Finished].Invoke (www);
						}
						break;
					case NetworkManager.Status.TimeOut:
						{
							Debug.Log("<color=lime>TimeOut</color>");
							postMethodDic [NetworkManager.Status.TimeOut].Invoke (null);
						}
						break;
					case NetworkManager.Status.Error:
						{
							WWW www = NetworkManager.GetWwwData (key);
							Debug.Log("<color=lime>Error "+ www.error + "</color>");
							postMethodDic [NetworkManager.Status.Error].Invoke (www);
						}
						break;
					}
					break;
				}
				yield return 0;
			}
			// The request is reset only after the handler has run, and postAfterMethod runs after
			// that whatever the outcome.
			NetworkManager.ResetRequest (key);
			postAfterMethod ();
		}

		/// <summary>
		/// A cache entry in TextureDic: Access while loading, then Success with a texture or
		/// Failure with null.
		/// </summary>
		[Serializable]
		public struct TextureContainer
		{
			public Status StatusParam;
			public Texture2D Texture;
			public enum Status
			{
				None = 0,
				Access = 1,
				Success = 2,
				Failure = 3,
			}
			
			public TextureContainer(Status status , Texture2D texture)
			{
				StatusParam = status;
				Texture = texture;
			}
		}

		/// <summary>
		/// Two lookups: image key to URL through ImageDic, then URL to TextureDic. Returns null if
		/// either is missing, and also while loading or after a failure, since those entries hold
		/// no texture.
		/// </summary>
		public Texture2D GetTexture(string key)
		{
			IDictionary tmpURLDic = mapManager.MapParams.ImageDic;
			if(!tmpURLDic.Contains(key))
			{
				return null;
			}
			string url = tmpURLDic[key].ToString();
			if(!TextureDic.ContainsKey(url))
			{
				return null;
			}

			return TextureDic[url].Texture;
		}
		/// <summary>
		/// Loads the image for key once and passes the texture, or null, to method when the load
		/// ends.
		/// </summary>
		public IEnumerator LoadImage(string key , LoadImageMethod method)
		{
			Debug.LogWarning("<color=lime>" + key + " assetbundle start</color>");
			
			IDictionary tmpURLDic = mapManager.MapParams.ImageDic;
			if(!tmpURLDic.Contains(key))
			{
				Debug.LogWarning(key +" is not found.");
				if(method != null)method(null);
				yield break;
			}
			string originalUrl = tmpURLDic[key].ToString();
			// Any existing entry, even one still loading or failed, is returned at once. A second
			// call made during a load therefore gets null.
			if(TextureDic.ContainsKey(originalUrl))
			{
				if(method != null)
				{
					method(TextureDic[originalUrl].Texture);
				}
				yield break;
			}
			// The Access entry is added before the request, so calls made meanwhile take the
			// cached branch and do not start a duplicate load.
			TextureDic.Add(originalUrl,new TextureContainer(TextureContainer.Status.Access,null));
			
			// The request path is rebuilt from the file name of the stored URL, but the cache
			// stays keyed by the stored URL.
			string pathUrl = AssetBundleManager.GetUrlByFilename(AssetBundleManager.GetFilenameByUrl(originalUrl));
			AssetBundleManager.Request(pathUrl, 30, string.Empty);
			
			yield return 0;
			Texture2D tex = null;
			
			while(true)
			{
				AssetBundleManager.Status status = AssetBundleManager.GetStatus(pathUrl);
				if(status != AssetBundleManager.Status.Access)
				{
					switch(status)
					{
					case AssetBundleManager.Status.Finished:
						AssetBundle ab = AssetBundleManager.GetAssetBundle(pathUrl);
						if(ab == null)
						{
							Debug.LogWarning("AssetBundle is null. key : " + key);
							TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Failure,null);
						}
						else
						{
							Debug.Log("Success Load AssetBundle.<color=lime> key : "+key+"</color>, url : " + pathUrl);
							tex = ab.LoadMainAsset<Texture2D>();
							TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Success,tex);
							// Unload(false) frees the bundle and keeps the loaded texture alive
							// for the cache.
							ab.Unload(false);
						}
						// Every finishing status releases the request before the loop ends.
						AssetBundleManager.Release(pathUrl);
						break;
					case AssetBundleManager.Status.NoAccess:
					case AssetBundleManager.Status.TimeOut:
					case AssetBundleManager.Status.Error:
						Debug.LogError("Error Load Image " + status + " key: " + key + ", url: "+ pathUrl);
						TextureDic[originalUrl] = new TextureContainer(TextureContainer.Status.Failure,null);
						AssetBundleManager.Release(pathUrl);
						break;
					}
					break;
				}
				yield return 0;
			}
			// tex is still null on failure, so callers must handle null just as on the not-found
			// path.
			if(method != null)
			{
				method(tex);
			}
		}
	}
}
