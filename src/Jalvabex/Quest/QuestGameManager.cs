/* GameManager.cs
 * 
 * Revision History:
 *  2014/10/23 Ver.1.0.0
 */

using System.Collections;
using System.Collections.Generic;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Network;
using Jalvabex.Quest.Weapon;
using UnityEngine;

namespace Jalvabex.Quest
{
    /// <summary>
    /// Scene singleton. It loads the deck data, creates the scenario, log, result and resume
    /// helpers, and moves the game from Initializing to Playing to Finished. It then runs the
    /// result steps and, during play, the periodic resume saves.
    /// </summary>
    public class QuestGameManager : MonoBehaviour
    {
        /// <summary>
        /// Read-only shortcuts over Instance; they need the singleton to exist.
        /// </summary>
        public static class Util
        {
            public static bool IsWin
            {
                get { return Instance.battleState == BattleStateType.Win; }
            }

            public static bool IsDraw
            {
                get { return Instance.battleState == BattleStateType.Draw; }
            }

            public static bool IsLose
            {
                get { return Instance.battleState == BattleStateType.Lose; }
            }

            public static bool IsPlayingGame
            {
                get { return Instance.gameState == GameStateType.Playing; }
            }

            public static bool HasFinishedGame
            {
                get { return Instance.gameState == GameStateType.Finished; }
            }

            public static bool IsInitializingGame
            {
                get { return Instance.gameState == GameStateType.Initializing; }
            }

            public static bool IsErrorGame
            {
                get { return Instance.gameState == GameStateType.Error; }
            }

            public static bool HasFinishedBattle
            {
                // True for any decided result, meaning anything other than None.
                get { return IsWin || IsDraw || IsLose; }
            }
        }

        public enum GameStateType
        {
            Initializing,   // 初期化中
            Playing,        // ゲームプレイ中
            Error,          // エラー
            Finished,       // 戦闘終了
        }

        public enum BattleStateType
        {
            None,           // まだ勝ち負けが決まっていない
            Win,            // プレイヤーの勝利
            Draw,           // 引き分け
            Lose,           // プレイヤーの敗退
        }

        [SerializeField]
        private QuestGameData gameData;

        [SerializeField]
        private QuestBackground background;

        [SerializeField]
        private QuestGameUIManager uiManager;

        [SerializeField]
        private QuestStage stage;

        [SerializeField]
        private QuestPlayer player;

        [SerializeField]
        private QuestEnemy enemy;

        /// <summary>
        /// Set by the first Awake and cleared only by that same object's OnDestroy.
        /// </summary>
        private static QuestGameManager instance = null;
        private bool pause;
        private bool fastForwarding;
        private bool blackOutOnPause;

        // Login用
        private bool isLoginAuthorizing;

        private GameStateType gameState;
        private BattleStateType battleState;
        private QuestContainer container;
        private QuestEnemyScenario enemyScenario;
        private QuestPlayLog playLog;
        private QuestSendResult sendResult;
        private QuestResumePlay resumePlay;

        private Dictionary<string, string> urls;
        private Dictionary<string, string> messages;
        private Dictionary<string, string> security;
        private Dictionary<string, string> sound;

        /// <summary>
        /// Once a battle is decided, the result steps run in this order: flush the pooled log, wait
        /// for a click or a timeout, then wait for the log send before jumping to the result page.
        /// </summary>
        public enum FinishStep
        {
            SendPoolingLog,
            WaitResult,
            WaitSendPoolingLog,
        }
        private FinishStep finishStep;
        /// <summary>
        /// Counts unscaled seconds, so it advances even while a pause holds timeScale at 0.
        /// </summary>
        private float resultWaitTimer;

        /// <summary>
        /// The whole stage second of the last resume save; saves happen on multiples of 5 that are
        /// at least 5 seconds after it.
        /// </summary>
        private int resumePlaySaveTimer;

        //表示中フラグ
        private bool keepAlive = true;

        /// <summary>
        /// Time.timeScale while fast-forwarding; scaleNormal is used otherwise.
        /// </summary>
        private float scaleFastForwarding = 6.0f;
        private float scaleNormal = 1.0f;

        public static QuestGameManager Instance
        {
            get { return instance; }
        }

        protected bool UseToggleWhenFastForwarding
        {
            set
            {
                QuestGameUIManager.UseToggleWhenFastForwarding = value;
            }
        }

        protected Dictionary<string, string> Messages
        {
            get { return messages; }
            set { messages = value; }
        }

