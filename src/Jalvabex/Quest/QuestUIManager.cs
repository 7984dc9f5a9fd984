/*
 * Runs the battle HUD as a single instance: static setters let battle code push life, cost, time
 * and container counts, drawn as bar anchors, fill amounts and formatted text. Initialize loads
 * the prefab, Awake registers the instance and reads the panel anchors, and Start wires the
 * controls and builds the panel pool, so the static members need an instance first. Update shows
 * queued info messages one at a time on pooled panels that slide between anchors and hide after a
 * viewing time. The pause button, back key and application pause all call pause(), whose dialogs
 * resume the battle or set it to Lose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALVABEX.Core;
using JALVABEX.App;
using JALVABEX.Formation;

namespace JALVABEX.Quest
{
    public class QuestUIManager : MonoBehaviour
    {
        /// <summary>
        /// Names the animator states played on the top layer; PlayTopLayerEffect maps each member
        /// to a state of the same name.
        /// </summary>
        public enum TopLayerEffectType
        {
            FadeIn,
            FadeOut,
            UnTouchable,
        }

        const string RESOURCE_QUEST_UI_MANAGER = "Prefab/Quest/UI/QuestUIManager";

        /// <summary>
        /// Set by the first Awake and cleared in OnDestroy; every static member reads it and so
        /// needs a live instance.
        /// </summary>
        static QuestUIManager instance = null;
        
        [SerializeField]
        Camera cameraUI = null;

        //ゲージ系
        [SerializeField]
        Image imageLifeEnemy = null;
        [SerializeField]
        Text textLifeEnemy = null;
        [SerializeField]
        Text textLifeTransitionEnemy = null;
        /// <summary>
        /// Last life values shown; setLifeEnemyValue compares the new value against lifeEnemy to
        /// find the damage to display.
        /// </summary>
        float lifeEnemy = 0f;
        float lifeEnemyMax = 0f;
        
        [SerializeField]
        Toggle toggleAuto = null;

        [SerializeField]
        Button buttonPause = null;

        [SerializeField]
        EventTrigger eventTriggerFast = null;
        [SerializeField]
        Toggle toggleFast = null;

        //コストと死活ライン
        [SerializeField]
        string stringCostFormat = "<color=#00e0ff>{0}</color><color=white> / {1}</color>";
        /// <summary>
        /// Its fillAmount is set by CostDiminution, and it is hidden when Puttable is false.
        /// </summary>
        [SerializeField]
        Image imageCostWithMask = null;
        [SerializeField]
        Image imageCostDiminution = null;
        [SerializeField]
        Text textCost = null;
        /// <summary>
        /// Tint for the cost bar when Puttable is false; the puttable tint is taken from the bar's
        /// own color in Awake.
        /// </summary>
        [SerializeField]
        Color colorCardNotPuttable;
        Color colorCardPuttable = Color.white;
        float cost = 0f;
        float costMax = 0f;

        [SerializeField]
        Image imageLifePlayer = null;
        [SerializeField]
        Text textLifePlayer = null;
        [SerializeField]
        Text textLifeTransitionPlayer = null;
        float lifePlayer = 0f;
        float lifePlayerMax = 0f;

        /// <summary>
        /// Both arrays are indexed by the integer value of QuestContainer.Rarity.
        /// </summary>
        [SerializeField]
        Image[] imageContainers = null;
        [SerializeField]
        Text[] textContainers = null;

        [SerializeField]
        string stringLifeFormat = "<color=#8cff00>{0}</color><color=white> / {1}</color>";

        [SerializeField]
        Text textTime = null;
        [SerializeField]
        string stringTimeFormat = "<color=white>{0} : {1}</color>";
        
        [SerializeField]
        Animator animatorLayerBottom = null;

        //メッセージとか
        [SerializeField]
        RectTransform rectTransformLayerMiddle = null;

        //エフェクトとか
        [SerializeField]
        Animator animatorLayerTop = null;


        /// <summary>
        /// Indexed by the integer value of QuestManager.BattleStateType; null slots are skipped,
        /// and Start deactivates all the others.
        /// </summary>
        [SerializeField]
        GameObject[] gameObjectStates = null;

        /// <summary>
        /// pauseDialog is built once and reused; confirmDialog is rebuilt each time the retreat
        /// button is pressed.
        /// </summary>
        AlertDialog pauseDialog = null;
        AlertDialog confirmDialog = null;

        [SerializeField]
        Transform transformPanelAnchorsParent = null;

        /// <summary>
        /// Filled by getPanelAnchors: slot 0 is the child named Start, the last slot the one named
        /// End, and numbered children sit in between.
        /// </summary>
        Transform[] transformPanelAnchors = null;

        [SerializeField]
        GameObject prefabPanel = null;
        /// <summary>
        /// Panels on screen in the order shown, oldest first; poolPanels holds hidden ones ready
        /// for reuse, and panels maps each panel to how long it has been active in seconds.
        /// </summary>
        System.Collections.Generic.List<QuestUIPanel> activePanels = new List<QuestUIPanel>();
        System.Collections.Generic.List<QuestUIPanel> poolPanels = new List<QuestUIPanel>();
        System.Collections.Generic.Dictionary<QuestUIPanel, float> panels = new System.Collections.Generic.Dictionary<QuestUIPanel, float>();
        
        [SerializeField]
        float timePanelViewing = 5f;
        /// <summary>
        /// Messages waiting for a free panel; Update takes them out in the order they were added.
        /// </summary>
        System.Collections.Generic.Queue<QuestUIPanel.Content> panelContents = new Queue<QuestUIPanel.Content>();



        public static float LifePlayer
        {
            set
            {
                var valueTmp = value >= 0f ? value : 0f;

                // The bar width is the clamped life over the max, for example 30 of 120 gives an
                // anchor of 0.25.
                instance.imageLifePlayer.rectTransform.anchorMax = new Vector2(valueTmp / instance.lifePlayerMax, 1f);

                instance.setLifePlayerValue(value >= 0f ? value : 0f);
            }
        }
        public static float LifePlayerMax
        {
            set
            {
                // lifePlayer is set to the same value before the text update, so the difference is
                // zero and no damage number or animation plays when the max is set.
                instance.setLifePlayerValue(instance.lifePlayerMax = instance.lifePlayer = value);
            }
        }

        public static float LifeEnemy
        {
            set
            {
                // Negative life is clamped to zero for both the bar and the text.
                var valueTmp = value >= 0f ? value : 0f;

                instance.imageLifeEnemy.rectTransform.anchorMax = new Vector2(valueTmp / instance.lifeEnemyMax, 1f);
                
                instance.setLifeEnemyValue(valueTmp);
            }
        }
        public static float LifeEnemyMax
        {
            set
            {
                // As with the player, the life starts full and no damage is shown.
                instance.setLifeEnemyValue(instance.lifeEnemyMax = instance.lifeEnemy = value);
            }
        }

        public static float Cost
        {
            set
            {
                // The clamped cost is stored because CostDiminution divides by it.
                instance.cost = value >= 0f ? value : 0f;

                instance.imageCostDiminution.rectTransform.anchorMax = new Vector2(instance.cost / instance.costMax, 1f);

                instance.setCostValue();
            }
        }

        public static float CostMax
        {
            set
            {
                // Only the text is refreshed here; the bar width changes the next time Cost is
                // set.
                instance.costMax = value;

                instance.setCostValue();
            }
        }

        public static float CostDiminution
        {
            set
            {
                // The pending amount as a share of the current cost: with cost 6 and value 2 the
                // masked bar fills to 1 - 2/6, about 0.67. A negative value leaves the bar full.
                var valueTmp = value >= 0f ? value / instance.cost : 0f;

                instance.imageCostWithMask.fillAmount = 1f - valueTmp;
            }
        }

        public static bool Puttable
        {
            set
            {
                // When cards can't be placed, the masked overlay is hidden and the cost bar takes
                // the not-puttable tint; otherwise the overlay returns and the tint captured in
                // Awake is restored.
                if (!value)
                {
                    instance.imageCostWithMask.gameObject.SetActive(false);
                    instance.imageCostDiminution.color = instance.colorCardNotPuttable;
                }
                else
                {
                    instance.imageCostWithMask.gameObject.SetActive(true);
                    instance.imageCostDiminution.color = instance.colorCardPuttable;
                }
            }
        }

        public static int Time
        {
            set
            {
                // The value is whole seconds: 125 becomes 2 minutes and 5 seconds, shown as 2 : 05
                // with the seconds padded to two digits.
                int m = value / 60;
                int s = value % 60;

                instance.textTime.text = string.Format(instance.stringTimeFormat, m.ToString(), s.ToString("00"));
            }
        }

        public static bool UseToggleWhenFastForwarding
        {
            set
            {
                // Exactly one of the two fast-forward controls is visible: the toggle when true,
                // the hold-to-fast event trigger when false.
                instance.toggleFast.gameObject.SetActive(value);
                instance.eventTriggerFast.gameObject.SetActive(!value);
            }
        }
        
        /// <summary>
        /// Resumes the battle and fades the top layer back out; built in Start and given to the
        /// dialogs as the cancel and No handler.
        /// </summary>
        System.Action pauseCancelledAction;

        public static void Initialize()
        {
            // A second call is ignored while an instance exists; the instantiated prefab registers
            // itself in Awake.
            if(instance != null)
            {
                return;
            }

            Instantiate(Resources.Load<GameObject>(RESOURCE_QUEST_UI_MANAGER), Vector3.zero, Quaternion.identity);
        }

        public static void PlayDirection(QuestManager.BattleStateType battleState)
        {
            int index = (int)battleState;
            // A state with no slot or a null slot plays nothing, not even the touch-blocking
            // effect.
            if (instance.gameObjectStates.Length <= index || instance.gameObjectStates[index] == null)
            {
                return;
            }
            // The UnTouchable effect starts before the state object is shown.
            PlayTopLayerEffect(TopLayerEffectType.UnTouchable);
            instance.gameObjectStates[index].SetActive(true);
        }

        public static void PlayTopLayerEffect(TopLayerEffectType fadeType)
        {
            // The fallback name is only used for a value outside the three members.
            var fadeName = "Black";
            switch (fadeType)
            {
                case TopLayerEffectType.FadeIn:
                    fadeName = "FadeIn";
                    break;
                case TopLayerEffectType.FadeOut:
                    fadeName = "FadeOut";
                    break;
                case TopLayerEffectType.UnTouchable:
                    fadeName = "UnTouchable";
                    break;
            }

            // Playing layer 0 from normalized time 0 restarts the state even if it is already
            // running.
            instance.animatorLayerTop.Play(fadeName, 0, 0f);
        }

        public static Vector3 ShowHud(RectTransform rectTransform, Vector3 screenPos, Vector3 scale)
        {
            //親を更新
            if (rectTransform.parent != instance.rectTransformLayerMiddle)
            {
                // The element is moved under the middle layer so the local point computed below is
                // in that layer's space.
                rectTransform.SetParent(instance.rectTransformLayerMiddle);
            }

            Vector2 worldPos = Vector2.zero;
            // Converts the screen point to a point local to the middle layer, as seen through the
            // UI camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(instance.rectTransformLayerMiddle, screenPos, instance.cameraUI, out worldPos);

            //メッセージのポジションを更新
            rectTransform.localPosition = worldPos;

            //スケールを更新
            rectTransform.localScale = scale;

            // Returns the element's resulting world position.
            return rectTransform.position;
        }

        public static void AddContainerNum(QuestContainer.Rarity rarity)
        {
            int num = 0;
            // An index past the text array leaves num at 0, so the call becomes SetContainerNum
            // with 1.
            if(instance.textContainers.Length > (int)rarity)
            {
                num = int.Parse(instance.textContainers[(int)rarity].text);
            }
            SetContainerNum(rarity, num + 1);
        }
        public static void SetContainerNum(QuestContainer.Rarity rarity, int num)
        {
            int index = (int)rarity;

            Text text = null;
            // A negative count or an index past the icon array leaves text null, and the method
            // returns without change.
            if(num >= 0 && index < instance.imageContainers.Length)
            {
                text = instance.textContainers[index];
            }

            if(text == null)
            {
                return;
            }

            //現在の値
            var current = int.Parse(text.text);
            //現在の値より新しい値でなければ反映しない
            if(current >= num)
            {
                return;
            }
            // The count only grows: with 3 shown, a call with 2 or 3 is ignored and a call with 5
            // shows 5.
            text.text = num.ToString();
        }

        public static Image GetContainerIconImage(QuestContainer.Rarity rarity)
        {
            int index = (int)rarity;
            // Returns null for a rarity past the icon array.
            if(index < instance.imageContainers.Length)
            {
                return instance.imageContainers[index];
            }
            return null;
        }

        public static void EnqueueInfo(QuestUIPanel.Content content)
        {
            // Only queued here; Update shows it once a panel slot is free.
            instance.panelContents.Enqueue(content);
        }
        
        private void getPanelAnchors()
        {
            // One slot per child. Children named Start and End take the first and last slots, and
            // any other child must be named with an integer n and goes to slot n + 1; with
            // children Start, 0, 1, 2 and End, child 0 lands in slot 1 and End in slot 4.
            transformPanelAnchors = new Transform[transformPanelAnchorsParent.childCount];
            foreach(Transform transform in transformPanelAnchorsParent)
            {
                if(transform.name == "Start")
                {
                    transformPanelAnchors[0] = transform;
                }
                else if(transform.name == "End")
                {
                    transformPanelAnchors[transformPanelAnchors.Length - 1] = transform;
                }
                else
                {
                    var index = int.Parse(transform.name);
                    index++;
                    transformPanelAnchors[index] = transform;
                }
            }
        }

        private void pause()
        {
            // No pause once the battle has ended.
            if(QuestManager.IsBattleFinished)
            {
                return;
            }

            // The dialog is built on the first pause and reused after that.
            if(pauseDialog == null)
            {
                pauseDialog = AlertDialog.Create();
                pauseDialog.Cancelable = true;
                pauseDialog.Detail = Localization.GetValue("UNITY_CLIENT_RETREAT_CONFIRMATION_1");

                // The positive button is Cancel and resumes the battle through
                // pauseCancelledAction.
                pauseDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings
                (
                    true,
                    Localization.StringConsts.Cancel,
                    pauseCancelledAction,
                    "se_sys_ng"
                );

                // The negative button is retreat; it opens a second dialog asking for
                // confirmation.
                pauseDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings
                (
                    true,
                    Localization.GetValue("UNITY_CLIENT_RETREAT"),
                    () =>
                    {
                        confirmDialog = AlertDialog.Create();

                        confirmDialog.Cancelable = true;
                        confirmDialog.Detail = Localization.GetValue("UNITY_CLIENT_RETREAT_CONFIRMATION_2");

                        confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings
                        (
                            true,
                            Localization.StringConsts.Yes,
                            () => 
                            {
                                // The shown panels are hidden and returned to the pool before the
                                // battle is set to Lose.
                                for(int i = activePanels.Count, j = 0; j < i; j++)
                                {
                                    // Each timer is reset as the panel returns to the pool, so
                                    // Update counts from zero when it is reused.
                                    panels[activePanels[j]] = 0f;
                                    poolPanels.Add(activePanels[j]);
                                    activePanels[j].gameObject.SetActive(false);
                                }
                                // The list is cleared after the loop, since removing entries
                                // inside it would shift the indices being read.
                                activePanels.Clear();
                                QuestManager.BattleState = QuestManager.BattleStateType.Lose;
                            },
                            "se_sys_menu_entr"
                        );

                        confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings
                        (
                            true,
                            Localization.StringConsts.No,
                            pauseCancelledAction,
                            "se_sys_ng"
                        );

                        confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings
                        (
                            false,
                            string.Empty,
                            null,
                            "se_sys_menu_entr"
                        );

                        confirmDialog.CancelMode = Dialog.CancelModeType.Dismiss;

                        // Dismissing the confirmation resumes the battle too.
                        confirmDialog.OnCancel += pauseCancelledAction;

                        confirmDialog.Show();
                    },
                    "se_sys_menu_entr"
                );
                pauseDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings
                (
                    false,
                    string.Empty,
                    null,
                    "se_sys_menu_entr"
                );

                pauseDialog.CancelMode = Dialog.CancelModeType.Dismiss;
                
                pauseDialog.OnCancel += pauseCancelledAction;
            }

            // Shown on every pause call, including repeated ones.
            pauseDialog.Show();

            if (confirmDialog != null)
            {
                // A confirmation left open from an earlier pause is closed, leaving only the first
                // dialog.
                confirmDialog.Dismiss();
            }
            
            // pauseCancelledAction undoes this and the fade-in below.
            QuestManager.Pause = true;

            if (QuestManager.BlackOutOnPause)
            {
                PlayTopLayerEffect(TopLayerEffectType.FadeIn);
            }
        }

        private void setEventTriggerFastForwarding()
        {
            // Hold-to-fast: pressing turns fast forwarding on and releasing turns it off, each
            // with its own sound.
            var onPressed = new EventTrigger.Entry();
            var onReleased = new EventTrigger.Entry();

            onPressed.eventID = EventTriggerType.PointerDown;
            onPressed.callback.AddListener((data) =>
            {
                QuestManager.FastForwarding = true;
                // The speed is the inverse of Time.timeScale, read after FastForwarding is
                // assigned; a scale of 2 gives 0.5.
                animatorLayerBottom.speed = 1f / UnityEngine.Time.timeScale;
                animatorLayerBottom.SetBool("IsFastForwarding", true);
                QuestSound.PlaySound(QuestSound.LABEL_FAST_ON);
            });

            onReleased.eventID = EventTriggerType.PointerUp;
            onReleased.callback.AddListener((data) =>
            {
                QuestManager.FastForwarding = false;
                animatorLayerBottom.speed = 1f / UnityEngine.Time.timeScale;
                animatorLayerBottom.SetBool("IsFastForwarding", false);
                QuestSound.PlaySound(QuestSound.LABEL_FAST_OFF);
            });

            eventTriggerFast.delegates.Add(onPressed);
            eventTriggerFast.delegates.Add(onReleased);
        }

        private void setToggleFastForwarding()
        {
            // Same steps as the event trigger, driven by the toggle's on state.
            toggleFast.onValueChanged.AddListener((isOn) =>
            {
                QuestManager.FastForwarding = isOn;
                animatorLayerBottom.speed = 1f / UnityEngine.Time.timeScale;
                animatorLayerBottom.SetBool("IsFastForwarding", isOn);

                QuestSound.PlaySound(isOn ? QuestSound.LABEL_FAST_ON : QuestSound.LABEL_FAST_OFF);
            });
        }

        private void setToggleAuto()
        {
            toggleAuto.onValueChanged.AddListener((v) =>
            {
                // The toggle value goes straight to the player's auto mode.
                QuestManager.Player.UseAutoMode = v;
                QuestSound.PlaySound(QuestSound.LABEL_AUTO);
            });
        }

        private void setButtonPause()
        {
            buttonPause.onClick.AddListener(() =>
            {
                // The pause sound plays even when pause returns early because the battle is over.
                pause();
                QuestSound.PlaySound(QuestSound.LABEL_PAUSE);
            });
        }

        private void setStates()
        {
            foreach (var state in gameObjectStates)
            {
                if (state == null)
                {
                    continue;
                }
                state.SetActive(false);
            }
        }

        private void setTextContainers()
        {
            foreach (var textContainer in textContainers)
            {
                if (textContainer == null)
                {
                    continue;
                }
                // Every counter starts at 0, which AddContainerNum and SetContainerNum parse as
                // integers.
                textContainer.text = "0";
            }
        }

        private void setPanels()
        {
            // One panel per anchor is created, parented to this object, hidden and pooled with a
            // zero timer; Update keeps at most the anchor count minus two active, so the pool has
            // a panel to take.
            for(int i = 0; i < transformPanelAnchors.Length; i++)
            {
                GameObject goPanel = Instantiate(prefabPanel) as GameObject;
                QuestUIPanel panel = goPanel.GetComponent<QuestUIPanel>();
                // Passing instance satisfies the panel's non-null manager check.
                panel.Initialize(instance);
                Transform t = goPanel.transform;
                t.SetParent(transform);
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;
                poolPanels.Add(panel);
                panels.Add(panel, 0f);

                goPanel.SetActive(false);
            }
        }

        private void setCostValue()
        {
            // Cost values are truncated for display, so 4.9 shows as 4.
            textCost.text = string.Format(stringCostFormat, ((int)cost).ToString(), ((int)costMax).ToString());
        }

        private void setLifeEnemyValue(float value)
        {
            textLifeEnemy.text = string.Format(stringLifeFormat, ((int)value).ToString(), ((int)lifeEnemyMax).ToString());

            // Truncation is toward zero: a drop from 100 to 87.5 gives -12, shown with the
            // DamagedEnemy state on animator layer 2; a rise or no change shows nothing.
            var diff = (int)(value - lifeEnemy);

            if (diff < 0)
            {
                textLifeTransitionEnemy.text = diff.ToString();
                animatorLayerBottom.Play("DamagedEnemy", 2, 0f);
            }
            lifeEnemy = value;
        }

        private void setLifePlayerValue(float value)
        {
            textLifePlayer.text = string.Format(stringLifeFormat, ((int)value).ToString(), ((int)lifePlayerMax).ToString());

            var diff = (int)(value - lifePlayer);

            if (diff < 0)
            {
                textLifeTransitionPlayer.text = diff.ToString();
                // The player's damage state runs on animator layer 1, so it can overlap the
                // enemy's.
                animatorLayerBottom.Play("DamagedPlayer", 1, 0f);
            }

            lifePlayer = value;
        }

        private void Awake()
        {
            // Only the first manager stays; a later copy destroys itself before touching any
            // state.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            // The bar's inspector color becomes the puttable tint that Puttable restores.
            colorCardPuttable = imageCostDiminution.color;
            // Anchors are read here because setPanels in Start sizes the pool from them.
            getPanelAnchors();
        }

        private void Start()
        {
            pauseCancelledAction = () => 
            {
                QuestManager.Pause = false;

                if (QuestManager.BlackOutOnPause)
                {
                    PlayTopLayerEffect(TopLayerEffectType.FadeOut);
                }
            };

            setEventTriggerFastForwarding();
            setToggleFastForwarding();
            setToggleAuto();
            setButtonPause();
            setStates();
            setTextContainers();
            setPanels();
            // Starts with the hold-to-fast trigger shown and the toggle hidden.
            UseToggleWhenFastForwarding = false;
            // Removed again in OnDestroy.
            Controller.OnBackPressed += onBackPressed;
        }

        private void onBackPressed()
        {
            pause();
        }

        private void Update()
        {
            // Only the oldest panel is timed out; its timer counts scaled time from the loop at
            // the end of Update.
            if(activePanels.Count > 0 && panels[activePanels[0]] > timePanelViewing)
            {
                var firstPanel = activePanels[0];
                var anim = firstPanel.GetAnimator(instance);
                var state = anim.GetCurrentAnimatorStateInfo(0);
                // Once its Show has finished, every active panel is retargeted: panel j goes to
                // slot length - 1 - j, so the oldest heads to the last slot while hiding and each
                // other panel moves one slot further.
                if (state.IsName("Show") && state.normalizedTime > 1f)
                {
                    //移動
                    int j = 0;
                    foreach(var activePanel in activePanels)
                    {
                        activePanel.SetTargetPosition(instance, transformPanelAnchors[transformPanelAnchors.Length - 1 - j].position);
                        j++;
                    }
                    anim.Play("Hide", 0);
                }
                else if (state.IsName("Hide") && state.normalizedTime > 1f)
                {
                    // Once Hide has finished, the oldest panel leaves the list, its timer is
                    // reset, and it goes back to the pool hidden.
                    activePanels.RemoveAt(0);
                    panels[firstPanel] = 0f;
                    poolPanels.Add(firstPanel);
                    firstPanel.gameObject.SetActive(false);
                }
            }

            // A new message is shown only while fewer than length - 2 panels are active, and only
            // after the newest panel's Show has finished, so panels enter one at a time.
            if(transformPanelAnchors.Length - 2 > activePanels.Count && panelContents.Count > 0)
            {
                bool addEnemy = false;

                if (activePanels.Count > 0)
                {
                    var lastPanel = activePanels[activePanels.Count - 1];
                    var anim = lastPanel.GetAnimator(instance);
                    var state = anim.GetCurrentAnimatorStateInfo(0);

                    addEnemy = state.IsName("Show") && state.normalizedTime > 1f;
                }
                else
                {
                    addEnemy = true;
                }

                if(addEnemy)
                {
                    var enemyPanel = poolPanels[0];
                    enemyPanel.gameObject.SetActive(true);
                    enemyPanel.SetContent(instance, panelContents.Dequeue());
                    // It snaps to the anchor before its slot and then slides in: with five anchors
                    // and no active panels it starts at slot 2 and moves to slot 3; the next goes
                    // from 1 to 2, the third from 0 to 1.
                    enemyPanel.SetTargetPositionImmediately(instance, transformPanelAnchors[transformPanelAnchors.Length - 3 - activePanels.Count].position);
                    enemyPanel.SetTargetPosition(instance, transformPanelAnchors[transformPanelAnchors.Length - 2 - activePanels.Count].position);
                    enemyPanel.GetAnimator(instance).Play("Show", 0);
                    poolPanels.RemoveAt(0);
                    activePanels.Add(enemyPanel);
                }
            }

            // Timers advance by scaled delta time, so viewing time stops while Time.timeScale is
            // zero.
            foreach(var activePanel in activePanels)
            {
                panels[activePanel] += UnityEngine.Time.deltaTime;
            }
        }

        private void OnDestroy()
        {
            Controller.OnBackPressed -= onBackPressed;
            // A destroyed duplicate leaves the live instance in place.
            if(instance == this)
            {
                instance = null;
            }
        }

        private void OnApplicationPause(bool isPause)
        {
            // Duplicates ignore the event.
            if(instance != this)
            {
                return;
            }

            // isPause isn't read, so both leaving and returning to the app call pause while the
            // game is Playing.
            if (QuestManager.GameState == QuestManager.GameStateType.Playing)
            {
                pause();
            }
        }
    }
}
