// Engine stand-in: UnityEngine.EventSystems.EventSystem (current, selection, drag threshold). No input is read.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		private GameObject m_FirstSelected;
		private bool m_sendNavigationEvents = true;
		private int m_DragThreshold = 10;
		[NonSerialized]
		private GameObject m_CurrentSelected;

		[NonSerialized]
		private bool m_SelectionGuard;

		[NonSerialized]
		private BaseEventData m_DummyData;

		/// <summary>The first enabled event system; null when there is none.</summary>
		public static EventSystem current
		{
			get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
			set
			{
				int index = m_EventSystems.IndexOf(value);
				// An unknown event system is ignored silently here; Unity's logs an error.
				if (index >= 0)
				{
					m_EventSystems.RemoveAt(index);
					m_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents
		{
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public BaseInputModule currentInputModule
		{
			get
			{
				// Unity returns the module its own update last activated; this stub picks the
				// first active module on the object on each read.
				foreach (var component in GetComponents<Component>())
				{
					var module = component as BaseInputModule;
					if (module != null && module.IsActive())
					{
						return module;
					}
				}
				return null;
			}
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		private BaseEventData baseEventDataCache
		{
			get
			{
				if (m_DummyData == null)
				{
					m_DummyData = new BaseEventData(this);
				}
				return m_DummyData;
			}
		}

		/// <summary>Sends OnDeselect to the old selection and OnSelect to the new one.</summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}

			m_SelectionGuard = true;
			if (selected == m_CurrentSelected)
			{
				m_SelectionGuard = false;
				return;
			}

			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, baseEventDataCache);
		}

		/// <summary>No pointer exists in the stand-in, so no pointer is over any object.</summary>
		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(PointerInputModule.kMouseLeftId);
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!m_EventSystems.Contains(this))
			{
				m_EventSystems.Add(this);
			}
		}

		protected override void OnDisable()
		{
			// Unity's also deactivates and forgets the current input module before removing
			// itself.
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		public override string ToString()
		{
			return "<b>Selected:</b>" + currentSelectedGameObject;
		}
	}
}
