/*
 * Builds a dialog from a detail text and up to three buttons (positive, neutral, negative) on top
 * of Dialog. SetContent instantiates the content prefab, and GetDialogComponents finds the child
 * text, layout groups and buttons and records their starting heights. Awake then turns the
 * serialized InitParams2 into orientation, ButtonSettings and detail text. Each of those setters
 * calls ResizeContentArea, which rebuilds the content and frame heights from the recorded
 * minimums, the detail's preferred height and the space the visible buttons need. A click on any
 * button also closes the dialog through OnButtonClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using JALVABEX.Core;
using System;
using UnityEngine.Events;

namespace JALVABEX.App
{
	public class AlertDialog : Dialog
	{
		#region Define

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
		/// Height of one button in layout units, used only by ResizeContentArea. It is not read
		/// from the prefab, so it is assumed to equal the button prefab's height.
		/// </summary>
		private const float BUTTON_HEIGHT = 34.0f;

		public enum ButtonsOrientationType
		{
			Horizontal,
			Vertical
		}

		/// <summary>
		/// Inspector data that Awake copies once: later edits to labels, colors or enabled flags
		/// are not shown. The click wrappers built in Awake read each ButtonClickedEvent only when
		/// the button is pressed.
		/// </summary>
		[Serializable]
		public class AlertDialogInitParams
		{
			[TextArea(3,10)]
			public string Detail;
			public bool ShouldUseLocalization;
			public ButtonsOrientationType ButtonsOrientation;

			[Serializable]
			public class ButtonInitParams
			{
				public bool Enabled = true;
				public string Label = String.Empty;
				public bool ShouldUseLocalization;
				public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();
				/// <summary>
				/// Sound name that the SE setter wraps in a call to DNSound.PlayWithName.
				/// </summary>
				public string SE = "se_sys_menu_entr";
				/// <summary>
				/// Color is used only when this flag is set; otherwise Awake passes null and the
				/// button keeps its existing color.
				/// </summary>
				public bool ShouldOverrideButtonColor;
				public Color Color;
			}

			public ButtonInitParams PositiveButtonInitParams = new ButtonInitParams();
			public ButtonInitParams NeutralButtonInitParams = new ButtonInitParams();
			public ButtonInitParams NegativeButtonInitParams = new ButtonInitParams();
		}
		public AlertDialogInitParams InitParams2 = new AlertDialogInitParams();

		public class ButtonSettings
		{
			/// <summary>
			/// Copy constructor. A null source returns early and leaves every property at its
			/// default: Enabled false, Label, Color, OnClick and seAction null.
			/// </summary>
			public ButtonSettings(ButtonSettings btnSettings)
			{
				if(btnSettings == null)
				{
					return;
				}

				this.Enabled = btnSettings.Enabled;
				this.Label = btnSettings.Label;
				this.SE = btnSettings.SE;
				// Delegate Clone gives a separate delegate with the same invocation list, so the
				// copy runs the same handlers.
				this.OnClick = btnSettings.OnClick != null ? (Action)btnSettings.OnClick.Clone() : null;
				this.Color = btnSettings.Color;
			}

			/// <summary>
			/// Default settings: enabled, empty label, no callback, the default sound and no color
			/// override.
			/// </summary>
			public ButtonSettings()
				: this(true,String.Empty,null,"se_sys_menu_entr",null)
			{ }

			public ButtonSettings(
				bool enabled,
				string label = "",
				Action onClick = null,
				string se = "se_sys_menu_entr",
				Color? color = null
			)
			{
				this.Enabled = enabled;
				this.Label = label;
				this.SE = se;
				// A null onClick leaves OnClick null; the listener attached by the button setters
				// checks for null before calling it.
				if(onClick != null)this.OnClick = onClick;
				this.Color = color;
			}

			public bool Enabled
			{
				get;internal set;
			}

			public string Label
			{
				get;internal set;
			}

			public Color? Color
			{
				get;internal set;
			}

			/// <summary>
			/// Setting SE also rebuilds seAction, the UnityAction that the button setters attach to
			/// play the sound. The lambda reads the se field when it runs, so it plays the current
			/// name.
			/// </summary>
			public string SE
			{
				get
				{
					return se;
				}
				internal set
				{
					se = value;
					seAction = () =>
					{
						DNSound.PlayWithName(se);
					};
				}
			}
			private string se;
			internal UnityAction seAction;

			public Action OnClick
			{
				get;internal set;
			}
		}

		#endregion

		#region MonoBehaviour

		/// <summary>
		/// Hides the root Graphic and moves the dialog under DialogContentRootRectTransform.
		/// Orientation is applied before the button settings, so every resize triggered by those
		/// setters uses the correct layout group.
		/// </summary>
		protected void Awake()
		{
			base.Awake();

			if(graphic != null)
			{
				graphic.enabled = false;
			}

			this.transform.SetParent(DialogContentRootRectTransform);

			this.ButtonsOrientation = InitParams2.ButtonsOrientation;

			// The label goes through Localization.GetValue when its flag is set. A color is passed
			// only when the override flag is set. The wrapper calls the inspector event at click
			// time.
			PositiveButtonSettings = new ButtonSettings(
				InitParams2.PositiveButtonInitParams.Enabled,
				InitParams2.PositiveButtonInitParams.ShouldUseLocalization ? Localization.GetValue(InitParams2.PositiveButtonInitParams.Label) : InitParams2.PositiveButtonInitParams.Label,
				()=>{ InitParams2.PositiveButtonInitParams.OnClick.Invoke(); },
				InitParams2.PositiveButtonInitParams.SE,
				InitParams2.PositiveButtonInitParams.ShouldOverrideButtonColor ? InitParams2.PositiveButtonInitParams.Color : (Color?)null
			);

			NeutralButtonSettings = new ButtonSettings(
				InitParams2.NeutralButtonInitParams.Enabled,
				InitParams2.NeutralButtonInitParams.ShouldUseLocalization ? Localization.GetValue(InitParams2.NeutralButtonInitParams.Label) : InitParams2.NeutralButtonInitParams.Label,
				()=>{ InitParams2.NeutralButtonInitParams.OnClick.Invoke(); },
				InitParams2.NeutralButtonInitParams.SE,
				InitParams2.NeutralButtonInitParams.ShouldOverrideButtonColor ? InitParams2.NeutralButtonInitParams.Color : (Color?)null
			);

			NegativeButtonSettings = new ButtonSettings(
				InitParams2.NegativeButtonInitParams.Enabled,
				InitParams2.NegativeButtonInitParams.ShouldUseLocalization ? Localization.GetValue(InitParams2.NegativeButtonInitParams.Label) : InitParams2.NegativeButtonInitParams.Label,
				()=>{ InitParams2.NegativeButtonInitParams.OnClick.Invoke(); },
				InitParams2.NegativeButtonInitParams.SE,
				InitParams2.NegativeButtonInitParams.ShouldOverrideButtonColor ? InitParams2.NegativeButtonInitParams.Color : (Color?)null
			);

			PositiveButton.onClick.AddListener(OnButtonClicked);
			NeutralButton.onClick.AddListener(OnButtonClicked);
			NegativeButton.onClick.AddListener(OnButtonClicked);

			if(InitParams2.ShouldUseLocalization)
			{
				Detail = Localization.GetValue(InitParams2.Detail);
			}
			else
			{
				Detail = InitParams2.Detail;
			}

			// Copies CancelMode from the base InitParams; OnButtonClicked uses it to choose
			// between hiding and dismissing.
			this.CancelMode = InitParams.CancelMode;
		}
		#endregion

		#region Protected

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
		/// Heights measured from the unfilled prefab. ResizeContentArea always adds to these, never
		/// to the current size, so repeated resizes do not pile up.
		/// </summary>
		private float dialogMinimumHeight;
		private float contentMinimumHeight;

		private ButtonsOrientationType orientation;
		private ButtonSettings positiveButtonSettings;
		private ButtonSettings neutralButtonSettings;
		private ButtonSettings negativeButtonSettings;

		#endregion

		#region Override

		protected override void GetDialogComponents()
		{
			base.GetDialogComponents();

			graphic = GetComponent<Graphic>();

			// The paths are relative to the content root. The prefab must contain each of them, or
			// the lookup yields null and the following GetComponent call throws.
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

			// Recorded before any detail text or buttons change the size; these are the base
			// heights used by ResizeContentArea.
			contentMinimumHeight = ContentRectTransform.rect.height;
			dialogMinimumHeight = DialogFrameRectTransform.rect.height;
		}

		protected override void SetContent()
		{
			// The loaded prefab is instantiated as the dialog's content object.
			ContentGameObject = (GameObject)Instantiate( (GameObject)Resources.Load(_RESOURCE_LOCATION_ALERT_DIALOG_GAME_OBJECT) );
		}
		#endregion

		#region Public

		public virtual string Detail
		{
			get
			{
				return DetailText.text;
			}
			set
			{
				DetailText.text = value;
				// The resize is needed because the text's preferredHeight changes with its
				// content.
				ResizeContentArea();
			}
		}

		public virtual ButtonSettings PositiveButtonSettings
		{
			get
			{
				return positiveButtonSettings;
			}
			set
			{
				positiveButtonSettings = value;

				// Inactive buttons are left out of ResizeContentArea's height calculation.
				PositiveGameObject.SetActive(positiveButtonSettings.Enabled);
				// Clearing all listeners lets this setter run repeatedly without stacking
				// handlers. Listeners then run in this order: the user callback, OnButtonClicked
				// to close the dialog, then the sound.
				if(PositiveButton.onClick != null)PositiveButton.onClick.RemoveAllListeners();
				// The lambda reads the field at click time, so it always calls the OnClick of the
				// settings assigned most recently.
				PositiveButton.onClick.AddListener(() => { if(positiveButtonSettings.OnClick != null)positiveButtonSettings.OnClick(); });
				PositiveButton.onClick.AddListener(OnButtonClicked);
				PositiveButton.onClick.AddListener(positiveButtonSettings.seAction);
				PositiveLabelText.text = positiveButtonSettings.Label;
				// Without a color, the button keeps whatever color it had before, including one
				// set by earlier settings.
				if(positiveButtonSettings.Color.HasValue)
				{
					PositiveButton.image.color = PositiveButtonSettings.Color.Value;
				}

				ResizeContentArea();
			}
		}

		public virtual ButtonSettings NeutralButtonSettings
		{
			get
			{
				return neutralButtonSettings;
			}
			set
			{
				neutralButtonSettings = value;

				// Same wiring as the positive button: visibility, listener reset, callback, close,
				// sound, label, optional color, then a resize.
				NeutralGameObject.SetActive(neutralButtonSettings.Enabled);
				if(NeutralButton.onClick != null)NeutralButton.onClick.RemoveAllListeners();
				NeutralButton.onClick.AddListener(() => { if(neutralButtonSettings.OnClick != null)neutralButtonSettings.OnClick(); });
				NeutralButton.onClick.AddListener(OnButtonClicked);
				NeutralButton.onClick.AddListener(neutralButtonSettings.seAction);
				NeutralLabelText.text = neutralButtonSettings.Label;
				if(neutralButtonSettings.Color.HasValue)
				{
					NeutralButton.image.color = NeutralButtonSettings.Color.Value;
				}

				ResizeContentArea();
			}
		}

		public virtual ButtonSettings NegativeButtonSettings
		{
			get
			{
				return negativeButtonSettings;
			}
			set
			{
				negativeButtonSettings = value;

				// Same wiring as the positive button, applied to the negative button's objects.
				NegativeGameObject.SetActive(negativeButtonSettings.Enabled);
				if(NegativeButton.onClick != null)NegativeButton.onClick.RemoveAllListeners();
				NegativeButton.onClick.AddListener(() => { if(negativeButtonSettings.OnClick != null)negativeButtonSettings.OnClick(); });
				NegativeButton.onClick.AddListener(OnButtonClicked);
				NegativeButton.onClick.AddListener(negativeButtonSettings.seAction);
				NegativeLabelText.text = negativeButtonSettings.Label;
				if(negativeButtonSettings.Color.HasValue)
				{
					NegativeButton.image.color = NegativeButtonSettings.Color.Value;
				}

				ResizeContentArea();
			}
		}

		public virtual ButtonsOrientationType ButtonsOrientation
		{
			get
			{
				return orientation;
			}

			set
			{
				orientation = value;

				// Only one of the two layout groups is enabled at a time, so the buttons are
				// arranged in a single row or a single column.
				if(orientation == ButtonsOrientationType.Horizontal)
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
		/// Adds AlertDialog to a new empty GameObject. The component's Awake runs with the default
		/// InitParams2 values.
		/// </summary>
		public static AlertDialog Create()
		{
			GameObject gameObject = new GameObject();
			return gameObject.AddComponent<AlertDialog>();
		}
		#endregion

		#region Private

		protected virtual void ResizeContentArea()
		{
			float buttonsContentHeight = 0;

			// Horizontal layout: one row of BUTTON_HEIGHT plus the vertical layout group's top and
			// bottom padding when any button is active, otherwise no button space.
			if(ButtonsOrientation == ButtonsOrientationType.Horizontal)
			{
				if(PositiveGameObject.activeSelf || NeutralGameObject.activeSelf || NegativeGameObject.activeSelf)
				{
					buttonsContentHeight = BUTTON_HEIGHT + ButtonsVerticalLayout.padding.top + ButtonsVerticalLayout.padding.bottom;
				}
				else
				{
					buttonsContentHeight = 0;
				}			
			}

			else
			{
				float layoutPaddingY = ButtonsVerticalLayout.padding.top + ButtonsVerticalLayout.padding.bottom;
				int enabledButtons = 0;
				enabledButtons += PositiveGameObject.activeSelf ? 1 : 0;
				enabledButtons += NeutralGameObject.activeSelf ? 1 : 0;
				enabledButtons += NegativeGameObject.activeSelf ? 1 : 0;
				// Vertical layout example: with 3 active buttons, padding 10+10 and spacing 5, the
				// height is 3*34 + 20 + 5*2 = 132.
				buttonsContentHeight = enabledButtons * BUTTON_HEIGHT + layoutPaddingY + ButtonsVerticalLayout.spacing * (enabledButtons - 1);
			}

			// The width is kept. The height is the minimum plus the detail height plus the button
			// height; for example 100 + 40 + 132 = 272.
			ContentRectTransform.sizeDelta = new Vector2(ContentRectTransform.rect.width, contentMinimumHeight + DetailText.preferredHeight + buttonsContentHeight);
			// An x of 0 leaves the width equal to the span between the anchors.
			ButtonsRectTransform.sizeDelta = new Vector2(0, buttonsContentHeight);

			// The frame grows by the same detail and button amounts from its own recorded minimum.
			DialogFrameRectTransform.sizeDelta = new Vector2(DialogFrameRectTransform.rect.width, dialogMinimumHeight + DetailText.preferredHeight + buttonsContentHeight);
		}

		protected virtual void OnButtonClicked()
		{
			// CancelMode Hide calls Hide; any other mode calls Dismiss.
			if(CancelMode == CancelModeType.Hide)
			{
				Hide();
			}
			else
			{
				Dismiss();
			}
		}
		#endregion
	}
}
