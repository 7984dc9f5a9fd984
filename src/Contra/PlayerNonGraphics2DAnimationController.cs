namespace Contra {
	/// <summary>
	/// プレーヤーの描画以外のオブジェクト (当たり判定、ピボット) の形を切り替えるAnimatorのコントローラ.
	/// </summary>
	public class PlayerNonGraphics2DAnimationController : ContraAnimationController {
		/// <summary>
		/// 伏せ状態にする.
		/// </summary>
		public void PlayLiedown() {
			Play("liedown");
		}

		/// <summary>
		/// 通常状態に戻す.
		/// </summary>
		public void PlayDefault() {
			Play("default");
		}
	}

	/// <summary>
	/// プレーヤーの描画以外のアニメーションコントローラの種類.
	/// </summary>
	public enum NONGRAPHICS_2D_AN_TYPE {
		COLLISION = 0,
		OTHER,
	}
}
