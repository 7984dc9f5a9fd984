/*
 * Stores the title background sprites as an asset created from the editor menu and hands callers a
 * copy of the array.
 */
using UnityEngine;

namespace Jalvabex.Opening
{
    /// <summary>
    /// タイトル背景のデータクラス。
    /// </summary>
    [CreateAssetMenu(fileName = "TitleBackgroundData", menuName = "SWFC/TitleBackgroundData")]
    public class TitleBackgroundData : ScriptableObject
    {
        /// <summary>
        /// タイトルの背景画像配列
        /// </summary>
        [SerializeField]
        private Sprite[] sprites = new Sprite[]{};

        /// <summary>
        /// タイトルの背景画像
        /// </summary>
        /// <value>The sprites.</value>
        public Sprite[] Sprites
        {
            get
            {
                // A null array is passed through as null.
                if (sprites == null) return null;

                var count = sprites.Length;
                var array = new Sprite[count];

                // Each call returns a new array, so changes a caller makes to its elements leave
                // the asset's array unchanged.
                System.Array.Copy(sprites, array, count);

                return array;
            }
        }
    }
}
