/*
 * Spawns enemies from the inherited pop list inside an area hanging below this object, and holds
 * the event open until its enemies and enemy bullets are all gone. OnEventStarted counts non-null
 * static objects and sets two thresholds; OnEventUpdate raises m_eventMax once per threshold as
 * the static list shrinks. Finishing or bombing the event also clears enemy bullets and items.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Contra {
	public class Enemy3DListPopEvent : EnemyListPopEvent {
		public Rect popRect = new Rect(0, 0, 5, 2);

		int m_staticMax = 0;
		int m_countHalf = 0;
		int m_countFull = 0;

		bool m_boostHalf = false;
		bool m_boostFull = false;

		public Enemy3DListPopEvent() {
		}

		protected override bool CheckClanup() {
			if (GetEventEnemyCount() <= 0 && GetEnemyBulletCount() <= 0) {
				return true;
			}
			return false;
		}

		public override Rect PopRect {
			get {
				Rect rect = popRect;
				// Centres the rect on this object in x with its top at the object's y: at (10, 4)
				// the default 5-by-2 rect spans x 7.5 to 12.5 and y 2 to 4.
				rect.x = transform.position.x - (rect.width / 2);
				rect.y = transform.position.y - rect.height;
				return rect;
			}
		}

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

		protected override void OnEventStarted() {
			base.OnEventStarted();

			m_staticMax = 0;
			foreach (GameObject gobj in m_gameStaticList) {
				if (gobj != null) {
					m_staticMax++;
				}
			}

			if (m_staticMax > 2) {
				float count = m_staticMax / 2f;
				m_countHalf = Math.Min(Mathf.CeilToInt(count), 1);
			}
			else {
				m_countHalf = 0;
			}

			if (m_staticMax > 0) {
				m_countFull = 1;
			}
			else {
				m_countFull = 0;
			}

			m_boostHalf = false;
			m_boostFull = false;
		}

		protected override void OnEventUpdate() {
			base.OnEventUpdate();

			// Each boost flag latches until the next OnEventStarted, so m_eventMax grows by at
			// most two per event start.
			if (!m_boostHalf) {
				if (m_gameStaticList.Count <= m_countHalf) {
					m_boostHalf = true;
					m_eventMax++;
				}
			}

			if (!m_boostFull) {
				if (m_gameStaticList.Count <= m_countFull) {
					m_boostFull = true;
					m_eventMax++;
				}
			}
		}

		protected override void OnEventFinish() {
			RemoveEnemyBullet();
			RemoveItem();
		}

		protected override void OnEventPop(GameObject gobj) {
			base.OnEventPop(gobj);
		}

		protected override void OnEventBomb() {
			CommonWork com = ContraGameEngine.GetCommonWork();
			Player player = com.Player;
			if (player != null) {
				player.GetMainBody().SetCollisionEnable(false);
			}
			base.OnEventBomb();
			RemoveEnemyBullet();
			RemoveItem();
		}
	}
}
