/*
 * Writes the manager's string for key into the Text; a missing key gives empty text.
 */
using UnityEngine;

namespace Jalvabex.Tween.TextAction {
	[TweenDocument]
	public class TweenTextAction_SetText : TweenTextAction {
		public override void Invoke() {
			cachedMainComponent.text = manager.GetString(key);
		}
	}
}
