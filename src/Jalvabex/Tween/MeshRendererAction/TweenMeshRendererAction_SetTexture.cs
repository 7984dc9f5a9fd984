/*
 * Applies the image the manager holds under key to this MeshRenderer. An AnimationCardData result
 * adds a player component that receives it. Any other result is set as _MainTex through a
 * MaterialPropertyBlock, which leaves the shared material unchanged.
 */
using UnityEngine;

namespace Jalvabex.Tween.MeshRendererAction {
	[TweenDocument]
	public class TweenMeshRendererAction_SetTexture : TweenMeshRendererAction {
		[SerializeField]
		protected bool indexable;

		[SerializeField]
		protected int index;

		public bool Indexable {
			get { return indexable; }
			set { indexable = value; }
		}

		public int Index {
			get { return Mathf.Max(0, index); }
			set { index = Mathf.Max(0, value); }
		}

		public override void Invoke() {
			System.Type type = null;
			// With indexable set, the lookup key gains an index suffix: key card_img_id with index
			// 2 reads card_img_id[2].
			Object targetResource = indexable ? manager.GetTexture(string.Format("{0}[{1}]", key, index.ToString()), out type) : manager.GetTexture(key, out type);

			if (type == typeof(AnimationCard.AnimationCardData)) {
				AnimationCard.AnimationCardPlayerMeshRenderer animationCardPlayerMeshRenderer = gameObject.AddComponent<AnimationCard.AnimationCardPlayerMeshRenderer>();
				animationCardPlayerMeshRenderer.AnimationCardData = targetResource as AnimationCard.AnimationCardData;
			} else {
				MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
				// Reading the renderer's current block first keeps its other per-renderer
				// overrides.
				cachedMainComponent.GetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.SetTexture("_MainTex", targetResource as Texture2D);
				cachedMainComponent.SetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.Clear();
				materialPropertyBlock = null;
			}
		}
	}
}
