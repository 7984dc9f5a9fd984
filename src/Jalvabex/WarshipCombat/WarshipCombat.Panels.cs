/*
 * Builds the warship battle screen's main-cannon button and dialog, action log, previous-phase
 * combat log and enemy scout panel from server dictionaries, inside one part of a partial
 * MonoBehaviour. Each method checks its inspector references first, logs a warning and skips that
 * part when one is missing, then fills text through getLang and wires buttons. The methods without
 * a dictionary set fixed labels and how dialogs open and close; the dictionary-taking methods fill
 * content and attach click handlers that post back through applyData. The listLog, listCombatLog
 * and listChildCombatLog lists hold clones made from inactive template rows, so the next call can
 * destroy them before rebuilding. Of the shared state fields, only isNewestLog and these lists are
 * written here; the rest are only read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using USnd;

namespace Jalvabex {
    namespace WarshipCombat {
        public partial class WarshipCombat: MonoBehaviour {

            /// <summary>JsonからMainCannonFireパネルの設定</summary>
            private void applyMainCannonFireData(IDictionary dictionary) {
                // Every branch below writes through these three references, so one missing
                // reference stops the whole method before any label, overlay or button is changed.
                if (MainCannonFireInfo.ButtonElement == null || MainCannonFireInfo.GameObjectDisable == null || MainCannonFireInfo.TextState == null) {
                    Debug.LogWarning("MainCannonFireInfo is not assigned.");
                    return;
                }
                // This title is used only by the common message dialogs below; the branches for
                // users with authority open DialogMainCannonFire instead.
                string title = getLang("GUILD_WARSHIP_BATTLE_CAPS_TURBO_LASER_DIALOG_FIRE_TITLE");
                // 発射中
                if (isMainCannonFire) {
                    MainCannonFireInfo.TextState.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_TURBO_LASER_FIRE");
                    // 権限ユーザー
                    if (isMainCannonFireUser) {
                        // Hiding the disable overlay leaves the button usable, and setDialogOpen
                        // binds it to DialogMainCannonFire, whose wording
                        // applyDialogMainCannonFireData picks from isMainCannonFireReady.
                        MainCannonFireInfo.GameObjectDisable.SetActive(false);
                        if (!setDialogOpen(MainCannonFireInfo.ButtonElement, DialogMainCannonFire.BaseInfo)) {
                            Debug.LogWarning("MainCannonFire setDialogOpen failed.");
                            return;
                        }
                    } else {
                        // Users without authority get the overlay, and the button only opens a
                        // common dialog saying they lack authority.
                        MainCannonFireInfo.GameObjectDisable.SetActive(true);
                        if (!setCommonDialogOpen(MainCannonFireInfo.ButtonElement, title, getLang("GUILD_WARSHIP_BATTLE_TXT_TURBO_LASER_DIALOG_NO_AUTHORITY"))) {
                            Debug.LogWarning("isMainCannonFireUser setCommonDialogOpen failed.");
                            return;
                        }
                    }
                }
                // 発射待機中
                else if(isMainCannonFireReady) {
                    // 権限ユーザー
                    if (isMainCannonFireCancelUser) {
                        // While waiting to discharge, the button label becomes abort for the user
                        // who may cancel, and the same main-cannon dialog opens.
                        MainCannonFireInfo.TextState.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_TURBO_LASER_ABORT_DISCHARGE");
                        MainCannonFireInfo.GameObjectDisable.SetActive(false);
                        if (!setDialogOpen(MainCannonFireInfo.ButtonElement, DialogMainCannonFire.BaseInfo)) {
                            Debug.LogWarning("MainCannonFire setDialogOpen failed.");
                            return;
                        }
                    } else {
                        // Other users see the waiting label and overlay, and the button opens a
                        // message dialog instead of the fire dialog.
                        MainCannonFireInfo.TextState.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_TURBO_LASER_WAIT_DISCHARGE");
                        MainCannonFireInfo.GameObjectDisable.SetActive(true);
                        if (!setCommonDialogOpen(MainCannonFireInfo.ButtonElement, title, getLang("GUILD_WARSHIP_BATTLE_TXT_TURBO_LASER_DIALOG_WAIT_DISCHARGE"))) {
                            Debug.LogWarning("isMainCannonFireCancelUser setCommonDialogOpen failed.");
                            return;
                        }
                    }
                }
                // 発射前
                else {
                    // Before firing, the overlay is always on, so the chain below only chooses
                    // which explanation the button's common dialog shows.
                    MainCannonFireInfo.TextState.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_TURBO_LASER_FIRE");
                    MainCannonFireInfo.GameObjectDisable.SetActive(true);
                    // 主砲発射不可の状態異常
                    if (isMainCannonFireCoolDown) {
                        if (!setCommonDialogOpen(MainCannonFireInfo.ButtonElement, title, getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_TURBO_LASER_COOL_DOWN"))) {
                            Debug.LogWarning("isMainCannonFireCoolDown setCommonDialogOpen failed.");
                            return;
                        }
                    } else if(nowSystemDownType == (int)CHARGE_TYPE.MAIN_CANNON) {
                        if (!setCommonDialogOpen(MainCannonFireInfo.ButtonElement, title, getLang("GUILD_WARSHIP_BATTLE_TXT_TURBO_LASER_DIALOG_SYSTEM_DOWN"))) {
                            Debug.LogWarning("SystemDown setCommonDialogOpen failed.");
                            return;
                        }
                    } else if (isMainCannonFireCoolDown) {
                        if (!setCommonDialogOpen(MainCannonFireInfo.ButtonElement, title, getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_TURBO_LASER_COOL_DOWN") + "\n" + string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_TURBO_LASER_COOL_DOWN_UNTIL"), nowRestMainCannonCoolDownTurn.ToString()))) {
                            Debug.LogWarning("SystemDown setCommonDialogOpen failed.");
                            return;
                        }
                    // OK
                    } else {
                        // Reached when no blocker applies; the button still opens only a message
                        // listing the fire requirements.
                        if (!setCommonDialogOpen(MainCannonFireInfo.ButtonElement, title, getLang("GUILD_WARSHIP_BATTLE_TXT_TURBO_LASER_FIRE_REQUIREMENT"))) {
                            Debug.LogWarning("setCommonDialogOpen failed.");
                            return;
                        }
                    }
                }
            }
                /// <summary>JsonからMainCannonダイアログの設定</summary>
            private void applyDialogMainCannonFireData(IDictionary dictionary) {
                // Without the dialog root nothing is filled, but setDialogClose below still runs.
                if (DialogMainCannonFire.BaseInfo.gameObjectElement == null) {
                    Debug.LogWarning("DialogMainCannonFire.BaseInfo.gameObjectElement is not assigned.");
                } else {
                    // Both click handlers capture this one dictionary; each adds "cancel" and
                    // clears it after posting, so the next click's Add does not throw on an
                    // existing key.
                    Dictionary<string, string> postDataDict = new Dictionary<string, string>();

                    if (DialogMainCannonFire.BaseInfo.TextTitle == null || DialogMainCannonFire.BaseInfo.TextDescription == null ||
                        DialogMainCannonFire.DialogButton.ButtonElement == null || DialogMainCannonFire.DialogButton.TextButton == null)
                    {
                        Debug.LogWarning("DialogMainCannonFire.BaseInfo is not assigned.");
                    } else {
                        DialogMainCannonFire.BaseInfo.TextTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_TURBO_LASER_DIALOG_FIRE_TITLE");
                        // The ready state turns the dialog into an abort prompt that posts
                        // cancel=1; otherwise it is a fire prompt that posts cancel=0. Both post
                        // to the same main_cannon endpoint.
                        if (isMainCannonFireReady)
                        {
                            MainCannonFireInfo.TextState.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_TURBO_LASER_ABORT_DISCHARGE");
                            DialogMainCannonFire.BaseInfo.TextDescription.text = getLang("GUILD_WARSHIP_BATTLE_TXT_TURBO_LASER_DIALOG_ABORT_DISCHARGE");
                            DialogMainCannonFire.DialogButton.TextButton.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_TURBO_LASER_ABORT_DISCHARGE");
                            // Removing old listeners first keeps repeated calls from stacking
                            // handlers, which would send one post per stacked handler on a single
                            // click.
                            DialogMainCannonFire.DialogButton.ButtonElement.onClick.RemoveAllListeners();
                            DialogMainCannonFire.DialogButton.ButtonElement.onClick.AddListener(() =>
                            {
                                AudioManager.Play("se_guild_redbutton");
                                postDataDict.Add("cancel", "1");
                                applyData("api/guild/event/warship_combat/main_cannon", postDataDict, false, false, false);
                                postDataDict.Clear();
                                DialogMainCannonFire.BaseInfo.gameObjectElement.SetActive(false);
                            });
                        } else {
                            MainCannonFireInfo.TextState.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_TURBO_LASER_FIRE");
                            DialogMainCannonFire.BaseInfo.TextDescription.text = getLang("GUILD_WARSHIP_BATTLE_TXT_TURBO_LASER_DIALOG_FIRE");
                            DialogMainCannonFire.DialogButton.TextButton.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_TURBO_LASER_FIRE");
                            DialogMainCannonFire.DialogButton.ButtonElement.onClick.RemoveAllListeners();
                            DialogMainCannonFire.DialogButton.ButtonElement.onClick.AddListener(() =>
                            {
                                AudioManager.Play("se_guild_redbutton");
                                postDataDict.Add("cancel", "0");
                                applyData("api/guild/event/warship_combat/main_cannon", postDataDict, false, false, false);
                                postDataDict.Clear();
                                DialogMainCannonFire.BaseInfo.gameObjectElement.SetActive(false);
                            });
                        }
                        // The dialog is built hidden and moved to its parent's origin; it appears
                        // only when the button bound by setDialogOpen is pressed.
                        DialogMainCannonFire.BaseInfo.gameObjectElement.SetActive(false);
                        DialogMainCannonFire.BaseInfo.gameObjectElement.transform.localPosition = Vector3.zero;
                    }
                }
            
                // A close failure is only logged; the labels and handlers set above stay in place.
                if (!setDialogClose(DialogMainCannonFire.BaseInfo, false))
                {
                    Debug.LogWarning("DialogMainCannonFire setDialogClose failed.");
                }
            }


            /// <summary>Logパネルの設定</summary>
            private void applyLog() {
                // ログボタンにバッジを表示
                if (GameObjectButtonLogBadge == null) {
                    // The badge starts hidden here; applyDialogLog turns it on from is_newest_log.
                    Debug.LogWarning("GameObjectButtonLogBadge is not assigned.");
                } else {
                    GameObjectButtonLogBadge.SetActive(false);
                }

                // ログー
                if (ButtonLog == null) {
                    Debug.LogWarning("ButtonLog is not assigned.");
                } else if (!setDialogOpen(ButtonLog, DialogLog.BaseInfo, () => {
                    if (GameObjectButtonLogBadge != null) {
                        GameObjectButtonLogBadge.SetActive(false);
                    }
                    if (DialogLog.ScrollRectElement != null) {
                        DialogLog.ScrollRectElement.verticalNormalizedPosition = 1;
                    }
                })) {
                    Debug.LogWarning("ButtonLog setDialogOpen failed.");
                }

                // Binds the log dialog's close action; a failure only logs.
                if (!setDialogClose(DialogLog.BaseInfo, false)) {
                    Debug.LogWarning("DialogLog setDialogClose failed.");
                }
             }

            /// <summary>Jsonからログダイアログの設定</summary>
            private void applyDialogLog(IDictionary dictionary) {
                // タイトル
                if (DialogLog.BaseInfo.TextTitle == null) {
                    // Only the title depends on this check; the button, list and charge sections
                    // below run either way.
                    Debug.LogWarning("DialogLog.BaseInfo.TextTitle is not assigned.");
                } else {
                    DialogLog.BaseInfo.TextTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_BATTLE_LOG_TITLE");
                }

                // 戦闘ログボタン
                if (DialogLog.DialogButton.GameObjectButton == null || DialogLog.DialogButton.ButtonElement == null || DialogLog.DialogButton.TextButton == null) {
                    Debug.LogWarning("DialogLog.DialogButton is not assigned.");
                } else {
                    // 最初のtrunは戦闘ログがないので非表示
                    DialogLog.DialogButton.GameObjectButton.SetActive(nowTurn > 1);
                    DialogLog.DialogButton.TextButton.text = getLang("CAPS_PREVIOUS_PHASE_LOG");
                    // Pressing it opens the combat log dialog scrolled to the top;
                    // applyDialogCombatLog fills that dialog's content.
                    if (!setDialogOpen(DialogLog.DialogButton.ButtonElement, DialogCombatLog.BaseInfo, () =>
                    {
                        // 戦闘ログ最上部表示
                        if (DialogCombatLog.ScrollRectElement != null)
                        {
                            DialogCombatLog.ScrollRectElement.verticalNormalizedPosition = 1;
                        }
                    }))
                    {
                        Debug.LogWarning("ButtonLog setDialogOpen failed.");
                    }
                }

                if (DialogLog.GameObjectLoopParent == null || DialogLog.GameObjectLoopChild == null
                    || DialogLog.TextLog == null || DialogLog.TextTime == null
                    || DialogLog.GameObjectImageRole == null || DialogLog.ImageRole == null)
                {
                    // Any missing list reference skips the whole rebuild, so the rows from the
                    // last successful call stay on screen.
                    Debug.LogWarning("DialogLog List is not assigned.");
                } else {
                    // 配列の削除
                    if (listLog.Count > 0)
                    {
                        // Old clones are destroyed and the list emptied before rebuilding, so rows
                        // do not pile up across calls. In Unity, Destroy takes effect at the end
                        // of the frame.
                        foreach (GameObject loopEvent in listLog)
                        {
                            UnityEngine.Object.Destroy(loopEvent);
                        }
                        listLog.Clear();
                    }
                    // 行動ログ
                    if (checkConteins(dictionary, "history", false, true)) {
                        IList historys = dictionary["history"] as IList;
                        // The template is turned on so its clones start active, and turned off
                        // after the loop so the template itself never shows as a row.
                        DialogLog.GameObjectLoopChild.SetActive(true);
                        foreach (object historysData in historys) {
                            if (!(historysData is IDictionary)) {
                                continue;
                            }
                            IDictionary history = historysData as IDictionary;
                            if (checkConteins(history, "action", false)) {
                                // Each field is written into the template and then the template is
                                // cloned, so every clone keeps its own entry's values. Missing
                                // keys are blanked so nothing carries over from the previous
                                // entry.
                                DialogLog.TextLog.text = Convert.ToString(history["action"]);
                                if (GameObjectButtonLogBadge == null) {
                                    Debug.LogWarning("GameObjectButtonLogBadge is not assigned.");
                                } else {
                                    Debug.Log("newestLog:" + Convert.ToString(history["action"]));
                                    // is_newest_log is read from the top-level dictionary, not
                                    // from the entry, so every entry with an action applies the
                                    // same value. With no such entries, the badge keeps its
                                    // earlier state.
                                    if (checkConteins(dictionary, "is_newest_log", false))
                                    {
                                        isNewestLog = Convert.ToBoolean(dictionary["is_newest_log"]);
                                        Debug.Log(isNewestLog);
                                        if (GameObjectButtonLogBadge != null)
                                        {
                                            GameObjectButtonLogBadge.SetActive(isNewestLog);
                                        }
                                    }
                                }
                            } else {
                                DialogLog.TextLog.text = string.Empty;
                            }
                            if (history.Contains("date")) {
                                // The date is shown as received, followed by a localized suffix.
                                DialogLog.TextTime.text = Convert.ToString(history["date"]) + getLang("GUILD_WARSHIP_BATTLE_CAMEL_LOG_DATE");
                            } else {
                                DialogLog.TextTime.text = string.Empty;
                            }
                            if (history.Contains("role_img")) {
                                DialogLog.GameObjectImageRole.SetActive(true);
                                // The role image is shown only when role_img is present; its
                                // sprite comes from getSpriteRole.
                                DialogLog.ImageRole.sprite = getSpriteRole(Convert.ToString(history["role_img"]));
                            } else {
                                DialogLog.GameObjectImageRole.SetActive(false);
                            }
                            // The clone goes under the list container. SetParent keeps the world
                            // transform by default, so scale and local position are reset
                            // afterwards to lay the row out like the template.
                            Transform tran = UnityEngine.Object.Instantiate(DialogLog.GameObjectLoopChild).transform;
                            tran.SetParent(DialogLog.GameObjectLoopParent.transform);
                            tran.localScale = Vector3.one;
                            tran.localPosition = Vector3.zero;
                            listLog.Add(tran.gameObject);
                        }
                        DialogLog.GameObjectLoopChild.SetActive(false);
                    }
                }

                if (DialogLog.TextChargeCommandTitle == null) {
                    Debug.LogWarning("DialogLog.TextChargeCommandTitle is not assigned.");
                } else {
                    DialogLog.TextChargeCommandTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_COMMAND");
                }
                // The five charge types are filled from the dictionary before any command button
                // is set. Each failure only logs, and the remaining calls still run. The vehicle
                // type is passed as CHARGE_TYPE_VEHICLE rather than a CHARGE_TYPE member.
                if (!setChargeInfo((int)CHARGE_TYPE.MAIN_CANNON, DialogLog.ChargeCommandShipChargeInfo.MainCannonChargeInfo, dictionary)) {
                    Debug.LogWarning("DialogLog MainCannonCharge setChargeInfo failed.");
                }
                if (!setChargeInfo((int)CHARGE_TYPE.SUB_CANNON, DialogLog.ChargeCommandShipChargeInfo.SubCannonChargeInfo, dictionary)) {
                    Debug.LogWarning("DialogLog SubCannonCharge setChargeInfo failed.");
                }
                if (!setChargeInfo((int)CHARGE_TYPE.SHIELD, DialogLog.ChargeCommandShipChargeInfo.ShieldChargeInfo, dictionary)) {
                    Debug.LogWarning("DialogLog ShieldCharge setChargeInfo failed.");
                }
                if (!setChargeInfo((int)CHARGE_TYPE.HP, DialogLog.ChargeCommandShipChargeInfo.HpChargeInfo, dictionary)) {
                    Debug.LogWarning("DialogLog HpCharge setChargeInfo failed.");
                }
                if (!setChargeInfo(CHARGE_TYPE_VEHICLE, DialogLog.ChargeCommandShipChargeInfo.VehicleChargeInfo, dictionary))
                {
                    Debug.LogWarning("DialogLog VehicleCharge setChargeInfo failed.");
                }
                if (!setChargeCommandButton((int)CHARGE_TYPE.MAIN_CANNON, DialogLog.ChargeCommandShipChargeInfo.MainCannonChargeInfo)) {
                    Debug.LogWarning("DialogLog MainCannonCharge setChargeCommandButton failed.");
                }
                if (!setChargeCommandButton((int)CHARGE_TYPE.SUB_CANNON, DialogLog.ChargeCommandShipChargeInfo.SubCannonChargeInfo)) {
                    Debug.LogWarning("DialogLog SubCannonCharge setChargeCommandButton failed.");
                }
                if (!setChargeCommandButton((int)CHARGE_TYPE.SHIELD, DialogLog.ChargeCommandShipChargeInfo.ShieldChargeInfo)) {
                    Debug.LogWarning("DialogLog ShieldCharge setChargeCommandButton failed.");
                }
                if (!setChargeCommandButton((int)CHARGE_TYPE.HP, DialogLog.ChargeCommandShipChargeInfo.HpChargeInfo)) {
                    Debug.LogWarning("DialogLog HpCharge setChargeCommandButton failed.");
                }
                if (!setChargeCommandButton(CHARGE_TYPE_VEHICLE, DialogLog.ChargeCommandShipChargeInfo.VehicleChargeInfo))
                {
                    Debug.LogWarning("DialogLog VehicleCharge setChargeCommandButton failed.");
                }
            }

            /// <summary>戦闘ログパネルの設定</summary>
            private void applyCombatLog() {
                // Sets only fixed labels; the turn numbers and entries come from
                // applyDialogCombatLog.
                if (DialogCombatLog.BaseInfo.TextTitle == null) {
                    Debug.LogWarning("DialogCombatLog.BaseInfo.TextTitle is not assigned.");
                } else {
                    DialogCombatLog.BaseInfo.TextTitle.text = getLang("CAPS_PREVIOUS_PHASE_LOG");
                }
                if (DialogCombatLog.TextNone == null) {
                    Debug.LogWarning("DialogCombatLog.TextNone is not assigned.");
                } else {
                    DialogCombatLog.TextNone.text = getLang("CAPS_NONE");
                }

                // Binds how the combat log dialog closes; a failure only logs.
                if (!setDialogClose(DialogCombatLog.BaseInfo, false)) {
                    Debug.LogWarning("DialogCombatLog setDialogClose failed.");
                }
            }

            /// <summary>Jsonから戦闘ログパネルの設定</summary>
            private void applyDialogCombatLog(IDictionary dictionary) {
                // ターン数
                if (DialogCombatLog.TextTurn == null) {
                    Debug.LogWarning("DialogCombatLog.TextTurn is not assigned.");
                } else {
                    // Example: target_combat_turn 3 with maxTurn 10 shows "3 / 10". Without the
                    // key, the previous text stays.
                    if (checkConteins(dictionary, "target_combat_turn", false)) {
                        DialogCombatLog.TextTurn.text = Convert.ToString(dictionary["target_combat_turn"]) + " / " + maxTurn.ToString();
                    }
                }

                // 次ターン前ターンボタン
                if (DialogCombatLog.GameObjectNextButton == null || DialogCombatLog.GameObjectPrevButton == null ||
                    DialogCombatLog.ButtonNext == null || DialogCombatLog.ButtonPrev == null)
                {
                    Debug.LogWarning("DialogCombatLog NextButton and PrevButton is not assigned.");
                } else {
                    // 戦闘ログが1の時は、次ターンを押しても戦闘ログはないため表示しない
                    int nextTurn = 0;
                    // A turn number that is missing or not positive stays 0 or below and hides its
                    // button. The handlers capture these locals, so each press posts the turn
                    // number read when the dialog was built.
                    int prevTurn = 0;
                    if (checkConteins(dictionary, "next_combat_turn", false)) {
                        nextTurn = Convert.ToInt32(dictionary["next_combat_turn"]);
                    }
                    if (checkConteins(dictionary, "prev_combat_turn", false)) {
                        prevTurn = Convert.ToInt32(dictionary["prev_combat_turn"]);
                    }
                    DialogCombatLog.GameObjectNextButton.SetActive(nextTurn > 0);
                    DialogCombatLog.GameObjectPrevButton.SetActive(prevTurn > 0);
                    // Old listeners are removed first so each press sends one request, even after
                    // many rebuilds.
                    DialogCombatLog.ButtonNext.onClick.RemoveAllListeners();
                    DialogCombatLog.ButtonNext.onClick.AddListener(() =>
                    {
                        Dictionary<string, string> postDataDict = new Dictionary<string, string>();
                        postDataDict.Add("target_combat_turn", nextTurn.ToString());
                        AudioManager.Play("se_sys_menu_entr");
                        // The chosen turn is posted to combat_log, and the list jumps back to the
                        // top so the new turn is read from its first entry.
                        applyData("api/guild/event/warship_combat/combat_log", postDataDict, false, false, true);
                        postDataDict.Clear();
                        // 戦闘ログ最上部表示
                        DialogCombatLog.ScrollRectElement.verticalNormalizedPosition = 1;
                    });
                    DialogCombatLog.ButtonPrev.onClick.RemoveAllListeners();
                    DialogCombatLog.ButtonPrev.onClick.AddListener(() =>
                    {
                        Dictionary<string, string> postDataDict = new Dictionary<string, string>();
                        postDataDict.Add("target_combat_turn", prevTurn.ToString());
                        AudioManager.Play("se_sys_menu_entr");
                        applyData("api/guild/event/warship_combat/combat_log", postDataDict, false, false, true);
                        postDataDict.Clear();
                        // 戦闘ログ最上部表示
                        DialogCombatLog.ScrollRectElement.verticalNormalizedPosition = 1;
                    });
                }

                // 戦闘ログ
                bool isExistsLog = false;
                // Any missing template reference skips the rebuild, so isExistsLog stays false and
                // the "none" view is shown.
                if (DialogCombatLog.GameObjectLoopParent == null || DialogCombatLog.GameObjectLoopChildMy == null || DialogCombatLog.GameObjectLoopChildEnemy == null
                    || DialogCombatLog.GameObjectLoopTextMy == null || DialogCombatLog.GameObjectLoopTextEnemy == null
                    || DialogCombatLog.GameObjectLoopChildTextMy == null || DialogCombatLog.GameObjectLoopChildTextEnemy == null
                    || DialogCombatLog.TextNameMy == null || DialogCombatLog.TextLogMy == null
                    || DialogCombatLog.TextNameEnemy == null || DialogCombatLog.TextLogEnemy == null) {
                    Debug.LogWarning("DialogCombatLog List is not assigned.");
                } else {
                    // 配列の削除
                    if (listCombatLog.Count > 0) {
                        foreach (GameObject loopEvent in listCombatLog) {
                            UnityEngine.Object.Destroy(loopEvent);
                        }
                        listCombatLog.Clear();
                    }

                    // 戦闘ログ
                    DialogCombatLog.TextNameMy.text = myGuildName;
                    DialogCombatLog.TextNameEnemy.text = enemyGuildName;
                    if (checkConteins(dictionary, "combat_log", false, true)) {
                        IList combatLogs = dictionary["combat_log"] as IList;
                        DialogCombatLog.GameObjectLoopChildMy.SetActive(true);
                        DialogCombatLog.GameObjectLoopChildEnemy.SetActive(true);
                        // Each entry becomes one row on the owner's side or the enemy's side. The
                        // two row templates are active only during this loop, so the templates
                        // themselves stay hidden.
                        foreach (object combatLogData in combatLogs) {
                            if (!(combatLogData is IDictionary)) {
                                continue;
                            }
                            IDictionary combatLog = combatLogData as IDictionary;
                            GameObject gameObject = null;
                            GameObject parentText = null;
                            GameObject gameObjectText = null;
                            Text text = null;
                            Text textMy = null;
                            // is_owner chooses the side: true uses the "My" templates and false
                            // the "Enemy" ones. Entries without is_owner make no row and do not
                            // count towards isExistsLog.
                            if (checkConteins(combatLog, "is_owner", false)) {
                                bool isOwner = Convert.ToBoolean(combatLog["is_owner"]);
                                if (isOwner == true) {
                                    gameObject = DialogCombatLog.GameObjectLoopChildMy;
                                    parentText = DialogCombatLog.GameObjectLoopTextMy;
                                    gameObjectText = DialogCombatLog.GameObjectLoopChildTextMy;
                                    text = DialogCombatLog.TextNameMy;
                                    textMy = DialogCombatLog.TextLogMy;
                                } else {
                                    gameObject = DialogCombatLog.GameObjectLoopChildEnemy;
                                    parentText = DialogCombatLog.GameObjectLoopTextEnemy;
                                    gameObjectText = DialogCombatLog.GameObjectLoopChildTextEnemy;
                                    text = DialogCombatLog.TextNameEnemy;
                                    textMy = DialogCombatLog.TextLogEnemy;
                                }

                                if (checkConteins(combatLog, "texts", false, true)) {
                                    // 配列の削除
                                    if (listChildCombatLog.Count > 0) {
                                        foreach (GameObject loopEvent in listChildCombatLog) {
                                            UnityEngine.Object.Destroy(loopEvent);
                                        }
                                        listChildCombatLog.Clear();
                                    }
                                    IList combatChildLogs = combatLog["texts"] as IList;
                                    gameObjectText.SetActive(true);
                                    foreach (object combatChildLogsData in combatChildLogs) {
                                        // Only string items make a line. Each one sets the shared
                                        // log text, then clones the line template under
                                        // parentText.
                                        if (combatChildLogsData is string) {
                                            textMy.text = Convert.ToString(combatChildLogsData);
                                            Transform tranChildText = UnityEngine.Object.Instantiate(gameObjectText).transform;
                                            tranChildText.SetParent(parentText.transform);
                                            tranChildText.localScale = Vector3.one;
                                            tranChildText.localPosition = Vector3.zero;
                                            listChildCombatLog.Add(tranChildText.gameObject);
                                        }
                                    }
                                }
                                // This is set even when texts is missing or empty, so an owner
                                // entry with no lines still produces a row.
                                isExistsLog = true;

                                // The line template is hidden before the row is cloned, so it does
                                // not appear as an extra line in any copy that contains it.
                                gameObjectText.SetActive(false);
                                Transform tran = UnityEngine.Object.Instantiate(gameObject).transform;
                                tran.SetParent(DialogCombatLog.GameObjectLoopParent.transform);
                                tran.localScale = Vector3.one;
                                tran.localPosition = Vector3.zero;
                                listCombatLog.Add(tran.gameObject);
                            }


                        }
                        DialogCombatLog.GameObjectLoopChildMy.SetActive(false);
                        DialogCombatLog.GameObjectLoopChildEnemy.SetActive(false);
                    }
                }
                if (DialogCombatLog.GameObjectList == null || DialogCombatLog.GameObjectNone == null)
                {
                    Debug.LogWarning("DialogCombatLog GameObjectList and  DialogCombatLog is not assigned.");
                } else {
                    // Entries present show the list and hide the "none" message; otherwise the
                    // reverse.
                    if (isExistsLog) {
                        DialogCombatLog.GameObjectList.SetActive(true);
                        DialogCombatLog.GameObjectNone.SetActive(false);
                    } else {
                        DialogCombatLog.GameObjectList.SetActive(false);
                        DialogCombatLog.GameObjectNone.SetActive(true);
                    }
                }
            }

            /// <summary>Jsonからシップチャージと偵察パネルの設定</summary>
            private void applyScout(IDictionary dictionary) {
                IDictionary scoutInfo = null;
                // scout_info counts only when it is a dictionary; any other value is treated as
                // absent.
                if (dictionary.Contains("scout_info") && dictionary["scout_info"] is IDictionary) {
                    scoutInfo = dictionary["scout_info"] as IDictionary;
                }
                if (EnemyShipChargeInfo.GameObjectElement == null) {
                    Debug.LogWarning("EnemyShipChargeInfo.GameObjectElement is not assigned.");
                } else {
                    // The enemy panel is shown only for a non-empty scout_info. For an empty or
                    // absent one it is hidden and everything below is skipped, leaving the earlier
                    // values in place.
                    EnemyShipChargeInfo.GameObjectElement.SetActive((scoutInfo != null && scoutInfo.Count > 0));
                }
                if (EnemyShipChargeInfo.TextScoutTitle == null) {
                    Debug.LogWarning("EnemyShipChargeInfo.TextScoutTitle is not assigned.");
                } else {
                    EnemyShipChargeInfo.TextScoutTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_SCOUT_TITLE");
                }
                // This stays 0 when sys_down_type is absent. Each setScoutCharge call is told the
                // charge is down only when its own type equals this value. Example: a value equal
                // to (int)CHARGE_TYPE.SHIELD flags the shield charge, and not the charges whose
                // types differ.
                int sysDownType = 0;

                if (scoutInfo != null && scoutInfo.Count > 0) {
                    if (checkConteins(scoutInfo, "sys_down_type", false)) {
                        sysDownType = Convert.ToInt32(scoutInfo["sys_down_type"]);
                    }
                    // hp
                    if (checkConteins(scoutInfo, "hp_charge", false)) {
                        // A missing charge key skips that charge, so it keeps whatever it showed
                        // before.
                        if (!setScoutCharge(EnemyShipChargeInfo.HpChargeInfo, (int)CHARGE_TYPE.HP, Convert.ToInt32(scoutInfo["hp_charge"]), (int)CHARGE_TYPE.HP == sysDownType)) {
                            Debug.LogWarning("s7CA6Jkri1etScoutCharge Hp is failed.");
                        }
                    }

                    // maincannon
                    if (checkConteins(scoutInfo, "main_cannon_charge", false)) {
                        if (!setScoutCharge(EnemyShipChargeInfo.MainCannonChargeInfo, (int)CHARGE_TYPE.MAIN_CANNON, Convert.ToInt32(scoutInfo["main_cannon_charge"]), (int)CHARGE_TYPE.MAIN_CANNON == sysDownType)) {
                            Debug.LogWarning("setScoutCharge MainCannon is failed.");
                        }
                    }

                    // subcannon
                    if (checkConteins(scoutInfo, "sub_cannon_charge", false)) {
                        if (!setScoutCharge(EnemyShipChargeInfo.SubCannonChargeInfo, (int)CHARGE_TYPE.SUB_CANNON, Convert.ToInt32(scoutInfo["sub_cannon_charge"]), (int)CHARGE_TYPE.SUB_CANNON == sysDownType)) {
                            Debug.LogWarning("setScoutCharge SubCannon is failed.");
                        }
                    }

                    // shield
                    if (checkConteins(scoutInfo, "shield_charge", false)) {
                        if (!setScoutCharge(EnemyShipChargeInfo.ShieldChargeInfo, (int)CHARGE_TYPE.SHIELD, Convert.ToInt32(scoutInfo["shield_charge"]), (int)CHARGE_TYPE.SHIELD == sysDownType)) {
                            Debug.LogWarning("setScoutCharge Shield is failed.");
                        }
                    }

                    // vehicle
                    if (EnemyShipChargeInfo.VehicleChargeNumInfo.TextMax == null || EnemyShipChargeInfo.VehicleChargeNumInfo.TextNow == null)
                    {
                        Debug.LogWarning("EnemyShipChargeInfo.VehicleChargeNumInfo is not assigned.");
                    } else {
                        // Example: maxEnemySallyVehicle 4 and vehicle_sally 2 show "2" and "/4". A
                        // missing vehicle_sally shows "0".
                        EnemyShipChargeInfo.VehicleChargeNumInfo.TextMax.text = "/" + maxEnemySallyVehicle.ToString();
                        if (checkConteins(scoutInfo, "vehicle_sally", false))
                        {
                            EnemyShipChargeInfo.VehicleChargeNumInfo.TextNow.text = Convert.ToString(scoutInfo["vehicle_sally"]);
                        } else {
                            EnemyShipChargeInfo.VehicleChargeNumInfo.TextNow.text = "0";
                        }
                    }

                    // 秒スカウト
                    if (EnemyShipChargeInfo.ScoutDatetime == null) {
                        Debug.LogWarning("EnemyShipChargeInfo.ScoutDatetime is not assigned.");
                    } else {
                        if (checkConteins(scoutInfo, "scout_turn_sec", false)) {
                            // The scout_turn_sec value is placed into the localized time format.
                            // Without the key, the text is cleared.
                            EnemyShipChargeInfo.ScoutDatetime.text = string.Format(getLang("GUILD_WARSHIP_BATTLE_CAMEL_ENEMY_INFO_TIME_TITLE"), scoutInfo["scout_turn_sec"]);
                        } else {
                            EnemyShipChargeInfo.ScoutDatetime.text = string.Empty;
                        }
                    }
                }
            }
        }
    }
}
