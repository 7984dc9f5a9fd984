using System;
using System.Collections.Generic;
using GameStart;
using Jalvabex.Apps;
using Jalvabex.Chats;
using Jalvabex.Controllers;
using Jalvabex.Controllers.ButtonSetting;
using Jalvabex.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class ShellTests : GameTest
	{
		/// <summary>
		/// URLs in load order, filled only by the handler SignUp adds. xUnit makes a new instance
		/// for each test, so the list starts empty every time. Tests clear it before waiting for a
		/// page they have already loaded, so that the wait only matches a new load.
		/// </summary>
		readonly List<string> pages = new List<string>();

		/// <summary>A new player signed up from the title, on the first page, with the header and footer shown as a page asks.</summary>
		void SignUp()
		{
			// Subscribes before booting, so the content_viewer/initialize load that the next steps
			// wait for is recorded.
			WebView.UrlLoaded += url => pages.Add(url);
			BootToTitle("gameObjectButtonNew");
			Commands.Press("Title/gameObjectButtonNew");
			Assert.True(RunUntil(() => Loaded("content_viewer/initialize")));
			// The header is only checked once the menu.show message has been handled, so later
			// presses on header buttons find them active.
			Commands.Link("dciapp://menu.show/");
			Assert.True(RunUntil(() => Active("_Header/_ButtonMenuGlobal")));
			Settle();
		}

		/// <summary>Until the load has finished and the spinner is gone, as a person waits before the next input.</summary>
		static void Settle()
		{
			// Waits for both conditions together: content is Running and the dialog layer is Idle.
			// A press made while either is still busy may be lost.
			Assert.True(RunUntil(() => Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running && Controller.ProcessingState == Dialog.StateType.Idle));
		}

		/// <summary>
		/// A substring test on "/app/" + page, so a query string or host does not matter. For
		/// example, "home/home" matches any recorded URL containing "/app/home/home". It stays true
		/// once any such page has loaded, until pages is cleared.
		/// </summary>
		bool Loaded(string page) { return pages.Exists(p => p.Contains("/app/" + page)); }

		/// <summary>A click, then frames at a person's pace (as the start's press command runs them).</summary>
		new static void Press(string path)
		{
			// The test treats a null result from Commands.Press as a handled click.
			Assert.Null(Commands.Press(path));
			// The condition is never true, so this always runs out its limit of 60. Tests that
			// need a second input before a response arrives call Commands.Press directly instead.
			RunUntil(() => false, 60);
		}

		/// <summary>
		/// Two frames after Escape give the Back handling time to run before the next assert.
		/// </summary>
		static void Back() { Input.Press(KeyCode.Escape); Host.RunFrames(2); }

		[Fact]
		public void MenusOpenCloseAndLoadTheirPages()
		{
			if (Isolated()) return;
			SignUp();
			Press("_Header/_ButtonMenuGlobal");
			Assert.True(RunUntil(() => Active("_MenuGlobal/_MenuGlobalContent/ButtonWrapper/ButtonSettings")));
			Press("_Header/_ButtonMenuGlobal");
			Assert.True(RunUntil(() => !Active("_MenuGlobal")));
			Press("_Footer/_ButtonMenuAlly");
			Assert.True(RunUntil(() => Active("_MenuAlly/ButtonWrapper/ButtonLegion")));
			// The ally footer button's ButtonSettingMenu shows IsSelected while its menu is open.
			// Leaving through Legion closes the menu and clears the flag.
			var ally = Commands.FindActive("_Footer/_ButtonMenuAlly").GetComponent<ButtonSettingMenu>();
			Assert.True(ally.IsSelected);
			Press("_MenuAlly/ButtonWrapper/ButtonLegion");
			Assert.True(RunUntil(() => Loaded("guild/guild/top")));
			Assert.True(RunUntil(() => !Active("_MenuAlly")));
			Assert.False(ally.IsSelected);
		}

		[Fact]
		public void HomeDataLightsTheFooterAndMenuBadges()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://unity.open/?scene=Home&params=");
			// The callsign text showing "Pilot" is the sign that the home data has arrived, so the
			// badges below are checked only after it.
			Assert.True(RunUntil(() => TextAt("Home/TextPlayerCallsign") == "Pilot"));
			// The home data names a notice in the quest menu and a warning in the ally menu.
			var footer = Controller.Footer.ButtonSettings;
			// Footer slot 0 is the quest menu and slot 2 the ally menu, as the presses below
			// confirm. Slot 1 must carry neither badge.
			Assert.True(footer[0].Notification && footer[2].Warning);
			Assert.False(footer[1].Notification || footer[1].Warning || footer[2].Notification);
			Press("_Footer/_ButtonMenuQuest");
			Assert.Equal("New", TextAt("_MenuQuest/ButtonWrapper/ButtonQuestNormal/Notification"));
			Press("_Footer/_ButtonMenuAlly");
			Assert.True(Active("_MenuAlly/ButtonWrapper/FourthRow/ButtonAllyList/Warning"));
			Assert.False(Active("_MenuAlly/ButtonWrapper/ButtonLegion/Warning"));
		}

		[Fact]
		public void HeaderShortcutsLoadTheirPages()
		{
			if (Isolated()) return;
			SignUp();
			// Each pair is a header button and the page its press must load. Settle after each
			// load keeps the next press from arriving while content is still busy.
			foreach (var (button, page) in new[] { ("_ButtonHome", "home/home"), ("_ButtonInbox", "gift/get/list"), ("_ButtonGoals", "mission/list"), ("_ButtonCardPack", "gacha/gacha/list"), ("_ButtonShop", "item/shop/list") })
			{
				Press("_Header/" + button);
				// The button name is the failure message, so a failing pair can be identified.
				Assert.True(RunUntil(() => Loaded(page)), button);
				Settle();
			}
		}

		[Fact]
		public void PageMessagesLoadScenesAndPages()
		{
			if (Isolated()) return;
			SignUp();
			// The params value is URL-encoded JSON, which reaches SceneParams["json"] decoded, as
			// checked below.
			Commands.Link("dciapp://unity.open/?scene=EmptyContent&params=%7B%22stage%22%3A3%7D");
			Assert.True(RunUntil(() => Controller.SceneName == "EmptyContent"));
			Settle();
			Assert.Equal("{\"stage\":3}", Controller.SceneParams["json"]);
			Commands.Link("dciapp://app.home/");
			Assert.True(RunUntil(() => Loaded("home/home")));
			Commands.Link("dciapp://page.error/?error=error/error");
			// The error message loads the named error page with a sub_ln parameter added to the
			// URL.
			Assert.True(RunUntil(() => pages.Exists(p => p.Contains("/app/error/error") && p.Contains("sub_ln="))));
			// game.openurl takes an escaped absolute URL on the base server and loads it as a
			// page.
			Commands.Link("dciapp://game.openurl/?url=" + Uri.EscapeDataString(NetworkManager.GetBaseServer() + "event/top"));
			Assert.True(RunUntil(() => Loaded("event/top")));
			Commands.Link("dciapp://menu.hide/");
			Assert.True(RunUntil(() => !Active("_Header/_ButtonMenuGlobal")));
			// menu.unlock brings back the header that menu.hide removed.
			Commands.Link("dciapp://menu.unlock/");
			Assert.True(RunUntil(() => Active("_Header/_ButtonMenuGlobal")));
			Commands.Link("dciapp://app.check/");
			// app.check returns to the title and sets SystemData.NeedUpdate.
			Assert.True(RunUntil(() => Active("Title/textAppInfo")));
			Assert.True(SystemData.NeedUpdate);
			Settle();
			// A tutorial page's number maps to the tutorial step the scene starts at (pages 11 to 13: step 15).
			Commands.Link("dciapp://local.open/?path=" + Uri.EscapeDataString("tutorial/page.html?p=12&name=guide"));
			Assert.Equal("Tutorial", Controller.SceneName);
			Assert.Equal("15", Controller.SceneParams["json"]);
		}

		[Fact]
		public void PageMessagesKeepTheirValues()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://session.start/?id=abc123");
			// Each value in this test is asserted right after its Link, so these messages take
			// effect synchronously.
			Assert.Equal("abc123", NetworkManager.SessionID);
			Commands.Link("dciapp://set.currency/?cur=EUR");
			Assert.Equal("EUR", SystemData.GetInitialCurrency());
			Commands.Link("dciapp://clear.currency/");
			Assert.Equal(string.Empty, SystemData.GetInitialCurrency());
			Commands.Link("dciapp://clipboard.copy/?value=ally%20code");
			Assert.Equal("ally code", SysdataPlugin.Instance.Clipboard);
			Commands.Link("dciapp://guild.setInfo/?gid=7&ggid=70&is_executive_user=true");
			// gid=7 with is_executive_user=true makes the player a legion member and an executive,
			// and polling is not stopped. ggid becomes LegionGroupID.
			Assert.True(ChatManager.IsLegionMember && ChatManager.IsExecutiveUser && !ChatManager.ShouldStopCheck);
			Assert.Equal("70", ChatManager.LegionGroupID);
			Commands.Link("dciapp://guild.setInfo/?gid=0");
			// gid=0 stops the chat check.
			Assert.True(ChatManager.ShouldStopCheck);
		}

		[Fact]
		public void PageMessagesForTipsMaintenanceLoginAndCache()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://loading.tips/?tips=Charge%20your%20shields");
			// The tips text is written into the loading overlay under _CanvasMain.
			Assert.Equal("Charge your shields", Commands.FindActive("_CanvasMain").transform.Find("_Layers/_LayerMain/_PaneContent/_ContentOverlay/_BackgroundStar/_Tips/_TipsDetail").GetComponent<UnityEngine.UI.Text>().text);
			Commands.Link("dciapp://page.maintenance/?limit=3");
			Assert.True(RunUntil(() => Active("_Content/Maintenance")));
			Settle();
			// Cleared so that the wait below needs a new initialize load, not the one from SignUp.
			pages.Clear();
			Commands.Link("dciapp://login.authorize/");
			Assert.True(RunUntil(() => Loaded("content_viewer/initialize")));
			Settle();
			pages.Clear();
			// The current user's own id and token count as a successful transfer and reload the
			// initialize page.
			Commands.Link("dciapp://trans.success/?target_unique_cd=" + SystemData.GetUserId() + "&new_token=" + SystemData.GetUserToken());
			Assert.True(RunUntil(() => Loaded("content_viewer/initialize")));
			Settle();
			Commands.Link("dciapp://trans.transitionData/?target_unique_cd=nobody&password=wrong");
			// A transfer with wrong values sends its request and then shows a dialog, which is
			// dismissed before going on.
			Assert.True(RunUntil(() => Requested("/api/trans/transitionData") && Active("Buttons/ButtonPositive")));
			Press("Buttons/ButtonPositive");
			Settle();
			Commands.Link("dciapp://web.clearcache/");
			// Clearing the web cache returns to the loader screen.
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
		}

		[Fact]
		public void LocalPushMessagesReachTheNotifications()
		{
			if (Isolated()) return;
			SignUp();
			var plugin = NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>();
			// One entry with sec [60,120] yields two notifications, keyed 0 and 1 in that order.
			// Key 1 holds the 120-second one.
			Commands.Link("dciapp://localpush.regist_all/?array=" + Uri.EscapeDataString("[{message:Stamina full,sec:[60,120]}]"));
			Assert.Equal(2, plugin.LocalNotifications.Count);
			Assert.Equal(new KeyValuePair<int, string>(120, "Stamina full"), plugin.LocalNotifications[1]);
			Commands.Link("dciapp://localpush.regist/?id=9&sec=30&message=Raid");
			Commands.Link("dciapp://localpush.remove/?id=0");
			// Registering id 9 and removing id 0 leaves keys 1 and 9.
			Assert.Equal(new[] { 1, 9 }, new List<int>(plugin.LocalNotifications.Keys).ToArray());
			Commands.Link("dciapp://localpush.remove_all/");
			Assert.Empty(plugin.LocalNotifications);
		}

		[Fact]
		public void UnknownMessageIsIgnoredAndQuitAsksFirst()
		{
			if (Isolated()) return;
			SignUp();
			// Unknown hosts, a message that is no URI and one without its values are dropped (the last two with their exception logged).
			Commands.Link("dciapp://no.such/?x=1");
			Commands.Link("dciapp://gmenu.toggle/");
			Commands.Link("no uri at all");
			Commands.Link("dciapp://localpush.regist/");
			// The localpush.regist without values added nothing.
			Assert.Empty(NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>().LocalNotifications);
			// The header is still shown, so gmenu.toggle did not hide the global menu.
			Assert.True(Active("_Header/_ButtonMenuGlobal"));
			Commands.Link("dciapp://app.quitDialog/");
			// The quit dialog puts "Yes" on its negative button. Pressing the positive one closes
			// the dialog without a quit request.
			Assert.True(RunUntil(() => TextAt("Buttons/ButtonNegative/Label") == "Yes"));
			Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => !Active("Buttons/ButtonNegative")));
			Assert.False(Host.QuitRequested);
			Commands.Link("dciapp://app.quit/");
			// app.quit sets QuitRequested within the Link call, with no frames run.
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void BackCancelsDialogThenClosesMenuThenAsksToGoHome()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://app.quitDialog/");
			Assert.True(RunUntil(() => Active("Buttons/ButtonNegative")));
			// Back is handled in order: first it cancels the open dialog, then it closes the open
			// menu.
			Back();
			Assert.True(RunUntil(() => !Active("Buttons/ButtonNegative")));
			Press("_Footer/_ButtonMenuCard");
			Assert.True(RunUntil(() => Active("_MenuCard")));
			Back();
			Assert.True(RunUntil(() => !Active("_MenuCard")));
			// A page handles Back itself; a native scene without a handler asks to go home.
			Back();
			// Right after SignUp a page is showing, so Back brings no dialog.
			Assert.False(Active("Buttons/ButtonNegative"));
			Commands.Link("dciapp://unity.open/?scene=EmptyContent");
			Settle();
			Back();
			Assert.True(RunUntil(() => Active("Buttons/ButtonNegative")));
			// The negative button of the go-home dialog loads the home page.
			Press("Buttons/ButtonNegative");
			Assert.True(RunUntil(() => Loaded("home/home")));
		}

		[Fact]
		public void BackInASceneWithAHandlerLeavesItToTheScene()
		{
			if (Isolated()) return;
			// Boot without SignUp stops at the loader scene. That scene handles Back itself, so
			// after 60 frames no dialog has opened and the loader is still shown.
			Boot();
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			Settle();
			Back();
			RunUntil(() => false, 60);
			Assert.False(Active("Buttons/ButtonNegative"));
			Assert.True(Active("Loader/buttonNext"));
		}

		[Fact]
		public void ErrorsShowTheirDialogAndOkGoesToTheTitle()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://unity.open/?scene=NoSuchScene");
			// An unknown scene shows the missing-file alert, and its OK returns to the title.
			Assert.True(RunUntil(() => TextAt("AlertDialogContent(Clone)/Detail") == "A required file was not found."));
			Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => Active("Title/textAppInfo")));
			Settle();
			// With the server stopped, app.home fails. The dialog that follows is an error with
			// different text, and IsErrorOccurred is set.
			GameHost.Server.Stop();
			Commands.Link("dciapp://app.home/");
			Assert.True(RunUntil(() => TextAt("Buttons/ButtonPositive/Label") == "OK"));
			Assert.True(Controller.IsErrorOccurred);
			Assert.NotEqual("A required file was not found.", TextAt("AlertDialogContent(Clone)/Detail"));
			// Nothing loads while the error is shown.
			Commands.Link("dciapp://page.title/");
			Assert.NotEqual("Opening", Controller.SceneName);
			// The server is restarted before OK, so the title load it starts can succeed and the
			// error flag is cleared.
			GameHost.Server.Start();
			Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => Active("Title/textAppInfo")));
			Assert.False(Controller.IsErrorOccurred);
		}

		[Fact]
		public void LegionChatPollsAndShowsMessages()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://guild.setInfo/?gid=7&ggid=70&is_executive_user=false");
			// setInfo with a legion id starts the chat. The window shows the server's messages
			// through index 2, after the check and reload requests.
			Assert.True(RunUntil(() => TextAt("_ChatWindow/scrollRect/Viewport/Content/2/textMessage") == "Ready for the event."));
			Assert.True(Requested("/api/guild/check_chat_update") && Requested("/unity/chat/reload_do"));
			// A person writes through the native keyboard the input button opens.
			Press("_ChatWindow/Footer/inputAndSubmitForAndroid");
			// The null result means the text was accepted. It is sent and appears as message 3.
			Assert.Null(Commands.Keyboard("Copy that"));
			Assert.True(RunUntil(() => TextAt("_ChatWindow/scrollRect/Viewport/Content/3/textMessage") == "Copy that"));
			// A message that comes while the window is closed puts a badge on the chat button; the button opens the window and clears it.
			Press("_ChatWindow/ButtonClose");
			Assert.True(RunUntil(() => !Active("_ChatWindow")));
			// "pending" marks the callback as not yet called. The callback sets error to null on
			// success or to the error it was given.
			string error = "pending";
			ChatManager.Write("On my way", SubmitType.Important, InputType.Normal, (ok, e) => error = ok ? null : e);
			Assert.True(RunUntil(() => error != "pending"));
			Assert.Null(error);
			// Footer slot 3 is the chat button.
			var chat = Controller.Footer.ButtonSettings[3];
			Assert.True(RunUntil(() => chat.Notification));
			Press("_Footer/_ButtonChat");
			// Asserted right after Press, so the badge is cleared by the time Press's frames have
			// run.
			Assert.False(chat.Notification);
			Assert.True(RunUntil(() => TextAt("_ChatWindow/scrollRect/Viewport/Content/4/textMessage") == "On my way"));
		}

		[Fact]
		public void FixedPhrasesListTheServersPhrasesAndSendThePressedOne()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://guild.setInfo/?gid=7&ggid=70&is_executive_user=false");
			Assert.True(RunUntil(() => Active("_ChatWindow/scrollRect/Viewport/Content/2/textMessage")));
			Press("_ChatWindow/Footer/buttonShowFixedPhrasesDialog");
			// The dialog lists the server's tags and phrases. The second tab is "Battle" and,
			// before any tab is pressed, the second phrase is "Thank you!".
			Assert.True(RunUntil(() => TextAt("tags/toggleTabBase(Clone)#2") == "Battle"));
			Assert.Equal("Thank you!", TextAt("content/toggleMessageBase(Clone)#2"));
			Press("tags/toggleTabBase(Clone)#2");
			Press("content/toggleMessageBase(Clone)#2");
			Press("FixedPhrasesDialog(Clone)/buttonSubmit");
			// After choosing the Battle tab and its second phrase, submit writes "Hold the line."
			// through write_do.
			Assert.True(RunUntil(() => TextAt("_ChatWindow/scrollRect/Viewport/Content/3/textMessage") == "Hold the line."));
			Assert.True(Requested("/api/guild/chat/write_do"));
		}

		[Fact]
		public void StoppedChatWarnsOnTheChatButtonUntilPressed()
		{
			if (Isolated()) return;
			SignUp();
			Commands.Link("dciapp://guild.setInfo/?gid=7&ggid=70");
			Assert.True(RunUntil(() => Active("_ChatWindow/scrollRect/Viewport/Content/1")));
			var chat = Controller.Footer.ButtonSettings[3];
			Assert.False(chat.Warning);
			GameHost.Server.Stop();
			// With the server stopped, failed polling sets the chat button's warning within the
			// longer limit of 10000.
			Assert.True(RunUntil(() => chat.Warning, 10000));
			GameHost.Server.Start();
			Press("_Footer/_ButtonChat");
			// Pressing the chat button restarts checking at once. The warning then clears once
			// polling succeeds again.
			Assert.False(ChatManager.ShouldStopCheck);
			Assert.True(RunUntil(() => !chat.Warning));
		}

		[Fact]
		public void GlobalMenuNewsShowsTheServerNews()
		{
			if (Isolated()) return;
			SignUp();
			Press("_Header/_ButtonMenuGlobal");
			Assert.True(RunUntil(() => Active("ButtonWrapper/ButtonNews")));
			Press("ButtonWrapper/ButtonNews");
			// The News tab: the server's player updates with their texts.
			Assert.True(RunUntil(() => TextAt("News/elementParent/newsElement(Clone)/textDetail") == "New card pack available"));
			Assert.Equal("What's new in this version", TextAt("News/textNews"));
			// The Admin tab: the news list.
			Press("GlobalNews(Clone)/toggleAdmin");
			Assert.True(RunUntil(() => TextAt("GlobalNews(Clone)/Admin/elementParent/newsElement(Clone)/textTitle") == "Welcome, pilot"));
			Assert.True(Requested("/api/news/getNewsJson"));
			// An update opens its page.
			Press("GlobalNews(Clone)/toggleNews");
			Press("News/elementParent/newsElement(Clone)");
			// Pressing a player update loads its page, here the card pack list.
			Assert.True(RunUntil(() => Loaded("gacha/gacha/list")));
		}

		[Fact]
		public void NewsShowsTheLastEntryTappedWhileTheFirstStillLoads()
		{
			if (Isolated()) return;
			SignUp();
			Press("_Header/_ButtonMenuGlobal");
			Press("ButtonWrapper/ButtonAdmin");
			const string entry = "GlobalNews(Clone)/Admin/elementParent/newsElement(Clone)";
			Assert.True(RunUntil(() => TextAt(entry + "/textTitle#2") == "Scheduled maintenance"));
			// Two taps before the first entry's detail has come: the second entry's detail shows.
			Assert.Null(Commands.Press(entry));
			Assert.Null(Commands.Press(entry + "#2"));
			// The date and title shown belong to the second entry, so the first detail's late
			// response does not overwrite them.
			Assert.True(RunUntil(() => TextAt("Admin/textMainUpdate") == "2024/01/10"));
			Assert.Equal("Scheduled maintenance", TextAt("Admin/textMainTitle"));
		}

		[Fact]
		public void NewsListLeftForTheOtherTabWhileItLoadsStillComes()
		{
			if (Isolated()) return;
			SignUp();
			Press("_Header/_ButtonMenuGlobal");
			// Cleared under the same lock the base class's requests list is used with, so
			// Requested below sees only this tab's request.
			lock (requests) requests.Clear();
			Assert.Null(Commands.Press("ButtonWrapper/ButtonAdmin"));
			// The News tab and back before the list has come: the list still comes.
			Assert.True(RunUntil(() => Requested("/api/news/getNewsJson")));
			// The tab switch happens right after the request is seen, before the list has arrived.
			Assert.Null(Commands.Press("GlobalNews(Clone)/toggleNews"));
			Press("GlobalNews(Clone)/toggleAdmin");
			Assert.True(RunUntil(() => TextAt("GlobalNews(Clone)/Admin/elementParent/newsElement(Clone)/textTitle") == "Welcome, pilot"));
			// The list arrives even though the tab was left, and the spinner is gone.
			Assert.False(Active("Admin/gameObjectSpinner"));
		}

		[Fact]
		public void PlayerUpdatesThatFailToLoadGoHome()
		{
			if (Isolated()) return;
			SignUp();
			GameHost.Server.Stop();
			Press("_Header/_ButtonMenuGlobal");
			Press("ButtonWrapper/ButtonNews");
			// A failed connection takes longer, hence the limit of 6000.
			Assert.True(RunUntil(() => Active("Buttons/ButtonPositive"), 6000));
			Assert.Equal("Could not connect to the network.", TextAt("AlertDialogContent(Clone)/Detail"));
			// The press is made only once the top dialog is Busy.
			Assert.True(RunUntil(() => Controller.GetTopDialog().State == Dialog.StateType.Busy));
			// The Controller names the scene it loads in its log (the Home scene is another part's).
			bool home = false;
			// Hooked only now, so only logs from after this point count. Both spacings of the
			// scene name are matched.
			Host.Logged += (type, message) => home |= message.Contains("scene\"Home\"") || message.Contains("scene \"Home\"");
			Assert.Null(Commands.Press("Buttons/ButtonPositive"));
			Assert.True(RunUntil(() => home));
		}

		[Fact]
		public void NewsListThatFailsToLoadShowsItsErrorAndGoesHome()
		{
			if (Isolated()) return;
			SignUp();
			GameHost.Server.Stop();
			Press("_Header/_ButtonMenuGlobal");
			Press("ButtonWrapper/ButtonAdmin");
			// With the server stopped, the Admin tab's list request fails with this message.
			Assert.True(RunUntil(() => TextAt("AlertDialogContent(Clone)/Detail") == "A communication error occurred. Please check your connection and try again.", 6000));
			Press("Buttons/ButtonPositive");
			// Checked right after Press, so the OK has moved to Home within its 60 frames.
			Assert.Equal("Home", Controller.SceneName);
		}
	}
}
