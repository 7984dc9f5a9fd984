using UnityEngine;

namespace Jalvabex.GalacticOperations
{
	/// <summary>
	/// Keeps a UI cursor over a piece on the board as the camera moves. Given a source, the
	/// cursor starts over the source and slides to the target.
	/// </summary>
	public class GOFollowUi : MonoBehaviour
	{
		private Camera uiCamera;
		private Transform target;
		private float followRate;

		/// <param name="uiCamera">The camera that shows this UI (it follows the map camera).</param>
		/// <param name="target">The piece to stay over.</param>
		/// <param name="source">Where the cursor starts; null starts it over the target.</param>
		/// <param name="followRate">Part of the way to the target covered each frame (1 sticks to it).</param>
		public void Initialize(Camera uiCamera, Transform target, Transform source, float followRate)
		{
			this.uiCamera = uiCamera;
			this.target = target;
			this.followRate = followRate;
			transform.position = PositionOver(source != null ? source : target);
		}

		private void LateUpdate()
		{
			if (target == null)
			{
				return;
			}
			transform.position = Vector3.Lerp(transform.position, PositionOver(target), followRate);
		}

		// 対象が映る画面位置を、このUIの平面上の位置にする
		private Vector3 PositionOver(Transform piece)
		{
			var parent = transform.parent as RectTransform;
			Vector3 world;
			if (uiCamera != null && parent != null
				&& RectTransformUtility.ScreenPointToWorldPointInRectangle(parent, RectTransformUtility.WorldToScreenPoint(uiCamera, piece.position), uiCamera, out world))
			{
				return world;
			}
			return piece.position;
		}
	}
}
