using System.Collections.Generic;
using UnityEngine;

namespace LORBERIA
{
    /// <summary>
    /// ゲーム起動時に必要な情報をまとめたクラスです.
    /// </summary>
    public class GameStartParam
    {
        // ゲームタイトル
        [HideInInspector]
        public string gameTitle;

        // ゲーム終了時のコールバックまとめ
        [HideInInspector]
        public GameEngine.GameCallback gameCallback;

        // 開発者のオリジナル変数
        [HideInInspector]
        public Dictionary<string, object> externalParam = new Dictionary<string, object>();
    }
}
