/*
 * Menu actions that open one shared news dialog. It is created from the prefab on first use and
 * reused afterwards, and a static flag tells it which tab to select.
 */
using Jalvabex.Apps;
using UnityEngine;

namespace Jalvabex.Controllers.Slidable
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class GlobalMenu : SlidableMenu
    {
        [SerializeField]
        private Dialog prefabNews = null;
        private Dialog pNews = null;

        public void OpenNews()
        {
            ShowNewsDialog(false);
        }

        public void OpenAdmin()
        {
            ShowNewsDialog(true);
        }

        private void ShowNewsDialog(bool selectToggleAdmin)
        {
            // The flag is set before the dialog is created or shown, because GlobalNews reads it
            // in Start and on show.
            GlobalNews.selectedToggleAdmin = selectToggleAdmin;
            if (pNews == null)
            {
                pNews = Instantiate(prefabNews);
            }
            pNews.Show();
        }
    }
}
