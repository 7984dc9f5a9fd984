/*
 * Compares a protected left-hand value with a serialized right-hand value under the chosen
 * TweenConditionType, then runs either the onMatched or the onUnmatched list of TweenInvokation
 * entries. Equals and NotEqual use IEquatable<T>.Equals. The four ordering conditions use the sign
 * of IComparable<T>.CompareTo. Nothing in this class assigns leftHandSide, so it stays default(T)
 * unless a subclass writes it before Invoke runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// Tween Utility Check Variable Base Behaviour
	/// </summary>
	/// <typeparam name="T">Variable Type</typeparam>
	// =============================================================================================================================
	public class TweenUtility_CheckVariableBase<T> : TweenActionBase where T : IComparable<T>, IEquatable<T> {
		// --------------------------------------------------------
		// SerializeField
		//
		[SerializeField]
		protected TweenConditionType condition;
		/// <summary>
		/// Starts as default(T), so an int subclass compares against 0 until a value is serialized
		/// or set through RightHandSide.
		/// </summary>
		[SerializeField]
		protected T rightHandSide			= default(T);
		[SerializeField]
		protected List<TweenInvokation> onMatched	= new List<TweenInvokation>();
		[SerializeField]
		protected List<TweenInvokation> onUnmatched	= new List<TweenInvokation>();

		// --------------------------------------------------------
		// variables
		//
		protected T leftHandSide	= default(T);
		
		// --------------------------------------------------------
		/// <summary>
		/// 比較条件のタイプを返却する
		/// </summary>
		public TweenConditionType Condition {
			get { return condition; }
			set { condition = value; }
		}
		
		// --------------------------------------------------------
		/// <summary>
		/// 右辺の値を取得する
		/// </summary>
		public T RightHandSide {
			get { return rightHandSide; }
			set { rightHandSide = value; }
		}
		
		// --------------------------------------------------------
		/// <summary>
		/// TweenInvokation を一括Invoke
		/// </summary>
		/// <param name="list">List of TweenInvokation</param>
		protected void invoke( List<TweenInvokation> list ) {
			// The count is read once before the loop, so an entry added to the list by one of the
			// invocations is not run in this pass. The list itself must not be null.
			for( int i = 0, len = list.Count; i < len; i++ ) {
				list[i].Invoke();
			}
		}
		
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// --------------------------------------------------------
		/// <summary>
		/// TweenAction の処理
		/// </summary>
		// ----------------------------------------------------------------
		public override void Invoke() {
			// A condition outside the six handled cases reaches the default branch, and neither
			// list is invoked.
			switch( condition ) {
				case TweenConditionType.Equals:
					// Equals is called on leftHandSide, so for a reference type such as string a
					// null left-hand value throws instead of choosing a list.
					invoke( leftHandSide.Equals( rightHandSide ) ? onMatched : onUnmatched );
					break;
				case TweenConditionType.NotEqual:
					invoke( !leftHandSide.Equals( rightHandSide ) ? onMatched : onUnmatched );
					break;
				case TweenConditionType.Less:
					// Only the sign of CompareTo matters. For example, left 3 and right 5 gives a
					// negative result, so Less picks onMatched.
					invoke( ( leftHandSide.CompareTo( rightHandSide ) < 0 ) ? onMatched : onUnmatched );
					break;
				case TweenConditionType.Greater:
					invoke( ( leftHandSide.CompareTo( rightHandSide ) > 0 ) ? onMatched : onUnmatched );
					break;
				case TweenConditionType.LessOrEqual:
					// The equal case counts as matched here and in GreaterOrEqual. For example,
					// left 5 and right 5 gives 0, which is <= 0.
					invoke( ( leftHandSide.CompareTo( rightHandSide ) <= 0 ) ? onMatched : onUnmatched );
					break;
				case TweenConditionType.GreaterOrEqual:
					invoke( ( leftHandSide.CompareTo( rightHandSide ) >= 0 ) ? onMatched : onUnmatched );
					break;
				default:
					break;
			}
		}
		#endregion
	} // class
} // namespace
