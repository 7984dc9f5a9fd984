/*
 * Base UI controller for a map scene, holding inspector-assigned references to the header, player
 * gauges, enemy and boss panels and the dialogs. Initialize seeds the high-speed toggle, the
 * shared button paddings and the boss-stock badge. After that, values in MapParams drive the EP,
 * EXP, credit and level display. The exhaust, error, goal and level-up dialogs share the
 * ScreenAnim overlay and the input buttons. They clear old listeners, fill in text from
 * VariableDic keys or localization, and play Show; their buttons disable themselves and hand off
 * to callbacks, often on the network manager. Connect and Disconnect set the communication flag
 * and the loading icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Localizations;

namespace Jalvabex.MapBase
{
    public abstract class MapUiManager<T> : MapBase<T> where T : MapManager<T>
    {
        /// <summary>
        /// These paddings are static, so every instance shares them. Initialize assigns them, and
        /// ResetExaustDialog, ExaustCommon and Error read them, so Initialize must run first. The
        /// one-button padding is 70 per side and the two-button padding is 15.
        /// </summary>
        protected static RectOffset oneButtonRect;
        protected static RectOffset twoButtonRect;

        [Space(10f)]
        [Header("Camera")]
        public Animator MiniMapCameraAnim;
        public Toggle CameraControlToggle;

        [Space(10f)]
        [Header("All")]
        public Animator ScreenAnim;
        public Animator ScreenAllAnim;
        public Animator ScreenEnemyAnim;
        public Animator LoadingIconAnim;
        public Animator ScreenBackAnim;

        [Header("Header")]
        [Space(10f)]
        public Button UiLeftButton;
        public Button UiRightButton;

        [Space(10f)]
        [Header("Footer")]
        public Button UiMapButton;

        [Space(10f)]
        [Header("Player")]
        public Text EpLabel;
        public Text EpValue;
        public Image EpGauge;
        public Text ExpLabel;
        public Text ExpValue;
        public Image ExpGauge;
        public Text LevelDetail;
        public Text CreditDetail;
        public Animator EpEffect;
        public Animator ExpEffect;
        public Animator CreditsEffect;

        [Header("Enemy")]
        [Space(10f)]
        public Animator EnemyInfoAnim;
        public Toggle EnemyBattleSkipToggle;
        public HorizontalLayoutGroup EnemyButtonHorizontalLayout;

        [Space(10f)]
        [Header("Boss")]
        public Animator BossInfoAnim;
        public Toggle BossBattleSkipToggle;
        public HorizontalLayoutGroup BossButtonHorizontalLayout;

        [Header("Exaust")]
        [Space(10f)]
        public RectTransform ExaustDialog;
        public Animator ExaustAnim;
        public Text ExaustSentenceText;
        public HorizontalLayoutGroup ExaustButtonLayoutGroup;
        public Button ExaustPositiveButton;
        public Text ExaustPositiveButtonLabel;
        public Button ExaustNegativeButton;
        public Text ExaustNegativeButtonLabel;

        [Header("Error")]
        [Space(10f)]
        public Animator ErrorDialogAnim;
        public Text ErrorDialogTitleText;
        public Text ErrorDialogSentenceText;
        public HorizontalLayoutGroup ErrorDialogButtonLayoutGroup;
        public Button ErrorDialogNegativeButton;
        public Text ErrorDialogNegativeButtonLabel;
        public Button ErrorDialogPositiveButton;
        public Text ErrorDialogPositiveButtonLabel;

        [Header("LevelUp")]
        [Space(10f)]
        public Animator LevelUpAnim;
        public Text LevelUpTitleText;
        public Text LevelUpTitleCoverText;
        public Text LevelUpSenetenceText;

        [Header("Tips")]
        [Space(10f)]
        public Text TipsText;

        [Header("Panel")]
        [Space(10f)]
        public Text PlanetName;
        public Text PlanetDetail;
        public Toggle UiHighSpeedToggle;

        [Header("UiEffect")]
        [Space(10f)]
        public Image SunShine;
        public Image SunSet;
        public Image NightFront;
        public Image NightBack;

        [Space(10f)]
        [Header("MapDetail")]
        public Animator MapDetailAnim;
        public Button MapDetailButton;
        public Text MapDetailTitleText;
        public Text MapDetailPlanetNameText;
        public Text MapDetailPlanetDetailText;
        public Text MapDetailTargetText;
        public RectTransform MapDetailExplanationRectTransform;
        public Text MapDetailPlayerPositionText;
        public Text MapDetailAllyPositionText;
        public Text MapDetailEnemyPositionText;
        public Text MapDetailStartPositionText;
        public Text MapDetailItemPositionText;

        [Header("Other")]
        [Space(10f)]
        protected string creditPrefixString;
        /// <summary>
        /// SetInputEnable toggles these buttons while a dialog is open.
        /// </summary>
        public Button[] inputButton;

        [Space(10f)]
        [Header("Goal")]
        public Animator GoalAnim;
        public Text GoalText;
        public Text GoalShadowText;
        public Button GoalButtonPositive;
        public Text GoalButtonPositiveLabel;

        [Space(10f)]
        [Header("")]
        public Animator BadgeAnim;
        public Text BadgeText;
        public Image BadgeCover;

        public bool IsLevelUp;
        /// <summary>
        /// This is set to true by the error dialog's positive button, and nothing here resets it.
        /// From then on, every later Error call hides the negative button, even when a negative
        /// action is passed in.
        /// </summary>
        private bool isErrorPositivePressed;

        public void SetInputEnable(bool flag)
        {
            // For this one-dimensional array, GetLength(0) equals Length.
            for (int i = 0; i < inputButton.GetLength(0); i++)
            {
                inputButton[i].interactable = flag;
            }
        }

        public override void Initialize(T mapManager)
        {
            // base.Initialize runs first so that mapManager is available to the lines that read
            // MapParams.
            base.Initialize(mapManager);
            IsLevelUp = false;
            UiHighSpeedToggle.isOn = mapManager.MapParams.IsHighSpeed;
            // The paddings are recreated on each Initialize call; because they are static, this
            // replaces the values for every instance.
            oneButtonRect = new RectOffset(70, 70, 0, 0);
            twoButtonRect = new RectOffset(15, 15, 0, 0);
            SetBadge();
        }

        public bool IsValidUi(string key)
        {
            IDictionary variable = mapManager.MapParams.VariableDic;
            // A missing key counts as valid. A key counts as invalid only when its value is empty
            // or "0", so "0" gives false, while "1" or an absent key gives true.
            if (MapUtil.CheckKey(key))
            {
                if (variable[key].ToString().Equals(String.Empty) || variable[key].ToString().Equals("0"))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual void GameStart()
        {
            ScreenAllAnim.Play("Hide");
            MapSoundManager.Play("se_event_join_me_cong");
            MapSoundManager.Play("se_gacha_stage");
        }

        protected void SetBadge()
        {
            // Without "boss_stock" the badge keeps whatever active state it already had. With the
            // key, its raw value is shown as text.
            if (MapUtil.CheckKey("boss_stock"))
            {
                BadgeAnim.gameObject.SetActive(true);
                BadgeText.text = mapManager.MapParams.VariableDic["boss_stock"].ToString();
                if (MapUtil.CheckKey("boss_stock_max"))
                {
                    int stock = 0;
                    int stockMax = 1;
                    MapUtil.SetIntParams(ref stock, "boss_stock");
                    MapUtil.SetIntParams(ref stockMax, "boss_stock_max");
                    // For example, stock 3 with max 3 plays the "Badge" animation, while stock 2
                    // with max 3 disables the cover instead. Without "boss_stock_max" the cover is
                    // also disabled.
                    if (stock >= stockMax)
                    {
                        BadgeAnim.Play("Badge");
                    }
                    else
                    {
                        BadgeCover.enabled = false;
                    }
                }
                else
                {
                    BadgeCover.enabled = false;
                }
            }
        }

        /// <summary>
        /// wwwDic is not read here; subclasses may use it.
        /// </summary>
        public virtual void DisplayUpdate(Dictionary<string, string> wwwDic)
        {
            EpValue.text = mapManager.MapParams.EpNow + " / " + mapManager.MapParams.EpMax;
            ExpValue.text = mapManager.MapParams.ExpNow + " / " + mapManager.MapParams.ExpMax;
            // The gauge fill is a float ratio, so EpNow 30 with EpMax 120 fills 0.25.
            EpGauge.fillAmount = (float)mapManager.MapParams.EpNow / (float)mapManager.MapParams.EpMax;
            ExpGauge.fillAmount = (float)mapManager.MapParams.ExpNow / (float)mapManager.MapParams.ExpMax;
            CreditDetail.text = creditPrefixString + mapManager.MapParams.MoneyNow.ToString();
            if (MapUtil.CheckKey("ui_lvl_text"))
            {
                // The level line is written only when the "ui_lvl_text" label exists, giving for
                // example "label : 5".
                LevelDetail.text = mapManager.MapParams.VariableDic["ui_lvl_text"].ToString() + " : " + mapManager.MapParams.Level.ToString();
            }
        }

        /// <summary>
        /// Time.timeScale scales Unity's game time for the whole application, so the high-speed
        /// ratio affects every scaled animation and timer. The toggle state is saved to MapParams,
        /// which Initialize reads to set the toggle.
        /// </summary>
        public void SwitchPlaySpeed()
        {
            MapSoundManager.Play("se_sys_menu_opn");
            if (UiHighSpeedToggle.isOn)
            {
                Time.timeScale = mapManager.MapParams.HighSpeedRatio;
            }
            else
            {
                Time.timeScale = 1f;
            }
            mapManager.MapParams.IsHighSpeed = UiHighSpeedToggle.isOn;
        }

        /// <summary>
        /// The encounter hooks are empty here and do nothing unless a subclass overrides them.
        /// </summary>
        public virtual void EncountEnemy(MapCard<T> enemy)
        {
        }

        public virtual void EncountBoss(MapCard<T> boss)
        {
        }

        public virtual void EncountAlly(MapCard<T> ally)
        {
        }

        /// <summary>
        /// Takes a float so that fractional values can be shown. The text truncates and the gauge
        /// keeps the fraction, so 45.7 with EpMax 100 shows "45 / 100" with a fill of 0.457.
        /// </summary>
        protected void UpdateEpNum(float value)
        {
            EpValue.text = (int)value + " / " + mapManager.MapParams.EpMax;
            EpGauge.fillAmount = value / mapManager.MapParams.EpMax;
        }

        protected void UpdateExpNum(float value)
        {
            ExpValue.text = (int)value + " / " + mapManager.MapParams.ExpMax;
            ExpGauge.fillAmount = value / mapManager.MapParams.ExpMax;
        }

        /// <summary>
        /// Unlike DisplayUpdate, this shows the given value instead of MapParams.MoneyNow.
        /// </summary>
        protected void UpdateCreditNum(int value)
        {
            CreditDetail.text = creditPrefixString + value.ToString();
        }

        /// <summary>
        /// Connect shows the ScreenAnim overlay and the loading icon, and sets IsCommunication.
        /// </summary>
        public void Connect()
        {
            mapManager.MapParams.IsCommunication = true;
            ScreenAnim.Play("Show");
            LoadingIconAnim.gameObject.SetActive(true);
        }

        public void Disconnect(bool isScreen = false)
        {
            // With isScreen true the overlay is left showing. The error dialog buttons call it
            // this way so the screen stays covered while their callbacks run.
            if (!isScreen)
            {
                ScreenAnim.Play("Hide");
            }
            LoadingIconAnim.gameObject.SetActive(false);
            mapManager.MapParams.IsCommunication = false;
        }

        /// <summary>
        /// Removing all listeners stops callbacks from earlier dialogs from piling up on the
        /// buttons. Both buttons, the two-button padding and empty texts are restored before each
        /// use.
        /// </summary>
        protected void ResetExaustDialog()
        {
            ExaustPositiveButton.gameObject.SetActive(true);
            ExaustNegativeButton.gameObject.SetActive(true);
            ExaustButtonLayoutGroup.padding = twoButtonRect;
            ExaustPositiveButton.onClick.RemoveAllListeners();
            ExaustNegativeButton.onClick.RemoveAllListeners();
            ExaustPositiveButton.interactable = true;
            ExaustNegativeButton.interactable = true;
            ExaustNegativeButtonLabel.text = String.Empty;
            ExaustPositiveButtonLabel.text = String.Empty;
            ExaustSentenceText.text = String.Empty;
        }

        /// <summary>
        /// titleKey is not read here. Input stays disabled afterward, and only the negative button
        /// turns it back on.
        /// </summary>
        protected virtual void ExaustCommon(string titleKey, string textKey, UnityAction callback, bool isOneButton = false)
        {
            MapSoundManager.Play("se_start_error");
            SetInputEnable(false);
            IDictionary variable = mapManager.MapParams.VariableDic;
            ResetExaustDialog();
            if (MapUtil.CheckKey(textKey))
            {
                ExaustSentenceText.text = variable[textKey].ToString();
            }
            // With one button only the positive button remains, and it does not turn input back
            // on.
            if (isOneButton)
            {
                ExaustNegativeButton.gameObject.SetActive(false);
                ExaustButtonLayoutGroup.padding = oneButtonRect;
            }
            ExaustPositiveButtonLabel.text = LocalizationManager.Instance.GetValue("UNITY_CLIENT_NEXT", false, "Undefined");
            ExaustNegativeButtonLabel.text = LocalizationManager.Instance.GetValue("UNITY_CLIENT_CANCEL", false, "Undefined");
            // Rebind resets the animator's state, so "Show" replays from the start even if the
            // overlay was already shown.
            ScreenAnim.Rebind();
            ScreenAnim.Play("Show");
            ExaustAnim.gameObject.SetActive(true);
            ExaustAnim.Play("Show");
            // Both buttons are disabled before the callback so a second tap cannot run it twice.
            // The overlay and dialog stay up, and closing them is left to the callback.
            ExaustPositiveButton.onClick.AddListener(() =>
            {
                MapSoundManager.Play("se_sys_menu_entr");
                ExaustPositiveButton.interactable = false;
                ExaustNegativeButton.interactable = false;
                callback();
            });
            ExaustNegativeButton.onClick.AddListener(() =>
            {
                MapSoundManager.Play("se_sys_menu_entr");
                ExaustPositiveButton.interactable = false;
                ExaustNegativeButton.interactable = false;
                ScreenAnim.Rebind();
                ScreenAnim.Play("Hide");
                ExaustAnim.Rebind();
                ExaustAnim.Play("Hide");
                SetInputEnable(true);
            });
        }

        public virtual void ExaustEp()
        {
            // EP exhaustion uses the one-button form, so the player can only continue to
            // CallbackEpEnd.
            ExaustCommon("energy_points_title", "energy_points", () =>
            {
                mapManager.MapNetworkManager.CallbackEpEnd();
            }, true);
        }

        public virtual void ExaustBp()
        {
            // BP exhaustion offers both buttons: continue to CallbackBpEnd or cancel back to the
            // map.
            ExaustCommon("battle_points_title", "battle_points", () =>
            {
                mapManager.MapNetworkManager.CallbackBpEnd();
            }, false);
        }

        public virtual void DispAttackDialog(string titleKey, string textKey, UnityAction action)
        {
            Debug.Log("<color=lime>DispAttackDialog</color>");
            // Reuses the exhaust dialog with the caller's action and two buttons. titleKey is
            // passed along but not read.
            ExaustCommon(titleKey, textKey, action, false);
        }

        public void Goal()
        {
            MapSoundManager.Play("se_area_clear");
            IDictionary variable = mapManager.MapParams.VariableDic;
            if (MapUtil.CheckKey("ui_goal_text"))
            {
                // The same text goes to the shadow label and the main label so the two stay in
                // step.
                string goalText = variable["ui_goal_text"].ToString();
                GoalShadowText.text = goalText;
                GoalText.text = goalText;
            }
            if (MapUtil.CheckKey("ui_goal_button_label"))
            {
                GoalButtonPositiveLabel.text = variable["ui_goal_button_label"].ToString();
            }
            // The button disables itself before CallbackGoalMap so the goal can be reported only
            // once per listener.
            GoalButtonPositive.onClick.AddListener(() =>
            {
                MapSoundManager.Play("se_sys_menu_entr");
                GoalButtonPositive.interactable = false;
                mapManager.MapNetworkManager.CallbackGoalMap();
            });
            // The goal dialog uses ScreenBackAnim rather than ScreenAnim.
            ScreenBackAnim.Play("ShowBack");
            GoalAnim.gameObject.SetActive(true);
        }

        public void LevelUp()
        {
            MapSoundManager.Play("se_dk_level_up");
            IDictionary variable = mapManager.MapParams.VariableDic;
            if (MapUtil.CheckKey("ui_levelup"))
            {
                // The title is written to both the text and its cover copy.
                LevelUpTitleText.text = variable["ui_levelup"].ToString();
                LevelUpTitleCoverText.text = variable["ui_levelup"].ToString();
            }
            if (MapUtil.CheckKey("levelup_text"))
            {
                LevelUpSenetenceText.text = variable["levelup_text"].ToString();
            }
            LevelUpAnim.gameObject.SetActive(true);
            LevelUpAnim.Play("Show");
            // MapUtil.WaitMethod is given 3f and a callback that cross-fades to "Hide".
            // Animator.CrossFade takes a transition length that is a fraction of the state's
            // length, not seconds. IsLevelUp is not changed here.
            StartCoroutine(MapUtil.WaitMethod(3f, () =>
            {
                LevelUpAnim.CrossFade("Hide", 0.5f);
            }));
        }

        public void Error(UnityAction negative, UnityAction positive, string negativeLabel, string positiveLabel, string title, string message)
        {
            ErrorDialogPositiveButton.onClick.RemoveAllListeners();
            ErrorDialogNegativeButton.onClick.RemoveAllListeners();
            ErrorDialogPositiveButton.interactable = true;
            ErrorDialogNegativeButton.interactable = true;
            // Suppose negative is null and positive is set: only the positive button shows, with
            // one-button padding. Once isErrorPositivePressed is true, the same holds even when
            // both actions are given.
            bool hasNegative = negative != null && !isErrorPositivePressed;
            bool hasPositive = positive != null;
            if (hasNegative && hasPositive)
            {
                ErrorDialogButtonLayoutGroup.padding = twoButtonRect;
            }
            else
            {
                ErrorDialogButtonLayoutGroup.padding = oneButtonRect;
            }
            if (hasNegative)
            {
                ErrorDialogNegativeButton.gameObject.SetActive(true);
                ErrorDialogNegativeButtonLabel.text = negativeLabel;
                // The negative button hides the error dialog itself before calling negative.
                ErrorDialogNegativeButton.onClick.AddListener(() =>
                {
                    ErrorDialogPositiveButton.interactable = false;
                    ErrorDialogNegativeButton.interactable = false;
                    MapSoundManager.Play("se_sys_menu_entr");
                    ErrorDialogAnim.Play("Hide");
                    Disconnect(true);
                    negative();
                });
            }
            else
            {
                ErrorDialogNegativeButton.gameObject.SetActive(false);
            }
            if (hasPositive)
            {
                ErrorDialogPositiveButton.gameObject.SetActive(true);
                ErrorDialogPositiveButtonLabel.text = positiveLabel;
                // The positive button does not hide the dialog. It keeps the overlay through
                // Disconnect(true), sets the latch and leaves the rest to positive.
                ErrorDialogPositiveButton.onClick.AddListener(() =>
                {
                    ErrorDialogPositiveButton.interactable = false;
                    ErrorDialogNegativeButton.interactable = false;
                    MapSoundManager.Play("se_sys_menu_entr");
                    Disconnect(true);
                    isErrorPositivePressed = true;
                    positive();
                });
            }
            else
            {
                ErrorDialogPositiveButton.gameObject.SetActive(false);
            }
            ErrorDialogTitleText.text = title;
            ErrorDialogSentenceText.text = message;
            ScreenAnim.Play("Show");
            ErrorDialogAnim.gameObject.SetActive(true);
            ErrorDialogAnim.Play("Show");
        }

        public void ToggleEnemyBattleSkip()
        {
            MapSoundManager.Play("se_sys_menu_opn");
            // The enemy and boss toggles write the same IsBattleSkip flag, so whichever was
            // toggled last wins; only this one plays a sound.
            mapManager.MapParams.IsBattleSkip = EnemyBattleSkipToggle.isOn;
        }

        public void ToggleBossBattleSkip()
        {
            mapManager.MapParams.IsBattleSkip = BossBattleSkipToggle.isOn;
        }

        public void ToggleCameraControle()
        {
            // Camera control is turned on or off to match the toggle's current state.
            mapManager.MapCamera.CanControl = CameraControlToggle.isOn;
        }
    }
}
