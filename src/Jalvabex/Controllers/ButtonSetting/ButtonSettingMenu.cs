/*
 * Menu buttons that highlight whichever one matches the active menu. Each registers in a static
 * list on Awake and removes itself on destroy. OnMenuChanged selects every button whose
 * matchingMenu equals the new menu and deselects the rest; Deactive deselects all of them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvabex
{
    namespace Controllers
    {
        namespace ButtonSetting
        {
            public class ButtonSettingMenu : ButtonSettingBase
            {
                /// <summary>
                /// Shared by all menu buttons, so one static call updates every live button.
                /// </summary>
                private static List<ButtonSettingMenu> controllerMenuButtonSettings = new List<ButtonSettingMenu>();

                [SerializeField]
                private Controller.MenuType matchingMenu;

                public Controller.MenuType MatchingMenu { get { return matchingMenu; } }

                /// <summary>
                /// Example: if two buttons share the new menu, both are selected; if no button
                /// matches, all are deselected.
                /// </summary>
                public static void OnMenuChanged(Controller.MenuType menu)
                {
                    if (menu == Controller.MenuType.Deactive)
                    {
                        ResetAll();
                        return;
                    }
                    foreach (ButtonSettingMenu item in controllerMenuButtonSettings)
                    {
                        if (menu == item.matchingMenu)
                        {
                            item.select();
                        }
                        else
                        {
                            item.deselect();
                        }
                    }
                }

                public static void ResetAll()
                {
                    foreach (ButtonSettingMenu item in controllerMenuButtonSettings)
                    {
                        item.deselect();
                    }
                }

                /// <summary>
                /// Calls base.Awake first, so the button and the shared data are ready before the
                /// button joins the list.
                /// </summary>
                protected override void Awake()
                {
                    base.Awake();
                    controllerMenuButtonSettings.Add(this);
                }

                private void OnDestroy()
                {
                    controllerMenuButtonSettings.Remove(this);
                }
            }
        }
    }
}
