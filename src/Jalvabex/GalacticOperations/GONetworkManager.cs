/*
 * Sends the galactic operation map's turn input to the server and handles the replies. Initialize
 * copies callback URLs and the timeout text from the map variables. GetCallbackStatusPostParam
 * turns the player's move path, the pending attack and the recover flag into form fields.
 * CallbackStatus posts those fields and, on a good reply, updates player, UI and enemies and runs
 * the turn. CallbackStatusNoAction posts the same fields without applying the reply. The Callback*
 * actions wrap that lighter post in CallbackNoActionEvent, which waits for the request to settle
 * before loading their URL.
 */
using System.Collections;
using UnityEngine;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Localizations;
using Jalvabex.MapBase;
using UG = Jalvabex.MapBase.MapUtil;

namespace Jalvabex.GalacticOperations
{
	/// <summary>
	/// ギャラクティックオペレーション通信処理
	/// </summary>
	public class GONetworkManager : MapNetworkManager<GOManager>
	{
		/// <summary>
		/// Names already in urlDic keep their value, and a name absent from the map variables is
		/// skipped rather than added.
		/// </summary>
		public override void Initialize(GOManager mapManager)
		{
			base.Initialize(mapManager);
			var variableDic = mapManager.GOParams.VariableDic;

			var urlList = new string[]
				{ "callback_ui_left", "callback_ui_right", "callback_status", "callback_ep_end", "callback_hp_end"
, "callback_next", "callback_escape", "callback_event", "callback_event_cancel", "callback_battle" };

			foreach (var pamName in urlList)
			{
				if (variableDic.Contains(pamName))
				{
					if (!urlDic.ContainsKey(pamName))
					{
						urlDic.Add(pamName, variableDic[pamName].ToString());
					}
				}
			}
			if (mapManager.GOParams.VariableDic.Contains("time_out_error_message"))
			{
				// Turns escaped line breaks into real ones. The double-backslash form is replaced
				// first, so text holding \\n becomes a single newline; replacing \n first would
				// leave a stray backslash before it.
				errorMessage = mapManager.GOParams.VariableDic["time_out_error_message"].ToString().Replace(@"\\n", "\n").Replace(@"\n", "\n");
			}
			// No attack is pending until CallbackBattle records one.
			attackPattern = AttackPattern.None;
		}

		/// <summary>
		/// Chooses which battle fields GetCallbackStatusPostParam adds: Normal and Max send the
		/// target cell with the boost flag false or true, and None sends only an undefined boost
		/// flag.
		/// </summary>
		private enum AttackPattern
		{
			Normal,
			Max,
			None,
		}
		/// <summary>
		/// Set by CallbackBattle and read when the next status post is built; a successful reply
		/// resets it to None.
		/// </summary>
		private AttackPattern attackPattern;
		/// <summary>
		/// Target cell of the pending attack; it is sent only while attackPattern is Normal or Max.
		/// </summary>
		private MapUtil.Point attackPoint;

		/// <summary>
		/// Posts the opening status, then polls once per frame while IsCommunication holds. TimeOut
		/// or Error clears the flag and ends the coroutine. Any other status keeps it waiting, so
		/// otherwise it ends only when something else clears IsCommunication.
		/// </summary>
		public IEnumerator GameStart()
		{
			CallbackStatus();

			yield return 0;
			while (mapManager.GOParams.IsCommunication)
			{
				var status = mapManager.GOParams.CommunicationStatus;

				if (status == NetworkManager.Status.TimeOut
				    || status == NetworkManager.Status.Error)
				{
					mapManager.GOParams.IsCommunication = false;
					yield break;

				}
				else if (status == NetworkManager.Status.NoAccess)
				{
				}
				else if (status == NetworkManager.Status.Access)
				{
				}
				else if (status == NetworkManager.Status.Finished)
				{
				}
				yield return 0;
			}
		}

		/// <summary>
		/// Reads the URL straight from the map variables rather than from urlDic.
		/// </summary>
		public override void CallbackUiRight()
		{
			//戦略マップ右戻るボタン用のURLコントローラーを呼出す.
			Controller.LoadUrl(mapManager.GOParams.VariableDic["callback_ui_right"].ToString());
		}

