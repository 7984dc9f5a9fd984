// Stand-in for the game's server: the deck editor's and the formation screen's deck saves and loads.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The player's decks (deck number -> slot key -> value) and support decks, from Data/deck.json, kept while the server runs.</summary>
		private class DeckStore
		{
			public HashSet<string> Cards = new HashSet<string>();
			public List<string> Restrict = new List<string>();
			public Dictionary<string, string> Auto = new Dictionary<string, string>();
			public Dictionary<int, Dictionary<string, string>> Decks = new Dictionary<int, Dictionary<string, string>>();
			public Dictionary<int, List<string>> Support = new Dictionary<int, List<string>>();
			public Dictionary<int, string> TemplateNames = new Dictionary<int, string>();
		}

		private DeckStore deckStore;

		private DeckStore decks()
		{
			if (deckStore != null) {
				return deckStore;
			}
			var data = readData("deck.json");
			var store = new DeckStore();
			foreach (var card in data["cards"].AsArray()) {
				store.Cards.Add((string)card);
			}
			foreach (var card in data["restrict"].AsArray()) {
				store.Restrict.Add((string)card);
			}
			store.Auto = slots(data["auto"].AsObject());
			foreach (var deck in data["decks"].AsObject()) {
				store.Decks[int.Parse(deck.Key)] = slots(deck.Value.AsObject());
			}
			foreach (var deck in data["support"].AsObject()) {
				var list = new List<string>();
				foreach (var card in deck.Value.AsArray()) {
					list.Add((string)card);
				}
				store.Support[int.Parse(deck.Key)] = list;
			}
			return deckStore = store;
		}

		private static Dictionary<string, string> slots(JsonObject deck)
		{
			var result = new Dictionary<string, string>();
			foreach (var slot in deck) {
				result[slot.Key] = (string)slot.Value;
			}
			return result;
		}

		/// <summary>"temp3" -> 300; anything else -> -1.</summary>
		private static int templateDeckNo(string name)
		{
			int n;
			return name != null && name.StartsWith("temp", StringComparison.Ordinal) && int.TryParse(name.Substring(4), out n) && n >= 1 && n <= 6 ? n * 100 : -1;
		}

		private static int intField(Request request, string name)
		{
			int value;
			return int.TryParse(field(request, name), out value) ? value : -1;
		}

		/// <summary>The deck slots sent with a save: deck&lt;cell&gt;_card|stack|vehicle and deck&lt;cell&gt;_stack_num.</summary>
		private static Dictionary<string, string> postedDeck(Request request)
		{
			var deck = new Dictionary<string, string>();
			foreach (var pair in request.Form) {
				if (pair.Key.StartsWith("deck", StringComparison.Ordinal) && pair.Key.Contains("_") && pair.Key != "deck_no") {
					deck[pair.Key] = pair.Value;
				}
			}
			return deck;
		}

		private static bool isSerialKey(string key)
		{
			return key.EndsWith("_card", StringComparison.Ordinal) || key.EndsWith("_stack", StringComparison.Ordinal) || key.EndsWith("_vehicle", StringComparison.Ordinal);
		}

		/// <summary>A serial the player does not own, or null.</summary>
		private string unknownSerial(IEnumerable<KeyValuePair<string, string>> deck)
		{
			foreach (var pair in deck) {
				if ((pair.Key.StartsWith("support", StringComparison.Ordinal) || isSerialKey(pair.Key)) && !decks().Cards.Contains(pair.Value)) {
					return pair.Value;
				}
			}
			return null;
		}

		private List<KeyValuePair<string, string>> supportPairs(int deckNo)
		{
			var list = new List<KeyValuePair<string, string>>();
			List<string> support;
			if (decks().Support.TryGetValue(deckNo, out support)) {
				for (int i = 0; i < support.Count; i++) {
					list.Add(new KeyValuePair<string, string>("support" + (i + 1), support[i]));
				}
			}
			return list;
		}

		private List<KeyValuePair<string, string>> restrictPairs()
		{
			var list = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < decks().Restrict.Count; i++) {
				list.Add(new KeyValuePair<string, string>("restrict" + (i + 1), decks().Restrict[i]));
			}
			return list;
		}

		private Dictionary<string, string> deckOrEmpty(int deckNo)
		{
			Dictionary<string, string> deck;
			return decks().Decks.TryGetValue(deckNo, out deck) ? deck : new Dictionary<string, string>();
		}

		/// <summary>
		/// Deck editor load: load_deck_template (auto_all, temp1..temp6), to_deck_no. Answers the chosen deck's slots,
		/// the support deck of the deck being edited (to_deck_no) and the serials that may not be placed.
		/// </summary>
		[Route("card/deck/deck_field_load_template")]
		private Reply deckFieldLoadTemplate(Request request)
		{
			var name = field(request, "load_deck_template");
			var answer = new List<KeyValuePair<string, string>>(name == "auto_all" ? decks().Auto : deckOrEmpty(templateDeckNo(name)));
			answer.AddRange(supportPairs(intField(request, "to_deck_no")));
			answer.AddRange(restrictPairs());
			return pairsReply(answer);
		}

		/// <summary>
		/// Deck editor support load: load_deck_template (temp1..temp6), to_deck_no. Answers that template's support deck,
		/// the slots of the deck being edited (they may not join the support deck) and the restricted serials.
		/// </summary>
		[Route("card/deck/deck_field_load_support_template")]
		private Reply deckFieldLoadSupportTemplate(Request request)
		{
			var answer = supportPairs(templateDeckNo(field(request, "load_deck_template")));
			answer.AddRange(deckOrEmpty(intField(request, "to_deck_no")));
			answer.AddRange(restrictPairs());
			return pairsReply(answer);
		}

		/// <summary>
		/// Deck editor save: deck_no (100..600) and the slots. A deck number that is not a template answers error_message;
		/// a serial the player does not own answers reload_flag=1 (the client starts over); else the deck is kept.
		/// </summary>
		[Route("card/deck/deck_field_save_template")]
		private Reply deckFieldSaveTemplate(Request request)
		{
			var deck = postedDeck(request);
			return saveTemplate(request, deck, deckNo => decks().Decks[deckNo] = deck);
		}

		/// <summary>Deck editor support save: deck_no (100..600) and support1..n; the same refusals as a deck save.</summary>
		[Route("card/deck/deck_field_save_support_template")]
		private Reply deckFieldSaveSupportTemplate(Request request)
		{
			var support = new List<string>();
			var posted = new List<KeyValuePair<string, string>>();
			for (int i = 1; request.Form.ContainsKey("support" + i); i++) {
				support.Add(request.Form["support" + i]);
				posted.Add(new KeyValuePair<string, string>("support" + i, request.Form["support" + i]));
			}
			return saveTemplate(request, posted, deckNo => decks().Support[deckNo] = support);
		}

		/// <summary>A template save's checks and answers: deck_no must be a template and every posted serial owned; then keep stores it.</summary>
		private Reply saveTemplate(Request request, IEnumerable<KeyValuePair<string, string>> posted, Action<int> keep)
		{
			int deckNo = intField(request, "deck_no");
			if (!decks().Support.ContainsKey(deckNo)) {
				return pairsReply(new Dictionary<string, string> { { "error_message", "This deck cannot be saved." } });
			}
			if (unknownSerial(posted) != null) {
				return pairsReply(new Dictionary<string, string> { { "reload_flag", "1" }, { "reload_text", "Your cards have changed. Please start again." } });
			}
			keep(deckNo);
			return pairsReply(new Dictionary<string, string> { { "reload_flag", "0" } });
		}

		/// <summary>
		/// Formation load: load_deck_template (auto_all, temp1..temp6, copy). Answers the deck's slots and reload_flag, where
		/// the formation screen stops reading slots (it reads every pair before it as a deck slot); a deck with no cards
		/// answers reload_flag alone.
		/// </summary>
		[Route("card/deck/deck_field_load")]
		private Reply deckFieldLoad(Request request)
		{
			var name = field(request, "load_deck_template");
			var deck = name == "auto_all" ? decks().Auto : name == "copy" ? deckOrEmpty(100) : deckOrEmpty(templateDeckNo(name));
			return pairsReply(new List<KeyValuePair<string, string>>(deck) { new KeyValuePair<string, string>("reload_flag", "0") });
		}

		/// <summary>Formation save: the slots, and save_deck_template (1..6 saves into that template; absent or 0, the formation deck).</summary>
		[Route("card/deck/deck_field_save")]
		private Reply deckFieldSave(Request request)
		{
			var deck = postedDeck(request);
			if (unknownSerial(deck) != null) {
				return error(400, "Unknown card.");
			}
			int template = intField(request, "save_deck_template");
			decks().Decks[template >= 1 && template <= 6 ? template * 100 : 0] = deck;
			return json(new JsonObject { ["code"] = 200 });
		}

		/// <summary>A template's name: deck_no (1..6) and name.</summary>
		[Route("card/deck/save_template_name_do")]
		private Reply saveTemplateNameDo(Request request)
		{
			int deckNo = intField(request, "deck_no");
			if (deckNo < 1 || deckNo > 6) {
				return error(400, "Unknown template.");
			}
			decks().TemplateNames[deckNo] = field(request, "name");
			return json(new JsonObject { ["code"] = 200 });
		}
	}
}
