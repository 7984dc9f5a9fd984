/*
 * Holds the Inspector references for the next turn dialog: the shared base block and the next turn
 * button block, each under its own Header.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogNextTurnSettings
    {
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Header(" [次ターンボタン情報]")]
        [Tooltip("次ターンボタン")]
        public DialogButtonSettings ButtonNextInfo = new DialogButtonSettings();
    }
}