		/// <summary>
		/// Records the attack so the next status post carries battle_map_enemy and the boost flag.
		/// With battle skip on, the turn is ended and the full CallbackStatus runs, which applies
		/// the reply and executes the turn. Otherwise the status is flushed without applying it,
		/// and the battle URL loads once that settles. Retry calls this method again with the same
		/// point and mode.
		/// </summary>
		public void CallbackBattle(MapUtil.Point point, bool isMaxAttack)
		{
			if (isMaxAttack)
			{
				attackPattern = AttackPattern.Max;
			}
			else
			{
				attackPattern = AttackPattern.Normal;
			}
			attackPoint = point;

			if (mapManager.GOParams.IsBattleSkip)
			{
				Debug.Log("<color=lime>write_do</color>");

				mapManager.GOPlayer.TurnEnd();
				CallbackStatus();
			}
			else
			{
				StartCoroutine(CallbackNoActionEvent(
					() =>
					{
						Debug.Log("<color=lime>CallbackNext</color>");
						Controller.LoadUrl(urlDic["callback_battle"]);
					},
					() =>
					{
						CallbackBattle(point, isMaxAttack);
					}));
			}
		}
		/// <summary>
		/// Like the Callback* methods below, this flushes pending input with a status post, then
		/// loads its URL. The dialog's retry restarts the whole method, so the post is rebuilt from
		/// the current state.
		/// </summary>
		public void CallbackEscape()
		{
			StartCoroutine(CallbackNoActionEvent(
				() =>
				{
					Debug.Log("<color=lime>CallbackNext</color>");
					Controller.LoadUrl(urlDic["callback_escape"]);
				},
				() =>
				{
					CallbackEscape();
				}));
		}
		/// <summary>
		/// The Trader OK and Trader Cancel paths differ only in the URL loaded after the flush.
		/// </summary>
		public void CallbackEvent()
		{
			StartCoroutine(CallbackNoActionEvent(
				() =>
				{
					Debug.Log("<color=lime>CallbackEvent Trader OK</color>");
					Controller.LoadUrl(urlDic["callback_event"]);
				},
				() =>
				{
					CallbackEvent();
				}));
		}
		public void CallbackEventCancel()
		{
			StartCoroutine(CallbackNoActionEvent(
				() =>
				{
					Debug.Log("<color=lime>CallbackEvent Trader Cancel</color>");
					Controller.LoadUrl(urlDic["callback_event_cancel"]);
				},
				() =>
				{
					CallbackEventCancel();
				}));
		}
		public void CallbackNext()
		{
			StartCoroutine(CallbackNoActionEvent(
				() =>
				{
					Debug.Log("<color=lime>CallbackNext</color>");
					Controller.LoadUrl(urlDic["callback_next"]);
				}, 
				() =>
				{
					CallbackNext();
				}));
		}
		public void CallbackHpEnd()
		{
			StartCoroutine(CallbackNoActionEvent(
				() =>
				{
					Debug.Log("<color=lime>CallbackHPEND</color>");
					Controller.LoadUrl(urlDic["callback_hp_end"]);
				}, 
				() =>
				{
					CallbackHpEnd();
				}));
		}
		public void CallbackEpEnd()
		{
			StartCoroutine(CallbackNoActionEvent(
				() =>
				{
					Debug.Log("<color=lime>CallbackEPEND</color>");
					Controller.LoadUrl(urlDic["callback_ep_end"]);
				}, 
				() =>
				{
					CallbackEpEnd();
				}));
		}
		/// <summary>
		/// Needs urlDic to hold callback_bp_end, which is not among the names Initialize copies.
		/// </summary>
		public void CallbackBpEnd()
		{
			StartCoroutine(CallbackNoActionEvent(
				() =>
				{
					Debug.Log("<color=lime>CallbackBPEND</color>");
					Controller.LoadUrl(urlDic["callback_bp_end"]);
				}, 
				() =>
				{
					CallbackBpEnd();
				}));
		}

