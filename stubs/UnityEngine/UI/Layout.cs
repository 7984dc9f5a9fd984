// Engine stand-in: UnityEngine.UI layout (ILayoutElement, LayoutElement, LayoutGroup and its horizontal, vertical and
// grid kinds). Settings are kept and preferred sizes are summed from the children; children are not moved.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[SerializeField] private bool m_IgnoreLayout;
		[SerializeField] private float m_MinWidth = -1f;
		[SerializeField] private float m_MinHeight = -1f;
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;
		[SerializeField] private float m_FlexibleWidth = -1f;
		[SerializeField] private float m_FlexibleHeight = -1f;
		[SerializeField] private int m_LayoutPriority = 1;

		public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
		public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
		public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
		public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement
	{
		[SerializeField]
		protected RectOffset m_Padding = new RectOffset();

		[SerializeField]
		protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		public RectOffset padding
		{
			get { return m_Padding; }
			set { m_Padding = value; }
		}

		public TextAnchor childAlignment
		{
			get { return m_ChildAlignment; }
			set { m_ChildAlignment = value; }
		}

		protected RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>The active children that take part in layout.</summary>
		protected List<RectTransform> rectChildren
		{
			get
			{
				var children = new List<RectTransform>();
				for (int i = 0; i < transform.childCount; i++)
				{
					var child = transform.GetChild(i) as RectTransform;
					if (child == null || !child.gameObject.activeInHierarchy)
					{
						continue;
					}
					bool ignored = false;
					foreach (var component in child.GetComponents<Component>())
					{
						var ignorer = component as ILayoutIgnorer;
						var behaviour = component as Behaviour;
						if (ignorer != null && ignorer.ignoreLayout && (behaviour == null || behaviour.isActiveAndEnabled))
						{
							ignored = true;
						}
					}
					if (!ignored)
					{
						children.Add(child);
					}
				}
				return children;
			}
		}

		protected float paddingHorizontal
		{
			get { return m_Padding == null ? 0f : m_Padding.left + m_Padding.right; }
		}

		protected float paddingVertical
		{
			get { return m_Padding == null ? 0f : m_Padding.top + m_Padding.bottom; }
		}

		/// <summary>
		/// Empty here, and the size getters below compute from the children on every read; Unity
		/// fills stored totals in these calls and its getters return those totals.
		/// </summary>
		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth { get { return paddingHorizontal; } }
		public virtual float preferredWidth { get { return paddingHorizontal; } }
		/// <summary>
		/// Always -1 here for every group; Unity sums the children's flexible sizes, and a
		/// horizontal or vertical group with child force expand on that axis counts each child as
		/// at least 1.
		/// </summary>
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float minHeight { get { return paddingVertical; } }
		public virtual float preferredHeight { get { return paddingVertical; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }

		/// <summary>
		/// Empty here, so children keep their positions and sizes; Unity's groups place and size
		/// the children in these calls.
		/// </summary>
		public virtual void SetLayoutHorizontal()
		{
		}

		public virtual void SetLayoutVertical()
		{
		}

		/// <summary>
		/// A child's preferred size on an axis (0 horizontal, 1 vertical), as Unity's LayoutUtility picks it: among its
		/// enabled layout elements the highest priority with a value of 0 or more wins, ties take the larger, and the
		/// result is at least the minimum size.
		/// </summary>
		protected static float GetPreferredSize(RectTransform child, int axis)
		{
			float min = GetLayoutProperty(child, e => axis == 0 ? e.minWidth : e.minHeight);
			float preferred = GetLayoutProperty(child, e => axis == 0 ? e.preferredWidth : e.preferredHeight);
			return Mathf.Max(min, preferred);
		}

		private static float GetLayoutProperty(RectTransform child, System.Func<ILayoutElement, float> property)
		{
			float result = 0f;
			int bestPriority = int.MinValue;
			foreach (var component in child.GetComponents<Component>())
			{
				var element = component as ILayoutElement;
				if (element == null)
				{
					continue;
				}
				var behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				int priority = element.layoutPriority;
				if (priority < bestPriority)
				{
					continue;
				}
				float value = property(element);
				if (value < 0f)
				{
					continue;
				}
				if (priority > bestPriority)
				{
					result = value;
					bestPriority = priority;
				}
				else if (value > result)
				{
					result = value;
				}
			}
			return result;
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;
		[SerializeField] protected bool m_ChildForceExpandWidth = true;
		[SerializeField] protected bool m_ChildForceExpandHeight = true;
		[SerializeField] protected bool m_ChildControlWidth = true;
		[SerializeField] protected bool m_ChildControlHeight = true;

		public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
		public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
		public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
		public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
		public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

		/// <summary>Along the layout axis the children's sizes and spacing add up; across it the largest child counts.</summary>
		protected float CalcPreferredAlongAxis(int axis, bool isVertical)
		{
			bool alongOtherAxis = isVertical ^ (axis == 1);
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			float total = axis == 0 ? paddingHorizontal : paddingVertical;
			List<RectTransform> children = rectChildren;
			float sum = 0f;
			float largest = 0f;
			foreach (var child in children)
			{
				float size = controlSize ? GetPreferredSize(child, axis) : (axis == 0 ? child.sizeDelta.x : child.sizeDelta.y);
				sum += size;
				largest = Mathf.Max(largest, size);
			}
			if (alongOtherAxis)
			{
				return total + largest;
			}
			if (children.Count > 0)
			{
				sum += m_Spacing * (children.Count - 1);
			}
			return total + sum;
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		/// <summary>
		/// Minimum equals preferred here, in both horizontal and vertical groups; Unity sums the
		/// children's minimum sizes for the minimum, which can be smaller than the preferred total.
		/// </summary>
		public override float minWidth { get { return preferredWidth; } }
		public override float preferredWidth { get { return CalcPreferredAlongAxis(0, false); } }
		public override float minHeight { get { return preferredHeight; } }
		public override float preferredHeight { get { return CalcPreferredAlongAxis(1, false); } }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override float minWidth { get { return preferredWidth; } }
		public override float preferredWidth { get { return CalcPreferredAlongAxis(0, true); } }
		public override float minHeight { get { return preferredHeight; } }
		public override float preferredHeight { get { return CalcPreferredAlongAxis(1, true); } }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner
		{
			UpperLeft = 0,
			UpperRight = 1,
			LowerLeft = 2,
			LowerRight = 3
		}

		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public enum Constraint
		{
			Flexible = 0,
			FixedColumnCount = 1,
			FixedRowCount = 2
		}

		[SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
		[SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;
		[SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
		[SerializeField] protected int m_ConstraintCount = 2;

		public Corner startCorner { get { return m_StartCorner; } set { m_StartCorner = value; } }
		public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
		public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
		public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

		/// <summary>
		/// minWidth and minHeight are left to the base, so they are only the padding; Unity's grid
		/// uses the minimum column count for them, which is one column when Flexible, and its row
		/// count.
		/// </summary>
		public override float preferredWidth
		{
			get
			{
				int count = rectChildren.Count;
				int columns;
				if (m_Constraint == Constraint.FixedColumnCount)
				{
					columns = m_ConstraintCount;
				}
				else if (m_Constraint == Constraint.FixedRowCount)
				{
					columns = Mathf.CeilToInt(count / (float)m_ConstraintCount - 0.001f);
				}
				else
				{
					columns = Mathf.CeilToInt(Mathf.Sqrt(count));
				}
				return paddingHorizontal + (m_CellSize.x + m_Spacing.x) * columns - m_Spacing.x;
			}
		}

		public override float preferredHeight
		{
			get
			{
				int count = rectChildren.Count;
				int rows;
				if (m_Constraint == Constraint.FixedColumnCount)
				{
					rows = Mathf.CeilToInt(count / (float)m_ConstraintCount - 0.001f);
				}
				else if (m_Constraint == Constraint.FixedRowCount)
				{
					rows = m_ConstraintCount;
				}
				else
				{
					RectTransform rt = rectTransform;
					float width = rt != null ? rt.rect.width : 0f;
					int cellCountX = Mathf.Max(1, Mathf.FloorToInt((width - paddingHorizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
					rows = Mathf.CeilToInt(count / (float)cellCountX);
				}
				return paddingVertical + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
			}
		}
	}
}
