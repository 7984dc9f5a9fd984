using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.AnimationCard
{
	/// <summary>
	/// Mesh Renderer でアニメーションカードを再生するプレーヤー
	/// </summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class AnimationCardPlayerMeshRenderer : AnimationCardPlayer<MeshRenderer>
	{
		/// <summary>
		/// Mesh Renderer
		/// </summary>
		public MeshRenderer MeshRenderer {
			get {
				return Component;
			}
		}

		/// <summary>
		/// アニメーションデータ set 時は テクスチャ上書きも
		/// </summary>
		public override AnimationCardData AnimationCardData {
			set {
				base.AnimationCardData = value;
				// The first frame is applied immediately; an empty or null first texture leaves
				// the current texture as it is.
				if (cachedTextures != null && cachedTextures.Length > 0 && cachedTextures[0] != null) {
					setTexture (cachedTextures [0]);
				}
			}
		}

		/// <summary>
		/// テクスチャを設定
		/// </summary>
		/// <param name="texture"></param>
		private void setTexture(Texture texture){
			if (component != null && texture != null) {
				// A property block changes only this renderer, not the shared material. Reading
				// the existing block first keeps its other properties.
				MaterialPropertyBlock block = new MaterialPropertyBlock ();
				component.GetPropertyBlock (block);
				block.SetTexture ("_MainTex", texture);
				component.SetPropertyBlock (block);
			}
		}

		/// <summary>
		/// フレーム変更時にテクスチャを上書き
		/// </summary>
		/// <param name="frame">フレーム</param>
		protected override void onFrameChanged (int frame)
		{
			// Null frames are skipped by setTexture, so the previous texture stays visible.
			setTexture (cachedTextures [frame]);
		}
	}
}
