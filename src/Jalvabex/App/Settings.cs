/*
 * Opens at most one settings dialog at a time and handles its controls. Process builds the dialog
 * from a prefab and keeps it in a static field. Start syncs the sound toggle and wires the
 * buttons, and close dismisses the dialog and clears that field so Process can open it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVABEX.App {
	/// <summary>
	/// Settings
	/// </summary>
	public class Settings : MonoBehaviour {
		private const string RESOURCE_LOCATION_SETTING_GAME_OBJECT = "Prefab/Controller/Settings";

		/// <summary>
		/// Shared by every instance; while it is non-null a dialog is open and Process does
		/// nothing.
		/// </summary>
		private static Dialog dialog = null;

		public Toggle ToggleSoundSwitchOff;

		public Button ButtonNotice;

		public Button ButtonClose;

		/// <summary>
		/// Process
		/// </summary>
		public static void Process() {
			if ( dialog != null ) {
				return;
			}

			dialog = Dialog.Create( RESOURCE_LOCATION_SETTING_GAME_OBJECT );
			dialog.Frame = Dialog.FrameType.Frameless;
			dialog.CancelMode = Dialog.CancelModeType.Dismiss;
			dialog.LayoutMethod = Dialog.LayoutMethodType.StretchToScreen;
			dialog.Cancelable = false;
			dialog.CloseButtonEnabled = false;
			dialog.Show();
		}

		void Start() {
			if ( ToggleSoundSwitchOff != null ) {
				ToggleSoundSwitchOff.isOn = Core.SystemData.GetSoundOff();
			}

			if ( ButtonNotice != null ) {
				ButtonNotice.onClick.AddListener(
					() => {
						DNSound.PlayWithName( "se_sys_menu_entr", -1, 100, false, false );
						Controller.LoadUrl( Core.NetworkManager.GetUri( Core.NetworkManager.GetContentUrl( "setting::form" ), null, false ), null, true );
						close();
					}
				);
			}

			if ( ButtonClose != null ) {
				ButtonClose.onClick.AddListener(
					() => {
						// Reads the sound name from the static dialog, so the dialog must still be
						// open when this runs.
						DNSound.PlayWithName( dialog.CancelSound, -1, 100, false, false );
						close();
					}
				);
			}
		}

		/// <summary>
		/// Stores the toggle's on state as the sound-off flag, the same flag Start reads; a null
		/// toggle is ignored.
		/// </summary>
		public void SetSoundEnabled( Toggle toggleSoundSwitchOff ) {
			if ( toggleSoundSwitchOff != null ) {
				Core.SystemData.SetSoundOff( toggleSoundSwitchOff.isOn );
			}
		}

		private void close() {
			if ( dialog == null ) {
				return;
			}

			dialog.Dismiss();
			// Clearing the field lets the next Process call build a new dialog, and makes a
			// repeated close return early.
			dialog = null;
		}
	}
}
