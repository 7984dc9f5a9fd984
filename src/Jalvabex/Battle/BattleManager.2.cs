/*
 * Plays back a battle whose outcome is already in the scene's JSON parameters. Start reads those
 * parameters, loads the extra weapon and skill tables, sets up the helper components and waits for
 * the deck to be built, then sets isAvailable so Update can run. Update is a state machine polled
 * every frame over turnCurrent: negative values step through the preparation phases (fade, cut-in,
 * start banner, strength and skill panels, or a punishment or trap sequence), and values from 0
 * upward play one scenario entry per turn through Execute's Move, Entry, Action and Skill steps,
 * then show the result. Each step waits until the helper coroutine counts and the queued panel
 * list are empty and intervalCount has passed the interval set by the speed slider. Damage
 * callbacks (ReceiveDamage, SetHp, DeathProc) update HP bars, stack counts and the shared deck
 * array, while Skip and Replay stop all helper coroutines to leave or restart.
 */
using UnityEngine;
using JALVABEX.AssetBundle;
using JALVABEX.Core;
using JALVABEX.Singleton;
using JALVABEX.App;

using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace JALVABEX.Battle
{
	/// <summary>
	/// バトル管理クラス
	/// </summary>
	public class BattleManager : MonoBehaviour
	{
		/// <summary>
		/// These values are stored in turnCurrent as ints. Negative ones are the preparation phases
		/// handled in Update's else branch, and 0 upward are battle turns. Prepare_Start jumps to
		/// Punishment, Trap or Prepare_Strength depending on reason, and the other phases move on
		/// with turnCurrent++, e.g. Prepare (-4) to Prepare_Cutin (-3). Replay() sets Replay, and
		/// Update turns it back into Prepare once loading is done.
		/// </summary>
		private enum BattleState
		{
			Punishment = -10,
			Punishment_Wait = -9,
			Trap = -8,
			Trap_Wait = -7,
			Replay = -5,
			Prepare = -4,
			Prepare_Cutin = -3,
			Prepare_Start = -2,
			Prepare_Strength = -1,
			Start = 0,
			Fighting = 1,
			End = 2,
		};

		/// <summary>
		/// Arguments for one queued panel coroutine. SetPanelValue fills it, and ExecuteCoroutine
		/// passes its fields to the PanelCoroutine in this same order.
		/// </summary>
		struct PanelValue
		{
			public string title;
			public string text;
			public string[] kind;
			public IList unitList;
			public IDictionary bsElementDic;
			public IDictionary scenarioDic;
			public IDictionary skillInfoDic;
		};

		/// <summary>
		/// Signature shared by bUiEffect.RisePanel and bUiEffect.SupportAbilityProc, so both kinds
		/// of panel can wait in coroutineList.
		/// </summary>
		private delegate IEnumerator PanelCoroutine(string title, string text, string[] kind, IList unitList, IDictionary bsElementDic, IDictionary scenarioDic, IDictionary skillInfoDic);

		struct PanelElement
		{
			public PanelCoroutine pCoroutine;
			public PanelValue pValue;
		};
		
		/// <summary>
		/// Event panel texts read from text_event_1 onward. BattleStrengthProc uses the first two
		/// entries as title and text of the max_attack panel.
		/// </summary>
		string[] textEvent;

		[Header("UI")]
		public UnityEngine.UI.Button skipButton;
		public UnityEngine.UI.Slider speedSlider;
		UnityEngine.UI.Text skipText;
		public GameObject battleStartObj;
		public GameObject youWinObj;
		public GameObject youLoseObj;
		public GameObject newRecordObj;
		public GameObject drawObj;
		public GameObject timesUpObj;
		public GameObject resultPageObj;
		public TextAsset bindText;

		BattleCamera bCamera;
		BattleCardGenerator bcGen;
		BattleCardControl bcControl;
		BattleUIEffect bUiEffect;
		BattleCardAction bCardAction;
		BattleWeaponEffectManager bceMgr;
		BattleEffectManager beMgr;
		Dictionary<int, BattleCard> entryCard;

		/// <summary>
		/// Index 0 holds the owner's user id and index 1 the enemy's. Start compares view_user_id
		/// against index 1 to decide changeView.
		/// </summary>
		long[] userID;
		/// <summary>
		/// Holds either a BattleState value (negative) or a turn index. Update advances it, and
		/// DeathProc reads turnCurrent - 1 to find the scenario entry that was just executed.
		/// </summary>
		int turnCurrent;
		/// <summary>
		/// Number of grid rows between the two sides, clamped to 0 in Start. MoveFront is started
		/// on turns below this value, and Punishment_Trap moves the lines gridIntervalNum - 1
		/// times.
		/// </summary>
		int gridIntervalNum;
		/// <summary>
		/// turnLimit scales the time bar. turnBattleEnd is the last turn that has a scenario, and
		/// turn turnBattleEnd + 1 shows the result.
		/// </summary>
		int turnLimit;
		int turnBattleEnd;
		/// <summary>
		/// interval is the number of frames Update waits between steps and is set by SpeedControl.
		/// intervalCount counts those frames and is reset after each step; Replay sets it negative
		/// to add a delay.
		/// </summary>
		int interval;
		int intervalCount;
		BattleDefine.REASON reason;

		/// <summary>
		/// Default panel texts. Start replaces a pair when the matching text_* keys are present in
		/// the scene parameters.
		/// </summary>
		string attributeBonusTitle     = "フォーナス！";
		string attributeBonusText      = "自分と同じフォースに属する全ユニットのATKとDEFにボーナス！";
		string leaderBonusTitle        = "リーダーカードボーナス！";
		string leaderBonusText         = "リーダーカードの存在で全ユニットの士気がアップ！ATKとDEFにボーナス！";
		string punishWinText           = "対戦相手に\nペナルティ発生！";
		string punishLoseText          = "弱い相手を狙ったので\nペナルティ発生！";
		string trapWinText             = "設計図はシールドによって守られた！";
		string trapLoseText            = "相手のシールドが発動！\nバトルに負けてしまった。";

		/// <summary>
		/// timeFillMax keeps the time bar's starting width so Update can shrink the bar in
		/// proportion to the turn. It stays -1 until Start reads it.
		/// </summary>
		UnityEngine.UI.Image timeBarAlert = null;
		RectTransform timeBarTransform = null;
		float timeFillMax = -1;

		/// <summary>
		/// Selects the JSON layout read in Start (battle_battle/variable versus variable/data). In
		/// Skip it also selects showing the result page from bindText instead of leaving the scene.
		/// </summary>
		public bool bindFlag = true;
		IDictionary variableDic;
		IDictionary dataDic;
		IList addWeaponList;
		IDictionary allDic;
		IList cardList;
		IList unitList;
		IList deckList;
		IList scenarioList;
		IDictionary baseDic;
		IList addSkillList;
		/// <summary>
		/// Grid of cards indexed [side, row, column], with side 0 for ally and 1 for enemy; null is
		/// an empty cell. Move, Entry, RefreshCard and ReplaySetting write it, and GetCard and
		/// GetDeckIndex scan it.
		/// </summary>
		BattleCard[,,] deck;
		IList skillInfoList;
		/// <summary>
		/// Leader unit ids per side, passed to bCardAction.Death for the dying card's side.
		/// </summary>
		int[] leaderID = new int[2];
		/// <summary>
		/// SpeedControl sets pauseFlag at slider value 3, and it stops Update from advancing.
		/// cutinEndFlag and battleStartEndFlag are handshakes from coroutines that release the
		/// Prepare_Start and Prepare_Strength phases.
		/// </summary>
		bool pauseFlag;
		bool progressFlag;
		bool cutinEndFlag;
		bool battleStartEndFlag;
		private bool changeView;

		public float time = 3f;
		int battleSpeed;

		/// <summary>
		/// Allows ExecuteCoroutine to start the next queued panel. UpdatePanelCoroutineList sets it
		/// again.
		/// </summary>
		bool coroutineFlag;
		/// <summary>
		/// Counter handed out by GetBulletID, which returns the current value and then increments
		/// it, so the first id issued is 0.
		/// </summary>
		int bulletID;
		/// <summary>
		/// isAvailable keeps Update idle until Start finishes. isAlreadyPaused records that the
		/// battle logs were already removed. isSkipPushed lets Skip run once. isEndBgLoad holds
		/// Update until the background texture is set. isEndWaitFlag allows the final tap after
		/// END_WAIT_TIME.
		/// </summary>
		bool isAvailable;
		bool isAlreadyPaused;
		bool isSkipPushed;
		bool isEndBgLoad;
		bool isEndWaitFlag;
		/// <summary>
		/// deathCardList holds the cards waiting to be removed from deck. RefreshCard empties their
		/// cells and clears the list at the start of the next Execute.
		/// </summary>
		[Header("Other")]
		public List<BattleCard> deathCardList = new List<BattleCard>();
		
		/// <summary>
		/// PlaySe counts effect sounds per turn in seNum, which Execute resets, and plays a sound
		/// only while the count stays below seLimitNum.
		/// </summary>
		int seNum, seLimitNum = 4;
		public bool isAlly = true;

		GameObject touchBlockObj;
		/// <summary>
		/// Where Skip goes: the "Tutorial" scene name for tutorials, otherwise the callback URL
		/// from the parameters.
		/// </summary>
		string skipUrl = string.Empty;
		/// <summary>
		/// Maps banner names to scene objects so that Update, TimeLimit and Start can show a banner
		/// by key.
		/// </summary>
		Dictionary<string, GameObject> directionDic = new Dictionary<string, GameObject>();

		/// <summary>
		/// Start clears this for punishment and trap battles, or when view_battle_strength is 0,
		/// which hides the strength panel.
		/// </summary>
		bool isViewBattleStrengthPanel = true;
		public float trailRatio = 1.5f;

		/// <summary>
		/// 特殊効果コア
		/// </summary>
		long eventSpecialEffect = 0;

		[Header("Test")]
		public GameObject trail;
		public GameObject trailStart, trailEnd;
		public BattleCard bcc;

		public iTween.EaseType easeType;
		public float[] height;
		public float[] depth;

		/// <summary>
		/// -10 marks that Punishment_Trap has not saved the slider value. Skip restores the saved
		/// battle speed only when the value differs from -10.
		/// </summary>
		int lastSliderValue = -10;
		string paramsJson = string.Empty;

		/// <summary>
		/// Scenario entry of the turn last run by Execute, read by isInvokeSkill.
		/// </summary>
		IDictionary currentTurnScenarioDic;

		public IDictionary BaseDic { get { return baseDic; } }
		public IList AddWeaponList { get { return addWeaponList; } }
		public IList AddSkillList { get { return addSkillList; } }
		public BattleCard[,,] Deck { get { return deck; } }
		public IList SkillInfoList { get { return skillInfoList; } }
		public bool PauseFlag { get { return pauseFlag; } }
		public bool ProgressFlag { set { this.progressFlag = value; } }
		public bool CutinEndFlag { get { return cutinEndFlag; } set { cutinEndFlag = value; } }
		public bool BattleStartEndFlag { set { this.battleStartEndFlag = value; } }
		public bool ChangeView { get { return changeView; } }
		public int BattleSpeed { get { return battleSpeed; } }
		public bool CoroutineFlag { set { coroutineFlag = value; } }
		/// <summary>
		/// カードのID発行
		/// </summary>
		/// <returns>ID</returns>
		public int GetBulletID() { return bulletID++; }

		void Awake()
		{
			// Unity の ProjectSetting からは andoird のみ設定可能になったのでここで設定（codes からで OK だが configure file 群が複雑になったため）。
			Application.targetFrameRate = 30;
		}

		/// <summary>
		/// The battle logs are removed only on the first pause. isAlreadyPaused then stops Skip
		/// from removing BattleStart a second time.
		/// </summary>
		public void OnApplicationPause(bool pauseStatus)
		{
			if(pauseStatus && (isAlreadyPaused == false))
			{
				isAlreadyPaused = true;
				LogManager.RemoveLog(LogManager.LogType.BATTLE, "BattleStart");
				LogManager.RemoveLog(LogManager.LogType.BATTLE, "BattleStanby");
				Debug.Log("Remove BattleLog");
			}
		}

		void OnDestroy()
		{
			// A stored speed of 3 means paused, and Start copies the stored speed back onto the
			// slider. Resetting it to 0 keeps the next battle from starting paused.
			if (speedSlider != null && speedSlider.value == 3)
			{
				SystemData.SetBattleSpeed(0);
			}
		}

		/// <summary>
		/// バトルスキップ
		/// </summary>
		/// <param name="sceneFlag">シーン遷移フラグ</param>
		void Skip(bool sceneFlag = false, Dictionary<string, object> dictionary = null)
		{
			// Skip can be reached from more than one button listener and from taps, but only the
			// first call does anything.
			if (isSkipPushed) { return; }
			isSkipPushed = true;

			Debug.Log("skip!!!!");
			// SpeedControl may have raised Time.timeScale for negative slider values, so it is put
			// back to 1 before leaving.
			Time.timeScale = 1.0f;

			BattleUtil.PlaySound("se_sys_menu_entr", BattleUtil.SOUND_TYPE.OTHER, false);

			if (speedSlider.value == 3) {SystemData.SetBattleSpeed(0);}
			// Stops coroutines on this component and on each helper, so no effect keeps touching
			// objects that BattleUtil.Destroy and the pool clear below.
			bceMgr.StopAllCoroutines();
			bcControl.StopAllCoroutines();
			bCardAction.StopAllCoroutines();
			StopAllCoroutines();
			bCamera.StopAllCoroutines();
			bUiEffect.StopAllCoroutines();
			bcGen.StopAllCoroutines();

			// Only punishment and trap battles set up BattleScaleform. For them the display is
			// cleared, and the speed that Punishment_Trap saved in lastSliderValue is stored
			// instead of the 0 it forced onto the slider.
			if (isScaleformNeedInitialized())
			{
				BattleScaleform.Clear ();
				Controller.SwfCamera.ClearSwf ();

				if(lastSliderValue != -10)
				{
					SystemData.SetBattleSpeed(lastSliderValue);
				}
				else
				{
					SystemData.SetBattleSpeed((int)speedSlider.value);
				}
			}

			BattleScaleform.IsInitialized = false;

			if(isAlreadyPaused == false)
			{
				LogManager.RemoveLog(LogManager.LogType.BATTLE, "BattleStart");
			}

			BattleUtil.Destroy ();
			BattleObjectPool.GetInstance.Clear ();
			StartCoroutine (bUiEffect.Fade (bUiEffect.Black, true, BattleDefine.FADE_FRAME_NUM, true, 0.0f));

			// With bindFlag the result page is built from bindText and no scene change happens.
			if (bindFlag)
			{
				Debug.Log ("bind skip");
				resultPageObj.SetActive (true);
				resultPageObj.GetComponent<BattleResult> ().Initialize (bindText.text);
				return;
			}

			// Tutorial skips pass the tutorial_count string to the next scene as its json
			// parameter.
			if (sceneFlag)
			{
				Debug.Log("SKIP LOAD SCENE " + skipUrl);
				Controller.LoadScene (skipUrl, dictionary);
				return;
			}

			Debug.Log("SKIP LOAD URL " + skipUrl);
			Controller.LoadUrl (skipUrl);
		}

		/// <summary>
		/// True for the two punishment reasons and for TRAP. These are the battles that run
		/// Punishment_Trap instead of turns.
		/// </summary>
		bool isScaleformNeedInitialized()
		{
			if (reason == BattleDefine.REASON.PUNISH_LV ||
				reason == BattleDefine.REASON.PUNISH_STICK ||
				reason == BattleDefine.REASON.TRAP)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Polls each frame until the controller is unavailable or its content loading state is
		/// Available or Running, then runs the setup once and breaks. The order matters: the weapon
		/// and skill tables are fetched before bcGen.Initialize receives addWeaponList, and the
		/// helpers are initialized before the deck is built. isAvailable is set last so that Update
		/// stays idle until then.
		/// </summary>
		IEnumerator Start()
		{
			Controller.KeepLoadingScene();
			LogManager.AddLog(LogManager.LogType.BATTLE, "BattleStanby");

			while (true)
			{
				if (!Controller.IsAvailable || (Controller.IsAvailable && (Controller.ContentLoadingState == Controller.ContentLoadingStateType.Available || Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running)))
				{
					bCamera = GameObject.Find("Main Camera").GetComponent<BattleCamera>();
					bCamera.CanControl = false;
					BattleUtil.Initialize();

					paramsJson						= (string)Controller.SceneParams["json"];
					Debug.Log("params " + paramsJson);

					// There are two parameter layouts. With bindFlag the data sits under
					// battle_battle/variable, otherwise under variable/data; in both cases allDic
					// and baseDic then point into the same battle data.
					if (bindFlag)
					{
						IDictionary paramsDic = (IDictionary)Json.Deserialize(paramsJson);
						variableDic                     = paramsDic["battle_battle"] as IDictionary;
						dataDic                         = variableDic["variable"] as IDictionary;
						allDic                          = dataDic;
						baseDic                         = (IDictionary)allDic["base"];
					}
					else
					{
						IDictionary paramsDic = (IDictionary)Json.Deserialize(paramsJson);
						variableDic                     = (IDictionary)paramsDic["variable"];
						dataDic                         = (IDictionary)variableDic["data"];
						allDic                          = dataDic;
						baseDic                         = (IDictionary)allDic["base"];
					}

					// scenarioList is indexed by turn: Execute reads scenarioList[turn], and
					// SkillProc reads entry 0 for the skill panels shown before the battle.
					cardList                        = (IList)allDic["card"];
					unitList                        = (IList)allDic["unit"];
					deckList                        = (IList)allDic["deck"];
					scenarioList                    = (IList)allDic["scenario"];
					skillInfoList                   = (IList)baseDic["skill_info"];

					// Dictionary.Add throws on a duplicate key, so this setup can only run once
					// per component.
					directionDic.Add("BattleStart", battleStartObj);
					directionDic.Add("YouWin", youWinObj);
					directionDic.Add("YouLose", youLoseObj);
					directionDic.Add("Draw", drawObj);
					directionDic.Add("NewRecord", newRecordObj);
					directionDic.Add("TimesUp", timesUpObj);

					// The request enumerator is stepped by hand with one frame yielded per step,
					// and then the loop waits while the access mode is Access. If the fetch does
					// not finish, addWeaponList stays null and only a warning is logged.
					string additionalWeaponJson = AssetBundleManager.GetFilenameByPath("Json/Battle/AdditionalWeapon.json");
					string additionalWeaponJsonUrl = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(additionalWeaponJson);
					IEnumerator additionalWeaponReq = AssetBundleManager.Request(additionalWeaponJsonUrl, 300, 0, string.Empty);

					while (additionalWeaponReq.MoveNext()) { yield return null; }

					while (AssetBundleManager.CheckWwwAccessMode(additionalWeaponJsonUrl) == AssetBundleConst.Status.Access) { yield return null; }

					if (AssetBundleManager.CheckWwwAccessMode(additionalWeaponJsonUrl) == AssetBundleConst.Status.Finished)
					{
						UnityEngine.AssetBundle ab      = AssetBundleManager.GetAssetBundle(additionalWeaponJsonUrl);
						TextAsset additionalWeaponText  = ab.mainAsset as TextAsset;
						string add_weapon               = additionalWeaponText.text;

						Debug.Log("<color=lime>add_weapon </color>" + add_weapon);

						IDictionary add_weapon_all      = (IDictionary)Json.Deserialize(add_weapon);
						addWeaponList                   = (IList)add_weapon_all["additional_weapon"];				
					}
					else
					{
						Debug.LogWarning("Failed to get AdditionalWeapon. mode:" + AssetBundleManager.CheckWwwAccessMode(additionalWeaponJsonUrl));
					}

					// ResetRequest runs on both outcomes, which clears the request state for this
					// URL.
					AssetBundleManager.ResetRequest(additionalWeaponJsonUrl);

					#region AdditionalSkill
					// Same request, wait and parse sequence as the weapon table, this time filling
					// addSkillList.
					string additionalSkillJson = AssetBundleManager.GetFilenameByPath("Json/Battle/AdditionalSkill.json");
					string additionalSkillJsonUrl = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(additionalSkillJson);
					IEnumerator additionalSkillReq = AssetBundleManager.Request(additionalSkillJsonUrl, 300, 0, string.Empty);

					while (additionalSkillReq.MoveNext()) { yield return null; }

					while (AssetBundleManager.CheckWwwAccessMode(additionalSkillJsonUrl) == AssetBundleConst.Status.Access) { yield return null; }

					if (AssetBundleManager.CheckWwwAccessMode (additionalSkillJsonUrl) == AssetBundleConst.Status.Finished)
					{
						UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle(additionalSkillJsonUrl);
						TextAsset additionalSkillText = ab.mainAsset as TextAsset;
						string add_skill = additionalSkillText.text;

						Debug.Log("add_skill " + add_skill);

						IDictionary add_skill_all = (IDictionary)Json.Deserialize(add_skill);
						addSkillList = (IList)add_skill_all["additional_skill"];
					}
					else
					{
						Debug.LogWarning("Failed to get AdditionalSkill. mode:" + AssetBundleManager.CheckWwwAccessMode(additionalSkillJsonUrl));
					}

					AssetBundleManager.ResetRequest(additionalSkillJsonUrl);
					#endregion

					// The fill's starting width is stored in timeFillMax before any turn shrinks
					// it. The alert overlay and the touch blocker start hidden.
					timeBarTransform                = GameObject.Find("Time_Limit/Fill").GetComponent<RectTransform>();
					timeBarAlert                    = GameObject.Find("Time_Limit/FillAlert").GetComponent<UnityEngine.UI.Image>();
					timeBarAlert.gameObject.SetActive (false);
					timeFillMax                     = timeBarTransform.sizeDelta.x;
					touchBlockObj                   = GameObject.Find("Collision/Block");
					touchBlockObj.SetActive(false);

					// bcGen must already be on the GameObject, while the other helpers are added
					// here. Skip and Replay later stop coroutines on each of them.
					bcGen                           = gameObject.GetComponent<BattleCardGenerator>();
					bcControl                       = gameObject.AddComponent<BattleCardControl>();
					bUiEffect                       = gameObject.AddComponent<BattleUIEffect>();
					bCardAction                     = gameObject.AddComponent<BattleCardAction>();
					bceMgr                          = gameObject.AddComponent<BattleWeaponEffectManager>();
					beMgr                           = gameObject.AddComponent<BattleEffectManager>();
					gameObject.AddComponent<BattleObjectPool>();

					// Label on the skip button. Update changes it to "Next" once all turns have
					// played.
					skipText                        = skipButton.transform.parent.FindChild("Frame/Fill/Label").GetComponent<UnityEngine.UI.Text>();

					// Tutorial battles replace any existing listeners with a scene load to
					// "Tutorial". Other battles add listeners that leave through the callback URL,
					// and Skip's own guard turns the second call into a no-op.
					if (variableDic != null && variableDic.Contains("tutorial"))
					{
						skipUrl                                     = "Tutorial";
						Dictionary<string, object> dic_temp         = new Dictionary<string, object>();
						dic_temp.Add ("json", (string)variableDic["tutorial_count"]);

						skipButton.onClick.RemoveAllListeners();
						skipButton.onClick.AddListener (()=> { Debug.Log("Tutorial SKIP Assign"); Skip (true, dic_temp); });
					}
					else
					{
						skipButton.onClick.AddListener (()=> { Skip (); });
						skipUrl                                     = (string)variableDic["callback"];
						skipButton.onClick.AddListener(() => { Debug.Log ("NOT Tutorial SKIP Assign");   Skip (false); });
					}

					if (variableDic.Contains ("text_force_1"))
					{
						// Replace turns the literal backslash-n sequence from the JSON into a
						// space, so each text shows on one line.
						attributeBonusTitle				= variableDic["text_force_1"].ToString().Replace("\\n", " ");
						attributeBonusText				= variableDic["text_force_2"].ToString().Replace("\\n", " ");
					}

					if (variableDic.Contains ("text_leader_1"))
					{
						leaderBonusTitle				= variableDic["text_leader_1"].ToString().Replace("\\n", " ");
						leaderBonusText					= variableDic["text_leader_2"].ToString().Replace("\\n", " ");
					}

					if (variableDic.Contains ("text_god_win"))
					{
						punishWinText					= variableDic["text_god_win"].ToString().Replace("\\n", " ");
						punishLoseText					= variableDic["text_god_lose"].ToString().Replace("\\n", " ");
					}

					if (variableDic.Contains ("text_trap_win"))
					{
						trapWinText						= variableDic["text_trap_win"].ToString().Replace("\\n", " ");
						trapLoseText					= variableDic["text_trap_lose"].ToString().Replace("\\n", " ");
					}

					// textEvent is filled from index 0 with text_event_1, text_event_2 and so on,
					// stopping at the first key that is missing.
					textEvent             = new string[ 10 ];
					for(int i=1; i<textEvent.Length; i++)
					{
						if(variableDic.Contains("text_event_" + i))
						{
							textEvent[i-1] = variableDic["text_event_" + i].ToString().Replace("\\n", " ");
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


					string cutin_bgm_str			= (string)variableDic["cutin_bgm"];

					// A negative grid count is logged and clamped to 0 before the camera receives
					// it.
					gridIntervalNum					= BattleDefine.ToInt(baseDic["intervening_grid_num"]);
					if (gridIntervalNum < 0)
					{
						Debug.LogWarning("GRID INTERVAL NUM IS ERROR");
						gridIntervalNum = 0;
					}

					// The helpers receive this manager and beMgr. beMgr.Initialize itself runs
					// later, after bcGen.Initialize.
					bCamera.Initialize(this, gridIntervalNum);
					bCardAction.Initialize(this, beMgr);
					bcControl.Initialize(this, beMgr);
					bceMgr.Initialize(beMgr);
					bUiEffect.Initialize(variableDic, baseDic, beMgr);
					BattleHitEffect.Initilize();
					BattleObjectPool.GetInstance.Initialize();

					// reason decides the BattleScaleform setup here, which phase Update picks
					// after Prepare_Start, and whether Skip clears the display.
					reason							= (BattleDefine.REASON)BattleDefine.ToInt(baseDic["reason"]);
					if (isScaleformNeedInitialized ())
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
					entryCard						= new Dictionary<int, BattleCard>();


					// Puts the stored speed back on the slider and applies it through
					// SpeedControl, which also stores it again.
					speedSlider.value				= SystemData.GetBattleSpeed();
					SpeedControl();
					
					// The array is sized by GROUP_NAME, but only the first two entries are filled.
					userID							= new long[BattleDefine.GROUP_NAME.Length];
					userID[0]						= BattleDefine.ToInt64(baseDic["owner_user_id"]);
					userID[1]						= BattleDefine.ToInt64(baseDic["enemy_user_id"]);

					// changeView is set when the viewer is the enemy user. It swaps the name
					// labels, the side whose strength is shown, the panel kinds and the win/lose
					// result.
					if (variableDic["view_user_id"] != null)
					{
						if (BattleDefine.ToInt64(variableDic["view_user_id"]) == userID[1])
						{
							changeView						= true;
						}
					}
					turnLimit						= BattleDefine.ToInt(baseDic["turn_limit"]);
					turnBattleEnd					= BattleDefine.ToInt(baseDic["turn_num"]);
					// Update starts from Prepare once loading is finished.
					turnCurrent						= (int)BattleState.Prepare;

					if (changeView)
					{
						GameObject.Find("NameAlly/Text").GetComponent<UnityEngine.UI.Text>().text = (string)baseDic["enemy_user_name"];
						GameObject.Find("NameEnemy/Text").GetComponent<UnityEngine.UI.Text>().text = (string)baseDic["owner_user_name"];
					}
					else
					{
						GameObject.Find("NameAlly/Text").GetComponent<UnityEngine.UI.Text>().text = (string)baseDic["owner_user_name"];
						GameObject.Find("NameEnemy/Text").GetComponent<UnityEngine.UI.Text>().text = (string)baseDic["enemy_user_name"];
					}

					leaderID[0]						= BattleDefine.ToInt(baseDic["owner_leader_unit_id"]);
					leaderID[1]						= BattleDefine.ToInt(baseDic["enemy_leader_unit_id"]);
					bcGen.Initialize(variableDic, baseDic, cardList, unitList, deckList, bceMgr, beMgr, addWeaponList);
					beMgr.Initialize(this);

					// CreateDeck runs as its own coroutine. The loop below yields until
					// bcGen.createDeckFlag is set, and only then are the finished deck and entry
					// cards copied.
					StartCoroutine(bcGen.CreateDeck(BattleDefine.DECK_X, BattleDefine.DECK_Y));

					while (true)
					{
						if (bcGen.createDeckFlag)
						{
							Debug.Log("deck complete!");
							break;
						}

						Debug.Log("deck stanby...");
						yield return 0;
					}

					deck							= bcGen.Deck;
					entryCard						= bcGen.EntryDic;

					// The background loads in parallel. Update also waits for isEndBgLoad and for
					// bcGen.LoadCount to reach 0.
					StartCoroutine(beMgr.AutoStop());
					StartCoroutine(SetBackGroundImage());

					// The strength panel is hidden when view_battle_strength is present and equal
					// to 0, or when reason is a punishment or trap.
					if ((((baseDic["view_battle_strength"] != null) && ((long)baseDic["view_battle_strength"] == 0)) ||
						(reason == BattleDefine.REASON.PUNISH_LV || reason == BattleDefine.REASON.PUNISH_STICK || reason == BattleDefine.REASON.TRAP)))
					{
						isViewBattleStrengthPanel	= false;
					}

					BattleUtil.PlaySound("bg_droid_invasion", BattleUtil.SOUND_TYPE.OTHER, false);

					// Setting isAvailable last releases Update only after every field above has
					// been filled.
					this.isAvailable				= true;
					break;
				}

				yield return 0;
			}
		}

		/// <summary>
		/// BGの更新
		/// </summary>
		private IEnumerator SetBackGroundImage()
		{
			// loadFlag is cleared when a bundled texture is used, which skips the wait loop below.
			bool loadFlag = true;
			Texture2D tex = null;
			string bgImagePath = string.Empty;
			GameObject bgObject = GameObject.Find(BattleDefine.IMAGE_BG);

			//BG画像のURL取得開始
			if (baseDic.Contains("additional_info"))
			{
				IDictionary additional_info = baseDic["additional_info"] as IDictionary;
				if (additional_info != null && additional_info.Contains("bg_img"))
				{
					bgImagePath = additional_info["bg_img"].ToString();
				}
			}

			// Without a bg_img path the texture comes from Resources using bg_img_no. With a path,
			// background 1 is loaded as a placeholder and the image is requested over HTTP under
			// the "BackGround" key.
			if (string.IsNullOrEmpty(bgImagePath))
			{
				tex = Resources.Load("2DImage/Battle/Background/" + BattleDefine.IMAGE_BG_PATH + BattleDefine.ToInt(baseDic["bg_img_no"]).ToString()) as Texture2D;
				loadFlag = false;
			}
			else
			{
				tex = Resources.Load("2DImage/Battle/Background/" + BattleDefine.IMAGE_BG_PATH + 1) as Texture2D;
				NetworkManager.RequestHttp("BackGround", NetworkManager.GetBaseServer(false) + "img/" + bgImagePath, null, 60);
			}

			// Polls the request each frame. On Finished the downloaded texture replaces the
			// placeholder; on TimeOut or Error the placeholder is kept.
			while (loadFlag)
			{
				if(NetworkManager.CheckWwwAccessMode("BackGround") == NetworkConst.Status.Finished)
				{
					WWW www     = NetworkManager.GetWwwData("BackGround");
					tex         = www.texture;
					break;
				}
				if (NetworkManager.CheckWwwAccessMode("BackGround") == NetworkConst.Status.TimeOut)
				{
					break;
				}
				if (NetworkManager.CheckWwwAccessMode("BackGround") == NetworkConst.Status.Error)
				{
					break;				
				}

				yield return 0;
			}

			// Applies whichever texture was chosen, clears the request, and sets isEndBgLoad so
			// that Update may start.
			BattleDefine.RendererBlock renderBlock	= new BattleDefine.RendererBlock(tex, bgObject.GetComponent<Renderer>());
			BattleUtil.SetRenderBlock(renderBlock, Color.white);
			NetworkManager.ResetRequest("BackGround");

			isEndBgLoad = true;

			//BG画像のURL取得終了
		}

		/// <summary>
		/// ぱわー計算を行う
		/// </summary>
		private void BattleStrengthProc()
		{
			const int BATTLE_STRENGTH_MAX = 2;
			int[] orgStrength = new int[BATTLE_STRENGTH_MAX];
			for (int i = 0; i < BattleDefine.SIDE.Length; i++)
			{
				IDictionary bsDic   = GetDic(this.baseDic, "battle_strength", BattleDefine.SIDE[i]);
				orgStrength[i]      = BattleDefine.ToInt(bsDic["org"]);
			}
			// flag[j][i] tells whether side i has element j active, where j is 0 for max_attack, 1
			// for attribute and 2 for leader.
			bool[][] flag           = IsDispBattleStrengthPanel();

			IDictionary bsElementDic;

			// Panel data comes from the viewer's side: the enemy's entry when changeView is set,
			// otherwise the owner's.
			if (changeView)
			{
				bsElementDic        = GetDic(baseDic, "battle_strength", BattleDefine.SIDE[1]);
			}
			else
			{
				bsElementDic        = GetDic(baseDic, "battle_strength", BattleDefine.SIDE[0]);
			}

			// Panels are queued in this order, with max_attack only when eventSpecialEffect is
			// nonzero. ExecuteCoroutine shows them after the support ability panels that were
			// queued before them.
			if (eventSpecialEffect != 0)
			{
				this.IsInvokeMAL(bsElementDic, textEvent[ 0 ], textEvent[ 1 ], flag[ 0 ], "max_attack");
			}
			// 属性ボーナス
			this.IsInvokeMAL(bsElementDic, attributeBonusTitle , attributeBonusText , flag[1]	, "attribute");
			// リーダーボーナス
			this.IsInvokeMAL(bsElementDic, leaderBonusTitle    , leaderBonusText    , flag[2]	, "leader");
		}

		/// <summary>
		/// Queues one RisePanel when either side's flag is set. kind holds one label per side,
		/// index 0 for ally and 1 for enemy, before the changeView swap. The panel's strength data
		/// is the index entry inside the given dictionary.
		/// </summary>
		void IsInvokeMAL(IDictionary idictionary, string title, string text, bool[] flag, string index)
		{
			if(flag[0] || flag[1])
			{
				PanelElement element = new PanelElement();
				element.pCoroutine = bUiEffect.RisePanel;
				string[] kind = new string[] { string.Empty, string.Empty };

				// For the attribute panel each side's raw attribute is read, and only flagged
				// sides are mapped: 1 to light, 2 to dark, anything else to neutral. For example,
				// flags {true, false} with attributes 2 and 1 give {"dark", "1"}.
				if(index == "attribute")
				{
					for(int i=0; i<flag.Length; i++)
					{
						kind[i] = baseDic[BattleDefine.SIDE[i] + "_user_attribute"].ToString();
						if(flag[i])
						{
							if(kind[i] == 1.ToString())
							{
								kind[i] = "light";
							}
							else if(kind[i] == 2.ToString())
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

				for(int i=0; i<flag.Length; i++)
				{
					if(index == "leader" && flag[i])
					{
							kind[i] = "leader";
					}
				}

				// Example: eventSpecialEffect 3 gives kind[0] = "max_attack3", and kind[1] stays
				// empty.
				if(index == "max_attack" && eventSpecialEffect != 0)
				{
					kind[0] = index + eventSpecialEffect;
				}

				// 左右反転処理
				if(changeView)
				{
					// With changeView the enemy is drawn on the ally side, so the labels trade
					// places, e.g. {"leader", ""} becomes {"", "leader"}.
					string tempKind = kind[0];
					kind[0] = kind[1];
					kind[1] = tempKind;
				}

				SetPanelValue(ref element.pValue, title, text, kind, unitList, GetDic(idictionary, index), null, null);
				coroutineList.Add(element);
			}
		}

		// 表示フラグ
		bool[][] IsDispBattleStrengthPanel()
		{
			// Builds the flags from each side's battle_strength entries: any type other than -1
			// marks that element as active. For example, owner attribute type 0 and enemy
			// attribute type -1 give dispFlag[1] = {true, false}.
			string[] bsStrings = new string[]{"max_attack", "attribute", "leader"};
			bool[][] dispFlag       = new bool[][]{ new bool[ 2 ], new bool[ 2 ], new bool[ 2 ] };

			for(int i=0; i<BattleDefine.SIDE.Length; i++)
			{	
				IDictionary bsDic		= GetDic(baseDic, "battle_strength"  , BattleDefine.SIDE[i]);
				for(int j=0; j<bsStrings.Length; j++)
				{
					IDictionary bsElementDic    = GetDic(bsDic, bsStrings[j]);
					int bsType  = BattleDefine.ToInt(bsElementDic["type"]);
					if(bsType != -1)	{dispFlag[j][i] = true;}
				}
			}
			return dispFlag;
		}

		/// <summary>
		/// 支援スキルの解読
		/// </summary>
		private void SupportAbilityProc()
		{
			// A missing support_ability key queues no panels. A null list for one side skips only
			// that side.
			if (!baseDic.Contains ("support_ability")) {
				return;
			}

			IDictionary supportInfo         = (IDictionary)baseDic["support_ability"];
			IList supportAbilityInfo2        = null;

			for(int i=0; i<BattleDefine.SIDE.Length; i++)
			{
				supportAbilityInfo2    = (IList)supportInfo[BattleDefine.SIDE[i]];

				if (supportAbilityInfo2 == null)
				{
					continue;
				}

				for(int j=0; j<supportAbilityInfo2.Count; j++)
				{
					IDictionary dictionary2		= (IDictionary)supportAbilityInfo2[j];
					int abilityId				= BattleDefine.ToInt(dictionary2["ability_id"]);
					string comment				= dictionary2["comment"].ToString();
					string description			= dictionary2["description"].ToString();

					Debug.Log("Support Ability " + BattleDefine.SIDE[i] + " count " + j + " " + abilityId + " " + gameObject.name + " " + comment + " " + description);
					PanelElement element    = new PanelElement();
					element.pCoroutine      = bUiEffect.SupportAbilityProc;
					// The description is passed as the title and the comment as the text. These
					// panels carry no unit or strength data.
					SetPanelValue(ref element.pValue, description, comment, new string[] {string.Empty, string.Empty}, null, null, null, null);
					coroutineList.Add(element);
				}
			}
		}

		/// <summary>
		/// カードスキルの解読
		/// </summary>
		private void SkillProc()
		{
			// Skill panels come only from the first scenario entry. An empty scenario list or a
			// missing skill key queues nothing.
			if(scenarioList.Count == 0)
			{
				return;
			}

			IDictionary dic     = scenarioList[0] as IDictionary;

			if(dic == null || dic["skill"] == null)
			{
				return;
			}

			string side         = BattleDefine.SIDE[0];
			IList skillList     = (IList)dic["skill"];
			IList skillStrength = (IList)GetDic(baseDic, "battle_strength", BattleDefine.SIDE[0])["skill"];
			IDictionary skillStrengthDic;
			int skillStrengthCount = 0;

			// skillInfoList[i] is paired with skillList[i] while i is within skillList. Strength
			// entries are taken from the owner's list first; when it runs out, the counter
			// restarts on the enemy's list. For example, an owner list of 2 with three skills
			// gives owner[0], owner[1], then enemy[0].
			for(int i=0; i<skillInfoList.Count; i++)
			{
				IDictionary skillInfoDic   = (IDictionary)skillInfoList[i];
				string skill_name          = (string)skillInfoDic["skill_name"];
				string skill_comment       = (string)skillInfoDic["skill_comment"];

				if(skillList.Count > i)
				{
					IDictionary dictionary2		= (IDictionary)skillList[i];

					if(skillStrength.Count > skillStrengthCount)
					{
						skillStrengthDic				= (IDictionary)skillStrength[skillStrengthCount++];
					}
					else
					{
						skillStrengthCount				= 0;
						side							= BattleDefine.SIDE[1];
						skillStrength					= (IList)GetDic(baseDic, "battle_strength", BattleDefine.SIDE[1])["skill"];
						skillStrengthDic				= (IDictionary)skillStrength[skillStrengthCount++];
					}
					Debug.Log("<color=blue>" + side + (skillStrengthCount -1) + " " + skill_name + " " + skill_comment + "</color>");
					PanelElement element    = new PanelElement();
					element.pCoroutine      = bUiEffect.RisePanel;
					// Everything from the <flashnodisp> tag on is cut, so only the text before it
					// appears on the panel.
					if(skill_comment.Contains("<flashnodisp>"))
					{
						//表示しないでフラッシュする
						skill_comment				= skill_comment.Substring(0, skill_comment.IndexOf("<flashnodisp>"));
					}
					SetPanelValue(ref element.pValue, skill_name, skill_comment, new string[] {string.Empty, string.Empty}, unitList, skillStrengthDic, dictionary2, skillInfoDic);
					coroutineList.Add(element);
				}
			}
		}

		/// <summary>
		/// Copies into the struct passed by ref, so the caller's element is filled in place before
		/// it is added to coroutineList.
		/// </summary>
		void SetPanelValue(ref PanelValue pv, string title, string text, string[] kind, IList unitList, IDictionary bsElementDic, IDictionary scenarioDic, IDictionary skillInfoDic)
		{
			pv.title                = title;
			pv.text                 = text;
			pv.kind                 = kind;
			pv.unitList             = unitList;
			pv.bsElementDic         = bsElementDic;
			pv.scenarioDic          = scenarioDic;
			pv.skillInfoDic         = skillInfoDic;
		}

		private void CutinProc()
		{
			// bgm stays at the default unless bgm_no converts to a value defined in CutinBgm.
			IDictionary cutinDic        = (IDictionary)baseDic["cutin_info"];
			int cutinID                 = BattleDefine.ToInt(cutinDic["cutin_id"]);
			BattleDefine.CutinBgm bgm   = BattleDefine.CutinBgm.bg_cutin_opp_01;

			if (System.Enum.IsDefined(typeof(BattleDefine.CutinBgm), (BattleDefine.CutinBgm)System.Convert.ToInt32(cutinDic["bgm_no"])))
			{
				bgm			= (BattleDefine.CutinBgm)System.Convert.ToInt32(cutinDic["bgm_no"]);
				Debug.Log("CUTIN BGM " + bgm);
			}

			// A cutin_id of 0 means there is no cut-in. cutinEndFlag is then set at once so that
			// Prepare_Start can proceed.
			if (cutinID != 0)
			{
				// IDs below the threshold play the opponent cut-in, and IDs above it play the ally
				// one. An ID equal to the threshold starts neither and sets cutinEndFlag at once.
				if (cutinID < BattleDefine.CUTIN_ID_THRESHOLD)
				{
					StartCoroutine(bUiEffect.Cutin(cutinDic, bgm.ToString()));
				}
				else if(cutinID > BattleDefine.CUTIN_ID_THRESHOLD)
				{
					StartCoroutine(bUiEffect.CutinAlly(cutinDic, bgm.ToString()));
				}
				else
				{
					cutinEndFlag            = true;
				}
			}
			else
			{
				cutinEndFlag            = true;
			}
		}

		/// <summary>
		/// Runs a punishment battle (flag true) or a trap battle (flag false) instead of turns. It
		/// moves the lines forward, plays the clip until its frame counter passes endFlash, applies
		/// the changeView flip to the result with its sound, shows the message panel, then waits
		/// for a tap and calls Skip. Update sits in Punishment_Wait or Trap_Wait meanwhile.
		/// </summary>
		IEnumerator Punishment_Trap(bool flag)
		{
			int frameCount      = 0;
			int margin          = 5;
			int frame           = -1;
			int endFlash        = 0;

			bCamera.Reset();
			bCamera.CanControl = false;
			touchBlockObj.SetActive(true);

			// The slider value is saved in lastSliderValue for Skip, and the slider is set to 0
			// for the sequence.
			lastSliderValue = (int)speedSlider.value;
			speedSlider.value = 0;

			// Runs MoveFront for rows 0 to gridIntervalNum - 2 and waits MOVE_FRAME_NUM[0] + 5
			// frames after each one; e.g. gridIntervalNum 3 gives two moves.
			for (int i = 0; i < gridIntervalNum - 1; i++)
			{
				StartCoroutine(bcControl.MoveFront(i, gridIntervalNum, deck));

				// 移動が終わるまで待機
				while (frameCount < BattleDefine.MOVE_FRAME_NUM[0] + margin)
				{
					frameCount      ++;

					yield return 0;
				}

				frameCount          = 0;
			}

			frameCount              = 0;

			// frame starts at -1 and is read from BattleScaleform each frame, so each loop ends
			// once the clip frame reaches endFlash.
			if (flag)
			{
				frame               = -1;
				endFlash            = 342;
				bool deactiveFlag   = false;

				StartCoroutine(BattleScaleform.PlayGod());
				StartCoroutine(bUiEffect.Fade (bUiEffect.BlackScaleform, true, BattleDefine.FADE_FRAME_NUM, true, 0.0f));

				while (frame < endFlash)
				{
					// Both card groups are hidden once, when the clip frame reaches endFlash -
					// 100.
					if(deactiveFlag == false && frame >= endFlash - 100)
					{
						GameObject.Find("3D/Card/Card_Ally").SetActive(false);
						GameObject.Find("3D/Card/Card_Enemy").SetActive(false);

						deactiveFlag = true;
					}

					frame = BattleScaleform.GetCurrentFrame();
					yield return 0;
				}

				StartCoroutine(bUiEffect.Fade(bUiEffect.BlackScaleform, false, BattleDefine.FADE_FRAME_NUM + 20, false, 0.0f));
				StartCoroutine(bUiEffect.Fade(bUiEffect.Black, false, BattleDefine.FADE_FRAME_NUM + 20, false, 0.0f));
			}
			else
			{
				frame				= -1;
				// The trap clip's end frame depends on changeView, matching the variant that
				// PlayTrap(changeView) starts.
				endFlash			= changeView == true ? 815 : 154;

				StartCoroutine(BattleScaleform.PlayTrap(changeView));
				bUiEffect.Gray[0].transform.parent.gameObject.SetActive(true);
				StartCoroutine(bUiEffect.Fade (bUiEffect.Gray[0], true, BattleDefine.FADE_FRAME_NUM, true, 0.5f));
				StartCoroutine(bUiEffect.Fade (bUiEffect.Gray[1], true, BattleDefine.FADE_FRAME_NUM, true, 0.5f));

				// Waits until the clip reaches or passes endFlash, so a skipped frame still ends
				// it.
				while (frame < endFlash)
				{
					frame					= BattleScaleform.GetCurrentFrame();

					yield return 0;
				}

				StartCoroutine(bUiEffect.Fade (bUiEffect.Gray[0], false, BattleDefine.FADE_FRAME_NUM, false, 0f));
				StartCoroutine(bUiEffect.Fade (bUiEffect.Gray[1], false, BattleDefine.FADE_FRAME_NUM, false, 0f));
			}

			// win_lose comes from the base data. With changeView, WIN and LOSE swap, and any other
			// value is treated as a draw.
			BattleDefine.WIN_LOSE winLose				= (BattleDefine.WIN_LOSE)BattleDefine.ToInt(baseDic["win_lose"]);

			if (changeView)
			{
				switch (winLose)
				{
						case BattleDefine.WIN_LOSE.WIN:
						winLose								= BattleDefine.WIN_LOSE.LOSE;
						BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter", BattleDefine.LOSE_SOUND_WAIT, false));
						break;
						case BattleDefine.WIN_LOSE.LOSE:
						winLose								= BattleDefine.WIN_LOSE.WIN;
						BattleUtil.PlaySound("bg_new_hope_2", BattleUtil.SOUND_TYPE.OTHER, false);
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1, false));
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2, false));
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
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1, false));
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2, false));
						break;
						case BattleDefine.WIN_LOSE.LOSE:
						BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
						StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter", BattleDefine.LOSE_SOUND_WAIT, false));
						break;
					default:
						Debug.Log("DRAW");
						break;
				}
			}

			// Anchors the battle panel at the bottom centre before it is reused for the punishment
			// or trap message.
			bUiEffect.BattlePanel.GetComponent<RectTransform>().anchorMax	= new Vector2(0.5f, 0f);
			bUiEffect.BattlePanel.GetComponent<RectTransform>().anchorMin	= new Vector2(0.5f, 0f);
			Debug.Log ("ANCHOR CHANGE");

			if (flag)
			{
				if(winLose == BattleDefine.WIN_LOSE.WIN)
				{
					touchBlockObj.SetActive(true);
					StartCoroutine(BattleScaleform.Play("YouWin", false));
				}
				else
				{
					StartCoroutine(BattleScaleform.Play("YouLose", false));
				}

				frame               = -1;
				endFlash            = 530;

				while (frame < endFlash)
				{
					// frame is -1 only before the first read, so the panel is set up once, on the
					// first pass.
					if(frame == -1)
					{
						StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattlePanel, true, "FadeIn_Punish"));
						bUiEffect.BattlePanel.transform.FindChild("Card").gameObject.SetActive(false);
						RectTransform panel_text = bUiEffect.BattlePanel.transform.FindChild("Text").GetComponent<RectTransform>();
						panel_text.anchoredPosition = new Vector2(0, 0);
						panel_text.sizeDelta = new Vector2(270, 70);
						panel_text.pivot = new Vector2(0.5f, 0.5f);
						UnityEngine.UI.Text panel_ui_text = panel_text.GetComponent<UnityEngine.UI.Text>();
						panel_ui_text.alignment = TextAnchor.MiddleCenter;

						// Shows the win text for the flipped view and the lose text otherwise, the
						// same way for punishment and trap.
						if(changeView)
						{
							panel_ui_text.text = punishWinText;
						}
						else
						{
							panel_ui_text.text = punishLoseText;
						}
					}

					frame                   = BattleScaleform.GetCurrentFrame();

					yield return 0;
				}
			}
			else
			{
				StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattlePanel, true, "FadeIn_Punish"));
				bUiEffect.BattlePanel.transform.FindChild("Card").gameObject.SetActive(false);
				RectTransform panel_text = bUiEffect.BattlePanel.transform.FindChild("Text").GetComponent<RectTransform>();
				panel_text.anchoredPosition = new Vector2(0, 0);
				panel_text.sizeDelta = new Vector2(270, 70);
				panel_text.pivot = new Vector2(0.5f, 0.5f);
				UnityEngine.UI.Text panel_ui_text = panel_text.GetComponent<UnityEngine.UI.Text>();
				panel_ui_text.alignment = TextAnchor.MiddleCenter;

				if(changeView)
				{
					panel_ui_text.text = trapWinText;
				}
				else
				{
					panel_ui_text.text = trapLoseText;
				}

				// The trap path waits END_WAIT_TIME before it accepts the final tap.
				yield return new WaitForSeconds(BattleDefine.END_WAIT_TIME);
			}

			// Ends only on a mouse or touch press, which calls Skip to leave the battle.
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
		/// Shows the TimesUp banner, waits 2.5 seconds through a callback flag, fades the Row1
		/// images, then plays the lose sound and shows YouLose or Draw. Update calls this only for
		/// results that are not a win.
		/// </summary>
		IEnumerator TimeLimit(BattleDefine.WIN_LOSE win_lose)
		{
			bool timesUpEndFlag							= false;
			int frameCount								= 0;
			// Lowering alpha by ratio for FADE_FRAME_NUM frames takes it down by 1 in total; e.g.
			// a FADE_FRAME_NUM of 20 gives 0.05 per frame.
			float ratio									= 1f / BattleDefine.FADE_FRAME_NUM;

			directionDic["TimesUp"].SetActive(true);
			StartCoroutine(BattleUtil.CallMethodAsync(() => { timesUpEndFlag = true; }, 2.5f, false));

			while (!timesUpEndFlag)
			{
				yield return 0;
			}

			UnityEngine.Transform row1Transform			= directionDic["TimesUp"].transform.FindChild("Row1");
			// The Animator is disabled so it does not overwrite the colors changed below.
			row1Transform.parent.GetComponent<Animator>().enabled = false;
			UnityEngine.UI.Image[] row1Image			= new UnityEngine.UI.Image[row1Transform.childCount];
			for (int i = 0; i < row1Image.Length; i++)
			{
				row1Image[i]							= row1Transform.GetChild(i).GetComponent<UnityEngine.UI.Image>();
			}

			while (frameCount < BattleDefine.FADE_FRAME_NUM)
			{
				for (int i = 0; i < row1Transform.childCount; i++)
				{
					row1Image[i].color					-= new Color(0f, 0f, 0f, ratio);
				}
				frameCount++;
				yield return 0;
			}

			BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
			StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter", BattleDefine.LOSE_SOUND_WAIT, false));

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
		/// Pulses the alert overlay without end. Each frame the alpha moves 15% of the way to
		/// target, and target flips to 0 above 0.9 and back to 1 below 0.1. Starting from 0, the
		/// alpha goes 0.15, 0.28, 0.39 and so on.
		/// </summary>
		private IEnumerator TimeLimit_Alert()
		{
			timeBarAlert.gameObject.SetActive(true);
			float current = timeBarAlert.color.r;
			float target = 1f;

			while (true)
			{
				current = Mathf.Lerp(current, target, 0.15f);
				timeBarAlert.color = new Color(1f, 0f, 0f, current);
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

		/// <summary>
		/// Nothing advances until Start has finished, bcGen.LoadCount is 0 and the background is
		/// set, and the turn logic also needs the pause off, every helper count at 0 and the panel
		/// queue empty.
		/// </summary>
		private void Update()
		{
			if (this.isAvailable == false) { return; }

			if (bcGen.LoadCount == 0 && isEndBgLoad)
			{
				// After Replay this fades to black if needed and restarts the preparation
				// sequence.
				if (turnCurrent == (int)BattleState.Replay)
				{
					if (!bUiEffect.Black.gameObject.activeInHierarchy)
					{
						StartCoroutine(bUiEffect.Fade (bUiEffect.Black, true, BattleDefine.FADE_FRAME_NUM, true, 0.0f));
					}

					turnCurrent = (int)BattleState.Prepare;
				}

				if (!pauseFlag &&
					bcControl.CoroutineCount == 0 &&
					bceMgr.CoroutineCount == 0 &&
					bCardAction.CoroutineCount == 0 &&
					this.coroutineList.Count == 0)
				{
					// Battle turns. A step runs once intervalCount exceeds interval, so with
					// interval 0 a step runs every second eligible frame, and with 30 on every
					// 32nd.
					if ((int)turnCurrent >= 0)
					{
						if (intervalCount++ > interval)
						{
							if ((int)turnCurrent <= turnBattleEnd + 1)
							{
								// Turn 0 hides the strength panel and starts the first forward
								// move; no scenario entry runs on it.
								if ((int)turnCurrent == 0)
								{
									if (isViewBattleStrengthPanel)
									{
										StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattleStrength, false, "FadeOut"));
									}
									bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;
									StartCoroutine(bcControl.MoveFront((int)turnCurrent, gridIntervalNum, deck));
								}
								else if ((int)turnCurrent == turnBattleEnd + 1)
								{
									// One turn past the last scenario shows the result: dead cards
									// are hidden, touch unblocks after BLOCK_TIME, and taps count
									// only after END_WAIT_TIME.
									RefreshCard(true);
									StartCoroutine(BattleUtil.CallMethodAsync(()=> { touchBlockObj.SetActive(false); }, BattleDefine.BLOCK_TIME, false));
									StartCoroutine(BattleUtil.CallMethodAsync(() => {  isEndWaitFlag = true; }, BattleDefine.END_WAIT_TIME, false));

									BattleDefine.WIN_LOSE win_lose  = (BattleDefine.WIN_LOSE)BattleDefine.ToInt(baseDic["win_lose"]);

									if (changeView)
									{
										switch (win_lose)
										{
												case BattleDefine.WIN_LOSE.WIN:
												win_lose			= BattleDefine.WIN_LOSE.LOSE;
												break;
												case BattleDefine.WIN_LOSE.LOSE:
												win_lose			= BattleDefine.WIN_LOSE.WIN;
												break;
											default:
												Debug.Log("DRAW");
												break;
										}
									}

									// A win shows YouWin after 1 second. A time-limit loss or draw
									// goes through TimeLimit, and any other loss or draw shows its
									// banner after 1 second.
									if (win_lose == BattleDefine.WIN_LOSE.WIN)
									{
										touchBlockObj.SetActive(true);
										StartCoroutine(BattleUtil.CallMethodAsync(()=> {
											directionDic["YouWin"].SetActive(true);
											BattleUtil.PlaySound("bg_new_hope_2", BattleUtil.SOUND_TYPE.OTHER, false);
											StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win", BattleDefine.WIN_SOUND_WAIT1, false));
											StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_win_kiran", BattleDefine.WIN_SOUND_WAIT2, false));}, 1f, false));
									}
									else if (reason == BattleDefine.REASON.TIME_LIMIT)
									{
										touchBlockObj.SetActive(true);
										StartCoroutine(TimeLimit(win_lose));
									}
									else
									{
										touchBlockObj.SetActive(true);
										StartCoroutine(BattleUtil.CallMethodAsync(()=> {
											if (win_lose == BattleDefine.WIN_LOSE.LOSE)
											{
												directionDic["YouLose"].SetActive(true);
											}
											else
											{
												directionDic["Draw"].SetActive(true);
											}
											BattleUtil.PlaySound("bg_carbon_freeze_2", BattleUtil.SOUND_TYPE.OTHER, false);
											StartCoroutine(BattleUtil.PlaySoundAsync("se_battle_lose_letter", BattleDefine.LOSE_SOUND_WAIT, false));
											}, 1f, false));
									}

									// Together with the increment below, this moves turnCurrent to
									// turnBattleEnd + 3, so later frames fall into the final
									// branch that waits for a tap.
									turnCurrent++;
								}
								else
								{
									Debug.Log("<color=yellow>TURN" + (int)turnCurrent + "</color>!!!!!!");

									// Forward moves continue only on turns below gridIntervalNum.
									// From turn 2 on the player may control the camera.
									if ((int)turnCurrent < gridIntervalNum)
									{
										StartCoroutine(bcControl.MoveFront((int)turnCurrent, gridIntervalNum, deck));
									}
									if ((int)turnCurrent > 1)
									{
										bCamera.CanControl = true;
										bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleSequence;
									}
									if ((int)turnCurrent == 1)
									{
										StartCoroutine(bCamera.MoveCamera());
									}

									// Execute plays this turn's scenario, then CardStateUpdate
									// ages the power-up, stun and shader states.
									Execute((int)turnCurrent);
									CardStateUpdate();

									// The time bar alert starts ten turns before turnLimit.
									if ((int)turnCurrent == turnLimit - 10)
									{
										StartCoroutine(TimeLimit_Alert());
									}
								}

								// The time bar width is (1 - turn/turnLimit) of the starting
								// width; e.g. turn 25 of 100 leaves 75%.
								timeBarTransform.sizeDelta		= new Vector2(((1f - (float)turnCurrent / (float)turnLimit) * Mathf.Abs(timeFillMax)), timeBarTransform.sizeDelta.y);
								turnCurrent++;
								intervalCount					= 0;
							}
							else
							{
								skipText.text				= "Next";

								// Taps end the battle once isEndWaitFlag is set. Tutorials go
								// through the button's listener so that the tutorial scene loads.
								if (Input.GetMouseButtonDown(0) && isEndWaitFlag)
								{
									if(variableDic != null && variableDic.Contains("tutorial"))
									{
										skipButton.onClick.Invoke();
									}
									else
									{
										Skip ();
									}
								}
							}
						}
					}
					else
					{
						// Preparation phases also wait for the bUiEffect coroutines to finish.
						if(bUiEffect.CoroutineCount == 0 && this.coroutineList.Count == 0)
						{
							if (intervalCount++ > interval)
							{
								switch ((BattleState)turnCurrent)
								{
										case BattleState.Prepare:
										//バトル開始演出
										BattleUtil.PlaySound("bg_droid_invasion", BattleUtil.SOUND_TYPE.OTHER, false);
										StartCoroutine(bUiEffect.Fade (bUiEffect.Black, false, BattleDefine.FADE_FRAME_NUM, false, 0.0f));
										StartCoroutine(bcControl.MoveInit(deck, gridIntervalNum));
										bCamera.StartCameraAnimation();
										turnCurrent++;
										break;
										case BattleState.Prepare_Cutin:
										//バトルカットイン演出(相手側・自分側共通演出)
										CutinProc();
										turnCurrent++;
										break;
										case BattleState.Prepare_Start:
										// Waits for the cut-in to set cutinEndFlag, then shows the
										// viewer's org strength and the start banner.
										// battleStartEndFlag is set 2.5 seconds later, which
										// releases the next phase.
										if (cutinEndFlag)
										{
											//現在のパワーを表示する
											if (!changeView)
											{
												bUiEffect.BattleStrengthText.text		= BattleDefine.ToInt((GetDic(baseDic, "battle_strength", "owner"))["org"]).ToString();
											}
											else
											{
												bUiEffect.BattleStrengthText.text		= BattleDefine.ToInt((GetDic(baseDic, "battle_strength", "enemy"))["org"]).ToString();
											}

											if (isViewBattleStrengthPanel)
											{
												StartCoroutine(bUiEffect.RiseAnim(bUiEffect.BattleStrength, true, "FadeIn"));
											}
											//「Battle Start」を表示
											directionDic["BattleStart"].SetActive(true);
											//バトルスタートのSEを鳴らす
											BattleUtil.PlaySound("se_forcebattle_start", BattleUtil.SOUND_TYPE.OTHER, false);
											StartCoroutine(BattleUtil.CallMethodAsync(() => { battleStartEndFlag = true; }, 2.5f, false));

											// bgm_battle, when present, replaces the default
											// battle music.
											if(variableDic.Contains("bgm_battle"))
											{
												BattleUtil.PlaySound(variableDic["bgm_battle"].ToString(), BattleUtil.SOUND_TYPE.OTHER, false);
											}
											else
											{
												BattleUtil.PlaySound("bg_sith_spacecraft", BattleUtil.SOUND_TYPE.OTHER, false);
											}

											//次のターン(バトル、rぺナルティに合わせて)
											if (reason == BattleDefine.REASON.PUNISH_LV ||
												reason == BattleDefine.REASON.PUNISH_STICK)
											{
												turnCurrent											= (int)BattleState.Punishment;
											}
											else if (reason == BattleDefine.REASON.TRAP)
											{
												turnCurrent											= (int)BattleState.Trap;
											}
											else
											{
												turnCurrent											= (int)BattleState.Prepare_Strength;
											}
										}
										break;
										case BattleState.Prepare_Strength:
										// Queues the support ability, strength and skill panels in
										// that order, then ExecuteCoroutine shows them one at a
										// time. Update waits for the queue to empty before turn 0.
										if (battleStartEndFlag)
										{
											//「Battle Start」を非表示
											directionDic["BattleStart"].SetActive(false);
											//支援スキルの処理
											SupportAbilityProc();
											//Max Attack・Atribute Bonus・Leader Bonusの処理
											BattleStrengthProc();
											//スキルの解読
											SkillProc();
											//コルーチンの実行
											StartCoroutine(ExecuteCoroutine());
											//次のターン
											turnCurrent++;
										}
										break;
										case BattleState.Punishment:
										if (battleStartEndFlag)
										{
											bCamera.CameraSettingValue = BattleCamera.CameraSetting.BattleStart;
											StartCoroutine(Punishment_Trap(true));
											turnCurrent++;
										}
										break;
										// The Wait states do nothing, so Update idles while
										// Punishment_Trap runs until its final tap.
										case BattleState.Punishment_Wait:
										break;
										case BattleState.Trap:
										if (battleStartEndFlag)
										{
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
		}

		/// <summary>
		/// Empties the deck cells of the cards in deathCardList and hides their HP bars, and hides
		/// the cards themselves when cardActiveFlag is true. Each card must still be in deck for
		/// GetDeckIndex to return its cell, and the list is cleared either way.
		/// </summary>
		private void RefreshCard(bool cardActiveFlag = false)
		{
			if(this.deathCardList.Count != 0)
			{
				foreach(BattleCard bc in this.deathCardList)
				{
					if (cardActiveFlag)
					{
						bc.obj_card.SetActive (false);
					}
					bc.hp_bar.parent.gameObject.SetActive(false);
					int[] index = GetDeckIndex(bc.unitID);
					deck[index[0], index[1], index[2]] = null;
				}
			}

			this.deathCardList.Clear();
		}

		/// <summary>
		/// seNum and the queued sounds are reset each turn, and turns past the end of the scenario
		/// list play nothing. RefreshCard frees the cells of cards that died last turn before moves
		/// and entries write to the deck.
		/// </summary>
		private void Execute(int turn)
		{
			seNum								= 0;
			BattleUtil.ClearSound();
			if (scenarioList.Count <= turn)
			{
				return;
			}

			IDictionary dic						= scenarioList[turn] as IDictionary;
			currentTurnScenarioDic				= dic;
			RefreshCard();

			if (dic != null)
			{
				// The order matters: moves update deck first, then entries place new cards into
				// cells that may just have been vacated, and actions and skills then look cards up
				// by unit id.
				Move(dic);
				Entry(dic);
				Action(dic);
				Skill(dic);
			}
		}

		/// <summary>
		/// 登場カードの処理
		/// </summary>
		/// <param name="dictionary">参照シナリオ</param>
		private void Entry(IDictionary dictionary)
		{
			// Each entry card goes to its tx, ty, unless the same turn's move list also names it.
			// In that case the last matching move's target is used.
			if (dictionary["entry"] != null)
			{
				IList entryList                     = (IList)dictionary["entry"];
				IList moveList                      = (IList)dictionary["move"];

				for (int i = 0; i < entryList.Count; i++)
				{
					IDictionary dictionary2         = (IDictionary)entryList[i];

					if (entryCard.ContainsKey(BattleDefine.ToInt(dictionary2["unid"])))
					{
						BattleCard bc               = entryCard[BattleDefine.ToInt(dictionary2["unid"])];

						if (bc != null)
						{
							int x					= BattleDefine.ToInt(dictionary2["tx"]);
							int y					= BattleDefine.ToInt(dictionary2["ty"]);

							if(moveList != null)
							{
								for(int j=0; j<moveList.Count; j++)
								{
									IDictionary moveDic		= (IDictionary)moveList[j];
									if( BattleDefine.ToInt(moveDic["unid"]) == bc.unitID)
									{
										Debug.Log("entry and move!!!");
										x	= BattleDefine.ToInt(moveDic["tx"]);
										y	= BattleDefine.ToInt(moveDic["ty"]);
									}
								}
							}

							// Side index is 0 for ally cards and 1 for enemy cards.
							int n						= 0;
							if (!bc.ally_enemy_flag)
							{
								n							= 1;
							}

							// バトル中にオブジェクトプールにオブジェクトの追加はしたくなかったのでここで追加する。
							bcGen.bBillboard.Add(bc.obj.transform);
							deck[n, y, x]				= bc;

							Debug.Log("entry deck " + deck[n, y, x].name + " tx, ty " + x + ", " + y + " mode " + dictionary2["mode"]);

							// Floating units get a shadow under their side's card group and start
							// the float motion.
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

							bcGen.SetWeapon(n, y, x);

							// The mode is stored on the card before EntryCard starts.
							BattleDefine.ENTRY_DISP_MODE mode       = (BattleDefine.ENTRY_DISP_MODE)BattleDefine.ToInt64(dictionary2["mode"]);
							bc.entry_dispmode						= mode;

							bcGen.SetIcon(bc);
							StartCoroutine(bcControl.EntryCard(bc, n, x, y, (int)turnCurrent));
						}
					}
				}
			}
		}

		/// <summary>
		/// 移動の処理
		/// </summary>
		/// <param name="dictionary">参照シナリオ</param>
		private void Move(IDictionary dictionary)
		{
			// The deck array is updated for every move in list order, but a unit is animated only
			// on its last move in the list. For example, a unit listed twice moves cell by cell in
			// the array and animates once, to the final target.
			if (dictionary["move"] != null)
			{
				IList list                          = (IList)dictionary["move"];

				for (int i = 0; i < list.Count; i++)
				{
					IDictionary dictionary2         = (IDictionary)list[i];
					//unid
					//tx = 左右
					//ty = 前後

					BattleCard bc                   = null;
					int unitId                      = BattleDefine.ToInt (dictionary2 ["unid"]);
					int tx							= 0;
					int ty							= 0;
					int[] gdi						= new int[ 3 ];

					if ((bc = GetCard (unitId)) != null)
					{
						tx							= BattleDefine.ToInt(dictionary2["tx"]);
						ty							= BattleDefine.ToInt(dictionary2["ty"]);
						gdi							= GetDeckIndex(unitId);
						deck[gdi[0], ty, tx]		= deck[gdi[0], gdi[1], gdi[2]];
						deck[gdi[0], gdi[1], gdi[2]] = null;
						bool shouldMove				= true;

						for (int j = i + 1; j < list.Count; j++)
						{
							IDictionary dictionary3         = (IDictionary)list[j];
							int unitId2 					= BattleDefine.ToInt(dictionary3["unid"]);

							if (unitId2 == unitId)
							{
								shouldMove					= false;
							}
						}

						if (shouldMove)
						{
							StartCoroutine(bcControl.MoveCard (bc, gdi[0], tx, ty));
						}
					}
				}
			}
		}

		/// <summary>
		/// アクションの処理
		/// </summary>
		/// <param name="dictionary">参照シナリオ</param>
		private void Action(IDictionary dictionary)
		{
			// Each action's attackDicArray holds the action itself at index 0 and its results from
			// index 1; e.g. two results give an array of length 3 passed to EffectUpdate.
			if (dictionary["action"] != null)
			{
				IList list                          = (IList)dictionary["action"];

				for (int i = 0; i < list.Count; i++)
				{
					IDictionary dictionary2         = (IDictionary)list[i];
					IList list2                     = (IList)dictionary2["results"];
					IDictionary[] attackDicArray	= new IDictionary[list2.Count + 1];
					attackDicArray[0]				= dictionary2;

					for (int j = 0; j < list2.Count; j++)
					{
						IDictionary dictionary3     = (IDictionary)list2[j];
						BattleCard bc0              = GetCard(BattleDefine.ToInt(dictionary2["unid"]));
						BattleCard bc1              = GetCard(BattleDefine.ToInt(dictionary3["tunid"]));
						attackDicArray[j+1]		= dictionary3;
					}

					bceMgr.EffectUpdate(attackDicArray);
				}
			}
		}

		/// <summary>
		/// 発動スキルの判定
		/// </summary>
		/// <param name="unitID">ユニットID</param>
		public bool isInvokeSkill(int unitID)
		{
			// True when the current turn's skill list has an entry for unitID. Execute must have
			// set currentTurnScenarioDic first.
			bool isInvoke							= false;

			if (currentTurnScenarioDic["skill"] != null)
			{
				IList skillList						= (IList)currentTurnScenarioDic["skill"];

				for (int j = 0; j < skillList.Count; j++)
				{
					IDictionary dictionary3			= (IDictionary)skillList[j];

					if (BattleDefine.ToInt(dictionary3["unid"]) == unitID)
					{
						isInvoke					= true;
						Debug.Log("<color=blue>" + GetCard(BattleDefine.ToInt(dictionary3["unid"])).name + " " + BattleDefine.ToInt(dictionary3["unid"]) + "</color>");
						break;
					}
				}
			}
			Debug.Log("isInvokeSkill " + isInvoke);

			return isInvoke;
		}

		/// <summary>
		/// 発動スキルの処理
		/// </summary>
		/// <param name="dictionary">参照シナリオ</param>
		private void Skill(IDictionary dictionary)
		{
			// sklid is used as an index into skillInfoList, so it must fall within that list.
			if (dictionary["skill"] != null)
			{
				IList skillList							= (IList)dictionary["skill"];

				for (int j = 0; j < skillList.Count; j++)
				{
					IDictionary dictionary3				= (IDictionary)skillList[j];
					IDictionary skillInfoDic            = (IDictionary)skillInfoList[BattleDefine.ToInt(dictionary3["sklid"])];
					
					Debug.Log("<color=lime>" + BattleDefine.ToInt(skillInfoDic["skill_effect_type"]) + GetCard(BattleDefine.ToInt(dictionary3["unid"])).name + " " + BattleDefine.ToInt(dictionary3["unid"]) + " " + skillInfoDic["skill_name"].ToString() + " " + skillInfoDic["skill_comment"].ToString() + "PROB " + BattleDefine.ToInt(skillInfoDic["skill_prob"]) + "</color>");
					beMgr.PlayEffectList(dictionary3, skillInfoDic, false);
				}
			}
		}

		/// <summary>
		/// ダメージ処理
		/// </summary>
		/// <param name="resultdic">ダメージシナリオ</param>
		/// <param name="bcArray">受けるユニット(相手)・与えるユニット(自分)</param>
		public void ReceiveDamage(IDictionary resultdic, params BattleCard[] bcArray)
		{
			// Reads the JSON result fields for the receiving card: v is the damage value, rhp the
			// remaining HP and rstk the remaining stack count.
			BattleDefine.ACTION_RESULT result			= (BattleDefine.ACTION_RESULT)BattleDefine.ToInt(resultdic["result"]);
			float v										= (float)Convert.ToDouble(resultdic["v"]);
			int rhp										= BattleDefine.ToInt(resultdic["rhp"]);
			int rstk									= BattleDefine.ToInt(resultdic["rstk"]);
			ReceiveDamageProc(result, v, rhp, rstk, bcArray);
		}

		public void ReceiveDamageProc(BattleDefine.ACTION_RESULT result, float v, int rhp, int rstk, params BattleCard[] bcArray)
		{
			// bcArray[1] is the card whose HP changes. A null array, or either card being null,
			// ignores the result.
			if (bcArray == null || bcArray[0] == null || bcArray[1] == null)
			{
				return;
			}

			switch (result)
			{
					case BattleDefine.ACTION_RESULT.NONE:
					break;
					case BattleDefine.ACTION_RESULT.RECOVER:
					SetHp(bcArray[1], rhp, v, rstk, result);
					Debug.Log("<color=lime>RECOVER " + bcArray[0].name + " " + bcArray[1].name + " </color>");
					break;
				case BattleDefine.ACTION_RESULT.AVOID:
				case BattleDefine.ACTION_RESULT.DEFEND_BY_RAY_SHIELD:
					// The avoid animation plays only when rhp is not 0.
					if(rhp != 0)
					{
						StartCoroutine(bCardAction.Avoid(bcArray[1], bcArray[0]));						
					}
					break;
				case BattleDefine.ACTION_RESULT.DAMAGE:
					PlaySe();
					// A damage value of 0 skips the HP update but still plays the sound.
					if (v > 0f)
					{
						SetHp(bcArray[1], rhp, v, rstk, result);
					}
					break;
				case BattleDefine.ACTION_RESULT.DEFEAT:
					PlaySe();
					//DeathProcで解析すると、まれにSetHpがスキップされる。
					SetHp(bcArray[1], rhp, v, rstk, result);
					DeathProc(result,v,rhp,rstk,bcArray);
					break;
				case BattleDefine.ACTION_RESULT.DIE_TOGETHER_DEFEAT: //道連れで撃破
				case BattleDefine.ACTION_RESULT.PREDATION_DEFEAT: //捕食で撃破
					SetHp(bcArray[1], rhp, v, rstk, result);
					DeathProc(result,v,rhp,rstk,bcArray);
					break;
				case BattleDefine.ACTION_RESULT.REFLECT_DAMAGE:
				case BattleDefine.ACTION_RESULT.REFLECT_DEFEAT:
				case BattleDefine.ACTION_RESULT.REFLECT_AVOID:
					BattleUtil.PlaySound("se_battle_boss_dengeki", BattleUtil.SOUND_TYPE.OTHER, false);
					StartCoroutine(bCardAction.Reflect(bcArray[1], bcArray[0]));
					break;
				case BattleDefine.ACTION_RESULT.STUN_BY_FORCE:
				case BattleDefine.ACTION_RESULT.STUN_BY_BLASTER:
				case BattleDefine.ACTION_RESULT.STUN_BY_ION_CANNON:
					PlaySe();
					if (v > 0f)
					{
						SetHp(bcArray[1], rhp, v, rstk, result);
					}

					// The first stun sets up the card's minus_status animation and parents it to
					// the card; a repeat stun only restarts it. A count of 0 starts the two-turn
					// display that CardStateUpdate counts.
					if (bcArray[1].minus_status.name != "Stun")
					{
						bcArray[1].minus_status.anim.gameObject.SetActive(true);
						bcArray[1].minus_status.name = "Stun";
						bcArray[1].minus_status.anim.transform.localScale = new Vector3(BattleDefine.STUN_SCALE * BattleDefine.CARD_RATIO, BattleDefine.STUN_SCALE, 1f);
						bcArray[1].minus_status.anim.transform.SetParent(bcArray[1].obj_card.transform);
						bcArray[1].minus_status.anim.Rebind();
						bcArray[1].minus_status.anim.Play("Stun");
						bcArray[1].minus_status.count = 0;
					}
					else
					{
						bcArray[1].minus_status.anim.gameObject.SetActive(true);
						bcArray[1].minus_status.anim.Rebind();
						bcArray[1].minus_status.anim.Play("Stun");
						bcArray[1].minus_status.count = 0;
					}

					// While a power-up is active the stun sprite is half transparent; otherwise it
					// is opaque white.
					if (bcArray[1].powerup_flag != BattleCard.POWERUP_FLAG.NONE)
					{
						bcArray[1].minus_status.anim.GetComponent<SpriteRenderer>().color							= new Color(1f, 1f, 1f, bcArray[1].powerup_flag == BattleCard.POWERUP_FLAG.NONE ? 1f : 0.5f);
					}
					else
					{
						bcArray[1].minus_status.anim.GetComponent<SpriteRenderer>().color							= Color.white;
					}

					Debug.Log("STUN " + bcArray[1].unitID + " " + bcArray[1].name);
					break;
				case BattleDefine.ACTION_RESULT.RESULT_STUN_NO_EFFECT:
					if (v > 0f)
					{
						SetHp(bcArray[1], rhp, v, rstk, result);
					}
					break;
				case BattleDefine.ACTION_RESULT.SELF_DESTRUCT:
					PlaySe();
					if (v > 0f)
					{
						SetHp(bcArray[1], rhp, v, rstk, result);
					}
					break;
				case BattleDefine.ACTION_RESULT.SELF_DESTRUCT_DEFEAT:
					Debug.Log("RESULT DESTRUCT DEFEAT");
					PlaySe();
					SetHp(bcArray[1], rhp, v, rstk, result);
					// Death happens only when no stacks remain, and it uses the explosion effect
					// at SELF_DESTRUCT_EXPLOSION_SCALE.
					if (rstk == 0)
					{
						bcArray[1].death_flag = true;
						StartCoroutine(Death(bcArray[1], "Explosion", BattleDefine.SELF_DESTRUCT_EXPLOSION_SCALE));
					}
					break;
				case BattleDefine.ACTION_RESULT.FORCE_PUSH_DAMAGE:
					if (v > 0f)
					{
						PlaySe();
						SetHp(bcArray[1], rhp, v, rstk, result);
						Debug.Log("bc1 " + bcArray[0].name + " bc2 " + bcArray[1].name);
						// The push animation runs only for a card in row 0.
						if (GetDeckIndex(bcArray[1].unitID)[1] == 0)
						{
							StartCoroutine(beMgr.ForcePush(bcArray[1]));
						}
					}
					break;
				case BattleDefine.ACTION_RESULT.FORCE_PUSH_DEFEAT:
					PlaySe();
					SetHp(bcArray[1], rhp, v, rstk, result);
					Debug.Log("<color=lime>FORCE PUSH DEATH</color>");
					if (GetDeckIndex(bcArray[1].unitID)[1] == 0)
					{
						StartCoroutine(beMgr.ForcePush(bcArray[1]));
					}
					DeathProc(result,v,rhp,rstk,bcArray);
					break;
				// Unknown results still apply HP and death when v is positive.
				default:
					Debug.Log("MISSING ACTION_RESULT " + result);
					if (v > 0f)
					{
						PlaySe();
						SetHp(bcArray[1], rhp, v, rstk, result);
						DeathProc(result,v,rhp,rstk,bcArray);
					}
					break;
			}
		}

		/// <summary>
		/// Runs only when rstk is 0: it marks the card dead and picks the death effect. If the
		/// executed turn's scenario has a skill entry for this unit whose effect type is
		/// SELF_DESTRUCT, the explosion is used; otherwise the default death plays.
		/// </summary>
		private void DeathProc(BattleDefine.ACTION_RESULT result, float v, int rhp, int rstk, params BattleCard[] bcArray)
		{
			if (rstk == 0)
			{
				bcArray[1].death_flag = true;
				IDictionary scenarioDic = null;
				// turnCurrent was already incremented after Execute, so turnCurrent - 1 is the
				// turn that was executed.
				if ( scenarioList.Count > turnCurrent -1)
				{
					scenarioDic = scenarioList[turnCurrent-1] as IDictionary;
				}

				if (scenarioDic != null)
				{
					IList skillList = scenarioDic["skill"] as IList;

					bool deathFlag = false;
					if (skillList != null)
					{
						for (int j = 0; j < skillList.Count; j++)
						{
							IDictionary skillDic = (IDictionary)skillList[j];
							string unitId = skillDic["unid"].ToString();
							if (unitId == bcArray[1].unitID.ToString())
							{
								if (skillInfoList != null)
								{
									IDictionary skillInfoDic            = (IDictionary)skillInfoList[BattleDefine.ToInt(skillDic["sklid"])];
									BattleDefine.EFFECT_TYPE skillEffectType = (BattleDefine.EFFECT_TYPE)BattleDefine.ToInt(skillInfoDic["skill_effect_type"]);

									if (skillEffectType == BattleDefine.EFFECT_TYPE.SELF_DESTRUCT)
									{
										deathFlag = true;
										break;
									}
								}
							}
							else
							{
								deathFlag = false;
							}
						}
					}

					if (deathFlag)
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
		/// 反射ブラスターのダメージ処理
		/// </summary>
		public void ReflectBlasterDamage(IDictionary resultdic, BattleCard ally, BattleCard enemy)
		{
			// Applies the same HP and death handling as a damage result, but to the enemy card
			// only, with no sound and no result type.
			if (enemy == null)
			{
				return;
			}

			float v										= (float)Convert.ToDouble(resultdic["v"]);
			int rhp										= BattleDefine.ToInt(resultdic["rhp"]);
			int rstk									= BattleDefine.ToInt(resultdic["rstk"]);
			SetHp(enemy, rhp, v, rstk);

			if (rstk == 0)
			{
				StartCoroutine(Death(enemy));
			}
		}

		/// <summary>
		/// Runs after each turn's Execute. The flags step INVOKE to DELETE to NONE, one stage per
		/// call, so a power-up or shader state set during one turn ends at the second update after
		/// it. The stun count goes up each turn.
		/// </summary>
		private void CardStateUpdate()
		{
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < BattleDefine.DECK_Y; j++)
				{
					for (int k = 0; k < BattleDefine.DECK_X; k++)
					{
						if (deck[i, j, k] != null)
						{
							// DELETE is handled before INVOKE, so a card cannot go from INVOKE to
							// NONE in a single call.
							if (deck[i, j, k].powerup_flag == BattleCard.POWERUP_FLAG.DELETE)
							{
								deck[i, j, k].powerup_flag = BattleCard.POWERUP_FLAG.NONE;

								if (deck[i, j, k].powerup_anim != null)
								{
									deck[i, j, k].powerup_anim.Play("Idle");
									Debug.Log("DELETE POWERUP " + deck[i, j, k].name);
									deck[i, j, k].powerup_anim.gameObject.SetActive(false);
								}

								if (deck[i, j, k].minus_status.anim != null)
								{
									deck[i, j, k].minus_status.anim.GetComponent<SpriteRenderer>().color			= Color.white;
								}
							}


							if (deck[i, j, k].powerup_flag == BattleCard.POWERUP_FLAG.INVOKE)
							{
								deck[i, j, k].powerup_flag = BattleCard.POWERUP_FLAG.DELETE;
							}

							// A count of -1 stops the counting. A stun set at count 0 is hidden
							// once the count reaches 2, two updates later.
							if (deck[i, j, k].minus_status.name == "Stun" && deck[i, j, k].minus_status.count > -1)
							{
								deck[i, j, k].minus_status.count++;
								if (deck[i, j, k].minus_status.count >= 2)
								{
									deck[i, j, k].minus_status.anim.Rebind();
									deck[i, j, k].minus_status.anim.Play("Idle");
									deck[i, j, k].minus_status.anim.gameObject.SetActive(false);
								}
							}

							if (deck[i, j, k].shader_changed == BattleCard.POWERUP_FLAG.DELETE)
							{
								Debug.Log("<color=lime>RESET SHADER</color>");
								deck[i, j, k].shader_changed					= BattleCard.POWERUP_FLAG.NONE;
								if (deck[i, j, k].shaderCoroutine != null)
								{
									// Any running shader coroutine is stopped before the reverting
									// one starts, so two never run on the same card.
									StopCoroutine (deck [i, j, k].shaderCoroutine);
								}
								deck [i, j, k].shaderCoroutine = beMgr.CloakingDevicesProgress (deck [i, j, k], true);
								StartCoroutine (deck [i, j, k].shaderCoroutine);
							}

							if (deck[i, j, k].shader_changed == BattleCard.POWERUP_FLAG.INVOKE)
							{
								deck[i, j, k].shader_changed = BattleCard.POWERUP_FLAG.DELETE;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the HP bar emptied, then hands the card to bCardAction.Death with the leader id of
		/// the card's side.
		/// </summary>
		private IEnumerator Death(BattleCard bc, string deathEffect = "", float deathEffectScale = 0)
		{
			if (bc == null)
			{
				yield break;
			}

			Transform tr								= bc.hp_bar;
			tr.parent.gameObject.SetActive(true);

			Vector3 tempScale							= tr.localScale;
			tr.localScale								= new Vector3(0f, tempScale.y, tempScale.z);

			while (true)
			{
				tempScale								= tr.localScale;
				tr.localScale							= new Vector3(0f, tempScale.y, tempScale.z);
				int index								= bc.ally_enemy_flag ? 0 : 1;
				StartCoroutine(bCardAction.Death(bc, leaderID[index], deck, deathEffect, deathEffectScale));
				break;
			}
			
		}

		/// <summary>
		/// Stackカウント値更新
		/// </summary>
		/// <param name="bc">スタックタイプバトルカード</param>
		/// <param name="num1">表示中の値</param>
		/// <param name="num2">値</param>
		/// <param name="time">速度</param>
		private IEnumerator StackNumCalc(BattleCard bc, int num1, int num2, float time)
		{
			// Shows num1, then steps the shown number by one toward num2 every time seconds; e.g.
			// going from 5 to 3 shows 5, 4, 3. Equal values stop right away. stackNum is set to
			// the target at once, so further SetHp calls work from it.
			if (bc == null)
			{
				yield break;
			}
			bc.stackNum = num2;
			int flag = -1;
			TextMesh textMesh = bc.obj_card.transform.FindChild("IconStack/Text").GetComponent<TextMesh>();

			textMesh.text = num1.ToString();
			yield return new WaitForSeconds(time);

			//現在値が計算値より大きかったら
			if (num1 > num2)
			{
				flag = 0;
			}
			//現在値が計算値より小さかったら
			else if (num1 < num2)
			{
				flag = 1;
			}
			//同じだったら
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
		/// HP処理
		/// </summary>
		/// <param name="bc">バトルカード</param>
		/// <param name="rhp">受ける側のHP</param>
		/// <param name="v">ダメージ</param>
		/// <param name="rstk">受ける側のスタック数</param>
		/// <param name="result">ダメージ処理</param>
		public void SetHp(BattleCard bc, int rhp, float v, int rstk, BattleDefine.ACTION_RESULT result = BattleDefine.ACTION_RESULT.NONE)
		{
			if (bc == null)
			{
				return;
			}

			// rhp / maxHp gives the bar width; e.g. 30 of 120 gives 0.25.
			float rhpParcent							= (float)rhp / (float)bc.maxHp;
			Transform tr								= bc.hp_bar;
			int calc									= 0;
			// 回復時以外は前にLiveしかゲットできないバグを管理する必要があるため、先に終了判定を挿入。
			if (result != BattleDefine.ACTION_RESULT.RECOVER)
			{
				// For results other than recover, a value that would widen a non-stack card's bar
				// is ignored.
				if(rhpParcent > tr.localScale.x && bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_STACK)
				{
					return;
				}
			}

			if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_STACK)
			{
				tr.localScale							= new Vector3(rhpParcent, tr.localScale.y, tr.localScale.z);
			}

			// For stackable cards calc is the number of stacks lost; e.g. stackNum 3 and rstk 1
			// give calc 2. When calc is positive the count animation restarts and the bar is set;
			// otherwise the bar only shrinks, or grows on recover.
			if (bc.stackable)
			{
				calc									= bc.stackNum - rstk;

				if (calc > 0)
				{
					if(bc.stackCoroutine != null)
					{
						StopCoroutine(bc.stackCoroutine);
					}
					tr.localScale						= new Vector3(rhpParcent, tr.localScale.y, tr.localScale.z);
					bc.stackCoroutine					= StackNumCalc(bc, bc.stackNum, rstk, BattleDefine.ICON_STACK_NUM_SPEED);
					StartCoroutine (bc.stackCoroutine);
				}
				else if(rhpParcent < tr.localScale.x || result == BattleDefine.ACTION_RESULT.RECOVER)
				{
					tr.localScale						= new Vector3(rhpParcent, tr.localScale.y, tr.localScale.z);
				}
			}

			if (v != 0f)
			{
				tr.parent.gameObject.SetActive(true);
			}

			if (result != BattleDefine.ACTION_RESULT.RECOVER)
			{
				StartCoroutine(bCardAction.Damage(bc, rstk));
			}

			// hpControl receives calc so that a stack loss refills the red bar first.
			StartCoroutine(hpControl(bc, calc));
		}

		/// <summary>
		/// Trailing red bar: it is set to full width when stacks were lost. After HP_BAR_WAIT_TIME
		/// it shrinks by HP_BAR_DECREASE_SPEED each frame and snaps to the HP bar when it reaches
		/// it.
		/// </summary>
		public IEnumerator hpControl(BattleCard bc, int stackNum)
		{
			if (stackNum > 0)
			{
				bc.hp_bar_red.localScale = new Vector3(1f, 1f, 1f);
			}

			yield return new WaitForSeconds(BattleDefine.HP_BAR_WAIT_TIME);

			Vector3 temp								= new Vector3(BattleDefine.HP_BAR_DECREASE_SPEED, 0f, 0f);

			while(true)
			{
				bc.hp_bar_red.localScale				-= temp;
				if (bc.hp_bar_red.localScale.x <= bc.hp_bar.localScale.x)
				{
					bc.hp_bar_red.localScale			= bc.hp_bar.localScale;
					break;
				}

				yield return 0;
			}
		}

		public void ResetTurnSkill()
		{
		}

		/// <summary>
		/// Scans both sides in order and returns the first card with unitId, or null after logging
		/// the miss.
		/// </summary>
		public BattleCard GetCard(int unitId)
		{
			BattleCard bc								= null;

			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < BattleDefine.DECK_Y; j++)
				{
					for (int k = 0; k < BattleDefine.DECK_X; k++)
					{
						if (deck[i, j, k] != null && unitId == deck[i, j, k].unitID)
						{
							bc								= deck[i, j, k];
							return bc;
						}
					}
				}
			}

			Debug.Log("Can't Get Card!!!!! id " + unitId);
			return bc;
		}

		/// <summary>
		/// 登場カードの取得
		/// </summary>
		/// <param name="unitId">ユニットID</param>
		public BattleCard GetEntryCard(int unitId)
		{
			// The Dictionary indexer throws KeyNotFoundException for an unknown id.
			return entryCard[unitId];
		}

		/// <summary>
		/// Returns {side, row, column} of the card, or {-1, -1, -1} when it is not in deck.
		/// </summary>
		public int[] GetDeckIndex(int unitId)
		{
			int[] index									= new int[] {-1, -1, -1};

			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < BattleDefine.DECK_Y; j++)
				{
					for (int k = 0; k < BattleDefine.DECK_X; k++)
					{
						if (deck[i, j, k] != null && unitId == deck[i, j, k].unitID)
						{
							index[0]	= i;
							index[1]	= j;
							index[2]	= k;
							return index;
						}
					}
				}
			}
			return index;
		}

		/// <summary>
		/// パネルエントリー
		/// </summary>
		private IEnumerator ExecuteCoroutine()
		{
			// coroutineFlag starts true, so the first queued panel starts at once. After that the
			// next head starts only when UpdatePanelCoroutineList has removed the finished head
			// and set the flag again, and the loop ends once the list is empty.
			int count									= 0;
			coroutineFlag								= true;

			IDictionary bsDic							= GetDic(baseDic, "battle_strength", "owner");

			while (this.coroutineList.Count > 0)
			{
				if (coroutineFlag)
				{
					PanelValue pv						= coroutineList[0].pValue;
					StartCoroutine(coroutineList[0].pCoroutine(pv.title, pv.text, pv.kind, pv.unitList, pv.bsElementDic, pv.scenarioDic, pv.skillInfoDic));
					coroutineFlag						= false;
					count								++;						
				}
				yield return 0;
			}
		}

		/// <summary>
		/// Must be called once for each panel that was started, because it removes the head of the
		/// list, which is the running panel.
		/// </summary>
		public void UpdatePanelCoroutineList()
		{
			coroutineFlag								= true;
			coroutineList.RemoveAt(0);
		}

		/// <summary>
		/// Panel queue filled during Prepare_Strength. Update does not advance while it holds
		/// entries.
		/// </summary>
		private List<PanelElement> coroutineList        = new List<PanelElement>();

		/// <summary>
		/// SE処理
		/// </summary>
		private void PlaySe()
		{
			// seNum values 1, 2 and 3 play the sound, and later calls in the same turn play
			// nothing. Each sound goes through CallMethodAsync with EFFECT_RANDOMIZE_TIME.
			seNum++;
            if (seNum < seLimitNum)
            {
                StartCoroutine(BattleUtil.CallMethodAsync(() => { BattleUtil.PlaySound("se_battle_boss_dengeki", BattleUtil.SOUND_TYPE.OTHER, false); }, BattleDefine.EFFECT_RANDOMIZE_TIME, true));
            }
		}

		/// <summary>
		/// 「連続したIDictionaryの取得」+ 「エラーを未然に防ぐ」。
		/// </summary>
		/// <param name="startIdictionary">開始時の辞書</param>
		/// <param name="args">取得したいものの順番</param>
		public IDictionary GetDic(IDictionary startIdictionary, params string[] args)
		{
			// Follows args as nested keys from startIdictionary. The start and each level must
			// have the same runtime type as baseDic, otherwise null is returned. For example,
			// GetDic(baseDic, "battle_strength", "owner") returns
			// baseDic["battle_strength"]["owner"].
			Type t									= baseDic.GetType();

			IDictionary dictionaryTemp				= null;
			Type dictionaryTempType					= startIdictionary.GetType();
			if (dictionaryTempType == t)
			{
				dictionaryTemp					    = startIdictionary;
			}

			else
			{
				return null;
			}

			for (int i = 0; i < args.Length; i++)
			{
				if(dictionaryTemp[args[i]].GetType() == t)
				{
					dictionaryTemp				    = (IDictionary)dictionaryTemp[args[i]];
				}
				else
				{
					return null;
				}
			}

			return dictionaryTemp;
		}

		/// <summary>
		/// Logs one side's grid cell by cell, printing -1 for empty cells.
		/// </summary>
		private void DeckLog(int id)
		{
			for (int j = 0; j < BattleDefine.DECK_Y; j++)
			{
				for (int k = 0; k < BattleDefine.DECK_X; k++)
				{

					if (deck[id, j, k] != null)
					{
						Debug.Log("[" + j + ", " + k + "] " + deck[id, j, k].unitID);

					}
					else
					{
						Debug.Log("[" + j + ", " + k + "] " + "-1");

					}
				}
			}
		}

		/// <summary>
		/// 速度設定
		/// </summary>
		public void SpeedControl()
		{
			// A negative slider value raises Time.timeScale to |value| + 0.5 with interval 0; e.g.
			// -2 gives 2.5. Values 0, 1 and 2 give intervals of 0, 30 and 60 frames at normal
			// speed, and 3 pauses with interval 9999. The value is stored each time.
			interval									= (int)speedSlider.value;
			pauseFlag									= false;
			SystemData.SetBattleSpeed((int)speedSlider.value);

			if(speedSlider.value < 0f)
			{
				interval								= 0;
				battleSpeed								= Mathf.Abs((int)speedSlider.value);
				Debug.Log("timescale " + speedSlider.value + 0.5f);
				Time.timeScale							= Mathf.Abs(speedSlider.value) + 0.5f;
			}

			else
			{				
                Time.timeScale                          = 1f;
				battleSpeed								= 0;

				switch((int)speedSlider.value)
				{
						case 0:
						interval						= 0;
						break;

						case 1:
						interval						= 30;
						break;

						case 2:
						interval						= 60;
						break;

						case 3:
						interval						= 9999;
						pauseFlag						= true;
						break;
				}
			}
		}

		/// <summary>
		/// Waits frame by frame until GetSystemStatus returns 2, then loads all sounds.
		/// </summary>
		private IEnumerator LoadDNSound()
		{
			while (DNSound.GetSystemStatus() != 2)
			{
				yield return 0;
			}

			DNSound.LoadAll();
		}

		/// <summary>
		/// やり直し
		/// </summary>
		public void Replay()
		{
			// Works only once the turns have started. It stops every coroutine, zeroes the helper
			// counts and the start flags, and sets Replay, which Update turns back into Prepare.
			if ((int)turnCurrent > 0)
			{
				turnCurrent					= (int)BattleState.Replay;
				bceMgr.StopAllCoroutines();
				bcControl.StopAllCoroutines();
				bCardAction.StopAllCoroutines();
				bUiEffect.StopAllCoroutines();
				bcGen.StopAllCoroutines();
				StopAllCoroutines();

				bcControl.CoroutineCount	= 0;
				bceMgr.CoroutineCount		= 0;
				bCardAction.CoroutineCount	= 0;

				cutinEndFlag                = false;
				battleStartEndFlag          = false;

				BattleScaleform.SetDisplay (false);

				// A negative count makes the next phase wait about FADE_FRAME_NUM extra frames
				// while ReplaySetting restores the deck.
				intervalCount				= -BattleDefine.FADE_FRAME_NUM;
				StartCoroutine(ReplaySetting());
				// Clearing the queue keeps Update from waiting on panels left from the previous
				// run.
				coroutineList.Clear();
			}
		}

		/// <summary>
		/// やり直し後の初期化処理
		/// </summary>
		private IEnumerator ReplaySetting()
		{
			// Waits FADE_FRAME_NUM frames so that the fade covers the reset.
			int framecount = 0;
			while (framecount < BattleDefine.FADE_FRAME_NUM)
			{
				framecount++;
				yield return 0;
			}

			Transform[] group									= new Transform[BattleDefine.GROUP_NAME.Length];
			group[0]											= GameObject.Find(BattleDefine.GROUP_NAME[0]).transform;
			group[1]											= GameObject.Find(BattleDefine.GROUP_NAME[1]).transform;

			// The deck is rebuilt from bcGen.DeckArrayForReplay: each card under the two group
			// objects is reset, moved to its starting cell and written back into deck.
			Array.Clear(deck, 0, deck.Length);

			for (int i = 0; i < BattleDefine.GROUP_NAME.Length; i++)
			{
				for (int j = 0; j < group[i].childCount; j++)
				{
					if (group[i].GetChild(j).GetComponent<BattleCard>() != null)
					{
						BattleCard bc								= group[i].GetChild(j).GetComponent<BattleCard>();
						bc.gameObject.SetActive(true);
						bc.obj_card_anim.Rebind();
						bc.obj_card_anim.Play("Hide");
						bc.hp_bar.localScale						= new Vector3(1f, 1f, 1f);
						bc.hp_bar.parent.gameObject.SetActive(false);

						for (int k = 0; k < BattleDefine.GROUP_NAME.Length; k++)
						{
							for (int j2 = 0; j2 < BattleDefine.DECK_Y; j2++)
							{
								for (int k2 = 0; k2 < BattleDefine.DECK_X; k2++)
								{
									if (bcGen.DeckArrayForReplay[k, j2, k2] == bc.unitID)
									{
										//k==0=ally, 1=enemy
										if (k == 0)
										{
											bc.obj.transform.localPosition					= new Vector3(BattleDefine.DECK_POS_X[k2], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[k, j2]);

											//移動の対象が車両だったら、中心位置を調整する
											if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
											{
												// Vehicle offset from size: a 2 by 2 vehicle gives
												// (0.5, -0.5) before scaling by VEHICLE_MOVE_X and
												// VEHICLE_MOVE_Y, and the enemy side uses the
												// opposite signs.
												Vector2 pos = new Vector2((bc.size.x - 1f) / 2f, -(bc.size.y - 1f) / 2f);
												pos			= new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);
												bc.obj.transform.localPosition += new Vector3(pos.x, 0f, pos.y);
											}
										}
										else
										{
											// Enemy columns are mirrored: column k2 uses position
											// DECK_X - (k2 + 1), so with a DECK_X of 5, column 0
											// uses position 4.
											bc.obj.transform.localPosition					= new Vector3(BattleDefine.DECK_POS_X[BattleDefine.DECK_X - (k2 + 1)], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[k, j2]);

											//移動の対象が車両だったら、中心位置を調整する
											if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
											{
												Vector2 pos = new Vector2(-(bc.size.x - 1f) / 2f, (bc.size.y - 1f) / 2f);
												pos			= new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);
												bc.obj.transform.localPosition += new Vector3(pos.x, 0f, pos.y);
											}
										}
										deck[k, j2, k2]				= bc;
										break;
									}
								}
							}
						}
					}
				}
			}

			// Entry cards stay hidden until Entry places them again.
			foreach(BattleCard entry_bc in entryCard.Values)
			{
				entry_bc.obj.SetActive(false);
			}


			group[0].localPosition								= BattleDefine.ALLY_INIT_POS;
			group[1].localPosition								= BattleDefine.ENEMY_INIT_POS;

			// The counts are zeroed again after the wait, so Update does not wait on counts left
			// from before.
			bcControl.CoroutineCount			= 0;
			bceMgr.CoroutineCount				= 0;
			bCardAction.CoroutineCount			= 0;
		}
	}
}
