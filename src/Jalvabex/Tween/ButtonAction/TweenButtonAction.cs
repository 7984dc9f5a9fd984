/*
 * Base for actions on the UI Button that is required on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Tween.ButtonAction {
	[RequireComponent(typeof(Button))]
	public class TweenButtonAction : TweenActionBase<Button> {
	}
}
