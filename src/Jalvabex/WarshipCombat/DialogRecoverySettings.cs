/*
 * Holds the UI references for the recovery dialog: time and per-minute texts, a crystal title and
 * count, the shared base block, and buttons for recovering and for buying crystals.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogRecoverySettings
    {
        [Tooltip(" [時間]")]
        public Text TextTime;

        [Tooltip(" [回復量]")]
        public Text TextPerMin;

        [Tooltip(" [クリスタル]")]
        public Text TextCrystalTitle;

        [Tooltip(" [クリスタル所持数]")]
        public Text TextCrystalNum;

        /// <summary>
        /// The Text fields above BaseInfo have no Header, so in the Inspector they appear at the
        /// top of the block with no section label.
        /// </summary>
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Tooltip(" [回復button]")]
        public DialogButtonSettings RecoveryButtonInfo = new DialogButtonSettings();

        [Tooltip(" [クリスタル購入ボタン]")]
        public DialogButtonSettings AddCrystalButtonInfo = new DialogButtonSettings();
    }
}
