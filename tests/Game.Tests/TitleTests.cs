/*
 * Boots the game against GameHost's server and drives the title the way a player would: signing
 * up, starting again, transferring an account, settings, clearing the cache, the terms and form
 * links, a forced update, maintenance and another login. ToTitle hooks pages to WebView.UrlLoaded
 * before the game starts, so each page loaded from then on lands in the list that ContentViewer
 * and the link checks search. Account state is set and read through the SysdataPlugin singleton's
 * id and token, and file checks use checkFile.json under the persistent data folder.
 */
using System.Collections.Generic;
using System.IO;
using GameStart;
using Jalvabex.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	public class TitleTests : GameTest
	{
		/// <summary>
		/// Nine digits, the same shape sign-up is checked to hand out; used as the stored account
		/// and as the transfer id.
		/// </summary>
		const string DemoId = "123456789";
		const string DemoToken = "0123456789abcdef0123456789abcdef";

		/// <summary>
		/// Every URL the WebView loads, in order; only the restart test clears it.
		/// </summary>
		readonly List<string> pages = new List<string>();

		/// <summary>Boots a device (with the demo account stored when asked) through the Loader to the title.</summary>
		void ToTitle(bool loggedIn = false)
		{
			Prepare();
			// Hooked before GameHost.Start, so pages loaded during boot are caught too.
			WebView.UrlLoaded += pages.Add;
			if (loggedIn)
			{
				// Stored before Start so the boot sees a signed-in device.
				SysdataPlugin.Instance.SetId(DemoId);
				SysdataPlugin.Instance.SetToken(DemoToken);
			}
			GameHost.Start();
			PassLoader();
			// The button that appears tells the cases apart: Start with a stored account, Continue
			// without one.
			Assert.True(RunUntil(() => Active(loggedIn ? "Title/gameObjectButtonStart" : "Title/gameObjectButtonContinue")));
		}

		bool ContentViewer() { return pages.Exists(p => p.Contains("/content_viewer/initialize")); }

		[Fact]
		public void NewSignsUpAndShowsTheContentViewer()
		{
			if (Isolated()) return;
			ToTitle();
			Commands.Press("Title/gameObjectButtonNew");
			Assert.True(RunUntil(ContentViewer));
			// Only proves each sign-up call was requested, not the order of createKey, signup and
			// authorize.
			Assert.True(Requested("/api/login/createKey") && Requested("/api/login/signup") && Requested("/api/login/authorize"));
			var id = SysdataPlugin.Instance.GetId();
			Assert.Matches("^[0-9]{9}$", id);
			Assert.NotEmpty(SysdataPlugin.Instance.GetToken());
			// The viewer page carries the new id, tying the page to the signed-up account.
			Assert.Contains("opensocial_viewer_id=" + id, pages.Find(p => p.Contains("/content_viewer/initialize")));
		}

		[Fact]
		public void StartAfterARestartLogsTheSameAccountIn()
		{
			if (Isolated()) return;
			ToTitle();
			Commands.Press("Title/gameObjectButtonNew");
			Assert.True(RunUntil(ContentViewer));
			var id = SysdataPlugin.Instance.GetId();
			// The start is closed and opened again on the same device: the server knows the account still.
			Boot();
			pages.Clear();
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonStart")));
			Commands.Press("Title/gameObjectButtonStart");
			Assert.True(RunUntil(ContentViewer));
			Assert.Contains("opensocial_viewer_id=" + id, pages.Find(p => p.Contains("/content_viewer/initialize")));
		}

		[Fact]
		public void StartAfterACutShortCheckFileWriteStillShowsTheTitle()
		{
			if (Isolated()) return;
			ToTitle();
			var checkFile = Path.Combine(Application.persistentDataPath, "data", "checkFile.json");
			// The device was switched off while the check file was being written: half of it is left.
			var text = File.ReadAllText(checkFile);
			// Keeps the first half, e.g. 40 of 80 characters, as a write cut short would leave it.
			File.WriteAllText(checkFile, text.Substring(0, text.Length / 2));
			Boot();
			// The half file counts as none: the Loader downloads the list again.
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			Commands.Press("Loader/buttonNext");
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonContinue")));
		}

		[Fact]
		public void PurchaseCautionShowsOnceOnANewDevice()
		{
			if (Isolated()) return;
			// Closed on the Loader: not again on the title it goes back to, nor on a later start.
			ToTitle();
			// An inactive positive button is how the absence of the caution dialog is seen.
			Assert.False(Active("Buttons/ButtonPositive"));
			Boot();
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonContinue")));
			Assert.False(Active("Buttons/ButtonPositive"));
		}

		[Fact]
		public void AnotherLoginKeepsTheTitleToQuitOnly()
		{
			if (Isolated()) return;
			ToTitle(loggedIn: true);
			// Changing the serial before Start is what sets up the other-login case; authorize
			// must then never be sent.
			SysdataPlugin.Instance.Serial = 7;
			Commands.Press("Title/gameObjectButtonStart");
			Assert.True(RunUntil(() => TextAt("Buttons/ButtonPositive/Label") == "Quit"));
			Assert.False(Requested("/api/login/authorize"));
			// Not cancelable: Back leaves it up.
			Input.Press(KeyCode.Escape);
			// Gives Escape 30 to close the dialog if it could.
			RunUntil(() => false, 30);
			Assert.True(Active("Buttons/ButtonPositive"));
			Commands.Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => Host.QuitRequested));
		}

		[Fact]
		public void ForcedUpdateSendsToTheStoreAndQuits()
		{
			if (Isolated()) return;
			Prepare();
			// Set before Start, so the first version check already demands an update.
			GameHost.Server.NeedVersionUp = true;
			GameHost.Start();
			// Over the first-run purchase caution.
			Assert.True(RunUntil(() => TextAt("Detail") == "A new version of the app is available. Please update it from the store."));
			Assert.False(Active("Title/gameObjectButtonNew"));
			Commands.Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => Host.QuitRequested));
			Assert.Contains(Host.OpenedUrls, u => u.StartsWith("market://"));
		}

		[Fact]
		public void ContinueTransfersTheTypedAccount()
		{
			if (Isolated()) return;
			ToTitle();
			Commands.Press("Title/gameObjectButtonContinue");
			Assert.True(RunUntil(() => Active("dialogContinue/ButtonOK")));
			// Lets the dialog finish opening before text is typed into it.
			RunUntil(() => false, 30);
			Commands.Type("dialogContinue/textUserID", DemoId);
			Commands.Type("dialogContinue/textPassword", "demo1234");
			// Lets the typed text reach the fields before they are read back.
			RunUntil(() => false, 2);
			Assert.Equal(DemoId, TextAt("dialogContinue/textUserID"));
			// One asterisk per character: demo1234 has eight, so eight asterisks.
			Assert.Equal("********", TextAt("dialogContinue/textPassword"));
			Commands.Press("dialogContinue/ButtonOK");
			Assert.True(RunUntil(ContentViewer));
			Assert.True(Requested("/api/trans/transitionData"));
			Assert.Equal(DemoId, SysdataPlugin.Instance.GetId());
			// The device keeps the typed id but ends up with a token other than DemoToken.
			Assert.NotEqual(DemoToken, SysdataPlugin.Instance.GetToken());
		}

		[Fact]
		public void ContinueWithAWrongPasswordShowsTheError()
		{
			if (Isolated()) return;
			ToTitle();
			Commands.Press("Title/gameObjectButtonContinue");
			Assert.True(RunUntil(() => Active("dialogContinue/ButtonOK")));
			RunUntil(() => false, 30);
			Commands.Type("dialogContinue/textUserID", DemoId);
			Commands.Type("dialogContinue/textPassword", "wrong");
			RunUntil(() => false, 2);
			Commands.Press("dialogContinue/ButtonOK");
			Assert.True(RunUntil(() => TextAt("Detail") == "The ID or password is incorrect."));
			// A failed transfer stops before authorize and leaves the stored id empty.
			Assert.False(Requested("/api/login/authorize"));
			Assert.Equal(string.Empty, SysdataPlugin.Instance.GetId());
			Commands.Press("Buttons/ButtonPositive");
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonContinue")));
		}

		[Fact]
		public void TermsAndFormOpenTheirPages()
		{
			if (Isolated()) return;
			ToTitle();
			Commands.Press("Title/ButtonUserPolicy");
			// The terms page must carry the currency as cur=USD.
			Assert.True(RunUntil(() => pages.Exists(p => p.Contains("/help/user_policy?") && p.Contains("cur=USD"))));
			// The Opening link brings the title back so the form button can be pressed.
			Commands.Link("dciapp://unity.open/?scene=Opening");
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonContinue")));
			Commands.Press("Title/ButtonForm");
			Assert.True(RunUntil(() => pages.Exists(p => p.Contains("/contact/form?") && p.Contains("back=title"))));
		}

		[Fact]
		public void ClearCacheWipesTheDataAndDownloadsAgain()
		{
			if (Isolated()) return;
			ToTitle();
			var checkFile = Path.Combine(Application.persistentDataPath, "data", "checkFile.json");
			Assert.True(File.Exists(checkFile));
			// Set first so the clear can be seen resetting it to false.
			SystemData.UseHardwareAccelerated = true;
			Commands.Press("Title/ButtonClearCache");
			Assert.True(RunUntil(() => Active("Buttons/ButtonNegative")));
			// The clear asks for confirmation; the negative button is the one that goes ahead.
			Commands.Press("Buttons/ButtonNegative");
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			Assert.False(SystemData.UseHardwareAccelerated);
			Commands.Press("Loader/buttonNext");
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonNew")));
			// The new download writes the check file again.
			Assert.True(File.Exists(checkFile));
		}

		[Fact]
		public void SettingsKeepGraphicsSoundAndVolumes()
		{
			if (Isolated()) return;
			ToTitle();
			Commands.Press("Title/gameObjectButtonSetting");
			// Push notifications are not offered on the title.
			Assert.True(RunUntil(() => Active("SettingManager(Clone)/graphic/toggleGPU") && !Active("pushNotification/buttonMain")));
			Commands.Press("graphic/toggleGPU");
			Assert.True(SystemData.UseHardwareAccelerated);
			Commands.Slide("sound/bgm/slider", 0.5f);
			// The slider at 0.5 is stored as 0.5 and shown as 50 %.
			Assert.Equal(0.5f, SystemData.GetBgmVolume());
			Assert.Equal("50 %", TextAt("sound/bgm/text"));
			Commands.Press("sound/toggleOff");
			Assert.True(SystemData.GetSoundOff());
			// With sound off, the effects group is dimmed to alpha 0.5.
			Assert.Equal(0.5f, Commands.FindActive("sound/sfx/canvasGroup").GetComponent<CanvasGroup>().alpha);
		}

		[Fact]
		public void SettingsLanguageIsSavedAndTheTitleReloads()
		{
			if (Isolated()) return;
			ToTitle();
			Commands.Press("Title/gameObjectButtonSetting");
			Assert.True(RunUntil(() => Active("language/toggles/DE")));
			// Scenes is hooked only after this wait, so it records just the loads the language
			// change causes.
			RunUntil(() => false, 5);
			var scenes = new List<string>();
			Host.SceneLoaded += scenes.Add;
			Commands.Press("language/toggles/DE");
			Assert.True(RunUntil(() => scenes.Contains("Opening")));
			Assert.Equal("de", SystemData.GetLanguage());
		}

		[Fact]
		public void LoaderSavesTheListAndShowsTheNewsToALoggedInUser()
		{
			if (Isolated()) return;
			Prepare();
			SysdataPlugin.Instance.SetId(DemoId);
			SysdataPlugin.Instance.SetToken(DemoToken);
			GameHost.Start();
			Assert.True(RunUntil(() => Active("Loader/buttonNext")));
			// The news counts as shown once an active textTitle reads the welcome text.
			Assert.True(RunUntil(() => Host.ActiveObjects().Exists(go => go.name == "textTitle" && go.GetComponent<UnityEngine.UI.Text>().text == "Welcome, pilot")));
			// &l=1 is looked for in any request, alongside check_unity and the news call.
			Assert.True(Requested("/api/init/check_unity") && Requested("&l=1") && Requested("/api/news/getNewsJson"));
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "data", "checkFile.json")));
			// The saved asset version must read 100 once the list is stored.
			Assert.Equal(100, PlayerPrefs.GetInt("assetver"));
			Commands.Press("Loader/buttonNext");
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonStart")));
		}

		[Fact]
		public void MaintenanceAtLoginShowsItsScreenAndBackGoesToTheTitle()
		{
			if (Isolated()) return;
			ToTitle(loggedIn: true);
			// Turned on after the title is up, so only the login meets it.
			GameHost.Server.Maintenance = true;
			Commands.Press("Title/gameObjectButtonStart");
			Assert.True(RunUntil(() => Active("_Content/Maintenance")));
			// No content viewer page may load during maintenance.
			Assert.False(ContentViewer());
			GameHost.Server.Maintenance = false;
			// Maintenance is off again before Back, so the title's Start can return.
			Input.Press(KeyCode.Escape);
			Assert.True(RunUntil(() => Active("Title/gameObjectButtonStart")));
		}
	}
}
