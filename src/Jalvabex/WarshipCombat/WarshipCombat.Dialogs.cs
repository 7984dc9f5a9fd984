/*
 * Sets up and wires the warship-combat dialogs for this partial MonoBehaviour: the scout charge
 * gauges, the role dialog, the power result, recovery and next-turn dialogs, and a shared common
 * dialog. The apply* methods prepare these dialogs at setup. Each one null-checks its serialized
 * UI references, logs a warning for any part it cannot fill, hides the dialog at its parent's
 * origin, sets localized texts through getLang, and passes the base info to setDialogClose.
 * setDialogOpen and setCommonDialogOpen bind a launcher button that shows a dialog on click, and
 * the close handlers play WindowClose and finish the close through coroutines. Row objects are
 * cloned from a template child and tracked in listRole or listResetCommonDialogButton so that
 * later calls can destroy or reset them.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using USnd;
using Jalvabex.Controllers;
using Jalvabex.Core;

namespace Jalvabex.WarshipCombat
{
	public partial class WarshipCombat : MonoBehaviour
	{
        /// <summary>
        /// 偵察機情報を設定
        /// </summary>
        /// <param name="scoutInfo">偵察機情報</param>
        /// <param name="chargeType">チャージ種別</param>
        /// <param name="chargeNum">チャージ数</param>
        /// <param name="isSystemDown">システムダウン中</param>
        private bool setScoutCharge(ScoutSettings scoutInfo, int chargeType, int chargeNum, bool isSystemDown)
        {
            // The four widgets used by every charge type are checked first, so a false return here
            // means nothing on the scout display has changed.
            if (scoutInfo.ImageGauge == null
                || scoutInfo.ChargeNumInfo.TextNow == null
                || scoutInfo.GameObjectSystemDown == null
                || scoutInfo.TextSystemDown == null)
            {
                Debug.LogWarning("scoutInfo is not assigned.");
                return false;
            }

            // chargeMax is read only in the HP, sub cannon and shield branches. An unmatched
            // chargeType leaves the gauges as they were, but the percentage text and overlay below
            // are still updated and the method returns true.
            int chargeMax = 0;
            switch (chargeType)
            {
                case CHARGE_TYPE_HP:
                    chargeMax = maxHpCharge;
                    // The fill is a plain float ratio: for example, 30 of a maximum of 60 gives
                    // 0.5. Because the division is in float, a zero maximum yields infinity or NaN
                    // rather than throwing.
                    scoutInfo.ImageGauge.fillAmount = (float)chargeNum / (float)chargeMax;
                    break;
                case CHARGE_TYPE_MAIN_CANNON:
                    chargeMax = maxMainCannonCharge;
                    // Only the main cannon layout needs the stock and background images, so they
                    // are checked here and not with the shared widgets. Failing this check returns
                    // before the percentage text is written.
                    if (scoutInfo.ImageGaugeBackground == null
                        || scoutInfo.ImageGaugeStock == null)
                    {
                        Debug.LogWarning("scoutInfo is not assigned.");
                        return false;
                    }
                    
                    // At or above the maximum, every layer of the main cannon display is drawn
                    // full, however the count would split into gauges.
                    if (chargeNum >= maxMainCannonCharge)
                    {
                        scoutInfo.ImageGauge.fillAmount = 1;
                        scoutInfo.ImageGaugeStock.fillAmount = 1;
                        scoutInfo.ImageGaugeBackground.fillAmount = 1;
                    }
                    else
                    {
                        // Decimal division followed by Math.Floor gives the number of whole
                        // MAX_CHARGE_GAUGE units already filled. A chargeNum of 0, or any value
                        // below one unit, yields 0.
                        int ceilingChargeNum = (int)Math.Floor(chargeNum / (decimal)MAX_CHARGE_GAUGE);
                        // The stock image is drawn in halves: one whole unit fills it to 0.5 and
                        // two units fill it completely.
                        scoutInfo.ImageGaugeStock.fillAmount = ceilingChargeNum / 2f;
                        // The background layer is either fully on or fully off. It switches on
                        // once at least one whole unit is stocked.
                        if (ceilingChargeNum > 0)
                        {
                            scoutInfo.ImageGaugeBackground.fillAmount = 1;
                        }
                        else
                        {
                            scoutInfo.ImageGaugeBackground.fillAmount = 0;
                        }
                        // The remainder left after removing the stocked units, divided by 100,
                        // fills the current gauge. When chargeNum is below one unit, this is
                        // simply chargeNum / 100.
                        scoutInfo.ImageGauge.fillAmount = (chargeNum - ceilingChargeNum * MAX_CHARGE_GAUGE) / 100f;
                    }
                    break;
                case CHARGE_TYPE_SUB_CANNON:
                    chargeMax = maxSubCannonCharge;
                    scoutInfo.ImageGauge.fillAmount = (float)chargeNum / (float)chargeMax;
                    break;
                case CHARGE_TYPE_SHIELD:
                    chargeMax = maxShieldCharge;
                    scoutInfo.ImageGauge.fillAmount = (float)chargeNum / (float)chargeMax;
                    break;
            }
            // For every charge type that reaches this point, the label shows the raw chargeNum
            // followed by a percent sign.
            scoutInfo.ChargeNumInfo.TextNow.text = chargeNum.ToString() + "%";
            scoutInfo.TextSystemDown.text = this.getLang("GUILD_WARSHIP_BATTLE_CAMEL_SYSTEM_DOWN");
            // The system-down overlay is shown or hidden purely from the isSystemDown argument,
            // and its localized text is refreshed on every call.
            scoutInfo.GameObjectSystemDown.SetActive(isSystemDown);
            return true;
        }

        /// <summary>
        /// 役割ダイアログの情報在指定
        /// </summary>
        /// <param name="dictionary">情報</param>
        private void applyDialogRole(IDictionary dictionary)
        {
            // Each section below is checked and filled on its own, so a missing reference skips
            // only that section and the rest of the dialog is still prepared.
            if (DialogRole.BaseInfo.gameObjectElement == null)
            {
                Debug.LogWarning("DialogRole.BaseInfo.gameObjectElement is not assigned.");
            }
            else
            {
                // The dialog starts hidden and is placed at the local origin of its parent.
                DialogRole.BaseInfo.gameObjectElement.SetActive(false);
                DialogRole.BaseInfo.gameObjectElement.transform.localPosition = Vector3.zero;
            }

            if (DialogRole.BaseInfo.TextTitle == null)
            {
                Debug.LogWarning("DialogRole.BaseInfo.TextTitle is not assigned.");
            }
            else
            {
                DialogRole.BaseInfo.TextTitle.text = this.getLang("LEGION_ROLE_TITLE_CAPS_LEGION_ROLES");
            }

            if (DialogRole.TextMyRoleTitle == null
                || DialogRole.ImageMyRoleImage == null
                || DialogRole.TextMyRoleName == null)
            {
                Debug.LogWarning("DialogRole MyRole info is not assigned.");
            }
            else
            {
                DialogRole.TextMyRoleTitle.text = this.getLang("LEGION_ROLE_STATUS_CAMEL_CURRENT_ROLE");
                // myGuildRole stays 0 when the data has no role info or no guild_role_id. That
                // sends the code to the no-role branch below.
                int myGuildRole = 0;
                if (checkConteins(dictionary, "my_guild_role_info", true))
                {
                    IDictionary myRole = dictionary["my_guild_role_info"] as IDictionary;
                    if (checkConteins(myRole, "guild_role_id"))
                    {
                        myGuildRole = Convert.ToInt32(myRole["guild_role_id"]);
                    }
                    // Name and image are filled only for a positive role id. If the name or
                    // api_img key is absent, the matching text or sprite keeps whatever it held
                    // before.
                    if (myGuildRole > 0)
                    {
                        if (checkConteins(myRole, "name"))
                        {
                            DialogRole.TextMyRoleName.text = Convert.ToString(myRole["name"]);
                        }
                        if (checkConteins(myRole, "api_img"))
                        {
                            DialogRole.ImageMyRoleImage.gameObject.SetActive(true);
                            // The api_img value is used as a sprite name in the role resource
                            // folder through getSpriteRole. A name with no match assigns a null
                            // sprite.
                            DialogRole.ImageMyRoleImage.sprite = this.getSpriteRole(Convert.ToString(myRole["api_img"]));
                        }
                    }
                }
                // A negative id fails both this test and the one above, so the name text and image
                // are left as they were.
                if (myGuildRole == 0)
                {
                    DialogRole.TextMyRoleName.text = this.getLang("LEGION_ROLE_STATUS_TXT_NO_ROLE");
                    DialogRole.ImageMyRoleImage.gameObject.SetActive(false);
                }
            }

            if (DialogRole.RoleListButtonInfo.ButtonElement == null
                || DialogRole.RoleListButtonInfo.TextButton == null)
            {
                Debug.LogWarning("DialogRole RoleListButtonInfo is not assigned.");
            }
            else
            {
                // Listeners are removed before adding, so repeated calls to this method keep
                // exactly one click handler on the role list button.
                DialogRole.RoleListButtonInfo.ButtonElement.onClick.RemoveAllListeners();
                DialogRole.RoleListButtonInfo.ButtonElement.onClick.AddListener(() =>
                {
                    // サウンド音
                    AudioManager.Play("se_sys_menu_entr", -1f);

                    // URL取得
                    var uri = NetworkManager.GetUri("guild/executive/role_list");

                    // URL移動
                    Controller.LoadUrl(uri);
                });
                DialogRole.RoleListButtonInfo.TextButton.text = this.getLang("LEGION_ROLE_TITLTE_CAPS_LIST");
            }

            // Close wiring runs even when earlier sections were skipped. Because this return is
            // the last statement, a failure here only produces a log entry.
            if (!this.setDialogClose(DialogRole.BaseInfo))
            {
                Debug.LogWarning("DialogRole setDialogClose failed.");
                return;
            }
        }

        /// <summary>
        /// パワー結果ダイアログの情報在指定
        /// </summary>
        private void applyDialogPowerResult()
        {
            if (DialogPowerResult.BaseInfo.gameObjectElement == null)
            {
                Debug.LogWarning("DialogPowerResult.BaseInfo.gameObjectElement is not assigned.");
            }
            else
            {
                DialogPowerResult.BaseInfo.gameObjectElement.SetActive(false);
                DialogPowerResult.BaseInfo.gameObjectElement.transform.localPosition = Vector3.zero;
            }

            if (DialogPowerResult.BaseInfo.TextTitle == null)
            {
                Debug.LogWarning("DialogPowerResult.BaseInfo.TextTitle is not assigned.");
            }
            else
            {
                DialogPowerResult.BaseInfo.TextTitle.text = this.getLang("CAMEL_RESULT");
            }

            // Same hide-and-center setup as the role dialog. Passing true labels the close button
            // with the OK text instead of the close text.
            if (!this.setDialogClose(DialogPowerResult.BaseInfo, true))
            {
                Debug.LogWarning("DialogRole setDialogClose failed.");
                return;
            }
        }

        /// <summary>
        /// 役割ダイアログ
        /// </summary>
        /// <param name="actionName">アクション名</param>
        private bool setRoleDialogInfo(string actionName)
        {
            // Every path reaches the final return true, so a missing reference is reported only
            // through the log warning.
            if (DialogRole.TextMyRoleTitle == null
                || DialogRole.ImageMyRoleImage == null
                || DialogRole.TextMyRoleName == null
                || DialogRole.TextTargetRoleTitle == null
                || DialogRole.TextTargetRoleName == null
                || DialogRole.TextTargetRoleDescription == null
                || DialogRole.ImageTargetRoleImage == null
                || DialogRole.GameObjectLoopParent == null
                || DialogRole.GameObjectLoopChild == null)
            {
                Debug.LogWarning("DialigPower.RoleInfo is not assigned.");
            }
            else
            {
                // Rows cloned by a previous call are destroyed first, so rows from different
                // actions never build up under the loop parent.
                if (listRole.Count > 0)
                {
                    foreach (GameObject role in listRole)
                    {
                        Destroy(role);
                    }
                    listRole.Clear();
                }

                // The template is activated before cloning so the clones are created active. Only
                // the Abordage branch deactivates it again; the other branches show the template
                // itself as the single row.
                DialogRole.GameObjectLoopChild.SetActive(true);
                // An action name that matches no case leaves the template active with whatever
                // texts and sprite it last held.
                switch (actionName)
                {
                    case "Abordage":
                        // Abordage builds two cloned rows. The target fields are written before
                        // each Instantiate, so each copy is taken after its own values are set.
                        DialogRole.TextTargetRoleTitle.text = this.getLang("GUILD_WARSHIP_BATTLE_TXT_ROLE_AFFINITY_BOARDING_ATTACK");
                        DialogRole.TextTargetRoleName.text = this.getLang("LEGION_ROLE_NAME_CAPS_1_1");
                        DialogRole.TextTargetRoleDescription.text = this.getLang("LEGION_ROLE_INFO_TXT_1_1");
                        DialogRole.ImageTargetRoleImage.sprite = this.getSpriteRole("Role_2");
                        // SetParent keeps the world transform by default, so the scale and local
                        // position are reset afterwards to place the clone like the template under
                        // the loop parent.
                        Transform childTransform = Instantiate(DialogRole.GameObjectLoopChild).transform;
                        childTransform.SetParent(DialogRole.GameObjectLoopParent.transform);
                        childTransform.localScale = Vector3.one;
                        childTransform.localPosition = Vector3.zero;
                        listRole.Add(childTransform.gameObject);

                        DialogRole.TextTargetRoleName.text = this.getLang("LEGION_ROLE_NAME_CAPS_1_2");
                        DialogRole.TextTargetRoleDescription.text = this.getLang("LEGION_ROLE_INFO_TXT_1_2");
                        DialogRole.ImageTargetRoleImage.sprite = this.getSpriteRole("Role_5");
                        childTransform = Instantiate(DialogRole.GameObjectLoopChild).transform;
                        childTransform.SetParent(DialogRole.GameObjectLoopParent.transform);
                        childTransform.localScale = Vector3.one;
                        childTransform.localPosition = Vector3.zero;
                        listRole.Add(childTransform.gameObject);

                        // Hiding the template leaves only the two clones visible in the list.
                        DialogRole.GameObjectLoopChild.SetActive(false);
                        break;
                    // No clone is made here; the template, still active, shows this single role.
                    case "SallyVehicle":
                        DialogRole.TextTargetRoleTitle.text = this.getLang("GUILD_WARSHIP_BATTLE_TXT_ROLE_AFFINITY_STARFIGHTER");
                        DialogRole.TextTargetRoleName.text = this.getLang("LEGION_ROLE_NAME_CAPS_1_3");
                        DialogRole.TextTargetRoleDescription.text = this.getLang("LEGION_ROLE_INFO_TXT_1_3");
                        DialogRole.ImageTargetRoleImage.sprite = this.getSpriteRole("Role_23");
                        break;
                    case "Power":
                        DialogRole.TextTargetRoleTitle.text = this.getLang("GUILD_WARSHIP_BATTLE_TXT_ROLE_AFFINITY_POWER_GENERATE");
                        DialogRole.TextTargetRoleName.text = this.getLang("LEGION_ROLE_NAME_CAPS_1_4");
                        DialogRole.TextTargetRoleDescription.text = this.getLang("LEGION_ROLE_INFO_TXT_1_4");
                        DialogRole.ImageTargetRoleImage.sprite = this.getSpriteRole("Role_20");
                        break;
                }
            }
            return true;
        }
        
        /// <summary>
        /// 回復ダイアログの情報設定
        /// </summary>
        private void applyDialogRecover()
        {
            // This method is all-or-nothing: if any listed reference is missing, no text or button
            // is set. setDialogClose still runs at the end either way.
            if (DialogRecovery.BaseInfo.gameObjectElement == null
                || DialogRecovery.BaseInfo.TextTitle == null
                || DialogRecovery.BaseInfo.TextDescription == null
                || DialogRecovery.TextTime == null
                || DialogRecovery.TextPerMin == null
                || DialogRecovery.TextCrystalTitle == null
                || DialogRecovery.TextCrystalNum == null
                || DialogRecovery.RecoveryButtonInfo.ButtonElement == null
                || DialogRecovery.RecoveryButtonInfo.GameObjectDisable == null
                || DialogRecovery.RecoveryButtonInfo.TextButton == null
                || DialogRecovery.AddCrystalButtonInfo.ButtonElement == null)
            {
                Debug.LogWarning("DialogRecovery is not assigned.");
            }
            else
            {
                DialogRecovery.BaseInfo.gameObjectElement.SetActive(false);
                DialogRecovery.BaseInfo.gameObjectElement.transform.localPosition = Vector3.zero;
                DialogRecovery.BaseInfo.TextTitle.text = this.getLang("CAMEL_RECOVEREP");
                // The description is two localized lines. The second is a format string whose
                // placeholder receives nowCrystalEp.
                DialogRecovery.BaseInfo.TextDescription.text = this.getLang("GUILD_WARSHIP_BATTLE_TXT_NOT_ENOUGH_EP")
                                                                    + "\n" + string.Format(this.getLang("TXT_UNABLE_RECOVER_EP"), nowCrystalEp.ToString());
                DialogRecovery.TextPerMin.text = this.getLang("TXT_EPRECOVER");
                // Hours and minutes come from nowRestEpH and nowRestEpM and are joined with their
                // localized unit labels without padding. For example, 1 and 5 appear as 1 followed
                // by the hour label, then 5 followed by the minute label.
                DialogRecovery.TextTime.text = this.getLang("CAMEL_FULLRECOVERYTIME") + " :" + nowRestEpH.ToString() + this.getLang("TXT_HOUR") + nowRestEpM.ToString() + this.getLang("TXT_MIN");
                DialogRecovery.TextCrystalTitle.text = this.getLang("TXT_YOUHAVE");
                DialogRecovery.TextCrystalNum.text = nowCrystalNum.ToString();
                DialogRecovery.RecoveryButtonInfo.TextButton.text = this.getLang("TXT_BTN_USE");
                // Clearing first means that when recovery cannot be afforded, the button ends with
                // no handler at all, not one left over from an earlier call.
                DialogRecovery.RecoveryButtonInfo.ButtonElement.onClick.RemoveAllListeners();
                // Recovery is offered when the held count is at least the cost, so equal values
                // such as 5 and 5 still enable the button.
                if (nowCrystalNum >= nowCrystalEp)
                {
                    DialogRecovery.RecoveryButtonInfo.GameObjectDisable.SetActive(false);
                    DialogRecovery.RecoveryButtonInfo.ButtonElement.onClick.AddListener(() =>
                    {
                        // サウンド音
                        AudioManager.Play("se_sys_menu_entr", -1f);

                        // URL取得
                        var uri = NetworkManager.GetUri("item/use/confirm?item_id=14&use_type=1&from=warship_combat");

                        // URL移動
                        Controller.LoadUrl(uri);
                    });
                }
                else
                {
                    // When the player cannot afford recovery, the disable overlay is shown instead
                    // of attaching a handler.
                    DialogRecovery.RecoveryButtonInfo.GameObjectDisable.SetActive(true);
                }
                // Clicking plays the menu sound and navigates to the shop list URI through
                // Controller.LoadUrl.
                DialogRecovery.AddCrystalButtonInfo.ButtonElement.onClick.AddListener(() =>
                {
                    // サウンド音
                    AudioManager.Play("se_sys_menu_entr", -1f);

                    // URL取得
                    var uri = NetworkManager.GetUri("item/shop/list");

                    // URL移動
                    Controller.LoadUrl(uri);
                });
            }

            if (!this.setDialogClose(DialogRecovery.BaseInfo))
            {
                Debug.LogWarning("DialogPower setDialogClose failed.");
                return;
            }
        }

        /// <summary>
        /// 汎用ダイアログの情報在指定
        /// </summary>
        private void applyDialogCommon()
        {
            // This only hides and recenters the shared dialog. Its texts and buttons are filled at
            // open time by setCommonDialogOpen or openCommonDialog.
            if (DialogCommon.BaseInfo.gameObjectElement == null)
            {
                Debug.LogWarning("DialogCommon.BaseInfo.gameObjectElement is not assigned.");
            }
            else
            {
                DialogCommon.BaseInfo.gameObjectElement.SetActive(false);
                DialogCommon.BaseInfo.gameObjectElement.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// 次ターン行動の情報在指定
        /// </summary>
        private void applyDialogNextTurn()
        {
            // The text, button and root-object sections are checked separately, so one missing
            // reference does not block the others.
            if (DialogNextTurn.BaseInfo.TextTitle == null
                || DialogNextTurn.BaseInfo.TextDescription == null)
            {
                Debug.LogWarning("DialogNextTurn.BaseInfo is not assigned.");
            }
            else
            {
                DialogNextTurn.BaseInfo.TextTitle.text = this.getLang("GUILD_WARSHIP_BATTLE_TXT_TURN_END");
                DialogNextTurn.BaseInfo.TextDescription.text = this.getLang("GUILD_WARSHIP_BATTLE_TXT_END_OF_PHASE_TAP");
            }

            if (DialogNextTurn.ButtonNextInfo.ButtonElement == null)
            {
                Debug.LogWarning("DialogNextTurn.ButtonNextInfo is not assigned.");
            }
            else
            {
                // Existing handlers are cleared and none is added here, so the next button does
                // nothing until something else adds a listener.
                DialogNextTurn.ButtonNextInfo.ButtonElement.onClick.RemoveAllListeners();
            }

            if (DialogNextTurn.BaseInfo.gameObjectElement == null)
            {
                Debug.LogWarning("DialogNextTurn.BaseInfo.gameObjectElement is not assigned.");
            }
            else
            {
                DialogNextTurn.BaseInfo.gameObjectElement.SetActive(false);
                DialogNextTurn.BaseInfo.gameObjectElement.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// 役割画像を取得する
        /// </summary>
        /// <param name="spriteName">役割名称</param>
        /// <returns>画像情報</returns>
        public Sprite getSpriteRole(string spriteName)
        {
            // Resources.LoadAll loads every sprite in the folder on each call. Array.Find then
            // returns the first one whose name matches exactly (case-sensitive), or null when none
            // does.
            var sprites = Resources.LoadAll<Sprite>("2DImage/Guild/Role");
            return System.Array.Find<Sprite>(sprites, (sprite) => sprite.name.Equals(spriteName));
        }

        /// <summary>
        /// 言語コンフ情報を設定する
        /// </summary>
        /// <param name="dictionary">情報</param>
        /// <returns>設定結果</returns>
        private bool setLanguageConf(IDictionary dictionary)
        {
            // A missing key and a value of another type both return false and leave languageConf
            // unchanged.
            if (!dictionary.Contains("event_conf_list") || !(dictionary["event_conf_list"] is IDictionary))
            {
                return false;
            }

            this.languageConf = dictionary["event_conf_list"] as IDictionary;

            return true;
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="ButtonElement">起動ボタン</param>
        /// <param name="DialogBaseInfo">ダイアログ情報</param>
        /// <param name="addOnClickAction">追加起動ボタンクリック処理</param>
        private bool setDialogOpen(Button ButtonElement, DialogBaseSettings DialogBaseInfo, UnityEngine.Events.UnityAction addOnClickAction = null)
        {
            // result records failure instead of returning early. Both failing branches skip all
            // wiring, so false means the button was left untouched.
            bool result = true;
            if (ButtonElement == null)
            {
                Debug.LogWarning("ButtonElement is not assigned.");
                result = false;
            }
            else if (DialogBaseInfo.gameObjectElement == null)
            {
                Debug.LogWarning("DialogBaseInfo.GameObjectDialog is not assigned.");
                result = false;
            }
            else
            {
                // The dialog is hidden and recentered now; the click handler below only
                // reactivates it.
                DialogBaseInfo.gameObjectElement.SetActive(false);
                DialogBaseInfo.gameObjectElement.transform.localPosition = Vector3.zero;
                // Clearing first keeps a single open handler when the same button is bound more
                // than once.
                ButtonElement.onClick.RemoveAllListeners();
                ButtonElement.onClick.AddListener(() =>
                {
                    // サウンド音
                    AudioManager.Play("se_sys_menu_entr", -1f);

                    // addOnClickAction runs before activation, so it can update the dialog's
                    // contents before the dialog becomes visible.
                    if (addOnClickAction != null)
                    {
                        addOnClickAction();
                    }
                    DialogBaseInfo.gameObjectElement.SetActive(true);
                });
            }
            return result;
        }

        /// <summary>
        /// 閉じるボタンを表示する
        /// </summary>
        /// <param name="DialogBaseInfo">ダイアログ情報</param>
        /// <param name="isOkClose">OKで閉じる（文言変更)</param>
        private bool setDialogClose(DialogBaseSettings DialogBaseInfo, bool isOkClose = false)
        {
            // The label and the button are checked separately. A missing label still lets the
            // click handlers be bound, but either failure makes the result false.
            bool result = true;
            if (DialogBaseInfo.ButtonCloseInfo.TextButton == null)
            {
                Debug.LogWarning("DialogBase.ButtonCloseInfo.TextButton is not assigned.");
                result = false;
            }
            else
            {
                if (isOkClose)
                {
                    DialogBaseInfo.ButtonCloseInfo.TextButton.text = this.getLang("CAPS_OK");
                }
                else
                {
                    DialogBaseInfo.ButtonCloseInfo.TextButton.text = this.getLang("CAPS_CLOSE");
                }
            }

            if (DialogBaseInfo.ButtonCloseInfo.ButtonElement == null)
            {
                Debug.LogWarning("DialogBase.ButtonCloseInfo.ButtonElement is not assigned.");
                result = false;
            }
            else
            {
                // gameObjectCloseElement is an optional second close target. A Button is added if
                // it has none; otherwise its old handlers are cleared so they do not pile up.
                if (DialogBaseInfo.gameObjectCloseElement != null)
                {
                    if (DialogBaseInfo.gameObjectCloseElement.GetComponent<Button>() != null)
                    {
                        DialogBaseInfo.gameObjectCloseElement.GetComponent<Button>().onClick.RemoveAllListeners();
                    }
                    else
                    {
                        DialogBaseInfo.gameObjectCloseElement.AddComponent<Button>();
                    }

                    // The listener for this target is added only inside the callback given to
                    // addActionToAnimatorEnd with the dialog's Animator. Until that coroutine
                    // invokes the callback, the extra target has no handler.
                    StartCoroutine(addActionToAnimatorEnd(DialogBaseInfo.gameObjectElement.GetComponent<Animator>(), () =>
                    {
                        DialogBaseInfo.gameObjectCloseElement.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            // サウンド音
                            AudioManager.Play("se_sys_window_cls", -1f);
                            // GameObjectWindowEmpty is activated before WindowClose plays, and
                            // unsetActiveToAnimatorEnd is started with the same Animator to finish
                            // the close.
                            GameObjectWindowEmpty.SetActive(true);
                            DialogBaseInfo.gameObjectElement.GetComponent<Animator>().Play("WindowClose");
                            StartCoroutine(unsetActiveToAnimatorEnd(DialogBaseInfo.gameObjectElement.GetComponent<Animator>()));
                        });
                    }));
                }

                // The main close button runs the same close sequence as the optional target, but
                // it is bound immediately instead of after an animator callback.
                DialogBaseInfo.ButtonCloseInfo.ButtonElement.onClick.RemoveAllListeners();
                DialogBaseInfo.ButtonCloseInfo.ButtonElement.onClick.AddListener(() =>
                {
                    // サウンド音
                    AudioManager.Play("se_sys_window_cls", -1f);
                    GameObjectWindowEmpty.SetActive(true);
                    DialogBaseInfo.gameObjectElement.GetComponent<Animator>().Play("WindowClose");
                    StartCoroutine(unsetActiveToAnimatorEnd(DialogBaseInfo.gameObjectElement.GetComponent<Animator>()));
                });
            }
            return result;
        }

        /// <summary>
        /// 汎用ダイアログを開くボタン設定
        /// </summary>
        /// <param name="ButtonElement">起動ボタン</param>
        /// <param name="title">タイトル</param>
        /// <param name="description">説明文</param>
        /// <param name="onClickAction">起動ボタンクリック処理</param>
        private bool setCommonDialogOpen(Button ButtonElement, string title, string description, UnityEngine.Events.UnityAction onClickAction = null)
        {
            // The reference check covers what the click handler uses. The handler refills the
            // shared DialogCommon on every click, because openCommonDialog and other bindings of
            // this method also write into it.
            bool result = true;
            if (ButtonElement == null)
            {
                Debug.LogWarning("ButtonElement is not assigned.");
                result = false;
            }
            else if (DialogCommon.BaseInfo.gameObjectElement == null
                    || DialogCommon.BaseInfo.TextTitle == null
                    || DialogCommon.BaseInfo.TextDescription == null
                    || DialogCommon.BaseInfo.ButtonCloseInfo.ButtonElement == null
                    || DialogCommon.BaseInfo.ButtonCloseInfo.TextButton == null
                    || DialogCommon.GameObjectLoopChild == null)
            {
                Debug.LogWarning("DialogCommon.BaseInfo is not assigned.");
                result = false;
            }
            else
            {
                // Clearing first keeps one open handler per launcher button across repeated
                // bindings.
                ButtonElement.onClick.RemoveAllListeners();
                ButtonElement.onClick.AddListener(() =>
                {
                    // サウンド音
                    AudioManager.Play("se_sys_menu_entr", -1f);

                    // 追加起動ボタンクリック処理
                    if (onClickAction != null)
                    {
                        // onClickAction runs before the texts are set, so any title or description
                        // it writes into the common dialog is overwritten below.
                        onClickAction();
                    }

                    // title and description are captured when the button is bound, and each click
                    // writes those captured values.
                    DialogCommon.BaseInfo.TextTitle.text = title;
                    DialogCommon.BaseInfo.TextDescription.text = description;
                    DialogCommon.BaseInfo.ButtonCloseInfo.TextButton.text = this.getLang("CAPS_CLOSE");
                    // The row template is hidden because this variant shows no generated button
                    // rows.
                    DialogCommon.GameObjectLoopChild.SetActive(false);

                    if (DialogCommon.BaseInfo.gameObjectCloseElement != null)
                    {
                        if (DialogCommon.BaseInfo.gameObjectCloseElement.GetComponent<Button>() != null)
                        {
                            DialogCommon.BaseInfo.gameObjectCloseElement.GetComponent<Button>().onClick.RemoveAllListeners();
                        }
                        else
                        {
                            DialogCommon.BaseInfo.gameObjectCloseElement.AddComponent<Button>();
                        }

                        StartCoroutine(addActionToAnimatorEnd(DialogCommon.BaseInfo.gameObjectElement.GetComponent<Animator>(), () =>
                        {
                            DialogCommon.BaseInfo.gameObjectCloseElement.GetComponent<Button>().onClick.AddListener(() =>
                            {    
                                // サウンド音
                                AudioManager.Play("se_sys_window_cls", -1f);
                                GameObjectWindowEmpty.SetActive(true);
                                DialogCommon.BaseInfo.gameObjectElement.GetComponent<Animator>().Play("WindowClose");
                                // Both close paths call resetCommonDialogButton only when
                                // unsetActiveToAnimatorEnd reaches its callback, so rows are reset
                                // after the close sequence, not when the animation starts.
                                StartCoroutine(unsetActiveToAnimatorEnd(DialogCommon.BaseInfo.gameObjectElement.GetComponent<Animator>(), () =>
                                {
                                    this.resetCommonDialogButton();
                                }));
                            });
                        }));
                    }

                    DialogCommon.BaseInfo.ButtonCloseInfo.ButtonElement.onClick.RemoveAllListeners();
                    DialogCommon.BaseInfo.ButtonCloseInfo.ButtonElement.onClick.AddListener(() =>
                    {
                        // サウンド音
                        AudioManager.Play("se_sys_window_cls", -1f);
                        GameObjectWindowEmpty.SetActive(true);
                        DialogCommon.BaseInfo.gameObjectElement.GetComponent<Animator>().Play("WindowClose");
                        StartCoroutine(unsetActiveToAnimatorEnd(DialogCommon.BaseInfo.gameObjectElement.GetComponent<Animator>(), () =>
                        {
                            this.resetCommonDialogButton();
                        }));
                    });

                    // The dialog is activated last, after its texts and close handlers are in
                    // place.
                    DialogCommon.BaseInfo.gameObjectElement.SetActive(true);
                });
            }
            return result;
        }

        /// <summary>
        /// 汎用ダイアログを開く
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="description">説明文</param>
        /// <param name="buttonList">ボタン情報</param>
        private bool openCommonDialog(string title, string description, List<Dictionary<string, object>> buttonList)
        {
            // The check also covers the row template, its parent and the button-setting text,
            // which only this method uses. A false return leaves the dialog untouched.
            if (DialogCommon.BaseInfo.gameObjectElement == null
                || DialogCommon.BaseInfo.TextTitle == null
                || DialogCommon.BaseInfo.TextDescription == null
                || DialogCommon.BaseInfo.ButtonCloseInfo.ButtonElement == null
                || DialogCommon.GameObjectLoopParent == null
                || DialogCommon.GameObjectLoopChild == null
                || DialogCommon.ButtonSetting.ButtonElement == null
                || DialogCommon.ButtonSetting.TextButton == null)
            {
                Debug.LogWarning("DialogCommon.BaseInfo is not assigned.");
                return false;
            }

            DialogCommon.BaseInfo.TextTitle.text = title;
            DialogCommon.BaseInfo.TextDescription.text = description;
            // The close button is hidden, so the dialog can only be left through one of the
            // generated buttons, each of which hides it on click.
            DialogCommon.BaseInfo.ButtonCloseInfo.ButtonElement.gameObject.SetActive(false);

            foreach (var button in buttonList)
            {
                // The label is written to ButtonSetting.TextButton before cloning. An entry
                // without a string text keeps the label from the previous entry.
                if (button.ContainsKey("text") && button["text"] is string)
                {
                    DialogCommon.ButtonSetting.TextButton.text = button["text"].ToString();
                }

                // The scale and position are reset after SetParent because SetParent keeps world
                // space by default.
                Transform childTransform = Instantiate(DialogCommon.GameObjectLoopChild).transform;
                childTransform.SetParent(DialogCommon.GameObjectLoopParent.transform);
                childTransform.localScale = Vector3.one;
                childTransform.localPosition = Vector3.zero;

                if (childTransform.gameObject.GetComponentsInChildren<Button>() != null)
                {
                    childTransform.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
                    // onClickAction is declared inside the loop, so each clone's handler captures
                    // its own action. A missing or wrongly typed entry leaves it null, and that
                    // click only closes the dialog.
                    UnityEngine.Events.UnityAction onClickAction = null;
                    if (button.ContainsKey("onClickAction") && button["onClickAction"] is UnityEngine.Events.UnityAction)
                    {
                        onClickAction = button["onClickAction"] as UnityEngine.Events.UnityAction;
                    }
                    // Each clone is recorded in listResetCommonDialogButton for
                    // resetCommonDialogButton, which is called by this click handler and by the
                    // close paths of setCommonDialogOpen.
                    this.listResetCommonDialogButton.Add(childTransform.gameObject);
                    childTransform.gameObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // 起動ボタンクリック処理
                        if (onClickAction != null)
                        {
                            // The entry's action runs first, then the sound, the reset and the
                            // hide, so the action still sees the dialog as active.
                            onClickAction();
                        }

                        // サウンド音
                        AudioManager.Play("se_sys_menu_entr", -1f);
                        this.resetCommonDialogButton();
                        DialogCommon.BaseInfo.gameObjectElement.SetActive(false);
                    });
                }
            }
            // The caller's list is emptied after use, so the same list must be refilled before it
            // is passed in again.
            buttonList.Clear();

            // The template is hidden only after all clones exist, because each clone copies
            // whatever active state the template had when Instantiate ran.
            DialogCommon.GameObjectLoopChild.SetActive(false);
            DialogCommon.BaseInfo.gameObjectElement.SetActive(true);

            return true;
        }
	}
}
