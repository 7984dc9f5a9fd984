/*
 * Empty component marked obsolete; it adds nothing to TweenObject.
 */
using System;
using UnityEngine;

namespace Jalvabex.Tween {
	[Obsolete("This component is no longer available.")]
	public class TweenVariableApplier : TweenObject {
	}
}
