/*
 * Runs the turn-based warship combat screen. Start and startUi show the turn-start overlay and
 * request the init endpoint through applyData. Update counts down the turn timer; once init is
 * done and the time runs out, it opens the next-turn dialog, whose button posts turn_end.
 * applyData adds version, division, section and turn to every request and parses the JSON reply.
 * It then sends the reply to one of these: the parse/apply methods, a redirect, the battle prefab,
 * or error dialogs. The shared flags isStart, isTurnStart and isTurnEnd decide whether a request
 * shows the loading overlay or plays the turn-start closing animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using USnd;
using Jalvabex.Chats;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Localizations;
using Jalvabex.Network;
using Jalvabex.Apps;

namespace Jalvabex.WarshipCombat
{
	public partial class WarshipCombat : MonoBehaviour
	{
		private const int CHARGE_TYPE_HP = 1;
		private const int CHARGE_TYPE_MAIN_CANNON = 2;
		private const int CHARGE_TYPE_SUB_CANNON = 3;
		private const int CHARGE_TYPE_SHIELD = 4;
		private const int CHARGE_TYPE_VEHICLE = 10;

		private const string SMOKE_TYPE_0 = "1";
		private const string SMOKE_TYPE_1 = "2";
		private const string SMOKE_TYPE_2 = "3";

		private const int MAX_CHARGE_GAUGE = 100;
		private const int MAX_CHARGE_STOCK = 2;

		[Header(" ■ローディング")]
		[Tooltip("ローディング")] public GameObject GameObjectLoading = default;

		[Header(" ■ターン情報")]
		[Tooltip("ターン残り時間")] public TimerSettings TextTurnRestTime = new TimerSettings();

		[Header(" ■スコアゲージ")]
		[Header("【Header部分】")]
		[Tooltip("自軍スコアゲージ")] public Image ImageGaugeMyScore = default;
		[Tooltip("自軍スコア")] public Text TextMyScore = default;
		[Tooltip("敵軍スコアゲージ")] public Image ImagGaugeEnemyScore = default;
		[Tooltip("敵軍スコア")] public Text TextEnemyScore = default;
		[Tooltip("ターン数")] public Text TextTurn = default;
		[Tooltip("ターン名")] public Text TextTurnName = default;

		[Header(" ■自レギオン関連")]
		[Tooltip("自レギオン")] public GuildSettings MyGuildInfo = new GuildSettings();

		[Tooltip("自戦艦情報")] public ShipSettings MyShipInfo = new ShipSettings();

		[Header(" ■敵レギオン関連")]
		[Tooltip("敵レギオン")] public GuildSettings EnemyGuildInfo = new GuildSettings();

		[Tooltip("敵レギオン")] public ShipChargeScoutSettings EnemyShipChargeInfo = new ShipChargeScoutSettings();

		[Header(" ■画像関連")]
		[Tooltip("チャージダイアログ用ターボレーザー画像")] public Sprite SpriteChargeMainCannon = default;
		[Tooltip("チャージダイアログ用レーザー砲画像")] public Sprite SpriteChargeSubCannon = default;
		[Tooltip("チャージダイアログ用シールド画像")] public Sprite SpriteChargeShield = default;
		[Tooltip("チャージダイアログ用修復画像")] public Sprite SpriteChargeHp = default;
		[Tooltip("チャージダイアログ用艦載機画像")] public Sprite SpriteChargeVehicle = default;

		[Header(" ■システムチャージ")]
		[Tooltip("システムチャージ情報")] public ShipChargeSettings MyShipChargeInfo = new ShipChargeSettings();

		[Header(" ■Power Resource")]
		[Tooltip("パワーリソース情報")] public PowerSettings PowerInfo = new PowerSettings();

		[Header(" ■主砲発射ボタン")]
		[Tooltip("主砲発射情報")] public MainCannonFireSettings MainCannonFireInfo = new MainCannonFireSettings();

		[Header(" ■白兵戦")]
		[Tooltip("白兵戦情報")] public AbordageSettings AbordageInfo = new AbordageSettings();

		[Header(" ■艦載機")]
		[Tooltip("艦載機情報")] public VehicleSettings VehicleInfo = new VehicleSettings();

		[Header(" ■次ターンダイアログ")]
		[Header("【ダイアログ関連】")]
		[Tooltip("次ターンダイアログ")] public DialogNextTurnSettings DialogNextTurn = new DialogNextTurnSettings();

		[Header(" ■Powerダイアログ")]
		[Tooltip("Powerダイアログ")] public DialogPowerSettings DialogPower = new DialogPowerSettings();

		[Header(" ■チャージダイアログ")]
		[Tooltip("チャージダイアログ")] public DialogChargeSettings DialogCharge = new DialogChargeSettings();

		[Header(" ■白兵戦ダイアログ")]
		[Tooltip("白兵戦ダイアログ")] public DialogAbordageSettings DialogAbordage = new DialogAbordageSettings();

		[Header(" ■艦載機ダイアログ")]
		[Tooltip("艦載機ダイアログ")] public DialogVehicleSettings DialogVehicle = new DialogVehicleSettings();

		[Header(" ■ターボレーザー発射ダイアログ")]
		[Tooltip("ターボレーザー発射ダイアログ")] public DialogMainCannonFireSettings DialogMainCannonFire = new DialogMainCannonFireSettings();

		[Header(" ■行動ログダイアログ")]
		[Tooltip("行動ログダイアログ")] public DialogLogSettings DialogLog = new DialogLogSettings();

		[Header(" ■戦闘ログダイアログ")]
		[Tooltip("戦闘ログダイアログ")] public DialogCombatLogSettings DialogCombatLog = new DialogCombatLogSettings();

		[Header(" ■役割ダイアログ")]
		[Tooltip("役割ダイアログ")] public DialogRoleSettings DialogRole = new DialogRoleSettings();

		[Header(" ■パワー結果ダイアログ")]
		[Tooltip("パワー結果ダイアログ")] public DialogPowerResultSettings DialogPowerResult = new DialogPowerResultSettings();

		[Header(" ■回復ダイアログ")]
		[Tooltip("回復ダイアログ")] public DialogRecoverySettings DialogRecovery = new DialogRecoverySettings();

		[Header(" ■汎用ダイアログ")]
		[Tooltip("汎用ダイアログ")] public DialogCommonSettings DialogCommon = new DialogCommonSettings();

		[Header(" ■空ウィンドウ")]
		[Tooltip("空ウィンドウ")] public GameObject GameObjectWindowEmpty = default;

		[Header(" ■更新ボタン")]
		[Header("【操作エリア】")]
		[Tooltip("更新ボタン情報")] public Button ButtonReload = default;
		[Tooltip("不可用GameObj")] public GameObject GameObjectReloadDisable = default;

		[Tooltip("次のターン")] public Button ButtonDebugNextTurn = default;

		[Tooltip("行動ログボタン")] public Button ButtonLog = default;

		[Tooltip("行動ログボタンバッジ")] public GameObject GameObjectButtonLogBadge = default;

		[Header(" ■デバッグ用")]
		[Tooltip("デバッグページ")] public Button ButtonDebugPage = default;

		[Header(" ■ターン開始")]
		[Tooltip("ターン開始")] public GameObject GameObjectTurnStart = default;

		[Tooltip("チャット")] public Text TextChat = default;

		private IDictionary languageConf = default;

		// TURN残り時間計算用
		private float elapsedTime = 0f;
		/// <summary>
		/// Update reads nextTurnTime as the turn length in seconds, counted from timerStartTime,
		/// and subtracts the elapsed realtime from it to get the seconds left.
		/// </summary>
		private float nextTurnTime = 0f;
		private float timerStartTime = 0f;
		/// <summary>
		/// isTimerStartFlag turns the countdown on in Update. nextTurnFlag is raised when the
		/// remaining time reaches zero or the digit Texts are missing, and it is cleared once the
		/// next-turn dialog has been opened.
		/// </summary>
		private bool isTimerStartFlag = false;
		private bool nextTurnFlag = false;

		// 初期化完了時の設定
		private bool isInitEnd = false;

		/// <summary>
		/// createErrorDialog builds this dialog on first use and reuses it afterwards; each caller
		/// only overwrites its Detail text before calling Show.
		/// </summary>
		private AlertDialog systemErrorDialog = null;

		private string myGuildName = "";
		private string enemyGuildName = "";

		private int maxMyShipHp = 0;
		private int maxMyShipShield = 0;

		private int maxHpCharge = 0;
		private int maxMainCannonCharge = 0;
		private int maxSubCannonCharge = 0;
		private int maxShieldCharge = 0;
		private int maxVehicleCharge = 0;

		private int maxPower = 0;
		private int maxGetPower = 0;
		private int minGetPower = 0;
		private int maxEp = 0;
		private int maxBp = 0;
		private int maxExp = 0;

		private int maxTurn = 0;
		private int maxSallyVehicle = 0;
		private int oneSharePower = 0;
		private int maxEnemySallyVehicle = 0;

		private int nowVersion = 0;
		private int nowDivision = 0;
		private int nowSection = 0;
		private int nowTurn = 0;
		private int nowMyShipHp = 0;
		private int nowMyShipShield = 0;

		private int nowHpCharge = 0;
		private int nowMainCannonCharge = 0;
		private int nowSubCannonCharge = 0;
		private int nowShieldCharge = 0;
		private int nowVehicleCharge = 0;

		private int nowPower = 0;
		private int nowEp = 0;
		private int nowBp = 0;
		private int nowExp = 0;
		private int nowMoney = 0;
		private int nowPowerCostEp = 0;
		private int nowPowerGetMaxCount = 0;
		private int nowPowerGetRestCount = 0;
		private int nowEpCapsule = 0;
		private int nowBpCapsule = 0;
		private int nowRestEpH = 0;
		private int nowRestEpM = 0;
		private int nowCrystalEp = 0;
		private int nowCrystalNum = 0;

		private int nowHpChargeMax = 0;
		private int nowShieldOverChargeCount = 0;
		private int nowShieldOverChargeThreshold = 0;
		private int nowSallyVehicle = 0;
		private int nowHangerNum = 0;
		private string nowSallyVehicleSerial = "0";

		private int nowRestHpCharge = 0;
		private int nowRestMainCannonCharge = 0;
		private int nowRestSubCannonCharge = 0;
		private int nowRestShieldCharge = 0;
		private int nowRestVehicleCharge = 0;
		private int nowRestShieldOverChargeCount = 0;
		private int nowRestMainCannonCoolDownTurn = 0;

		private int nowChargeCommandType = 0;
		private string nowAbordageCount = "0";
		private int nowSystemDownType = 0;

		private bool isNewestLog = false;
		private string newestLog = string.Empty;

		private bool isUnityBattle = true;
		private bool isDev = false;

		private bool isPowerGet = false;
		private bool isHpCharge = false;
		private bool isMainCannonCharge = false;
		private bool isSubCannonCharge = false;
		private bool isShieldCharge = false;
		private bool isVehicleCharge = false;
		private bool isMainCannonFire = false;
		private bool isMainCannonFireReady = false;
		private bool isMainCannonFireUser = false;
		private bool isMainCannonFireCancelUser = false;
		private bool isMainCannonFireCoolDown = false;
		private bool isSallyVehicle = false;
		private bool isSheldDown = false;
		private bool isAbordage = false;

		private string targetHangerId = "0";

		/// <summary>
		/// When true, applyData shows the scene's own GameObjectLoading overlay; when false, it
		/// uses Controller.StartProcessing instead. After one such request the flag is set back to
		/// true.
		/// </summary>
		private bool isLocalLoading = true;

		private List<GameObject> listResetCommonDialogButton = new List<GameObject>();
		private List<GameObject> listResetVehicle = new List<GameObject>();
		private List<GameObject> listRole = new List<GameObject>();
		private List<GameObject> listLog = new List<GameObject>();
		private List<GameObject> listCombatLog = new List<GameObject>();
		private List<GameObject> listChildCombatLog = new List<GameObject>();

		private Dictionary<string, Texture2D> imageFileDict = new Dictionary<string, Texture2D>();

		/// <summary>
		/// If isTurnStart or isTurnEnd is set, applyData skips the loading UI. When the reply
		/// arrives, it plays the turn-start end animation (only while isStart holds) and clears
		/// both flags.
		/// </summary>
		private bool isStart = false;
		private bool isTitleUser = false;
		private bool isTurnEnd = false;
		private bool isTurnStart = false;
		/// <summary>
		/// Set when the battle prefab is spawned, so a later reply that again carries is_turn_begin
		/// does not spawn a second one.
		/// </summary>
		private bool isTransition = false;

		private int addCharge = 0;
		/// <summary>
		/// Delay handed to waitAction between tapping the next-turn button and sending the turn_end
		/// request.
		/// </summary>
		private int jumpWaitMsec = 3000;
		private int reloadWaitMsec = 300;

		private ulong lastChatID = 0;

		private float initialIntervalTime = -1;

		/// <summary>
		/// Each of these colour properties builds a new opaque Color on every access.
		/// </summary>
		private static Color vehicleSallyButtonColor 
		{
			get 
			{
				return new Color (1f, 0f, 0.1607843f, 1f );
			}
		}

		private static Color vehicleSelectedColor 
		{
			get 
			{
				return new Color (0.207f, 0.988f, 0f, 1f );
			}
		}

		private static Color vehicleStatuUpsColor 
		{
			get 
			{
				return new Color (0.992f, 0.964f, 0.517f, 1f );
			}
		}

		private static Color chargeButtonColor 
		{
			get 
			{
				return new Color (1f, 1f, 0.4705882f, 1f );
			}
		}

		// Use this for initialization
		private void Start ()
		{
			// Hides both overlays before startUi runs. The turn-start overlay moves to the origin,
			// and the loading overlay keeps its y while x and z are set to zero.
			if (GameObjectTurnStart != null) 
			{
				GameObjectTurnStart.SetActive ( false );
				this.GameObjectTurnStart.transform.localPosition = Vector3.zero;
			}
			if (this.GameObjectLoading != null) 
			{
				this.GameObjectLoading.SetActive ( false );
				this.GameObjectLoading.transform.localPosition = new Vector3 ( 0f, this.GameObjectLoading.transform.localPosition.y, 0f );
				this.isLocalLoading = true;
			}

			startUi ();
		}

		public void startUi()
		{
			ChatManager.ShouldStopCheck = false;

			Controller.SetContentArea ( false, false );
			if (GameObjectWindowEmpty != null) 
			{
				GameObjectWindowEmpty.SetActive (false);
			}
			// The turn-start overlay is shown only if it exists, and only then are isStart and
			// isTurnStart raised. So the init request plays the TurnStartEnd animation instead of
			// the loading overlay; without the overlay, the flags stay false and the loading
			// overlay is used.
			if (GameObjectTurnStart != null) 
			{
				GameObjectTurnStart.SetActive (true);
				this.isStart = true;
				this.isTurnStart = true;
			}

			// isGetVehicle and isInit are both true, so the init reply goes through init, update,
			// vehicle and popup parsing, and isInitEnd is set once the reply is handled.
			applyData ( "api/guild/event/warship_combat/init", null, true, true );
		}

		// Update is called once per frame
		private void Update ()
		{			
			// Rewritten every frame, so the chat polling interval stays at 5 even if other code
			// changes it.
			ChatManager.IntervalTime = 5f;

			if (this.isTimerStartFlag) 
			{
				if ( TextTurnRestTime.TextMin != null && TextTurnRestTime.TextSecTens != null && TextTurnRestTime.TextSecOnes != null )
				{
					if ( !nextTurnFlag )
					{
						// realtimeSinceStartup ignores Time.timeScale. Example: nextTurnTime 125
						// and 10.4 s elapsed gives nowTime (int)114.6 = 114, so min = 114/60%10 =
						// 1, tens = 114/10%6 = 5, ones = 4, and the display reads 1:54.
						elapsedTime = Time.realtimeSinceStartup - timerStartTime;
						int nowTime = (int)( nextTurnTime - elapsedTime );
						// The int cast truncates, so the zero branch is taken as soon as less than
						// one whole second is left. The display's last value is 0:01 before the
						// zeros are written.
						if ( nowTime > 0 )
						{
							// Only one minute digit is kept, so the display covers 0 to 9:59. For
							// example, 605 seconds gives 605/60%10 = 0 minutes.
							int min = nowTime / 60 % 10;
							int tens = nowTime / 10 % 6;
							int ones = nowTime % 10;
							TextTurnRestTime.TextMin.text = min.ToString();
							TextTurnRestTime.TextSecTens.text = tens.ToString();
							TextTurnRestTime.TextSecOnes.text = ones.ToString();
						}
						else
						{
							nextTurnFlag = true;
						}
					}
					else
					{
						TextTurnRestTime.TextMin.text = "0";
						TextTurnRestTime.TextSecTens.text = "0";
						TextTurnRestTime.TextSecOnes.text = "0";
					}

				}
				else
				{
					// If any digit Text is missing, the error is logged once and the flag is
					// raised at once, so the turn ends without a visible countdown.
					if ( !nextTurnFlag )
					{
						Debug.LogError ( "TextTurnRestTime is null." );
						nextTurnFlag = true;
					}
				}
			}
			// Runs only after init has completed. Both flags are cleared here, so this block fires
			// once for each expired countdown.
			if (isInitEnd && nextTurnFlag) 
			{
				TextTurnRestTime.TextMin.text = "0";
				TextTurnRestTime.TextSecTens.text = "0";
				TextTurnRestTime.TextSecOnes.text = "0";

				isTimerStartFlag = false;
				nextTurnFlag = false;

				Debug.Log ("Next Turn.");
				DialogNextTurn.BaseInfo.gameObjectElement.SetActive (true);
				// The click listener is attached only after the dialog's Animator has finished, so
				// the button has no effect while the dialog is still animating in.
				StartCoroutine(addActionToAnimatorEnd(DialogNextTurn.BaseInfo.gameObjectElement.GetComponent<Animator> (), delegate() {
					DialogNextTurn.ButtonNextInfo.ButtonElement.onClick.AddListener(
						delegate
						{
							AudioManager.Play( "se_sys_menu_entr" );

							DialogNextTurn.BaseInfo.TextTitle.text = getLang("TXT_NOWLOADING" );
							DialogNextTurn.BaseInfo.TextDescription.text = string.Empty;

							// Setting isTurnEnd makes the turn_end call skip the loading overlay,
							// because the dialog itself now shows the loading text. Removing the
							// listeners means a second tap cannot queue another request.
							this.isTurnEnd = true;
							DialogNextTurn.ButtonNextInfo.ButtonElement.onClick.RemoveAllListeners();
							StartCoroutine( waitAction( delegate(){
								applyData("api/guild/event/warship_combat/turn_end");
							}, jumpWaitMsec));
						}
						);
				}));
			}
		}

		/// <summary>
		/// uri is relative and resolved through NetworkManager.GetUri. isInit, isGetVehicle and
		/// isCombatLog choose which parse methods the reply goes through.
		/// </summary>
		public void applyData( string uri, Dictionary<string, string> postDataDict = null, bool isGetVehicle = false, bool isInit = false , bool isCombatLog = false)
		{
			if ( this.isTurnEnd == false && isTurnStart == false )
			{
				if ( isLocalLoading )
				{
					this.GameObjectLoading.SetActive ( true );
				}
				else
				{
					Controller.StartProcessing();
					Controller.OnBackPressed += delegate(){
						Controller.ConfirmToQuit ();
					};
				}
			}

			// Success判定
			bool isSuccess = true;

			// These four keys are always sent from the current state. postDataDict entries with
			// the same key are skipped, so a caller cannot override them. Example: posting turn=5
			// and x=1 sends turn=nowTurn plus x=1.
			Dictionary<string, string> newDictionary = new Dictionary<string, string>
			{
				{ "version", this.nowVersion.ToString() }
				, { "division", this.nowDivision.ToString() }
				, { "section", this.nowSection.ToString() }
				, { "turn", this.nowTurn.ToString() }
			};

			if ( postDataDict != null )
			{
				foreach ( KeyValuePair<string, string> keyAndValue in postDataDict )
				{
					if ( !newDictionary.ContainsKey( keyAndValue.Key ) )
					{
						newDictionary.Add(keyAndValue.Key, keyAndValue.Value);
					}
				}
			}

			NetworkManagerSecured.Instance.Request( NetworkManager.GetUri( uri ), newDictionary, delegate(int id, WWW www)
				                                        {
					IDictionary iDictionary = null;
					// An empty body, or JSON that is not an object, leaves iDictionary null and
					// leads to the generic communication error dialog in the else branch.
					if ( string.IsNullOrEmpty( www.text ) == false )
					{
						iDictionary = Json.Deserialize( www.text ) as IDictionary;
					}
					if ( iDictionary != null )
					{

						bool isError = false;
						string errorMessage = string.Empty;

						// code is only checked when it parsed as a long, which is how MiniJSON
						// returns integers. Any value of 300 or more counts as an error, so 200
						// passes and 400 fails. message is used as a localization key, with the
						// communication error text as the fallback.
						if ( iDictionary.Contains( "code" ) && iDictionary["code"] is long )
						{
							long codeInt = Convert.ToInt32( iDictionary["code"] );

							if ( codeInt >= 300 )
							{
								isError = true;
							}
							if ( iDictionary.Contains( "message" ) && iDictionary["message"] is string )
							{
								errorMessage = Convert.ToString( iDictionary["message"] );
							}
						}
						if ( isError )
						{
							this.createErrorDialog();
							this.systemErrorDialog.Detail = LocalizationManager.Instance.GetValue( errorMessage, false, LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION" ) );
							this.systemErrorDialog.Show();
						}
						else
						{
							// A non-empty jump_other navigates away and returns at once. That
							// skips the loading teardown and the isInitEnd assignment for this
							// reply.
							if ( iDictionary.Contains( "jump_other" ) )
							{
								string jumpOtherUri = Convert.ToString( iDictionary["jump_other"] );
								Debug.Log ( "jumpOtherUri:" + jumpOtherUri );

								if ( jumpOtherUri != string.Empty)
								{
									Controller.LoadUrl( NetworkManager.GetUri( jumpOtherUri ), null , true );
									return;
								}
							}

							// A false is_success does not stop the data below from being applied.
							// The failure dialog opens only after the loading UI has been torn
							// down.
							if ( iDictionary.Contains( "is_success" ) )
							{
								isSuccess = Convert.ToBoolean( iDictionary["is_success"] );
							}

							// On the first is_turn_begin, the battle prefab is instantiated and
							// its canvas is marked dirty. ReadyBattle receives this component,
							// then startBattle runs. The early return leaves the loading UI and
							// the flags as they are.
							if ( !this.isTransition && iDictionary.Contains( "is_turn_begin" ) && Convert.ToBoolean( iDictionary["is_turn_begin"] ) == true )
							{
								this.isTransition = true;
								GameObject battleManager = Instantiate( Resources.Load( "Prefab/WarshipCombat/Battle/WarshipCombatBattle" ) ) as GameObject;

								Controller.SetCanvasDirty( battleManager.GetComponent<WarshipCombatBattleUiManager>().Canvas );
								battleManager.GetComponent<WarshipCombatBattleManager>().ReadyBattle( this );

								StartCoroutine(
									startBattle( battleManager )
										);
								return;
							}

							// The parse order is init, update, vehicle, combat log, popup. A
							// combat-log request skips update and popup parsing and only fills the
							// combat log dialog.
							if ( isInit )
							{
								this.parseAndApplyInitData( iDictionary );
							}
							if ( !isCombatLog )
							{
								this.parseAndApplyUpdateData( iDictionary );
							}
							if ( isGetVehicle )
							{
								this.parseAndApplyVehicleData( iDictionary );
							}
							if ( isCombatLog )
							{
								this.applyDialogCombatLog( iDictionary );
							}
							if ( !isCombatLog )
							{
								this.parseAndApplyPopupData( iDictionary );
							}
						}
					}
					else
					{
						this.createErrorDialog();
						this.systemErrorDialog.Detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION" );
						this.systemErrorDialog.Show();
					}

					if ( this.isTurnEnd == false && isTurnStart == false )
					{
						if ( this.isLocalLoading )
						{
							GameObjectLoading.GetComponent<Animator>().Play( "LoadingEnd" );

							Debug.Log( "LoadingEnd" );

							StartCoroutine( 
								unsetActiveToAnimatorEnd ( GameObjectLoading.GetComponent<Animator>(), null )
							);
						}
						else
						{
							// Restoring isLocalLoading here means the Controller processing
							// indicator is used for only one request; the next call goes back to
							// the overlay.
							Controller.EndProcessing ();
							if ( GameObjectLoading != null )
							{
								this.isLocalLoading = true;
							}
						}
					}
					else
					{
						// The closing animation is started once, guarded by isStart. Both flags
						// are then cleared so later requests show the normal loading UI again.
						if ( this.isStart )
						{
							UnityAction localUnityAction = delegate() {
								Debug.Log ( "TurnStartEnd" );
								GameObjectTurnStart.GetComponent<Animator> ().Play ( "TurnStartEnd" );
							};

							StartCoroutine(
								unsetActiveToAnimatorStart ( GameObjectTurnStart.GetComponent<Animator>(), localUnityAction )
								);
							this.isStart = false;
						}
						this.isTurnEnd = false;
						this.isTurnStart = false;
					}

					// The failure dialog has a single OK button, which loads the warship combat
					// top page. If openCommonDialog returns false, only a warning is logged.
					if ( !isSuccess )
					{
						UnityAction okLocalUnityAction = delegate 
						{
							Controller.LoadUrl( NetworkManager.GetUri( "guild/event/warship_combat/top" ), null , true );
						};

						Dictionary<string, System.Object> buttonSetting = new Dictionary<string, System.Object>{
							{ "text", this.getLang( "CAPS_OK" ) }
							, { "onClickAction", okLocalUnityAction }
						};
						List<Dictionary<string, System.Object>> buttonSettings = new List<Dictionary<string, System.Object>>{ buttonSetting };

						if ( !this.openCommonDialog( this.getLang( "CAPS_ERROR" ), this.getLang( "TXT_ERROR_OCCURED" ), buttonSettings ) )
						{
							Debug.LogWarning ( "openCommonDialog failed." );
						}
					}

					// 初期化完了通知を送る
					if ( isInit )
					{
						// Also set when the reply was an error code or a null body, because this
						// point is reached whenever the callback does not return early.
						this.isInitEnd = true;
					}
				}, delegate( int id )	// ステータス異常 (END TIME等)
				                                            {
					// This handler for a bad status only shows the error and tears down the UI
					// state, mirroring the success path. It never sets isInitEnd, so after a
					// failed init the countdown never opens the next-turn dialog.
					this.createErrorDialog();
					this.systemErrorDialog.Detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_NETWORK_COMMUNICATION" );
					this.systemErrorDialog.Show();

					if ( this.isTurnEnd == false && isTurnStart == false )
					{
						if ( this.isLocalLoading )
						{
							GameObjectLoading.GetComponent<Animator>().Play( "LoadingEnd" );
							StartCoroutine( 
								unsetActiveToAnimatorEnd ( GameObjectLoading.GetComponent<Animator>(), null )
							);
						}
						else
						{
							Controller.EndProcessing ();
						}
					}
					else
					{
						if ( this.isStart )
						{
							UnityAction localUnityAction = delegate() {
								Debug.Log ( "TurnStartEnd" );
								GameObjectTurnStart.GetComponent<Animator> ().Play ( "TurnStartEnd" );
							};

							StartCoroutine(
								unsetActiveToAnimatorStart ( GameObjectTurnStart.GetComponent<Animator>(), localUnityAction )
							);
							this.isStart = false;
						}
						this.isTurnEnd = false;
						this.isTurnStart = false;
					}
				}, delegate( int id ) // 通信タイムアウト
				                                            {
					// The timeout handler matches the status handler except for the timeout
					// message.
					this.createErrorDialog();
					this.systemErrorDialog.Detail = LocalizationManager.Instance.GetValue( "UNITY_CLIENT_ERROR_NETWORK_TIMEOUT" );
					this.systemErrorDialog.Show();

					if ( this.isTurnEnd == false && isTurnStart == false )
					{
						if ( this.isLocalLoading )
						{
							GameObjectLoading.GetComponent<Animator>().Play( "LoadingEnd" );
							StartCoroutine( 
								unsetActiveToAnimatorEnd ( GameObjectLoading.GetComponent<Animator>(), null )
							);
						}
						else
						{
							Controller.EndProcessing ();
						}
					}
					else
					{
						if ( this.isStart )
						{
							UnityAction localUnityAction = delegate() {
								Debug.Log ( "TurnStartEnd" );
								GameObjectTurnStart.GetComponent<Animator> ().Play ( "TurnStartEnd" );
							};

							StartCoroutine(
								unsetActiveToAnimatorStart ( GameObjectTurnStart.GetComponent<Animator>(), localUnityAction )
							);
							this.isStart = false;
						}
						this.isTurnEnd = false;
						this.isTurnStart = false;
					}
				}
			);
		}

		/// <summary>
		/// The dialog can't be cancelled and has two active buttons: OK loads the Opening scene,
		/// and Retry loads the home page. The neutral button is switched off. Once created, the
		/// dialog is returned as is.
		/// </summary>
		private void createErrorDialog()
		{
			if ( this.systemErrorDialog != null )
			{
				return;
			}
			this.systemErrorDialog = AlertDialog.Create();
			this.systemErrorDialog.Title = Localization.StringConsts.Error;
			this.systemErrorDialog.NegativeButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.OK, delegate
			{
				Controller.LoadScene( "Opening", null, true, false );
			} );
			this.systemErrorDialog.NeutralButtonSettings = new AlertDialog.ButtonSettings( false );
			this.systemErrorDialog.PositiveButtonSettings = new AlertDialog.ButtonSettings( true, Localization.StringConsts.Retry, delegate
			{
				Controller.LoadUrl( NetworkManager.GetUri( "home/home" ) );
			} );

			this.systemErrorDialog.Cancelable = false;
		}
	}
}
