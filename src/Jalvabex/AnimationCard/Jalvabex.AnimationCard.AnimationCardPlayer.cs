/*
 * Abstract player that steps a frame index through an AnimationCardData at a shared rate and
 * passes each index to a subclass, which draws it on a component of type T. OnEnable caches the
 * component and the data's arrays, and setting AnimationCardData re-caches them from frame 0.
 * Start shows the current frame once, and Update advances from there.
 */
using UnityEngine;

namespace Jalvabex.AnimationCard
{
	/// <summary>
	/// アニメーションカードを再生するプレーヤーの抽象クラス
	/// </summary>
	[DisallowMultipleComponent]
	public abstract class AnimationCardPlayer<T> : MonoBehaviour where T : UnityEngine.Component {

		/// <summary>
		/// Static, so one rate applies to every player of the same T; each closed generic type
		/// keeps its own value.
		/// </summary>
		protected static float fps = 12.0f;
		private float time = 0;
		private int frame = 0;

		protected T component;
		protected Texture2D[] cachedTextures;
		protected Sprite[] cachedSprites;

		[SerializeField]
		protected AnimationCardData animationCardData;

		/// <summary>
		/// 秒間フレーム数
		/// </summary>
		public static float Fps {
			get {
				return fps;
			}
			set {
				fps = value;
			}
		}

		/// <summary>
		/// アニメーションデータ
		/// </summary>
		public virtual AnimationCardData AnimationCardData {
			get{
				return animationCardData;
			}
			set{
				animationCardData = value;
				frame = 0;
				cachedTextures = animationCardData != null ? animationCardData.Textures : null;
				cachedSprites = animationCardData != null ? animationCardData.Sprites : null;
			}
		}

		/// <summary>
		/// 描画対象のコンポーネント
		/// </summary>
		public virtual T Component {
			get {
				return component;
			}
		}


		/// <summary>
		/// 有効になったときコンポーネントとデータをキャッシュする
		/// </summary>
		protected virtual void OnEnable(){
			component = GetComponent <T>();
			frame = 0;
			cachedTextures = animationCardData != null ? animationCardData.Textures : null;
			cachedSprites = animationCardData != null ? animationCardData.Sprites : null;
		}

		/// <summary>
		/// フレーム変更時にスプライトを上書き
		/// </summary>
		/// <param name="frame">フレーム</param>
		protected abstract void onFrameChanged (int frame);

		/// <summary>
		/// 初回に1度スプライト上書き
		/// </summary>
		protected void Start(){
			if (animationCardData != null && animationCardData.Size > 0) {
				onFrameChanged (frame);
			}
		}

		/// <summary>
		/// FPS 設定に合わせて スプライト上書き
		/// </summary>
		protected void Update () {
			// At 12 fps the step is about 0.083 s; with size 3 the frames go 0, 1, 2, 0, and any
			// time past the step is dropped when time resets.
			if( time >= 1.0f / fps ) {
				int size = animationCardData != null ? animationCardData.Size : 0;
				if (size > 0) {
					frame = (frame + 1 >= size) ? 0 : frame + 1;
					onFrameChanged (frame);
				}
				time = 0;
			} else {
				time += Time.deltaTime;
			}
		}
	}
}
