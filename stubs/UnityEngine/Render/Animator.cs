// Part of the engine stand-in: Animator and AnimatorStateInfo; parameters are kept, a played state is finished at once;
// the animation events of its clips (prefab data) are sent to the object when their state has run their time.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal int m_Tag;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        public int nameHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public int tagHash { get { return m_Tag; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            if (m_FullPath == 0 && m_Name == 0) return false;
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == m_Tag;
        }
    }

    public class Animator : Behaviour
    {
        // A state counts as finished as soon as it is played; code tests "normalizedTime > 1".
        internal const float FinishedTime = 1.0001f;

        private struct LayerState
        {
            public int fullPath;
            public int shortName;
        }

        // Runtime state: an Instantiate copy starts with its own, as in Unity.
        [NonSerialized] private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        [NonSerialized] private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] private readonly Dictionary<int, LayerState> states = new Dictionary<int, LayerState>();
        [NonSerialized] private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private int highestLayer;

        /// <summary>
        /// Stand-in only: the animation events of the controller's clips, as prefab data. An event of state "" belongs to
        /// the entry state, which starts when the animator is enabled; another state starts when it is played or when a
        /// trigger of its name is set. Once the state has run the event's time (game seconds), the function is sent to the
        /// object as an animation event is (SendMessage with the string parameter).
        /// </summary>
        [Serializable]
        public class ClipEvent
        {
            public string state = "";
            public float time;
            public string functionName = "";
            public string stringParameter;
        }

        public List<ClipEvent> clipEvents = new List<ClipEvent>();
        [NonSerialized] private readonly List<(ClipEvent ev, float at)> pendingEvents = new List<(ClipEvent, float)>();
        [NonSerialized] private static readonly List<Animator> withEvents = new List<Animator>();

        public Animator()
        {
            speed = 1f;
        }

        private void OnEnable()
        {
            StartEvents("");
        }

        private void OnDisable()
        {
            pendingEvents.Clear();
        }

        private void StartEvents(string state)
        {
            if (clipEvents == null) return;
            foreach (var ev in clipEvents)
                if (ev.state == state) pendingEvents.Add((ev, Time.time + ev.time));
            if (pendingEvents.Count > 0 && !withEvents.Contains(this)) withEvents.Add(this);
        }

        /// <summary>Sends the events whose time has come (called once a frame by the host, after Update).</summary>
        internal static void SendDueEvents()
        {
            foreach (var animator in withEvents.ToArray())
            {
                if (animator != null && animator.enabled && animator.gameObject.activeInHierarchy)
                    foreach (var pending in animator.pendingEvents.ToArray())
                    {
                        if (Time.time < pending.at) continue;
                        animator.pendingEvents.Remove(pending);
                        animator.gameObject.SendMessage(pending.ev.functionName, pending.ev.stringParameter, SendMessageOptions.DontRequireReceiver);
                    }
                if (animator == null || animator.pendingEvents.Count == 0) withEvents.Remove(animator);
            }
        }

        public float speed { get; set; }

        public int layerCount { get { return highestLayer + 1; } }

        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            if (stateName == null) return; // null keeps the current state
            string fullPath = stateName;
            string shortName = stateName;
            int dot = stateName.LastIndexOf('.');
            if (dot >= 0)
                shortName = stateName.Substring(dot + 1);
            else
                fullPath = LayerName(layer) + "." + stateName;
            states[layer] = new LayerState { fullPath = StringToHash(fullPath), shortName = StringToHash(shortName) };
            if (layer > highestLayer) highestLayer = layer;
            StartEvents(shortName);
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Rebind()
        {
            states.Clear();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState state;
            states.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out state);
            return new AnimatorStateInfo
            {
                m_FullPath = state.fullPath,
                m_Name = state.shortName,
                m_NormalizedTime = FinishedTime,
            };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            // No transition is ever in progress.
            return new AnimatorStateInfo();
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            layerWeights[layerIndex] = weight;
            if (layerIndex > highestLayer) highestLayer = layerIndex;
        }

        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; bools.TryGetValue(id, out v); return v; }

        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; floats.TryGetValue(id, out v); return v; }

        public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; ints.TryGetValue(id, out v); return v; }

        public void SetTrigger(string name) { bools[StringToHash(name)] = true; StartEvents(name); }
        public void SetTrigger(int id) { bools[id] = true; }

        private static string LayerName(int layer)
        {
            return layer == 0 ? "Base Layer" : "Layer " + layer;
        }
    }
}
