/*
 * Base for actions on the UI Text that is required on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Tween.TextAction {
	[RequireComponent(typeof(Text))]
	public class TweenTextAction : TweenActionBase<Text> {
	}
}
