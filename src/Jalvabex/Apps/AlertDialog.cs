/*
 * Builds a modal alert with a detail text and up to three buttons (positive, neutral, negative) on
 * top of the base Dialog. Content comes from a prefab loaded from Resources, and
 * GetDialogComponents looks up its child objects by path. Awake turns the serialized InitParams2
 * into ButtonSettings and detail text, localizing them when asked. Every property setter that
 * changes the layout ends with ResizeContentArea, which works out the content and frame heights
 * from the detail text's preferred height and the number of visible buttons. A button click runs
 * the caller's action, then hides or dismisses the dialog according to CancelMode, then plays the
 * button's sound.
 */
using System;
using Jalvabex.Controllers;
using Jalvabex.Localizations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using USnd;

namespace Jalvabex.Apps
{
    public class AlertDialog : Dialog
    {
        #region  ** variables **
        /// <summary>
        /// Prefab path loaded by SetContent; the following child paths are searched under the
        /// content transform, so the prefab must contain objects at exactly these paths or
        /// GetDialogComponents will fail.
        /// </summary>
        protected const string _RESOURCE_LOCATION_ALERT_DIALOG_GAME_OBJECT = "Prefab/Common/Dialog/AlertDialogContent";
        protected const string _LOCATION_DETAIL = "Detail";
        protected const string _LOCATION_BUTTONS = "Buttons";
        protected const string _LOCATION_POSITIVE = "Buttons/ButtonPositive";
        protected const string _LOCATION_NEUTRAL = "Buttons/ButtonNeutral";
        protected const string _LOCATION_NEGATIVE = "Buttons/ButtonNegative";
        protected const string _LOCATION_POSITIVE_LABEL = "Buttons/ButtonPositive/Label";
        protected const string _LOCATION_NEUTRAL_LABEL = "Buttons/ButtonNeutral/Label";
        protected const string _LOCATION_NEGATIVE_LABEL = "Buttons/ButtonNegative/Label";
        /// <summary>
        /// Fixed height used for each button row when working out the buttons area.
        /// </summary>
        private const float BUTTON_HEIGHT = 34f;
        private Graphic graphic;
        protected GameObject ButtonsGameObject;
        protected RectTransform ButtonsRectTransform;
        protected HorizontalLayoutGroup ButtonsHorizontalLayout;
        protected VerticalLayoutGroup ButtonsVerticalLayout;
        protected GameObject PositiveGameObject;
        protected Button PositiveButton;
        protected Text PositiveLabelText;
        protected GameObject NeutralGameObject;
        protected Button NeutralButton;
        protected Text NeutralLabelText;
        protected GameObject NegativeGameObject;
        protected Button NegativeButton;
        protected Text NegativeLabelText;
        protected Text DetailText;
        /// <summary>
        /// Frame and content heights captured in GetDialogComponents before any resizing;
        /// ResizeContentArea adds the text and button heights to these bases.
        /// </summary>
        private float dialogMinimumHeight;
        private float contentMinimumHeight;
        /// <summary>
        /// Inspector-editable setup, read once in Awake and converted into ButtonSettings and
        /// Detail.
        /// </summary>
        [Serializable]
        public class AlertDialogInitParams
        {
            [TextArea(3, 10)]
            public string Detail;
            public bool ShouldUseLocalization;
            public ButtonsOrientationType ButtonsOrientation;
            [Serializable]
            public class ButtonInitParams
            {
                public bool Enabled = true;
                public string Label = string.Empty;
                /// <summary>
                /// Serialized UnityEvent; Awake wraps it in a plain delegate so it can be stored as
                /// ButtonSettings.OnClick.
                /// </summary>
                public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();
                public string SE = "se_sys_menu_entr";
                /// <summary>
                /// Applied only when ShouldOverrideButtonColor is set; otherwise Awake passes a
                /// null colour and the button keeps its image colour.
                /// </summary>
                public Color Color;
                public bool ShouldUseLocalization;
                public bool ShouldOverrideButtonColor;
            }
            public ButtonInitParams PositiveButtonInitParams = new ButtonInitParams();
            public ButtonInitParams NeutralButtonInitParams = new ButtonInitParams();
            public ButtonInitParams NegativeButtonInitParams = new ButtonInitParams();
        }
        public enum ButtonsOrientationType
        {
            Horizontal,
            Vertical
        }
        /// <summary>
        /// Awake reads this, so values must be set in the inspector or before Awake runs.
        /// </summary>
        public AlertDialogInitParams InitParams2 = new AlertDialogInitParams();
        /// <summary>
        /// Runtime description of one button; assigning it to a button property applies it to the
        /// UI immediately.
        /// </summary>
        public class ButtonSettings
        {
            /// <summary>
            /// Copies every setting; with a null argument nothing is assigned, so SE, label, action
            /// and colour stay null and seAction is never built.
            /// </summary>
            public ButtonSettings(ButtonSettings btnSettings)
            {
                if (btnSettings == null)
                    return;
                
                Enabled = btnSettings.Enabled;
                Label = btnSettings.Label;
                SE = btnSettings.SE;
                OnClick = btnSettings.OnClick;
                Color = btnSettings.Color;
            }
            /// <summary>
            /// Defaults to an enabled button with an empty label, no action, the default sound cue
            /// and no colour override.
            /// </summary>
            public ButtonSettings() : this(true)
            {
            }
            /// <summary>
            /// action may be null, because the dialog checks for that when the button is pressed.
            /// A null color leaves the image colour unchanged.
            /// </summary>
            public ButtonSettings(bool isEnabled, string text = "", Action action = null, string cueID = "se_sys_menu_entr", Color? color = null)
            {
                Enabled = isEnabled;
                Label = text;
                SE = cueID;
                if(action != null)
                    OnClick = action;
                Color = color;
            }
            public bool Enabled { get; internal set; }
            public string Label { get; internal set; }
            public Color? Color { get; internal set; }
            /// <summary>
            /// Setting the cue rebuilds seAction, which reads the field when it runs, so the sound
            /// played is the cue current at click time.
            /// </summary>
            public string SE
            {
                get { return se; }
                internal set
                {
                    se = value;
                    seAction = delegate { AudioManager.Play(se); };
                }
            }
            string se;
            internal UnityAction seAction;
            public Action OnClick { get; internal set; }
        }
        private ButtonsOrientationType orientation;
        private ButtonSettings positiveButtonSettings;
        private ButtonSettings neutralButtonSettings;
        private ButtonSettings negativeButtonSettings;
        #endregion

