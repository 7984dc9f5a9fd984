/*
 * Widens the camera's vertical field of view on tall screens so the reference view still fits. The
 * serialized fieldOfView acts as a floor. OnEnable caches the camera and applies the value, then
 * Update recomputes it every frame, in edit mode too, so screen-size changes take effect at once.
 */
using UnityEngine;


namespace Jalvabex.Utils {
	[RequireComponent(typeof(Camera))]
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	// ----------------------------------------------------------------
	/// <summary>
	/// SWFC2.4 CameraUtil アスペクト比に基づき Field of View を調整できる
	/// </summary>
	/// <description>
	/// 移行手順は
	/// rootCanvas に [CanvasUtil][CameraUtil] を アタッチ
	/// X:320 Y: 480 Match:1 に設定する
	/// (以上で表示に問題がない場合、ここで手順を完了させてください)
	/// それでもうまくいかない場合は、
	/// 再帰的に、子要素の各Canvasにアタッチを進める。
	/// </description>
	// ----------------------------------------------------------------
	public class CameraUtil : MonoBehaviour {
		// ------------------------------------------------------------
		// SerializeField
		[SerializeField]
		private float fieldOfView = 60.0f;
		/// <summary>
		/// Reference height. It is divided by the hard-coded width of 320 to get the reference
		/// aspect, so the default 480 means an aspect of 1.5.
		/// </summary>
		[SerializeField]
		private float defaultHeight = 480.0f;
		
		// ------------------------------------------------------------
		// variables
		private Camera camera;
		
		// -----------------------------------------------------------------------------------------------------------
		public float DefaultHeight{ get{ return defaultHeight; } }
		// -----------------------------------------------------------------------------------------------------------
		/// <summary>
		/// UpdateOrbitFOV
		/// </summary>
		/// -----------------------------------------------------------------------------------------------------------
		private void setCameraFov() {
			// This is the distance at which the reference half-height fits in the configured
			// angle. With 480 and 60°: 480/320/2 = 0.75, divided by tan(30°) ≈ 0.577, gives ≈
			// 1.299.
			var halfView = DefaultHeight / 320.0f / 2.0f / Mathf.Tan( Mathf.Deg2Rad * fieldOfView*0.5f );
			// This is the vertical angle needed for the actual screen at that distance. A
			// 1080×2340 screen gives 2.167/2/1.299 ≈ 0.834, atan ≈ 39.8°, so about 79.7°. A
			// 320×480-shaped screen gives exactly 60°.
			var FOV = 2.0f * Mathf.Rad2Deg * Mathf.Atan( ((float)Screen.height/(float)Screen.width) / 2.0f / halfView );
			// Max keeps the configured angle as the minimum. A 1536×2048 screen computes about 54°
			// but still gets 60.
			camera.fieldOfView = Mathf.Max(fieldOfView, FOV);
		}

		// ----------------------------------------------------------------
		#region MonoBehaviour
		// ------------------------------------------------------------
		private void OnEnable() {
			// The camera is cached here before the first calculation. Update depends on this
			// having run, because setCameraFov dereferences the field.
			camera = GetComponent<Camera>();
			this.setCameraFov();
		}

		/// <summary>
		///	入力受付描画フレーム処理
		/// </summary>
		// ----------------------------------------------------------------
		private void Update() {
			this.setCameraFov();
		}
		#endregion
	} // class
} // namespace
