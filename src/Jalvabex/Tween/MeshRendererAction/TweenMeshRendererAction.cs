/*
 * Base for actions on the MeshRenderer that is required on the same object.
 */
using UnityEngine;

namespace Jalvabex.Tween.MeshRendererAction {
	[RequireComponent(typeof(MeshRenderer))]
	public class TweenMeshRendererAction : TweenActionBase<MeshRenderer> {
	}
}
