/*
 * Looks up a string by key through the manager and opens it. A value starting with "dciapp" goes
 * to CustomSchemeEventHandler, and anything else goes to Controller.LoadUrl. LoadUrl(key) stores
 * the key and then runs the same path.
 */
using System;
using UnityEngine;
using Jalvabex.Controllers;
using Jalvabex.Apps;


namespace Jalvabex.Tween.Utility {
	/// <summary>
	/// URL読込(指定ページへ遷移を含む)
	/// </summary>
	/// --------------------------------------------------------------------------------------------------
	[DisallowMultipleComponent]
	[TweenDocument]
	public class TweenUtility_LoadUrl : TweenActionBase {

		/// <summary>
		/// The key is kept in the field, so a later Invoke with no argument opens the same entry
		/// again.
		/// </summary>
		public void LoadUrl( string key ) {
			this.key = key;
			Invoke();
		}
		
		// ----------------------------------------------------------------
		#region implemented abstract functions
		// ----------------------------------------------------------------
		public override void Invoke() {
			var url = manager.GetString( key, true );
			// The prefix test decides the route: "dciapp..." skips the controller entirely.
			if( url.StartsWith( "dciapp" ) ) {
				CustomSchemeEventHandler.Invoke( url );
			} else {
				Controller.LoadUrl( url, null, true );
			}
		}
		#endregion
	} // class
} // namespace
