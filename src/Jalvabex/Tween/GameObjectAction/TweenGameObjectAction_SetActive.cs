/*
 * Activates or deactivates this GameObject from the manager's GetBool reading of key.
 */
using UnityEngine;

namespace Jalvabex.Tween.GameObjectAction {
	[TweenDocument]
	public class TweenGameObjectAction_SetActive : TweenGameObjectAction {
		public override void Invoke() {
			gameObject.SetActive(manager.GetBool(key));
		}
	}
}
