using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace LORBERIA
{
	/// <summary>
	/// ゲームカメラ
	/// </summary>
	public class GameCamera : ObjectBase
	{
		#region variables
		new private Camera m_camera = null;

		private CameraRectCache m_cameraRectCache = new CameraRectCache();
		#endregion

		#region unity function
		protected virtual void Awake()
		{
			this.m_camera = base.GetComponent<Camera>();

			if (base.GetComponent<Camera>() == null)
			{
				UnityEngine.Debug.LogError("Create GameCamera NULL");
				return;
			}
		}

		protected virtual void OnTransformParentChanged()
		{
			this.ClearCache();
		}
		#endregion
		#region functions
        /// <summary>
        /// カメラの囲みRect取得
        /// </summary>
		public Rect GetCameraRect()
		{
			if( this.m_cameraRectCache.cached == false ){
                // position
                float X = this.m_camera.transform.position.x;
                float Y = this.m_camera.transform.position.y;
				// size
				float size   = this.m_camera.orthographicSize;
				float width  = size * this.m_camera.aspect;
				// rect
				this.m_cameraRectCache.rect = new Rect(X - width, Y - size, width*2f, size*2f);
				this.m_cameraRectCache.cached = true;
			}
			return this.m_cameraRectCache.rect;
		}

		public void ClearCache()
		{
			this.m_cameraRectCache.cached = false;
		}
		#endregion

		private struct CameraRectCache{
			public Rect rect;
			public bool cached;
		};
	}
}
