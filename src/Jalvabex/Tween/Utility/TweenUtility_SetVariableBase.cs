using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// Tween Utility Handle Variable Base Behaviour
	/// </summary>
	/// <typeparam name="T">対象Variableの型</typeparam>
	/// --------------------------------------------------------------------------------------------------
	public class TweenUtility_SetVariableBase<T> : TweenActionBase {
		// --------------------------------------------------------
		// SerializeField
		//
		[SerializeField]
		protected T value	= default(T);
		
		// --------------------------------------------------------
		/// <summary>
		/// 設定する値
		/// </summary>
		public T Value {
			get { return value; }
			set { this.value = value; }
		}
	} // # class
} // # namespace
