using System.Collections.Generic;
using System.Reflection;
using Jalvabex.Apps;
using Jalvabex.DeckEdit;
using Jalvabex.Formation;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
	/// <summary>
	/// The deck editor's scene (DeckEdit, run by DeckEditManager and its sub-managers) and the formation screen's
	/// (Formation, run by FormationManager): the prefab's part that the code reads by count or by name (the block
	/// grids, the deck slots, the arrays the managers index, the objects found by name), the references the prefab
	/// leaves empty, and the buttons and toggles the prefab wires to the managers' methods. Everything else is blank.
	/// </summary>
	public static partial class Scenes
	{
		// Anchor cells (1..18, rows of 6) where a card of each size fits, in card size order (1x1, 1x2, 2x1, 2x2, 2x3, 3x2).
		static readonly string[] deckSizeNames = { "1_1", "1_2", "2_1", "2_2", "2_3", "3_2" };
		static readonly int[][] deckAnchors =
		{
			Range(1, 18),
			Range(1, 12),
			Join(Range(1, 5), Range(7, 11), Range(13, 17)),
			Join(Range(1, 5), Range(7, 11)),
			Range(1, 5),
			Join(Range(1, 4), Range(7, 10)),
		};

		[Scene("DeckEdit")]
		static void DeckEdit()
		{
			// The managers without a screen of their own; the deck's 18 slots hold no card yet.
			var hub = Host.MakeSceneObject("DeckEditManager");
			hub.AddComponent<DeckEditManager>();
			hub.AddComponent<DeckEditParams>();
			hub.AddComponent<DeckEditNetworkManager>();
			var deck = hub.AddComponent<DeckEditDeckManager>();
			var ability = hub.AddComponent<DeckEditAbilityManager>();
			var blocks = hub.AddComponent<DeckEditBlockManager>();
			Unset(blocks, "SelectedBlock");
			Set(deck, "EditDeckList", new List<DeckEditDeck>(Many<DeckEditDeck>(hub.transform, "Slots/Slot", 18, (d, i) => { d.Index = i; Unset(d, "EditCard"); })));
			ability.AbilityList = new List<DeckEditAbility>(Many<DeckEditAbility>(hub.transform, "Abilities/Ability", 7, null));

			var root = Host.MakeSceneObject("DeckEdit", Canvas().transform);
			var ui = root.AddComponent<DeckEditUiManager>();
			var classify = root.AddComponent<DeckEditClassifyManager>();
			// The dialogs' parts sit in their dialogs.
			string[] dialogs = { "SaveDialog", "SaveSupportDialog", "MenuDialog", "MenuSupportDialog", "AssignmentDialog", "CautionDialog", "ErrorDialog", "AbilityDetailDialog" };
			for (int i = root.transform.childCount - 1; i >= 0; i--)
			{
				var part = root.transform.GetChild(i);
				foreach (var dialog in dialogs)
					if (part.name.StartsWith(dialog) && part.name != dialog) part.SetParent(root.transform.Find(dialog), false);
			}

			// The deck grid: one layer of blocks per card size (the layers in card size order, then the support deck's), each
			// block on its anchor cell. The card that follows the finger has a small box on a kinematic body: its overlap
			// with a block's trigger box tells the block. The screen has the canvas scale the code's drag ratio assumes
			// (Screen.width / 320), so the finger's pixels meet the blocks where the code puts the card.
			root.transform.localScale = Vector3.one * (Screen.width / 320f);
			var follow = ui.EditFollow.transform.Find("FollowRectTr").gameObject;
			follow.AddComponent<BoxCollider2D>().size = new Vector2(10f, 10f);
			follow.AddComponent<Rigidbody2D>().isKinematic = true;
			var grid = Host.MakeSceneObject("Deck/Grid", root.transform);
			var parents = new RectTransform[7];
			for (int s = 0; s < deckSizeNames.Length; s++)
			{
				var layer = Host.MakeSceneObject("Block" + deckSizeNames[s], grid.transform);
				parents[s] = (RectTransform)layer.transform;
				foreach (int cell in deckAnchors[s])
					OnCell(Host.MakeSceneObject("Block" + cell, layer.transform).AddComponent<DeckEditBlock>(), cell);
			}
			var supportDeck = Host.MakeSceneObject("SupportDeck", root.transform);
			var supportGrid = Host.MakeSceneObject("Grid", supportDeck.transform);
			Many<DeckEditBlock>(supportGrid.transform, "Block", 7, OnCell);
			supportDeck.SetActive(false);
			parents[6] = (RectTransform)supportGrid.transform;
			Set(blocks, "GridRectTr", grid.transform);
			Set(blocks, "SupportGridRectTr", supportGrid.transform);
			blocks.FocusSprites = new Sprite[3];
			Set(ui, "DeckObj", grid.transform.parent.gameObject);
			Set(ui, "SupportDeckObj", supportDeck);
			ui.BlockParents = parents;

			// The card list: the cards (made from the card prefab) sit under its content; a tap on a card reaches the card manager.
			var list = Host.MakeSceneObject("CardList", root.transform);
			var cards = list.AddComponent<DeckEditCardManager>();
			Unset(cards, "SelectedCard", "TouchedCard");
			var content = Host.MakeSceneObject("Content", list.transform).transform;
			var cardPrefab = Host.MakePlaceholder("Card");
			cardPrefab.AddComponent<DeckEditCard>();
			Set(cards, "prefabCard", cardPrefab);
			Set(cards, "cardListRectTr", content);
			Set(classify, "cardListContentRectTr", content);
			Set(ui, "CardListContentRectTr", content);
			Set(classify, "invisibleRectTr", Host.MakeSceneObject("Invisible", root.transform).transform);

			// The card detail panels (character, stack, vehicle).
			ui.EditUiCard = new DeckEditUiCard[3];
			string[] infoNames = { "CharacterInfo", "StackInfo", "VehicleInfo" };
			for (int i = 0; i < 3; i++)
			{
				var info = Host.MakeSceneObject(infoNames[i], root.transform).AddComponent<DeckEditUiCard>();
				info.RaceImages = Many<Image>(info.transform, "Race/Image", 10, null);
				Set(info, "SkillName", Host.MakeSceneObject("Skill/SkillName", info.transform).AddComponent<Text>());
				Set(info, "AbilityName", Host.MakeSceneObject("Ability/AbilityName", info.transform).AddComponent<Text>());
				info.ButtonClose.onClick.AddListener(info.UiClose);
				ui.EditUiCard[i] = info;
			}

			ui.RarityTexture = new Sprite[8];
			ui.RaceTexture = new Sprite[24];

			// Templates and assignments.
			var templates = ui.TemplateListWindowAnim.transform;
			ui.TemplateSwitchButtons = Many<Button>(templates, "Switch", 6, null);
			ui.TemplateSwitchButtonLabels = Many<Text>(templates, "Switch", 6, null, "/Label");
			ui.TemplateCopyButtons = Many<Button>(templates, "Copy", 6, null);
			ui.TemplateCopyButtonImages = Many<Image>(templates, "Copy", 6, null);
			ui.TemplateCopyButtonLabels = Many<Text>(templates, "Copy", 6, null, "/Label");
			Host.MakeSceneObject("Close", templates).AddComponent<Button>().onClick.AddListener(ui.UiTemplateListClose);
			ui.AssimentToggles = Many<Toggle>(ui.AssignmentObj.transform, "Toggle", 3, null);
			var assignment = ui.AssignmentDialog.transform;
			ui.AssignmentDialogToggles = Many<Toggle>(assignment, "Toggle", 3, (t, i) => t.onValueChanged.AddListener(on => ui.SetAssignmentTemp(i - 1)));
			ui.AssignmentDialogIconText = Many<Text>(assignment, "Toggle", 3, null, "/Icon");
			ui.AssignmentDialogNowText = Many<Text>(assignment, "Toggle", 3, null, "/Now");
			ui.AssignmentButton.onClick.AddListener(ui.AssignmentDialog.Show);

			// Support abilities: the rows, and the detail dialog with its race icons and level table.
			ui.AbilityListObj = new DeckEditUiManager.AbilityList[7];
			for (int i = 0; i < ui.AbilityListObj.Length; i++)
			{
				var row = Host.MakeSceneObject("Abilities/Ability" + (i + 1), supportDeck.transform).transform;
				int index = i;
				var button = row.gameObject.AddComponent<Button>();
				button.onClick.AddListener(() => ui.UiAbilityDetail(index));
				var races = new DeckEditUiManager.AbilityList.AbilityRaceDisplaySet[4];
				for (int r = 0; r < races.Length; r++)
				{
					races[r].RaceIcon = Host.MakeSceneObject("Races/Race" + (r + 1) + "/Icon", row).AddComponent<Image>();
					races[r].ValueText = Host.MakeSceneObject("Races/Race" + (r + 1) + "/Value", row).AddComponent<Text>();
				}
				ui.AbilityListObj[i] = new DeckEditUiManager.AbilityList
				{
					Obj = row.gameObject,
					DetaliObj = Host.MakeSceneObject("Detail", row),
					LayerObj = Host.MakeSceneObject("Layer", row),
					LayerAnimator = Host.MakeSceneObject("Layer", row).AddComponent<Animator>(),
					AbilityButton = button,
					AbilityText = Host.MakeSceneObject("Name", row).AddComponent<Text>(),
					AbilityTextLv = Host.MakeSceneObject("Lv", row).AddComponent<Text>(),
					AbilityNeedText = Host.MakeSceneObject("Need", row).AddComponent<Text>(),
					CardImages = Many<Image>(row, "Card", 7, null),
					AbilityRaceDisplay = races,
				};
			}
			var detail = ui.AbilityDetailDialog.transform;
			ui.AbilityDetailDialogIconList = new DeckEditUiManager.AbilityDetailIconObj[24];
			for (int r = 0; r < ui.AbilityDetailDialogIconList.Length; r++)
			{
				var icon = Host.MakeSceneObject("Races/Race" + r, detail);
				int race = 1 << r;
				icon.AddComponent<Button>().onClick.AddListener(() => ui.UiAbilityRaceSelect(race));
				ui.AbilityDetailDialogIconList[r] = new DeckEditUiManager.AbilityDetailIconObj { IconObj = icon, RaceValueText = Host.MakeSceneObject("Value", icon.transform).AddComponent<Text>() };
			}
			var table = new DeckEditUiManager.AbilityDetailTable
			{
				Obj = Host.MakeSceneObject("Table", detail),
				Tpl = new DeckEditUiManager.AbilityDetailTable.AbilityDetailTableTpl[5],
				TitleLvText = Host.MakeSceneObject("Table/TitleLv", detail).AddComponent<Text>(),
				TitleRaceStrengthText = Host.MakeSceneObject("Table/TitleRace", detail).AddComponent<Text>(),
				TitleEffectStrengthText = Host.MakeSceneObject("Table/TitleEffect", detail).AddComponent<Text>(),
				NeedRaceSentenceText = Host.MakeSceneObject("Table/NeedRace", detail).AddComponent<Text>(),
			};
			for (int i = 0; i < table.Tpl.Length; i++)
			{
				var line = Host.MakeSceneObject("Table/Lv" + (i + 1), detail).transform;
				table.Tpl[i] = new DeckEditUiManager.AbilityDetailTable.AbilityDetailTableTpl
				{
					Obj = line.gameObject,
					ReachImageObj = new[] { Host.MakeSceneObject("Reach", line) },
					LvText = Host.MakeSceneObject("Lv", line).AddComponent<Text>(),
					RaceStrengthText = Host.MakeSceneObject("Race", line).AddComponent<Text>(),
					EffectStrengthText = Host.MakeSceneObject("Effect", line).AddComponent<Text>(),
				};
			}
			ui.AbilityDetailDialogTable = table;

			// Sort, filter and card type: toggles in their dialogs' toggle groups, each sorting when turned on.
			Set(classify, "cardTypeToggles", Toggles(ui.CardTypeDialog.transform, "Type", Names("Toggle", 1, 3), classify.SortWithToggle));
			Set(classify, "filterToggles", Toggles(ui.FilterDialog.transform, "Filter", Join(Names("Side/Toggle", 1, 4), Names("Other/Toggle", 5, 10)), classify.SortWithToggle));
			Set(classify, "sortToggles", Toggles(ui.SortDialog.transform, "Sort", Names("Toggle", 1, 21), classify.SortWithToggle));
			Set(classify, "raceToggles", Many<Toggle>(ui.FilterDialog.transform, "Race/Toggle", 24, null));
			var logic = Toggles(ui.FilterDialog.transform, "RaceLogic", new[] { "Or", "And" }, null);
			Set(classify, "raceLogicToggleOr", logic[0]);
			Set(classify, "raceLogicToggleAnd", logic[1]);
			logic[0].isOn = true;
			classify.DefaultSupportFilterTypeList = new List<DeckEditClassifyManager.FilterType>
			{
				DeckEditClassifyManager.FilterType.All, DeckEditClassifyManager.FilterType.Light, DeckEditClassifyManager.FilterType.Dark,
				DeckEditClassifyManager.FilterType.Neutral, DeckEditClassifyManager.FilterType.SupportAbility,
			};
			var filter = ui.FilterDialog.transform;
			Host.MakeSceneObject("RaceAll", filter).AddComponent<Button>().onClick.AddListener(() => classify.SelectRaceAll(true));
			Host.MakeSceneObject("RaceClear", filter).AddComponent<Button>().onClick.AddListener(() => classify.SelectRaceAll(false));
			Host.MakeSceneObject("RaceDecide", filter).AddComponent<Button>().onClick.AddListener(() => classify.SortWithToggle(true));
			ui.CardTypeButton.onClick.AddListener(ui.CardTypeDialog.Show);
			ui.FilterButton.onClick.AddListener(ui.FilterDialog.Show);
			Host.MakeSceneObject("SortButton", root.transform).AddComponent<Button>().onClick.AddListener(ui.SortDialog.Show);
			ui.FilterResetButton.onClick.AddListener(ui.UiFilterReset);
			ui.ButtonCancel.onClick.AddListener(ui.UiCancel);
		}

		[Scene("Formation")]
		static void Formation()
		{
			// The screen finds its parts by name (GameObject.Find); its blocks and toggles are counted and indexed.
			var root = Host.MakeSceneObject("Formation", Canvas().transform);
			var fm = root.AddComponent<FormationManager>();
			foreach (var path in new[] { "Header", "CardListSelectBox", "Content/NoCard", "Content/Invisible", "CardList/Content", "FingerFollowObject", "CharacterInfo", "VehicleInfo", "StackInfo", "Footer" })
				Host.MakeSceneObject(path, root.transform);
			// The card list is a scroll view: a touch on a card there is a potential drag, so its release drops on the screen.
			root.transform.Find("CardList").gameObject.AddComponent<ScrollRect>();
			// The header's totals start at the prefab's 0 (the screen reads them back as numbers).
			foreach (var value in new[] { "AtkValue", "DefValue", "CostValue" })
				Host.MakeSceneObject("Header/Param/" + value, root.transform).AddComponent<Text>().text = "0";
			// The deck's blocks, then one layer of blocks per card size; a block's references are set by its Initialize.
			var grid = Host.MakeSceneObject("Grid", root.transform).transform;
			string[] blockFields = { "formationCard", "focusImage", "cardImage", "leaderObj", "tapText", "RangeText", "StackText", "EventPObj", "PilotObj" };
			Many<FormationBlock>(grid, "Deck/Block", 18, (b, i) => Unset(b, blockFields));
			for (int s = 0; s < deckSizeNames.Length; s++)
				foreach (int cell in deckAnchors[s])
					Unset(Host.MakeSceneObject("Block" + deckSizeNames[s] + "/Block" + cell, grid).AddComponent<FormationBlock>(), blockFields);

			// The windows' toggles, one group each; the type and filter toggles sort when turned on, as the prefab wires them.
			UnityEngine.Events.UnityAction<bool> sort = on => { if (on) fm.SortWithToggle(); };
			Toggles(Host.MakeSceneObject("SortWindow/ButtonWrap", root.transform).transform, "ButtonContent", Join(new[] { "Recent/Toggle0" }, Names("Other/Toggle", 1, 16)), null);
			Toggles(Host.MakeSceneObject("FilterWindow/ButtonWrap", root.transform).transform, "ButtonContent", Join(new[] { "FilterAll/Toggle" }, Names("FilterAttribute/Toggle", 0, 2), Names("FilterOther/Toggle", 0, 4)), sort);
			Toggles(Host.MakeSceneObject("TypeWindow/ButtonWrap/ButtonContent", root.transform).transform, "CardTypeToggle", Names("Toggle", 0, 2), sort);
			var wraps = Host.MakeSceneObject("CardListSelectBox/SortFilterWrap", root.transform).transform;
			Host.MakeSceneObject("TypeWrap", wraps).AddComponent<Toggle>().onValueChanged.AddListener(on => fm.SetToggleTypeList());
			Host.MakeSceneObject("SortWrap", wraps).AddComponent<Toggle>().onValueChanged.AddListener(on => fm.SetToggleSortList());
			Host.MakeSceneObject("FilterWrap", wraps).AddComponent<Toggle>().onValueChanged.AddListener(on => fm.SetToggleFilterList());
			Host.MakeSceneObject("CardListSelectBox/Info", root.transform).AddComponent<Button>().onClick.AddListener(fm.DisplayCardInfoText);

			// The footer and the dialogs.
			Host.MakeSceneObject("Footer/Save", root.transform).AddComponent<Button>().onClick.AddListener(() => fm.SetVisibilitySaveDialog(1));
			Host.MakeSceneObject("Footer/Load", root.transform).AddComponent<Button>().onClick.AddListener(() => fm.SetVisibilityLoadDialog(1));
			Host.MakeSceneObject("Footer/Cancel", root.transform).AddComponent<Button>().onClick.AddListener(() => fm.SetVisibilityCautionDialog(7));
			foreach (var name in new[] { "SaveDialog", "LoadDialog", "SaveDialog2", "LoadDialog2", "TemplateDialog", "TemplateListDialog", "CautionDialog", "ErrorDialog" })
				Host.MakeSceneObject(name, root.transform).AddComponent<Dialog>();
			Set(fm, "saveButton", Host.MakeSceneObject("SaveDialog/SaveButton", root.transform).AddComponent<Button>());
			Host.MakeSceneObject("TemplateDialog/InputField", root.transform).AddComponent<InputField>();
			Many<Toggle>(Host.MakeSceneObject("TemplateListDialog/TemplateList/Content", root.transform).transform, "Template", 6, null);
			Host.MakeSceneObject("LoadDialog2/ButtonTemplateList", root.transform).AddComponent<Button>().onClick.AddListener(fm.ShowTemplateList);
		}

		/// <summary>The formation screen's card: its image shows the empty thumbnail until the card's own image is loaded; it is on no block yet.</summary>
		[Prefab("Prefab/Formation/Card")]
		static void FormationCardPrefab(GameObject root)
		{
			Unset(root.AddComponent<FormationCard>(), "installedBlock", "InfoText", "cardImage", "ForeGroundImage", "ForeGroundText", "EventPObj", "PilotObj", "StackObj");
			var empty = Resources.Load<Texture2D>(FormationDefine.TIME_OUT_TEXTURE);
			var sprite = Sprite.Create(empty, new Rect(0, 0, empty.width, empty.height), Vector2.zero);
			sprite.name = "ThumbCardEmpty";
			root.transform.Find("CardImage").GetComponent<Image>().sprite = sprite;
		}

		/// <summary>A grid block on its cell (rows of 6 cells of 50 canvas units), with a trigger box of the cell.</summary>
		static void OnCell(DeckEditBlock block, int cell)
		{
			block.Index = cell;
			block.transform.localPosition = new Vector3(35f + 50f * ((cell - 1) % 6), 375f - 50f * ((cell - 1) / 6), 0f);
			var box = block.GetComponent<BoxCollider2D>();
			box.size = new Vector2(48f, 48f);
			box.isTrigger = true;
		}

		/// <summary>Toggles under one toggle group (as the prefab groups them), each calling onChange when it changes.</summary>
		static Toggle[] Toggles(Transform parent, string groupPath, string[] names, UnityEngine.Events.UnityAction<bool> onChange)
		{
			var group = Host.MakeSceneObject(groupPath, parent).GetComponent<ToggleGroup>();
			var toggles = new Toggle[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				toggles[i] = Host.MakeSceneObject(names[i], group.transform).GetComponent<Toggle>();
				toggles[i].group = group;
				if (onChange != null) toggles[i].onValueChanged.AddListener(onChange);
			}
			return toggles;
		}

		/// <summary>n blank children (path + 1..n + suffix) each with a T; init gets each and its number.</summary>
		static T[] Many<T>(Transform parent, string path, int n, System.Action<T, int> init, string suffix = "") where T : Component
		{
			var items = new T[n];
			for (int i = 0; i < n; i++)
			{
				items[i] = Host.MakeSceneObject(path + (i + 1) + suffix, parent).GetComponent<T>();
				init?.Invoke(items[i], i + 1);
			}
			return items;
		}

		static string[] Names(string prefix, int from, int to)
		{
			return System.Array.ConvertAll(Range(from, to), i => prefix + i);
		}

		static int[] Range(int from, int to)
		{
			var cells = new int[to - from + 1];
			for (int i = 0; i < cells.Length; i++) cells[i] = from + i;
			return cells;
		}

		static T[] Join<T>(params T[][] parts)
		{
			var all = new List<T>();
			foreach (var p in parts) all.AddRange(p);
			return all.ToArray();
		}

		/// <summary>A serialized field set as the prefab sets it; the blank object the blank fill gave it goes.</summary>
		static void Set(Component owner, string field, object value)
		{
			var f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var blank = f.GetValue(owner) as Object;
			f.SetValue(owner, value);
			var go = blank is Component c ? c.gameObject : blank as GameObject;
			var kept = value is Component k ? k.gameObject : value as GameObject;
			if (go != null && go != kept && go.transform.parent == owner.transform) Object.DestroyImmediate(go);
		}

		/// <summary>References the prefab leaves empty (the code sets them): null, not blank.</summary>
		static void Unset(Component owner, params string[] fields)
		{
			foreach (var field in fields) Set(owner, field, null);
		}
	}
}
