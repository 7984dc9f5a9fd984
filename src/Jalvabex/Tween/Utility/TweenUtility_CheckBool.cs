/*
 * Loads key through the manager's GetBool into leftHandSide, then runs the base Invoke.
 */
namespace Jalvabex.Tween.Utility {
	[TweenDocument]
	public class TweenUtility_CheckBool : TweenUtility_CheckVariableBase<bool> {

		public override void Invoke() {
			leftHandSide = manager.GetBool(key);
			base.Invoke();
		}
	}
}
