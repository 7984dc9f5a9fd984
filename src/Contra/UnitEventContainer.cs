/*
 * Keeps a list of controllers for each event type, keyed by the generic TEvent argument. Add
 * ignores a controller already in the list, and Remove leaves an emptied list in place.
 * GetControllers returns the live internal list, or null for a type never added, so callers must
 * check for null, and changes to the returned list change the container.
 */
using System;
using System.Collections.Generic;
namespace Contra
{
    public class UnitEventContainer : LORBERIA.SystemBase
    {
        private Dictionary<Type, List<UnitEventController>> m_container
            = new Dictionary<Type, List<UnitEventController>>();

        public UnitEventContainer()
        {

        }

        /// <summary>
        /// The key is the compile-time TEvent, so a controller is filed under its generic argument.
        /// </summary>
        public void Add<TEvent>(UnitEventController<TEvent> controller) where TEvent : UnitEvent
        {
            Type eventType = typeof(TEvent);
            List<UnitEventController> controllerList=null;

            if (m_container.ContainsKey(eventType))
            {
                controllerList = m_container[eventType];
                if (controllerList.Contains(controller))
                    return;
            }
            else
            {
                controllerList = new List<UnitEventController>();
                m_container[eventType] = controllerList;
            }

            controllerList.Add(controller);
        }

        public void Remove<TEvent>(UnitEventController<TEvent> controller) where TEvent : UnitEvent
        {
            Type eventType = typeof(TEvent);

            if (!m_container.ContainsKey(eventType))
            {
                return;
            }

            List<UnitEventController> controllerList = m_container[eventType];
            // Removes the first match; a controller that is not present is a no-op.
            controllerList.Remove(controller);
        }

        public void Clear()
        {
            m_container.Clear();
        }

        public List<UnitEventController> GetControllers<TEvent>() where TEvent: UnitEvent
        {
            Type eventType = typeof(TEvent);

            if (!m_container.ContainsKey(eventType))
            {
                return null;
            }

            // Returns the stored list itself, not a copy.
            return m_container[eventType];
        }
    }
}