		/// <summary>
		/// Full status exchange. It returns at once when GetCallbackStatusPostParam gives null,
		/// that is, while a request is in flight. Every failure path offers retry, which re-posts
		/// with the same isScreen and the default isEvent, and a left button that calls
		/// CallbackNoCommunication with callback_ui_left.
		/// </summary>
		public override void CallbackStatus(bool isScreen = false, bool isEvent = false)
		{
			var parameters = GetCallbackStatusPostParam();
			// Dialog labels come from these map variables when CheckKey reports the key, and from
			// localization otherwise. The message uses the errorMessage prepared in Initialize.
			var variableDic = mapManager.MapParams.VariableDic;
			if (parameters == null)
			{
				Debug.Log("Write Do is Canceled");
				return;
			}

			var postMethods = new System.Collections.Generic.Dictionary<Core.NetworkManager.Status, PostMethod>();

			postMethods[Core.NetworkManager.Status.Finished] = (UnityEngine.WWW www) =>
			{
				Debug.Log("map status Finished");
				var message = "";
				// A reply can arrive and still carry an error. It gets the same dialog as a
				// network failure, and the attack and move path stay in place for the retry.
				if (isError(www, ref message))
				{
					Debug.Log("FINISHED BUT ERROR");
					//　エラー処理
					mapManager.MapUiManager.Error(
						() =>
						{
							CallbackStatus(isScreen);
						},
						() =>
						{
							CallbackNoCommunication("callback_ui_left");
						},

						UG.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),

						UG.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),

						UG.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),

						UG.CheckKey("time_out_error_message") ? errorMessage
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN")
					);
					return;
				}
				// Cleared only once a good reply arrives, so a retry after an error sends the
				// attack again.
				attackPattern = AttackPattern.None;
				var deserializedData = GetWwwDic(www);

				//OPリカバリー(ｽﾃﾙｽｵﾌ→再ビルドの場合)判定
				if (CheckReloadFlag(deserializedData))
				{
					return;
				}//リカバリー終了

				if (CheckEventEnd(deserializedData))
				{
					return;
				}

				// Cleared so the next post does not send recover_button_flag again.
				mapManager.GOParams.RecoverFlag = false;

				mapManager.GOPlayer.UpdateCommunicate(deserializedData);
				mapManager.GOUiManager.UpdateCommunicate();
				mapManager.GOEnemyManager.UpdateCommunicate(deserializedData);

				// Only a reply containing turn1_action marks the game as started.
				if (deserializedData.ContainsKey("turn1_action"))
				{
					mapManager.GOParams.isGameStart = true;
				}

				mapManager.GOUiManager.Disconnect(isScreen);

