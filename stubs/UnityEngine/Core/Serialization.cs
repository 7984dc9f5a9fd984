// Engine stand-in: what Unity's serializer does for the engine: default values of serialized fields,
// blank objects for placeholders, field copies for Instantiate, and JSON-backed ScriptableObject data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.StandIn
{
	internal static class SerializedData
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

		static bool IsEngineInternal(FieldInfo f)
		{
			return f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour)
				|| f.DeclaringType == typeof(MonoBehaviour) || f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(GameObject);
		}

		/// <summary>The fields Unity would serialize (for engine types: all their own state).</summary>
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			if (cache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
				{
					if (f.IsStatic || f.IsLiteral || IsEngineInternal(f)) continue;
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (t.Assembly == engine) { if (!f.IsInitOnly || !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f); continue; }
					if (f.IsInitOnly) continue;
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (!Serializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			cache[type] = list;
			return list;
		}

		static Type Element(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray && t.GetArrayRank() != 1) return false; // Unity serializes no multidimensional array
			var e = Element(t);
			if (e != null) return Element(e) == null && Serializable(e);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == engine && t.IsValueType) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
			if (t.Assembly == engine) return t.Name.Contains("Event") || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool PlainClass(Type t)
		{
			return !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && Element(t) == null && !t.IsAbstract;
		}

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); } catch { return null; }
		}

		static object EmptyCollection(Type t)
		{
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			return New(t);
		}

		/// <summary>Unity never leaves a serialized string, array, list or serializable class null.</summary>
		internal static void FillDefaults(object target)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.DeclaringType.Assembly == engine || f.FieldType.IsValueType || f.GetValue(target) != null) continue;
				if (f.FieldType == typeof(string)) f.SetValue(target, "");
				else if (Element(f.FieldType) != null) f.SetValue(target, EmptyCollection(f.FieldType));
				else if (PlainClass(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(target, New(f.FieldType));
			}
		}

		// How many blank fills are under way: a blank made for a field is itself filled, so references that go round
		// (a block's card whose block is that block) stop after a few levels.
		[ThreadStatic] static int fillDepth;

		/// <summary>A component made on a placeholder gets blank objects in its null serialized Object fields.</summary>
		internal static void FillBlanks(Component comp)
		{
			if (fillDepth > 3) return;
			fillDepth++;
			try
			{
				foreach (var f in SerializedFields(comp.GetType()))
				{
					if (f.DeclaringType.Assembly == engine || !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
					var cur = f.GetValue(comp) as Object;
					if (cur) continue;
					var blank = Blank(f.FieldType, f.Name, comp.gameObjectRef);
					if (blank != null) f.SetValue(comp, blank);
				}
			}
			finally { fillDepth--; }
		}

		internal static Object Blank(Type type, string name, GameObject owner)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var child = owner != null ? Host.FindChild(owner.transformRef, name)?.gameObjectRef : Host.MakePlaceholder(name);
				if (child == null) return null;
				if (type == typeof(GameObject)) return child;
				return child.GetComponent(type);
			}
			return BlankAsset(type, name);
		}

		/// <summary>A blank asset of a type (missing art is a blank placeholder).</summary>
		internal static Object BlankAsset(Type type, string name)
		{
			if (type.IsAbstract || type == typeof(Object)) return null;
			Object o = null;
			try
			{
				if (type.GetConstructor(Fields, null, Type.EmptyTypes, null) != null) o = (Object)Activator.CreateInstance(type, true);
				else if (type.GetConstructor(new[] { typeof(int), typeof(int) }) != null) o = (Object)Activator.CreateInstance(type, 2, 2);
				else o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
			catch (Exception) { return null; }
			if (o is ScriptableObject so) { FillDefaults(so); }
			if (o != null) o.name = name;
			return o;
		}

		internal static void CopyTransform(Transform src, Transform dst)
		{
			dst.localPosition = src.localPosition; dst.localRotation = src.localRotation; dst.localScale = src.localScale;
			if (src is RectTransform a && dst is RectTransform b)
			{
				b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; b.sizeDelta = a.sizeDelta;
			}
		}

		/// <summary>Instantiate's copy: serialized fields, references into the copied tree pointing at the copies.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			if (src is Behaviour sb && dst is Behaviour db) db.enabledFlag = sb.enabledFlag;
			if (src is Component sc && dst is Component dc) dc.awoken = false;
			foreach (var f in SerializedFields(src.GetType()))
			{
				var v = f.GetValue(src);
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				// An event field gets a new, empty event of its own type rather than a copy,
				// unlike Unity, whose Instantiate copies the event's persistent listeners into the
				// clone.
				if (v != null && IsEvent(v.GetType())) { f.SetValue(dst, New(v.GetType()) ?? v); continue; }
				f.SetValue(dst, CopyValue(v, map, f.DeclaringType.Assembly == engine));
			}
		}

		static bool IsEvent(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.Events.UnityEventBase") return true;
			return false;
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool engineField)
		{
			if (v == null) return null;
			var t = v.GetType();
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is string || (t.IsValueType && (t.IsPrimitive || t.IsEnum || t.Assembly == engine))) return v;
			if (v is Array arr)
			{
				var copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map, engineField), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)New(t);
				foreach (var e in (IList)v) list.Add(CopyValue(e, map, engineField));
				return list;
			}
			if (engineField || !t.IsDefined(typeof(SerializableAttribute), false) || IsEvent(t)) return v;
			var obj = New(t);
			if (obj == null) return v;
			CopyFields(v, obj, map);
			return obj;
		}

		// ---------------------------------------------------------------- JSON data of ScriptableObjects
		internal static void FromJson(object target, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (!json.TryGetProperty(f.Name, out var v) && !json.TryGetProperty(f.Name.TrimStart('@'), out v)) continue;
				try { f.SetValue(target, Convert(v, f.FieldType)); }
				catch (Exception e) { Debug.LogWarning("Resource data: field " + f.Name + ": " + e.Message); }
			}
		}

		internal static object Convert(JsonElement v, Type t)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			var e = Element(t);
			if (e != null)
			{
				var items = new List<object>();
				foreach (var x in v.EnumerateArray()) items.Add(Convert(x, e));
				if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
				var list = (IList)New(t);
				foreach (var x in items) list.Add(x);
				return list;
			}
			if (typeof(Object).IsAssignableFrom(t)) return v.ValueKind == JsonValueKind.String ? Host.PrefabObject(v.GetString(), t) ?? Resources.Load(v.GetString(), t) : null;
			var obj = t.IsValueType ? Activator.CreateInstance(t) : New(t);
			if (t.IsValueType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (v.TryGetProperty(f.Name, out var fv)) f.SetValue(obj, Convert(fv, f.FieldType));
				return obj;
			}
			FromJson(obj, v);
			return obj;
		}
	}
}