        protected Dictionary<string, string> Urls
        {
            get { return urls; }
            set { urls = value; }
        }

        protected Dictionary<string, string> Security
        {
            get { return security; }
            set { security = value; }
        }

        protected Dictionary<string, string> Sound
        {
            get { return sound; }
            set { sound = value; }
        }

        public QuestContainer Container
        {
            get { return container; }
            private set { container = value; }
        }

        public QuestEnemyScenario EnemyScenario
        {
            get { return enemyScenario; }
            private set { enemyScenario = value; }
        }

        public QuestPlayLog PlayLog
        {
            get { return playLog; }
            private set { playLog = value; }
        }

        public QuestSendResult SendResult
        {
            get { return sendResult; }
            private set { sendResult = value; }
        }

        public QuestResumePlay ResumePlay
        {
            get { return resumePlay; }
            private set { resumePlay = value; }
        }

        public QuestBackground Background
        {
            get { return background; }
        }

        public QuestGameUIManager UIManager
        {
            get { return uiManager; }
        }

        public QuestStage Stage
        {
            get { return stage; }
        }

        public QuestPlayer Player
        {
            get { return player; }
        }

        public QuestEnemy Enemy
        {
            get { return enemy; }
        }

        //ゲーム更新継続フラグプロパティ
        public bool KeepAlive
        {
            get { return keepAlive; }
            set { keepAlive = value; }
        }

        /// <summary>
        /// Setting FastForwarding or Pause applies the time scale at once.
        /// </summary>
        public bool FastForwarding
        {
            get { return fastForwarding; }
            set
            {
                fastForwarding = value;
                updateTimeScale();
            }
        }

        public float ScaleFastForwarding
        {
            get { return scaleFastForwarding; }
            set { scaleFastForwarding = value; }
        }

        public float ScaleNormal
        {
            get { return scaleNormal; }
            set { scaleNormal = value; }
        }

        public bool Pause
        {
            get { return pause; }
            set
            {
                pause = value;
                updateTimeScale();
            }
        }

        public bool BlackOutOnPause
        {
            get { return blackOutOnPause; }
            set { blackOutOnPause = value; }
        }

        public GameStateType GameState
        {
            get { return gameState; }
        }

        public BattleStateType BattleState
        {
            get { return battleState; }
            set
            {
                // Setting None only stores the value. Any result ends play in this order: the
                // state becomes Finished, the UI direction plays, the result parameters are stored
                // with the hash, and the resume data is deleted, so a reload does not resume the
                // decided battle. Then the result sound plays and the result steps restart at
                // SendPoolingLog. SendResult and ResumePlay are created in Start, so a result must
                // not be set before loading succeeds.
                battleState = value;

                if (value != BattleStateType.None)
                {
                    // 勝敗が決まったら終了状態に移行
                    gameState = GameStateType.Finished;

                    QuestGameUIManager.PlayDirection(value);

                    SendResult.SetResultParamater(Hash);
                    ResumePlay.DeleteData();

                    playSoundBattleState(value);

                    finishStep = FinishStep.SendPoolingLog;
                }
            }
        }

        public string Hash
        {
            get { return getHash(); }
        }

        public string ResultUrl
        {
            get { return getResultUrl(); }
        }

        public string GetMessage(string key)
        {
            // Returns null when no message table is loaded or the key is missing.
            return messages != null && messages.ContainsKey(key) ? messages[key] : null;
        }

        /// <summary>
        /// ログイン認証(アクセス直後に呼出)
        /// </summary>
        public void LoginAuthorize()
        {
            if (!keepAlive)
            {
                return;
            }

            // Runs only during Playing or Finished; otherwise nothing happens.
            if (!Util.IsPlayingGame && !Util.HasFinishedGame)
            {
                return;
            }

            var spinner = Jalvabex.Apps.SpinnerDialog.Create();
            spinner.Show();

            // Saves the current pause, pauses the game, and sets isLoginAuthorizing, which also
            // holds the result steps in Update. The login callback restores both.
            bool pauseTmp = pause;
            isLoginAuthorizing = true;
            Pause = true;

            Login.LoginBase.GetInstance<Login.LoginAuthorize>().Execute("ql", () =>
            {
                //取得したセッションIDをクイズ中継続的に取得するwwwurlにセット
                if (urls != null)
                {
                    // Each stored URL gets the session and user IDs added or updated. The new
                    // values go into a copy, so the dictionary being enumerated is left unchanged
                    // until the loop ends.
                    var urlsTmp = new Dictionary<string, string>(urls);

                    //テーブル値更新
                    foreach (var url in urls)
                    {
                        urlsTmp[url.Key] = NetworkUtility.AddOrUpdateSessionIDAndUserID(url.Value);
                    }

                    //urls更新
                    urls = urlsTmp;
                }

                if (spinner != null)
                {
                    spinner.Dismiss();
                }

                isLoginAuthorizing = false;
                Pause = pauseTmp;
            }, false);
        }
        
