/*
 * Scrolls a RawImage's texture by moving its uvRect offset at animationRate units per second. Time
 * is scaled or unscaled depending on updateMode. Awake caches the RawImage, Start copies its
 * starting uvRect, and Update advances and wraps the offset each frame.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Jalvabex.Utils {
	/// --------------------------------------------------------------------------------------------------
	/// <summary>
	/// SWFC2.4 Swfc.Utils スクロールユーティリティ RawImageのUVスクロール機能
	/// </summary>
	/// --------------------------------------------------------------------------------------------------
	[RequireComponent(typeof(RawImage))]
	public class RawImageScroller : MonoBehaviour {
		// ------------------------------------------------------------
		// SerializeField
		[SerializeField]
		private UpdateModeType updateMode;
		/// <summary>
		/// Measured in UV units per second. For example, 0.5 on x scrolls one full texture width
		/// every 2 seconds.
		/// </summary>
		[SerializeField]
		private Vector2 animationRate = Vector2.zero;

		// ------------------------------------------------------------
		// variables
		private RawImage rawImage;
		/// <summary>
		/// Working copy of the uvRect. Only x and y change, so the starting width and height are
		/// kept.
		/// </summary>
		private Rect rect = default(Rect);
		
		/// <summary>
		/// スクロールスピード
		/// </summary>
		/// <value>The speed.</value>
		// ------------------------------------------------------------
		public Vector2 AnimationRate {
			get { return animationRate; }
			set { animationRate = value; }
		}
		
		/// <summary>
		/// 更新タイミングを指定
		/// </summary>
		// ------------------------------------------------------------
		public UpdateModeType UpdateMode {
			get { return updateMode; }
			set { updateMode = value; }
		}


		// ------------------------------------------------------------
		private void Awake() {
			rawImage = GetComponent<RawImage>();
		}
		
		// ------------------------------------------------------------
		private void Start() {
			if( rawImage != null ) {
				// Begins from the image's own uvRect, so an initial offset or tiling set in the
				// inspector is preserved.
				this.rect = rawImage.uvRect;
			}
		}

		// ------------------------------------------------------------
		private void Update() {
			// Frame step times rate. For example, rate 0.5 over a 0.016 s frame adds 0.008. Any
			// updateMode other than Normal uses unscaled time, so the scroll keeps moving while
			// timeScale is 0.
			var x = this.rect.x + this.animationRate.x * ( this.updateMode == UpdateModeType.Normal ? Time.deltaTime: Time.unscaledDeltaTime );
			var y = this.rect.y + this.animationRate.y * ( this.updateMode == UpdateModeType.Normal ? Time.deltaTime: Time.unscaledDeltaTime );
			// This is a jump, not a modulo. For example, 1.004 becomes 0, dropping the 0.004
			// overshoot, and a negative value snaps to 1.
			this.rect.x = x > 1.0f ? 0.0f: x < 0.0f ? 1.0f: x;
			this.rect.y = y > 1.0f ? 0.0f: y < 0.0f ? 1.0f: y;
			// Without a RawImage, the offset still advances but is not applied.
			if( rawImage != null ) {
				rawImage.uvRect = this.rect;
			}
		}
	} // # class
} // namespace
