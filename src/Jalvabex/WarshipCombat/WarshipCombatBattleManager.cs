/*
 * Runs the single battle instance from loading to start. ReadyBattle raises the object and hides
 * its canvas and camera, then starts Initialize. Initialize first has the params component fetch
 * the server JSON. Only if that succeeds does it start the sound, image, turn, game and UI
 * components in that order, wait for images to load, and set the ready flag. StartBattle then
 * locks the shared header and footer buttons, shows the battle at the origin, plays the configured
 * music and starts the game. OnDestroy unlocks the buttons again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Localizations;
using MiniJSON;
using USnd;

namespace Jalvabex.WarshipCombat
{
	[RequireComponent(typeof(WarshipCombatBattleParams))]
	[RequireComponent(typeof(WarshipCombatBattleBackground))]
	[RequireComponent(typeof(WarshipCombatBattleSound))]
	[RequireComponent(typeof(WarshipCombatBattleImage))]
	[RequireComponent(typeof(WarshipCombatBattleTurnAction))]
	[RequireComponent(typeof(WarshipCombatBattleGameManager))]
	[RequireComponent(typeof(WarshipCombatBattleUiManager))]
	public class WarshipCombatBattleManager : MonoBehaviour
	{
		/// <summary>
		/// 戦艦バトルマネージャーのインスタンス
		/// </summary>
		private static WarshipCombatBattleManager instance = null;

		public static WarshipCombatBattleManager Instance => instance;

		public WarshipCombat wcUi { get; private set; }
		public WarshipCombatBattleGameManager wcGameManager { get; private set; }
		public WarshipCombatBattleParams wcParams { get; private set; }
		public WarshipCombatBattleUiManager wcUiManager { get; private set; }
		public WarshipCombatBattleTurnAction wcTurnAction { get; private set; }
		public WarshipCombatBattleImage wcImage { get; private set; }
		public WarshipCombatBattleSound wcSound { get; private set; }
		public WarshipCombatBattleBackground wcBackground { get; private set; }

		/// <summary>
		/// Set true only at the very end of Initialize, after images finish loading; StartBattle
		/// refuses to run until then.
		/// </summary>
		[SerializeField]
		bool isGameReady = false;

		public GameObject CanvasObj;
		public GameObject CameraObj;

		public IEnumerator Initialize()
		{

			wcParams = GetComponent<WarshipCombatBattleParams>();

			yield return StartCoroutine(wcParams.Initialize());

			// If communication fails, the other component references stay unassigned and
			// isGameReady stays false; the params error dialog's Retry button starts this
			// coroutine again.
			if (!wcParams.isCommunicationSuccess)
			{
				yield break;
			}

			Debug.Log("<color=lime>COMMUNICATION SUCCESS</color>");

			wcSound = GetComponent<WarshipCombatBattleSound>();
			wcImage = GetComponent<WarshipCombatBattleImage>();
			wcGameManager = GetComponent<WarshipCombatBattleGameManager>();
			wcUiManager = GetComponent<WarshipCombatBattleUiManager>();
			wcTurnAction = GetComponent<WarshipCombatBattleTurnAction>();

			//音の初期化
			wcSound.Initialize();

			//画像の初期化
			wcImage.Initialize();

			wcTurnAction.Initialize();

			//ゲームの初期化
			wcGameManager.Initialize();

			//UIの初期化
			wcUiManager.Initialize();

			// Checks once per frame until the image component reports its loading is done.
			while (!wcImage.IsLoadComplete())
			{
				yield return 0;
			}

			isGameReady = true;

			yield break;
		}

		public bool isReady()
		{
			return isGameReady;
		}

		public void StartBattle()
		{
			// Calls made before Initialize completes are ignored, so callers poll isReady first.
			if (!isGameReady)
			{
				return;
			}

			var headerButtonSetting = Controller.Header.ButtonSettings;
			var footerButtonSetting = Controller.Footer.ButtonSettings;

			foreach (var item in headerButtonSetting)
			{
				item.Button.interactable = false;
			}
			foreach (var item in footerButtonSetting)
			{
				// The fourth footer button stays usable during battle; OnDestroy later re-enables
				// every button, this one included.
				if (item == footerButtonSetting[3])
					continue;

				item.Button.interactable = false;


			}

			CanvasObj.SetActive(true);
			CameraObj.SetActive(true);
			// Brings the object back from the height set by ReadyBattle.
			transform.position = Vector3.zero;

			//音の再生
			if (WarshipCombatBattleParams.VariableDic.Contains("music_file"))
            {
				WarshipCombatBattleSound.Play(WarshipCombatBattleParams.VariableDic["music_file"].ToString());
			}

			//ゲーム開始
			wcGameManager.GameStart();
		}

		public void ReadyBattle(WarshipCombat wc = null)
		{
			wcUi = wc;

			// Raises the object 1500 units while it loads; StartBattle moves it back to the
			// origin.
			transform.position = new Vector3(0, 1500, 0);

			// The coroutine runs up to its first yield right away, and only then are the canvas
			// and camera hidden below.
			StartCoroutine(Initialize());

			CanvasObj.SetActive(false);
			CameraObj.SetActive(false);
		}

		private void Awake()
		{
			// The first instance registers itself. Any later one removes only its own component
			// and leaves the first one registered.
			if (instance == null)
			{
				instance = this;
				Debug.Log("WarshipCombatBattleManager Create Instance");
			}
			else
			{
				Debug.Log("WarshipCombatBattleManager Destroy Instance");
				Destroy(this);
			}
		}

		void OnDestroy()
		{
			Debug.Log("WCBM DESTROY");
			// Only the registered instance restores the header and footer buttons and clears the
			// static reference.
			if (instance != this)
			{
				return;
			}
			var headerButtonSetting = Controller.Header.ButtonSettings;
			var footerButtonSetting = Controller.Footer.ButtonSettings;

			foreach (var item in headerButtonSetting)
			{
				item.Button.interactable = true;
			}
			foreach (var item in footerButtonSetting)
			{
				item.Button.interactable = true;
			}

			instance = null;
		}
	}
}
