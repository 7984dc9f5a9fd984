/*
 * ScriptableObject holding two serialized int arrays, each of which decodes to a string. Goosefish
 * reads MT, which is the decoded first array followed by the decoded second.
 */
using System;
using UnityEngine;


namespace Jalvabex.Utils {
	/// <summary>
	/// Goosefish Constant Data
	/// Resources参照で読み込まれるため、Assets内にファイルが保持されないように 特殊コンテキスト化
	/// </summary>
	// --------------------------------------------------------------------------------------------------------------
	public class GoosefishConstantData : ScriptableObject {
		/// <summary>
		/// マスキング用
		/// </summary>
		// -----------------------------------------------------------------------------------------------------------
		private const int mask = 129;
		
		// --------------------------------------------------------
		// SerializeField
		//
		[SerializeField]
		private int[] t1d = new int[0];
		/// <summary>
		/// Encoded the same way as t1d. It is decoded independently and appended after it in MT.
		/// </summary>
		[SerializeField]
		private int[] t2d = new int[0];
		
		// --------------------------------------------------------
		/// <summary>
		/// ByteArray to String
		/// </summary>
		// ---------------------------------------------------------------------
		private string arrayToString( int[] a ) {
			// A null array returns empty, and an empty array decodes to an empty string.
			if( a != null ) {
				var length = a.Length;
				var d = new byte[ length ];
				for( var i=0; i<length; i++ ) {
					// Each int's decimal digits are read as a binary number, XORed with 129, then
					// truncated to a byte. For example, 11000000 gives 192, and 192 ^ 129 = 65.
					// Any digit other than 0 or 1 makes Convert.ToInt32 throw FormatException.
					d[i] = (byte)( Convert.ToInt32( a[i].ToString(), 2 ) ^ mask );
				}
				// The bytes are decoded as UTF-8, and invalid sequences become replacement
				// characters rather than errors.
				return System.Text.Encoding.UTF8.GetString( d ) ?? string.Empty;
			}
			return string.Empty;
		}
		
		// --------------------------------------------------------
		/// <summary>
		/// t1d
		/// </summary>
		public string T1 {
			get { return this.arrayToString( this.t1d ); }
		}
		
		// --------------------------------------------------------
		/// <summary>
		/// t2d
		/// </summary>
		public string T2 {
			get { return this.arrayToString( this.t2d ); }
		}
		
		// --------------------------------------------------------
		/// <summary>
		/// マージトークン
		/// </summary>
		public string MT {
			// Decodes both arrays again on every access. The result is T1 followed immediately by
			// T2.
			get { return String.Format( "{0}{1}", this.arrayToString( t1d ), this.arrayToString( t2d ) ); }
		}
	} // # class
} // # namespace
