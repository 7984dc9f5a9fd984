// Stand-in for the game's server: the line quest's deck, play log and result page.
using System.Net;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		private JsonObject questDeck;

		// One quest at a time: its hash and resume key stay the same until its result arrives, so a
		// quest left in the middle is opened again with them (and the client's saved resume data fits).
		private string questHash;
		private string questKey;
		private string doneQuestHash;

		/// <summary>
		/// The quest's whole set-up: Data/quest.json with this quest's hash, resume key and result URL
		/// put in. Its keys are the client's property names (QuestGameManager and what it holds).
		/// </summary>
		[Route("api/quest/line/load_deck")]
		private Reply questLoadDeck(Request request)
		{
			if (sessionUser(request) == null) {
				return error(503, "Session expired.");
			}
			if (questDeck == null) {
				questDeck = readData("quest.json");
			}
			if (questHash == null) {
				questHash = newSecret();
				questKey = newSecret();
			}
			var deck = questDeck.DeepClone().AsObject();
			deck["Security"] = new JsonObject { ["Hash"] = questHash };
			deck["ResumePlay"]["Nuuska"] = questKey;
			deck["Urls"] = new JsonObject { ["Result"] = BaseUrl + "quest/line/result" };
			return json(deck);
		}

		/// <summary>
		/// The play log: "l" is a JSON header (user, hash) followed by the pooled entries.
		/// </summary>
		[Route("api/quest/line/log")]
		private Reply questLog(Request request)
		{
			if (string.IsNullOrEmpty(field(request, "l"))) {
				return error(400, "No log.");
			}
			return json(new JsonObject { ["code"] = 200 });
		}

		/// <summary>
		/// The result page the web view is sent to with the result as a form. The battle state, the
		/// containers, the time and the life are encrypted by the client and are not read here; the
		/// hash ends the quest, so the next load_deck starts a new one.
		/// </summary>
		[Route("quest/line/result")]
		private Reply questResult(Request request)
		{
			// The client may send the same result again while its page changes.
			var hash = field(request, "h");
			var known = hash.Length > 0 && (hash == questHash || hash == doneQuestHash);
			if (hash.Length > 0 && hash == questHash) {
				doneQuestHash = questHash;
				questHash = null;
				questKey = null;
			}
			var body = "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>quest/line/result</title></head>\n<body><h1>quest/line/result</h1>\n"
				+ "<p id=\"result\">" + (known ? "received" : "unknown quest") + "</p>\n"
				+ "<p id=\"destroyed\">" + WebUtility.HtmlEncode(field(request, "dc")) + "</p>\n"
				+ "<p id=\"put\">" + WebUtility.HtmlEncode(field(request, "pc")) + "</p>\n"
				+ "</body></html>\n";
			return new Reply { ContentType = "text/html; charset=utf-8", Body = body };
		}
	}
}
