/*
 * Runs the UI input layer. Initialize deactivates active EventSystem and input-module objects and
 * installs its own EventSystem, and Clear reverses this. Enqueue dispatches each event at once to
 * the listener and to a handler found by sender name or label, and also stores it in a locked work
 * queue. Each UpdateSystem turns mapped keys into pointer events, swaps the work queue with the
 * frame queue, updates per-frame UI state on senders, and passes the frame queue to frame
 * listeners.
 */
namespace LORBERIA {
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class UIEventData {
        public UIEvent ev;
        public UIObject sender;

        public BaseEventData baseEventData;

        public string message;
    }

    public class UIEventManager : SystemBase {
        /// <summary>
        /// GameObjects carrying these types are deactivated by Initialize, so only the manager's
        /// own EventSystem takes input.
        /// </summary>
        private static readonly System.Type[] SuspendEventSystemTypes = new System.Type[] {
                typeof(EventSystem),
                typeof(TouchInputModule),
                typeof(StandaloneInputModule),
        };

        /// <summary>
        /// Must run before Clear, which reads the list created here. Returns true in every path.
        /// </summary>
        public virtual bool Initialize(Camera camera, GameObject parent = null) {
            m_camera = camera;

            // hide existing event systems
            m_suspendedEventSystems = new List<GameObject>();
            foreach (var ty in SuspendEventSystemTypes) {
                // Only active objects are found, so objects that were already inactive are neither
                // recorded nor reactivated by Clear.
                Component[] list = Object.FindObjectsOfType(ty) as Component[];
                foreach (var c in list) {
                    GameObject go = c.gameObject;
                    // One GameObject often carries the EventSystem and both modules; this check
                    // records and deactivates it only once.
                    int index = m_suspendedEventSystems.IndexOf(go);
                    if (index >= 0) {
                        continue;
                    }
                    go.SetActive(false);
                    m_suspendedEventSystems.Add(go);
                }
            }

            m_currentEventSystem = new GameObject("EventSystem");
            if (parent != null) {
                m_currentEventSystem.transform.parent = parent.transform;
            }
            m_currentEventSystem.AddComponent<EventSystem>();
            m_currentEventSystem.AddComponent<TouchInputModule>();
            m_currentEventSystem.AddComponent<StandaloneInputModule>();

            return true;
        }

        /// <summary>
        /// Object.Destroy takes effect at the end of the frame, not immediately.
        /// </summary>
        public virtual bool Clear() {
            if (m_currentEventSystem != null) {
                Object.Destroy(m_currentEventSystem);
            }

            foreach (var go in m_suspendedEventSystems) {
                go.SetActive(true);
            }

            return true;
        }

        /// <summary>
        /// Per call, keys are emulated first, then the queues are swapped, then frame listeners
        /// receive the events gathered since the previous call.
        /// </summary>
        public virtual void UpdateSystem() {
            EmulateInput();

            FlipQueue();

            if (m_frameEventListener != null) {
                m_frameEventListener(m_eventQueue);
            }
        }

        /// <summary>
        /// Only the queue write is locked. The listener and then the handler run on the caller's
        /// thread, outside the lock, before this returns. Frame listeners see the event only after
        /// the next UpdateSystem.
        /// </summary>
        public void Enqueue(UIEventData data) {
            // thread-safe
            lock (this) {
                m_workEventQueue.Enqueue(data);
            }

            if (m_eventListener != null) {
                m_eventListener(data);
            }

            CallHandler(data);
        }

        /// <summary>
        /// True when the events swapped in by the latest UpdateSystem include an OnPointerDown.
        /// </summary>
        public bool HasInput() {
            return m_hasInput;
        }

        public Camera GetCamera() {
            return m_camera;
        }

        //// event listener

        public void AddEventListener(System.Action<UIEventData> listener) {
            m_eventListener += listener;
        }
        public void RemoveEventListener(System.Action<UIEventData> listener) {
            if (m_eventListener != null) {
                m_eventListener -= listener;
            }
        }

        public void AddFrameEventListener(System.Action<Queue<UIEventData>> listener) {
            m_frameEventListener += listener;
        }
        public void RemoveFrameEventListener(System.Action<Queue<UIEventData>> listener) {
            if (m_frameEventListener != null) {
                m_frameEventListener -= listener;
            }
        }

        //// event handler

        public void NewHandlerContext() {
            // Clears the current context in place; maps saved by PushHandlerContext and the global
            // map are untouched.
            m_handlerMap.Clear();
        }
        /// <summary>
        /// Saves the current context and starts an empty one. Each push needs a matching pop, since
        /// popping an empty stack throws.
        /// </summary>
        public void PushHandlerContext() {
            m_handlerStack.Push(m_handlerMap);
            m_handlerMap = new Dictionary<string, Dictionary<UIEvent, System.Action<UIEventData>>>();
        }
        public void PopHandlerContext() {
            m_handlerMap = m_handlerStack.Pop();
        }

        /// <summary>
        /// The key is a sender name or "label:" plus a label. Repeat calls for one key replace only
        /// the events given non-null actions. Global handlers are untouched by context changes.
        /// </summary>
        public void AddHandler(string key, System.Action<UIEventData> OnPointerClick = null, System.Action<UIEventData> OnStart = null,
                               System.Action<UIEventData> OnPointerDown = null, System.Action<UIEventData> OnPointerUp = null,
                               bool IsGlobal = false) {
            var map = (IsGlobal) ? m_globalHandlerMap : m_handlerMap;
            if (!map.ContainsKey(key)) {
                map[key] = new Dictionary<UIEvent, System.Action<UIEventData>>();
            }

            if (OnStart != null) {
                map[key][UIEvent.OnStart] = OnStart;
            }
            if (OnPointerClick != null) {
                map[key][UIEvent.OnPointerClick] = OnPointerClick;
            }
            if (OnPointerDown != null) {
                map[key][UIEvent.OnPointerDown] = OnPointerDown;
            }
            if (OnPointerUp != null) {
                map[key][UIEvent.OnPointerUp] = OnPointerUp;
            }
        }

