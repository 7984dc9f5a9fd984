// Engine stand-in: UnityEngine.UI.ScrollRect. Keeps its settings, velocity and normalized position (0..1 per axis,
// stored as set; a change fires onValueChanged). Content is not moved: nothing is laid out or drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[SelectionBase]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		public enum ScrollbarVisibility
		{
			Permanent,
			AutoHide,
			AutoHideAndExpandViewport
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private RectTransform m_Content;

		[SerializeField]
		private bool m_Horizontal = true;

		[SerializeField]
		private bool m_Vertical = true;

		[SerializeField]
		private MovementType m_MovementType = MovementType.Elastic;

		[SerializeField]
		private float m_Elasticity = 0.1f;

		[SerializeField]
		private bool m_Inertia = true;

		[SerializeField]
		private float m_DecelerationRate = 0.135f;

		[SerializeField]
		private float m_ScrollSensitivity = 1f;

		[SerializeField]
		private RectTransform m_Viewport;

		[SerializeField]
		private Scrollbar m_HorizontalScrollbar;

		[SerializeField]
		private Scrollbar m_VerticalScrollbar;

		[SerializeField]
		private ScrollbarVisibility m_HorizontalScrollbarVisibility;

		[SerializeField]
		private ScrollbarVisibility m_VerticalScrollbarVisibility;

		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		[NonSerialized]
		private Vector2 m_Velocity;

		private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		[NonSerialized]
		private bool m_Dragging;

		// On a placeholder, parts the prefab would have wired are the children at Unity's default paths.
		public RectTransform content
		{
			get
			{
				if (m_Content == null)
				{
					m_Content = PlaceholderParts.Child<RectTransform>(this, "Viewport/Content");
				}
				return m_Content;
			}
			set { m_Content = value; }
		}

		public RectTransform viewport
		{
			get
			{
				if (m_Viewport == null)
				{
					m_Viewport = PlaceholderParts.Child<RectTransform>(this, "Viewport");
				}
				return m_Viewport;
			}
			set { m_Viewport = value; }
		}

		public Scrollbar horizontalScrollbar
		{
			get
			{
				if (m_HorizontalScrollbar == null)
				{
					m_HorizontalScrollbar = PlaceholderParts.Child<Scrollbar>(this, "Scrollbar Horizontal");
				}
				return m_HorizontalScrollbar;
			}
			set { m_HorizontalScrollbar = value; }
		}

		public Scrollbar verticalScrollbar
		{
			get
			{
				if (m_VerticalScrollbar == null)
				{
					m_VerticalScrollbar = PlaceholderParts.Child<Scrollbar>(this, "Scrollbar Vertical");
				}
				return m_VerticalScrollbar;
			}
			set { m_VerticalScrollbar = value; }
		}

		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
		public ScrollbarVisibility horizontalScrollbarVisibility { get { return m_HorizontalScrollbarVisibility; } set { m_HorizontalScrollbarVisibility = value; } }
		public ScrollbarVisibility verticalScrollbarVisibility { get { return m_VerticalScrollbarVisibility; } set { m_VerticalScrollbarVisibility = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector2 normalizedPosition
		{
			// Returns the stored value; Unity derives it from where the content sits in the
			// viewport and moves the content when it is set, so in Unity a read can differ from
			// what was set.
			get { return m_NormalizedPosition; }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { SetNormalizedPosition(value, 1); }
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			float current = axis == 0 ? m_NormalizedPosition.x : m_NormalizedPosition.y;
			if (current == value)
			{
				return;
			}
			if (axis == 0)
			{
				m_NormalizedPosition.x = value;
				m_Velocity.x = 0f;
			}
			else
			{
				m_NormalizedPosition.y = value;
				m_Velocity.y = 0f;
			}
			// Fires at once on each change; Unity raises onValueChanged from its late update when
			// the content position has changed.
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}

		public virtual void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		protected override void OnDisable()
		{
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
			{
				return;
			}
			m_Dragging = true;
		}

		/// <summary>
		/// Empty here, as is OnScroll; Unity moves the content by the drag or scroll delta and
		/// applies and decays velocity each frame, and this stub does none of that.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_Dragging = false;
		}

		public virtual void OnScroll(PointerEventData data)
		{
		}
	}
}
