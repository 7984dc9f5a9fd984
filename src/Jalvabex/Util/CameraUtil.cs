/*
 * On Start, keeps the camera's configured field of view as a minimum and widens it once for
 * screens whose height is large relative to width.
 */
using UnityEngine;

namespace JALVABEX.Util
{
	[RequireComponent(typeof(Camera))]
	public class CameraUtil : MonoBehaviour
	{
		#region members: SerializeField

		[SerializeField]
		private float defaultHeight = 480;

		#endregion

		#region members: public property

		public float DefaultHeight {
			get { return this.defaultHeight; }
		}

		#endregion

		#region members

		private float defaultFieldOfView;

		#endregion

		private void setCameraFov ()
		{
			// With DefaultHeight 480 and a 60° default, a screen twice as tall as wide gives about
			// 75°, while a 1.5 ratio keeps 60°.
			float fov_radian = DefaultHeight / 320 / 2 / Mathf.Tan (Mathf.Deg2Rad * this.defaultFieldOfView / 2);
			float fov = 2 * Mathf.Rad2Deg * Mathf.Atan ((float)Screen.height / (float)Screen.width / 2 / fov_radian);

			this.camera.fieldOfView = Mathf.Max (this.defaultFieldOfView, fov);
		}

		#region unity events

		private void Start ()
		{
			this.defaultFieldOfView = this.camera.fieldOfView;

			this.setCameraFov ();
		}

		#endregion
	}
}
