/*
 * Fills the guild warship-combat screen from downloaded JSON dictionaries and from counters
 * already held in class fields. It sets each side's guild name, level, ship sprite and smoke
 * effect, and the own ship's HP, shield and cannon readouts. It also builds the power panel and
 * its dialog, and the five charge panels with their buttons. Most apply methods read shared fields
 * such as nowPower, maxPower, nowEp and the now/max charge values rather than the dictionary
 * passed in, so those fields must be current before the methods run. Each charge panel goes
 * through setChargeInfo for its gauges and then setChargeButton for its click wiring. Missing keys
 * or unassigned UI references are logged as warnings, and in most methods the remaining parts are
 * still filled.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using USnd;
using System;

namespace Jalvabex.WarshipCombat
{
    /// <summary>
    /// ギルド機動戦
    /// </summary>
    public partial class WarshipCombat : MonoBehaviour
    {
        /// <summary>
        /// ギルド情報設定
        /// </summary>
        /// <param name="guildDict">Json データ</param>
        /// <param name="GuildInfo">GuildSettingsセッティング</param>
        /// <param name="isMyGuild">自ギルドか</param>
        /// <returns></returns>
        private bool setGuildData(IDictionary guildDict, GuildSettings GuildInfo, bool isMyGuild)
        {
            // result starts true and is only ever cleared. Each of the four key sections below
            // runs on its own, so one missing key or reference makes the method return false while
            // the other sections still update their UI.
            bool result = true;
            if (!guildDict.Contains("name"))
            {
                Debug.LogWarning("guildDict.name is not exist in json");
                result = false;
            }
            else if (GuildInfo.TextGuildName == null)
            {
                Debug.LogWarning("GuildInfo.TextGuildName is not assigned.");
                result = false;
            }
            else
            {
                // The same method serves both sides: GuildInfo picks the panel, and isMyGuild
                // decides whether the name is also cached in myGuildName or enemyGuildName.
                GuildInfo.TextGuildName.text = Convert.ToString(guildDict["name"]);

                if (isMyGuild)
                {
                    myGuildName = Convert.ToString(guildDict["name"]);
                }
                else
                {
                    enemyGuildName = Convert.ToString(guildDict["name"]);
                }
            }

            if (!guildDict.Contains("level"))
            {
                Debug.LogWarning("guildDict.level is not exist in json");
                result = false;
            }
            else if (GuildInfo.TextGuildLevel == null)
            {
                Debug.LogWarning("GuildInfo.TextGuildLevel is not assigned.");
                result = false;
            }
            else
            {
                GuildInfo.TextGuildLevel.text = Convert.ToString(guildDict["level"]);
            }

            if (!guildDict.Contains("ship_img"))
            {
                Debug.LogWarning("guildDict.ship_img is not exist in json");
                result = false;
            }
            else if (GuildInfo.SpriteRendererShip == null)
            {
                Debug.LogWarning("GuildInfo.SpriteRendererShip is not assigned.");
                result = false;
            }
            else
            {
                // The file name is built from the ship_img value, so a value of 12 yields
                // "img12_m.png". Loading runs as a coroutine, so the sprite appears after this
                // method has already returned.
                StartCoroutine(setTexture(GuildInfo.SpriteRendererShip, "img" + guildDict["ship_img"] + "_m.png"));
            }

            if (!guildDict.Contains("smoke_type"))
            {
                Debug.LogWarning("guildDict.smoke_type is not exist in json");
                result = false;
            }
            else if (GuildInfo.GameObjectSmoke0 == null || GuildInfo.GameObjectSmoke1 == null || GuildInfo.GameObjectSmoke2 == null)
            {
                Debug.LogWarning("GuildInfo.SpriteRendererShip is not assigned.");
                result = false;
            }
            else
            {
                // The value is compared as a string. "1", "2" and "3" each show exactly one smoke
                // object (type n shows GameObjectSmoke n-1) and hide the other two.
                string smokeType = Convert.ToString(guildDict["smoke_type"]);
                switch (smokeType)
                {
                    case "1":
                        GuildInfo.GameObjectSmoke0.SetActive(true);
                        GuildInfo.GameObjectSmoke1.SetActive(false);
                        GuildInfo.GameObjectSmoke2.SetActive(false);
                        break;
                    case "2":
                        GuildInfo.GameObjectSmoke0.SetActive(false);
                        GuildInfo.GameObjectSmoke1.SetActive(true);
                        GuildInfo.GameObjectSmoke2.SetActive(false);
                        break;
                    case "3":
                        GuildInfo.GameObjectSmoke0.SetActive(false);
                        GuildInfo.GameObjectSmoke1.SetActive(false);
                        GuildInfo.GameObjectSmoke2.SetActive(true);
                        break;
                    // Any other smoke_type value hides all three smoke objects.
                    default:
                        GuildInfo.GameObjectSmoke0.SetActive(false);
                        GuildInfo.GameObjectSmoke1.SetActive(false);
                        GuildInfo.GameObjectSmoke2.SetActive(false);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// 船体情報設定
        /// </summary>
        /// <param name="chargeType">チャージ種別</param>
        /// <param name="dict">JSONダウンロードDict</param>
        /// <param name="shipDict">船体Dict</param>
        /// <param name="systemSetting">船体情報セッティング</param>
        /// <returns></returns>
        private bool setShipSystemData(int chargeType, IDictionary dict, IDictionary shipDict, ShipSystemSettings systemSetting)
        {
            string shipText = null;
            // nowNum and nowMaxNum stay 0 when a key is missing, so a missing value is displayed
            // as 0 rather than failing the method.
            int nowNum = 0;
            int nowMaxNum = 0;
            // This flag marks the types that have a current/maximum pair (HP and shield). Only
            // those types get the "/max" text and the gauge fill below.
            bool isUsedMaxHp = false;

            switch (chargeType)
            {
                case CHARGE_TYPE_HP:
                    shipText = getLang("GUILD_CAMEL_SHIP_HP");
                    // The maximum comes from shipDict, the ship definition, while the current
                    // value comes from dict, the battle data. Either can be missing independently.
                    if (checkConteins(shipDict, "hp"))
                    {
                        nowMaxNum = Convert.ToInt32(shipDict["hp"]);
                    }

                    if (checkConteins(dict, "my_ship_hp"))
                    {
                        nowNum = Convert.ToInt32(dict["my_ship_hp"]);
                    }

                    isUsedMaxHp = true;
                    // The HP pair is cached in class fields so the rest of the class can read the
                    // own ship's HP without the dictionary.
                    maxMyShipHp = nowMaxNum;
                    nowMyShipHp = nowNum;
                    break;
                // Cannon values are single numbers read from shipDict. They have no maximum, so
                // only TextNow changes and the gauge is left as it is.
                case CHARGE_TYPE_MAIN_CANNON:
                    shipText = getLang("GUILD_CAMEL_SHIP_MAIN_CANNON");

                    if (checkConteins(shipDict, "main_cannon"))
                    {
                        nowNum = Convert.ToInt32(shipDict["main_cannon"]);
                    }

                    break;
                case CHARGE_TYPE_SUB_CANNON:
                    shipText = getLang("GUILD_CAMEL_SHIP_SUB_CANNON");

                    if (checkConteins(shipDict, "sub_cannon"))
                    {
                        nowNum = Convert.ToInt32(shipDict["sub_cannon"]);
                    }

                    break;
                case CHARGE_TYPE_SHIELD:
                    shipText = getLang("GUILD_CAMEL_SHIP_SHIELD");

                    if (checkConteins(shipDict, "shield"))
                    {
                        nowMaxNum = Convert.ToInt32(shipDict["shield"]);
                    }

                    if (checkConteins(dict, "my_ship_shield"))
                    {
                        nowNum = Convert.ToInt32(dict["my_ship_shield"]);
                    }

                    isUsedMaxHp = true;
                    // Shield is handled like HP: the maximum comes from shipDict, the current
                    // value from dict, and both are cached in fields.
                    maxMyShipShield = nowMaxNum;
                    nowMyShipShield = nowNum;
                    break;
                // An unknown charge type leaves nowNum at 0, so the panel shows 0.
                default:
                    break;
            }

            // These checks return early. A missing TextNow writes nothing, but a missing TextMax
            // or ImageGauge stops only after TextNow has already been set.
            if (systemSetting.NumInfo.TextNow == null)
            {
                Debug.LogWarning("NumInfo.TextNow is not assigned.");
                return false;
            }

            systemSetting.NumInfo.TextNow.text = nowNum.ToString();

            if (isUsedMaxHp)
            {
                if (systemSetting.NumInfo.TextMax == null)
                {
                    Debug.LogWarning("NumInfo.TextMax is not assigned.");
                    return false;
                }

                systemSetting.NumInfo.TextMax.text = "/" + nowMaxNum.ToString();

                if (systemSetting.ImageGauge == null)
                {
                    Debug.LogWarning("ImageGauge is not assigned.");
                    return false;
                }

                // Both operands are cast to float, so 350 of 500 HP gives 0.7 instead of integer
                // division's 0. A maximum of 0 does not throw here.
                systemSetting.ImageGauge.fillAmount = (float)nowNum / (float)nowMaxNum;
            }

            return true;
        }

        /// <summary>
        /// Power情報設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyPowerData(IDictionary dictionary)
        {
            // Every value on this panel comes from the power, EP and rest-count fields.
            if (PowerInfo.TextName == null)
            {
                Debug.LogWarning("PowerInfo.TextName is not assigned.");
            }
            else
            {
                PowerInfo.TextName.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_GAIN_POWER");
            }

            if (PowerInfo.ChargeState.ChargeNumInfo.TextNow == null)
            {
                Debug.LogWarning("PowerInfo.ChargeState.ChargeNumInfo.TextNow is not assigned.");
            }
            else
            {
                PowerInfo.ChargeState.ChargeNumInfo.TextNow.text = nowPower.ToString();
            }

            if (PowerInfo.ChargeState.ChargeNumInfo.TextMax == null)
            {
                Debug.LogWarning("PowerInfo.ChargeState.ChargeNumInfo.TextMax is not assigned.");
            }
            else
            {
                PowerInfo.ChargeState.ChargeNumInfo.TextMax.text = "/" + maxPower.ToString();
            }

            if (PowerInfo.ChargeState.ImageGauge == null)
            {
                Debug.LogWarning("PowerInfo.ChargeState.ImageGauge is not assigned.");
            }
            else
            {
                // The gauge is the float ratio of the current value to the maximum, so 30 of 120
                // power fills 0.25 of the gauge.
                PowerInfo.ChargeState.ImageGauge.fillAmount = (float)nowPower / (float)maxPower;
            }

            // The four branches are tested in order, and the first match decides what the power
            // button does: full power, then no gets left, then too little EP, then enabled. For
            // example, full power with a rest count of 0 shows the max message and never the
            // count-limit message.
            if (maxPower - nowPower == 0)
            {
                if (PowerInfo.GameObjectDisable != null)
                {
                    PowerInfo.GameObjectDisable.SetActive(true);
                }
                // In both blocked cases the button is bound to a generic message dialog with a
                // fixed title and a body explaining why power cannot be gained.
                if (!setCommonDialogOpen(PowerInfo.ButtonElement, getLang("GUILD_WARSHIP_BATTLE_CAPS_GAIN_POWER_DIALOG_ENABLE_TITLE"), getLang("GUILD_WARSHIP_BATTLE_TXT_MAX_POWER_CELLS")))
                {
                    Debug.LogWarning("Power openCosetCommonDialogOpenmmonDialog failed.(max)");
                }
            }
            else if (nowPowerGetRestCount == 0)
            {
                if (PowerInfo.GameObjectDisable != null)
                {
                    PowerInfo.GameObjectDisable.SetActive(true);
                }
                if (!setCommonDialogOpen(PowerInfo.ButtonElement, getLang("GUILD_WARSHIP_BATTLE_CAPS_GAIN_POWER_DIALOG_ENABLE_TITLE"), getLang("GUILD_WARSHIP_BATTLE_TXT_GAIN_POWER_DIALOG_COUNT_LIMIT")))
                {
                    Debug.LogWarning("Power setCommonDialogOpen failed.(count)");
                }
            }
            else if (nowEp + nowEpCapsule < nowPowerCostEp)
            {
                // EP and capsules are added together and compared with the cost of one get. For
                // example, 3 EP plus 5 capsules is 8, which is below a cost of 10, so the button
                // opens the EP recovery dialog instead.
                if (PowerInfo.GameObjectDisable != null)
                {
                    PowerInfo.GameObjectDisable.SetActive(true);
                }
                if (!setDialogOpen(PowerInfo.ButtonElement, DialogRecovery.BaseInfo, null))
                {
                    Debug.LogWarning("Ep Recoversy setDialogOpen failed.");
                }
            }
            else
            {
                // Only this branch hides the disabled overlay and lets the button open the power
                // dialog, which applyDialogPowerData fills.
                if (PowerInfo.GameObjectDisable != null)
                {
                    PowerInfo.GameObjectDisable.SetActive(false);
                }
                if (!setDialogOpen(PowerInfo.ButtonElement, DialogPower.BaseInfo, null))
                {
                    Debug.LogWarning("Power setDialogOpen failed.");
                }
            }

            // The EP gauge needs all three references. If any one of them is missing, none of the
            // three is updated.
            if (PowerInfo.ImageEpGauge == null || PowerInfo.EpNumInfo.TextNow == null || PowerInfo.EpNumInfo.TextMax == null)
            {
                Debug.LogWarning("PowerInfo.Ep is not assigned.");
            }
            else
            {
                PowerInfo.EpNumInfo.TextNow.text = nowEp.ToString();
                PowerInfo.EpNumInfo.TextMax.text = "/" + maxEp.ToString();
                PowerInfo.ImageEpGauge.fillAmount = (float)nowEp / (float)maxEp;
            }
        }

        /// <summary>
        /// Powerダイアログ情報設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyDialogPowerData(IDictionary dictionary)
        {
            // One dictionary is created per call and captured by both button listeners below. Each
            // click adds "cnt", sends the request and clears the dictionary, so the key is gone
            // before the next click; Dictionary.Add throws on a duplicate key.
            Dictionary<string, string> postDataDict = new Dictionary<string, string>();

            if (DialogPower.BaseInfo.TextTitle == null)
            {
                Debug.LogWarning("DialogPower.BaseInfo.TextTitle is not assigned.");
            }
            else
            {
                DialogPower.BaseInfo.TextTitle.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_GAIN_POWER_DIALOG_ENABLE_TITLE");
            }

            if (DialogPower.BaseInfo.TextDescription == null)
            {
                Debug.LogWarning("DialogPower.BaseInfo.TextDescription is not assigned.");
            }
            else
            {
                DialogPower.BaseInfo.TextDescription.text = getLang("GUILD_WARSHIP_BATTLE_TXT_GAIN_POWER_DIALOG_ENABLE");
            }

            if (DialogPower.TextRestCount == null)
            {
                Debug.LogWarning("DialogPower.TextRestCount is not assigned.");
            }
            else
            {
                DialogPower.TextRestCount.text = string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_ENABLE_GAIN"), nowPowerGetRestCount.ToString());
            }

            if (DialogPower.TextOnceDetail == null)
            {
                Debug.LogWarning("DialogPower.TextOnceDetail is not assigned.");
            }
            else
            {
                DialogPower.TextOnceDetail.text = string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_GAIN_POWER_DIALOG_NORMAL_INFO"), nowPowerCostEp.ToString());
            }

            if (DialogPower.ButtonOnceInfo.TextButton == null)
            {
                Debug.LogWarning("DialogPower.ButtonOnceInfo.TextButton is not assigned.");
            }
            else
            {
                DialogPower.ButtonOnceInfo.TextButton.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_GAIN_POWER_DIALOG_NORMAL_BUTTON");
            }

            if (DialogPower.ButtonOnceInfo.ButtonElement == null)
            {
                Debug.LogWarning("DialogPower.ButtonOnceInfo.ButtonElement is not assigned.");
            }
            else
            {
                // Listeners are removed before adding a new one, so calling this method again
                // replaces the handler. Otherwise handlers would stack and each click would send
                // one request per stacked handler.
                DialogPower.ButtonOnceInfo.ButtonElement.onClick.RemoveAllListeners();
                // The once button always sends a count of 1 to the same endpoint as the max
                // button, then hides the power dialog.
                DialogPower.ButtonOnceInfo.ButtonElement.onClick.AddListener(() =>
                {
                    // SE再生
                    AudioManager.Play("se_guild_enegy_get");
                    // post dataの生成
                    postDataDict.Add("cnt", "1");

                    // Power習得
                    applyData("api/guild/event/warship_combat/power_resource_get", postDataDict, false, false, false);
                    // postData辞書を使用後削除
                    postDataDict.Clear();

                    // Powerダイアログを閉じる
                    DialogPower.BaseInfo.gameObjectElement.SetActive(false);
                });
            }

            if (DialogPower.TextMaxDetail == null)
            {
                Debug.LogWarning("DialogPower.TextMaxDetail is not assigned.");
            }
            else
            {
                // The four arguments are the count, the total EP cost, and the lowest and highest
                // total power. For example, a count of 5, a cost of 10, a minimum of 2 and a
                // maximum of 4 give "5", "50", "10" and "20".
                DialogPower.TextMaxDetail.text = string.Format(getLang("GUILD_WARSHIP_BATTLE_TXT_GAIN_POWER_DIALOG_MAX_INFO"),
                                                                nowPowerGetMaxCount.ToString(),
                                                                (nowPowerCostEp * nowPowerGetMaxCount).ToString(),
                                                                (minGetPower * nowPowerGetMaxCount).ToString(),
                                                                (maxGetPower * nowPowerGetMaxCount).ToString());
            }

            if (DialogPower.ButtonMaxInfo.TextButton == null)
            {
                Debug.LogWarning("DialogPower.ButtonMaxInfo.TextButton is not assigned.");
            }
            else
            {
                DialogPower.ButtonMaxInfo.TextButton.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_GAIN_POWER_DIALOG_MAX_BUTTON");
            }

            if (DialogPower.ButtonMaxInfo.ButtonElement == null)
            {
                Debug.LogWarning("DialogPower.ButtonMaxInfo.ButtonElement is not assigned.");
            }
            else
            {
                DialogPower.ButtonMaxInfo.ButtonElement.onClick.RemoveAllListeners();
                // The listener reads nowPowerGetMaxCount when it is clicked, not when it is wired.
                // It sends the count current at click time, which can differ from the count
                // printed in TextMaxDetail if the field changed in between.
                DialogPower.ButtonMaxInfo.ButtonElement.onClick.AddListener(() =>
                {
                    // SE再生
                    AudioManager.Play("se_guild_enegy_get");
                    // post dataの生成
                    postDataDict.Add("cnt", nowPowerGetMaxCount.ToString());

                    // Power習得
                    applyData("api/guild/event/warship_combat/power_resource_get", postDataDict, false, false, false);
                    // postData辞書を使用後削除
                    postDataDict.Clear();

                    // Powerダイアログを閉じる
                    DialogPower.BaseInfo.gameObjectElement.SetActive(false);
                });
            }

            // Each gauge group needs all four of its references. If any one is missing, the whole
            // group is skipped with a single warning.
            if (DialogPower.PowerNumInfo.TextMax == null || DialogPower.PowerNumInfo.TextNow == null || DialogPower.TextPower == null || DialogPower.ImagePowerGauge == null)
            {
                Debug.LogWarning("DialogPower Power Info is not assigned.");
            }
            else
            {
                DialogPower.PowerNumInfo.TextMax.text = "/" + maxPower.ToString();
                DialogPower.PowerNumInfo.TextNow.text = nowPower.ToString();
                DialogPower.TextPower.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_POWER_CELLS");
                DialogPower.ImagePowerGauge.fillAmount = (float)nowPower / (float)maxPower;
            }

            if (DialogPower.EpNumInfo.TextMax == null || DialogPower.EpNumInfo.TextNow == null || DialogPower.TextEp == null || DialogPower.ImageEpGauge == null)
            {
                Debug.LogWarning("DialogPower Ep Info is not assigned.");
            }
            else
            {
                DialogPower.EpNumInfo.TextMax.text = "/" + maxEp.ToString();
                DialogPower.EpNumInfo.TextNow.text = nowEp.ToString();
                DialogPower.TextEp.text = getLang("CAPS_EP");
                DialogPower.ImageEpGauge.fillAmount = (float)nowEp / (float)maxEp;
            }

            if (DialogPower.ExpNumInfo.TextMax == null || DialogPower.ExpNumInfo.TextNow == null || DialogPower.TextExp == null || DialogPower.ImageExpGauge == null)
            {
                Debug.LogWarning("DialogPower Exp Info is not assigned.");
            }
            else
            {
                DialogPower.ExpNumInfo.TextMax.text = "/" + maxExp.ToString();
                DialogPower.ExpNumInfo.TextNow.text = nowExp.ToString();
                DialogPower.TextExp.text = getLang("CAPS_EXP");
                DialogPower.ImageExpGauge.fillAmount = (float)nowExp / (float)maxExp;
            }

            if (DialogPower.TextEpCapsule == null || DialogPower.TextEpCapsuleNow == null)
            {
                Debug.LogWarning("DialogPower EpCapsule Info is not assigned.");
            }
            else
            {
                // The capsule count is shown as a multiplier, so 7 capsules display as " × 7".
                DialogPower.TextEpCapsuleNow.text = " × " + nowEpCapsule.ToString();
                DialogPower.TextEpCapsule.text = getLang("GUILD_WARSHIP_BATTLE_CAPS_EP_CAPSULE");
            }

            // A failure here is only logged, and the role button below is still set up.
            if (!setDialogClose(DialogPower.BaseInfo))
            {
                Debug.LogWarning("DialogPower setDialogClose failed.");
            }

            if (DialogPower.RoleButtonInfo.TextButton == null || DialogPower.RoleButtonInfo.ButtonElement == null)
            {
                Debug.LogWarning("DialogPower.RoleButtonInfo is not assigned.");
            }
            else
            {
                DialogPower.RoleButtonInfo.TextButton.text = getLang("LEGION_ROLE_TITLE_CAMEL_LEGION_ROLES");
                // The role button opens the role dialog, and the callback handed to setDialogOpen
                // fills it through setRoleDialogInfo with the "Power" key.
                if (!setDialogOpen(DialogPower.RoleButtonInfo.ButtonElement, DialogRole.BaseInfo, () =>
                {
                    if (!setRoleDialogInfo("Power"))
                    {
                        Debug.LogWarning("Power setRoleDialogInfo is failed.");
                    }
                }))
                {
                    Debug.LogWarning("DialogPower setDialogOpen failed.");
                }
            }
        }

        /// <summary>
        /// MainCannonCharge情報設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyMainCannonChargeData(IDictionary dictionary)
        {
            // Gauges are set first and then the button. A failure in setChargeInfo is only logged
            // and does not stop setChargeButton. The other four apply methods below follow the
            // same pattern, each with its own type constant and panel.
            if (!setChargeInfo(CHARGE_TYPE_MAIN_CANNON, MyShipChargeInfo.MainCannonChargeInfo, dictionary))
            {
                Debug.LogWarning("MainCannonCharge setChargeInfo failed.");
            }

            if (!setChargeButton(dictionary, MyShipChargeInfo.MainCannonChargeInfo, CHARGE_TYPE_MAIN_CANNON))
            {
                Debug.LogWarning("MainCannonCharge setChargeButton failed.");
            }
        }

        /// <summary>
        /// SubCannonCharge情報設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applySubCannonChargeData(IDictionary dictionary)
        {
            if (!setChargeInfo(CHARGE_TYPE_SUB_CANNON, MyShipChargeInfo.SubCannonChargeInfo, dictionary))
            {
                Debug.LogWarning("SubCannonCharge setChargeInfo failed.");
            }

            if (!setChargeButton(dictionary, MyShipChargeInfo.SubCannonChargeInfo, CHARGE_TYPE_SUB_CANNON))
            {
                Debug.LogWarning("SubCannonCharge setChargeButton failed.");
            }
        }

        /// <summary>
        /// ShieldCharge情報設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyShieldChargeData(IDictionary dictionary)
        {
            if (!setChargeInfo(CHARGE_TYPE_SHIELD, MyShipChargeInfo.ShieldChargeInfo, dictionary))
            {
                Debug.LogWarning("ShieldCharge setChargeInfo failed.");
            }

            if (!setChargeButton(dictionary, MyShipChargeInfo.ShieldChargeInfo, CHARGE_TYPE_SHIELD))
            {
                Debug.LogWarning("ShieldCharge setChargeButton failed.");
            }
        }

        /// <summary>
        /// HpCharge情報設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyHpChargeData(IDictionary dictionary)
        {
            if (!setChargeInfo(CHARGE_TYPE_HP, MyShipChargeInfo.HpChargeInfo, dictionary))
            {
                Debug.LogWarning("HpCharge setChargeInfo failed.");
            }

            if (!setChargeButton(dictionary, MyShipChargeInfo.HpChargeInfo, CHARGE_TYPE_HP))
            {
                Debug.LogWarning("HpCharge setChargeButton failed.");
            }
        }

        /// <summary>
        /// VehicleCharge情報設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyVehicleChargeData(IDictionary dictionary)
        {
            // For the vehicle panel, setChargeButton also checks the sally and hangar fields
            // before enabling the button.
            if (!setChargeInfo(CHARGE_TYPE_VEHICLE, MyShipChargeInfo.VehicleChargeInfo, dictionary))
            {
                Debug.LogWarning("VehicleCharge setChargeInfo failed.");
            }

            if (!setChargeButton(dictionary, MyShipChargeInfo.VehicleChargeInfo, CHARGE_TYPE_VEHICLE))
            {
                Debug.LogWarning("VehicleCharge setChargeButton failed.");
            }
        }

        /// <summary>
        /// DialogCharge設定
        /// </summary>
        /// <param name="dictionary">JSONダウンロードDict</param>
        private void applyDialogChargeData(IDictionary dictionary)
        {
            // The charge dialog gets only its power label and maximum here, from maxPower, and is
            // then wired to close.
            if (DialogCharge.TextPowerName == null)
            {
                Debug.LogWarning("DialogCharge.TextPowerName is not assigned.");
            }
            else
            {
                DialogCharge.TextPowerName.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_POWER_CELLS");
            }

            if (DialogCharge.PowerNumInfo.TextMax == null)
            {
                Debug.LogWarning("DialogCharge.PowerNumInfo.TextMax is not assigned.");
            }
            else
            {
                DialogCharge.PowerNumInfo.TextMax.text = "/" + maxPower.ToString();
            }

            if (!setDialogClose(DialogCharge.BaseInfo))
            {
                Debug.LogWarning("DialogCharge setDialogClose failed.");
            }
        }

        /// <summary>
        /// チャージ情報設定
        /// </summary>
        /// <param name="chargeType">チャージ種別</param>
        /// <param name="chargeSettingObj">チャージ情報表示設定</param>
        /// <param name="dictionary">チャージ情報Dict</param>
        /// <returns></returns>
        private bool setChargeInfo(int chargeType, ChargeSettings chargeSettingObj, IDictionary dictionary)
        {
            // result is cleared on any missing reference, but the remaining references are still
            // filled.
            bool result = true;

            int stockNumMax = 0;
            int stockNum = 0;
            // stock counts the completed gauge segments. Only the main cannon computes it; for
            // every other type it stays 0, so the final gauge shows the raw count.
            int stock = 0;

            switch (chargeType)
            {
                case CHARGE_TYPE_HP:
                    stockNumMax = maxHpCharge;
                    stockNum = nowHpCharge;
                    break;
                case CHARGE_TYPE_MAIN_CANNON:
                    stockNumMax = maxMainCannonCharge;
                    stockNum = nowMainCannonCharge;
                    if (chargeSettingObj.ImageBackgroundGauge == null)
                    {
                        Debug.LogWarning("chargeSettingObj.ImageBackgroundGauge is not assigned.");
                        result = false;
                    }
                    else
                    {
                        // The background gauge is shown full once the count goes past one segment
                        // of MAX_CHARGE_GAUGE, and empty otherwise.
                        if (stockNum > MAX_CHARGE_GAUGE)
                        {
                            chargeSettingObj.ImageBackgroundGauge.fillAmount = 1.0f;
                        }
                        else
                        {
                            chargeSettingObj.ImageBackgroundGauge.fillAmount = 0;
                        }
                    }

                    if (chargeSettingObj.ImageStockChargeGauge == null)
                    {
                        Debug.LogWarning("ImageStockChargeGauge is not assigned.");
                        result = false;
                    }
                    else
                    {
                        if (stockNum == 0)
                        {
                            stock = 0;
                        }
                        else
                        {
                            // Subtracting 1 keeps an exact multiple in the lower segment. With M
                            // as MAX_CHARGE_GAUGE, a count of M gives floor((M-1)/M) = 0, so the
                            // first segment shows full, while M+1 gives 1 and the next segment
                            // starts.
                            stock = (int)Math.Floor((decimal)(stockNum - 1) / MAX_CHARGE_GAUGE);
                        }
                        // Dividing by 2 gives fills of 0, 0.5 and 1 for 0, 1 and 2 completed
                        // segments.
                        chargeSettingObj.ImageStockChargeGauge.fillAmount = (stock) / 2f;
                    }

                    break;
                case CHARGE_TYPE_SUB_CANNON:
                    stockNumMax = maxSubCannonCharge;
                    stockNum = nowSubCannonCharge;
                    break;
                case CHARGE_TYPE_SHIELD:
                    stockNumMax = maxShieldCharge;
                    stockNum = nowShieldCharge;
                    break;
                case CHARGE_TYPE_VEHICLE:
                    stockNumMax = maxVehicleCharge;
                    stockNum = nowVehicleCharge;
                    break;
                default:
                    break;
            }

            if (chargeSettingObj.ChargeNumInfo.TextMax == null)
            {
                Debug.LogWarning("ChargeNumInfo.TextMax is not assigned.");
                result = false;
            }
            else
            {
                // Unlike the other panels in this class, the maximum here is written without a
                // leading slash.
                chargeSettingObj.ChargeNumInfo.TextMax.text = stockNumMax.ToString();
            }

            if (chargeSettingObj.ChargeNumInfo.TextNow == null)
            {
                Debug.LogWarning("ChargeNumInfo.TextNow is not assigned.");
                result = false;
            }
            else
            {
                chargeSettingObj.ChargeNumInfo.TextNow.text = stockNum.ToString();
            }

            if (chargeSettingObj.ImageGauge == null)
            {
                Debug.LogWarning("ImageGauge is not assigned.");
                result = false;
            }
            else
            {
                // The remainder inside the current segment is divided by the literal 100 and
                // scaled to at most 0.75. For a non-main-cannon count of 40 this gives 0.4 × 0.75
                // = 0.3. For the main cannon at M+1, stock is 1 and the remainder is 1, giving
                // 0.0075.
                chargeSettingObj.ImageGauge.fillAmount = ((stockNum - stock * MAX_CHARGE_GAUGE) / 100f) * 0.75f;
            }

            return result;
        }

        /// <summary>
        /// チャージボタン情報設定
        /// </summary>
        /// <param name="dict">チャージ情報Dict</param>
        /// <param name="chargeDict">チャージ情報表示設定</param>
        /// <param name="chargeType">チャージ種別</param>
        /// <returns></returns>
        private bool setChargeButton(IDictionary dict, ChargeSettings chargeDict, int chargeType)
        {
            // isCharge comes from the per-type charge flag. nowNum and nowMaxNum are used only
            // when handing the blocked case to setChargeError.
            bool isCharge = false;
            int nowNum = 0;
            int nowMaxNum = 0;
            string title = string.Empty;
            string detail = string.Empty;

            switch (chargeType)
            {
                case CHARGE_TYPE_HP:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_REPAIR_ENABLE_TITLE");
                    detail = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_REPAIR_SYSTEM_DOWN");
                    isCharge = isHpCharge;
                    nowNum = nowHpCharge;
                    nowMaxNum = maxHpCharge;
                    break;
                case CHARGE_TYPE_MAIN_CANNON:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_TURBO_LASER_ENABLE_TITLE");
                    detail = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_TURBO_LASER_SYSTEM_DOWN");
                    isCharge = isMainCannonCharge;
                    nowNum = nowMainCannonCharge;
                    nowMaxNum = maxMainCannonCharge;
                    break;
                case CHARGE_TYPE_SUB_CANNON:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_LASER_CANNON_ENABLE_TITLE");
                    detail = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_LASER_CANNON_SYSTEM_DOWN");
                    isCharge = isSubCannonCharge;
                    nowNum = nowSubCannonCharge;
                    nowMaxNum = maxSubCannonCharge;
                    break;
                case CHARGE_TYPE_SHIELD:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_SHIELD_ENABLE_TITLE");
                    detail = getLang("GUILD_WARSHIP_BATTLE_TXT_CHARGE_DIALOG_SHIELD_SYSTEM_DOWN");
                    isCharge = isShieldCharge;
                    nowNum = nowShieldCharge;
                    nowMaxNum = maxShieldCharge;
                    break;
                case CHARGE_TYPE_VEHICLE:
                    title = getLang("GUILD_WARSHIP_BATTLE_CAPS_CHARGE_DIALOG_STARFIGHTER_ENABLE_TITLE");
                    // The vehicle can be charged only if its flag is set, no vehicle is currently
                    // sallied and at least one is in the hangar. It has no system-down detail
                    // text, so detail stays empty.
                    isCharge = isVehicleCharge && !isSallyVehicle && nowHangerNum > 0;
                    nowNum = nowVehicleCharge;
                    nowMaxNum = maxVehicleCharge;
                    break;
                default:
                    break;
            }

            // All four references are required. If any is missing, nothing below runs and the
            // method still returns true.
            if (chargeDict.GameObjectDisable == null || chargeDict.GameObjectSystemDown == null || chargeDict.GameObjectOrder == null || chargeDict.TextSystemDown == null)
            {
                Debug.LogWarning("chargeDict.GameObject is not assigned.");
            }
            else
            {
                chargeDict.TextSystemDown.text = getLang("GUILD_WARSHIP_BATTLE_CAMEL_SYSTEM_DOWN");

                // The order marker is shown only on the panel whose type matches
                // nowChargeCommandType, so at most one panel shows it.
                chargeDict.GameObjectOrder.SetActive(chargeType == nowChargeCommandType);

                // The system-down object is hidden at the start of every refresh.
                chargeDict.GameObjectSystemDown.SetActive(false);

                // The button is enabled only if the type can be charged and there is enough power
                // for one share. For example, 50 power against a share of 60 keeps the button
                // disabled even when the flag is true.
                if (isCharge && nowPower >= oneSharePower)
                {
                    chargeDict.GameObjectDisable.SetActive(false);

                    // The handler captures chargeType, dict and isCharge as they are now. Later
                    // changes to these take effect only after this method runs again.
                    UnityEngine.Events.UnityAction clickEvent = () =>
                        {
                            if (!setChargeDialogInfo(chargeType, dict, isCharge))
                            {
                                Debug.LogWarning("setChargeDialogInfo failed.");
                            }
                        };

                    if (!setDialogOpen(chargeDict.ButtonElement, DialogCharge.BaseInfo, clickEvent))
                    {
                        Debug.LogWarning("setDialogOpen failed.");
                    }
                }
                else
                {
                    // In the blocked case the overlay is shown, and setChargeError receives the
                    // flag, the counts, the title and the detail to decide what the button shows.
                    chargeDict.GameObjectDisable.SetActive(true);

                    if (!setChargeError(isCharge, chargeType, nowNum, nowMaxNum, chargeDict.ButtonElement, title, detail, chargeDict))
                    {
                        Debug.LogWarning("setChargeError failed.");
                    }
                }
            }

            // The method returns true in every case. Missing references and helper failures are
            // only logged.
            return true;
        }
    }
}
