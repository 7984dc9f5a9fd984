/*
 * Copies the manager's float for key, 0 when unparsable, into the Animator float parameter named
 * key.
 */
using UnityEngine;

namespace Jalvabex.Tween.AnimatorAction {
	[TweenDocument]
	public class TweenAnimatorAction_SetFloat : TweenAnimatorAction {
		public override void Invoke() {
			cachedMainComponent.SetFloat(key, manager.GetFloat(key));
		}
	}
}
