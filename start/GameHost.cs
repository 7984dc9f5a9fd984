using System;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace GameStart
{
	/// <summary>
	/// The host's part of the program (what Unity does): it points the engine at the device folder and the
	/// resources, registers the scene builder, starts the game-server stand-in and makes the first scene.
	/// The start and the tests both boot through here.
	/// </summary>
	public static class GameHost
	{
		public const string FirstScene = "Controller";

		public static GameServer.Server Server { get; private set; }

		/// <summary>The folder the program's Resources.Load reads (src/Resources, copied beside the build).</summary>
		public static string ResourcesRoot
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		/// <summary>Prepares the engine and the server stand-in; the first scene is made by <see cref="Start"/>.</summary>
		public static void Prepare(string dataDir, bool serverUp = true)
		{
			Shutdown();
			Host.Reset();
			Host.DataRoot = dataDir;
			Host.ResourcesRoot = ResourcesRoot;
			Host.SceneBuilder = Scenes.Build;
			Host.SceneExists = Scenes.Exists;
			Host.PrefabBuilder = Scenes.BuildPrefab;
			var (prefix, dir) = ServerAddress();
			Server = new GameServer.Server(prefix, dir);
			// The server's accounts outlive a restart of the start: they sit beside the device's data.
			Server.AccountsFile = Path.Combine(dataDir, "server", "accounts.json");
			if (serverUp) Server.Start();
		}

		/// <summary>Makes the first scene, as Unity does when the app opens.</summary>
		public static void Start()
		{
			Host.BuildScene(FirstScene);
		}

		public static void Boot(string dataDir, bool serverUp = true)
		{
			Prepare(dataDir, serverUp);
			Start();
		}

		public static void Shutdown()
		{
			Server?.Dispose();
			Server = null;
		}

		/// <summary>The server address is the program's own setting: Resources/Prefab/Network/Data (its host and dir pieces).</summary>
		static (string prefix, string dir) ServerAddress()
		{
			var file = Path.Combine(ResourcesRoot, "Prefab", "Network", "Data.asset");
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			string Join(string field)
			{
				var s = "";
				foreach (var part in doc.RootElement.GetProperty(field).EnumerateArray()) s += part.GetString();
				return s;
			}
			return (Join("asd"), Join("add"));
		}
	}
}
