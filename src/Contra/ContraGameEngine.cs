/*
 * Runs the game each frame and owns the level flow, sound, UI and rigid-body pauser. Other code
 * reaches it statically through one shared CommonWork, whose GameEngine field Startup points at
 * this instance, so Startup must run before GetInstance is relied on. Update, OnApplicationPause,
 * Pause and Shutdown all lock the instance. Shutdown drops the CommonWork, so GetCommonWork and
 * GetInstance return null until Startup builds a new one.
 */
using System;
using UnityEngine;
using LORBERIA;

namespace Contra
{
	/*!	@brief	ゲームエンジンクラス
	 */
	public class ContraGameEngine : GameEngine
	{
		protected bool					m_isPause;
		protected GameLevelFlow			m_gameLevelFlow			= new GameLevelFlow();
		protected SoundEngine			m_soundEngine			= new SoundEngine();
		protected ContraUIController	m_uiController			= new ContraUIController();
		protected RigidPauser			m_rigidPauser			= new RigidPauser();


		/*!	@brief	コモンワーククラスのユニーク管理変数
		 */
		private static CommonWork m_commonWork = new CommonWork();  //< コモンワークのユニークな管理変数


		/*!	@brief	コモンワークを取得する
		 */
		public static CommonWork GetCommonWork()
		{
			return m_commonWork;
		}


		/*! @brief	ContraGameEngineクラスのインスタンスを取得する
		 */
		public static ContraGameEngine GetInstance()
		{
			// Returns null after Shutdown. Before Startup it returns whatever the initial
			// CommonWork holds in GameEngine.
			if (m_commonWork == null)
				return null;

			return (m_commonWork.GameEngine);
		}


		/*!	@brief	Awake
		 */
		protected override void Awake()
		{
			base.Awake();
		}


		/*!	@brief	Start
		 */
		protected override void Start()
		{
			base.Start();
		}


		/*!	@brief	更新
		 */
		protected override void Update()
		{
			lock(this)
			{
				//	エンジン無効
				if (!GetEnable()) return;

				/*
				 *	前回のシステム更新以降に起こったMonoBehaiviorのUpdateの内容は
				 *	まず全てObjectBase.cs内で処理される
				 *	Systemを継承したクラスは以下で処理している
				 *	Sequenceを継承したクラスはタスクで処理している
				 */
				base.Update();		//	ユニットはここで処理

				// Subsystems update after base.Update, then the global tasks run. The unit
				// container's dirty flags are cleared last, so everything updated this frame can
				// still see the changes.
				m_uiController.UpdateSystem();
				m_soundEngine.UpdateSystem();
				PrefabPool.UpdateSystem();

				//	グローバルタスクを更新する
				for (int i = 0, num = (int)ContraType.GLOBAL_TASK_TYPE.MAX_NUM; i < num; i++)
					m_taskManager.Execute(i, false);

				/*
				 *	ユニットコンテナの変更フラグをクリアする
				 */
				if (m_commonWork != null)
					m_commonWork.UnitContainer.ClearDirty();
			}
		}


		/*!	@brief	アプリケーションポーズ/リジューム
		 */
		protected override void OnApplicationPause(bool isPause)
		{
			lock(this)
			{
				//	エンジン無効
				if (!GetEnable()) return;

				base.OnApplicationPause(isPause);

				//	サウンドをポーズ
				if (isPause)
				{
					// Pausing notifies the current sequence before suspending sound. Resuming
					// restores sound before notifying it, so the sequence receives both messages
					// while sound is running.
					m_sequenceManager.SendMessage(m_sequenceManager.GetNowSequence(), ContraSequenceBase.MESSAGE_ID.ON_APPLICATION_PAUSE_TRUE);
					m_soundEngine.Suspend();
				}
				else
				{
					m_soundEngine.Resume();
					m_sequenceManager.SendMessage(m_sequenceManager.GetNowSequence(), ContraSequenceBase.MESSAGE_ID.ON_APPLICATION_PAUSE_FALSE);
				}
			}
		}


		/*!	@brief		エスケープキー
		 */
		protected override void OnApplicationEscape()
		{
		}


