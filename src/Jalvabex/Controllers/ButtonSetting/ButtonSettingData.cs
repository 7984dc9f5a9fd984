/*
 * A ScriptableObject asset that holds the overlay colours for each button state and the pulse
 * period. ButtonSettingBase loads it from Resources and reads it every frame.
 */
using UnityEngine;

namespace Jalvabex
{
    namespace Controllers
    {
        namespace ButtonSetting
        {
            public sealed class ButtonSettingData : ScriptableObject
            {
                [SerializeField]
                float duration = 3f;

                [SerializeField]
                Color colorDefault = Color.clear;

                [SerializeField]
                Color colorNotification = new Color(1f, 1f, 1f, 0.5f);

                [SerializeField]
                Color colorWarning = new Color(1f, 0.5f, 0.5f, 1f);

                [SerializeField]
                Color colorSelected = Color.white;

                public float Duration { get { return duration; } }

                /// <summary>
                /// The switch matches exact values, so a combined value such as Selected | Warning
                /// falls through to the default colour.
                /// </summary>
                public Color GetColor(StateFlagType state)
                {
                    Color color = colorDefault;
                    switch (state)
                    {
                        case StateFlagType.Notification:
                            color = colorNotification;
                            break;
                        case StateFlagType.Warning:
                            color = colorWarning;
                            break;
                        case StateFlagType.Selected:
                            color = colorSelected;
                            break;
                        case StateFlagType.Default:
                        default:
                            color = colorDefault;
                            break;
                    }
                    return color;
                }
            }
        }
    }
}
