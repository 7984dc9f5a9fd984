/*
 * Sizes the camera from inspector fields, running in edit mode as well as play mode. It warns on
 * Awake because it is meant to be replaced by a subclass.
 */
using UnityEngine;

namespace LORBERIA
{
	[ExecuteInEditMode]
	public class CustomCameraSize : CameraSizeBase, ICameraSize
	{
        #region members
        public float aspectHorizontal = 4f;  // アスペクト比(X)
		public float aspectVertical = 3f;  // アスペクト比(Y)
		public float width = 10f; // 基準の横方向の範囲
		#endregion


		#region variables
		public  float CameraAspect { get { return aspectHorizontal / aspectVertical; } }
		public  float CameraWidth  { get { return width; } }
		/// <summary>
		/// This is half the visible height. The defaults give 10 / (4/3) / 2 = 3.75.
		/// </summary>
		public  float CameraSize   { get { return width / CameraAspect / 2f; } }
		#endregion

		#region functions
		void Awake()
		{
			Debug.LogWarning("'CustomCameraSize' コンポーネントはデバッグ用なので継承されたコンポーネントを使って下さい。");
		}

		void Update()
		{
			AutoAdjustCamera(CameraAspect, CameraSize);
		}
		#endregion
	}
}
