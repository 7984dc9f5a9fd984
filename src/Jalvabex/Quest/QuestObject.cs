/*
 * Caches the quest's stage, player and enemy from QuestManager's static properties when
 * OnStartQuest runs, so it must be called only after QuestManager has spawned them.
 */
using UnityEngine;

namespace JALVABEX.Quest
{
    public class QuestObject : MonoBehaviour
    {
        /// <summary>
        /// 戦場情報を取得・設定する
        /// </summary>
        public QuestStage Stage { get; protected set; }

        /// <summary>
        /// プレイヤー情報を取得・設定する
        /// </summary>
        public QuestPlayer Player { get; protected set; }

        /// <summary>
        /// 敵対者情報を取得・設定する
        /// </summary>
        public QuestEnemy Enemy { get; protected set; }

        /// <summary>
        /// ゲーム開始時のイベントハンドラ
        /// </summary>
        public virtual void OnStartQuest()
        {
            Stage = QuestManager.Stage;
            Player = QuestManager.Player;
            Enemy = QuestManager.Enemy;
        }
    }
}
