using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// stringの値をセットする
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	[TweenDocument]
	public class TweenUtility_SetString : TweenUtility_SetVariableBase<string> {
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			this.manager.SetString( key, value );
		}
		#endregion
	} // # class
} // # namespace
