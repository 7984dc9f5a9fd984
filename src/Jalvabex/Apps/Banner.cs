/*
 * Lets a UI button act as a banner that opens a URL when clicked. Every banner registers itself in
 * a static list on Awake and removes itself on OnDestroy, which lets SetBannersByTags change the
 * sprite and URL of all live banners that share a tag.
 */
using UnityEngine;
using Jalvabex.Controllers;
using System.Collections.Generic;

namespace Jalvabex.Apps
{
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    [System.Obsolete("ゆくゆく廃止したいですね")]
    public class Banner : MonoBehaviour
    {
        [SerializeField]
        private Sprite sprite;
        /// <summary>
        /// Reads and writes the button image's overrideSprite rather than the serialized field; the
        /// setter does nothing before Awake has found the button.
        /// </summary>
        public Sprite Sprite
        {
            get
            {
                return button.image.overrideSprite;
            }
            set
            {
                if (button == null || button.image == null)
                    return;

                button.image.overrideSprite = value;
            }
        }

        [SerializeField]
        private string url;
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }

        [SerializeField]
        private string[] tags;
        UnityEngine.UI.Button button;

        /// <summary>
        /// Holds every banner between its Awake and OnDestroy.
        /// </summary>
        static List<Banner> banners = new List<Banner>();

        /// <summary>
        /// A banner is updated when any of its tags equals any given tag; for example, tags
        /// ("a","b") match a banner tagged ("c","b").
        /// </summary>
        public static void SetBannersByTags(Sprite sprite,string url, params string[] tags)
        {
            foreach (Banner banner in banners)
            {
                var contains = false;
                foreach (var tag in tags)
                {
                    foreach (string myTag in banner.tags)
                    {
                        if(myTag == tag)
                        {
                            contains = true;
                            break;
                        }
                    }

                    if (contains)
                        break;
                }

                if (!contains)
                    continue;

                banner.Sprite = sprite;
                banner.Url = url;
            }
        }

        void onClick()
        {
            // A null or empty URL makes the click do nothing, with no sound.
            if (string.IsNullOrEmpty(Url))
                return;

            Controller.LoadUrl(Url, null, true);
            USnd.AudioManager.Play("se_sys_menu_entr");
        }

        /// <summary>
        /// Registers the click handler and adds this banner to the shared list; OnDestroy undoes
        /// both.
        /// </summary>
        void Awake()
        {
            button = GetComponent<UnityEngine.UI.Button>();
            button.onClick.AddListener(onClick);
            banners.Add(this);
        }

        void OnDestroy()
        {
            banners.Remove(this);
            button.onClick.RemoveListener(onClick);
        }
    }
}