        #region ** methods **
        /// <summary>
        /// The button and detail setters below use the component references from
        /// GetDialogComponents, so those must be filled in before this body runs.
        /// </summary>
        protected void Awake()
        {
            base.Awake();
            // Hides this object's own Graphic, if present, so only the content shows.
            if (graphic != null)
                graphic.enabled = false;

            this.transform.SetParent(DialogContentRootRectTransform);

            // Orientation is applied first so that the resizes triggered by the button setters use
            // the chosen layout.
            ButtonsOrientation = InitParams2.ButtonsOrientation;
            // The label is either used as given or treated as a localization key; the click
            // delegate invokes the serialized UnityEvent when the button is pressed.
            PositiveButtonSettings = new ButtonSettings
            (
                InitParams2.PositiveButtonInitParams.Enabled,
                InitParams2.PositiveButtonInitParams.ShouldUseLocalization ? LocalizationManager.Instance.GetValue(InitParams2.PositiveButtonInitParams.Label,false, "Undefined") : InitParams2.PositiveButtonInitParams.Label,
                delegate {InitParams2.PositiveButtonInitParams.OnClick.Invoke();},
                InitParams2.PositiveButtonInitParams.SE,
                InitParams2.PositiveButtonInitParams.ShouldOverrideButtonColor ? InitParams2.PositiveButtonInitParams.Color : (Color?)null
            );
            NeutralButtonSettings = new ButtonSettings
            (
                InitParams2.NeutralButtonInitParams.Enabled,
                InitParams2.NeutralButtonInitParams.ShouldUseLocalization ? LocalizationManager.Instance.GetValue(InitParams2.NeutralButtonInitParams.Label,false, "Undefined") : InitParams2.NeutralButtonInitParams.Label,
                delegate {InitParams2.NeutralButtonInitParams.OnClick.Invoke();},
                InitParams2.NeutralButtonInitParams.SE,
                InitParams2.NeutralButtonInitParams.ShouldOverrideButtonColor ? InitParams2.NeutralButtonInitParams.Color : (Color?)null
            );
            NegativeButtonSettings = new ButtonSettings
            (
                InitParams2.NegativeButtonInitParams.Enabled,
                InitParams2.NegativeButtonInitParams.ShouldUseLocalization ? LocalizationManager.Instance.GetValue(InitParams2.NegativeButtonInitParams.Label,false, "Undefined") : InitParams2.NegativeButtonInitParams.Label,
                delegate {InitParams2.NegativeButtonInitParams.OnClick.Invoke();},
                InitParams2.NegativeButtonInitParams.SE,
                InitParams2.NegativeButtonInitParams.ShouldOverrideButtonColor ? InitParams2.NegativeButtonInitParams.Color : (Color?)null
            );

            // Detail is set last among the layout inputs, and its setter resizes once more with
            // the final text height.
            if (InitParams2.ShouldUseLocalization)
            {
                Detail = LocalizationManager.Instance.GetValue(InitParams2.Detail,false, "Undefined");
            }
            else
            {
                Detail = InitParams2.Detail;
            }
            CancelMode = InitParams.CancelMode;
        }

