/*
 * Holds the references the game shares: engine, player, UI, BGM player, play, save and stat data,
 * external parameters and game timer. Each is set from outside through a plain property;
 * BgmPlayer.Start sets BgmPlayer, for example. UserData, UnitContainer, UnitEventContainer and
 * SystemTimer have only getters and create their object on first read. Callers therefore always
 * get a non-null instance, and it stays the same for the life of this CommonWork.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
    // 共通ワーク.
    public class CommonWork : SystemBase
    {
        // ゲームエンジン
        ContraGameEngine _gameEngine;
        public ContraGameEngine GameEngine { get { return _gameEngine; } set { _gameEngine = value; } }

        // プレイヤー.
        Player _player;
        /// <summary>
        /// Items, camera controllers and EventHealItem read this through
        /// ContraGameEngine.GetCommonWork() and use it at once, so it must be set before they run.
        /// </summary>
        public Player Player { get { return _player; } set { _player = value; } }

        //UI画面
        UIObject _gameUI;
        public UIObject GameUI { get { return _gameUI; } set { _gameUI = value; } }

        //BGMプレイヤー
        BgmPlayer _bgmPlayer;
        public BgmPlayer BgmPlayer { get { return _bgmPlayer; } set { _bgmPlayer = value; } }

        //プレイデータ
        PlayData _playData;
        public PlayData PlayData { get { return _playData; } set { _playData = value; } }

        //セーブ用データ
        SaveData _saveData;
        public SaveData SaveData { get { return _saveData; } set { _saveData = value; } }

        StatData _statData;
        public StatData StatData { get { return _statData; } set { _statData = value; } }

        // 外部指定されるパラメーター
        Dictionary<string, object> _externalParam;
        /// <summary>
        /// ContraAssetBundle.InitializeResourceManager reads its asset bundle URL and version keys
        /// from here. Values are stored as object and cast by whoever reads them.
        /// </summary>
        public Dictionary<string, object> ExternalParam { get { return _externalParam; } set { _externalParam = value; } }

        // ゲームタイマー
        GameTimer _gameTimer;
        public GameTimer GameTimer { get { return _gameTimer; } set { _gameTimer = value; } }

        //ユーザーデータ
        UserData _userData;
        public UserData UserData 
        { 
            get 
            {
                if (_userData == null)
                {
                    _userData = new UserData();
                }

                return _userData; 
            } 
        }

        UnitContainer _unitContainer;
        public UnitContainer UnitContainer
        {
            get
            {
                if (_unitContainer == null)
                {
                    _unitContainer = new UnitContainer();
                }

                return _unitContainer;
            }
        }

        UnitEventContainer _unitEventContainer;
        public UnitEventContainer UnitEventContainer
        {
            get
            {
                if (_unitEventContainer == null)
                {
                    _unitEventContainer = new UnitEventContainer();
                }

                return _unitEventContainer;
            }
        }

        Timewatch _systemTimer;
        public Timewatch SystemTimer
        {
            get
            {
                if (_systemTimer == null)
                {
                    _systemTimer = new Timewatch();
                }
                return _systemTimer;
            }
        }
    }
}
