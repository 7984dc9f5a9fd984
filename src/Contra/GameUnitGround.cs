/*
 * Finds ground points under a unit by handing a start point to GetUtility and returning its bool
 * result unchanged. GetGroundPosition starts from the bottom centre of the foot collider (or the
 * unit's position when there is none), shifted sideways, and searches with
 * GROUND_SEARCH_BACK_OFFSET. The shadow search always starts from transform.position and passes
 * the sideways shift on.
 */
using UnityEngine;

namespace Contra {
	/// <summary>
	/// ゲームユニットの地面の検索
	/// </summary>
	public partial class GameUnit {

		/// <summary>
		/// 足元 (足の当たり判定が無ければユニットの位置) から adjustDistX だけ横にずらした所の真下の地面の座標
		/// </summary>
		public bool GetGroundPosition(ref Vector3 output, float adjustDistX = 0.0f) {
			var origin = GetFootPoint();
			origin.x += adjustDistX;
			return GetUtility.GetGroundPosition(ref output, origin, GetUtility.GROUND_SEARCH_BACK_OFFSET);
		}

		/// <summary>
		/// ユニットの位置から adjustDistX だけ横にずらした所の真下の、影を落とす地面の座標
		/// </summary>
		public bool GetShadowGroundPosition(ref Vector3 output, float adjustDistX = 0.0f) {
			return GetUtility.GetShadowGroundPosition(ref output, transform.position, adjustDistX);
		}

		/// <summary>
		/// 足の当たり判定の下端の中央
		/// </summary>
		private Vector3 GetFootPoint() {
			var footCol = GetFootCollision();
			if(footCol == null) {
				return transform.position;
			}
			var col = footCol.GetComponent<Collider2D>();
			// 無効な当たり判定の範囲は取れないので、一時的に有効にする
			var bActive = col.enabled;
			col.enabled = true;
			var bounds = col.bounds;
			// Puts the collider's enabled state back as it was, so reading the bounds leaves no
			// lasting change.
			col.enabled = bActive;
			// x comes from the collider's centre and y from its bottom edge, but z stays the
			// unit's own, so the start point keeps the unit's depth.
			return new Vector3(bounds.center.x, bounds.min.y, transform.position.z);
		}
	}
}
