/*
 * Pops its enemy list only while the player's feet are inside this trigger and, when
 * m_startOnGround is set, only after the player has been on the ground once. Entering destroys the
 * objects in m_exclusiveList; leaving ends the event for good when m_noRestart is set, or else
 * pauses popping until the player returns. Each pop is also sent on as an OnEventPop event
 * message.
 */
using UnityEngine;

namespace Contra {
	public class EnemyBoundPopEvent : EnemyListPopEvent {
		public bool m_noRestart;
		public bool m_startOnGround = true;
		public GameObject[] m_exclusiveList = new GameObject[1];

		private bool m_isActive;
		private bool m_isGrounded;

		public override bool IsPrimaryPopMode {
			get {
				return true;
			}
		}
		
		public override bool IsPrimaryPositionPopMode {
			get {
				return true;
			}
		}
		
		public override void OnUnitCollisionEnter2D(UnitCollisionData colData) {
			base.OnUnitCollisionEnter2D(colData);
			if (colData.myUnitCol is TriggerCollision && colData.hitUnitCol is FootCollision) {
				FootCollision hitCol = (FootCollision)colData.hitUnitCol;
				if (hitCol.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER) {
					m_isActive = true;
					if (m_exclusiveList != null) {
						foreach (GameObject g in m_exclusiveList) {
							Destroy(g);
						}
					}
				}
			}
		}

		public override void OnUnitCollisionExit2D(UnitCollisionData colData) {
			base.OnUnitCollisionExit2D(colData);

			if (colData.myUnitCol is TriggerCollision && colData.hitUnitCol is FootCollision) {
				FootCollision hitCol = (FootCollision)colData.hitUnitCol;
				if (hitCol.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER) {
					if (m_noRestart) {
						FinishEvent();
					}
					else {
						m_isActive = false;
					}
				}
			}
		}

		protected override void OnEventUpdate() {
			if (m_isActive) {
				// m_isGrounded is never cleared in this class, so the ground check gates only the
				// first activation.
				if (!m_isGrounded && m_startOnGround) {
					CommonWork com = ContraGameEngine.GetCommonWork();
					Player player = com.Player;
					if (!player.GetPlayerStatus().isGround) {
						return;
					}
					m_isGrounded = true;
				}
				// Skipping the base update while inactive also pauses the list's delay and exit
				// timers.
				base.OnEventUpdate();
			}
		}

		protected override void OnEventPop(GameObject gobj) {
			base.OnEventPop(gobj);
			SendEventMessage("OnEventPop", gobj);
		}
	}
}
