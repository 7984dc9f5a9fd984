/*
 * Base class for footer and menu buttons that drives an overlay Image's colour from a set of state
 * flags. Every frame Update picks a colour pair by priority (Selected, then Warning, then
 * Notification, then none) and blends between them using the time since a flag was last set.
 * Selection fades in over the Button's fadeDuration, warnings and notifications pulse over
 * ButtonSettingData.Duration, and with no flag set the image fades from the selected colour back
 * to the default. Subclasses call select and deselect, and must call base.Awake so that button and
 * the shared data are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex
{
    namespace Controllers
    {
        namespace ButtonSetting
        {
            [RequireComponent(typeof(Button))]
            public class ButtonSettingBase : MonoBehaviour
            {
                /// <summary>
                /// Shared by every instance and loaded by the first Awake. Update reads it without
                /// a null check, so the asset must exist at that Resources path.
                /// </summary>
                protected static ButtonSettingData data = null;

                protected StateFlagType state;
                protected Button button;
                /// <summary>
                /// Values saved under the names additive or select load into this field.
                /// </summary>
                [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("additive"), UnityEngine.Serialization.FormerlySerializedAs("select")]
                protected Image selected;
                /// <summary>
                /// Unscaled seconds since a flag was last set. Only setting a flag resets it;
                /// clearing a flag does not.
                /// </summary>
                private float time;

                protected bool isSelected { get { return (state & StateFlagType.Selected) == StateFlagType.Selected; } set { if (value) { state |= StateFlagType.Selected; time = 0f; } else { state &= ~StateFlagType.Selected; } } }

                public bool Notification { get { return (state & StateFlagType.Notification) == StateFlagType.Notification; } set { if (value) { state |= StateFlagType.Notification; time = 0f; } else { state &= ~StateFlagType.Notification; } } }

                public bool Warning { get { return (state & StateFlagType.Warning) == StateFlagType.Warning; } set { if (value) { state |= StateFlagType.Warning; time = 0f; } else { state &= ~StateFlagType.Warning; } } }

                public bool IsSelected { get { return isSelected; } }

                public Button Button { get { return button; } }

                /// <summary>
                /// Without an overlay Image, select and deselect change no state at all.
                /// </summary>
                protected void select()
                {
                    if (selected == null) { return; }
                    isSelected = true;
                }

                protected void deselect()
                {
                    if (selected == null) { return; }
                    isSelected = false;
                }

                protected virtual void Awake()
                {
                    if (data == null)
                    {
                        data = Resources.Load<ButtonSettingData>("Prefab/Controllers/ButtonSettingData");
                    }
                    button = GetComponent<Button>();
                }

                /// <summary>
                /// Without an overlay Image there is nothing to colour, so Update returns early.
                /// </summary>
                protected virtual void Update()
                {
                    if (selected == null) { return; }
                    Color from = data.GetColor(StateFlagType.Default);
                    Color to = data.GetColor(StateFlagType.Default);
                    float value = 0f;
                    if (isSelected)
                    {
                        from = data.GetColor(StateFlagType.Default);
                        to = data.GetColor(StateFlagType.Selected);
                        // Example: with fadeDuration 0.1 and time 0.05, the value is 0.5, halfway
                        // from default to selected; from 0.1 seconds on it stays at 1.
                        value = Mathf.Min(time / button.colors.fadeDuration, 1f);
                    }
                    else if (Warning)
                    {
                        from = data.GetColor(StateFlagType.Default);
                        to = data.GetColor(StateFlagType.Warning);
                        // Example: with Duration 3 and time 4.5, PingPong(1.5, 1) gives 0.5, so
                        // the colour is on its way back toward default.
                        value = Mathf.PingPong(time / data.Duration, 1f);
                    }
                    else if (Notification)
                    {
                        from = data.GetColor(StateFlagType.Default);
                        to = data.GetColor(StateFlagType.Notification);
                        value = Mathf.PingPong(time / data.Duration, 1f);
                    }
                    else
                    {
                        from = data.GetColor(StateFlagType.Selected);
                        to = data.GetColor(StateFlagType.Default);
                        value = Mathf.Min(time / button.colors.fadeDuration, 1f);
                    }
                    selected.color = Color.Lerp(from, to, value);
                    // Wraps time back to zero just before it would overflow the float range.
                    time = time >= float.MaxValue - Time.unscaledDeltaTime ? 0f : time + Time.unscaledDeltaTime;
                }
            }
        }
    }
}
