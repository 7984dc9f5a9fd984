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
	abstract class BuilderAttribute : Attribute
	{
		public readonly string Name;
		protected BuilderAttribute(string name) { Name = name; }
	}

	/// <summary>Builds the scene of that name.</summary>
	sealed class SceneAttribute : BuilderAttribute { public SceneAttribute(string name) : base(name) { } }

	/// <summary>Puts its content on the blank root of the prefab at that Resources path.</summary>
	sealed class PrefabAttribute : BuilderAttribute { public PrefabAttribute(string path) : base(path) { } }

	public static partial class Scenes
	{
		// Prefabs whose root component runs by itself: static methods marked [Prefab("Resources/path")] taking the blank root.
		static readonly Dictionary<string, Action<GameObject>> prefabs = Discover<PrefabAttribute, Action<GameObject>>();

		public static void BuildPrefab(string path, GameObject root)
		{
			if (prefabs.TryGetValue(path, out var build)) build(root);
		}

		// Each part's scenes sit in their own file (Scenes.<Part>.cs) as static methods marked [Scene("Name")].
		static readonly Dictionary<string, Action> builders = Discover<SceneAttribute, Action>();

		static Dictionary<string, T> Discover<TAttribute, T>() where TAttribute : BuilderAttribute where T : Delegate
		{
			var map = new Dictionary<string, T>();
			foreach (var m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				foreach (TAttribute a in m.GetCustomAttributes(typeof(TAttribute), false))
					map[a.Name] = (T)m.CreateDelegate(typeof(T));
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