        /// <summary>
        /// Fills the cached references from the instantiated content by child path and records the
        /// starting heights used by ResizeContentArea.
        /// </summary>
        protected override void GetDialogComponents()
        {
            base.GetDialogComponents();

            graphic = GetComponent<Graphic>();
            DetailText = ContentRectTransform.FindChild(_LOCATION_DETAIL).GetComponent<Text>();
            ButtonsGameObject = ContentRectTransform.FindChild(_LOCATION_BUTTONS).gameObject;
            ButtonsRectTransform = ButtonsGameObject.GetComponent<RectTransform>();
            ButtonsHorizontalLayout = ButtonsGameObject.GetComponent<HorizontalLayoutGroup>();
            ButtonsVerticalLayout = ButtonsGameObject.GetComponent<VerticalLayoutGroup>();
            PositiveGameObject = ContentRectTransform.transform.FindChild(_LOCATION_POSITIVE).gameObject;
            NeutralGameObject = ContentRectTransform.transform.FindChild(_LOCATION_NEUTRAL).gameObject;
            NegativeGameObject = ContentRectTransform.transform.FindChild(_LOCATION_NEGATIVE).gameObject;
            PositiveButton = PositiveGameObject.GetComponent<Button>();
            NeutralButton = NeutralGameObject.GetComponent<Button>();
            NegativeButton = NegativeGameObject.GetComponent<Button>();
            PositiveLabelText = ContentRectTransform.transform.FindChild(_LOCATION_POSITIVE_LABEL).GetComponent<Text>();
            NeutralLabelText = ContentRectTransform.transform.FindChild(_LOCATION_NEUTRAL_LABEL).GetComponent<Text>();
            NegativeLabelText = ContentRectTransform.transform.FindChild(_LOCATION_NEGATIVE_LABEL).GetComponent<Text>();

            // These heights are read before any resize, so they form the base sizes to which text
            // and button heights are added.
            contentMinimumHeight = ContentRectTransform.rect.height;
            dialogMinimumHeight = DialogFrameRectTransform.rect.height;
        }

        /// <summary>
        /// Supplies the content object that the base Dialog works with; a new prefab instance is
        /// made for each dialog.
        /// </summary>
        protected override void SetContent()
        {
            ContentGameObject = Instantiate(Resources.Load(_RESOURCE_LOCATION_ALERT_DIALOG_GAME_OBJECT)) as GameObject;
        }

        /// <summary>
        /// Setting the text resizes the dialog because the text's preferred height changes.
        /// </summary>
        public virtual string Detail
        {
            get { return DetailText.text; }
            set
            {
                DetailText.text = value;
                ResizeContentArea();
            }
        }

        /// <summary>
        /// The value must not be null, since the setter reads its fields at once. Listeners are
        /// replaced, not added to, so assigning again does not stack handlers.
        /// </summary>
        public virtual ButtonSettings PositiveButtonSettings
        {
            get { return positiveButtonSettings; }
            set
            {
                positiveButtonSettings = value;
                PositiveGameObject.SetActive(positiveButtonSettings.Enabled);
                if (PositiveButton.onClick != null)
                    PositiveButton.onClick.RemoveAllListeners();
                // Listener order: the caller's action runs first, then the dialog hides or
                // dismisses, then the sound plays. The wrapper reads the field at click time, so a
                // later assignment takes effect without rebinding.
                PositiveButton.onClick.AddListener(delegate {if(positiveButtonSettings.OnClick != null)positiveButtonSettings.OnClick(); });
                PositiveButton.onClick.AddListener(OnButtonClicked);
                PositiveButton.onClick.AddListener(positiveButtonSettings.seAction);
                PositiveLabelText.text = positiveButtonSettings.Label;

                // With no colour the image keeps whatever colour it had before, including one set
                // by an earlier assignment.
                if (positiveButtonSettings.Color != null)
                    PositiveButton.image.color = (Color)PositiveButtonSettings.Color;

                ResizeContentArea();
            }
        }

        /// <summary>
        /// Same steps as PositiveButtonSettings, applied to the neutral button.
        /// </summary>
        public virtual ButtonSettings NeutralButtonSettings
        {
            get { return neutralButtonSettings; }
            set
            {
                neutralButtonSettings = value;
                NeutralGameObject.SetActive(neutralButtonSettings.Enabled);
                if (NeutralButton.onClick != null)
                    NeutralButton.onClick.RemoveAllListeners();
                NeutralButton.onClick.AddListener(delegate {if(neutralButtonSettings.OnClick != null) neutralButtonSettings.OnClick();});
                NeutralButton.onClick.AddListener(OnButtonClicked);
                NeutralButton.onClick.AddListener(neutralButtonSettings.seAction);
                NeutralLabelText.text = neutralButtonSettings.Label;
                if (neutralButtonSettings.Color != null)
                    NeutralButton.image.color = (Color)NeutralButtonSettings.Color;
                
                ResizeContentArea();
            }
        }

