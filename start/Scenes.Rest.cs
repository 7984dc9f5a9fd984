using Jalvabex.Card;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>
		/// The card-selling list a page opens (scene=CardSell): CardSell loads the list into the scroll view's
		/// content, CardListSmallContent, which it finds by name; the prefab wires the filter and sort toggles.
		/// </summary>
		[Scene("CardSell")]
		static void CardSell()
		{
			var canvas = Canvas();
			Host.MakeSceneObject("CardListSmallContent", canvas.transform);
			var sell = Host.MakeSceneObject("CardSell", canvas.transform).AddComponent<CardSell>();
			sell.GameObjectFilterWrap.AddComponent<Toggle>().onValueChanged.AddListener(on => sell.SetToggleFilterList());
			sell.GameObjectSortWrap.AddComponent<Toggle>().onValueChanged.AddListener(on => sell.SetToggleSortList());
		}
	}
}
