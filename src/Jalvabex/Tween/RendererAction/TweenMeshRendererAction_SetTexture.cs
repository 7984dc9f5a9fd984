/*
 * Same-named subclass of MeshRendererAction.TweenMeshRendererAction_SetTexture that adds nothing;
 * the Obsolete attribute flags uses in code.
 */
using System;
using UnityEngine;

namespace Jalvabex.Tween.RendererAction {
	[Obsolete("This behaviour is obsoleted for wrong namespace. Use MeshRendererAction.TweenMeshRendererAction_SetTexture instead.")]
	public sealed class TweenMeshRendererAction_SetTexture : MeshRendererAction.TweenMeshRendererAction_SetTexture { }
}
