using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.AnimationCard
{
	/// <summary>
	/// GUI画像でアニメーションカードを再生するプレーヤー
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class AnimationCardPlayerImage : AnimationCardPlayer<Image> {

		/// <summary>
		/// GUI画像
		/// </summary>
		public Image Image {
			get {
				return Component;
			}
		}

		/// <summary>
		/// アニメーションデータ set 時は GUI 画像上書きも
		/// </summary>
		public override AnimationCardData AnimationCardData {
			set {
				base.AnimationCardData = value;
				if (component != null) {
					// Shows the first frame as soon as data is assigned, or clears the override
					// when there are no sprites.
					component.overrideSprite = (cachedSprites != null && cachedSprites.Length > 0) ? cachedSprites [0] : null;
				}
			}
		}

		/// <summary>
		/// フレーム変更時に Image を上書き
		/// </summary>
		/// <param name="frame">フレーム</param>
		protected override void onFrameChanged (int frame)
		{
			if (component != null) {
				// frame stays below Size, which equals the sprite count.
				component.overrideSprite = cachedSprites [frame];
			}
		}

		// 無効化時に画像を null へ
		private void OnDisable(){
			if (component != null) {
				// Clearing the override makes the Image fall back to its own sprite.
				component.overrideSprite = null;
			}
		}
	}
}
