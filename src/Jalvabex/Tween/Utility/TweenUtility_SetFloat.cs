using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// floatの値をセットする
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	[TweenDocument]
	public class TweenUtility_SetFloat : TweenUtility_SetVariableBase<float> {
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			this.manager.SetFloat( key, value );
		}
		#endregion
	} // # class
} // # namespace
