/*
 * Drives the quest battle's on-screen interface as one scene instance. Other game code reaches it
 * through static setters and methods that push life, cost, timer and container counts into bars
 * and texts. Initialize loads the prefab, Awake records it as the shared instance and reads the
 * panel anchors, and Start wires the auto, fast-forward and pause controls and fills the panel
 * pool, so the static members work only after those steps. Update shows queued info contents as
 * sliding panels drawn from a fixed pool, one at a time, and hides each after it has been visible
 * long enough. Pausing by button, back key or app resume opens a reusable dialog whose retreat
 * path ends the battle as a loss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalvabex.Utils;
using Jalvabex.Apps;
using Jalvabex.Localizations;

namespace Jalvabex.Quest
{
    public class QuestGameUIManager : MonoBehaviour
    {
        /// <summary>
        /// Resources path of the prefab that Initialize instantiates; the prefab must carry this
        /// component for the shared instance to exist.
        /// </summary>
        private const string RESOURCE_QUEST_UI_MANAGER = "Prefab/Quest/UI/QuestGameUIManager";

        [SerializeField]
        private Camera cameraUI = null;

        [SerializeField]
        private Image imageLifeEnemy = null;
        [SerializeField]
        private Text textLifeEnemy = null;
        [SerializeField]
        private Text textLifeTransitionEnemy = null;

        [SerializeField]
        private Toggle toggleAuto = null;
        [SerializeField]
        private Button buttonPause = null;
        [SerializeField]
        private EventTrigger eventTriggerFast = null;
        [SerializeField]
        private Toggle toggleFast = null;
        [SerializeField]
        private Image imageCostWithMask = null;
        [SerializeField]
        private Image imageCostDiminution = null;
        [SerializeField]
        private Text textCost = null;
        [SerializeField]
        private Color colorCardNotPuttable;

        [SerializeField]
        private Image imageLifePlayer = null;
        [SerializeField]
        private Text textLifePlayer = null;
        [SerializeField]
        private Text textLifeTransitionPlayer = null;

        [SerializeField]
        private GameObject gameObjectContainer = null;
        [SerializeField]
        private Image[] imageContainers = null;
        [SerializeField]
        private Text[] textContainers = null;

        [SerializeField]
        private Text textTime = null;
        [SerializeField]
        private Text textElapsedTime = null;

        /// <summary>
        /// Rich-text format with two placeholders, filled by setCostValue with the current and
        /// maximum cost truncated to integers.
        /// </summary>
        [SerializeField]
        private string stringCostFormat = "<color=#00e0ff>{0}</color><color=white> / {1}</color>";
        /// <summary>
        /// Shared by the player and enemy life texts; the first placeholder is the current life and
        /// the second the maximum.
        /// </summary>
        [SerializeField]
        private string stringLifeFormat = "<color=#8cff00>{0}</color><color=white> / {1}</color>";
        [SerializeField]
        private string stringTimeFormat = "{0} : {1}";
        [SerializeField]
        private string stringElapsedTimeFormat = "{0} : {1}";

        /// <summary>
        /// Seconds the oldest panel must stay active before Update may start its Hide animation.
        /// </summary>
        [SerializeField]
        private float timePanelViewing = 5;

        [SerializeField]
        private RectTransform rectTransformLayerHud = null;

        [SerializeField]
        private Animator animatorLayerUI = null;
        [SerializeField]
        private Animator animatorLayerState = null;
        [SerializeField]
        private GameObject[] gameObjectStates = null;

        [SerializeField]
        private Transform transformPanelAnchorsParent = null;
        [SerializeField]
        private GameObject prefabPanel = null;
        /// <summary>
        /// Panels now on screen, oldest first; index 0 is the only one Update checks for expiry,
        /// and list order decides each panel's anchor.
        /// </summary>
        private List<QuestGameUIPanel> activePanels = new List<QuestGameUIPanel>();
        /// <summary>
        /// Hidden panels ready for reuse; setPanels fills it with one panel per anchor, more than
        /// the most that can be active, so Update can always take element 0.
        /// </summary>
        private List<QuestGameUIPanel> poolPanels = new List<QuestGameUIPanel>();
        /// <summary>
        /// Seconds each pooled panel has spent active; it holds every panel created by setPanels,
        /// and a panel's entry is reset to zero when it returns to the pool.
        /// </summary>
        private Dictionary<QuestGameUIPanel, float> panels = new Dictionary<QuestGameUIPanel, float>();
        /// <summary>
        /// Contents waiting for a free panel; EnqueueInfo adds to it and Update drains it one item
        /// per shown panel.
        /// </summary>
        private Queue<QuestGameUIPanel.Content> panelContents = new Queue<QuestGameUIPanel.Content>();

        private AlertDialog pauseDialog = null;
        private AlertDialog confirmDialog = null;

        /// <summary>
        /// Shared by all the static members, which dereference it without a check, so they must not
        /// run before Awake or after OnDestroy clears it.
        /// </summary>
        private static QuestGameUIManager instance = null;

        /// <summary>
        /// Replaced in Awake by the cost image's starting color, which Puttable restores when cards
        /// become puttable again.
        /// </summary>
        private Color colorCardPuttable = Color.white;
        private float lifePlayer;
        private float lifePlayerMax;
        private float lifeEnemy;
        private float lifeEnemyMax;
        private float cost;
        private float costMax;
        /// <summary>
        /// Filled by getPanelAnchors, with Start at index 0, End at the last index and numbered
        /// anchors between them.
        /// </summary>
        private Transform[] transformPanelAnchors;

        /// <summary>
        /// Built in Start and shared by the cancel buttons and cancel events of both dialogs, so
        /// every way of backing out resumes the game the same way.
        /// </summary>
        private Action pauseCancelledAction;

        public static float LifePlayer
        {
            // Negative values clamp to zero. The bar's right anchor is life over the last set
            // maximum, so LifePlayerMax should be set first; for example, 30 of 120 gives an
            // anchor of 0.25.
            set
            {
                float lifePlayer = value >= 0 ? value : 0;
                instance.imageLifePlayer.rectTransform.anchorMax = new Vector2(lifePlayer / instance.lifePlayerMax, 1);
                instance.setLifePlayerValue(value >= 0 ? value : 0);
            }
        }

        public static float LifePlayerMax
        {
            set
            {
                // Sets maximum and current life to the same value before updating the text, so the
                // difference inside setLifePlayerValue is zero and no damage animation plays.
                instance.setLifePlayerValue((instance.lifePlayerMax = instance.lifePlayer = value));
            }
        }

        public static float LifeEnemy
        {
            set
            {
                // The clamped value drives both the bar ratio and the text, so a negative life
                // shows as 0 and still counts as damage against the stored life.
                float lifeEnemy = value >= 0 ? value : 0;
                instance.imageLifeEnemy.rectTransform.anchorMax = new Vector2(lifeEnemy / instance.lifeEnemyMax, 1);
                instance.setLifeEnemyValue(lifeEnemy);
            }
        }

        public static float LifeEnemyMax
        {
            set
            {
                // Setting current life equal to the maximum first keeps this reset from showing a
                // damage number.
                instance.setLifeEnemyValue((instance.lifeEnemyMax = instance.lifeEnemy = value));
            }
        }

        public static float Cost
        {
            set
            {
                // The stored cost is clamped at zero and the bar width is cost over maximum, for
                // example 3 of 10 gives 0.3. CostMax only updates the text, so the bar changes on
                // the next Cost set.
                instance.cost = value >= 0 ? value : 0;
                instance.imageCostDiminution.rectTransform.anchorMax = new Vector2(instance.cost / instance.costMax, 1);
                instance.setCostValue();
            }
        }

        public static float CostMax
        {
            set
            {
                instance.costMax = value;
                instance.setCostValue();
            }
        }

        public static float CostDiminution
        {
            set
            {
                // The mask's fill is the share of the current cost left after the given
                // diminution. For example, a cost of 6 and a diminution of 2 give 1 - 0.333, a
                // fill of about 0.667, and any negative value gives a full fill.
                float rate = value >= 0 ? (value / instance.cost) : 0;
                instance.imageCostWithMask.fillAmount = 1 - rate;
            }
        }

        public static bool Puttable
        {
            set
            {
                // When cards cannot be put, the masked cost image is hidden and the bar under it
                // takes the not-puttable tint; otherwise the mask returns and the color from Awake
                // comes back.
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
                // Splits whole seconds into minutes and zero-padded seconds, so 125 becomes "2"
                // and "05" in the format.
                int minute = value / 60;
                int seconds = value % 60;
                instance.textTime.text = string.Format(instance.stringTimeFormat, minute.ToString(), seconds.ToString("00"));
            }
        }

        public static int ElapsedTime
        {
            set
            {
                int minute = value / 60;
                int seconds = value % 60;
                instance.textElapsedTime.text = string.Format(instance.stringElapsedTimeFormat, minute.ToString(), seconds.ToString("00"));
            }
        }

        public static bool ShowTime
        {
            set
            {
                // Toggles the parent of the timer text, so any other children of that parent are
                // shown or hidden with it.
                GameObject gameObjectHud = instance.textTime.transform.parent.gameObject;
                gameObjectHud.SetActive(value);
            }
        }

        public static bool ShowElapsedTime
        {
            set
            {
                GameObject gameObjectHud = instance.textElapsedTime.transform.parent.gameObject;
                gameObjectHud.SetActive(value);
            }
        }

        public static bool ShowContainer
        {
            set { instance.gameObjectContainer.SetActive(value); }
        }

        public static void SetTimeColorWithResttime(float alerttime, float resttime)
        {
            Text textTimer = null;
            // Colors the elapsed-time text whenever its parent object is itself active, and
            // otherwise the countdown text.
            if (instance.textElapsedTime.transform.parent.gameObject.activeSelf)
            {
                textTimer = instance.textElapsedTime;
            }
            else
            {
                textTimer = instance.textTime;
            }
            if (textTimer != null)
            {
                if (resttime <= alerttime)
                {
                    Color color = textTimer.color;
                    // Takes the hundredths of a second from the remaining time and maps them
                    // through a half sine wave, so green and blue dip to 0 on whole seconds and
                    // rise to 1 at the half second. For example, 12.25 gives 25, sin(0.25 pi),
                    // about 0.707.
                    int minute = (int)(resttime * 100);
                    minute %= 100;
                    float value = (float)Math.Sin(Math.PI * (minute / 100f));
                    color.g = value;
                    color.b = value;
                    textTimer.color = color;
                }
                else if (resttime <= 0)
                {
                    textTimer.color = Color.red;
                }
            }
        }

        public static bool UseToggleWhenFastForwarding
        {
            set
            {
                // Only one fast-forward control is visible at a time: true shows the on/off
                // toggle, false shows the press-and-hold trigger.
                instance.toggleFast.gameObject.SetActive(value);
                instance.eventTriggerFast.gameObject.SetActive(!value);
            }
        }

        public static void Initialize()
        {
            // A second call while the instance exists does nothing, which keeps one manager per
            // scene.
            if (instance != null)
            {
                return;
            }

            Instantiate((UnityEngine.Object)Resources.Load<GameObject>(RESOURCE_QUEST_UI_MANAGER), Vector3.zero, Quaternion.identity);
        }

        public static void PlayDirection(QuestGameManager.BattleStateType battleState)
        {
            int state = (int)battleState;
            // The battle state's enum value is an index into the state objects; a state past the
            // array or with no object assigned plays nothing.
            if (instance.gameObjectStates.Length <= state
                || instance.gameObjectStates[state] == null)
            {
                return;
            }
            // Plays the UnTouchable effect on the top layer before the state's object is
            // activated. setStates hides every state object at Start.
            PlayTopLayerEffect(TopLayerEffectType.UnTouchable);
            instance.gameObjectStates[state].SetActive(true);
        }

        public static void PlayTopLayerEffect(TopLayerEffectType fadeType)
        {
            // Any value not matched below falls back to the Black state. Playing at layer 0 from
            // time 0 restarts the animation even if it is already in that state.
            string stateName = "Black";
            switch (fadeType)
            {
                case TopLayerEffectType.FadeIn:
                    stateName = "FadeIn";
                    break;
                case TopLayerEffectType.FadeOut:
                    stateName = "FadeOut";
                    break;
                case TopLayerEffectType.UnTouchable:
                    stateName = "UnTouchable";
                    break;
            }
            instance.animatorLayerState.Play(stateName, 0, 0.0f);
        }

        public static Vector3 ShowHud(RectTransform rectTransform, Vector3 screenPos, Vector3 scale)
        {
            // The element is moved under the HUD layer only when needed, because the screen point
            // is converted into that layer's local space.
            if (rectTransform.parent != instance.rectTransformLayerHud)
            {
                rectTransform.SetParent(instance.rectTransformLayerHud);
            }
            Vector2 local = Vector2.zero;
            // The UI camera turns the screen point into a local point within the HUD rectangle.
            // The returned world position lets the caller place other objects at the same spot.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(instance.rectTransformLayerHud, screenPos, instance.cameraUI, out local);
            rectTransform.localPosition = local;
            rectTransform.localScale = scale;

            return rectTransform.position;
        }

        public static void AddContainerNum(QuestContainer.Rarity rarity)
        {
            int num = 0;
            // The count is read back from the text itself; a rarity with no text slot counts from
            // 0.
            if (instance.textContainers.Length > (int)rarity)
            {
                num = int.Parse(instance.textContainers[(int)rarity].text);
            }
            SetContainerNum(rarity, num + 1);
        }

        public static void SetContainerNum(QuestContainer.Rarity rarity, int num)
        {
            int r = (int)rarity;

            Text text = null;
            // A negative count, or a rarity past the image array, leaves the text unchanged.
            if (num >= 0 && instance.imageContainers.Length > r)
            {
                text = instance.textContainers[r];
            }

            if (text == null)
            {
                return;
            }
            // Counts only go up: for example, with "4" shown, setting 3 or 4 is ignored and
            // setting 5 writes "5".
            if (int.Parse(text.text) >= num)
            {
                return;
            }
            text.text = num.ToString();
        }

        public static Image GetContainerIconImage(QuestContainer.Rarity rarity)
        {
            int r = (int)rarity;

            if (instance.imageContainers.Length > r)
            {
                return instance.imageContainers[r];
            }

            return null;
        }

        public static void EnqueueInfo(QuestGameUIPanel.Content content)
        {
            // Only queues the content; Update decides when a panel is free to show it.
            instance.panelContents.Enqueue(content);
        }

        public void OnToggleAuto()
        {
            // Forces the toggle on; setting isOn on a Unity Toggle that was off raises
            // onValueChanged, so the listener from setToggleAuto turns auto mode on.
            toggleAuto.isOn = true;
        }

        public void OnToggleFast()
        {
            // Forces fast-forward on through the same listener chain as a user tap, provided the
            // toggle was off.
            toggleFast.isOn = true;
        }

        private void Awake()
        {
            // A duplicate manager destroys itself at once, before it can overwrite the shared
            // instance or read anchors.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            // Stores the bar's designed color here so Puttable can restore it after tinting.
            this.colorCardPuttable = imageCostDiminution.color;
            getPanelAnchors();
        }

        private void Start()
        {
            // Resuming clears the pause flag, re-authorizes the login when the game manager keeps
            // it alive, and fades the top layer out to undo the fade-in from pause.
            pauseCancelledAction = delegate
            {
                QuestGameManager.Instance.Pause = false;

                if (QuestGameManager.Instance.KeepAlive)
                {
                    QuestGameManager.Instance.LoginAuthorize();
                }
                if (QuestGameManager.Instance.BlackOutOnPause)
                {
                    PlayTopLayerEffect(TopLayerEffectType.FadeOut);
                }
            };

            // The listeners are attached here, not in Awake, and each is added once per instance.
            setEventTriggerFastForwarding();
            setToggleFastForwarding();
            setToggleAuto();
            setButtonPause();
            setStates();
            setTextContainers();
            setPanels();

            // Defaults to the press-and-hold control for fast-forwarding.
            UseToggleWhenFastForwarding = false;
            // Hooking the back button routes it to the same pause dialog as the pause button;
            // OnDestroy removes the handler.
            Controllers.Controller.OnBackPressed += onBackPressed;
        }

        private void onBackPressed()
        {
            pause();
        }

        private void Update()
        {
            // Only the oldest panel can expire. It must have been active longer than
            // timePanelViewing, have finished its Show animation and have its scrolling text at
            // rest before Hide starts.
            if (activePanels.Count > 0 && panels[activePanels[0]] > timePanelViewing)
            {
                QuestGameUIPanel panel = activePanels[0];
                Animator animatorPanel = panel.GetAnimator(instance);
                TextMarquee textPanel = panel.GetTextMarquee(instance);
                AnimatorStateInfo stateInfo = animatorPanel.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.IsName("Show") && stateInfo.normalizedTime > 1 && !textPanel.IsMoving)
                {
                    animatorPanel.Play("Hide", 0);
                }
                else if (stateInfo.IsName("Hide") && stateInfo.normalizedTime > 1)
                {
                    // After Hide finishes, each active panel gets the anchor counted back from End
                    // by its list index: the leaving panel goes to End and the rest move one step
                    // toward it, then the leaving panel is reset and pooled.
                    int index = 0;
                    foreach (QuestGameUIPanel p in activePanels)
                    {
                        p.SetTargetPosition(instance, transformPanelAnchors[transformPanelAnchors.Length - 1 - (index++)].position);
                    }
                    activePanels.RemoveAt(0);
                    panels[panel] = 0;
                    poolPanels.Add(panel);
                    panel.gameObject.SetActive(false);
                }
            }
            // Panels are added while there are fewer active than anchors minus two. With five
            // anchors (Start, 0, 1, 2, End), up to three are active, and the third enters at Start
            // and slides to the first numbered anchor.
            if (transformPanelAnchors.Length - 2 > activePanels.Count && panelContents.Count > 0)
            {
                bool isActiveEmptied = false;
                if (activePanels.Count > 0)
                {
                    QuestGameUIPanel lastPanel = activePanels[activePanels.Count - 1];
                    Animator lastAnimatorPanel = lastPanel.GetAnimator(instance);
                    AnimatorStateInfo stateInfo = lastAnimatorPanel.GetCurrentAnimatorStateInfo(0);
                    // A new panel waits until the newest panel's Show animation has finished, so
                    // queued contents appear one at a time.
                    isActiveEmptied = stateInfo.IsName("Show") && stateInfo.normalizedTime > 1;
                }
                else
                {
                    isActiveEmptied = true;
                }
                if (isActiveEmptied)
                {
                    QuestGameUIPanel panel = poolPanels[0];
                    panel.gameObject.SetActive(true);
                    panel.SetContent(instance, panelContents.Dequeue());
                    // The panel is placed one anchor back from its slot and then given its slot as
                    // the target, so it slides in; with no panels active it moves from the anchor
                    // two before End to the one just before End.
                    panel.SetTargetPositionImmediately(instance, transformPanelAnchors[transformPanelAnchors.Length - 3 - activePanels.Count].position);
                    panel.SetTargetPosition(instance, transformPanelAnchors[transformPanelAnchors.Length - 2 - activePanels.Count].position);
                    panel.GetAnimator(instance).Play("Show", 0);
                    poolPanels.RemoveAt(0);
                    activePanels.Add(panel);
                }
            }
            foreach (QuestGameUIPanel p in activePanels)
            {
                // Every active panel's time grows each frame, but only the head of the list is
                // compared with timePanelViewing.
                panels[p] += UnityEngine.Time.deltaTime;
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the back key from reaching a destroyed manager. The shared
            // instance is cleared only by the instance that set it, so a destroyed duplicate
            // leaves the real one in place.
            Controllers.Controller.OnBackPressed -= onBackPressed;
            if (instance == this)
            {
                instance = null;
            }
        }

        private void OnApplicationPause(bool isPause)
        {
            // Runs only when the app resumes. If the battle is still playing, the pause dialog
            // opens, so play does not carry on unnoticed after a return from the background.
            if (isPause)
            {
                return;
            }
            if (instance != this)
            {
                return;
            }
            if (QuestGameManager.Instance.GameState == QuestGameManager.GameStateType.Playing)
            {
                pause();
            }
        }

        private void getPanelAnchors()
        {
            // Assumes every child is named Start, End or an integer; any other name makes
            // int.Parse throw. Child n goes to index n + 1, so the numbered children should run
            // from 0 to child count minus 3.
            transformPanelAnchors = new Transform[transformPanelAnchorsParent.childCount];
            foreach (Transform t in transformPanelAnchorsParent)
            {
                if (t.name == "Start")
                {
                    transformPanelAnchors[0] = t;
                }
                else if (t.name == "End")
                {
                    transformPanelAnchors[transformPanelAnchors.Length - 1] = t;
                }
                else
                {
                    int index = int.Parse(t.name) + 1;
                    transformPanelAnchors[index] = t;
                }
            }
        }

        private void pause()
        {
            // Once the battle has finished, neither the pause button nor the back key opens the
            // dialog.
            if (QuestGameManager.Util.HasFinishedBattle)
            {
                return;
            }

            // The pause dialog is built once and reused; the confirm dialog is built anew each
            // time retreat is chosen.
            if (pauseDialog == null)
            {
                pauseDialog = AlertDialog.Create();
                pauseDialog.Cancelable = true;
                pauseDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETREAT_CONFIRMATION_1");
                // The positive button is labeled Cancel and resumes play; the negative button is
                // the retreat choice, which asks for confirmation.
                pauseDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
                    true, Localization.StringConsts.Cancel, this.pauseCancelledAction,
                    "se_sys_ng"
                );
                pauseDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
                    true, LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETREAT"),
                    () =>
                    {
                        confirmDialog = AlertDialog.Create();
                        confirmDialog.Cancelable = true;
                        confirmDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_RETREAT_CONFIRMATION_2");
                        confirmDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings(
                            true, Localization.StringConsts.Yes,
                            () =>
                            {
                                // The visible info panels are hidden and returned to the pool
                                // before the battle is set to Lose.
                                int size = activePanels.Count;
                                // Resets each panel's timer and returns it to the pool so the
                                // panel bookkeeping stays whole when the battle ends early.
                                for (int i = 0; i < size; i++)
                                {
                                    QuestGameUIPanel p = activePanels[i];
                                    panels[p] = 0;
                                    poolPanels.Add(p);
                                    p.gameObject.SetActive(false);
                                }
                                activePanels.Clear();

                                // Records the retreat in the play log at system level before the
                                // battle state changes.
                                QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.System, new Dictionary<string, string>
                                    {
                                        { "i", "rt" }
                                    });

                                if(QuestGameManager.Instance.KeepAlive) {
                                    QuestGameManager.Instance.LoginAuthorize();
                                }

                                // Retreat is reported as a loss; the game manager handles the rest
                                // of the ending.
                                QuestGameManager.Instance.BattleState = QuestGameManager.BattleStateType.Lose;
                            },
                            "se_sys_menu_entr"
                        );
                        confirmDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
                            true, Localization.StringConsts.No, this.pauseCancelledAction,
                            "se_sys_ng"
                        );
                        // The neutral button is passed false, with no label or action, which
                        // leaves only the yes and no choices.
                        confirmDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(
                            false, string.Empty, null,
                            "se_sys_menu_entr"
                        );
                        confirmDialog.CancelMode = Dialog.CancelModeType.Dismiss;
                        // Dismissing the confirm dialog resumes play, the same as pressing No.
                        confirmDialog.OnCancel += this.pauseCancelledAction;
                        confirmDialog.Show();
                    },
                    "se_sys_menu_entr"
                );
                pauseDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings(
                    false, string.Empty, null,
                    "se_sys_menu_entr"
                );
                pauseDialog.CancelMode = Dialog.CancelModeType.Dismiss;
                pauseDialog.OnCancel += this.pauseCancelledAction;
            }
            // Showing the pause dialog also dismisses a confirm dialog left open, for example when
            // the back key is pressed while confirming.
            pauseDialog.Show();
            if (confirmDialog != null)
            {
                confirmDialog.Dismiss();
            }
            // The pause flag is set after the dialog opens, and the fade-in here pairs with the
            // fade-out in pauseCancelledAction.
            QuestGameManager.Instance.Pause = true;
            if (QuestGameManager.Instance.BlackOutOnPause)
            {
                PlayTopLayerEffect(TopLayerEffectType.FadeIn);
            }
        }

        private void setEventTriggerFastForwarding()
        {
            EventTrigger.Entry entryDown = new EventTrigger.Entry();
            EventTrigger.Entry entryUp = new EventTrigger.Entry();
            entryDown.eventID = EventTriggerType.PointerDown;
            entryDown.callback.AddListener((data) =>
            {
                QuestGameManager.Instance.FastForwarding = true;
                // Setting the UI animator speed to the inverse of the current time scale makes
                // speed times scale equal 1, so at a scale of 2 the speed is 0.5 and the UI layer
                // keeps its normal pace in real time.
                animatorLayerUI.speed = 1 / UnityEngine.Time.timeScale;
                animatorLayerUI.SetBool("IsFastForwarding", true);
                QuestSound.PlaySound("se_sys_check");
            });
            entryUp.eventID = EventTriggerType.PointerUp;
            // Releasing the press ends fast-forwarding, so this trigger works only while held.
            entryUp.callback.AddListener((data) =>
            {
                QuestGameManager.Instance.FastForwarding = false;
                animatorLayerUI.speed = 1 / UnityEngine.Time.timeScale;
                animatorLayerUI.SetBool("IsFastForwarding", false);
                QuestSound.PlaySound("se_sys_tap");
            });

            this.eventTriggerFast.triggers.Add(entryDown);
            this.eventTriggerFast.triggers.Add(entryUp);
        }

        private void setToggleFastForwarding()
        {
            // The toggle version keeps its state between taps and plays a sound that matches the
            // new state.
            this.toggleFast.onValueChanged.AddListener((isOn) =>
            {
                QuestGameManager.Instance.FastForwarding = isOn;
                animatorLayerUI.speed = 1 / UnityEngine.Time.timeScale;
                animatorLayerUI.SetBool("IsFastForwarding", isOn);
                QuestSound.PlaySound(isOn ? "se_sys_check" : "se_sys_tap");
            });
        }

        private void setToggleAuto()
        {
            this.toggleAuto.onValueChanged.AddListener((v) =>
            {
                QuestGameManager.Instance.Player.UseAutoMode = v;
                QuestSound.PlaySound("se_sys_check");
            });
        }

        private void setButtonPause()
        {
            this.buttonPause.onClick.AddListener(() =>
            {
                pause();
                QuestSound.PlaySound("se_sys_menu_entr");
            });
        }

        private void setStates()
        {
            // Every assigned state object starts hidden; PlayDirection reveals them one at a time.
            // Empty slots are skipped.
            foreach (GameObject go in gameObjectStates)
            {
                if (go == null)
                {
                    continue;
                }
                go.SetActive(false);
            }
        }

        private void setTextContainers()
        {
            foreach (Text t in textContainers)
            {
                if (t == null)
                {
                    continue;
                }
                // Container counts start at "0" because AddContainerNum and SetContainerNum parse
                // the text as the current count.
                t.text = "0";
            }
        }

        private void setPanels()
        {
            // Creates one panel per anchor, which is more than the most that can be active at
            // once, so the pool never runs empty. Each panel is parented to the UI animator's
            // transform with its local transform reset.
            for (int i = 0; i < transformPanelAnchors.Length; i++)
            {
                GameObject obj = Instantiate(prefabPanel) as GameObject;
                QuestGameUIPanel panel = obj.GetComponent<QuestGameUIPanel>();
                panel.Initialize(instance);
                Transform t = obj.transform;
                t.SetParent(animatorLayerUI.transform);
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;
                poolPanels.Add(panel);
                // Each panel's timer entry is made here so that Update can index the dictionary
                // without checking for the key.
                panels.Add(panel, 0);
                obj.SetActive(false);
            }
        }

        private void setCostValue()
        {
            this.textCost.text = string.Format(this.stringCostFormat, ((int)this.cost).ToString(), ((int)this.costMax).ToString());
        }

        private void setLifeEnemyValue(float value)
        {
            this.textLifeEnemy.text = string.Format(this.stringLifeFormat, ((int)value).ToString(), ((int)this.lifeEnemyMax).ToString());
            // The difference is measured against the stored life before it is overwritten. Going
            // from 80 to 65 shows "-15" and plays the enemy damage animation on animator layer 2,
            // while healing shows nothing.
            int dif = (int)(value - this.lifeEnemy);
            if (dif < 0)
            {
                this.textLifeTransitionEnemy.text = dif.ToString();
                this.animatorLayerUI.Play("DamagedEnemy", 2, 0f);
            }
            this.lifeEnemy = value;
        }

        private void setLifePlayerValue(float value)
        {
            this.textLifePlayer.text = string.Format(this.stringLifeFormat, ((int)value).ToString(), ((int)this.lifePlayerMax).ToString());
            // Same as the enemy version but on animator layer 1, so player and enemy damage
            // animations can play at the same time.
            int dif = (int)(value - this.lifePlayer);
            if (dif < 0)
            {
                this.textLifeTransitionPlayer.text = dif.ToString();
                this.animatorLayerUI.Play("DamagedPlayer", 1, 0f);
            }
            this.lifePlayer = value;
        }

        /// <summary>
        /// Names the top-layer animator states played by PlayTopLayerEffect.
        /// </summary>
        public enum TopLayerEffectType
        {
            FadeIn,
            FadeOut,
            UnTouchable,
        }
    }
}
