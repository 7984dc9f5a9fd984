/*
 * Drives the on-screen interface of a turn-based map mode, working from a shared parameter object
 * and its string-keyed VariableDic: HP, EP and EXP gauges, item counters, the lower-left utility
 * button, attack cursors, enemy and trader panels, and the goal, lose and exhaustion dialogs.
 * Initialize must run after base.Initialize has set mapManager, because Parse reads the dictionary
 * to relabel buttons, read HP thresholds and seed the player's item counts. The dictionary also
 * supplies most display text. Button handlers are wired at runtime, and their clicks call into the
 * player, turn and network managers. Dialogs that need a decision set GOParams.isInputBlock, and
 * only some of their close paths clear it.
 */
using Jalvabex.MapBase;
using Jalvabex.Apps;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Jalvabex.Localizations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvabex.GalacticOperations
{
    /// <summary>
    /// Specialises the map UI base for this mode. mapManager is typed as GOManager, so GOParams,
    /// GOPlayer, GOCamera and GONetworkManager can be reached directly.
    /// </summary>
    public class GOUiManager : MapUiManager<GOManager>
    {
        #region init variable
        /// <summary>
        /// Parse replaces this default with "caution_hp_num" when that key exists. UpdateHp
        /// compares HpNow against it only after dangerHp has been checked.
        /// </summary>
        private int cautionHp = 50;//!<  危険状態とみなすHPのしきい値
        /// <summary>
        /// Parse replaces this default with "caution_hp_num_dj". Because UpdateHp tests this
        /// threshold first, it should stay below cautionHp or the caution band can never be
        /// reached.
        /// </summary>
        private int dangerHp = 30;//!<  危機状態とみなすHPのしきい値
        private int limitHp = 10;//!<  限界状態とみなすHPのしきい値

        #region effect
        /// ここから下のパラメータはinspectorからぱらめーた設定する
        /// 設定が多い
        
        #region EnemyInfo

        [Space(10)]
        [Header("EnemyInfo")]
        public EnemyInfo enemyInfo;
        #endregion

        #region TraderInfo

        [Header("TraderInfo")]
        [Space(10)]
        public TraderInfo traderInfo;
        public Animator TraderInfoAnim;//!< 交易関連画面のアニメーション制御
        #endregion

        #region SectorProcess

        /// <summary>
        /// Created once in Parse and shared by the checkpoint panel and the trader panel. Each of
        /// them overwrites the button settings before calling Show, so whichever opened it last
        /// decides what its buttons do.
        /// </summary>
        private AlertDialog confirmDialog;//!< アラートダイアログ
        public Text SectorName;//!< セクター名
        public Text CheckPointSector;//!< チェックポイントとして保存するセクター名
        public Animator SectorClearCheckPointAnim;//!< チェックポイントを獲得したときの演出を管理するアニメーション
        public Animator SectorClearAnim;//!< クリアしたときの演出を管理するアニメーション
        public Animator SectorStartAnim;//!< セクター開始時の演出を管理するアニメーション
        public Animator LoseAnim; //!< 敗北時の演出を管理するアニメーション
        public Animator HpUnsatisfiedAnim;//!< HPが足りない状態で敵に触れたときの演出を管理するアニメーション
        #endregion

        #region EnemyTurn
        [Header("EnemyTurn")]
        [Space(10)]
        public Animator EnemyTurnAnim;//!< ターン明けの演出を管理するアニメーション
        public Text EnemyTurnText;//!< ターン明けに表示するテキスト
        #endregion

        #region HpEffect
        public Text HpLabel;//!< HPのテキストを入れるコンポーネント
        public Text HpValue;//!< HPの量のテキストを入れるコンポーネント
        public Image HpGauge;//!< HPの量を表示する際にfill amountを使うためのコンポーネント
        public Animator HpEffectAnim;//!< 移動するとき・敵と戦闘した時に所得HPを表示する演出を管理するアニメーション
        /// <summary>
        /// Looked up from HpGauge in Initialize. UpdateHp sets its "isCaution" bool, so it must be
        /// assigned before the first UpdateDisplay.
        /// </summary>
        private Animator HpGaugeAnim;//!< HPの量を表示するコンポーネントを制御する際に使うアニメーション
        #endregion

        #region container

        public Text GoldContainer;
        public Text SilverContainer;
        public Text BronzeContainer;
        public Text ComLinkContainer;
        #endregion

        #region recover
        public Button UtilityButton;//!< 左下隅のボタン。基本回復かターン終わりに使う
        public Text UtilityButtonLabel;//!< 左下隅のボタンを押した後に表示するテキスト
        public Button UtilityCancelButton;//!< 左下端のボタンを押したときに表示される回復モードをキャンセルするボタン
        public Animator RecoverUiAnim;//!< 回復モードの演出を管理するアニメーション
        public Text RecoverCautionText;//!< 回復モードの決定ボタンを押したときに表示する警告
        #endregion

        #region attack

        public RectTransform AttackCursorParent;
        public Animator RecoverCursorAnim;
        public RectTransform SlideAttackCursor;

        #endregion

        #endregion

        #region map_detail
        public Toggle mapDetailToggle;
         /// ここまでinspectpr

        private Text mapDetailBossHideMessage; //!< マップ詳細表示をオフにする際のメッセージ
        public bool isMapDetailAnimation;
        #endregion
        #endregion

        /// <summary>
        /// Runs only the base initialization. Unlike Initialize, it skips Parse, the gauge setup
        /// and the utility-button wiring, and it does not set isInitialized.
        /// </summary>
        public void Ready(GOManager GOManager)
        {
            base.Initialize(GOManager);
        }

        /// <summary>
        /// Initialize the specified GOManager.
        /// </summary>
        /// <param name="GOManager">GO manager.</param>
        public void Initialize(GOManager GOManager)
        {
            // The base call must come first: it provides mapManager, which every line below reads.
            base.Initialize(GOManager);
            var param = mapManager.GOParams;
            var dic = param.VariableDic;
            // Parse must run before the gauges are drawn. It loads the HP thresholds that UpdateHp
            // uses and writes the item counts into GOPlayer.ItemDic.
            Parse();

            HpValue.text = param.HpNow + " / " + param.HpMax;
            // The casts force a float division. For example, 30 of 120 gives a fill of 0.25, while
            // integer division would give 0. A zero maximum gives NaN or infinity here rather than
            // an exception.
            HpGauge.fillAmount = (float)param.HpNow / (float)param.HpMax;
            EpValue.text = param.EpNow + " / " + param.EpMax;
            EpGauge.fillAmount = (float)param.EpNow / (float)param.EpMax;
            ExpValue.text = param.ExpNow + " / " + param.ExpMax;
            ExpGauge.fillAmount = (float)param.ExpNow / (float)param.ExpMax;

            SetUtilityButton(UtilityStatus.None);
            // This must be fetched before UpdateDisplay below, because UpdateHp calls SetBool on
            // this animator.
            HpGaugeAnim = HpGauge.GetComponent<Animator>();

            UpdateDisplay(false);
            isInitialized = true;
        }

        #region method parse

        /// <summary>
        /// Applies the VariableDic settings to the UI once per scene: it enables or disables
        /// optional buttons, sets labels, reads item counts and HP thresholds, creates the shared
        /// dialog and scales the attack cursors. Each text key is optional and leaves the inspector
        /// value in place when absent.
        /// </summary>
        private void Parse()
        {
            var dic = mapManager.GOParams.VariableDic;

            // When "is_valid_ui_left_button" is not enabled, the button stays visible but cannot
            // be clicked. When it is enabled, a click sends "callback_ui_left" through
            // CallbackNoCommunication.
            if (!IsValidUi("is_valid_ui_left_button"))
            {
                UiLeftButton.interactable = false;
            }
            else
            {
                UiLeftButton.onClick.AddListener(delegate() { mapManager.GONetworkManager.CallbackNoCommunication("callback_ui_left"); });
                if (dic.Contains("ui_left_text"))
                {
                    UiLeftButton.GetComponentInChildren<Text>().text = dic["ui_left_text"].ToString();
                }
            }

            if(!IsValidUi("is_valid_ui_right_button"))
            {
                UiRightButton.interactable = false;
            }
            else
            {
                UiRightButton.onClick.AddListener(delegate() { mapManager.GONetworkManager.CallbackUiRight(); });
                if (dic.Contains("ui_right_text"))
                {
                    UiRightButton.GetComponentInChildren<Text>().text = dic["ui_right_text"].ToString();
                }
            }

            // With the minimap disabled, the toggle is forced off and hidden. Otherwise it starts
            // in the state saved in GOParams.isMinimap.
            if (!mapManager.GOParams.isValidUiMinimap)
            {
                mapDetailToggle.isOn = false;
                mapDetailToggle.interactable = false;
                mapDetailToggle.gameObject.SetActive(false);
            }
            else
            {
                mapDetailToggle.isOn = mapManager.GOParams.isMinimap;
            }

            // Applies the toggle's starting state to the map window and minimap camera without
            // playing the open or close sound.
            ToggleMapDetail(false);

            if (!IsValidUi("is_valid_ui_highspeed_button"))
            {
                UiHighSpeedToggle.interactable = false;
                UiHighSpeedToggle.gameObject.SetActive(false);
            }

            if (MapUtil.CheckKey("ui_map_window_height"))
            {
                var originalSizeDelta = MapDetailAnim.GetComponent<RectTransform>().sizeDelta;
                MapDetailAnim.GetComponent<RectTransform>().sizeDelta = new Vector2(originalSizeDelta.x, (float)Convert.ToDouble(dic["ui_map_window_height"]));
            }

            if (dic.Contains("turn_text"))
            {
                SectorName.text = dic["turn_text"].ToString();
            }


            if (dic.Contains("at_check_point_text"))
            {
                CheckPointSector.text = dic["at_check_point_text"].ToString();
            }


            if (dic.Contains("hp_name"))
            {
                HpLabel.text = dic["hp_name"].ToString();
            }
            if (dic.Contains("ep_name"))
            {
                EpLabel.text = dic["ep_name"].ToString();
            }
            if (dic.Contains("exp_name"))
            {
                ExpLabel.text = dic["exp_name"].ToString();
            }

            if (dic.Contains("ui_cancel_text"))
            {
                UtilityCancelButton.transform.FindChild("Label").GetComponent<Text>().text = dic["ui_cancel_text"].ToString();
            }
            // The cancel button leaves recover mode: it hides the recover UI, clears the two-step
            // recover handler on UtilityButton, and rebuilds the button in its None state.
            UtilityCancelButton.onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_ng");
                RecoverToggle(false);
                UtilityButton.onClick.RemoveAllListeners();
                SetUtilityButton(UtilityStatus.None);

            });
            // The item labels double as storage. Each label is overwritten from "item2_num" to
            // "item5_num" when present, and then parsed back into ItemDic below.
            if (dic.Contains("item2_num"))
            {
                BronzeContainer.text = dic["item2_num"].ToString();
            }
            if (dic.Contains("item3_num"))
            {
                SilverContainer.text = dic["item3_num"].ToString();
            }
            if (dic.Contains("item4_num"))
            {
                GoldContainer.text = dic["item4_num"].ToString();
            }
            if (dic.Contains("item5_num"))
            {
                ComLinkContainer.text = dic["item5_num"].ToString();
            }
            // Every label must hold integer text at this point, either from the dictionary or as
            // set in the inspector, or Convert.ToInt32 throws FormatException. Initialize and
            // Parse add these four keys each time they run.
            mapManager.GOPlayer.ItemDic.Add(GOItem.ItemType.Bronze_Container, Convert.ToInt32(BronzeContainer.text));
            mapManager.GOPlayer.ItemDic.Add(GOItem.ItemType.Silver_Container, Convert.ToInt32(SilverContainer.text));
            mapManager.GOPlayer.ItemDic.Add(GOItem.ItemType.Gold_Container, Convert.ToInt32(GoldContainer.text));
            mapManager.GOPlayer.ItemDic.Add(GOItem.ItemType.ComLink_Container, Convert.ToInt32(ComLinkContainer.text));
            EnemyBattleSkipToggle.isOn = mapManager.GOParams.IsBattleSkip;
            if (dic.Contains("caution_hp_num"))
            {
                cautionHp = Convert.ToInt32(dic["caution_hp_num"].ToString());
            }
            if (dic.Contains("caution_hp_num_dj"))
            {
                dangerHp = Convert.ToInt32(dic["caution_hp_num_dj"].ToString());
            }

            if (MapUtil.CheckKey("recover_caution_text"))
            {
                RecoverCautionText.text = dic["recover_caution_text"].ToString();
            }

            // The floating HP-change label shows the fixed cost per move with a minus sign. For
            // example, an HpPlayNum of 5 shows "-5".
            HpEffectAnim.GetComponent<Text>().text = "-" + mapManager.GOParams.HpPlayNum.ToString();

            if (MapUtil.CheckKey("ui_enemy_turn"))
            {
                EnemyTurnText.text = dic["ui_enemy_turn"].ToString();
            }

            // Created here rather than at field initialization, so Goal's CheckPoint and
            // EncountTrader depend on Parse having run.
            confirmDialog = AlertDialog.Create();

            for (int i = 0; i < AttackCursorParent.childCount; i++)
            {
                // The inverse orthographic ratio keeps the cursors a constant on-screen size
                // however far the camera is zoomed. The same value is applied to every child.
                float scale = mapManager.MapCamera.GetOrthographicRatioInv();
                AttackCursorParent.GetChild(i).localScale = new Vector3(scale, scale, 1f);
            }
        }
        #endregion
        /// <summary>
        /// Plays the start sound and fills the sector banner. The banner is shown only when
        /// GOParams.isOpening is set.
        /// </summary>
        public override void GameStart()
        {
            base.GameStart();

            var param = mapManager.GOParams;
            var dic = param.VariableDic;

            MapSoundManager.Play("se_sys_tap_start");

            if (MapUtil.CheckKey("ui_sector") && MapUtil.CheckKey("sector_num"))
            {
                // Builds a rich-text title with the sector number in a size-30 span, for example
                // the "ui_sector" text followed by "<size=30>3</size>". Both keys must pass
                // CheckKey, or the title keeps its previous text.
                SectorStartAnim.transform.FindChild("Title").GetComponent<Text>().text = dic["ui_sector"].ToString() + " <size=30>" + dic["sector_num"].ToString() + "</size>";
            }
            // The banner subtitle is cleared when "at_check_point_text" is absent, so text from an
            // earlier run cannot linger.
            SectorStartAnim.transform.FindChild("Text").GetComponent<Text>().text = dic.Contains("at_check_point_text") ? dic["at_check_point_text"].ToString() : string.Empty;


            if (param.isOpening)


            {
                SectorStartAnim.gameObject.SetActive(true);
                SectorStartAnim.Play("Show");
            }
        }

        public void SetAvailableUtitlityButton(bool flag)
        {
            UtilityButton.interactable = flag;
        }

        /// <summary>
        /// Rebuilds the lower-left button for the given phase. It always removes the old listeners
        /// first, so only the handler for the current status responds.
        /// </summary>
        public void SetUtilityButton(UtilityStatus status)
        {
            UtilityButton.onClick.RemoveAllListeners();

            switch (status)
            {
                case UtilityStatus.None:
                    // At full HP there is nothing to recover, so the button is disabled and
                    // unlabelled. This branch never sets interactable back to true;
                    // SetAvailableUtitlityButton does that.
                    if (mapManager.GOParams.HpNow >= mapManager.GOParams.HpMax)
                    {
                        UtilityButton.interactable = false;
                       UtilityButtonLabel.text = string.Empty;
                    }
                    else
                    {
                        // Recovery takes two presses. The first press checks EP and, if EP is
                        // enough, enters recover mode and swaps in a confirm handler. The second
                        // press commits the recovery, ends the turn and reports status to the
                        // network manager. For example, with RecoverEpNum 20 and EpNow 15, the
                        // first press opens the EP-exhausted dialog instead.
                        UtilityButton.onClick.AddListener(delegate()
                        {
                            MapSoundManager.Play("se_event_join_me_cong");
                            if (mapManager.GOParams.EpNow >= mapManager.GOParams.RecoverEpNum)
                            {
                                RecoverToggle(true);
                                UtilityButton.onClick.RemoveAllListeners();
                                UtilityButton.onClick.AddListener(delegate()
                                {
                                    Debug.Log("スタミナ回復！！");
                                    UtilityButton.interactable = false;
                                    MapSoundManager.Play("se_forcebattle_recovery_up");
                                    RecoverUiAnim.Play("Hide");
                                    mapManager.GOParams.RecoverFlag = true;
                                    mapManager.GOPlayer.TurnEnd();
                                    mapManager.GONetworkManager.CallbackStatus();
                                });
                            }
                            else
                            {
                                UtilityButton.interactable = false;
                                ExaustEp();
                            }
                        });
                        // "ui_recover_text" is read without a presence check, so the dictionary
                        // must contain it whenever HP is below maximum.
                        UtilityButtonLabel.text = mapManager.GOParams.VariableDic["ui_recover_text"].ToString();
                    }
                    break;
                // While moving, one press ends the turn immediately and reports status. The button
                // disables itself first, so a double tap cannot end the turn twice.
                case UtilityStatus.Moving:
                    UtilityButton.onClick.AddListener(delegate()
                    {
                        MapSoundManager.Play("se_event_join_me_cong");
                        UtilityButton.interactable = false;
                        Debug.Log("TURN END");
                        mapManager.GOPlayer.TurnEnd();
                        mapManager.GONetworkManager.CallbackStatus();
                    });
                    // "ui_standby_text" is read without a presence check here and in the Limit
                    // case.
                    UtilityButtonLabel.text = mapManager.GOParams.VariableDic["ui_standby_text"].ToString();

                    break;
                case UtilityStatus.Limit:
                    UtilityButton.onClick.AddListener(delegate()
                    {
                    });
                    UtilityButtonLabel.text = mapManager.GOParams.VariableDic["ui_standby_text"].ToString();
                    break;
            }
        }

        /// <summary>
        /// Refreshes the gauges without the event flag, so the low-HP dialog can appear. It then
        /// recomputes attack cursors, re-enables the utility button and hides the enemy-turn
        /// banner.
        /// </summary>
        public void PlayerTurnStart()
        {
            this.UpdateDisplay(false);
            StartCoroutine(AttackTargetUpdate());
            SetAvailableUtitlityButton(true);
            EnemyTurnAnim.Play("Hide");
        }

        /// <summary>
        /// Players the turn end.
        /// </summary>
        public void PlayerTurnEnd()
        {
            // Hides only the cursors that are active, and clears the utility label so the next
            // phase can set its own.
            ResetAttackTarget();
            UtilityButtonLabel.text = string.Empty;
        }

        /// <summary>
        /// Used after a server round trip: it redraws the gauges, hides the recover cursor and
        /// resets the utility button to its None state from the new HP.
        /// </summary>
        public void UpdateCommunicate()
        {
            UpdateDisplay(false);
            RecoverCursorAnim.Play("Hide");
            SetUtilityButton(UtilityStatus.None);
        }

        /// <summary>
        /// Switches recover mode on or off. The cursor's visibility follows flag, while
        /// GOPlayer.RecoverToggle receives the inverse value.
        /// </summary>
        private void RecoverToggle(bool flag)
        {
            RecoverCursorAnim.gameObject.SetActive(flag);
            mapManager.GOPlayer.RecoverToggle(!flag);
            if (flag)
            {
                RecoverUiAnim.Play("Show");
                // The recover cursor tracks the player's transform through the UI camera, so it
                // stays over the player while the camera moves.
                RecoverCursorAnim.GetComponent<GOFollowUi>().Initialize(mapManager.GOCamera.UiCamera, mapManager.GOPlayer.transform, null, 0.1f);
            }
            else
            {
                RecoverUiAnim.Play("Hide");
            }
        }

        /// <summary>
        /// Called after a move: it redraws the gauges, switches the utility button to its end-turn
        /// role and refreshes the attack cursors for the new position.
        /// </summary>
        public void UpdateDisplayMove(bool isEvent = false)
        {
            UpdateDisplay(isEvent);
            SetUtilityButton(GOUiManager.UtilityStatus.Moving);
            StartCoroutine(AttackTargetUpdate());
        }

        /// <summary>
        /// isEvent is passed on to UpdateHp only, where it suppresses the low-HP dialog. The EP and
        /// EXP gauges are redrawn the same way in both cases.
        /// </summary>
        public void UpdateDisplay(bool isEvent = false)
        {
            UpdateHp(isEvent);
            UpdateEp();
            UpdateExp();



        }

        /// <summary>
        /// Does nothing when the move cost is zero. Rebind resets the animator so "ShowValue"
        /// starts from its first frame even if it is already playing.
        /// </summary>
        public void HpEffect()
        {
            if (mapManager.GOParams.HpPlayNum == 0) return;
            HpEffectAnim.Rebind();
            HpEffectAnim.Play("ShowValue");
        }

        /// <summary>
        /// Redraws the HP gauge and chooses the warning level. Both caution flags are cleared first
        /// and set again only in the danger band, so recovering above the threshold turns the
        /// warning off.
        /// </summary>
        private void UpdateHp(bool isEvent = false)
        {
            var param = mapManager.GOParams;

            HpValue.text = param.HpNow + " / " + param.HpMax;
            HpGauge.fillAmount = (float)param.HpNow / (float)param.HpMax;
            HpGaugeAnim.SetBool("isCaution", false);
            mapManager.GOPlayer.animator.SetBool("isCaution", false);

            mapManager.GOPlayer.UpdateHp();

            // Bands with the defaults: HP 25 is at or below dangerHp 30, so it gets yellow tips,
            // pinch music and caution animations. HP 40 only gets the caution text. HP 60 clears
            // the tip text.
            if (param.HpNow <= dangerHp)
            {
                if(param.VariableDic.Contains("caution_hp_text_dj"))
                {
                    TipsText.text = param.VariableDic["caution_hp_text_dj"].ToString();
                    TipsText.color = Color.yellow;
                }
                if(MapUtil.CheckKey("pinch_music_file"))
                {
                    MapSoundManager.Play(param.VariableDic["pinch_music_file"].ToString());
                }

                HpGaugeAnim.SetBool("isCaution", true);
                mapManager.GOPlayer.animator.SetBool("isCaution", true);
            }
            else if (param.HpNow <= cautionHp)
            {
                if (param.VariableDic.Contains("caution_hp_text"))
                {
                    TipsText.text = param.VariableDic["caution_hp_text"].ToString();
                }
            }
            else
            {
                TipsText.text = string.Empty;
            }

            // Opens the low-HP dialog when the next move would cost more HP than is left, unless
            // HP is already 0 or the update comes from an event. For example, with HpPlayNum 10,
            // an HpNow of 7 triggers it, while 0 or 12 does not.
            if (param.HpNow < param.HpPlayNum && param.HpNow != 0 && !isEvent)
            {
                ExaustHp();
            }
        }

        private void UpdateEp()
        {
            // Same float-division fill as HP, for example 45 of 60 gives 0.75.
            EpValue.text = mapManager.GOParams.EpNow + " / " + mapManager.GOParams.EpMax;
            EpGauge.fillAmount = (float)mapManager.GOParams.EpNow / (float)mapManager.GOParams.EpMax;
        }

        private void UpdateExp()
        {
            ExpValue.text = mapManager.GOParams.ExpNow + " / " + mapManager.GOParams.ExpMax;
            ExpGauge.fillAmount = (float)mapManager.GOParams.ExpNow / (float)mapManager.GOParams.ExpMax;
        }

        /// <summary>
        /// Blocks input and hides the map, then chooses the clear panel. A "goal_point" of "save"
        /// or "check" shows the checkpoint panel. Any other value, a missing key or a null value
        /// shows the plain clear panel.
        /// </summary>
        public void Goal()
        {
            Debug.Log("Arrive at Goal");

            MapSoundManager.Play("se_area_clear");
            DisplayMapDetail(false);

            #region 
           var dic = mapManager.GOParams.VariableDic;
            mapManager.GOParams.isInputBlock = true;
           if (dic.Contains("goal_point") && dic["goal_point"] != null)
            {
                string goalPoint = dic["goal_point"].ToString();
                switch (goalPoint)
                {
                    case "save":
                    case "check":
                        this.CheckPoint();
                        break;
                    default:
                        this.NoCheckPoint();
                        break;
                }
            }
            else
            {
                this.NoCheckPoint();
            }
            #endregion

        }

        /// <summary>
        /// Shows the popup for touching an enemy without enough HP. Input stays blocked until its
        /// negative button finishes hiding, or until the positive path hands control to the network
        /// callbacks.
        /// </summary>
        public void UnableAttack()
        {

            var dic = mapManager.GOParams.VariableDic;
            mapManager.GOParams.isInputBlock = true;
            string endButton = string.Empty;
            Text unableAttackText = this.HpUnsatisfiedAnim.transform.FindChild("Text").GetComponent<Text>();
            Text BottomText = this.HpUnsatisfiedAnim.transform.FindChild("ButtonContainer/ButtonNegative/Label").GetComponent<Text>();
            Text RecoverText = this.HpUnsatisfiedAnim.transform.FindChild("ButtonContainer/ButtonPositive/Label").GetComponent<Text>();

        #region change_button
            DisplayMapDetail(false);
            // Evaluated once when the popup opens. The positive button's label and its click
            // handler both use this captured value, even if EP changes while the popup is shown.
            bool isEpEnough = mapManager.GOParams.EpNow >= mapManager.GOParams.RecoverEpNum;
          

            if (MapUtil.CheckKey("ui_cancel_text"))
            {
                endButton = dic["ui_cancel_text"].ToString();
            }

            unableAttackText.text = dic.Contains("dialog_unable_battle_text") ? dic["dialog_unable_battle_text"].ToString() : string.Empty;
            BottomText.text = endButton;
        if (isEpEnough)
            {
                RecoverText.text = dic.Contains("ui_recover_text") ? dic["ui_recover_text"].ToString() : string.Empty;
            }
            else
            {
                RecoverText.text = dic.Contains("ui_next_text") ? dic["ui_next_text"].ToString() : string.Empty;
            }
            Button topButton = this.HpUnsatisfiedAnim.transform.FindChild("ButtonContainer/ButtonNegative").GetComponent<Button>();
        　　Button recoverButton = this.HpUnsatisfiedAnim.transform.FindChild("ButtonContainer/ButtonPositive").GetComponent<Button>();

            topButton.interactable = true;
            recoverButton.interactable = true;
            #endregion

            // Listeners are cleared before new ones are added, because this popup can open many
            // times in one scene and the handlers capture values from this call.
            topButton.onClick.RemoveAllListeners();
       　　topButton.onClick.AddListener(delegate()
            {
                topButton.interactable = false;
                recoverButton.interactable = false;
                MapSoundManager.Play("se_sys_menu_entr");

                ScreenAnim.Rebind();
                ScreenAnim.Play("Hide");

                // Input is released only after MapUtil.WaitAnimation reports the "Hide" state of
                // HpUnsatisfiedAnim, with 0.95f passed as its last argument.
                StartCoroutine(MapUtil.WaitAnimation(HpUnsatisfiedAnim, "Hide", delegate()
                {
                    mapManager.GOParams.isInputBlock = false;
                }, 0.95f));
            });

            recoverButton.onClick.RemoveAllListeners();
            recoverButton.onClick.AddListener(delegate()
            {
                topButton.interactable = false;
                recoverButton.interactable = false;
                MapSoundManager.Play("se_sys_menu_entr");
                // With enough EP, this takes the same recovery path as the utility button: set
                // RecoverFlag, end the turn, clear queued move points and report status. Without
                // enough EP, it goes straight to CallbackEpEnd, and the popup and input block stay
                // as they are.
                if (isEpEnough)
                {
                    Debug.Log("CALLBACK RECOVER");
                    mapManager.GOParams.RecoverFlag = true;
                    mapManager.GOPlayer.TurnEnd();
                    mapManager.GOPlayer.MovePointClear();
                    mapManager.GONetworkManager.CallbackStatus();

                    HpUnsatisfiedAnim.Rebind();

                    HpUnsatisfiedAnim.Play("Hide");

                    DisplayMapDetail(true);
                }
                else
                {
                　　 mapManager.GONetworkManager.CallbackEpEnd();
                }
            });

            ScreenAnim.Play("Show");
            HpUnsatisfiedAnim.gameObject.SetActive(true);
            HpUnsatisfiedAnim.Play("Show");
        }

        /// <summary>
        /// Fills the checkpoint-clear panel and wires its escape and continue buttons through the
        /// shared confirm dialog. Several keys are read without presence checks, including
        /// "caution_text", "caution_text2", "hp_name", "ui_escape_text", "ui_next_text",
        /// "ui_continue_text" and "ui_cancel_text".
        /// </summary>
        private void CheckPoint()
        {
            var variableDic = mapManager.GOParams.VariableDic;

           #region show ui

            Transform detail = SectorClearCheckPointAnim.transform.FindChild("Detail/DetailContainer");
            detail.FindChild("TitleContainer/Text").GetComponent<Text>().text = variableDic["caution_text"].ToString();
            detail.FindChild("ParamContainer/Text").GetComponent<Text>().text = variableDic["caution_text2"].ToString();
            // Item counts come from GOPlayer.ItemDic rather than the labels, so they reflect items
            // collected during the sector.
            detail.FindChild("ParamContainer/Container/ItemContainer/Bronze/Text").GetComponent<Text>().text = " × " + mapManager.GOPlayer.ItemDic[GOItem.ItemType.Bronze_Container].ToString();
            detail.FindChild("ParamContainer/Container/ItemContainer/Silver/Text").GetComponent<Text>().text = " × " + mapManager.GOPlayer.ItemDic[GOItem.ItemType.Silver_Container].ToString();
            detail.FindChild("ParamContainer/Container/ItemContainer/Gold/Text").GetComponent<Text>().text = " × " + mapManager.GOPlayer.ItemDic[GOItem.ItemType.Gold_Container].ToString();

            detail.FindChild("ParamContainer/Container/VanishItemContainer/Hp").GetComponent<Text>().text = variableDic["hp_name"].ToString();
            detail.FindChild("ParamContainer/Container/VanishItemContainer/HpValue").GetComponent<Text>().text = mapManager.GOParams.HpMax+" --> " ;
            // Shows the current ComLink count with "--> 0", for example "3 --> 0". The HP line
            // above shows the maximum followed by "-->" with no target value.
            detail.FindChild("ParamContainer/Container/VanishItemContainer/ComLinkValue").GetComponent<Text>().text = mapManager.GOPlayer.ItemDic[GOItem.ItemType.ComLink_Container].ToString()+" --> 0";

            detail.FindChild("ParamContainer/Container/ButtonReturn/Label").GetComponent<Text>().text = variableDic["ui_escape_text"].ToString();
            detail.FindChild("ButtonNext/Label").GetComponent<Text>().text = variableDic["ui_next_text"].ToString();


            // Escape and continue both reuse confirmDialog and differ only in their Detail text
            // and negative button. Detail is assigned only when its dialog key exists.
            detail.FindChild("ParamContainer/Container/ButtonReturn").GetComponent<Button>().onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_menu_entr");
                if (variableDic.Contains("dialog_escape_text"))
                {
                    confirmDialog.Detail = variableDic["dialog_escape_text"].ToString();
                }
                confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, variableDic["ui_escape_text"].ToString(), delegate()
                {
                    confirmDialog.Hide();
                    mapManager.GONetworkManager.CallbackEscape();
                });
                confirmDialog.Show();
            });

            detail.FindChild("ButtonNext").GetComponent<Button>().onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_menu_entr");
                if (variableDic.Contains("dialog_continue_text"))
                {
                    confirmDialog.Detail = variableDic["dialog_continue_text"].ToString();
                }
                confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, variableDic["ui_continue_text"].ToString(), delegate()
                {
                    confirmDialog.Hide();
                    mapManager.GONetworkManager.CallbackNext();
                });
                confirmDialog.Show();
            });

            // The positive button on this dialog only closes it, leaving the panel for another
            // choice. The neutral button is turned off and the close button is disabled, so only
            // the two configured buttons remain.
            confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, variableDic["ui_cancel_text"].ToString(), delegate()
            {
                confirmDialog.Hide();
            });
            confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty);
            confirmDialog.CloseButtonEnabled = false;
            SectorClearCheckPointAnim.gameObject.SetActive(true);
            SectorClearCheckPointAnim.Play("Show");
            #endregion
        }

        /// <summary>
        /// Plain sector clear: one next button that plays a sound and calls CallbackNext.
        /// </summary>
        private void NoCheckPoint()
        {
            var variableDic = mapManager.GOParams.VariableDic;

           #region show
            Transform detail = SectorClearAnim.transform.FindChild("Detail/DetailContainer");
            detail.FindChild("ButtonNext/Label").GetComponent<Text>().text = variableDic["ui_next_text"].ToString();
            detail.FindChild("ButtonNext").GetComponent<Button>().onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_menu_entr");
                    mapManager.GONetworkManager.CallbackNext();
            });
            SectorClearAnim.gameObject.SetActive(true);
            SectorClearAnim.Play("Show");
            #endregion
        }
        /// <summary>
        /// Shows the defeat panel and blocks input. The next button disables itself before
        /// CallbackHpEnd, so a second tap does not send the callback again.
        /// </summary>
        public void Lose()
        {
        #region field
            var variableDic = mapManager.GOParams.VariableDic;
            mapManager.GOParams.isInputBlock = true;
            Transform detail = LoseAnim.transform.FindChild("Detail/DetailContainer");
            #endregion　

        #region show_ui
            detail.FindChild("TitleContainer/Text").GetComponent<Text>().text = variableDic["lose_text"].ToString();
            detail.FindChild("ButtonNext/Label").GetComponent<Text>().text = variableDic["ui_next_text"].ToString();
            Button nextButton = detail.FindChild("ButtonNext").GetComponent<Button>();
            nextButton.onClick.AddListener(delegate()
            {
                nextButton.interactable = false;
                MapSoundManager.Play("se_sys_menu_entr");
                mapManager.GONetworkManager.CallbackHpEnd();

            });
            #endregion

            #region sound and animation
            MapSoundManager.Play("bg_carbon_freeze_2");
            // The lose jingle plays through a coroutine using the arguments 1f and false, while
            // the background track above starts at once.
            StartCoroutine(MapSoundManager.PlaySoundAsync("se_battle_lose_letter", 1f, false));


            // Hides the enemy-turn banner in case defeat happens during the enemy phase, then
            // shows the overlay and the panel.
            EnemyTurnAnim.Play("Hide");
            ScreenAnim.Play("Show");

            LoseAnim.gameObject.SetActive(true);
            LoseAnim.Play("Show");
            #endregion
        }

        /// <summary>
        /// Shared exhaustion dialog: it blocks input, resets the dialog, fills the text from
        /// textKey and labels the positive button with the localized "UNITY_CLIENT_NEXT". Cancel
        /// closes everything, re-enables the utility button and releases input. Confirm disables
        /// both buttons and invokes callback, leaving input blocked for the callback to handle.
        /// </summary>
        protected virtual void ExaustCommon(string titleKey, string textKey, UnityEngine.Events.UnityAction callback)
        {
            #region field
            var variableDic = mapManager.GOParams.VariableDic;
            mapManager.GOParams.isInputBlock = true;
            #endregion

            DisplayMapDetail(false);

            // ResetExaustDialog runs before listeners are added, so the dialog state set up by
            // earlier calls does not carry into this one.
            ResetExaustDialog();

            if (MapUtil.CheckKey(textKey))
            {
                ExaustSentenceText.text = variableDic[textKey].ToString();
            }

            ExaustPositiveButtonLabel.text = LocalizationManager.Instance.GetValue("UNITY_CLIENT_NEXT", false, "Undefined");
            if (MapUtil.CheckKey("ui_cancel_text"))
            {
                ExaustNegativeButtonLabel.text = variableDic["ui_cancel_text"].ToString();
            }

            ExaustNegativeButton.onClick.AddListener(delegate
            {
                ExaustNegativeButton.interactable = false;
                ExaustPositiveButton.interactable = false;
                UtilityButton.interactable = true;
                MapSoundManager.Play("se_sys_menu_entr");

                ExaustAnim.Rebind();
                ExaustAnim.Play("Hide");

                ScreenAnim.Rebind();
                ScreenAnim.Play("Hide");

                mapManager.GOParams.isInputBlock = false;
            });
            ExaustPositiveButton.onClick.AddListener(delegate()
            {
                ExaustNegativeButton.interactable = false;
                ExaustPositiveButton.interactable = false;
                MapSoundManager.Play("se_sys_menu_entr");
                callback();
               
            });

            ScreenAnim.Play("Show");
            ExaustAnim.gameObject.SetActive(true);
            ExaustAnim.Play("Show");
        }

       /// <summary>
       /// Low-HP version of the exhaustion dialog. The negative button sends "callback_ui_left" and
       /// hides the dialog. The positive button either recovers or ends on lack of EP, depending on
       /// isEpEnough, which is captured when the dialog opens.
       /// </summary>
       public void ExaustHp()
        {
            #region field？
            var variableDic = mapManager.GOParams.VariableDic;
            mapManager.GOParams.isInputBlock = true;
            #endregion

            DisplayMapDetail(false);

            ResetExaustDialog();
            
            bool isEpEnough = mapManager.GOParams.EpNow >= mapManager.GOParams.RecoverEpNum;

            if (MapUtil.CheckKey("caution_hp_text_out"))
            {
                ExaustSentenceText.text = variableDic["caution_hp_text_out"].ToString();
                Debug.LogError("dfdf " + (variableDic["caution_hp_text_out"].ToString()));
            }

            // The negative button takes the right-button label even though its click sends the
            // left-button callback.
            if (MapUtil.CheckKey("ui_right_text"))   
            {
                ExaustNegativeButtonLabel.text = variableDic["ui_right_text"].ToString();
            }

            if (isEpEnough)
            {
                if (MapUtil.CheckKey("ui_recover_text"))
                {
                    ExaustPositiveButtonLabel.text = variableDic["ui_recover_text"].ToString();
                }
            }
            else
            {
                if (MapUtil.CheckKey("ui_next_text"))
                {
                    ExaustPositiveButtonLabel.text = variableDic["ui_next_text"].ToString();
                }
            }

            ExaustNegativeButton.onClick.AddListener(delegate
            {
                ExaustNegativeButton.interactable = false;
                ExaustPositiveButton.interactable = false;
                MapSoundManager.Play("se_sys_menu_entr");
                mapManager.GONetworkManager.CallbackNoCommunication("callback_ui_left");

                ExaustAnim.Rebind();
                ExaustAnim.Play("Hide");

            });
            ExaustPositiveButton.onClick.AddListener(delegate()
            {
                ExaustNegativeButton.interactable = false;
                ExaustPositiveButton.interactable = false;
                MapSoundManager.Play("se_sys_menu_entr");

                // The recovery sequence matches UnableAttack: set RecoverFlag, end the turn, clear
                // move points, report status, then hide the dialog and restore the map view.
                if (isEpEnough)
                {
                    Debug.Log("CALLBACK RECOVER");
                    mapManager.GOParams.RecoverFlag = true;
                    mapManager.GOPlayer.TurnEnd();
                    mapManager.GOPlayer.MovePointClear();
                    mapManager.GONetworkManager.CallbackStatus();

                    ExaustAnim.Rebind();
                    ExaustAnim.Play("Hide");

                    DisplayMapDetail(true);
                }
                else
                {
                    mapManager.GONetworkManager.CallbackEpEnd();
                }
                
            });

            ScreenAnim.Play("Show");
            ExaustAnim.gameObject.SetActive(true);
            ExaustAnim.Play("Show");
        }
        #region abstract or override methods

        /// <summary>
        /// Opens the shared dialog with the "energy_points" text. Confirming reports EP exhaustion
        /// to the server.
        /// </summary>
        public override void ExaustEp()
        {
            ExaustCommon(string.Empty,"energy_points", delegate()
            {
                mapManager.GONetworkManager.CallbackEpEnd();
            },true);
        }

        /// <summary>
        /// Opens the shared dialog with the "battle_points" text. Confirming reports BP exhaustion.
        /// TypeMaxAttack reaches this when a max attack is chosen with BpNow below 2.
        /// </summary>
        public override void ExaustBp()
        {
            ExaustCommon(string.Empty, "battle_points", delegate()
            {
                mapManager.GONetworkManager.CallbackBpEnd();
            });
        }

        #endregion

        /// <summary>
        /// Inactive cursors are skipped because playing an animator on an inactive object has no
        /// effect.
        /// </summary>
        public void ResetAttackTarget()
        {
            for (int i = 0; i < AttackCursorParent.childCount; i++)
            {
                if (!AttackCursorParent.GetChild(i).gameObject.activeInHierarchy) continue;
                AttackCursorParent.GetChild(i).GetComponent<Animator>().Play("Hide");
            }
        }

        /// <summary>
        /// Coroutine that rebuilds the attack cursors. It hides all of them, asks the player for
        /// nearby targets and stops if there are none. It waits one frame before showing cursors,
        /// and shows none at 5 HP or less.
        /// </summary>
        public IEnumerator AttackTargetUpdate()
        {
            var targetList = mapManager.GOPlayer.SearchAround();
            for (int i = 0; i < AttackCursorParent.childCount; i++)
            {
                AttackCursorParent.GetChild(i).GetComponent<Animator>().Play("Hide");
            }
            if (targetList == null || targetList.Count < 1) yield break;
            yield return 0;
            Debug.Log("ATU child: " + AttackCursorParent.childCount + " listcount: " + targetList.Count);

            if (mapManager.GOParams.HpNow <= 5) yield break;

            MapSoundManager.Play("se_mc_letter_a");
            // Cursor i follows target i, up to whichever count is smaller, and the loop stops at
            // the first null entry. For example, 3 cursor children and 5 targets show 3 cursors,
            // and later targets get none.
            for (int i = 0; i < AttackCursorParent.childCount && i < targetList.Count; i++)
            {
                if (targetList[i] == null) break;
                AttackCursorParent.GetChild(i).gameObject.SetActive(true);
                AttackCursorParent.GetChild(i).GetComponent<Animator>().Play("Show");
                AttackCursorParent.GetChild(i).GetComponent<GOFollowUi>().Initialize(mapManager.GOCamera.UiCamera, targetList[i].transform, null, 0.1f);
            }
        }

        /// <summary>
        /// Plays the slide cursor from source to target. Once WaitAnimation reports its "Show"
        /// state, with 0.2f passed as the last argument, the cursor is hidden and the turn manager
        /// ends the turn. Ending the turn therefore waits for the animation.
        /// </summary>
        public void Attack(GameObject sourceObj, GameObject targetObj)
        {
            SlideAttackCursor.gameObject.SetActive(true);
            SlideAttackCursor.GetComponent<GOFollowUi>().Initialize(mapManager.GOCamera.UiCamera, targetObj.transform, sourceObj.transform, 0.1f);
            StartCoroutine(MapUtil.WaitAnimation(SlideAttackCursor.GetComponent<Animator>(),
            "Show", delegate()
            {
                SlideAttackCursor.GetComponent<Animator>().Play("Hide");
                mapManager.GOTurnManager.EndTurn();
            }, 0.2f));
        }

        /// <summary>
        /// Copies every count from GOPlayer.ItemDic back into the four container labels. Keys other
        /// than the four container types are ignored.
        /// </summary>
        public void GetItem()
        {
            foreach (KeyValuePair<GOItem.ItemType, int> pair in mapManager.GOPlayer.ItemDic)
            {
                switch (pair.Key)
                {
                    case GOItem.ItemType.Bronze_Container:
                        BronzeContainer.text = pair.Value.ToString();
                        break;
                    case GOItem.ItemType.Silver_Container:
                        SilverContainer.text = pair.Value.ToString();
                        break;
                    case GOItem.ItemType.Gold_Container:
                        GoldContainer.text = pair.Value.ToString();
                        break;
                    case GOItem.ItemType.ComLink_Container:
                        ComLinkContainer.text = pair.Value.ToString();
                        break;
                    default:
                        break;
                }
            }
        }
        #region encount_enemy

        /// <summary>
        /// Opens the enemy panel. It hides the map view, switches music when "change_music_file" is
        /// non-empty, fills the enemy info and picks the single-button or the normal/max layout
        /// from MaxAttackEnemyFlag. ToggleBattleUi runs last, so the skip setting decides which
        /// buttons are visible.
        /// </summary>
        public void EncountEnemy(GOEnemy enemy)
        {
            MapSoundManager.Play("se_fusion_1stflick");
            MapSoundManager.Play("se_forcebattle_logo_01");
            MapSoundManager.Play("se_battle_win");
            MapSoundManager.Play("se_start_error");
            var dic = mapManager.GOParams.VariableDic;

            DisplayMapDetail(false);

            if (MapUtil.CheckKey("change_music_file") && !dic["change_music_file"].ToString().Equals(string.Empty))
            {
                MapSoundManager.Play(dic["change_music_file"].ToString());
            }

            #region animation
            ScreenEnemyAnim.Rebind();
            ScreenEnemyAnim.Play("Show");
            #endregion

            #region  show_ui

            enemyInfo.Name.text = enemy.Name;

            if (MapUtil.CheckKey("ene_lvl_text"))
            {
                enemyInfo.Lvl.text = dic["ene_lvl_text"].ToString();
            }
            enemyInfo.LvlValue.text = enemy.Lvl;

            if (MapUtil.CheckKey("ene_cost_text"))
            {
                enemyInfo.Capacity.text = dic["ene_cost_text"].ToString();
            }
            enemyInfo.CapacityValue.text = enemy.Capacity;
            enemyInfo.Comment.text = enemy.EncountComment;


            if (MapUtil.CheckKey("battle_skip_text"))
            {
                enemyInfo.SkipText.text = dic["battle_skip_text"].ToString();
            }
            enemyInfo.ToggleSkip.isOn = mapManager.GOParams.IsBattleSkip;

            enemyInfo.SkipUiObject.SetActive(mapManager.MapParams.IsValidSkipUi);

            if (enemy.imageTexture != null)
            {
                // The sprite covers the whole texture with its pivot at the bottom-left corner. If
                // the enemy has no texture, the card keeps the sprite from the previous encounter.
                Sprite _sprite = Sprite.Create(enemy.imageTexture, new Rect(0, 0, enemy.imageTexture.width, enemy.imageTexture.height), Vector2.zero);
                enemyInfo.Card.sprite = _sprite;
            }
            #endregion

            if (mapManager.GOParams.MaxAttackEnemyFlag)
            {
                TypeMaxAttackEnemy(enemy);
            }
            else
            {
                TypeNormalAttackEnemy(enemy);
            }

            EnemyInfoAnim.gameObject.SetActive(true);
            EnemyInfoAnim.Play("EnemyShow");
            ToggleBattleUi(enemyInfo);
        }

        /// <summary>
        /// 通常攻撃のみの場合の処理
        /// </summary>
        /// <param name="enemy">敵パラメータ</param>
        private void TypeNormalAttackEnemy(GOEnemy enemy)
        {
            TypeNormalAttack(enemy, enemyInfo);

            #region attack buttons

            enemyInfo.ButtonBattleLabel.text = mapManager.GOParams.VariableDic.Contains("ui_battle_text") ? mapManager.GOParams.VariableDic["ui_battle_text"].ToString() : string.Empty;
            #endregion
        }

        /// <summary>
        /// Single-button layout: the normal/max container is hidden and the battle button is
        /// re-enabled and rewired for this enemy. One press disables it, restores the map view if
        /// the toggle is on and starts a normal attack.
        /// </summary>
        private void TypeNormalAttack(GOEnemy enemy, BattleUi battleUi)
        {
            battleUi.ButtonBattle.gameObject.SetActive(true);
            battleUi.ButtonContainer.SetActive(false);

            battleUi.ButtonBattle.onClick.RemoveAllListeners();
            battleUi.ButtonBattle.interactable = true;
            battleUi.ButtonBattle.onClick.AddListener(delegate()
            {
                battleUi.ButtonBattle.interactable = false;
                MapSoundManager.Play("se_sys_tap_start_btl");

                if (mapDetailToggle.isOn)
                {
                    DisplayMapDetail(true);
                }

                AttackEnemy(enemy, false);
            });
        }

        /// <summary>
        /// 最大攻撃があるときの処理
        /// </summary>
        /// <param name="enemy">敵パラメータ</param>
        private void TypeMaxAttackEnemy(GOEnemy enemy)
        {
            enemyInfo.ButtonJumpLabel.text = mapManager.GOParams.VariableDic.Contains("ui_battle_text") ? mapManager.GOParams.VariableDic["ui_battle_text"].ToString() : string.Empty;
            enemyInfo.ButtonJumpText.text = string.Empty;

            TypeMaxAttack(enemy, enemyInfo);
        }

        /// <summary>
        /// Normal/max layout. Labels come from optional keys, and the BP gauge appears only when
        /// both "bp_now" and "bp_max" exist; otherwise its parent object is hidden. All three
        /// attack buttons are re-enabled, and their old listeners are cleared before this enemy's
        /// handlers are added.
        /// </summary>
        private void TypeMaxAttack(GOEnemy enemy, BattleUi battleUi)
        {
            var dic = mapManager.GOParams.VariableDic;

            battleUi.ButtonContainer.SetActive(true);
            battleUi.ButtonBattle.gameObject.SetActive(false);

            battleUi.ButtonNormalLabel.text = dic.Contains("command_battle_normal") ? dic["command_battle_normal"].ToString() : string.Empty;
            battleUi.ButtonNormalText.text = dic.Contains("attack_normal_text") ? dic["attack_normal_text"].ToString() : string.Empty;
            battleUi.ButtonMaxLabel.text = dic.Contains("command_battle_max") ? dic["command_battle_max"].ToString() : string.Empty;
            battleUi.ButtonMaxText.text = dic.Contains("attack_max_text") ? dic["attack_max_text"].ToString() : string.Empty;
            if (dic.Contains("bp_now") && dic.Contains("bp_max"))
            {
                battleUi.BpGaugeText.text = mapManager.GOParams.BpNow + "/" + mapManager.GOParams.BpMax;
                battleUi.BpGaugeFill.fillAmount = (float)mapManager.GOParams.BpNow / (float)mapManager.GOParams.BpMax;
            }
            else
            {
                battleUi.BpGaugeFill.transform.parent.gameObject.SetActive(false);
            }

            #region attack buttons

            battleUi.ButtonJump.interactable = true;
            battleUi.ButtonNormal.interactable = true;
            battleUi.ButtonMax.interactable = true;


            battleUi.ButtonJump.onClick.RemoveAllListeners();
            battleUi.ButtonNormal.onClick.RemoveAllListeners();
            battleUi.ButtonMax.onClick.RemoveAllListeners();

            // The jump button starts a normal attack without restoring the map view or disabling
            // the utility button, unlike the normal button below.
            battleUi.ButtonJump.onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_menu_entr");
                AttackEnemy(enemy, false);
            });
            battleUi.ButtonNormal.onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_tap_start_btl");

                if (mapDetailToggle.isOn)
                {
                    DisplayMapDetail(true);
                }

                AttackEnemy(enemy, false);
                SetAvailableUtitlityButton(false);
            });
            battleUi.ButtonMax.onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_tap_start_btl");

                // A max attack needs at least 2 BP. With BP 1, the map view is restored and the
                // BP-exhausted dialog opens instead of an attack.
                if (mapManager.GOParams.BpNow >= 2)
                {
                    if (mapDetailToggle.isOn)
                    {
                        DisplayMapDetail(true);
                    }

                    AttackEnemy(enemy, true);
                    SetAvailableUtitlityButton(false);
                }
                else
                {
                    if (mapDetailToggle.isOn)
                    {
                        DisplayMapDetail(true);
                    }

                    MapSoundManager.Play("se_sys_menu_entr");
                    ExaustBp();
                }
            });
            // The handler ignores the toggle's new value and re-reads GOParams.IsBattleSkip. The
            // visible buttons change only after that parameter has been updated elsewhere.
            battleUi.ToggleSkip.onValueChanged.AddListener(delegate(bool flag)
            {
                ToggleBattleUi(battleUi);
            });
            #endregion
            ToggleBattleUi(battleUi);
        }

        /// <summary>
        /// With skip on, the normal and max buttons' parents are shown and jump is hidden. With
        /// skip off, only jump is shown. Each button's parent object is switched, so any labels
        /// under it switch too.
        /// </summary>
        private void ToggleBattleUi(BattleUi battleUi)
        {
            if (mapManager.GOParams.IsBattleSkip)
            {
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

        /// <summary>
        /// Disables all three attack buttons before sending the battle to the server, so repeated
        /// taps cannot send the battle twice. The player's turn is ended first.
        /// </summary>
        private void AttackEnemy(GOEnemy enemy, bool isMaxAttack)
        {
            Debug.Log("is max Attack : " + isMaxAttack);
            enemyInfo.ButtonJump.interactable = false;
            enemyInfo.ButtonNormal.interactable = false;
            enemyInfo.ButtonMax.interactable = false;

            mapManager.GOPlayer.TurnEnd();
            mapManager.GONetworkManager.CallbackBattle(enemy.point, isMaxAttack);

            // This branch reads mapManager.MapParams.IsBattleSkip. When it is set, the enemy
            // overlay and panel close here; otherwise they stay open after the attack.
            if (mapManager.MapParams.IsBattleSkip)
            {
                ScreenEnemyAnim.Rebind();
                ScreenEnemyAnim.Play("Hide");
                EnemyInfoAnim.Play("Hide");

                if (mapDetailToggle.isOn)
                {
                    DisplayMapDetail(true);
                }
            }
        }

        public void EnemyTurn()
        {
            EnemyTurnAnim.gameObject.SetActive(true);
            EnemyTurnAnim.Play("Show");
        }
        #endregion

        #region encount_trader
        /// <summary>
        /// Opens the trader panel. The accept button sends CallbackEvent. The decline button opens
        /// confirmDialog, whose negative button cancels the event and closes the dialog, while its
        /// positive button only closes the dialog. Both button labels are empty when their keys are
        /// missing.
        /// </summary>
        public void EncountTrader(GOTrader trader)
        {

            MapSoundManager.Play("se_gacha_letter_hr");
            MapSoundManager.Play("se_sys_window_opn");

            DisplayMapDetail(false);

            var dic = mapManager.GOParams.VariableDic;
            if (trader.imageTexture != null)
            {
                Sprite _sprite = Sprite.Create(trader.imageTexture, new Rect(0, 0, trader.imageTexture.width, trader.imageTexture.height), Vector2.zero);
                traderInfo.Card.sprite = _sprite;
            }

            string positive = string.Empty;
            string negative = string.Empty;

            if (MapUtil.CheckKey("trader_header_text"))
            {
                traderInfo.HeaderText.text = dic["trader_header_text"].ToString();
            }

            if (MapUtil.CheckKey("trader_comment"))
            {
                traderInfo.Comment.text = dic["trader_comment"].ToString();
            }

            if (MapUtil.CheckKey("ui_trader_text"))
            {
                positive = dic["ui_trader_text"].ToString();
            }
            if (MapUtil.CheckKey("ui_trader_cancel_text"))
            {
                negative = dic["ui_trader_cancel_text"].ToString();
            }

            traderInfo.ButtonPositiveLabel.text = positive;
            traderInfo.ButtonNegativeLabel.text = negative;

            if (MapUtil.CheckKey("dialog_trader_text"))
            {
                confirmDialog.Detail = dic["dialog_trader_text"].ToString();
            }
            confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(true, negative.ToString(), delegate()
            {
                mapManager.GONetworkManager.CallbackEventCancel();
                confirmDialog.Hide();
            });
            // "ui_cancel_text" is read without a presence check, so the trader flow needs that
            // key.
            confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, dic["ui_cancel_text"].ToString(), delegate()
            {
                confirmDialog.Hide();
            });
            confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty);
            confirmDialog.CloseButtonEnabled = false;

            // Earlier trade handlers are removed before the new one is added.
            traderInfo.ButtonPositive.onClick.RemoveAllListeners();
            traderInfo.ButtonPositive.onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_check");
                MapSoundManager.Play("se_sys_ok");
                Debug.Log("TRADEr OK!!");
                mapManager.GONetworkManager.CallbackEvent();
            });
            traderInfo.ButtonNegative.onClick.AddListener(delegate()
            {
                MapSoundManager.Play("se_sys_check");
                MapSoundManager.Play("se_sys_ok");
                Debug.Log("TRADER CANCEL!!");
                confirmDialog.Show();
            });


            TraderInfoAnim.gameObject.SetActive(true);
            TraderInfoAnim.Play("Show");
        }

        #endregion

        /// <summary>
        /// Applies the toggle state to both the map window and the minimap camera, with an open or
        /// close sound unless isSound is false.
        /// </summary>
        public void ToggleMapDetail(bool isSound = true)
        {
            if (mapDetailToggle.isOn)
            {
                if (isSound)
                { 
                MapSoundManager.Play("se_sys_window_opn");
                }

                MapDetailAnim.gameObject.SetActive(true);
                MiniMapCameraAnim.gameObject.SetActive(true);
            }
            else
            {
                if (isSound)
                {
                    MapSoundManager.Play("se_sys_window_cls");
                }

                MiniMapCameraAnim.gameObject.SetActive(false);
                MapDetailAnim.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows or hides the map window and minimap camera without sound and without looking at
        /// the toggle. Dialogs use it to clear the view and to restore it.
        /// </summary>
        private void DisplayMapDetail(bool flag)
        {
            MapDetailAnim.gameObject.SetActive(flag);
            MiniMapCameraAnim.gameObject.SetActive(flag);
        }

        /// <summary>
        /// Copies the battle-skip toggle into GOParams.IsBattleSkip, which ToggleBattleUi and the
        /// enemy panel's skip toggle read.
        /// </summary>
        public void ToggleEnemyBattleSkip()
        {
            MapSoundManager.Play("se_sys_menu_opn");
            mapManager.GOParams.IsBattleSkip = EnemyBattleSkipToggle.isOn;
        }

        /// <summary>
        /// Lets the camera take input only while the camera-control toggle is on.
        /// </summary>
        public void ToggleCameraControl()
        {
            mapManager.GOCamera.CanControl = CameraControlToggle.isOn;
        }
        /// <summary>
        /// Inspector-serialized references for a battle panel. TypeNormalAttack, TypeMaxAttack and
        /// ToggleBattleUi work on any instance of it.
        /// </summary>
        [System.Serializable]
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
        }

        /// <summary>
        /// Adds enemy details and the card image to the battle controls. The enemyInfo field holds
        /// the single instance that EncountEnemy fills.
        /// </summary>
        [System.Serializable]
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
        /// Because this is a struct, traderInfo holds its own copy of these references. Writing
        /// through the field, as EncountTrader does, changes the components themselves.
        /// </summary>
        [System.Serializable]
        public struct TraderInfo
        {
            public Text Comment;
            public Text HeaderText;
            public Text ButtonPositiveLabel;
            public Text ButtonNegativeLabel;
            public Button ButtonPositive;
            public Button ButtonNegative;
            public Image Card;
        }

        /// <summary>
        /// Role of the lower-left button for SetUtilityButton: None offers recovery, Moving ends
        /// the turn, and Limit shows the standby label.
        /// </summary>
        public enum UtilityStatus
        {
            None,
            Moving,
            Limit
        }
    }
}
