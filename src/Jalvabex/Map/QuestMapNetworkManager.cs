/*
 * Sends quest map progress to the server and applies the reply. CallbackMapEvent picks one of
 * three map event URLs from the battle skip setting and the max attack flag, then hands the load
 * to CallbackNoActionEvent. CallbackMapEventAvoid loads the avoid URL directly. CallbackStatus
 * posts the current status. On a good reply it writes the returned values into QuestMapParams
 * through UpdateValue, resets the move counters and runs the caller's finish action; on any
 * failure it shows a retry dialog that repeats the same call. errorMessage, read in Initialize, is
 * used by all three error dialogs, and retryCommunicationCount counts failures until a success
 * resets it.
 */
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Localizations;
using Jalvabex.MapBase;
using Jalvabex.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace Jalvabex.Map
{
    public class QuestMapNetworkManager : MapNetworkManager<QuestMapManager>
    {
        #region Initialize
        /// <summary>
        /// Runs the base setup first, because mapManager is read right after it. The stored text
        /// has its doubled escaped newline sequences replaced before the single ones, so a doubled
        /// sequence does not leave a stray backslash in front of the line break. If the key is
        /// absent, errorMessage keeps its previous value.
        /// </summary>
        public override void Initialize(QuestMapManager mapManager)
        {
            base.Initialize(mapManager);

            var variableDic = mapManager.QuestMapParams.VariableDic;
            if (mapManager.QuestMapParams.VariableDic.Contains("time_out_error_message"))
            {
                errorMessage = mapManager.QuestMapParams.VariableDic["time_out_error_message"].ToString().Replace("\\\\n", "\n").Replace("\\n", "\n");
            }
        }
        #endregion

        #region Communication

        #region CallBack
        //VsBattle
        public void CallbackMapEvent(bool isMaxAttack = false)
        {
            Debug.Log("CALLABACK MAP EVENT");

            // The first delegate does the load. The second calls this method again with the same
            // isMaxAttack, so a repeat sends the same variant. With battle skip on, isMaxAttack
            // chooses between the max and normal skip URLs; with it off, the flag is ignored and
            // the plain event URL is used.
            StartCoroutine(CallbackNoActionEvent(
               () =>
               {
                   if (mapManager.QuestMapParams.IsBattleSkip)
                   {
                       Debug.Log("<color=lime>BATTLE DO</color>");
                       if (isMaxAttack)
                       {
                           Controller.LoadUrl(urlDic["callback_map_event_max_skip"], null, true);
                       }
                       else
                       {
                           Controller.LoadUrl(urlDic["callback_map_event_skip"], null, true);
                       }
                   }
                   else
                   {
                       Debug.Log("<color=lime>WRITE AWAY</color>");
                       Controller.LoadUrl(urlDic["callback_map_event"], null, true);
                   }
               },
               () =>
               {
                   CallbackMapEvent(isMaxAttack);
               }
           ));
        }
        //Avoid
        public void CallbackMapEventAvoid()
        {
            //Quest+AvoidTarget
            Debug.Log("MAPEVENT AVOID");
            // Loads the avoid URL at once, with no CallbackNoActionEvent wrapper and no repeat
            // delegate.
            Controller.LoadUrl(urlDic["callback_map_event_avoid"], null, true);
        }
        //Status
        public override void CallbackStatus(bool isScreen = false, bool isEvent = false)
        {
            // Forwards to the full overload with no finish action, no extra parameters and the
            // default callback_status URL key.
            CallbackStatus(isScreen, isEvent, null);
        }
        /// <summary>
        /// Posts the status and reacts to each Post outcome through webMethodDic. Nothing is sent
        /// while QuestMapParams.IsCommunication is true; QuestMapParams.Initialize clears that flag
        /// after parsing. urlKey picks the endpoint from urlDic, so other requests can reuse this
        /// reply handling.
        /// </summary>
        public void CallbackStatus(bool isScreen = false, bool isEvent = false, UnityAction finishAction = null, Dictionary<string, string> addDic = null, string urlKey = "callback_status")
        {
            Debug.Log(string.Format("<color=lime>WRITE DO</color>"));

            var variableDic = mapManager.MapParams.VariableDic;

            if (mapManager.QuestMapParams.IsCommunication)
            {
                Debug.Log("<color=blue>------ COMMUNICATION ------</color>");
                return;
            }

            // Disconnect is called only on the success path below. The error dialogs and the
            // reload and event end returns leave the UI connected.
            mapManager.QuestMapUiManager.Connect();
            Dictionary<string, string> postParam = GetCallbackStatusPostParam();

            // Extra parameters are merged without overwriting. A key already produced by
            // GetCallbackStatusPostParam keeps its own value, and the matching addDic entry is
            // dropped.
            if (addDic != null)
            {
                foreach (KeyValuePair<string, string> targetPair in addDic)
                {
                    if (!postParam.ContainsKey(targetPair.Key))
                    {
                        postParam.Add(targetPair.Key, targetPair.Value);
                    }
                }
            }

            Dictionary<NetworkManager.Status, PostMethod> webMethodDic = new Dictionary<NetworkManager.Status, PostMethod>();
            webMethodDic[NetworkManager.Status.Finished] = (www) =>
            {
                Debug.Log("map status Finished");
                var outErrorMessage = "";
                // A reply that arrived but carries an error is handled like a network error. The
                // failure count rises, the retry button repeats this call with the same arguments,
                // and the left button calls CallbackCommunication with callback_ui_left. Each
                // label comes from the map variables when MapUtil.CheckKey finds its key, and
                // otherwise from the localized default.
                if (isError(www, ref outErrorMessage))
                {
                    retryCommunicationCount++;
                    Debug.Log("FINISHED BUT ERROR");
                    mapManager.MapUiManager.Error(() => CallbackStatus(isScreen, isEvent, finishAction, addDic, urlKey),
                                                  () => mapManager.QuestMapNetworkManager.CallbackCommunication("callback_ui_left"),
                                                  MapUtil.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),
                      MapUtil.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),
                      MapUtil.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
                      MapUtil.CheckKey("time_out_error_message") ? errorMessage : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));
                    return;
                }
                Dictionary<string, string> wwwDic = GetWwwDic(www);
                // A reload or event end reply stops here, before any param is touched. In that
                // case finishAction does not run and the counters are not reset.
                if (CheckReloadFlag(wwwDic))
                {
                    return;
                }
                if (CheckEventEnd(wwwDic))
                {
                    return;
                }
                // The move state is reset only after the values are stored. ExecCount returns to
                // 1, restarting the count QuestMapPlayer checks against ExecCountLimit, and the
                // move points, failure count and money history are cleared.
                UpdateValue(wwwDic);
                mapManager.QuestMapParams.ExecCount = 1;
                mapManager.QuestMapPlayer.MovePointClear();
                retryCommunicationCount = 0;
                mapManager.QuestMapParams.MoneyHistory.Clear();
                mapManager.QuestMapUiManager.Disconnect(isScreen);
                // finishAction runs only on this success path, after Disconnect. A caller's
                // follow-up, such as the upgrade info in QuestMapPlayer, therefore never runs
                // after a failed or aborted post.
                if (finishAction != null)
                {
                    finishAction();
                }
                // The EP exhausted notice is skipped for event posts. Otherwise it shows when
                // EpNow is below EpPlayNum; for example, 4 EP left with a play cost of 5 triggers
                // it.
                if (!isEvent && mapManager.QuestMapParams.isEpExausted())
                {
                    mapManager.QuestMapUiManager.ExaustEp();
                }
            };
            // Error and TimeOut build the same dialog as the error branch of Finished, with the
            // same retry and left button actions.
            webMethodDic[NetworkManager.Status.Error] = (www) =>
            {
                Debug.Log("map status Error");
                retryCommunicationCount++;
                mapManager.MapUiManager.Error(() => CallbackStatus(isScreen, isEvent, finishAction, addDic, urlKey),
                                              () => mapManager.QuestMapNetworkManager.CallbackCommunication("callback_ui_left"),
                                              MapUtil.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),
                  MapUtil.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),
                  MapUtil.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
                  MapUtil.CheckKey("time_out_error_message") ? errorMessage : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));
            };
            webMethodDic[NetworkManager.Status.TimeOut] = (www) =>
            {
                Debug.Log("map status TimeOut");
                retryCommunicationCount++;
                mapManager.MapUiManager.Error(() => CallbackStatus(isScreen, isEvent, finishAction, addDic, urlKey),
                                              () => mapManager.QuestMapNetworkManager.CallbackCommunication("callback_ui_left"),
                                              MapUtil.CheckKey("ui_retry") ? variableDic["ui_retry"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETRY"),
                                              MapUtil.CheckKey("ui_left_button") ? variableDic["ui_left_button"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_HOME"),
                                              MapUtil.CheckKey("time_out_retry_header") ? variableDic["time_out_retry_header"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR"),
                                              MapUtil.CheckKey("time_out_error_message") ? errorMessage : LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN"));
            };

            // Only logs; all state changes happen in the status handlers above.
            UnityAction finishMethod = () =>
            {
                Debug.Log("map status POST AFTER ");
            };

            StartCoroutine(Post("map_status",
                                urlDic[urlKey],
                                postParam,
                                webMethodDic,
                                finishMethod));
        }

        /// <summary>
        /// Copies server values into QuestMapParams. Each numeric field changes only when its key
        /// is present, so a partial reply leaves the other fields as they were. EXP and money
        /// values are read as 64-bit, the rest as 32-bit. System.Convert throws on text that is not
        /// a number or does not fit the type.
        /// </summary>
        void UpdateValue(Dictionary<string, string> wwwDic)
        {
            var variableDic = mapManager.QuestMapParams.VariableDic;
            if (wwwDic.ContainsKey("EP_now"))
            {
                mapManager.QuestMapParams.EpNow = System.Convert.ToInt32(wwwDic["EP_now"]);
            }
            if (wwwDic.ContainsKey("BP_now"))
            {
                mapManager.QuestMapParams.BpNow = System.Convert.ToInt32(wwwDic["BP_now"]);
            }
            if (wwwDic.ContainsKey("EXP_now"))
            {
                mapManager.QuestMapParams.ExpNow = System.Convert.ToInt64(wwwDic["EXP_now"]);
            }
            if (wwwDic.ContainsKey("EP_max"))
            {
                mapManager.QuestMapParams.EpMax = System.Convert.ToInt32(wwwDic["EP_max"]);
            }
            if (wwwDic.ContainsKey("BP_max"))
            {
                mapManager.QuestMapParams.BpMax = System.Convert.ToInt32(wwwDic["BP_max"]);
            }
            if (wwwDic.ContainsKey("EXP_max"))
            {
                mapManager.QuestMapParams.ExpMax = System.Convert.ToInt64(wwwDic["EXP_max"]);
            }

            if (wwwDic.ContainsKey("EP_play_num"))
            {
                mapManager.QuestMapParams.EpPlayNum = System.Convert.ToInt32(wwwDic["EP_play_num"]);
            }
            if (wwwDic.ContainsKey("EXP_play_num"))
            {
                mapManager.QuestMapParams.ExpPlayNum = System.Convert.ToInt32(wwwDic["EXP_play_num"]);
            }

            if (wwwDic.ContainsKey("money_now"))
            {
                mapManager.QuestMapParams.MoneyNow = System.Convert.ToInt64(wwwDic["money_now"]);
            }

            if (wwwDic.ContainsKey("add_money_min"))
            {
                mapManager.QuestMapParams.AddMoneyMin = System.Convert.ToInt32(wwwDic["add_money_min"]);
            }
            if (wwwDic.ContainsKey("add_money_max"))
            {
                mapManager.QuestMapParams.AddMoneyMax = System.Convert.ToInt32(wwwDic["add_money_max"]);
            }

            if (wwwDic.ContainsKey("player_search"))
            {
                mapManager.QuestMapParams.PlayerSearch = System.Convert.ToInt32(wwwDic["player_search"]);
            }
            if (wwwDic.ContainsKey("ally_help"))
            {
                mapManager.QuestMapParams.AssistAllyIndex = System.Convert.ToInt32(wwwDic["ally_help"]);
            }

            //Action
            if (wwwDic.ContainsKey("lvl"))
            {
                mapManager.QuestMapParams.Level = System.Convert.ToInt32(wwwDic["lvl"]);
            }
            if (wwwDic.ContainsKey("bounty_point"))
            {
                mapManager.QuestMapParams.BountyPoint = System.Convert.ToInt32(wwwDic["bounty_point"]);
            }
            if (wwwDic.ContainsKey("add_status_params"))
            {
                mapManager.QuestMapParams.AddStatusParams = System.Convert.ToInt32(wwwDic["add_status_params"]);
            }
            // The dialog flags are assigned on every reply, whether or not their keys are present,
            // so each reply replaces them with what MapUtil.GetKeyInDictionary returns for it.
            mapManager.QuestMapParams.IsDispDialogAttack = MapUtil.GetKeyInDictionary("is_disp_dialog_atk", wwwDic);
            mapManager.QuestMapParams.IsDispDialogAttackSkip = MapUtil.GetKeyInDictionary("is_disp_dialog_atk_skip", wwwDic);
            mapManager.QuestMapParams.IsDispDialogAttackAvoid = MapUtil.GetKeyInDictionary("is_disp_dialog_atk_avoid", wwwDic);
            mapManager.QuestMapParams.IsDispDialogAttackAvoidSkip = MapUtil.GetKeyInDictionary("is_disp_dialog_atk_avoid_skip", wwwDic);
            mapManager.QuestMapParams.IsDispDialogAttackNormal = MapUtil.GetKeyInDictionary("is_disp_dialog_atk_normal", wwwDic);
            mapManager.QuestMapParams.IsDispDialogAttackNormalSkip = MapUtil.GetKeyInDictionary("is_disp_dialog_atk_normal_skip", wwwDic);
            mapManager.QuestMapParams.IsDispDialogAttackMax = MapUtil.GetKeyInDictionary("is_disp_dialog_atk_max", wwwDic);
            mapManager.QuestMapParams.IsDispDialogAttackMaxSkip = MapUtil.GetKeyInDictionary("is_disp_dialog_atk_max_skip", wwwDic);

            // Both time fields feed the same TimeLeft: time_left when there is no chance time, and
            // chance_time for RotB and Battle. Any other value, such as an unlisted number cast in
            // QuestMapParams.Parse, only logs a warning and leaves TimeLeft unchanged.
            switch (mapManager.QuestMapParams.ChanceTimeTypeData)
            {
                case MapParams<QuestMapManager>.ChanceTimeType.None:
                    if (wwwDic.ContainsKey("time_left"))
                    {
                        mapManager.QuestMapParams.TimeLeft = System.Convert.ToInt32(wwwDic["time_left"]);
                    }
                    break;
                case MapParams<QuestMapManager>.ChanceTimeType.RotB:
                case MapParams<QuestMapManager>.ChanceTimeType.Battle:
                    if (wwwDic.ContainsKey("chance_time"))
                    {
                        mapManager.QuestMapParams.TimeLeft = System.Convert.ToInt32(wwwDic["chance_time"]);
                    }
                    break;
                default:
                    Debug.LogWarning("ChanceTimeType is invalid.");
                    break;
            }

            // The UI receives the raw reply last, after all the params above have been written.
            mapManager.QuestMapUiManager.DisplayUpdate(wwwDic);

        }
        #endregion

        #endregion
    }
}
