/*
 * Sets leftHandSide to the string for key, empty when absent, then runs the base Invoke.
 */
namespace Jalvabex.Tween.Utility {
	[TweenDocument]
	public class TweenUtility_CheckString : TweenUtility_CheckVariableBase<string> {
		public override void Invoke() {
			leftHandSide = manager.GetString(key);
			base.Invoke();
		}
	}
}
