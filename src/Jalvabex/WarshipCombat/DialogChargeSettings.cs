/*
 * Holds the UI references for the charge dialog. These include the system name and image, paired
 * before/after gauges for charge, stock and power resource, overcharge display pieces, texts for
 * the power amount charged, spent and remaining, and the button blocks for charging and adjusting
 * the amount. No logic lives here. The class is [Serializable], so Unity edits it as a nested
 * block of the component that owns it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogChargeSettings
    {
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Tooltip("システム名")]
        public Text TextSystemName;

        [Tooltip("システム画像")]
        public Image ImageSystem;

        /// <summary>
        /// Each gauge quantity has a separate Before and After Image, so the state before and after
        /// a charge can be referenced independently; the stock and power gauges below follow the
        /// same pairing.
        /// </summary>
        [Tooltip("チャージ前ゲージ")]
        public Image ImageChargeBeforeGauge;

        [Tooltip("チャージ後ゲージ")]
        public Image ImageChargeAfterGauge;

        [Tooltip("チャージ情報")]
        public NumSettings ChargeNumInfo = new NumSettings();

        [Tooltip("オーバーチャージゲージ")]
        public Image ImageOverChargeGauge;

        [Tooltip("チャージ背景ゲージ")]
        public Image ImageBackgroundGauge;

        [Tooltip("チャージ前ストックゲージ")]
        public Image ImageChargeBeforeStockGauge;

        [Tooltip("チャージ後ストックゲージ")]
        public Image ImageChargeAfterStockGauge;

        [Tooltip("パワーリソース前ゲージ")]
        public Image ImagePowerBeforeGauge;

        [Tooltip("パワーリソース後ゲージ")]
        public Image ImagePowerAfterGauge;

        /// <summary>
        /// The overcharge GameObject and its Text are separate references, so the object and the
        /// label can point at different scene objects.
        /// </summary>
        [Tooltip("オーバーチャージobj")]
        public GameObject GameObjectOverCharge;

        [Tooltip("オーバーチャージtxt")]
        public Text TextOverCharge;

        [Tooltip("チャージ説明")]
        public Text TextChargeDescription;

        [Tooltip("Power情報")]
        public Text TextPowerName;

        /// <summary>
        /// TextChargePowerL and TextChargePowerS share the same tooltip text, so in the Inspector
        /// only the field names tell them apart.
        /// </summary>
        [Tooltip("チャージするPower量")]
        public Text TextChargePowerL;

        [Tooltip("チャージするPower量")]
        public Text TextChargePowerS;

        [Tooltip("消費するPower量")]
        public Text TextCostPower;

        [Tooltip("消費した結果のPower量")]
        public Text TextAfterPower;

        /// <summary>
        /// A Header label is drawn above the field it is attached to, so the チャージ関連 section in the
        /// Inspector starts at ButtonChargeInfo and covers PowerNumInfo and the three buttons after
        /// it.
        /// </summary>
        [Header(" [チャージ関連]")]
        [Tooltip("チャージボタン")]
        public DialogButtonSettings ButtonChargeInfo = new DialogButtonSettings();

        [Tooltip("Power情報")]
        public NumSettings PowerNumInfo = new NumSettings();

        [Tooltip("チャージプラスボタン")]
        public DialogButtonSettings ButtonChargePlusInfo = new DialogButtonSettings();

        [Tooltip("チャージマイナスボタン")]
        public DialogButtonSettings ButtonChargeMinusInfo = new DialogButtonSettings();

        [Tooltip("チャージ指示ボタン")]
        public DialogButtonSettings ChargeCommandButtonInfo = new DialogButtonSettings();
    }
}
