using System.Collections.Generic;
using GameStart;
using Xunit;

namespace Game.Tests
{
	public class HomeTests : GameTest
	{
		const string OpenHome = "dciapp://unity.open/?scene=Home&params=";
		/// <summary>The buttons of the dialog shown (a hidden one waits on the bottom layer until the next scene).</summary>
		const string Shown = "_LayerSystemOverlayTop/Dialog(Clone)/Frame/ContentRoot/AlertDialogContent(Clone)/Buttons/";

		/// <summary>Boots to the title, as a person does before a page opens a screen.</summary>
		protected void ToTitle(List<string> pages)
		{
			Prepare();
			WebView.UrlLoaded += url => pages.Add(url);
			GameHost.Start();
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			Commands.Press("Loader/buttonNext");
			// The title has finished loading when CONTINUE shows (after NEW): a page may open a screen then.
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonContinue")));
		}

		[Fact]
		public void HomeShowsThePlayerAndItsBannersOpenTheirLinks()
		{
			if (Isolated()) return;
			var pages = new List<string>();
			ToTitle(pages);
			Commands.Link(OpenHome);
			Assert.True(RunUntil(() => TextAt("Home/TextPlayerCallsign") == "Pilot"));
			Assert.Equal("EXP : 250 / 1000", TextAt("Home/TextExperience"));
			Assert.Equal("35", TextAt("Home/crystal"));
			Assert.Equal("！", TextAt("Home/badgeGoals"));
			Assert.Equal("New cards arrived", TextAt("playerUpdate(Clone)/Text0"));
			Assert.Equal("Daily bonus", TextAt("DailyBanner(Clone)/Label"));
			// The carousel's middle slot shows the first banner once the carousel has its list.
			Assert.True(RunUntil(() => TextAt("carousel/content/Slot1/Label") == "Event"));
			Commands.Press("carousel/content/Slot1");
			Assert.True(RunUntil(() => pages.Exists(p => p.EndsWith("/event/top"))));
		}

		[Fact]
		public void HomeErrorRetriesHomeOrGoesBackToTheTitle()
		{
			if (Isolated()) return;
			var pages = new List<string>();
			ToTitle(pages);
			GameHost.Server.Stop();
			Commands.Link(OpenHome);
			Assert.True(RunUntil(() => Active(Shown + "ButtonPositive")));
			Assert.Equal("Retry", TextAt("Buttons/ButtonPositive/Label"));
			Assert.Equal("OK", TextAt("Buttons/ButtonNegative/Label"));
			GameHost.Server.Start();
			Commands.Press(Shown + "ButtonPositive");
			Assert.True(RunUntil(() => pages.Exists(p => p.Contains("/home/home"))));

			GameHost.Server.Stop();
			Commands.Link(OpenHome);
			Assert.True(RunUntil(() => Active(Shown + "ButtonNegative")));
			GameHost.Server.Start();
			Commands.Press(Shown + "ButtonNegative");
			// The title has finished loading when CONTINUE shows (after NEW): a page may open a screen then.
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonContinue")));
		}
	}
}
