// Engine stand-in: UnityEngine.GameObject, the scene-graph node holding components.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformRef;
		internal bool activeSelfFlag = true;
		internal bool dontDestroy;
		internal bool isAsset;            // a prefab or bundle asset: outside every scene, no life cycle
		internal string sceneName;

		/// <summary>Stand-in only: this object stands for unwritten scene or prefab content (see README).</summary>
		public bool IsPlaceholder { get; internal set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			transformRef = rect ? new RectTransform() : new Transform();
			transformRef.gameObjectRef = this;
			this.components.Add(transformRef);
			Host.Register(this);
			if (components != null)
				foreach (var t in components)
					if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform { get { return transformRef; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset) return false;
				for (var t = transformRef; t != null; t = t.parentRef)
					if (!t.gameObjectRef.activeSelfFlag) return false;
				return true;
			}
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(dontDestroy ? "DontDestroyOnLoad" : sceneName); } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			bool after = activeInHierarchy;
			if (before != after) Host.ActiveChanged(this, after);
		}
		[Obsolete] public void SetActiveRecursively(bool state) { SetActive(state); }

		/// <summary>
		/// A plain string comparison: an undefined tag just gives false, where Unity reports an
		/// error that the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Host.AddComponent(this, componentType, false); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			// On a placeholder, a missing component is made and added on demand, so this lookup
			// can change the object; Unity's GetComponent only returns null.
			if (IsPlaceholder && !destroyed) return Host.AddPlaceholderComponent(this, type);
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return ComponentsOf(typeof(T)).ConvertAll(c => (T)(object)c).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) { return ComponentsOf(type).ToArray(); }
		internal List<Component> ComponentsOf(Type type)
		{
			var list = new List<Component>();
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			return list;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (var c in Host.ComponentsInChildren(this, type, includeInactive)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Host.ComponentsInChildren(this, typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Host.ComponentsInChildren(this, type, includeInactive).ToArray(); }

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = transformRef; t != null; t = t.parentRef)
			{
				if (!t.gameObjectRef.activeInHierarchy) continue;
				foreach (var c in t.gameObjectRef.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = transformRef; t != null; t = t.parentRef)
			{
				if (!includeInactive && !t.gameObjectRef.activeInHierarchy) continue;
				foreach (var c in t.gameObjectRef.components) if (c is T x && !c.destroyed) list.Add(x);
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Host.SendMessage(this, methodName, value, options); }
		/// <summary>
		/// The options argument is ignored: each object up the chain is sent with
		/// DontRequireReceiver, so nothing is logged when no one receives, unlike Unity with
		/// RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (var t = transformRef; t != null; t = t.parentRef) Host.SendMessage(t.gameObjectRef, methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			// Options are ignored here too, so a message nobody receives logs nothing, where Unity
			// logs an error under RequireReceiver.
			foreach (var go in Host.Hierarchy(this, false)) Host.SendMessage(go, methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name) { return Host.FindGameObject(name); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in Host.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in Host.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
		/// <summary>
		/// Makes a bare object named after the type; Unity's primitive also gets a MeshFilter, a
		/// MeshRenderer and a collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
