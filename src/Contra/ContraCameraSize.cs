/*
 * Fixes the game view at a 16:9 aspect and 15 units wide. Every frame, edit mode included, it asks
 * the base to fit the camera to that and tells the UI when the size changes.
 */
using UnityEngine;

namespace Contra
{
	/// <summary>実行中カメラのCameraSize情報。</summary>
	/// <remarks>具体的なアス比/カメラサイズ値はここで定義する</remarks>
	[ExecuteInEditMode]
	public class ContraCameraSize : LORBERIA.CameraSizeBase, LORBERIA.ICameraSize {
		float aspectHorizontal = 16.0f;
		float aspectVertical = 9.0f;
		float width = 15.0f;
		// カメラの想定解像度比
		public float CameraAspect
		{
			get { return aspectHorizontal / aspectVertical; }
		}
		// カメラの横幅(Width)
		public float CameraWidth
		{
			get { return width; }
		}
		// カメラサイズ
		public float CameraSize
		{
			// 15 / (16 / 9) / 2 = 4.21875, which is half of the 8.4375 height that a 15-wide view
			// has at 16:9.
			get { return width / CameraAspect / 2.0f; }
		}

		void Update()
		{
			// カメラサイズ調整はここでやる
			if (AutoAdjustCamera(CameraAspect, CameraSize))
			{
				// カメラサイズが変更されたタイミングで、UI側に伝搬する
				ContraUIObject.OnAdjustCamera();
			}
		}
	}
}
