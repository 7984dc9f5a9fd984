/*
 * Stops sounds through AudioManager. An empty key stops everything, and any other key stops only
 * that label. StopSound(key) stores the key and then runs Invoke.
 */
using UnityEngine;
using USnd;


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// 指定された効果音を停止する
	/// </summary>
	/// --------------------------------------------------------------------------------------------------
	[DisallowMultipleComponent]
	[TweenDocument]
	public class TweenUtility_StopSound : TweenActionBase {

		public void StopSound( string key ) {
			this.key = key;
			Invoke();
		}
		
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			// Both null and "" count as empty, so an action with no key configured silences all
			// playback rather than doing nothing.
			if( string.IsNullOrEmpty( key ) ) {
				AudioManager.StopAll( -1f );
			} else {
				// A non-empty key such as "bgm" stops only the sounds under that label.
				AudioManager.StopLabel( key, -1f );
			}
		}
		#endregion
	} // # class
} // # namespace
