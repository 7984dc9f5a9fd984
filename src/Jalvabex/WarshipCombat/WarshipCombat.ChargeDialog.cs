using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using USnd;

namespace Jalvabex.WarshipCombat
{
    /// <summary>
    /// ギルド機動戦: チャージダイアログ、チャージ不可理由、チャージ指示、白兵戦パネル
    /// </summary>
    public partial class WarshipCombat : MonoBehaviour
    {
        /// <summary>
        /// Ship systems by their codes in the server's data ("sys_down_type", "charge_command_type"),
        /// the same codes setChargeInfo and setChargeButton switch on. Fighters use CHARGE_TYPE_VEHICLE.
        /// </summary>
        private enum CHARGE_TYPE
        {
            HP = 1,
            MAIN_CANNON = 2,
            SUB_CANNON = 3,
            SHIELD = 4,
        }

        /// <summary>
        /// 白兵戦パネル設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyAbordageData(IDictionary dictionary)
        {
            // The values come from the fields applyNowValueData has just read from this response.
            if (AbordageInfo.TextName == null)
            {
                Debug.LogWarning("AbordageInfo.TextName is not assigned.");
            }
            else
            {
                AbordageInfo.TextName.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_BORDING_ATTACK_BUTTON");
            }

            if (AbordageInfo.TextCombo == null || AbordageInfo.TextNowNum == null)
            {
                Debug.LogWarning("AbordageInfo.TextCombo is not assigned.");
            }
            else
            {
                // The boarding count ("abordage_cnt") is shown as the server sent it.
                AbordageInfo.TextCombo.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_BORDING_ATTACK_COUNT");
                AbordageInfo.TextNowNum.text = nowAbordageCount;
            }

            if (AbordageInfo.ImageBpGauge == null || AbordageInfo.TextBpNum == null)
            {
                Debug.LogWarning("AbordageInfo Bp is not assigned.");
            }
            else
            {
                AbordageInfo.TextBpNum.text = nowBp.ToString();
                AbordageInfo.ImageBpGauge.fillAmount = (float)nowBp / (float)maxBp;
            }

            if (AbordageInfo.GameObjectDisable == null || AbordageInfo.ButtonElement == null)
            {
                Debug.LogWarning("AbordageInfo.GameObjectDisable or ButtonElement is not assigned.");
            }
            else if (isAbordage)
            {
                // While boarding is open the button opens the boarding dialog, whose own button
                // goes on to the confirm page.
                AbordageInfo.GameObjectDisable.SetActive(false);
                if (!setDialogOpen(AbordageInfo.ButtonElement, DialogAbordage.BaseInfo))
                {
                    Debug.LogWarning("Abordage setDialogOpen failed.");
                }
            }
            else
            {
                AbordageInfo.GameObjectDisable.SetActive(true);
                if (!setCommonDialogOpen(AbordageInfo.ButtonElement, getLang("GUILD_WARSHIP_BATTLE_CAPS_BORDING_ATTACK_DIALOG_ENABLE_TITLE"), getLang("GUILD_WARSHIP_BATTLE_TXT_BORDING_ATTACK_DIALOG_DISABLE")))
                {
                    Debug.LogWarning("Abordage setCommonDialogOpen failed.");
                }
            }
        }

