using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace GameStart
{
	/// <summary>
	/// The scene builder: for each scene name the program loads, the scene's root objects and the manager
	/// component that the code says runs it. What a scene file would hold besides is blank placeholder content.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	sealed class SceneAttribute : Attribute
	{
		public readonly string Name;
		public SceneAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	sealed class PrefabAttribute : Attribute
	{
		public readonly string Path;
		public PrefabAttribute(string path) { Path = path; }
	}

	public static partial class Scenes
	{
		// Prefabs whose root component runs by itself: static methods marked [Prefab("Resources/path")] taking the blank root.
		static readonly Dictionary<string, Action<GameObject>> prefabs = DiscoverPrefabs();

		static Dictionary<string, Action<GameObject>> DiscoverPrefabs()
		{
			var map = new Dictionary<string, Action<GameObject>>();
			foreach (var m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				foreach (PrefabAttribute a in m.GetCustomAttributes(typeof(PrefabAttribute), false))
					map[a.Path] = (Action<GameObject>)m.CreateDelegate(typeof(Action<GameObject>));
			return map;
		}

		public static void BuildPrefab(string path, GameObject root)
		{
			if (prefabs.TryGetValue(path, out var build)) build(root);
		}

		// Each part's scenes sit in their own file (Scenes.<Part>.cs) as static methods marked [Scene("Name")].
		static readonly Dictionary<string, Action> builders = Discover();

		static Dictionary<string, Action> Discover()
		{
			var map = new Dictionary<string, Action>();
			foreach (var m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				foreach (SceneAttribute a in m.GetCustomAttributes(typeof(SceneAttribute), false))
					map[a.Name] = (Action)m.CreateDelegate(typeof(Action));
			return map;
		}

		public static bool Exists(string name) { return builders.ContainsKey(name); }

		public static void Build(string name)
		{
			if (builders.TryGetValue(name, out var build)) build();
		}

		/// <summary>A scene's canvas: the program moves its children under the Controller's content area.</summary>
		internal static GameObject Canvas(string name = "Canvas")
		{
			var go = Host.MakeSceneObject(name);
			go.AddComponent<Canvas>();
			return go;
		}
	}
}
