using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using GameStart;
using Jalvabex.Controllers;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Boots the program as the start does, on a fresh device folder, and shuts the server down after.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

		/// <summary>The requests the server stand-in has had ("METHOD /path?query"), from the first Prepare on.</summary>
		protected readonly List<string> requests = new List<string>();

		/// <summary>Prepares the engine and a new server stand-in, whose requests are recorded.</summary>
		protected void Prepare(bool serverUp = true)
		{
			GameHost.Prepare(DataDir, serverUp);
			GameHost.Server.OnRequest += r => { lock (requests) requests.Add(r); };
		}

		protected void Boot(bool serverUp = true) { Prepare(serverUp); GameHost.Start(); }

		/// <summary>Whether a request so far contains that part.</summary>
		protected bool Requested(string part) { lock (requests) return requests.Exists(r => r.Contains(part)); }

		/// <summary>A click, then ten frames.</summary>
		protected static void Press(string path)
		{
			Assert.Null(Commands.Press(path));
			Host.RunFrames(10);
		}

		protected static bool RunUntil(Func<bool> condition, int maxFrames = 3000) { return Host.RunUntil(condition, maxFrames); }

		/// <summary>Whether an active object ends with that path (as the start's press command finds it).</summary>
		protected static bool Active(string path) { return Commands.FindActive(path) != null; }

		/// <summary>The text shown by the active object at that path.</summary>
		protected static string TextAt(string path)
		{
			var go = Commands.FindActive(path);
			var texts = go == null ? null : go.GetComponents<UnityEngine.UI.Text>();
			return texts == null || texts.Length == 0 ? null : texts[0].text;
		}

		/// <summary>
		/// A new device's Loader, once its download is done: the first-run caution about real-money purchases shows, a
		/// person presses its OK, then the Loader's Next.
		/// </summary>
		protected static void PassLoader()
		{
			const string caution = "Some items in this game can be bought with real money. Please take care when making purchases.";
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			Assert.True(RunUntil(() => TextAt("Detail") == caution));
			Commands.Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => TextAt("Detail") != caution));
			Commands.Press("Loader/buttonNext");
		}

		/// <summary>Boots a new device through the Loader to the title, until that button of it shows.</summary>
		protected void BootToTitle(string button)
		{
			Boot();
			PassLoader();
			Assert.True(RunUntil(() => Active("Title/" + button)));
		}

		/// <summary>Boots and waits until the Controller is up and its content loading runs (a page may open a screen then).</summary>
		protected void BootUntilRunning()
		{
			Boot();
			Assert.True(RunUntil(() => Controller.IsAvailable && Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running));
		}

		public void Dispose()
		{
			GameHost.Shutdown();
			Host.Reset();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}

		/// <summary>
		/// Runs the calling test in a fresh load context of the program (its own static state, as a fresh process
		/// would have), and says so: a test begins with <c>if (Isolated()) return;</c>.
		/// </summary>
		protected bool Isolated([CallerMemberName] string test = null)
		{
			if (AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default) return false;
			var context = new FreshProcess();
			try
			{
				var type = context.LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
				var instance = Activator.CreateInstance(type);
				try { type.GetMethod(test).Invoke(instance, null); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				finally { ((IDisposable)instance).Dispose(); }
			}
			finally { context.Unload(); }
			return true;
		}

		/// <summary>The program's own assemblies loaded anew; the framework and the test tools are shared.</summary>
		sealed class FreshProcess : AssemblyLoadContext
		{
			static readonly string[] own = { "UnityEngine", "Plugins", "Game", "GameServer", "Start", "Game.Tests" };
			public FreshProcess() : base(isCollectible: true) { }
			protected override Assembly Load(AssemblyName name)
			{
				if (Array.IndexOf(own, name.Name) < 0) return null;
				return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}
	}
}
