// Stand-in for the game's server: the title's part: accounts kept in a file across restarts, and the test-only
// switches for a forced update and maintenance.
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// Test-only: the check answers apk_info.need_versionup = true. Off unless a test sets it.
		/// </summary>
		public bool NeedVersionUp;

		/// <summary>
		/// Test-only: login answers code 900 (maintenance). Off unless a test sets it.
		/// </summary>
		public bool Maintenance;

		private string accountsFile;

		/// <summary>
		/// The file that keeps the accounts (users.json's and every sign-up) across restarts; setting it reads
		/// the accounts it holds.
		/// </summary>
		public string AccountsFile {
			get { return accountsFile; }
			set {
				lock (gate) {
					accountsFile = value;
					loadAccounts();
				}
			}
		}

		[Route("api/login/signup")]
		private Reply titleSignup(Request request)
		{
			return saved(Maintenance ? maintenance() : signup(request));
		}

		[Route("api/login/authorize")]
		private Reply titleAuthorize(Request request)
		{
			return Maintenance ? maintenance() : authorize(request);
		}

		[Route("api/trans/transitionData")]
		private Reply titleTransitionData(Request request)
		{
			return saved(Maintenance ? maintenance() : transitionData(request));
		}

		[Route("setting/update")]
		private Reply titleSettingUpdate(Request request)
		{
			return saved(settingUpdate(request));
		}

		private static Reply maintenance()
		{
			return error(900, "The server is under maintenance.");
		}

		/// <summary>
		/// Writes every account to the accounts file (when there is one) and hands the reply on.
		/// </summary>
		private Reply saved(Reply reply)
		{
			if (accountsFile == null) {
				return reply;
			}
			var list = new JsonArray();
			foreach (var u in users.Values) {
				list.Add(new JsonObject {
					["id"] = u.Id, ["token"] = u.Token, ["password"] = u.Password, ["cur"] = u.Cur,
					["push_enable"] = u.PushEnable, ["push_start"] = u.PushStart, ["push_end"] = u.PushEnd,
				});
			}
			Directory.CreateDirectory(Path.GetDirectoryName(accountsFile));
			File.WriteAllText(accountsFile, new JsonObject { ["users"] = list }.ToJsonString(writeOptions));
			return reply;
		}

		private void loadAccounts()
		{
			if (accountsFile == null || !File.Exists(accountsFile)) {
				return;
			}
			addUsers(JsonNode.Parse(File.ReadAllText(accountsFile)));
		}
	}
}
