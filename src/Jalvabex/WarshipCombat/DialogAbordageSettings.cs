/*
 * Holds the Unity UI references that the Abordage dialog is built from: a shared base block, BP
 * text and gauge with their number settings, BP capsule texts, and buttons for the 白兵戦 action and
 * the role. The class is [Serializable], so Unity shows it as a nested, editable block inside
 * whichever serialized component declares a field of it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogAbordageSettings
    {
        /// <summary>
        /// Field initializers give the nested settings blocks non-null instances even when this
        /// class is created with new in code, while the plain Text and Image references stay null
        /// until assigned in the Inspector.
        /// </summary>
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Header(" [BP]")]
        [Tooltip("BPテキスト")]
        public Text TextBp;

        [Tooltip("BPゲージ")]
        public Image ImageBpGauge;

        [Tooltip("BP情報")]
        public NumSettings BpNumInfo = new NumSettings();

        [Tooltip("BPカプセルテキスト")]
        public Text TextBpCapsule;

        [Tooltip("BPカプセル数")]
        public Text TextBpCapsuleNum;

        [Tooltip("白兵戦ボタン")]
        public DialogButtonSettings ButtonAbordageInfo = new DialogButtonSettings();

        [Header(" [役割]")]
        [Tooltip("役割ボタン")]
        public DialogButtonSettings RoleButtonInfo = new DialogButtonSettings();
    }
}
