// Stand-in for the game's server: the crystal shop's list, the age it keeps and the purchase steps (item info, flow check, signature).
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// The shop screen's labels, the packs (charalist) and the age rules, all as strings, as Jalvabex.Shop.ShopList casts them.
		/// </summary>
		[Route("api/unity/item/shop/list")]
		private Reply shopList(Request request)
		{
			return json(readData("shop.json"));
		}

		/// <summary>
		/// Keeps the age bracket sent (type "10", "20" or "30"); answers {code}.
		/// </summary>
		[Route("api/shop/set_age")]
		private Reply shopSetAge(Request request)
		{
			var type = field(request, "type");
			if (type != "10" && type != "20" && type != "30") {
				return error(400, "Invalid age.");
			}
			return json(new JsonObject { ["code"] = 200 });
		}

		/// <summary>
		/// The store items on sale: {code, items: [{iab_product_id, price}]}.
		/// </summary>
		[Route("shop/get_iab_item_info")]
		[Route("shop/get_iab_item_info_usd")]
		private Reply shopItemInfo(Request request)
		{
			return json(new JsonObject { ["code"] = 200, ["items"] = readData("shop_iab.json")["items"].DeepClone() });
		}

		/// <summary>
		/// Whether the product may be bought: {code, result (0 = yes), nonce (the payload the store signs)}.
		/// </summary>
		[Route("shop/check_iab_flow")]
		private Reply shopCheckIabFlow(Request request)
		{
			var shop = readData("shop_iab.json");
			var product = field(request, "product_id");
			var known = false;
			foreach (var item in shop["items"].AsArray()) {
				known |= (string)item["iab_product_id"] == product;
			}
			return json(new JsonObject { ["code"] = 200, ["result"] = known ? 0 : 1, ["nonce"] = (string)shop["nonce"] });
		}

		/// <summary>
		/// A purchase's receipt: article_id, price, result_json and signature must all be sent.
		/// Answers {code, redirectUrl: null}: the client then opens the result page.
		/// </summary>
		[Route("shop/accept_signature")]
		private Reply shopAcceptSignature(Request request)
		{
			foreach (var name in new[] { "article_id", "price", "result_json", "signature" }) {
				if (string.IsNullOrEmpty(field(request, name))) {
					return error(1703, "Receipt error.");
				}
			}
			return json(new JsonObject { ["code"] = 200, ["redirectUrl"] = null });
		}
	}
}
