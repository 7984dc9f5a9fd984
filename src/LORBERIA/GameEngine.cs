/*
 * Hosts a game's subsystem managers on its root object and drives them each frame. Initialize
 * records the callbacks, root object and camera, lets GameSetting snapshot and override the frame
 * rate and camera state, then hands the camera to the input, UI and UI-event managers. Terminate
 * clears the managers and asks GameSetting to restore the snapshot. In between, Update,
 * FixedUpdate, OnGUI and OnApplicationFocus forward to the managers only while GetEnable is true,
 * which needs both the root object and the enable flag. Subclasses override the virtual hooks and
 * reach the managers through the accessors, and the Callback methods forward to whatever delegates
 * were passed in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LORBERIA
{
    /// <summary>
    /// このオブジェクトにアタッチされているゲーム処理を管理するだけのスクリプトです.<br />
    /// ゲームのルートになるゲームオブジェクトにアタッチしてください.
    /// </summary>
    public class GameEngine : ObjectBase
    {
		/// <summary>
		/// ゲームのコールバック情報を保持する構造体です.<br />
		/// 各コールバック関数をゲームスタート時に登録できます.
		/// </summary>
        public struct GameCallback
        {
            /// <summary>
            /// ゲーム終了時のコールバックの型
            /// </summary>
            public delegate void GameFinishedDelegate();

            /// <summary>
            /// ゲームの停止状態が切り替わったときのコールバックの型
            /// </summary>
            public delegate void GamePausedDelegate(bool isPause);

            /// <summary>
            /// ゲームがタイムアウトしたときのコールバックの型
            /// </summary>
            public delegate void GameErrorDelegate(string errorCode);

            /// <summary>
            /// ゲーム終了時のコールバックで登録するデリゲート用変数
            /// </summary>
            public GameFinishedDelegate callbackFinished;

            /// <summary>
            /// ゲームの停止状態が切り替わったときのコールバックで登録するデリゲート用変数
            /// </summary>
            public GamePausedDelegate callbackPaused;

            /// <summary>
            /// ゲームがタイムアウトしたときに登録するデリゲート用変数
            /// </summary>
            public GameErrorDelegate callbackError;

            /// <summary>
            /// 各コールバックを登録します.
            /// </summary>
            /// <param name='finished'>
            /// ゲーム終了時のコールバック
            /// </param>
            /// <param name='paused'>
            /// ゲームの停止状態が切り替わったときのコールバック
            /// </param>
            /// <param name='error'>
            /// エラー時のコールバック
            /// </param>
            public GameCallback(GameFinishedDelegate finished, GamePausedDelegate paused, GameErrorDelegate error)
            {
                // Any of the three delegates may be null, because CallbackFinished, CallbackPause
                // and CallbackError check each one and return false instead of invoking it. A
                // default GameCallback, as held before Initialize runs, has all three null.
                callbackFinished = finished;
                callbackPaused = paused;
                callbackError = error;
            }
        }

        /// <summary>
        /// ゲームを起動するときに必要なカメラ情報を保持する構造体です.
        /// </summary>
        public struct CameraSetting
        {
            /// <summary>
            /// ゲームで使用するカメラです.
            /// </summary>
            public Camera gameCamera;

            /// <summary>
            /// 背景用に用いられるカメラです.
            /// </summary>
            public Camera bgCamera;

            /// <summary>
            /// カメラの設定
            /// </summary>
            /// <param name='main'>
            /// ゲームで使用するカメラのコンポーネント
            /// </param>
            /// <param name='background'>
            /// 背景用に用いられるカメラのコンポーネント
            /// </param>
            public CameraSetting(Camera main, Camera background)
            {
                // Either camera may be null. Initialize replaces a null gameCamera with
                // Camera.main, and a null bgCamera ends up as a null entry in GameSetting's camera
                // list, which Change and Repair skip.
                gameCamera = main;
                bgCamera = background;
            }
        }

        /// <summary>
        /// ゲームを起動するときに同じに渡すパラメータです.
        /// </summary>
        public struct SystemSetting
        {
            /// <summary>
            /// ゲームの最大FPS値です.<br />
            /// この値が変わることで、FPSを変更できます.
            /// </summary>
            public int targetFrameRate;

            /// <summary>
            /// 固定のタイムステップです.<br />
            /// 値は(1 ÷ targetFrameRate)で計算した値をセットしてください.
            /// </summary>
            public float fixedDeltaTime;

            /// <summary>
            /// ゲームで起こりうる最大のタイムステップです.<br />
            /// 値は、(1 ÷ (targetFrameRate ÷ 2))で計算した値をセットしてください.
            /// </summary>
            public float maximumDeltaTime;

            /// <summary>
            /// Derives both time steps from one frame rate. For 60, fixedDeltaTime is 1/60 ≈ 0.0167
            /// s and maximumDeltaTime is 1/(60/2) = 1/30 ≈ 0.0333 s, twice the fixed step. A
            /// frameRate of 0 gives float infinity for both rather than an exception.
            /// </summary>
            public SystemSetting(int frameRate)
            {
                targetFrameRate = frameRate;
                fixedDeltaTime = 1f / (float)targetFrameRate;
                maximumDeltaTime = 1f / ((float)targetFrameRate / 2f);
            }
        }

        /// <summary>
        /// ゲーム設定を管理するクラスです.
        /// </summary>
        protected class GameSetting
        {
            /// <summary>
            /// ゲーム起動時に変更するシステムの設定を記録するクラスです.
            /// </summary>
            private SystemSetting m_systemSetting;

            /// <summary>
            /// ゲーム起動時の状態から、有効化状態を記録する辞書です.
            /// </summary>
            private Dictionary<Camera, bool> m_externalEnableCameraMap = new Dictionary<Camera, bool>();

            // ゲームから有効させるカメラのリスト
            private List<Camera> m_cameraList = new List<Camera>();

            /// <summary>
            /// コンストラクタです.
            /// </summary>
            public GameSetting()
            {
            }

            /// <summary>
            /// 値の設定を行います.
            /// </summary>
            /// <param name="gameCamera">値の設定</param>
            public void Change(Camera gameCamera, SystemSetting systemSetting, params Camera[] moreCamera)
            {
                // ゲームで使用するカメラを追加する
                m_cameraList.Clear();
                // The game camera is always the first entry, and the list is cleared just before
                // so that a repeated Change does not keep cameras from an earlier call.
                m_cameraList.Add(gameCamera);
                // Initialize passes bgCamera in expanded params form, so this array holds one
                // element even when that camera is null. The null element is added here and
                // skipped by the enable loops below and in Repair.
                if (moreCamera.Length > 0)
                {
                    m_cameraList.AddRange(moreCamera.ToList());
                }

                //すでに有効化されているカメラをメンバ変数に記録
                SaveSystemSetting();
                // Both snapshots are taken before anything below writes
                // Application.targetFrameRate or touches a camera, so Repair can restore the
                // values that were live before the game started. The camera list must already be
                // filled, since SaveExternalCameraList uses it to leave the game's own cameras out
                // of the snapshot.
                SaveExternalCameraList();

                //すでに有効化されているカメラを無効化
                SetExternalCameraEnable(false);

                // FPSの最大値を設定する
                Application.targetFrameRate = systemSetting.targetFrameRate;

                // システムの初期化を行う
                Application.targetFrameRate = systemSetting.targetFrameRate;

                // そして、ゲーム設定で使用したカメラを有効化する
                foreach (Camera camera in m_cameraList)
                {
                    if (camera == null)
                    {
                        continue;
                    }

                    camera.enabled = true;
                }
            }

            /// <summary>
            /// 変更する前の状態に戻します.
            /// </summary>
            public void Repair()
            {
                // システムの設定を元に戻す
                RepairSystemSetting();

                //すによって無効化を行っていたカメラを再度有効化する
                SetExternalCameraEnable(true);

                // ゲームで使用しているカメラを無効化する
                foreach (Camera camera in m_cameraList)
                {
                    if (camera == null)
                    {
                        continue;
                    }

                    // ゲームで使用していたカメラを無効化する
                    camera.enabled = false;
                }
            }

            /// <summary>
            /// システムの値を記録します.
            /// </summary>
            private void SaveSystemSetting()
            {
                // Reads the live engine values into the struct so RepairSystemSetting can write
                // the same three back. A later Change overwrites this earlier snapshot.
                m_systemSetting.targetFrameRate = Application.targetFrameRate;
                m_systemSetting.fixedDeltaTime = Time.fixedDeltaTime;
                m_systemSetting.maximumDeltaTime = Time.maximumDeltaTime;
            }

            /// <summary>
            /// システムの状態をもとの状態に戻します.
            /// </summary>
            private void RepairSystemSetting()
            {
                // Writes back the three values SaveSystemSetting captured. Before any Change has
                // run, they are the struct's default zeros.
                Application.targetFrameRate = m_systemSetting.targetFrameRate;
                Time.fixedDeltaTime = m_systemSetting.fixedDeltaTime;
                Time.maximumDeltaTime = m_systemSetting.maximumDeltaTime;
            }

            /// <summary>
            /// 外部のカメラを記録します.
            /// </summary>
            private void SaveExternalCameraList()
            {
                // The field initializer already creates the map, so this only matters if the field
                // was set to null. Clearing afterwards drops cameras recorded by a previous
                // Change.
                if (m_externalEnableCameraMap == null)
                {
                    m_externalEnableCameraMap = new Dictionary<Camera, bool>();
                }

                m_externalEnableCameraMap.Clear();

                foreach (Camera camera in Camera.allCameras)
                {
                    // このシステムで使用するカメラは記録しない
                    if (m_cameraList.IndexOf(camera) >= 0)
                    {
                        continue;
                    }

                    // 無効化されたカメラは、記録しない
                    if (camera.enabled == false)
                    {
                        continue;
                    }

                    m_externalEnableCameraMap[camera] = camera.enabled;
                }
            }

            /// <summary>
            /// 外部のカメラを再度有効にします.
            /// </summary>
            /// <param name="flag">有効化をするか</param>
            private void SetExternalCameraEnable(bool flag)
            {
                // 外部で使用していたカメラを有効化する
                foreach (KeyValuePair<Camera, bool> tData in m_externalEnableCameraMap)
                {
                    // Unity's overloaded equality makes a camera destroyed since the snapshot
                    // compare equal to null, so it is skipped instead of throwing when its enabled
                    // property is set.
                    if (tData.Key == null)
                    {
                        continue;
                    }

                    // 破棄されていないことを確認して、カメラを有効化する
                    tData.Key.enabled = tData.Value;
                }
            }
        }

        // ゲームに使用するカメラ
        protected Camera m_camera = null;

        // UIコンポーネントのルートオブジェクトのTransform
        protected GameObject m_topGameObject = null;

		// 入力を管理するクラスです.
        protected InputManager m_input = new InputManager();

		// 通信を管理するクラスです.
        protected NetworkManager m_networkManager = new NetworkManager();

		// リソースマネージャーです
		protected ResourceManager m_resourceManager = new ResourceManager();

		// 言語マネージャーです
		protected LanguageManager m_languageManager = new LanguageManager();

		// シーケンスを管理するクラスです.
        protected SequenceManager m_sequenceManager = new SequenceManager();

        // ゲーム全体で行うタスク用のクラス
        protected TaskManager m_taskManager = new TaskManager(10, 50);

		// UI操作を管理するクラスです.
        protected ObjectUI m_objectUI = new ObjectUI();

		// UIへの干渉を管理するクラスです.
        protected UIEventManager m_uiEventManager = new UIEventManager();

        // システム作成時に変更するシステムの状態を管理するクラスです
        protected GameSetting m_gameSetting = new GameSetting();

        // ゲーム終了時に行うコールバックを保持する構造体変数です.
        protected GameCallback m_gameCallback;

        // 有効 / 無効を管理するフラグ
        protected bool m_isEnable = true;

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		/// <summary>
		/// Runs only while GetEnable is true. Input is refreshed before the sequence manager so
		/// sequences read this frame's button state, and the UI, UI-event, network and resource
		/// managers follow in that order.
		/// </summary>
		protected virtual void Update()
		{
            if(GetEnable() == false)
                return;

            // Escape キーが押された場合
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape is handled before the managers update, through a virtual hook that does
                // nothing unless a subclass overrides it.
                OnApplicationEscape();
            }

            // 入力情報を更新する
            m_input.UpdateSystem();

			// シーケンスを更新する
			m_sequenceManager.UpdateSystem();

            // UI操作を管理するクラスを更新する
            m_objectUI.UpdateSystem();

            // UIへの干渉を管理するクラスを更新する
            m_uiEventManager.UpdateSystem();

			// 通信を管理するクラスを更新する
			m_networkManager.UpdateSystem();

			// リソースを管理するクラスを更新する
			m_resourceManager.UpdateSystem();
        }

		/// <summary>
		/// Physics-rate counterpart of Update: only the sequence manager gets a fixed-step update,
		/// and only while GetEnable is true.
		/// </summary>
		protected virtual void FixedUpdate()
		{
            if(GetEnable() == false)
                return;

            // シーケンスを更新する
            m_sequenceManager.UpdateFixedSystem();
		}

		protected virtual void OnApplicationPause(bool isPause)
		{
		}

		// アプリケーションのフォーカスが切り替わったときに呼び出されます
		protected virtual void OnApplicationFocus(bool isFocus)
		{
            if (GetEnable() == false)
                return;

            // アプリケーションの終了やフォーカスの処理
            m_uiEventManager.OnApplicationFocus(isFocus);
        }

		// シーケンスマネージャの描画を行います
		protected virtual void OnGUI()
		{
            // Unity can call OnGUI several times per frame, and each call forwards to the sequence
            // manager's drawing while the engine is enabled.
            if(GetEnable() == false)
                return;

            // 描画処理を行います
            m_sequenceManager.UpdateOnGUI();
        }

        protected virtual void OnDestroy()
        {
        }

		// ゲームを初期化します.
		protected virtual void Initialize(GameObject topGameObject, CameraSetting cameraSetting, SystemSetting systemSetting, GameCallback gameCallback)
		{
			// Initialize must run before the per-frame methods do anything, because GetEnable
			// stays false until m_topGameObject is set here.
			m_gameCallback = gameCallback;

			m_topGameObject = topGameObject;

			m_camera = cameraSetting.gameCamera;

            // 有効化
            m_isEnable = true;

            // インスペクターからカメラが渡されていない場合の保険
            if (m_camera == null)
            {
				// Camera.main is the first enabled camera tagged MainCamera and can itself be
				// null, in which case the managers below receive null.
				m_camera = Camera.main;
            }

            // ゲーム起動終了時に戻したいので、システムの初期化前に設定を変更しておく
            m_gameSetting.Change(m_camera, systemSetting, cameraSetting.bgCamera);

            // 入力情報を初期化する
            m_input.Initialize (m_camera);

            // 画面操作を行なうクラスを初期化する
            m_objectUI.Initialize (m_camera);

            // 画面干渉を行うクラスを初期化する
            m_uiEventManager.Initialize (m_camera, topGameObject);
		}

        // ゲームを終了します.
        protected virtual void Terminate()
        {
			// メモリ、システムの終了処理
            m_taskManager.RemoveAll();
            // Queued tasks and network requests are dropped before sequences and resources, and
            // the UI managers go last. The network clear cancels a request already in flight. The
            // saved system and camera state is restored only after all of them, and m_isEnable
            // then turns the per-frame methods off even though the root object still exists.
            m_networkManager.Clear();
            m_sequenceManager.RemoveAll();
            m_resourceManager.Clear();
            m_languageManager.Clear();
            m_objectUI.Clear ();
            m_uiEventManager.Clear ();

            // 設定前の状態に戻す
            m_gameSetting.Repair();

            // 有効化を解除
            m_isEnable = false;
        }

		protected virtual void OnApplicationEscape()
		{
		}

        /// <summary>
        /// ゲーム終了時に行われるコールバックを返す関数です.
        /// </summary>
        /// <returns>登録されていなければ false を返します</returns>
        public bool CallbackFinished()
        {
            // Returns false without doing anything when no delegate was registered, including
            // before Initialize. Otherwise it invokes the delegate synchronously and reports true,
            // so the caller can tell whether anyone listened.
            if (m_gameCallback.callbackFinished == null)
            {
                return false;
            }

            m_gameCallback.callbackFinished();

            return true;
        }

        /// <summary>
        /// ゲームの停止状態が変わったときに行われるコールバックを返す関数です.
        /// </summary>
        /// <param name="isPause">停止状態</param>
        /// <returns>登録されていなければ false を返します</returns>
        public bool CallbackPause(bool isPause)
        {
            // Same pattern as CallbackFinished, passing isPause through to the registered
            // delegate.
            if (m_gameCallback.callbackPaused == null)
            {
                return false;
            }

            m_gameCallback.callbackPaused(isPause);

            return true;
        }

        /// <summary>
        /// ゲームがエラーコード付きで終了したときに行われるコールバックを返す関数です.
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <returns>登録されていなければ false を返します</returns>
        public bool CallbackError(string errorCode)
        {
            // Same pattern, passing errorCode through unchanged, null included.
            if (m_gameCallback.callbackError == null)
            {
                return false;
            }

            m_gameCallback.callbackError(errorCode);

            return true;
        }

        /// <summary>
        /// 入力情報を管理するインスタンスを返します.
        /// </summary>
        /// <returns>入力情報を管理するインスタンス</returns>
        public InputManager GetInput()
        {
            // Each accessor returns the instance created by the field initializer. No method here
            // replaces these objects, so the reference stays valid across Initialize and
            // Terminate.
            return m_input;
        }

		/// <summary>
		/// 通信を管理するインスタンスを返します.
		/// </summary>
		/// <returns>通信を管理するインスタンス</returns>
		public NetworkManager GetNetworkManager()
		{
			return m_networkManager;
		}

        /// <summary>
        /// タスクを管理するインスタンスを返します.
        /// </summary>
        /// <returns>タスクを管理するインスタンス</returns>
        public TaskManager GetGlobalTaskManager()
        {
            return m_taskManager;
        }

		/// <summary>
		/// リソースマネージャーを返します
		/// </summary>
		/// <returns>リソースマネージャー</returns>
		public ResourceManager GetResourceManager()
		{
			return m_resourceManager;
		}

		/// <summary>
		/// 言語マネージャーを返します
		/// </summary>
		/// <returns>言語マネージャー</returns>
		public LanguageManager GetLanguageManager()
		{
			return m_languageManager;
		}

        /// <summary>
        /// シーケンスを管理するインスタンスを返します.
        /// </summary>
        /// <returns>シーケンスを管理するインスタンス</returns>
        public SequenceManager GetSequenceManager()
        {
            return m_sequenceManager;
        }

		/// <summary>
		/// UI操作を管理するインスタンスを返します.
		/// </summary>
        /// <returns>UI操作を管理するインスタンス</returns>
        public ObjectUI GetObjectUI()
        {
			return m_objectUI;
        }

		/// <summary>
		/// UI毎の干渉を管理するインスタンスを返します.
		/// </summary>
		/// <returns>UI毎の干渉を管理するインスタンス</returns>
        public UIEventManager GetUIEventManager()
        {
			return m_uiEventManager;
        }

        /// <summary>
		/// ゲームに使用しているカメラのComponentを返します.
        /// </summary>
		/// <returns>ゲームに使用しているカメラ</returns>
        public Camera GetGameCamera()
        {
            // Returns the camera chosen by Initialize, which may be Camera.main or null, and is
            // null before Initialize.
            return m_camera;
        }

        /// <summary>
        /// Returns the root object given to Initialize. It is null before Initialize and compares
        /// equal to null once that object is destroyed.
        /// </summary>
        public GameObject GetTopGameObject()
		{
			return m_topGameObject;
		}

		/// <summary>
		/// Only the flag is set, and GetEnable also requires the root object, so SetEnable(true)
		/// has no effect before Initialize.
		/// </summary>
		public void SetEnable(bool enable)
		{
			m_isEnable = enable;
		}

		public bool GetEnable()
		{
			// A fresh engine has m_isEnable true but m_topGameObject null, so this returns false
			// and Update, FixedUpdate, OnGUI and OnApplicationFocus return early. After Initialize
			// and before Terminate it returns true unless SetEnable(false) was called.
			if (null == m_topGameObject)
				return false;

			return m_isEnable;
		}
	}
}
