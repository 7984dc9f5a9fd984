// Stand-in for the game's server: the home screen's data (api/unity?act1=/home/home).
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// The home screen: player values, news and goals (links made absolute), notices, goals, banners and popups, in the shape Jalvabex.Home.Home reads.
		/// </summary>
		[Route("api/unity/home/home")]
		private Reply home(Request request)
		{
			var body = readData("home.json");
			foreach (var entry in body["whats_new_list"].AsObject()) {
				var news = entry.Value as JsonObject;
				if (news != null) {
					news["link"] = absolute((string)news["link"]);
				}
			}
			body["goals_link"] = absolute((string)body["goals_link"]);
			return json(body);
		}
	}
}
