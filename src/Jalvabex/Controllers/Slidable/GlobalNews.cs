/*
 * Selects the news or admin toggle when the dialog starts and each time it is shown, using the
 * static flag that GlobalMenu sets. OnError with isElement true shows a simple network message and
 * only closes. Otherwise it shows a communication error, and its OK button loads the Home scene.
 */
using Jalvabex.Apps;
using Jalvabex.Localizations;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Controllers.Slidable
{
    public class GlobalNews : MonoBehaviour
    {
        public static bool selectedToggleAdmin = false;

        [SerializeField]
        private Toggle toggleAdmin = null;
        [SerializeField]
        private Toggle toggleNews = null;

        private bool isStarted = false;

        private void Start()
        {
            var dialog = GetComponent<Dialog>();
            // Shows that happen before Start are not caught by this handler, so Start also calls
            // dialogControl directly.
            dialog.OnShow += DialogShow;
            dialogControl();
            isStarted = true;
        }

        private void DialogShow()
        {
            dialogControl();
        }

        private void Awake()
        {

        }

        private void Update()
        {

        }

        public void OnError(bool isElement)
        {
            var alert = AlertDialog.Create();
            alert.Title = Localization.StringConsts.Error;
            alert.Detail = LocalizationManager.Instance.GetValue(isElement ? "UNITY_CLIENT_ERROR_NETWORK_SIMPLE" : "UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION", false, "Undefined");
            alert.PositiveButtonSettings = new AlertDialog.ButtonSettings(isEnabled: true, text: Localization.StringConsts.OK, action: delegate ()
            {
                if (isElement == false)
                {
                    Controller.LoadScene("Home", autoDownload: true, waitFirst: false);
                }
            }, cueID: "se_sys_menu_entr");
            alert.NeutralButtonSettings = alert.NegativeButtonSettings = new AlertDialog.ButtonSettings(isEnabled: false, text: string.Empty, cueID: "se_sys_menu_entr");
            alert.Show();
        }

        private void dialogControl()
        {
            // Only switches the chosen toggle on. The other toggle is not turned off here.
            if (selectedToggleAdmin)
            {
                toggleAdmin.isOn = true;
            }
            else
            {
                toggleNews.isOn = true;
            }
        }
    }
}
