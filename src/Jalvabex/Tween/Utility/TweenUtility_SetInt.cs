using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// intの値をセットする
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	[TweenDocument]
	public class TweenUtility_SetInt : TweenUtility_SetVariableBase<int> {
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			this.manager.SetInt( key, value );
		}
		#endregion
	} // # class
} // # namespace