        private void updateTimeScale()
        {
            // Pause wins over fast-forward. Paused gives 0; otherwise fast-forwarding gives 6 with
            // the default scales; otherwise the result is 1.
            Time.timeScale = Pause ? 0.0f : FastForwarding ? scaleFastForwarding : scaleNormal;
        }

        private string getHash()
        {
            // Returns an empty string when there is no security table, no Hash key, or a null
            // value.
            return security != null && security.ContainsKey("Hash") && security["Hash"] != null ? security["Hash"] : string.Empty;
        }

        private string getBGM()
        {
            return sound != null && sound.ContainsKey("BGM") && sound["BGM"] != null ? sound["BGM"] : string.Empty;
        }

        private string getResultUrl()
        {
            // Without a Result URL, falls back to the home page URI.
            return urls != null && urls.ContainsKey("Result") && urls["Result"] != null ? urls["Result"] : NetworkManager.GetUri("home/home");
        }

        private void playSoundBattleState(BattleStateType value)
        {
            // Win and Lose play a track at once and delayed effects through coroutines; Draw plays
            // nothing.
            switch (value)
            {
                case BattleStateType.Win:
                    QuestSound.PlaySound("bg_new_hope_2");
                    StartCoroutine(QuestSound.PlaySoundAsync("se_battle_win", 0.5f));
                    StartCoroutine(QuestSound.PlaySoundAsync("se_battle_win_kiran", 1.5f));
                    break;
                case BattleStateType.Lose:
                    QuestSound.PlaySound("bg_carbon_freeze_2");
                    StartCoroutine(QuestSound.PlaySoundAsync("se_battle_lose_letter", 1.0f));
                    break;
                default:
                    break;
            }
        }

        private void Awake()
        {
            // Later copies destroy themselves and leave the first instance in place; OnDestroy
            // ignores them.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
        }

