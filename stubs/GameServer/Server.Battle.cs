// Stand-in answers for the prologue (tutorial) steps the client sends while it plays its own story and battles.
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// The prologue's progress reports: the client reads only that the request finished.
		[Route("gacha/tutorial/gacha")]
		[Route("tutorial/guide/gacha_result")]
		[Route("tutorial/guide/get_count")]
		[Route("tutorial/guide/quest_clear")]
		[Route("tutorial/battle_win")]
		[Route("ally/invite/autoinvite")]
		[Route("battle/battle_do")]
		private Reply tutorialStep(Request request)
		{
			return json(new JsonObject { ["error"] = 0 });
		}

		/// <summary>
		/// The call sign chosen in the prologue: a name of 1 to 12 characters is taken (ng_lng 0); any other comes back
		/// as the part that cannot be used (ng_lng 1).
		/// </summary>
		[Route("player/update_name")]
		private Reply updateName(Request request)
		{
			var name = field(request, "nickname").Trim();
			var taken = name.Length > 0 && name.Length <= 12;
			return json(new JsonObject { ["error"] = 0, ["ng_lng"] = taken ? 0 : 1, ["name"] = name });
		}
	}
}
