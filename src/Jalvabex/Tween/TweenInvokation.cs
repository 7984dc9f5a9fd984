/*
 * Serializable pairing of an action with an on/off switch; it is the element type of
 * TweenBehaviour's obsolete onStart list.
 */
using UnityEngine;
using System;

namespace Jalvabex.Tween {
	[Serializable]
	[Obsolete("この方式は採用をやめます")]
	public class TweenInvokation {

		[SerializeField]
		TweenActionBase action;

		/// <summary>
		/// Defaults to enabled with no action.
		/// </summary>
		public TweenInvokation() : this(true, null) { }

		[SerializeField]
		bool execute = true;

		public TweenInvokation(bool execute, TweenActionBase action) {
			this.execute = execute;
			this.action = action;
		}

		public bool Execute {
			get { return execute; }
			set { execute = value; }
		}

		public TweenActionBase Action {
			get { return action; }
			set { action = value; }
		}

		/// <summary>
		/// Does nothing when switched off or when no action is assigned.
		/// </summary>
		public void Invoke() {
			if (execute && action != null) {
				action.Invoke();
			}
		}
	}
}
