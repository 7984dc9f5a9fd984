using System;
using System.IO;
using GameStart;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Boots the program as the start does, on a fresh device folder, and shuts the server down after.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

		protected void Prepare(bool serverUp = true) { GameHost.Prepare(DataDir, serverUp); }
		protected void Boot(bool serverUp = true) { GameHost.Boot(DataDir, serverUp); }

		protected static bool RunUntil(Func<bool> condition, int maxFrames = 3000) { return Host.RunUntil(condition, maxFrames); }

		public void Dispose()
		{
			GameHost.Shutdown();
			Host.Reset();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
