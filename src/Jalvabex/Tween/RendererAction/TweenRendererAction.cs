/*
 * Base for actions on any Renderer that is required on the same object.
 */
using UnityEngine;

namespace Jalvabex.Tween.RendererAction {
	[RequireComponent(typeof(Renderer))]
	public class TweenRendererAction : TweenActionBase<Renderer> {
	}
}
