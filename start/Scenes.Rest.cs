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
			// The type tabs (types 1, 3 and 2, in the order Start reads them), the filter's attributes and the sort's
			// orders: toggles in a group each, each calling its tap with its code.
			Tabs(sell.GameObjectTypeTab, new[] { 1, 3, 2 }, sell.tapType);
			Tabs(sell.GameObjectFilterWindow, new[] { 1, 2, 3, 4 }, sell.tapFilter);
			Tabs(sell.GameObjectSortWindow, new[] { 1, 2, 3, 4, 5, 6, 7 }, sell.tapSort);
		}

		static void Tabs(GameObject parent, int[] codes, UnityEngine.Events.UnityAction<int> tap)
		{
			foreach (int code in codes)
			{
				var toggle = Host.MakeSceneObject("Toggle" + code, parent.transform).GetComponent<Toggle>();
				toggle.group = parent.GetComponent<ToggleGroup>();
				toggle.onValueChanged.AddListener(on => tap(code));
			}
		}
	}
}
