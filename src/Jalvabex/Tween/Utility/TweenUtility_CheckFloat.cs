/*
 * Sets leftHandSide to the float for key, 0 if unparsable, then runs the base Invoke.
 */
namespace Jalvabex.Tween.Utility {
	[TweenDocument]
	public class TweenUtility_CheckFloat : TweenUtility_CheckVariableBase<float> {
		public override void Invoke() {
			leftHandSide = manager.GetFloat(key);
			base.Invoke();
		}
	}
}