		/*!	@brief	スタートアップ
		 */
		public void Startup(Sequence startSequence, GameStartParam param, GameObject topGameObject, Camera camera, Camera bgCamera)
		{
			//	コモンワーク
			if (m_commonWork == null)
				m_commonWork = new CommonWork();
			// Recreates the CommonWork that Shutdown dropped and points it at this engine before
			// anything below can call GetInstance.
			m_commonWork.GameEngine = this;

			//	共通カメラクラスを設定
			GameObject engineCamera = camera.gameObject;
			engineCamera.AddComponent<ContraGameCamera>();

			//	外部設定
			m_commonWork.ExternalParam = param.externalParam;

			//	プレイデータ
			m_commonWork.PlayData = PlayData.Instance;

			//	セーブデータ
			m_commonWork.SaveData = SaveData.Instance;

			//  統計データ
			m_commonWork.StatData = StatData.Instance;

			//	ユーザーIDをセーブデータに保持
			if (m_commonWork.ExternalParam.ContainsKey("EXTERNAL_APP_USER_ID"))
			{
				// A non-string value gives a null id, which is still stored and saved.
				string id = m_commonWork.ExternalParam["EXTERNAL_APP_USER_ID"] as string;
				m_commonWork.SaveData.userId = id;
				m_commonWork.SaveData.Save();
			}

			//	統計データの初期化
			DateTime time = DateTime.Now.ToUniversalTime();
			if (m_commonWork.ExternalParam.ContainsKey("EXTERNAL_APP_STARTUP_TIME"))
			{
				// A non-string or unparsable startup time makes DateTime.Parse throw. The empty
				// catch then keeps the current UTC time.
				try
				{
					string strtime = m_commonWork.ExternalParam["EXTERNAL_APP_STARTUP_TIME"] as string;
					time = DateTime.Parse(strtime);
				}
				catch
				{
					//	起動時刻が解析できない場合は現在時刻を使う
				}
			}

			m_commonWork.StatData.Initialize(time);

			//	アセットバンドルにリソースマネージャを渡す
			ContraAssetBundle.InitializeResourceManager(m_resourceManager);

			UnityEngine.SystemLanguage lang = Application.systemLanguage;
			if( m_commonWork.ExternalParam.ContainsKey("EXTERNAL_APP_LANGUAGE"))
			{
				object data = m_commonWork.ExternalParam["EXTERNAL_APP_LANGUAGE"];
				// Any integral value converts, even one that names no SystemLanguage. A value of a
				// non-integral type makes Enum.ToObject throw here.
				lang = (SystemLanguage)Enum.ToObject(typeof(SystemLanguage),data);
			}
			m_languageManager.SetCurrentLanguage( lang );
			m_languageManager.SetLanguageData( ContraType.LANGUAGE.BUILTIN_DATA );

			//	共通初期化
			base.Initialize(topGameObject, new CameraSetting(camera, bgCamera),
							new SystemSetting(30),
							param.gameCallback);

			//	UIコントローラ
			PathFactory uiPath = new PathFactory("AssetBundle/UI");
			m_uiController.Initialize(m_uiEventManager, m_resourceManager, topGameObject);
			m_uiController.SetUIInstantiateBasePath(uiPath.GetPath("Prefab", string.Empty));
			m_uiController.SetLoadingIconPath("AssetBundle/UI/Prefab/UI.LoadingIcon");
			m_uiController.SetMaskPath("AssetBundle/UI/Prefab/UI.Mask");
			m_uiController.SetPopupButtonLabels(ContraType.UI_POPUP.BUTTON_LABELS);

			//	生成するプレハブ用のオブジェクトを生成する
			PrefabPool.CreateTopObject(GetTopGameObject());

			//	グローバルタスクを設定する
			m_taskManager.Add((int)ContraType.GLOBAL_TASK_TYPE.LEVEL_PLAYER, new TaskManager.Task(GlobalTask_UpdateLevelPlayer), null);

			//	スタートアップシーケンスを設定する
			m_sequenceManager.Add(startSequence);
		}


		/*!	@brief	シャットダウン
		 */
		public void Shutdown()
		{
			lock(this)
			{
				//	エンジン終了処理
				base.Terminate();

				//	プール破棄
				PrefabPool.Clear();

				//	サウンドスパーバイザをターミネートする
				m_soundEngine.Terminate();

				//	メンバ変数クリア
				m_gameLevelFlow.ClearFlow();
				// Clearing the static CommonWork makes GetCommonWork and GetInstance return null.
				// The null checks in Update and Startup handle that state.
				m_commonWork = null;
			}
		}


		/*!	@brief	ポーズ
		 */
		public void Pause(bool enable)
		{
			lock(this)
			{
				// IsPause reports only this flag, and OnApplicationPause never changes it.
				m_isPause = enable;

				if(enable)
				{
					// Beyond timeScale, both timers are stopped explicitly. The game timer is
					// skipped when it is null, but SystemTimer is used without a check.
					Time.timeScale = 0;
					GameTimer gt = GetCommonWork().GameTimer;
					if( gt != null )
						gt.StopTimer();
					GetCommonWork().SystemTimer.Stop();

				}else
				{
					Time.timeScale = 1;
					GameTimer gt = GetCommonWork().GameTimer;
					if( gt != null )
						gt.StartTimer();
					GetCommonWork().SystemTimer.Start();
				}

				//	Rigidだけをポーズ
				m_rigidPauser.Pause(m_topGameObject, enable);

				//	タスクポーズ
				TaskManager.GlobalPause(enable);

				//	コールバック関数呼び出し
				CallbackPause(enable);
			}
		}


		/*!	@brief	レベルフロー取得
		 */
		public GameLevelFlow GetGameLevelFlow()
		{
			return m_gameLevelFlow;
		}


		/*!	@brief	UIコントローラ取得
		 */
		public ContraUIController GetUIController()
		{
			return m_uiController;
		}


		/*!	@brief	サウンドエンジン取得
		 */
		public SoundEngine GetSoundEngine()
		{
			return m_soundEngine;
		}


		/*!	@brief	ポーズ
		 */
		public bool IsPause()
		{
			return m_isPause;
		}






		/*!@brief	グローバルタスク
		 */
		private bool GlobalTask_UpdateLevelPlayer(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			m_gameLevelFlow.UpdateSystem();
			return true;
		}
	};
}
