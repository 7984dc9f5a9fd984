using System.Reflection;
using Jalvabex.Controllers;
using Jalvabex.Controllers.ButtonSetting;
using Jalvabex.Controllers.Slidable;
using Jalvabex.Core;
using Jalvabex.News;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	public static partial class Scenes
	{
		/// <summary>The header: a bar whose menu button the Controller finds and wires itself; its shortcut buttons load the Controller's shortcut pages.</summary>
		[Prefab("Prefab/Controller/_HeaderNormal")]
		[Prefab("Prefab/Controller/_HeaderSlim")]
		static void Header(GameObject root)
		{
			root.AddComponent<SlidableHeaderAndFooter>();
			Pages(root, "_ButtonHome", "home/home", "_ButtonInbox", "gift/get/list", "_ButtonGoals", "mission/list", "_ButtonCardPack", "gacha/gacha/list", "_ButtonShop", "item/shop/list");
		}

		/// <summary>The footer: its button settings in the order Home reads them (quest, card, ally, chat).</summary>
		[Prefab("Prefab/Controller/_FooterNormal")]
		[Prefab("Prefab/Controller/_FooterSlim")]
		static void Footer(GameObject root)
		{
			SetSerialized(root.AddComponent<SlidableHeaderAndFooter>(), "buttonSettings", new ButtonSettingBase[] {
				MenuButton(root, "_ButtonMenuQuest", Jalvabex.Controllers.Controller.MenuType.Quest),
				MenuButton(root, "_ButtonMenuCard", Jalvabex.Controllers.Controller.MenuType.Card),
				MenuButton(root, "_ButtonMenuAlly", Jalvabex.Controllers.Controller.MenuType.Ally),
				root.transform.Find("_ButtonChat").gameObject.AddComponent<ButtonSettingChat>(),
			});
			// The legion chat window over the footer, with its own footer (input); the chat button opens it, its close button closes it.
			var chat = root.transform.Find("_ChatWindow").gameObject.AddComponent<SlidableChatWindow>();
			Prefab<FixedPhrasesDialog>(chat.transform.Find("Footer").gameObject.AddComponent<SlidableFooter>(), "prefabFixedPhrasesDialog", "FixedPhrasesDialog");
			Call(root.transform.Find("_ButtonChat"), chat, "Open");
			Call(chat.transform.Find("ButtonClose"), chat, "Close");
		}

		static ButtonSettingMenu MenuButton(GameObject root, string path, Jalvabex.Controllers.Controller.MenuType menu)
		{
			var button = root.transform.Find(path).gameObject.AddComponent<ButtonSettingMenu>();
			SetSerialized(button, "matchingMenu", menu);
			return button;
		}

		/// <summary>The global menu: its News and Admin buttons open the news dialog; its page buttons load their pages.</summary>
		[Prefab("Prefab/Controller/_MenuGlobalContent")]
		static void MenuGlobal(GameObject root)
		{
			var menu = root.AddComponent<GlobalMenu>();
			Call(root.transform.Find("ButtonWrapper/ButtonNews"), menu, "OpenNews");
			Call(root.transform.Find("ButtonWrapper/ButtonAdmin"), menu, "OpenAdmin");
			var news = Prefab<Jalvabex.Apps.Dialog>(menu, "prefabNews", "GlobalNews").gameObject;
			var global = news.AddComponent<GlobalNews>();
			var admin = news.transform.Find("Admin").gameObject.AddComponent<NewsManager>();
			Call(admin.transform, global, "OnError").onEvent = "OnErrorWithLoadingAll";
			var element = Call(admin.transform, global, "OnError");
			element.onEvent = "OnErrorWithLoadingElement";
			element.argument = true;
			var updates = news.transform.Find("News").gameObject.AddComponent<PlayerUpdateManager>();
			Call(updates.transform, updates, "OnErrorDialog").onEvent = "OnErrorWithLoading";
			// Its two tabs: the toggle that GlobalNews turns on shows its panel; their group turns the other off.
			Tab(news, "toggleAdmin", admin.gameObject);
			Tab(news, "toggleNews", updates.gameObject);
			// The updates list: its element template (a button with its text) under the list, the count text, the dialog it closes.
			SetSerialized(updates, "DialogNews", news.GetComponent<Jalvabex.Apps.Dialog>());
			var settings = (Jalvabex.Home.NewsDialogSettings)GetField(updates, "NewsDialog");
			settings.GameObjectNewsElement = updates.transform.Find("elementParent/newsElement").gameObject;
			settings.TextNewsElement = settings.GameObjectNewsElement.transform.Find("textDetail").GetComponent<Text>();
			settings.ButtonNewsElement = settings.GameObjectNewsElement.GetComponent<Button>();
			settings.textNews = updates.transform.Find("textNews").GetComponent<Text>();
			Pages(root, "ButtonWrapper/ButtonInbox", "gift/get/list", "ButtonWrapper/ButtonGoals", "mission/list", "ButtonWrapper/ButtonSettings", "setting/setting");
		}

		static void Tab(GameObject root, string toggle, GameObject panel)
		{
			var t = root.transform.Find(toggle).GetComponent<Toggle>();
			t.group = root.GetComponent<ToggleGroup>();
			t.gameObject.AddComponent<TabToggle>().panel = panel;
			panel.SetActive(false);
		}

		[Prefab("Prefab/Controller/_MenuAlly")]
		static void MenuAlly(GameObject root)
		{
			Badges(root.AddComponent<SlidableMenu>(), "ButtonWrapper/ButtonLegion", "ButtonWrapper/FourthRow/ButtonAllyList");
			Pages(root, "ButtonWrapper/ButtonLegion", "guild/guild/top", "ButtonWrapper/FourthRow/ButtonAllyList", "ally/ally/list");
		}

		[Prefab("Prefab/Controller/_MenuQuest")]
		static void MenuQuest(GameObject root)
		{
			Badges(root.AddComponent<SlidableMenu>(), "ButtonWrapper/ButtonQuestNormal");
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
			Badges(root.AddComponent<SlidableMenu>(), "ButtonWrapper/FirstRow/ButtonCardPack", "ButtonWrapper/FourthRow/ButtonCardBinder");
			Pages(root, "ButtonWrapper/FirstRow/ButtonCardPack", "gacha/gacha/list", "ButtonWrapper/FourthRow/ButtonCardBinder", "card/card/list");
		}

		/// <summary>A menu's badges that Home sets from the home data, in its order: each button's notification text and its warning mark (hidden until warned).</summary>
		static void Badges(SlidableMenu menu, params string[] buttons)
		{
			SetSerialized(menu, "notifications", System.Array.ConvertAll(buttons, b => menu.transform.Find(b + "/Notification").GetComponent<Text>()));
			SetSerialized(menu, "warnings", System.Array.ConvertAll(buttons, b => menu.transform.Find(b + "/Warning").GetComponent<Text>()));
			foreach (var warning in menu.Warnings) warning.gameObject.SetActive(false);
		}

		/// <summary>Menu buttons that load a content page (path, page, path, page, ...), as their persistent LoadURL listeners do.</summary>
		static void Pages(GameObject root, params string[] pairs)
		{
			for (int i = 0; i < pairs.Length; i += 2)
				root.transform.Find(pairs[i]).gameObject.AddComponent<PageLink>().page = pairs[i + 1];
		}

		static PersistentCall Call(Transform button, Component target, string method)
		{
			var call = button.gameObject.AddComponent<PersistentCall>();
			call.target = target;
			call.method = method;
			return call;
		}

		/// <summary>A prefab that a serialized field names: a blank prefab of its own, not a child of the owner's object.</summary>
		static T Prefab<T>(Component owner, string field, string name) where T : Component
		{
			var prefab = Host.MakePlaceholder(name).GetComponent<T>();
			Set(owner, field, prefab);
			return prefab;
		}

		static object GetField(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}
	}

	/// <summary>A prefab's persistent call of a method of its prefab (with its one argument), on a button's click or on the event named of its object (Instantiate keeps it, as it keeps the prefab's listeners).</summary>
	public class PersistentCall : MonoBehaviour
	{
		[SerializeField] internal Component target;
		[SerializeField] internal string method;
		[SerializeField] internal string onEvent;
		[SerializeField] internal bool argument;

		void Awake()
		{
			var m = target.GetType().GetMethod(method);
			UnityAction call = () => m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { argument });
			if (string.IsNullOrEmpty(onEvent)) GetComponent<Button>().onClick.AddListener(call);
			else foreach (var c in GetComponents<MonoBehaviour>())
				if (c.GetType().GetProperty(onEvent) is PropertyInfo p) ((UnityEvent)p.GetValue(c)).AddListener(call);
		}
	}

	/// <summary>A prefab tab's toggle: its persistent SetActive call shows its panel while it is on.</summary>
	public class TabToggle : MonoBehaviour
	{
		[SerializeField] internal GameObject panel;

		void Awake() { GetComponent<Toggle>().onValueChanged.AddListener(panel.SetActive); }
	}

	/// <summary>A prefab menu button's persistent LoadURL call: it loads its content page in the web view.</summary>
	public class PageLink : MonoBehaviour
	{
		[SerializeField] internal string page;

		void Awake() { GetComponent<Button>().onClick.AddListener(() => Controller.LoadUrl(NetworkManager.GetUri(page), null, true)); }
	}
}
