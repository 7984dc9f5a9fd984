using UnityEngine;

namespace Contra {
	/// <summary>
	/// 3Dセンサーのアニメーションを管理するコントローラ.
	/// </summary>
	public class Sensor3DAnimationController : ContraAnimationController {
		/// <summary>
		/// 一連のシャッター開けるアニメーションを実行する遷移条件.
		/// </summary>
		private readonly string INIT_OPEN_SHUTTER  = "InitOpenShutter";

		/// <summary>
		/// 一連のシャッター閉めるアニメーションを実行する遷移条件.
		/// </summary>
		private readonly string INIT_CLOSE_SHUTTER = "InitCloseShutter";

		/// <summary>
		/// シャッター遷移条件.
		/// </summary>
		private readonly string OPEN_SHUTTER       = "OpenShutter";

		/// <summary>
		/// シャッター閉じる遷移条件.
		/// </summary>
		private readonly string CLOSE_SHUTTER      = "CloseShutter";


		/// <summary>
		/// シャッターを開ける.
		/// </summary>
		/// <param name="isOpen">The is open.</param>
		public void InitOpenShutter( bool isOpen ) {
			// Triggers stay set until the animator uses them, so this call has effect only if the
			// animator has a transition that reads the chosen trigger.
			m_animator.SetTrigger( isOpen == true ? INIT_OPEN_SHUTTER : INIT_CLOSE_SHUTTER );
			SetDirty();
		}

		/// <summary>
		/// シャッターを開ける.
		/// </summary>
		/// <param name="isOpen">The is open.</param>
		public void SetOpenShutter( bool isOpen ) {
			m_animator.SetTrigger( isOpen == true ? OPEN_SHUTTER : CLOSE_SHUTTER );
			SetDirty();
		}

		/// <summary>
		/// 赤ライト点灯中.
		/// </summary>
		public void PlayDanger() {
			// Plays directly and ignores any pending shutter triggers.
			m_animator.Play( "warning_mode" );
		}

		/// <summary>
		/// ステートを初期化する.
		/// </summary>
		public void ClearState() {
		}
	}
}
