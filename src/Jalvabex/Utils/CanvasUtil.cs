/*
 * Makes the CanvasScaler scale uniformly by screen width / 320, so 320 canvas units always span
 * the screen width. It forces ConstantPixelSize mode with that scale factor in OnEnable, and again
 * in Handle whenever the values drift. Both steps are skipped when behaveAsCanvasScaler is on or
 * the canvas renders in world space, leaving the normal CanvasScaler settings in force.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Jalvabex.Utils {
	/// --------------------------------------------------------------------------------------------------
	/// <summary>
	///	SWFC2.4 CanvasUtil 等比スケールのCanvasScaler
	/// </summary>
	/// <remarks>
	/// 移行手順は
	/// rootCanvas に [CanvasUtil][CameraUtil] を アタッチ
	/// X:320 Y: 480 Match:1 に設定する
	/// (以上で表示に問題がない場合、ここで手順を完了させてください)
	/// それでもうまくいかない場合は、
	/// 再帰的に、子要素の各Canvasにアタッチを進める。
	/// </remarks>
	/// --------------------------------------------------------------------------------------------------
	[ExecuteInEditMode]
	[RequireComponent(typeof(Canvas))]
	[DisallowMultipleComponent]
	public class CanvasUtil : CanvasScaler {
		// ------------------------------------------------------------
		// 定数
		private const float defaultHeight = 480.0f;
		/// <summary>
		/// Reference width shared with DefaultScaleFactor. It matches the 320 hard-coded in
		/// CameraUtil.
		/// </summary>
		public const float DefaultWidth = 320.0f;
		
		// ------------------------------------------------------------
		// SerializeField
		[SerializeField]
		private bool behaveAsCanvasScaler = false;
		
		/// <summary>
		/// Set in OnEnable. setCanvasUtil and hasModified both read canvas.renderMode, so they
		/// depend on OnEnable having run first.
		/// </summary>
		private Canvas canvas;

		public static float DefaultScaleFactor {
			// For example, a 1080-pixel-wide screen gives 1080/320 = 3.375, so a 320-unit-wide
			// panel fills the width.
			get{ return (float)Screen.width / DefaultWidth; }
		}
		
		// -----------------------------------------------------------------------------------------------------------
		public static float AspectRatio {
			// Width over height, for example 1080/1920 = 0.5625 on a portrait screen.
			get { return (float)Screen.width / (float)Screen.height; }
		}

		// -----------------------------------------------------------------------------------------------------------
		private void setCanvasUtil() {
			// In world space, or when told to behave as a plain CanvasScaler, the inspector's
			// scaler settings are left untouched.
			if( behaveAsCanvasScaler || canvas.renderMode == RenderMode.WorldSpace ) {
				return;
			}
			uiScaleMode = ScaleMode.ConstantPixelSize;
			scaleFactor = DefaultScaleFactor;
		}
		
		// -----------------------------------------------------------------------------------------------------------
		private bool hasModified() {
			if( behaveAsCanvasScaler || canvas.renderMode == RenderMode.WorldSpace ) {
				return false;
			}
			// The float comparison is exact, so any change in screen width, such as a rotation or
			// resize, changes DefaultScaleFactor and triggers a reapply. An inspector edit to the
			// mode triggers one as well.
			return uiScaleMode != ScaleMode.ConstantPixelSize||
				scaleFactor != CanvasUtil.DefaultScaleFactor;
		}

		// ----------------------------------------------------------------
		#region CanvasScaler
		// ------------------------------------------------------------
		protected override void Handle() {
			// The correction runs before base.Handle, so the base scaler applies the forced factor
			// in the same pass.
			if( hasModified() ) {
				setCanvasUtil();
			}
			base.Handle();
		}

		// ------------------------------------------------------------
		protected override void OnEnable() {
			// The order matters: canvas must be cached before setCanvasUtil reads its render mode,
			// and the forced settings are in place before base.OnEnable first applies the scaler.
			canvas = GetComponent<Canvas>();
			setCanvasUtil();
			base.OnEnable();
		}
		#endregion
	} // # class
} // namespace
