/*
 * Holds the Inspector references for a generic dialog: a loop parent and child for a button list,
 * the shared base block, and one button settings block.
 */
using System;
using UnityEngine;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogCommonSettings
    {
        [Header(" [ボタンリスト]")]
        [Tooltip(" [Loop親GameObject]")]
        public GameObject GameObjectLoopParent;

        [Tooltip(" [Loop子GameObject]")]
        public GameObject GameObjectLoopChild;

        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        /// <summary>
        /// ButtonSetting has no Header or Tooltip of its own, so the Inspector lists it under the
        /// 基本情報 section with no hover text.
        /// </summary>
        public DialogButtonSettings ButtonSetting = new DialogButtonSettings();
    }
}
