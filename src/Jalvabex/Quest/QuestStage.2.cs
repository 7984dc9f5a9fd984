using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace JALVABEX.Quest
{
    /// <summary>
    /// カードを配置～削除までの流れを管理するステージオブジェクト
    /// </summary>
    /// <remarks>
    /// プレイヤー　 　 カード
    /// 列　　　　|0| | | |  敵
    ///           |1|4| | |
    /// 　　　　  |2|5|7| |
    /// 　　　　　|3|6|8|9|
    /// アンカー ▲ ▲     ▲
    /// </remarks>
    public class QuestStage : QuestObject
    {
        /// <非公開変数
        [SerializeField]
        [Tooltip("アンカーの親Transform")]
        private Transform transformAnchorCellParent;

        /// <summary>
        /// Its z coordinate is the exit destination for player cards that finish dwelling on the
        /// far line.
        /// </summary>
        [SerializeField]
        [Tooltip("敵陣地アンカーのTransform")]
        private Transform transformAnchorEnemy;

        [SerializeField]
        [Tooltip("プレイヤー陣地アンカーのTransform")]
        private Transform transformAnchorPlayer;

        /// <summary>
        /// Start instantiates this Rows*2 times to fill the explosion pool.
        /// </summary>
        [SerializeField]
        private GameObject prefabExplosion;

        /// <summary>
        /// Indexed [line, row]; stays null unless createStageData finds a complete layout of at
        /// least 2x2.
        /// </summary>
        private Transform[,] transformAnchorCells;
        /// <summary>
        /// Occupancy grid with the same dimensions as the anchors; a null entry is an empty cell.
        /// </summary>
        private QuestCard[,] cards;
        /// <summary>
        /// Ring of pooled explosion objects reused in order by PlayExplosion.
        /// </summary>
        private Queue<GameObject> explosions;
        /// <summary>
        /// Seconds accumulated since the last battle tick.
        /// </summary>
        private float battleElapsedTime;
        /// 変数> 

        /// <プロパティ
        public int Lines { get; private set; }
        /// <summary>
        /// Lines and Rows stay 0 when the layout is rejected, so every grid loop runs zero times.
        /// </summary>
        public int Rows { get; private set; }
        public float TurnIntervalTime { get; set; }
        public float BattleIntervalTime { get; set; }
        /// <summary>
        /// Seconds a card waits on the opponent's edge line before it leaves the stage.
        /// </summary>
        public float TimeDwell { get; set; }
        /// <summary>
        /// Remaining battle seconds, decremented every Playing frame; a negative value means time
        /// ran out.
        /// </summary>
        public float Time { get; set; }
        public Vector3 PositionAnchorPlayer { get { return transformAnchorPlayer.position; } }
        public Vector3 PositionAnchorEnemy { get { return transformAnchorEnemy.position; } }
        /// プロパティ>

        /// <非公開メソッド
        /// <summary>
        /// ステージオブジェクトを生成する
        /// </summary>
        private void createStageData()
        {
            int lines = 0;
            int rows = 0;

            // 何かあった時対策で
            if (transformAnchorCellParent == null || transformAnchorCellParent.childCount <= 0)
            {
                // Leaves the arrays null and Lines/Rows at 0.
                return;
            }

            // Each child of the parent is one line, and lines are looked up by the names "0", "1",
            // ... rather than by child order.
            lines = transformAnchorCellParent.childCount;
            List<List<Transform>> tmpTransformAnchorCells = new List<List<Transform>>();
            for (int i = 0; i < lines; i++)
            {
                // FindChild matches by name, so the children must be named with consecutive
                // integers starting at 0.
                Transform transformLineAnchorCell = transformAnchorCellParent.FindChild(i.ToString());
                if (i == 0 && transformLineAnchorCell != null)
                {
                    // The cell count of line "0" fixes Rows, and every other line is read against
                    // that count.
                    rows = transformLineAnchorCell.childCount;
                }

                if (transformLineAnchorCell == null || rows <= 0)
                {
                    // A missing line stops the scan early; the count check below then rejects the
                    // whole layout.
                    break;
                }

                List<Transform> rowCell = new List<Transform>();
                for (int j = 0; j < rows; j++)
                {
                    Transform t = transformLineAnchorCell.FindChild(j.ToString());
                    if (t != null)
                    {
                        rowCell.Add(t);
                    }

                    // A line is kept only when all of its cells 0..rows-1 were found, so one
                    // missing cell drops the line.
                    if (j == rows - 1 && rows == rowCell.Count)
                    {
                        tmpTransformAnchorCells.Add(rowCell);
                    }
                }
            }

            // Accepts at least 2 lines and 2 rows, with no line dropped. Example: 4 line children
            // with 4 cells each give a 4x4 grid; if line "2" lacks cell "1", only 3 lines are
            // kept, 3 != 4, and no grid is created.
            if (tmpTransformAnchorCells.Count > 1 &&
                tmpTransformAnchorCells[0].Count > 1 &&
                lines == tmpTransformAnchorCells.Count)
            {
                transformAnchorCells = new Transform[tmpTransformAnchorCells.Count, tmpTransformAnchorCells[0].Count];
                cards = new QuestCard[tmpTransformAnchorCells.Count, tmpTransformAnchorCells[0].Count];
                Lines = lines;
                Rows = rows;

                for (int i = 0; i < lines; i++)
                {
                    for (int j = 0; j < rows; j++)
                    {
                        transformAnchorCells[i, j] = tmpTransformAnchorCells[i][j];
                    }
                }
            }
        }

        /// <summary>
        /// 戦闘開始
        /// </summary>
        private void processBattle()
        {
            // The snapshot is taken once, so cards brought to zero life during this pass still
            // appear in it; processDead removes them on the next tick.
            Dictionary<QuestCard, Cell> cards = getCardsList();
            foreach (var c in cards)
            {
                var card = c.Key;
                var cell = c.Value;

                List<QuestOpponentCard.OpponentCard> opponents = new List<QuestOpponentCard.OpponentCard>();
                // Therapists choose allied targets to heal and other cards choose hostile targets,
                // both from the card's own cell.
                if (card.IsTherapist)
                {
                    opponents = QuestOpponentCard.GetRecoveryCardList(card, cell.Line, cell.Row);
                }
                else
                {
                    opponents = QuestOpponentCard.GetHostileCardList(card, cell.Line, cell.Row);
                }

                // With no targets the wait counter is not updated, so a card's attack wait only
                // advances while it has something to act on.
                if (opponents.Count <= 0)
                {
                    continue;
                }

                // A true result from UpdateAtkWaitCounter makes the card skip acting on this tick.
                if (card.UpdateAtkWaitCounter())
                {
                    continue;
                }

                // Every opponent receives AtkNum actions, each with its own Bias. Example: AtkNum
                // 2 against 3 opponents gives 6 calls.
                foreach (var opponent in opponents)
                {
                    for (int i = 0; i < card.AtkNum; i++)
                    {
                        if (card.IsTherapist)
                        {
                            card.HealCard(opponent.Card, opponent.Bias);
                            card.Log("do HealTo:" + (i + 1));
                        }
                        else
                        {
                            card.AttackCard(opponent.Card, opponent.Bias);
                            card.Log("do AttackTo:" + (i + 1));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// HPが0になったカードを処理する
        /// </summary>
        private void processDead()
        {
            // Takes a snapshot so that remove can clear cells while the loop runs.
            Dictionary<QuestCard, Cell> cards = getCardsList();
            foreach (var c in cards)
            {
                var card = c.Key;
                var cell = c.Value;
                if (!card.IsDead)
                {
                    continue;
                }
                // A stack card loses one stack per death plus one more for each full MaxLife of
                // overkill damage.
                if (card.IsStackCard)
                {
                    int d = 1;
                    int over = 0;
                    // Example: MaxLife 10 and Life -25 give l=25, q=2, over=5, d=3; StackNum 5
                    // becomes 2, and life is reset and then reduced by 5. Life exactly 0 gives d=1
                    // and over=0. The int casts drop fractions.
                    if (card.Life < 0)
                    {
                        int l = (int)Mathf.Abs(card.Life);
                        int q = l / (int)card.MaxLife;
                        over = l - (int)card.MaxLife * q;
                        d += q;
                    }
                    card.StackNum -= d;
                    // With stacks remaining the card stays in its cell; otherwise it is removed
                    // like a single card.
                    if (card.StackNum >= 1)
                    {
                        card.ResetLife();
                        card.Life -= over;
                        continue;
                    }
                }
                // Enemy deaths add to DestroyCardNum and roll a drop rarity using
                // Environment.TickCount, where rarity 0 means no drop.
                if (card.IsEnemy)
                {
                    Player.DestroyCardNum++;
                    QuestContainer.Rarity rarity = QuestManager.Container.Prob(card, Environment.TickCount);
                    if (rarity != 0)
                    {
                        // A drop is created only when its pool is positive. It is placed at the
                        // HUD position projected from the dead card's world position.
                        int pool = QuestManager.Container.Pool(rarity);
                        if (pool > 0)
                        {
                            GameObject go = QuestManager.Container.CreateDropObject(rarity, pool);
                            Vector3 pos = QuestUIManager.ShowHud(go.GetComponent<RectTransform>(), Player.Camera.WorldToScreenPoint(card.PositionCardBody), Vector3.zero);
                            go.transform.position = pos;
                        }
                    }
                    QuestSound.PlaySound(QuestSound.LABEL_ENEMY_CARD_DEAD);
                }
                else
                {
                    QuestSound.PlaySound(QuestSound.LABEL_PLAYER_CARD_DEAD);
                }
                // Clears the cell and returns the card to its owner's deck.
                remove(card, cell.Line, cell.Row);
            }
        }

        /// <summary>
        /// ステージからカードを削除する
        /// </summary>
        /// <param name="card">削除するカード</param>
        /// <param name="line">削除するカードの列</param>
        /// <param name="row">削除するカードの行</param>
        /// <returns></returns>
        private bool remove(QuestCard card, int line, int row)
        {
            // Returns false and changes nothing when the card is not on stage, is not a stack or
            // character card, the indices are out of range, or the cell is empty.
            if (card == null || !card.ExistsOnStage)
            {
                return false;
            }

            if (!card.IsStackCard && !card.IsCharacterCard)
            {
                return false;
            }

            if (line < 0 || row < 0 || line >= Lines || row >= Rows)
            {
                return false;
            }

            if (cards[line, row] == null)
            {
                return false;
            }

            // Marks the card off stage, hides it, plays the death effect for a dead leader,
            // returns it to the deck, and finally clears the cell.
            card.ExistsOnStage = false;
            card.SetArea(false, new Vector3());
            card.PlayCardAnimation("Hide");
            if (card.IsDead && card.IsLeader)
            {
                card.PlayEffectCardAnimation("Death");
            }
            card.Owner.ReturnToDeck(card);
            cards[line, row] = null;
            return true;
        }

        /// <summary>
        /// 要滞在時間
        /// </summary>
        /// <param name="card"></param>
        private IEnumerator waitDwellTime(QuestCard card, int line, int row)
        {
            yield return new WaitForSeconds(TimeDwell);

            // Continues only if the same card still holds the cell after the wait; if it died or
            // was replaced, the coroutine ends without touching it.
            if (cards[line, row] != card)
            {
                yield break;
            }

            // Keeps x and y and heads for the opposite side's anchor z: player cards go toward the
            // enemy anchor and enemy cards toward the player anchor. The card is then removed from
            // the grid.
            Vector3 destPos = new Vector3(card.transform.position.x, card.transform.position.y, card.Owner == Player ? transformAnchorEnemy.position.z : transformAnchorPlayer.position.z);
            card.SetTargetPosition(destPos);

            remove(card, line, row);
        }

        /// <summary>
        /// ステージにビークルカードを配置する
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        private void putVehicle(QuestCard card)
        {
            // A vehicle never occupies a cell. It hits each opposing card on the grid once with
            // bias 1, in row-major order, and is then returned to the deck.
            for (int row = 0; row < Rows; row++)
            {
                for (int line = 0; line < Lines; line++)
                {
                    QuestCard c = cards[line, row];
                    if (c == null || c.Owner == card.Owner)
                    {
                        continue;
                    }
                    card.AttackCard(c, 1);
                }
            }

            Player.Quake();
            card.PlayVehicleAnimation();
            // Put set this to true before calling here, so it is reset once the vehicle's effect
            // is done.
            card.ExistsOnStage = false;
            card.Owner.ReturnToDeck(card);
        }

        /// <summary>
        /// ステージにキャラクターカードまたはスタックカードを配置する
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        private void putCharacterOrStack(QuestCard card, int row)
        {
            if (card.Owner == Player)
            {
                cards[0, row] = card;
                card.SetTargetPosition(transformAnchorCells[0, row].position);
                card.SetTargetRotation(Player.Camera.transform.rotation);
                card.SetArea(true, transformAnchorCells[0, row].position);
                QuestSound.PlaySound(QuestSound.LABEL_PLAYER_CARD_SET);
            }
            else
            {
                cards[Lines - 1, row] = card;
                card.SetTargetPositionImmediately(transformAnchorCells[Lines - 1, row].position);
                card.SetTargetRotationImmediately(Player.Camera.transform.rotation);
                card.SetArea(true, transformAnchorCells[Lines - 1, row].position);
                QuestSound.PlaySound(QuestSound.LABEL_ENEMY_CARD_SET);
            }

            // Leader, force and skill bonuses multiply the card's float properties in this order,
            // so their effects compound. processLeaderCardBonusOf and processSkillOf always return
            // true, so their sounds play whenever they run.
            if (card.IsLeader && processLeaderCardBonusOf(card))
            {
                QuestSound.PlaySound(QuestSound.LABEL_LEADER);
            }

            if (processForceBonusOf(card))
            {
                QuestSound.PlaySound(QuestSound.LABEL_FORCESIDE);
            }

            if (card.Skills != null && card.Skills.Count > 0 && processSkillOf(card))
            {
                QuestSound.PlaySound(QuestSound.LABEL_SKILL);
            }
        }

        /// <summary>
        /// カードにフォースボーナスを適用する
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        private bool processForceBonusOf(QuestCard card)
        {
            // Applies only when the card's attribute matches its owner's force side.
            if (card.Owner.ForceSide != card.Attribute)
            {
                return false;
            }

            // If the owner is neither light nor dark side, no attribute animation plays, but the
            // bonus is still applied.
            string forceSide = null;
            if (card.Owner.IsLightSide)
            {
                forceSide = "Light";
            }
            else if (card.Owner.IsDarkSide)
            {
                forceSide = "Dark";
            }

            if (forceSide != null)
            {
                card.PlayEffectCardAnimation("Attribute" + forceSide);
            }

            // Each entry names a QuestCard property read by reflection. Missing properties and
            // values not exactly of type float are skipped.
            foreach (var pForceSide in card.Owner.ForceSideEffectParameter)
            {
                var property = typeof(QuestCard).GetProperty(pForceSide);
                if (property == null)
                {
                    continue;
                }

                var value = property.GetValue(card, null);
                if (value == null || value.GetType() != typeof(float))
                {
                    continue;
                }

                // Example: ForceSideEffect 20 gives rate 1.2, so an Atk of 50 becomes 60. A
                // negative effect lowers the value.
                var rate = (100f + card.Owner.ForceSideEffect) / 100f;
                property.SetValue(card, (float)value * rate, null);
            }
            // The message is queued even if no property was changed.
            QuestUIManager.EnqueueInfo(new QuestUIPanel.Content(card.Owner, QuestManager.GetMessage("ForceBonus"), TextAnchor.MiddleCenter, card.Image));

            return true;
        }

        /// <summary>
        /// リーダーカードプレイヤーにボーナスを適用する
        /// </summary>
        /// <param name="card">配置したリーダーカード</param>
        /// <returns></returns>
        private bool processLeaderCardBonusOf(QuestCard card)
        {
            // Uses the same reflection multiply as the force bonus, with the owner's LeaderEffect.
            // Example: LeaderEffect 50 multiplies each listed float property by 1.5.
            card.PlayEffectCardAnimation("Skill");
            foreach (var pLeaderEf in card.Owner.LeaderEffectParameter)
            {
                var property = typeof(QuestCard).GetProperty(pLeaderEf);
                if (property == null)
                {
                    continue;
                }

                var value = property.GetValue(card, null);
                if (value == null || value.GetType() != typeof(float))
                {
                    continue;
                }

                var rate = (100f + card.Owner.LeaderEffect) / 100f;
                property.SetValue(card, (float)value * rate, null);
            }
            QuestUIManager.EnqueueInfo(new QuestUIPanel.Content(card.Owner, QuestManager.GetMessage("LeaderCardBonus"), TextAnchor.MiddleCenter, card.Image));

            return true;
        }

        /// <summary>
        /// カードにスキルボーナスを適用する
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        private bool processSkillOf(QuestCard card)
        {
            foreach (var pSkill in card.Skills)
            {
                // Only skills with Opportunity 0 take effect on placement.
                if (pSkill.Opportunity != 0)
                {
                    continue;
                }

                // The Skill animation plays before the property lookup. An unknown parameter
                // therefore still animates, but it changes nothing and queues no message, because
                // the continue below skips EnqueueInfo.
                card.PlayEffectCardAnimation("Skill");
                var property = typeof(QuestCard).GetProperty(pSkill.Parameter);
                // Only Atk and Def get a per-target animation. An Effect of 0 counts as Up.
                var title = pSkill.Parameter == "Atk" ? "Attack" : pSkill.Parameter == "Def" ? "Defense" : string.Empty;
                var desc = pSkill.Effect >= 0 ? "Up" : "Down";
                if (property == null)
                {
                    continue;
                }

                // Targets are matched by Uid across the whole grid, on both sides, including the
                // caster if its Uid is listed.
                for (int row = 0; row < Rows; row++)
                {
                    for (int line = 0; line < Lines; line++)
                    {
                        QuestCard c = cards[line, row];
                        if (c == null || pSkill.Targets == null || !pSkill.Targets.Contains(c.Uid))
                        {
                            continue;
                        }

                        var value = property.GetValue(c, null);
                        if (value == null || value.GetType() != typeof(float))
                        {
                            continue;
                        }

                        if (!String.IsNullOrEmpty(title))
                        {
                            c.PlayEffectCardAnimation(title + desc);
                        }

                        // Example: Effect -30 gives rate 0.7, so a Def of 40 becomes 28.
                        var rate = (100f + pSkill.Effect) / 100f;
                        property.SetValue(c, (float)value * rate, null);
                    }
                }
                QuestUIManager.EnqueueInfo(new QuestUIPanel.Content(card.Owner, pSkill.Comment, TextAnchor.UpperLeft, card.Image));
            }

            return true;
        }

        /// <summary>
        /// ステージの全てのマスのカードの辞書を取得する
        /// </summary>
        /// <returns></returns>
        private Dictionary<QuestCard, Cell> getCardsList()
        {
            // Built line by line; Dictionary.Add throws if the same card is found in two cells.
            Dictionary<QuestCard, Cell> data = new Dictionary<QuestCard, Cell>();
            for (int i = 0; i < Lines; i++)
            {
                for (int j = 0; j < Rows; j++)
                {
                    QuestCard card = GetCard(i, j);
                    if (card != null)
                    {
                        data.Add(card, new Cell(i, j));
                    }
                }
            }

            return data;
        }
        /// 非公開メソッド>

        /// <構造体
        private struct Cell
        {
            /// <summary>
            /// Calling this() initializes the struct before the auto-property setters are used.
            /// </summary>
            public Cell(int line, int row) : this()
            {
                Line = line;
                Row = row;
            }

            public int Line { get; set; }
            public int Row { get; set; }
        }
        /// 構造体>

        /// <公開メソッド

        /// <summary>
        /// ステージからカードを移動させる
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public bool Move(QuestCard card, out bool isEdge)
        {
            // Set first so that it has a value on every return path.
            isEdge = false;

            if (card == null || !card.ExistsOnStage)
            {
                return false;
            }

            if (!card.IsStackCard && !card.IsCharacterCard)
            {
                return false;
            }

            // Finds the card's cell, moves it at most one step and returns.
            for (int row = 0; row < Rows; row++)
            {
                for (int line = 0; line < Lines; line++)
                {
                    if (card != cards[line, row])
                    {
                        continue;
                    }
                    // Player cards advance toward higher lines, and only into an empty cell. A
                    // blocked card gets no move and leads to false.
                    if (card.Owner == Player && cards[line + 1, row] == null)
                    {
                        cards[line, row] = null;
                        cards[line + 1, row] = card;
                        card.SetTargetPosition(transformAnchorCells[line + 1, row].position);
                        card.SetArea(true, transformAnchorCells[line + 1, row].position);
                        QuestSound.PlaySound(QuestSound.LABEL_PLAYER_CARD_MOVE);
                        if (line == (Lines - 2))
                        {
                            isEdge = true;
                            card.DamageCharacter();
                            StartCoroutine(waitDwellTime(card, Lines - 1, row));
                        }
                        return true;
                    }
                    if (card.Owner == Enemy && cards[line - 1, row] == null)
                    {
                        cards[line, row] = null;
                        cards[line - 1, row] = card;
                        card.SetTargetPosition(transformAnchorCells[line - 1, row].position);
                        card.SetArea(true, transformAnchorCells[line - 1, row].position);
                        QuestSound.PlaySound(QuestSound.LABEL_ENEMY_CARD_MOVE);
                        if (line == 1)
                        {
                            isEdge = true;
                            card.DamageCharacter();
                            StartCoroutine(waitDwellTime(card, 0, row));
                        }
                        return true;
                    }
                }
            }

            // Reached when the card is not in the grid or its next cell is occupied.
            return false;
        }

        /// <summary>
        /// 指定した列　行の場所にあるアンカーの位置情報を返す
        /// </summary>
        /// <param name="line"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public Vector3 GetAnchorPosition(int line, int row)
        {
            // Indices at or above Lines or Rows yield Vector3.zero instead of an anchor position.
            if (line >= Lines || row >= Rows)
            {
                return Vector3.zero;
            }

            return transformAnchorCells[line, row].position;
        }

        /// <summary>
        /// 列　行の場所にあるカードを返す
        /// </summary>
        /// <param name="line"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public QuestCard GetCard(int line, int row)
        {
            // Returns null for a missing grid, an out-of-range index or an empty cell.
            if (cards == null || line < 0 || row < 0 || line >= Lines || row >= Rows || cards[line, row] == null)
            {
                return null;
            }
            return cards[line, row];
        }

        /// <summary>
        /// ステージにカードを置けるか
        /// </summary>
        /// <param name="card"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool CanPut(QuestCard card, int row)
        {
            // Cost check only: CurrentCost 3 with Cost 5 fails, and equal values pass. Nothing is
            // deducted here.
            if (card == null || card.Owner.CurrentCost - card.Cost < 0)
            {
                return false;
            }

            // Vehicles skip the row, on-stage and occupancy checks.
            if (card.IsVehicleCard)
            {
                return true;
            }

            if (card.IsCharacterCard || card.IsStackCard)
            {
                if (card.ExistsOnStage)
                {
                    return false;
                }

                if (row < 0 || row >= Rows)
                {
                    return false;
                }

                // A limit of 0 or less means no limit. Otherwise the owner's cards on every line
                // of the row are counted; with limit 2 and two own cards already in the row,
                // placement fails.
                if (card.Owner.CardMaxPerRow > 0)
                {
                    int num = 0;
                    for (int line = 0; line < Lines; line++)
                    {
                        if (cards[line, row] != null && cards[line, row].Owner == card.Owner)
                        {
                            num++;
                        }
                    }

                    if (num >= card.Owner.CardMaxPerRow)
                    {
                        return false;
                    }
                }

                // 陣地が空いているか
                if (card.Owner == Player && cards[0, row] != null)
                {
                    return false;
                }
                // Any owner other than the player deploys at line Lines-1, so that cell must be
                // empty.
                if (card.Owner != Player && cards[Lines - 1, row] != null)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// カードを指定した場所に配置する
        /// </summary>
        /// <param name="card"></param>
        /// <param name="row"></param>
        public bool Put(QuestCard card, int row)
        {
            // ExistsOnStage is set before dispatching. This method does not deduct cost.
            if (CanPut(card, row))
            {
                card.ExistsOnStage = true;
                if (card.IsVehicleCard)
                {
                    putVehicle(card);
                    QuestSound.PlaySound(QuestSound.LABEL_VEHICLE_ATTACK);
                    return true;
                }
                if (card.IsCharacterCard || card.IsStackCard)
                {
                    putCharacterOrStack(card, row);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// カードが落下・消滅したときの爆発
        /// </summary>
        public void PlayExplosion(Vector3 position)
        {
            // Round robin: the oldest explosion is taken, toggled off and on to restart it at the
            // new position, and queued again. With more than Rows*2 explosions at once, the oldest
            // one is cut short.
            GameObject explosion = explosions.Dequeue();
            explosion.SetActive(false);
            explosion.transform.position = position;
            explosion.SetActive(true);
            explosions.Enqueue(explosion);
        }
        /// 公開メソッド>

        /// <Unity説明関数
        /// <summary>
        /// 初期化
        /// アンカーを格納する
        /// </summary>
        void Awake()
        {
            // The grid must exist before Start, which reads Rows to size the pool.
            createStageData();
            battleElapsedTime = 0;
            explosions = new Queue<GameObject>();
        }

        /// <summary>
        /// 爆発エフェクトをプールする
        /// </summary>
        void Start()
        {
            // Example: 4 rows give a pool of 8 explosions.
            for (int i = 0; i < (Rows * 2); i++)
            {
                GameObject go = Instantiate(prefabExplosion, Vector3.zero, Quaternion.identity) as GameObject;
                go.SetActive(false);
                explosions.Enqueue(go);
            }
        }

        /// <summary>
        /// スタートした時にバトルタイマーが起動する
        /// </summary>
        void Update()
        {
            // Timers, combat and result checks all pause unless the game state is Playing.
            if (QuestManager.GameState != QuestManager.GameStateType.Playing)
            {
                return;
            }

            // Dead cards are handled before combat, so cards killed on the previous tick do not
            // act. Resetting to 0 drops any overshoot past the interval.
            if (battleElapsedTime >= BattleIntervalTime)
            {
                processDead();
                processBattle();
                battleElapsedTime = 0;
            }
            else
            {
                battleElapsedTime += UnityEngine.Time.deltaTime;
            }

            // The countdown sound receives the time before this frame's decrement.
            QuestSound.PlaySoundTimerCountDown(Time, UnityEngine.Time.deltaTime);
            Time -= UnityEngine.Time.deltaTime;
            // The cast truncates, so 12.7 seconds shows as 12.
            QuestUIManager.Time = (int)Time;

            // Checked in order every frame: both lives at zero within time is a draw, enemy at
            // zero within time is a win, and player at zero or time below zero is a loss. Example:
            // enemy dead with Time -0.1 gives Lose.
            if (Player.Life <= 0 && Enemy.Life <= 0 && Time >= 0)
            {
                QuestManager.BattleState = QuestManager.BattleStateType.Draw;
            }
            else if (Enemy.Life <= 0 && Time >= 0)
            {
                QuestManager.BattleState = QuestManager.BattleStateType.Win;
            }
            else if (Player.Life <= 0 || Time < 0)
            {
                QuestManager.BattleState = QuestManager.BattleStateType.Lose;
            }
        }
        /// Unity説明関数>
    }
}
