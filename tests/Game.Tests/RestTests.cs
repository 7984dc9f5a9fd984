/*
 * Opens the card-selling scene by a link and checks the rows it lists, the list query it sends and
 * the choice it saves. Names reads each row's SortTargetNum label, and LastListRequest takes the
 * newest list request from the shared requests log under a lock on that log, as every read of it
 * here does. The saved choice is a comma-joined type, attribute and sort: 1,1,7 stands for type 1,
 * attribute 1 and sort 7.
 */
using System.Linq;
using GameStart;
using Jalvabex.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The card-selling list a page opens.</summary>
	public class RestTests : GameTest
	{
		static Transform List() { return GameObject.Find("CardListSmallContent").transform; }

		/// <summary>
		/// Gives one string per list row, in child order, so an empty list yields an empty array.
		/// </summary>
		static string[] Names()
		{
			var list = List();
			return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).Find("SortTargetNum").GetComponent<Text>().text).ToArray();
		}

		string LastListRequest()
		{
			// Null while no list request has been logged, which callers must allow for before
			// calling Contains.
			lock (requests) return requests.LastOrDefault(r => r.Contains("multiple_selling/list"));
		}

		[Fact]
		public void CardSellListsTheCardsAndKeepsTheChosenFilter()
		{
			if (Isolated()) return;
			BootUntilRunning();
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=CardSell"));
			// The && matters: List calls Find(...).transform, which would throw before the content
			// object exists.
			Assert.True(RunUntil(() => GameObject.Find("CardListSmallContent") != null && Names().Length == 2));
			Assert.Equal(new[] { "Scout pilot", "Patrol craft" }, Names());
			Assert.Equal("3", List().GetChild(0).Find("Level/Num").GetComponent<Text>().text);
			Assert.Contains("type=1&attribute=1&sort=7", LastListRequest());
			// The saved choice mirrors the query, with type, attribute and sort in that order.
			Assert.Equal("1,1,7", SystemData.GetCardSellList());

			// A type tab and a filter reload the list with them and save them; the same filter again does nothing.
			Assert.Null(Commands.Press("GameObjectTypeTab/Toggle3"));
			// The wait also needs the cardsell access mode back at NoAccess, so the filter is
			// pressed only once that mode has settled.
			Assert.True(RunUntil(() => LastListRequest().Contains("type=3&attribute=1") && NetworkManager.CheckWwwAccessMode("cardsell") == NetworkManager.Status.NoAccess));
			Assert.Null(Commands.Press("GameObjectFilterWrap"));
			Assert.Null(Commands.Press("GameObjectFilterWindow/Toggle3"));
			Assert.True(RunUntil(() => LastListRequest().Contains("type=3&attribute=3")));
			Assert.Equal("3,3,7", SystemData.GetCardSellList());
			int count;
			// Counts list requests before the same filter is chosen a second time; the count
			// afterwards must be unchanged.
			lock (requests) count = requests.Count(r => r.Contains("multiple_selling/list"));
			Assert.Null(Commands.Press("GameObjectFilterWrap"));
			Assert.Null(Commands.Press("GameObjectFilterWindow/Toggle3"));
			// A condition that never holds just lets the run go on for 20; its result is ignored
			// because only the lack of a new request matters.
			RunUntil(() => false, 20);
			lock (requests) Assert.Equal(count, requests.Count(r => r.Contains("multiple_selling/list")));
		}

		[Fact]
		public void CardSellTakesTapsAgainAfterTheListFailedToLoad()
		{
			if (Isolated()) return;
			BootUntilRunning();
			// With the server stopped the scene still opens, but its list request gets no answer;
			// the later wait of 200 gives that load time to fail.
			GameHost.Server.Stop();
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=CardSell"));
			Assert.True(RunUntil(() => GameObject.Find("CardListSmallContent") != null));
			RunUntil(() => false, 200);
			GameHost.Server.Start();

			// A type tab loads the list once the server answers again.
			Assert.Null(Commands.Press("GameObjectTypeTab/Toggle3"));
			// Null is checked first, since no list request need have been logged while the server
			// was down.
			Assert.True(RunUntil(() => LastListRequest() != null && LastListRequest().Contains("type=3") && Names().Length == 2));
		}

		[Fact]
		public void CardSellReadsTheSavedChoiceAndResetsABadOne()
		{
			if (Isolated()) return;
			BootUntilRunning();
			// A saved 2,3,5 must reach the query as type 2, attribute 3 and sort 5.
			SystemData.SetCardSellList("2,3,5");
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=CardSell"));
			Assert.True(RunUntil(() => GameObject.Find("CardListSmallContent") != null && Names().Length == 2));
			Assert.Contains("type=2&attribute=3&sort=5", LastListRequest());

			// A saved choice that does not parse is saved again with the defaults.
			SystemData.SetCardSellList("x,1,1");
			Assert.Null(Commands.Link("dciapp://unity.open/?scene=CardSell"));
			// An unparseable first field replaces the whole saved choice with the defaults 1,1,7,
			// not only that field.
			Assert.True(RunUntil(() => SystemData.GetCardSellList() == "1,1,7"));
		}
	}
}
