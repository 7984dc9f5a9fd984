/*
 * Shows a list of hour buttons inside a Dialog. Awake caches the Dialog and hides the template
 * button. SetElements empties the parent, clones the template once per entry, labels each clone
 * with the entry's key and runs the entry's action on click. Callers fill the elements, then show
 * the Dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Apps;

namespace Jalvabex.Setting
{
    [RequireComponent(typeof(Dialog))]
    [DisallowMultipleComponent]
    public class SettingTimeSelector : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rectTransformParent;

        [SerializeField]
        private Button element;

        private Dialog dialog;

        public Dialog Dialog
        {
            get { return this.dialog; }
        }

        private void Awake()
        {
            this.dialog = GetComponent<Dialog>();

            this.element.gameObject.SetActive(false);
        }

        /// <summary>
        /// Exactly 24 buttons are made, so elements must hold at least 24 entries or indexing
        /// throws, and any beyond 24 are ignored. A null action gives a button that does nothing.
        /// Old children are destroyed first, so repeated calls do not stack buttons.
        /// </summary>
        public void SetElements(KeyValuePair<string, Action>[] elements)
        {
            this.rectTransformParent.DestroyChildren();

            for(int i = 0; i < 24; i++)
            {
                Button button = Instantiate(this.element, Vector3.zero, Quaternion.identity) as Button;

                button.gameObject.SetActive(true);

                Action func = elements[i].Value;

                button.onClick.AddListener(() =>
                {
                    if(func != null)
                    {
                        func();
                    }
                });

                button.GetComponentInChildren<Text>().text = elements[i].Key;

                RectTransform rt = button.image.rectTransform;
                // The button image's transform is reparented, which here is expected to be the
                // button's own root transform. Setting parent without keeping the world position
                // lets it take the parent's local layout.
                rt.SetParent(this.rectTransformParent, false);
                rt.SetAsLastSibling();
            }
        }
    }
}
