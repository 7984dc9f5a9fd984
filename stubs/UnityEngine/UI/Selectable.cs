// Engine stand-in: UnityEngine.UI.Selectable, ColorBlock and SpriteState. Keeps its settings and pointer state.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		[SerializeField] private Color m_NormalColor;
		[SerializeField] private Color m_HighlightedColor;
		[SerializeField] private Color m_PressedColor;
		[SerializeField] private Color m_DisabledColor;
		[SerializeField] private float m_ColorMultiplier;
		[SerializeField] private float m_FadeDuration;

		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
		public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
		public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
		public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					m_NormalColor = new Color32(255, 255, 255, 255),
					m_HighlightedColor = new Color32(245, 245, 245, 255),
					m_PressedColor = new Color32(200, 200, 200, 255),
					m_DisabledColor = new Color32(200, 200, 200, 128),
					m_ColorMultiplier = 1f,
					m_FadeDuration = 0.1f
				};
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		[SerializeField] private Sprite m_HighlightedSprite;
		[SerializeField] private Sprite m_PressedSprite;
		[SerializeField] private Sprite m_DisabledSprite;

		public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
		public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
		public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
	}

	/// <summary>
	/// Keeps interactable, transition, colours, sprite state and target graphic, and tracks pointer and selection
	/// state. Transitions are not played: nothing is drawn.
	/// </summary>
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour,
		IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		[SerializeField]
		private Transition m_Transition = Transition.ColorTint;

		[SerializeField]
		private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		[SerializeField]
		private SpriteState m_SpriteState;

		[SerializeField]
		private bool m_Interactable = true;

		// When no graphic was given, the graphic on this object is used: Unity's editor sets that one when the
		// component is added.
		[SerializeField]
		private Graphic m_TargetGraphic;

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		public Graphic targetGraphic
		{
			get
			{
				if (m_TargetGraphic == null)
				{
					m_TargetGraphic = GetComponent<Graphic>();
				}
				return m_TargetGraphic;
			}
			set { m_TargetGraphic = value; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			// Unlike Unity, this stub only stores the flag. Unity, when interactable is switched
			// off, also clears the EventSystem selection if this object holds it, and refreshes
			// the transition state.
			set { m_Interactable = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		[field: NonSerialized]
		protected bool isPointerInside { get; set; }

		[field: NonSerialized]
		protected bool isPointerDown { get; set; }

		[field: NonSerialized]
		protected bool hasSelection { get; set; }

		/// <summary>Interactable, and no CanvasGroup above it (up to one that ignores its parents) forbids it.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						stop = true;
					}
				}
				if (stop)
				{
					break;
				}
			}
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			isPointerDown = false;
		}

		protected override void OnDisable()
		{
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			base.OnDisable();
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
			{
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			// Unity also skips selecting when the navigation mode is None. This stub has no
			// navigation setting, so an interactable object is selected whenever an EventSystem
			// exists.
			if (IsInteractable() && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			isPointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
		}
	}
}
