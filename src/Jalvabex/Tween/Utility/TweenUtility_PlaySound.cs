/*
 * Plays the sound named by the stored key through AudioManager. PlaySound(key) replaces that key
 * first, so later Invoke calls replay the new sound.
 */
using UnityEngine;
using USnd;


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// 指定された効果音を再生する
	/// </summary>
	/// --------------------------------------------------------------------------------------------------
	[DisallowMultipleComponent]
	[TweenDocument]
	public class TweenUtility_PlaySound : TweenActionBase {

		public void PlaySound( string key ) {
			// Overwrites the serialized key for good, not just for this one call.
			this.key = key;
			Invoke();
		}
		
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			AudioManager.Play( key, -1f );
		}
		#endregion
	} // # class
} // # namespace
