/*
 * Runs the quest map's on-screen interface on top of the generic MapUiManager base. Initialize
 * calls Parse, which reads the server-supplied VariableDic to label and gate buttons, pick a
 * footer layout, fill container counts and prepare the countdown; MoveUpdate then applies or
 * displays EP, EXP and money. Each encounter method (rival, ally, bounty ally, cut-in, popup,
 * upgrade) fills a panel, clears and rewires its buttons, and hands the player's choice to
 * QuestMapNetworkManager callbacks. Panels, footer texts and QuestMapParams are shared state, and
 * handlers read flags such as IsBattleSkip when clicked rather than when wired. Update drives the
 * timer only after Initialize has set isInitialized.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{

    public class QuestMapUiManager : MapUiManager<QuestMapManager>
    {
        [UnityEngine.Header("QuestMapUiManager")]
        [UnityEngine.Space(10)]
        public Animator AllyInfoAnim;
        /// <summary>
        /// Parse and the assist handler look up the child paths "Card" and "Card/Icon" under this
        /// transform, so the prefab must keep those names.
        /// </summary>
        public Transform AssistAllyInfo;

        /// <summary>
        /// In the event footers Parse repoints these three to the eventBattle texts, so every later
        /// count write, including GetItem's, lands in whichever footer is shown. Each text's parent
        /// is the object hidden when its stock is "inactive" and must hold an "ItemBoxAdditive"
        /// child with an Animator.
        /// </summary>
        public Text GoldContainer;
        public Text SilverContainer;
        public Text BronzeContainer;

        /// <summary>
        /// Title and value of the countdown; the value is written through timeUpdateCallback, and
        /// its parent is the panel Parse shows and may reposition.
        /// </summary>
        public Text TimeLimitTitle;
        public Text TimeLimitText;
        /// <summary>
        /// Set once in Initialize after Parse; TimeUpdate measures elapsed wall-clock seconds from
        /// this instant, so TimeLeft counts from when the map finished initializing.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Last seconds digit written to the timer; -999 can never equal a computed remainder, so
        /// the first TimeUpdate always writes the text.
        /// </summary>
        private int oldSeconds = -999;

        /// <summary>
        /// Filled from "footer_info_text"; without that key Parse hides its parent instead.
        /// </summary>
        public Text FooterInfoText;

        public GameObject FooterNormal;
        public GameObject FooterEventBattle;

        /// <summary>
        /// Chosen once by Parse from which footer key is present; DisplayUpdate switches on it to
        /// decide what to refresh.
        /// </summary>
        public enum FooterType
        {
            Normal,
            Battle,
            Rogue_Bounty
        }

        /// <summary>
        /// Defaults to Normal in Parse and is overwritten there when an event footer key exists.
        /// </summary>
        public FooterType FooterTypeData;
        [UnityEngine.Header("BattleEvent")]
        [UnityEngine.Space(10)]
        public EventBattle eventBattle;

        /// <summary>
        /// Shared by both event footer modes: in Rogue_Bounty the BP-named fields show bounty
        /// points, and the capsule fields show footer_title and footer_text.
        /// </summary>
        [Serializable]
        public struct EventBattle
        {
            public Text StreakText;
            public Text TimeLimitText;
            public Image GaugeBp;
            public Text GaugeLabel;
            public Text BpText;
            public Text BronzeContainerText;
            public Text SilverContainerText;
            public Text GoldContainerText;
            public Text BpCapsulesTitle;
            public Text BpCapsulesText;
            public Button ButtomMapDetail;
        }

        [UnityEngine.Space(10)]
        [UnityEngine.Header("EnemyInfo")]
        public EnemyInfo enemyInfo;

        [UnityEngine.Space(10)]
        [UnityEngine.Header("AllyInfo")]
        public AllyInfo allyInfo;    

        [UnityEngine.Space(10)]
        [UnityEngine.Header("BountyAllyInfo")]
        public BountyAllyInfo bountyAllyInfo;

        [UnityEngine.Header("BountyBossInfo")]
        [UnityEngine.Space(10)]
        public BountyBossInfo bountyBossInfo;

        [UnityEngine.Space(10)]
        [UnityEngine.Header("BossInfo")]
        public BossInfo bossInfo;

        [UnityEngine.Header("DialogInfo")]
        [UnityEngine.Space(10)]
        public DialogInfo dialogInfo;
        /// <summary>
        /// Resources paths instantiated once per popup text line and once per popup image in
        /// EncountPopupEvent.
        /// </summary>
        private static readonly string popupDialogTextPrefabPath = "Prefab/QuestMap/UiText";
        private static readonly string popupDialogImagePrefabPath = "Prefab/QuestMap/UiImage";

        [UnityEngine.Space(10)]
        [UnityEngine.Header("UpgradeInfo")]
        public UpgradeInfo upgradeInfo;

        /// <summary>
        /// Latches after the first time-up so the callback fires at most once per instance; nothing
        /// in this class clears it.
        /// </summary>
        private bool isTimeUp;
        /// <summary>
        /// Besides its animation, this object carries the Text filled from "bba_text", and its
        /// parent is repositioned when footer info text is shown.
        /// </summary>
        public Animator BossBoostActiveAnim;

        /// <summary>
        /// A class, unlike the panel structs, so TypeAvoid, TypeMaxAttack and the click closures
        /// all work on the same serialized instance and see later changes to isMaxAttack.
        /// </summary>
        [Serializable]
        public class BattleUi
        {
            public Button ButtonJump;
            public Button ButtonNormal;
            public Button ButtonMax;
            public Text ButtonJumpLabel;
            public Text ButtonNormalLabel;
            public Text ButtonMaxLabel;
            public Text ButtonJumpText;
            public Text ButtonNormalText;
            public Text ButtonMaxText;
            public Text BpGaugeText;
            public Image BpGaugeFill;
            public GameObject ButtonContainer;
            public Toggle ToggleSkip;
            public Button ButtonBattle;
            public Text ButtonBattleLabel;
            public GameObject SkipUiObject;
            public Text TitleText;
            public Text TitleEffectText;
            public Image ButtonNormalCollider;
            /// <summary>
            /// Set per encounter from the map-wide flag, overridden by the card when defined; it
            /// decides whether the three-button layout shows a Max button.
            /// </summary>
            public bool isMaxAttack;
            public GameObject BpCapsuleObj;
            public Text BpCapsuleLabel;
            public Text BpCapsuleNum;
            public Image Insignia;
        }

        [Serializable]
        public class EnemyInfo : BattleUi
        {
            public Text Name;
            public Text Lvl;
            public Text LvlValue;
            public Text Capacity;
            public Text CapacityValue;
            public Text Comment;
            public Text SkipText;
            public Image Card;
        }

        /// <summary>
        /// Shared by the intruder encounter and by cut-ins, which both write its title, comment,
        /// image and single button.
        /// </summary>
        [Serializable]
        public class BountyBossInfo : BattleUi
        {
            public Animator Anim;
            public Image MainImage;
            public Text Comment;
            public Button Button;
            public Text ButtonLabelText;
        }

        [Serializable]
        public class BossInfo : BattleUi
        {
            public Text Name;
            public Text Comment;
            public Text SkipText;
            public Image Card;
            public Image Header;
        }

        /// <summary>
        /// A struct, but only ever used through the allyInfo field, so writes to its references
        /// reach the serialized UI.
        /// </summary>
        [Serializable]
        public struct AllyInfo
        {
            public Text Name;
            public Text Comment;
            public Text HeaderText;
            public Text ChoiceTextHead;
            public Text ChoiceText;
            public Text ButtonMapDetailText;
            public Text ButtonAssistText;
            public Button ButtonMapDetail;
            public Button ButtonAssist;
            public Image Card;
            public Text RecoverEpText;
        }

        /// <summary>
        /// Holds the bounty ally panel; its slider is animated by UpdateBountyPoint after the
        /// panel's show animation ends.
        /// </summary>
        [Serializable]
        public struct BountyAllyInfo
        {
            public Animator Anim;
            public Text CautionText;
            public Text Comment;
            public Text HeaderText;
            public Text MiddleText;
            public Button Button;
            public Text ButtonLabelText;
            public Image Card;
            public Slider BountyPointSlider;
            public Text BountyPointTitle;
            public Text BountyPointText;
            public Image EventLogo;
        }

        /// <summary>
        /// Content receives instantiated text and image rows; ResetDialogInfo clears it before each
        /// popup.
        /// </summary>
        [Serializable]
        public struct DialogInfo
        {
            public RectTransform Dialog;
            public Animator Anim;
            public RectTransform Content;
            public Text TitleText;
            public HorizontalLayoutGroup ButtonLayoutGroup;
            public Button PositiveButton;
            public Text PositiveButtonLabel;
            public Button NegativeButton;
            public Text NegativeButtonLabel;
        }

        /// <summary>
        /// Filled by ShowUpgradeInfo; UpdateUpgradeInfo refreshes the values and button states
        /// after every change.
        /// </summary>
        [Serializable]
        public struct UpgradeInfo
        {
            public RectTransform Dialog;
            public Animator Anim;
            public Text TitleText;
            public Text ParamText;
            public Text ParamValueText;
            public Text EpTitleText;
            public Text CostTitleText;
            public Text EpExplanationText;
            public Text CostExplanationText;
            public Text EpCurrentValue;
            public Text EpAddValue;
            public Text CostCurrentValue;
            public Text CostAddValue;
            public Button EpDecButton;
            public Button EpAddButton;
            public Button EpAllButton;
            public Button CostDecButton;
            public Button CostAddButton;
            public Button CostAllButton;
            public Button OkButton;
            public Button CloseButton;
            public Button AutoButton;
            public Text OkButtonLabel;
            public Text AutoButtonLabel;
        }

        /// <summary>
        /// Count of collected containers per item type; Parse seeds it from the stock keys and
        /// GetItem increments it.
        /// </summary>
        public Dictionary<QuestMapItem.ItemType, int> ItemDic;

        /// <summary>
        /// Chosen by Parse: by default time-up calls CallbackTimeUp, but the chance-time modes
        /// replace it with an empty action.
        /// </summary>
        private UnityAction timeUpCallback;
        /// <summary>
        /// Receives the formatted "mm:ss" string; Parse points it at either the normal timer text
        /// or the event footer's timer text.
        /// </summary>
        private UnityAction<string> timeUpdateCallback;
        #region public

        /// <summary>
        /// Order matters here: ItemDic must exist before Parse adds to it, and startTime is taken
        /// after Parse so the countdown starts when the UI is ready.
        /// </summary>
        public override void Initialize(QuestMapManager mapManager)
        {
            base.Initialize(mapManager);

            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;

            ItemDic = new Dictionary<QuestMapItem.ItemType, int>();
            Parse();

            startTime = DateTime.Now;

            // Passes the flag's current value: on the first call isInitialized is still unset, so
            // MoveUpdate only displays the stored values; on any later call it would apply the
            // move cost and reward.
            MoveUpdate(isInitialized);

            // Update skips the timer until this is set.
            isInitialized = true;
        }

        #endregion

        /// <summary>
        /// Reads VariableDic once and configures the static UI. Listeners here are added without
        /// clearing, so this is meant to run once per instance. Steps that copy text from other
        /// widgets (map detail, footer containers) depend on running after the widgets they copy
        /// from are filled.
        /// </summary>
        private void Parse()
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            // IsValidUi gates each header button; a disabled button stays visible but cannot be
            // pressed.
            if (!IsValidUi("is_valid_ui_left_button"))
            {
                UiLeftButton.interactable = false;
            }
            else
            {
                // Plays both confirm sounds, then forwards the press to the network manager by
                // callback name.
                UiLeftButton.onClick.AddListener(() =>
                {
                    MapSoundManager.Play("se_sys_check");
                    MapSoundManager.Play("se_sys_ok");
                    mapManager.QuestMapNetworkManager.CallbackCommunication("callback_ui_left");
                });
                // The label is replaced only when CheckKey passes; otherwise the prefab's own text
                // stays.
                if (MapUtil.CheckKey("ui_left_button"))
                    UiLeftButton.GetComponentInChildren<Text>().text = variableDic["ui_left_button"].ToString();
            }
            if (!IsValidUi("is_valid_ui_right_button"))
            {
                UiRightButton.interactable = false;
            }
            else
            {
                UiRightButton.onClick.AddListener(() =>
                {
                    MapSoundManager.Play("se_sys_check");
                    MapSoundManager.Play("se_sys_ok");
                    // The right button has its own dedicated network callback instead of a named
                    // CallbackCommunication.
                    mapManager.QuestMapNetworkManager.CallbackUiRight();
                });
                if (MapUtil.CheckKey("ui_right_button"))
                    UiRightButton.GetComponentInChildren<Text>().text = variableDic["ui_right_button"].ToString();
            }
            // One flag gates both the header map button and the event footer's map-detail button.
            if (!IsValidUi("is_valid_ui_map_button"))
            {
                UiMapButton.interactable = false;
                eventBattle.ButtomMapDetail.interactable = false;
            }
            else
            {
                UiMapButton.onClick.AddListener(() =>
                {
                    OpenMapDetail();
                });
                eventBattle.ButtomMapDetail.onClick.AddListener(() =>
                {
                    OpenMapDetail();
                });
            }
            // Unlike the other buttons, the high-speed toggle is also hidden when not valid.
            if (!IsValidUi("is_valid_ui_highspeed_button"))
            {
                UiHighSpeedToggle.interactable = false;
                UiHighSpeedToggle.gameObject.SetActive(false);
            }

            // All five keys must pass before PlanetDetail is built. With ep_name "EP", EpPlayNum
            // 10, exp_name "EXP", ExpPlayNum 20, ui_money_text "Gold", min 100 and max 200 it
            // reads "EP:10 EXP:20 Gold:100 - 200".
            if (MapUtil.CheckKey("ep_name") && MapUtil.CheckKey("exp_name") && MapUtil.CheckKey("ui_money_text") && MapUtil.CheckKey("add_money_min") && MapUtil.CheckKey("add_money_max"))
                PlanetDetail.text = variableDic["ep_name"] + ":" + mapManager.QuestMapParams.EpPlayNum + " " + variableDic["exp_name"] + ":" + mapManager.QuestMapParams.ExpPlayNum + " "
                    + variableDic["ui_money_text"] + ":" + variableDic["add_money_min"] + " - " + variableDic["add_money_max"];
            if (MapUtil.CheckKey("area_name"))
                PlanetName.text = variableDic["area_name"].ToString();
            if (MapUtil.CheckKey("ep_name"))
                EpLabel.text = variableDic["ep_name"].ToString();
            if (MapUtil.CheckKey("exp_name"))
                ExpLabel.text = variableDic["exp_name"].ToString();
            if (MapUtil.CheckKey("ui_lvl_text") && MapUtil.CheckKey("lvl"))
                LevelDetail.text = variableDic["ui_lvl_text"] + " : " + variableDic["lvl"];
            // Always written, since MoneyNow comes from the params rather than from an optional
            // key.
            CreditDetail.text = mapManager.QuestMapParams.MoneyNow.ToString();

            // A goals_text of "0" leaves the tips text untouched.
            if (MapUtil.CheckKey("goals_text") && !variableDic["goals_text"].ToString().Equals("0"))
                TipsText.text = variableDic["goals_text"].ToString();

            Transform detail = MapDetailAnim.transform.FindChild("Detail");
            MapDetailTitleText.text = string.Empty;
            // Copies whatever PlanetName and PlanetDetail hold at this point, which is why their
            // assignments come first.
            MapDetailPlanetNameText.text = PlanetName.text;
            MapDetailPlanetDetailText.text = PlanetDetail.text;
            if (MapUtil.CheckKey("target_text"))
                MapDetailTargetText.text = variableDic["target_text"].ToString();
            if (MapUtil.CheckKey("map_text_here"))
                MapDetailPlayerPositionText.text = variableDic["map_text_here"].ToString();
            if (MapUtil.CheckKey("map_text_start"))
                MapDetailStartPositionText.text = variableDic["map_text_start"].ToString();
            if (MapUtil.CheckKey("map_text_boss"))
                MapDetailEnemyPositionText.text = variableDic["map_text_boss"].ToString();
            if (MapUtil.CheckKey("map_text_ally"))
                MapDetailAllyPositionText.text = variableDic["map_text_ally"].ToString();
            if (MapUtil.CheckKey("map_text_item"))
                MapDetailItemPositionText.text = variableDic["map_text_item"].ToString();
            
            // Starts as Normal; if both footer keys are present the Rogue_Bounty block runs second
            // and wins.
            FooterTypeData = FooterType.Normal;
            if (MapUtil.CheckKey("footer_event_battle"))
            {
                FooterTypeData = FooterType.Battle;
                // The battle footer replaces the normal one; both event modes reuse
                // FooterEventBattle.
                FooterNormal.SetActive(false);
                FooterEventBattle.SetActive(true);
                if (MapUtil.CheckKey("bp_capsule_title"))
                    eventBattle.BpCapsulesTitle.text = variableDic["bp_capsule_title"].ToString();
                if (MapUtil.CheckKey("bp_capsule_num"))
                    eventBattle.BpCapsulesText.text = variableDic["bp_capsule_num"].ToString();
                if (MapUtil.CheckKey("bp_gauge_label"))
                    eventBattle.GaugeLabel.text = variableDic["bp_gauge_label"].ToString();
                
                // Casting to float avoids integer division: BpNow 30 and BpMax 60 give the text
                // "30 / 60" and a fill of 0.5, where int division would give 0.
                eventBattle.BpText.text = mapManager.QuestMapParams.BpNow + " / " + mapManager.QuestMapParams.BpMax;
                eventBattle.GaugeBp.fillAmount = (float)mapManager.QuestMapParams.BpNow / (float)mapManager.QuestMapParams.BpMax;

                // Bring Bronze, Silver and Gold box count
                BronzeContainer = eventBattle.BronzeContainerText;
                // Together with the Bronze line above, this repoints the container fields to the
                // footer's texts before the stock block below writes to them.
                SilverContainer = eventBattle.SilverContainerText;
                GoldContainer = eventBattle.GoldContainerText;
            }
            // Same layout as the battle footer, but the capsule, label and gauge fields show
            // footer_* keys and bounty points.
            if (MapUtil.CheckKey("footer_event_rogue_bounty"))
            {
                FooterTypeData = FooterType.Rogue_Bounty;
                FooterNormal.SetActive(false);
                FooterEventBattle.SetActive(true);
                if (MapUtil.CheckKey("footer_title"))
					eventBattle.BpCapsulesTitle.text = variableDic["footer_title"].ToString();
                if (MapUtil.CheckKey("footer_text"))
					eventBattle.BpCapsulesText.text = variableDic["footer_text"].ToString();
                if (MapUtil.CheckKey("footer_gauge_label"))
					eventBattle.GaugeLabel.text = variableDic["footer_gauge_label"].ToString();

				eventBattle.BpText.text = mapManager.QuestMapParams.BountyPoint + " / " + mapManager.QuestMapParams.BountyPointMax;
				// BountyPoint 45 with BountyPointMax 90 gives "45 / 90" and a fill of 0.5.
				eventBattle.GaugeBp.fillAmount = (float)mapManager.QuestMapParams.BountyPoint / (float)mapManager.QuestMapParams.BountyPointMax;

                // Bring Bronze, Silver and Gold box count
                BronzeContainer = eventBattle.BronzeContainerText;
                SilverContainer = eventBattle.SilverContainerText;
                GoldContainer = eventBattle.GoldContainerText;
            }
            
            // "inactive" marks a container type as unused: its counter's parent is hidden and the
            // type gets no ItemDic entry.
            if (MapUtil.CheckKey("stock_num_a") && !variableDic["stock_num_a"].ToString().Equals("inactive"))
            {
                // Convert.ToInt32 throws on any other non-numeric value; ItemDic was just created
                // and each type is added once, so Add cannot meet a duplicate here.
                ItemDic.Add(QuestMapItem.ItemType.Bronze_Container, Convert.ToInt32(variableDic["stock_num_a"].ToString()));
                // Shown with a multiplication sign, so a stock of 3 reads "×3".
                BronzeContainer.text = "×" + variableDic["stock_num_a"].ToString();
            }
            else
            {
                BronzeContainer.transform.parent.gameObject.SetActive(false);
            }

            if (MapUtil.CheckKey("stock_num_b") && !variableDic["stock_num_b"].ToString().Equals("inactive"))
            {
                ItemDic.Add(QuestMapItem.ItemType.Silver_Container, Convert.ToInt32(variableDic["stock_num_b"].ToString()));
                SilverContainer.text = "×" + variableDic["stock_num_b"].ToString();
            }
            else
            {
                SilverContainer.transform.parent.gameObject.SetActive(false);
            }

            if (MapUtil.CheckKey("stock_num_c") && !variableDic["stock_num_c"].ToString().Equals("inactive"))
            {
                ItemDic.Add(QuestMapItem.ItemType.Gold_Container, Convert.ToInt32(variableDic["stock_num_c"].ToString()));
                GoldContainer.text = "×" + variableDic["stock_num_c"].ToString();
            }
            else
            {
                GoldContainer.transform.parent.gameObject.SetActive(false);
            }

            // Both skip toggles start from the saved IsBattleSkip value.
            EnemyBattleSkipToggle.isOn = mapManager.QuestMapParams.IsBattleSkip;
            BossBattleSkipToggle.isOn = mapManager.QuestMapParams.IsBattleSkip;

            // AssistAllyIndex is 1-based and 0 means no assisting ally.
            if (mapManager.QuestMapParams.AssistAllyIndex > 0)
            {
                // Image keys are 0-based, so AssistAllyIndex 2 loads "ally_img_ms[1]".
                string keyTemp = "ally_img_ms[" + (mapManager.QuestMapParams.AssistAllyIndex - 1) + "]";

                // The load runs as a coroutine; the callback only touches the card if a "Card"
                // child exists under AssistAllyInfo.
                StartCoroutine(mapManager.MapNetworkManager.LoadImage(keyTemp, delegate(Texture2D tex)
                {
                    Transform assistObj = AssistAllyInfo.FindChild("Card");
                    if (assistObj != null)
                    {
                        Image assist = assistObj.GetComponent<Image>();
                        if (tex != null)
                        {
                            assist.transform.parent.gameObject.SetActive(true);
                            // Sprites here and elsewhere in this class cover the whole texture
                            // with a bottom-left pivot (Vector2.zero).
                            assist.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
                        }
                        else
                        {
                            Debug.LogWarning("target texture is null");
                            // When the direct load yields nothing, ApplyCardImage polls the
                            // network manager's texture cache for the same key.
                            if (mapManager.MapParams.ImageDic.Contains(keyTemp))
                            {
                                StartCoroutine(ApplyCardImage(keyTemp, assist));
                            }
                        }
                    }
                }));
                // Plays right away without waiting for the image to arrive.
                AssistAllyInfo.FindChild("Card/Icon").GetComponent<Animator>().Play("Ally");
                AllyInfoAnim.Play("Hide");
            }

            // MapDetailButton only closes the map detail; OpenMapDetail disables it while the
            // opening animation runs.
            MapDetailButton.onClick.AddListener(() =>
            {
                CloseMapDetail();
            });

      

            if (MapUtil.CheckKey("time_left_text"))
                TimeLimitTitle.text = variableDic["time_left_text"].ToString();

            // Default route for timer text: the normal timer label.
            timeUpdateCallback = delegate(string str)
            {
                TimeLimitText.text = str;
            };

            // Default time-up action: a network callback, sent at most once because TimeUpdate
            // latches isTimeUp.
            timeUpCallback = () =>
            {
				mapManager.QuestMapNetworkManager.CallbackTimeUp();
                };

            // The timer panel starts hidden unless there is time on the clock; TimeLeft is checked
            // here before any chance-time override.
            if (mapManager.QuestMapParams.TimeLeft > 0)
            {
                TimeLimitText.transform.parent.gameObject.SetActive(true);
            }

            // Chance time replaces TimeLeft, so the countdown that Update runs uses ChanceTimeLeft
            // from then on.
            if (mapManager.QuestMapParams.ChanceTimeLeft > 0)
            {
                mapManager.QuestMapParams.TimeLeft = mapManager.QuestMapParams.ChanceTimeLeft;
                switch (mapManager.QuestMapParams.ChanceTimeTypeData)
                {
                    case QuestMapParams.ChanceTimeType.None:
                        break;
                    // RotB shows the timer panel and the boss-boost banner and makes time-up a
                    // no-op.
                    case QuestMapParams.ChanceTimeType.RotB:
                        TimeLimitText.transform.parent.gameObject.SetActive(true);
                        if (MapUtil.CheckKey("bba_text"))
                        {
                            BossBoostActiveAnim.GetComponent<Text>().text = variableDic["bba_text"].ToString();
                        }
                        BossBoostActiveAnim.transform.parent.gameObject.SetActive(true);
                        BossBoostActiveAnim.Play("Show");

                        // An empty action, so expiry in this mode only stops the countdown and
                        // sends nothing.
                        timeUpCallback = () =>
                        {
                        };

                        break;
                    // Battle shows the streak banner and sends the countdown text to the event
                    // footer instead of the normal timer.
                    case QuestMapParams.ChanceTimeType.Battle:
                        if (MapUtil.CheckKey("streak_text"))
                        {
                            eventBattle.StreakText.text = variableDic["streak_text"].ToString();
                        }
                        eventBattle.StreakText.transform.parent.gameObject.SetActive(true);
                        eventBattle.StreakText.GetComponent<Animator>().Play("Show");

                        timeUpdateCallback = delegate (string str)
                        {
                            eventBattle.TimeLimitText.text = str;
                        };

                        // As in RotB, time-up sends no callback in this mode.
                        timeUpCallback = () =>
                        {
                        };

                        break;
                    // Unknown chance types only log; the default callbacks and the overridden
                    // TimeLeft stay in force.
                    default:
                        Debug.LogWarning("ChanceTimeType is invalid.");
                        break;
                }
            }

            // With footer info text, the timer panel and the boss-boost panel are moved to fixed
            // anchored y values of 87 and 23; their x values are kept.
            if (MapUtil.CheckKey("footer_info_text"))
            {
                FooterInfoText.text = variableDic["footer_info_text"].ToString();
                float fixedposY = 87.0f;
                float addposY = 23.0f;
                var posEffect = TimeLimitText.transform.parent.GetComponent<RectTransform>();
                var posTipsText = BossBoostActiveAnim.transform.parent.GetComponent<RectTransform>();
                posEffect.anchoredPosition = new Vector2(posEffect.anchoredPosition.x, fixedposY);
                posTipsText.anchoredPosition = new Vector2(posTipsText.anchoredPosition.x, addposY);
            }
            else
            {
                // Without the key, the footer info text's whole parent is hidden and the panels
                // keep their prefab positions.
                FooterInfoText.transform.parent.gameObject.SetActive(false);
            }

            // Target cards are filled here only when target_max is set; otherwise OpenMapDetail
            // fills them from the boss list.
            if (MapUtil.CheckKey("target_max") && !variableDic["target_max"].Equals(string.Empty))
            {
                Transform targetContainer = MapDetailAnim.transform.FindChild("TargetContainer/Container");
                int targetMax = 1;
                int targetDestroy = 0;
                // Convert.ToInt32 throws if target_max is not numeric.
                targetMax = Convert.ToInt32(variableDic["target_max"].ToString());
                if (MapUtil.CheckKey("target_destroy") && !variableDic["target_destroy"].Equals(string.Empty))
                {
                    // Without target_destroy the count stays 0 and no target gets the caught
                    // marker.
                    targetDestroy = Convert.ToInt32(variableDic["target_destroy"].ToString());
                }
                IDictionary tempImgDictionary = mapManager.MapParams.ImageDic;

                // Looks at target_max slots but skips any whose wanted_card_ms image entry is
                // missing, null or empty.
                for (int i = 0; i < targetMax; i++)
                {
                    if (tempImgDictionary.Contains("wanted_card_ms[" + i + "]"))
                    {
                        if (tempImgDictionary["wanted_card_ms[" + i + "]"] != null && !tempImgDictionary["wanted_card_ms[" + i + "]"].Equals(string.Empty))
                        {
                            // index and key are declared inside the loop so each load callback
                            // captures its own values; a closure over the shared loop variable i
                            // would see its final value instead.
                            int index = 0;
                            index = i + 1;
                            string key = "wanted_card_ms[" + (index - 1) + "]";
                            StartCoroutine(mapManager.MapNetworkManager.LoadImage(key, delegate(Texture2D tex)
                            {
                                // Target objects are named from 1, so slot i maps to "Target" + (i
                                // + 1).
                                Transform obj = targetContainer.FindChild("Target" + index + "/Card");
                                if (obj != null)
                                {
                                    Image target = obj.GetComponent<Image>();
                                    if (tex != null)
                                    {
                                        target.transform.parent.gameObject.SetActive(true);
                                        target.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.zero);
                                    }
                                    else
                                    {
                                        Debug.LogWarning("target texture is null");

                                        if (mapManager.MapParams.ImageDic.Contains(key))
                                        {
                                            StartCoroutine(ApplyCardImage(key, target));
                                        }
                                    }

                                    // The first targetDestroy slots get the WantedCatch image:
                                    // with targetDestroy 2, Target1 and Target2 are marked and
                                    // Target3 is not.
                                    if (targetDestroy > (index - 1))
                                    {
                                        Texture2D target2 = Resources.Load("2DImage/QuestMap/" + "WantedCatch") as Texture2D;
                                        Transform objWantedCatch = targetContainer.FindChild("Target" + index +"/Wanted");
                                        objWantedCatch.GetComponent<Image>().sprite = Sprite.Create(target2, new Rect(0f, 0f, target2.width, target2.height), Vector2.zero);
                                        // The marker gets a fixed 46 by 100 size whatever the
                                        // loaded texture's size is.
                                        objWantedCatch.GetComponent<RectTransform>().sizeDelta = new Vector2(46, 100);
                                    }
                                }
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base refresh, then updates the footer chosen by Parse from the latest response
        /// dictionary and the current params.
        /// </summary>
        public override void DisplayUpdate(Dictionary<string, string> wwwDic)
        {
            base.DisplayUpdate(wwwDic);

            switch (FooterTypeData)
            {
                case FooterType.Normal:
                    break;
                case FooterType.Battle:
                    // Only the capsule count comes from the response; the BP text and gauge are
                    // rebuilt from QuestMapParams.
                    if (wwwDic.ContainsKey("bp_capsule_num"))
                        eventBattle.BpCapsulesText.text = wwwDic["bp_capsule_num"];
                    eventBattle.BpText.text = mapManager.QuestMapParams.BpNow + " / " + mapManager.QuestMapParams.BpMax;
                    eventBattle.GaugeBp.fillAmount = (float)mapManager.QuestMapParams.BpNow / (float)mapManager.QuestMapParams.BpMax;
                    break;
                case FooterType.Rogue_Bounty:
                    // Each footer text is replaced only when the response carries its key, so
                    // absent keys keep the previous text.
                    if (wwwDic.ContainsKey("footer_title"))
                        eventBattle.BpCapsulesTitle.text = wwwDic["footer_title"];
                    if (wwwDic.ContainsKey("footer_text"))
						eventBattle.BpCapsulesText.text = wwwDic["footer_text"];
                    if (wwwDic.ContainsKey("footer_gauge_label"))
						eventBattle.GaugeLabel.text = wwwDic["footer_gauge_label"];

					eventBattle.BpText.text = mapManager.QuestMapParams.BountyPoint + " / " + mapManager.QuestMapParams.BountyPointMax;
					eventBattle.GaugeBp.fillAmount = (float)mapManager.QuestMapParams.BountyPoint / (float)mapManager.QuestMapParams.BountyPointMax;
                    break;
                default:
                    // Reached only if FooterTypeData holds a value outside the enum.
                    Debug.LogWarning("DisplayUpdate FooterType is invalid. FooterType : " + FooterTypeData);
                    break;
            }
        }

        /// <summary>
        /// Polls the network manager's texture cache for the image registered under key and puts it
        /// on imageTemp once it is loaded. It gives up without output if the key is not registered
        /// or the cache entry leaves the Access and Success states while its texture is still null.
        /// </summary>
        private IEnumerator ApplyCardImage(string key, Image imageTemp)
        {
            // Waits one frame before the first look at the cache.
            yield return 0;
            Texture2D imageTexture = null;
            // Both lookups must succeed: ImageDic maps the key to a cache name, and TextureDic
            // must already hold that name.
            if (mapManager.MapParams.ImageDic.Contains(key) && mapManager.MapNetworkManager.TextureDic.ContainsKey(mapManager.MapParams.ImageDic[key].ToString()))
            {
                // Keeps polling once per frame while the entry is still being fetched (Access) or
                // has succeeded but its Texture is not yet set.
                while (imageTexture == null && (mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<QuestMapManager>.TextureContainer.Status.Access
                    || mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].StatusParam == MapNetworkManager<QuestMapManager>.TextureContainer.Status.Success))
                {
                    imageTexture = mapManager.MapNetworkManager.TextureDic[mapManager.MapParams.ImageDic[key].ToString()].Texture;
                    yield return 0;
                }
            }

            // Nothing to show, for example after a failed fetch.
            if (imageTexture == null)
            {
                yield break;
            }
            Debug.LogWarning("APPLY " + key);

            // Activates the card's parent as well, since the holder may start hidden.
            imageTemp.transform.parent.gameObject.SetActive(true);
            imageTemp.sprite = Sprite.Create(imageTexture, new Rect(0f, 0f, imageTexture.width, imageTexture.height), Vector2.zero);

        }

        /// <summary>
        /// Drives the countdown every frame once Initialize has finished.
        /// </summary>
        private void Update()
        {
            if (!isInitialized)
            {
                return;
            }
            TimeUpdate(mapManager.QuestMapParams.TimeLeft, timeUpdateCallback, timeUpCallback);
        }

        /// <summary>
        /// Shows the countdown and fires time-up. It derives the remaining seconds from startTime,
        /// rewrites the text only when the seconds value changes, and fires timeUpCallback once
        /// when the remainder reaches zero or below. The parameters shadow the fields of the same
        /// names.
        /// </summary>
        private void TimeUpdate(int time, UnityAction<string> timeUpdateCallback, UnityAction timeUpCallback)
        {
            // A TimeLeft of -100 switches the countdown off entirely.
            if (time == -100)
            {
                return;
            }
            if (isTimeUp)
            {
                return;
            }
            TimeSpan timeSpan = DateTime.Now - startTime;

            // time is re-read each frame, so with TimeLeft 125 and 10 s elapsed this gives 115.
            int remainingTime = time - (int)timeSpan.TotalSeconds;

            // Integer division and remainder: 115 gives minute 1 and second 55.
            int minute = remainingTime / 60;
            int second = remainingTime % 60;

            // The seconds value changes about once a second, so the text is written once per
            // second rather than every frame.
            if (second != oldSeconds)
            {
                oldSeconds = second;
                TimeSpan timespan = new TimeSpan(0, minute, second);
                // TimeSpan(0, 1, 55) prints "00:01:55", and Substring(3) drops the hours to leave
                // "01:55".
                timeUpdateCallback.Invoke(timespan.ToString().Substring(3));
                // Also catches a clock that is already negative: -5 gives minute 0 and second -5,
                // so a map opened after the deadline times up on the first tick.
                if (second <= 0 && minute <= 0)
                {
                    Debug.Log("Time Up");
                    isTimeUp = true;
                    timeUpCallback.Invoke();
                }
            }
        }

        /// <summary>
        /// Settles EP, EXP and money for a move, then checks for level-up or EP exhaustion. With
        /// isInitialize it applies the costs and rewards and animates the changes; otherwise it
        /// only writes the current values. isEvent suppresses the LevelUp and ExaustEp calls but
        /// still resets the values on a level-up.
        /// </summary>
        public void MoveUpdate(bool isInitialize = false, bool isEvent = false)
        {
            if (isInitialize)
            {
                // EP is spent and EXP earned by the per-move amounts from the params.
                mapManager.QuestMapParams.EpNow -= mapManager.QuestMapParams.EpPlayNum;
                mapManager.QuestMapParams.ExpNow += mapManager.QuestMapParams.ExpPlayNum;
                // Random.Range with int bounds excludes the maximum, so min 100 and max 200 with
                // AddMoneyCamp 2 gives 200 to 398 in steps of 2. Each gain is also recorded in
                // MoneyHistory.
                long moneyTemp = Random.Range(mapManager.QuestMapParams.AddMoneyMin, mapManager.QuestMapParams.AddMoneyMax) * mapManager.QuestMapParams.AddMoneyCamp;
                mapManager.QuestMapParams.MoneyHistory.Add(moneyTemp);
                mapManager.QuestMapParams.MoneyNow += moneyTemp;

                // Each tween runs 0.2 s from the value before the move to the value after it and
                // calls the named update method on this object with each step; EP starts from
                // EpNow + EpPlayNum because EpNow was already reduced.
                iTween.ValueTo(gameObject, iTween.Hash("from", (float)(mapManager.QuestMapParams.EpNow + mapManager.QuestMapParams.EpPlayNum), "to", (float)mapManager.QuestMapParams.EpNow, "time", 0.2f, "onUpdate", "UpdateEpNum", "onupdatetarget", gameObject));
                iTween.ValueTo(gameObject, iTween.Hash("from", (float)(mapManager.QuestMapParams.ExpNow - mapManager.QuestMapParams.ExpPlayNum), "to", (float)mapManager.QuestMapParams.ExpNow, "time", 0.2f, "onUpdate", "UpdateExpNum", "onupdatetarget", gameObject));
                iTween.ValueTo(gameObject, iTween.Hash("from", (float)(mapManager.QuestMapParams.MoneyNow - moneyTemp), "to", (float)mapManager.QuestMapParams.MoneyNow, "time", 0.2f, "onUpdate", "UpdateCreditNum", "onupdatetarget", gameObject));
                // The credit pop-up text is set even when the gain is 0, but its animation only
                // plays for a nonzero gain.
                CreditsEffect.GetComponent<Text>().text = "+" + moneyTemp;


                // Rebind resets each animator so "ShowValue" restarts even if it was mid-play.
                if (mapManager.QuestMapParams.EpPlayNum != 0)
                {
                    EpEffect.Rebind();
                    EpEffect.Play("ShowValue");
                }
                if (mapManager.QuestMapParams.ExpPlayNum != 0)
                {
                    ExpEffect.Rebind();
                    ExpEffect.Play("ShowValue");
                }
                if (moneyTemp != 0)
                {
                    CreditsEffect.Rebind();
                    CreditsEffect.Play("ShowCredits");
                }
            }
            else
            {
                // Display only: EpNow 40 and EpMax 80 give "40 / 80" and a gauge of 0.5.
                EpValue.text = mapManager.QuestMapParams.EpNow + " / " + mapManager.QuestMapParams.EpMax;
                ExpValue.text = mapManager.QuestMapParams.ExpNow + " / " + mapManager.QuestMapParams.ExpMax;
                EpGauge.fillAmount = (float)mapManager.QuestMapParams.EpNow / (float)mapManager.QuestMapParams.EpMax;
                ExpGauge.fillAmount = (float)mapManager.QuestMapParams.ExpNow / (float)mapManager.QuestMapParams.ExpMax;
                CreditDetail.text = mapManager.QuestMapParams.MoneyNow.ToString();

                // Pre-fills the pop-up texts with the per-move amounts that the next applied move
                // will animate.
                EpEffect.GetComponent<Text>().text = "-" + mapManager.QuestMapParams.EpPlayNum;
                ExpEffect.GetComponent<Text>().text = "+" + mapManager.QuestMapParams.ExpPlayNum;
            }

            // Cleared on every call, so it only reports the level-up found by this call.
            IsLevelUp = false;

            // Uses the values after this call's changes, so the move's EXP gain can trigger it.
            if (mapManager.QuestMapParams.ExpNow >= mapManager.QuestMapParams.ExpMax)
            {
                Debug.Log("EXP NOW " + mapManager.QuestMapParams.ExpNow);
                Debug.Log("EXP MAX " + mapManager.QuestMapParams.ExpMax);
                IsLevelUp = true;
                if (!isEvent)
                {
                    LevelUp();
                }
                // Carries the surplus over: ExpNow 105 with ExpMax 100 leaves 5. EP is refilled to
                // EpMax whether or not LevelUp was called.
                mapManager.QuestMapParams.ExpNow = mapManager.QuestMapParams.ExpNow - mapManager.QuestMapParams.ExpMax;
                mapManager.QuestMapParams.EpNow = mapManager.QuestMapParams.EpMax;
            }
            else if (!isEvent && mapManager.QuestMapParams.EpNow < mapManager.QuestMapParams.EpPlayNum)
            {
                // Reached only without a level-up, when the remaining EP cannot pay for another
                // move.
                ExaustEp();
            }
        }

        /// <summary>
        /// Counts the picked-up container, waits 1.1 s, rewrites all counters from ItemDic and
        /// plays the pick-up effect for that container's type.
        /// </summary>
        public IEnumerator GetItem(QuestMapItem item)
        {
            // A type missing from ItemDic, including one hidden as "inactive", starts at 1.
            if (ItemDic.ContainsKey(item.ItemTypeParams))
            {
                ItemDic[item.ItemTypeParams]++;
            }
            else
            {
                ItemDic.Add(item.ItemTypeParams, 1);
            }

            // The counters and the effect change only after this delay, which the caller sees when
            // it yields on this coroutine.
            yield return new WaitForSeconds(1.1f);

            // Rewrites every known counter, not just the one collected; other item types are
            // ignored.
            foreach (KeyValuePair<QuestMapItem.ItemType, int> pair in ItemDic)
            {
                switch (pair.Key)
                {
                    case QuestMapItem.ItemType.Bronze_Container:
                        BronzeContainer.text = "×" + pair.Value.ToString();
                        break;
                    case QuestMapItem.ItemType.Silver_Container:
                        SilverContainer.text = "×" + pair.Value.ToString();
                        break;
                    case QuestMapItem.ItemType.Gold_Container:
                        GoldContainer.text = "×" + pair.Value.ToString();
                        break;
                }
            }

            // Get Animation when get item
            Animator animatorTemp;
            // The effect animator is looked up under the counter's parent each time; Rebind lets
            // "Show" restart on quick repeat pickups.
            switch (item.ItemTypeParams)
            {
                case QuestMapItem.ItemType.Bronze_Container:
                    animatorTemp = BronzeContainer.transform.parent.FindChild("ItemBoxAdditive").GetComponent<Animator>();
                    animatorTemp.Rebind();
                    animatorTemp.Play("Show");
                    break;

                case QuestMapItem.ItemType.Silver_Container:
                    animatorTemp = SilverContainer.transform.parent.FindChild("ItemBoxAdditive").GetComponent<Animator>();
                    animatorTemp.Rebind();
                    animatorTemp.Play("Show");
                    break;

                case QuestMapItem.ItemType.Gold_Container:
                    animatorTemp = GoldContainer.transform.parent.FindChild("ItemBoxAdditive").GetComponent<Animator>();
                    animatorTemp.Rebind();
                    animatorTemp.Play("Show");
                    break;
            }
        }

        /// <summary>
        /// Starts an encounter with a map card: plays the alarm sounds and the music chosen by card
        /// type, shows the encounter screen, then fills the enemy or boss panel.
        /// </summary>
        public void EncountRival(MapCard<QuestMapManager> card)
        {
            MapSoundManager.Play("se_battle_win");
            MapSoundManager.Play("se_start_error");
            MapSoundManager.Play("se_forcebattle_logo_01");
            // Repeats the alarm through MapSoundManager's loop coroutine with 2.0 as its argument.
            StartCoroutine(MapSoundManager.PlayLoop("se_start_error", 2.0f));
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            // Enemies and unknown types fall back to "change_music_file"; the track plays only if
            // its key passes CheckKey and is not empty.
            string musicKey = "change_music_file";
            switch (card.UiTypeData)
            {
                case MapCard<QuestMapManager>.UiType.Boss:
                    musicKey = "boss_music_file";
                    break;
                case MapCard<QuestMapManager>.UiType.Enemy:
                    musicKey = "change_music_file";
                    break;
                case MapCard<QuestMapManager>.UiType.Intruder:
                    musicKey = "intruder_music_file";
                    break;
                default:
                    Debug.LogWarning("QuestMapUiManager UiTypeData is invalid.");
                    break;
            }
            if (MapUtil.CheckKey(musicKey) && !variableDic[musicKey].ToString().Equals(string.Empty))
                MapSoundManager.Play(variableDic[musicKey].ToString());
            ScreenBackAnim.Play("ShowBack");
            // Rebind before Play restarts the show animation from the first frame.
            ScreenEnemyAnim.Rebind();
            ScreenEnemyAnim.Play("Show");
            switch (card.UiTypeData)
            {
                case MapCard<QuestMapManager>.UiType.Enemy:
                    SetEnemyUi(card);
                    break;
                case MapCard<QuestMapManager>.UiType.Boss:
                    SetBossUi(card);
                    break;
                // Intruders reuse the boss panel.
                case MapCard<QuestMapManager>.UiType.Intruder:
                    SetBossUi(card);
                    break;
                default:
                    Debug.LogWarning("UiTypeData is invalid.");
                    break;
            }
        }

        /// <summary>
        /// Fills the enemy panel from the card and the variable texts, then picks the button
        /// layout: avoid (three buttons with avoid), max attack (three buttons) or a single battle
        /// button. Shows the panel last.
        /// </summary>
        private void SetEnemyUi(MapCard<QuestMapManager> card)
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;

            // The map-wide enemy flag is the default; a card that defines IsMaxAttack overrides
            // it.
            enemyInfo.isMaxAttack = mapManager.MapParams.MaxAttackEnemyFlag;
            if (card.IsMaxAttack.Defined)
            {
                enemyInfo.isMaxAttack = card.IsMaxAttack.Enabled;
            }

            if (MapUtil.CheckKey("ui_enemy_encount_title"))
            {
                string textTemp;
                // The same title goes to the title and its effect copy.
                enemyInfo.TitleText.text = textTemp = variableDic["ui_enemy_encount_title"].ToString();
                enemyInfo.TitleEffectText.text = textTemp;
            }
            enemyInfo.Name.text = card.Name;
            if (MapUtil.CheckKey("ene_lvl_text"))
                enemyInfo.Lvl.text = variableDic["ene_lvl_text"].ToString();
            enemyInfo.LvlValue.text = card.Lvl;
            if (MapUtil.CheckKey("ene_cost_text"))
                enemyInfo.Capacity.text = variableDic["ene_cost_text"].ToString();
            enemyInfo.CapacityValue.text = card.Capacity;
            enemyInfo.Comment.text = card.Comment;
            if (MapUtil.CheckKey("battle_skip_text"))
                enemyInfo.SkipText.text = variableDic["battle_skip_text"].ToString();
            // The panel's skip toggle mirrors the saved skip state, and its container is shown
            // only when the map allows skipping.
            enemyInfo.ToggleSkip.isOn = mapManager.QuestMapParams.IsBattleSkip;
            enemyInfo.SkipUiObject.SetActive(mapManager.MapParams.IsValidSkipUi);
            // Without a card texture the previous sprite stays.
            if (card.imageTexture != null)
            {
                Sprite spr = Sprite.Create(card.imageTexture, new Rect(0f, 0f, card.imageTexture.width, card.imageTexture.height), Vector2.zero);
                enemyInfo.Card.sprite = spr;
            }

            // The insignia shows only when the card has a Class, the panel has an Insignia image
            // and the texture for InsigniaKey is available; otherwise it is hidden if it exists.
            if (!card.Class.Equals(string.Empty) && enemyInfo.Insignia!=null && mapManager.QuestMapNetworkManager.GetTexture(card.InsigniaKey) != null)
                {
                    Texture2D insigniaTexture = mapManager.QuestMapNetworkManager.GetTexture(card.InsigniaKey);
                    Sprite insipniaSprite = Sprite.Create(insigniaTexture, new Rect(0f, 0f, insigniaTexture.width, insigniaTexture.height), Vector2.zero);
                    enemyInfo.Insignia.sprite = insipniaSprite;
                    enemyInfo.Insignia.gameObject.SetActive(true);
                }
            else if (enemyInfo.Insignia != null)
                {
                enemyInfo.Insignia.gameObject.SetActive(false);
            }

            // Both capsule keys must pass, otherwise the whole capsule block is hidden.
            if (MapUtil.CheckKey("bp_capsule_label") && MapUtil.CheckKey("bp_capsule_num"))
            {
                enemyInfo.BpCapsuleLabel.text = variableDic["bp_capsule_label"].ToString();
                enemyInfo.BpCapsuleNum.text = variableDic["bp_capsule_num"].ToString();
            }
            else
            {
                enemyInfo.BpCapsuleObj.SetActive(false);
            }

            // Avoidable cards get the avoid layout whatever the max-attack setting is.
            if (card.IsAvoid)
            {
                TypeAvoid(enemyInfo, EnemyInfoAnim, card);
            }
            else
            {
                // Moves the jump button's holder into ButtonContainer and sets zero padding, a 50
                // minimum width and a 0 minimum height.
                enemyInfo.ButtonJump.transform.parent.SetParent(enemyInfo.ButtonContainer.transform);
                enemyInfo.ButtonJump.transform.parent.GetComponent<VerticalLayoutGroup>().padding = new RectOffset(0, 0, 0, 0);
                enemyInfo.ButtonJump.transform.parent.GetComponent<LayoutElement>().minWidth = 50;
                enemyInfo.ButtonJump.transform.parent.GetComponent<LayoutElement>().minHeight = 0;
                // In max-attack mode the jump button carries the battle command and its subtext is
                // cleared, while Normal and Max take the skip-mode roles.
                if (enemyInfo.isMaxAttack)
                {
                    enemyInfo.ButtonJumpLabel.text = card.CommandBattle;
                    enemyInfo.ButtonJumpText.text = string.Empty;
                    TypeMaxAttack(enemyInfo);
                }
                else
                {
                    // Without max attack only the single battle button is used.
                    enemyInfo.ButtonBattleLabel.text = card.CommandBattle;
                    TypeNormalAttack(enemyInfo);
                }
            }
            EnemyInfoAnim.gameObject.SetActive(true);
            EnemyInfoAnim.Play("EnemyShow");
        }

        /// <summary>
        /// Same flow as SetEnemyUi but with the boss panel and the map-wide boss flag; it has no
        /// level or capacity texts and adds a header image chosen by the card's side.
        /// </summary>
        private void SetBossUi(MapCard<QuestMapManager> card)
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;

            // Bosses default from MaxAttackBossFlag instead of the enemy flag.
            bossInfo.isMaxAttack = mapManager.MapParams.MaxAttackBossFlag;
            if (card.IsMaxAttack.Defined)
            {
                bossInfo.isMaxAttack = card.IsMaxAttack.Enabled;
            }

            if (MapUtil.CheckKey("ui_boss_encount_title"))
            {
                string textTemp;
                bossInfo.TitleText.text = textTemp = variableDic["ui_boss_encount_title"].ToString();
                bossInfo.TitleEffectText.text = textTemp;
            }
            bossInfo.Name.text = card.Name;
            bossInfo.Comment.text = card.Comment;
            bossInfo.ToggleSkip.isOn = mapManager.QuestMapParams.IsBattleSkip;
            if (MapUtil.CheckKey("battle_skip_text"))
                bossInfo.SkipText.text = variableDic["battle_skip_text"].ToString();
            bossInfo.SkipUiObject.SetActive(mapManager.MapParams.IsValidSkipUi);
            if (card.imageTexture != null)
            {
                Sprite spr = Sprite.Create(card.imageTexture, new Rect(0f, 0f, card.imageTexture.width, card.imageTexture.height), Vector2.zero);
                bossInfo.Card.sprite = spr;
            }
            
            if (!card.Class.Equals(string.Empty) && bossInfo.Insignia != null && mapManager.QuestMapNetworkManager.GetTexture(card.InsigniaKey) != null)
            {
                Texture2D insigniaTexture = mapManager.QuestMapNetworkManager.GetTexture(card.InsigniaKey);
                Sprite insipniaSprite = Sprite.Create(insigniaTexture, new Rect(0f, 0f, insigniaTexture.width, insigniaTexture.height), Vector2.zero);
                bossInfo.Insignia.sprite = insipniaSprite;
                bossInfo.Insignia.gameObject.SetActive(true);
            }
            else if (bossInfo.Insignia != null)
            {
                bossInfo.Insignia.gameObject.SetActive(false);
            }

            // The header resource is "HeaderBoss" plus SideParams; if no such resource exists the
            // current header sprite stays.
            Texture2D headerTexture = Resources.Load("2DImage/QuestMap/HeaderBoss" + card.SideParams) as Texture2D;
            if (headerTexture != null)
            {
                bossInfo.Header.sprite = Sprite.Create(headerTexture, new Rect(0f, 0f, headerTexture.width, headerTexture.height), Vector2.zero);
            }

            if (MapUtil.CheckKey("bp_capsule_label") && MapUtil.CheckKey("bp_capsule_num"))
            {
                bossInfo.BpCapsuleLabel.text = variableDic["bp_capsule_label"].ToString();
                bossInfo.BpCapsuleNum.text = variableDic["bp_capsule_num"].ToString();
            }
            else
            {
                bossInfo.BpCapsuleObj.SetActive(false);
            }

            if (card.IsAvoid)
            {
                TypeAvoid(bossInfo, BossInfoAnim, card);
            }
            else
            {
                bossInfo.ButtonJump.transform.parent.SetParent(bossInfo.ButtonContainer.transform);
                bossInfo.ButtonJump.transform.parent.GetComponent<VerticalLayoutGroup>().padding = new RectOffset(0, 0, 0, 0);
                bossInfo.ButtonJump.transform.parent.GetComponent<LayoutElement>().minWidth = 50;
                bossInfo.ButtonJump.transform.parent.GetComponent<LayoutElement>().minHeight = 0;
                if (bossInfo.isMaxAttack)
                {
                    bossInfo.ButtonJumpLabel.text = card.CommandBattle;
                    bossInfo.ButtonJumpText.text = string.Empty;
                    TypeMaxAttack(bossInfo);
                }
                else
                {
                    bossInfo.ButtonBattleLabel.text = card.CommandBattle;
                    TypeNormalAttack(bossInfo);
                }
            }
            BossInfoAnim.gameObject.SetActive(true);
            BossInfoAnim.Play("EnemyShow");
        }

        /// <summary>
        /// Fills the bounty boss panel for an intruder: title, comment, main image from
        /// "intruder_img" and one button that reports the encounter to the network manager.
        /// </summary>
        private void SetIntruderUi(MapCard<QuestMapManager> card)
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;

            // Like SetEnemyUi, this defaults from the enemy flag.
            bountyBossInfo.isMaxAttack = mapManager.MapParams.MaxAttackEnemyFlag;
            if (card.IsMaxAttack.Defined)
            {
                bountyBossInfo.isMaxAttack = card.IsMaxAttack.Enabled;
            }

            if (MapUtil.CheckKey("bounty_boss_header_text"))
            {
                string textTemp;
                bountyBossInfo.TitleText.text = textTemp = variableDic["bounty_boss_header_text"].ToString();
                bountyBossInfo.TitleEffectText.text = textTemp;
            }
            bountyBossInfo.Comment.text = card.Comment;

            // Missing textures leave the previous main image.
            Texture2D mainTexture = mapManager.QuestMapNetworkManager.GetTexture("intruder_img");
            if (mainTexture != null)
            {
                bountyBossInfo.MainImage.sprite = Sprite.Create(mainTexture, new Rect(0f, 0f, mainTexture.width, mainTexture.height), Vector2.zero);
            }
            bountyBossInfo.Button.interactable = true;

            if (MapUtil.CheckKey("bounty_boss_button_text"))
                bountyBossInfo.ButtonLabelText.text = variableDic["bounty_boss_button_text"].ToString();

            // Clearing first keeps exactly one handler when the panel is reused for another
            // intruder or a cut-in.
            bountyBossInfo.Button.onClick.RemoveAllListeners();
            bountyBossInfo.Button.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                // Disabled on the first press so the callback is sent once.
                bountyBossInfo.Button.interactable = false;
                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_encount_bounty_boss");
            });
            bountyBossInfo.Anim.gameObject.SetActive(true);
            bountyBossInfo.Anim.Play("EventCutIn");
        }

        /// <summary>
        /// Sets up the avoid layout: the jump button becomes "avoid", Normal becomes the battle
        /// command, and Max appears only in max-attack mode. Each click picks between acting now
        /// and showing a confirm dialog from the skip state and the dialog flags read at click
        /// time.
        /// </summary>
        private void TypeAvoid(BattleUi battleUi, Animator avoidAnim, MapCard<QuestMapManager> obj)
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            // The three-button container replaces the single battle button.
            battleUi.ButtonContainer.SetActive(true);
            battleUi.ButtonBattle.gameObject.SetActive(false);
            // Missing keys give empty labels rather than keeping prefab text.
            battleUi.ButtonJumpLabel.text = MapUtil.CheckKey("command_avoid") ? variableDic["command_avoid"].ToString() : string.Empty;
            battleUi.ButtonJumpText.text = MapUtil.CheckKey("avoid_text") ? variableDic["avoid_text"].ToString() : string.Empty;
            // Turns off the normal button's collider image.
            battleUi.ButtonNormalCollider.gameObject.SetActive(false);
            // The gauge is filled only if the panel has both gauge parts and both BP keys pass;
            // otherwise its parent is hidden.
            if (battleUi.BpGaugeText != null && battleUi.BpGaugeFill != null)
            {
                if (MapUtil.CheckKey("BP_now") && MapUtil.CheckKey("BP_max"))
                {
                    battleUi.BpGaugeText.text = mapManager.QuestMapParams.BpNow + "/" + mapManager.QuestMapParams.BpMax;
                    battleUi.BpGaugeFill.fillAmount = (float)mapManager.QuestMapParams.BpNow / (float)mapManager.QuestMapParams.BpMax;
                }
                else
                {
                    battleUi.BpGaugeFill.transform.parent.gameObject.SetActive(false);
                }
            }
                    
            if (battleUi.isMaxAttack)
            {
                battleUi.ButtonNormalLabel.text = MapUtil.CheckKey("command_battle_normal") ? variableDic["command_battle_normal"].ToString() : string.Empty;
                battleUi.ButtonNormalText.text = MapUtil.CheckKey("attack_normal_text") ? variableDic["attack_normal_text"].ToString() : string.Empty;
                battleUi.ButtonMaxLabel.text = MapUtil.CheckKey("command_battle_max") ? variableDic["command_battle_max"].ToString() : string.Empty;
                battleUi.ButtonMaxText.text = MapUtil.CheckKey("attack_max_text") ? variableDic["attack_max_text"].ToString() : string.Empty;
            }
            else
            {
                // Without max attack, Normal starts a plain battle and the Max holder and BP gauge
                // holder are hidden.
                battleUi.ButtonNormalLabel.text = MapUtil.CheckKey("command_battle") ? variableDic["command_battle"].ToString() : string.Empty;
                battleUi.ButtonNormalText.text = string.Empty;
                battleUi.ButtonMax.transform.parent.gameObject.SetActive(false);
                battleUi.BpGaugeFill.transform.parent.gameObject.SetActive(false);
            }
            // Listeners are cleared before adding so a reused panel keeps one handler per button.
            battleUi.ButtonJump.interactable = true;
            battleUi.ButtonNormal.interactable = true;
            battleUi.ButtonMax.interactable = true;
            battleUi.ButtonJump.onClick.RemoveAllListeners();
            battleUi.ButtonNormal.onClick.RemoveAllListeners();
            battleUi.ButtonMax.onClick.RemoveAllListeners();
            battleUi.ButtonJump.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                // All three buttons lock on the first avoid press, including when a confirm dialog
                // is shown instead.
                battleUi.ButtonJump.interactable = false;
                battleUi.ButtonNormal.interactable = false;
                battleUi.ButtonMax.interactable = false;
                Dictionary<string, string> paramTempDic = new Dictionary<string, string>();
                // The avoid point is sent as "x_y", so a card at (3, 5) sends "3_5" together with
                // the card's Index.
                paramTempDic.Add("avoid_point", obj.point.x + "_" + obj.point.y);
                paramTempDic.Add("avoid_index", obj.Index.ToString());
                // After the status call, "is_skip_avoid" (checked and true by GetKey) just closes
                // the encounter screens; otherwise the avoid map event is sent.
                UnityAction callback = delegate
                {
                    mapManager.QuestMapNetworkManager.CallbackStatus(false, false, delegate
                    {
						if (MapUtil.CheckKey("is_skip_avoid") && MapUtil.GetKey("is_skip_avoid"))
                        {
                            ScreenEnemyAnim.Rebind();
                            ScreenEnemyAnim.Play("Hide");
                            avoidAnim.Rebind();
                            avoidAnim.Play("Hide");
                        }
                        else
                        {
                            mapManager.QuestMapNetworkManager.CallbackMapEventAvoid();
                        }
                    }, paramTempDic);
                };
                // The skip state picks which dialog flag applies; with a dialog, confirming sends
                // a named communication callback instead of running the avoid callback above.
                if (!mapManager.QuestMapParams.IsBattleSkip)
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackAvoid)
                    {
                        callback.Invoke();
                    }
                    else
                    {
                        DispAttackDialog("disp_atk_dialog_avoid_title", "disp_atk_dialog_avoid_text", delegate
                        {
                            mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_avoid");
                        });
                    }
                }
                else
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackAvoidSkip)
                    {
                        callback.Invoke();
                    }
                    else
                    {
                        DispAttackDialog("disp_atk_dialog_avoid_skip_title", "disp_atk_dialog_avoid_skip_text", delegate
                        {
                            mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_avoid_skip");
                        });
                    }
                }
            });
            // Normal attack: without a dialog flag it plays the start sound and calls
            // AttackEnemy(false), which locks the buttons of both panels.
            battleUi.ButtonNormal.onClick.AddListener(delegate
            {
                if (!mapManager.QuestMapParams.IsBattleSkip)
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackNormal)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(false);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_normal_title", "disp_atk_dialog_normal_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_normal");
                            }
                        );
                    }
                }
                else
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackNormalSkip)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(false);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_normal_skip_title", "disp_atk_dialog_normal_skip_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_normal_skip");
                            }
                        );
                    }
                }
            });
            // Same structure as Normal but with the max flags and AttackEnemy(true).
            battleUi.ButtonMax.onClick.AddListener(delegate
            {
                if (!mapManager.QuestMapParams.IsBattleSkip)
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackMax)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(true);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_max_title", "disp_atk_dialog_max_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_max");
                            }
                        );
                    }
                }
                else
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackMaxSkip)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(true);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_max_skip_title", "disp_atk_dialog_max_skip_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_max_skip");
                            }
                        );
                    }
                }
            });
            battleUi.ToggleSkip.onValueChanged.RemoveAllListeners();
            // The listener ignores the new bool and rereads IsBattleSkip, so it relies on that
            // flag already holding the new state when it runs.
            battleUi.ToggleSkip.onValueChanged.AddListener(delegate(bool flag)
            {
                ToggleBattleUi(battleUi, true);
            });
            // Applies the layout once for the current skip state.
            ToggleBattleUi(battleUi, true);
        }

        /// <summary>
        /// Shows or hides the button holders for the current skip state. Avoid mode always shows
        /// Jump and Normal, relabels Normal and shows Max only when skipping with max attack.
        /// Attack mode shows only Jump when not skipping, and Normal plus Max when skipping.
        /// </summary>
        private void ToggleBattleUi(BattleUi battleUi, bool isAvoid = false)
        {
            if (isAvoid)
            {
                if (mapManager.QuestMapParams.IsBattleSkip)
                {
                    battleUi.ButtonJump.transform.parent.gameObject.SetActive(true);
                    battleUi.ButtonNormal.transform.parent.gameObject.SetActive(true);
                    if (MapUtil.CheckKey("command_battle_normal"))
                    {
                        // Labels are read from MapParams.VariableDic here, while the rest of the
                        // class reads QuestMapParams.VariableDic.
                        battleUi.ButtonNormalLabel.text = mapManager.MapParams.VariableDic["command_battle_normal"].ToString();
                    }
                    if (battleUi.isMaxAttack)
                    {
                        battleUi.ButtonMax.transform.parent.gameObject.SetActive(true);
                    }
                }
                else
                {
                    battleUi.ButtonJump.transform.parent.gameObject.SetActive(true);
                    battleUi.ButtonNormal.transform.parent.gameObject.SetActive(true);
                    if (MapUtil.CheckKey("command_battle"))
                    {
                        battleUi.ButtonNormalLabel.text = mapManager.MapParams.VariableDic["command_battle"].ToString();
                    }
                    // Without max attack the Max holder is left as TypeAvoid set it.
                    if (battleUi.isMaxAttack)
                    {
                        battleUi.ButtonMax.transform.parent.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (mapManager.QuestMapParams.IsBattleSkip)
                {
                    // In max-attack mode the jump button carries the battle command, so skipping
                    // swaps it for Normal and Max.
                    battleUi.ButtonJump.transform.parent.gameObject.SetActive(false);
                    battleUi.ButtonNormal.transform.parent.gameObject.SetActive(true);
                    battleUi.ButtonMax.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    battleUi.ButtonJump.transform.parent.gameObject.SetActive(true);
                    battleUi.ButtonNormal.transform.parent.gameObject.SetActive(false);
                    battleUi.ButtonMax.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Uses the single battle button: the three-button container is hidden, and the click
        /// decides between sending the map event at once and showing a confirm dialog, based on the
        /// skip state and the dialog flags at click time.
        /// </summary>
        private void TypeNormalAttack(BattleUi battleUi)
        {
            battleUi.ButtonBattle.gameObject.SetActive(true);
            battleUi.ButtonContainer.SetActive(false);
            if (battleUi.BpGaugeText != null && battleUi.BpGaugeFill != null)
            {
                if (MapUtil.CheckKey("BP_now") && MapUtil.CheckKey("BP_max"))
                {
                    battleUi.BpGaugeText.text = mapManager.QuestMapParams.BpNow + "/" + mapManager.QuestMapParams.BpMax;
                    battleUi.BpGaugeFill.fillAmount = (float)mapManager.QuestMapParams.BpNow / (float)mapManager.QuestMapParams.BpMax;
                }
                else
                {
                    battleUi.BpGaugeFill.transform.parent.gameObject.SetActive(false);
                }
            }
            battleUi.ButtonBattle.onClick.RemoveAllListeners();
            battleUi.ButtonBattle.interactable = true;
            battleUi.ButtonBattle.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                if (!mapManager.QuestMapParams.IsBattleSkip)
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttack)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        // Only the single button is locked before the map event is sent, which is
                        // unlike AttackEnemy.
                        battleUi.ButtonBattle.interactable = false;
                        mapManager.QuestMapNetworkManager.CallbackMapEvent(false);
                    }
                    else
                    {
                        // With a dialog, confirming sends "callback_atk_dialog" instead of the map
                        // event.
                        DispAttackDialog("disp_atk_dialog_title", "disp_atk_dialog_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog");
                            }
                        );
                    }
                }
                else
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackSkip)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        battleUi.ButtonBattle.interactable = false;
                        mapManager.QuestMapNetworkManager.CallbackMapEvent(false);
                    }
                    else
                    {
                        DispAttackDialog("disp_atk_dialog_skip_title", "disp_atk_dialog_skip_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_skip");
                            }
                        );
                    }
                }
            });
        }

        /// <summary>
        /// Sets up the three-button attack layout. Jump uses the same dialog flags as the single
        /// battle button and attacks normally; Normal and Max use their own flags, and Max sends
        /// the max attack.
        /// </summary>
        private void TypeMaxAttack(BattleUi battleUi)
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            battleUi.ButtonContainer.SetActive(true);
            battleUi.ButtonBattle.gameObject.SetActive(false);
            // Missing keys give empty labels.
            battleUi.ButtonNormalLabel.text = MapUtil.CheckKey("command_battle_normal") ? variableDic["command_battle_normal"].ToString() : string.Empty;
            battleUi.ButtonNormalText.text = MapUtil.CheckKey("attack_normal_text") ? variableDic["attack_normal_text"].ToString() : string.Empty;
            battleUi.ButtonMaxLabel.text = MapUtil.CheckKey("command_battle_max") ? variableDic["command_battle_max"].ToString() : string.Empty;
            battleUi.ButtonMaxText.text = MapUtil.CheckKey("attack_max_text") ? variableDic["attack_max_text"].ToString() : string.Empty;

            if (battleUi.BpGaugeText != null && battleUi.BpGaugeFill != null)
            {
                if (MapUtil.CheckKey("BP_now") && MapUtil.CheckKey("BP_max"))
                {
                    battleUi.BpGaugeText.text = mapManager.QuestMapParams.BpNow + "/" + mapManager.QuestMapParams.BpMax;
                    battleUi.BpGaugeFill.fillAmount = (float)mapManager.QuestMapParams.BpNow / (float)mapManager.QuestMapParams.BpMax;
                }
                else
                {
                    battleUi.BpGaugeFill.transform.parent.gameObject.SetActive(false);
                }
            }
            battleUi.ButtonJump.interactable = true;
            battleUi.ButtonNormal.interactable = true;
            battleUi.ButtonMax.interactable = true;
            // Clearing before adding keeps one handler per button across encounters.
            battleUi.ButtonJump.onClick.RemoveAllListeners();
            battleUi.ButtonNormal.onClick.RemoveAllListeners();
            battleUi.ButtonMax.onClick.RemoveAllListeners();
            battleUi.ButtonJump.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                if (!mapManager.QuestMapParams.IsBattleSkip)
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttack)
                    {
                        // Unlike Normal and Max, the jump path plays no start sound before
                        // attacking.
                        AttackEnemy(false);
                    }
                    else
                    {
                        DispAttackDialog("disp_atk_dialog_title", "disp_atk_dialog_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog");
                            }
                        );
                    }
                }
                else
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackSkip)
                    {
                        AttackEnemy(false);
                    }
                    else
                    {
                        DispAttackDialog("disp_atk_dialog_skip_title", "disp_atk_dialog_skip_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_skip");
                            }
                        );
                    }
                }
            });
            battleUi.ButtonNormal.onClick.AddListener(delegate
            {
                if (!mapManager.QuestMapParams.IsBattleSkip)
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackNormal)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(false);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_normal_title", "disp_atk_dialog_normal_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_normal");
                            }
                        );
                    }
                }
                else
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackNormalSkip)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(false);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_normal_skip_title", "disp_atk_dialog_normal_skip_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_normal_skip");
                            }
                        );
                    }
                }
            });
            battleUi.ButtonMax.onClick.AddListener(delegate
            {
                if (!mapManager.QuestMapParams.IsBattleSkip)
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackMax)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(true);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_max_title", "disp_atk_dialog_max_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_max");
                            }
                        );
                    }
                }
                else
                {
                    if (!mapManager.QuestMapParams.IsDispDialogAttackMaxSkip)
                    {
                        MapSoundManager.Play("se_sys_tap_start_btl");
                        AttackEnemy(true);
                    }
                    else
                    {
                        MapSoundManager.Play("se_sys_menu_entr");
                        DispAttackDialog("disp_atk_dialog_max_skip_title", "disp_atk_dialog_max_skip_text", delegate
                            {
                                mapManager.QuestMapNetworkManager.CallbackCommunication("callback_atk_dialog_max_skip");
                            }
                        );
                    }
                }
            });
            battleUi.ToggleSkip.onValueChanged.RemoveAllListeners();
            // Rebuilds the layout in attack mode whenever the skip toggle changes, using the
            // IsBattleSkip value at that moment.
            battleUi.ToggleSkip.onValueChanged.AddListener(delegate(bool flag)
            {
                ToggleBattleUi(battleUi, false);
            });
            ToggleBattleUi(battleUi, false);
        }

        /// <summary>
        /// Locks every attack button on both the enemy and boss panels so no second attack can be
        /// sent, then sends the map event with the chosen attack type.
        /// </summary>
        private void AttackEnemy(bool isMaxAttack)
        {
            Debug.Log("is max Attack : " + isMaxAttack);

            enemyInfo.ButtonJump.interactable = false;
            enemyInfo.ButtonNormal.interactable = false;
            enemyInfo.ButtonMax.interactable = false;
            bossInfo.ButtonJump.interactable = false;
            bossInfo.ButtonNormal.interactable = false;
            bossInfo.ButtonMax.interactable = false;
            mapManager.QuestMapNetworkManager.CallbackMapEvent(isMaxAttack);
        }

        /// <summary>
        /// Fills the ally panel and wires its two choices: ask the ally to reveal the boss on the
        /// map detail, or take the ally as assist. Both buttons lock on the first press. The show
        /// animation depends on whether the ally restores EP.
        /// </summary>
        public void EncountAlly(QuestMapAlly ally)
        {
            MapSoundManager.Play("se_gacha_letter_hr");
            MapSoundManager.Play("se_sys_window_opn");
            MapSoundManager.Play("se_battle_win");
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            allyInfo.Name.text = ally.Name;
            allyInfo.Comment.text = ally.Comment;

            if (MapUtil.CheckKey("ally_header_text"))
                allyInfo.HeaderText.text = variableDic["ally_header_text"].ToString();

            if (MapUtil.CheckKey("ally_choice_text_head"))
                allyInfo.ChoiceTextHead.text = variableDic["ally_choice_text_head"].ToString();

            if (MapUtil.CheckKey("ally_choice_text"))
                allyInfo.ChoiceText.text = variableDic["ally_choice_text"].ToString();

            if (MapUtil.CheckKey("ally_text_tell"))
                allyInfo.ButtonMapDetailText.text = variableDic["ally_text_tell"].ToString();

            // When an assisting ally already exists, the assist button uses the "together" wording
            // instead.
            if (mapManager.QuestMapParams.AssistAllyIndex > 0)
            {
                if (MapUtil.CheckKey("together_ally_text_assist"))
                    allyInfo.ButtonAssistText.text = variableDic["together_ally_text_assist"].ToString();
            }
            else
            {
                if (MapUtil.CheckKey("ally_text_assist"))
                    allyInfo.ButtonAssistText.text = variableDic["ally_text_assist"].ToString();
            }

            if (ally.imageTexture != null)
            {
                Sprite spr = Sprite.Create(ally.imageTexture, new Rect(0f, 0f, ally.imageTexture.width, ally.imageTexture.height), Vector2.zero);
                allyInfo.Card.sprite = spr;
            }
            // Clearing first keeps one handler per button when allies are met again.
            allyInfo.ButtonMapDetail.onClick.RemoveAllListeners();
            allyInfo.ButtonAssist.onClick.RemoveAllListeners();
            allyInfo.ButtonMapDetail.interactable = true;
            allyInfo.ButtonAssist.interactable = true;
            allyInfo.ButtonMapDetail.onClick.AddListener(delegate
            {
                allyInfo.ButtonMapDetail.interactable = false;
                allyInfo.ButtonAssist.interactable = false;
                MapSoundManager.Play("se_sys_check");
                MapSoundManager.Play("se_sys_ok");
                // Records where the ally was met; IsTargetSearch makes OpenMapDetail refresh the
                // mini map.
                mapManager.QuestMapParams.TellAllyBossPosition = mapManager.QuestMapPlayer.point;
                mapManager.QuestMapParams.IsTargetSearch = true;

                AllyInfoAnim.Play("Hide");
                // After the status call the title is read straight from "boss_hiding_text", the
                // boss and enemy icons are shown and the map detail opens.
                mapManager.QuestMapNetworkManager.CallbackStatus(false, true, delegate
                {
                    MapSoundManager.Play("se_fusion_may_2");
                    MapDetailTitleText.text = variableDic["boss_hiding_text"].ToString();
                    mapManager.QuestMapBossManager.ShowIcon();
                    mapManager.QuestMapEnemyManager.ShowIcon();

                    OpenMapDetail();
                });
            });
            allyInfo.ButtonAssist.onClick.AddListener(delegate
            {
                allyInfo.ButtonMapDetail.interactable = false;
                allyInfo.ButtonAssist.interactable = false;
                MapSoundManager.Play("se_sys_check");
                MapSoundManager.Play("se_sys_ok");
                // The assist choice stores the meeting point and shows the ally's texture on the
                // assist card.
                mapManager.QuestMapParams.TogetherAllyPosition = mapManager.QuestMapPlayer.point;
                if (ally.imageTexture != null)
                {
                    AssistAllyInfo.FindChild("Card").GetComponent<Image>().sprite = Sprite.Create(ally.imageTexture, new Rect(0f, 0f, ally.imageTexture.width, ally.imageTexture.height), Vector2.zero);
                }
                // ally.Index becomes the 1-based assist index that Parse turns back into an
                // "ally_img_ms[Index - 1]" key.
                mapManager.QuestMapParams.AssistAllyIndex = ally.Index;
                AssistAllyInfo.gameObject.SetActive(true);
                AssistAllyInfo.FindChild("Card/Icon").GetComponent<Animator>().Play("Ally");
                AllyInfoAnim.Play("Hide");
                ScreenBackAnim.Play("HideBack");
                mapManager.QuestMapNetworkManager.CallbackStatus();
            });
            AllyInfoAnim.gameObject.SetActive(true);
            ScreenBackAnim.Play("ShowBack");

            // A positive RecoverEpAlly shows "+n" with the recovery animation and sound; otherwise
            // the plain show animation plays.
            if (mapManager.QuestMapParams.RecoverEpAlly > 0)
            {
                allyInfo.RecoverEpText.text = "+" + mapManager.QuestMapParams.RecoverEpAlly.ToString();
                AllyInfoAnim.Play("ShowAllyRecover");
                MapSoundManager.Play("se_forcebattle_recovery_up");
            }
            else
            {
                AllyInfoAnim.Play("ShowAlly");
            }
        }

        /// <summary>
        /// Plays a cut-in on the bounty boss panel. It plays the configured or default sounds, sets
        /// the texts and image, dims the screen, waits cutin_wait_time seconds (1.0 by default) and
        /// then shows the panel with a close-only button. Finally it hides the card's map object.
        /// </summary>
        public  IEnumerator EncountCutin(QuestMapCutin card)
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            // With the flag, each of the five sound keys is checked on its own, so a gap in the
            // numbering does not stop the later ones.
            if (MapUtil.CheckKey("cutin_sound_flag"))
            {
                if (MapUtil.CheckKey("cutin_sound_1"))
                {
                    MapSoundManager.Play(variableDic["cutin_sound_1"].ToString());
                }
                if (MapUtil.CheckKey("cutin_sound_2"))
                {
                    MapSoundManager.Play(variableDic["cutin_sound_2"].ToString());
                }
                if (MapUtil.CheckKey("cutin_sound_3"))
                {
                    MapSoundManager.Play(variableDic["cutin_sound_3"].ToString());
                }
                if (MapUtil.CheckKey("cutin_sound_4"))
                {
                    MapSoundManager.Play(variableDic["cutin_sound_4"].ToString());
                }
                if (MapUtil.CheckKey("cutin_sound_5"))
                {
                    MapSoundManager.Play(variableDic["cutin_sound_5"].ToString());
                }
            }
            else
            {
                MapSoundManager.Play("se_battle_win");
                MapSoundManager.Play("se_start_error");
                MapSoundManager.Play("se_forcebattle_logo_01");
            }
            bountyBossInfo.TitleText.text = card.Title;
            bountyBossInfo.Comment.text = card.Comment;

            // Cut-in images are 0-based while card.Index is 1-based: Index 1 loads
            // "cutin_pop_img[0]".
            Texture2D eventTex = mapManager.QuestMapNetworkManager.GetTexture("cutin_pop_img[" + (card.Index - 1) + "]");
            if (eventTex != null)
            {
                bountyBossInfo.MainImage.sprite = Sprite.Create(eventTex, new Rect(0f, 0f, eventTex.width, eventTex.height), Vector2.zero);
            }
            ScreenBackAnim.Play("ShowBack");

            float waitTime = 1.0f;
            if ( MapUtil.CheckKey("cutin_wait_time") )
            {
                // The wait time is parsed as a number of seconds, so "2.5" waits 2.5 s.
                waitTime = (float)Convert.ToDouble(variableDic["cutin_wait_time"].ToString());
            }

            yield return new WaitForSeconds(waitTime);
            // The button is only wired after the wait; pressing it closes the panel and the dark
            // back without any network call.
            bountyBossInfo.Button.interactable = true;
            bountyBossInfo.ButtonLabelText.text = card.ButtonLabel;
            bountyBossInfo.Button.onClick.RemoveAllListeners();
            bountyBossInfo.Button.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                bountyBossInfo.Button.interactable = false;
                bountyBossInfo.Anim.Play("EventCutOut");
                ScreenBackAnim.Play("HideBack");
            });
            bountyBossInfo.Anim.gameObject.SetActive(true);
            bountyBossInfo.Anim.Play("EventCutIn");
            // With an enabled animator the object is hidden after its "Hide" animation finishes;
            // otherwise it is hidden at once.
            if (card.animator.enabled)
            {
                StartCoroutine(MapUtil.WaitAnimation(card.animator, "Hide", delegate
                {
                    card.obj.SetActive(false);
                }));
            }
            else
            {
                card.obj.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the bounty ally panel, adds the bounty points and animates the slider up to the
        /// new value once the panel's show animation has ended. The button records where the points
        /// were gained and sends a status callback.
        /// </summary>
        public void EncountBountyAlly(QuestMapAlly ally)
        {
            MapSoundManager.Play("se_gacha_letter_hr");
            MapSoundManager.Play("se_sys_window_opn");
            MapSoundManager.Play("se_battle_win");
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            bountyAllyInfo.Comment.text = ally.Comment;

            if (MapUtil.CheckKey("bounty_ally_caution_text"))
                bountyAllyInfo.CautionText.text = variableDic["bounty_ally_caution_text"].ToString();

            if (MapUtil.CheckKey("bounty_ally_header_text"))
                bountyAllyInfo.HeaderText.text = variableDic["bounty_ally_header_text"].ToString();

            if (MapUtil.CheckKey("bounty_ally_middle_text"))
                bountyAllyInfo.MiddleText.text = variableDic["bounty_ally_middle_text"].ToString();

            if (ally.imageTexture != null)
            {
                Sprite spr = Sprite.Create(ally.imageTexture, new Rect(0f, 0f, ally.imageTexture.width, ally.imageTexture.height), Vector2.zero);
                bountyAllyInfo.Card.sprite = spr;
            }

            int bountyPointBefore = mapManager.QuestMapParams.BountyPoint;
            // The target value is clamped to the maximum: BountyPoint 80, AdditionalBountyPoint 30
            // and max 100 give 100.
            int bountyPointAfter = mapManager.QuestMapParams.BountyPoint + mapManager.QuestMapParams.AdditionalBountyPoint;

            if (bountyPointAfter > mapManager.QuestMapParams.BountyPointMax)
            {
                bountyPointAfter = mapManager.QuestMapParams.BountyPointMax;
            }

            // The slider starts at the old value and the text already shows the clamped new value;
            // the tween later moves the slider between them.
            bountyAllyInfo.BountyPointSlider.value = mapManager.QuestMapParams.BountyPoint;
            bountyAllyInfo.BountyPointSlider.maxValue = mapManager.QuestMapParams.BountyPointMax;

            if (MapUtil.CheckKey("bounty_ally_bounty_point"))
                bountyAllyInfo.BountyPointTitle.text = variableDic["bounty_ally_bounty_point"].ToString();

            bountyAllyInfo.BountyPointText.text = bountyPointAfter + " / " + mapManager.QuestMapParams.BountyPointMax; ;
            // Runs after the before and after values were captured, so the panel's numbers do not
            // depend on how AddBountyPoint changes BountyPoint.
            mapManager.QuestMapParams.AddBountyPoint();

            // In the rogue bounty footer the gauge is rebuilt from the params after the addition.
            if ( MapUtil.CheckKey( "footer_event_rogue_bounty" ) )
            {
				eventBattle.BpText.text = mapManager.QuestMapParams.BountyPoint + " / " + mapManager.QuestMapParams.BountyPointMax;
				eventBattle.GaugeBp.fillAmount = (float)mapManager.QuestMapParams.BountyPoint / (float)mapManager.QuestMapParams.BountyPointMax;
            }

            if (MapUtil.CheckKey("bounty_ally_button_text"))
                bountyAllyInfo.ButtonLabelText.text = variableDic["bounty_ally_button_text"].ToString();

            bountyAllyInfo.Button.onClick.RemoveAllListeners();
            bountyAllyInfo.Button.interactable = true;
            bountyAllyInfo.Button.onClick.AddListener(delegate
            {
                bountyAllyInfo.Button.interactable = false;
                MapSoundManager.Play("se_sys_check");
                MapSoundManager.Play("se_sys_ok");
                mapManager.QuestMapParams.GetBountyPointPosition = mapManager.QuestMapPlayer.point;
                bountyAllyInfo.Anim.Play("Hide");
                ScreenBackAnim.Play("HideBack");
                mapManager.QuestMapNetworkManager.CallbackStatus();
            });
            bountyAllyInfo.Anim.gameObject.SetActive(true);
            ScreenBackAnim.Play("ShowBack");

            // The 1.5 s tween starts only after "ShowAllyBounty" finishes, so the rise is visible
            // on the open panel.
            StartCoroutine(MapUtil.WaitAnimation(bountyAllyInfo.Anim, "ShowAllyBounty", delegate()
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", (float)bountyPointBefore, "to", (float)bountyPointAfter, "time", 1.5f, "onUpdate", "UpdateBountyPoint", "onupdatetarget", gameObject));
            }));
        }

        /// <summary>
        /// Tween step target named in EncountBountyAlly's onUpdate; it moves the slider to each
        /// value.
        /// </summary>
        protected void UpdateBountyPoint(float value)
        {
            bountyAllyInfo.BountyPointSlider.value = value;
        }

        /// <summary>
        /// Opens the upgrade dialog for spending AddStatusParams points between EP and cost. The
        /// local counters are captured by all the button closures, so they share one running split
        /// for this opening. OK sends the split, Close discards it.
        /// </summary>
        public void ShowUpgradeInfo()
        {
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            MapUtil.SetStringParams(ref upgradeInfo.TitleText, "upgrade_title");
            MapUtil.SetStringParams(ref upgradeInfo.ParamText, "upgrade_param_text");
            // The number, "(+0)" and base values passed here are overwritten by the
            // UpdateUpgradeInfo call below.
            MapUtil.SetStringParams(ref upgradeInfo.ParamValueText, mapManager.QuestMapParams.AddStatusParams.ToString());
            MapUtil.SetStringParams(ref upgradeInfo.EpTitleText, "upgrade_ep_title");
            MapUtil.SetStringParams(ref upgradeInfo.CostTitleText, "upgrade_cost_title");
            MapUtil.SetStringParams(ref upgradeInfo.EpExplanationText, "upgrade_ep_explain_text");
            MapUtil.SetStringParams(ref upgradeInfo.CostExplanationText, "upgrade_cost_explain_text");
            MapUtil.SetStringParams(ref upgradeInfo.EpCurrentValue, mapManager.QuestMapParams.EpBase.ToString());
            MapUtil.SetStringParams(ref upgradeInfo.CostCurrentValue, mapManager.QuestMapParams.CostBase.ToString());
            MapUtil.SetStringParams(ref upgradeInfo.EpAddValue, "(+0)");
            MapUtil.SetStringParams(ref upgradeInfo.CostAddValue, "(+0)");
            MapUtil.SetStringParams(ref upgradeInfo.AutoButtonLabel, "upgrade_auto_label");
            MapUtil.SetStringParams(ref upgradeInfo.OkButtonLabel, "upgrade_ok_label");

            // Clears the handlers from any earlier opening, whose closures hold that opening's
            // counters.
            upgradeInfo.EpDecButton.onClick.RemoveAllListeners();
            upgradeInfo.EpAddButton.onClick.RemoveAllListeners();
            upgradeInfo.EpAllButton.onClick.RemoveAllListeners();
            upgradeInfo.CostDecButton.onClick.RemoveAllListeners();
            upgradeInfo.CostAddButton.onClick.RemoveAllListeners();
            upgradeInfo.CostAllButton.onClick.RemoveAllListeners();
            upgradeInfo.AutoButton.onClick.RemoveAllListeners();
            upgradeInfo.OkButton.onClick.RemoveAllListeners();
            upgradeInfo.CloseButton.onClick.RemoveAllListeners();

            upgradeInfo.EpDecButton.interactable = true;
            upgradeInfo.EpAddButton.interactable = true;
            upgradeInfo.EpAllButton.interactable = true;
            upgradeInfo.CostDecButton.interactable = true;
            upgradeInfo.CostAddButton.interactable = true;
            upgradeInfo.CostAllButton.interactable = true;
            upgradeInfo.AutoButton.interactable = true;
            upgradeInfo.OkButton.interactable = true;
            upgradeInfo.CloseButton.interactable = true;

            // Invariant for the plus, minus and all buttons: addEp + addCost + restStatusParams
            // equals AddStatusParams.
            int restStatusParams = mapManager.QuestMapParams.AddStatusParams;
            int addEp = 0;
            int addCost = 0;
            UpdateUpgradeInfo(addEp, addCost, restStatusParams);

            upgradeInfo.EpDecButton.onClick.AddListener(delegate
            {
                // Returning a point moves it from the EP add back to the pool; at 0 nothing
                // happens.
                if (addEp > 0)
                {
                    MapSoundManager.Play("se_sys_menu_entr");
                    restStatusParams++;
                    addEp--;
                    UpdateUpgradeInfo(addEp, addCost, restStatusParams);
                }
            });
            upgradeInfo.EpAddButton.onClick.AddListener(delegate
            {
                if (restStatusParams > 0)
                {
                    MapSoundManager.Play("se_sys_menu_entr");
                    restStatusParams--;
                    addEp++;
                    UpdateUpgradeInfo(addEp, addCost, restStatusParams);
                }
            });
            upgradeInfo.EpAllButton.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                // Puts the whole remaining pool on EP, so 3 left with addEp 1 gives addEp 4 and
                // rest 0.
                addEp += restStatusParams;
                restStatusParams = 0;
                UpdateUpgradeInfo(addEp, addCost, restStatusParams);
            });
            upgradeInfo.CostDecButton.onClick.AddListener(delegate
            {
                if (addCost > 0)
                {
                    MapSoundManager.Play("se_sys_menu_entr");
                    restStatusParams++;
                    addCost--;
                    UpdateUpgradeInfo(addEp, addCost, restStatusParams);
                }
            });
            upgradeInfo.CostAddButton.onClick.AddListener(delegate
            {
                if (restStatusParams > 0)
                {
                    MapSoundManager.Play("se_sys_menu_entr");
                    restStatusParams--;
                    addCost++;
                    UpdateUpgradeInfo(addEp, addCost, restStatusParams);
                }
            });
            upgradeInfo.CostAllButton.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                addCost += restStatusParams;
                restStatusParams = 0;
                UpdateUpgradeInfo(addEp, addCost, restStatusParams);
            });
            upgradeInfo.AutoButton.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                // Auto ignores any manual split and divides the whole pool, rounding EP up: 5
                // points give EP 3 and cost 2.
                addEp = Mathf.CeilToInt(mapManager.QuestMapParams.AddStatusParams / 2.0f);
                addCost = Mathf.FloorToInt(mapManager.QuestMapParams.AddStatusParams / 2.0f);
                restStatusParams = 0;
                UpdateUpgradeInfo(addEp, addCost, restStatusParams);
            });
            upgradeInfo.CloseButton.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                // Close locks every button and hides the dialog without sending anything, and
                // AddStatusParams is left unchanged.
                upgradeInfo.EpDecButton.interactable = false;
                upgradeInfo.EpAddButton.interactable = false;
                upgradeInfo.EpAllButton.interactable = false;
                upgradeInfo.CostDecButton.interactable = false;
                upgradeInfo.CostAddButton.interactable = false;
                upgradeInfo.CostAllButton.interactable = false;
                upgradeInfo.AutoButton.interactable = false;
                upgradeInfo.OkButton.interactable = false;
                upgradeInfo.CloseButton.interactable = false;
                LoadingIconAnim.gameObject.SetActive(false);
                upgradeInfo.Anim.Play("Hide");
                ScreenBackAnim.Play("HideBack");
            });
            upgradeInfo.OkButton.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_menu_entr");
                // The pool is zeroed as soon as OK is pressed, including when nothing was
                // allocated.
                mapManager.QuestMapParams.AddStatusParams = 0;
                upgradeInfo.EpDecButton.interactable = false;
                upgradeInfo.EpAddButton.interactable = false;
                upgradeInfo.EpAllButton.interactable = false;
                upgradeInfo.CostDecButton.interactable = false;
                upgradeInfo.CostAddButton.interactable = false;
                upgradeInfo.CostAllButton.interactable = false;
                upgradeInfo.AutoButton.interactable = false;
                upgradeInfo.OkButton.interactable = false;
                upgradeInfo.CloseButton.interactable = false;
                Debug.Log("ep : " + addEp + " cost : " + addCost);
                // With nothing allocated OK just closes, like Close.
                if (addEp <= 0 && addCost <= 0)
                {
                    LoadingIconAnim.gameObject.SetActive(false);
                    upgradeInfo.Anim.Play("Hide");
                    ScreenBackAnim.Play("HideBack");
                }
                else
                {
                    Dictionary<string, string> utility = new Dictionary<string, string>();
                    // EP and cost are sent under the keys "hp" and "dp" with the
                    // "callback_uppoint" callback.
                    utility.Add("hp",addEp.ToString());
                    utility.Add("dp", addCost.ToString());
                    LoadingIconAnim.gameObject.SetActive(false);
                    mapManager.QuestMapNetworkManager.CallbackStatus(true, true, delegate
                    {
                        // After a 0.01 s wait a second status call runs, and only when it
                        // completes does the dialog close.
                        StartCoroutine(MapUtil.WaitMethod(0.01f, delegate()
                        {
                            mapManager.QuestMapNetworkManager.CallbackStatus(false, true, delegate
                            {
                                LoadingIconAnim.gameObject.SetActive(false);
                                upgradeInfo.Anim.Play("Hide");
                                ScreenBackAnim.Play("HideBack");
                            });
                        }));
                    }, utility,"callback_uppoint");
                }
            });
            ScreenBackAnim.Play("ShowBack");
            upgradeInfo.Anim.gameObject.SetActive(true);
            upgradeInfo.Anim.Play("Show");
        }

        /// <summary>
        /// Shows the remaining pool and both additions, then enables buttons from the current
        /// split. The minus buttons need a positive addition on their side; both plus buttons and
        /// both all buttons share one condition, a pool above 0. With EpBase 50 and addEp 3 the EP
        /// value reads 53.
        /// </summary>
        private void UpdateUpgradeInfo(int addEp, int addCost, int restParams)
        {
            upgradeInfo.ParamValueText.text = restParams.ToString();
            upgradeInfo.EpAddValue.text = "(+" + addEp + ")";
            upgradeInfo.CostAddValue.text = "(+" + addCost + ")";
            upgradeInfo.EpCurrentValue.text = (mapManager.QuestMapParams.EpBase + addEp).ToString();
            upgradeInfo.CostCurrentValue.text = (mapManager.QuestMapParams.CostBase + addCost).ToString();
            bool canDecreaseEp = true;
            bool canIncreaseUtility = true;
            bool canAllOutEp = true;
            bool canDecreaseCost = true;
            bool canIncreaseEp = true;
            bool canAllOutCost = true;
            if (addEp <= 0)
            {
                canDecreaseEp = false;
            }
            if (addCost <= 0)
            {
                canDecreaseCost = false;
            }
            // An empty pool disables every button that would draw from it.
            if (restParams <= 0)
            {
                canIncreaseUtility = false;
                canIncreaseEp = false;
                canAllOutEp = false;
                canAllOutCost = false;
            }
            upgradeInfo.EpDecButton.interactable = canDecreaseEp;
            upgradeInfo.EpAddButton.interactable = canIncreaseUtility;
            upgradeInfo.EpAllButton.interactable = canAllOutEp;
            upgradeInfo.CostDecButton.interactable = canDecreaseCost;
            upgradeInfo.CostAddButton.interactable = canIncreaseEp;
            upgradeInfo.CostAllButton.interactable = canAllOutCost;
        }

        /// <summary>
        /// Builds a popup dialog from keys suffixed with popup.Index: title, text lines, images,
        /// button labels and button types. It clears the previous content first and shows the
        /// dialog on the dark back.
        /// </summary>
        public void EncountPopupEvent(QuestMapPopupEvent popup)
        {
            MapSoundManager.Play("se_gacha_letter_hr");
            MapSoundManager.Play("se_sys_window_opn");
            ResetDialogInfo();
            IDictionary variableDic = mapManager.QuestMapParams.VariableDic;
            // Keys join the index without a separator, so popup 3 uses "popup_dialog_title3".
            if (MapUtil.CheckKey("popup_dialog_title" + popup.Index))
            {
                dialogInfo.TitleText.text = variableDic["popup_dialog_title" + popup.Index].ToString();
            }
            // Adds text rows for "popup_dialog_text3[0]", "[1]" and so on, stopping at the first
            // index CheckKey rejects; each row is appended as the last child.
            for (int i = 0; MapUtil.CheckKey("popup_dialog_text" + popup.Index + "[" + i + "]"); i++)
            {
                GameObject g = Instantiate(Resources.Load(popupDialogTextPrefabPath)) as GameObject;
                g.transform.SetParent(dialogInfo.Content);
                RectTransform rect = g.GetComponent<RectTransform>();
                rect.SetAsLastSibling();
                g.GetComponent<Text>().text = variableDic["popup_dialog_text" + popup.Index + "[" + i + "]"].ToString();
                // The local position, rotation and scale are reset after SetParent so each row
                // sits in the content's own space.
                rect.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                rect.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
                rect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            // Images follow the same numbering, stopped by CheckImageKey, and each reads
            // popup.DialogImageArray at the same index.
            for (int i = 0; MapUtil.CheckImageKey("popup_dialog_image" + popup.Index + "[" + i + "]"); i++)
            {
                GameObject g = Instantiate(Resources.Load(popupDialogImagePrefabPath)) as GameObject;
                g.transform.SetParent(dialogInfo.Content);
                RectTransform rect = g.GetComponent<RectTransform>();
                // An optional sibling key places the image among the rows already added, so index
                // 1 puts it after the first text row.
                if (MapUtil.CheckKey("popup_dialog_image_sibling" + popup.Index + "[" + i + "]"))
                {
                    rect.SetSiblingIndex(Convert.ToInt32(variableDic["popup_dialog_image_sibling" + popup.Index + "[" + i + "]"].ToString()));
                }
                if (popup.DialogImageArray[i] != null)
                {
                    g.GetComponent<Image>().sprite = Sprite.Create(popup.DialogImageArray[i], new Rect(0f, 0f, popup.DialogImageArray[i].width, popup.DialogImageArray[i].height), Vector2.zero);
                }
                rect.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                rect.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
                rect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            if (MapUtil.CheckKey("popup_dialog_positive_button_label" + popup.Index))
            {
                dialogInfo.PositiveButtonLabel.text = variableDic["popup_dialog_positive_button_label" + popup.Index].ToString();
            }
            // The negative button shows only when its active key is present and true; padding then
            // switches between the two-button and one-button layouts.
            if (MapUtil.CheckKey("popup_dialog_negative_button_active" + popup.Index) && MapUtil.GetKey("popup_dialog_negative_button_active" + popup.Index))
            {
                dialogInfo.NegativeButton.gameObject.SetActive(true);
                if (MapUtil.CheckKey("popup_dialog_negative_button_label" + popup.Index))
                {
                    dialogInfo.NegativeButtonLabel.text = variableDic["popup_dialog_negative_button_label" + popup.Index].ToString();
                }
                dialogInfo.ButtonLayoutGroup.padding = twoButtonRect;
                SetPopupButton(popup, ref dialogInfo.NegativeButton, "popup_dialog_negative_button_type" + popup.Index, delegate
                {
                    mapManager.QuestMapNetworkManager.CallbackPopupNegative();
                });
            }
            else
            {
                dialogInfo.ButtonLayoutGroup.padding = oneButtonRect;
                dialogInfo.NegativeButton.gameObject.SetActive(false);
            }
            // The positive button is always wired; its Jump type sends the positive popup
            // callback.
            SetPopupButton(popup, ref dialogInfo.PositiveButton, "popup_dialog_positive_button_type" + popup.Index, delegate
            {
                mapManager.QuestMapNetworkManager.CallbackPopupPositive();
            });
            dialogInfo.Anim.gameObject.SetActive(true);
            ScreenBackAnim.Play("ShowBack");
            dialogInfo.Anim.Rebind();
            dialogInfo.Anim.Play("Show");
        }

        /// <summary>
        /// Adds a click handler that locks both dialog buttons and then acts on the button type
        /// stored under key. None closes the dialog, after a status call if the popup needs one;
        /// Jump runs callbackJump. Without a type key the dialog simply closes.
        /// </summary>
        private void SetPopupButton(QuestMapPopupEvent popup, ref Button button, string key, UnityAction callbackJump)
        {
            button.onClick.AddListener(delegate
            {
                MapSoundManager.Play("se_sys_check");
                MapSoundManager.Play("se_sys_ok");
                dialogInfo.PositiveButton.interactable = false;
                dialogInfo.NegativeButton.interactable = false;
                if (MapUtil.CheckKey(key))
                {
                    // The stored number is cast to the enum; a value that matches neither None nor
                    // Jump logs a warning and leaves the dialog open with both buttons locked.
                    QuestMapPopupEvent.ButtonType buttonTypeTemp = (QuestMapPopupEvent.ButtonType)Convert.ToInt32(mapManager.MapParams.VariableDic[key].ToString());
                    switch (buttonTypeTemp)
                    {
                        case QuestMapPopupEvent.ButtonType.None:
                            dialogInfo.Anim.Rebind();
                            dialogInfo.Anim.Play("Hide");
                            if (popup.IsNeedCommunicationAfter)
                            {
                                mapManager.QuestMapNetworkManager.CallbackStatus(false, false);
                                ScreenBackAnim.Play("HideBack");
                            }
                            else
                            {
                                ScreenBackAnim.Play("HideBack");
                            }
                            break;
                        case QuestMapPopupEvent.ButtonType.Jump:
                            callbackJump.Invoke();
                            break;
                        default:
                            Debug.LogWarning("EncountPopupEvent buttonTypeTemp is invalid.");
                            break;
                    }
                }
                else
                {
                    dialogInfo.Anim.Rebind();
                    dialogInfo.Anim.Play("Hide");
                    ScreenBackAnim.Play("HideBack");
                }
            });
        }

        /// <summary>
        /// Opens the map detail: it refreshes the mini map when a target search is on, blocks
        /// input, fills or hides the target cards and shows the mini-map camera. The close button
        /// becomes usable only after "MapShowMain" has finished.
        /// </summary>
        public void OpenMapDetail()
        {
            if (mapManager.QuestMapParams.IsTargetSearch)
            {
                mapManager.QuestMap.SetMiniMap();
            }
            MapDetailButton.interactable = false;
            // Input stays blocked until CloseMapDetail re-enables it.
            SetInputEnable(false);
            MapSoundManager.Play("se_sys_window_opn");
            MapDetailAnim.gameObject.SetActive(true);
            Transform containerObject = MapDetailAnim.transform.FindChild("TargetContainer" + "/Container");
            if (mapManager.MapParams.IsValidTargetUi && containerObject != null)
            {
                // Without a target_max, the cards are filled from the boss manager in its
                // dictionary's order, into Target1, Target2 and so on; slots with no texture or no
                // card object keep their sprite.
                if (!MapUtil.CheckKey("target_max") || mapManager.MapParams.VariableDic["target_max"].Equals(string.Empty))
                {
                    Texture2D imageTexture = null;

                    int i = 1;
                    foreach (KeyValuePair<MapUtil.Point, MapPiece<QuestMapManager>> obj in mapManager.QuestMapBossManager.ObjDic)
                    {
                        imageTexture = obj.Value.MapObject.imageTexture;
                        Transform imageObject = containerObject.FindChild("Target" + i + "/Card");
                        if (imageTexture != null && imageObject != null)
                        {
                            imageObject.GetComponent<Image>().sprite = Sprite.Create(imageTexture, new Rect(0f, 0f, imageTexture.width, imageTexture.height), Vector2.zero);
                        }
                        i++;
                    }
                }
            }
            else
            {
                // When target UI is off or the container is missing, the container is hidden and
                // the explanation is moved to y 15.
                if (containerObject != null)
                {
                    containerObject.parent.gameObject.SetActive(false);
                }
                MapDetailExplanationRectTransform.anchoredPosition = new Vector2(MapDetailExplanationRectTransform.anchoredPosition.x, 15);
            }
            MiniMapCameraAnim.gameObject.SetActive(true);
            ScreenBackAnim.Play("ShowBack");

            // Re-enables the close button and shows the mini-map camera only once the open
            // animation ends, so the close cannot start mid-animation.
            StartCoroutine(MapUtil.WaitAnimation(MapDetailAnim, "MapShowMain", delegate
                {
                    MapDetailButton.interactable = true;
                    MiniMapCameraAnim.Rebind();
                    MiniMapCameraAnim.Play("Show");
                }));
        }

        /// <summary>
        /// Closes the map detail in stages: it hides the mini-map camera, clears the title, then
        /// plays "MapHideMain". After that it either triggers EP exhaustion or gives input and the
        /// detail button back.
        /// </summary>
        public void CloseMapDetail()
        {
            MapDetailButton.interactable = false;
           
            MapSoundManager.Play("se_sys_window_cls");
            ScreenBackAnim.Play("HideBack");

            // Clears any listeners on the detail panel's own Button component.
            MapDetailAnim.GetComponent<Button>().onClick.RemoveAllListeners();

            StartCoroutine(MapUtil.WaitAnimation(MiniMapCameraAnim, "Hide", delegate
                {
                    MiniMapCameraAnim.gameObject.SetActive(false);
                    MapDetailTitleText.text = string.Empty;

                    StartCoroutine(MapUtil.WaitAnimation(MapDetailAnim, "MapHideMain", delegate
                        {
                           
                           // When EP is exhausted, input and the detail button stay disabled and
                           // ExaustEp takes over.
                           if (mapManager.QuestMapParams.isEpExausted())
                            {
                                ExaustEp();
                            }
                            else
                            {
                                SetInputEnable(true);
                                MapDetailButton.interactable = true;
                            }
                            MapDetailAnim.gameObject.SetActive(false);
                        }));
                }));
        }

        /// <summary>
        /// Returns the popup dialog to a blank state: no title, no content rows, content scrolled
        /// to the top, both buttons visible, enabled and without listeners, the two-button padding
        /// and a height of 280.
        /// </summary>
        private void ResetDialogInfo()
        {
            dialogInfo.TitleText.text = string.Empty;
            // Destroy is deferred to the end of the frame, so the children stay in place and
            // counting by index over childCount reaches every one.
            for (int i = 0; i < dialogInfo.Content.childCount; i++)
            {
                Destroy(dialogInfo.Content.GetChild(i).gameObject);
            }
            dialogInfo.Content.anchoredPosition = new Vector2(dialogInfo.Content.anchoredPosition.x, 0.0f);
            dialogInfo.PositiveButton.gameObject.SetActive(true);
            dialogInfo.NegativeButton.gameObject.SetActive(true);
            dialogInfo.NegativeButton.onClick.RemoveAllListeners();
            dialogInfo.PositiveButton.onClick.RemoveAllListeners();
            dialogInfo.PositiveButton.interactable = true;
            dialogInfo.NegativeButton.interactable = true;
            dialogInfo.NegativeButtonLabel.text = string.Empty;
            dialogInfo.PositiveButtonLabel.text = string.Empty;
            dialogInfo.ButtonLayoutGroup.padding = twoButtonRect;
            dialogInfo.Dialog.sizeDelta = new Vector2(dialogInfo.Dialog.sizeDelta.x, 280.0f);
        }

        /// <summary>
        /// Saves the enemy panel's skip toggle into IsBattleSkip and sets the button row's side
        /// padding to 10 when skipping, 75 otherwise.
        /// </summary>
        public void ToggleEnemyBattleSkip()
        {
            MapSoundManager.Play("se_sys_menu_opn");
            mapManager.QuestMapParams.IsBattleSkip = EnemyBattleSkipToggle.isOn;
            if (EnemyBattleSkipToggle.isOn)
            {
                EnemyButtonHorizontalLayout.padding = new RectOffset(10, 10, 0, 0);
            }
            else
            {
                EnemyButtonHorizontalLayout.padding = new RectOffset(75, 75, 0, 0);
            }
        }

        /// <summary>
        /// Boss counterpart of ToggleEnemyBattleSkip; both write the same IsBattleSkip flag.
        /// </summary>
        public void ToggleBossBattleSkip()
        {
            MapSoundManager.Play("se_sys_menu_opn");
            mapManager.QuestMapParams.IsBattleSkip = BossBattleSkipToggle.isOn;
            if (BossBattleSkipToggle.isOn)
            {
                BossButtonHorizontalLayout.padding = new RectOffset(10, 10, 0, 0);
            }
            else
            {
                BossButtonHorizontalLayout.padding = new RectOffset(75, 75, 0, 0);
            }
        }

        /// <summary>
        /// Lets the map camera be moved by the player only while the camera toggle is on.
        /// </summary>
        public void ToggleCameraControle()
        {
            mapManager.QuestMapCamera.CanControl = CameraControlToggle.isOn;
        }
    }
}
