/*
 * Holds the shared base block and one unlabelled button block for the main cannon fire dialog.
 */
using System;
using UnityEngine;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogMainCannonFireSettings
    {
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        public DialogButtonSettings DialogButton = new DialogButtonSettings();
    }
}
