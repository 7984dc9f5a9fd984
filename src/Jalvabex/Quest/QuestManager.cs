/*
 * Runs one quest battle as a scene singleton. Start waits for the Controller, fetches the battle
 * data over HTTP, spawns the stage, player, enemy and background prefabs, applies the response to
 * its own properties by reflection, and on success switches to Playing. Other quest code reaches
 * the shared state through static properties that read and write the single registered instance.
 * Setting BattleState to a finished value ends the battle, plays the closing direction and sounds,
 * and builds and saves the result parameters. Update then waits for a tap or a timeout and sends
 * those parameters to the result page. At startup, a saved result whose hash matches the newly
 * loaded data is resent instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVABEX.App;
using JALVABEX.Core;
using JALVABEX.Quest.Weapon;

namespace JALVABEX.Quest
{
    public class QuestManager : MonoBehaviour
    {
        // URL
        private const string URL_MAIN_GAME_API = "api/quest/line/load_deck";

        // Resource
        private const string RESOURCE_STAGE = "Prefab/Quest/Stage";
        private const string RESOURCE_PLAYER = "Prefab/Quest/Player";
        private const string RESOURCE_ENEMY = "Prefab/Quest/Enemy";
        private const string RESOURCE_BACKGROUND = "Prefab/Quest/Background";

        // 30 FPS
        public const int FPS = 30;

		// 終了後にタップして表示する時間
		private const float RESULT_WAIT_SECOND = 1.5f;

		// 終了後に自動で遷移する時間
		private const float RESULT_JUMP_SECOND = 31.5f;

        ///
        /// 対戦結果のキー
        ///
        private const string RESULT_HASH_KEY = "h";                 // ハッシュ値
        private const string RESULT_BATTLESTATE_KEY = "bs";         // 対戦結果

		/// <summary>
		/// These strings are written under the battle-state key of the result dictionary. They
		/// mirror the numeric values of Win, Draw and Lose in BattleStateType, but they are
		/// separate constants, so changing one does not change the other.
		/// </summary>
		private const string RESULT_BATTLESTATE_VAL_WIN  = "1";		// 対戦結果がWIN
		private const string RESULT_BATTLESTATE_VAL_DRAW = "2";      // 対戦結果がDRAW
		private const string RESULT_BATTLESTATE_VAL_LOSE = "3";		// 対戦結果がLOSE

        private const string RESULT_CONTAINER_GOLD_KEY = "cg";      // 勝利時の金コインの獲得上限値
        private const string RESULT_CONTAINER_SILVER_KEY = "cs";    // 勝利時の銀コインの獲得上限値
        private const string RESULT_CONTAINER_BRONZE_KEY = "cb";    // 勝利時の銅コインの獲得上限値

        private const string RESULT_DESTROYCARD_KEY = "dc";         // 破壊したカード数

        // シングルトンなインスタンス
        private static QuestManager instance;

        // ポーズ状態
        private bool pause;

		// 早送り状態
		private bool fastForwarding;

		// ポーズ時のブラックアウト状態
		private bool blackOutOnPause;

        // QuestUIManager
        private GameObject gameObjectQuestUIManager;

        // QuestStage
        private QuestStage stage;

        // QuestPlayer
        private QuestPlayer player;

        // QuestEnemy
        private QuestEnemy enemy;

        // QuestBackground
        private QuestBackground background;

        // QuestContainer
        private QuestContainer container;

        // ゲーム状態
        private GameStateType gameState;

        // 対戦結果
        private BattleStateType battleState;

        // URL情報
        private Dictionary<string, string> urls;

        // メッセージ情報
        private Dictionary<string, string> messages;

        // セキュリティ情報
        private Dictionary<string, string> security;

        // サウンド情報
        private Dictionary<string, string> sound;

		// 早送りの倍率
		private float scaleFastForwarding = 6.0f;

		// 通常の倍率
		private float scaleNormal = 1.0f;

		// 戦闘終了までの経過時間
		private float battleFinishedTime = 0.0f;

        // 対戦結果パラメータを保持しておく
        private Dictionary<string, string> resultParam = new Dictionary<string, string>();

        // 対戦結果
        public enum BattleStateType
        {
            /// <summary>
            /// None is the only value that does not end the battle; IsBattleFinished is true for
            /// the other three.
            /// </summary>
            None = 0,   // 結果なし
            Win  = 1,   // 勝利
            Draw = 2,   // 引き分け
            Lose = 3,   // 敗北
        };

        // ゲーム状態
        public enum GameStateType
        {
            /// <summary>
            /// Start sets Initializing first and sets Playing only on the success path, after every
            /// load step; BattleState's setter switches to Finished.
            /// </summary>
            Initializing = 0,   // 初期化中
            Playing      = 1,   // プレイ中
            Error        = 2,   // エラー
            Finished     = 3    // 終了
        };

        /// <summary>
        /// クリックを常ON状態にする設定.
        /// Quest実行時のみON になるコンポーネントなので ここで設定できる.
        /// </summary>
        protected static bool UseToggleWhenFastForwarding
        {
            set { QuestUIManager.UseToggleWhenFastForwarding = value; }
        }

        // プロパティ
        protected static QuestBackground Background
        {
            // Each static property below reads and writes through the registered singleton, so
            // touching any of them before Awake or after OnDestroy dereferences a null instance
            // and throws.
            get { return QuestManager.instance.background; }
            set { QuestManager.instance.background = value; }
        }

        protected static Dictionary<string, string> Messages
        {
            get { return QuestManager.instance.messages; }
            set { QuestManager.instance.messages = value; }
        }

        protected static Dictionary<string, string> Urls
        {
            get { return QuestManager.instance.urls; }
            set { QuestManager.instance.urls = value; }
        }

        protected static Dictionary<string, string> Security
        {
            get { return QuestManager.instance.security; }
            set { QuestManager.instance.security = value; }
        }

        protected static Dictionary<string, string> Sound
        {
            get { return QuestManager.instance.sound; }
            set { QuestManager.instance.sound = value; }
        }

        // パブリックプロパティ(getter のみ)
        public static QuestStage Stage
        {
            get { return QuestManager.instance.stage; }
            private set { QuestManager.instance.stage = value; }
        }

        public static QuestPlayer Player
        {
            get { return QuestManager.instance.player; }
            private set { QuestManager.instance.player = value; }
        }

        public static QuestEnemy Enemy
        {
            get { return QuestManager.instance.enemy; }
            private set { QuestManager.instance.enemy = value; }
        }

        public static QuestContainer Container
        {
            get { return QuestManager.instance.container; }
            private set { QuestManager.instance.container = value; }
        }

        public static GameStateType GameState
        {
            get { return QuestManager.instance.gameState; }
            private  set { QuestManager.instance.gameState = value; }
        }

        public static BattleStateType BattleState
        {
            get { return QuestManager.instance.battleState; }
            set
            {
                // The value is stored first so that IsWin, IsDraw and IsLose already report the
                // new result while setResultParamater builds the result dictionary below.
                QuestManager.instance.battleState = value;
                // Setting None only stores the value; that is how Start resets the state without
                // triggering the end-of-battle steps.
                if (value != BattleStateType.None)
                {
                    GameState = GameStateType.Finished;

                    // 終了ディレクションを再生する
                    QuestUIManager.PlayDirection(value);

                    // 結果パラメータを保持する
                    QuestManager.instance.setResultParamater();

                    // The win and lose sounds start last, after the result parameters have been
                    // saved and the result timer reset.
                    QuestManager.instance.playSoundBattleState(value);
                }
            }
        }

        public static float ScaleFastForwarding
        {
            get { return QuestManager.instance.scaleFastForwarding; }
            private set { QuestManager.instance.scaleFastForwarding = value; }
        }

        public static float ScaleNormal
        {
            get { return QuestManager.instance.scaleNormal; }
            private set { QuestManager.instance.scaleNormal = value; }
        }

		// プロパティ
		public static bool FastForwarding
		{
			get { return QuestManager.instance.fastForwarding; }
			set
			{
				QuestManager.instance.fastForwarding = value;
				// Pause takes priority: while paused the time scale stays 0 whatever fast-forward
				// is set to; otherwise it is 6.0 when fast-forwarding and 1.0 normally, with the
				// default scale fields.
				Time.timeScale = Pause ? 0.0f : value ? ScaleFastForwarding : ScaleNormal;
			}
		}

		/// <summary>
		/// ポーズプロパティ.
		/// </summary>
		public static bool Pause
		{
			get { return QuestManager.instance.pause; }
			set
			{
				QuestManager.instance.pause = value;
				// Unpausing restores the scale from the current fast-forward flag; for example,
				// pausing and then unpausing while fast-forwarding gives 0 and then 6.0, so either
				// setter leaves timeScale matching both flags.
				Time.timeScale = value ? 0.0f : FastForwarding ? ScaleFastForwarding : ScaleNormal;
			}
		}

		public static bool BlackOutOnPause
		{
			get { return QuestManager.instance.blackOutOnPause; }
			private set { QuestManager.instance.blackOutOnPause = value; }
		}

        // パブリックプロパティ(getter)
        public static bool IsWin
        {
            get { return BattleState == BattleStateType.Win; }
        }

        public static bool IsDraw
        {
            get { return BattleState == BattleStateType.Draw; }
        }

        public static bool IsLose
        {
            get { return BattleState == BattleStateType.Lose; }
        }

        // パブリックプロパティ
        public static bool IsBattleFinished
        {
            // False while BattleState is None, which is the state Start sets before the battle
            // data is loaded.
            get { return IsWin || IsDraw || IsLose; }
        }

        /// <summary>
        /// メッセージ情報を取得する
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>メッセージ</returns>
        public static string GetMessage(string key)
        {
            // Returns null both when the message table was never filled and when the key is
            // missing, so callers must handle null.
            return (Messages != null && Messages.ContainsKey(key)) ? Messages[key] : null;
        }

        /// <summary>
        /// Copies values from a parsed JSON dictionary onto properties of obj by reflection. For
        /// each key it looks up a property of that name with the chosen binding flags and skips
        /// keys with no match. It then converts the value according to the property type: primitive
        /// or string, Dictionary or List of primitives, nested object, or array of objects. Values
        /// of other shapes are ignored and leave the property unchanged.
        /// </summary>
        private void setProperties(object obj, Dictionary<string, object> questObjectDictionary, bool searchNonPublics = false)
        {
            if (obj == null || questObjectDictionary == null)
            {
                return;
            }

            foreach (string key in questObjectDictionary.Keys)
            {
                // NonPublic is added only when the caller asks for it; the recursive calls below
                // use the default false, so nested objects are filled through public properties
                // only.
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.SetProperty;
                if (searchNonPublics)
                {
                    flags |= System.Reflection.BindingFlags.NonPublic;
                }

                System.Type type = obj.GetType();
                System.Reflection.PropertyInfo        prop   = type.GetProperty(key, flags);
                if (prop == null)
                {
                    continue;
                }

                System.Type propType   = prop.PropertyType;
                object      dicValue   = questObjectDictionary[key];

                // Scalar properties take only scalar values, and Convert.ChangeType adapts the
                // numeric type; for example, a long 5 becomes int 5 for an int property. A null or
                // nested value leaves the property as it was.
                if (propType.IsPrimitive || propType == typeof(string))
                {
                    if (dicValue != null &&
                        (dicValue.GetType().IsPrimitive || dicValue.GetType() == typeof(string)))
                    {
                        prop.SetValue(obj, System.Convert.ChangeType(dicValue, propType), null);
                    }
                }
                else if (propType.IsGenericType)
                {
                    // A generic property is handled as a dictionary only when the JSON value is
                    // itself an object. Its entries are copied into a fresh instance of the
                    // property type, which replaces the old value.
                    if (typeof(Dictionary<,>).IsAssignableFrom(propType.GetGenericTypeDefinition()) &&
                        dicValue is Dictionary<string, object>)
                    {     

                        Dictionary<string, object> questDictionary = dicValue as Dictionary<string, object>;

                        System.Type[] genericArgs = propType.GetGenericArguments();
                        if (genericArgs == null || genericArgs.Length != 2)
                        {
                            return;
                        }

                        System.Type keyType   = genericArgs[0];
                        System.Type valueType = genericArgs[1];

                        if (keyType.IsPrimitive || keyType == typeof(string))
                        {
                            // 形式： dictionary< primitive, primitive > or dictionary< primitive, string >
                            if (valueType.IsPrimitive || valueType == typeof(string))
                            {
                                object instance = System.Activator.CreateInstance(propType);
                                System.Type itype = instance.GetType();
                                System.Reflection.MethodInfo method = itype.GetMethod("Add");

                                foreach (string questKey in questDictionary.Keys)
                                {
                                    object questValue = questDictionary[questKey];
                                    if (questValue == null)
                                    {
                                        continue;
                                    }

                                    System.Type questValueType = questValue.GetType();
                                    if (questValueType.IsPrimitive || questValueType == typeof(string))
                                    {
                                        // JSON object keys arrive as strings and are converted to
                                        // the declared key type; for example, key "3" becomes int
                                        // 3 for a Dictionary<int, string>. Null or non-scalar
                                        // values are skipped rather than added.
                                        method.Invoke(instance, new object[] { System.Convert.ChangeType(questKey, keyType), System.Convert.ChangeType(questValue, valueType) });
                                    }
                                }

                                prop.SetValue(obj, instance, null);
                            }
                        }
                    }
                    else if (typeof(List<>).IsAssignableFrom(propType.GetGenericTypeDefinition()) &&
                            dicValue is List<object>)
                    {
                        // A JSON array fills a List property of primitives or strings the same
                        // way: a new list is created, null and non-scalar items are skipped, and
                        // the rest are converted and added in order.
                        List<object> questObjectList = dicValue as List<object>;

                        System.Type[] genericArgs = propType.GetGenericArguments();
                        if (genericArgs == null || genericArgs.Length != 1)
                        {
                            return;
                        }

                        System.Type valueType = genericArgs[0];

                        // 形式： list< primitive > or list< string >
                        if (valueType.IsPrimitive || valueType == typeof(string))
                        {
                            object instance = System.Activator.CreateInstance(propType);
                            System.Type itype = instance.GetType();
                            System.Reflection.MethodInfo method = itype.GetMethod("Add");

                            foreach (object value in questObjectList)
                            {
                                if (value == null)
                                {
                                    continue;
                                }

                                System.Type questValueType = value.GetType();
                                if (questValueType.IsPrimitive || questValueType == typeof(string))
                                {
                                    method.Invoke(instance, new object[] { System.Convert.ChangeType(value, valueType) });
                                }
                            }

                            prop.SetValue(obj, instance, null);
                        }                            
                    }
                }
                else if (propType.IsClass)
                {
                    // For a class-typed property, a null or primitive JSON value clears the
                    // property to null.
                    if (dicValue == null || dicValue.GetType().IsPrimitive)
                    {
                        prop.SetValue(obj, null, null);
                    }
                    else if (dicValue is Dictionary<string, object>)
                    {
                        // A nested JSON object is written into the object the property already
                        // holds rather than into a new one, so that object must exist before this
                        // call; if it is null, the recursive call returns at once.
                        setProperties(prop.GetValue(obj, null), dicValue as Dictionary<string, object>);
                    }
                    else if (propType.IsArray && dicValue is List<object>)
                    {
                        // An array property is replaced by a new array sized to the JSON list, so
                        // three list entries give a length-3 array, and each element is then
                        // filled from its dictionary.
                        List<object> questObjectList = dicValue as List<object>;
                        System.Type  valueType = propType.GetElementType();

                        // プロパティを Array型で動的new
                        object array = System.Activator.CreateInstance(propType, new object[] { questObjectList.Count });
                        System.Type itype = array.GetType();

                        prop.SetValue(obj, array, null);
                        // The array is read back through the getter after assignment, and filling
                        // stops if the getter returns null.
                        array = prop.GetValue(obj, null);
                        if (array == null)
                        {
                            return;
                        }

                        int i = 0;
                        // Null reference-type elements are created before filling, and each
                        // element is stored back so value-type changes are kept.
                        System.Array elements = array as System.Array;
                        for (int n = 0; n < elements.Length; n++)
                        {
                            if (!(questObjectList[i] is Dictionary<string, object>))
                            {
                                continue;
                            }

                            object it = elements.GetValue(n) ?? System.Activator.CreateInstance(valueType);
                            setProperties(it, questObjectList[i++] as Dictionary<string, object>);
                            elements.SetValue(it, n);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// QuestStageオブジェクトを生成してコンポーネントを取得する
        /// </summary>
        private IEnumerator loadAndInstantiateGameObjectsAndGetComponents()
        {
            // Prefabs are spawned one per frame in a fixed order. Each component is stored through
            // its static setter so that QuestObject.OnStartQuest can pick it up once this
            // coroutine finishes.
            GameObject gameObjectStage = (GameObject)Object.Instantiate(Resources.Load<GameObject>(RESOURCE_STAGE),      Vector3.zero, Quaternion.identity);
            Stage = gameObjectStage.GetComponent<QuestStage>();
            yield return null;

            GameObject gameObjectPlayer = (GameObject)Object.Instantiate(Resources.Load<GameObject>(RESOURCE_PLAYER),    Vector3.zero, Quaternion.identity);
            Player = gameObjectPlayer.GetComponent<QuestPlayer>();
            yield return null;

            GameObject gameObjectEnemy = (GameObject)Object.Instantiate(Resources.Load<GameObject>(RESOURCE_ENEMY),      Vector3.zero, Quaternion.identity);
            Enemy = gameObjectEnemy.GetComponent<QuestEnemy>();
            yield return null;

            GameObject gameObjectBackground = (GameObject)Object.Instantiate(Resources.Load<GameObject>(RESOURCE_BACKGROUND),      Vector3.zero, Quaternion.identity);
            Background = gameObjectBackground.GetComponent<QuestBackground>();
            yield return null;
        }

        /// <summary>
        /// ハッシュ値を取得する
        /// </summary>
        /// <returns>ハッシュ</returns>
        private string getHash()
        {
            // A missing Security table, or a missing or null Hash entry, gives string.Empty
            // instead of null, so callers can put the result straight into the result dictionary.
            return (Security != null && Security.ContainsKey("Hash") && Security["Hash"] != null) ? Security["Hash"] : string.Empty;
        }

        /// <summary>
        /// BGMを取得する
        /// </summary>
        /// <returns>BGMファイル名</returns>
        private string getBGM()
        {
            return (Sound != null && Sound.ContainsKey("BGM") && Sound["BGM"] != null) ? Sound["BGM"] : string.Empty;
        }

        private void playSoundBattleState(BattleStateType value)
        {
            // Win plays the win label and two effects delayed by QuestSound's wait constants, Lose
            // plays the lose label and one delayed effect, and Draw or None play nothing here.
            switch(value)
            {
                case BattleStateType.Win:
                    QuestSound.PlaySound(QuestSound.LABEL_WIN);
                    StartCoroutine(QuestSound.PlaySoundAsync("se_battle_win",       QuestSound.WIN_SOUND_WAIT1));
                    StartCoroutine(QuestSound.PlaySoundAsync("se_battle_win_kiran", QuestSound.WIN_SOUND_WAIT2));
                    break;
                case BattleStateType.Lose:
                    QuestSound.PlaySound(QuestSound.LABEL_LOSE);
                    StartCoroutine(QuestSound.PlaySoundAsync("se_battle_lose_letter", QuestSound.LOSE_SOUND_WAIT));
                    break;
                default:
                    break;
            }
        }

#region MonoBehaviorフレームワーク
        // 初期化
        void Awake()
        {
            // Only the first instance registers itself; any later QuestManager destroys its own
            // GameObject, and its OnDestroy leaves the registered instance alone.
            if (QuestManager.instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            QuestManager.instance = this;            
        }

        void OnEnable()
        {
            QuestUIManager.Initialize();
        }

        // Use this for initialization
        IEnumerator Start()
        {
            // Start runs as a coroutine: it resets the battle state, waits for the Controller,
            // loads the quest data, builds the scene objects and only then marks the game as
            // Playing.
            Application.targetFrameRate = QuestManager.FPS;
            this.gameState   = GameStateType.Initializing;
            BattleState = QuestManager.BattleStateType.None;
            // With Pause still false, this sets Time.timeScale to ScaleNormal.
            FastForwarding = false;

            Dictionary<string, object> gameDictionary = null;

            // QuestのWeaponに依存するクラスを使うのでコネクション待ちしない
            WeaponManager.Initialize();
            
            if (Controller.IsAvailable)
            {
                // ACCESSESステータスになるまで待つ
                while (true)
                {
                    // Processing starts once the content is running and no processing has been
                    // started yet; until then the loop yields one frame at a time and has no limit
                    // of its own.
                    if ((Controller.ContentLoadingState == Controller.ContentLoadingStateType.Running) && (Controller.ProcessingState != Controller.ProcessingStateType.Started))
                    {
                        Controller.StartProcessing();
                        break;
                    }
                    yield return null;
                }

                // クエストデータ通信
                NetworkManager.RequestHttp(URL_MAIN_GAME_API, NetworkManager.GetUri(URL_MAIN_GAME_API), null, 60);

                // The response is polled once per frame: Access keeps waiting, Finished parses the
                // body, and any other status ends the loop with gameDictionary still null.
                while (true)
                {
                    NetworkConst.Status currStatus = NetworkManager.CheckWwwAccessMode(URL_MAIN_GAME_API);
                    if (currStatus == NetworkConst.Status.Finished)
                    {
                        string json = NetworkManager.GetWwwData(URL_MAIN_GAME_API).text;
                        // An empty body also leaves gameDictionary null, which sends Start to the
                        // error branch below when the Controller is available.
                        if( string.IsNullOrEmpty(json) ){break;}
                        gameDictionary = MiniJSON.Json.Deserialize(NetworkManager.GetWwwData(URL_MAIN_GAME_API).text) as Dictionary<string, object>;
                        break;
                    }
                    else if (currStatus == NetworkConst.Status.Access)
                    {
                        // 処理を戻して次のフレームへ
                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }

                // The request is reset on every exit from the polling loop, whether or not it
                // succeeded.
                NetworkManager.ResetRequest(URL_MAIN_GAME_API);
            }

            // A response counts as game data only if it parsed to an object with neither a code
            // key nor a message key; an object carrying a message key is treated like a failed
            // request.
            if (gameDictionary != null && gameDictionary.ContainsKey("code") == false && gameDictionary.ContainsKey("message") == false)
            {
                yield return StartCoroutine("loadAndInstantiateGameObjectsAndGetComponents");
                // OnStartQuest must follow the spawn coroutine, because QuestObject.OnStartQuest
                // copies Stage, Player and Enemy from these static properties.
                Stage.OnStartQuest();
                Player.OnStartQuest();
                Enemy.OnStartQuest();
                // Container is created before setProperties, because the recursion there writes
                // into objects that a property already holds and does nothing for a null one.
                Container = new QuestContainer();
                yield return null;

                // 各フィールドにゲームデータを設定する
                setProperties(this, gameDictionary, true);

                // This needs the Security data applied just above; if a saved result carries the
                // same hash, the player is sent straight to the result page with that saved
                // result.
                resendResultParamater();

                yield return null;
                yield return StartCoroutine(QuestCard.ApplyTextures(instance));
                yield return StartCoroutine(QuestBackground.ApplyBackgroundTexture(instance));
                GameState = GameStateType.Playing;
            }
            else if (Controller.IsAvailable)
            {
                // ゲーム処理が行えないのでエラー
                Controller.OnError(Controller.ErrorType.NetworkCommunication);
            }

            // Both the success path and the error path end processing, and the fade-out and BGM
            // below also run in both cases.
            if (Controller.IsAvailable)
            {
                Controller.EndProcessing();
            }
			// ディレクションをフェードアウトにして自然に表示する
			QuestUIManager.PlayTopLayerEffect(QuestUIManager.TopLayerEffectType.FadeOut);
            QuestSound.PlaySound(getBGM());
        }

        // Update is called once per frame
        void Update()
        {
            // The result timer advances only after the battle has a result, and setResultParamater
            // resets it to zero when that result is set.
            if (IsBattleFinished)
            {
				// 戦闘終了後 ある程度経過したらクリックで遷移
				if (battleFinishedTime > RESULT_WAIT_SECOND)
				{
					// Taps are ignored for the first 1.5 seconds. After that, a tap or a timer
					// past 31.5 seconds jumps to the result page; for example, a tap at 2.0 s
					// jumps at once, and with no tap the jump happens once the timer passes 31.5
					// s.
					if (Input.GetMouseButtonDown(0) || (battleFinishedTime > RESULT_JUMP_SECOND))
					{
						// 対戦結果ページに遷移する
						jumpResultPage(getResultParamater());

					}
				}
                // Unscaled time keeps the timer running while paused (time scale 0) and at normal
                // speed while fast-forwarding.
                battleFinishedTime += Time.unscaledDeltaTime;
            }
        }

        void OnDestroy()
        {
            // A duplicate destroyed in Awake is not the registered instance and returns here, so
            // it neither clears the singleton nor resets the shared request.
            if (QuestManager.instance != this)
            {
                return;
            }
            QuestManager.instance = null;
            NetworkManager.ResetRequest(URL_MAIN_GAME_API);
        }
#endregion

        /// <summary>
        /// 対戦結果のディクショナリを生成する.
        /// </summary>
        /// <returns>結果のディクショナリ</returns>
        private Dictionary<string, string> getResultDictionary()
        {
            // Builds the string map sent to the result page: the hash, the battle state, the three
            // coin pool limits, the destroyed card count, and whatever the player adds.
            var resultDictionary = new Dictionary<string, string>();

            // ハッシュ値を入れる
            string hash = getHash();
            resultDictionary.Add(RESULT_HASH_KEY, hash);

            // 勝敗の値を入れる
            string battleState = RESULT_BATTLESTATE_VAL_LOSE;    // 負けが基本
            // Anything other than Win or Draw, including None, is reported as Lose.
            if (IsWin == true)
            {
                battleState = RESULT_BATTLESTATE_VAL_WIN;   // 勝ち
            }
            else if (IsDraw == true)
            {
                battleState = RESULT_BATTLESTATE_VAL_DRAW;   // 引き分け
            }
            resultDictionary.Add(RESULT_BATTLESTATE_KEY, battleState);

            // コイン獲得上限値を入れる
            resultDictionary.Add(RESULT_CONTAINER_GOLD_KEY, Container.PoolGold.ToString());
            resultDictionary.Add(RESULT_CONTAINER_SILVER_KEY, Container.PoolSilver.ToString());
            resultDictionary.Add(RESULT_CONTAINER_BRONZE_KEY, Container.PoolBronze.ToString());

            // 破壊したカード数を入れる
            resultDictionary.Add(RESULT_DESTROYCARD_KEY, Player.DestroyCardNum.ToString());

            // チートチェック用のカードパラメータ群を入れる
            resultDictionary = Player.GetCheatCheckCardParamator(resultDictionary);

            // The dictionary returned by the player replaces the local one, so its contents are
            // what gets saved and sent.
            return resultDictionary;
        }

        /// <summary>
        /// 対戦結果パラメータを保持する
        /// </summary>
        private void setResultParamater()
        {
            // Resetting the timer here makes Update measure the tap delay and the auto-jump from
            // the moment the result is set.
            battleFinishedTime = 0.0f;

            resultParam = getResultDictionary();

            string json = MiniJSON.Json.Serialize(resultParam);
            // The JSON is also saved in SystemData so that, if the quest is loaded again with the
            // same hash, resendResultParamater can send this result again.
            SystemData.SetQuestResult(json);
        }

        /// <summary>
        /// 対戦結果パラメータを取得する
        /// </summary>
        private Dictionary<string, string> getResultParamater()
        {
            // resultParam starts empty and is filled only by setResultParamater.
            if (resultParam.Count > 0)
            {
                // 保持したパラメータがあるならそれを返す
                return resultParam;
            }
            else
            {
                // 無ければハッシュと「LOSE」だけしかないディクショナリを返す
                string hash = getHash();
                return new Dictionary<string, string>(){
                    {RESULT_HASH_KEY, hash},
                    {RESULT_BATTLESTATE_KEY, RESULT_BATTLESTATE_VAL_LOSE}
                };
            }
        }

        private Dictionary<string, string> jsonstring2dic(string jsonStr)
        {
            // Null or empty input returns null, which resendResultParamater treats as nothing to
            // resend.
            if(string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }

            Dictionary<string, object> tmp = MiniJSON.Json.Deserialize(jsonStr) as Dictionary<string, object>;
            Dictionary<string, string> ret = new Dictionary<string, string>();
            foreach(var item in tmp)
            {
                // Every value is flattened with ToString, so numbers come back as strings; for
                // example, a stored number 12 becomes "12".
                ret.Add(item.Key.ToString(), item.Value.ToString());
            }

            return ret;
        }

        /// <summary>
        /// 対戦結果を再送信する必要があれば、結果画面へ飛ばしてTrueを返す
        /// </summary>
        private bool resendResultParamater()
        {
            Dictionary<string, string> resendParam = jsonstring2dic(JALVABEX.Core.SystemData.GetQuestResult());
            string hash = getHash();
            // Resending requires a stored result whose hash entry equals the hash of the freshly
            // loaded data; any other stored result is ignored.
            if(resendParam != null && resendParam.ContainsKey(RESULT_HASH_KEY) && hash == resendParam[RESULT_HASH_KEY])
            {
                Debug.Log("SendBattleResult:resendResultParamater:resend");
                jumpResultPage(resendParam);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 対戦結果ページに遷移する.
        /// </summary>
        public static void jumpResultPage(Dictionary<string, string> result_dic)
        {
            string url;

            // 結果ページのURLがQuestManagerに与えられていなければトップに飛ばす
            if (Urls != null && Urls.ContainsKey("Result"))
            {
                url = Urls["Result"];
            }
            else
            {
                // Without a Result URL, the player is sent to the home content page, still
                // carrying the result parameters.
                url = NetworkManager.GetUri(NetworkManager.GetContentUrl("home::home"));
            }

            Controller.LoadUrl(url, result_dic, true);
        }
    }
}
