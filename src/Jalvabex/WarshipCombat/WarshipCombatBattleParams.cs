/*
 * Fetches the battle's configuration JSON from the server and exposes it to the other battle
 * components through static dictionaries and tuning fields. Initialize calls GetJson, which picks
 * the endpoint from an optional "json" scene parameter. GetJson then runs GetJsonFromServer, which
 * polls NetworkManager until the request ends. Finished checks the response and marks success.
 * After success, Initialize splits the response into the "variable" and "image" dictionaries, and
 * Parse overrides defaults from the variables. On any failure a shared error dialog offers OK,
 * which reloads the scene, or Retry, which restarts the manager's Initialize.
 */
using UnityEngine;
using USnd;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Core;
using MiniJSON;
using Jalvabex.Localizations;

namespace Jalvabex.WarshipCombat
{
	public class WarshipCombatBattleParams : MonoBehaviour
	{
		[Header("Editor")]
		public TextAsset              JsonFile;
		public bool                   IsGetJsonByHTTP;
		public string                 SaveFileName;
		public int                    OpenSocialViewID;
		public Environment            EnvironmentParam;

		/// <summary>
		/// Raw response text; it stays empty unless Finished accepted the response.
		/// </summary>
		private string                jsonString;
		/// <summary>
		/// Set true only by Finished on an accepted response, and reset at the start of every
		/// Initialize.
		/// </summary>
		public bool					  isCommunicationSuccess = false;

		/// <summary>
		/// Created on the first error and reused after that, so repeated errors show the same
		/// dialog.
		/// </summary>
		private AlertDialog           errorDialog;

		public enum Environment
		{
			dev,
			kida
		}

		[Header("Params")]
		public static float WaitForNextTurnTime = 1.0f;
		public static float CrossFadeTime       = 0.4f;


		private string Url = string.Empty;

		/// <summary>
		/// Null until Initialize succeeds, and cleared again in OnDestroy, so readers must run
		/// after initialization.
		/// </summary>
		public static IDictionary VariableDic { get; private set; }
		public static IDictionary ImageDic { get; private set; }

		public static Dictionary<string, string> AddImageDic;

		public static Dictionary<string, string> ImageTestDic { get; private set; }

		void OnDestroy()
		{
			VariableDic = null;
			ImageDic = null;
		}




		public IEnumerator Initialize()
		{
			jsonString = string.Empty;
			// Resetting here lets a Retry start clean, without stale text or a leftover success
			// flag.
			isCommunicationSuccess = false;

			//JSON取得
			yield return StartCoroutine(GetJson());

			if (!isCommunicationSuccess)
				yield break;


			// The response must hold top-level "variable" and "image" objects; AddImageDic starts
			// empty on every run.
			var allDic = (IDictionary)Json.Deserialize(jsonString);

			VariableDic      = (IDictionary)allDic["variable"];
			ImageDic         = (IDictionary)allDic["image"];
			AddImageDic		 = new Dictionary<string, string>();

			//パラメータセッティング
			Parse();

		}

		public string JumpUrl;

		private void Parse()
		{
			// Example: "wait_for_next_turn_time": "1.5" sets 1.5f; "abc" fails TryParse and leaves
			// 1.0f.
			SetFloatParams(ref WaitForNextTurnTime, "wait_for_next_turn_time");
			SetFloatParams(ref CrossFadeTime, "cross_fade_time");

			SetStringParams(ref JumpUrl, "callback_jump");
		}

		public static void SetFloatParams(ref float param, string key)
		{
			double result = 0.0;

			if (CheckKey(key) && Double.TryParse(VariableDic[key].ToString(), out result))
			{
				param = (float)result;
			}
		}

		public static void SetStringParams(ref string param, string key)
		{
			if (CheckKey(key))
			{
				param = VariableDic[key].ToString();
			}
		}

		/// <summary>
		/// Requires VariableDic to be set already; a key present with a null value counts as
		/// missing.
		/// </summary>
		public static bool CheckKey(string key)
		{
			if (VariableDic.Contains(key) && VariableDic[key] != null)
			{
				return true;
			}

			return false;
		}


