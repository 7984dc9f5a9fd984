/*
 * Holds the UI references for the role dialog. Its title, image and name texts describe the
 * player's own role, a loop parent and child hold the list, and an image, name and description
 * describe the target role. A role list button block completes it. The class is [Serializable], so
 * it appears nested in the Inspector of its owner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.WarshipCombat
{
    [Serializable]
    public class DialogRoleSettings
    {
        [Header(" [基本情報]")]
        [Tooltip("基本情報")]
        public DialogBaseSettings BaseInfo = new DialogBaseSettings();

        [Tooltip("自分の役割タイトル")]
        public Text TextMyRoleTitle;

        [Tooltip("自分の役割画像")]
        public Image ImageMyRoleImage;

        [Tooltip("自分の役割名")]
        public Text TextMyRoleName;

        [Tooltip("対象役割タイトル")]
        public Text TextTargetRoleTitle;

        /// <summary>
        /// The list's loop parent and child sit between the target role title and the target role
        /// detail fields, so in the Inspector the list references appear inside the target role
        /// group.
        /// </summary>
        [Tooltip("Loop親GameObject")]
        public GameObject GameObjectLoopParent;

        [Tooltip("Loop子GameObject")]
        public GameObject GameObjectLoopChild;

        [Tooltip("対象役割画像")]
        public Image ImageTargetRoleImage;

        [Tooltip("対象役割名")]
        public Text TextTargetRoleName;

        [Tooltip("対象役割説明")]
        public Text TextTargetRoleDescription;

        [Tooltip("役割リストボタン")]
        public DialogButtonSettings RoleListButtonInfo = new DialogButtonSettings();
    }
}
