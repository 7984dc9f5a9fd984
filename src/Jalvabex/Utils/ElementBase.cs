/*
 * Base component holding a serialized array of Text references for an element made of images and
 * text. It exposes a defensive copy of the array and a check that no slot is empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Consts;
using Jalvabex.Core;


namespace Jalvabex.Utils {
	/// <summary>
	/// 画像とテキストを合わせた制御用の基底クラス
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class ElementBase : MonoBehaviour {
		// ------------------------------------------------------------
		// SerializeField
		[SerializeField] protected Text[] texts = new Text[0];

		/// <summary>
		/// Subclasses may override this, and Valid as well.
		/// </summary>
		public virtual Text[] Texts {
			get {
				var arrayLength = this.texts.Length;
				var arrayLoaded = new Text[ arrayLength ];
				// Returns a fresh array each call, so callers can reorder or null its slots
				// without touching the serialized one. The Text objects themselves are shared.
				Array.Copy( this.texts, arrayLoaded, arrayLength );
				return arrayLoaded;
			}
		}
		
		// -----------------------------------------------------------------------------------------------------------
		public virtual bool Valid {
			get {
				// Unity's overloaded == treats destroyed Text objects as null too, so a destroyed
				// reference also makes the element invalid. An empty array is valid.
				foreach( var target in this.texts ) {
					if( target == null ) {
						return false;
					}
				}
				return true;
			}
		}
	} // # class
} // # namespace
