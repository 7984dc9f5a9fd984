/*
 * Holds the UI references for the power result dialog. It covers a level up text and five groups
 * of values: power, EP, EP capsule, EXP and credit. Most groups have a name text and a before or
 * current number, plus an added or used amount. Power, EP and EXP also have before/after gauge
 * Images and a NumSettings block. The class is [Serializable] so it is edited as a nested block in
 * the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogPowerResultSettings
    {
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Tooltip("レベルアップ")]
        public Text TextLevelUp;

        [Tooltip("パワー名")]
        public Text TextPowerName;

        /// <summary>
        /// The power group has a before count and an added count, while the EP group below has a
        /// before count and a used count, so the two groups move in opposite directions on this
        /// dialog.
        /// </summary>
        [Tooltip("前パワー数")]
        public Text TextBeforePowerNum;

        [Tooltip("パワー取得数")]
        public Text TextAddPowerNum;

        [Tooltip("パワー数情報")]
        public NumSettings PowerNumInfo = new NumSettings();

        [Tooltip("パワーゲージ取得前")]
        public Image ImagePowerBeforeGauge;

        [Tooltip("パワーゲージ取得後")]
        public Image ImagePowerAfterGauge;

        [Tooltip("EP名")]
        public Text TextEpName;

        [Tooltip("前EP数")]
        public Text TextBeforeEpNum;

        [Tooltip("EP使用数")]
        public Text TextSubEpNum;

        [Tooltip("EPゲージ取得前")]
        public Image ImageEpBeforeGauge;

        [Tooltip("EPゲージ取得後")]
        public Image ImageEpAfterGauge;

        [Tooltip("EP数情報")]
        public NumSettings EpNumInfo = new NumSettings();

        /// <summary>
        /// The EP capsule group has a GameObject of its own, apart from its four Text fields.
        /// </summary>
        [Tooltip("EPカプセルGameObject")]
        public GameObject GameObjectEpCapsule;

        [Tooltip("EPカプセル名")]
        public Text TextEpCapsuleName;

        [Tooltip("EPカプセル数")]
        public Text TextEpCapsuleNum;

        [Tooltip("前EPカプセル数")]
        public Text TextBeforeEpCapsuleNum;

        [Tooltip("EPカプセル使用数")]
        public Text TextSubEpCapsuleNum;

        /// <summary>
        /// The EXP group has no before-number Text, only the added amount, the before/after gauges
        /// and its NumSettings.
        /// </summary>
        [Tooltip("EXP名")]
        public Text TextExpName;

        [Tooltip("EXP取得数")]
        public Text TextAddExpNum;

        [Tooltip("EXPゲージ取得前")]
        public Image ImageExpBeforeGauge;

        [Tooltip("EXPゲージ取得後")]
        public Image ImageExpAfterGauge;

        [Tooltip("EXP数情報")]
        public NumSettings ExpNumInfo = new NumSettings();

        /// <summary>
        /// The credit group has only texts: a name, a count and an added amount, with no gauge or
        /// NumSettings.
        /// </summary>
        [Tooltip("クレジット名")]
        public Text TextCreditName;

        [Tooltip("クレジット数")]
        public Text TextCreditNum;

        [Tooltip("クレジット取得数")]
        public Text TextAddCreditNum;
    }
}
