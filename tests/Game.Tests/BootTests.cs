using GameStart;
using Xunit;

namespace Game.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void BootFetchesTheCheckAndShowsTheTitle()
		{
			if (Isolated()) return;
			Boot();
			// A fresh device downloads its assets once in the Loader, whose Next shows when it is done.
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			Commands.Press("Loader/buttonNext");
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonNew")));
			// CONTINUE follows NEW half a second later.
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonContinue")));
			Assert.True(Active("Title/gameObjectButtonSetting"));
			Assert.True(Active("Title/ButtonClearCache"));
			Assert.False(Active("Title/gameObjectButtonStart"));
			lock (requests) Assert.Contains(requests, r => r.Contains("/api/init/check_unity"));
		}

		[Fact]
		public void LoaderDownloadsEachListedAssetAndShowsItsProgressBeforeNext()
		{
			if (Isolated()) return;
			Boot();
			Assert.True(RunUntil(() => (TextAt("Loader/textIndicatorNum") ?? "").EndsWith("%")));
			Assert.False(Active("Loader/buttonNext"));
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			// The server lists three bundles to cache on the title and one that is fetched when it is needed.
			lock (requests) Assert.Equal(3, requests.FindAll(r => r.Contains("/app_assets/Json/Battle/")).Count);
			lock (requests) Assert.DoesNotContain(requests, r => r.Contains("FixedPhrases"));
		}

		[Fact]
		public void CheckErrorDialogRetriesTheCheck()
		{
			if (Isolated()) return;
			Boot(serverUp: false);
			// Over the first-run purchase caution.
			Assert.True(RunUntil(() => TextAt("Buttons/ButtonPositive/Label") == "Retry"));
			Assert.False(Active("Title/gameObjectButtonNew"));
			GameHost.Server.Start();
			Commands.Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
		}

		[Fact]
		public void LoaderShowsItsNewsOnlyToALoggedInUser()
		{
			if (Isolated()) return;
			bool page = false;
			Prepare();
			WebView.UrlLoaded += url => page = true;
			GameHost.Start();
			// A new device is logged out: the loader hides its news (the list has come).
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			Assert.False(Active("newsElement(Clone)/textTitle"));
			Commands.Press("Loader/buttonNext");
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonNew")));
			Commands.Press("Title/gameObjectButtonNew");
			Assert.True(RunUntil(() => page));
			// Signed up, the cache cleared from a page: the loader shows its news.
			Commands.Link("dciapp://web.clearcache/");
			Assert.True(RunUntil(() => TextAt("Loader/gameObjectNews/elementParent/newsElement(Clone)/textTitle") == "Welcome, pilot"));
		}
	}
}
