/*
 * Base for actions on the SkinnedMeshRenderer that is required on the same object.
 */
using UnityEngine;

namespace Jalvabex.Tween.SkinnedMeshRendererAction {
	[RequireComponent(typeof(SkinnedMeshRenderer))]
	public class TweenSkinnedMeshRendererAction : TweenActionBase<SkinnedMeshRenderer> {
	}
}
