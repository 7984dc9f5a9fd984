using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;

using Jalvabex.AssetBundles;
using Jalvabex.Core;
using Jalvabex.Controllers;

using UnityEngine.UI;

namespace Jalvabex.Battle
{
	/// <summary>
	/// MonoBehaviour that expects a BattleCardGenerator and a BattleCamera reference to be present
	/// when Start runs; every other helper is added to this same GameObject at runtime and receives
	/// this instance so it can call back into the public methods below.
	/// </summary>
	public class BattleManager : MonoBehaviour
    {
        #region Fields
        // マネージャー
        [Header("Component")]
        [SerializeField]
        private BattleCamera bCamera;  // カメラ（バトルフィールドを映す）
        /// <summary>
        /// Taken with GetComponent rather than added, so the generator must already sit on this
        /// GameObject; its LoadCount, createDeckFlag and DeckArrayForReplay drive loading, deck
        /// creation and replay.
        /// </summary>
        private BattleCardGenerator bcGen;
        /// <summary>
        /// Added in InitializeComponent; its CoroutineCount must be zero before Update starts
        /// another turn, and Replay and Skip zero or stop it by hand.
        /// </summary>
        private BattleCardControl bcControl;   // カード全般の制御（処理）
        private BattleUIEffect bUiEffect;     // UIの演出
        private BattleCardAction bCardAction; // カード演出
        /// <summary>
        /// Its CoroutineCount is one of the four counters Update checks before advancing, and
        /// Action hands it each action's results through EffectUpdate.
        /// </summary>
        private BattleWeaponEffectManager bceMgr; // 武器演出
        private BattleEffectManager beMgr;      // 演出処理マネージャー

        /// <summary>
        /// Update waits for isLoadComplete on this manager before running any state, so network
        /// image loads hold back the whole battle.
        /// </summary>
        private BattleNetworkManager bNetworkMgr;   // ネットワークマネージャー

        /// <summary>
        /// Filled from bcGen.EntryDic after deck creation; cards in it are placed into the deck
        /// only when a scenario "entry" item names their unit id, and ReplaySetting hides them
        /// again so they can re-enter.
        /// </summary>
        private Dictionary<int, BattleCard> entryCard;  // 出現する味方戦闘カードの一覧 keyがunitId、valueが戦闘カード
        /// <summary>
        /// Index 0 holds the owner and index 1 the enemy user id; InitializeJson compares
        /// view_user_id with index 1 to decide whether the battle is shown from the enemy side.
        /// </summary>
        private long[] userID;

        /// <summary>
        /// turnCurrent doubles as the state: negative values are BattleState preparation stages,
        /// and from 0 upward it is the index into scenarioList of the turn being played.
        /// </summary>
        [SerializeField]
        private int turnCurrent;         // 現在のターン数
        /// <summary>
        /// Number of forward-step animations; turns below this value also call MoveFront, and a
        /// negative value read from JSON is clamped to 0.
        /// </summary>
        private int gridIntervalNum;                  // 全体で次のマスに進むまで敵や仮想敵の数
        /// <summary>
        /// The time bar shrinks by turnCurrent / turnLimit, and the flashing alert starts when
        /// turnCurrent equals turnLimit - 10.
        /// </summary>
        private int turnLimit;                       // 制限時間
        /// <summary>
        /// Turns 1..turnBattleEnd play scenario data; the step where turnCurrent equals
        /// turnBattleEnd + 1 shows the win, lose or draw result.
        /// </summary>
        private int turnBattleEnd;                  // バトルの終了ターン
        /// <summary>
        /// Extra gated frames to wait between steps, set by SpeedControl to 0, 30, 60 or 9999
        /// depending on the slider.
        /// </summary>
        private int interval = 0;    // フレーム毎に進む展開の間隔
        /// <summary>
        /// Counts gated frames since the last step; Replay sets it negative so the preparation
        /// stages also wait out a fade.
        /// </summary>
        private int intervalCount = 0; // 展開間隔を計算するために用いる変数
        
        /// <summary>
        /// Chooses between normal play and the punishment or trap branch in Prepare_Start, and
        /// decides whether BattleScaleform is initialized and whether the strength panel is shown.
        /// </summary>
        private BattleDefine.REASON reason;      // バトル発生の理由（通常、ペナルティ、トラップ）

        /// <summary>
        /// Turned on by TimeLimit_Alert near the end of the time limit; InitializeUI hides it at
        /// start.
        /// </summary>
        [SerializeField]
        private Image timeBarAlert;  // 残り制限時間が少ない場合に発光させる
        /// <summary>
        /// Its width is scaled each turn to show the remaining share of the time limit.
        /// </summary>
        [SerializeField]
        private RectTransform timeBarTransform;  // 制限時間バー
        /// <summary>
        /// Full bar width captured once in InitializeUI before any turn has shrunk it; the per-turn
        /// width is a fraction of this.
        /// </summary>
        private float timeFillMax;

        // Json関連
        private IDictionary variableDic;
        /// <summary>
        /// Image information passed on to the network manager and the UI effect helper in
        /// InitializeComponent.
        /// </summary>
        private IDictionary imageDic;
        private IDictionary dataDic;
        private IList addWeaponList;
        /// <summary>
        /// Refers to the same dictionary as dataDic; the card, unit, deck and scenario lists are
        /// read from it.
        /// </summary>
        private IDictionary allDic;
        private IList cardList;
        private IList unitList;
        private IList deckList;
        /// <summary>
        /// One entry per turn, indexed by turn number; Execute, SupportCardProc, SkillProc and
        /// DeathProc read it, and a turn beyond its count plays nothing.
        /// </summary>
        private IList scenarioList;

		/// <summary>
		/// The "base" section of the battle data; besides the values read here, its runtime type is
		/// the reference type GetDic uses to recognise nested dictionaries.
		/// </summary>
		private IDictionary baseDic;
		/// <summary>
		/// Filled from an asset bundle in Start; stays null when the bundle fails to load.
		/// </summary>
		private IList addSkillList;
		private IList addSupportSkillList;

        /// <summary>
        /// Indexed [side, row, column] with side 0 for the ally group and 1 for the enemy group; a
        /// null slot is empty, and Move, Entry and RefreshCard write into it while the helpers read
        /// it through Deck.
        /// </summary>
        BattleCard[,,] deck;
		/// <summary>
		/// Skill master entries indexed directly by a skill's "sklid" value in Skill and DeathProc.
		/// </summary>
		private IList skillInfoList;

		/// <summary>
		/// True only while the slider is at value 3; Update does not advance turns while it is set.
		/// </summary>
		private bool pauseFlag = false;
		private bool progressFlag = false;
		/// <summary>
		/// Prepare_Start waits until this is true; CutinProc sets it immediately when no cut-in is
		/// played, otherwise it has to be set through CutinEndFlag.
		/// </summary>
		private bool cutinEndFlag = false;
		/// <summary>
		/// Set 2.5 seconds after the start banner appears, on a tap outside the slider, or through
		/// BattleStartEndFlag; the strength, punishment and trap stages wait for it.
		/// </summary>
		private bool battleStartEndFlag = false;
        /// <summary>
        /// True when the viewer is the enemy user; names, win/lose results, panel kinds and
        /// punishment texts are swapped for that view.
        /// </summary>
        private bool changeView = false;

        // バトル速度の制御パラメータ
        private int battleSpeed;
        /// <summary>
        /// Gate used by ExecuteCoroutine: true means the next queued panel may start, and it is set
        /// false while a panel plays until UpdatePanelCoroutineList sets it again.
        /// </summary>
        private bool coroutineFlag = false;

        /// <summary>
        /// GetBulletID returns the value and then increments it, so ids are 0, 1, 2 in call order.
        /// </summary>
        private int bulletID = 0;   // 銃弾のID
        /// <summary>
        /// Update returns at once until Start has finished every initialization step and set this.
        /// </summary>
        private bool isAvailable = false; // 初期化終了をさせるかどうか
        /// <summary>
        /// Lets OnApplicationPause remove the pushed logs only once; Skip also skips removing
        /// BattleStart when it is already set.
        /// </summary>
        private bool isAlreadyPaused = false;
        /// <summary>
        /// Makes Skip run its teardown only once, even if several buttons or a tap fire it.
        /// </summary>
        private bool isSkipPushed = false;
        /// <summary>
        /// Set at the end of SetBackGroundImage; Update waits for it, so the battle never starts
        /// before a background is applied.
        /// </summary>
        private bool isEndBgLoad = false;

        /// <summary>
        /// Sound effects started this turn; Execute resets it and PlaySe stops playing once it
        /// reaches seLimitNum.
        /// </summary>
        private int seNum = 0;

        /// <summary>
        /// Ten slots filled from text_event_1 upward; slots 0 and 1 are the title and text of the
        /// max_attack panel.
        /// </summary>
        private string[] textEvent = null;

        /// <summary>
        /// Nonzero enables the max_attack panel, and its value is appended to that panel's kind
        /// string.
        /// </summary>
        private long eventSpecialEffect;

        #endregion

        #region Public Fields
        /// <summary>
        /// Enabled while result or punishment animations play so that touches reach nothing beneath
        /// it.
        /// </summary>
        [SerializeField]
        private GameObject touchBlockObj;   // タッチ操作を不可にするオブジェクト


		/// <summary>
		/// Scene UI references wired in the inspector; skipButton and skipScreenButton both end up
		/// calling Skip.
		/// </summary>
		[Header("UI")]
        public Button skipButton;
        public Button skipScreenButton;
        public GameObject replayButton;
        public Slider speedSlider;
        public RectTransform collisionSlider;
        public GameObject battleStartObj;
        public GameObject youWinObj;
        public GameObject youLoseObj;
        public GameObject newRecordObj;
        public GameObject drawObj;
        public GameObject timesUpObj;
		public GameObject skipButtonObj;
		public GameObject resultPageObj;
		/// <summary>
		/// Text handed to BattleResult when Skip runs with bindFlag set.
		/// </summary>
		public TextAsset bindText = null;

        /// <summary>
        /// deathCardList is filled as cards die during a turn; RefreshCard empties the matching
        /// deck slots at the start of the next Execute and at the battle end.
        /// </summary>
        [Header("Other")]
        public List<BattleCard> deathCardList = new List<BattleCard>(); // 今回のターンで死亡したカードを一時保存しておき、この次のターンの開始前に削除する。

        /// <summary>
        /// When true, Skip opens the in-scene result page instead of loading skipUrl.
        /// </summary>
        public bool bindFlag = true;

        /// <summary>
        /// The default panel titles and texts below are replaced in InitializeJson when the
        /// matching text_* keys are present in the variable section.
        /// </summary>
        private string attributeBonusTitle = "フォーナス！";
        private string attributeBonusText = "自分と同じフォースに属する全ユニットのATKとDEFにボーナス！";

        private string leaderBonusTitle = "リーダーカードボーナス！";
        private string leaderBonusText = "リーダーカードの存在で全ユニットの士気がアップ！ATKとDEFにボーナス！";

		/// <summary>
		/// Leader unit ids per side, index 0 owner and 1 enemy; Death passes the one for the dying
		/// card's side to the card action helper.
		/// </summary>
		private int[] leaderID = new int[2];


		/// <summary>
		/// Shown when the viewer is on the enemy side of a punishment battle; punishLoseText is
		/// shown otherwise.
		/// </summary>
		private string punishWinText = "対戦相手に\nペナルティ発生！";

		private string punishLoseText = "弱い相手を狙ったので\nペナルティ発生！";

        /// <summary>
        /// Shown in the trap result panel when viewed from the enemy side; trapLoseText is shown
        /// otherwise.
        /// </summary>
        private string trapWinText = "設計図はシールドによって守られた！";

		private string trapLoseText = "相手のシールドが発動！\nバトルに負けてしまった。";

        #endregion

		[Header("Test")]
		public GameObject trail;
		public GameObject trailStart;
		public GameObject trailEnd;
		public  float time = 3.0f;
		public float trailRatio = 1.5f;

		public BattleCard bcc;

		//戦場ガチャの電撃の上昇量(arrayに一つずつ数字追加して下さい)
		public iTween.EaseType easeType;
		public float[] height;
		
		//戦場ガチャの電撃の発射地点(arrayに一つずつ数字追加して下さい)
		public float[] depth;
		
		// searchBattleField
		public bool isAlly = true;

		/// <summary>
		/// シーンパラメータから受け取ったJsonデータの文字列
		/// </summary>
		private string paramsJson = string.Empty;

        // ------------------------
        // バトル管理用のリスト
        // ------------------------

        private List<PanelElement> coroutineList = new List<PanelElement>();    // 疾風の盾などを表示する処理を溜めておくリスト

        
        /// <summary>
        /// フェードアウトするまでのslider操作不可能対策用変数
        /// </summary>
        private int lastSliderValue = -10;
        /// <summary>
        /// game overの後押された場合のskip先ページ
        /// </summary>
        private string skipUrl = string.Empty;

        /// <summary>
        /// 1ターンで鳴らす効果音の上限
        /// </summary>
        private int seLimitNum = 4;

        #region Properties
        /// <summary>
        /// The getters below hand data parsed in Start to the helper components; each returns null
        /// until InitializeJson or the matching bundle load has run.
        /// </summary>
        public IDictionary BaseDic
        {
            get
            {
                return baseDic;
            }
        }

        public IList AddWeaponList
        {
            get
            {
                return addWeaponList;
            }
        }

        public IList AddSkillList
        {
            get
            {
                return addSkillList;
            }
        }
        public IList AddSupportSkillList
        {
            get
            {
                return addSupportSkillList;
            }
        }

        /// <summary>
        /// Returns the array itself, so helpers that write into it change this manager's deck.
        /// </summary>
        public BattleCard[,,] Deck
        {
            get
            {
                return deck;
            }
        }

        public IList SkillInfoList
        {
            get
            {
                return skillInfoList;
            }
        }

        public bool PauseFlag
        {
            get
            {
                return pauseFlag;
            }
        }
        /// <summary>
        /// Write-only; no code in this class reads progressFlag.
        /// </summary>
        public bool ProgressFlag
        {
            set
            {
                this.progressFlag = value;
            }
        }

        /// <summary>
        /// Read and written from outside so a cut-in animation can tell Prepare_Start it has
        /// finished.
        /// </summary>
        public bool CutinEndFlag
        {
            get
            {
                return cutinEndFlag;
            }
            set
            {
                this.cutinEndFlag = value;
            }
        }

        public bool BattleStartEndFlag
        {
            set
            {
                this.battleStartEndFlag = value;
            }
        }

        public bool ChangeView
        {
            get
            {
                return changeView;
            }
        }

        /// <summary>
        /// Post-increment: the first call returns 0 and each later call one more.
        /// </summary>
        public int GetBulletID()
        {
            return bulletID++;
        }

        public int BattleSpeed
        {
            get
            {
                return battleSpeed;
            }
        }

        public bool CoroutineFlag
        {
            set 
            {
                coroutineFlag = value;
            }
        }

        /// <summary>
        /// 処罰の鎌、デスペナ等の時には戦闘力の表記はださないので
        /// 表示させない工程を踏ませるフラグ
        /// </summary>
        private bool isViewBattleStrengthPanel = true;

