/*
 * Sets the Animator integer parameter named key from the manager's value, 0 when missing or
 * unparsable.
 */
using UnityEngine;

namespace Jalvabex.Tween.AnimatorAction {
	[TweenDocument]
	public class TweenAnimatorAction_SetInt : TweenAnimatorAction {
		public override void Invoke() {
			cachedMainComponent.SetInteger(key, manager.GetInt(key));
		}
	}
}
