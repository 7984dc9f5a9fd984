// Engine stand-in: UnityEngine.UI.InputField. Setting text applies the line type and characterLimit, updates the
// label and placeholder, and fires onValueChanged; DeactivateInputField fires onEndEdit. No keyboard is read.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		public enum InputType
		{
			Standard,
			AutoCorrect,
			Password
		}

		public enum CharacterValidation
		{
			None,
			Integer,
			Decimal,
			Alphanumeric,
			Name,
			EmailAddress
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		private Text m_TextComponent;

		[SerializeField]
		private Graphic m_Placeholder;

		[SerializeField]
		private ContentType m_ContentType = ContentType.Standard;

		[SerializeField]
		private InputType m_InputType = InputType.Standard;

		[SerializeField]
		private char m_AsteriskChar = '*';

		[SerializeField]
		private LineType m_LineType = LineType.SingleLine;

		[SerializeField]
		private CharacterValidation m_CharacterValidation = CharacterValidation.None;

		[SerializeField]
		private int m_CharacterLimit;

		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		[SerializeField]
		private bool m_ReadOnly;

		[SerializeField]
		protected string m_Text = string.Empty;

		[NonSerialized]
		private bool m_HasFocus;

		public string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == value)
				{
					return;
				}
				// Unlike Unity, this setter does not filter the characters through
				// characterValidation, so a field set to CharacterValidation.Integer still keeps
				// letters set here.
				string input = value ?? string.Empty;
				input = input.Replace("\0", string.Empty);
				if (m_LineType == LineType.SingleLine)
				{
					input = input.Replace("\n", string.Empty).Replace("\t", string.Empty);
				}
				if (m_CharacterLimit > 0 && input.Length > m_CharacterLimit)
				{
					input = input.Substring(0, m_CharacterLimit);
				}
				m_Text = input;
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		// On a placeholder, the label and placeholder a prefab would have wired are the children Unity makes for a new
		// InputField: "Text" and "Placeholder".
		public Text textComponent
		{
			get
			{
				if (m_TextComponent == null)
				{
					m_TextComponent = PlaceholderParts.Child<Text>(this, "Text");
				}
				return m_TextComponent;
			}
			set { m_TextComponent = value; }
		}

		public Graphic placeholder
		{
			get
			{
				if (m_Placeholder == null)
				{
					// Unity's default placeholder is a Text; a graphic already on the child is kept.
					Transform child = PlaceholderParts.Find(this, "Placeholder");
					if (child != null)
					{
						Graphic[] graphics = child.GetComponents<Graphic>();
						m_Placeholder = graphics.Length > 0 ? graphics[0] : child.GetComponent<Text>();
					}
				}
				return m_Placeholder;
			}
			set { m_Placeholder = value; }
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			// Only stored here; Unity's setter also sets lineType, inputType and
			// characterValidation to match the content type, so a Password type gets the Password
			// input type.
			set { m_ContentType = value; }
		}

		public InputType inputType
		{
			get { return m_InputType; }
			set { m_InputType = value; }
		}

		public LineType lineType
		{
			get { return m_LineType; }
			set { m_LineType = value; }
		}

		public CharacterValidation characterValidation
		{
			get { return m_CharacterValidation; }
			set { m_CharacterValidation = value; }
		}

		public char asteriskChar
		{
			get { return m_AsteriskChar; }
			set { m_AsteriskChar = value; UpdateLabel(); }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
				{
					text = m_Text.Substring(0, m_CharacterLimit);
				}
			}
		}

		public bool readOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		public bool multiLine
		{
			get { return m_LineType != LineType.SingleLine; }
		}

		public bool isFocused
		{
			get { return m_HasFocus; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>The label shows the text (asterisks for a password); the placeholder shows only while it is empty.</summary>
		protected void UpdateLabel()
		{
			Text label = textComponent;
			if (label != null)
			{
				bool hidden = m_InputType == InputType.Password || m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
				label.text = hidden ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
			}
			Graphic shownWhenEmpty = placeholder;
			if (shownWhenEmpty != null)
			{
				shownWhenEmpty.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			// Focus is taken at once here; Unity only marks the field to activate on its next
			// update, so there isFocused stays false until then.
			m_HasFocus = true;
		}

		/// <summary>Ends editing: focus is lost and onEndEdit fires with the text.</summary>
		public void DeactivateInputField()
		{
			if (!m_HasFocus)
			{
				return;
			}
			m_HasFocus = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			if (!m_HasFocus)
			{
				ActivateInputField();
			}
			else
			{
				DeactivateInputField();
			}
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
