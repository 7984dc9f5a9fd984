// Engine stand-in: UnityEngine.EventSystems.ExecuteEvents, which calls a handler interface on an object's components.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			if ((data as T) == null)
			{
				throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
			}
			return data as T;
		}

		private static readonly EventFunction<IPointerEnterHandler> s_PointerEnterHandler = (handler, eventData) => handler.OnPointerEnter(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IPointerExitHandler> s_PointerExitHandler = (handler, eventData) => handler.OnPointerExit(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IPointerDownHandler> s_PointerDownHandler = (handler, eventData) => handler.OnPointerDown(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IPointerUpHandler> s_PointerUpHandler = (handler, eventData) => handler.OnPointerUp(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = (handler, eventData) => handler.OnPointerClick(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IInitializePotentialDragHandler> s_InitializePotentialDragHandler = (handler, eventData) => handler.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IBeginDragHandler> s_BeginDragHandler = (handler, eventData) => handler.OnBeginDrag(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IDragHandler> s_DragHandler = (handler, eventData) => handler.OnDrag(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IEndDragHandler> s_EndDragHandler = (handler, eventData) => handler.OnEndDrag(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IDropHandler> s_DropHandler = (handler, eventData) => handler.OnDrop(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IScrollHandler> s_ScrollHandler = (handler, eventData) => handler.OnScroll(ValidateEventData<PointerEventData>(eventData));
		private static readonly EventFunction<IUpdateSelectedHandler> s_UpdateSelectedHandler = (handler, eventData) => handler.OnUpdateSelected(eventData);
		private static readonly EventFunction<ISelectHandler> s_SelectHandler = (handler, eventData) => handler.OnSelect(eventData);
		private static readonly EventFunction<IDeselectHandler> s_DeselectHandler = (handler, eventData) => handler.OnDeselect(eventData);
		private static readonly EventFunction<IMoveHandler> s_MoveHandler = (handler, eventData) => handler.OnMove(ValidateEventData<AxisEventData>(eventData));
		private static readonly EventFunction<ISubmitHandler> s_SubmitHandler = (handler, eventData) => handler.OnSubmit(eventData);
		private static readonly EventFunction<ICancelHandler> s_CancelHandler = (handler, eventData) => handler.OnCancel(eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return s_PointerEnterHandler; } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return s_PointerExitHandler; } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_PointerDownHandler; } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return s_PointerUpHandler; } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClickHandler; } }
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return s_InitializePotentialDragHandler; } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return s_BeginDragHandler; } }
		public static EventFunction<IDragHandler> dragHandler { get { return s_DragHandler; } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return s_EndDragHandler; } }
		public static EventFunction<IDropHandler> dropHandler { get { return s_DropHandler; } }
		public static EventFunction<IScrollHandler> scrollHandler { get { return s_ScrollHandler; } }
		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get { return s_UpdateSelectedHandler; } }
		public static EventFunction<ISelectHandler> selectHandler { get { return s_SelectHandler; } }
		public static EventFunction<IDeselectHandler> deselectHandler { get { return s_DeselectHandler; } }
		public static EventFunction<IMoveHandler> moveHandler { get { return s_MoveHandler; } }
		public static EventFunction<ISubmitHandler> submitHandler { get { return s_SubmitHandler; } }
		public static EventFunction<ICancelHandler> cancelHandler { get { return s_CancelHandler; } }

		/// <summary>
		/// The components of an active object that implement T, in component order; a Behaviour counts only while
		/// it is active and enabled.
		/// </summary>
		private static List<T> GetEventList<T>(GameObject go) where T : IEventSystemHandler
		{
			var results = new List<T>();
			if (go == null || !go.activeInHierarchy)
			{
				return results;
			}
			foreach (var component in go.GetComponents<Component>())
			{
				if (!(component is T))
				{
					continue;
				}
				var behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				results.Add((T)(object)component);
			}
			return results;
		}

		/// <summary>Calls functor on every handler T of target; true when there was at least one.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var handlers = GetEventList<T>(target);
			foreach (var handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		/// <summary>Executes on root or the first parent that handles T; returns the object that handled it.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			if (root == null)
			{
				return null;
			}
			Transform t = root.transform;
			while (t != null)
			{
				if (Execute(t.gameObject, eventData, callbackFunction))
				{
					return t.gameObject;
				}
				t = t.parent;
			}
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetEventList<T>(go).Count != 0;
		}

		/// <summary>root or its nearest parent that can handle T; null when none can.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null)
			{
				return null;
			}
			Transform t = root.transform;
			while (t != null)
			{
				if (CanHandleEvent<T>(t.gameObject))
				{
					return t.gameObject;
				}
				t = t.parent;
			}
			return null;
		}
	}
}
