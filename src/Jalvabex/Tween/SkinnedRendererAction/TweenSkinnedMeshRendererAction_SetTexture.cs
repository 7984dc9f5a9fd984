/*
 * Passes a texture to a SkinnedMeshRenderer when the action is invoked, looking the resource up by
 * key through the inherited manager. The empty base class fixes the generic component type to
 * SkinnedMeshRenderer so that subclasses can be serialized, and RequireComponent makes Unity add
 * the renderer alongside. Invoke either attaches an animation-card player when the lookup reports
 * an AnimationCardData, or writes the resource into the renderer's property block as _MainTex.
 */
using Jalvabex.AnimationCard;
using System;
using UnityEngine;

namespace Jalvabex.Tween.SkinnedRendererAction
{
    /// <summary>
    /// SkinnedMeshRenderer向けアクション基底クラス
    /// </summary>
    /// <remarks>
    /// Inspectorのgenericが使用できないため、継承したクラスにて[Serializable]属性を追加してください
    /// </remarks>
    [RequireComponent(typeof(SkinnedMeshRenderer))]
    public class TweenSkinnedMeshRendererAction : TweenActionBase<SkinnedMeshRenderer>
    {
    }

    /// <summary>
    /// SkinnedMeshRendererのマテリアルに、テクスチャをMaterialPropertyBlockを使用して渡すアクション
    /// </summary>
    [TweenDocument(Title = "SkinnedMeshRenderer/SetTexture", Description = "SkinnedMeshRendererのマテリアルに、テクスチャをMaterialPropertyBlockを使用して渡すアクション")]
    public class TweenSkinnedMeshRendererAction_SetTexture : TweenSkinnedMeshRendererAction
    {
        /// <summary>
        /// アクション独自プロパティ
        /// </summary>
        /// <remarks>
        /// インデクサブルリソースを使用するかどうか
        /// trueの場合はkey[index]という形に変更される
        /// </remarks>
        [SerializeField]
        private bool indexable;

        /// <summary>
        /// アクション独自プロパティ
        /// </summary>
        /// <remarks>
        /// インデクサブルリソースを使用するかどうか
        /// trueの場合はkey[index]という形に変更される
        /// </remarks>
        public bool Indexable { get { return indexable; } set { indexable = value; } }

        /// <summary>
        /// アクション独自プロパティ
        /// </summary>
        /// <remarks>
        /// インデクサブルリソースがtrueの場合に使用する添字
        /// </remarks>
        [SerializeField]
        private int index;

        /// <summary>
        /// アクション独自プロパティ
        /// </summary>
        /// <remarks>
        /// インデクサブルリソースがtrueの場合に使用する添字
        /// </remarks>
        public int Index { get { return Mathf.Max(0, index); } set { index = Mathf.Max(0, value); } }

        /// <summary>
        /// 呼び出し
        /// </summary>
        public override void Invoke()
        {
            Type type = null;
            UnityEngine.Object resource = null;
            // With indexable set, the lookup key becomes key[index]; for example key "Face" and
            // index 2 give "Face[2]". The raw index field is read here, not the Index property
            // that clamps to zero.
            if (indexable)
            {
                resource = manager.GetTexture(string.Concat(key, '[', index.ToString(), ']'), out type, true);
            }
            else
            {
                resource = manager.GetTexture(key, out type, true);
            }
            if (type == typeof(AnimationCardData))
            {
                // A new player component is added on each invocation that resolves to
                // AnimationCardData, and the resource is handed to it through the as cast.
                AnimationCardPlayerSkinnedMeshRenderer player = gameObject.AddComponent<AnimationCardPlayerSkinnedMeshRenderer>();
                player.AnimationCardData = resource as AnimationCardData;
            }
            else
            {
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                // The current block is read first so that other per-renderer overrides survive,
                // and only _MainTex is replaced. A resource that is not a Texture2D becomes null
                // through the as cast.
                cachedMainComponent.GetPropertyBlock(block);
                block.SetTexture("_MainTex", resource as Texture2D);
                cachedMainComponent.SetPropertyBlock(block);
                block.Clear();
                block = null;
            }
        }
    }
}
