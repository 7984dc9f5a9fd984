/*
 * Holds the UI references for the combat log dialog. It has an empty-state text and object, a list
 * root with a turn counter, a scroll view and next/previous buttons, and a set of list references
 * split into My and Enemy variants. The class is [Serializable] so it appears as a nested block in
 * the Inspector of the component that declares it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogCombatLogSettings
    {
        /// <summary>
        /// TextNone and GameObjectNone share the tooltip なし; the Text and the GameObject are
        /// assigned separately and may refer to different objects.
        /// </summary>
        [Tooltip("なし")]
        public Text TextNone;
        [Tooltip("なし")]
        public GameObject GameObjectNone;

        [Tooltip("List")]
        public GameObject GameObjectList;

        [Tooltip("ターン数")]
        public Text TextTurn;

        [Tooltip("スクロール")]
        public ScrollRect ScrollRectElement;

        /// <summary>
        /// Each navigation button has both a GameObject and a Button reference, assigned
        /// independently in the Inspector, so neither is derived from the other.
        /// </summary>
        [Tooltip("次ボタンGameObject")]
        public GameObject GameObjectNextButton;

        [Tooltip("次ボタン")]
        public Button ButtonNext;

        [Tooltip("前ボタンGameObject")]
        public GameObject GameObjectPrevButton;

        [Tooltip("前ボタン")]
        public Button ButtonPrev;

        /// <summary>
        /// From here on, each list reference comes as a My/Enemy pair: loop children, text loop
        /// parents, text loop children, names and logs. A change to one side of a pair usually
        /// needs the matching field on the other side.
        /// </summary>
        [Header(" [リスト]")]
        [Tooltip(" [Loop親GameObject]")]
        public GameObject GameObjectLoopParent;

        [Tooltip(" [自Loop子GameObject]")]
        public GameObject GameObjectLoopChildMy;

        [Tooltip(" [敵Loop子GameObject]")]
        public GameObject GameObjectLoopChildEnemy;

        [Tooltip(" [自テキストLoop親GameObject]")]
        public GameObject GameObjectLoopTextMy;

        [Tooltip(" [敵テキストLoop親GameObject]")]
        public GameObject GameObjectLoopTextEnemy;

        [Tooltip(" [自テキストLoop子GameObject]")]
        public GameObject GameObjectLoopChildTextMy;

        [Tooltip(" [敵テキストLoop子GameObject]")]
        public GameObject GameObjectLoopChildTextEnemy;

        [Tooltip(" [自名前]")]
        public Text TextNameMy;

        [Tooltip(" [敵名前]")]
        public Text TextNameEnemy;

        [Tooltip(" [自ログ]")]
        public Text TextLogMy;

        [Tooltip(" [敵ログ]")]
        public Text TextLogEnemy;

        /// <summary>
        /// BaseInfo is declared last, so its 基本情報 Header shows up at the bottom of this block in
        /// the Inspector, after the list fields.
        /// </summary>
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();
    }
}
