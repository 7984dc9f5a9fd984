/*
 * Sets leftHandSide to the int for key, 0 when unparsable, then runs the base Invoke.
 */
namespace Jalvabex.Tween.Utility {
	[TweenDocument]
	public class TweenUtility_CheckInt : TweenUtility_CheckVariableBase<int> {
		public override void Invoke() {
			leftHandSide = manager.GetInt(key);
			base.Invoke();
		}
	}
}
