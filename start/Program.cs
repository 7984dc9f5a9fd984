using System;
using System.IO;
using UnityEngine.StandIn;

namespace GameStart
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Directory.GetCurrentDirectory(), "run", "device");
			for (int i = 0; i < args.Length; i++)
				if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
			var console = new Commands(Console.Out) { Verbose = Array.IndexOf(args, "--verbose") >= 0 };
			console.Attach();
			GameHost.Prepare(data);
			GameHost.Server.OnRequest += request => Console.WriteLine("[request] " + request);
			GameHost.Start();
			console.Loop(Console.In);
			GameHost.Shutdown();
			return 0;
		}
	}
}
