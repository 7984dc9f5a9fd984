using System.Collections.Generic;
using GameStart;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class HomeTests : GameTest
	{
		const string OpenHome = "dciapp://unity.open/?scene=Home&params=";
		/// <summary>The buttons of the dialog shown (a hidden one waits on the bottom layer until the next scene).</summary>
		const string Shown = "_LayerSystemOverlayTop/Dialog(Clone)/Frame/ContentRoot/AlertDialogContent(Clone)/Buttons/";
		const string ShownTitle = "_LayerSystemOverlayTop/Dialog(Clone)/Frame/Title";
		const string ShownDetail = "_LayerSystemOverlayTop/Dialog(Clone)/Frame/ContentRoot/AlertDialogContent(Clone)/Detail";
		const string OpenShop = "dciapp://unity.open/?scene=ShopTop&params=";

		/// <summary>Boots to the title, as a person does before a page opens a screen.</summary>
		protected void ToTitle(List<string> pages)
		{
			WebView.UrlLoaded += url => pages.Add(url);
			// The title has finished loading when CONTINUE shows (after NEW): a page may open a screen then.
			BootToTitle("gameObjectButtonContinue");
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
			// The carousel's middle slot shows the first banner once the carousel has its list.
			Assert.True(RunUntil(() => TextAt("carousel/content/Slot1/Label") == "Event"));
			Commands.Press("carousel/content/Slot1");
			Assert.True(RunUntil(() => pages.Exists(p => p.EndsWith("/event/top"))));
		}

		[Fact]
		public void CarouselSlotsTakeTheTextAndLinkOfTheBannerTheyTurnTo()
		{
			if (Isolated()) return;
			var pages = new List<string>();
			ToTitle(pages);
			Commands.Link(OpenHome);
			// The carousel turns by itself; after "Card packs" the middle slot gets the third banner, a picture only.
			Assert.True(RunUntil(() => TextAt("carousel/content/Slot1/Label") == "Card packs"));
			Assert.True(RunUntil(() => TextAt("carousel/content/Slot0/Label") == "Card packs"));
			Assert.Equal("", TextAt("carousel/content/Slot1/Label"));
			Commands.Press("carousel/content/Slot1");
			Host.RunFrames(60);
			Assert.DoesNotContain(pages, p => p.EndsWith("/gacha/top"));
		}

		[Fact]
		public void HomeShowsItsEventPopupAndTheRestAndThePopupOpensItsPage()
		{
			if (Isolated()) return;
			var pages = new List<string>();
			ToTitle(pages);
			Commands.Link(OpenHome);
			Assert.True(RunUntil(() => TextAt("EventPopup/Text2") == "Raid event now on"));
			Assert.Equal("Until 01/31", TextAt("EventPopup/Text1"));
			// The screen goes on past the popup (the inbox badge comes after it).
			Assert.Equal("3", TextAt("Home/badgeInbox"));
			Commands.Press("EventPopup");
			Assert.True(RunUntil(() => pages.Exists(p => p.EndsWith("/event/raid"))));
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
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonNew")));
		}

		/// <summary>Opens the shop and answers the age question (Under 15: a monthly limit of 5000, 4000 spent).</summary>
		void ShopWithAge(List<string> pages)
		{
			ToTitle(pages);
			Commands.Link(OpenShop);
			Assert.True(RunUntil(() => Active("chare1/Buy")));
			Assert.Equal("Small Pack", TextAt("chare1/Text_Title"));
			Commands.Press("chare1/Buy");
			Assert.True(RunUntil(() => TextAt(ShownTitle) == "Age Verification"));
			Commands.Press(Shown + "ButtonPositive");
			Assert.True(RunUntil(() => TextAt(ShownDetail) == "Under 15: up to 5000 a month."));
			Commands.Press(Shown + "ButtonPositive");
		}

		[Fact]
		public void ShopAsksTheAgeThenBuysThroughTheStore()
		{
			if (Isolated()) return;
			var pages = new List<string>();
			ShopWithAge(pages);
			lock (requests) requests.Clear();
			Assert.True(RunUntil(() => TextAt(ShownTitle) == "Confirm"));
			Assert.Equal("Proceed to Small Pack?", TextAt(ShownDetail));
			// The server's check lets it be bought, the store answers unpaid: the code's own failure dialog, and no receipt is sent.
			Commands.Press(Shown + "ButtonPositive");
			Assert.True(RunUntil(() => TextAt(ShownDetail) == "The purchase could not be completed."));
			lock (requests) Assert.True(requests.Exists(r => r.Contains("/shop/set_age")) && requests.Exists(r => r.Contains("/shop/get_iab_item_info")));
			lock (requests) Assert.Contains(requests, r => r.Contains("/shop/check_iab_flow"));
			lock (requests) Assert.DoesNotContain(requests, r => r.Contains("accept_signature"));
			Commands.Press(Shown + "ButtonNeutral");
			lock (requests) requests.Clear();

			IabPlugin.SetNextPurchaseResultForTest("{\"article_id\":\"1\",\"price\":\"0.99\",\"encode\":\"{}\",\"signature\":\"c2ln\",\"productId\":\"crystal_pack_a\"}");
			Commands.Press("chare1/Buy");
			Assert.True(RunUntil(() => TextAt(ShownTitle) == "Confirm"));
			Commands.Press(Shown + "ButtonPositive");
			Assert.True(RunUntil(() => pages.Exists(p => p.Contains("/item/shop/result_crystal.php?article_id=1"))));
			lock (requests) Assert.True(requests.Exists(r => r.Contains("/shop/check_iab_flow")) && requests.Exists(r => r.Contains("/shop/accept_signature")));
		}

		[Fact]
		public void ShopRefusesAPackOverTheAgeLimitAndItsLinksOpenTheirPages()
		{
			if (Isolated()) return;
			var pages = new List<string>();
			ShopWithAge(pages);
			Assert.True(RunUntil(() => TextAt(ShownTitle) == "Confirm"));
			Commands.Press(Shown + "ButtonNegative");
			// 1200 more on top of 4000 spent goes over the 5000 limit.
			Commands.Press("chare2/Buy");
			Assert.True(RunUntil(() => TextAt(ShownTitle) == "Limit Reached"));
			Assert.Equal("This purchase is over your monthly limit.", TextAt(ShownDetail));
			Commands.Press(Shown + "ButtonPositive");
			Commands.Press("ShopList/historyObj");
			Assert.True(RunUntil(() => pages.Exists(p => p.Contains("/item/shop/buy_history"))));
		}

		[Fact]
		public void CardPackTweenGoesCardByCardThenBackToThePage()
		{
			if (Isolated()) return;
			var pages = new List<string>();
			ToTitle(pages);
			lock (requests) requests.Clear();
			var tween = "{\"variable\":{\"card_num\":\"2\",\"card_rare_1\":\"2\",\"card_rare_2\":\"3\",\"callback\":\"dciapp://unity.open/?scene=Home&params=\"},"
				+ "\"image\":{\"card_img_id[0]\":\"http://127.0.0.1:18480/app/img/card/1_l.png\"},\"tweenBehaviourAssetBundlePath\":\"Tween/Gacha/Gacha/Main\"}";
			Commands.Link("dciapp://tweenc.open/?params=" + System.Uri.EscapeDataString(tween));
			Assert.True(RunUntil(() => Active("tween@gacha@gacha@main(Clone)/buttonSkip")));
			// The manager reports the tween loaded on the frame after it is made.
			RunUntil(() => false, 5);
			lock (requests) Assert.Contains(requests, r => r.Contains("/img/card/1_l.png"));
			Commands.Press("buttonSkip");
			Assert.Equal("1", TextAt("textCurrentCardIndex"));
			Assert.False(Active("buttonNext"));
			Commands.Press("buttonSkip");
			Assert.Equal("2", TextAt("textCurrentCardIndex"));
			Assert.True(Active("buttonNext"));
			Assert.False(Active("buttonSkip"));
			Commands.Press("buttonNext");
			Assert.True(RunUntil(() => TextAt("Home/TextPlayerCallsign") == "Pilot"));
			// The next pack plays too (the manager starts each tween afresh).
			Commands.Link("dciapp://tweenc.open/?params=" + System.Uri.EscapeDataString(tween));
			Assert.True(RunUntil(() => Active("tween@gacha@gacha@main(Clone)/buttonSkip")));
		}
	}
}
