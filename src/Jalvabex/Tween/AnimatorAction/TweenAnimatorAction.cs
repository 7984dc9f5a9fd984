/*
 * Base for actions that drive the Animator found on the same object.
 */
using UnityEngine;

namespace Jalvabex.Tween.AnimatorAction {
	[RequireComponent(typeof(Animator))]
	public class TweenAnimatorAction : TweenActionBase<Animator> {
	}
}
