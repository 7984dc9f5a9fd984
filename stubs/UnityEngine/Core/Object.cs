// Engine stand-in: UnityEngine.Object, the base of every engine object (name, identity, Instantiate, Destroy).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId = 1;
		internal int instanceId = nextId++;
		internal static int NextId() { return nextId++; }
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.gameObjectRef != null ? c.gameObjectRef.objName : objName; }
			set { if (this is Component c && c.gameObjectRef != null) c.gameObjectRef.objName = value ?? ""; else objName = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }

		public override int GetHashCode() { return instanceId; }

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (other != null && o == null) return false;
			return Same(this, o);
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

		static bool Same(Object a, Object b)
		{
			bool aNull = !Alive(a), bNull = !Alive(b);
			if (aNull && bNull) return true;
			if (aNull || bNull) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		// Instantiate: GameObjects and components are copied with their whole hierarchy; other objects are copied field by field.
		public static Object Instantiate(Object original) { return Host.Clone(original, null, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Transform parent) { return Host.Clone(original, parent, false, default(Vector3), default(Quaternion), false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Host.Clone(original, parent, false, default(Vector3), default(Quaternion), instantiateInWorldSpace); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Host.Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) Host.ScheduleDestroy(obj, t); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) Host.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets argument is ignored in this stub, so the object is always
		/// destroyed; Unity refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub marks the root of any GameObject it is given, including a child; Unity
			// applies DontDestroyOnLoad only to root GameObjects and only logs a warning for a
			// child.
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Host.FindObjects(type, false)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		// As in Unity, the array's element type is the type asked for, so it casts to that array type.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Host.FindObjects(type, false);
			var array = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) array[i] = found[i];
			return array;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Host.FindObjects(typeof(T), false).ConvertAll(o => (T)o).ToArray(); }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Host.FindObjects(type, true).ToArray(); }

		internal object ShallowCopy() { return MemberwiseClone(); }
	}
}