        /// <summary>
        /// Expects a non-null sender. In the current context a name entry shadows a label entry. If
        /// "ok" has only OnStart and "label:btn" has OnPointerClick, a click from sender ok
        /// labelled btn skips the label handler and falls to the global map.
        /// </summary>
        public void CallHandler(UIEventData data) {
            string name = data.sender.name;
            string labelName = "label:" + data.sender.m_label;

            Dictionary<UIEvent, System.Action<UIEventData>> map = null;
            if (m_handlerMap.ContainsKey(name)) {
                map = m_handlerMap[name];
            } else if (m_handlerMap.ContainsKey(labelName)) {
                map = m_handlerMap[labelName];
            }

            if (map == null || !map.ContainsKey(data.ev)) {
                if (m_globalHandlerMap.ContainsKey(name)) {
                    map = m_globalHandlerMap[name];
                } else if (m_globalHandlerMap.ContainsKey(labelName)) {
                    map = m_globalHandlerMap[labelName];
                }
                if (map == null || !map.ContainsKey(data.ev)) {
                    return;
                }
            }
            map[data.ev](data);
        }

        //// input emulation

        public void SetInputEmulation(string keyName, UIObject uiObject) {
            // keyName is a key name as passed to Input.GetKeyDown.
            m_inputMap[keyName] = uiObject;
        }
        public void UnsetInputEmulation(string keyName) {
            m_inputMap.Remove(keyName);
        }

        /// <summary>
        /// The flag makes the next EmulateInput send the release sequence to every mapped object.
        /// </summary>
        public virtual void OnApplicationFocus(bool isFocus) {
            if (!isFocus) {
                // eat input in the next frame
                m_eatInputEmulationOnNextFrame = true;                
            }
        }

        private void EmulateInput() {
            m_inputRemoveList.Clear();

            // Entries with a null object are removed after the loop, since removing from a
            // dictionary while enumerating it throws.
            foreach (var kv in m_inputMap) {
                string name = kv.Key;
                UIObject uiObject = kv.Value;
                if (uiObject == null) {
                    m_inputRemoveList.Add(name);
                    continue;
                }

                // A press sends enter then down, and a release sends up, exit, then click.
                if (Input.GetKeyDown(name)) {
                    uiObject.Invoke(UIEvent.OnPointerEnter);
                    uiObject.Invoke(UIEvent.OnPointerDown);
                }

                if (Input.GetKeyUp(name) || m_eatInputEmulationOnNextFrame) {
                    uiObject.Invoke(UIEvent.OnPointerUp);
                    uiObject.Invoke(UIEvent.OnPointerExit);
                    uiObject.Invoke(UIEvent.OnPointerClick);
                }
            }

            foreach (var name in m_inputRemoveList) {
                m_inputMap.Remove(name);
            }

            m_eatInputEmulationOnNextFrame = false;
        }

        /// <summary>
        /// After the swap, Enqueue writes into an empty queue while this frame's events are read
        /// without the lock. Clearing the new work queue drops the events handed out on the
        /// previous call.
        /// </summary>
        private void FlipQueue() {
            // flip
            lock (this) {
                Queue<UIEventData> tmp = m_workEventQueue;
                m_workEventQueue = m_eventQueue;
                m_eventQueue = tmp;
                m_workEventQueue.Clear();
            }

            // clear last frame
            foreach (var ui in m_inputList) {
                ui.OnUpdateFrameUIState(null);
            }
            m_inputList.Clear();

            m_hasInput = false;
            foreach (var ev in m_eventQueue) {
                if (ev.sender == null) {
                    continue;
                }

                if (ev.ev == UIEvent.OnPointerDown) {
                    m_hasInput = true;
                }

                // Only senders returning true are kept for the reset on the next flip.
                if (ev.sender.OnUpdateFrameUIState(ev)) {
                    m_inputList.Add(ev.sender);
                }
            }
        }

        private Camera m_camera;

        private System.Action<UIEventData> m_eventListener;
        private System.Action<Queue<UIEventData>> m_frameEventListener;

        private GameObject m_currentEventSystem;
        private List<GameObject> m_suspendedEventSystems;

        /// <summary>
        /// Enqueue writes here under the lock; FlipQueue swaps this queue with m_eventQueue.
        /// </summary>
        private Queue<UIEventData> m_workEventQueue = new Queue<UIEventData>();
        private Queue<UIEventData> m_eventQueue = new Queue<UIEventData>();

        private Dictionary<string, Dictionary<UIEvent, System.Action<UIEventData>>> m_globalHandlerMap = new Dictionary<string, Dictionary<UIEvent, System.Action<UIEventData>>>();
        private Dictionary<string, Dictionary<UIEvent, System.Action<UIEventData>>> m_handlerMap = new Dictionary<string, Dictionary<UIEvent, System.Action<UIEventData>>>();
        private Stack<Dictionary<string, Dictionary<UIEvent, System.Action<UIEventData>>>> m_handlerStack = new Stack<Dictionary<string, Dictionary<UIEvent, System.Action<UIEventData>>>>();

        private Dictionary<string, UIObject> m_inputMap = new Dictionary<string, UIObject>();
        private List<string> m_inputRemoveList = new List<string>();
        private List<UIObject> m_inputList = new List<UIObject>();
        private bool m_hasInput = false;

        private bool m_eatInputEmulationOnNextFrame = false;
    }
}
