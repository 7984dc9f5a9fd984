/*
 * Base for actions on the GameObject itself, so it caches no component.
 */
using UnityEngine;

namespace Jalvabex.Tween.GameObjectAction {
	public class TweenGameObjectAction : TweenActionBase {
	}
}
