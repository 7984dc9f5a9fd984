/*
 * Holds the UI references for the power dialog. It has a remaining count text, two ways to run
 * (once and MAX), each with a detail text and a button block, and three NumSettings blocks for
 * power, EP and experience. It also has a text and gauge for each of those three values, a role
 * button and EP capsule texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogPowerSettings
    {
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Tooltip("残り実行回数")]
        public Text TextRestCount;

        [Header(" [1回実行]")]
        [Tooltip("1回実行詳細")]
        public Text TextOnceDetail;

        [Tooltip("1回ボタン")]
        public DialogButtonSettings ButtonOnceInfo = new DialogButtonSettings();

        /// <summary>
        /// The three NumSettings fields sit under the 1回実行 Header in the Inspector, because no new
        /// Header comes before them; the next section starts at TextMaxDetail.
        /// </summary>
        [Tooltip("Power情報")]
        public NumSettings PowerNumInfo = new NumSettings();

        [Tooltip("EP情報")]
        public NumSettings EpNumInfo = new NumSettings();

        [Tooltip("経験値情報")]
        public NumSettings ExpNumInfo = new NumSettings();

        [Header(" [MAX実行]")]
        [Tooltip("MAX実行詳細")]
        public Text TextMaxDetail;

        [Tooltip("MAXボタン")]
        public DialogButtonSettings ButtonMaxInfo = new DialogButtonSettings();

        /// <summary>
        /// Power, EP and experience each get a Text plus one gauge Image here, not the before/after
        /// pairs used in the result dialog.
        /// </summary>
        [Header(" [Power]")]
        [Tooltip("Powerテキスト")]
        public Text TextPower;

        [Tooltip("Powerゲージ")]
        public Image ImagePowerGauge;

        [Header(" [EP]")]
        [Tooltip("EPテキスト")]
        public Text TextEp;

        [Tooltip("EPゲージ")]
        public Image ImageEpGauge;

        [Header(" [経験値]")]
        [Tooltip("経験値テキスト")]
        public Text TextExp;

        [Tooltip("EXPゲージ")]
        public Image ImageExpGauge;

        [Header(" [役割]")]
        [Tooltip("役割ボタン")]
        public DialogButtonSettings RoleButtonInfo = new DialogButtonSettings();

        [Header(" [EPカプセル]")]
        [Tooltip("EPカプセルテキスト")]
        public Text TextEpCapsule;

        [Tooltip("現在EPカプセル")]
        public Text TextEpCapsuleNow;
    }
}
