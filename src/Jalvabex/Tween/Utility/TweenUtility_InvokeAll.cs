using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor;
#endif


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// 登録されたTweenInvokeAllの処理を一斉に起動する
	/// </summary>
	// ------------------------------------------------------------------------------------------------------------------
	[DisallowMultipleComponent]
	[TweenDocument]
	public class TweenUtility_InvokeAll : TweenActionBase {
		// --------------------------------------------------------
		// SerializeField
		//
		[SerializeField]
		private List<TweenInvokation> invokations = new List<TweenInvokation>(); // TweenInvocationリスト
		
		
		// --------------------------------------------------------
		/// <summary>
		/// 登録されたTweenInvokeAllの処理を一斉に起動する
		/// </summary>
		// ----------------------------------------------------------------
		public void InvokeAll() {
			for( int i = 0, iLoopLen = invokations.Count; i < iLoopLen; i++ ) {
				invokations[i].Invoke();
			}
		}
		
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			InvokeAll();
		}
		#endregion
	} // end class
} // end namespace