        /// <summary>
        /// チャージ不可時のボタン設定: the button opens the common dialog with the first reason
        /// that applies.
        /// </summary>
        /// <param name="isCharge">サーバーのチャージ可否</param>
        /// <param name="chargeType">チャージ種別</param>
        /// <param name="nowNum">現在チャージ量</param>
        /// <param name="nowMaxNum">最大チャージ量</param>
        /// <param name="ButtonElement">チャージボタン</param>
        /// <param name="title">ダイアログタイトル</param>
        /// <param name="detail">システムダウン時の説明文</param>
        /// <param name="chargeDict">チャージ情報表示設定</param>
        /// <returns></returns>
        private bool setChargeError(bool isCharge, int chargeType, int nowNum, int nowMaxNum, Button ButtonElement, string title, string detail, ChargeSettings chargeDict)
        {
            string description;
            bool isSystemDown = chargeType == nowSystemDownType;

            // setChargeButton has hidden the system-down mark; it comes back for the broken system.
            chargeDict.GameObjectSystemDown.SetActive(isSystemDown);

            if (isSystemDown)
            {
                description = detail;
            }
            else if (chargeType == CHARGE_TYPE_MAIN_CANNON && isMainCannonFireCoolDown)
            {
                description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_TURBO_LASER_COOL_DOWN") + "\n" + string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_TURBO_LASER_COOL_DOWN_UNTIL"), nowRestMainCannonCoolDownTurn.ToString());
            }
            else if (chargeType == CHARGE_TYPE_VEHICLE && nowHangerNum <= 0)
            {
                description = getLang("GUILD_WARSHIP_BATTLE_TXT_STARFIGHTER_DIALOG_NO_VEHICLE");
            }
            else if (chargeType == CHARGE_TYPE_VEHICLE && isSallyVehicle)
            {
                description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_STARFIGHTER_IN_ACTION");
            }
            else if (!isCharge && nowNum >= nowMaxNum)
            {
                description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_MAX_CHARGE");
            }
            else if (!isCharge)
            {
                description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_DISABLE");
            }
            else
            {
                // Charging is allowed, so what is missing is one share of power.
                description = string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_NOT_ENOUGH_POWER"), oneSharePower.ToString());
            }

