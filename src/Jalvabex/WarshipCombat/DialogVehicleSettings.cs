/*
 * Holds the UI references for the carried vehicle dialog. It has a scroll view with sally and
 * charge titles, and a list with loop parent and child. For one vehicle it has a disable object,
 * an image, name, level, special and enforce flags, and stat texts. It also has NumSettings blocks
 * for sally and charge counts and button blocks for sally, role and hanger. The class is
 * [Serializable], so it is edited as a nested block in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogVehicleSettings
    {
        [Tooltip("スクロール")]
        public ScrollRect ScrollRectElement;

        [Tooltip(" [発進情報タイトル]")]
        public Text TextSallyNumTitle;

        [Tooltip(" [チャージ情報タイトル]")]
        public Text TextChargeNumTitle;

        [Header(" [艦載機リスト]")]
        [Tooltip(" [Loop親GameObject]")]
        public GameObject GameObjectLoopParent;

        [Tooltip(" [Loop子GameObject]")]
        public GameObject GameObjectLoopChild;

        /// <summary>
        /// GameObjectListDisable is the first field of the 艦載機情報 section and is a GameObject, not a
        /// UI component.
        /// </summary>
        [Header(" [艦載機情報]")]
        [Tooltip(" [一覧からDisable]")]
        public GameObject GameObjectListDisable;

        [Tooltip(" [艦載機画像ゲームオブジェクト]")]
        public GameObject GameObjectImageVehicle;

        [Tooltip(" [艦載機画像]")]
        public Image ImageVehicle;

        [Tooltip(" [艦載機名]")]
        public Text TextName;

        [Tooltip(" [艦載機レベル]")]
        public Text TextLevel;

        /// <summary>
        /// Special and enforce are GameObject references, not Text, so this block shows them only
        /// as scene objects with no text to fill.
        /// </summary>
        [Tooltip(" [艦載機特効]")]
        public GameObject GameObjectSpecial;

        [Tooltip(" [艦載機強化]")]
        public GameObject GameObjectEnforce;

        /// <summary>
        /// ATK and DEF each have a current text and a base text, while HP and EVA have only one
        /// text each.
        /// </summary>
        [Tooltip(" [艦載機ATK]")]
        public Text TextAtk;

        [Tooltip(" [艦載機元ATK]")]
        public Text TextAtkBase;

        [Tooltip(" [艦載機DEF]")]
        public Text TextDef;

        [Tooltip(" [艦載機元Def]")]
        public Text TextDefBase;

        [Tooltip(" [艦載機HP]")]
        public Text TextHp;

        [Tooltip(" [艦載機EVA]")]
        public Text TextEva;

        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        /// <summary>
        /// SallyNumInfo and ChargeNumInfo follow the same sally/charge naming as the two title
        /// texts near the top of this block.
        /// </summary>
        [Tooltip(" [発進情報]")]
        public NumSettings SallyNumInfo = new NumSettings();

        [Tooltip(" [チャージ情報]")]
        public NumSettings ChargeNumInfo = new NumSettings();

        [Tooltip(" [発進ボタン情報]")]
        public DialogButtonSettings SallyButtonInfo = new DialogButtonSettings();

        [Header(" [役割]")]
        [Tooltip("役割ボタン")]
        public DialogButtonSettings RoleButtonInfo = new DialogButtonSettings();

        /// <summary>
        /// HangerButtonInfo has no Header of its own, so it is listed in the 役割 section after
        /// RoleButtonInfo.
        /// </summary>
        [Tooltip(" [ハンガー情報]")]
        public DialogButtonSettings HangerButtonInfo = new DialogButtonSettings();
    }
}
