/*
 * Plays back a card battle already decided by the server inside a Unity scene. Start reads a JSON
 * scene parameter into nested dictionaries, fetches two extra JSON bundles, attaches helper
 * components, builds the deck through BattleCardGenerator and loads the background. Update then
 * works as a frame-driven state machine on turnCurrent: negative values are preparation states
 * (fade, cut-in, start banner, strength and skill panels, or a punishment or trap sequence),
 * values from 0 up replay one scenario turn per interval, and turnBattleEnd + 1 shows the result.
 * Each turn's scenario entry goes through Move, Entry, Action and Skill, which rewrite the deck
 * array and start coroutines on the helpers. Update waits until the helpers' CoroutineCount values
 * are zero before advancing, while hits come back through public methods such as ReceiveDamage and
 * SetHp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using UnityEngine.UI;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Stored in turnCurrent as plain ints; members without a value take the previous one plus one,
    /// so Punishment -10, Punishment_Wait -9, Trap -8, Trap_Wait -7, Replay -5, Prepare -4,
    /// Prepare_Cutin -3, Prepare_Start -2, Prepare_Strength -1, Start 0, Fighting 1, End 2. Update
    /// switches only on the negative values; from 0 up, turnCurrent counts scenario turns instead.
    /// </summary>
    private enum BattleState : int
    {
        Punishment = -10,
        Punishment_Wait,
        Trap,
        Trap_Wait,
        Replay = -5,
        Prepare = -4,
        Prepare_Cutin,
        Prepare_Start,
        Prepare_Strength,
        Start,
        Fighting,
        End,
    }

    /// <summary>
    /// Set by SpeedControl: the absolute value of a negative slider position, otherwise 0; copied
    /// into the camera when turn 0 starts.
    /// </summary>
    public int battleSpeed;

    public Transform CameraTransform;
    private BattleCamera bCamera;
    public Button skipButton;
    private Text skipText;
    public Slider speedSlider;

    /// <summary>
    /// bcGen must already sit on this object; the other helpers are added in Start. Update reads
    /// CoroutineCount on bcControl, bceMgr and bCardAction (and on bUiEffect during preparation) to
    /// know when the current step's animations have finished.
    /// </summary>
    private BattleCardGenerator bcGen;
    private BattleCardControl bcControl;
    private BattleUIEffect bUiEffect;
    private BattleCardAction bCardAction;
    private BattleWeaponEffectManager bceMgr;
    private BattleEffectManager beMgr;
    /// <summary>
    /// Indexed [side, row, column]: side 0 holds cards whose ally_enemy_flag is true, side 1 the
    /// rest, and null marks an empty cell. Move, Entry and ReplaySetting rewrite it; GetCard and
    /// GetDeckIndex scan it side by side, row by row.
    /// </summary>
    public BattleCard[,,] deck;
    /// <summary>
    /// Unit id to card for units that join mid-battle through a scenario "entry" list; copied from
    /// bcGen.EntryDic after the deck is built and hidden again by ReplaySetting.
    /// </summary>
    private Dictionary<int, BattleCard> entryCard;


    /// <summary>
    /// Index 0 is the owner, index 1 the enemy; Start compares index 1 with view_user_id to decide
    /// changeView.
    /// </summary>
    private long[] userID;
    private int[] leaderID = new int[2];
    /// <summary>
    /// turnLimit scales the time bar and sets when the alert starts (turnLimit - 10); turnBattleEnd
    /// is the last turn Update executes, and turnBattleEnd + 1 is the result step.
    /// </summary>
    private int turnLimit;
    private int turnBattleEnd;
    public int turnCurrent;
    /// <summary>
    /// Extra frames Update waits between steps, set by SpeedControl from the slider; intervalCount
    /// counts up to it and is reset after each step.
    /// </summary>
    public int interval;
    private int intervalCount;
    /// <summary>
    /// Set by SpeedControl for slider position 3; while true, Update advances neither preparation
    /// nor turns.
    /// </summary>
    public bool PauseFlag;
    /// <summary>
    /// Read from base "reason" in Start; it decides Scaleform setup, whether the strength panel
    /// shows, whether Prepare_Start branches into punishment or trap, and whether a loss shows the
    /// time-limit banner.
    /// </summary>
    private BattleDefine.REASON reason;

    private Image timeBarAlert;
    private RectTransform timeBarTransform;
    /// <summary>
    /// Full width of the time bar captured in Start before any resizing; Update scales it by the
    /// share of turnLimit still left.
    /// </summary>
    private float timeFillMax;

    public int BattleSpeed
    {
        get { return battleSpeed; }
    }
    public IDictionary variableDic;
    private IDictionary imageDic;
    private IDictionary dataDic;
    public IList addWeaponList;
    public IList addSkillList;
    private IDictionary allDic;
    private IDictionary baseDic;
    public IDictionary BaseDic
    {
        get { return baseDic; }
    }
    private IList cardList;
    private IList unitList;
    private IList deckList;
    private IList scenarioList;
    private TextAsset m_TextAsset;
    private string jsonCode = string.Empty;
    private Dictionary<int, List<string>> turnLog = new Dictionary<int, List<string>>();
    private bool progressFlag;
    public bool ProgressFlag
    {
        set { progressFlag = value; }
    }
    /// <summary>
    /// Prepare_Start waits for this; CutinProc sets it directly only when no cut-in is played, and
    /// Replay clears it.
    /// </summary>
    private bool cutinEndFlag;
    public bool CutinEndFlag
    {
        get { return cutinEndFlag; }
        set { cutinEndFlag = value; }
    }
    /// <summary>
    /// Set two seconds after the BattleStart banner appears; Prepare_Strength, Punishment and Trap
    /// wait for it.
    /// </summary>
    private bool battleStartEndFlag;
    public bool BattleStartEndFlag
    {
        set { battleStartEndFlag = value; }
    }

    /// <summary>
    /// Starts true; Start clears it when base view_battle_strength is 0 or the reason is punishment
    /// or trap, which hides the strength panel on the way in and on turn 0.
    /// </summary>
    private bool viewBattleStrengthPanel = true;
    private bool turnLogFlag;
    /// <summary>
    /// True when the viewer is the enemy user; names, win and loss, the strength side and panel
    /// kinds are then mirrored so the viewer's side is drawn as the ally.
    /// </summary>
    private bool changeView;
    public bool ChangeView
    {
        get { return changeView; }
    }

    private Animator sliderHandleAnim;
    /// <summary>
    /// Gate for ExecuteCoroutine: true lets it start the panel at the head of coroutineList; it
    /// clears the flag, and UpdatePanelCoroutineList sets it again.
    /// </summary>
    public bool coroutineFlag;
    /// <summary>
    /// Becomes true END_WAIT_TIME seconds after the result appears; until then a tap on the result
    /// screen is ignored.
    /// </summary>
    private bool endWaitFlag;
    /// <summary>
    /// Signature matches bUiEffect.RisePanel; PanelElement pairs that coroutine with its arguments
    /// so panels can be queued and played one at a time.
    /// </summary>
    private delegate IEnumerator PanelCoroutine(string title, string text, string[] kind, IList unitList,IDictionary bsElementDic,IDictionary scenarioDic,IDictionary skillInfoDic);
    private  struct PanelElement{
        public PanelCoroutine pCoroutine;
        public PanelValue pValue;
    }
    private struct PanelValue {
        public string title;
        public string text;
        public string[] kind;
        public IList unitList; 
        public IDictionary bsElementDic;
        public IDictionary scenarioDic;
        public IDictionary skillInfoDic;
    }
    /// <summary>
    /// First-in first-out panel queue filled by BattleStrengthProc and SkillProc; Update does not
    /// advance while it holds anything, so every panel finishes before turn 0.
    /// </summary>
    private List<PanelElement> coroutineList = new List<PanelElement>();


    /// <summary>
    /// PlaySe increments seNum before comparing, so with a limit of 4 at most three hit sounds play
    /// per turn; Execute resets seNum at the start of each turn.
    /// </summary>
    private int seLimitNum = 4;
    private int seNum;
    /// <summary>
    /// The "Collision/Block" object, found and hidden in Start; shown during punishment, trap and
    /// the result, and hidden BLOCK_TIME seconds after the result step begins.
    /// </summary>
    private GameObject touchBlockObj;

    /// <summary>
    /// Nonzero turns on the event panel in BattleStrengthProc and is appended to that panel's kind,
    /// e.g. 3 gives "max_attack3".
    /// </summary>
    private long eventSpecialEffect;

    /// <summary>
    /// Set by SetBackGroundImage when the background is applied; Update does nothing until it is
    /// true.
    /// </summary>
    private bool endBgLoad;
    private int bulletID;
    /// <summary>
    /// Returns the current value and then increments it, so ids start at 0 and do not repeat while
    /// this component lives.
    /// </summary>
    public int GetBulletID()
    {
        return bulletID++;
    }

    public GameObject battleStartObj;
    public GameObject youWinObj;
    public GameObject youLoseObj;
    public GameObject newRecordObj;
    public GameObject drawObj;
    public GameObject timesUpObj;

    /// <summary>
    /// Result and start banners by name, filled once in Start; Dictionary.Add throws if the same
    /// key is added twice.
    /// </summary>
    private Dictionary<string, string> additionalJsonDic = new Dictionary<string, string>();
    private Dictionary<string, GameObject> directionDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Keyed by a BattleDefine.SIDE name plus that side's skill index, e.g. SIDE[0] + "0"; filled
    /// by SkillProc with the full, uncut skill comment.
    /// </summary>
    public Dictionary<string, BattleDefine.SkillInfo> receiveSkill = new Dictionary<string, BattleDefine.SkillInfo>();

    public string JsonName;
    /// <summary>
    /// Targets defeated with rstk 0 during a turn's actions; RefreshCard hides their card objects
    /// and HP bars on the next Execute that has a scenario entry, or at the result step.
    /// </summary>
    private List<BattleCard> deathCardList = new List<BattleCard>();

    private void Awake()
    {
        // Many steps here count frames (interval, move spacing, fades, Scaleform waits), so their
        // real duration follows this 30 fps cap.
        Application.targetFrameRate = 30;
    }

    private bool isavailable = false;
    private bool isAlreadyPaused = false;
    /// <summary>
    /// On the first pause the battle log entries are removed; isAlreadyPaused then keeps it from
    /// repeating and also stops Skip from removing BattleStart a second time.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && !isAlreadyPaused)
        {
            isAlreadyPaused = true;
            LogFile.RemoveLog(LogFile.LOG_TYPE.BATTLE, "BattleStart");
            LogFile.RemoveLog(LogFile.LOG_TYPE.BATTLE, "BattleStanby");
            DebugEx.Log("Remove BattleLog");
        }
    }

    /// <summary>
    /// Slider position 3 means paused; it is saved as speed 0 so the next battle, which reads the
    /// saved speed in Start, does not open paused.
    /// </summary>
    private void OnDestroy()
    {
        if(speedSlider != null)
        {
            if (speedSlider.value == 3)
            {
                SystemData.SetBattleSpeed(0);
            }
        }
    }

    private string skipUrl = string.Empty;
    /// <summary>
    /// Leaves the battle: resets time scale, saves speed 0 if paused, stops coroutines on this
    /// component and all six helpers, clears Scaleform when the reason set it up, then loads
    /// skipUrl as a scene with the given parameters when sceneFlag is true, or as a URL otherwise.
    /// The tutorial button uses the scene form; other callers use the URL form.
    /// </summary>
    private void Skip(bool sceneFlag = false, Dictionary<string, object> dictionary = null)
    {
        DebugEx.Log("skip!!!!");
        // SpeedControl raises Time.timeScale for negative slider positions; it is put back to 1
        // before the scene changes.
        Time.timeScale = 1;

        BattleUtil.PlaySound("se_sys_menu_entr");

        if (speedSlider.value == 3)
        {
            SystemData.SetBattleSpeed(0);
        }

        bceMgr.StopAllCoroutines();
        bcControl.StopAllCoroutines();
        bCardAction.StopAllCoroutines();
        StopAllCoroutines();
        bCamera.StopAllCoroutines();
        bUiEffect.StopAllCoroutines();
        bcGen.StopAllCoroutines();

        // Only punishment and trap reasons initialize Scaleform in Start, so only they clear it
        // here; IsInitialized is reset in every case.
        if (isScaleformNeedInitialized())
        {
            BattleScaleform.Clear();
            BaseSystem.SwfCamera.ClearSwf();
        }
        BattleScaleform.IsInitialized = false;

        // OnApplicationPause may already have removed the BattleStart entry.
        if (!isAlreadyPaused)
        {
            LogFile.RemoveLog(LogFile.LOG_TYPE.BATTLE, "BattleStart");
        }

        BattleUtil.Destroy();
        if (sceneFlag)
		{
			DebugEx.Log("SKIP LOAD SCENE " + skipUrl);
			BaseSystem.LoadScene(skipUrl, dictionary);
		}
		else
		{
			DebugEx.Log("SKIP LOAD URL " + skipUrl);
			BaseSystem.LoadUrl(skipUrl);
		}
    }

    /// <summary>
    /// True for PUNISH_LV, PUNISH_STICK and TRAP, the same reasons that hide the strength panel and
    /// send Prepare_Start into the punishment or trap states.
    /// </summary>
    private bool isScaleformNeedInitialized()
    {
        if (
            reason == BattleDefine.REASON.PUNISH_LV ||
            reason == BattleDefine.REASON.PUNISH_STICK ||
            reason == BattleDefine.REASON.TRAP)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    // Use this for initialization
    private IEnumerator Start()
    {
        // Start runs as a coroutine: it polls every frame until content can be loaded, then runs
        // the whole setup once and breaks out. Order matters: helpers are added before they are
        // initialized, reason is read before Scaleform setup, the deck must finish before deck and
        // entryCard are copied, and isavailable is set last so Update starts only on a complete
        // setup.
        BaseSystem.KeepLoadingScene();
        LogFile.AddLog(LogFile.LOG_TYPE.BATTLE, "BattleStanby");
        Dictionary<string, object> dic_temp = new Dictionary<string, object>();

        while (true)
        {
            // Proceeds when BaseSystem is not available at all, or when it is and content loading
            // is Available or Running; any other state waits one more frame.
            if (!BaseSystem.IsAvailable ||
                (BaseSystem.IsAvailable && (BaseSystem.ContentLoadingState == BaseSystem.ContentLoadingStateType.Available ||BaseSystem.ContentLoadingState == BaseSystem.ContentLoadingStateType.Running)))
            {
                bCamera = CameraTransform.GetComponent<BattleCamera>();
                bCamera.CanControl = false;

                BattleUtil.Initialize();

                string paramsJson = string.Empty;

                // Expected layout is json.variable.data with base, card, unit, deck and scenario
                // entries; baseDic holds the battle-wide values read below, and scenarioList index
                // n is the entry for turn n.
                paramsJson = (string)BaseSystem.SceneParams["json"];

                DebugEx.Log("params " + paramsJson);
                IDictionary paramsDic = (IDictionary)Json.Deserialize(paramsJson);
                variableDic = (IDictionary)paramsDic["variable"];
                imageDic = (IDictionary)paramsDic["image"];
                dataDic = (IDictionary)variableDic["data"];


                allDic = dataDic;
                baseDic = (IDictionary)allDic["base"];


                cardList = (IList)allDic["card"];
                unitList = (IList)allDic["unit"];
                deckList = (IList)allDic["deck"];
                scenarioList = (IList)allDic["scenario"];
                // turn_limit drives the time bar and alert; turn_num is the last turn actually
                // played.
                turnLimit = BattleDefine.ToInt(baseDic["turn_limit"]);
                turnBattleEnd = BattleDefine.ToInt(baseDic["turn_num"]);

                directionDic.Add("BattleStart", battleStartObj);
                directionDic.Add("YouWin", youWinObj);
                directionDic.Add("YouLose", youLoseObj);
                directionDic.Add("Draw", drawObj);
                directionDic.Add("NewRecord", newRecordObj);
                directionDic.Add("TimesUp", timesUpObj);

                // Resolves the bundle path, then drives the request enumerator by hand with one
                // MoveNext per frame and waits while the status is Access. Only a Finished status
                // parses the bundle's main text asset; otherwise addWeaponList stays null and a
                // warning is logged. ResetRequest runs in both cases.
                string additionalWeaponJson = AssetBundleManager.GetFilenameByPath("Json/Battle/AdditionalWeapon.json");
                string additionalWeaponJsonUrl = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(additionalWeaponJson);
                IEnumerator additionalWeaponReq = AssetBundleManager.Request(additionalWeaponJsonUrl, 300, 0, string.Empty);

                while (additionalWeaponReq.MoveNext())
                {
                    yield return null;
                }
                while (AssetBundleManager.CheckWwwAccessMode(additionalWeaponJsonUrl) == AssetBundleConst.Status.Access)
                {
                    yield return null;
                }

                if (AssetBundleManager.CheckWwwAccessMode(additionalWeaponJsonUrl) == AssetBundleConst.Status.Finished)
                {
                    AssetBundle weaponBundle = AssetBundleManager.GetAssetBundle(additionalWeaponJsonUrl);
                    TextAsset additionalWeaponText = weaponBundle.mainAsset as TextAsset;
                    string add_weapon = additionalWeaponText.text;
                    DebugEx.Log("<color=lime>add_weapon </color>" + add_weapon);
                    IDictionary add_weapon_all = (IDictionary)Json.Deserialize(add_weapon);
                    addWeaponList = (IList)add_weapon_all["additional_weapon"];
                }
                else
                {
                    DebugEx.LogWarning("Failed to get AdditionalWeapon. mode:" + AssetBundleManager.CheckWwwAccessMode(additionalWeaponJsonUrl));
                }
                AssetBundleManager.ResetRequest(additionalWeaponJsonUrl);

                // Same request pattern for the extra skill list; addSkillList stays null when the
                // download does not finish.
                string additionalSkillJson = AssetBundleManager.GetFilenameByPath("Json/Battle/AdditionalSkill.json");
                string additionalSkillJsonUrl = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(additionalSkillJson);
                IEnumerator additionalSkillReq = AssetBundleManager.Request(additionalSkillJsonUrl, 300, 0, string.Empty);

                while (additionalSkillReq.MoveNext())
                {
                    yield return null;
                }
                while (AssetBundleManager.CheckWwwAccessMode(additionalSkillJsonUrl) == AssetBundleConst.Status.Access)
                {
                    yield return null;
                }

                if (AssetBundleManager.CheckWwwAccessMode(additionalSkillJsonUrl) == AssetBundleConst.Status.Finished)
                {
                    AssetBundle skillBundle = AssetBundleManager.GetAssetBundle(additionalSkillJsonUrl);
                    TextAsset additionalSkillText = skillBundle.mainAsset as TextAsset;
                    string add_skill = additionalSkillText.text;
                    DebugEx.Log("add_skill " + add_skill);
                    IDictionary add_skill_all = (IDictionary)Json.Deserialize(add_skill);
                    addSkillList = (IList)add_skill_all["additional_skill"];
                }
                else
                {
                    DebugEx.LogWarning("Failed to get AdditionalSkill. mode:" + AssetBundleManager.CheckWwwAccessMode(additionalSkillJsonUrl));
                }
                AssetBundleManager.ResetRequest(additionalSkillJsonUrl);

                // Fixed scene paths; the alert overlay stays hidden until TimeLimit_Alert, and the
                // bar width is read here before Update ever resizes it.
                timeBarTransform = GameObject.Find("Time_Limit/Fill").GetComponent<RectTransform>();
                timeBarAlert = GameObject.Find("Time_Limit/FillAlert").GetComponent<Image>();
                timeBarAlert.gameObject.SetActive(false);
                timeFillMax = timeBarTransform.sizeDelta.x;
                sliderHandleAnim = speedSlider.transform.FindChild("Handle Slide Area/HandleAnim").GetComponent<Animator>();
                touchBlockObj = GameObject.Find("Collision/Block");
                touchBlockObj.SetActive(false);

                // Five helpers are added on every pass through this setup, so it relies on running
                // once per scene.
                bcGen = this.GetComponent<BattleCardGenerator>();
                bcControl = this.gameObject.AddComponent<BattleCardControl>();
                bUiEffect = this.gameObject.AddComponent<BattleUIEffect>();
                bCardAction = this.gameObject.AddComponent<BattleCardAction>();
                bceMgr = this.gameObject.AddComponent<BattleWeaponEffectManager>();
                beMgr = this.gameObject.AddComponent<BattleEffectManager>();

                skipText = skipButton.transform.parent.FindChild("Frame/Fill/Label").GetComponent<Text>();

                // Tutorial battles leave to the "Tutorial" scene with tutorial_count as its json
                // parameter and replace any existing button listeners; other battles go to the
                // callback URL and add a listener without removing others. The result-screen tap
                // later invokes this same button in tutorial mode so the parameters match.
                if (variableDic != null && variableDic.Contains("tutorial"))
                {
                    skipUrl = "Tutorial";

                    dic_temp.Add("json", (string)variableDic["tutorial_count"]);
                    skipButton.onClick.RemoveAllListeners();
                    skipButton.onClick.AddListener(() =>
                    {
                        DebugEx.Log("Tutorial SKIP Assign");
                        Skip(true, dic_temp);
                    });
                }
                else
                {
                    skipUrl = (string)variableDic["callback"];
					skipButton.onClick.AddListener(() =>
					{
					    DebugEx.Log("NOT Tutorial SKIP Assign");
					    Skip();
					});
                }
                // Optional texts overwrite BattleDefine statics; a literal backslash-n sequence
                // becomes a space. In each pair only the first key is checked, and the second is
                // read directly.
                if (variableDic.Contains("text_force_1"))
                {
                    BattleDefine.ATTRIBUTE_BONUS_STRING_TITLE = variableDic["text_force_1"].ToString().Replace("\\n", " ");
                    BattleDefine.ATTRIBUTE_BONUS_STRING_TEXT = variableDic["text_force_2"].ToString().Replace("\\n", " ");
                }
                if (variableDic.Contains("text_leader_1"))
                {
                    BattleDefine.LEADER_SKILL_STRING_TITLE = variableDic["text_leader_1"].ToString().Replace("\\n", " ");
                    BattleDefine.LEADER_SKILL_STRING_TEXT = variableDic["text_leader_2"].ToString().Replace("\\n", " ");
                }
                if (variableDic.Contains("text_god_win"))
                {
                    BattleDefine.PUNISH_WIN_STRING = variableDic["text_god_win"].ToString().Replace("\\n", " ");
                    BattleDefine.PUNISH_LOSE_STRING = variableDic["text_god_lose"].ToString().Replace("\\n", " ");
                }
                if (variableDic.Contains("text_trap_win"))
                {
                    BattleDefine.TRAP_WIN_STRING = variableDic["text_trap_win"].ToString().Replace("\\n", " ");
                    BattleDefine.TRAP_LOSE_STRING = variableDic["text_trap_lose"].ToString().Replace("\\n", " ");
                }
                if (variableDic.Contains("bs_text"))
                {
                    BattleDefine.BATTLE_STRENGTH_TEXT = (string)variableDic["bs_text"];
                }
                // Starts at key 1 and stops at the first missing key; key n goes to TEXT_EVENT[n -
                // 1] and the loop runs while n < Length, so at most Length - 1 slots are filled.
                // With Length 3, text_event_1 and text_event_2 fill slots 0 and 1.
                for (int ti = 1; ti < BattleDefine.TEXT_EVENT.Length; ti++)
                {
                    if (variableDic.Contains("text_event_" + ti))
                    {
                        BattleDefine.TEXT_EVENT[ti - 1] = variableDic["text_event_" + ti].ToString().Replace("\\n", " ");
                    }
                    else
                    {
                        break;
                    }
                }
                if (variableDic.Contains("event_special_effect"))
                {
                    eventSpecialEffect = BattleDefine.ToInt64(variableDic["event_special_effect"]);
                }

                string cutin_bgm_str = (string)variableDic["cutin_bgm"];

                // Each helper receives the shared effect manager before reason is read; beMgr
                // itself is initialized later, after bcGen.
                bCardAction.Initialize(this, beMgr);
                bcControl.Initialize(this, beMgr);
                bceMgr.Initialize(beMgr);
                bUiEffect.Initialize(variableDic, baseDic, beMgr);
                BattleHitEffect.Initilize();

                reason = (BattleDefine.REASON)BattleDefine.ToInt(baseDic["reason"]);

                if (isScaleformNeedInitialized())
                {
                    BattleScaleform.Initialize();
                    StartCoroutine(BattleScaleform.SetParams());
                    DebugEx.Log("SCALEFORM IS INITIALIZED");
                }
                else
                {
                    BattleScaleform.SetDisplay(false);
                    DebugEx.Log("SCALEFORM ISN'T INITIALIZED");
                }

                entryCard = new Dictionary<int, BattleCard>();

                // Restores the saved slider position and derives interval, battleSpeed, time scale
                // and PauseFlag from it before the first Update step.
                speedSlider.value = SystemData.GetBattleSpeed();
                SpeedControl();

                userID = new long[BattleDefine.GROUP_NAME.Length];
                userID[0] = BattleDefine.ToInt64(baseDic["owner_user_id"]);
                userID[1] = BattleDefine.ToInt64(baseDic["enemy_user_id"]);

                // view_user_id may be absent; only an exact match with the enemy id mirrors the
                // view.
                if (variableDic["view_user_id"] != null && BattleDefine.ToInt64(variableDic["view_user_id"]) == userID[1])
                {
                    changeView = true;
                }

                // Prepare is the first state Update handles once loading finishes; Replay uses the
                // -5 state just before it.
                turnCurrent = (int)BattleState.Prepare;
                if (changeView)
                {
                    GameObject.Find("NameAlly/Text").GetComponent<Text>().text = (string)baseDic["enemy_user_name"];
                    GameObject.Find("NameEnemy/Text").GetComponent<Text>().text = (string)baseDic["owner_user_name"];
                }
                else
                {
                    GameObject.Find("NameAlly/Text").GetComponent<Text>().text = (string)baseDic["owner_user_name"];
                    GameObject.Find("NameEnemy/Text").GetComponent<Text>().text = (string)baseDic["enemy_user_name"];
                }

                leaderID[0] = BattleDefine.ToInt(baseDic["owner_leader_unit_id"]);
                leaderID[1] = BattleDefine.ToInt(baseDic["enemy_leader_unit_id"]);

                bcGen.Initialize(variableDic, baseDic, cardList, unitList, deckList, bceMgr, beMgr);
                beMgr.Initialize(this);
                // CreateDeck runs as its own coroutine; this loop polls createDeckFlag once a
                // frame and only then copies the generator's deck and entry dictionary.
                StartCoroutine(bcGen.CreateDeck(BattleDefine.DECK_X, BattleDefine.DECK_Y));


                while (true)
                {
                    if (bcGen.createDeckFlag)
                    {
                        DebugEx.Log("deck complete!");
                        break;
                    }

                    DebugEx.Log("deck stanby...");
                    yield return 0;
                }

                deck = bcGen.Deck;
                entryCard = bcGen.EntryDic;

                // Update also waits for bcGen.LoadCount to reach 0 and for the background to
                // finish, so setting isavailable here does not start the battle by itself.
                StartCoroutine(beMgr.AutoStop());
                StartCoroutine(SetBackGroundImage());
                isavailable = true;

                // The direct long cast matches MiniJSON, which parses whole numbers as long.
                if (baseDic["view_battle_strength"] != null && (long)baseDic["view_battle_strength"] == 0)
                {
                    viewBattleStrengthPanel = false;
                }
                else if (reason == BattleDefine.REASON.PUNISH_LV ||
                         reason == BattleDefine.REASON.PUNISH_STICK ||
                         reason == BattleDefine.REASON.TRAP)
                {
                    viewBattleStrengthPanel = false;
                }

                BattleUtil.PlaySound("bg_droid_invasion");
                break;
            }
            yield return 0;
        }
    }
    /// <summary>
    /// With base additional_info.bg_img, loads bundled background 1 as a fallback and requests the
    /// named image over HTTP under the key "BackGround" with a 60 timeout; the loop uses the
    /// download on Finished and keeps the fallback on TimeOut or Error. Without bg_img, it loads
    /// the image numbered bg_img_no and skips the loop. The texture is applied only after the loop,
    /// then endBgLoad releases Update.
    /// </summary>
    private IEnumerator SetBackGroundImage()
    {
        bool flag = true;
        Texture2D tex = null;
        string bgImagePath = string.Empty;
        GameObject bgObject = GameObject.Find(BattleDefine.IMAGE_BG);
        if (baseDic.Contains("additional_info"))
        {
            IDictionary additional_info = baseDic["additional_info"] as IDictionary;
            if (additional_info != null && additional_info.Contains("bg_img"))
            {
                bgImagePath = additional_info["bg_img"].ToString();
            }
        }

        if (string.IsNullOrEmpty(bgImagePath))
        {
            tex = Resources.Load("2DImage/Battle/Background/" + BattleDefine.IMAGE_BG_PATH + BattleDefine.ToInt(baseDic["bg_img_no"])) as Texture2D;
            flag = false;
        }
        else
        {
            tex = Resources.Load("2DImage/Battle/Background/" + BattleDefine.IMAGE_BG_PATH + 1) as Texture2D;
            NetworkManager.RequestHttp("BackGround", NetworkManager.GetBaseServer(false) + "img/" + bgImagePath, null, 60);
        }


        while (flag)
        {
            if (NetworkManager.CheckWwwAccessMode("BackGround") == NetworkConst.Status.Finished)
            {
                WWW www = (WWW)NetworkManager.GetWwwData("BackGround");
                tex = www.texture;
                break;
            }
            else if (NetworkManager.CheckWwwAccessMode("BackGround") == NetworkConst.Status.TimeOut)
            {
                break;
            }
            else if(NetworkManager.CheckWwwAccessMode("BackGround") == NetworkConst.Status.Error)
            {
                break;
            }

            yield return 0;
        }

        BattleDefine.RendererBlock renderBlock = new BattleDefine.RendererBlock(tex, bgObject.renderer);
        BattleUtil.SetRenderBlock(renderBlock, Color.white);

        NetworkManager.ResetRequest("BackGround");
        endBgLoad = true;
    }

    /// <summary>
    /// Picks the viewer's battle_strength block (enemy when changeView) and queues up to three
    /// panels in order: the event panel only when eventSpecialEffect is nonzero, then attribute,
    /// then leader. Each is queued only when IsDispBattleStrengthPanel marks it for at least one
    /// side.
    /// </summary>
    private void BattleStrengthProc()
    {
        int[] max_attack = new int[BattleDefine.SIDE.Length];
        for (int si = 0; si < BattleDefine.SIDE.Length; si++)
        {
            IDictionary averageStrengthDic = GetDic(baseDic, "battle_strength", BattleDefine.SIDE[si]);
            max_attack[si] = BattleDefine.ToInt(averageStrengthDic["org"]);
        }

        // Indexed [type][side], with type 0 max_attack, 1 attribute and 2 leader, and side in
        // BattleDefine.SIDE order.
        bool[][] dispPanelFlag = IsDispBattleStrengthPanel();

        IDictionary bsElementDic;
        if (changeView)
        {
            bsElementDic = GetDic(baseDic, "battle_strength", BattleDefine.SIDE[1]);
        }
        else
        {
            bsElementDic = GetDic(baseDic, "battle_strength", BattleDefine.SIDE[0]);
        }

        if (eventSpecialEffect != 0)
        {
            IsInvokeMAL(bsElementDic, BattleDefine.TEXT_EVENT[0], BattleDefine.TEXT_EVENT[1], dispPanelFlag[0], "max_attack");
        }
        IsInvokeMAL(bsElementDic, BattleDefine.ATTRIBUTE_BONUS_STRING_TITLE, BattleDefine.ATTRIBUTE_BONUS_STRING_TEXT, dispPanelFlag[1], "attribute");
        IsInvokeMAL(bsElementDic, BattleDefine.LEADER_SKILL_STRING_TITLE, BattleDefine.LEADER_SKILL_STRING_TEXT, dispPanelFlag[2], "leader");
    }

    /// <summary>
    /// Queues one RisePanel call when either side's flag is set. The two kind strings are one per
    /// side: for attribute, each side's &lt;side&gt;_user_attribute is read, and flagged sides map
    /// "1" to light, "2" to dark and anything else to neutral, while unflagged sides keep the raw
    /// value; for leader, flagged sides become "leader"; for max_attack, only slot 0 becomes
    /// "max_attack" plus eventSpecialEffect. The pair is swapped under changeView so slot 0 is the
    /// viewer. E.g. flags {true, false} with owner attribute "2" give {"dark", enemy raw value}.
    /// </summary>
    private void IsInvokeMAL(IDictionary idictionary, string title,string text, bool[] flag,string index)
    {
        if (flag[0] || flag[1])
        {
            PanelElement pe = new PanelElement();
            pe.pCoroutine = bUiEffect.RisePanel;

            string[] pv_kind2 = new string[] { string.Empty, string.Empty };

            if (index == "attribute")
            {
                for (int i = 0; i < flag.Length; i++)
                {
                    pv_kind2[i] = baseDic[BattleDefine.SIDE[i] + "_user_attribute"].ToString();
                    if (flag[i])
                    {
                        if (pv_kind2[i] == "1")
                        {
                            pv_kind2[i] = "light";
                        }
                        else if (pv_kind2[i] == "2")
                        {
                            pv_kind2[i] = "dark";
                        }
                        else
                        {
                            pv_kind2[i] = "neutral";
                        }
                    }
                }
            }

            for (int i = 0; i < flag.Length; i++)
            {
                if (index == "leader" && flag[i])
                {
                    pv_kind2[i] = "leader";
                }
            }
            if (index == "max_attack" && eventSpecialEffect != 0)
            {
                pv_kind2[0] = index + eventSpecialEffect;
            }

            if (changeView)
            {
                string t = pv_kind2[0];
                pv_kind2[0] = pv_kind2[1];
                pv_kind2[1] = t;
            }
            PanelValue pv = new PanelValue();
            SetPanelValue(ref pv , title, text, pv_kind2, unitList, GetDic(idictionary, index));
            pe.pValue = pv;

            coroutineList.Add(pe);
        }
    }
    /// <summary>
    /// For each side and each of the three types, a panel is wanted when
    /// battle_strength.&lt;side&gt;.&lt;type&gt;.type is not -1. E.g. owner leader type 5 and enemy
    /// leader type -1 give dispPanelFlag[2] = {true, false}.
    /// </summary>
    private bool[][] IsDispBattleStrengthPanel()
    {
        string[] type = new string[] { "max_attack", "attribute", "leader" };
        bool[][] dispPanelFlag = new bool[][] { new bool[2], new bool[2], new bool[2] };

        for (int si = 0; si < BattleDefine.SIDE.Length; si++)
        {
            IDictionary averageStrengthElementDic = GetDic(baseDic, "battle_strength", BattleDefine.SIDE[si]);
            for (int i = 0; i < type.Length; i++)
            {
                IDictionary bsElementDic = GetDic(averageStrengthElementDic, type[i]);
                int bsType = BattleDefine.ToInt(bsElementDic["type"]);
                if (bsType != -1)
                {
                    dispPanelFlag[i][si] = true;
                }
            }
        }

        return dispPanelFlag;
    }

    /// <summary>
    /// Reads only scenario turn 0's skill list. For each skill_info entry i that has a scenario
    /// skill at the same index, it takes the next entry of SIDE[0]'s battle_strength skill list,
    /// and once that list runs out it switches to SIDE[1]'s list from its start. E.g. two owner
    /// skills and three scenario skills map to SIDE[0] indices 0 and 1, then SIDE[1] index 0. Each
    /// pair is recorded in receiveSkill and queued as a panel with empty kinds.
    /// </summary>
    private void SkillProc()
    {
        IList skill_infoList = (IList)baseDic["skill_info"];

        if (scenarioList.Count != 0)
        {
            IDictionary scenarioDic = scenarioList[0] as IDictionary;
            if (scenarioDic != null && scenarioDic["skill"] != null)
            {
                string player = BattleDefine.SIDE[0];

                IList scenarioSkill = (IList)scenarioDic["skill"];

                IList skillList = (IList)GetDic(baseDic, "battle_strength", BattleDefine.SIDE[0])["skill"];
                IDictionary skillDic;
                int jCount = 0;

                for (int i = 0; i < skill_infoList.Count; i++)
                {
                    IDictionary skillInfoDic = (IDictionary)skill_infoList[i];
                    string skillName = (string)skillInfoDic["skill_name"];
                    string skillComment = (string)skillInfoDic["skill_comment"];
                    // skill_info entries past the end of turn 0's scenario skill list produce no
                    // panel.
                    if (scenarioSkill.Count > i )
                    {
                        IDictionary secnarioSkillNum = (IDictionary)scenarioSkill[i];
                        if (skillList.Count > jCount)
                        {
                            skillDic = (IDictionary)skillList[jCount++];
                        }
                        else
                        {
                            jCount = 0;
                            player = BattleDefine.SIDE[1];
                            skillList = (IList)GetDic(baseDic, "battle_strength", BattleDefine.SIDE[1])["skill"];
                            skillDic = (IDictionary)skillList[jCount++];
                        }
                        // jCount has already been incremented, so jCount - 1 is the index just
                        // used.
                        receiveSkill[player + (jCount - 1)] = new BattleDefine.SkillInfo(skillName, skillComment);
                        DebugEx.Log("<color=blue>" + player + (jCount - 1) + " " + skillName + " " + skillComment + "</color>");

                        PanelElement pe = new PanelElement();
                        pe.pCoroutine = bUiEffect.RisePanel;
                        // Only the panel text is cut at the marker; receiveSkill above keeps the
                        // full comment.
                        if (skillComment.Contains("<flashnodisp>"))
                        {
                            skillComment = skillComment.Substring(0, skillComment.IndexOf("<flashnodisp>"));
                        }
                        PanelValue pv = new PanelValue();
                        SetPanelValue(ref pv, skillName, skillComment, new string[] { string.Empty, string.Empty }, unitList, skillDic, secnarioSkillNum, skillInfoDic);
                        pe.pValue = pv;
                        coroutineList.Add(pe);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Strength panels leave scenarioDic and skillInfoDic null; skill panels pass both.
    /// </summary>
    private void SetPanelValue(ref PanelValue pv,string title, string text, string[] kind, IList unitList, IDictionary bsElementDic,IDictionary scenarioDic = null, IDictionary skillInfoDic = null)
    {
        pv.title = title;
        pv.text = text;
        pv.kind = kind;
        pv.unitList = unitList;
        pv.bsElementDic = bsElementDic;
        pv.scenarioDic = scenarioDic;
        pv.skillInfoDic = skillInfoDic;
    }

    /// <summary>
    /// bgm_no is used only when it is a defined CutinBgm value, otherwise bg_cutin_opp_01. A
    /// cutin_id below the threshold plays the opponent cut-in, one above plays the ally cut-in, and
    /// 0 or exactly the threshold plays none and sets cutinEndFlag at once, which lets
    /// Prepare_Start continue.
    /// </summary>
    private void CutinProc()
    {
        IDictionary cutinInfoDic = (IDictionary)baseDic["cutin_info"];
        int cutin_id = BattleDefine.ToInt(cutinInfoDic["cutin_id"]);
        BattleDefine.CutinBgm cutin_bgm_val = BattleDefine.CutinBgm.bg_cutin_opp_01;
		if (Enum.IsDefined(typeof(BattleDefine.CutinBgm), (BattleDefine.CutinBgm)Convert.ToInt32(cutinInfoDic["bgm_no"])))
		{
			cutin_bgm_val = (BattleDefine.CutinBgm)Convert.ToInt32(cutinInfoDic["bgm_no"]); 
			DebugEx.Log("CUTIN BGM " + cutin_bgm_val);
		}

        if (cutin_id != 0)
        {

            if (cutin_id < BattleDefine.CUTIN_ID_THRESHOLD )
            {
        		StartCoroutine(bUiEffect.Cutin(cutinInfoDic, cutin_bgm_val.ToString()));
            }
            else if(cutin_id > BattleDefine.CUTIN_ID_THRESHOLD )
            {
                StartCoroutine(bUiEffect.CutinAlly(cutinInfoDic, cutin_bgm_val.ToString()));
            }
            else
            {
                cutinEndFlag = true;
            }
        }
        else
        {
            cutinEndFlag = true;
        }
    }

    /// <summary>
    /// Runs the whole punishment (flag true) or trap (flag false) battle, then never returns to the
    /// turn loop: Update parks in Punishment_Wait or Trap_Wait, which do nothing. Steps: block
    /// touch, move rows 0 to 3 forward one at a time, play the Scaleform clip until its frame
    /// counter reaches a set value, decide win or loss for the viewer with music, show the result
    /// panel text, then wait for a tap and leave through Skip.
    /// </summary>
    private IEnumerator Punishment_Trap(bool flag)
    {
        int frameCount = 0;
        int margin = 5; //ウェイトフレームのマージン

        int frame = -1;
        int endFlash = 0;

        bCamera.Reset();
        bCamera.CanControl = false;

        touchBlockObj.SetActive(true);

        // Only the slider's value is changed here; SpeedControl is not called.
        speedSlider.value = 0;

        // Same MoveFront indices Update uses for turns 0 to 3, each followed by a wait of
        // MOVE_FRAME_NUM[0] + margin frames before the next one starts.
        StartCoroutine(bcControl.MoveFront(0,deck));
        while(frameCount < (BattleDefine.MOVE_FRAME_NUM[0] + margin))
        {
            frameCount++;
            yield return 0;
        }
        frameCount = 0;

        StartCoroutine(bcControl.MoveFront(1, deck));
        while (frameCount < (BattleDefine.MOVE_FRAME_NUM[0] + margin))
        {
            frameCount++;
            yield return 0;
        }
        frameCount = 0;

        StartCoroutine(bcControl.MoveFront(2, deck));
        while (frameCount < (BattleDefine.MOVE_FRAME_NUM[0] + margin))
        {
            frameCount++;
            yield return 0;
        }
        frameCount = 0;

        StartCoroutine(bcControl.MoveFront(3, deck));
        while (frameCount < (BattleDefine.MOVE_FRAME_NUM[0] + margin))
        {
            frameCount++;
            yield return 0;
        }
        frameCount = 0;


        if (flag)
        {
            // frame starts at -1 so the loop runs at least once; it polls the Scaleform frame each
            // pass until it reaches 342, and hides both card groups once, from frame 242 on.
            frame = -1;
            endFlash = 342;
            bool deactiveFlag = false;
            StartCoroutine(BattleScaleform.PlayGod());
            StartCoroutine(bUiEffect.Fade(bUiEffect.BlackScaleform, true, BattleDefine.FADE_FRAME_NUM, true));
            while (frame < endFlash)
            {
                if(!deactiveFlag && frame >= endFlash - 100)
                {
                    GameObject.Find("3D/Card/Card_Ally").SetActive(false);
                    GameObject.Find("3D/Card/Card_Enemy").SetActive(false);
                    deactiveFlag = true;
                }

                frame = BattleScaleform.GetCurrentFrame();
                yield return 0;
            }

            StartCoroutine(bUiEffect.Fade(bUiEffect.BlackScaleform, false, BattleDefine.FADE_FRAME_NUM + 20, false));
            StartCoroutine(bUiEffect.Fade(bUiEffect.Black, false, BattleDefine.FADE_FRAME_NUM + 20, false));
        }
        else
        {
            frame = -1;

            // The trap clip's end frame depends on which side is viewing.
            if (changeView)
            {
                endFlash = 815;
            }
            else
            {
                endFlash = 154;
            }

            StartCoroutine(BattleScaleform.PlayTrap(changeView));


            bUiEffect.Gray[0].transform.parent.gameObject.SetActive(true);
            StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[0], true, BattleDefine.FADE_FRAME_NUM, true, 0.5f));
            StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[1], true, BattleDefine.FADE_FRAME_NUM, true, 0.5f));
            while (frame < endFlash)
            {
                frame = BattleScaleform.GetCurrentFrame();
                yield return 0;
            }

            StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[0], false, BattleDefine.FADE_FRAME_NUM, false));
            StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[1], false, BattleDefine.FADE_FRAME_NUM, false));
        }

        // win_lose is from the owner's side; under changeView WIN and LOSE swap and anything else
        // is left alone, and the swapped value picks the music.
        BattleDefine.WIN_LOSE winLose = (BattleDefine.WIN_LOSE)BattleDefine.ToInt(baseDic["win_lose"]);

        if (changeView)
        {
            switch (winLose)
            {
                case BattleDefine.WIN_LOSE.WIN:
                    winLose = BattleDefine.WIN_LOSE.LOSE;
                    BattleUtil.PlaySound("bg_carbon_freeze_2");
                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter", BattleDefine.LOSE_SOUND_WAIT));
                    break;
                case BattleDefine.WIN_LOSE.LOSE:
                    winLose = BattleDefine.WIN_LOSE.WIN;
                    BattleUtil.PlaySound("bg_new_hope_2");
                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1));
                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2));
                    break;
                default:
                    DebugEx.Log("DRAW");
                    break;
            }
        }
        else
        {
            switch (winLose)
            {
                case BattleDefine.WIN_LOSE.WIN:
                    BattleUtil.PlaySound("bg_new_hope_2");
                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1));
                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2));
                    break;
                case BattleDefine.WIN_LOSE.LOSE:
                    BattleUtil.PlaySound("bg_carbon_freeze_2");
                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter", BattleDefine.LOSE_SOUND_WAIT));
                    break;
                default:
                    DebugEx.Log("DRAW");
                    break;
            }
        }

        // Both anchors at (0.5, 0) pin the result panel to the bottom centre before its text is
        // laid out.
        GameObject panel = bUiEffect.BattlePanel;
        panel.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
        panel.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
        DebugEx.Log("ANCHOR CHANGE");

        // Punishment plays the YouWin or YouLose clip; the panel text is laid out while frame is
        // still -1, which includes the first pass, and the loop then waits for clip frame 530. The
        // text is chosen by changeView alone, not by winLose.
        if(flag)
        {
            if (winLose == BattleDefine.WIN_LOSE.WIN)
            {
                touchBlockObj.SetActive(true);
                StartCoroutine(BattleScaleform.Play("YouWin"));
            }
            else
            {
                StartCoroutine(BattleScaleform.Play("YouLose"));
            }

            frame = -1;
            endFlash = 530;
            while (frame < endFlash)
            {
                if (frame == -1)
                {
                    StartCoroutine(bUiEffect.RiseAnim(panel, true, "FadeIn_Punish"));
                    panel.transform.FindChild("Card").gameObject.SetActive(false);
                    RectTransform panel_text = panel.transform.FindChild("Text").GetComponent<RectTransform>();
                    panel_text.anchoredPosition = new Vector2(0, 0);
                    panel_text.sizeDelta = new Vector2(270, 70);
                    panel_text.pivot = new Vector2(0.5f, 0.5f);
                    Text panel_ui_text = panel_text.GetComponent<Text>(); 
                    panel_ui_text.alignment = TextAnchor.MiddleCenter;
                    if (changeView)
                    {
                        panel_ui_text.text = BattleDefine.PUNISH_WIN_STRING;
                    }
                    else
                    {
                        panel_ui_text.text = BattleDefine.PUNISH_LOSE_STRING;
                    }
                }

                frame = BattleScaleform.GetCurrentFrame();
                yield return 0;
            }
        }
        else
        {
            // Trap shows its panel at once and waits END_WAIT_TIME seconds, a wait that follows
            // Time.timeScale.
            StartCoroutine(bUiEffect.RiseAnim(panel, true, "FadeIn_Punish"));
            panel.transform.FindChild("Card").gameObject.SetActive(false);
            var panel_text = panel.transform.FindChild("Text").GetComponent<RectTransform>();
            panel_text.anchoredPosition = new Vector2(0, 0);
            panel_text.sizeDelta = new Vector2(270, 70);
            panel_text.pivot = new Vector2(0.5f, 0.5f);
            var panel_ui_text = panel_text.GetComponent<Text>();
            panel_ui_text.alignment = TextAnchor.MiddleCenter;
            if (changeView)
            {
                panel_ui_text.text = BattleDefine.TRAP_WIN_STRING;
            }
            else
            {
                panel_ui_text.text = BattleDefine.TRAP_LOSE_STRING;
            }

            yield return new WaitForSeconds(BattleDefine.END_WAIT_TIME);

        }

        // Waits for a primary press (mouse button 0), starts a fade to black and leaves through
        // Skip.
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                StartCoroutine(bUiEffect.Fade(bUiEffect.Black, true, BattleDefine.FADE_FRAME_NUM, true));


                Skip();
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Shows the TimesUp banner, waits 2.5 seconds through a flag set by CallMethodAsync, then
    /// turns off the banner's Animator so alpha can be driven by hand. Each of the Row1 child
    /// images loses 1 / FADE_FRAME_NUM alpha per frame for FADE_FRAME_NUM frames (e.g. 10 frames at
    /// 0.1 each), and the YouLose or Draw banner follows; Update calls this only from the branch
    /// where winLose is not WIN.
    /// </summary>
    private IEnumerator TimeLimit(BattleDefine.WIN_LOSE win_lose)
    {
        bool timesUpEndFlag = false;
        directionDic["TimesUp"].SetActive(true);
        StartCoroutine(BattleUtil.CallMethodAsync(delegate { timesUpEndFlag = true; }, 2.5f));
        while(!timesUpEndFlag)
        {
            yield return 0;
        }
        int frameCount = 0;
        float ratio = 1f / BattleDefine.FADE_FRAME_NUM;
        Transform row1Transform = directionDic["TimesUp"].transform.FindChild("Row1");
        row1Transform.parent.GetComponent<Animator>().enabled = false;

        Image[] imageArray = new Image[row1Transform.childCount];
        for (int i = 0; i < imageArray.Length; i++)
        {
            imageArray[i] = row1Transform.GetChild(i).GetComponent<Image>();
        }

        while (frameCount < BattleDefine.FADE_FRAME_NUM)
        {
            frameCount++;
            for (int i = 0; i < row1Transform.childCount; i++)
            {
                Image image = imageArray[i];
                image.color -= new Color(0, 0, 0, ratio);
            }

            yield return 0;
        }

        if (win_lose == BattleDefine.WIN_LOSE.LOSE)
        {
            directionDic["YouLose"].SetActive(true);
        }
        else if (win_lose == BattleDefine.WIN_LOSE.DRAW)
        {
            directionDic["Draw"].SetActive(true);
        }

        yield return 0;
    }

    /// <summary>
    /// Endless pulse of the red alert overlay: alpha moves 15% of the gap toward its target each
    /// frame (from 0: 0.15, 0.2775, ...), the target flips to 0 once alpha reaches 0.9 and back to
    /// 1 once it falls to 0.1. The starting value is taken from the red channel. It ends only when
    /// coroutines on this component are stopped.
    /// </summary>
    private IEnumerator TimeLimit_Alert()
    {
        timeBarAlert.gameObject.SetActive(true);
        float current = timeBarAlert.color.r;
        float target = 1f;

        while (true)
        {
            current = Mathf.Lerp(current, target, 0.15f);
            timeBarAlert.color = new Color(1, 0, 0, current);

            if(current >= 0.9){
                target = 0;
            }
            else if(current <= 0.1f){
                target = 1;
            }

            yield return 0;
        }
    }

    /// <summary>
    /// Runs the delegate after the given seconds of scaled time.
    /// </summary>
    private IEnumerator BMethod(BattleDefine.BattleMethod method,float time)
    {
        yield return new WaitForSeconds(time);

        method();
    }
    // Update is called once per frame
    private void Update()
    {
        // Nothing happens until Start has finished, the generator reports no pending loads and the
        // background is applied. After that, a step runs only when not paused, bcControl, bceMgr
        // and bCardAction have no running coroutines, the panel queue is empty and intervalCount
        // has passed interval; negative turnCurrent also needs bUiEffect idle.
        if (!isavailable)
        {
            return;
        }

        if (bcGen.LoadCount == 0 && endBgLoad)
        {
            // -5 is the Replay state: fade to black if the overlay is not already showing, then
            // move straight to Prepare; Replay's negative intervalCount holds off the Prepare step
            // until the fade has run.
            if (turnCurrent == -5)
            {
                if (!bUiEffect.Black.gameObject.activeInHierarchy)
                {
                    StartCoroutine(bUiEffect.Fade(bUiEffect.Black, true, BattleDefine.FADE_FRAME_NUM, true));
                }
                turnCurrent = -4;

            }


            if (!PauseFlag && bcControl.CoroutineCount == 0 && bceMgr.CoroutineCount == 0 && bCardAction.CoroutineCount == 0 && coroutineList.Count == 0)
            {
                if (turnCurrent >= 0)
                {
                    // The post-increment compares the old value, so with interval 30 the step
                    // fires when the old value is 31, on the 32nd qualifying frame; with interval
                    // 0 it fires on the second.
                    if (intervalCount++ > interval)
                    {
                        // E.g. with turnBattleEnd 20, turns 1 to 20 execute scenario entries, 21
                        // is the result step, which increments twice and leaves 23, and every
                        // later frame falls into the waiting branch below.
                        if (turnCurrent <= turnBattleEnd + 1)
                        {
                            // Turn 0 executes no scenario entry; scenarioList[0] is consumed
                            // earlier by SkillProc. It hides the strength panel, hands battleSpeed
                            // to the camera and moves row 0 forward.
                            if (turnCurrent == 0)
                            {
                                if (viewBattleStrengthPanel)
                                {
                                    StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattleStrength, false, "FadeOut"));
                                }

                                bCamera.BattleSpeed = battleSpeed;
                                bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;

                                StartCoroutine(bcControl.MoveFront(turnCurrent, deck));

                            }
                            else if (turnCurrent == turnBattleEnd + 1)
                            {
                                // Result step: hides the last defeated cards, schedules touch
                                // unblocking after BLOCK_TIME and tap acceptance after
                                // END_WAIT_TIME, then picks the banner and music from the viewer's
                                // win or loss.
                                RefreshCard();

                                StartCoroutine(BMethod(delegate { touchBlockObj.SetActive(false); }, BattleDefine.BLOCK_TIME));
                                StartCoroutine(BMethod(delegate { endWaitFlag = true; }, BattleDefine.END_WAIT_TIME));


                                BattleDefine.WIN_LOSE winLose = (BattleDefine.WIN_LOSE)BattleDefine.ToInt(baseDic["win_lose"]);

                                if (changeView)
                                {
                                    switch (winLose)
                                    {
                                        case BattleDefine.WIN_LOSE.WIN:
                                            winLose = BattleDefine.WIN_LOSE.LOSE;
                                            break;
                                        case BattleDefine.WIN_LOSE.LOSE:
                                            winLose = BattleDefine.WIN_LOSE.WIN;
                                            break;
                                        default:
                                            DebugEx.Log("DRAW");
                                            break;
                                    }
                                }


                                if (winLose == BattleDefine.WIN_LOSE.WIN)
                                {
                                    BattleUtil.PlaySound("bg_new_hope_2");
                                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1));
                                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2));

                                    touchBlockObj.SetActive(true);
                                    directionDic["YouWin"].SetActive(true);
                                }
                                else
                                {
                                    BattleUtil.PlaySound("bg_carbon_freeze_2");
                                    StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter", BattleDefine.LOSE_SOUND_WAIT));
                                    DebugEx.Log("reason " + reason);
                                    if (reason == BattleDefine.REASON.TIME_LIMIT)
                                    {
                                        touchBlockObj.SetActive(true);
                                        StartCoroutine(TimeLimit(winLose));
                                    }
                                    else
                                    {
                                        touchBlockObj.SetActive(true);
                                        directionDic["YouLose"].SetActive(true);
                                    }
                                }

                                // Together with the increment after the time bar update, this
                                // moves turnCurrent two past turnBattleEnd + 1, so the result step
                                // runs only once.
                                turnCurrent++;

                            }
                            else
                            {
                                DebugEx.Log("<color=blue>TURN" + turnCurrent + "</color>!!!!!!");

                                // Turns below MOVE_TURN still bring rows forward; from turn 2 the
                                // player may move the camera.
                                if (turnCurrent < BattleDefine.MOVE_TURN )
                                {
                                    StartCoroutine(bcControl.MoveFront(turnCurrent, deck));

                                    if (turnCurrent > 1)
                                    {
                                        bCamera.CanControl = true;
                                        bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleSequence;
                                    }
                                }

                                // CardStateUpdate runs after this turn's actions are started,
                                // ageing stun and one-turn effects by one turn.
                                Execute(turnCurrent);
                                CardStateUpdate();

                                // E.g. turnLimit 60 starts the alert on turn 50; the alert never
                                // starts if the battle ends before that turn.
                                if (turnCurrent == turnLimit - 10)
                                {
                                    StartCoroutine(TimeLimit_Alert());
                                }
                            }
                            // Width = (1 - turnCurrent / turnLimit) times the full width, taken
                            // before the increment; turn 15 of 60 leaves 75% of the bar.
                            timeBarTransform.sizeDelta = new Vector2((1 - ((float)turnCurrent / (float)turnLimit)) * Mathf.Abs(timeFillMax), timeBarTransform.sizeDelta.y);
                            turnCurrent++;
                            intervalCount = 0;

                        }
                        else
                        {
                            // After the result, a primary press is accepted only once endWaitFlag
                            // is set; tutorial battles invoke the skip button so its listener
                            // supplies the tutorial parameters.
                            skipText.text = "Next";

                            if(Input.GetMouseButtonDown(0) && endWaitFlag)
                            {
                                StartCoroutine(bUiEffect.Fade(bUiEffect.Black, true, BattleDefine.FADE_FRAME_NUM, true));

                                if (variableDic != null && variableDic.Contains("tutorial"))
                                {
                                    skipButton.onClick.Invoke();
                                }
                                else
                                {
                                    Skip();
                                }
                            }
                        }
                    }
                }
                else if(bUiEffect.CoroutineCount == 0 && coroutineList.Count == 0)
                {
                    if (intervalCount++ > interval)
                    {
                        switch ((BattleState)turnCurrent)
                        {
                            // Fades in from black, sets cards to their starting layout, starts the
                            // camera and moves on to the cut-in.
                            case BattleState.Prepare:
                                BattleUtil.PlaySound("bg_droid_invasion");
                                StartCoroutine(bUiEffect.Fade(bUiEffect.Black, false, BattleDefine.FADE_FRAME_NUM));
                                StartCoroutine(bcControl.MoveInit(deck));
                                bCamera.StartCamera();
                                turnCurrent++;
                                break;
                            case BattleState.Prepare_Cutin:
                                CutinProc();
                                turnCurrent++;
                                break;
                            // Waits for the cut-in to end, shows the viewer's original strength
                            // and the BattleStart banner, starts the two-second timer for
                            // battleStartEndFlag and plays the battle music (bgm_battle when
                            // given).
                            case BattleState.Prepare_Start:
                                if (cutinEndFlag)
                                {
                                    if (!changeView)
                                    {
                                        bUiEffect.BattleStrengthText.text = BattleDefine.ToInt(GetDic(baseDic, "battle_strength", "owner")["org"]).ToString();
                                    }
                                    else
                                    {
                                        bUiEffect.BattleStrengthText.text = BattleDefine.ToInt(GetDic(baseDic, "battle_strength", "enemy")["org"]).ToString();
                                    }

                                    if (viewBattleStrengthPanel)
                                    {
                                        StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattleStrength, true, "FadeIn"));
                                    }

                                    directionDic["BattleStart"].SetActive(true);

                                    BattleUtil.PlaySound("se_forcebattle_start");
                                    StartCoroutine(BattleUtil.CallMethodAsync(delegate { battleStartEndFlag = true; }, 2f));   

                                    if(variableDic.Contains("bgm_battle"))
                                    {
                                        BattleUtil.PlaySound(variableDic["bgm_battle"].ToString());
                                    }
                                    else
                                    {
                                        BattleUtil.PlaySound("bg_sith_spacecraft");
                                    }

                                    // Punishment and trap reasons jump backwards to -10 or -8;
                                    // other reasons continue to Prepare_Strength.
                                    if (reason == BattleDefine.REASON.PUNISH_LV || reason == BattleDefine.REASON.PUNISH_STICK)
                                    {
                                        turnCurrent = (int)BattleState.Punishment;
                                    }
                                    else if (reason == BattleDefine.REASON.TRAP)
                                    {
                                        turnCurrent =(int)BattleState.Trap;
                                    }
                                    else
                                    {
                                        turnCurrent++;
                                    }
                                }
                                break;
                            // Hides the banner, queues strength and skill panels and starts
                            // playing them; Update then holds turn 0 until the queue is empty.
                            case BattleState.Prepare_Strength:
                                if (battleStartEndFlag)
                                {
                                    directionDic["BattleStart"].SetActive(false);
                                    BattleStrengthProc();
                                    SkillProc();
                                    StartCoroutine(ExecuteCoroutine());
                                    turnCurrent++;
                                }
                                break;
                            // Both special states hand the rest of the battle to Punishment_Trap
                            // and then wait in their _Wait state, which Update leaves untouched.
                            case BattleState.Punishment:
                                if (battleStartEndFlag)
                                {
                                    bCamera.BattleSpeed = 4;
                                    bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;
                                    StartCoroutine(Punishment_Trap(true));
                                    turnCurrent++;
                                }
                                break;
                            case BattleState.Punishment_Wait:
                                break;
                            case BattleState.Trap:
                                if (battleStartEndFlag)
                                {
                                    bCamera.BattleSpeed = 4;
                                    bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;
                                    StartCoroutine(Punishment_Trap(false));
                                    turnCurrent++;
                                }
                                break;
                            case BattleState.Trap_Wait:
                                break;
                        }
                        intervalCount = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the card object and HP bar of each card recorded as defeated, then empties the list.
    /// </summary>
    private void RefreshCard()
    {
        if (deathCardList.Count != 0)
        {
            foreach (BattleCard bc in deathCardList)
            {
                bc.obj_card.SetActive(false);
                bc.hp_bar.parent.gameObject.SetActive(false);
            }
        }
        deathCardList.Clear();
    }

    /// <summary>
    /// Resets the per-turn sound counters, returns when the scenario has no entry for this turn,
    /// hides last turn's defeated cards, then applies the entry in this order: Move first so later
    /// deck lookups see new cells, Entry using the same move list for placement, Action to start
    /// attacks, and Skill, which also clears last turn's received skills.
    /// </summary>
    private void Execute(int turn)
    {
        seNum = 0;
        bceMgr.SeNum = 0;

        if (scenarioList.Count <= turn)
        {
            return;
        }
        IDictionary turnDictionary = scenarioList[turn] as IDictionary;

        RefreshCard();

        if (turnDictionary != null)
        {
            Move(turnDictionary);
            Entry(turnDictionary);
            Action(turnDictionary);
            Skill(turnDictionary);
        }
    }

    /// <summary>
    /// For each entry whose unid is a known entry card: the target cell comes from tx, ty unless
    /// the same turn's move list has a record for that unit. The card is registered for
    /// billboarding, written into its side of the deck, given a shadow and floating motion when its
    /// motion type is FLOAT, armed, and animated in with the entry's display mode. Unknown unids
    /// are skipped.
    /// </summary>
    private void Entry(IDictionary dictionary)
    {
        //新規デッキ召喚
        if (dictionary["entry"] != null)
        {
            IList entry = (IList)dictionary["entry"];
            IList move = (IList)dictionary["move"];
            for (int i = 0; i < entry.Count; i++)
            {
                IDictionary entryDic = (IDictionary)entry[i];

                if (entryCard.ContainsKey(BattleDefine.ToInt(entryDic["unid"])))
                {
                    BattleCard bc = entryCard[BattleDefine.ToInt(entryDic["unid"])];
                    if (bc != null)
                    {
                        int tx = BattleDefine.ToInt(entryDic["tx"]);
                        int ty = BattleDefine.ToInt(entryDic["ty"]);
                        if (move != null)
                        {
                            // No break: when a unit has several move records, the last one's
                            // coordinates win.
                            for (int j = 0; j < move.Count; j++)
                            {
                                IDictionary dic_move = (IDictionary)move[j];
                                if (BattleDefine.ToInt(dic_move["unid"]) == bc.unitID)
                                {
                                    DebugEx.Log("entry and move!!!");
                                    tx = BattleDefine.ToInt(dic_move["tx"]);
                                    ty = BattleDefine.ToInt(dic_move["ty"]);
                                }
                            }
                        }

                        int index = 0;
                        if (!bc.ally_enemy_flag)
                            index = 1;

                        bcGen.bBillboard.Add(bc.obj.transform);
                        deck[index, ty, tx] = bc;
                        DebugEx.Log("entry deck " + deck[index, ty, tx].name + " tx, ty " + tx + ", " + ty + " mode " + entryDic["mode"]);

                        if (bc.motionType == BattleDefine.MOTION_TYPE.FLOAT)
                        {
                            if (bc.ally_enemy_flag)
                            {
                                bcGen.SetShadow(bc, "Card_Ally");
                            }
                            else
                            {
                                bcGen.SetShadow(bc, "Card_Enemy");
                            }
                            StartCoroutine(bCardAction.MotionFloat(bc));
                        }

                        bcGen.SetWeapon(index, ty, tx);

                        BattleDefine.ENTRY_DISP_MODE mode = (BattleDefine.ENTRY_DISP_MODE)BattleDefine.ToInt64(entryDic["mode"]);
                        StartCoroutine(bcControl.EntryCard(bc, index, tx, ty, turnCurrent, mode));
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each move record whose unit is on the board, the deck reference moves to (tx, ty) on the
    /// same side and the old cell is cleared. The MoveCard animation starts only for a unit's last
    /// record in the list, so a unit moved twice in one turn animates once, to its final cell.
    /// </summary>
    private void Move(IDictionary dictionary)
    {
        if (dictionary["move"] != null)
        {
            IList move = (IList)dictionary["move"];
            for (int i = 0; i < move.Count; i++)
            {
                IDictionary dic = (IDictionary)move[i];
                BattleCard bc;
                int unitId = BattleDefine.ToInt(dic["unid"]);
                int tx = 0;
                int ty = 0;
                int[] oldArray = new int[3];

                if ((bc = GetCard(unitId)) != null)
                {
                    tx = BattleDefine.ToInt(dic["tx"]);
                    ty = BattleDefine.ToInt(dic["ty"]);
                    oldArray = GetDeckIndex(unitId);

                    deck[oldArray[0], ty, tx] = deck[oldArray[0], oldArray[1], oldArray[2]];
                    deck[oldArray[0], oldArray[1], oldArray[2]] = null;
                    bool canMove = true;
                    for (int j = i + 1; j < move.Count; j++)
                    {
                        IDictionary checkDic = (IDictionary)move[j];
                        int moveForId = BattleDefine.ToInt(checkDic["unid"]);
                        if (moveForId == unitId)
                        {
                            canMove = false;
                        }
                    }
                    if (canMove)
                    {
                        StartCoroutine(bcControl.MoveCard(bc, oldArray[0], tx, ty));
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each action, builds an array whose slot 0 is the action itself and slots 1..n its
    /// results (two results give length 3) and passes it to the weapon effect manager. Targets of a
    /// DEFEAT result with rstk 0 are also collected for RefreshCard.
    /// </summary>
    private void Action(IDictionary dictionary)
    {
        if (dictionary["action"] != null)
        {
            IList action = (IList)dictionary["action"];
            for (int i = 0; i < action.Count; i++)
            {
                IDictionary actionDic = (IDictionary)action[i];
                IList resultList = (IList)actionDic["results"];

                //ACTIONの中のRESULTの数だけ配列を作る （ACTION[0]はACTIONの中身 ACTION[1:]はRESULTの中身)
                IDictionary[] actionRusultDic = new IDictionary[resultList.Count + 1];
                actionRusultDic[0] = actionDic;
                for (int j = 0; j < resultList.Count; j++)
                {
                    IDictionary rusultDic = (IDictionary)resultList[j];
                    BattleCard bcAlly;
                    BattleCard bcEemy;

                    bcAlly = GetCard(BattleDefine.ToInt(actionDic["unid"]));
                    bcEemy = GetCard(BattleDefine.ToInt(rusultDic["tunid"]));

                    // Only DEFEAT with rstk 0 counts; DeathProc uses the same rstk test.
                    if (BattleDefine.ToInt(rusultDic["result"]) == (int)BattleDefine.ACTION_RESULT.DEFEAT
                        && BattleDefine.ToInt(rusultDic["rstk"]) == 0)
                    {
                        DebugEx.Log("<color=lime>DEFEAT " + bcEemy.name + " " + bcEemy.unitID + "</color>");
                        deathCardList.Add(bcEemy);
                    }

                    actionRusultDic[j + 1] = rusultDic;
                }

                bceMgr.EffectUpdate(actionRusultDic);
            }
        }
    }

    /// <summary>
    /// Clears last turn's received skills, then for each scenario skill looks up skill_info at
    /// index sklid, records its name and comment on every target in skltunidary, and plays the
    /// effect list for its effect type.
    /// </summary>
    private void Skill(IDictionary dictionary)
    {
        ResetTurnSkill();
        if (dictionary["skill"] != null)
        {
            IList skill_infoList = (IList)baseDic["skill_info"];
            IList skill = (IList)dictionary["skill"];

            for (int i = 0; i < skill.Count; i++)
            {
                IDictionary secnario_skill = (IDictionary)skill[i];
                IDictionary skill_inFo_dic = (IDictionary)skill_infoList[BattleDefine.ToInt(secnario_skill["sklid"])];
                BattleDefine.EFFECT_TYPE num = (BattleDefine.EFFECT_TYPE)BattleDefine.ToInt(skill_inFo_dic["skill_effect_type"]);

                IList tunidary = (IList)secnario_skill["skltunidary"];
                for (int j = 0; j < tunidary.Count; j++)
                {
                    BattleCard bc = GetCard(BattleDefine.ToInt(tunidary[j]));
                    bc.receive_skill_turn.Add(new BattleDefine.SkillInfo(skill_inFo_dic["skill_name"].ToString(), skill_inFo_dic["skill_comment"].ToString()));
                }

                beMgr.PlayEffectList(num, secnario_skill);
            }
        }
    }

    /// <summary>
    /// Unpacks result, value v, remaining hp rhp and rstk from one result dictionary; bcArray[0] is
    /// the acting card and bcArray[1] the target.
    /// </summary>
    public void ReceiveDamage(IDictionary resultdic, params BattleCard[] bcArray)
    {
        BattleDefine.ACTION_RESULT result = (BattleDefine.ACTION_RESULT)BattleDefine.ToInt(resultdic["result"]);
        float v = (float)Convert.ToDouble(resultdic["v"]);
        int rhp = BattleDefine.ToInt(resultdic["rhp"]);
        int rstk = BattleDefine.ToInt(resultdic["rstk"]);
        ReceiveDamageProc(result, v, rhp, rstk, bcArray);
    }

    public void ReceiveDamageProc(BattleDefine.ACTION_RESULT result, float v, int rhp, int rstk, params BattleCard[] bcArray)
    {
        // Does nothing unless both the acting and the target card are present.
        if (bcArray == null || bcArray[0] == null || bcArray[1] == null)
        {
            return;
        }


        switch (result)
        {
            // RECOVER may raise the HP bar; DAMAGE, STUN and SELF_DESTRUCT change HP only when v
            // is positive; AVOID animates only when rhp is nonzero; reflect results play the
            // reflect animation without touching HP here; DEFEAT always updates HP and then runs
            // DeathProc.
            case BattleDefine.ACTION_RESULT.NONE:
                break;
            case BattleDefine.ACTION_RESULT.RECOVER:
                SetHp(bcArray[1], rhp, v, rstk, result);
                break;
            case BattleDefine.ACTION_RESULT.AVOID:
                if (rhp != 0)
                {
                    StartCoroutine(bCardAction.Avoid(bcArray[1], bcArray[0]));
                }
                break;
            case BattleDefine.ACTION_RESULT.DAMAGE:
                PlaySe();
                if (v > 0)
                {
                    SetHp(bcArray[1], rhp, v, rstk, result);
                }
                break;
            case BattleDefine.ACTION_RESULT.DEFEAT:
                PlaySe();
                SetHp(bcArray[1], rhp, v, rstk, result);
                DeathProc(result, v, rhp, rstk, bcArray);
                break;
            case BattleDefine.ACTION_RESULT.REFLECT_DAMAGE:
            case BattleDefine.ACTION_RESULT.REFLECT_DEFEAT:
            case BattleDefine.ACTION_RESULT.REFLECT_AVOID:
                BattleUtil.PlaySound("se_battle_boss_dengeki");
                StartCoroutine(bCardAction.Reflect(bcArray[1], bcArray[0]));
                break;
            case BattleDefine.ACTION_RESULT.STUN_BY_FORCE:
            case BattleDefine.ACTION_RESULT.STUN_BY_BLASTER:
            case BattleDefine.ACTION_RESULT.STUN_BY_ION_CANNON:
                PlaySe();
                if (v > 0)
                {
                    SetHp(bcArray[1], rhp, v, rstk, result);
                }
                // A new stun is attached under the target's card and started; a card already
                // marked Stun only restarts the animation. Both reset count to 0, which
                // CardStateUpdate raises once per turn and hides at 2, so a stun set during turn t
                // stays shown through turn t + 1.
                if (bcArray[1].minus_status.name != "Stun")
                {
                    DebugEx.Log("<color=blue> STUN INSTANTIATE</color>");
                    bcArray[1].minus_status.anim.gameObject.SetActive(true);
                    bcArray[1].minus_status.name = "Stun";

                    // Only the x scale is multiplied by CARD_RATIO.
                    bcArray[1].minus_status.anim.transform.localScale = new Vector3(BattleDefine.STUN_SCALE * BattleDefine.CARD_RATIO, BattleDefine.STUN_SCALE, 1);
                    bcArray[1].minus_status.anim.transform.SetParent(bcArray[1].obj_card.transform);

                    bcArray[1].minus_status.anim.Rebind();
                    bcArray[1].minus_status.anim.Play("Stun");
                    bcArray[1].minus_status.count = 0;
                }
                else 
                {
                    DebugEx.Log("<color=blue>KEEP STUN</color>");
                    bcArray[1].minus_status.anim.gameObject.SetActive(true);
                    bcArray[1].minus_status.anim.Rebind();
                    bcArray[1].minus_status.anim.Play("Stun");
                    bcArray[1].minus_status.count = 0;
                }

                DebugEx.Log("STUN " + bcArray[1].unitID + " " + bcArray[1].name);
                break;
            case BattleDefine.ACTION_RESULT.RESULT_STUN_NO_EFFECT:
                if (v > 0)
                {
                    SetHp(bcArray[1], rhp, v, rstk, result);
                }
                break;
            case BattleDefine.ACTION_RESULT.SELF_DESTRUCT:
                PlaySe();
                if (v > 0)
                {
                    SetHp(bcArray[1], rhp, v, rstk, result);
                }
                break;
            case BattleDefine.ACTION_RESULT.SELF_DESTRUCT_DEFEAT:
                DebugEx.Log("RESULT DESTRUCT DEFEAT");
                PlaySe();
                SetHp(bcArray[1], rhp, v, rstk, result);
                // Self-destruct kills only when rstk is 0, always with the explosion effect.
                if (rstk == 0)
                {
                    bcArray[1].death_flag = true;
                    StartCoroutine(Death(bcArray[1], "Explosion", BattleDefine.SELF_DESTRUCT_EXPLOSION_SCALE));
                }
                break;
            default:
                if (v > 0)
                {
                    PlaySe();
                    SetHp(bcArray[1], rhp, v, rstk, result);
                }
                break;
        }
    }
    /// <summary>
    /// Acts only when rstk is 0. Update increments turnCurrent right after Execute, so in the
    /// frames that follow, the turn just executed is turnCurrent - 1. If that turn's skill list has
    /// a record for the dying unit whose skill effect type is SELF_DESTRUCT, the death uses the
    /// explosion effect; otherwise a plain death runs.
    /// </summary>
    private void DeathProc(BattleDefine.ACTION_RESULT result, float v, int rhp, int rstk, params BattleCard[] bcArray)
    {
        if (rstk == 0)
        {

            bcArray[1].death_flag = true;

            IDictionary turnDictionary = null;

            DebugEx.Log(scenarioList.Count + " " + (turnCurrent - 1));

            if (scenarioList.Count > turnCurrent - 1)
            {
                turnDictionary = scenarioList[turnCurrent - 1] as IDictionary;
            }

            if (turnDictionary != null)
            {

                IList skillList = turnDictionary["skill"] as IList;
                bool isSelfExplosion = false;
                if (skillList != null)
                {
                    // Stops at the first matching self-destruct record; a non-matching record
                    // resets the flag, so it ends true only on a match.
                    for (int i = 0; i < skillList.Count; i++)
                    {
                        IDictionary skillTable = (IDictionary)skillList[i];
                        string skillUnitId = skillTable["unid"].ToString();
                        if (skillUnitId == bcArray[1].unitID.ToString())
                        {
                            IList skillInfoList = baseDic["skill_info"] as IList;
                            if (skillInfoList != null)
                            {
                                IDictionary skill_info_dic = (IDictionary)skillInfoList[BattleDefine.ToInt(skillTable["sklid"])];

                                BattleDefine.EFFECT_TYPE num = (BattleDefine.EFFECT_TYPE)BattleDefine.ToInt(skill_info_dic["skill_effect_type"]);
                                if (num == BattleDefine.EFFECT_TYPE.SELF_DESTRUCT)
                                {
                                    isSelfExplosion = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            isSelfExplosion = false;
                        }
                    }
                }

                if (isSelfExplosion)
                {

                    StartCoroutine(Death(bcArray[1], "Explosion", BattleDefine.SELF_DESTRUCT_EXPLOSION_SCALE));
                }
                else
                {
                    StartCoroutine(Death(bcArray[1]));

                }
            }
            else
            {
                StartCoroutine(Death(bcArray[1]));
            }

        }
    }

    /// <summary>
    /// Applies reflected damage to the third argument with the default NONE result, so the bar can
    /// only drop for non-stack cards, and starts its death when rstk is 0.
    /// </summary>
    public void ReflectBlasterDamage(IDictionary resultdic, BattleCard ally, BattleCard enemy)
    {
        if (enemy == null)
        {
            return;
        }

        float v = (float)Convert.ToDouble(resultdic["v"]);
        int rhp = BattleDefine.ToInt(resultdic["rhp"]);
        int rstk = BattleDefine.ToInt(resultdic["rstk"]);

        SetHp(enemy, rhp, v, rstk);

        if (rstk == 0)
        {
            StartCoroutine(Death(enemy));
        }
    }


    /// <summary>
    /// Ages one-turn effects in two stages across the whole deck: INVOKE becomes DELETE on this
    /// call, and DELETE becomes NONE on the next call with cleanup. Within a cell DELETE is handled
    /// before INVOKE is demoted, so an effect set during turn t stays through turn t + 1 and is
    /// removed after it. shader_changed follows the same stages, restarting the cloaking shader
    /// coroutine on cleanup after stopping any running one.
    /// </summary>
    private void CardStateUpdate()
    {
        for (int ti = 0; ti < 2; ti++)
        {
            for (int k = 0; k < BattleDefine.DECK_Y; k++)
            {
                for (int j = 0; j < BattleDefine.DECK_X; j++)
                {
                    if (deck[ti, k, j] != null)
                    {
                        if (deck[ti, k, j].powerup_flag == BattleCard.POWERUP_FLAG.DELETE)
                        {
                            deck[ti, k, j].powerup_flag = BattleCard.POWERUP_FLAG.NONE;
                            if (deck[ti, k, j].powerup_anim != null)
                            {
                                deck[ti, k, j].powerup_anim.Play("Idle");
                                DebugEx.Log("DELETE POWERUP " + deck[ti, k, j].name);
                                deck[ti, k, j].powerup_anim.gameObject.SetActive(false);

                            }
                        }

                        //1ターン継続ようのやつロジックを一ターン後にリセット
                        if (deck[ti, k, j].powerup_flag == BattleCard.POWERUP_FLAG.INVOKE)
                        {
                            deck[ti, k, j].powerup_flag = BattleCard.POWERUP_FLAG.DELETE;
                        }
                        if (deck[ti, k, j].minus_status.name == "Stun")
                        {
                            if (deck[ti, k, j].minus_status.count > -1)
                            {
                                DebugEx.Log("<color=lime>deck stun " + deck[ti, k, j].name + " " + deck[ti, k, j].unitID + " " + deck[ti, k, j].minus_status.count + " </color>");
                                // Count 0 becomes 1 after the stun turn and 2 after the next, at
                                // which point the stun animation is hidden.
                                if (++deck[ti, k, j].minus_status.count >= 2)
                                {
                                    deck[ti, k, j].minus_status.anim.Rebind();
                                    deck[ti, k, j].minus_status.anim.Play("Idle");
                                    deck[ti, k, j].name = string.Empty;
                                    deck[ti, k, j].minus_status.anim.gameObject.SetActive(false);
                                    DebugEx.Log("<color=blue>stun clear " + deck[ti, k, j].name + " " + deck[ti, k, j].unitID + "</color>");
                                }
                            }
                        }
                        if (deck[ti, k, j].shader_changed == BattleCard.POWERUP_FLAG.DELETE)
                        {
                            deck[ti, k, j].shader_changed = BattleCard.POWERUP_FLAG.NONE;
                            if (deck[ti, k, j].shaderCoroutine != null)
                            {
                                StopCoroutine(deck[ti, k, j].shaderCoroutine);
                            }
                            deck[ti, k, j].shaderCoroutine = beMgr.CloakingDevicesProgress(deck[ti, k, j], true);
                            StartCoroutine(deck[ti, k, j].shaderCoroutine);
                            DebugEx.Log("<color=lime>RESET SHADER</color>");
                        }
                        //1ターン継続ようのやつロジックを一ターン後にリセット
                        if (deck[ti, k, j].shader_changed == BattleCard.POWERUP_FLAG.INVOKE)
                        {
                            deck[ti, k, j].shader_changed = BattleCard.POWERUP_FLAG.DELETE;
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Shows the HP bar emptied and keeps its width at 0 every frame until bcControl and bceMgr
    /// have no running coroutines, then starts the death animation with the leader id of the card's
    /// own side (index 0 for ally cards).
    /// </summary>
    private IEnumerator Death(BattleCard bc, string deathEffect = "", float deathEffectScale = 0)
    {
        if(bc == null)
        {
            yield break;
        }
        Transform tr = bc.hp_bar.transform;
        tr.parent.gameObject.SetActive(true);
        Vector3 tempScale = tr.localScale;
        tr.localScale = new Vector3(0.0f, tempScale.y, tempScale.z);

        while (true)
        {
            tempScale = tr.localScale;
            tr.localScale = new Vector3(0.0f, tempScale.y, tempScale.z);
            if (bcControl.CoroutineCount == 0 && bceMgr.CoroutineCount == 0)
            {
                int index = bc.ally_enemy_flag ? 0 : 1;
                StartCoroutine(bCardAction.Death(bc, leaderID[index], deathEffect, deathEffectScale));
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// stackNum is set to the target at once; the shown number starts at num1 and after each wait
    /// of time seconds steps by one toward num2. E.g. 5 to 2 shows 5, 4, 3, 2; equal values stop
    /// after the first wait.
    /// </summary>
    private IEnumerator StackNumCalc(BattleCard bc, int num1 , int num2, float time)
    {
        if (bc == null)
        {
            yield break;
        }
        bc.stackNum = num2;

        int flag = -1;
        TextMesh textMesh = bc.obj_card.transform.FindChild("IconStack/Text").GetComponent<TextMesh>();
        textMesh.text = num1.ToString();
        yield return new WaitForSeconds(time);

        if (num1 > num2)
        {
            flag = 0;
        }
        else if (num1 < num2)
        {
            flag = 1;
        }
        else
        {
            flag = -1;
        }

        while (true)
        {
            if (flag == 0)
            {
                textMesh.text = (--num1).ToString();
            }
            else if(flag == 1)
            {
                textMesh.text = (++num1).ToString();
            }
            else
            {
                break;
            }

            if (num1 == num2)
            {
                break;
            }
            yield return new WaitForSeconds(time);
        }
        bc.stackNum = num2;
    }

    /// <summary>
    /// hpRatio = rhp / maxHp, e.g. 30 / 120 = 0.25. Except for RECOVER, a non-stack card whose bar
    /// would grow returns early without animation, and non-stack cards set the bar at once.
    /// Stackable cards compare stackNum with rstk: a lost stack sets the bar (which may refill) and
    /// restarts the counter animation, otherwise the bar only shrinks or recovers. A nonzero v
    /// shows the bar; the damage animation and the red trailing bar then start.
    /// </summary>
    public void SetHp(BattleCard bc, int rhp, float v, int rstk, BattleDefine.ACTION_RESULT result = BattleDefine.ACTION_RESULT.NONE)
    {
        if (bc == null)
        {
            return;
        }
        float hpRatio = (float)rhp / (float)bc.maxHp;
        Transform tr = bc.hp_bar.transform;

        int stackDif = 0;
        if (result != BattleDefine.ACTION_RESULT.RECOVER)
        {
            if (hpRatio > tr.localScale.x && bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_STACK)
            {
                return;
            }
        }

        if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_STACK)
        {
            tr.localScale = new Vector3(hpRatio, tr.localScale.y, tr.localScale.z);
        }

        if (bc.stackable)
        {
            stackDif = bc.stackNum - rstk;

            if (stackDif > 0)
            {
                if (bc.stackCoroutine != null)
                {
                    StopCoroutine(bc.stackCoroutine);
                }
                tr.localScale = new Vector3(hpRatio, tr.localScale.y, tr.localScale.z);
                bc.stackCoroutine = StackNumCalc(bc, bc.stackNum, rstk  , BattleDefine.ICON_STACK_NUM_SPEED);
                StartCoroutine(bc.stackCoroutine);
            }
            else if(hpRatio < tr.localScale.x || result == BattleDefine.ACTION_RESULT.RECOVER)
            {
                tr.localScale = new Vector3(hpRatio, tr.localScale.y, tr.localScale.z);
            }
        }


        if (v != 0)
        {
            tr.parent.gameObject.SetActive(true);
        }

        StartCoroutine(bCardAction.Damage(bc));
        StartCoroutine(hpControl(bc, stackDif));
    }
    /// <summary>
    /// When a stack was lost, the red bar is first reset to full. After HP_BAR_WAIT_TIME it shrinks
    /// by HP_BAR_DECREASE_SPEED per frame until it is no wider than the HP bar, then copies its
    /// scale; from 1.0 to 0.4 at 0.05 takes about 12 frames.
    /// </summary>
    public IEnumerator hpControl(BattleCard bc,int stackNum)
    {
        if (stackNum > 0)
        {
            bc.hp_bar_red.localScale = new Vector3(1, 1, 1);
        }
        yield return new WaitForSeconds(BattleDefine.HP_BAR_WAIT_TIME);

        Vector3 temp = new Vector3(BattleDefine.HP_BAR_DECREASE_SPEED, 0, 0);
        while (true)
        {
            bc.hp_bar_red.localScale -= temp;

            if (bc.hp_bar_red.localScale.x <= bc.hp_bar.localScale.x)
            {
                bc.hp_bar_red.localScale = bc.hp_bar.localScale;
                break;
            }
            yield return 0;
        }
    }


    /// <summary>
    /// Only cards whose card object is active in the hierarchy are cleared.
    /// </summary>
    public void ResetTurnSkill()
    {
        for (int ti = 0; ti < 2; ti++)
        {
            {
                for (int k = 0; k < BattleDefine.DECK_Y; k++)
                {
                    for (int j = 0; j < BattleDefine.DECK_X; j++)
                    {
                        if (deck[ti, k, j] != null && deck[ti, k, j].obj_card.activeInHierarchy)
                        {
                            deck[ti, k, j].receive_skill_turn.Clear();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ユニットIDからBattleCardを探す
    /// </summary>
    /// <param name="unitId">ユニットID</param>
    /// <returns></returns>
    public BattleCard GetCard(int unitId)
    {
        // Returns the first card with this id in side, row, column order, or null after logging;
        // Move and ReceiveDamageProc check for null.
        BattleCard bc = null;

        for (int ti = 0; ti < 2; ti++)
        {
            {
                for (int k = 0; k < BattleDefine.DECK_Y; k++)
                {
                    for (int j = 0; j < BattleDefine.DECK_X; j++)
                    {
                        if (deck[ti, k, j] != null)
                        {
                            if (unitId == deck[ti, k, j].unitID)
                            {
                                bc = deck[ti, k, j];

                                return bc;
                            }
                        }
                    }
                }
            }
        }

        DebugEx.Log("Can't Get Card!!!!! id " + unitId);

        return bc;
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an unregistered id, unlike Entry,
    /// which checks ContainsKey first.
    /// </summary>
    public BattleCard GetEntryCard(int unitId)
    {
        return entryCard[unitId];
    }

    /// <summary>
    /// ユニットIDからデッキ上のインデックスを探す
    /// </summary>
    /// <param name="unitId">ユニットID</param>
    /// <returns></returns>
    public int[] GetDeckIndex(int unitId)
    {
        // Returns {side, row, column} of the first match, or {-1, -1, -1}; Move calls it only
        // after GetCard found the unit.
        int[] index = new int[3] { -1, -1, -1 };

        for (int ti = 0; ti < 2; ti++)
        {
            {
                for (int k = 0; k < BattleDefine.DECK_Y; k++)
                {
                    for (int j = 0; j < BattleDefine.DECK_X; j++)
                    {
                        if (deck[ti, k, j] != null)
                        {
                            if (unitId == deck[ti, k, j].unitID)
                            {
                                index[0] = ti;
                                index[1] = k;
                                index[2] = j;

                                return index;
                            }
                        }
                    }
                }
            }
        }

        return index;
    }

    /// <summary>
    /// Starts the head panel whenever coroutineFlag is true and then clears the flag; the queue
    /// advances only when UpdatePanelCoroutineList removes the head and sets the flag again. Ends
    /// once the queue is empty.
    /// </summary>
    private IEnumerator ExecuteCoroutine()
    {
        int count = 0;
        coroutineFlag = true;

        while (coroutineList.Count > 0)
        {
            if (coroutineFlag)
            {
                PanelValue pv = coroutineList[0].pValue;
                StartCoroutine(coroutineList[0].pCoroutine(pv.title, pv.text, pv.kind, pv.unitList, pv.bsElementDic, pv.scenarioDic, pv.skillInfoDic));
                coroutineFlag = false;
                count++;
            }

            yield return 0;
        }
    }

    public void UpdatePanelCoroutineList()
    {
        coroutineFlag = true;
        // Throws ArgumentOutOfRangeException when the queue is already empty.
        coroutineList.RemoveAt(0);
    }

    private void PlaySe()
    {
        // seNum 1, 2 and 3 play, and 4 onward is silent until Execute resets it; each sound is
        // delayed through CallMethodAsync by EFFECT_RANDOMIZE_TIME.
        seNum++;
        if (seNum < seLimitNum)
        {
            StartCoroutine(BattleUtil.CallMethodAsync(delegate { BattleUtil.PlaySound("se_battle_boss_dengeki"); }, BattleDefine.EFFECT_RANDOMIZE_TIME, true));
        }
    }

    private string ReadTextData(string filePath)
    {
        // Resources.Load returns null for a missing path, and reading text then throws.
        TextAsset textAsset = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
        return textAsset.text;
    }

    /// <summary>
    /// Walks nested dictionaries by key, e.g. GetDic(baseDic, "battle_strength", "owner") returns
    /// baseDic["battle_strength"]["owner"]. Each level must have exactly baseDic's runtime type, or
    /// the result is null. A missing key yields null from the IDictionary indexer, and GetType on
    /// it throws NullReferenceException.
    /// </summary>
    public IDictionary GetDic(IDictionary startIdictionary, params string[] args)
    {
        Type rootType = baseDic.GetType();
        IDictionary iDictionary = null;
        Type itarget = startIdictionary.GetType();
        if (itarget == rootType)
        {
            iDictionary = startIdictionary;
        }
        else
        {
            return null;
        }

        for (int i = 0; i < args.Length; i++)
        {
            if (iDictionary[args[i]].GetType() == rootType)
            {
                iDictionary = (IDictionary)iDictionary[args[i]];
            }
            else
            {
                return null;
            }
        }

        return iDictionary;
    }
    /// <summary>
    /// Logs every cell of one side as its unit id, or -1 when empty.
    /// </summary>
    private void DeckLog(int id)
    {
        for (int i = 0; i < BattleDefine.DECK_Y; i++)
        {
            for (int j = 0; j < BattleDefine.DECK_X; j++)
            {
                if (deck[id, i, j] != null)
                {
                    DebugEx.Log("[" + i + ", " + j + "] " + deck[id, i, j].unitID);
                }
                else
                {
                    DebugEx.Log("[" + i + ", " + j + "] -1");
                }
            }
        }
    }

    /// <summary>
    /// Negative position -n: interval 0, battleSpeed n, time scale n + 0.5 (-2 gives 2.5). Position
    /// 0: interval 0; 1: 30 frames; 2: 60 frames; 3: interval 9999 and paused. Other positive
    /// positions keep interval equal to the position. Every call also unpauses first and saves the
    /// position.
    /// </summary>
    public void SpeedControl()
    {
        interval = (int)speedSlider.value;
        sliderHandleAnim.gameObject.SetActive(false);

        PauseFlag = false;

        SystemData.SetBattleSpeed((int)speedSlider.value);
        if (speedSlider.value < 0)
        {
            interval = 0;
            battleSpeed = Mathf.Abs((int)speedSlider.value);

            DebugEx.Log("timescale " + speedSlider.value + 0.5f);
            Time.timeScale = Mathf.Abs(speedSlider.value) + 0.5f;
        }
        else
        {
            Time.timeScale = 1;
            battleSpeed = 0;
            switch ((int)speedSlider.value)
            {
                case 0:
                    interval = 0;
                    break;
                case 1:
                    interval = 30;
                    break;
                case 2:
                    interval = 60;
                    break;
                case 3:
                    interval = 9999;
                    PauseFlag = true;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Waits until the sound system reports Running, then loads all sounds.
    /// </summary>
    private IEnumerator LoadDNSound()
    {
        while (DNSound.GetSystemStatus() != DNSoundClient.Sound.SystemStatus.Running)
        {
            yield return 0;
        }
        DNSound.LoadAll();
    }

    /// <summary>
    /// Only after turn 0 has run: sets the Replay state, stops coroutines on this component and
    /// five helpers, and zeroes the helper counters by hand because Update waits for them to be
    /// zero. It clears the cut-in and start flags so preparation waits again, hides Scaleform, and
    /// sets intervalCount to -FADE_FRAME_NUM so the Prepare step waits for the fade before
    /// ReplaySetting rebuilds the board.
    /// </summary>
    public void Replay()
    {
        if (turnCurrent > 0)
        {
            turnCurrent = -5;

            bceMgr.StopAllCoroutines();
            bcControl.StopAllCoroutines();
            bCardAction.StopAllCoroutines();
            bUiEffect.StopAllCoroutines();
            bcGen.StopAllCoroutines();
            StopAllCoroutines();

            bcControl.CoroutineCount = 0;
            bceMgr.CoroutineCount = 0;
            bCardAction.CoroutineCount = 0;
            cutinEndFlag = false;
            battleStartEndFlag = false;

            BattleScaleform.SetDisplay(false);

            intervalCount = -BattleDefine.FADE_FRAME_NUM;

            StartCoroutine(ReplaySetting());

            coroutineList.Clear();
        }
    }

    /// <summary>
    /// Waits FADE_FRAME_NUM frames, matching the fade to black, then empties the deck and, for
    /// every BattleCard under the two group objects, reactivates it hidden with a full, hidden HP
    /// bar and puts it back in each cell where bcGen.DeckArrayForReplay holds its unit id.
    /// </summary>
    private IEnumerator ReplaySetting()
    {
        int framecount = 0;
        while (framecount < BattleDefine.FADE_FRAME_NUM)
        {

            framecount++;
            yield return 0;
        }

        Transform[] group = new Transform[2];
        group[0] = GameObject.Find(BattleDefine.GROUP_NAME[0]).transform;
        group[1] = GameObject.Find(BattleDefine.GROUP_NAME[1]).transform;

        Array.Clear(deck, 0, deck.Length);

        for (int i = 0; i < BattleDefine.GROUP_NAME.Length; i++)
        {
            for (int j = 0; j < group[i].childCount; j++)
            {
                if (group[i].GetChild(j).GetComponent<BattleCard>() != null)
                {
                    BattleCard bc = group[i].GetChild(j).GetComponent<BattleCard>();
                    bc.gameObject.SetActive(true);
                    bc.obj_card_anim.Rebind();
                    bc.obj_card_anim.Play("Hide");
                    bc.hp_bar.localScale = new Vector3(1, 1, 1);
                    bc.hp_bar.parent.gameObject.SetActive(false);


                    for (int ti = 0; ti < BattleDefine.GROUP_NAME.Length; ti++)
                    {
                        for (int k = 0; k < BattleDefine.DECK_Y; k++)
                        {
                            for (int j2 = 0; j2 < BattleDefine.DECK_X; j2++)
                            {
                                if (bcGen.DeckArrayForReplay[ti, k, j2] == bc.unitID)
                                {
                                    if (ti == 0)
                                    {
                                        // Ally cards use column j2 directly; enemy cards mirror
                                        // it, e.g. with DECK_X 5 column 0 uses DECK_POS_X[4].
                                        // Vehicles are shifted by half their extra size, with
                                        // opposite signs per side.
                                        bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[j2], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[ti, k]);

                                        if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                                        {
                                            Vector2 pos = new Vector2((bc.size.x - 1) / 2, -(bc.size.y - 1) / 2);
                                            pos = new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);

                                            bc.obj.transform.localPosition += new Vector3(pos.x, 0, pos.y);
                                        }
                                    }
                                    else
                                    {
                                        bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[BattleDefine.DECK_X - (j2 + 1)], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[ti, k]);

                                        if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                                        {
                                            Vector2 pos = new Vector2(-(bc.size.x - 1) / 2, (bc.size.y - 1) / 2);
                                            pos = new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);
                                            bc.obj.transform.localPosition += new Vector3(pos.x, 0, pos.y);
                                        }
                                    }
                                    deck[ti, k, j2] = bc;
                                    // break leaves only the column loop, so other rows and the
                                    // other side are still searched; each match writes the card
                                    // into that cell and sets its position again.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }


        // Mid-battle entries start hidden again; Entry shows them when their turn comes round.
        foreach (BattleCard entry_bc in entryCard.Values)
        {
            entry_bc.obj.SetActive(false);
        }

        group[0].localPosition = BattleDefine.ALLY_INIT_POS;
        // Both groups return to their starting positions, and the helper counters are zeroed once
        // more after the wait.
        group[1].localPosition = BattleDefine.ENEMY_INIT_POS;

        bcControl.CoroutineCount = 0;
        bceMgr.CoroutineCount = 0;
        bCardAction.CoroutineCount = 0;

    }

}
