// Engine stand-in: UnityEngine.UI.Scrollbar. value and size are kept in 0..1; a value change fires onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity's Scrollbar, which takes drag input and moves handleRect to show value and
	/// size, this stub takes no drag and never positions the handle. It only stores and clamps
	/// values.
	/// </summary>
	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private RectTransform m_HandleRect;

		[SerializeField]
		private Direction m_Direction = Direction.LeftToRight;

		[SerializeField]
		private float m_Value;

		[SerializeField]
		private float m_Size = 0.2f;

		[SerializeField]
		private int m_NumberOfSteps;

		[SerializeField]
		private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public RectTransform handleRect
		{
			get { return m_HandleRect; }
			set { m_HandleRect = value; }
		}

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		/// <summary>0..1; with numberOfSteps above 1 it reads back rounded to the nearest step.</summary>
		public float value
		{
			get
			{
				float val = m_Value;
				if (m_NumberOfSteps > 1)
				{
					val = MathF.Round(val * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				}
				return val;
			}
			set { Set(value); }
		}

		public float size
		{
			get { return m_Size; }
			set { m_Size = Mathf.Clamp01(value); }
		}

		public int numberOfSteps
		{
			get { return m_NumberOfSteps; }
			set
			{
				if (m_NumberOfSteps == value)
				{
					return;
				}
				m_NumberOfSteps = value;
				Set(m_Value);
			}
		}

		public ScrollEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private void Set(float input)
		{
			Set(input, true);
		}

		private void Set(float input, bool sendCallback)
		{
			float currentValue = value;
			m_Value = Mathf.Clamp01(input);
			if (currentValue == value)
			{
				return;
			}
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(value);
			}
		}
	}
}
