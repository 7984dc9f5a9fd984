using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Contra;
using GameStart;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class ZzScratch : GameTest
	{
		readonly ITestOutputHelper o;
		public ZzScratch(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Run()
		{
			Prepare();
			var sw = new StringWriter();
			Host.Logged += (t, m) => { if (t != LogType.Log) sw.WriteLine("[" + t + "] " + m); };
			var p = new ContraGameParam();
			p.gameTitle = "ContraGame";
			p.externalParam["EXTERNAL_APP_USER_ID"] = "1";
			p.externalParam["EXTERNAL_ASSETBUNDLE_URL"] = "";
			p.externalParam["EXTERNAL_ASSETBUNDLE_VERSION"] = 1;
			p.externalParam["EXTERNAL_SOUND_VOLUME_BGM"] = 0.5f;
			p.externalParam["EXTERNAL_SOUND_VOLUME_SE"] = 0.5f;
			p.gameCallback.callbackFinished = () => sw.WriteLine("CALLBACK finished");
			p.gameCallback.callbackError = e => sw.WriteLine("CALLBACK error " + e);
			ContraGame.StartGame(p);
			var c = new Commands(sw);
			foreach (var line in File.ReadAllLines("/tmp/gen/script.txt"))
			{
				sw.WriteLine("> " + line);
				if (line == "seq") { sw.WriteLine("seq " + ContraGameEngine.GetInstance()?.GetSequenceManager().GetNowSequence()?.GetType().Name); continue; }
				if (line.StartsWith("hold "))
				{
					var parts = line.Split(' ');
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1]);
					for (int i = 0; i < int.Parse(parts[2]); i++) { Input.Press(key); Host.RunFrames(1); }
					continue;
				}
				if (line == "player")
				{
					var pl = ContraGameEngine.GetCommonWork()?.Player;
					if (pl == null) { sw.WriteLine("no player"); continue; }
					var st = pl.GetPlayerStatus();
					sw.WriteLine($"player pos {pl.transform.position} vel {pl.GetComponent<Rigidbody2D>()?.velocity} ground {st.isGround} jump {st.isJump} lie {st.isLieDown}");
					continue;
				}
				c.Execute(line);
			}
			o.WriteLine(sw.ToString());
		}
	}
}
