// Stand-in for the game's server: the card-selling list (CardSell).
namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// The player and the cards that can be sold, from Data/rest_card_sell.json; type, attribute and sort
		/// (the screen's tab, filter and order) pick nothing here: every card is listed.
		/// </summary>
		[Route("api/unity/card/multiple_selling/list")]
		private Reply cardSellList(Request request)
		{
			return json(readData("rest_card_sell.json"));
		}
	}
}
