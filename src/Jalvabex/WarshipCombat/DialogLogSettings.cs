/*
 * Holds the UI references for the log dialog. It has a scroll view, a list with loop parent and
 * child, and per-entry log, time and role icon references. It also has the shared base block, one
 * button block, and a charge command section whose button uses ShipChargeSettings instead of the
 * dialog button type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogLogSettings
    {
        [Tooltip("スクロール")]
        public ScrollRect ScrollRectElement;

        [Header(" [リスト]")]
        [Tooltip(" [Loop親GameObject]")]
        public GameObject GameObjectLoopParent;

        [Tooltip(" [Loop子GameObject]")]
        public GameObject GameObjectLoopChild;

        [Tooltip(" [ログ]")]
        public Text TextLog;

        [Tooltip(" [時間]")]
        public Text TextTime;

        /// <summary>
        /// The role icon has both a GameObject and an Image reference, assigned separately in the
        /// Inspector.
        /// </summary>
        [Tooltip(" [役割アイコンGameObject]")]
        public GameObject GameObjectImageRole;

        [Tooltip(" [役割アイコン]")]
        public Image ImageRole;

        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Tooltip("前ターンログリンクボタン")]
        public DialogButtonSettings DialogButton = new DialogButtonSettings();

        [Header(" [チャージ指示]")]
        [Tooltip(" [チャージ指示タイトル]")]
        public Text TextChargeCommandTitle;

        /// <summary>
        /// Unlike the other button fields in this group of classes, this one is typed
        /// ShipChargeSettings, so its Inspector layout comes from that class rather than from
        /// DialogButtonSettings.
        /// </summary>
        [Tooltip(" [チャージ指示ボタン]")]
        public ShipChargeSettings ChargeCommandShipChargeInfo = new ShipChargeSettings();
    }
}
