/*
 * Copies the manager's GetBool reading of key into the Animator bool parameter also named key.
 */
using UnityEngine;

namespace Jalvabex.Tween.AnimatorAction {
	[TweenDocument]
	public class TweenAnimatorAction_SetBool : TweenAnimatorAction {
		public override void Invoke() {
			cachedMainComponent.SetBool(key, manager.GetBool(key));
		}
	}
}
