/*
 * Adds an image and a button to an ElementBase and exposes both through overridable read-only
 * properties. Valid passes only when both are assigned and the base check passes.
 */
namespace Jalvabex.Home
{
    using Jalvabex.Utils;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using Jalvabex.Consts;

    public class BannerBase : ElementBase
    {
        [SerializeField]
        protected Image image;

        [SerializeField]
        protected Button button;

        public virtual Image Image
        {
            get
            {
                return image;
            }
        }

        public virtual Button Button
        {
            get
            {
                return button;
            }
        }

        public override bool Valid
        {
            get
            {
                // The two fields are checked before base.Valid, so a missing image or button fails
                // without running the base check.
                return image != null && button != null && base.Valid;
            }
        }
    }
}