        /// <summary>
        /// Same steps as PositiveButtonSettings, applied to the negative button.
        /// </summary>
        public virtual ButtonSettings NegativeButtonSettings
        {
            get { return negativeButtonSettings; }
            set
            {
                negativeButtonSettings = value;
                NegativeGameObject.SetActive(negativeButtonSettings.Enabled);
                if (NegativeButton.onClick != null)
                    NegativeButton.onClick.RemoveAllListeners();
                NegativeButton.onClick.AddListener(delegate {if(negativeButtonSettings.OnClick != null) negativeButtonSettings.OnClick();});
                NegativeButton.onClick.AddListener(OnButtonClicked);
                NegativeButton.onClick.AddListener(negativeButtonSettings.seAction);
                NegativeLabelText.text = negativeButtonSettings.Label;

                if (negativeButtonSettings.Color != null)
                    NegativeButton.image.color = (Color)NegativeButtonSettings.Color;
                
                ResizeContentArea();
            }
        }

        /// <summary>
        /// Exactly one of the two layout groups is enabled at a time; the buttons area is then
        /// resized for the new arrangement.
        /// </summary>
        public virtual ButtonsOrientationType ButtonsOrientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                if (orientation == ButtonsOrientationType.Horizontal)
                {
                    ButtonsHorizontalLayout.enabled = true;
                    ButtonsVerticalLayout.enabled = false;
                }
                else
                {
                    ButtonsHorizontalLayout.enabled = false;
                    ButtonsVerticalLayout.enabled = true;
                }
                ResizeContentArea();
            }
        }
        /// <summary>
        /// Works out the buttons area height and grows the content and frame by the detail text's
        /// preferred height plus that amount.
        /// </summary>
        protected virtual void ResizeContentArea()
        {
            var buttonsHeight = 0f;
            // Horizontal buttons share one row, so the height is one button plus top and bottom
            // padding whenever any button is active, and zero when none is.
            if (ButtonsOrientation == ButtonsOrientationType.Horizontal)
            {
                if (PositiveGameObject.activeSelf || NeutralGameObject.activeSelf || NegativeGameObject.activeSelf)
                    buttonsHeight = BUTTON_HEIGHT + ButtonsVerticalLayout.padding.top + ButtonsVerticalLayout.padding.bottom;
            }
            else
            {
                // activeSelf counts each button's own active flag, which is what the setters
                // switch.
                var verticalPadding = ButtonsVerticalLayout.padding.top + ButtonsVerticalLayout.padding.bottom;
                var numberOfButtons = 0;
                numberOfButtons = PositiveGameObject.activeSelf ? numberOfButtons + 1 : numberOfButtons;
                numberOfButtons = NeutralGameObject.activeSelf ? numberOfButtons + 1 : numberOfButtons;
                numberOfButtons = NegativeGameObject.activeSelf ? numberOfButtons + 1 : numberOfButtons;
                // Example: three buttons, padding 10 top and 10 bottom, spacing 8 gives 3*34 + 20
                // + 8*2 = 138.
                buttonsHeight = (numberOfButtons * BUTTON_HEIGHT) + verticalPadding + (ButtonsVerticalLayout.spacing * (numberOfButtons - 1));
            }

            // Widths are kept as they are; only the heights change.
            ContentRectTransform.sizeDelta = new Vector2(ContentRectTransform.rect.width, contentMinimumHeight + DetailText.preferredHeight + buttonsHeight);
            // The buttons container gets a zero width delta and the computed height.
            ButtonsRectTransform.sizeDelta = new Vector2(0f ,buttonsHeight);
            DialogFrameRectTransform.sizeDelta = new Vector2(DialogFrameRectTransform.rect.width, dialogMinimumHeight + DetailText.preferredHeight + buttonsHeight);
        }

        /// <summary>
        /// Shared by every button; CancelMode set to Hide keeps the dialog for reuse, any other
        /// mode dismisses it.
        /// </summary>
        protected virtual void OnButtonClicked()
        {
            if (CancelMode == Dialog.CancelModeType.Hide)
                Hide();
            else
                Dismiss();
        }

        #region ** factory method **

        /// <summary>
        /// Creates a new GameObject and adds the component, which runs Awake with default
        /// InitParams2.
        /// </summary>
        public static AlertDialog Create()
        {
            var gameObject = new GameObject();
            return gameObject.AddComponent<AlertDialog>();
        }

        #endregion

        #endregion
    }
}
