/*
 * Drives a material's "_Range" float from a value between 0 and 1, writing it every frame in
 * Update and right away when Range is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Opening
{
    /// <summary>
    /// タイトルの背景クラス。オープニングアニメーション後に切り替わったり、ボタン押下時に切り替わります。
    /// </summary>
    public class TitleBackground : MonoBehaviour
    {
        /// <summary>
        /// 背景更新用マテリアル
        /// </summary>
        [SerializeField]
        private Material material;

        /// <summary>
        /// 更新率
        /// </summary>
        [SerializeField]
        [Range(0, 1)]
        private float range = 1;

        /// <summary>
        /// タイトル背景の更新率
        /// </summary>
        /// <value>The range.</value>
        public float Range
        {
            get { return range; }

            set
            {
                // Out-of-range values are clamped before being stored, so 1.4 becomes 1 and -0.2
                // becomes 0.
                range = Mathf.Clamp(value, 0, 1);
                material.SetFloat("_Range", range);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            //マテリアルが存在しなかったら何もしない
            if (material == null)
                return;

            // Written every frame so that edits to the serialized field reach the material too.
            material.SetFloat("_Range", range);
        }
    }
}
