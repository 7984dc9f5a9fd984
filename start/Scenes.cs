using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace GameStart
{
	/// <summary>
	/// The scene builder: for each scene name the program loads, the scene's root objects and the manager
	/// component that the code says runs it. What a scene file would hold besides is blank placeholder content.
	/// </summary>
	public static class Scenes
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
		{
		};

		public static event Action<string> Unknown;

		public static void Build(string name)
		{
			if (builders.TryGetValue(name, out var build)) build();
			else Unknown?.Invoke(name);
		}

		/// <summary>A scene's canvas: the program moves its children under the Controller's content area.</summary>
		static GameObject Canvas(string name = "Canvas")
		{
			var go = Host.MakeSceneObject(name);
			go.AddComponent<Canvas>();
			return go;
		}
	}
}