        private IEnumerator Start()
        {
            Application.targetFrameRate = gameData.TargetFps;
            Controller.SetContentArea(true, true);

            // Applies the initial scale before loading, which is 1 with the default flags.
            updateTimeScale();

            Dictionary<string, object> gameDictionary = null;

            QuestGameUIManager.Initialize();
            WeaponManager.Initialize();

            Controller.StartProcessing();

            NetworkManager.RequestHttp(gameData.Api, NetworkManager.GetUri(gameData.Api), null, 60);

            // Polls the request once per frame while it is in Access. Finishing with empty text,
            // or any other status, leaves gameDictionary null and leads to the error branch.
            while (true)
            {
                NetworkManager.Status currentStatus = NetworkManager.CheckWwwAccessMode(gameData.Api);
                if (currentStatus == NetworkManager.Status.Finished)
                {
                    string json = NetworkManager.GetWwwData(gameData.Api).text;
                    if (string.IsNullOrEmpty(json))
                        break;

                    // A response that is not a JSON object also yields null here.
                    gameDictionary = MiniJSON.Json.Deserialize(NetworkManager.GetWwwData(gameData.Api).text) as Dictionary<string, object>;
                    break;
                }
                else if (currentStatus == NetworkManager.Status.Access)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }

            // The request is reset on every path once polling ends.
            NetworkManager.ResetRequest(gameData.Api);

            // A response carrying a code or message key counts as a server error, the same as a
            // missing response.
            if (gameDictionary != null && !gameDictionary.ContainsKey("code") && !gameDictionary.ContainsKey("message"))
            {
                // Fresh helpers are created on every successful load, before SetProperties is
                // given the response.
                Container = new QuestContainer();
                EnemyScenario = new QuestEnemyScenario();
                PlayLog = new QuestPlayLog();
                SendResult = new QuestSendResult();
                ResumePlay = new QuestResumePlay();
                yield return null;

                QuestUtil.SetProperties(this, gameDictionary, true);

                // When ResendResultParamater returns true, scenario setup, resume loading, the BGM
                // and the start log are all skipped, though the state still becomes Playing.
                bool didResendResult = SendResult.ResendResultParamater(Hash);
                if (!didResendResult)
                {
                    // Lane controllers are rebuilt here, before the resume data is loaded;
                    // InitScenario discards any lane progress set earlier.
                    EnemyScenario.InitScenario();

                    ResumePlay.LoadResumeData();
                    if (ResumePlay.ReflectResumeData(null))
                    {
                        // A resumed game seeds the save timer with the restored stage time, so the
                        // next save comes on a later multiple of 5.
                        resumePlaySaveTimer = (int)Stage.StageElapsedTime;

                        Instance.PlayLog.Pool(QuestPlayLog.LogLevel.System, new Dictionary<string, string>() {
                            { "i", "gr" }
                        });
                    }
                }

                yield return null;
                yield return StartCoroutine(QuestCard.ApplyTextures(this));
                yield return StartCoroutine(QuestBackground.ApplyBackgroundTexture());

                // Playing is set only after the textures are applied; until then this Update and
                // the enemy's Update do nothing.
                gameState = GameStateType.Playing;

                if (!didResendResult)
                {
                    QuestSound.PlaySound(getBGM());
                    
                    Instance.PlayLog.Pool(QuestPlayLog.LogLevel.System, new Dictionary<string, string>() {
                        { "i", "gs" }
                    });
                }
            }
            else
            {
                // On failure gameState stays Initializing, so Update never runs the play or result
                // logic.
                Controller.OnError(Controller.ErrorType.NetworkCommunication);

                string code = gameDictionary != null && gameDictionary.ContainsKey("code") ? gameDictionary["code"].ToString() : "null";
                string message = gameDictionary != null && gameDictionary.ContainsKey("message") ? gameDictionary["message"].ToString() : "null";
                Debug.LogError(gameDictionary == null ? "Game Dictionary is null." : string.Format("Code: {0}, Message: {1}", code, message));
            }

            // Both branches call EndProcessing and fade out the top layer.
            Controller.EndProcessing();

            QuestGameUIManager.PlayTopLayerEffect(QuestGameUIManager.TopLayerEffectType.FadeOut);
        }

        void Update()
        {
            if (!Util.IsPlayingGame && !Util.HasFinishedGame)
                return;

            // The result steps pause while login authorisation runs.
            if (Util.HasFinishedBattle && !isLoginAuthorizing)
            {
            	// リザルト系
                switch (finishStep)
                {
                    case FinishStep.SendPoolingLog:
                        // The pooled log is flushed once, and then the wait timer starts.
                        Instance.PlayLog.FinishSendPoolingLog();
                        resultWaitTimer = 0.0f;
                        finishStep = FinishStep.WaitResult;
                        break;
                    case FinishStep.WaitResult:
                        // Clicks count only after 1.5 s, and the step moves on by itself after 5
                        // s. A click at 1.0 s is ignored, a click at 2.0 s advances, and with no
                        // click it advances on the first frame past 5.0 s.
                        if (resultWaitTimer > 1.5f)
                        {
                            if (Input.GetMouseButtonDown(0) || resultWaitTimer > 5.0f)
                            {
                                finishStep = FinishStep.WaitSendPoolingLog;
                            }
                        }
                        resultWaitTimer += Time.unscaledDeltaTime;
                        break;
                    case FinishStep.WaitSendPoolingLog:
                        if (Instance.PlayLog.EndFinishSend)
                        {
                            // The result page is opened only after the log send has finished.
                            SendResult.JumpResultPage(SendResult.GetResultParamater(Hash));
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (!Util.HasFinishedBattle)
            {
                // リザルトもロード再生もせずプレイ中
                int sec = (int)Stage.StageElapsedTime;
                // Saves on stage seconds that are multiples of 5 and at least 5 after the last
                // save, so several frames within the same second save only once. Starting from 0,
                // saves happen at 5 and 10. After resuming at 12, the next save is at 20, since 17
                // is not a multiple of 5.
                if (sec >= resumePlaySaveTimer + 5 && (sec / 5) * 5 == sec)
                {
                    ResumePlay.SaveResumeData();
                    resumePlaySaveTimer = sec;
                }
            }
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the singleton and resets the request.
            if (instance != this)
                return;

            instance = null;

            // Resets the load request, which also covers destruction while Start is still polling.
            NetworkManager.ResetRequest(gameData.Api);
        }
    }
}
