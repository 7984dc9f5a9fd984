/*
 * Serializable holder of one carousel slot's object, image, button and text references, which
 * Carousel fills while populating each slot.
 */
namespace Jalvabex.Home
{
    using Jalvabex.Consts;
    using Jalvabex.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class BannerSettings
    {
        [Tooltip("バナーの要素の1つ")]
        public GameObject GameObjectElement;
        [Tooltip("バナーの要素の画像")]
        public Image ImageElement;
        [Tooltip("バナーの要素のボタン")]
        public Button ButtonElement;
        [Tooltip("バナーの要素の文言Text")]
        public Text TextElement;
    }
}