        /// <summary>
        /// Plays the strength panel fade-in only when isViewBattleStrengthPanel is still true;
        /// Start clears it for hidden-strength battles and for punishment or trap reasons.
        /// </summary>
        public void ShowBattleStrength()
        {
            if (this.isViewBattleStrengthPanel)
            {
                StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattleStrength, true, "FadeIn"));
            }
        }
        #endregion

        /// <summary>
        /// Update advances preparation by adding one, so the normal path runs Prepare (-4),
        /// Prepare_Cutin (-3), Prepare_Start (-2), Prepare_Strength (-1) and Start (0); Punishment
        /// (-10) steps to Punishment_Wait (-9) and Trap (-8) to Trap_Wait (-7), both of which do
        /// nothing further.
        /// </summary>
        private enum BattleState
        {
            Punishment = -10,
            Punishment_Wait,
            Trap = -8,
            Trap_Wait,
            Replay = -5,
            Prepare = -4,
            Prepare_Cutin = -3,
            Prepare_Start = -2,
            Prepare_Strength = -1,
            Start=0,
            Fighting,
            End,
        }

        #region Replay
        /// <summary>
        /// リプレイのターン番号
        /// -1は通常展開
        /// </summary>
        public int replayTurn = -1;
        /// <summary>
        /// リプレイ開始
        /// こちらはバトル展開から
        /// </summary>
        public void ReplayStart()
        {
            // Only records the turn; the next normal turn step in Update sees replayTurn other
            // than -1 and calls Replay instead of playing the turn, so nothing happens before the
            // battle has reached turn 1.
            if (this.turnCurrent > 0)
            {
                this.replayTurn = this.turnCurrent;
            }
        }

        /// <summary>
        /// リプレイ開始
        /// </summary>
        public void Replay()
        {
            if (this.turnCurrent > 0)
            {
                // Stops every helper's coroutines so no animation keeps moving cards while the
                // deck is rebuilt; this runs before ReplaySetting is started, so the new coroutine
                // is not stopped with them.
                bceMgr.StopAllCoroutines();
                bcControl.StopAllCoroutines();
                bCardAction.StopAllCoroutines();
                bUiEffect.StopAllCoroutines();
                bcGen.StopAllCoroutines();
                this.StopAllCoroutines();

                // The counters are zeroed by hand because the stopped coroutines can no longer
                // change them, and Update would stay blocked on any nonzero value.
                bcControl.CoroutineCount = 0;
                bceMgr.CoroutineCount = 0;
                bCardAction.CoroutineCount = 0;

                // Cleared so that Prepare_Start and Prepare_Strength wait again for a new cut-in
                // and a new start banner.
                cutinEndFlag = false;
                battleStartEndFlag = false;

                BattleScaleform.SetDisplay(false);

                // Hides every result and start banner that may have been shown before the replay.
                foreach (KeyValuePair<string, GameObject> obj in directionDic)
                {
                    obj.Value.SetActive(false);
                }

                // Removes the result-screen listeners; the button is only shown again at the end
                // of the replayed battle.
                skipScreenButton.onClick.RemoveAllListeners();

                // Starting below zero makes the preparation stages wait FADE_FRAME_NUM + interval
                // + 1 gated frames, which gives ReplaySetting time to finish before Prepare runs.
                intervalCount = -BattleDefine.FADE_FRAME_NUM;

                //リプレイ設定開始
                StartCoroutine(ReplaySetting());

                //既に起動しているコルーチンを削除
                coroutineList.Clear();

                StartCoroutine(beMgr.AutoStop());//演出エフェクト

                // Update turns this into Prepare once loading checks pass and starts a fade from
                // black if the black image is not active.
                turnCurrent = (int)BattleState.Replay;
            }
        }

        /// <summary>
        /// リプレイセッティング
        /// </summary>
        /// <returns></returns>
        private IEnumerator ReplaySetting()
        {
            // Waits FADE_FRAME_NUM frames before touching any card object.
            int framecount = 0;
            while (framecount < BattleDefine.FADE_FRAME_NUM)
            {
                yield return null;
                framecount++;
            }

            #region カードの初期化
            // Both group roots are found by name; their children are the cards to reset.
            Transform[] group = new Transform[2];
            group[0] = GameObject.Find(BattleDefine.GROUP_NAME[0]).transform;
            group[1] = GameObject.Find(BattleDefine.GROUP_NAME[1]).transform;

            //デッキをnullに戻す
            for (int i = 0; i < BattleDefine.GROUP_NAME.Length; i++)
            {
                for (int j = 0; j < BattleDefine.DECK_Y; j++)
                {
                    for (int k = 0; k < BattleDefine.DECK_X; k++)
                    {
                        this.deck[i, j, k] = null;
                    }
                }
            }
            // オブジェクトの初期化
            for (int i = 0; i < BattleDefine.GROUP_NAME.Length; i++)
            {
                // Only children carrying a BattleCard are reset; other children are left as they
                // are.
                for (int j = 0; j < group[i].childCount; j++)
                {
                    if (group[i].GetChild(j).GetComponent<BattleCard>() != null)
                    {
                        BattleCard bc = group[i].GetChild(j).GetComponent<BattleCard>();

						//オブジェクト状態の初期化
						bc.obj.SetActive(true);
                        bc.obj_card.SetActive(true);
                        bc.obj_card_anim.Rebind();
                        bc.obj_card_anim.Play("Hide");

                        //武器種毎に初期化
                        if ((int)bc.weaponCategory >= (int)BattleDefine.WEAPON_CATEGORY.DARKLIGHTSABER &&
                            (int)bc.weaponCategory <= (int)BattleDefine.WEAPON_CATEGORY.SURFBOARD)
                        {
                            bc.effect_weapon_anim.Rebind();
                            bc.effect_weapon_anim.Play("Invisible");

                            for (int trailCount = 0; trailCount < bc.weapon_trail_obj.Length; trailCount++)
                            {
                                bc.weapon_trail_obj[trailCount].AllowUpdate = false;
                            }

                            if (bc.effect_weapon_anim_add != null)
                            {
                                bc.effect_weapon_anim_add.gameObject.SetActive(false);
                            }
                        }

                        //ヒットポイントをデフォルトに
                        bc.hp_bar.localScale = new Vector3(1f, 1f, 1f);
                        bc.hp_bar_red.localScale = new Vector3(1f, 1f, 1f);

                        //死亡フラグ初期化
                        bc.death_flag = false;

						bc.hp_bar.parent.gameObject.SetActive(false);

                        if (bc.leader_effect_obj != null)
                        {
                            BattleUtil.SetAlpha(bc.leader_effect_obj.GetComponent<SpriteRenderer>(), 0f);
                        }

                        if (bc.shadow_obj != null)
                        {
                            bc.shadow_obj.GetComponent<Animator>().Play("Hide");
                        }

                        if (bc.icon_anim != null && bc.icon_anim.Length > 0)
                        {
							for (int k = 0; k < bc.icon_anim.Length; k++)
							{
								if (bc.icon_anim [k] != null)
								{  
									bc.icon_anim [k].gameObject.SetActive (false);
								}
							}
						}

						bc.effect_anim.GetComponent<SpriteRenderer>().color = Color.white;
                        bc.effect_anim.gameObject.SetActive (false);

                        if (bc.powerUpAnim != null)
                        {
                            bc.powerUpAnim.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, BattleDefine.POWER_UP_ALPHA);
                            bc.powerUpAnim.gameObject.SetActive(false);
                        }

                        if (bc.minus_status.anim != null)
                        {
                            bc.minus_status.anim.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, BattleDefine.POWER_UP_ALPHA);
                            bc.minus_status.anim.gameObject.SetActive(false);
                        }

                        // Stack cards show their starting stack count again on the stack icon
                        // text.
                        if (bc.stackable == true)
                        {
                            bc.stack_icon_anim.Rebind();
                            bc.stack_icon_anim.Play("Hide");

                            TextMesh textMesh = bc.obj_card.transform.FindChild("IconStack/Text").GetComponent<TextMesh>();
                            textMesh.text = bc.initStackNum.ToString();
						}

                        //デッキへの再登場
                        for (int ally = 0; ally < BattleDefine.GROUP_NAME.Length; ally++)
                        {
                            for (int y = 0; y < BattleDefine.DECK_Y; y++)
                            {
                                for (int x = 0; x < BattleDefine.DECK_X; x++)
                                {
                                    // ally_enemyとデッキのY座標を考慮する
                                    if(bcGen.DeckArrayForReplay[ally, y, x] == bc.unitID)
                                    {
                                        Debug.Log("<color=yellow>found for replay card " + bc.name + " " + bc.unitID + "</color>");
                                        // Ally cards use the column position as given, while enemy
                                        // cards are mirrored: with five columns, column 0 maps to
                                        // DECK_POS_X[4].
                                        if (ally == 0)
                                        {
                                            bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[x], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[ally, y]);

                                            if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                                            {
                                                // A vehicle spanning several cells is moved to the
                                                // centre of its area: with size 3 on an axis the
                                                // offset is (3 - 1) / 2 = 1 cell times
                                                // VEHICLE_MOVE_X or VEHICLE_MOVE_Y, with signs
                                                // flipped for the enemy side.
                                                var controlPoint = new Vector2((bc.size.x - 1) / 2, -(bc.size.y - 1) / 2);
                                                controlPoint = new Vector2(controlPoint.x * BattleDefine.VEHICLE_MOVE_X, controlPoint.y * BattleDefine.VEHICLE_MOVE_Y);
                                                bc.obj.transform.localPosition += new Vector3(controlPoint.x, 0f, controlPoint.y);
                                            }
                                        }
                                        else
                                        {
                                            bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[BattleDefine.DECK_X - (x + 1)], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[ally, y]);

                                            if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                                            {
                                                var controlPoint = new Vector2(-(bc.size.x - 1) / 2, (bc.size.y - 1) / 2);
                                                controlPoint = new Vector2(controlPoint.x * BattleDefine.VEHICLE_MOVE_X, controlPoint.y * BattleDefine.VEHICLE_MOVE_Y);
                                                bc.obj.transform.localPosition += new Vector3(controlPoint.x, 0f, controlPoint.y);
                                            }
                                        }

                                        // Card alpha goes back to fully opaque in case a death or
                                        // cloaking effect faded it.
                                        BattleDefine.RendererBlock rb = new BattleDefine.RendererBlock(bc.texture, bc.obj_card.GetComponent<Renderer>());
                                        BattleUtil.SetAlpha(rb, 1.0f);

                                        // The card is put back at its initial position so the
                                        // replay starts from the same layout.
                                        this.deck[ally, y, x] = bc;

                                        break;
                                    }
                                }
                            }
						}
                    }
                }
            }

            //味方のカード
            foreach (BattleCard entry_bc in entryCard.Values)
            {
                entry_bc.obj.SetActive(false);
            }
            #endregion

            // 各グループの初期化
            group[0].localPosition = BattleDefine.ALLY_INIT_POS;
            group[1].localPosition = BattleDefine.ENEMY_INIT_POS;

            deathCardList.Clear();

            // Resets the UI effect helper before the preparation stages run again.
            bUiEffect.Reset();

            //カメラの初期化
            bCamera.CanControl = false;
            // Camera control stays off until turn 2 of the replayed battle, as in a first run.
            this.bCamera.Initialize(this, gridIntervalNum);
            this.bCamera.CameraSettingValue = BattleCamera.CameraSetting.SceneStart;


            bcControl.CoroutineCount = 0;
            bceMgr.CoroutineCount = 0;
            bCardAction.CoroutineCount = 0;

            // Cleared last so Update's normal turn path runs again only after the deck has been
            // rebuilt.
            replayTurn = -1;
        }
        #endregion

        #region UI
		/// <summary>
		/// Scenario entry of the turn currently played; Execute sets it and isInvokeSkill reads its
		/// skills.
		/// </summary>
		private IDictionary currentTurnScenarioDic = null;


		/// <summary>
		/// Six banners keyed by name are added in InitializeUI; Dictionary.Add throws on a repeated
		/// key, so InitializeUI can only run once.
		/// </summary>
		private Dictionary<string, GameObject> directionDic = new Dictionary<string, GameObject>();

        #endregion

        #region MonoBehaviour methods
        /// <summary>
        /// Removes the pending BattleStart and BattleStanby logs the first time the app goes to the
        /// background, and the flag keeps this from repeating.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if ((pauseStatus == true) && (!isAlreadyPaused))
            {
                this.isAlreadyPaused = true;
                LogManager.RemoveLog(LogManager.LogType.PUSH, "BattleStart");

                LogManager.RemoveLog(LogManager.LogType.PUSH, "BattleStanby");
                Debug.Log("Remove BattleLog");
            }
        }
        /// <summary>
        /// Slider value 3 means pause; the stored speed is reset to 0 so the next battle does not
        /// begin paused.
        /// </summary>
        private void OnDestroy()
        {
            if (speedSlider != null)
            {
                if (speedSlider.value == 3f)
                {
                    SystemData.SetBattleSpeed(0);
                }
            }
        }
        /// <summary>
        /// Frame-counted waits such as FADE_FRAME_NUM and the slider interval are measured at this
        /// rate, so interval 30 is about one second when the rate is reached.
        /// </summary>
        private void Awake()
        {
            Application.targetFrameRate = 30;
        }       
        #endregion

        #region バトル共通処理
        /// <summary>
        /// Tears the battle down and leaves it; the isSkipPushed guard makes only the first call do
        /// the work.
        /// </summary>
        private void Skip(bool sceneFlag = false, Dictionary<string, object> dictionary = null)
        {
            if (isSkipPushed)
            {
                return;
            }
            //Jalvabex.Controllers.ControllerでStartProcessingしているのでEndProcessingは不要

            if (!isAlreadyPaused)
            {
                LogManager.RemoveLog(LogManager.LogType.PUSH, "BattleStart");
            }
            Debug.Log("skip!!!!");

            BattleUtil.PlaySound("se_sys_menu_entr"
                , BattleUtil.SOUND_TYPE.OTHER, false);

            isSkipPushed = true;
            // Restores normal time because SpeedControl may have raised timeScale for fast play.
            Time.timeScale = 1f;
            // A paused slider is not stored as the preferred speed, as in OnDestroy.
            if (speedSlider.value == 3f)
            {
                SystemData.SetBattleSpeed(0);
            }

            //全コルーチンの停止
            bceMgr.StopAllCoroutines();//武器エフェクトマネージャー
            bcControl.StopAllCoroutines();//戦闘カードマネージャー
            bCardAction.StopAllCoroutines();//戦闘演出
            this.StopAllCoroutines();
            bCamera.StopAllCoroutines ();
            bUiEffect.StopAllCoroutines ();
            bcGen.StopAllCoroutines ();


            // Punishment and trap battles forced the slider to 0 in Punishment_Trap; the value
            // saved there is stored again, and the -10 starting value means none was saved, so the
            // current slider value is stored instead.
            if (this.isScaleformNeedInitialized())
            {
                BattleScaleform.Clear();
                if (this.lastSliderValue != -10)
                {
                    SystemData.SetBattleSpeed(lastSliderValue);
                }
                else
                {
                    SystemData.SetBattleSpeed((int)speedSlider.value);
                }
            }
            BattleScaleform.IsInitialized = false;

            //バトルで使用した画像の解放
            BattleUtil.Destroy();
            //使用したプールの解放
            BattleObjectPool.Instance.Clear();

            // Fades the black overlay in over FADE_FRAME_NUM frames while the next page or scene
            // loads.
            StartCoroutine (bUiEffect.Fade(bUiEffect.Black, true, BattleDefine.FADE_FRAME_NUM,true,0f));

            // With bindFlag set, the result page is shown inside this scene and no scene or URL is
            // loaded.
            if (bindFlag)
            {
                Debug.Log ("bind skip");
                resultPageObj.SetActive(true);
                resultPageObj.GetComponent<BattleResult> ().Initialize (bindText.text);
            }
            else
            {
                // The tutorial skip passes its parameters and loads a scene; every other skip
                // loads skipUrl as a URL with no parameters.
                if (sceneFlag)
                {
                    Debug.Log("SKIP LOAD SCENE " + this.skipUrl);
                    Controller.LoadScene(this.skipUrl, dictionary, true, false);
                }
                else
                {
                    Debug.Log("SKIP LOAD URL " + this.skipUrl);
                    Controller.LoadUrl(this.skipUrl, null, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// 残りの前進マス数
        /// </summary>
        /// <returns></returns>
        public int getCurrentIntervalNum()
        {
            // Forward steps still to go, never below zero: with gridIntervalNum 3, turn 1 gives 2
            // and turn 5 gives 0, while a preparation value such as -4 gives 7.
            return Mathf.Max(0, gridIntervalNum - turnCurrent);
        }

        /// <summary>
        /// 処罰、罰の鎌の時だけScaleformを使う
        /// </summary>
        /// <returns></returns>
        private bool isScaleformNeedInitialized()
        {
            // True for the two punishment reasons and for a trap, which are the battles that use
            // the BattleScaleform sequences.
            if (reason == BattleDefine.REASON.PUNISH_LV || reason == BattleDefine.REASON.PUNISH_STICK || reason == BattleDefine.REASON.TRAP)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// シーンパラメータのJsonを読み込み、バトルの基本情報を設定する
        /// </summary>
        /// <returns></returns>
        private IEnumerator InitializeJson()
        {
            // Reads the scene parameter "json" and keeps the nested sections; MiniJSON yields
            // dictionaries and lists, and a missing key reads as null through IDictionary, so
            // absent required sections fail later as null references.
            LogManager.AddLog(LogManager.LogType.PUSH, "BattleStanby");

            paramsJson = (string)Controller.SceneParams["json"];
            Debug.Log("params " + paramsJson);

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
            skillInfoList = (IList)baseDic["skill_info"];

            // 表示文言の差し替え
            if (variableDic.Contains("text_force_1"))
            {
                attributeBonusTitle = variableDic["text_force_1"].ToString().Replace("\\n", " ");
                attributeBonusText = variableDic["text_force_2"].ToString().Replace("\\n", " ");
            }
            if (variableDic.Contains("text_leader_1"))
            {
                leaderBonusTitle = variableDic["text_leader_1"].ToString().Replace("\\n", " ");
                leaderBonusText = variableDic["text_leader_2"].ToString().Replace("\\n", " ");
            }
            if (variableDic.Contains("text_god_win"))
            {
                punishWinText = variableDic["text_god_win"].ToString().Replace("\\n", " ");
                punishLoseText = variableDic["text_god_lose"].ToString().Replace("\\n", " ");
            }
            if (variableDic.Contains("text_trap_win"))
            {
                trapWinText = variableDic["text_trap_win"].ToString().Replace("\\n", " ");
                trapLoseText = variableDic["text_trap_lose"].ToString().Replace("\\n", " ");
            }

            // Reads text_event_1 up to text_event_9 into slots 0..8 and stops at the first missing
            // key, so with only keys 1 and 2 present slots 0 and 1 are set and the rest stay null.
            textEvent = new string[10];
            for (int eventNo = 1; eventNo < textEvent.Length; eventNo++)
            {
                string eventKey = "text_event_" + eventNo;
                if (!variableDic.Contains(eventKey))
                {
                    break;
                }
                textEvent[eventNo - 1] = variableDic[eventKey].ToString().Replace("\\n", " ");
            }

            if (variableDic.Contains("event_special_effect"))
            {
                eventSpecialEffect = BattleDefine.ToInt64(variableDic["event_special_effect"]);
            }

            // A negative grid count is logged and treated as 0, which means no forward steps.
            gridIntervalNum = BattleDefine.ToInt(baseDic["intervening_grid_num"]);
            if (gridIntervalNum < 0)
            {
                Debug.LogWarning("GRID INTERVAL NUM IS ERROR");
                gridIntervalNum = 0;
            }

            // The integer reason becomes the enum; values without a named member stay as plain
            // numbers and follow the normal path.
            reason = (BattleDefine.REASON)BattleDefine.ToInt(baseDic["reason"]);

            userID = new long[BattleDefine.GROUP_NAME.Length];
            userID[0] = BattleDefine.ToInt64(baseDic["owner_user_id"]);
            userID[1] = BattleDefine.ToInt64(baseDic["enemy_user_id"]);

            turnLimit = BattleDefine.ToInt(baseDic["turn_limit"]);
            turnBattleEnd = BattleDefine.ToInt(baseDic["turn_num"]);

            leaderID[0] = BattleDefine.ToInt(baseDic["owner_leader_unit_id"]);
            leaderID[1] = BattleDefine.ToInt(baseDic["enemy_leader_unit_id"]);

            // 相手側から見ている場合は視点を反転する
            if (variableDic["view_user_id"] != null && BattleDefine.ToInt64(variableDic["view_user_id"]) == userID[1])
            {
                changeView = true;
            }

            // Yields one frame so Start can wait on this like the other loaders.
            yield return null;
        }

        /// <summary>
        /// 各マネージャーの生成と初期化
        /// </summary>
        private void InitializeComponent()
        {
            bcGen = GetComponent<BattleCardGenerator>();
            bcControl = gameObject.AddComponent<BattleCardControl>();
            bUiEffect = gameObject.AddComponent<BattleUIEffect>();
            bCardAction = gameObject.AddComponent<BattleCardAction>();
            bceMgr = gameObject.AddComponent<BattleWeaponEffectManager>();
            beMgr = gameObject.AddComponent<BattleEffectManager>();
            bNetworkMgr = gameObject.AddComponent<BattleNetworkManager>();
            gameObject.AddComponent<BattleObjectPool>();

            bNetworkMgr.Initialize(this, baseDic, imageDic);
            bCamera.Initialize(this, gridIntervalNum);
            bCardAction.Initialize(this, beMgr);
            bcControl.Initialize(this, beMgr);
            bceMgr.Initialize(beMgr);
            bUiEffect.Initialize(variableDic, baseDic, beMgr, bNetworkMgr, imageDic);
            BattleHitEffect.Initilize();
            BattleObjectPool.Instance.Initialize();
            bcGen.Initialize(variableDic, baseDic, cardList, unitList, deckList, bceMgr, beMgr, addWeaponList, changeView);
            beMgr.Initialize(this);
        }

        /// <summary>
        /// UIの初期化
        /// </summary>
        private void InitializeUI()
        {
            // Keys used by Update, TimeLimit and Replay to show or hide the start and result
            // banners.
            directionDic.Add("BattleStart", battleStartObj);
            directionDic.Add("YouWin", youWinObj);
            directionDic.Add("YouLose", youLoseObj);
            directionDic.Add("Draw", drawObj);
            directionDic.Add("NewRecord", newRecordObj);
            directionDic.Add("TimesUp", timesUpObj);

            timeBarAlert.gameObject.SetActive(false);
            // Taken before any turn changes the bar, so it is the width of a full time limit.
            this.timeFillMax = timeBarTransform.sizeDelta.x;

            touchBlockObj.SetActive(false);

            // In the tutorial both skip buttons load the tutorial scene with tutorial_count as its
            // "json" parameter; tutorial_count must be a string for the cast.
            if (variableDic != null && variableDic.Contains("tutorial"))
            {
                // チュートリアル中はチュートリアルシーンへ戻る
                skipUrl = "Tutorial";
                Dictionary<string, object> tutorialParams = new Dictionary<string, object>();
                tutorialParams.Add("json", (string)variableDic["tutorial_count"]);

                skipButton.onClick.RemoveAllListeners();
                skipButton.onClick.AddListener(() =>
                {
                    Debug.Log("Tutorial SKIP Assign");
                    Skip(true, tutorialParams);
                });

                skipScreenButton.onClick.RemoveAllListeners();
                skipScreenButton.onClick.AddListener(() =>
                {
                    Debug.Log("Tutorial SKIP Assign");
                    Skip(true, tutorialParams);
                });
                skipScreenButton.gameObject.SetActive(false);
            }
            else
            {
                // Normal battles route both buttons to Skip with URL loading; the screen-wide
                // button stays hidden until the result shows.
                skipButton.onClick.AddListener(() =>
                {
                    Skip(false, null);
                });
                skipScreenButton.onClick.AddListener(() =>
                {
                    Skip(false, null);
                });
                skipScreenButton.gameObject.SetActive(false);

                // Destination for Skip in a normal battle, read from the "callback" value.
                skipUrl = (string)variableDic["callback"];
            }

            // ユーザー名の表示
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

            Debug.LogWarning("check " + CheckKey("is_invalid_skip"));
            Debug.LogWarning("get  " + GetKey("is_invalid_skip"));
            // The skip button is hidden only when is_invalid_skip is present and reads as true
            // through GetKey.
            if (CheckKey("is_invalid_skip") && GetKey("is_invalid_skip"))
            {
                skipButtonObj.SetActive(false);
            }
        }

        /// <summary>
        /// variableDicに値のあるキーかどうか
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool CheckKey(string key)
        {
            // True only when the key exists and its value is not null, so a key set to null counts
            // as absent.
            if (variableDic == null)
            {
                Debug.LogError("VariableDic is null");
            }

            if (variableDic.Contains(key) && variableDic[key] != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// variableDicのキーの値が真を表しているかどうか
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool GetKey(string key)
        {
            // Accepts several encodings of true: MiniJSON gives a whole number as a long, so a
            // value of 1 fails Equals(1) but passes the ToString() == "1" check, and a bool true
            // passes through its "True" string.
            bool isTrue = false;
            if (CheckKey(key))
            {
                object value = variableDic[key];
                if (!isTrue && value.Equals(1))
                {
                    isTrue = true;
                }
                if (!isTrue && value.Equals("1"))
                {
                    isTrue = true;
                }
                if (!isTrue && value.Equals("True"))
                {
                    isTrue = true;
                }
                if (!isTrue && value.ToString().Equals("1"))
                {
                    isTrue = true;
                }
                if (!isTrue && value.ToString().Equals("True"))
                {
                    isTrue = true;
                }
            }
            return isTrue;
        }

        /// <summary>
        /// 追加武器の情報をAssetBundleから読み込む
        /// </summary>
        /// <returns></returns>
        private IEnumerator InitializeAddWeapon()
        {
            // Requests the bundle and polls each frame while the status is Access; on Finished the
            // main TextAsset is parsed and its list kept, any other status only logs and leaves
            // the list null, and the URL is released in both cases.
            string fileName = AssetBundleManager.GetFilenameByUrl("Json/Battle/AdditionalWeapon.json");
            string url = AssetBundleManager.GetUrlByFilename(fileName);

            AssetBundleManager.Request(url, 300, string.Empty);
            while (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access)
            {
                yield return null;
            }

            if (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished)
            {
                AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
                string json = bundle.LoadMainAsset<TextAsset>().text;
                Debug.Log("<color=lime>add_weapon </color>" + json);

                IDictionary root = (IDictionary)Json.Deserialize(json);
                addWeaponList = (IList)root["additional_weapon"];
            }
            else
            {
                Debug.LogWarning("Failed to get AdditionalWeapon. mode:" + AssetBundleManager.GetStatus(url));
            }

            AssetBundleManager.Release(url);
        }

        /// <summary>
        /// 追加スキルの情報をAssetBundleから読み込む
        /// </summary>
        /// <returns></returns>
        private IEnumerator InitializeAddSkill()
        {
            // Same request, poll, parse and release sequence as InitializeAddWeapon, filling
            // addSkillList from "additional_skill".
            string fileName = AssetBundleManager.GetFilenameByUrl("Json/Battle/AdditionalSkill.json");
            string url = AssetBundleManager.GetUrlByFilename(fileName);

            AssetBundleManager.Request(url, 300, string.Empty);
            while (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access)
            {
                yield return null;
            }

            if (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished)
            {
                AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
                string json = bundle.LoadMainAsset<TextAsset>().text;
                Debug.Log("add_skill " + json);

                IDictionary root = (IDictionary)Json.Deserialize(json);
                addSkillList = (IList)root["additional_skill"];
            }
            else
            {
                Debug.LogWarning("Failed to get AdditionalSkill. mode:" + AssetBundleManager.GetStatus(url));
            }

            AssetBundleManager.Release(url);
        }

        /// <summary>
        /// 追加サポートスキルの情報をAssetBundleから読み込む
        /// </summary>
        /// <returns></returns>
        private IEnumerator InitializeAddSupportSkill()
        {
            // Same sequence again for "additional_support_skill"; a failed load leaves
            // addSupportSkillList null.
            string fileName = AssetBundleManager.GetFilenameByUrl("Json/Battle/AdditionalSupportSkill.json");
            string url = AssetBundleManager.GetUrlByFilename(fileName);

            AssetBundleManager.Request(url, 300, string.Empty);
            while (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access)
            {
                yield return null;
            }

            if (AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished)
            {
                AssetBundle bundle = AssetBundleManager.GetAssetBundle(url);
                string json = bundle.LoadMainAsset<TextAsset>().text;
                Debug.Log("add_skill " + json);

                IDictionary root = (IDictionary)Json.Deserialize(json);
                addSupportSkillList = (IList)root["additional_support_skill"];
            }
            else
            {
                Debug.LogWarning("Failed to get AdditionalSkill. mode:" + AssetBundleManager.GetStatus(url));
            }

            AssetBundleManager.Release(url);
        }

		/// <summary>
		/// Initialization runs in a fixed order over several frames; Update ignores every frame
		/// until isAvailable is set at the end.
		/// </summary>
		private IEnumerator Start()
        {
            // Pairs with the EndProcessing call made in the Prepare stage once the battle actually
            // starts.
            Controller.StartProcessing();

            //ユーザー画面の方で、タッチすることによりカメラ操作を可能にするフラグを作る
            bCamera.CanControl = false;

            BattleUtil.Initialize();

            // Each loader is awaited in turn, so the JSON sections exist before the bundles load
            // and both exist before the components are initialized.
            yield return StartCoroutine (InitializeJson ());

            // These run before InitializeComponent, so bcGen.Initialize receives the loaded
            // addWeaponList.
            yield return StartCoroutine (InitializeAddWeapon ());
            yield return StartCoroutine (InitializeAddSkill ());
            yield return StartCoroutine (InitializeAddSupportSkill ());

            // Needs baseDic, variableDic, imageDic and the added lists, so it must follow the
            // loaders above.
            InitializeComponent ();
            // Must follow InitializeComponent and InitializeJson because it reads variableDic and
            // baseDic.
            InitializeUI ();

            // Punishment and trap battles prepare their BattleScaleform sequences; other battles
            // hide that display.
            if (this.isScaleformNeedInitialized())
            {
                BattleScaleform.Initialize();
                StartCoroutine(BattleScaleform.SetParams());
                Debug.Log("SCALEFORM IS INITIALIZED");
            }
            else
            {
                BattleScaleform.SetDisplay(false);
                Debug.Log("SCALEFORM ISN'T INITIALIZED");
            }

            // 初めのカウント
            turnCurrent = (int)BattleState.Prepare;
            //バトルスピードは前のデータで
            speedSlider.value = SystemData.GetBattleSpeed();
            // スライダー用の処理
            this.SpeedControl();
            // デッキの生成を開始
            StartCoroutine (bcGen.CreateDeck (BattleDefine.DECK_X, BattleDefine.DECK_Y));

            while (true)
            {
                if (bcGen.createDeckFlag == true)
                {
                    Debug.Log("deck complete!");
                    break;
                }
                else
                {
                    Debug.Log("deck stanby...");
                    yield return 0;
                }
            }

            // Both are taken only after creation finished, since the generator fills them during
            // CreateDeck.
            this.deck = bcGen.Deck;
            this.entryCard = bcGen.EntryDic;

            StartCoroutine (beMgr.AutoStop ());//演出エフェクト

            // Not awaited; Update waits on isEndBgLoad instead.
            StartCoroutine (this.SetBackGroundImage ());

            //バトル強さを見せない処理 処罰時（強制等）、罰の鎌の時
            if ((baseDic ["view_battle_strength"] != null && (long)baseDic ["view_battle_strength"] == 0) ||
                (reason == BattleDefine.REASON.PUNISH_LV || reason == BattleDefine.REASON.PUNISH_STICK || reason == BattleDefine.REASON.TRAP))
            {
                this.isViewBattleStrengthPanel = false;
            }


            BattleUtil.PlaySound ("bg_droid_invasion"
                , BattleUtil.SOUND_TYPE.OTHER, false);

            // From here Update may run the state machine.
            isAvailable = true;
        }

        /// <summary>
        /// BJSONから背景画像の情報をもらい。
        /// なければBUNDLEの画像を、あれば別途BUNDLEから画像を採集する。
        /// なければデフォルトの画像にして、あればセットする。
        /// </summary>
        /// <returns></returns>
        private IEnumerator SetBackGroundImage()
        {
            // Uses the numbered default image when bg_img is absent; otherwise it shows default
            // image 1 first, then requests the bundle and replaces the texture only if the load
            // finishes.
            bool hasOriginalBackground = true;
            Texture2D tex = null;
            string bgImagePath = string.Empty;

            GameObject bgObject = GameObject.Find(BattleDefine.IMAGE_BG);

            if(this.baseDic.Contains("additional_info"))
            {
                IDictionary additionalInfo = this.baseDic["additional_info"] as IDictionary;
                if(additionalInfo != null && additionalInfo.Contains("bg_img"))
                {
                    //BJSONの内容に背景画像の記述があった場合、その場所を抽出しておく。
                    bgImagePath = additionalInfo["bg_img"].ToString();
                }
            }


            string key = string.Empty;
            string pathUrl = string.Empty;
            // String.IsNullOrEmpty covers both a missing bg_img and an empty value.
            if(String.IsNullOrEmpty(bgImagePath))
            {
                //ない場合は、 デフォルトを使用する
                tex = Resources.Load("2DImage/Battle/Background/"+BattleDefine.IMAGE_BG_PATH + BattleDefine.ToInt(baseDic["bg_img_no"])) as Texture2D;
                hasOriginalBackground = false;
            }
            else
            {
                //背面任しておくデフォルト画像
                tex = Resources.Load("2DImage/Battle/Background/"+BattleDefine.IMAGE_BG_PATH +1) as Texture2D;

                //BJSONに記述があった場合
                string filePath = AssetBundleManager.GetFilenameByUrl(bgImagePath);
                key = filePath;
                // The URL is BaseUrl + "img/" + the directory part of bg_img + "/img@" + the
                // derived file name; the directory is cut at the last slash, so bg_img is expected
                // to contain one.
                pathUrl = AssetBundleManager.BaseUrl + "img/" + bgImagePath.Substring(0, bgImagePath.LastIndexOf("/")) + "/" + "img@" + filePath;

				AssetBundleManager.Request(pathUrl, 300, string.Empty);
				while (AssetBundleManager.GetStatus(pathUrl) == AssetBundleManager.Status.Access)
				{
					yield return null;
				}
            }
            // Runs only for a custom background; after the wait above the status is no longer
            // Access, so the switch handles the result in a single pass and the final break leaves
            // the loop.
            while (hasOriginalBackground)
            {
                AssetBundleManager.Status condition = AssetBundleManager.GetStatus(pathUrl);
                if (condition != AssetBundleManager.Status.Access)
                {
                    switch (condition)
                    {
                        case AssetBundleManager.Status.TimeOut:
                        case AssetBundleManager.Status.NoAccess:
                        case AssetBundleManager.Status.Error:
                            Debug.Log("Load Image Error " + condition + " key: " + key + " url: " + pathUrl);
                            // On failure the entry is released by key and the fallback texture
                            // loaded earlier stays in use.
                            AssetBundleManager.Release(key);
                            break;
                        case AssetBundleManager.Status.Finished:
                            Debug.Log("Load Image Finished");

                            // On success only the texture is kept and the bundle is released right
                            // after loading it.
                            AssetBundle assetBundle = AssetBundleManager.GetAssetBundle(pathUrl);
                            if (assetBundle == null)
                            {
                                Debug.LogWarning("AssetBundle is null." + pathUrl);
                            }
                            else
                            {
                                //残るのはテクスチャだけなので、AssetBundleは解放する。
                                tex = assetBundle.LoadMainAsset<Texture2D>();
                            }

                            //使い終わったAssetBundleの開放
                            AssetBundleManager.Release(pathUrl);
                            break;
                    }

                    break;
                }

                yield return 0;
            }
                            
            // Applies whichever texture was chosen, default or loaded, to the background renderer.
            BattleDefine.RendererBlock renderBlock = new BattleDefine.RendererBlock(tex, bgObject.GetComponent<Renderer>());
            BattleUtil.SetRenderBlock(renderBlock, Color.white);

            NetworkManager.ResetRequest("BackGround");
            // Releases Update, which waits for this flag.
            this.isEndBgLoad = true;
        }

		/// <summary>
		/// Queues the strength panels in display order: max_attack only when eventSpecialEffect is
		/// nonzero, then attribute, then leader, each shown only if either side has that bonus.
		/// </summary>
		void BattleStrengthProc()
		{
            //バトル強さ突破演出の初期化
            //1)戦闘力
            int[] orgPower = new int[2];
            for (int i = 0; i < BattleDefine.SIDE.Length; i++)
            {
                IDictionary bsDictionary = GetDic(baseDic, new string[] { "battle_strength", BattleDefine.SIDE[i] }); 
                orgPower[i] = BattleDefine.ToInt(bsDictionary["org"]);
            }

            //2)max_attack,leader
            bool[][] dispFlag = IsDispBattleStrengthPanel();

			IDictionary bsDic;
			// The panel values come from the viewer's own side of battle_strength.
			if(changeView == false)
			{
				bsDic = GetDic(this.baseDic, new string[]{"battle_strength", BattleDefine.SIDE[0]});
			}
			else
			{
				bsDic = GetDic(this.baseDic, new string[]{"battle_strength", BattleDefine.SIDE[1]});
			}

            //max_attack判定
            if (this.eventSpecialEffect != 0)
            {
                //最大値の突破
                IsInvokeMAL(bsDic, this.textEvent[0], this.textEvent[1], dispFlag[0], "max_attack");
            }

            //attribute判定
            IsInvokeMAL(bsDic, this.attributeBonusTitle, this.attributeBonusText, dispFlag[1], "attribute");

            //leader判定
            IsInvokeMAL(bsDic, this.leaderBonusTitle, this.leaderBonusText, dispFlag[2], "leader");
        }
        
        /// <summary>
        /// 各戦闘力の突破を表記
        /// パネルの描画を決定する
        /// </summary>
        /// <param name="idictionary"></param>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="flag"></param>
        /// <param name="index"></param>
        void IsInvokeMAL(IDictionary idictionary, string title, string text, bool[] flag, string index)
        {
            // Adds one panel when either side has the bonus; kind holds one string per side for
            // the panel background, and the side order is swapped for the enemy view.
            if (flag[0] || flag[1])
            {
                PanelElement pe = new PanelElement();
                pe.pCoroutine = new PanelCoroutine(this.bUiEffect.RisePanel);

                string[] kind= new string[] { string.Empty, string.Empty };
                if (index == "attribute")
                {
                    // Each side's attribute becomes a name only when that side has the bonus: "1"
                    // gives light, "2" dark and anything else neutral, while a side without the
                    // bonus keeps the raw attribute value.
                    for (int i = 0; i < flag.Length; i++)
                    {
                        kind[i] = baseDic[BattleDefine.SIDE[i] + "_user_attribute"].ToString();
                        if (flag[i])
                        {
                            if (kind[i] == "1")
                            {
                                kind[i] = "light";
                            }
                            else if (kind[i] == "2")
                            {
                                kind[i] = "dark";
                            }
                            else
                            {
                                kind[i] = "neutral";
                            }
                        }
                    }
                }

                for (int i = 0; i < flag.Length; i++)
                {
                    if (index == "leader")
                    {
                        if (flag[i])
                        {
                            kind[i] = "leader";
                        }
                    }
                }

                // With eventSpecialEffect 3 the first kind becomes "max_attack3"; this happens
                // before the swap, so in the enemy view it ends up in the second slot.
                if (index == "max_attack" && eventSpecialEffect != 0)
                {
                    kind[0] = index + this.eventSpecialEffect;
                }

				if (changeView == true)
				{
					string tempKind = kind [0];
					kind [0] = kind [1];
					kind [1] = tempKind;
				}
                //対処療法として、吹出しは一個にするようにした
                SetPanelValue(ref pe.pValue, title, text, kind, unitList, GetDic(idictionary, new string[] { index }), null, null, BuffType.None);
                this.coroutineList.Add(pe);
            }
        }

        /// <summary>
        /// 戦闘力突破を画面に表示するのに用いる
        /// </summary>
        /// <returns></returns>
        bool[][] IsDispBattleStrengthPanel()
        {
            // Builds dispFlag[category][side] with categories max_attack, attribute and leader and
            // sides in SIDE order; a flag is set when that entry's "type" is not -1, so owner
            // attribute type 2 with enemy type -1 gives dispFlag[1] = {true, false}.
            string[] indexArray = new string[]{"max_attack", "attribute", "leader"};
            bool[][] dispFlag = new bool[][] { new bool[]{false,false}, new bool[]{false,false}, new bool[]{false,false} };

            for(int i=0; i<BattleDefine.SIDE.Length; i++)
            {
                IDictionary bsDictionary = GetDic(baseDic, new string[]{"battle_strength", BattleDefine.SIDE[i] });
                for (int j = 0; j < indexArray.Length; j++)
                {
                    IDictionary tempDictionary = GetDic(bsDictionary, new string[] { indexArray[j] });
                    int getValue = BattleDefine.ToInt(tempDictionary["type"]);

                    if (getValue != -1)
                    {
                        //refフラグをtrueにして吹き出しを更新する
                        dispFlag[j][i] = true;
                    }
                }
                
            }
            return dispFlag;
        }

        void SupportAbilityProc()
        {
            // Without a support_ability section there is nothing to show.
            if(!this.baseDic.Contains("support_ability"))
            {
                return;
            }

            IDictionary abilities = (IDictionary)baseDic["support_ability"];
            IList support_ability = null;
            //味方→敵で舞台から発動する人のリストが渡してくる
            for (int i = 0; i < BattleDefine.SIDE.Length; i++)
            {
                //support_abilityが空の場合は処理を続ける意味がない
                support_ability = (IList)abilities[BattleDefine.SIDE[i]];
                if (support_ability != null)
                {
                    // Every ability of both sides is queued as a support panel, except entries
                    // marked is_support_card "1", which SupportCardProc shows when a scenario turn
                    // triggers them.
                    for (int j = 0; j < support_ability.Count; j++)
                    {
                        IDictionary tempDic = (IDictionary)support_ability[j];

                        //シナリオ上起こすもの、というフラグをチェック
                        if(tempDic.Contains("is_support_card") 
                            && tempDic["is_support_card"].ToString().Equals("1"))
                        {
                            continue;
                        }

                        int ability_id = BattleDefine.ToInt(tempDic["ability_id"]);
                        string comment = tempDic["comment"].ToString();
                        string description = tempDic["description"].ToString();

                        Debug.Log("Support Ability " + BattleDefine.SIDE[i] + " count " + j + " " + ability_id + " " + this.name + " " + comment + " " + description);

                        PanelElement pe = new PanelElement();
                        pe.pCoroutine = new PanelCoroutine(this.bUiEffect.SupportAbilityProc);
                        SetPanelValue(ref pe.pValue, description, comment, new string[] { string.Empty, string.Empty }, null, null, null, null, BuffType.Support);
                        this.coroutineList.Add(pe);
                    }
                }
            }
        }

        /// <summary>
        /// Queues panels for support skills that the scenario entry of the current turn triggers; a
        /// preparation value of turnCurrent reads entry 0.
        /// </summary>
        void SupportCardProc()
        {
            
            if (!this.baseDic.Contains("support_ability"))
            {
                return;
            }

			// Called in Prepare_Strength with turnCurrent -1 and then at each turn from 1 upward,
			// so entry 0 is shown during preparation.
			int turn = (this.turnCurrent < 0) ? 0 : this.turnCurrent;
			if(this.scenarioList.Count <= turn)
			{
				return;
			}

			IDictionary scenario = this.scenarioList[turn] as IDictionary;
            if(scenario == null || !scenario.Contains("support_skill"))
            {
                return;
            }

            IList supportInfoList = scenario["support_skill"] as IList;
            IDictionary abilities = baseDic["support_ability"] as IDictionary;

			for (int i = 0; i < supportInfoList.Count; i++)
			{
				//対象のスキルを探して、発動させます。
				IDictionary targetAbility = null;
				IDictionary suppot_skill = supportInfoList[i] as IDictionary;


				int ability_id = BattleDefine.ToInt(suppot_skill["ability_id"]);
                
                int atkOrDef = 0;
                // is_occur_atk_deck "1" selects the first side in SIDE, anything else the second.
                if (suppot_skill["is_occur_atk_deck"].ToString().Equals("1"))
                {
                    atkOrDef = 0;
                }
                else
                {
                    atkOrDef = 1;
                }

                IList support_ability = abilities[BattleDefine.SIDE[atkOrDef]] as IList;
                //抜けたところでdef/atkフラグを見て、探すリストは変える。
                for (int j = 0; j < support_ability.Count; j++)
                {
                    IDictionary tempDic = support_ability[j] as IDictionary;

                    Debug.Log(ability_id + " " + System.Convert.ToInt32(tempDic["ability_id"]));
                    if (ability_id == System.Convert.ToInt32(tempDic["ability_id"]))
                    {
                        Debug.Log("<color=lime>found ability!! </color>" + System.Convert.ToInt32(tempDic["ability_id"]));
                        targetAbility = tempDic;
                        break;
                    }
                }

                // A support skill without a matching ability ends the whole method, so later
                // entries of this turn are not queued.
                if (targetAbility == null)
                {
                    return;
                }

				string comment = targetAbility["comment"].ToString();
				string description = targetAbility["description"].ToString();
				Debug.Log("Support Ability " + BattleDefine.SIDE[atkOrDef] +  " " + ability_id + " " + this.name + " " + comment + " " + description);

				PanelElement pe = new PanelElement();
                pe.pCoroutine = new PanelCoroutine(this.bUiEffect.SupportCardProc);
				// Uses the ability's description as title and comment as text, and passes the
				// scenario item and the ability as the panel's data.
				SetPanelValue(ref pe.pValue, description, comment, new string[] { string.Empty, string.Empty }, null, null, suppot_skill, targetAbility, BuffType.Scene);
                this.coroutineList.Add(pe);
			}
        }

        /// <summary>
        /// Queues skill panels for the skills listed in scenario entry 0, pairing each with the
        /// battle_strength skill entries of the first side in order and switching to the second
        /// side's list once the first is used up.
        /// </summary>
        void SkillProc()
		{
            if ( this.scenarioList.Count == 0)
            {
                return;
            }

            IDictionary turnInfo = this.scenarioList[0] as IDictionary;
            if (turnInfo == null || turnInfo["skill"] == null)
            {
                return;
            }

            string[] tempTitle = new string[2];
            string[] tempText = new string[2];

			string atkOrDef = BattleDefine.SIDE[0];

            IList getSkillList = (IList)turnInfo["skill"];

			IDictionary bsDic = GetDic(baseDic,new string[]{"battle_strength", BattleDefine.SIDE[0]});
			IList attackSide = (IList)bsDic["skill"];

            int counter = 0;
            //全体のスキルのカウント
            for (int i = 0; i < this.skillInfoList.Count; i++)
            {
                IDictionary skillInfo = (IDictionary)this.skillInfoList[i];

				IDictionary argskill;
                tempTitle[1] = (string)skillInfo["skill_name"];
                tempText[1] = (string)skillInfo["skill_comment"];

                if (getSkillList.Count > i)
                {
                    IDictionary skill = (IDictionary)getSkillList[i];
					
					// With two first-side entries and three skills, skills 0 and 1 use first-side
					// entries 0 and 1, and skill 2 uses the second side's entry 0.
					if(attackSide.Count > counter)
					{
						//バトル強さのデータを手に入れて、時間差を管理する
						argskill = (IDictionary)attackSide[counter++];
					}
					else
					{
						counter = 0;
						atkOrDef = BattleDefine.SIDE[1];
						//変更する。ちょっと無理矢理だが管理できればいい。
						attackSide = (IList)GetDic(baseDic,new string[]{"battle_strength", BattleDefine.SIDE[1]})["skill"];
						argskill = (IDictionary)attackSide[counter++];
					}

					Debug.Log("<color=blue>" + atkOrDef + (counter -1)+ " " + tempTitle[1] + " " + tempText[1] + "</color>");

					PanelElement pe = new PanelElement();
					pe.pCoroutine = new PanelCoroutine(this.bUiEffect.RisePanel);

					//文字列にスキルを表示しない指定があったら、そこから後ろを取る
					if(tempText[1].Contains("<flashnodisp>"))
					{
						tempText[1] = tempText[1].Substring(0, tempText[1].IndexOf("<flashnodisp>"));
					}
					SetPanelValue(ref pe.pValue, tempTitle[1], tempText[1], new string[] { string.Empty, string.Empty }, unitList, argskill, skill, skillInfo, BuffType.Skill);
					this.coroutineList.Add(pe);
                }
            }
        }

        /// <summary>           
        /// 下バーの情報をまとめて用いる
        /// </summary>
        /// <param name="pv"></param>
        /// <param name="title"></param> 戦闘力によって規定された強さ
        /// <param name="text"></param>  メッセージによって規定された強さ
        /// <param name="kind"></param>  各戦闘力によって起こる割合で変わる背景色
        /// <param name="unitList"></param>   ユニットリスト
        /// <param name="bsElementDic"></param>  戦闘力
        /// <param name="scenarioDic"></param>  サポートスキルかどうか
        /// <param name="skillInfoDic"></param> スキル情報
        /// <param name="buffType"></param>
		void SetPanelValue(ref PanelValue pv, string title, string text, string[] kind, IList unitList, IDictionary bsElementDic, IDictionary scenarioDic, IDictionary skillInfoDic, BuffType buffType)
		{
            // Fills the struct through ref so the caller's own PanelElement field is changed
            // rather than a copy.
            pv.title = title;
            pv.text = text;
            pv.kind = kind;
            pv.unitList = unitList;
            pv.bsElementDic = bsElementDic;
            pv.scenarioDic = scenarioDic;
            pv.skillInfoDic = skillInfoDic;
            pv.buffType = buffType;
		}

        /// <summary>
        /// Decides whether a cut-in plays before the start banner; Prepare_Start waits for
        /// cutinEndFlag either way.
        /// </summary>
        void CutinProc()
        {
            IDictionary cutinDictionary = (IDictionary)baseDic["cutin_info"];
            int cutinID = BattleDefine.ToInt(cutinDictionary["cutin_id"]);
            string owner_member_id_1 = (string)cutinDictionary["owner_member_id_1"];
            //enemyモブのカットイン bgm_no ユーザーが任意で設定した場合は取れないのでそのまま変化無し。
            BattleDefine.CutinBgm cutinBgm = BattleDefine.CutinBgm.bg_cutin_opp_01;
            // An undefined bgm_no keeps the default cut-in music.
            if (System.Enum.IsDefined(typeof(BattleDefine.CutinBgm), (BattleDefine.CutinBgm)System.Convert.ToInt32(cutinDictionary["bgm_no"])))
            {
                cutinBgm = (BattleDefine.CutinBgm)System.Convert.ToInt32(cutinDictionary["bgm_no"]);
            }

            // A cut-in id of 0 means none; owner_member_id_1 "0" plays the Cutin animation, an id
            // above CUTIN_ID_THRESHOLD plays CutinAlly, and any other id plays nothing and
            // releases the flag at once.
            if (cutinID != 0)
            {
                if (owner_member_id_1.Equals("0"))
                {
                    StartCoroutine(bUiEffect.Cutin(cutinDictionary, cutinBgm.ToString()));
                }
                else if (cutinID > BattleDefine.CUTIN_ID_THRESHOLD)
                {
                    StartCoroutine(bUiEffect.CutinAlly(cutinDictionary, cutinBgm.ToString()));
                }
                else
                {
                    this.cutinEndFlag = true;
                }
            }
            else
            {
                this.cutinEndFlag = true;
            }
        }

		/// <summary>
		/// Plays the punishment sequence when flag is true and the trap sequence when it is false,
		/// shows the matching result panel, and then waits for a tap to call Skip, which is the
		/// only exit from the Punishment_Wait and Trap_Wait states.
		/// </summary>
		IEnumerator Punishment_Trap (bool flag)
		{
			int frameCount = 0;
			int margin = 5;
			int frame = -1;
			int endFlash = 0;
			bCamera.Reset ();
			bCamera.CanControl = false;
            this.touchBlockObj.SetActive(true);
            // The slider value is saved for Skip and the slider is forced to 0 for the whole
            // sequence.
            this.lastSliderValue = (int)speedSlider.value;
            this.speedSlider.value = 0f;

			// Plays gridIntervalNum - 1 forward steps, each followed by MOVE_FRAME_NUM[0] + 5
			// frames: with gridIntervalNum 3, steps 0 and 1 run.
			for (int i = 0; i < gridIntervalNum - 1; i++)
			{
				StartCoroutine (bcControl.MoveFront (i, gridIntervalNum, deck));

				while (frameCount++ < BattleDefine.MOVE_FRAME_NUM[0] + margin)
				{
					yield return 0;
				}

				frameCount = 0;
			}



			frameCount = 0;

			// The loop polls BattleScaleform's current frame until it reaches endFlash; 100 frames
			// before that both card groups are hidden, once.
			if (flag == true)
			{
				frame = -1;
				endFlash = 342;
				bool deactiveFlag = false;

				StartCoroutine (BattleScaleform.PlayGod());
				StartCoroutine (bUiEffect.Fade(bUiEffect.BlackScaleform, true, BattleDefine.FADE_FRAME_NUM,true,0f));

				while(true)
				{
					if (frame >= endFlash)
					{
						break;
					}
					if (deactiveFlag == false)
					{
						if (frame >= endFlash - 100)
						{
							GameObject.Find ("3D/Card/Card_Ally").SetActive (false);
							GameObject.Find ("3D/Card/Card_Enemy").SetActive (false);
							deactiveFlag = true;
						}
					}

					frame = BattleScaleform.GetCurrentFrame ();

					yield return 0;
				}

				// Both black overlays fade out after the punishment sequence ends.
				StartCoroutine (bUiEffect.Fade(bUiEffect.BlackScaleform, false, BattleDefine.FADE_FRAME_NUM+20,false,0f));
				StartCoroutine (bUiEffect.Fade(bUiEffect.Black, false, BattleDefine.FADE_FRAME_NUM+20,false,0f));
			}
			else
			{
				// The trap sequence runs against gray overlays faded to half opacity, and the
				// frame it waits for depends on changeView.
				frame = -1;
				if (changeView == true)
				{
					// The trap animation ends at a different frame depending on the viewing side.
					// The loop waits until the frame reaches that value.
					endFlash = 815;
				}
				else
				{
					endFlash = 154;
				}
                
				StartCoroutine (BattleScaleform.PlayTrap (changeView));
				bUiEffect.Gray[0].transform.parent.gameObject.SetActive(true);

                StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[0], true, BattleDefine.FADE_FRAME_NUM, true, 0.5f));
                StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[1], true, BattleDefine.FADE_FRAME_NUM, true, 0.5f));

				while(true)
				{
					if (frame >= endFlash)
					{
						break;
					}

					frame = BattleScaleform.GetCurrentFrame ();

					yield return 0;
				}

                StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[0], false, BattleDefine.FADE_FRAME_NUM, false, 0f));
                StartCoroutine(bUiEffect.Fade(bUiEffect.Gray[1], false, BattleDefine.FADE_FRAME_NUM, false, 0f));
            }

            // The server result is from the owner's side, so it is inverted for the enemy view
            // before choosing the win or lose music; a draw plays nothing here.
            BattleDefine.WIN_LOSE winLose = (BattleDefine.WIN_LOSE)BattleDefine.ToInt(baseDic["win_lose"]);

            if (changeView == true)
            {
                //相手側から見ているので勝敗を反転する
                switch (winLose)
                {
                    case BattleDefine.WIN_LOSE.WIN:
                        winLose = BattleDefine.WIN_LOSE.LOSE;
                        BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
                        StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter"
                            , BattleDefine.LOSE_SOUND_WAIT, false));
                        break;

                    case BattleDefine.WIN_LOSE.LOSE:
                        winLose = BattleDefine.WIN_LOSE.WIN;
                        BattleUtil.PlaySound("bg_new_hope_2", BattleUtil.SOUND_TYPE.OTHER, false);
                        StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win"
                            , BattleDefine.WIN_SOUND_WAIT1, false));
                        StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran"
                            , BattleDefine.WIN_SOUND_WAIT2, false));
                        break;
                    default:
                        Debug.Log("DRAW");
                        break;
                }
            }
            else
            {
                switch (winLose)
                {
                    case BattleDefine.WIN_LOSE.WIN:
                        BattleUtil.PlaySound("bg_new_hope_2", BattleUtil.SOUND_TYPE.OTHER, false);
                        StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win"
                            , BattleDefine.WIN_SOUND_WAIT1, false));
                        StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran"
                            , BattleDefine.WIN_SOUND_WAIT2, false));
                        break;

                    case BattleDefine.WIN_LOSE.LOSE:
                        BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
                        StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter"
                            , BattleDefine.LOSE_SOUND_WAIT, false));
                        break;
                    default:
                        Debug.Log("DRAW");
                        break;
                }
            }

            // Anchors the battle panel to the bottom centre before it rises with the result text.
            bUiEffect.BattlePanel.GetComponent<RectTransform>().anchorMax = new Vector2 (0.5f, 0f);
			bUiEffect.BattlePanel.GetComponent<RectTransform>().anchorMin = new Vector2 (0.5f, 0f);

			//UIの位置を決める
			Debug.Log ("ANCHOR CHANGE");

			// The punishment result plays YouWin or YouLose, and the panel text is set on the
			// first pass, while frame is still -1.
			if (flag == true)
			{
				// 勝ち負け処理
				if (winLose == BattleDefine.WIN_LOSE.WIN)
				{
                    this.touchBlockObj.SetActive(true);
					StartCoroutine(BattleScaleform.Play ("YouWin", false));
				}
				else
				{
					StartCoroutine(BattleScaleform.Play ("YouLose", false));
                }

				frame = -1;
				endFlash = 530;

				while (true)
				{
					
					if (frame >= endFlash)
					{
						break;
					}

					if (frame == -1)
					{
						StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattlePanel, true, "FadeIn_Punish"));

						bUiEffect.BattlePanel.transform.FindChild("Card").gameObject.SetActive(false);
						RectTransform panel_text = bUiEffect.BattlePanel.transform.FindChild("Text").GetComponent<RectTransform>();
						panel_text.anchoredPosition = new Vector2 (0f, 0f);
						panel_text.sizeDelta = new Vector2 (270f, 70f);
						panel_text.pivot = new Vector2 (0.5f,0.5f);
						Text panel_ui_text = panel_text.GetComponent<Text> ();
						panel_ui_text.alignment = TextAnchor.MiddleCenter;
                        if (this.changeView == true)
						{
							panel_ui_text.text = punishWinText;
						}
						else
						{
							panel_ui_text.text = punishLoseText;
						}
					}

					frame = BattleScaleform.GetCurrentFrame ();

					yield return 0;
				}
			}
			else
			{
				// The trap result shows the panel text at once and waits END_WAIT_TIME before taps
				// are accepted.
				StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattlePanel, true, "FadeIn_Punish"));

				bUiEffect.BattlePanel.transform.FindChild("Card").gameObject.SetActive(false);
				RectTransform panel_text = bUiEffect.BattlePanel.transform.FindChild("Text").GetComponent<RectTransform>();
				panel_text.anchoredPosition = new Vector2 (0f, 0f);
				panel_text.sizeDelta = new Vector2 (270f, 70f);
				panel_text.pivot = new Vector2 (0.5f, 0.5f);
				Text panel_ui_text = panel_text.GetComponent<Text> ();
				panel_ui_text.alignment = TextAnchor.MiddleCenter;

				if (this.changeView == true)
				{
					panel_ui_text.text = trapWinText;
				}
				else
				{
					panel_ui_text.text = trapLoseText;
				}

				yield return new WaitForSeconds (BattleDefine.END_WAIT_TIME);
			}

			// Any tap after the sequence calls Skip with its defaults, which opens the result page
			// or loads skipUrl as a URL.
			while (true)
			{
				if (Input.GetMouseButtonDown(0))
				{
					Skip ();
					break;
				}

				yield return 0;
			}

		}

		/// <summary>
		/// 時間切れのリザルト演出
		/// </summary>
		/// <param name="win_lose"></param>
		/// <returns></returns>
		IEnumerator TimeLimit(BattleDefine.WIN_LOSE win_lose)
		{
			// Shows the TimesUp banner, waits 2.5 seconds, fades its first row out, then shows
			// YouLose or Draw with the lose music; Update only starts it for results that are not
			// a win.
			bool timesUpEndFlag = false;
			directionDic["TimesUp"].SetActive (true);
			StartCoroutine (BattleUtil.CallMethodAsync (new BattleDefine.BattleMethod (() =>
				{
					timesUpEndFlag = true;
                }), 2.5f));

			while (true) 
			{
				if (timesUpEndFlag == true)
				{
					break;
				}
				yield return 0;
			}
			
			int frameCount = 0;
			float ratio = 1f/BattleDefine.FADE_FRAME_NUM;

			Transform row1Transform = directionDic ["TimesUp"].transform.FindChild ("Row1");
            
			// The banner's Animator is disabled so the manual alpha changes below are not
			// overwritten.
			row1Transform.parent.GetComponent<Animator> ().enabled = false;
			Image[] imageArray = new Image[row1Transform.childCount];
			for (int i = 0; i < imageArray.Length; i++)
			{
				imageArray [i] = row1Transform.GetChild (i).GetComponent<Image> ();
			}
			while (true) 
			{
				if (frameCount >= BattleDefine.FADE_FRAME_NUM)
				{
					break;
				}

				// Each frame removes 1 / FADE_FRAME_NUM of alpha from every image, so with
				// FADE_FRAME_NUM 10 each loses 0.1 per frame and reaches transparency after ten
				// frames.
				for (int i = 0; i < row1Transform.childCount; i++)
				{
					imageArray [i] .color -= new Color(0f,0f,0f,ratio);
				}

				yield return 0;
				frameCount++;
			}

            BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
            StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter"
                , BattleDefine.LOSE_SOUND_WAIT, false));

			if (win_lose == BattleDefine.WIN_LOSE.LOSE)
			{
				directionDic ["YouLose"].SetActive (true);
			}
			else if (win_lose == BattleDefine.WIN_LOSE.DRAW)
			{
				directionDic ["Draw"].SetActive (true);
			}



			yield return 0;
		}

		/// <summary>
		/// 時間切れ間近の時に時間バーをかがやかせる
		/// </summary>
		/// <returns></returns>
		IEnumerator TimeLimit_Alert()
		{
			// Makes the alert image pulse between red levels forever: from 0 toward 1 at factor
			// 0.15 the alpha goes 0.15, 0.2775, 0.386, and the target flips to 0 at 0.9 and back
			// to 1 at 0.1; only a StopAllCoroutines call ends it.
			timeBarAlert.gameObject.SetActive (true);

			float current = timeBarAlert.GetComponent<Image>().color.r;
			float target = 1f;
			while (true) 
			{
				current = Mathf.Lerp (current, target, 0.15f);
				timeBarAlert.GetComponent<Image> ().color = new Color (1f, 0f, 0f, current);

				if (current >= 0.9f)
				{
					target = 0f;
				}

				else if (current <= 0.1f)
				{
					target = 1f;
				}


				yield return 0;
			}
		}

        #region Other
        /// <summary>
        /// 毎フレーム回される箇所 バトルの進行を管理する
        /// </summary>
        void Update()
        { 
            // Each frame does at most one step of the battle, and only after Start has finished.
            if (!isAvailable)
			{
				return;
			}

			// Nothing runs until the generator has no pending loads, the background is set and
			// network images are complete.
			if (bcGen.LoadCount == 0 && isEndBgLoad && bNetworkMgr.isLoadComplete())
			{
				// After Replay, the state resumes at Prepare, and the black overlay fades in if it
				// is not already showing.
				if (turnCurrent == (int)BattleState.Replay)
				{
					if (bUiEffect.Black.gameObject.activeInHierarchy == false)
					{
						StartCoroutine (bUiEffect.Fade(bUiEffect.Black, true, BattleDefine.FADE_FRAME_NUM,true,0f));
					}
					turnCurrent = (int)BattleState.Prepare;
				}


				// 一時停止状態ではなく、コルーチンが終了していればターンを進める
				if (pauseFlag == false && bcControl.CoroutineCount == 0 && bceMgr.CoroutineCount == 0 && 
					bCardAction.CoroutineCount == 0 && coroutineList.Count == 0)
				{
					
					Vector2 pos1;

					// With interval 30 the check passes on the 32nd gated frame after
					// intervalCount was reset, and with interval 0 on every second frame; once
					// turnCurrent passes turnBattleEnd + 1 this block no longer runs.
					if (turnCurrent >= (int)BattleState.Start)
					{
                        //バトル演出における速度変化と可視化を行っているところ
						if (intervalCount++ > interval && turnCurrent <= turnBattleEnd + 1)
						{
							// バトルの最初
							if (turnCurrent == (int)BattleState.Start)
							{
								// Turn 0 removes the strength panel, switches the camera to its
								// battle setting and plays the first forward step.
								if (isViewBattleStrengthPanel == true)
								{
									StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattleStrength, false, "FadeOut"));
								}
								this.bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;

								StartCoroutine (bcControl.MoveFront (turnCurrent, gridIntervalNum, deck));
							}
                                    // バトルの終了
							else if (turnCurrent == (turnBattleEnd+1))
							{
								// Dead cards are hidden and removed from the deck before the
								// result is shown.
								RefreshCard(true);

								// The touch blocker is released after BLOCK_TIME and the skip
								// button turns into a "Next" button after END_WAIT_TIME.
								StartCoroutine (BattleUtil.CallMethodAsync (new BattleDefine.BattleMethod (() =>
									{
										this.touchBlockObj.SetActive(false);
                                    }), BattleDefine.BLOCK_TIME));
								StartCoroutine (BattleUtil.CallMethodAsync (new BattleDefine.BattleMethod (() =>
									{
                                        skipButton.transform.parent.FindChild("Frame/Fill/Label").GetComponent<Text>().text = "Next";
                                        this.skipScreenButton.gameObject.SetActive(true);
									}), BattleDefine.END_WAIT_TIME));
								// As in Punishment_Trap, the owner-side result is inverted for the
								// enemy view.
								BattleDefine.WIN_LOSE win_lose = (BattleDefine.WIN_LOSE)BattleDefine.ToInt(baseDic["win_lose"]);
								if (changeView == true)
								{
									switch (win_lose)
									{
									case BattleDefine.WIN_LOSE.WIN:
										win_lose = BattleDefine.WIN_LOSE.LOSE;
										break;
									case BattleDefine.WIN_LOSE.LOSE:
										win_lose = BattleDefine.WIN_LOSE.WIN;
										break;
									default:
										Debug.Log("DRAW");
										break;
									}
								}

								// A win shows YouWin with its music one second later; other
								// results use TimeLimit for TIME_LIMIT battles and YouLose or Draw
								// otherwise.
								if (win_lose == BattleDefine.WIN_LOSE.WIN)
								{
                                    this.touchBlockObj.SetActive(true);
									StartCoroutine (BattleUtil.CallMethodAsync (new BattleDefine.BattleMethod (() =>
										{
											directionDic ["YouWin"].SetActive (true);
                                            BattleUtil.PlaySound("bg_new_hope_2", BattleUtil.SOUND_TYPE.OTHER, false);
                                            StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win"
                                                , BattleDefine.WIN_SOUND_WAIT1, false));
                                            StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran"
                                                , BattleDefine.WIN_SOUND_WAIT2, false));
                                        }), 1f));
								}
								else
								{
									if (reason == BattleDefine.REASON.TIME_LIMIT)
									{
                                        this.touchBlockObj.SetActive(true);
                                        StartCoroutine (TimeLimit(win_lose));
									}
									else
									{
                                        this.touchBlockObj.SetActive(true);
                                        StartCoroutine (BattleUtil.CallMethodAsync (new BattleDefine.BattleMethod (() =>
										{
											if (win_lose == BattleDefine.WIN_LOSE.LOSE)
											{
												directionDic ["YouLose"].SetActive (true);
											}
											else
											{
												directionDic ["Draw"].SetActive (true);
                                            }
                                            BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
                                            StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter"
                                                , BattleDefine.LOSE_SOUND_WAIT, false));
                                        }), 1f));
									}
								}
								// Together with the common increment below, the end step moves
								// turnCurrent two past the final turn, so the turn block stops
								// running.
								turnCurrent += 1;
							}
                                    //戦闘ターンの進行
							else
							{
								Debug.Log("<color=yellow>TURN" + turnCurrent + "</color>!!!!!!");

                                #region リプレイ処理
                                // A replay requested through ReplayStart takes the place of this
                                // turn, and no scenario data is played.
                                if (replayTurn != -1)
                                {
                                    Debug.Log("<color=yellow>REPLAY PROCESS START " + replayTurn + "</color>!!!!!!");
                                    this.Replay();
                                }
                                #endregion
                                else
                                {
                                    // Support panels for this turn are queued before
                                    // ExecuteCoroutine starts showing them.
                                    SupportCardProc();
                                    StartCoroutine(this.ExecuteCoroutine());

                                    // With the Start step's MoveFront at turn 0, forward steps run
                                    // for turns 0 to gridIntervalNum - 1.
                                    if (turnCurrent < gridIntervalNum)
                                    {
                                        StartCoroutine(bcControl.MoveFront(turnCurrent, gridIntervalNum, deck));
                                    }

                                    // Touch camera control and the sequence camera setting begin
                                    // at turn 2, while turn 1 runs the camera move.
                                    if (turnCurrent > 1)
                                    {
                                        bCamera.CanControl = true;
                                        this.bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleSequence;
                                    }

                                    if (turnCurrent == 1)
                                    {
                                        StartCoroutine(bCamera.MoveCamera());
                                    }

                                    // The turn's actions are started before the continuous effects
                                    // age in CardStateUpdate, so an effect applied this turn is
                                    // first marked for deletion here.
                                    Execute(turnCurrent);

                                    CardStateUpdate();

                                    //制限時間最終手前で鼓動演出開始
                                    if (turnCurrent == (turnLimit - 10))
                                    {
                                        StartCoroutine(TimeLimit_Alert());
                                    }
                                }
                            }

                            // Skipped when Replay has taken over, so the replay restarts from its
                            // own state instead of advancing.
                            if (replayTurn == -1)
                            {
                                #region 制限時間バーの1フレーム毎のサイズ計算
                                    pos1 = timeBarTransform.sizeDelta;               // バーの長さを取得
                                    // The bar is measured before the increment: with turnLimit 60,
                                    // turnCurrent 15 and a full width of 300 it becomes (1 - 0.25)
                                    // * 300 = 225.
                                    pos1.x = (1f - (float)turnCurrent / (float)turnLimit) * Mathf.Abs(timeFillMax);        // 制限時間までの残りの割合に最大値を掛ける
                                    timeBarTransform.sizeDelta = pos1;               // バーの長さを更新する
                                #endregion

                                turnCurrent += 1;
                                intervalCount = 0;
                            }
                        }
                    }
                    else if (bUiEffect.CoroutineCount == 0 && coroutineList.Count == 0)
					{
						if (intervalCount++ > interval)
						{
							switch((BattleState)turnCurrent)
							{
								// 戦闘準備
							case BattleState.Prepare:
									//バトル背景音楽　
									BattleUtil.PlaySound ("bg_droid_invasion"
										, BattleUtil.SOUND_TYPE.OTHER, false);

								// Ends the processing state begun in Start once the battle becomes
								// visible.
								if (Jalvabex.Controllers.Controller.IsAvailable)
								{
									Jalvabex.Controllers.Controller.EndProcessing ();
								}
								StartCoroutine (bUiEffect.Fade(bUiEffect.Black, false, BattleDefine.FADE_FRAME_NUM,false,0f));
								// Fades in from black, moves the groups to their starting layout
								// and starts the camera's opening animation.
								StartCoroutine(bcControl.MoveInit (deck, gridIntervalNum));
								bCamera.StartCameraAnimation ();
								turnCurrent += 1;
								break;
							
                                // 挿入演出
							case BattleState.Prepare_Cutin:
								CutinProc();
								turnCurrent += 1;
								break;

                                // 戦闘力とスキルを開く前に
							case BattleState.Prepare_Start:
                                // Waits until the cut-in has finished; the strength value shown is
                                // the org value of the viewer's side.
                                if (cutinEndFlag == true)
                                {
                                    //戦闘力の記述
                                    if (!this.changeView)
                                    {
                                        this.bUiEffect.BattleStrengthText.text = BattleDefine.ToInt(GetDic(baseDic,
                                             new string[]{"battle_strength", "owner"})["org"]).ToString();
                                    }
                                    else
                                    {
                                        this.bUiEffect.BattleStrengthText.text = BattleDefine.ToInt(GetDic(baseDic,
                                            new string[] { "battle_strength", "enemy" })["org"]).ToString();
                                    }
                                    

                                    directionDic["BattleStart"].SetActive(true);
                                    ShowBattleStrength();
                                    BattleUtil.PlaySound("se_forcebattle_start", BattleUtil.SOUND_TYPE.OTHER, false);

                                    // battleStartEndFlag becomes true 2.5 seconds after the banner
                                    // unless a tap sets it earlier.
                                    StartCoroutine(BattleUtil.CallMethodAsync(new BattleDefine.BattleMethod(() =>
                                    {
                                        battleStartEndFlag = true;
                                    }), 2.5f));


                                    //指定があればそのBGMを流す
                                    if (variableDic.Contains("bgm_battle"))
                                    {
                                        BattleUtil.PlaySound(variableDic["bgm_battle"].ToString(), BattleUtil.SOUND_TYPE.OTHER, false);
                                    }
                                    else
                                    {
                                        BattleUtil.PlaySound("bg_sith_spacecraft", BattleUtil.SOUND_TYPE.OTHER, false);
                                    }


                                    // Punishment reasons jump to Punishment and the trap reason to
                                    // Trap; every other reason continues to Prepare_Strength.
                                    if (reason == BattleDefine.REASON.PUNISH_LV || reason == BattleDefine.REASON.PUNISH_STICK)
                                    {
                                        turnCurrent = (int)BattleState.Punishment;
                                    }
                                    else if (reason == BattleDefine.REASON.TRAP)
                                    {
                                        turnCurrent = (int)BattleState.Trap;
                                    }
                                    else
                                    {
                                        turnCurrent += 1;
                                    }

                                }
                                break;
							case BattleState.Prepare_Strength:
								Vector2 mousePosition = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);

								// A press anywhere outside the speed slider ends the start banner
								// early; presses on the slider are ignored so the speed can be
								// changed.
								if (Input.GetMouseButton (0) && !RectTransformUtility.RectangleContainsScreenPoint (collisionSlider, mousePosition, bCamera.uiCamera))
								{
									battleStartEndFlag = true;
								}

								if (battleStartEndFlag == true)
								{
									directionDic ["BattleStart"].SetActive (false);

									bCamera.InitializeUiCamera ();

									// Panels are queued in the order support cards, support
									// abilities, strength bonuses, skills, which is the order
									// ExecuteCoroutine shows them.
									SupportCardProc();
									SupportAbilityProc();
									BattleStrengthProc();
									SkillProc();
									StartCoroutine (ExecuteCoroutine ());
									turnCurrent +=	1;
								}
								break;
								// 処罰
							case BattleState.Punishment:
								// Waits for the banner to end, then starts the punishment sequence
								// and moves to Punishment_Wait, where the state machine stays.
								if (battleStartEndFlag == true)
								{
									this.bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;
									StartCoroutine (this.Punishment_Trap (true));
									turnCurrent++;
								}
								break;
							case BattleState.Punishment_Wait:
								break;
								// 罰の鎌
							case BattleState.Trap:
								if (battleStartEndFlag == true)
								{
									this.bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;
									StartCoroutine (this.Punishment_Trap (false));
									turnCurrent++;
								}
								break;
							case BattleState.Trap_Wait:
								break;
							}
							// Reset after every check, also when a stage kept waiting, so each
							// further check again waits interval + 1 gated frames.
							intervalCount = 0;
						}
					}
				}
			}
		}


		/// <summary>
		/// 死亡したカードをデッキから取り除く
		/// </summary>
		void RefreshCard(bool cardActiveFlag = false)
		{
			// Each card in the list is expected to still occupy a deck slot, since GetDeckIndex
			// gives the slot it empties; the card object itself is hidden only when cardActiveFlag
			// is true.
			if (deathCardList.Count > 0)
			{
				foreach (BattleCard bc in deathCardList)
				{
					if (cardActiveFlag == true)
					{
						bc.obj_card.SetActive (false);
					}

					bc.hp_bar.parent.gameObject.SetActive (false);

					int[] array = GetDeckIndex (bc.unitID);
					deck [array [0], array [1], array [2]] = null;
				}
			}

			deathCardList.Clear ();
		}

        /// <summary>
        /// 演出
        /// </summary>
        /// <param name="turn"></param>
        void Execute(int turn)
        {
            // Plays one scenario turn: resets the sound budget, drops cards that died last turn,
            // and applies the turn's moves, entries, actions and skills in that order.
            seNum = 0;

            BattleUtil.ClearSound ();

            // A turn beyond the scenario list plays nothing but still lets Update advance.
            if (this.scenarioList.Count <= turn)
            {
                return;
            }

            IDictionary dictionary = this.scenarioList[turn] as IDictionary;
            currentTurnScenarioDic = dictionary;

            //武装化、廃絶で死んだ時はここで消す
            RefreshCard();

            if (dictionary != null)
            {
                // Move runs first and skips units not yet in the deck, so a unit that enters and
                // moves in the same turn is placed by Entry directly at its move target.
                Move(dictionary);
                Entry(dictionary);
                Action(dictionary);
                Skill(dictionary);
            }
        }

        void Entry(IDictionary dictionary)
        {
            //出現処理
            if (dictionary["entry"] != null)
            {
                // Both lists come from the same turn; the move list is only read to find entering
                // units' final positions.
                IList list_entry = (IList)dictionary["entry"];
                IList list_move = (IList)dictionary["move"];


                for (int i = 0; i < list_entry.Count; i++)
                {
                    IDictionary entryInfo = (IDictionary)list_entry[i];

                    if (entryCard != null && entryCard.ContainsKey(BattleDefine.ToInt(entryInfo["unid"])) == true)
                    {
                        BattleCard bc = entryCard[BattleDefine.ToInt(entryInfo["unid"])];
                        // A null dictionary value is skipped, while an id absent from entryCard is
                        // ignored by the ContainsKey check above.
                        if(bc == null) continue;

						int x = BattleDefine.ToInt(entryInfo["tx"]);
						int y = BattleDefine.ToInt(entryInfo["ty"]);

						//レスポンス内の同IDのキャラを検索して、対象座標を探し合わせる
						if (list_move != null)
						{
							// When several move items name the unit, the last one wins.
							for (int j=0; j< list_move.Count; j++)
							{
								IDictionary moveInfo = (IDictionary)list_move[j];
								if (BattleDefine.ToInt(moveInfo["unid"]) == bc.unitID)
								{
									Debug.Log("entry and move!!!");
									x = BattleDefine.ToInt(moveInfo["tx"]);
									y = BattleDefine.ToInt(moveInfo["ty"]);
								}
							}
						}

						//味方は0、敵は1
						int z = 0;
                        if(bc.ally_enemy_flag == false)
						{
							z = 1;
						}


						bcGen.bBillboard.Add(entryCard[BattleDefine.ToInt(entryInfo["unid"])].obj.transform);

						// The slot is overwritten without checking whether another card is there.
						deck[z, y, x] = bc;
						Debug.Log("entry deck " + deck [z, y, x].name + " tx, ty " + x + ", " + y + " mode " + entryInfo ["mode"]);

                        //前面飛行、背面飛行カード
						if (bc.motionType == BattleDefine.MOTION_TYPE.FLOAT)
						{
							if(bc.ally_enemy_flag == true)
							{
								bcGen.SetShadow(bc, "Card_Ally");
							}
							else
							{
								bcGen.SetShadow(bc, "Card_Enemy");
							}

							StartCoroutine(bCardAction.MotionFloat(bc));
						}


						// Uses the deck coordinates, so it must follow the deck assignment above.
						bcGen.SetWeapon(z, y, x);
						BattleDefine.ENTRY_DISP_MODE mode = (BattleDefine.ENTRY_DISP_MODE)(int)BattleDefine.ToInt64(entryInfo["mode"]);

                        bc.entry_dispmode = mode;
                        bcGen.SetIcon(bc);
                        StartCoroutine(bcControl.EntryCard(bc, z, x, y, turnCurrent));
                    }
                }
            }
        }

        void Move(IDictionary dictionary)
        {
            //移動処理
            if (dictionary["move"] != null)
            {
                // Moves cards within their own side; the deck is updated for every item, but only
                // the last move of a unit in this list is animated.
                IList list = (IList)dictionary["move"];
                for (int i = 0; i < list.Count; i++)
                {
                    IDictionary value = (IDictionary)list[i];

					BattleCard bc;
                    int unid = BattleDefine.ToInt(value["unid"]);
                    int dest_x = 0;
                    int dest_y = 0;
                    int[] index = new int[3];

                    // Units that are not on the deck yet, such as those entering this turn, are
                    // left to Entry.
                    if ((bc = GetCard(unid)) == null)
                    {
                        continue;
                    }

                    dest_x = BattleDefine.ToInt(value["tx"]);
                    dest_y = BattleDefine.ToInt(value["ty"]);
                    index = GetDeckIndex(unid);

                    Debug.Log("MOVE " + bc.name + " " + bc.unitID);
                    Debug.Log("index1 " + index[0] + " " + index[1] + " " + index[2]);
                    Debug.Log("index2 " + dest_y + " " + dest_x);
                    //デッキ配列入れかえ
                    deck[index[0], dest_y, dest_x] = deck[index[0], index[1], index[2]];
                    deck[index[0], index[1], index[2]] = null;

                    //同じカードが後から現れる場合は移動フレームを作らない
                    bool moveFrame = true;

                    // A later item for the same unit cancels this item's animation: a unit moved
                    // to (1,2) and then (1,3) animates only toward (1,3).
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        IDictionary move = (IDictionary)list[j];

                        int getUnid = BattleDefine.ToInt(move["unid"]);
                        if (getUnid == unid)
                        {
                            moveFrame = false;
                        }
                    }



                    if (moveFrame)
                    {
                        StartCoroutine(bcControl.MoveCard(bc, index[0], dest_x, dest_y));
                    }
                }
            }
        }

        void Action(IDictionary dictionary)
        {
            // アクション処理
            if (dictionary["action"] != null)
            {
                // Each action is passed to the weapon effect manager as one array with the action
                // itself at index 0 and its results after it, so two results give an array of
                // length 3.
                IList actionArray = (IList)dictionary["action"];
                for (int ac = 0; ac < actionArray.Count; ac++)
                {
                    IDictionary acInfo = (IDictionary)actionArray[ac];
                    IList resultList = (IList)acInfo["results"];
                    IDictionary[] result_array = new IDictionary[resultList.Count + 1];

                    result_array[0] = acInfo;

                    for (int rl = 0; rl < resultList.Count; rl++)
                    {
                        IDictionary listInfo = (IDictionary)resultList[rl];

                        BattleCard obj1 = GetCard(BattleDefine.ToInt(acInfo["unid"]));
                        BattleCard obj2 = GetCard(BattleDefine.ToInt(listInfo["tunid"]));

						result_array[rl + 1] = listInfo;
					}

					bceMgr.EffectUpdate(result_array);
				}
			}
		}

		/// <summary>
		/// スキルの出現時にスキルを表示するかどうか  
		/// </summary>
		/// <param name="unitID"></param>
		/// <returns></returns>
		public bool isInvokeSkill(int unitID)
		{
			// True when the turn set by Execute lists a skill cast by this unit; it must not be
			// called before Execute has run.
			bool flag = false;

			if (currentTurnScenarioDic["skill"] != null)
			{
				IList skillArray = (IList)currentTurnScenarioDic["skill"];
				for (int sk = 0; sk < skillArray.Count; sk++)
				{
					IDictionary skInfo = (IDictionary)skillArray[sk];
					if (BattleDefine.ToInt(skInfo["unid"])==unitID)
					{
						flag = true;
						Debug.Log("<color=blue>"+GetCard(BattleDefine.ToInt(skInfo["unid"])).name + " " + BattleDefine.ToInt(skInfo["unid"]) + "</color>");
						break;
					}
				}
			}

			Debug.Log("isInvokeSkill " + flag);

			return flag;
		}

		void Skill(IDictionary dictionary)
		{
			// Each skill item's "sklid" indexes skillInfoList directly, and its effects are handed
			// to the effect manager.
			if (dictionary["skill"] != null)
			{
				IList skillArray = (IList)dictionary["skill"];
				for (int sk = 0; sk < skillArray.Count; sk++)
				{
					IDictionary skInfo = (IDictionary)skillArray[sk];
					// skillのマスタを読むもと
					IDictionary skill = (IDictionary)skillInfoList[BattleDefine.ToInt(skInfo["sklid"])];

					beMgr.PlayEffectList(skInfo, skill, false);
				}
			}
		}

		/// <summary>
		/// 効果量と最大量と当てるターゲットをまとめて管理する 
		/// </summary>
		/// <param name="resultdic"></param>
		/// <param name="bcArray"></param>
		public void ReceiveDamage(IDictionary resultdic, params BattleCard[] bcArray)
		{
			// Unpacks one result item: "result" selects the case, "v" is the effect amount, "rhp"
			// the remaining HP and "rstk" the remaining stack.
			BattleDefine.ACTION_RESULT result = (BattleDefine.ACTION_RESULT)BattleDefine.ToInt(resultdic["result"]);
			float value = (float)Convert.ToDouble(resultdic ["v"]);
			int restHp = BattleDefine.ToInt(resultdic["rhp"]);
			int restStk = BattleDefine.ToInt(resultdic["rstk"]);

			ReceiveDamageProc(result, value, restHp, restStk, bcArray);
		}

		/// <summary>
		/// 効果量と最大量と当てるターゲットをまとめて管理するの個々の処理
		/// </summary>
		public void ReceiveDamageProc(BattleDefine.ACTION_RESULT result, float v, int rhp, int rstk, params BattleCard[] bcArray)
		{
			// bcArray[0] is the acting card and bcArray[1] the target; nothing happens when either
			// is null.
			if (bcArray == null || bcArray [0] == null || bcArray [1] == null)
			{
				return;
			}

			//0>> 演出側の味方（自身の陣営） 1>> 誰に当てるか
			switch (result)
			{
            case BattleDefine.ACTION_RESULT.NONE:
                    break;




                case BattleDefine.ACTION_RESULT.RECOVER:
					// Recovery updates the bar without the damage animation, and SetHp lets the
					// bar grow only for this result.
					SetHp (bcArray[1], rhp, v, rstk, result);
					Debug.Log ("<color=lime>RECOVER " + bcArray[0].name + " " + bcArray[1].name + " </color>");
					break;

				case BattleDefine.ACTION_RESULT.AVOID:
				case BattleDefine.ACTION_RESULT.DEFEND_BY_RAY_SHIELD:
					// Evasion and ray-shield blocks animate only when the target has HP left.
					if (rhp != 0)
						{
							StartCoroutine (bCardAction.Avoid (bcArray [1], bcArray [0]));
						}
					break;
				
				case BattleDefine.ACTION_RESULT.DAMAGE:
					// Damage plays a hit sound within the turn's budget and updates HP only for a
					// positive amount.
					PlaySe ();

					if (v > 0f)
					{
						SetHp (bcArray [1], rhp, v, rstk, result);
					}
					break;
				
				// Defeats always update HP and then go through DeathProc, which acts only when no
				// stack remains.
				case BattleDefine.ACTION_RESULT.DEFEAT:
					PlaySe ();

					SetHp (bcArray [1], rhp, v, rstk, result);

					DeathProc (result, v, rhp, rstk, bcArray);
					break;


				case BattleDefine.ACTION_RESULT.DIE_TOGETHER_DEFEAT:
				case BattleDefine.ACTION_RESULT.PREDATION_DEFEAT:

					
					SetHp (bcArray [1], rhp, v, rstk, result);
					DeathProc (result, v, rhp, rstk, bcArray);
					break;

				// Reflections play the shock sound and the reflect animation; HP is not changed
				// here.
				case BattleDefine.ACTION_RESULT.REFLECT_DAMAGE:
				case BattleDefine.ACTION_RESULT.REFLECT_DEFEAT:
				case BattleDefine.ACTION_RESULT.REFLECT_AVOID:
					BattleUtil.PlaySound ("se_battle_boss_dengeki"
						, BattleUtil.SOUND_TYPE.OTHER, false);
					StartCoroutine (bCardAction.Reflect (bcArray [1], bcArray [0]));
					break;

				// Stun may deal damage first, then starts or restarts the stun icon; count 0 makes
				// StunStatUpdate hide it after two more CardStateUpdate calls.
				case BattleDefine.ACTION_RESULT.STUN_BY_FORCE:
				case BattleDefine.ACTION_RESULT.STUN_BY_BLASTER:
				case BattleDefine.ACTION_RESULT.STUN_BY_ION_CANNON:
					PlaySe ();

					if (v > 0f)
					{
						SetHp (bcArray [1], rhp, v, rstk, result);
						DeathProc (result, v, rhp, rstk, bcArray);
					}

					if (bcArray[1].minus_status.name != "Stun")
						{
						bcArray[1].minus_status.anim.gameObject.SetActive(true);
						bcArray[1].minus_status.name = "Stun";
						//バトルスケールアニメーションと同じ比率を維持して頭頂部に表示する
						bcArray[1].minus_status.anim.transform.localScale = new Vector3(BattleDefine.STUN_SCALE * BattleDefine.CARD_RATIO, BattleDefine.STUN_SCALE, 1f);
						bcArray [1].minus_status.anim.transform.SetParent (bcArray [1].obj_card.transform);

						bcArray[1].minus_status.anim.Rebind ();
						bcArray[1].minus_status.anim.Play ("Stun");
						bcArray[1].minus_status.count = 0;
						}
					else
						{
						//スタン継続エフェクトのカウントをリセットしてやりなおす
						bcArray[1].minus_status.anim.gameObject.SetActive(true);
						bcArray[1].minus_status.anim.Rebind();
						bcArray[1].minus_status.anim.Play("Stun");
						bcArray[1].minus_status.count = 0;
						}

					//対象が増強化中だったら、半透明にする
					if (bcArray[1].powerUpParams != BattleCard.ContinuousEffectParams.None)
					{
						bcArray[1].minus_status.anim.GetComponent<SpriteRenderer> ().color = new Color(1f,1f,1f, (bcArray[1].powerUpParams == BattleCard.ContinuousEffectParams.None) ? 1f : 0.5f);
					}
					else
						{
						//フォースプッシュのあとのスタンなどの時には透明度を戻す記述が必要
						bcArray[1].minus_status.anim.GetComponent<SpriteRenderer>().color = Color.white;
						}
					Debug.Log("STUN " + bcArray[1].unitID + " " + bcArray[1].name);
					break;

				// A stun without effect can still deal damage.
				case BattleDefine.ACTION_RESULT.RESULT_STUN_NO_EFFECT:
					
					// 効果がなかった場合の処理
					if (v > 0f)
					{
						SetHp (bcArray [1], rhp, v, rstk, result);
					}
					break;
				
				case BattleDefine.ACTION_RESULT.SELF_DESTRUCT:
					PlaySe ();

					if (v > 0f)
					{
						SetHp (bcArray [1], rhp, v, rstk, result);
					}

					break;

				// Self-destruct defeats always explode when no stack remains, without checking the
				// skill list as DeathProc does.
				case BattleDefine.ACTION_RESULT.SELF_DESTRUCT_DEFEAT:
					Debug.Log("RESULT DESTRUCT DEFEAT");

					PlaySe ();

					SetHp (bcArray [1], rhp, v, rstk, result);


					if (rstk == 0)
					{
						bcArray [1].death_flag = true;
						StartCoroutine (this.Death (bcArray [1], "Explosion", BattleDefine.SELF_DESTRUCT_EXPLOSION_SCALE));
					}
					break;

				// The push animation plays only when the target is in row 0 of its side, the [1]
				// entry of GetDeckIndex.
				case BattleDefine.ACTION_RESULT.FORCE_PUSH_DAMAGE:
					if (v > 0f)
					{
						PlaySe ();

						SetHp (bcArray [1], rhp, v, rstk, result);
						if (GetDeckIndex(bcArray[1].unitID)[1] == 0)
						{
							StartCoroutine (beMgr.ForcePush (bcArray[1]));
						}
					}
					break;
				case BattleDefine.ACTION_RESULT.FORCE_PUSH_DEFEAT:
					PlaySe ();


					SetHp (bcArray [1], rhp, v, rstk, result);

					// フォースプッシュ死亡
					Debug.Log ("<color=lime>FORCE PUSH DEATH</color>");
					if (GetDeckIndex(bcArray[1].unitID)[1] == 0)
					{

						StartCoroutine (beMgr.ForcePush (bcArray[1]));
					}

					DeathProc (result, v, rhp, rstk, bcArray);
					break;
				// Unlisted results are logged and handled like damage with a death check when the
				// amount is positive.
				default:
					Debug.Log("MISSING ACTION_RESULT " + result);
					if (v > 0f)
					{
						//　ノーエフェクト
						PlaySe ();
						SetHp (bcArray [1], rhp, v, rstk, result);

						DeathProc (result, v, rhp, rstk, bcArray);
					}
					break;
				}
		}

		/// <summary>
		/// 本物の死亡処理
		/// </summary>
		void DeathProc(BattleDefine.ACTION_RESULT result, float v, int rhp, int rstk, params BattleCard[] bcArray)
		{
			// stk == 0 は最後のスタックだった場合
			if (rstk == 0)
			{
				// A card dies only when rstk is 0; it explodes when the turn's scenario shows it
				// cast a self-destruct skill. Update increments turnCurrent right after Execute,
				// so turnCurrent - 1 is the turn whose results are playing.
				bcArray[1].death_flag = true;

				//自爆スキルを発動していたカードだけ爆発させる
				IDictionary turnInfo = null;
				if (this.scenarioList.Count > (turnCurrent - 1))//シナリオのスキルデータは invokeTurn -1 の位置で読むことにしている
				{
					turnInfo = this.scenarioList[(turnCurrent - 1)] as IDictionary;
				}

				if (turnInfo != null) 
				{
					IList getSkillList = turnInfo["skill"] as IList;
					bool explosion = false;

					//全体のスキルループ
					if (getSkillList != null)
					{
						// explosion ends true only when the loop breaks on a self-destruct skill
						// cast by this card; any later non-matching item resets it to false.
						for (int i = 0; i < getSkillList.Count; i++)
						{
							IDictionary skill = (IDictionary)getSkillList[i];
							string skID = skill["unid"].ToString();

							//対象カードが指定のスキルを発動していたか
							if (skID == bcArray[1].unitID.ToString())
							{
								if (this.skillInfoList != null)
								{
									IDictionary skInfo = (IDictionary)skillInfoList[BattleDefine.ToInt(skill["sklid"])];
									BattleDefine.EFFECT_TYPE etype = (BattleDefine.EFFECT_TYPE)BattleDefine.ToInt(skInfo["skill_effect_type"]);

                                    if (etype == BattleDefine.EFFECT_TYPE.SELF_DESTRUCT)
									{
										explosion = true;

										break;
									}
								}

							}
							else
							{
								explosion = false;
							}
						}
					}
					//自爆をさせるか
					if (explosion == true)
					{
						StartCoroutine(Death(bcArray[1], "Explosion", BattleDefine.SELF_DESTRUCT_EXPLOSION_SCALE));
					}
					else
					{
						StartCoroutine (this.Death (bcArray [1], string.Empty, 0f));
					}
				}
				else
				{
					StartCoroutine (this.Death (bcArray [1], string.Empty, 0f));
				}
			}
		}
                #endregion

                /// <summary>
        /// 衝撃反射の時にのみ用いる
		/// 例外措置:流れとして、反射の前に配置されているダメージをしてしまい、
		/// 死んでしまう場合があるため、この箇所で、処理を終わらせる
        /// </summary>
        /// <param name="resultdic"></param>
        /// <param name="ally"></param>
        /// <param name="enemy"></param>
        public void ReflectBlasterDamage(IDictionary resultdic, BattleCard ally, BattleCard enemy)
        {
            // Applies reflected damage directly to the enemy card and starts its death when no
            // stack remains; SetHp receives no result here, so it is treated as non-recovery
            // damage.
            if (enemy == null) return;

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
        /// 増強解除
        /// </summary>
        /// <param name="bc"></param>
        void PowerUpStatUpdate(BattleCard bc)
        {
            //削除フラグが建っていれば、増強を削除
            if (bc.powerUpParams == BattleCard.ContinuousEffectParams.Delete)
            {
                // Effects live for two CardStateUpdate calls: Invoke becomes Delete on the first
                // call and None on the second, because the Delete check runs before the Invoke
                // check and a card never moves two steps at once.
                bc.powerUpParams = BattleCard.ContinuousEffectParams.None;
                if (bc.powerUpAnim != null)
                {
                    bc.powerUpAnim.Play("Idle");
                    Debug.Log("DELETE POWERUP " + bc.name);
                    bc.powerUpAnim.gameObject.SetActive(false);
                }
                if (bc.minus_status.anim != null)
                {
                    // The stun icon returns to opaque once the power-up ends.
                    bc.minus_status.anim.GetComponent<SpriteRenderer>().color = Color.white;
                }
            }
            //発動中の増強を削除待ちの状況に変更
            if (bc.powerUpParams == BattleCard.ContinuousEffectParams.Invoke)
            {
                bc.powerUpParams = BattleCard.ContinuousEffectParams.Delete;
            }
        }



        /// <summary>
        /// 弱体解除
        /// </summary>
        /// <param name="bc"></param>
        void PowerDownStatUpdate(BattleCard bc)
        {
            // Same two-step lifecycle as the power-up: Delete is cleared before Invoke is turned
            // into Delete.
            if (bc.powerDownParams == BattleCard.ContinuousEffectParams.Delete)
            {
                bc.powerDownParams = BattleCard.ContinuousEffectParams.None;
                if (bc.powerDownAnim != null)
                {
                    bc.powerDownAnim.Play("Idle");
                    Debug.Log("DELETE POWERDOWN " + bc.name);
					bc.powerDownAnim.gameObject.SetActive(false);
                }
            }

            if (bc.powerDownParams == BattleCard.ContinuousEffectParams.Invoke)
            {
                bc.powerDownParams = BattleCard.ContinuousEffectParams.Delete;
            }
        }

        /// <summary>
        /// スタン解除
        /// </summary>
        /// <param name="bc"></param>
        void StunStatUpdate(BattleCard bc)
        {
            // The count starts at 0 when stun is applied and the icon hides when it reaches 2; it
            // keeps counting afterwards, but the icon is already hidden.
            if (bc.minus_status.name == "Stun" && bc.minus_status.count > -1)//負の追加効果があり
            {
                if (++bc.minus_status.count >= 2)
                {
                    bc.minus_status.anim.Rebind();
                    bc.minus_status.anim.Play("Idle");
                    bc.minus_status.anim.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 透明化状態の更新
        /// </summary>
        /// <param name="bc"></param>
        void CloakingStatUpdate(BattleCard bc)
        {
            //シェーダー変更の削除待ちかどうか
            if (bc.shader_changed == BattleCard.ContinuousEffectParams.Delete)
            {
                // When cloaking ends, any running shader coroutine is stopped and a new one is
                // started in reset mode, and the coroutine is stored on the card so a later call
                // can stop it.
                bc.shader_changed = BattleCard.ContinuousEffectParams.None;


                //実行中のシェーダー処理を止める
                if (bc.shaderCoroutine != null)
                {
                    StopCoroutine(bc.shaderCoroutine);
                }

                //Coroutineをまわし、リセットさせる。
                bc.shaderCoroutine = beMgr.CloakingDevicesProgress (bc, true);
				StartCoroutine (bc.shaderCoroutine);

                Debug.Log("<color=lime>RESET SHADER</color>");
            }

            //シェーダー変更状態かどうか
            if (bc.shader_changed == BattleCard.ContinuousEffectParams.Invoke)
            {
                bc.shader_changed = BattleCard.ContinuousEffectParams.Delete;
            }

        }

        #region Each methods
        /// <summary>
        /// デッキ上の全カードの継続効果の状態を更新する
        /// </summary>
        void CardStateUpdate()
        {
            // Ages the continuous effects of every occupied slot on both sides once per turn.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < BattleDefine.DECK_Y; j++)
                {
                    for (int k = 0; k < BattleDefine.DECK_X; k++)
                    {
                        if (deck[i, j, k] != null)
                        {
                            // 増強解除
                            PowerUpStatUpdate(deck[i, j, k]);

                            // 弱体解除
                            PowerDownStatUpdate(deck[i, j, k]);

							// スタン解除
							StunStatUpdate(deck[i, j, k]);

							//透明化状態の判定
							CloakingStatUpdate(deck[i, j, k]);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// 死亡演出を呼びだす
		/// </summary>
		/// <param name="bc"></param>
		/// <param name="deathEffect"></param>
		/// <param name="deathEffectScale"></param>
		/// <returns></returns>
		IEnumerator Death(BattleCard bc, string deathEffect = "", float deathEffectScale = 0f)
		{
			// Shows the HP bar at zero width and hands the death animation to the card action
			// helper with the leader id of the card's side; the loop body runs once.
			if (bc == null)
			{
				yield break;
			}

			Transform tr = bc.hp_bar;
			tr.parent.gameObject.SetActive(true);
			Vector3 tempScale = tr.localScale;
			tr.localScale = new Vector3(0f, tempScale.y, tempScale.z);

			while (true)
			{
				tempScale = tr.localScale;
				tr.localScale = new Vector3(0f, tempScale.y, tempScale.z);
			
				int index = (bc.ally_enemy_flag == true) ? 0 : 1;
				
				StartCoroutine(bCardAction.Death(bc, leaderID[index], deck, deathEffect, deathEffectScale));
				yield break;
			}
		}

		/// <summary>
		/// stackNum is set to the target at once so later SetHp calls count from it, and the text
		/// counts one step per interval: 5 to 3 shows 5, waits, 4, waits, 3.
		/// </summary>
		IEnumerator StackNumCalc(BattleCard bc, int num1, int num2, float time)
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
				else if (flag == 1)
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
        /// 味方、敵内で誰かを攻撃する
        /// </summary>
        /// <param name="bc"></param>
        /// <param name="rhp">攻撃した後の対象のHP</param>
        /// <param name="v">効果量</param>
        /// <param name="rstk">攻撃した後の対象のスタック</param>
		public void SetHp(BattleCard bc, int rhp, float v, int rstk, BattleDefine.ACTION_RESULT result = BattleDefine.ACTION_RESULT.NONE)
        {
            // ratio is remaining HP over max HP, so rhp 50 of 200 gives 0.25; for results other
            // than recovery, a non-stack card whose bar would grow keeps its bar and gets no
            // animation.
            if (bc == null)
            {
                return;
            }


			float ratio = (float)rhp / (float)bc.maxHp;

			Transform tr = bc.hp_bar;

			int restStack = 0;
			if (result != BattleDefine.ACTION_RESULT.RECOVER)
			{
				//回復以外でHPが増える場合は反映しない
				if (ratio > tr.localScale.x && bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_STACK)
				{
					return;
				}
			}

			if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_STACK)
			{
				tr.localScale = new Vector3(ratio, tr.localScale.y, tr.localScale.z);
			}

			// For stackable cards, restStack is how many stacks were lost: stackNum 3 with rstk 1
			// gives 2, which stops any running count and starts a new one.
			if (bc.stackable == true)
			{
				restStack = bc.stackNum - rstk;

				if (restStack > 0)
				{
					if (bc.stackCoroutine != null)
					{
						StopCoroutine(bc.stackCoroutine);
					}

					tr.localScale = new Vector3(ratio, tr.localScale.y, tr.localScale.z);
					bc.stackCoroutine = StackNumCalc(bc, bc.stackNum, rstk, BattleDefine.ICON_STACK_NUM_SPEED);
					StartCoroutine(bc.stackCoroutine);
				}
				//つんのめりを防止する
				else if (ratio < tr.localScale.x || (result == BattleDefine.ACTION_RESULT.RECOVER))
				{
					tr.localScale = new Vector3(ratio, tr.localScale.y, tr.localScale.z);
				}
			}

			// A zero amount leaves the HP bar hidden.
			if (v != 0f)
			{
				tr.parent.gameObject.SetActive(true);
			}

            if (result != BattleDefine.ACTION_RESULT.RECOVER)
			{
				StartCoroutine (bCardAction.Damage (bc, rstk));
			}



			// The red bar follows the green one, and restStack tells it whether to refill first.
			StartCoroutine(hpControl(bc, restStack));
		}

		/// <summary>
		/// 減少する赤いHPバーと次のセットを作る
		/// </summary>
		/// <param name="bc"></param>
		/// <param name="stackNum">減ったスタック数</param>
		public IEnumerator hpControl (BattleCard bc, int stackNum)
		{
			//スタックが減った場合は赤いバーを満タンから減らす
			if (stackNum > 0)
			{
				// When a stack was lost the red bar refills before shrinking, showing the new
				// stack's bar; it then waits HP_BAR_WAIT_TIME and shrinks by HP_BAR_DECREASE_SPEED
				// per frame until it reaches the green bar, snapping to it, and a green bar
				// already wider snaps on the first step.
				bc.hp_bar_red.localScale = new Vector3(1f, 1f, 1f);
			}

			//HPの描絵
			yield return new WaitForSeconds(BattleDefine.HP_BAR_WAIT_TIME);
			Vector3 temp = new Vector3 (BattleDefine.HP_BAR_DECREASE_SPEED, 0f, 0f);
			while(true) 
			{
				bc.hp_bar_red.localScale -= temp;

				if (bc.hp_bar_red.localScale.x  <= bc.hp_bar.localScale.x ) 
				{
					bc.hp_bar_red.localScale = bc.hp_bar.localScale;
					break;
				}
				yield return 0;
			}

		}

        /// <summary>
        /// 再生に一度だけ使用する条件のスキル
        /// </summary>
        public void ResetTurnSkill()
        {
            //再生配列ループ
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < BattleDefine.DECK_Y; j++)
                {
                    for (int k = 0; k < BattleDefine.DECK_X; k++)
                    {
                        if (deck[i, j, k] != null && deck[i, j, k].obj_card.activeInHierarchy)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deck上のCARDを可能な限り返すメソッド
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public BattleCard GetCard(int unitId)
        {
            // Scans side 0 before side 1, row by row, and returns the first card with the id, or
            // null with a log when none is on the deck.
            BattleCard card = null;              
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < BattleDefine.DECK_Y; j++)
				{
					for (int k = 0; k < BattleDefine.DECK_X; k++)
					{
						if (deck[i, j, k] != null && unitId == deck[i, j, k].unitID)
						{
							card = deck[i, j, k];
							return card;
						}
					}
				}
			}


            Debug.Log("Can't Get Card!!!!! id " + unitId);
            return card;
        }

		/// <summary>
		/// The Dictionary indexer throws KeyNotFoundException for an id that is not an entry card.
		/// </summary>
		public BattleCard GetEntryCard(int unitId)
		{
			return entryCard[unitId];
		}

		/// <summary>
		/// Deck上のCARD.unitIDに同じIDがないかを調べ、位置を返す
		/// </summary>
		/// <param name="unitId"></param>
		/// <returns></returns>
		public int[] GetDeckIndex(int unitId)
		{
			// Returns {side, row, column} of the first match in the same scan order as GetCard, or
			// {-1, -1, -1} when the unit is not on the deck.
			int[] index = new int[3] {-1, -1, -1};

			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < BattleDefine.DECK_Y; j++)
				{
					for (int k = 0; k < BattleDefine.DECK_X; k++)
					{
						if (deck[i, j, k] != null && unitId == deck[i, j, k].unitID)
						{
							index[0] = i;
							index[1] = j;
							index[2] = k;
							return index;
						}
					}
				}
			}

			return index;
		}

		/// <summary>
        /// 展開中に出現する黒い字
        /// 取得し得る情報は現在のスキル情報、戦闘力、効果
        /// </summary>
        IEnumerator ExecuteCoroutine()
		{
			// Shows queued panels one at a time: while the queue is not empty it starts the head
			// panel when coroutineFlag is true, then waits until UpdatePanelCoroutineList removes
			// that head and sets the flag again.
			int count = 0;
			coroutineFlag = true;

			//現在表示させる戦闘力のリスト
			IDictionary bsDic = this.GetDic (baseDic, new string[]{"battle_strength","owner"});

			while (coroutineList.Count > 0)
			{
				if (coroutineFlag == true)
				{
					BattleManager.PanelValue pv = this.coroutineList[0].pValue;
					StartCoroutine(this.coroutineList[0].pCoroutine(
							pv.title,
							pv.text,
							pv.kind,
							pv.unitList,
							pv.bsElementDic,
							pv.scenarioDic,
							pv.skillInfoDic,
							pv.buffType));
					
					coroutineFlag = false;
					count++;
				}

				yield return 0;
			}
		}

		private enum Player
		{
			Atk = 1,
			Deffence = 0,
		}

		/// <summary>
		/// Tells the panel coroutine what kind of panel it shows; the code here passes None for
		/// strength bonuses, Support for abilities, Scene for support cards and Skill for skills.
		/// </summary>
		public enum BuffType
		{
			None,
			Side,
			Leader,
			Skill,
			Support,
			Scene,
		}

		/// <summary>
		/// Matches the signatures of the UI effect methods queued as panels, so each queued element
		/// can be started with its stored values.
		/// </summary>
		private delegate IEnumerator PanelCoroutine(string title, string text, string[] kind, IList unitList, IDictionary bsElementDic, IDictionary scenarioDic, IDictionary skillInfoDic, BuffType buffType);

		/// <summary>
		/// Stored by value in coroutineList, so its values must be filled before it is added.
		/// </summary>
		private struct PanelElement
		{
			public PanelCoroutine pCoroutine;
			public PanelValue pValue;
		}

		private struct PanelValue
		{
            public string title;
            public string text;
            public string[] kind;
            public IList unitList;
			public IDictionary bsElementDic;
			public IDictionary scenarioDic;
			public IDictionary skillInfoDic;
			public BuffType buffType;
		}
		#endregion

        /// <summary>
        /// Expected after each panel finishes; it releases ExecuteCoroutine for the next panel, and
        /// RemoveAt(0) throws ArgumentOutOfRangeException on an empty list.
        /// </summary>
        public void UpdatePanelCoroutineList()
		{
			coroutineFlag = true;
 			this.coroutineList.RemoveAt(0);
		}

        #region Se

        /// <summary>
        /// seNum is incremented before the check, so with a limit of 4 only the first three hits of
        /// a turn play the delayed shock sound.
        /// </summary>
        void PlaySe()
        {
            seNum++;
            if (seNum < seLimitNum)
            {
                StartCoroutine(BattleUtil.CallMethodAsync(new BattleDefine.BattleMethod(() => {
                    
                    BattleUtil.PlaySound("se_battle_boss_dengeki", BattleUtil.SOUND_TYPE.OTHER, false);
                })
                    , BattleDefine.EFFECT_RANDOMIZE_TIME, true));
            }
        }
        #endregion

        /// <summary>
        /// ディクショナリーが無い場合をNullで返す処理
        /// </summary>
        /// <param name="startIdictionary"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public IDictionary GetDic(IDictionary startIdictionary, params string[] args)
		{
            // Walks the keys in order and returns the final dictionary, or null when the start or
            // any step is not of the same runtime type as baseDic: GetDic(baseDic,
            // "battle_strength", "owner") returns baseDic["battle_strength"]["owner"].
            Type baseType = baseDic.GetType();
			IDictionary resultDictionary = null;

			Type idictionaryType = startIdictionary.GetType();
			if (idictionaryType == baseType)
			{
				resultDictionary = startIdictionary;
			}
			else
			{
				return null;
			}
			
			for (int i = 0; i < args.Length; i++)
			{
				if (resultDictionary[args[i]].GetType() == baseType)
				{
					resultDictionary = (IDictionary)resultDictionary[args[i]];
				}
				else
				{
					return null;
				}
			}
			
			return resultDictionary;
		}

		/// <summary>
		/// デッキの戦闘カード内容をDebug表示させる
		/// </summary>
		/// <param name="id"></param>
		void DeckLog(int id)
		{
			// Logs every slot of one side as [row, column] with the unit id, or -1 for an empty
			// slot.
			for (int i = 0; i < BattleDefine.DECK_Y; i++)
			{
				for (int j = 0; j < BattleDefine.DECK_X; j++)
				{
					if (deck[id, i, j] != null)
					{
						Debug.Log("[" + i + ", " + j + "] " + deck[id, i, j].unitID);
					}
					else
					{
						Debug.Log("[" + i + ", " + j + "] " + -1);
					}
				}
			}
		}
        #region BattleSpeed
        /// <summary>
        /// スライダー変更時に実行する
        /// </summary>
        public void SpeedControl()
        {
            // Maps the slider to playback speed: negative values keep interval 0 and set timeScale
            // to |value| + 0.5, so -2 gives 2.5; 0, 1 and 2 wait 0, 30 and 60 frames at normal
            // time, and 3 pauses with interval 9999.
            interval = (int)speedSlider.value;
            pauseFlag = false;
            SystemData.SetBattleSpeed((int)speedSlider.value);

            if (speedSlider.value < 0)
            {//三倍速以上の低フレーム化時
                interval = 0;
                battleSpeed = Mathf.Abs((int)speedSlider.value);
                Debug.Log("timescale " + speedSlider.value + 0.5f);
                Time.timeScale = (Mathf.Abs(speedSlider.value) + 0.5f);
            }
            else
            {//縦軸演出変化
                Time.timeScale = 1f;
                battleSpeed = 0;
                switch((int)speedSlider.value){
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
					pauseFlag = true;
					break;
                }
            }
        }
        #endregion
    }

}
