using System; using System.Collections; using System.Collections.Generic; using UnityEngine; using UnityEngine.UI;namespace Jalvabex.Apps {
	/// <summary>
	/// スピナーダイアログ。
	/// </summary>
	public class SpinnerDialog : Dialog {
		#region フィールド
		/// <summary>
		/// ダイアログのリソースの場所。
		/// </summary>
		protected const string _RESOURCE_LOCATION_SPINNER_DIALOG_GAME_OBJECT = "Prefab/Common/Spinner";

		/// <summary>
		/// イメージ。
		/// </summary>
		private Graphic graphic;
		#endregion

		#region 関数
		/// <summary>
		/// スピナーダイアログを生成する。
		/// </summary>
		public static SpinnerDialog Create() {
			GameObject gameObject = new GameObject();
			return gameObject.AddComponent<SpinnerDialog>();
		}

		/// <summary>
		/// オブジェクトが生成されたか、シーンからオブジェクトがアクティブになった時に呼び出されます。
		/// <note>継承先でオーバーライドしたら base.Awake() で呼び出す必要があります。</note>
		/// </summary>
		protected new void Awake() {
			// Base Awake calls SetContent and reads the content's components, so the spinner
			// prefab exists before the code below runs.
			base.Awake();

			// graphic comes from the host GameObject, which Create makes empty, so it is usually
			// null.
			if ( graphic != null ) {
				graphic.enabled = false;
			}

			// The host object goes under the content root, which moves its lifetime under the
			// frame.
			transform.SetParent( DialogContentRootRectTransform ); // NOTICE コンテントの子にします。
			// The frame is fixed at 64x64 and does not use the content's default size.
			DialogFrameRectTransform.sizeDelta = new Vector2( 64, 64 ); // NOTICE コンテントのサイズ。
			Frame = FrameType.Frameless; // NOTICE 枠無し。
			CancelSound = null; // NOTICE キャンセル音は流しません。
			// Setting this to false also turns off the close button and the outside tap.
			Cancelable = false; // NOTICE ダイアログの外側での操作をブロックします。
		}

		/// <summary>
		/// ダイアログのコンポーネントを取得する。
		/// </summary>
		protected override void GetDialogComponents() {
			base.GetDialogComponents();
			graphic = GetComponent<Graphic>();
		}

		/// <summary>
		/// コンテントをセットする。
		/// <note>継承先で使用者が使用用途に合わせて定義して下さい。</note>
		/// </summary>
		protected override void SetContent() {
			ContentGameObject = Instantiate( Resources.Load( _RESOURCE_LOCATION_SPINNER_DIALOG_GAME_OBJECT ) as GameObject );
		}
		#endregion
	}
}
