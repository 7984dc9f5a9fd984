// Engine stand-in: prefab assets written as data (a "<name>.prefab" file under the resources folder, JSON): a tree of
// named objects with their components and serialized field values. Resources.Load gives the asset; Instantiate copies it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.StandIn
{
	public static partial class Host
	{
		[ThreadStatic] static GameObject prefabRoot;

		/// <summary>
		/// Reads a prefab file. Each object: "name", "active" (default true), "rect" (a RectTransform; children inherit it),
		/// "placeholder" (blank content below it is made on demand), "position"/"rotation"/"scale" (local, [x,y,z]),
		/// "layer", "tag", "components" ([{"$type": full type name, field or property: value, ...}]) and "children".
		/// A field naming an object inside the prefab takes "./path/from/root" (the root itself is ".").
		/// </summary>
		internal static GameObject LoadPrefab(string file, string name)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			var values = new List<(Component, JsonElement)>();
			GameObject root;
			assetDepth++;
			try { root = MakePrefabObject(doc.RootElement, null, name, false, values); }
			finally { assetDepth--; }
			var outer = prefabRoot;
			prefabRoot = root;
			try
			{
				foreach (var (comp, json) in values) SetMembers(comp, json);
			}
			finally { prefabRoot = outer; }
			return root;
		}

		static GameObject MakePrefabObject(JsonElement json, Transform parent, string name, bool rect, List<(Component, JsonElement)> values)
		{
			if (json.TryGetProperty("name", out var n)) name = n.GetString();
			if (json.TryGetProperty("rect", out var r)) rect = r.GetBoolean();
			var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			if (parent != null) { suspend++; try { go.transformRef.SetParent(parent, false); } finally { suspend--; } }
			if (json.TryGetProperty("placeholder", out var ph)) go.IsPlaceholder = ph.GetBoolean();
			if (json.TryGetProperty("active", out var a)) go.activeSelfFlag = a.GetBoolean();
			if (json.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
			if (json.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
			if (json.TryGetProperty("position", out var p)) go.transformRef.localPosition = Vec(p);
			if (json.TryGetProperty("rotation", out var ro)) go.transformRef.localRotation = Quaternion.Euler(Vec(ro));
			if (json.TryGetProperty("scale", out var s)) go.transformRef.localScale = Vec(s);
			if (json.TryGetProperty("components", out var comps))
				foreach (var c in comps.EnumerateArray())
				{
					var type = FindType(c.GetProperty("$type").GetString());
					if (type == null) { Debug.LogError("Prefab " + name + ": no type " + c.GetProperty("$type").GetString()); continue; }
					var comp = go.GetComponent(type) is Component existing && existing.GetType() == type ? existing : AddComponent(go, type, false);
					if (comp != null) values.Add((comp, c));
				}
			if (json.TryGetProperty("children", out var children))
				foreach (var c in children.EnumerateArray()) MakePrefabObject(c, go.transformRef, "GameObject", rect, values);
			return go;
		}

		static void SetMembers(Component comp, JsonElement json)
		{
			SerializedData.FromJson(comp, json);
			foreach (var prop in json.EnumerateObject())
			{
				if (prop.Name == "$type") continue;
				var pi = comp.GetType().GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public);
				if (pi == null || !pi.CanWrite || pi.GetIndexParameters().Length > 0) continue;
				try { pi.SetValue(comp, SerializedData.Convert(prop.Value, pi.PropertyType)); }
				catch (Exception e) { Debug.LogWarning("Prefab data: " + comp.GetType().Name + "." + prop.Name + ": " + e.Message); }
			}
		}

		/// <summary>An object inside the prefab being read ("./path" from its root), or null when the value is no such path.</summary>
		internal static Object PrefabObject(string path, Type type)
		{
			if (prefabRoot == null || !(path == "." || path.StartsWith("./"))) return null;
			var t = path == "." ? prefabRoot.transformRef : FindChild(prefabRoot.transformRef, path.Substring(2));
			if (t == null) return null;
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObjectRef;
			return t.gameObjectRef.GetComponent(type);
		}

		static Vector3 Vec(JsonElement v)
		{
			var e = v.EnumerateArray().GetEnumerator();
			float Next() { return e.MoveNext() ? (float)e.Current.GetDouble() : 0f; }
			return new Vector3(Next(), Next(), Next());
		}

		/// <summary>The type of a full name in the game's assemblies (a prefab's or a resource's "$type"), or null.</summary>
		internal static Type FindType(string fullName)
		{
			foreach (var asm in Host.Assemblies())
			{
				var t = asm.GetType(fullName);
				if (t != null) return t;
			}
			return null;
		}
	}
}
