/*
 * Encrypts and decrypts strings with Rijndael in ECB mode and PKCS7 padding. The key comes from
 * the caller, and the token string is read on every use from a GoosefishConstantData asset loaded
 * through Resources. E and D are the public entry points for encrypt and decrypt, and T returns
 * the token itself. Both directions apply the same key-length rules and return an empty string on
 * any failure.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Jalvabex.Utils;
using USnd;


namespace Jalvabex.Utils {
	/// <summary>
	/// トークンを用いた文字列の暗号化・復号
	/// </summary>
	/// -----------------------------------------------------------------------------------------------------------
	public class Goosefish {
		/// <summary>
		/// UnityEngine.Resources用Path
		/// </summary>
		/// -----------------------------------------------------------------------------------------------------------
		private static byte[] resourcePath {
			// Returns a new byte array on each access. The token getter decodes it as UTF-8 to get
			// the Resources path of the asset.
			get{ return new byte[]{
				0x50, 0x72, 0x65, 0x66, 0x61, 0x62, 0x2F,
				0x55, 0x74, 0x69, 0x6C, 0x73,
				0x2F,
				0x47, 0x6F, 0x6F, 0x73, 0x65, 0x66, 0x69, 0x73, 0x68,
				0x43, 0x6F, 0x6E, 0x73, 0x74, 0x61, 0x6E, 0x74,
				0x44, 0x61, 0x74, 0x61,
				0x30, 0x38
			};}
		}
		
		/// <summary>
		/// Goosefish API用Token
		/// </summary>
		/// -----------------------------------------------------------------------------------------------------------
		private string token {
			get {
				// The asset is loaded, read and unloaded on every access, so nothing is cached
				// between calls. If the asset is missing, handle is null and reading MT throws.
				// Inside encrypt or decrypt, that exception is caught and the result is empty.
				var handle = Resources.Load<GoosefishConstantData>( Encoding.UTF8.GetString( resourcePath ) );
				var data = handle.MT;
				Resources.UnloadAsset( handle );
				return data;
			}
		}
		
		/// <summary>
		/// 暗号化
		/// </summary>
		/// -----------------------------------------------------------------------------------------------------------
		private string encrypt( string input, string key ) {
			if( string.IsNullOrEmpty( key ) ) {
				// With no key given, a fixed 16-character fallback key is used.
				key = "1234567890123456";
			}
			// Keys longer than 16 characters are cut to their first 16, for example a 20-character
			// key keeps characters 0–15. Keys under 8 characters return empty without attempting
			// encryption.
			if( key.Length > 16 ) {
				key = key.Substring( 0, 16 );
			} else if( key.Length < 8 ) {
				return string.Empty;
			}
			try { // --------------------------------------------------
				// The input is encoded as UTF-8. A null input throws here and ends in the catch
				// with an empty result.
				byte[] plainBytes = Encoding.UTF8.GetBytes( input );
				RijndaelManaged rijndael = new RijndaelManaged();
				rijndael.Mode = CipherMode.ECB;
				rijndael.Padding = PaddingMode.PKCS7;
				// The key string is converted with ASCII, so non-ASCII characters do not map
				// one-to-one to bytes. The token's ASCII bytes are passed as the second argument.
				ICryptoTransform cryptoTransform = rijndael.CreateEncryptor( Encoding.ASCII.GetBytes( key ), Encoding.ASCII.GetBytes( token ) );
				// Even an empty input produces one padded 16-byte block, which is 24 Base64
				// characters. So an empty return from this method only ever means failure.
				string encryptData = Convert.ToBase64String( cryptoTransform.TransformFinalBlock( plainBytes, 0, plainBytes.Length ) );
				return encryptData;
			} catch( Exception e ) {
				Debug.Log( e.ToString() );
				Debug.Log( e.Message );
				Debug.Log( e.StackTrace );
				return string.Empty;
			}
		} // --------------------------------------------------------
		
		/// <summary>
		/// 復号
		/// </summary>
		/// -----------------------------------------------------------------------------------------------------------
		private string decrypt( string input, string key ) {
			if( string.IsNullOrEmpty( key ) ) {
				key = "1234567890123456";
			}
			// Uses the same key rules as encrypt, so the same key string yields the same key bytes
			// in both directions.
			if( key.Length > 16 ) {
				key = key.Substring( 0, 16 );
			} else if( key.Length < 8 ) {
				return string.Empty;
			}
			try { // --------------------------------------------------
				// Input that is not valid Base64 throws FormatException here, which is caught and
				// returns empty.
				var encryptedBytes = Convert.FromBase64String( input );
				var rijndael = new RijndaelManaged();
				rijndael.Mode = CipherMode.ECB;
				rijndael.Padding = PaddingMode.PKCS7;
				ICryptoTransform encrypto = rijndael.CreateDecryptor( Encoding.ASCII.GetBytes( key ), Encoding.ASCII.GetBytes( token ) );
				// A wrong key or corrupted data usually fails the padding check and lands in the
				// catch, returning empty.
				var plainBytes = encrypto.TransformFinalBlock( encryptedBytes, 0, encryptedBytes.Length );
				return Encoding.UTF8.GetString( plainBytes );
			} catch( Exception e ) {
				Debug.Log( e.ToString() );
				Debug.Log( e.Message );
				Debug.Log( e.StackTrace );
				return string.Empty;
			}
		} // --------------------------------------------------------
		
		// -----------------------------------------------------------------------------------------------------------
		#region properties
		/// <summary>
		/// Token計算結果参照用
		/// </summary>
		public string T { get{ return this.token; } }
		
		/// <summary>
		/// 暗号化用
		/// </summary>
		public string E( string input, string key ) {
			// Public wrapper around encrypt. The key rules and empty-on-failure behaviour are the
			// same.
			return encrypt( input, key );
		}
		
		/// <summary>
		/// 復号用
		/// </summary>
		public string D( string input, string key ) {
			// Public wrapper around decrypt. E and D need the same key string to round-trip.
			return this.decrypt( input, key );
		}
		#endregion
	} // class
} // namespace
