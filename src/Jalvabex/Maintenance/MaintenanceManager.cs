/*
 * Loaded from its prefab path when a login reply reports maintenance. Only one live instance is
 * kept: a second copy destroys its own GameObject in Awake. The live instance routes the back
 * button to the Opening scene and unhooks that handler when it is destroyed.
 */
using UnityEngine;
using Jalvabex.Controllers;
using Jalvabex.Apps;
using Jalvabex.Localizations;

namespace Jalvabex.Maintenance {
	public class MaintenanceManager : MonoBehaviour {

		public const string RESOURCE_MAINTENANCE_MANAGER = "Prefab/Maintenance/MaintenanceManager";

		private static MaintenanceManager instance = null;

		public void OnError(bool isElement) {

			var dialog = AlertDialog.Create();
			dialog.Title = Localization.StringConsts.Error;
			// Element errors use the simple message and OK only closes the dialog. Other errors
			// use the communication message and OK returns to Opening.
			dialog.Detail = LocalizationManager.Instance.GetValue(isElement ? "UNITY_CLIENT_ERROR_NETWORK_SIMPLE" : "UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION", false, "Undefined");
			dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				true,
				Localization.StringConsts.OK,
				() => {
					if (!isElement) LoadOpening();
				},
				"se_sys_menu_entr");
			dialog.NeutralButtonSettings
			= dialog.NegativeButtonSettings
			= new AlertDialog.ButtonSettings(
				false,
				string.Empty,
				null,
				"se_sys_menu_entr");
			dialog.Show();
		}

		public void LoadOpening() {
			Controller.LoadScene("Opening", null, true, false);
		}

		void Awake() {
			if (instance != null) {
				Destroy(gameObject);
				return;
			}
			instance = this;
			Controller.OnBackPressed += LoadOpening;
		}

		void Start() {
			Controller.SetContentArea(true, true);
		}

		void OnDestroy() {
			// Only the registered instance clears the static and unsubscribes, so destroying a
			// duplicate leaves the live handler in place.
			if (this == instance) {
				instance = null;
				Controller.OnBackPressed -= LoadOpening;
			}
		}
	}

}
