/*
 * Turns decoded server response dictionaries for the warship combat screen into component fields
 * and UI changes. parseAndApplyInitData handles the initial payload in a fixed order: the language
 * table first, then caps and limits, both guilds, the ship systems, the reload button and dialog
 * setup. parseAndApplyUpdateData stores the current values first and then drives the turn, charge,
 * boarding, cannon, vehicle, log and scout steps. parseAndApplyPopupData builds error or
 * overcharge confirmation dialogs whose buttons post back to the server. Values live in fields of
 * the partial class, and an absent key nearly everywhere leaves the previous field value in place
 * rather than resetting it.
 */
using Jalvabex.Chats;
using Jalvabex.Controllers;
using Jalvabex.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using USnd;

namespace Jalvabex.WarshipCombat {
    /// <summary>
    /// Warship combat.
    /// </summary>
    public partial class WarshipCombat : MonoBehaviour {

        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The initialize.
        /// </summary>
        /// <param name="dictionary"></param>
        private void parseAndApplyInitData(IDictionary dictionary) {
            // Set language file.
            if (!setLanguageConf(dictionary)) {
                // If setLanguageConf reports failure, the method logs and returns at once. None of
                // the later steps run in that case, including the reload button wiring and the BGM
                // start.
                Debug.LogError("setLanguageConf failed.");
                return;
            }

            // Max value data.
            applyMaxValueData(dictionary);

            // My guild data.
            applyMyGuildData(dictionary);

            // My guild ship data.
            applyMyGuildShipData(dictionary);

            // Enemy guild data.
            applyEnemyGuildData(dictionary);

            // Update.
            if (null == ButtonReload || null == GameObjectReloadDisable) {
                // Both the reload button and its disabling overlay must be assigned. If either is
                // missing, reload stays unwired and initialization continues with the remaining
                // steps.
                Debug.LogWarning("ButtonUpdate is not assing.");
            } else {
                // The overlay starts hidden. Each click shows it, and a timer hides it again after
                // reloadWaitMsec.
                GameObjectReloadDisable.SetActive(false);
                // Clearing earlier listeners first keeps exactly one handler on the button if
                // initialization runs again; otherwise every run would add another reload request
                // per click.
                ButtonReload.onClick.RemoveAllListeners();
                ButtonReload.onClick.AddListener(() =>
                {
                    GameObjectReloadDisable.SetActive(true);
                    AudioManager.Play("se_sys_menu_entr");
                    applyData("api/guild/event/warship_combat/reload");

                    // reloadWaitMsec is read when the button is clicked, not when the handler is
                    // created, so a value set by a later applyMaxValueData call applies to the
                    // next click.
                    StartCoroutine(waitAction(() =>
                    {
                        GameObjectReloadDisable.SetActive(false);
                    }, reloadWaitMsec));
                });
            }

            // Is title user.
            if (dictionary.Contains("is_title_user") && dictionary["is_title_user"] is bool) {
                // Only a real bool is accepted here. A string or number under this key leaves
                // isTitleUser at its previous value.
                isTitleUser = Convert.ToBoolean(dictionary["is_title_user"]);
            }

            // Dialog role.
            applyDialogRole(dictionary);

            // Combat log.
            applyCombatLog();

            // Dialog combat log.
            applyDialogCombatLog(dictionary);

            // Dialog power result.
            applyDialogPowerResult();

            // Dialog common.
            applyDialogCommon();

            // Dialog next turn.
            applyDialogNextTurn();

            // Debug
            applyDebug(dictionary);

            // BGM off
            if (dictionary.Contains("is_bgm_off") && dictionary["is_bgm_off"] is bool
                && Convert.ToBoolean(dictionary["is_bgm_off"])) {
            } else {
                // Music plays unless is_bgm_off is present, is a bool and is true. The empty
                // branch only inverts that test, so a non-bool value such as 1 still plays the
                // track.
                AudioManager.Play("bg_omit_quigons_noble_end");
            }
        }


        /// <summary>
        /// The update.
        /// </summary>
        /// <param name="dictionary"></param>
        private void parseAndApplyUpdateData(IDictionary dictionary) {
            // Get parse.
            applyNowValueData(dictionary);

            // Turn.
            applyTurnData(dictionary);

            // Power.
            applyPowerData(dictionary);

            // Dialog power.
            applyDialogPowerData(dictionary);

            // Charge.
            applyMainCannonChargeData(dictionary);
            // By this point applyNowValueData has already stored this response's values, so those
            // fields hold fresh data while the per-system charge steps run one after another and
            // the charge dialog step follows them.
            applySubCannonChargeData(dictionary);
            applyShieldChargeData(dictionary);
            applyHpChargeData(dictionary);
            applyVehicleChargeData(dictionary);

            // Dialog charge.
            applyDialogChargeData(dictionary);

            // Abordage.
            applyAbordageData(dictionary);

            // Dialog Abordage.
            applyDialogAbordageData(dictionary);

            // MainCannonFire.
            applyMainCannonFireData(dictionary);

            // Dialog MainCannonFire.
            applyDialogMainCannonFireData(dictionary);

            // Vehicle sally.
            applyVehicleSallyData(dictionary);

            // Log.
            applyLog();

            // Dialog log.
            applyDialogLog(dictionary);

            // Dialog recover.
            applyDialogRecover();

            // Scout.
            applyScout(dictionary);
        }


