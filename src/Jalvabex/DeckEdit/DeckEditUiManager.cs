/*
 * Drives the deck edit screen's UI. Initialize fills labels from the
 * DeckEditManager.Instance.Params.VariableDic string table, guarding each lookup with
 * DeckEditUtil.CheckKey, wires the buttons and builds the six template buttons with their
 * assignment markers. The screen runs in formation or support mode, held in
 * Params.SupportDeckEditMode. SwitchTemplate and SwitchToSupportDeckEdit rewire the template,
 * copy, menu, info and deck-switch buttons for that mode and load the deck through DeckManager.
 * Every confirmation reuses the one CautionDialog, reconfigured by SetCautionDialog.
 * UpdateDeckParams and UpdateSupportDeckParams refresh totals and point the save button at either
 * a warning or the matching save dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Localizations;

namespace Jalvabex.DeckEdit
{
	/// <summary>
	/// Deck edit ユーザーインターフェース管理
	/// </summary>
	public class DeckEditUiManager : MonoBehaviour
	{
		/// <summary>
		/// Indexed by race index: values from DeckEditUtil.RaceToIndexList, RaceToIndex and ability
		/// race entries pick a sprite here, and each caller skips indices at or beyond its length.
		/// </summary>
		public Sprite[] RarityTexture;
		public Sprite[] RaceTexture;
		public Sprite DeckCopyTexture;
		public Sprite SupportDeckCopyTexture;
		/// <summary>
		/// One entry per card type, indexed by (int)DeckEditCardManager.CardType in
		/// GetDeckEditUiCard and ShowCardInfo, so the Inspector order has to follow the enum
		/// values.
		/// </summary>
		public DeckEditUiCard[] EditUiCard;
		public DeckEditFollow EditFollow;
		public RectTransform[] BlockParents;
		public Animator LoadingIconAnim;

		[Space(20)]
		[Header("CardList")]
		[SerializeField]
		private GridLayoutGroup CardListGridLayoutGroup;
		/// <summary>
		/// Assigned fixed offsets in Initialize; the phone and tablet values differ only in the
		/// left offset.
		/// </summary>
		private RectOffset CardListTabletPadding;
		private RectOffset CardListPhonePadding;
		private readonly Vector2 CardListCellSizePhone = new Vector2(58, 74);
		private readonly Vector2 CardListCellSizeTablet = new Vector2(43.5f, 74);

		[Header("Deck")]
		[Space(20)]
		[SerializeField]
		private GameObject DeckObj;
		[SerializeField]
		private GameObject SupportDeckObj;

		[Header("Layer")]
		[Space(20)]
		[SerializeField]
		private Animator LayerCardListAnim;
		[SerializeField]
		private Animator LayerDeckParamsAnim;
		[SerializeField]
		private Animator LayerDeckAnim;
		[SerializeField]
		private Animator LayerMenuAnim;
		[SerializeField]
		private Animator LayerTemplateListAnim;
		[SerializeField]
		private Animator LayerScreenAnim;
		[SerializeField]
		private Animator LayerScreenAllAnim;

		/// <summary>
		/// ソート
		/// </summary>
		[Header("Sort")]
		[Space(20)]
		public RectTransform CardListContentRectTr;
		public GameObject StackNumObj;
		public Text CardTypeToggleText;
		public Text SortToggleText;
		public Text FilterToggleText;
		public Button CardTypeButton;
		public Button FilterButton;
		public Button FilterResetButton;
		public Text FilterResetButtonLabel;
		/// <summary>
		/// Category labels built in Initialize in the order card, stack, vehicle; UpdateSortInfo
		/// indexes this array by (int)cardType, so that order has to match the CardType values.
		/// </summary>
		private string[] cardTypes;

		public GameObject NoCardsObj;
		public Button InfoButton;
		public Text InfoButtonText;
		public Text CardTypeText;
		public Text FilterText;
		public Text SortText;
		public Text StackLimitText;
		public Text StackLimitValueText;

		/// <summary>
		/// カードタイプ
		/// </summary>
		[Space(20)]
		[Header("CardType Window")]
		public Dialog CardTypeDialog;
		public Text CardTypeToggleCharacterText;
		public Text CardTypeToggleStackText;
		public Text CardTypeToggleVehicleText;

		/// <summary>
		/// フィルター
		/// </summary>
		[Space(20)]
		[Header("Filter Window")]
		public Dialog FilterDialog;
		public Text FilterToggleAllText;
		public Text FilterToggleLightText;
		public Text FilterToggleDarkText;
		public Text FilterToggleNeutralText;
		public Text FilterToggleSkillText;
		public Text FilterToggleSRangeText;
		public Text FilterToggleMLRangeText;
		public Text FilterToggleHealerText;
		public Text FilterToggleEventPowerText;
		public Text FilterToggleSupportAbilityText;
		public Text FilterToggleRaceLogicOrText;
		public Text FilterToggleRaceLogicAndText;
		public Text FilterButtonRaceSelectAllLabelText;
		public Text FilterButtonRaceSelectClearLabelText;
		public Text FilterButtonRaceSelectDecideLabelText;
		
		/// <summary>
		/// ソート
		/// </summary>
		[Space(20)]
		[Header("Sort Window")]
		public Dialog SortDialog;
		public Text SortToggleRecentText;
		public Text SortToggleLevelDescText;
		public Text SortToggleLevelAscText;
		public Text SortToggleAtkDescText;
		public Text SortToggleAtkAscText;
		public Text SortToggleDefDescText;
		public Text SortToggleDefAscText;
		public Text SortToggleCostDescText;
		public Text SortToggleCostAscText;
		public Text SortToggleRarityDescText;
		public Text SortToggleRarityAscText;
		public Text SortToggleSkillLevelDescText;
		public Text SortToggleSkillLevelAscText;
		public Text SortToggleCardNameDescText;
		public Text SortToggleCardNameAscText;
		public Text SortToggleSkillNameDescText;
		public Text SortToggleSkillNameAscText;
		public Text SortToggleAccDescText;
		public Text SortToggleAccAscText;
		public Text SortToggleEvaDescText;
		public Text SortToggleEvaAscText;

		/// <summary>
		/// 種族
		/// </summary>
		[Space(20)]
		[Header("SupportRaceStrength")]
		public RaceStrenth[] RaceStrengths;

		/// <summary>
		/// デッキパラメーター
		/// </summary>
		[Header("DeckParams")]
		[Space(20)]
		public Text NewAtkText;
		public Text NewDefText;
		public Text NewCostText;
		public Text NewAtkValueText;
		public Text NewDefValueText;
		public Text NewCostValueText;
		public Text OldAtkValueText;
		public Text OldDefValueText;
		public Text OldCostValueText;
		public Text StackNumText;
		public Text StackNumValueText;
		public Text CostMaxValueText;

		/// <summary>
		/// スキルパラメーター
		/// </summary>
		[Header("Ability Params")]
		[Space(20)]
		public AbilityList[] AbilityListObj;
		public Text AbilityCostLabelText;
		public Text AbilityCostValueText;
		public Text AbilityCostMaxText;
		public Text AbilityNoInvokeText;

		[Space(20)]
		[Header("Menu")]
		public Button ButtonCancel;
		public Button ButtonSave;
		public Button ButtonMenu;
		public Text ButtonCancelLabel;
		public Text ButtonSaveLabel;
		public Text ButtonMenuLabel;

		[Space(10)]
		[Header("SaveDialog")]
		public Dialog SaveDialog;
		public Text SaveDialogSentence;
		public Button SaveDialogSaveButton;
		public Text SaveDialogSaveButtonLabel;

		[Space(10)]
		[Header("SaveSupportDialog")]
		public Dialog SaveSupportDialog;
		public Text SaveSupportDialogSentence;
		public Button SaveSupportDialogSaveButton;
		public Text SaveSupportDialogSaveButtonLabel;

		[Space(10)]
		[Header("MenuDialog")]
		public Dialog MenuDialog;
		public Text MenuDialogSubTitle1;
		public Text MenuDialogSubTitle2;
		public Text MenuDialogSubSentence1;
		public Text MenuDialogSubSentence2;
		public Button MenuDialogAutoButton;
		public Button MenuDialogClearButton;
		public Text MenuDialogAutoButtonLabel;
		public Text MenuDialogClearButtonLabel;

		[Space(10)]
		[Header("AssignmentDialog")]
		public Dialog AssignmentDialog;
		public Text AssignmentDialogSentence;
		/// <summary>
		/// Both arrays are indexed by assignment slot; InitialzeDialog loops over the icon array
		/// and also writes the now array at the same index, so the two need the same length.
		/// </summary>
		public Text[] AssignmentDialogIconText;
		public Text[] AssignmentDialogNowText;

		[Space(10)]
		[Header("MenuSupportDialog")]
		public Dialog MenuSupportDialog;
		public Text MenuSupportDialogSubTitle1;
		public Text MenuSupportDialogSubSentence1;
		public Button MenuSupportDialogClearButton;
		public Text MenuSupportDialogClearButtonLabel;

		[Space(10)]
		[Header("CautionDialog")]
		public Dialog CautionDialog;
		public Text CautionDialogSentence;
		public Button CautionDialogPositiveButton;
		public Button CautionDialogNegativeButton;
		public Text CautionDialogPositiveButtonLabel;
		public Text CautionDialogNegativeButtonLabel;
		public Image CautionDialogRaceImage;

		[Space(10)]
		[Header("ErrorDialog")]
		public Dialog ErrorDialog;
		public Text ErrorDialogSentence;
		public Button ErrorDialogButton;
		public Text ErrorDialogButtonLabel;
		private bool isErrorPositivePressed = false;

		[Space(10)]
		[Header("AbilityDetailDialog")]
		public Dialog AbilityDetailDialog;
		public Text AbilityDetailDialogName;
		public Text AbilityDetailDialogText;
		public AbilityDetailIconObj[] AbilityDetailDialogIconList;
		public AbilityDetailTable AbilityDetailDialogTable;


		[Space(10)]
		[Header("Template")]
		public Button DeckSwitchButton;
		public GameObject DeckSwitchFormationImageObj;
		public GameObject DeckSwitchSupportImageObj;
		public Text DeckSwicthButtonLabel;

		public Button TemplateListButton;
		public Text TemplateListButtonLabel;
		public Animator TemplateListWindowAnim;
		/// <summary>
		/// テンプレートの数
		/// </summary>
		private readonly int TemplateNum = 6;
		/// <summary>
		/// Addressed by 1-based template number minus one; InitializeTemplate reads child objects
		/// from the first TemplateNum entries, so at least six buttons are needed.
		/// </summary>
		public Button[] TemplateSwitchButtons;
		public Text[] TemplateSwitchButtonLabels;
		public Button[] TemplateCopyButtons;
		public Image[] TemplateCopyButtonImages;
		public Text[] TemplateCopyButtonLabels;

		public Button TemplateSupportListButton;
		public Text TemplateSupportListButtonLabel;

		/// <summary>
		/// Jagged table [template][slot]: six templates, each holding three marker objects (Attack,
		/// Deffence, Training) found under that template's button; built in InitializeTemplate and
		/// refreshed by UpdateAssignmentInfo.
		/// </summary>
		public GameObject[][] TemplateAssignmentObject;


		/// <summary>
		/// アサインメント
		/// </summary>
		[Space(10)]
		[Header("Assignment")]
		public GameObject AssignmentObj;
		/// <summary>
		/// Slot toggles in the same order as Params.AssignmentInfo; index i here, in
		/// AssignmentDialogToggles and in AssignmentInfo names the same slot.
		/// </summary>
		public Toggle[] AssimentToggles;
		public Toggle[] AssignmentDialogToggles;
		public Button AssignmentButton;

		public enum DialogPattern
		{
			Auto,
			Delete,
			LoadTemplate,
		}

		public enum CardInfoPattern
		{
			None,
			Atk_Def_Cost,
			All,
			/// <summary>
			/// Length is not a display state but the wrap bound: SwitchCardInfoText advances the
			/// value and falls back to None at or past Length, so storing Length makes the next
			/// call land on None.
			/// </summary>
			Length
		}

		public enum CardInfoSupportPattern
		{
			None,
			Race,
			All,
			/// <summary>
			/// Same wrap rule as CardInfoPattern, used by SwitchCardInfoSupportText.
			/// </summary>
			Length
		}

		/// <summary>
		/// Serializable so the Inspector can fill it; in UiAbilityDetail row i of Tpl describes
		/// ability level i + 1.
		/// </summary>
		[System.Serializable]
		public struct AbilityDetailTable
		{
			public GameObject Obj;
			public AbilityDetailTableTpl[] Tpl;
			public Text TitleLvText;
			public Text TitleRaceStrengthText;
			public Text TitleEffectStrengthText;
			public Text NeedRaceSentenceText;

			[System.Serializable]
			public struct AbilityDetailTableTpl
			{
				public GameObject Obj;
				public GameObject[] ReachImageObj;
				public Text LvText;
				public Text RaceStrengthText;
				public Text EffectStrengthText;
			}
		}

		/// <summary>
		/// Entries are indexed by race bit number in UiAbilityDetail, so the list order has to
		/// follow the race bits.
		/// </summary>
		[System.Serializable]
		public struct AbilityDetailIconObj
		{
			public GameObject IconObj;
			public Text RaceValueText;
		}

		/// <summary>
		/// Current overlay modes; only the two Switch methods and the mode switches change them,
		/// and the mode switches preset them before calling those methods.
		/// </summary>
		private CardInfoPattern cardInfoPatternData;
		private CardInfoSupportPattern cardInfoSupportPatternData;
		#region Color

		/// <summary>
		/// Colors for the difference readouts, chosen by GetColorParams: up when the new value is
		/// larger, down when smaller, plain when equal.
		/// </summary>
		private readonly Color ParamUpColor = new Color( 0.2078f, 0.9882f, 0.0000f );
		private readonly Color ParamDownColor = new Color( 0.9921f, 0.9647f, 0.5176f );
		private readonly Color ParamColor = new Color( 0.0823f, 0.9921f, 1.0000f );

		#endregion

		/// <summary>
		/// Card label strings filled by Initialize from a fixed key list: 0 level, 1 cost, 2 atk, 3
		/// def, 4 range, 5 skill, 6 leader, 7 card skill, 8 race type value, 9 ability. An entry
		/// stays null when its key is missing.
		/// </summary>
		private string[] cardParamText;
		private string lvlText;
		private string needActivateText;
		private string needLvUpText;

		/// <summary>
		/// Stopped by ShowCardInfo when set; Initialize resets it to null.
		/// </summary>
		private IEnumerator hideCoroutine;
		static UnityEngine.Events.UnityAction ads;
		static UnityEngine.Events.UnityAction adt;

		/// <summary>
		/// Entries are indexed by race bit in UpdateSupportDeckParams; bits past the array length
		/// are skipped there.
		/// </summary>
		[System.Serializable]
		public struct RaceStrenth
		{
			public GameObject Obj;
			public Text Value;
		}

		/// <summary>
		/// Rect offset .
		/// </summary>
		protected static RectOffset oneButtonRect;
		protected static RectOffset twoButtonRect;


		public void Initialize()
		{
			// Must run once before any other UI call and after Params and its VariableDic are
			// loaded, since the labels, cardTypes and cardParamText all come from there. It
			// prepares each card panel and the follow object, then runs InitializeWindow,
			// InitialzeDialog and InitializeTemplate in that order. A missing key leaves the
			// Inspector text unchanged.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			this.hideCoroutine = null;
			this.CardListTabletPadding = new RectOffset(-13, 29, -30, 40);
			this.CardListPhonePadding = new RectOffset(-22, 29, -30, 40);

			for (int i = 0; i < this.EditUiCard.Length; i++)
			{
				this.EditUiCard[i].Initialize();
			}

			this.EditFollow.Initialize();

			// カードタイプ設定
			this.cardTypes = new string[]
            {
                DeckEditUtil.CheckKey("tab_card_text") ? stringParams["tab_card_text"].ToString() : string.Empty,
                DeckEditUtil.CheckKey("tab_stack_text") ? stringParams["tab_stack_text"].ToString() : string.Empty,
                DeckEditUtil.CheckKey("tab_vehicle_text") ? stringParams["tab_vehicle_text"].ToString() : string.Empty
            };

			this.InitializeWindow();
			this.InitialzeDialog();
			this.InitializeTemplate();

			// Cost caps: the full cap for the formation deck and a third of it for ability cost,
			// e.g. CostMax 90 shows '/   90' and ' / 30'.
			this.CostMaxValueText.text = "/   " + DeckEditManager.Instance.Params.CostMax;
			this.AbilityCostMaxText.text = " / " + Mathf.Ceil(DeckEditManager.Instance.Params.CostMax / 3);
			if (DeckEditUtil.CheckKey("ui_ability_no_invoke_text"))
			{
				this.AbilityNoInvokeText.text = stringParams["ui_ability_no_invoke_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("stack_num_header_text"))
			{
				this.StackLimitText.text = stringParams["stack_num_header_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("category"))
			{
				// One localized string both titles the dialog and labels the button that opens it;
				// filter and sort follow the same pattern.
				this.CardTypeDialog.Title = this.CardTypeText.text = stringParams["category"].ToString();
			}
			if (DeckEditUtil.CheckKey("filter"))
			{
				this.FilterDialog.Title = this.FilterText.text = stringParams["filter"].ToString();
			}
			if (DeckEditUtil.CheckKey("sort"))
			{
				this.SortDialog.Title = this.SortText.text = stringParams["sort"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_left_button_text"))
			{
				this.ButtonCancelLabel.text = stringParams["ui_left_button_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_center_button_text"))
			{
				this.ButtonSaveLabel.text = stringParams["ui_center_button_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_right_button_text"))
			{
				this.ButtonMenuLabel.text = stringParams["ui_right_button_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("atk_text"))
			{
				this.NewAtkText.text = stringParams["atk_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("def_text"))
			{
				this.NewDefText.text = stringParams["def_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("cost_text"))
			{
				this.NewCostText.text = stringParams["cost_text"].ToString();
			}
			// The same cost_text string also labels the ability cost readout.
			if (DeckEditUtil.CheckKey("cost_text"))
			{
				this.AbilityCostLabelText.text = stringParams["cost_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("lvl_text"))
			{
				this.lvlText = stringParams["lvl_text"].ToString();
			}


			// cardParamText
			var paramIndexText = new string[]
            {
                "lvl_text", "cost_text", "atk_text", "def_text", "range_text",
				"skill_text", "leader_text", "card_skill_text", "race_type_value_text", "ability_text"
            };
			this.cardParamText = new string[paramIndexText.Length];
			for (int i = 0; i < paramIndexText.Length; i++)
			{
				if (DeckEditUtil.CheckKey(paramIndexText[i]))
				{
					this.cardParamText[i] = stringParams[paramIndexText[i]].ToString();
				}
			}

			// おなじみのセーブアラート
			#region Button Actions

			this.ButtonSave.onClick.AddListener(() => this.SaveDialog.Show());

			this.ButtonMenu.onClick.AddListener(() => this.MenuDialog.Show());

			this.InfoButton.onClick.AddListener(() => this.SwitchCardInfoText());

			#endregion

			// お馴染み翻訳されたテキスト連擁
			#region Toggle Window

			if (DeckEditUtil.CheckKey("ui_and_condition_text"))
			{
				this.FilterToggleRaceLogicAndText.text = stringParams["ui_and_condition_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_or_condition_text"))
			{
				this.FilterToggleRaceLogicOrText.text = stringParams["ui_or_condition_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_need_activate"))
			{
				this.needActivateText = stringParams["ui_need_activate"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_need_lv_up"))
			{
				this.needLvUpText = stringParams["ui_need_lv_up"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_filter_reset"))
			{
				this.FilterResetButtonLabel.text = stringParams["ui_filter_reset"].ToString();
			}

			#endregion
		}

		/// <summary>
		/// 開始前
		/// </summary>
		public void Ready()
		{
			//デッキをオートで用意した時がどうなるかわからないので真っ暗なら
			Debug.Log("Ready");
			// Covers the screen with the full-screen layer until GameStart plays its Hide state.
			this.SetLayerScreenAll("Show");
		}

		/// <summary>
		/// 開始した時
		/// </summary>
		public void GameStart()
		{
			Debug.Log("GameStart");
			this.SetLayerScreenAll("Hide");
		}

		/// <summary>
		/// 各ダイアログテキストの初期化
		/// </summary>
		private void InitializeWindow()
		{
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			DeckEditUtil.SetStringParams(ref this.CardTypeToggleCharacterText, "tab_card_text");
			DeckEditUtil.SetStringParams(ref this.CardTypeToggleStackText, "tab_stack_text");
			DeckEditUtil.SetStringParams(ref this.CardTypeToggleVehicleText, "tab_vehicle_text");
			DeckEditUtil.SetStringParams(ref this.InfoButtonText, "info");

			// Filter labels use keys sort1_select0 to 9 and sort labels sort2_select0 to 20;
			// UpdateSortInfo rebuilds the same key from the enum value, so FilterType and SortType
			// values must match these suffixes.
			DeckEditUtil.SetStringParams(ref this.FilterToggleAllText, "sort1_select0");
			DeckEditUtil.SetStringParams(ref this.FilterToggleLightText, "sort1_select1");
			DeckEditUtil.SetStringParams(ref this.FilterToggleDarkText, "sort1_select2");
			DeckEditUtil.SetStringParams(ref this.FilterToggleNeutralText, "sort1_select3");
			DeckEditUtil.SetStringParams(ref this.FilterToggleSkillText, "sort1_select4");
			DeckEditUtil.SetStringParams(ref this.FilterToggleSRangeText, "sort1_select5");
			DeckEditUtil.SetStringParams(ref this.FilterToggleMLRangeText, "sort1_select6");
			DeckEditUtil.SetStringParams(ref this.FilterToggleHealerText, "sort1_select7");
			DeckEditUtil.SetStringParams(ref this.FilterToggleEventPowerText, "sort1_select8");
			DeckEditUtil.SetStringParams(ref this.FilterToggleSupportAbilityText, "sort1_select9");

			DeckEditUtil.SetStringParams(ref this.FilterButtonRaceSelectAllLabelText, "filter_race_all_text");
			DeckEditUtil.SetStringParams(ref this.FilterButtonRaceSelectClearLabelText, "filter_race_clear_text");
			DeckEditUtil.SetStringParams(ref this.FilterButtonRaceSelectDecideLabelText, "filter_race_ok_text");

			DeckEditUtil.SetStringParams(ref this.SortToggleRecentText, "sort2_select0");
			DeckEditUtil.SetStringParams(ref this.SortToggleLevelDescText, "sort2_select1");
			DeckEditUtil.SetStringParams(ref this.SortToggleLevelAscText, "sort2_select2");
			DeckEditUtil.SetStringParams(ref this.SortToggleAtkDescText, "sort2_select3");
			DeckEditUtil.SetStringParams(ref this.SortToggleAtkAscText, "sort2_select4");
			DeckEditUtil.SetStringParams(ref this.SortToggleDefDescText, "sort2_select5");
			DeckEditUtil.SetStringParams(ref this.SortToggleDefAscText, "sort2_select6");
			DeckEditUtil.SetStringParams(ref this.SortToggleCostDescText, "sort2_select7");
			DeckEditUtil.SetStringParams(ref this.SortToggleCostAscText, "sort2_select8");
			DeckEditUtil.SetStringParams(ref this.SortToggleRarityDescText, "sort2_select9");
			DeckEditUtil.SetStringParams(ref this.SortToggleRarityAscText, "sort2_select10");
			DeckEditUtil.SetStringParams(ref this.SortToggleSkillLevelDescText, "sort2_select11");
			DeckEditUtil.SetStringParams(ref this.SortToggleSkillLevelAscText, "sort2_select12");
			DeckEditUtil.SetStringParams(ref this.SortToggleCardNameDescText, "sort2_select13");
			DeckEditUtil.SetStringParams(ref this.SortToggleCardNameAscText, "sort2_select14");
			DeckEditUtil.SetStringParams(ref this.SortToggleSkillNameDescText, "sort2_select15");
			DeckEditUtil.SetStringParams(ref this.SortToggleSkillNameAscText, "sort2_select16");
			DeckEditUtil.SetStringParams(ref this.SortToggleAccDescText, "sort2_select17");
			DeckEditUtil.SetStringParams(ref this.SortToggleAccAscText, "sort2_select18");
			DeckEditUtil.SetStringParams(ref this.SortToggleEvaDescText, "sort2_select19");
			DeckEditUtil.SetStringParams(ref this.SortToggleEvaAscText, "sort2_select20");
		}

		/// <summary>
		/// テンプレートリスト開閉
		/// </summary>
		/// <param name="flag"></param>
		public void SetTemplateWindow(bool flag, bool isNeedSound)
		{
			// The sound plays only when asked; the same Show or Hide state then plays on both the
			// template list layer and the window. The mode switches pass false for sound, so their
			// close is silent.
			string section = string.Empty;

			if (flag)
			{
				if (isNeedSound)
				{
					DeckEditUtil.Play("se_sys_menu_entr");
				}
				section = "Show";
			}
			else
			{
				if (isNeedSound)
				{
					DeckEditUtil.Play("se_sys_menu_cls");
				}
				section = "Hide";
			}

			this.LayerTemplateListAnim.Play(section);
			this.TemplateListWindowAnim.Play(section);
		}

		/// <summary>
		/// テンプレートを切り替える
		/// </summary>
		/// <param name="index"></param>
		public void SwitchTemplate(int index)
		{
			// index is the 1-based template number given by RegisterButtonAction. Nothing changes
			// until the caution dialog is confirmed; then support mode ends, formation wiring
			// returns, the formation deck objects show, the chosen button is disabled and the
			// template loads. Example: index 3 loads LoadPattern 3 with local deck number 2 and
			// disables TemplateSwitchButtons[2].
			Debug.Log("<color=lime>Switch Template</color>");
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			DeckEditUtil.Play("se_sys_tap");
			DeckEditUtil.Play("se_sys_ok");

			string message = string.Empty;
			if (DeckEditManager.Instance.Params.SupportDeckEditMode)
			{
				if (DeckEditUtil.CheckKey("switch_support_to_formation_text"))
				{
					message = stringParams["switch_support_to_formation_text"].ToString();
				}
			} 
			else
			{
				if (DeckEditUtil.CheckKey("switch_template_text"))
				{
					// In formation mode the prompt adds the target template's name on a second
					// line; from support mode the support-to-formation message is shown alone.
					message = stringParams["switch_template_text"] + "\n" + stringParams["template_name" + index].ToString();
				}
			}
			this.SetCautionDialog(string.Empty, message, () =>
			{
				// フラグ
				DeckEditManager.Instance.Params.SupportDeckEditMode = false;

				// アサインメント
				if (!DeckEditManager.Instance.Params.IsDisableTemplateAssign)
				{
					this.AssignmentObj.SetActive(true);
				}

				// テンプレート切り替え
				TemplateListButton.gameObject.SetActive(true);
				TemplateSupportListButton.gameObject.SetActive(false);
				// Formation wiring: switch buttons call SwitchTemplate and copy buttons call
				// LoadTemplate, replacing the support handlers set by SwitchToSupportDeckEdit.
				this.RegisterButtonAction(TemplateSwitchButtons, SwitchTemplate);
				this.RegisterButtonAction(TemplateCopyButtons, LoadTemplate);
				this.UpdateDeckSwitchButton();
				ButtonMenu.onClick.RemoveAllListeners();
				ButtonMenu.onClick.AddListener(() =>
				{
					MenuDialog.Show();
				});

				// ゲームオブジェクトの表示切り替え
				this.DeckObj.SetActive(true);
				this.SupportDeckObj.SetActive(false);
				this.LayerDeckParamsAnim.gameObject.SetActive(true);

				// テンプレート切り替えボタンの活性具合
				for (int i = 0; i < this.TemplateSwitchButtons.Length; i++)
				{
					// Every switch button is re-enabled unless switching is disabled, then the
					// chosen one is disabled below so the current template cannot be picked again.
					this.TemplateSwitchButtons[i].interactable = !DeckEditManager.Instance.Params.IsDisableTemplateSwitch;
				}

				// テンプレートコピーボタンの画像切り替え
				for (int i = 0; i < this.TemplateCopyButtonImages.Length; i++)
				{
					this.TemplateCopyButtonImages[i].sprite = this.DeckCopyTexture;
				}

				this.TemplateSwitchButtons[index - 1].interactable = false;

				this.CautionDialog.Hide();

				this.MenuDialog.Hide();

				// テンプレートへの切り替え
				DeckEditManager.Instance.ClassifyManager.SetUiFilterFormation();
				// The template number doubles as the LoadPattern, and SetDeckNo records the
				// 0-based local number so later DeckNo reads, such as the deck-switch button and
				// saving, refer to this template.
				int localDeckNo = index - 1;
				DeckEditManager.Instance.DeckManager.Load((DeckEditDeckManager.LoadPattern)index, false, DeckEditManager.Instance.Params.TranslateDeckNo(localDeckNo));
				DeckEditManager.Instance.Params.SetDeckNo(localDeckNo);            //デッキ切り替えてるので読み込んだデッキ番号を記憶
				this.UpdateAssimentToggleInfo();
				// 切替後のテンプレート名称
				if (DeckEditUtil.CheckKey("template_name" + index))
				{
					this.TemplateListButtonLabel.text = stringParams["template_name" + index].ToString();
					if (DeckEditUtil.CheckKey("save_menu_header_template_text"))
					{
						this.SaveDialog.Title = stringParams["save_menu_header_template_text"].ToString().Replace("%s", stringParams["template_name" + index].ToString());
					}
				}
				this.SetTemplateWindow(false, false);
				// Presetting both modes to Length makes the two Switch calls wrap to None, so the
				// overlays restart from their first state; each call also plays the tap sound.
				this.cardInfoPatternData = CardInfoPattern.Length;
				this.cardInfoSupportPatternData = CardInfoSupportPattern.Length;
				this.SwitchCardInfoText();
				this.SwitchCardInfoSupportText();

				// The info button goes back to cycling the formation overlay, replacing the
				// support handler.
				this.InfoButton.onClick.RemoveAllListeners();
				this.InfoButton.onClick.AddListener(() => this.SwitchCardInfoText());

			}, null);

			this.CautionDialog.Show();
		}

		/// <summary>
		/// テンプレートの呼び出し
		/// </summary>
		/// <param name="index"></param>
		public void LoadTemplate(int index)
		{
			// Copies template index into the deck being edited once confirmed: unlike
			// SwitchTemplate it passes true and keeps Params.DeckNo, so the edited deck and its
			// number stay the same. The caution text key is chosen per template.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			DeckEditUtil.Play("se_sys_tap");
			DeckEditUtil.Play("se_sys_ok");

			string message = string.Empty;
			if (DeckEditUtil.CheckKey("menu_caution_text_temp" + index))
			{
				message = stringParams["menu_caution_text_temp" + index].ToString().Replace("\\n", "\n");
			}
			this.SetCautionDialog(string.Empty, message, () =>
			{
				this.CautionDialog.Hide();

				this.MenuDialog.Hide();

				DeckEditManager.Instance.DeckManager.Load((DeckEditDeckManager.LoadPattern)index, true, DeckEditManager.Instance.Params.DeckNo);		//読み込んでるデッキ切り替わらないので番号を保持
				this.SetTemplateWindow(false, false);
			}, null);

			this.CautionDialog.Show();
		}

		/// <summary>
		/// サポートテンプレートの呼び出し
		/// </summary>
		/// <param name="index"></param>
		public void LoadSupportTemplate(int index)
		{
			// Support-mode counterpart of LoadTemplate, attached to the copy buttons by
			// SwitchToSupportDeckEdit; it loads through LoadSupportDeck into the current DeckNo.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			DeckEditUtil.Play("se_sys_tap");
			DeckEditUtil.Play("se_sys_ok");

			string message = string.Empty;
			if( DeckEditUtil.CheckKey( "menu_caution_text_temp" + index ) )
			{
				message = stringParams["menu_caution_text_temp" + index].ToString().Replace("\\n", "\n");
			}
			this.SetCautionDialog(string.Empty, message, () =>
			{
				this.CautionDialog.Hide();

				this.MenuDialog.Hide();

				DeckEditManager.Instance.DeckManager.LoadSupportDeck((DeckEditDeckManager.LoadPattern)index, true, DeckEditManager.Instance.Params.DeckNo);
				this.SetTemplateWindow(false, false);
			}, null);

			this.CautionDialog.Show();
		}

		/// <summary>
		/// テンプレートへのアサインを行う
		/// </summary>
		/// <param name="index"></param>
		public void SetAssignmentTemp(int index)
		{
			// Mirrors an assignment dialog toggle onto the on-screen slot toggle and the temporary
			// assignment: on stores the current DeckNo for slot index, off stores 0.
			DeckEditUtil.Play("se_sys_tap");

			if (this.AssignmentDialogToggles[index].isOn)
			{
				this.AssimentToggles[index].isOn = true;
				DeckEditManager.Instance.Params.SetAssignmentInfoTemp(index, DeckEditManager.Instance.Params.DeckNo);
			}
			else
			{
				this.AssimentToggles[index].isOn = false;
				DeckEditManager.Instance.Params.SetAssignmentInfoTemp(index, 0);
			}
		}

		public void UpdateAssignmentInfo()
		{
			// Slot i's marker under template j shows only when AssignmentInfo[i] equals (j + 1) *
			// 100; e.g. AssignmentInfo[1] == 300 lights the second marker of the third template
			// button and hides that slot's marker under the others. The table must already exist,
			// so InitializeTemplate builds it first.
			for (int j = 0; j < this.TemplateAssignmentObject.GetLength(0); j++)
			{
				for (int i = 0; i < this.TemplateAssignmentObject[j].GetLength(0); i++)
				{
					if (DeckEditManager.Instance.Params.AssignmentInfo[i] == ((j + 1) * 100))
					{
						this.TemplateAssignmentObject[j][i].SetActive(true);
					}
					else
					{
						this.TemplateAssignmentObject[j][i].SetActive(false);
					}
				}
			}
		}

		public void UpdateAssimentToggleInfo()
		{
			// With assignment disabled the toggles keep the non-interactable state set by
			// InitializeTemplate.
			if (DeckEditManager.Instance.Params.IsDisableTemplateAssign )
			{
				return;
			}
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			for (int i = 0; i < this.AssimentToggles.Length; i++)
			{
				// A slot assigned to the current deck shows on and is locked in the dialog, so it
				// can only move by assigning it from another deck; other slots show off and stay
				// editable.
				if (DeckEditManager.Instance.Params.AssignmentInfo[i] == DeckEditManager.Instance.Params.DeckNo)
				{
					this.AssimentToggles[i].isOn = true;
					this.AssignmentDialogToggles[i].isOn = true;
					this.AssignmentDialogToggles[i].interactable = false;
				}
				else
				{
					this.AssimentToggles[i].isOn = false;
					this.AssignmentDialogToggles[i].isOn = false;
					this.AssignmentDialogToggles[i].interactable = true;
				}
			}
		}

		public void UpdateAssignmentDialog()
		{
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			for (int i = 0; i < this.AssignmentDialogNowText.Length; i++)
			{
				// Slot values are in hundreds, so dividing by 100 gives the template number, e.g.
				// 200 picks 'template_name2'.
				int nowAssignCode = DeckEditManager.Instance.Params.AssignmentInfo[i] / 100;
				if (DeckEditUtil.CheckKey("assignment_dialog_assign_now"))
				{
					this.AssignmentDialogNowText[i].text = stringParams["assignment_dialog_assign_now"].ToString() + stringParams["template_name" + nowAssignCode];
				}
			}
		}

		/// <summary>
		/// オンクリックメソッド登録
		/// </summary>
		/// <param name="buttonArray"></param>
		/// <param name="action"></param>
		private void RegisterButtonAction(Button[] buttonArray, UnityAction<int> action)
		{
			// Buttons get 1-based numbers in array order, so the first button calls action(1). num
			// is declared inside the loop so each lambda keeps its own copy; capturing index would
			// hand every button its final value. Old listeners are removed first, which lets the
			// mode switches rewire the same buttons.
			var index = 1;
			foreach (var btn in buttonArray)
			{
				var num = 0;
				num = index;
				btn.onClick.RemoveAllListeners();
				btn.onClick.AddListener(() =>
				{
					action(num);
					Debug.Log("swicth index : " + num);
				});
				index++;
			}
		}

		private void UpdateDeckSwitchButton()
		{
			// Offers the other mode: in formation the button is labeled for support and calls
			// UiSwitchEditMode, in support it is labeled for formation and calls SwitchTemplate,
			// both with the current template number DeckNo / 100. It has to be called again after
			// the mode flag changes.
			this.DeckSwitchButton.onClick.RemoveAllListeners();
			if (!DeckEditManager.Instance.Params.SupportDeckEditMode)
			{
				DeckEditUtil.SetStringParams(ref this.DeckSwicthButtonLabel, "ui_status_support");
				this.DeckSwitchFormationImageObj.SetActive(false);
				this.DeckSwitchSupportImageObj.SetActive(true);
				this.DeckSwitchButton.onClick.AddListener(() =>
				{
					this.UiSwitchEditMode(DeckEditManager.Instance.Params.DeckNo / 100);
				});
			} 
			else
			{
				DeckEditUtil.SetStringParams(ref this.DeckSwicthButtonLabel, "ui_status_formation");
				this.DeckSwitchFormationImageObj.SetActive(true);
				this.DeckSwitchSupportImageObj.SetActive(false);
				this.DeckSwitchButton.onClick.AddListener(() =>
				{
					this.SwitchTemplate(DeckEditManager.Instance.Params.DeckNo / 100);
				});
			}
		}

		/// <summary>
		/// デック編成テンプレートの初期化
		/// </summary>
		private void InitializeTemplate()
		{
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			// Builds the 6 by 3 marker table from the child path 'Assignment/Box{n}/{name}' under
			// each template button; a missing child makes FindChild return null and the
			// .gameObject access throws, so the button hierarchy must use these names.
			TemplateAssignmentObject = new GameObject[this.TemplateNum][];
			for (int i = 0; i < this.TemplateAssignmentObject.GetLength(0); i++)
			{
				string[] assignmentTemplateName = new string[] { "Attack", "Deffence", "Training" };
				TemplateAssignmentObject[i] = new GameObject[assignmentTemplateName.Length];
				for (int j = 0; j < assignmentTemplateName.Length; j++)
				{
					TemplateAssignmentObject[i][j] = TemplateSwitchButtons[i].transform.FindChild("Assignment/Box" + (j + 1) + "/" + assignmentTemplateName[j]).gameObject;
				}
			}

			// 初期選択テンプレートの設定
			int index = DeckEditManager.Instance.Params.DeckNo / 100 - 1;
			if (index >= 0 && index < TemplateSwitchButtons.Length) {
				this.TemplateSwitchButtons[index].interactable = false;
			}
			// Markers, toggles and dialog texts are all refreshed from Params.AssignmentInfo
			// before any button is wired.
			this.UpdateAssignmentInfo();
			this.UpdateAssimentToggleInfo();
			this.UpdateAssignmentDialog();

			if (DeckEditUtil.CheckKey("template_name_now"))
			{
				this.TemplateListButtonLabel.text = stringParams["template_name_now"].ToString();
			}

			this.TemplateListButton.onClick.AddListener(() => this.SetTemplateWindow(true, true));

			this.UpdateDeckSwitchButton();

			// Initial wiring is for formation mode; SwitchToSupportDeckEdit rewires the same
			// buttons later.
			this.RegisterButtonAction(TemplateSwitchButtons, SwitchTemplate);
			this.RegisterButtonAction(TemplateCopyButtons, LoadTemplate);

			this.TemplateSupportListButton.gameObject.SetActive(false);
			this.TemplateSupportListButton.onClick.AddListener(() => this.SetTemplateWindow(true, true));

			// 翻訳置き換え
			for (int i = 1; i <= this.TemplateNum; i++)
			{
				if (DeckEditUtil.CheckKey("template_name" + i))
				{
					this.TemplateSwitchButtonLabels[i - 1].text = stringParams["template_name" + i].ToString();
				}
				if (DeckEditUtil.CheckKey("ui_copy_text"))
				{
					this.TemplateCopyButtonLabels[i - 1].text = stringParams["ui_copy_text"].ToString();
				}
			}

			// 各機能の制限
			if (DeckEditManager.Instance.Params.IsDisableTemplateList)
			{
				this.TemplateListButton.interactable = false;
				this.TemplateListButton.onClick.RemoveAllListeners();
				this.TemplateSupportListButton.interactable = false;
				this.TemplateSupportListButton.onClick.RemoveAllListeners();
			}

			if (DeckEditManager.Instance.Params.IsDisableTemplateCopy)
			{
				for (int i = 0; i < TemplateCopyButtons.Length; i++)
				{
					TemplateCopyButtons[i].interactable = false;
				}
			}

			if (DeckEditManager.Instance.Params.IsDisableTemplateSwitch)
			{
				for (int i = 0; i < TemplateSwitchButtons.Length; i++)
				{
					TemplateSwitchButtons[i].interactable = false;
				}
			}

			if (DeckEditManager.Instance.Params.IsDisableAuto)
			{
				this.MenuDialogAutoButton.interactable = false;
				this.MenuDialogAutoButton.onClick.RemoveAllListeners();
			}

			if (DeckEditManager.Instance.Params.IsDisableTemplateAssign)
			{
				this.AssignmentObj.SetActive(false);
				this.AssignmentButton.interactable = false;
				for (int i = 0; i < AssimentToggles.Length; i++)
				{
					AssimentToggles[i].interactable = false;
				}
				for (int i = 0; i < AssignmentDialogToggles.Length; i++)
				{
					AssignmentDialogToggles[i].interactable = false;
				}
			}

			if (DeckEditManager.Instance.Params.IsDisableSwitchDeckType)
			{
				this.DeckSwitchButton.interactable = false;
			}

			if (DeckEditManager.Instance.Params.IsInvisibleSwitchDeckType)
			{
				this.DeckSwitchButton.gameObject.SetActive(false);
			}

		}

		/// <summary>
		/// ダイアログの初期化
		/// </summary>
		private void InitialzeDialog()
		{
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			if (DeckEditUtil.CheckKey("save_menu_header_text"))
			{
				this.SaveDialog.Title = stringParams["save_menu_header_text"].ToString();
			}
			// セーブウィンドウ
			if (DeckEditUtil.CheckKey("save_menu_button"))
			{
				this.SaveDialogSaveButtonLabel.text = stringParams["save_menu_button"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_save_details_text"))
			{
				this.SaveDialogSentence.text = stringParams["ui_save_details_text"].ToString();
			}

			// Saving plays the tap sound, asks DeckManager to save and closes the dialog; the
			// support dialog below does the same through SaveSupport.
			this.SaveDialogSaveButton.onClick.AddListener(() =>
			{
				DeckEditUtil.Play("se_sys_tap");
				DeckEditManager.Instance.DeckManager.Save();
				this.SaveDialog.Hide();
			});

			// サポートデッキセーブウィンドウ
			if (DeckEditUtil.CheckKey("save_support_menu_header_text"))
			{
				this.SaveSupportDialog.Title = stringParams["save_support_menu_header_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("save_support_menu_button"))
			{
				SaveSupportDialogSaveButtonLabel.text = stringParams["save_support_menu_button"].ToString();
			}
			if (DeckEditUtil.CheckKey("ui_save_support_details_text"))
			{
				this.SaveSupportDialogSentence.text = stringParams["ui_save_support_details_text"].ToString();
			}

			this.SaveSupportDialogSaveButton.onClick.AddListener(() =>
			{
				DeckEditUtil.Play("se_sys_tap");
				DeckEditManager.Instance.DeckManager.SaveSupport();
				this.SaveSupportDialog.Hide();
			});

			// メニューウィンドウ
			if (DeckEditUtil.CheckKey("ui_right_button_text"))
			{
				this.MenuDialog.Title = stringParams["ui_right_button_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_auto_self_button"))
			{
				this.MenuDialogSubTitle1.text = stringParams["menu_auto_self_button"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_auto_all_text"))
			{
				this.MenuDialogSubSentence1.text = stringParams["menu_auto_all_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_delete_header_text"))
			{
				this.MenuDialogSubTitle2.text = stringParams["menu_delete_header_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_delete_text"))
			{
				this.MenuDialogSubSentence2.text = stringParams["menu_delete_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_auto_all_button"))
			{
				this.MenuDialogAutoButtonLabel.text = stringParams["menu_auto_all_button"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_deck_delete_text"))
			{
				this.MenuDialogClearButtonLabel.text = stringParams["menu_deck_delete_text"].ToString();
			}

			// Auto fill and clear both go through the caution dialog, and only its positive button
			// performs the action, after closing the caution and menu dialogs.
			this.MenuDialogAutoButton.onClick.AddListener(() =>
			{
				DeckEditUtil.Play("se_sys_tap");
				DeckEditUtil.Play("se_sys_ok");

				string message = string.Empty;
				if (DeckEditUtil.CheckKey("menu_caution_text_auto_all"))
				{
					message = stringParams["menu_caution_text_auto_all"].ToString().Replace("\\n", "\n");
				}
				this.SetCautionDialog(string.Empty, message, () =>
				{
					this.CautionDialog.Hide();

					this.MenuDialog.Hide();

					// Auto fill targets the current deck number, as LoadTemplate does, so the
					// edited deck stays the same.
					DeckEditManager.Instance.DeckManager.Load(DeckEditDeckManager.LoadPattern.Auto, true, DeckEditManager.Instance.Params.DeckNo);
				}, null);

				this.CautionDialog.Show();
			});

			this.MenuDialogClearButton.onClick.AddListener(() =>
			{
				DeckEditUtil.Play("se_sys_tap");
				DeckEditUtil.Play("se_sys_ok");
				string message = string.Empty;
				if (DeckEditUtil.CheckKey("menu_caution_text_all_delete"))
				{
					message = stringParams["menu_caution_text_all_delete"].ToString();
				}
				this.SetCautionDialog(string.Empty, message, () =>
				{
					this.CautionDialog.Hide();
					this.MenuDialog.Hide();
					// Clearing goes through BlockManager.Clear, the same call the support menu and
					// SwitchToSupportDeckEdit use.
					DeckEditManager.Instance.BlockManager.Clear();
				}, null);

				this.CautionDialog.Show();
			});

			// サポートデッキメニュー
			if (DeckEditUtil.CheckKey("ui_right_button_text"))
			{
				this.MenuSupportDialog.Title = stringParams["ui_right_button_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_delete_support_header_text"))
			{
				this.MenuSupportDialogSubTitle1.text = stringParams["menu_delete_support_header_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_delete_support_text"))
			{
				this.MenuSupportDialogSubSentence1.text = stringParams["menu_delete_support_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_support_deck_delete_text"))
			{
				this.MenuSupportDialogClearButtonLabel.text = stringParams["menu_support_deck_delete_text"].ToString();
			}

			this.MenuSupportDialogClearButton.onClick.AddListener(() =>
			{
				DeckEditUtil.Play("se_sys_tap");
				DeckEditUtil.Play("se_sys_ok");
				string message = string.Empty;
				if (DeckEditUtil.CheckKey("menu_caution_text_all_delete_support")) {
					message = stringParams["menu_caution_text_all_delete_support"].ToString();
				}
				this.SetCautionDialog(string.Empty, message, () =>
				{
					this.CautionDialog.Hide();
					this.MenuSupportDialog.Hide();
					DeckEditManager.Instance.BlockManager.Clear();
				}, null);

				this.CautionDialog.Show();
			});

			// アサインメント
			if (DeckEditUtil.CheckKey("assignment_dialog_title_text"))
			{
				this.AssignmentDialog.Title = stringParams["assignment_dialog_title_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("assignment_dialog_message_text"))
			{
				// Escaped line breaks arrive in two forms; the doubled-backslash form is replaced
				// first, since replacing the single form first would leave a stray backslash
				// before the new line.
				this.AssignmentDialogSentence.text = stringParams["assignment_dialog_message_text"].ToString().Replace("\\\\n", "\n").Replace("\\n", "\n");
			}
			var index = 1;			//デッキ編成は1 ～
			for (int i = 0; i < this.AssignmentDialogIconText.Length; i++)
			{
				if (DeckEditUtil.CheckKey("assignment_dialog_icon_" + (i + 1)))
				{
					this.AssignmentDialogIconText[i].text = stringParams["assignment_dialog_icon_" + (i + 1)].ToString();
				}
				if (DeckEditUtil.CheckKey("assignment_dialog_assign_now"))
				{
					// Label prefix only; UpdateAssignmentDialog later appends the assigned
					// template names.
					this.AssignmentDialogNowText[i].text = stringParams["assignment_dialog_assign_now"].ToString();
				}
				index++;
			}

			// ゲームスタート前のアラート
			if (DeckEditUtil.CheckKey("menu_caution_header_text"))
			{
				this.CautionDialog.Title = stringParams["menu_caution_header_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_caution_button_no"))
			{
				this.CautionDialogNegativeButtonLabel.text = stringParams["menu_caution_button_no"].ToString();
			}
			// The OK label comes from LocalizationManager, not from VariableDic.
			this.CautionDialogPositiveButtonLabel.text = LocalizationManager.Instance.GetValue("UNITY_CLIENT_OK", false, "Undefined");

			// 通信エラーダイアログ
			if (DeckEditUtil.CheckKey("retry_header"))
			{
				this.ErrorDialog.Title = stringParams["retry_header"].ToString();
			}
			if (DeckEditUtil.CheckKey("error_message"))
			{
				this.ErrorDialogSentence.text = stringParams["error_message"].ToString();
			}
			if (DeckEditUtil.CheckKey("menu_caution_button_yes"))
			{
				this.ErrorDialogButtonLabel.text = stringParams["menu_caution_button_yes"].ToString();
			}

			// サポートカード詳細ダイアログ
			if (DeckEditUtil.CheckKey("support_lvl_text"))
			{
				this.AbilityDetailDialogTable.TitleLvText.text = stringParams["support_lvl_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("support_effect_text"))
			{
				this.AbilityDetailDialogTable.TitleEffectStrengthText.text = stringParams["support_effect_text"].ToString();
			}
			if (DeckEditUtil.CheckKey("race_type_value_text"))
			{
				this.AbilityDetailDialogTable.NeedRaceSentenceText.text = stringParams["race_type_value_text"].ToString();
			}

			if (DeckEditUtil.CheckKey("ui_support_ability_dialog_title"))
			{
				this.AbilityDetailDialog.Title = stringParams["ui_support_ability_dialog_title"].ToString();
			}

		}

		/// <summary>
		/// ゲームスタート前の確認ダイアログの設定関数
		/// </summary>
		/// <param name="title"></param>
		/// <param name="sentense"></param>
		private void SetCautionDialog(string title, string sentence, UnityAction positiveAction, UnityAction negativeAction, bool isValidNegativeButton = true, bool isValidPositiveButton = true)
		{
			// Reconfigures the one shared CautionDialog on each use. An empty title falls back to
			// the caution header string when that key exists; otherwise the given title is used as
			// is. Both buttons' listeners are cleared before new ones are added, so only the
			// latest caller's actions run; each button plays the tap sound, runs its action when
			// not null, then hides the dialog.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			//ナル参照では無いなら
			if (title.Equals(string.Empty) && DeckEditUtil.CheckKey("menu_caution_header_text"))
			{
				this.CautionDialog.Title = stringParams["menu_caution_header_text"].ToString();
			}
			else
			{
				this.CautionDialog.Title = title;
			}
			this.CautionDialogSentence.text = sentence;
			this.CautionDialogNegativeButton.gameObject.SetActive(isValidNegativeButton);
			this.CautionDialogPositiveButton.gameObject.SetActive(isValidPositiveButton);

			this.CautionDialogPositiveButton.onClick.RemoveAllListeners();
			this.CautionDialogNegativeButton.onClick.RemoveAllListeners();

			this.CautionDialogPositiveButton.onClick.AddListener(() =>
			{
				DeckEditUtil.Play("se_sys_tap");
				if (positiveAction != null) positiveAction();
				this.CautionDialog.Hide();
			});

			this.CautionDialogNegativeButton.onClick.AddListener(() =>
			{
				DeckEditUtil.Play("se_sys_tap");
				if (negativeAction != null) negativeAction();
				this.CautionDialog.Hide();
			});
			
			// 「戻るボタン」などで閉じる時にイベントが発生する
			Action cancelAction = () =>
			{
				if (negativeAction != null) negativeAction();
			};
			CautionDialog.OnCancel += cancelAction;
		}

		public void ShowSaveComplete(string errorMessage = "")
		{
			// An empty errorMessage means success: the message puts the name of template DeckNo /
			// 100 in place of %s (e.g. DeckNo 400 gives template_name4). Otherwise the localized
			// error title and the given text are shown. Either way only the OK button is visible.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			string title = string.Empty;
			string mes = string.Empty;
			var tmp = DeckEditManager.Instance.Params.DeckNo / 100;

			if (errorMessage.Equals(string.Empty))
			{
				DeckEditUtil.Play("se_sys_menu_entr");
				if (DeckEditUtil.CheckKey("ui_save_complete_text"))
				{
					mes = stringParams["ui_save_complete_text"].ToString().Replace("%s", stringParams["template_name" + tmp].ToString());
				}
				if (DeckEditUtil.CheckKey("menu_caution_header_text"))
				{
					title = stringParams["menu_caution_header_text"].ToString();
				}
			}
			else
			{
				DeckEditUtil.Play("se_sys_ng");
				title = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined");
				mes = errorMessage;
			}

			this.SetCautionDialog(title, mes,
				() =>
				{
					this.CautionDialog.Hide();
				}, null, false, true
				);

			this.CautionDialog.Show();
		}

		/// <summary>
		/// DeckEditUiCardを取得
		/// </summary>
		/// <param name="cardType"></param>
		/// <returns></returns>
		public DeckEditUiCard GetDeckEditUiCard(DeckEditCardManager.CardType cardType)
		{
			return this.EditUiCard[(int)cardType];
		}

		/// <summary>
		/// 共通パラメータの代入
		/// </summary>
		/// <param name="card"></param>
		/// <param name="block"></param>
		public void ShowCardInfo(DeckEditCard card, DeckEditBlock block = null)
		{
			// Fills the panel for the card's type, changes the card list and deck params layers,
			// locks the template buttons and restarts the panel's Show animation; HideCardInfo
			// reverses the layer and button changes.
			DeckEditUtil.Play("se_sys_window_opn");

			var uiCard = this.EditUiCard[(int)card.CardTypeData];

			uiCard.AssignCommonParams(card, block);

			// A stack card whose owned copies are all on the field cannot be added again, e.g. 3
			// owned and 3 in field gives 0 and disables the plus button.
			if ((card.CardTypeData == DeckEditCardManager.CardType.Stack) && (card.StackHaveNum - card.StackInFieldNum == 0))
			{
				uiCard.ButtonStackPlus.interactable = false;
			}

			this.SetLayerCardList("Show");
			this.SetLayerDeckParams("Show");
			this.SetTemplateListButtonInteractable(false);

			// A pending hide is stopped so it cannot act on the panel being shown.
			if (this.hideCoroutine != null)
			{
				this.StopCoroutine(this.hideCoroutine);
			}
			if(uiCard.ScrollContent != null)
			{
				uiCard.ScrollContent.anchoredPosition = new Vector2(0, 25);
			}
			uiCard.InfoAnim.gameObject.SetActive(true);
			// Rebind resets the Animator so Show restarts from its first frame even if the panel
			// was visible or mid-hide.
			uiCard.InfoAnim.Rebind();
			uiCard.InfoAnim.Play("Show");
		}

		/// <summary>
		/// カードの情報が表示されてるなら消す
		/// </summary>
		public void HideCardInfo(DeckEditCard card)
		{
			this.SetLayerCardList("Hide");
			this.SetLayerDeckParams("Hide");
			this.SetLayerCardList("Hide");

			DeckEditUiCard uiCard = this.GetDeckEditUiCard(card.CardTypeData);
			uiCard.InfoAnim.Play("Hide");

			// Unlocks the template and deck-switch buttons locked by ShowCardInfo, unless the
			// template list is disabled.
			this.SetTemplateListButtonInteractable(true);

		}

		/// <summary>
		/// スキルリストのボタンを切り替えるか
		/// </summary>
		/// <param name="isActive"></param>
		public  void SetAbilityListButtonActive(bool isActive)
		{
			// Enables or disables every ability slot's button together.
			foreach (var list in this.AbilityListObj)
			{
				list.AbilityButton.interactable = isActive;
			}
		}

		/// <summary>
		/// デッキに関するパラメータ更新
		/// </summary>
		/// <param name="newParams"></param>
		/// <param name="oldParams"></param>
		public  void UpdateDeckParams(DeckEditDeckManager.DeckParams newParams, DeckEditDeckManager.DeckParams oldParams)
		{
			// Old*ValueText shows the signed change in its color, e.g. Atk 120 to 150 shows '+30'
			// in the up color. The New* values count from old to new over 0.5 s by iTween, which
			// calls UpdateDeckAtk, UpdateDeckDef and UpdateDeckCost by name through onUpdate, so
			// those names must stay unchanged.
			this.SetDeckParams(this.OldAtkValueText, newParams.Atk, oldParams.Atk);
			this.SetDeckParams(this.OldDefValueText, newParams.Def, oldParams.Def);
			this.SetDeckParams(this.OldCostValueText, newParams.Cost, oldParams.Cost);

			// Stops running tweens on this object first so an earlier count cannot overwrite the
			// new values.
			iTween.Stop(base.gameObject);
			iTween.ValueTo(base.gameObject, iTween.Hash("from", oldParams.Atk, "to", newParams.Atk, "time", 0.5f, "onUpdate", "UpdateDeckAtk", "onupdatetarget", base.gameObject));
			iTween.ValueTo(base.gameObject, iTween.Hash("from", oldParams.Def, "to", newParams.Def, "time", 0.5f, "onUpdate", "UpdateDeckDef", "onupdatetarget", base.gameObject));
			iTween.ValueTo(base.gameObject, iTween.Hash("from", oldParams.Cost, "to", newParams.Cost, "time", 0.5f, "onUpdate", "UpdateDeckCost", "onupdatetarget", base.gameObject));

			this.StackLimitValueText.text = newParams.StackNum + " / " + DeckEditManager.Instance.Params.StackNumMax;

			// The save button is rebuilt on every update, so it always reflects the latest checks.
			this.ButtonSave.onClick.RemoveAllListeners();
			
			bool isCostOver = newParams.Cost > DeckEditManager.Instance.Params.CostMax ? true : false;
			bool isStackNumOver = newParams.StackNum > DeckEditManager.Instance.Params.StackNumMax ? true : false;
			// Card count is checked against CardNumMax; the same-card and same-character checks
			// run only when their rules are on.
			bool isCardNumOver = DeckEditManager.Instance.DeckManager.GetCardCount() > DeckEditManager.Instance.Params.CardNumMax ? true : false;
			bool isExistSameCard = false;
			bool isExistSameCharacter = false;
			if (DeckEditManager.Instance.Params.IsDisallowSameCard) {
				isExistSameCard = DeckEditManager.Instance.DeckManager.IsExistSameCard();
			}
			if (DeckEditManager.Instance.Params.IsDisallowSameCharacter) {
				isExistSameCharacter = DeckEditManager.Instance.DeckManager.IsExistSameCharacter();
			}
			
			// The lambda captures these flags, so the warning reflects this update; messages join
			// in the order stack, cost, card count, same card, same character, with no separator
			// added.
			if (isCostOver || isStackNumOver || isCardNumOver || isExistSameCard || isExistSameCharacter) {
				Debug.LogWarning( "CANT SAVE" );
				this.ButtonSave.onClick.AddListener(() =>
				{
					string message = string.Empty;
					if (isStackNumOver)
					{
						if (DeckEditUtil.CheckKey("caution_stack_max"))
						{
							message += DeckEditManager.Instance.Params.VariableDic["caution_stack_max"].ToString();
						}
					}

					if (isCostOver)
					{
						if (DeckEditUtil.CheckKey("caution_costover_text"))
						{
							message += DeckEditManager.Instance.Params.VariableDic["caution_costover_text"].ToString();
						}
					}

					if (isCardNumOver)
					{
						if (DeckEditUtil.CheckKey("caution_card_num_over_text"))
						{
							message += DeckEditManager.Instance.Params.VariableDic["caution_card_num_over_text"].ToString();
						}
					}
					
					if (isExistSameCard)
					{
						if (DeckEditUtil.CheckKey("caution_same_card_num_over_text"))
						{
							message += DeckEditManager.Instance.Params.VariableDic["caution_same_card_num_over_text"].ToString();
						}
					}
					
					if (isExistSameCharacter)
					{
						if (DeckEditUtil.CheckKey("caution_same_character_num_over_text"))
						{
							message += DeckEditManager.Instance.Params.VariableDic["caution_same_character_num_over_text"].ToString();
						}
					}

					this.SetCautionDialog(string.Empty, message,
					() =>
					{
						this.CautionDialog.Hide();
					}, null, false);

					this.CautionDialog.Show();
				});
			}
			else if (DeckEditManager.Instance.Params.SupportDeckEditMode)
			{
				this.ButtonSave.onClick.AddListener(() => SaveSupportDialog.Show());
			} 
			else
			{
				this.ButtonSave.onClick.AddListener(() => SaveDialog.Show());
			}

			// アニメーション制御
			this.NewCostValueText.GetComponent<Animator>().Rebind();
			this.NewCostValueText.GetComponent<Animator>().Play(isCostOver ? "Show" : "Hide");
		}

		/// <summary>
		/// 攻撃力の更新
		/// </summary>
		/// <param name="newscore"></param>
		private void UpdateDeckAtk(int newscore)
		{
			// Tween target for UpdateDeckParams, called with each interpolated value; the Def and
			// Cost versions below work the same way.
			this.NewAtkValueText.text = newscore.ToString();
		}
		/// <summary>
		/// 防御力の更新
		/// </summary>
		/// <param name="newscore"></param>
		private  void UpdateDeckDef(int newscore)
		{
			this.NewDefValueText.text = newscore.ToString();
		}
		/// <summary>
		/// コストの更新
		/// </summary>
		/// <param name="newscore"></param>
		private  void UpdateDeckCost(int newscore)
		{
			this.NewCostValueText.text = newscore.ToString();
		}
		/// <summary>
		/// スキルコストの更新
		/// </summary>
		/// <param name="newscore"></param>
		private  void UpdateAbilityDeckCost(int newscore)
		{
			// Tween target for UpdateSupportDeckParams.
			this.AbilityCostValueText.text = newscore.ToString();
		}

		/// <summary>
		/// パラメーター更新処理
		/// </summary>
		/// <param name="textTemp"></param>
		/// <param name="newNum"></param>
		/// <param name="oldNum"></param>
		private void SetDeckParams(Text textTemp, int newNum, int oldNum)
		{
			// Writes newNum - oldNum with its sign and the matching color into the given text.
			textTemp.text = this.AddSign(newNum - oldNum);
			textTemp.color = this.GetColorParams(newNum, oldNum);
		}

		/// <summary>
		/// 符号の貼り付け
		/// </summary>
		/// <param name="num"></param>
		/// <returns></returns>
		private string AddSign(int num)
		{
			// Only positive values get a '+'; negatives keep their own '-' and zero shows '0',
			// e.g. 5 gives '+5' and -3 gives '-3'.
			if (num > 0)
			{
				return "+" + num;
			}

			return num.ToString();
		}

		/// <summary>
		/// パラメーターの色取得
		/// </summary>
		/// <param name="newNum"></param>
		/// <param name="oldNum"></param>
		/// <returns></returns>
		private Color GetColorParams(int newNum, int oldNum)
		{
			if (newNum > oldNum)
			{
				return this.ParamUpColor;
			}
			else if (newNum < oldNum)
			{
				return this.ParamDownColor;
			}
			else
			{
				return this.ParamColor;
			}
		}

		/// <summary>
		/// テンプレート一覧ボタンを操作できるか
		/// </summary>
		/// <param name="flag"></param>
		public void SetTemplateListButtonInteractable(bool flag)
		{
			// When the template list is disabled this does nothing, so the buttons keep the state
			// InitializeTemplate gave them.
			if (DeckEditManager.Instance.Params.IsDisableTemplateList)
			{
				return;
			}

			this.TemplateListButton.interactable = flag;
			this.TemplateSupportListButton.interactable = flag;
			this.DeckSwitchButton.interactable = flag;
		}

		/// <summary>
		/// カード情報テキスト表示切り替え
		/// </summary>
		public  void SwitchCardInfoText()
		{
			// Advances the overlay None, Atk_Def_Cost, All, then back to None, and rewrites the
			// info text of every card in CardSerialDic. Label and value texts are built line for
			// line so they line up; leader and skill markers go at the top of the values only.
			DeckEditUtil.Play("se_sys_tap");

			this.cardInfoPatternData = this.cardInfoPatternData + 1;
			if (this.cardInfoPatternData >= CardInfoPattern.Length)
			{
				this.cardInfoPatternData = CardInfoPattern.None;
			}

			var cnt = 0;		//計算にしようかとおもったけど、状態が複数にまたがるので処理をまとめるのが不可能な時はswitchも選択肢

			// すべてのカードのテキストを表示に設定
			foreach (var card in DeckEditManager.Instance.CardManager.CardSerialDic)
			{
				card.Value.InfoLabelText.text = string.Empty;
				card.Value.InfoValueText.text = string.Empty;

				switch (this.cardInfoPatternData)
				{
					case CardInfoPattern.None:
						card.Value.InfoObject.SetActive(true);
						break;
					case CardInfoPattern.Atk_Def_Cost:
						cnt = 3;
						card.Value.InfoObject.SetActive(true);
						if (card.Value.CheckBitFlag(DeckEditCard.BitFlag.Leader))
						{
							card.Value.InfoValueText.text += "<color=\"yellow\">" + this.cardParamText[6] + "</color>\n";
							cnt += 1;
						}
						if (card.Value.SkillLvl > 0)
						{
							card.Value.InfoValueText.text += "<color=\"yellow\">" + this.cardParamText[5] + "</color>\n";
							cnt += 1;
						}
						// Labels use cardParamText 1 to 3 (cost, atk, def); the values follow any
						// markers added above.
						card.Value.InfoLabelText.text = this.cardParamText[1] + "\n" + this.cardParamText[2] + "\n" + this.cardParamText[3];
						card.Value.InfoValueText.text += card.Value.Cost.ToString() + "\n" + card.Value.Atk.ToString() + "\n" + card.Value.Def.ToString();
						break;
					case CardInfoPattern.All:
						cnt = 5;
						card.Value.InfoObject.SetActive(true);
						if (card.Value.CheckBitFlag(DeckEditCard.BitFlag.Leader))
						{
							card.Value.InfoValueText.text += "<color=\"yellow\">" + this.cardParamText[6] + "</color>\n";
							cnt += 1;
						}
						if (card.Value.SkillLvl > 0)
						{
							card.Value.InfoValueText.text += "<color=\"yellow\">" + this.cardParamText[5] + "</color>\n";
							cnt += 1;
						}
						// In All mode stack cards skip the level line; other cards start with
						// level (cardParamText 0), and both end with range.
						if (card.Value.CardTypeData == DeckEditCardManager.CardType.Stack)
						{
							card.Value.InfoLabelText.text = this.cardParamText[1] + "\n" + this.cardParamText[2] + "\n" + this.cardParamText[3] + "\n" + this.cardParamText[4];
							card.Value.InfoValueText.text += card.Value.Cost.ToString() + "\n" + card.Value.Atk.ToString() + "\n" + card.Value.Def.ToString() + "\n" + card.Value.RangeShort;
						}
						else
						{
							card.Value.InfoLabelText.text = this.cardParamText[0] + "\n" + this.cardParamText[1] + "\n" + this.cardParamText[2] + "\n" + this.cardParamText[3] + "\n" + this.cardParamText[4];
							card.Value.InfoValueText.text += card.Value.Lvl.ToString() + "\n" + card.Value.Cost.ToString() + "\n" + card.Value.Atk.ToString() + "\n" + card.Value.Def.ToString() + "\n" + card.Value.RangeShort;
						}
						break;
					default:
						break;
				}
				// Background height is 8.4 per counted line: 3 for Atk_Def_Cost, 5 for All, plus
				// one each for leader and skill. A leader with a skill in All gives 7 × 8.4 =
				// 58.8; None leaves cnt at 0. cnt is reset for the next card.
				card.Value.InfoBackgroundRT.sizeDelta = new Vector2(47.07f, 8.4f * cnt);
				cnt = 0;
			}
		}

		/// <summary>
		/// カード情報テキスト表示切り替え
		/// </summary>
		public  void SwitchCardInfoSupportText()
		{
			// Cycles the support overlay None, Race, All, then back to None. Race shows race icons
			// only; All shows cost, a support ability line when flagged and, for cards without the
			// SupportCard flag, the race type value and icons.
			DeckEditUtil.Play("se_sys_tap");

			this.cardInfoSupportPatternData = this.cardInfoSupportPatternData + 1;
			if (this.cardInfoSupportPatternData >= CardInfoSupportPattern.Length)
			{
				this.cardInfoSupportPatternData = CardInfoSupportPattern.None;
			}

			var cnt = 0;		//計算にしようかとおもったけど、状態が複数にまたがるので処理をまとめるのが不可能な時はswitchも選択肢

			// すべてのカードのテキストを表示に設定
			foreach (var card in DeckEditManager.Instance.CardManager.CardSerialDic)
			{
				card.Value.InfoSupportAbilityText.text = string.Empty;
				card.Value.InfoSupportCostLabelText.text = string.Empty;
				card.Value.InfoSupportCostValueText.text = string.Empty;
				card.Value.InfoSupportTypeLabelText.text = string.Empty;
				card.Value.InfoSupportTypeValueText.text = string.Empty;

				switch (this.cardInfoSupportPatternData)
				{
					case CardInfoSupportPattern.None:
						card.Value.InfoSupportObject.SetActive(false);
						break;
					case CardInfoSupportPattern.Race:
					{
						cnt = 3;

						card.Value.InfoSupportObject.SetActive(true);
						// Icons fill up to the card's icon slots; a race index past RaceTexture is
						// skipped and leaves its slot untouched.
						List<int> RaceList = DeckEditUtil.RaceToIndexList(card.Value.RaceData);
						for (int i = 0; i < RaceList.Count; i++) {
							if (i >= card.Value.InfoSupportIcon.Length) {
								break;
							}
							if (RaceList[i] >= this.RaceTexture.Length) {
								continue;
							}
							card.Value.InfoSupportIcon[i].sprite = this.RaceTexture[RaceList[i]];
							card.Value.InfoSupportIcon[i].gameObject.SetActive(true);
						}
						break;
					}
					case CardInfoSupportPattern.All:
						cnt = 8;

						// サポート効果
						if (card.Value.CheckBitFlag(DeckEditCard.BitFlag.SupportAbility))
						{
							card.Value.InfoSupportAbilityText.text = "<color=\"yellow\"><size=5>" + this.cardParamText[9] + "</size></color>\n";
							cnt += 1;
						}

						// 種族アイコンとコスト
						card.Value.InfoSupportObject.SetActive(true);
						card.Value.InfoSupportCostLabelText.text = this.cardParamText[1];
						card.Value.InfoSupportCostValueText.text = card.Value.Cost.ToString();

						// リーダー以外なら、種族アイコンを指定する
						if (!card.Value.CheckBitFlag(DeckEditCard.BitFlag.SupportCard))
						{
							card.Value.InfoSupportTypeLabelText.text = this.cardParamText[8];
							card.Value.InfoSupportTypeValueText.text = card.Value.KindValue.ToString();
							List<int> RaceList = DeckEditUtil.RaceToIndexList(card.Value.RaceData);
							for ( int i = 0; i < RaceList.Count; i++ ) {
								if ( i >= card.Value.InfoSupportIcon.Length ) {
									break;
								}
								if ( RaceList[i] >= this.RaceTexture.Length ) {
									continue;
								}
								card.Value.InfoSupportIcon[i].sprite = this.RaceTexture[RaceList[i]];
								card.Value.InfoSupportIcon[i].gameObject.SetActive(true);
							}
						}
						break;
					default:
						break;
				}
				// Same height rule as SwitchCardInfoText: Race gives 3 × 8.4 = 25.2, All 8 lines
				// (9 with a support ability), None 0.
				card.Value.InfoSupportBackgroundRT.sizeDelta = new Vector2(47.07f, 8.4f * cnt);
				cnt = 0;
			}
		}

		/// <summary>
		///  ソートの情報更新
		/// </summary>
		/// <param name="list"></param>
		/// <param name="cardType"></param>
		/// <param name="filterType"></param>
		/// <param name="sortType"></param>
		public  void UpdateSortInfo(List<DeckEditCard> list, DeckEditCardManager.CardType cardType, DeckEditClassifyManager.FilterType filterType, DeckEditClassifyManager.SortType sortType)
		{
			// Shows the empty-list notice for a null or empty list, scrolls back to the top and
			// relabels the category, filter and sort buttons from the enum values.
			this.NoCardsObj.SetActive((list == null || !(list.Count > 0)) ? true : false);


			this.CardListContentRectTr.anchoredPosition = Vector2.zero;

			this.CardTypeToggleText.text = this.cardTypes[(int)cardType];
			// Keys are rebuilt from the enum value, e.g. sort type 3 gives 'sort2_select3',
			// matching the labels set in InitializeWindow.
			DeckEditUtil.SetStringParams(ref this.FilterToggleText, "sort1_select" + (int)filterType);
			DeckEditUtil.SetStringParams(ref this.SortToggleText, "sort2_select" + (int)sortType);

			switch (cardType)
			{
				case DeckEditCardManager.CardType.Character:
					// Support mode hides the category button and shows filter reset instead; stack
					// and vehicle lists hide the filter button, and the stack count shows only for
					// stacks.
					if (DeckEditManager.Instance.Params.SupportDeckEditMode)
					{
						this.CardTypeButton.gameObject.SetActive(false);
						this.FilterResetButton.gameObject.SetActive(true);
					} 
					else
					{
						this.CardTypeButton.gameObject.SetActive(true);
						this.FilterResetButton.gameObject.SetActive(false);
					}
					this.FilterButton.gameObject.SetActive(true);
					this.StackNumObj.SetActive(false);
					break;
				case DeckEditCardManager.CardType.Stack:
					this.CardTypeButton.gameObject.SetActive(true);
					this.FilterButton.gameObject.SetActive(false);
					this.StackNumObj.SetActive(true);
					break;
				case DeckEditCardManager.CardType.Vehicle:
					this.CardTypeButton.gameObject.SetActive(true);
					this.FilterButton.gameObject.SetActive(false);
					this.StackNumObj.SetActive(false);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Closes all three classification dialogs after a toggle choice.
		/// </summary>
		public  void SortWithToggle()
		{
			DeckEditUtil.Play("se_sys_tap");
			this.CardTypeDialog.Hide();
			this.FilterDialog.Hide();
			this.SortDialog.Hide();
		}

		#region UI

		public  void UiSwitchEditMode(int index)
		{
			// Reached from the deck-switch button in formation mode and from the template switch
			// buttons in support mode; after confirmation both run SwitchToSupportDeckEdit with
			// index as the 1-based template number.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			DeckEditUtil.Play("se_sys_tap");
			DeckEditUtil.Play("se_sys_ok");

			string message = string.Empty;
			if (!DeckEditManager.Instance.Params.SupportDeckEditMode)
			{
				if (DeckEditUtil.CheckKey("switch_formation_to_support_text"))
				{
					message = stringParams["switch_formation_to_support_text"].ToString();
				}
			} 
			else
			{
				if (DeckEditUtil.CheckKey("switch_support_template_text"))
				{
					message = stringParams["switch_support_template_text"] + "\n" + stringParams["template_name" + index].ToString();
				}
			}
			this.SetCautionDialog(string.Empty, message, () =>
			{
				this.SwitchToSupportDeckEdit(index);
			}, null);

			this.CautionDialog.Show();
		}

		public void SwitchToSupportDeckEdit(int index)
		{
			// Switches without a prompt, since UiSwitchEditMode asks first. The support flag is
			// set before UpdateDeckSwitchButton and the save logic read it; then template, copy
			// and menu buttons are rewired for support, the field is cleared, the deck number set,
			// the visible deck objects swapped and the support deck loaded.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			// フラグ
			DeckEditManager.Instance.Params.SupportDeckEditMode = true;

			// アサイン
			this.AssignmentObj.SetActive(false);

			// テンプレート切り替え
			TemplateListButton.gameObject.SetActive(false);
			TemplateSupportListButton.gameObject.SetActive(true);
			this.RegisterButtonAction(TemplateSwitchButtons, ( int n ) =>
			{
				UiSwitchEditMode( n );
			});
			this.RegisterButtonAction(TemplateCopyButtons, LoadSupportTemplate);
			this.UpdateDeckSwitchButton();
			ButtonMenu.onClick.RemoveAllListeners();
			ButtonMenu.onClick.AddListener(() =>
			{
				MenuSupportDialog.Show();
			});

			// The field is cleared before the new deck number is set and the support deck loaded.
			DeckEditManager.Instance.BlockManager.Clear();

			int localDeckNo = index - 1;
			DeckEditManager.Instance.Params.SetDeckNo(localDeckNo);

			// ゲームオブジェクトの表示切り替え
			this.DeckObj.SetActive(false);
			this.SupportDeckObj.SetActive(true);
			LayerDeckParamsAnim.gameObject.SetActive(false);

			// ロード
			DeckEditManager.Instance.ClassifyManager.SetUiFilterSupport();
			// Read after SetDeckNo so it reflects the number just set; cast to LoadPattern as in
			// SwitchTemplate.
			int deckIndex = DeckEditManager.Instance.Params.DeckNo / 100; // １～６の値をとる
			DeckEditManager.Instance.DeckManager.LoadSupportDeck((DeckEditDeckManager.LoadPattern)deckIndex, false, DeckEditManager.Instance.Params.TranslateDeckNo(localDeckNo));

			// テンプレート切り替えボタンの活性具合
			for (int i = 0; i < this.TemplateSwitchButtons.Length; i++) {
				this.TemplateSwitchButtons[i].interactable = !DeckEditManager.Instance.Params.IsDisableTemplateSwitch;
			}

			// テンプレートコピーボタンの画像切り替え
			for (int i = 0; i < this.TemplateCopyButtonImages.Length; i++)
			{
				this.TemplateCopyButtonImages[i].sprite = this.SupportDeckCopyTexture;
			}

			this.TemplateSwitchButtons[index - 1].interactable = false;

			if (DeckEditUtil.CheckKey("template_name" + index))
			{
				TemplateListButtonLabel.text = TemplateSupportListButtonLabel.text = stringParams["template_name" + index].ToString();
				if (DeckEditUtil.CheckKey("save_support_menu_header_template_text"))
				{
					this.SaveSupportDialog.Title = stringParams["save_support_menu_header_template_text"].ToString().Replace("%s", stringParams["template_name" + index].ToString());
				}
			}
			this.SetTemplateWindow(false, false);
			// The formation overlay wraps to None, while the support overlay starts at Race so the
			// call below moves it to All.
			this.cardInfoPatternData = CardInfoPattern.Length;
			this.cardInfoSupportPatternData = CardInfoSupportPattern.Race;
			this.SwitchCardInfoText();
			this.SwitchCardInfoSupportText();

			this.InfoButton.onClick.RemoveAllListeners();
			// From here the info button cycles the support overlay.
			this.InfoButton.onClick.AddListener(() => this.SwitchCardInfoSupportText());
		}

		public void UpdateSupportDeckParams(float[] raceSumValue, int costSum, int oldCostSum)
		{
			// For each race bit below maxRaceBit, a positive sum shows its entry to one decimal,
			// e.g. 3 gives ':3.0', and zero or less hides it. Bits past RaceStrengths are skipped;
			// raceSumValue needs at least maxRaceBit entries.
			for (int i = 0; i < DeckEditManager.Instance.Params.maxRaceBit; i++)
			{
				if (raceSumValue[i] <= 0)
				{
					if (this.RaceStrengths.Length <= i)
					{
						continue;
					}

					this.RaceStrengths[i].Obj.SetActive(false);
				}
				else
				{
					if (this.RaceStrengths.Length <= i)
					{
						continue;
					}

					this.RaceStrengths[i].Obj.SetActive(true);
					this.RaceStrengths[i].Value.text = ":" + raceSumValue[i].ToString("F1");
				}
			}

			// Ability cost counts from oldCostSum to costSum over 0.5 s through
			// UpdateAbilityDeckCost, after stopping tweens on this object.
			iTween.Stop(base.gameObject);
			iTween.ValueTo(base.gameObject, iTween.Hash(
				"from", oldCostSum, "to", costSum,
				"time", 0.5f, "onUpdate", "UpdateAbilityDeckCost", "onupdatetarget", base.gameObject)
			);

			// サポートスキル初期化
			for (int i = 0; i < this.AbilityListObj.Length; i++)
			{
				this.AbilityListObj[i].Clear();
			}

			// サポートスキル更新
			var cnt = 0;
			// Abilities without params are skipped; the rest fill AbilityListObj slots in order,
			// and any past the slot count are dropped. cnt ends as the number shown.
			foreach (var sp in DeckEditManager.Instance.AbilityManager.AbilityList)
			{
				if (sp.AbilityParams == null)
				{
					continue;
				}

				if (cnt < this.AbilityListObj.Length)
				{
					int cardcnt = 0;
					// Needed card images fill up to the slot's CardImages length, using
					// EmptyCardSprite for cards with no sprite.
					foreach (var card in sp.AbilityParams.Value.NeedCards)
					{
						if (cardcnt >= this.AbilityListObj[cnt].CardImages.Length)
						{
							break;
						}

						this.AbilityListObj[cnt].CardImages[cardcnt].sprite = card.CardSprite != null ? card.CardSprite : DeckEditManager.Instance.Params.EmptyCardSprite;
						this.AbilityListObj[cnt].CardImages[cardcnt].gameObject.SetActive(true);

						cardcnt++;
					}

					var race = sp.GetNotEnoughRace();
					var abilityText = sp.AbilityParams.Value.Card.AbilityName;
					var abilityTextLv = "(" + this.lvlText + ": " + sp.AbilityParams.Value.Lv + ")";

					// raceCnt starts at -1 and is raised before use, so the first shown race uses
					// display 0 and races skipped for lacking a texture take no display.
					int raceCnt = -1;
					foreach (var it in race)
					{
						if (this.RaceTexture.Length <= it.Race)
						{
							continue;
						}
						raceCnt++;
						// サポートスキルが適用されているなら、saを表示する
						this.AbilityListObj[cnt].DetaliObj.SetActive(true);
						this.AbilityListObj[cnt].AbilityRaceDisplay[raceCnt].RaceIcon.transform.parent.gameObject.SetActive(true);
						this.AbilityListObj[cnt].AbilityRaceDisplay[raceCnt].RaceIcon.sprite = this.RaceTexture[it.Race];
						// Shortfall rounded to one decimal: target 5 and value 3.26 give (5 -
						// 3.26) × 10 = 17.4, rounded to 17, shown as '(+1.7)'.
						var needVal = (float)(System.Math.Round((it.TargetValue - it.Value) * Math.Pow(10, 1)) / 10);
						this.AbilityListObj[cnt].AbilityRaceDisplay[raceCnt].ValueText.text = "(+" + needVal + ")";
					}

					// 最大からどれくらいか
					if (sp.AbilityParams.Value.Card.AbilityThresholds.Length > 1)
					{
						//まだあげられるなら
						if (sp.AbilityParams.Value.Lv > 0)
						{
							// Multi-level abilities that are already active ask for a level up;
							// inactive ones and single-threshold abilities ask for activation.
							this.AbilityListObj[cnt].AbilityNeedText.text = this.needLvUpText;
						}
						else
						{
							this.AbilityListObj[cnt].AbilityNeedText.text = this.needActivateText;
						}
					}
					else
					{
						this.AbilityListObj[cnt].AbilityNeedText.text = this.needActivateText;
					}

					// ラベルのセット
					this.AbilityListObj[cnt].Show(sp.AbilityParams.Value.Lv, abilityText, abilityTextLv, sp.AbilityParams);
					cnt++;
				}

			}

			// The 'no ability' notice shows only when no slot was filled.
			this.AbilityNoInvokeText.gameObject.SetActive(cnt == 0 ? true : false);

			//コストオーバーなら、登録処理を警告にする
			this.ButtonSave.onClick.RemoveAllListeners();

			// The support cost cap is a third of CostMax rounded down, e.g. CostMax 100 allows 33
			// and 34 is over. Only cost is checked here, so the warning holds only the cost
			// message.
			bool isCostOver = (costSum > Mathf.FloorToInt(DeckEditManager.Instance.Params.CostMax / 3));
			if (isCostOver)
			{
				Debug.LogWarning("CANT SAVE");
				this.ButtonSave.onClick.AddListener(() =>
				{
					string message = string.Empty;
					if (isCostOver)
					{
						if (DeckEditUtil.CheckKey("caution_costover_text"))
						{
							message += DeckEditManager.Instance.Params.VariableDic["caution_costover_text"].ToString();
						}
					}

					this.SetCautionDialog(string.Empty, message,
					() =>
					{
						this.CautionDialog.Hide();
					}, null, false);

					this.CautionDialog.Show();
				});
			}
			else if (DeckEditManager.Instance.Params.SupportDeckEditMode)
			{
				this.ButtonSave.onClick.AddListener(() => SaveSupportDialog.Show());
			}
			else
			{
				this.ButtonSave.onClick.AddListener(() => SaveDialog.Show());
			}

			// アニメーション制御
			this.AbilityCostValueText.GetComponent<Animator>().Rebind();
			this.AbilityCostValueText.GetComponent<Animator>().Play(isCostOver ? "Show" : "Hide");
		}

		#region SetAnimation
		/// <summary>
		/// CardListのレイヤーのアニメーションセッティング
		/// </summary>
		/// <param name="animName"></param>
		public  void SetLayerCardList(string animName)
		{
			// Each layer setter rebinds before playing so the state restarts from its first frame.
			this.LayerCardListAnim.Rebind();
			this.LayerCardListAnim.Play(animName);
		}

		/// <summary>
		/// DeclParamのアニメーションセッティング
		/// </summary>
		/// <param name="animName"></param>
		public  void SetLayerDeckParams(string animName)
		{
			this.LayerDeckParamsAnim.Rebind();
			this.LayerDeckParamsAnim.Play(animName);
		}

		/// <summary>
		/// デッキレイヤーのアニメーションセッティング
		/// </summary>
		/// <param name="animName"></param>
		public  void SetLayerDeck(string animName)
		{
			this.LayerDeckAnim.Rebind();
			this.LayerDeckAnim.Play(animName);
		}

		/// <summary>
		/// テンプレートリストのアニメーションセッティング
		/// </summary>
		/// <param name="animName"></param>
		public  void SetLayerTemplateList(string animName)
		{
			this.LayerTemplateListAnim.Rebind();
			this.LayerTemplateListAnim.Play(animName);
		}

		/// <summary>
		/// スクリーンレイヤーのアニメーションセッティング
		/// </summary>
		/// <param name="animName"></param>
		public  void SetLayerScreen(string animName, bool isRebind = true)
		{
			// With isRebind false the screen layer changes state without resetting its Animator
			// first.
			if (isRebind)
			{
				this.LayerScreenAnim.Rebind();
			}
			
			this.LayerScreenAnim.Play(animName);
		}

		/// <summary>
		/// LayerScreenAllのアニメーションセット
		/// </summary>
		/// <param name="animName"></param>
		public  void SetLayerScreenAll(string animName)
		{
			this.LayerScreenAllAnim.Rebind();
			this.LayerScreenAllAnim.Play(animName);
		}

		#endregion

		#endregion
		public  void UiCardInfoClose()
		{
			// Does nothing when no card is selected; otherwise closes the panel for the selected
			// card's type.
			if (DeckEditManager.Instance.CardManager.SelectedCard == null)
			{
				return;
			}
			this.GetDeckEditUiCard(DeckEditManager.Instance.CardManager.SelectedCard.CardTypeData).UiClose();
		}

		public void UiTemplateListClose()
		{
			// Closes the template window with its close sound.
			this.SetTemplateWindow(false, true);
		}

		/// <summary>
		/// アビリティ詳細表示
		/// </summary>
		/// <param name="index"></param>
		public void UiAbilityDetail(int index)
		{
			// Level decides the text: level 0 shows AbilityText. A multi-threshold ability with an
			// effect for its level gets AbilityDefaultText formatted with that effect, plus start
			// and continue turns for SupportTurn abilities, and falls back to AbilityText
			// otherwise. A single-threshold ability shows AbilityDefaultText unformatted.
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			var param = DeckEditManager.Instance.AbilityManager.GetAbilityParams(index);

			// Any open card info panel is closed first.
			UiCardInfoClose();

			//サポートスキル詳細のタイトルセット
			this.AbilityDetailDialogName.text = param.Value.Card.AbilityName + " (" + this.lvlText + ": " + param.Value.Lv + ")";

			if (param.Value.Lv > 0) //lvが無いと、少なくとも有効化されていない
			{
				if (param.Value.Card.CheckBitFlag(DeckEditCard.BitFlag.SupportTurn))
				{
					if (param.Value.Card.AbilityThresholds.Length > 1 )
					{
						//範囲外参照なのでここでhitしてるなら
						if (param.Value.Card.AbilityEffects.Length > (param.Value.Lv - 1))
						{
							// Format slots: {0} start turn, {1} effect at this level, {2} continue
							// turn; level 2 uses AbilityEffects[1].
							this.AbilityDetailDialogText.text = string.Format
							(
								param.Value.Card.AbilityDefaultText,
								param.Value.Card.AbilityEffectStartTurn,
								param.Value.Card.AbilityEffects[(param.Value.Lv - 1)],
								param.Value.Card.AbilityEffectContinueTurn
							);
						}
						else
						{
							this.AbilityDetailDialogText.text = param.Value.Card.AbilityText;
						}
					}
					else
					{
						this.AbilityDetailDialogText.text = param.Value.Card.AbilityDefaultText;
					}
				}
				else
				{
					if (param.Value.Card.AbilityThresholds.Length > 1)
					{
						//範囲外参照なのでここでhitしてるなら
						if (param.Value.Card.AbilityEffects.Length > (param.Value.Lv - 1))
						{
							// Here {0} is the effect for the current level.
							this.AbilityDetailDialogText.text = string.Format(param.Value.Card.AbilityDefaultText, param.Value.Card.AbilityEffects[(param.Value.Lv - 1)]);
						}
						else
						{
							this.AbilityDetailDialogText.text = param.Value.Card.AbilityText;
						}
					}
					else
					{
						this.AbilityDetailDialogText.text = param.Value.Card.AbilityDefaultText;
					}
				}
			}
			else //まだサポートスキル有効化出来てないなら、判定条件を表示
			{
				this.AbilityDetailDialogText.text = param.Value.Card.AbilityText;
			}

			// 種族条件のルビ変更
			if (param.Value.Card.CheckBitFlag(DeckEditCard.BitFlag.SupportCard))
			{
				// Support cards hide the race requirement note, and below their threshold column
				// is titled with the upgrade level string instead of the race requirement string.
				this.AbilityDetailDialogTable.NeedRaceSentenceText.gameObject.SetActive(false);
			}
			else
			{
				this.AbilityDetailDialogTable.NeedRaceSentenceText.gameObject.SetActive(true);
			}

			if (!param.Value.Card.CheckBitFlag(DeckEditCard.BitFlag.SupportCard))
			{
				if (DeckEditUtil.CheckKey("need_race_type_value_text"))
				{
					this.AbilityDetailDialogTable.TitleRaceStrengthText.text = stringParams["need_race_type_value_text"].ToString();
				}
			}
			else
			{
				if (DeckEditUtil.CheckKey("ui_support_card_upgrade_lvl"))
				{
					this.AbilityDetailDialogTable.TitleRaceStrengthText.text = stringParams["ui_support_card_upgrade_lvl"].ToString();
				}
			}

			// アイコン種族アイコンとその値表示
			foreach (var obj in this.AbilityDetailDialogIconList)
			{
				obj.IconObj.SetActive(false);
			}

			// 種族アイコンのセット
			List<int> abilityRace = DeckEditUtil.GetRaceBitNum(param.Value.Card.AbilityRaceData);

			//セットされたら(種族毎のパラメータがtrueなら) 
			foreach ( int race in abilityRace ) {
				// Each race bit in the ability's race data shows its icon with the deck's current
				// RaceSumValue; bits past the icon list are skipped.
				if ( race >= this.AbilityDetailDialogIconList.Length ) {
					continue;
				}
				this.AbilityDetailDialogIconList[race].IconObj.SetActive( true );
				this.AbilityDetailDialogIconList[race].RaceValueText.text = DeckEditManager.Instance.Params.RaceSumValue[race].ToString();
			}

			//条件テーブル初期化
			foreach( var tpl in AbilityDetailDialogTable.Tpl )
			{
				// Every row and reach mark is reset first so a previous ability's rows do not stay
				// visible.
				tpl.Obj.SetActive(false);
				foreach (var img in tpl.ReachImageObj)
				{
					img.SetActive(false);
				}
			}
			// One row per threshold, up to the rows available; the row whose level equals the
			// current Lv (Lv == i + 1) gets its reach images.
			for (int i = 0; i < param.Value.Card.AbilityThresholds.Length; i++)
			{
				if (AbilityDetailDialogTable.Tpl.Length <= i)
				{
					continue;
				}

				// 表示
				AbilityDetailDialogTable.Tpl[i].Obj.SetActive(true);
				AbilityDetailDialogTable.Tpl[i].LvText.text = (i+1).ToString();	//(1lv~ no,index)
				AbilityDetailDialogTable.Tpl[i].RaceStrengthText.text = param.Value.Card.AbilityThresholds[i].ToString();
				AbilityDetailDialogTable.Tpl[i].EffectStrengthText.text = param.Value.Card.AbilityEffects[i].ToString();

				// 達成しているかチェック
				if (param.Value.Lv == (i + 1))
				{
					foreach (var img in AbilityDetailDialogTable.Tpl[i].ReachImageObj)
					{
						img.SetActive(true);
					}
				}
			}

			this.AbilityDetailDialog.Show();
		}

		public void UiAbilityRaceSelect(int race)
		{
			string message = string.Empty;
			// The race image shows only for an index from 0 up to RaceTexture's length. On confirm
			// both dialogs close, the filter becomes All, the race toggle is switched on and the
			// classification reruns; either answer hides the race image again.
			var raceIndex = DeckEditUtil.RaceToIndex(race);
			Debug.Log("race : " + this.RaceTexture.Length + ", " + race + ", " + raceIndex);
			if (this.RaceTexture.Length > raceIndex && raceIndex > -1)
			{
				this.CautionDialogRaceImage.gameObject.SetActive(true);
				this.CautionDialogRaceImage.sprite = this.RaceTexture[raceIndex];
			}
			if (DeckEditUtil.CheckKey("caution_race_filter_text"))
			{
				message += DeckEditManager.Instance.Params.VariableDic["caution_race_filter_text"].ToString();
			}
			this.SetCautionDialog(string.Empty, message,
				()=>
					{
						this.CautionDialog.Hide();
						this.AbilityDetailDialog.Hide();

						//switchはしてあげないと反応しない可能性があるので
						DeckEditManager.Instance.ClassifyManager.SetFilterTypeToggle(DeckEditClassifyManager.FilterType.All);//種族で選択したら全カードからの検索
						DeckEditManager.Instance.ClassifyManager.SetRaceTypeToggle(race, true);
						DeckEditManager.Instance.ClassifyManager.Execute();
						this.CautionDialogRaceImage.gameObject.SetActive(false);
					},
				()=>
					{
						this.CautionDialogRaceImage.gameObject.SetActive(false);
					}
			);

			this.CautionDialog.Show();
		}

		/// <summary>
		/// 通信開始時の表示
		/// </summary>
		public  void Connect()
		{
			//バグの時にユーザーが通信中とわからないと怒られるので
			DeckEditManager.Instance.Params.IsCommunication = true;
			// IsCommunication is set before the screen is covered and the loading icon shown;
			// Disconnect clears it after hiding them.
			this.LayerScreenAllAnim.Play("Show");
			this.LoadingIconAnim.gameObject.SetActive(true);
		}

		/// <summary>
		/// 通信終了時の表示
		/// </summary>
		public  void Disconnect()
		{
			this.LayerScreenAllAnim.Play("Hide");
			this.LoadingIconAnim.gameObject.SetActive(false);
			DeckEditManager.Instance.Params.IsCommunication = false;
		}

		/// <summary>
		/// フィルター初期化処理
		/// </summary>
		public void UiFilterReset() {
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			string message = string.Empty;
			if (DeckEditUtil.CheckKey("filter_reset_text")) {
				message = stringParams["filter_reset_text"].ToString();
			}
			this.SetCautionDialog(string.Empty, message, () =>
			{
				// Runs only after confirmation: switches the race toggles for the given mask on,
				// resets the filter to All and reruns the classification.
				DeckEditManager.Instance.ClassifyManager.SetRaceTypeToggle((long)0xFFFFFF, true);
				DeckEditManager.Instance.ClassifyManager.SetFilterTypeToggle( DeckEditClassifyManager.FilterType.All );
				DeckEditManager.Instance.ClassifyManager.Execute();
			}, null);
			this.CautionDialog.Show();
		}

		/// <summary>
		/// ユーザーにきくからインスペクターでいいかな
		/// </summary>
		public void UiCancel()
		{
			IDictionary stringParams = DeckEditManager.Instance.Params.VariableDic;
			string message = string.Empty;
			if (DeckEditUtil.CheckKey("menu_caution_text_cancel"))
			{
				message = stringParams["menu_caution_text_cancel"].ToString();
			}
			this.SetCautionDialog(string.Empty, message, () =>
			{
				// Leaves the screen by loading the cancel callback URL with the current deck
				// number added as deck_no.
				Controller.LoadUrl(DeckEditManager.Instance.NetworkManager.GetUrl("callback_cancel") + "&deck_no=" + DeckEditManager.Instance.Params.DeckNo, null, true);
			}, null);
			this.CautionDialog.Show();
		}

		/// <summary>
		/// 通信エラーの場合
		/// </summary>
		/// <param name="negative"></param>
		/// <param name="negativeLabel"></param>
		/// <param name="title"></param>
		/// <param name="message"></param>
		public void Error(UnityAction negative, string negativeLabel, string title, string message)
		{
			// Rebuilt on each call: the button is re-enabled, then disabled on its first tap so
			// repeated taps before the dialog hides cannot run negative twice. negative is called
			// without a null check, so callers must pass one.
			this.ErrorDialogButton.onClick.RemoveAllListeners();
			this.ErrorDialogButton.interactable = true;
			this.ErrorDialogButton.onClick.AddListener(() =>
			{
				this.ErrorDialogButton.interactable = false;
				DeckEditUtil.Play("se_sys_tap");
				negative();
				this.ErrorDialog.Hide();
			});
			this.LoadingIconAnim.gameObject.SetActive(false);
			this.ErrorDialog.Title = title;
			this.ErrorDialogSentence.text = message;
			this.ErrorDialogButtonLabel.text = negativeLabel;
			this.ErrorDialog.Show();
		}

		/// <summary>
		/// skill 表示用
		/// </summary>
		[System.Serializable]
		public struct AbilityList
		{
			/// <summary>
			/// リスト
			/// </summary>
			public GameObject Obj;

			/// <summary>
			/// 種族詳細
			/// </summary>
			public GameObject DetaliObj;

			/// <summary>
			/// オーラ要素
			/// </summary>
			public GameObject LayerObj;
			public Animator LayerAnimator;

			/// <summary>
			/// ボタン
			/// </summary>
			public Button AbilityButton;
			public Text AbilityText;
			public Text AbilityTextLv;
			public Text AbilityNeedText;

			/// <summary>
			/// 画像
			/// </summary>
			public Image[] CardImages;
			public AbilityRaceDisplaySet[] AbilityRaceDisplay;

			[System.Serializable]
			public struct AbilityRaceDisplaySet
			{
				public Image RaceIcon;
				public Text ValueText;
			}

			/// <summary>
			/// サポート有効化の表示
			/// </summary>
			/// <param name="lv"></param>
			/// <param name="abilityText"></param>
			/// <param name="lvText"></param>
			public void Show(int lv, string abilityText, string lvText, DeckEditDeckManager.AbilityParams? abilityParams)
			{
				// The aura layer shows when the level has reached the threshold count or the card
				// is a support card, and its Animator runs only when IsLvMaxAnimation is set.
				// Nothing here hides the layer, so Clear has to run before reuse, as
				// UpdateSupportDeckParams does.
				this.Obj.SetActive(true);
				if (abilityParams.Value.Lv >= abilityParams.Value.Card.AbilityThresholds.Length || abilityParams.Value.Card.CheckBitFlag(DeckEditCard.BitFlag.SupportCard))
				{
					this.LayerObj.SetActive(true);

					// 最大Lvかつ、アニメーションが実行できるなら、アニメーション
					Debug.Log("is lv max animation " + abilityParams.Value.IsLvMaxAnimation);
					if (abilityParams.Value.IsLvMaxAnimation)
					{
						this.LayerAnimator.enabled = true;
					}
					else
					{
						this.LayerAnimator.enabled = false;
					}
				}
				// Titles longer than SupportAbilityListTitleCharacterNum are cut and get '...',
				// e.g. a limit of 8 turns 'Iron Wall Guard' into 'Iron Wal...'.
				if (abilityText.Length > DeckEditManager.Instance.Params.SupportAbilityListTitleCharacterNum)
				{
					this.AbilityText.text = abilityText.Substring(0, DeckEditManager.Instance.Params.SupportAbilityListTitleCharacterNum) + "...";
				} 
				else
				{
					this.AbilityText.text = abilityText;
				}

				// Inactive abilities (level 0 or below) get grey rich-text tags around the title
				// and level text, added after truncation so the tags are never cut.
				if (lv <= 0)
				{
					this.AbilityText.text = "<color=grey>" + this.AbilityText.text + "</color>";
					lvText = "<color=grey>" + lvText + "</color>";
				}
				this.AbilityTextLv.text = lvText;
			}

			public void Clear()
			{
				// Resets a slot for reuse: hides the slot, race detail, aura layer, each race
				// display through its icon's parent and every card image, and empties the title;
				// the level and need texts are left for the next fill to overwrite.
				this.Obj.SetActive(false);
				this.DetaliObj.SetActive(false);

				this.LayerObj.SetActive(false);

				foreach (var race in this.AbilityRaceDisplay)
				{
					race.RaceIcon.transform.parent.gameObject.SetActive(false);
					race.ValueText.text = string.Empty;
				}

				for (int i = 0; i < this.CardImages.Length; i++)
				{
					this.CardImages[i].gameObject.SetActive(false);
				}

				this.AbilityText.text = string.Empty;
			}
		}
	}
}
