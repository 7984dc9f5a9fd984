/*
 * Moves a camera in its view plane so a target object's box stays inside a movable scope, both
 * measured in viewport units. It is driven by outside calls to UpdateSystem and does nothing until
 * both camera and target are set. Clear returns it to that unset state.
 */
using UnityEngine;

namespace LORBERIA
{
	public class CameraController : SystemBase
	{

		#region variables
		protected Camera m_camera;
		protected GameObject m_atObject;

		protected Rect m_atRect = new Rect (0f, 0f, 0f, 0f);
		protected Rect m_atMovableScope = new Rect (0f, 0f, 0f, 0f);
		#endregion

		#region functions
		public CameraController( Camera cam, GameObject atObject ){
			m_camera = cam;
			m_atObject = atObject;
		}

		public virtual void Clear(){
			m_camera = null;
			m_atObject = null;
			m_atRect = new Rect (0f, 0f, 0f, 0f);
			m_atMovableScope = new Rect (0f, 0f, 0f, 0f);
		}

		/// <summary>Update the specified cam.</summary>
		public virtual void UpdateSystem(){
			if (IsEnable () == false) {
				return;
			}
			Vector3 playerPosition = m_atObject.transform.position;

			Vector3 objVPos = m_camera.WorldToViewportPoint(playerPosition);

			// The target box is the target's viewport point plus the offsets held in m_atRect.
			float OBJ_XMIN = objVPos.x + m_atRect.min.x;
			float OBJ_XMAX = objVPos.x + m_atRect.max.x;
			float OBJ_YMIN = objVPos.y + m_atRect.min.y;
			float OBJ_YMAX = objVPos.y + m_atRect.max.y;

			// カメラ移動押出し値
			float moveDeltaX = 0f;
			float moveDeltaY = 0f;

			// X
			if( 0 < m_atMovableScope.width ){
				if (OBJ_XMIN < m_atMovableScope.min.x) {
					moveDeltaX = OBJ_XMIN - m_atMovableScope.min.x;
				} else if (m_atMovableScope.max.x < OBJ_XMAX) {
					moveDeltaX = OBJ_XMAX - m_atMovableScope.max.x;
				} else {
				}
			}else{
				// ここにくるのは移動範囲が無効の場合
			}

			// Y
			if( 0 < m_atMovableScope.height ){
				if (OBJ_YMIN < m_atMovableScope.min.y) {
					moveDeltaY = OBJ_YMIN - m_atMovableScope.min.y;
				} else if (m_atMovableScope.max.y < OBJ_YMAX) {
					moveDeltaY = OBJ_YMAX - m_atMovableScope.max.y;
				} else {
				}
			}

			// The depth is the target's z distance from the camera, so the shifted center is
			// projected onto the target's plane. The camera then keeps its own z.
			Vector3 pos = m_camera.ViewportToWorldPoint (new Vector3 (0.5f + moveDeltaX, 0.5f + moveDeltaY, m_atObject.transform.position.z - m_camera.transform.position.z));
			Vector3 cameraPosition = new Vector3 (pos.x, pos.y, m_camera.transform.position.z);

			m_camera.transform.position = cameraPosition;
		}

		public void SetCamera( Camera cam )             { m_camera = cam; }
		public void SetAtObject( GameObject obj )       { m_atObject = obj; }
		/// <summary>
		/// Both setters store the rect with its y bounds swapped: min.y reads the passed yMax,
		/// max.y reads the passed yMin, and the stored height is the negated passed height.
		/// </summary>
		public void SetAtRect( Rect  rect )             { m_atRect = Rect.MinMaxRect( rect.xMin, rect.yMax, rect.xMax, rect.yMin); }
		public void SetAtMovableScope( Rect  rect )     { m_atMovableScope = Rect.MinMaxRect( rect.xMin, rect.yMax, rect.xMax, rect.yMin); }
		#endregion

		#region inner functions
		protected virtual bool IsEnable(){
			if (m_camera == null || m_atObject == null) {
				return false;
			}
			return true;
		}
		#endregion
	}
}
