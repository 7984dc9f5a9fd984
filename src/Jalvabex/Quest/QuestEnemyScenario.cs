/* EnemyScenario.cs
 * 
 * Revision History:
 *  2015/12/11 Ver.1.0.0
 */

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Quest
{
    /// <summary>
    /// Quest 敵シナリオクラス
    /// </summary>
    public class QuestEnemyScenario
    {

        #region シナリオのためのクラス

        /// <summary>
        /// 1行分のシナリオデータを保持するクラス(保存・DB保持が容易になるようクラスにしてあるだけなのでもっとエレガントな保持方法が見つかったら置き換えても良い)
        /// </summary>
        public class ScenarioData
        {
            /// <summary>
            /// コンストラクタ引数なし(XMLデータロード用)
            /// </summary>
            public ScenarioData()
            {

            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="time">秒*10</param>
            /// <param name="lane">レーン(行)</param>
            /// <param name="serial">リスト中シリアル</param>
            /// <param name="uid">裏IDカード番号</param>
            public ScenarioData(int time, int lane, int serial, int uid)
            {
                Time = time;
                Lane = lane;
                Serial = serial;
                Uid = uid;
            }

            /// <summary>
            /// 時刻
            /// </summary>
            public int Time
            {
                get;
                set;
            }

            /// <summary>
            /// 行(レーン)
            /// </summary>
            public int Lane
            {
                get;
                set;
            }

            /// <summary>
            /// シリアル
            /// </summary>
            public int Serial
            {
                get;
                set;
            }

            /// <summary>
            /// 裏ID(Swfc.Card.Card.ID)
            /// </summary>
            public int Uid
            {
                get;
                set;
            }
        }

        /// <summary>
        /// レーン毎のシナリオを管理するコントローラクラス
        /// </summary>
        public class LaneScenarioController
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="lane">レーン(行)、インデックスは0起点</param>
            public LaneScenarioController(int lane)
            {
                Lane = lane;
                Timer = 0;
                Index = 0;
                ScenarioDataList = new List<ScenarioData>();
            }

            /// <summary>
            /// レーン(行)
            /// </summary>
            public int Lane
            {
                get;
                set;
            }

            /// <summary>
            /// レーン毎に独立したタイマー
            /// </summary>
            public float Timer
            {
                get;
                set;
            }

            /// <summary>
            /// ScenarioDataListインデックス
            /// </summary>
            public int Index
            {
                get;
                set;
            }

            /// <summary>
            /// ScenarioDataリスト
            /// </summary>
            public List<ScenarioData> ScenarioDataList
            {
                get;
                set;
            }

            /// <summary>
            /// A lane already holding this many enemy cards gets no new card until the count drops.
            /// </summary>
            private const int MoreRowCardCount = 3;

            /// <summary>
            /// Moves Index past the given entry, using the entry's position in the list when it is
            /// found and a plain increment otherwise. Past the end, Index and Timer both return to
            /// 0, so the lane's entries repeat as a loop. Because Timer is only reset here, each
            /// Time is measured from the start of the loop: Times 10 and 30 fire at 1.0 s and 3.0
            /// s, and then the cycle restarts.
            /// </summary>
            private void nextScenario(ScenarioData scenarioData)
            {
                int nextIndex = ScenarioDataList.IndexOf(scenarioData);
                if (nextIndex >= 0)
                {
                    Index = nextIndex + 1;
                }
                else
                {
                    ++Index;
                }

                if (Index >= ScenarioDataList.Count)
                {
                    Index = 0;
                    Timer = 0;
                }
            }

            /// <summary>
            /// ロード時に再生位置を保存したときの値をセットする
            /// </summary>
            /// <param name="timer"></param>
            /// <param name="index"></param>
            public void SetProgress(float timer, int index)
            {
                // No range check is made: index must be below the lane's entry count, or the next
                // Progress call fails when it reads the list.
                Timer = timer;
                Index = index;
            }

            /// <summary>
            /// 進捗
            /// </summary>
            /// <param name="deltaTime">Time.deltaTime</param>
            /// <param name="isCommitmentGoal">敵カード（自分のゴール前）があるとき、玉砕戦法を発動する</param>
            /// <returns></returns>
            public QuestCard Progress(float deltaTime, bool isCommitmentGoal)
            {
                // A lane with no entries returns null, and its Timer does not advance.
                if (ScenarioDataList.Count <= 0) return null;

                // lane毎のシナリオデータ（ScenarioDataの配列）のサイクルをIndexで管理
                Timer += deltaTime;
                // Index must point into the list here: nextScenario wraps it, and SetProgress must
                // keep it in range.
                var scenarioData = ScenarioDataList[Index];

                // 一定間隔屋の時間に達しなければなにもせず終了する
                float now = scenarioData.Time / 10.0f;
                // Time is in tenths of a second, so an entry with Time 25 waits until Timer
                // reaches 2.5. Timer keeps running while an entry is held back, so a held entry
                // fires on the first frame its conditions clear.
                if (Timer < now) return null;

                // シリアル0の場合は出現させずに次へ進む
                // おなじuidのものがないか探す
                QuestCard creationCard = null;
                // An entry with Serial 0 is consumed at its time without placing a card.
                if (scenarioData.Serial == 0)
                {
                    nextScenario(scenarioData);
                    return null;
                }
                else
                {
                    // The entry's card is the first card in the enemy's CardsArray with the same
                    // Uid.
                    var enemyCards = QuestGameManager.Instance.Enemy.CardsArray;
                    foreach (QuestCard c in enemyCards)
                    {
                        if (c.Uid != scenarioData.Uid) continue;
                        creationCard = c;
                        break;
                    }

                    // ここに来るということは何かおかしなことが起きているのでリストから捨てて何もせず終わる
                    if (creationCard == null)
                    {
                        // An entry whose Uid matches no enemy card is skipped.
                        nextScenario(scenarioData);
                        return null;
                    }
                }

                // すでにステージに現れたカードは出さない
                if (creationCard.ExistsOnStage) return null;

                // レーン上の敵カードが一定数以上の場合は生成しない
                var cardLanes = QuestGameManager.Instance.Stage.GetEnemyCardsListRow(scenarioData.Lane);
                // This check and the ones below return without advancing, so the same entry is
                // retried on later frames.
                if (cardLanes.Count >= MoreRowCardCount)
                {
                    return null;
                }

                // Stage上の敵味方ゴールと連動したPlayerのカードゴール
                if (QuestGameManager.Instance.Stage.GetCard(QuestGameManager.Instance.Stage.Lines - 1, scenarioData.Lane) != null)
                {
                    // Holds while the lane's last stage line, Lines - 1, is occupied.
                    return null;
                }

                if (isCommitmentGoal)
                {
                    // With IsCommitmentGoal on, the entry also holds while a player card flagged
                    // IsCommitmentGoal sits one line before the last, at Lines - 2.
                    var card = QuestGameManager.Instance.Stage.GetCard(QuestGameManager.Instance.Stage.Lines - 2, scenarioData.Lane);
                    if (card != null && card.IsPlayer && card.IsCommitmentGoal)
                    {
                        return null;
                    }
                }

                // 創れる状態になってからリストインデックス移動なし
                int enemyDeckIndex = -1;
                // Finds the card's position in the enemy deck. When several cards share the Uid,
                // the last match in the loop wins. A result of -1 means the card is not in the
                // deck, and the entry then stays in place.
                foreach (QuestCard c in QuestGameManager.Instance.Enemy.Deck)
                {
                    if (creationCard.Uid == c.Uid)
                    {
                        enemyDeckIndex = QuestGameManager.Instance.Enemy.Deck.IndexOf(c);
                    }
                }

                if (enemyDeckIndex >= 0)
                {
                    QuestCard card = QuestGameManager.Instance.Enemy.DrawCard(enemyDeckIndex);
                    // リストインデックスは成功したときだけ移動
                    if (card != null && QuestGameManager.Instance.Stage.Put(card, scenarioData.Lane))
                    {
                        // Index advances only when both the draw and the stage put succeed; the
                        // placed card is returned to the caller.
                        nextScenario(scenarioData);
                        return card;
                    }
                }

                return null;
            }

            public void Log()
            {

            }
        }
        #endregion

        /// <summary>
        /// シナリオリスト
        /// </summary>
        List<ScenarioData> ScenarioDataList = new List<ScenarioData>();

        /// <summary>
        /// LaneScenarioControllerのリスト
        /// </summary>
        List<LaneScenarioController> laneScenarioControllerList = new List<LaneScenarioController>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public QuestEnemyScenario()
        {
            // By default the scenario is off, lanes run independently, and the commitment hold is
            // off.
            Enable = false;
            IsSeparateLane = true;
            IsCommitmentGoal = false;
        }

        /// <summary>
        /// シナリオが有効かどうか。Enemyクラスではこのプロパティがtrueならシナリオを優先する
        /// </summary>
        public bool Enable
        {
            get;
            set;
        }

        /// <summary>
        /// 各レーンのScenarioDataを独立して進行するならtrue。falseの場合は全レーンのScenarioDataが1直線のリストにあると仮定して進行する
        /// </summary>
        public bool IsSeparateLane
        {
            get;
            set;
        }

        /// <summary>
        /// 敵カード（自分のゴール前）があるとき、玉砕戦法を発動する
        /// </summary>
        public bool IsCommitmentGoal
        {
            get;
            set;
        }

        /// <summary>
        /// ScenarioData配列
        /// </summary>
        public QuestEnemyScenario.ScenarioData[] ScenarioDataArray
        {
            get
            {
                // Returns a new array on each call; edits to it do not change the list.
                return ScenarioDataList != null ? ScenarioDataList.ToArray() : null;
            }
            set
            {
                // A null array is ignored and leaves the current entries in place.
                if (value == null) return;

                for (int i = 0; i < value.Length; ++i)
                {
                    // The list is replaced only when the array has elements; an empty array keeps
                    // the old entries.
                    if (i == 0) ScenarioDataList = new List<ScenarioData>();

                    // A null element becomes a default entry with every value 0, meaning lane 0
                    // and serial 0, which Progress skips as soon as that lane reaches it.
                    var scenarioData = value[i] ?? new QuestEnemyScenario.ScenarioData();
                    ScenarioDataList.Add(scenarioData);
                }
            }
        }

        /// <summary>
        /// LaneScenarioControllerのリストを取得
        /// </summary>
        public List<QuestEnemyScenario.LaneScenarioController> LaneScenarioControllerList
        {
            // This is the live list: the controllers taken from it are the ones Progress advances.
            get { return laneScenarioControllerList; }
        }

        private void Log()
        {
            if (Debug.isDebugBuild)
            {
                foreach (var laneScenarioController in laneScenarioControllerList)
                {
                    laneScenarioController.Log();
                }
            }
        }

        /// <summary>
        /// シナリオの初期化（ScenarioDataListのデータをLaneScenarioにセットしてゲーム進行開始までの準備）
        /// </summary>
        public void InitScenario()
        {
            // Call this after the scenario data is set and the stage is ready. It rebuilds one
            // controller per stage row, which discards any progress set earlier with SetProgress.
            laneScenarioControllerList.Clear();
            for (int lane = 0; lane < QuestGameManager.Instance.Stage.Rows; ++lane)
            {
                laneScenarioControllerList.Add(new LaneScenarioController(lane));
            }

            foreach (var scenario in ScenarioDataList)
            {
                int lane = scenario.Lane;
                // In both modes, entries whose Lane falls outside 0 to Rows - 1 are dropped.
                if (lane >= 0 && lane < laneScenarioControllerList.Count)
                {
                    // In combined mode every entry goes to controller 0 in list order but keeps
                    // its own Lane, which Progress uses for placement. One timer then drives all
                    // lanes, and the other controllers stay empty.
                    if (IsSeparateLane)
                        laneScenarioControllerList[lane].ScenarioDataList.Add(scenario);
                    else
                        laneScenarioControllerList[0].ScenarioDataList.Add(scenario);
                }
            }

            Log();
        }

        /// <summary>
        /// シナリオの進行、カードがあらわれるなどのイベントがおきたタイミングでそのカードをputCardsListに格納する
        /// </summary>
        /// <param name="deltaTime">Time.deltaTime</param>
        /// <param name="putCardsList">出現したカードの格納先</param>
        public void Progress(float deltaTime, List<QuestCard> putCardsList)
        {
            // The caller's list is cleared first. Each controller adds at most one card per call,
            // so the list holds at most one card per stage row.
            putCardsList.Clear();

            foreach (var laneScenario in laneScenarioControllerList)
            {
                var card = laneScenario.Progress(deltaTime, IsCommitmentGoal);
                if (card != null)
                {
                    putCardsList.Add(card);
                }
            }
        }

        /// <summary>
        /// ロード時に再生位置を保存したときの値をセットする
        /// </summary>
        /// <param name="lane"></param>
        /// <param name="timer"></param>
        /// <param name="index"></param>
        public void SetProgress(int lane, float timer, int index)
        {
            // Matches controllers by their Lane, and an unknown lane is ignored. Only meaningful
            // after InitScenario.
            foreach (var laneScenario in laneScenarioControllerList)
            {
                if (laneScenario.Lane == lane)
                {
                    laneScenario.SetProgress(timer, index);
                    break;
                }
            }
        }
    }
}