        /// <summary>
        /// The update.
        /// </summary>
        /// <param name="dictionary"></param>
        private void parseAndApplyVehicleData(IDictionary dictionary) {
            // Vehicle responses are passed straight to the vehicle dialog step. Unlike
            // parseAndApplyUpdateData, no current values are stored first.
            applyDialogVehicleData(dictionary);
        }


        /// <summary>
        /// The popup.
        /// </summary>
        /// <param name="dictionary"></param>
        private void parseAndApplyPopupData(IDictionary dictionary) {
            // info decides whether a common dialog is opened at all. title, description and
            // buttonList are filled by whichever case applies, and stay empty when neither an
            // error nor an overcharge confirmation is flagged.
            bool info = false;
            string title = string.Empty;
            string description = string.Empty;
            // Each button is a dictionary with a text caption and an onClickAction delegate.
            // Buttons are appended in order, cancel before OK, and the list goes to
            // openCommonDialog.
            List<Dictionary<string, object>> buttonList = new List<Dictionary<string, object>>();

            // Is success.
            bool isSuccess = true;
            // A missing is_success counts as success, so only an explicit false value leads to the
            // error dialog.
            if (dictionary.Contains("is_success")) {
                isSuccess = Convert.ToBoolean(dictionary["is_success"]);
            }

            // Error work.
            if (!isSuccess) {
                info = true;
                title = getLang("CAPS_ERROR");
                description = getLang("TXT_ERROR_OCCURED");

                // The error dialog's single button sends the player back to the combat top page
                // through the controller instead of retrying the request.
                UnityEngine.Events.UnityAction buttonAction = () =>
                {
                    Controller.LoadUrl(NetworkManager.GetUri("guild/event/warship_combat/top"));
                };
                Dictionary<string, object> toBeContinued = new Dictionary<string, object>() {
                    { "text", getLang("CAPS_OK") },
                    { "onClickAction", buttonAction }
                };
                buttonList.Add(toBeContinued);
            } else {
                // シールド過充電
                bool isOverChargedShield = false;
                // The shield and repair checks are independent. If both flags are true, the repair
                // text replaces the shield text and the list ends up with four buttons: shield
                // cancel and OK, then repair cancel and OK.
                if (dictionary.Contains("is_check_shield_over_charge_confirm")) {
                    isOverChargedShield = Convert.ToBoolean(dictionary["is_check_shield_over_charge_confirm"]);
                }
                if (isOverChargedShield) {
                    int chargePower = 0;
                    // The target amount is read as an int here but as a string in the repair
                    // branch. With the key absent, the dialog shows 0.
                    if (dictionary.Contains("over_charge_target_num")) {
                        chargePower = Convert.ToInt32(dictionary["over_charge_target_num"]);
                    }
                    // The remaining count comes from the _w key here, but it writes the same field
                    // that applyNowValueData fills from shield_over_charge_rest_cnt. Whichever
                    // response was applied last sets the value shown.
                    if (dictionary.Contains("shield_over_charge_rest_cnt_w")) {
                        nowRestShieldOverChargeCount = Convert.ToInt32(dictionary["shield_over_charge_rest_cnt_w"]);
                    }

                    info = true;
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_SHIELD_ENABLE_TITLE");
                    // The target amount and the remaining count are passed as the first and second
                    // format arguments. For example, a target of 500 with 2 overcharges left gives
                    // "500" and "2".
                    description = string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_SHIELD_ENABLE_OVERCHARGE"), chargePower.ToString(), nowRestShieldOverChargeCount.ToString());

                    // Cancel.
                    UnityEngine.Events.UnityAction buttonAction = () =>
                    {
                    };
                    // The cancel action does nothing itself; it only supplies a caption and a
                    // delegate for the dialog's button.
                    Dictionary<string, object> toBeCanceled = new Dictionary<string, object>() {
                        { "text", getLang("CAPS_CANCEL") },
                        { "onClickAction", buttonAction }
                    };
                    buttonList.Add(toBeCanceled);

                    // OK.
                    Dictionary<string, string> postDataDict = new Dictionary<string, string>();
                    // The OK request re-sends the shield charge with over_charge_flag 1 and
                    // vehicle_flag 0. addCharge is turned into text while the popup is built, so
                    // the amount sent is the one current at that moment, not when OK is pressed.
                    postDataDict.Add("action_type", ((int)Consts.NetParamType.CHARGE_SHIELD).ToString());
                    postDataDict.Add("charge_power_resource", addCharge.ToString());
                    postDataDict.Add("over_charge_flag", "1");
                    postDataDict.Add("vehicle_flag", "0");
                    buttonAction = () =>
                    {
                        applyData("api/guild/event/warship_combat/charge", postDataDict);
                        postDataDict.Clear();
                        // After posting, the shield OK also hides the common dialog's root object
                        // directly. The repair OK below has no such step.
                        DialogCommon.BaseInfo.gameObjectElement.SetActive(false);
                    };
                    Dictionary<string, object> toBePosetive = new Dictionary<string, object>() {
                        { "text", getLang("CAPS_OK") },
                        { "onClickAction", buttonAction }
                    };
                    buttonList.Add(toBePosetive);
                }

                // 修理過充電
                bool isOverChargedEp = false;
                if (dictionary.Contains("is_check_hp_over_charge_confirm")) {
                    isOverChargedEp = Convert.ToBoolean(dictionary["is_check_hp_over_charge_confirm"]);
                }
                if (isOverChargedEp) {
                    // The amount is kept as a string because it is used only as a format argument.
                    // It falls back to "0" when the key is missing.
                    string chargePower = "0";
                    if (dictionary.Contains("over_charge_target_num")) {
                        chargePower = Convert.ToString(dictionary["over_charge_target_num"]);
                    }

                    info = true;
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_REPAIR_ENABLE_TITLE");
                    description = string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_REPAIR_ENABLE_OVERCHARGE"), chargePower);

                    // Cancel.
                    UnityEngine.Events.UnityAction buttonAction = () =>
                    {
                    };
                    Dictionary<string, object> toBeCanceled = new Dictionary<string, object>() {
                        { "text", getLang("CAPS_CANCEL") },
                        { "onClickAction", buttonAction }
                    };
                    buttonList.Add(toBeCanceled);

                    // OK.
                    Dictionary<string, string> postDataDict = new Dictionary<string, string>();
                    // Same request shape as the shield confirmation, with CHARGE_HP as the action
                    // type and the addCharge value taken at build time.
                    postDataDict.Add("action_type", ((int)Consts.NetParamType.CHARGE_HP).ToString());
                    postDataDict.Add("charge_power_resource", addCharge.ToString());
                    postDataDict.Add("over_charge_flag", "1");
                    postDataDict.Add("vehicle_flag", "0");
                    buttonAction = () =>
                    {
                        applyData("api/guild/event/warship_combat/charge", postDataDict);
                        postDataDict.Clear();
                    };
                    Dictionary<string, object> toBePosetive = new Dictionary<string, object>() {
                        { "text", getLang("CAPS_OK") },
                        { "onClickAction", buttonAction }
                    };
                    buttonList.Add(toBePosetive);
                }
            }

            // openCommonDialog is called only when a case set info. A false return is only logged
            // and does not stop the reward check below.
            if (info && !openCommonDialog(title, description, buttonList)) {
                Debug.LogWarning("openCommonDialog failed. " + title);
            }

            // The reward dialog does not depend on the branches above, so one response can open
            // both a confirmation or error dialog and a power result dialog.
            bool isReward = false;
            if (dictionary.Contains("is_resource_dialog")) {
                isReward = Convert.ToBoolean(dictionary["is_resource_dialog"]);
                // This needs is_resource_dialog to be true and resource_info to pass checkConteins
                // with the true flag before its value is cast. A failed open is only logged.
                if (isReward && checkConteins(dictionary, "resource_info", true)) {
                    IDictionary resourceInfoDict = dictionary["resource_info"] as IDictionary;
                    if (!openPowerResultDialog(resourceInfoDict)) {
                        Debug.LogWarning("openPowerResultDialog failed.");
                    }
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The max value data.
        /// </summary>
        /// <param name="dictionary"></param>
        private void applyMaxValueData(IDictionary dictionary) {
            // 最大チャージ量
            if (checkConteins(dictionary, "charge_max_info", true)) {
                // Per-system charge caps come from charge_max_info. Each field is overwritten only
                // when its key passes checkConteins, so a partial payload keeps the earlier caps
                // for the other systems.
                IDictionary chargeMaxInfoDict = dictionary["charge_max_info"] as IDictionary;
                if (checkConteins(chargeMaxInfoDict, "hp_charge")) {
                    maxHpCharge = Convert.ToInt32(chargeMaxInfoDict["hp_charge"]);
                }
                if (checkConteins(chargeMaxInfoDict, "main_cannon_charge")) {
                    maxMainCannonCharge = Convert.ToInt32(chargeMaxInfoDict["main_cannon_charge"]);
                }
                if (checkConteins(chargeMaxInfoDict, "sub_cannon_charge")) {
                    maxSubCannonCharge = Convert.ToInt32(chargeMaxInfoDict["sub_cannon_charge"]);
                }
                if (checkConteins(chargeMaxInfoDict, "shield_charge")) {
                    maxShieldCharge = Convert.ToInt32(chargeMaxInfoDict["shield_charge"]);
                }
                if (checkConteins(chargeMaxInfoDict, "vehicle_charge")) {
                    maxVehicleCharge = Convert.ToInt32(chargeMaxInfoDict["vehicle_charge"]);
                }
            }

            // 最大戦力資源
            if (checkConteins(dictionary, "max_power_resource")) {
                // The remaining limits are read from the top level of the response: the resource
                // ceiling, the get range, the per-charge share and the turn count.
                maxPower = Convert.ToInt32(dictionary["max_power_resource"]);
            }
            // 最大取得数
            if (checkConteins(dictionary, "power_resource_get_max")) {
                maxGetPower = Convert.ToInt32(dictionary["power_resource_get_max"]);
            }
            // 最少取得数
            if (checkConteins(dictionary, "power_resource_get_min")) {
                minGetPower = Convert.ToInt32(dictionary["power_resource_get_min"]);
            }
            // 1チャージあたりの戦力資源量
            if (checkConteins(dictionary, "charge_one_share")) {
                oneSharePower = Convert.ToInt32(dictionary["charge_one_share"]);
            }

            // ターン最大
            if (checkConteins(dictionary, "turn_max")) {
                maxTurn = Convert.ToInt32(dictionary["turn_max"]);
            }

            // Time.
            if (checkConteins(dictionary, "jump_wait_msec")) {
                // Both waits are stored as given. reloadWaitMsec is the value the reload button's
                // timer reads on each click.
                jumpWaitMsec = Convert.ToInt32(dictionary["jump_wait_msec"]);
            }
            if (checkConteins(dictionary, "reload_wait_msec")) {
                reloadWaitMsec = Convert.ToInt32(dictionary["reload_wait_msec"]);
            }

            // 最大EP、最大BP
            if (checkConteins(dictionary, "player", true)) {
                // The player block uses server names that differ from the fields: hp_max fills
                // maxEp, amp_max fills maxBp and nextexp fills maxExp. applyNowValueData reads hp,
                // amp and now_exp from the same block into the matching current fields.
                IDictionary playerDict = dictionary["player"] as IDictionary;
                if (checkConteins(playerDict, "hp_max")) {
                    maxEp = Convert.ToInt32(playerDict["hp_max"]);
                }
                if (checkConteins(playerDict, "amp_max")) {
                    maxBp = Convert.ToInt32(playerDict["amp_max"]);
                }
                if (checkConteins(playerDict, "nextexp")) {
                    maxExp = Convert.ToInt32(playerDict["nextexp"]);
                }
            }
        }


        /// <summary>
        /// The now value data.
        /// </summary>
        /// <param name="dictionary"></param>
        private void applyNowValueData(IDictionary dictionary) {
            // チャージ量変更
            if (checkConteins(dictionary, "action_result_turn_info", true)) {
                // These are the current charge levels per ship system. Inside this block, keys are
                // tested with Contains rather than checkConteins.
                IDictionary chargeInfoDict = dictionary["action_result_turn_info"] as IDictionary;
                if (chargeInfoDict.Contains("hp_charge")) {
                    nowHpCharge = Convert.ToInt32(chargeInfoDict["hp_charge"]);
                }
                if (chargeInfoDict.Contains("main_cannon_charge")) {
                    nowMainCannonCharge = Convert.ToInt32(chargeInfoDict["main_cannon_charge"]);
                }
                if (chargeInfoDict.Contains("sub_cannon_charge")) {
                    nowSubCannonCharge = Convert.ToInt32(chargeInfoDict["sub_cannon_charge"]);
                }
                if (chargeInfoDict.Contains("shield_charge")) {
                    nowShieldCharge = Convert.ToInt32(chargeInfoDict["shield_charge"]);
                }
                if (chargeInfoDict.Contains("vehicle_charge")) {
                    nowVehicleCharge = Convert.ToInt32(chargeInfoDict["vehicle_charge"]);
                }
            }

            // 戦力資源量、EP変更
            if (checkConteins(dictionary, "power_resource")) {
                // Every value in this method is written only when its key is present.
                // Convert.ToInt32 throws on a non-numeric string, which stops the rest of the
                // update at that step.
                nowPower = Convert.ToInt32(dictionary["power_resource"]);
            }
            if (checkConteins(dictionary, "power_resource_get_cost")) {
                nowPowerCostEp = Convert.ToInt32(dictionary["power_resource_get_cost"]);
            }
            if (checkConteins(dictionary, "power_resource_max_cnt")) {
                nowPowerGetMaxCount = Convert.ToInt32(dictionary["power_resource_max_cnt"]);
            }
            if (checkConteins(dictionary, "power_resource_rest_cnt")) {
                nowPowerGetRestCount = Convert.ToInt32(dictionary["power_resource_rest_cnt"]);
            }

            // EPやBP、経験値
            if (checkConteins(dictionary, "player", true)) {
                IDictionary playerDict = dictionary["player"] as IDictionary;
                if (checkConteins(playerDict, "hp")) {
                    nowEp = Convert.ToInt32(playerDict["hp"]);
                }
                if (checkConteins(playerDict, "amp")) {
                    nowBp = Convert.ToInt32(playerDict["amp"]);
                }
                if (checkConteins(playerDict, "now_exp")) {
                    nowExp = Convert.ToInt32(playerDict["now_exp"]);
                }
                if (checkConteins(playerDict, "money")) {
                    nowMoney = Convert.ToInt32(playerDict["money"]);
                }
                if (checkConteins(playerDict, "rest_ep_h")) {
                    nowRestEpH = Convert.ToInt32(playerDict["rest_ep_h"]);
                }
                if (checkConteins(playerDict, "rest_ep_m")) {
                    nowRestEpM = Convert.ToInt32(playerDict["rest_ep_m"]);
                }
            }
            if (checkConteins(dictionary, "ep_capsule_num")) {
                nowEpCapsule = Convert.ToInt32(dictionary["ep_capsule_num"]);
            }
            if (checkConteins(dictionary, "bp_capsule_num")) {
                nowBpCapsule = Convert.ToInt32(dictionary["bp_capsule_num"]);
            }

            // チャージ量最大突破
            if (checkConteins(dictionary, "hp_charge_max")) {
                // The above-max repair cap and the shield overcharge counters come from the top
                // level, unlike the per-system levels read from action_result_turn_info.
                nowHpChargeMax = Convert.ToInt32(dictionary["hp_charge_max"]);
            }
            // シールド過充電
            if (checkConteins(dictionary, "shield_over_charge_cnt")) {
                nowShieldOverChargeCount = Convert.ToInt32(dictionary["shield_over_charge_cnt"]);
            }
            if (checkConteins(dictionary, "shield_over_charge_threshold")) {
                nowShieldOverChargeThreshold = Convert.ToInt32(dictionary["shield_over_charge_threshold"]);
            }
            if (checkConteins(dictionary, "shield_over_charge_rest_cnt")) {
                // This writes the same field as the _w key that parseAndApplyPopupData reads.
                nowRestShieldOverChargeCount = Convert.ToInt32(dictionary["shield_over_charge_rest_cnt"]);
            }
            // 派遣可能数
            if (checkConteins(dictionary, "turn_sally_vehicle_num")) {
                nowSallyVehicle = Convert.ToInt32(dictionary["turn_sally_vehicle_num"]);
            }
            // 戦力資源受け取り
            if (checkConteins(dictionary, "is_getable_power_resource")) {
                // Whether power resource can be collected is stored as a flag. A missing key keeps
                // the earlier answer.
                isPowerGet = Convert.ToBoolean(dictionary["is_getable_power_resource"]);
            }

            // チャージ関連
            if (checkConteins(dictionary, "action_result_charge_info", true)) {
                // Each system block gives charge_rest and is_charge, and all five are handled the
                // same way. A missing or non-dictionary block leaves that system's remaining
                // charge and flag unchanged.
                IDictionary chargeDict = dictionary["action_result_charge_info"] as IDictionary;

                if (checkConteins(chargeDict, "hp", true)) {
                    IDictionary subDict = chargeDict["hp"] as IDictionary;
                    if (checkConteins(subDict, "charge_rest")) {
                        nowRestHpCharge = Convert.ToInt32(subDict["charge_rest"]);
                    }
                    if (checkConteins(subDict, "is_charge")) {
                        isHpCharge = Convert.ToBoolean(subDict["is_charge"]);
                    }
                }
                if (checkConteins(chargeDict, "main_cannon", true)) {
                    IDictionary subDict = chargeDict["main_cannon"] as IDictionary;
                    if (checkConteins(subDict, "charge_rest")) {
                        nowRestMainCannonCharge = Convert.ToInt32(subDict["charge_rest"]);
                    }
                    if (checkConteins(subDict, "is_charge")) {
                        isMainCannonCharge = Convert.ToBoolean(subDict["is_charge"]);
                    }
                }
                if (checkConteins(chargeDict, "sub_cannon", true)) {
                    IDictionary subDict = chargeDict["sub_cannon"] as IDictionary;
                    if (checkConteins(subDict, "charge_rest")) {
                        nowRestSubCannonCharge = Convert.ToInt32(subDict["charge_rest"]);
                    }
                    if (checkConteins(subDict, "is_charge")) {
                        isSubCannonCharge = Convert.ToBoolean(subDict["is_charge"]);
                    }
                }
                if (checkConteins(chargeDict, "shield", true)) {
                    IDictionary subDict = chargeDict["shield"] as IDictionary;
                    if (checkConteins(subDict, "charge_rest")) {
                        nowRestShieldCharge = Convert.ToInt32(subDict["charge_rest"]);
                    }
                    if (checkConteins(subDict, "is_charge")) {
                        isShieldCharge = Convert.ToBoolean(subDict["is_charge"]);
                    }
                }
                if (checkConteins(chargeDict, "vehicle", true)) {
                    IDictionary subDict = chargeDict["vehicle"] as IDictionary;
                    if (checkConteins(subDict, "charge_rest")) {
                        nowRestVehicleCharge = Convert.ToInt32(subDict["charge_rest"]);
                    }
                    if (checkConteins(subDict, "is_charge")) {
                        isVehicleCharge = Convert.ToBoolean(subDict["is_charge"]);
                    }
                }
            }

            if (checkConteins(dictionary, "charge_command_type")) {
                nowChargeCommandType = Convert.ToInt32(dictionary["charge_command_type"]);
            }
            // クールダウン状態
            if (checkConteins(dictionary, "cool_down_turn_rest")) {
                // The remaining cooldown turns, the breakdown type, the shield-down state and the
                // cooldown flag are separate top-level keys, each stored on its own.
                nowRestMainCannonCoolDownTurn = Convert.ToInt32(dictionary["cool_down_turn_rest"]);
            }
            // 故障状態
            if (checkConteins(dictionary, "sys_down_type")) {
                nowSystemDownType = Convert.ToInt32(dictionary["sys_down_type"]);
            }
            // シールドゼロ
            if (checkConteins(dictionary, "is_shield_down")) {
                isSheldDown = Convert.ToBoolean(dictionary["is_shield_down"]);
            }
            // メインクールダウン
            if (checkConteins(dictionary, "is_cool_down")) {
                isMainCannonFireCoolDown = Convert.ToBoolean(dictionary["is_cool_down"]);
            }

            // メイン砲発射
            if (checkConteins(dictionary, "is_main_cannon_fire")) {
                // Four main cannon flags are kept apart: fired, ready, and whether this user fired
                // or cancelled. Each is read from its own key.
                isMainCannonFire = Convert.ToBoolean(dictionary["is_main_cannon_fire"]);
            }
            if (checkConteins(dictionary, "is_main_cannon_fire_ready")) {
                isMainCannonFireReady = Convert.ToBoolean(dictionary["is_main_cannon_fire_ready"]);
            }
            if (checkConteins(dictionary, "is_main_cannon_fire_user")) {
                isMainCannonFireUser = Convert.ToBoolean(dictionary["is_main_cannon_fire_user"]);
            }
            if (checkConteins(dictionary, "is_main_cannon_fire_cancel_user")) {
                isMainCannonFireCancelUser = Convert.ToBoolean(dictionary["is_main_cannon_fire_cancel_user"]);
            }

            // アボるダージュしているか
            if (checkConteins(dictionary, "is_abordage")) {
                isAbordage = Convert.ToBoolean(dictionary["is_abordage"]);
            }
            // アボるダージュ回数
            if (checkConteins(dictionary, "abordage_cnt")) {
                // abordage_cnt is stored as a string, unlike the other counters in this method.
                nowAbordageCount = Convert.ToString(dictionary["abordage_cnt"]);
            }

            // EP変換に必要なクリスタル および 現在保持クリスタル数
            if (checkConteins(dictionary, "crystal_ep", true)) {
                // The crystal cost and the crystal count both come from the crystal_ep block.
                // Either one is kept when its key is absent.
                IDictionary crystalEpDict = dictionary["crystal_ep"] as IDictionary;
                if (checkConteins(crystalEpDict, "necessary_crystal_for_ep")) {
                    nowCrystalEp = Convert.ToInt32(crystalEpDict["necessary_crystal_for_ep"]);
                }
                if (checkConteins(crystalEpDict, "total_num")) {
                    nowCrystalNum = Convert.ToInt32(crystalEpDict["total_num"]);
                }
            }

            // 派遣できるか
            if (dictionary.Contains("is_sally")) {
                // These last keys are checked with Contains only, so a value that is present but
                // null converts to false, an empty string or 0.
                isSallyVehicle = Convert.ToBoolean(dictionary["is_sally"]);
            }
            if (dictionary.Contains("sally_vehicle_serial")) {
                nowSallyVehicleSerial = Convert.ToString(dictionary["sally_vehicle_serial"]);
            }
            // 格納庫残数
            if (dictionary.Contains("hanger_cnt")) {
                nowHangerNum = Convert.ToInt32(dictionary["hanger_cnt"]);
            }
        }

        /// <summary>
        /// The turn data.
        /// </summary>
        /// <param name="dictionary"></param>
        private void applyTurnData(IDictionary dictionary) {
            // When is_change_base_info is true, the method only arms the timer and raises
            // nextTurnFlag, then returns. It does not read base_info or touch the turn and score
            // displays.
            bool nextTurn = false;
            if (dictionary.Contains("is_change_base_info")) {
                nextTurn = Convert.ToBoolean(dictionary["is_change_base_info"]);
            }

            if (nextTurn) {
                Debug.Log("check next turn.");
                // The timer start uses realtimeSinceStartup, which Unity does not scale by
                // Time.timeScale.
                timerStartTime = Time.realtimeSinceStartup;
                isTimerStartFlag = true;
                nextTurnFlag = true;
                return;
            }

            // Without a base_info dictionary, the turn fields, countdown, turn label and score
            // gauges are all left as they were.
            if (!checkConteins(dictionary, "base_info", true)) {
                Debug.LogWarning("base_info is not exist in json.");
                return;
            }

            IDictionary baseInfoDict = dictionary["base_info"] as IDictionary;
            if (checkConteins(baseInfoDict, "version")) {
                nowVersion = Convert.ToInt32(baseInfoDict["version"]);
            }
            if (checkConteins(baseInfoDict, "division")) {
                nowDivision = Convert.ToInt32(baseInfoDict["division"]);
            }
            if (checkConteins(baseInfoDict, "section")) {
                nowSection = Convert.ToInt32(baseInfoDict["section"]);
            }
            if (checkConteins(baseInfoDict, "turn")) {
                nowTurn = Convert.ToInt32(baseInfoDict["turn"]);
            }

            // ターン計測時間
            if (!baseInfoDict.Contains("turn_resttime")) {
                // The countdown starts only when turn_resttime exists and all three digit texts
                // are assigned. Otherwise nextTurnTime and the timer start keep their old values.
                Debug.LogWarning("turn_resttime is not exist in json.");
            } else if (null == TextTurnRestTime.TextMin || null == TextTurnRestTime.TextSecTens || null == TextTurnRestTime.TextSecOnes) {
                Debug.LogWarning("TextTurnRestTime is not assigned.");
            } else {
                // The value is read through double so both integer and fractional numbers are
                // accepted, then narrowed to float.
                nextTurnTime = (float)Convert.ToDouble(baseInfoDict["turn_resttime"]);
                timerStartTime = Time.realtimeSinceStartup;
                isTimerStartFlag = true;
            }

            // ターン
            if (!baseInfoDict.Contains("turn") || !dictionary.Contains("turn_max")) {
                // The label pairs base_info.turn with turn_max from the top level of this
                // response, not with the stored maxTurn, so both keys must be present. For
                // example, turn 3 with turn_max 10 shows "3 / 10".
                Debug.LogWarning("turn or turn_max is not exist in json.");
            } else if (null == TextTurn) {
                Debug.LogWarning("TextTurn is not assigned.");
            } else {
                TextTurn.text = Convert.ToString(baseInfoDict["turn"]) + " / " + Convert.ToString(dictionary["turn_max"]);
            }
            if (null == TextTurnName) {
                Debug.LogWarning("TextTurnName is not assigned.");
            } else {
                TextTurnName.text = getLang("GUILD_WARSHIP_BATTLE_TXT_TURN");
            }

            // ポイント
            if (checkConteins(dictionary, "my_win_point") && checkConteins(dictionary, "enemy_win_point")
                && null != ImageGaugeMyScore && null != ImagGaugeEnemyScore && null != TextMyScore && null != TextEnemyScore) {
                // Scores update only when both point keys exist and all four UI references are
                // assigned; otherwise the texts and gauges keep their old state.
                int myScore = Convert.ToInt32(dictionary["my_win_point"]);
                int enemyScore = Convert.ToInt32(dictionary["enemy_win_point"]);

                TextMyScore.text = myScore.ToString();
                TextEnemyScore.text = enemyScore.ToString();

                // A zero total would divide by zero, so the gauges are split evenly at 0.5 each.
                // Otherwise each fill is its share of the total: 30 against 10 gives 0.75 and
                // 0.25.
                if (myScore + enemyScore == 0) {
                    ImageGaugeMyScore.fillAmount = 0.5f;
                    ImagGaugeEnemyScore.fillAmount = 0.5f;
                } else {
                    ImageGaugeMyScore.fillAmount = (float)myScore / (myScore + enemyScore);
                    ImagGaugeEnemyScore.fillAmount = (float)enemyScore / (myScore + enemyScore);
                }
            }
        }

        /// <summary>
        /// The my guild data.
        /// </summary>
        /// <param name="dictionary"></param>
        private void applyMyGuildData(IDictionary dictionary) {
            // my_guild_info must be a dictionary. Otherwise the method logs and skips the guild
            // display, the chat IDs and the chat reset.
            if (!dictionary.Contains("my_guild_info") || !(dictionary["my_guild_info"] is IDictionary)) {
                Debug.LogWarning("my_guild_info is not exist in json.");
                return;
            }

            IDictionary myGuildDict = dictionary["my_guild_info"] as IDictionary;
            // The third argument is true for the player's own guild here and false for the enemy
            // guild in applyEnemyGuildData.
            if (!setGuildData(myGuildDict, MyGuildInfo, true)) {
                Debug.LogWarning("MyGuild setGuildData failed.");
            }

            // Init chat.
            if (checkConteins(myGuildDict, "guild_id") && checkConteins(myGuildDict, "guild_group_id")) {
                // Chat IDs are set only when both guild_id and guild_group_id are present. A
                // partial payload leaves ChatManager on any IDs it already had.
                ChatManager.LegionID = Convert.ToString(myGuildDict["guild_id"]);
                ChatManager.LegionGroupID = Convert.ToString(myGuildDict["guild_group_id"]);
            }

            // init.
            if (null != TextChat) {
                // The chat text is emptied on every call that gets past the guild check.
                TextChat.text = string.Empty;
            }
        }

        /// <summary>
        /// The my guildship data.
        /// </summary>
        /// <param name="dictionary"></param>
        private void applyMyGuildShipData(IDictionary dictionary) {
            // my_guild_ship_info must be a dictionary. Otherwise no ship system and no vehicle cap
            // is updated.
            if (!dictionary.Contains("my_guild_ship_info") || !(dictionary["my_guild_ship_info"] is IDictionary)) {
                Debug.LogWarning("my_guild_ship_info is not exist in json.");
                return;
            }

            IDictionary myGuildShipDict = dictionary["my_guild_ship_info"] as IDictionary;
            // The four systems are applied in turn. Each call gets the action type that identifies
            // it, the full response and the ship block. A failure is logged and the next system
            // still runs. Vehicles are not among these calls.
            if (!setShipSystemData((int)Consts.NetParamType.CHARGE_HP, dictionary, myGuildShipDict, MyShipInfo.HpInfo)) {
                Debug.LogWarning("Hp setShipSystemData failed.");
            }
            if (!setShipSystemData((int)Consts.NetParamType.CHARGE_MAIN, dictionary, myGuildShipDict, MyShipInfo.MainCannonInfo)) {
                Debug.LogWarning("MainCannon setShipSystemData failed.");
            }
            if (!setShipSystemData((int)Consts.NetParamType.CHARGE_SUB, dictionary, myGuildShipDict, MyShipInfo.SubCannonInfo)) {
                Debug.LogWarning("SubCannon setShipSystemData failed.");
            }
            if (!setShipSystemData((int)Consts.NetParamType.CHARGE_SHIELD, dictionary, myGuildShipDict, MyShipInfo.ShieldInfo)) {
                Debug.LogWarning("Shield setShipSystemData failed.");
            }

            // 派遣を行うことができる無人機が、戦闘開始時において搭載されている最大数
            if (checkConteins(myGuildShipDict, "vehicle_sally_num")) {
                // The own vehicle cap comes from the ship block, while the enemy cap is read from
                // the enemy guild_info block.
                maxSallyVehicle = Convert.ToInt32(myGuildShipDict["vehicle_sally_num"]);
            }
        }

        /// <summary>
        /// The enemy guildship data.
        /// </summary>
        /// <param name="dictionary"></param>
        private void applyEnemyGuildData(IDictionary dictionary) {
            // Enemy data is nested one level deeper, under enemy_guild_info and then guild_info.
            // If either level is missing or not a dictionary, the method logs and returns, leaving
            // the enemy display and maxEnemySallyVehicle unchanged.
            if (!dictionary.Contains("enemy_guild_info") || !(dictionary["enemy_guild_info"] is IDictionary)) {
                Debug.LogWarning("enemy_guild_info is not exist in json.");
                return;
            }

            IDictionary enemyGuildInfoDict = dictionary["enemy_guild_info"] as IDictionary;
            if (!enemyGuildInfoDict.Contains("guild_info") || !(enemyGuildInfoDict["guild_info"] is IDictionary)) {
                Debug.LogWarning("enemyGuildDict.guild_info is not exist in json.");
                return;
            }

            IDictionary enemyGuildDict = enemyGuildInfoDict["guild_info"] as IDictionary;
            if (!setGuildData(enemyGuildDict, EnemyGuildInfo, false)) {
                Debug.LogWarning("EnemyGuild setGuildData failed.");
            }

            // 派遣を行うことができる無人機が、戦闘開始時において搭載されている最大数
            if (checkConteins(enemyGuildDict, "vehicle_sally_num")) {
                maxEnemySallyVehicle = Convert.ToInt32(enemyGuildDict["vehicle_sally_num"]);
            }
        }
        
    }

}
