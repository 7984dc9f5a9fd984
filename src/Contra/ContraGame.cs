/*
 * Static entry points that start, pause and end the game, read save and stat data as JSON, reset
 * stat data and run asset bundle cache clearing. StartGame builds the engine through one shared
 * ContraGame instance and adds a game camera and a black background camera. It then hands the
 * parameters, root object and cameras to the engine's Startup with a BootSequence. PauseGame and
 * EndGame act on the engine kept from that call.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    // Class: コントラゲーム.
    public class ContraGame : UnityActionGame2D
    {
        // インスタンス.
        static ContraGame m_instance = new ContraGame();

        // ゲーム制御情報.
        static private ContraGameEngine m_gameEngine = null;

        // パラメータ
        static private ContraGameParam m_param = null;
        #region Functions
        // 開始.
        static public void StartGame(ContraGameParam param)
        {
            Debug.Log("Contra MiniGame Start");
            
            // パラメータを制御情報にコピーする
            m_param = param;

            // ゲームシステムを開始.
            m_gameEngine = m_instance.StartGameSystem<ContraGameEngine>(m_param.gameTitle);

            // カメラを作る.
            Camera gameCamera = m_instance.CreateGameCamera();
            
            // カメラのサイズを画面クッリピング設定.
            gameCamera.gameObject.AddComponent<ContraCameraSize>();

            // 背景用カメラ.
            Camera backCamera = m_instance.CreateBackgroundCamera(gameCamera, Color.black);

            // 上位の親.
            GameObject rootObject = m_instance.GetTopGameObject();

            // ゲーム開始.
            m_gameEngine.Startup(new BootSequence(), m_param, rootObject, gameCamera, backCamera);
        }

        // 終了.
        static public void EndGame()
        {
            // ゲーム終了.
            if (m_gameEngine != null)
            {
                // The engine shuts down before the game system ends. Before any StartGame, only
                // the system is ended.
                m_gameEngine.Shutdown();
            }

            // ゲームシステムを終了.
            m_instance.EndGameSystem();
        }

        /// <summary>ゲームのポーズ状態を設定する。</summary>
        /// <param name="enable">trueでポーズ要求</param>
        static public void PauseGame(bool enable)
        {
            // m_gameEngine is null until StartGame runs, so this must follow it.
            m_gameEngine.Pause(enable);
        }

        // ゲームデータJson文字列取得.
        static public string GetGameData()
        {
            // Reads the SaveData singleton directly, not the copy held in CommonWork.
            SaveData save = SaveData.Instance;

            return save.ToJson();
        }

        static public string GetStatData()
        {
            StatData save = StatData.Instance;

            return save.ToJson();
        }

        // 日付切り替え時のデータリセット
        static public bool ClearDailyStatData()
        {
            StatData statdata = StatData.Instance;
            statdata.ClearDailyData();

            // Always true; nothing from ClearDailyData is passed back, and the same holds for
            // ClearAllStatData.
            return true;
        }

        //バックアップのデータ削除
        static public bool ClearAllStatData()
        {
            StatData statdata = StatData.Instance;
            statdata.ClearAllData();

            return true;
        }

        // AssetBundleのキャッシュクリア
        static public GameObject ClearAssetBundle(
            int ver = -1,
            float timeout = 0f,
            string name = null,
            GameObject parent = null
        )
        {
            // Returns the cleaner's GameObject; the caller then checks IsClearAssetBundleFinished
            // and afterwards GetClearAssetBundleErrorMessage.
            return ContraGameAssetBundleCleaner.Create(ver, timeout, name, parent);
        }

        static public bool IsClearAssetBundleFinished()
        {
            return ContraGameAssetBundleCleaner.IsFinished;
        }

        static public string GetClearAssetBundleErrorMessage()
        {
            return ContraGameAssetBundleCleaner.Error;
        }
        #endregion
    }

}
