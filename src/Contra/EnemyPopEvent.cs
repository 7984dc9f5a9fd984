/*
 * Pops each entry of m_popList when a tracked point passes its position along m_moveDirection; the
 * point is the player when the stage is not horizontal and the game camera's centre otherwise.
 * OnEventStarted sorts a copy of the list in the order the point will reach the entries, and each
 * update pops at most the first, sending entries with a positive delay to a countdown list. The
 * event finishes once both lists are empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Contra {
	public class EnemyPopEvent : EnemyPopEventBase {
		private List<PopInfo> m_sortedPopList = new List<PopInfo>();
		private List<PopInfo> m_delayedPopList = new List<PopInfo>();

		public EnemyPopEvent() {
		}

		protected override void OnEventStart() {
			base.OnEventStart();
		}

		protected override void OnEventStarted() {
			base.OnEventStarted();
			m_sortedPopList = m_popList.ToList();
			// Sorting follows travel order: moving right, entries at x 3, 8 and 5 become 3, 5, 8.
			// A direction not listed keeps the original order.
			switch (m_moveDirection) {
			case MoveDirection.Left:
				m_sortedPopList = m_sortedPopList.OrderByDescending(i => i.m_position.x).ToList();
				break;
			case MoveDirection.Right:
				m_sortedPopList = m_sortedPopList.OrderBy(i => i.m_position.x).ToList();
				break;
			case MoveDirection.Up:
				m_sortedPopList = m_sortedPopList.OrderBy(i => i.m_position.y).ToList();
				break;
			case MoveDirection.Down:
				m_sortedPopList = m_sortedPopList.OrderByDescending(i => i.m_position.y).ToList();
				break;
			}
		}

		protected override void OnEventUpdate() {
			bool isArrivedWorldPoint = false;
			bool isArrivedGamePoint = false;

			if (m_delayedPopList.Count > 0) {
				isArrivedGamePoint = true;
				// Walking backwards lets RemoveAt drop entries without skipping the one after.
				for (int index = m_delayedPopList.Count - 1; index >= 0; index--) {
					PopInfo info = m_delayedPopList[index];
					// The delay is counted down on the PopInfo itself, so it holds the time still
					// remaining.
					info.m_delay -= Time.deltaTime;
					if (info.m_delay < 0.0f) {
						TryPop(info);
						m_delayedPopList.RemoveAt(index);
					}
				}
			}

			if (m_sortedPopList.Count > 0) {
				isArrivedWorldPoint = true;
				switch (m_moveDirection) {
				case MoveDirection.Left:
					CheckMoveLeft();
					break;
				case MoveDirection.Right:
					CheckMoveRight();
					break;
				case MoveDirection.Up:
					CheckMoveUp();
					break;
				case MoveDirection.Down:
					CheckMoveDown();
					break;
				}
			}

			// The flags record whether either list held entries when this update began, so the
			// event finishes on the update after both have emptied.
			if (!isArrivedWorldPoint && !isArrivedGamePoint) {
				FinishEvent();
			}

			base.OnEventUpdate();
		}

		protected override void OnEventPop(GameObject gobj) {
			base.OnEventPop(gobj);
		}

		void CheckMoveLeft() {
			PopInfo info = m_sortedPopList.Count > 0 ? m_sortedPopList.First() : null;
			if (info == null) {
				return;
			}
			Vector3 pos = GetPosition();
			// Entry positions are relative to OriginX: with OriginX 100 and an entry at 5, the
			// entry pops once the point is left of x 105.
			if (pos.x < OriginX + info.m_position.x) {
				TryPopDelayable(info);
				m_sortedPopList.RemoveAt(0);
			}
		}
		
		void CheckMoveRight() {
			PopInfo info = m_sortedPopList.Count > 0 ? m_sortedPopList.First() : null;
			if (info == null) {
				return;
			}
			Vector3 pos = GetPosition();
			if (pos.x > OriginX + info.m_position.x) {
				TryPopDelayable(info);
				m_sortedPopList.RemoveAt(0);
			}
		}
		
		void CheckMoveUp() {
			PopInfo info = m_sortedPopList.Count > 0 ? m_sortedPopList.First() : null;
			if (info == null) {
				return;
			}
			Vector3 pos = GetPosition();
			if (pos.y > OriginY + info.m_position.y) {
				TryPopDelayable(info);
				m_sortedPopList.RemoveAt(0);
			}
		}
		
		void CheckMoveDown() {
			PopInfo info = m_sortedPopList.Count > 0 ? m_sortedPopList.First() : null;
			if (info == null) {
				return;
			}
			Vector3 pos = GetPosition();
			if (pos.y < OriginY + info.m_position.y) {
				TryPopDelayable(info);
				m_sortedPopList.RemoveAt(0);
			}
		}

		Vector3 GetPosition() {
			if (!IsHorizontal()) {
				CommonWork com = ContraGameEngine.GetCommonWork();
				Player player = com.Player;
				if (player == null) {
					return Vector3.zero;
				}
				return player.transform.position;
			}
			else {
				Rect gameCamRect = GetGameCameraRect();
				return new Vector3(gameCamRect.center.x, gameCamRect.center.y, 0);
			}
		}

		void TryPopDelayable(PopInfo info) {
			if (info.m_delay > 0) {
				m_delayedPopList.Add(info);
			}
			else {
				TryPop(info);
			}
		}
	}
}
