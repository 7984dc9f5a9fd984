/*
 * Pops enemies from m_popList in order, waiting out each entry's delay and letting an entry jump
 * to a label or index. Once the list is exhausted, the event finishes when CheckClanup reports no
 * enemies left or after m_lastExitTime seconds; while popping, m_popExitTime seconds end it early.
 */
using System;
using UnityEngine;

namespace Contra {
	public class EnemyListPopEvent : EnemyPopEventBase {
		public float m_lastExitTime = 20.0f;
		public float m_popExitTime = 40.0f;

		private float m_lastExitTimeCount = 0;
		private float m_popExitTimeCount = 0;
		private int m_popIndex;
		private float m_popDelay;

		public EnemyListPopEvent() {
		}

		protected virtual bool CheckClanup() {
			if (GetEventEnemyCount() <= 0) {
				return true;
			}
			return false;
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

		public override bool IsDisplaySecondaryPointer {
			get {
				return false;
			}
		}

		protected override void OnEventUpdate() {
			base.OnEventUpdate();

			if (m_popList == null || m_popIndex >= m_popList.Length) {
				m_lastExitTimeCount += Time.deltaTime;

				// && binds tighter than ||, so a non-positive m_lastExitTime turns off only the
				// timeout, not the cleanup check.
				if (m_lastExitTime > 0.0f && m_lastExitTimeCount >= m_lastExitTime || CheckClanup()) {
					FinishEvent();
				}
				return;
			}
			else {
				while (true) {
					m_popDelay += Time.deltaTime;
					m_popExitTimeCount += Time.deltaTime;

					if (m_popExitTime > 0.0f && m_popExitTimeCount >= m_popExitTime) {
						FinishEvent();
						break;
					}

					PopInfo info = m_popList[m_popIndex];
					if (m_popDelay < info.m_delay) {
						break;
					}

					if (TryPop(info)) {
						m_popDelay = 0.0f;
						// Zeroing m_popExitTime turns off the popping timeout once any entry has
						// popped.
						m_popExitTime = 0.0f;
						int gotoIndex = -1;
						if (!string.IsNullOrEmpty(info.m_detail.m_gotoIndex)) {
							String key = info.m_detail.m_gotoIndex;
							if (m_gotoLabels.ContainsKey(key)) {
								gotoIndex = m_gotoLabels[key];
							}
							else {
								int.TryParse(info.m_detail.m_gotoIndex, out gotoIndex);
							}
						}
						// A label resolves through m_gotoLabels, otherwise the text is parsed as
						// an index; "-1" parses to -1 and so falls through to the next entry.
						m_popIndex = (gotoIndex >= 0) ? gotoIndex : m_popIndex + 1;
					}
					break;
				}
			}
		}

		protected override void OnEventPop(GameObject gobj) {
			base.OnEventPop(gobj);
		}
	}
}