		private IEnumerator GetJson()
		{
			string sceneParams = string.Empty;

			// The scene's "json" parameter only chooses the endpoint; the battle data always comes
			// from the server.
			if (Controller.IsAvailable && Controller.SceneParams.ContainsKey("json"))
			{
				sceneParams = (string)Controller.SceneParams["json"];
			}

			if (!string.IsNullOrEmpty(sceneParams))
			{
				IDictionary allDic = null;

				try
				{
					allDic = Json.Deserialize(sceneParams) as IDictionary;
				}
				catch (Exception e)
				{
					Debug.LogError("OverFlowException " + e.Message);
					allDic = null;
				}

				if (allDic != null)
				{
					var variableDic = (IDictionary)allDic["variable"];
					// The default endpoint is used when no json is given, when it fails to parse,
					// or when callback_api is absent.
					if (variableDic != null && variableDic.Contains("callback_api"))
					{
						Url = variableDic["callback_api"].ToString();
						Debug.Log("CALLBACK API SET!!");
					}
					else
					{
						Debug.Log("CALLBACK API UNSET!!");
						Url = "api/guild/event/warship_combat/warship_combat_battle?";
					}
				}
				else 
				{
					Debug.Log("deserialize failure ");
					Url = "api/guild/event/warship_combat/warship_combat_battle?";
				}


			}
			else //JSONがセットされていないときはデフォルトのURLを使用する
			{
				Url = "api/guild/event/warship_combat/warship_combat_battle?";
			}


			Debug.Log("<color=lime>GET JSON </color>");

			//Destination作成
			string destination = Core.NetworkManager.GetUri(Url);

			Debug.Log("DEST " + destination);

			//JSON取得
			var coroutine = GetJsonFromServer(destination);
			yield return StartCoroutine(coroutine);
			// Reads the string that GetJsonFromServer yielded last, which is left in the
			// iterator's Current.
			jsonString = (string)coroutine.Current;

			Debug.Log("params " + jsonString);
		}

		public IEnumerator GetJsonFromServer(string url)
		{
			string                             jsonCode  = string.Empty;
			bool                               isCommunication  = true;

			// The "warship_combat_json" key ties together the request, its status polls, the data
			// read and the reset.
			NetworkManager.RequestHttp("warship_combat_json",url, null, 60);

			Debug.Log("Get Json " + url);

			// Waits one frame before the first status check.
			yield return 0;

			while (true)
			{
				NetworkManager.Status networkStatus = NetworkManager.CheckWwwAccessMode("warship_combat_json");

				switch (networkStatus)
				{
					case NetworkManager.Status.Finished:
						jsonCode = Finished();
						isCommunication         = false;
						break;

					case NetworkManager.Status.TimeOut:
						Error("UNITY_CLIENT_ERROR_NETWORK_TIMEOUT");
						isCommunication         = false;
						break;

					case NetworkManager.Status.NoAccess:
						Debug.Log("No Access ...");
						isCommunication         = false;
						// NoAccess ends the loop with no dialog and no success flag, so Initialize
						// simply stops.
						break;

					case NetworkManager.Status.Access:
						Debug.Log("Access ...");
						// While the request is in progress, the status is checked every 0.1
						// seconds; every other status ends the loop.
						yield return new WaitForSeconds(0.1f);
						break;

					case NetworkManager.Status.Error:
						Error("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION");
						isCommunication         = false;
						break;
				}

				if (!isCommunication)
				{
					NetworkManager.ResetRequest("warship_combat_json");

					break;
				}
			}

			// The last yield hands back the response, which is empty unless Finished accepted it.
			yield return jsonCode;
		}

		private            string Finished()
		{
			IDictionary result             = null;
			bool        isError            = false;
			string      errorKey           = string.Empty;

			var         jsonString         = NetworkManager.GetWwwData("warship_combat_json").text;

			Debug.Log("JSON CODE " + jsonString);

			if (!string.IsNullOrEmpty(jsonString))
			{
				result = Json.Deserialize(jsonString) as IDictionary;
			}
			else
			{
				isError = true;
			}

			if (result == null)
			{
				isError = true;
			}

			// MiniJSON gives whole numbers as long. Example: code 404 is at least 300 and counts
			// as an error; code 200 passes.
			if (result != null && result.Contains("code") && result["code"] is long)
			{
				var code = Convert.ToInt32(result["code"]);
				if (code >= 300)
				{
					isError = true;
				}

				if (result.Contains("message") && result["message"] is string)
				{
					errorKey = Convert.ToString(result["message"]);
				}
			}

			if (isError)
			{
				createErrorDialog();
				// The server message is used as a localization key, and the generic communication
				// error is the fallback text.
				errorDialog.Detail = LocalizationManager.Instance.GetValue(errorKey, false, LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION", false));
				errorDialog.Show();
				return string.Empty;
			}
			else
			{
				isCommunicationSuccess = true;

				return jsonString;
			}
		}

		private void Error(string errorKey)
		{
			createErrorDialog();
			errorDialog.Detail = LocalizationManager.Instance.GetValue(errorKey, false);
			errorDialog.Show();
			// Unlike the response-error path in Finished, network errors also end the Controller's
			// processing state.
			Controller.EndProcessing();
		}

		private void createErrorDialog()
		{
			if (errorDialog != null)
			{
				return;
			}

			errorDialog = AlertDialog.Create();
			errorDialog.Title = Localization.StringConsts.Error;
			errorDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
				true,
				Localization.StringConsts.OK,
				() =>
				{
					Controller.LoadScene("WarshipCombat", null, true);
				});
			errorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(
				false,
				string.Empty);
			errorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				true,
				Localization.StringConsts.Retry,
				() =>
				{
					// Retry runs the manager's Initialize again, which fetches this JSON once
					// more.
					StartCoroutine(WarshipCombatBattleManager.Instance.Initialize());
				});
			errorDialog.Cancelable = false;
		}
	}
}
