/*
 * Walks an ordered list of level file names, loading each through its LevelPlayer while tracking
 * the stage number and the difficulty string. The index starts at -1, so the first Next loads
 * entry 0. Reload and End act on the current entry, and ClearFlow unloads it and resets
 * everything. The engine drives it through UpdateSystem, which forwards to the LevelPlayer.
 * Callers read the current scene block's 3D areas and the difficulty-keyed GameLevelParameter
 * through it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LORBERIA;

namespace Contra
{
	/*!	@brief	ゲームレベルフロークラス
	 */
	public class GameLevelFlow : SystemBase
	{
		[SerializeField]
		private List<string>			m_levelFlow		= new List<string>();	//!<	レベルフロー情報(becomeのみで使用)
		private LevelPlayer				m_levelPlayer	= new LevelPlayer();	//!<	レベルプレイヤー
		private int						m_nowIndex		= -1;					//!<	レベルフロー内における現在のインデックス
		private int						m_stageNumber	= 1;					//!<	現在のステージ番号
		private string					m_difficulty	= string.Empty;			//!<	難易度


		/*!	@brief	コンストラクタ
		 */
		public GameLevelFlow(LevelPlayer levelPlayer=null)
		{
			// Passing null keeps the LevelPlayer created by the field initializer.
			if (levelPlayer == null) return;

			m_levelPlayer = levelPlayer;
		}


		/*!	@brief	フロー追加
		 */
		public void AddFlow(string gameLevelFineName)
		{
			if (gameLevelFineName == null || gameLevelFineName.Equals(string.Empty)) return;

			m_levelFlow.Add(gameLevelFineName);
		}


		/*!	@brief	フロー初期化
		 */
		public void ClearFlow()
		{
			//	レベル解放
			End();

			// End ran above while m_nowIndex still pointed at the current level, so that level is
			// unloaded before the index is reset.
			m_levelFlow.Clear();

			m_nowIndex		= -1;
			m_stageNumber	= 1;
			m_difficulty	= string.Empty;

			//	プレイデータ
			PlayData playdata = ContraGameEngine.GetCommonWork().PlayData;
			playdata.Clear();
		}


		/*!	@brief	ネクストレベル有りの判定
		 */
		public bool HasNext()
		{
			// True only while an entry follows the current one. With an empty list the -1 start
			// gives -1 >= -1, so the result is false.
			if (m_nowIndex >= m_levelFlow.Count - 1) return false;

			return true;
		}


		/*!	@brief	次のレベルへ
		 */
		public bool Next()
		{
			//	レベル解放
			string oldNowFileName = GetNowLevelFileName();
			// Trace for [A, B]: the first call goes from -1 to 0 with stage 1 and loads A. The
			// second goes to 1 with stage 2, unloads A and loads B. A third goes to 2 with stage 3
			// and returns false, leaving B loaded.
			m_nowIndex++;

			//	ステージ番号計算
			m_stageNumber += (0 < m_nowIndex) ? 1 : 0;

			//	レベルロード
			string newNowFileName = GetNowLevelFileName();
			if (newNowFileName == null) return false;

			// On the first call the old name is null, so UnloadLevel returns false without
			// touching the LevelPlayer.
			UnloadLevel(oldNowFileName);
			// True means the async load was started, not that it finished. Poll IsLoaded for
			// completion.
			bool result = LoadLevel(newNowFileName);

			return result;
		}


		/*!	@brief	現在のレベルの再ロード
		 */
		public bool Reload()
		{
			string oldNowFileName = GetNowLevelFileName();
			if (oldNowFileName == null) return false;

			UnloadLevel(oldNowFileName);
			bool result = LoadLevel(oldNowFileName);

			return result;
		}


		/*!	@brief	レベル終了
		 */
		public bool End()
		{
			string oldNowFileName = GetNowLevelFileName();
			if (oldNowFileName == null) return false;

			bool result = UnloadLevel(oldNowFileName);

			return result;
		}


		/*!	@brief	難易度
		 */
		public void SetDifficulty(string difficultyCode)
		{
			//	不正な場合はデフォルトレベルを設定
			if (difficultyCode == null || difficultyCode.Equals(string.Empty))
				m_difficulty = string.Empty;
			else
				m_difficulty = difficultyCode;
		}
		public string GetDifficulty()
		{
			return m_difficulty;
		}


		/*!	@brief	ステージ番号
		 */
		public void SetStageNumber(int stageNumber)
		{
			m_stageNumber = stageNumber;
		}
		public int GetStageNumber()
		{
			return m_stageNumber;
		}


		/*!	@brief	現在のレベルファイル名取得
		 */
		public string GetNowLevelFileName()
		{
			return GetNowLevelFileName(0);
		}


		/*!	@brief	次のレベルファイル名取得
		 */
		public string GetNextLevelFileName()
		{
			return GetNowLevelFileName(1);
		}


		/*!	@brief	更新
		 */
		public void UpdateSystem()
		{
			//	レベルプレイヤー
			m_levelPlayer.UpdateSystem();
		}


		/*!	@brief	ロード済み判定
		 */
		public bool IsLoaded()
		{
			return m_levelPlayer.IsLoaded;
		}


		/*!	@brief	レベルプレイヤー取得
		 */
		public LevelPlayer GetLevelPlayer()
		{
			return m_levelPlayer;
		}


		/*!	@brief	レベルパラメータ取得
		 */
		public GameLevelParameter GetLevelParameter()
		{
			return m_levelPlayer.GetLevelParameter<GameLevelParameter>(m_difficulty);
		}


		/*!	@brief	最終ステージ判定
		 */
		public bool IsLastSceneBlock()
		{
			SceneBlock sceneBlock = m_levelPlayer.GetNextSceneBlock();

			return (sceneBlock == null);
		}


		/*!	@brief	現在のシーンブロックにある3Dエリアを取得する
		 */
		public Player3DArea GetNowPlayer3DArea()
		{
			SceneBlock nowSceneBlock		= m_levelPlayer.GetCurrentSceneBlock();
			UnitContainer unitContainer	= ContraGameEngine.GetCommonWork().UnitContainer;

			IList<GameUnit> unitList = unitContainer.GetTypeList(ContraType.UNIT_TYPE.AREA);
			foreach(var unit in unitList)
			{
				//	現在は不要
				if (!unit.enabled) continue;

				//	判定
				SceneBlock sb = unit.GetComponentInParent<SceneBlock>();
				// The nearest SceneBlock at or above the unit must be the current one. With no
				// current block, units outside any SceneBlock match, because both sides are null.
				if (nowSceneBlock != sb) continue;

				if (unit is Player3DArea)
					return (Player3DArea)unit;
			}

			return null;
		}


		/*!	@brief	現在のシーンブロックにある背景(特殊)3Dエリアを取得する
		 */
		public BackgroundWall3DArea GetNowBackgroundWall3DArea()
		{
			SceneBlock nowSceneBlock		= m_levelPlayer.GetCurrentSceneBlock();
			UnitContainer unitContainer	= ContraGameEngine.GetCommonWork().UnitContainer;

			IList<GameUnit> unitList = unitContainer.GetTypeList(ContraType.UNIT_TYPE.AREA);
			foreach(var unit in unitList)
			{
				//	現在は不要
				if (!unit.enabled) continue;

				//	判定
				SceneBlock sb = unit.GetComponentInParent<SceneBlock>();
				if (nowSceneBlock != sb) continue;

				if (unit is BackgroundWall3DArea)
					return (BackgroundWall3DArea)unit;
			}

			return null;
		}


		/*!	@brief	デバッグ用セットアップ
		 */
		public void DebugSetup(Camera cam, string difficulty = "NORMAL", GameObject startPointObject = null)
		{
			string startSceneBlock = null;

			//	開始位置オブジェクトからシーンブロックを特定する
			if (startPointObject != null)
			{
				SceneBlock[] sceneBlocks = UnityEngine.Object.FindObjectsOfType<SceneBlock> ();
				foreach (var sceneBlock in sceneBlocks)
				{
					// The loop has no break, so when blocks overlap, the last one found that
					// contains the point wins. Rect.Contains uses only x and y.
					Rect rect = sceneBlock.GetRect();
					if (rect.Contains(startPointObject.transform.position))
						startSceneBlock = sceneBlock.name;
				}
			}

			//	カレントシーンからロード
			bool loadResult = m_levelPlayer.LoadFromCurrentScene(difficulty, startSceneBlock);
			if (!loadResult)
			{
				Debug.LogError(string.Format("カレントシーンからのロードに失敗しました。"));
				return;
			}


			//	カメラを登録
			m_levelPlayer.RegistCamera(cam, true);

		}


		/*!	@brief	指定レベルのロード
		 */
		private bool LoadLevel(string fileName)
		{
			if (fileName == null || fileName.Equals(string.Empty)) return false;

			ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
			ResourceManager resource = gameEngine.GetResourceManager();

			//	ロード
			m_levelPlayer.LoadFromResourceManagerAsync(fileName, m_difficulty, resource, gameEngine.GetTopGameObject());

			//	アタマにカメラ位置を設定(Unity Editor対策)
			Camera camera = gameEngine.GetGameCamera();
			// Zeroes only x and y, keeping the camera's z, before the camera is registered with
			// the LevelPlayer.
			Vector3 pos = camera.transform.position;
			pos.x = 0;
			pos.y = 0;
			camera.transform.position = pos;

			//	カメラを登録
			m_levelPlayer.RegistCamera(camera, true);

			return true;
		}


		/*!	@brief	指定レベルの開放
		 */
		private bool UnloadLevel(string fileName)
		{
			if (fileName == null || fileName.Equals(string.Empty)) return false;

			// The camera is unregistered before Unload, the reverse of LoadLevel, which registers
			// it after starting the load.
			ContraGameEngine gameEngine = ContraGameEngine.GetInstance();

			//	アンロード
			m_levelPlayer.UnregistCamera(gameEngine.GetGameCamera());
			m_levelPlayer.Unload();

			return true;
		}


		/*!	@brief	指定オフセットのレベルファイル名(フルパス)取得
		 */
		private string GetNowLevelFileName(int offset)
		{
			// Offset 0 gives the current entry and 1 the next. Any index outside the list,
			// including the -1 start, yields null.
			int index = m_nowIndex + offset;

			//	配列外
			if (index < 0 || m_levelFlow.Count <= index) return null;

			String path = m_levelFlow[index];
		
			//	難易度を設定していない場合は空文字列
			if (m_difficulty == null || m_difficulty.Equals(string.Empty))
			{
				// The path is the same either way. This branch only turns a null difficulty into
				// an empty string.
				m_difficulty = string.Empty;
				return path;
			}


			return path;
		}
	};
}
