/*
 * Chat buttons that respond as a group: each one registers itself in a static list on Awake and
 * removes itself on destroy, and SetEnable or SetDisable then invokes every button's inspector
 * event and selects or deselects it. A click clears a footer button's notification and, for a
 * player with a legion id, turns ChatManager polling back on if it had stopped.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalvabex.Chats;

namespace Jalvabex
{
    namespace Controllers
    {
        namespace ButtonSetting
        {
            public class ButtonSettingChat : ButtonSettingBase
            {
                /// <summary>
                /// Shared by all chat buttons; OnDestroy removes an entry, so destroyed buttons are
                /// not called.
                /// </summary>
                private static List<ButtonSettingChat> controllerChatButtonSettings = new List<ButtonSettingChat>();

                [SerializeField]
                private UnityEvent onEnable;
                [SerializeField]
                private UnityEvent onDisable;

                public static void SetEnable()
                {
                    foreach (ButtonSettingChat item in controllerChatButtonSettings)
                    {
                        item.onEnable.Invoke();
                        item.select();
                    }
                }

                public static void SetDisable()
                {
                    foreach (ButtonSettingChat item in controllerChatButtonSettings)
                    {
                        item.onDisable.Invoke();
                        item.deselect();
                    }
                }

                /// <summary>
                /// Calls base.Awake first, because the listener below needs the button it assigns.
                /// </summary>
                protected override void Awake()
                {
                    base.Awake();
                    button.onClick.AddListener
                    (
                        () =>
                        {
                            Controller.Footer.ButtonSettings[3].Notification = false;

                            // Reading ChatManager creates the manager if none exists yet. The test
                            // matches ChatManager.IsLegionMember, and clearing ShouldStopCheck
                            // lets its Update poll again.
                            string legionID = ChatManager.LegionID;
                            if (!string.IsNullOrEmpty(legionID) && legionID != "0" && ChatManager.ShouldStopCheck)
                            {
                                // run again
                                ChatManager.ShouldStopCheck = false;
                            }
                        }
                    );

                    // for using onEnable and onDisable
                    controllerChatButtonSettings.Add(this);
                }

                private void OnDestroy()
                {
                    controllerChatButtonSettings.Remove(this);
                }
            }
        }
    }
}
