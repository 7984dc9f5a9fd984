/*
 * Sets GUI.matrix so that immediate-mode debug GUI drawn between BeginAdjustedScreenScale and
 * EndAdjustedScreenScale is shifted down by TitleAdjustHeight plus AdjustHeight and scaled by
 * CanvasUtil.DefaultScaleFactor. Calls must be paired, because GUI.matrix stays changed until End
 * resets it.
 */
using UnityEngine;
using Jalvabex.Utils;

namespace Jalvabex.DebugMenu
{
    public static class DebugMenuUtil
    {
        /// <summary>
        /// タイトルの調整値
        /// </summary>
        public const float TitleAdjustHeight = 100;

        // 非常に分かりにくいのでGUI.matrixが崩れないように、有効スコープの範囲を明記しておく
        /// <summary>
        /// 有効スコープのベースになる値
        /// </summary>
        public static float AdjustHeight = 0;

        /// <summary>
        /// 有効スコープの調整を開始
        /// </summary>
        public static void BeginAdjustedScreenScale()
        {
            // The translation is applied after scaling, so the offset stays in screen units.
            // Example: AdjustHeight 20 and scale 2 put a control drawn at y 10 at y 140.
            var matrix = Matrix4x4.TRS(new Vector3(0, TitleAdjustHeight + AdjustHeight, 0), Quaternion.identity, Vector3.one * CanvasUtil.DefaultScaleFactor);
            GUI.matrix = matrix;
        }

        /// <summary>
        /// 有効スコープの調整を終了
        /// </summary>
        public static void EndAdjustedScreenScale()
        {
            GUI.matrix = Matrix4x4.identity;
        }

        public static void ResetAdjustHeight()
        {
            AdjustHeight = 0;
        }
    }
}
