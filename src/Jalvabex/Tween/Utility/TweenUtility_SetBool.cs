using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// boolの値をセットする
	/// </summary>
	/// --------------------------------------------------------------------------------------------------
	[TweenDocument]
	public class TweenUtility_SetBool : TweenUtility_SetVariableBase<bool> {
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			this.manager.SetBool( key, value );
		}
		#endregion
	} // # class
} // # namespace