            return setCommonDialogOpen(ButtonElement, title, description);
        }

        /// <summary>
        /// チャージダイアログ情報設定: fills the charge dialog for one system just before it opens.
        /// The amount starts at one share and the plus and minus buttons step it by one share, up to
        /// the power on hand and the system's "charge_rest".
        /// </summary>
        /// <param name="chargeType">チャージ種別</param>
        /// <param name="dict">JSONダウンロードDict (its values are already in the fields)</param>
        /// <param name="isCharge">チャージ可否 (always true: the dialog only opens when charging is allowed)</param>
        /// <returns></returns>
        private bool setChargeDialogInfo(int chargeType, IDictionary dict, bool isCharge)
        {
            if (DialogCharge.BaseInfo.gameObjectElement == null || DialogCharge.BaseInfo.TextTitle == null
                || DialogCharge.TextSystemName == null || DialogCharge.ImageSystem == null || DialogCharge.TextChargeDescription == null
                || DialogCharge.ChargeNumInfo.TextNow == null || DialogCharge.ChargeNumInfo.TextMax == null
                || DialogCharge.ImageChargeBeforeGauge == null || DialogCharge.ImageChargeAfterGauge == null || DialogCharge.ImageBackgroundGauge == null
                || DialogCharge.ImageChargeBeforeStockGauge == null || DialogCharge.ImageChargeAfterStockGauge == null
                || DialogCharge.GameObjectOverCharge == null || DialogCharge.TextOverCharge == null || DialogCharge.ImageOverChargeGauge == null
                || DialogCharge.PowerNumInfo.TextNow == null || DialogCharge.ImagePowerBeforeGauge == null || DialogCharge.ImagePowerAfterGauge == null
                || DialogCharge.TextChargePowerL == null || DialogCharge.TextChargePowerS == null || DialogCharge.TextCostPower == null || DialogCharge.TextAfterPower == null
                || DialogCharge.ButtonChargeInfo.ButtonElement == null || DialogCharge.ButtonChargeInfo.TextButton == null || DialogCharge.ButtonChargeInfo.GameObjectDisable == null
                || DialogCharge.ButtonChargePlusInfo.ButtonElement == null || DialogCharge.ButtonChargePlusInfo.GameObjectDisable == null
                || DialogCharge.ButtonChargeMinusInfo.ButtonElement == null || DialogCharge.ButtonChargeMinusInfo.GameObjectDisable == null)
            {
                Debug.LogWarning("DialogCharge is not assigned.");
                return false;
            }

            string title;
            string systemName;
            string description;
            Sprite sprite;
            int nowNum;
            int maxNum;
            int restNum;
            switch (chargeType)
            {
                case CHARGE_TYPE_HP:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_REPAIR_ENABLE_TITLE");
                    systemName = getLang("GUILD_CAMEL_SHIP_HP");
                    description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_REPAIR_ENABLE");
                    sprite = SpriteChargeHp;
                    nowNum = nowHpCharge;
                    maxNum = maxHpCharge;
                    restNum = nowRestHpCharge;
                    break;
                case CHARGE_TYPE_MAIN_CANNON:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_TURBO_LASER_ENABLE_TITLE");
                    systemName = getLang("GUILD_CAMEL_SHIP_MAIN_CANNON");
                    description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_TURBO_LASER_ENABLE");
                    sprite = SpriteChargeMainCannon;
                    nowNum = nowMainCannonCharge;
                    maxNum = maxMainCannonCharge;
                    restNum = nowRestMainCannonCharge;
                    break;
                case CHARGE_TYPE_SUB_CANNON:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_LASER_CANNON_ENABLE_TITLE");
                    systemName = getLang("GUILD_CAMEL_SHIP_SUB_CANNON");
                    description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_LASER_CANNON_ENABLE");
                    sprite = SpriteChargeSubCannon;
                    nowNum = nowSubCannonCharge;
                    maxNum = maxSubCannonCharge;
                    restNum = nowRestSubCannonCharge;
                    break;
                case CHARGE_TYPE_SHIELD:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_SHIELD_ENABLE_TITLE");
                    systemName = getLang("GUILD_CAMEL_SHIP_SHIELD");
                    description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_SHIELD_ENABLE");
                    sprite = SpriteChargeShield;
                    nowNum = nowShieldCharge;
                    maxNum = maxShieldCharge;
                    restNum = nowRestShieldCharge;
                    break;
                case CHARGE_TYPE_VEHICLE:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_STARFIGHTER_ENABLE_TITLE");
                    systemName = getLang("GUILD_WARSHIP_BATTLE_CAPS_STARFIGHTER_BUTTON");
                    description = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_STARFIGHTER_ENABLE");
                    sprite = SpriteChargeVehicle;
                    nowNum = nowVehicleCharge;
                    maxNum = maxVehicleCharge;
                    restNum = nowRestVehicleCharge;
                    break;
                default:
                    Debug.LogWarning("Unknown charge type " + chargeType);
                    return false;
            }

            DialogCharge.BaseInfo.TextTitle.text = title;
            DialogCharge.TextSystemName.text = systemName;
            DialogCharge.ImageSystem.sprite = sprite;
            DialogCharge.TextChargeDescription.text = description;
            DialogCharge.TextOverCharge.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_OVER_CHARGE");

            // The most one charge can add, in whole shares: the power on hand and what the system
            // still takes ("charge_rest"). The chosen amount is kept in addCharge, which the
            // overcharge confirmation posts again.
            int limit = Math.Min(nowPower, restNum);
            if (oneSharePower > 0)
            {
                limit -= limit % oneSharePower;
            }
            addCharge = Math.Min(oneSharePower, limit);

            UnityEngine.Events.UnityAction refresh = () =>
            {
                int afterNum = nowNum + addCharge;
                DialogCharge.ChargeNumInfo.TextNow.text = afterNum.ToString();
                DialogCharge.ChargeNumInfo.TextMax.text = "/" + maxNum.ToString();
                DialogCharge.ImageChargeBeforeGauge.fillAmount = getChargeGaugeFill(chargeType, nowNum);
                DialogCharge.ImageChargeAfterGauge.fillAmount = getChargeGaugeFill(chargeType, afterNum);
                DialogCharge.ImageChargeBeforeStockGauge.fillAmount = getChargeStock(chargeType, nowNum) / (float)MAX_CHARGE_STOCK;
                DialogCharge.ImageChargeAfterStockGauge.fillAmount = getChargeStock(chargeType, afterNum) / (float)MAX_CHARGE_STOCK;
                DialogCharge.ImageBackgroundGauge.fillAmount = getChargeStock(chargeType, afterNum) > 0 ? 1f : 0f;

                // Above the maximum the part over it is drawn on the overcharge gauge; the server
                // asks for a confirmation before it takes such a charge.
                bool isOverCharge = afterNum > maxNum;
                DialogCharge.GameObjectOverCharge.SetActive(isOverCharge);
                DialogCharge.ImageOverChargeGauge.fillAmount = isOverCharge ? ((afterNum - maxNum) / 100f) * 0.75f : 0f;

                DialogCharge.TextChargePowerL.text = addCharge.ToString();
                DialogCharge.TextChargePowerS.text = addCharge.ToString();
                DialogCharge.TextCostPower.text = "-" + addCharge.ToString();
                DialogCharge.TextAfterPower.text = (nowPower - addCharge).ToString();
                DialogCharge.PowerNumInfo.TextNow.text = nowPower.ToString();
                DialogCharge.ImagePowerBeforeGauge.fillAmount = (float)nowPower / (float)maxPower;
                DialogCharge.ImagePowerAfterGauge.fillAmount = (float)(nowPower - addCharge) / (float)maxPower;

                DialogCharge.ButtonChargePlusInfo.GameObjectDisable.SetActive(addCharge + oneSharePower > limit);
                DialogCharge.ButtonChargeMinusInfo.GameObjectDisable.SetActive(addCharge - oneSharePower < oneSharePower);
                DialogCharge.ButtonChargeInfo.GameObjectDisable.SetActive(addCharge <= 0);
            };
            refresh();

            DialogCharge.ButtonChargePlusInfo.ButtonElement.onClick.RemoveAllListeners();
            DialogCharge.ButtonChargePlusInfo.ButtonElement.onClick.AddListener(() =>
            {
                if (addCharge + oneSharePower > limit)
                {
                    return;
                }
                AudioManager.Play("se_sys_tap");
                addCharge += oneSharePower;
                refresh();
            });
            DialogCharge.ButtonChargeMinusInfo.ButtonElement.onClick.RemoveAllListeners();
            DialogCharge.ButtonChargeMinusInfo.ButtonElement.onClick.AddListener(() =>
            {
                if (addCharge - oneSharePower < oneSharePower)
                {
                    return;
                }
                AudioManager.Play("se_sys_tap");
                addCharge -= oneSharePower;
                refresh();
            });

            DialogCharge.ButtonChargeInfo.TextButton.text = getLang("CAPS_CHARGE");
            DialogCharge.ButtonChargeInfo.ButtonElement.onClick.RemoveAllListeners();
            DialogCharge.ButtonChargeInfo.ButtonElement.onClick.AddListener(() =>
            {
                if (addCharge <= 0)
                {
                    return;
                }
                AudioManager.Play("se_guild_redbutton");
                // The same payload as the overcharge confirmation, with over_charge_flag "0": a
                // charge over the maximum comes back as a confirmation popup. A fighter charge
                // also refreshes the fighter dialog.
                Dictionary<string, string> postDataDict = new Dictionary<string, string>();
                postDataDict.Add("action_type", chargeType.ToString());
                postDataDict.Add("charge_power_resource", addCharge.ToString());
                postDataDict.Add("over_charge_flag", "0");
                postDataDict.Add("vehicle_flag", chargeType == CHARGE_TYPE_VEHICLE ? "1" : "0");
                applyData("api/guild/event/warship_combat/charge", postDataDict, chargeType == CHARGE_TYPE_VEHICLE);
                DialogCharge.BaseInfo.gameObjectElement.SetActive(false);
            });

            // Executives can also make this system the legion's charge command from here.
            if (DialogCharge.ChargeCommandButtonInfo.GameObjectButton == null || DialogCharge.ChargeCommandButtonInfo.ButtonElement == null || DialogCharge.ChargeCommandButtonInfo.TextButton == null)
            {
                Debug.LogWarning("DialogCharge.ChargeCommandButtonInfo is not assigned.");
            }
            else
            {
                DialogCharge.ChargeCommandButtonInfo.GameObjectButton.SetActive(isTitleUser);
                DialogCharge.ChargeCommandButtonInfo.TextButton.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_COMMAND");
                DialogCharge.ChargeCommandButtonInfo.ButtonElement.onClick.RemoveAllListeners();
                DialogCharge.ChargeCommandButtonInfo.ButtonElement.onClick.AddListener(() =>
                {
                    AudioManager.Play("se_sys_menu_entr");
                    requestChargeCommand(chargeType);
                    DialogCharge.BaseInfo.gameObjectElement.SetActive(false);
                });
            }

            return true;
        }

        /// <summary>
        /// チャージ指示ボタン設定 (行動ログダイアログ): marks the system the legion is ordered to
        /// charge; executives ("is_title_user") set the order with the button, others are told
        /// that only executives can.
        /// </summary>
        /// <param name="chargeType">チャージ種別</param>
        /// <param name="chargeSettings">チャージ情報表示設定</param>
        /// <returns></returns>
        private bool setChargeCommandButton(int chargeType, ChargeSettings chargeSettings)
        {
            if (chargeSettings.ButtonElement == null || chargeSettings.GameObjectDisable == null || chargeSettings.GameObjectOrder == null)
            {
                Debug.LogWarning("chargeSettings is not assigned.");
                return false;
            }

            chargeSettings.GameObjectOrder.SetActive(chargeType == nowChargeCommandType);

            if (!isTitleUser)
            {
                chargeSettings.GameObjectDisable.SetActive(true);
                return setCommonDialogOpen(chargeSettings.ButtonElement, getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_COMMAND"), getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_COMMAND_NO_AUTHORITY"));
            }

            chargeSettings.GameObjectDisable.SetActive(false);
            chargeSettings.ButtonElement.onClick.RemoveAllListeners();
            chargeSettings.ButtonElement.onClick.AddListener(() =>
            {
                AudioManager.Play("se_sys_menu_entr");
                requestChargeCommand(chargeType);
            });
            return true;
        }

        /// <summary>
        /// チャージ指示送信: the answer is an update like the other actions, with the new
        /// "charge_command_type".
        /// </summary>
        /// <param name="chargeType">チャージ種別</param>
        private void requestChargeCommand(int chargeType)
        {
            Dictionary<string, string> postDataDict = new Dictionary<string, string>();
            postDataDict.Add("action_type", chargeType.ToString());
            applyData("api/guild/event/warship_combat/charge_command", postDataDict);
        }

        /// <summary>
        /// Full gauges stocked, as setChargeInfo counts them: only the main cannon stocks, and a
        /// value exactly on a multiple of MAX_CHARGE_GAUGE stays in the lower tier.
        /// </summary>
        private int getChargeStock(int chargeType, int num)
        {
            if (chargeType != CHARGE_TYPE_MAIN_CANNON || num <= 0)
            {
                return 0;
            }
            return (num - 1) / MAX_CHARGE_GAUGE;
        }

        /// <summary>
        /// The ring gauge's fill, as setChargeInfo draws it: the remainder over the stocked gauges
        /// on a ring that spans three quarters.
        /// </summary>
        private float getChargeGaugeFill(int chargeType, int num)
        {
            return ((num - getChargeStock(chargeType, num) * MAX_CHARGE_GAUGE) / 100f) * 0.75f;
        }
    }
}