				// The turn runs as its own coroutine, so MovePointClear below runs before that
				// coroutine completes.
				StartCoroutine(mapManager.GOTurnManager.Execute(deserializedData));
				mapManager.GOPlayer.MovePointClear();
			};

			// Error and TimeOut show the same dialog as a failed reply and leave attackPattern and
			// the move path untouched.
			postMethods[Jalvabex.Core.NetworkManager.Status.Error] = (UnityEngine.WWW www) =>
			{
				Debug.Log("map status Error");
				//エラー処理
				mapManager.MapUiManager.Error(
					() =>
					{
						CallbackStatus(isScreen);
					},
					() =>
					{
						CallbackNoCommunication("callback_ui_left");
					},

					UG.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString()
					: LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),

					UG.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),

					UG.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),

					UG.CheckKey("time_out_error_message") ? errorMessage
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN")
				);
			};

			postMethods[Jalvabex.Core.NetworkManager.Status.TimeOut] = (UnityEngine.WWW www) =>
			{
				Debug.Log("map status TimeOut");
				//エラー処理
				mapManager.MapUiManager.Error(
					() =>
					{
						CallbackStatus(isScreen);
					},
					() =>
					{
						CallbackNoCommunication("callback_ui_left");
					},

					UG.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString()
					: LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),

					UG.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),

					UG.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),

					UG.CheckKey("time_out_error_message") ? errorMessage
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN")
				);
			};

			UnityEngine.Events.UnityAction postAfterMethod = () =>
			{
				Debug.Log("map status POST AFTER ");
			};

			// Sent to the callback_status URL held in urlDic.
			StartCoroutine(Post("map_status", urlDic["callback_status"], parameters, postMethods, postAfterMethod));
		}

		/// <summary>
		/// Runs action only after the lighter status post settles. On TimeOut or Error the
		/// coroutine stops without running action. The dialog's retry then calls retryAction, which
		/// reruns the whole caller.
		/// </summary>
		public IEnumerator CallbackNoActionEvent(UnityEngine.Events.UnityAction action, UnityEngine.Events.UnityAction retryAction)
		{
			// Reset first, so a TimeOut or Error left over from an earlier request cannot end the
			// wait loop on its first check.
			mapManager.GOParams.CommunicationStatus = NetworkManager.Status.Access;

			CallbackStatusNoAction(true,
				() =>
					{
						retryAction();
					});
			// Set after the post is started, not before. GetCallbackStatusPostParam returns null
			// while IsCommunication is true, and setting it first would cancel the post.
			mapManager.GOParams.IsCommunication = true;
			yield return 0;
			// Ends normally only when something else clears IsCommunication, after which action
			// runs.
			while (mapManager.GOParams.IsCommunication)
			{
				var status = mapManager.GOParams.CommunicationStatus;

				if (status == NetworkManager.Status.TimeOut
				    || status == NetworkManager.Status.Error)
				{
					mapManager.GOParams.IsCommunication = false;
					yield break;

				}
				else if (status == NetworkManager.Status.NoAccess)
				{
				}
				else if (status == NetworkManager.Status.Access)
				{
				}
				else if (status == NetworkManager.Status.Finished)
				{
				}
				yield return 0;
			}

			action();
		}

		/// <summary>
		/// 通信残り処理用.
		/// </summary>
		public override void CallbackStatusNoAction(bool isScreen = false, UnityEngine.Events.UnityAction retryAction = null)
		{
			// Posts the same fields as CallbackStatus, but on success it only clears the attack,
			// disconnects the UI and clears the move path; the reply is not parsed and no turn
			// runs. This guard reads MapParams, while GetCallbackStatusPostParam reads GOParams.
			if (mapManager.MapParams.IsCommunication)
			{
				Debug.Log("<color=blue>------ COMMUNICATION ------</color>");
				return;
			}
			var variableDic = mapManager.MapParams.VariableDic;
			var parameters = GetCallbackStatusPostParam();

			if (parameters == null)
			{
				Debug.Log("Write Do is Canceled");
				return;
			}

			mapManager.MapUiManager.Connect();

			var postMethods = new System.Collections.Generic.Dictionary<Core.NetworkManager.Status, PostMethod>();

			postMethods[Core.NetworkManager.Status.Finished] = (UnityEngine.WWW www) =>
			{
				Debug.Log("map status Finished");
				var message = "";
				if (isError(www, ref message))
				{
					Debug.Log("FINISHED BUT ERROR");
					//　エラー処理
					mapManager.MapUiManager.Error(
						() =>
						{
							retryAction();
						},
						() =>
						{
							CallbackNoCommunication("callback_ui_left");
						},

						UG.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),

						UG.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),

						UG.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),

						UG.CheckKey("time_out_error_message") ? errorMessage
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN")
					);
					return;
				}
				// エラーなし
				attackPattern = AttackPattern.None;
				// CallbackNoActionEvent always passes true for isScreen here.
				mapManager.GOUiManager.Disconnect(isScreen);
				mapManager.GOPlayer.MovePointClear();
			};

			postMethods[Core.NetworkManager.Status.Error] = (UnityEngine.WWW www) =>
			{
				Debug.Log("map status Error");
				//エラー処理
				mapManager.MapUiManager.Error(
						() =>
						{
							retryAction();
						},
						() =>
						{
							CallbackNoCommunication("callback_ui_left");
						},

						UG.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),

						UG.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),

						UG.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),

						UG.CheckKey("time_out_error_message") ? errorMessage
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN")
					);
			};

			postMethods[Core.NetworkManager.Status.TimeOut] = (UnityEngine.WWW www) =>
			{
				//エラー処理
				mapManager.MapUiManager.Error(
						() =>
						{
							retryAction();
						},
						() =>
						{
							CallbackNoCommunication("callback_ui_left");
						},

						UG.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString()
						: LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),

						UG.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),

						UG.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString()
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),

						UG.CheckKey("time_out_error_message") ? errorMessage
							: LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN")
					);

				Debug.Log("map status TimeOut");
			};

			UnityEngine.Events.UnityAction postAfterMethod = () =>
			{
				Debug.Log("map status POST AFTER ");
			};

			StartCoroutine(Post("map_status", urlDic["callback_status"], parameters, postMethods, postAfterMethod));
		}

		/// <summary>
		/// Builds the form fields for a status post, or returns null while a request is in flight.
		/// It also calls GOUiManager.Connect before building the fields.
		/// </summary>
		protected override System.Collections.Generic.Dictionary<string, string> GetCallbackStatusPostParam()
		{
			Debug.Log("<color=lime>Override WRITE DO</color>");
			var gOParams = mapManager.GOParams;
			if (mapManager.GOParams.IsCommunication)
			{
				Debug.Log("<color=blue>------ COMMUNICATION NOW ------</color>");
				return null;
			}
			mapManager.GOUiManager.Connect();

			var returnDictionary = new System.Collections.Generic.Dictionary<string, string>();

			//移動
			int index = 0;
			// A one-point path means no move, so no moved fields are sent. The first point goes as
			// moved0=undefined and each later point as x_y; for example (3,4),(3,5),(4,5) gives
			// moved0=undefined, moved1=3_5, moved2=4_5.
			if (mapManager.GOPlayer.MovePoint.Count > 1)
			{
				foreach (MapUtil.Point point in mapManager.GOPlayer.MovePoint)
				{
					if (index == 0)
					{
						returnDictionary.Add("moved" + index, "undefined");
					}
					else
					{
						returnDictionary.Add("moved" + index, point.x.ToString() + "_" + point.y.ToString());
					}
					index++;
				}
			}

			returnDictionary.Add("ui_minimap_flag", gOParams.IsHighSpeed ? "true" : "undefined");
			returnDictionary.Add("action_card", "1");   // ← ギャラオペは1固定

			returnDictionary.Add("ui_highspeed_flag", gOParams.IsHighSpeed ? "true" : "undefined");
			// Battle skip is sent as 1 or 0, unlike the true/undefined flags around it.
			returnDictionary.Add("battle_skip_flag", gOParams.IsBattleSkip ? "1" : "0");

			//アタック関連
			switch (attackPattern)
			{
				// An attack on (7,2) sends battle_map_enemy=7_2; Max sends battle_boost_flag=true
				// and Normal sends false.
				case AttackPattern.Normal:
					returnDictionary.Add("battle_map_enemy", attackPoint.x.ToString() + "_" + attackPoint.y.ToString());
					returnDictionary.Add("battle_boost_flag", "false");
					break;
				case AttackPattern.Max:
					returnDictionary.Add("battle_map_enemy", attackPoint.x.ToString() + "_" + attackPoint.y.ToString());
					returnDictionary.Add("battle_boost_flag", "true");
					break;
				// With no pending attack, only the boost flag is sent, as undefined, and no
				// target.
				case AttackPattern.None:
				default:
					returnDictionary.Add("battle_boost_flag", "undefined");
					break;
			}

			//HP回復
			if (gOParams.RecoverFlag)
			{
				// Sent while RecoverFlag is set. A successful CallbackStatus clears it, but
				// CallbackStatusNoAction does not, so it is sent again on the next post.
				returnDictionary.Add("recover_button_flag", "true");
				returnDictionary.Add("recover_card", mapManager.GOPlayer.Index.ToString());
			}
			// These fixed fields go with every post.
			returnDictionary.Add("dummy", "333");
			returnDictionary.Add("token", "undefined");
			returnDictionary.Add("loaded", "false");

			return returnDictionary;
		}
	}
}
