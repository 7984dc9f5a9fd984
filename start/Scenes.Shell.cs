using System.Reflection;
using Jalvabex.Controllers;
using Jalvabex.Controllers.ButtonSetting;
using Jalvabex.Controllers.Slidable;
using Jalvabex.Core;
using Jalvabex.News;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>The header: a bar whose buttons the Controller finds and wires itself.</summary>
		[Prefab("Prefab/Controller/_HeaderNormal")]
		[Prefab("Prefab/Controller/_HeaderSlim")]
		static void Header(GameObject root)
		{
			root.AddComponent<SlidableHeaderAndFooter>();
		}

		/// <summary>The footer: its button settings in the order Home reads them (quest, card, ally, chat).</summary>
		[Prefab("Prefab/Controller/_FooterNormal")]
		[Prefab("Prefab/Controller/_FooterSlim")]
		static void Footer(GameObject root)
		{
			SetField(root.AddComponent<SlidableHeaderAndFooter>(), "buttonSettings", new ButtonSettingBase[] {
				MenuButton(root, "_ButtonMenuQuest", Jalvabex.Controllers.Controller.MenuType.Quest),
				MenuButton(root, "_ButtonMenuCard", Jalvabex.Controllers.Controller.MenuType.Card),
				MenuButton(root, "_ButtonMenuAlly", Jalvabex.Controllers.Controller.MenuType.Ally),
				root.transform.Find("_ButtonChat").gameObject.AddComponent<ButtonSettingChat>(),
			});
			root.transform.Find("_ChatWindow").gameObject.AddComponent<SlidableChatWindow>();
		}

		static ButtonSettingMenu MenuButton(GameObject root, string path, Jalvabex.Controllers.Controller.MenuType menu)
		{
			var button = root.transform.Find(path).gameObject.AddComponent<ButtonSettingMenu>();
			SetField(button, "matchingMenu", menu);
			return button;
		}

		/// <summary>The global menu: its News and Admin buttons open the news dialog; its page buttons load their pages.</summary>
		[Prefab("Prefab/Controller/_MenuGlobalContent")]
		static void MenuGlobal(GameObject root)
		{
			var menu = root.AddComponent<GlobalMenu>();
			Call(menu, "ButtonWrapper/ButtonNews", "OpenNews");
			Call(menu, "ButtonWrapper/ButtonAdmin", "OpenAdmin");
			// The news dialog is a prefab of its own (not a child of the menu).
			Object.DestroyImmediate(((Component)GetField(menu, "prefabNews")).gameObject);
			var news = Host.MakePlaceholder("GlobalNews");
			news.AddComponent<GlobalNews>();
			news.transform.Find("Admin").gameObject.AddComponent<NewsManager>();
			news.transform.Find("News").gameObject.AddComponent<PlayerUpdateManager>();
			SetField(menu, "prefabNews", news.GetComponent<Jalvabex.Apps.Dialog>());
			Pages(root, "ButtonWrapper/ButtonInbox", "gift/get/list", "ButtonWrapper/ButtonGoals", "mission/list", "ButtonWrapper/ButtonSettings", "setting/setting");
		}

		[Prefab("Prefab/Controller/_MenuAlly")]
		static void MenuAlly(GameObject root)
		{
			root.AddComponent<SlidableMenu>();
			Pages(root, "ButtonWrapper/ButtonLegion", "guild/guild/top", "ButtonWrapper/FourthRow/ButtonAllyList", "ally/ally/list");
		}

		[Prefab("Prefab/Controller/_MenuQuest")]
		static void MenuQuest(GameObject root)
		{
			root.AddComponent<SlidableMenu>();
			Pages(root, "ButtonWrapper/ButtonQuestNormal", "quest/quest/list");
		}

		[Prefab("Prefab/Controller/_MenuBattle")]
		static void MenuBattle(GameObject root)
		{
			root.AddComponent<SlidableMenu>();
			Pages(root, "ButtonWrapper/ButtonBattle", "battle/entrance", "ButtonWrapper/SecondRow/ButtonBattleRanking", "battle_ranking/entrance/entrance");
		}

		[Prefab("Prefab/Controller/_MenuCard")]
		static void MenuCard(GameObject root)
		{
			root.AddComponent<SlidableMenu>();
			Pages(root, "ButtonWrapper/FirstRow/ButtonCardPack", "gacha/gacha/list", "ButtonWrapper/FourthRow/ButtonCardBinder", "card/card/list");
		}

		/// <summary>Menu buttons that load a content page (path, page, path, page, ...), as their persistent LoadURL listeners do.</summary>
		static void Pages(GameObject root, params string[] pairs)
		{
			for (int i = 0; i < pairs.Length; i += 2)
				root.transform.Find(pairs[i]).gameObject.AddComponent<PageLink>().page = pairs[i + 1];
		}

		static void Call(Component target, string path, string method)
		{
			var call = target.transform.Find(path).gameObject.AddComponent<PersistentCall>();
			call.target = target;
			call.method = method;
		}

		static object GetField(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		static void SetField(object owner, string name, object value)
		{
			owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
		}
	}

	/// <summary>A prefab button's persistent call of a method of its prefab (Instantiate keeps it, as it keeps the prefab's listeners).</summary>
	public class PersistentCall : MonoBehaviour
	{
		[SerializeField] internal Component target;
		[SerializeField] internal string method;

		void Awake() { GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method).Invoke(target, null)); }
	}

	/// <summary>A prefab menu button's persistent LoadURL call: it loads its content page in the web view.</summary>
	public class PageLink : MonoBehaviour
	{
		[SerializeField] internal string page;

		void Awake() { GetComponent<Button>().onClick.AddListener(() => Controller.LoadUrl(NetworkManager.GetUri(page), null, true)); }
	}
}
