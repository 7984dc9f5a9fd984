/*
 * Behaves like EnemyListPopEvent, passing every hook straight to the base class; the one addition
 * is a "started" message sent through SendMessage<EnemyLockPopEvent> once the event has started.
 */
using UnityEngine;

namespace Contra {
	public class EnemyLockPopEvent : EnemyListPopEvent {
		public EnemyLockPopEvent() {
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

		protected override void OnEventStart() {
			base.OnEventStart();
		}

		protected override void OnEventStarted() {
			base.OnEventStarted();
			this.SendMessage<EnemyLockPopEvent>("started");
		}

		protected override void OnEventUpdate() {
			base.OnEventUpdate();
		}

		protected override void OnEventFinish() {
			base.OnEventFinish();
		}

		protected override void OnEventPop(GameObject gobj) {
			base.OnEventPop(gobj);
		}
	}
}
