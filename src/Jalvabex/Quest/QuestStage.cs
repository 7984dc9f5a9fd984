using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Jalvabex.Quest;

using System.Linq;

namespace Jalvabex.Quest
{
    public class QuestStage : MonoBehaviour
    {
        /// <summary>
        /// Seconds of remaining time at which the countdown sound and the timer colour switch to
        /// the alert state; it is passed as the threshold to both QuestSound and
        /// QuestGameUIManager.
        /// </summary>
        private const float AlertTime = 30.0f;

        [Tooltip("アンカーの親Transform")]
        [SerializeField] private Transform transformAnchorCellParent = null;
        /// <summary> 敵陣地アンカーのTransform </summary>
        [SerializeField, Tooltip("敵陣地アンカーのTransform")] private Transform transformAnchorEnemy = null;
        /// <summary> プレイヤー陣地アンカーのTransform </summary>
        [SerializeField, Tooltip("プレイヤー陣地アンカーのTransform")] private Transform transformAnchorPlayer = null;
        public int Lines { get; private set; }
        public int Rows { get; private set; }

        [SerializeField] private GameObject prefabExplosion = null;

        /// <summary>
        /// Both arrays are indexed [line, row] and sized Lines x Rows by createStageData. They stay
        /// null when no valid grid was found, so GetCard checks for null before reading the card
        /// array.
        /// </summary>
        private Transform[,] transformAnchorCells = null;
        private QuestCard[,] cards = null;
        /// <summary>
        /// Fixed-size ring of pre-instantiated explosion objects, filled in Start and recycled by
        /// PlayExplosion.
        /// </summary>
        private Queue<GameObject> explosions = null;

        /// <summary> 処理タイマ用経過時間。 </summary>
        private float battleElapsedTime = 0.0f;

        /// <summary> カード配置回数記録用ディクショナリ. </summary>
        public SortedDictionary<string, int> PutCount = null;
        /// <summary> ターンインターバル. </summary>
        public float TurnIntervalTime { get ; set ; }
        /// <summary>
        /// Seconds between battle ticks; Update compares the accumulated battleElapsedTime against
        /// it.
        /// </summary>
        public float BattleIntervalTime{ get ; set ; }
        /// <summary> 到達時の滞在秒数. </summary>
        public float TimeDwell { get; set; }
        /// <summary>
        /// Stage length in seconds; only StageElapsedTime reads it.
        /// </summary>
        public float MaxTime { get; set; }
        /// <summary>
        /// Remaining seconds. Update decrements it every frame while playing, and a negative value
        /// ends the stage as a loss.
        /// </summary>
        public float Time { get; set; }
        /// <summary>
        /// Derived as MaxTime minus Time. For example, with MaxTime 180 and Time 150 this gives 30
        /// elapsed seconds.
        /// </summary>
        public float StageElapsedTime { get { return MaxTime - Time; } }
        /// <summary>
        /// Write-only switch between the remaining-time and elapsed-time displays; it always sets
        /// the two UI flags to opposite values, so only one of them is shown.
        /// </summary>
        public bool ShowStageElapsedTime
        {
            set
            {
                QuestGameUIManager.ShowTime = !value; QuestGameUIManager.ShowElapsedTime = value;
            }
        }

        /// <summary> プレイヤー陣地アンカーの座標 </summary>
        public Vector3 PositionAnchorPlayer { get { return transformAnchorPlayer.position; } }

        /// <summary> 敵陣地アンカーの座標 </summary>
        public Vector3 PositionAnchorEnemy { get { return transformAnchorEnemy.position; } }

        public bool ShowContainer
        {
            set { QuestGameUIManager.ShowContainer = value; }
        }

        /// <summary> EditorToolでセットされたアンカーから盤面を作成します </summary>
        private void createStageData()
        {
            // The grid is only built if the whole layout is complete. Otherwise Lines and Rows
            // stay 0, the arrays stay null, and every loop over the board runs zero times.
            int lines = 0;
            int rows = 0;

            if (transformAnchorCellParent == null || transformAnchorCellParent.childCount <= 0) { return; }

            lines = transformAnchorCellParent.childCount; //lines

            List<List<Transform>> transforms = new List<List<Transform>>();

            for (int line = 0; line < lines; line++)
            {
                Transform row_parent = transformAnchorCellParent.FindChild(line.ToString());

                if (line == 0) { rows = row_parent.childCount; }

                if (row_parent == null || rows <= 0) { break; }

                List<Transform> items = new List<Transform>();

                for (int row = 0; row < rows; row++)
                {
                    Transform anchor = row_parent.FindChild(row.ToString());

                    if (anchor != null) { items.Add(anchor); }

                    // A line is kept only when, on its last index, every named anchor was found. A
                    // line with a missing anchor is left out, so transforms.Count falls short of
                    // lines and the check after the loop rejects the whole grid.
                    if (row == rows - 1 && rows == items.Count) { transforms.Add(items); }

                }
            }

            // At least two lines and two rows are required, and every line must have been
            // complete.
            if (transforms.Count > 1 && transforms[0].Count > 1 && lines == transforms.Count)
            {

                this.transformAnchorCells = new Transform[transforms.Count, transforms[0].Count];

                this.cards = new QuestCard[transforms.Count, transforms[0].Count];

                this.Lines = lines;

                this.Rows = rows;

                for (int i = 0; i < lines; i++)
                {
                    for (int j = 0; j < rows; j++)
                    {
                        this.transformAnchorCells[i, j] = transforms[i][j];
                    }
                }
            }
        }

        /// <summary> 戦闘処理 </summary>
        private void processBattle()
        {
            // GetCardsList returns a snapshot of the occupied cells, so attacks and heals inside
            // this loop do not change which cards get to act on this tick.
            Dictionary<QuestCard, Cell> dic = this.GetCardsList();

            foreach (KeyValuePair<QuestCard, Cell> keyValue in dic)
            {
                QuestCard card = keyValue.Key;
                Cell cell = keyValue.Value;
                List<QuestOpponentCard.OpponentCard> list = new List<QuestOpponentCard.OpponentCard>();

                // Therapist cards target the recovery list and all others target the hostile list.
                // Each entry carries the target card and a Bias value that is passed on to
                // HealCard or AttackCard.
                if (card.IsTherapist)
                { list = QuestOpponentCard.GetRecoveryCardList(card, cell.Line, cell.Row); }
                else
                { list = QuestOpponentCard.GetHostileCardList(card, cell.Line, cell.Row); }

                // A card with no targets skips the tick before its attack wait counter is updated,
                // so the wait only advances while targets exist.
                if (list.Count <= 0) { continue; }

                // When UpdateAtkWaitCounter returns true, the card does not act on this tick.
                if (card.UpdateAtkWaitCounter()) { continue; }

                foreach (QuestOpponentCard.OpponentCard op_card in list)
                {
                    // Each target receives AtkNum actions. For example, AtkNum 2 against 3 targets
                    // makes 6 AttackCard or HealCard calls.
                    for (int num = 0; num < card.AtkNum; num++)
                    {
                        if (card.IsTherapist)
                        {
                            card.HealCard(op_card.Card, op_card.Bias);
                            card.Log("do HealTo:" + (num + 1).ToString());
                        }
                        else
                        {
                            card.AttackCard(op_card.Card, op_card.Bias);
                            card.Log("do AttackTo:" + (num + 1).ToString());
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Runs before processBattle on each tick, so dead cards are cleared or have a stack
        /// consumed before anyone acts. It iterates a snapshot, which lets remove clear cells
        /// during the loop.
        /// </summary>
        private void processDead()
        {
            Dictionary<QuestCard, Cell> dic = this.GetCardsList();

            foreach (KeyValuePair<QuestCard, Cell> keyValue in dic)
            {
                QuestCard card = keyValue.Key;
                Cell cell = keyValue.Value;

                if (card.IsDead)
                {
                    if (card.IsStackCard)
                    {
                        // For a stack card, a life of zero or above uses up one stack and carries
                        // no overflow. A negative life uses up extra stacks for each full MaxLife
                        // of overflow, and the remainder is kept as damage.
                        int stack_num = 1;           //通常値は 1
                        int life = 0;                //通常値は 0

                        if (card.Life < 0)           //負の値になったらライフを再計算する
                        {
                            // Worked example: MaxLife 100 and Life -250 give m_life 250, mod 2 and
                            // a carried life of 50, so stack_num is 3. With StackNum 5 the card
                            // keeps 2 stacks, and its life is reset and then lowered by 50.
                            int m_life = (int)Mathf.Abs(card.Life);
                            int mod = m_life / (int)card.MaxLife;

                            life = m_life - (int)card.MaxLife * mod;
                            stack_num += mod;
                        }

                        card.StackNum -= stack_num;

                        // While at least one stack is left, the card stays on the board with
                        // refreshed life. Otherwise it falls through and is removed like any other
                        // dead card.
                        if (card.StackNum >= 1)  //0以下になったら破棄する
                        {
                            card.ResetLife();
                            card.Life -= life;
                            continue;
                        }
                    }

                    if (card.IsEnemy)
                    {
                        // An enemy death raises the player's destroy count and may produce a
                        // container drop.
                        QuestGameManager.Instance.Player.DestroyCardNum = QuestGameManager.Instance.Player.DestroyCardNum + 1;

                        QuestContainer.Rarity rarity = QuestGameManager.Instance.Container.Prob(card, Environment.TickCount);

                        // A drop object is only created when the rarity is not Invalid and the
                        // pool returns a positive point value. It is then placed at the HUD
                        // position that matches the card body's screen point under the player
                        // camera.
                        if (rarity != QuestContainer.Rarity.Invalid)
                        {
                            int point = QuestGameManager.Instance.Container.Pool(rarity);

                            if (point > 0)
                            {
                                GameObject container = QuestGameManager.Instance.Container.CreateDropObject(rarity, point);
                                Vector3 loc = QuestGameUIManager.ShowHud(container.GetComponent<RectTransform>(),
                                                                         QuestGameManager.Instance.Player.Camera.
                                                                         WorldToScreenPoint(card.PositionCardBody),
                                                                         Vector3.zero);
                                container.transform.position = loc;
                            }
                        }

                        QuestSound.PlaySound("se_battle_boss_gun_fire_p");
                        QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.Card,
                            new Dictionary<string, string>() { { "i", "cde" }, { "s", card.CardSerial } });
                    }
                    else
                    {
                        QuestSound.PlaySound("se_fusion_finish");
                        QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.Card,
                            new Dictionary<string, string>() { { "i", "cdm" }, { "s", card.CardSerial } });
                    }

                    // Both enemy and player deaths end here, which clears the cell and returns the
                    // card to its owner's deck.
                    remove(card, cell.Line, cell.Row);
                }
            }
        }

        /// <summary>
        /// Takes a card off the board. It returns false, and changes nothing, for a card not on the
        /// stage, for a card that is neither a stack nor a character card, or for a cell that is
        /// out of range or empty.
        /// </summary>
        private bool remove(QuestCard card, int line, int row)
        {
            if (card == null || !card.ExistsOnStage) { return false; }
            if (!card.IsStackCard && !card.IsCharacterCard) { return false; }
            if (line < 0 || row < 0 || line >= this.Lines || row >= this.Rows || this.cards[line, row] == null) { return false; }

            card.ExistsOnStage = false;
            card.SetArea(false, Vector3.zero);
            card.StopAllEffectCardAnimations();
            card.PlayCardAnimation("Hide");

            // Only a dead leader also plays the Death effect, on top of the Hide animation every
            // removed card plays.
            if (card.IsDead && card.IsLeader) { card.PlayEffectCardAnimation("Death"); }

            card.Owner.ReturnToDeck(card);

            // The cell is cleared last, after the card has been returned to the deck.
            this.cards[line, row] = null;

            return true;
        }

        /// <summary>
        /// Started by Move when a card reaches the far edge. After TimeDwell seconds, the card
        /// leaves the board toward the opposing anchor's depth.
        /// </summary>
        private IEnumerator waitDwellTime(QuestCard card, int line, int row)
        { //滞留時間の待ち

            yield return new WaitForSeconds(this.TimeDwell);

            // If the cell no longer holds this card (for example, processDead already removed it
            // during the wait), the coroutine stops without moving or removing anything.
            if (this.cards[line, row] != card) { yield break; }

            // The card keeps its x and y and only its z changes: player cards head toward the
            // enemy anchor's depth and enemy cards toward the player anchor's depth.
            Vector3 destPos = new Vector3(card.transform.position.x,
                                          card.transform.position.y,
                                          (card.Owner == QuestGameManager.Instance.Player) ? this.transformAnchorEnemy.position.z : this.transformAnchorPlayer.position.z);

            card.SetTargetPosition(destPos);
            remove(card, line, row);

            yield break;
        }

        /// <summary>
        /// A vehicle never takes a cell. It hits every card of the other owner on the board once
        /// with bias 1, then at once goes back to its owner's deck.
        /// </summary>
        private void putVehicle(QuestCard card)
        {
            for (int row = 0; row < this.Rows; row++)
            {
                for (int line = 0; line < this.Lines; line++)
                {
                    QuestCard op_card = this.cards[line, row];

                    if (op_card == null || op_card.Owner == card.Owner) { continue; }

                    card.AttackCard(op_card, 1f);
                }
            }

            QuestGameManager.Instance.Player.Quake();
            card.PlayVehicleAnimation();

            // Put set ExistsOnStage to true before calling here. Resetting it keeps later CanPut
            // and Move checks from treating the vehicle as on the board.
            card.ExistsOnStage = false;

            card.Owner.ReturnToDeck(card);
        }

        private void putCharacterOrStack(QuestCard card, int row)
        {
            if (card.Owner == QuestGameManager.Instance.Player)
            { 
                this.cards[0, row] = card;
                card.SetTargetPosition(this.transformAnchorCells[0, row].position);
                card.SetTargetRotation(QuestGameManager.Instance.Player.Camera.transform.rotation);
                card.SetArea(true, this.transformAnchorCells[0, row].position);
                QuestSound.PlaySound("se_battle_trap_on");
            }
            else
            {
                this.cards[this.Lines - 1, row] = card;
                // Enemy cards jump to their cell at once, while player cards are given a target to
                // move toward.
                card.SetTargetPositionImmediately(this.transformAnchorCells[this.Lines - 1, row].position);
                card.SetTargetRotationImmediately(QuestGameManager.Instance.Player.Camera.transform.rotation);
                card.SetArea(true, this.transformAnchorCells[this.Lines - 1, row].position);
                QuestSound.PlaySound("se_evolve_eff1");
            }

            // The force bonus is applied before the skill, so a skill that scales the same
            // property multiplies the value that already includes the bonus.
            if (processForceBonusOf(card)) { }

            if (card.Skill != null && processSkillOf(card))
            {
                QuestSound.PlaySound("se_battle_skill");
            }
        }

        /// <summary>
        /// Restores a card to an exact cell when resuming play. It skips every CanPut check and
        /// applies no sound, force bonus or skill, so the card's properties are left as they are.
        /// </summary>
        private void putCharacterOrStackInResumePlay(QuestCard card, int line, int row)
        {
            if (card.Owner == QuestGameManager.Instance.Player)
            {
                this.cards[line, row] = card;
                card.SetTargetPosition(this.transformAnchorCells[line, row].position);
                card.SetTargetRotation(QuestGameManager.Instance.Player.Camera.transform.rotation);
                card.SetArea(true, this.transformAnchorCells[line, row].position);
            }
            else
            {
                this.cards[line, row] = card;
                card.SetTargetPositionImmediately(this.transformAnchorCells[line, row].position);
                card.SetTargetRotationImmediately(QuestGameManager.Instance.Player.Camera.transform.rotation);
                card.SetArea(true, this.transformAnchorCells[line, row].position);
            }
        }

        /// <summary>
        /// When the card's attribute matches its owner's force side, every float property of
        /// QuestCard named in ForceSideEffectParameter is scaled. Names that match no property, or
        /// that hold a null or non-float value, are skipped.
        /// </summary>
        private bool processForceBonusOf(QuestCard card)
        {
            if (card.Owner.ForceSide != card.Attribute) { return false; }

            foreach (string parameter in card.Owner.ForceSideEffectParameter)
            {
                PropertyInfo pi = typeof(QuestCard).GetProperty(parameter);
                if (pi == null) { continue; }

                object pv = pi.GetValue(card, null);

                if (pv == null) { continue; }

                Type type = pv.GetType();

                if (type != typeof(float)) { continue; }

                // The percentage becomes a multiplier. For example, ForceSideEffect 20 gives 1.2,
                // so a float property of 50 becomes 60, and -10 gives 0.9.
                float value = (100f + card.Owner.ForceSideEffect) / 100f;

                pi.SetValue(card, (float)pv * value, null);
            }

            return true;
        }

        /// <summary>
        /// Applies a battle-start skill by scaling one float property on each targeted card on the
        /// board. The property is read from QuestCard.SkillData when the parameter is "Effect" and
        /// from QuestCard otherwise. It returns true only when a property was resolved, even if no
        /// card matched.
        /// </summary>
        private bool processSkillOf(QuestCard card)
        {
            if (!card.HasSkill) { return false; }

            QuestCard.SkillData skill = card.Skill;

            if (skill.Opportunity != QuestCard.SkillData._Opportunity.battle_start) { return false; } //戦闘開始時のみ
            if (string.IsNullOrEmpty(skill.Parameter)) { return false; }

            // The Skill effect plays before the property lookup, so it still plays when the
            // parameter names no property and the method returns false.
            card.PlayEffectCardAnimation("Skill");

            PropertyInfo pi = ((skill.Parameter == "Effect") ? typeof(QuestCard.SkillData) : typeof(QuestCard)).GetProperty(skill.Parameter);
            string effectText = (skill.Effect >= 0f) ? "Up" : "Down";

            if (pi == null) { return false; }

            for (int row = 0; row < this.Rows; row++)
            {
                for (int line = 0; line < this.Lines; line++)
                {
                    QuestCard targetCard = this.cards[line, row];

                    // Targets are matched by Uid against skill.Targets, so the skill can reach
                    // cards of either owner. When the parameter is "Effect", a target must also
                    // have a skill whose value can be scaled.
                    if (targetCard == null || skill.Targets == null || !skill.Targets.Contains(targetCard.Uid)) { continue; }
                    if (skill.Parameter == "Effect" && !targetCard.HasSkill) { continue; }

                    object pv = pi.GetValue(((skill.Parameter == "Effect") ? targetCard.Skill : (object)targetCard), null);

                    if (pv == null) { continue; }

                    Type type = pv.GetType();

                    if (type != typeof(float)) { continue; }

                    // For example, skill.Effect 15 multiplies by 1.15 and plays EffectUp, while
                    // -20 multiplies by 0.8 and plays EffectDown. An Effect of 0 leaves the value
                    // unchanged but still plays EffectUp.
                    float value = (100f + skill.Effect) / 100f;

                    pi.SetValue(((skill.Parameter == "Effect") ? targetCard.Skill : (object)targetCard), (float)pv * value, null);

                    targetCard.PlayEffectCardAnimation("Effect" + effectText);
                }
            }

            QuestGameUIManager.EnqueueInfo(new QuestGameUIPanel.Content(card.Owner, String.Format("[{0}] {1}", card.CardName, skill.Comment)));

            return true;
        }

        /// <summary>
        /// カードを動かします
        /// </summary>
        /// <param name="card"></param>
        /// <param name="isEdge"></param>
        /// <returns></returns>
        public bool Move(QuestCard card, out bool isEdge)
        {
            // Finds the card's cell and moves it one line toward the other side if the next cell
            // is free. isEdge is set when that step lands on the opponent's home line. It returns
            // false when the card is not a board card, is not found, or is blocked.
            isEdge = false;

            if (card == null || !card.ExistsOnStage) { return false; }
            if (!card.IsStackCard && !card.IsCharacterCard) { return false; }

            for (int row = 0; row < this.Rows; row++)
            {
                for (int line = 0; line < this.Lines; line++)
                {
                    if (card != this.cards[line, row]) { continue; }

                    // Player cards move toward higher line numbers. A blocked player card falls
                    // through to the enemy branch, which does not match it, so the search goes on
                    // and ends with false.
                    if (card.Owner == QuestGameManager.Instance.Player && this.cards[line + 1, row] == null)
                    {
                        this.cards[line, row] = null;
                        this.cards[line + 1, row] = card;
                        card.SetTargetPosition(this.transformAnchorCells[line + 1, row].position);
                        card.SetArea(true, this.transformAnchorCells[line + 1, row].position);

                        QuestSound.PlaySound("se_forcebattle_switch");

                        //盤面端に到達していたら
                        if (line == this.Lines - 2)
                        { 
                            isEdge = true;
                            card.DamageCharacter();
                            // The coroutine gets the destination cell, so its check is made
                            // against the cell the card has just entered.
                            StartCoroutine(this.waitDwellTime(card, line + 1, row));
                        }

                        return true;
                    }
                    else if (card.Owner == QuestGameManager.Instance.Enemy && this.cards[line - 1, row] == null)
                    {
                        this.cards[line, row] = null;
                        this.cards[line - 1, row] = card;
                        card.SetTargetPosition(this.transformAnchorCells[line - 1, row].position);
                        card.SetArea(true, this.transformAnchorCells[line - 1, row].position);

                        QuestSound.PlaySound("se_cancel");

                        if (line == 1)
                        { 
                            isEdge = true;
                            card.DamageCharacter();
                            StartCoroutine(this.waitDwellTime(card, line - 1, row));
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        public Vector3 GetAnchorPosition(int line, int row)
        {
            // Coordinates at or past the grid size give Vector3.zero instead of an anchor
            // position.
            if (line >= this.Lines || row >= this.Rows) { return Vector3.zero; }

            return this.transformAnchorCells[line, row].position;
        }

        public QuestCard GetCard(int line, int row)
        {
            // Gives null for a missing grid, any coordinate outside 0..Lines-1 and 0..Rows-1, or
            // an empty cell, so callers can probe cells freely.
            if (this.cards == null || line < 0 || row < 0 || line >= this.Lines || row >= this.Rows || this.cards[line, row] == null) { return null; }

            return this.cards[line, row];
        }

        public bool CanPut(QuestCard card, int row)
        {
            // A card is rejected when its cost is higher than the owner's current cost; for
            // example, CurrentCost 3 and Cost 4 fails. Vehicles pass once this cost check
            // succeeds, because they never take a cell.
            if (card == null || card.Owner.CurrentCost - card.Cost < 0) { return false; }
            if (card.IsVehicleCard) { return true; }
            if (card.IsCharacterCard || card.IsStackCard)
            {
                if (card.ExistsOnStage) { return false; }
                if (row < 0 || row >= this.Rows) { return false; }

                // A positive CardMaxPerRow limits how many of the owner's own cards may be in this
                // row across all lines; 0 or less means no limit. For example, with a limit of 2
                // and two own cards in row 1, a third is refused.
                if (card.Owner.CardMaxPerRow > 0)
                {
                    int num = 0;

                    for (int line = 0; line < this.Lines; line++)
                    {
                        if (this.cards[line, row] != null && this.cards[line, row].Owner == card.Owner)
                        {
                            num++;
                        }
                    }

                    if (num >= card.Owner.CardMaxPerRow) { return false; }
                }

                // Only the owner's home cell in the row must be free. Cards further along the row
                // do not block placement.
                if (card.Owner == QuestGameManager.Instance.Player)
                {
                    if (this.cards[0, row] != null) { return false; }
                }
                else
                {
                    if (this.cards[this.Lines - 1, row] != null) { return false; }
                }
                return true;
            }
            return false;
        }

        //デバッグログ用
        private void addPutCount(QuestCard card, string key)
        {
            // Counts placements by the player only, keyed by the row number as text or by
            // "vehicle". For example, a third player card put in row 1 leaves PutCount["1"] at 3.
            // Each counted placement is also pooled to the play log.
            if (card == null) { return; }
            if (!card.IsPlayer) { return; }

            int value = 0;

            if (this.PutCount.ContainsKey(key))
            {
                value = this.PutCount[key];
            }

            value += 1;

            this.PutCount[key] = value;

            QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.Put, new Dictionary<string, string>() {
                    { "i", "cp" },
                    { "s", card.CardSerial },
                    { "r", key },
                });
        }

        public bool Put(QuestCard card, int row)
        {
            // All validation happens in CanPut. ExistsOnStage is set before dispatch, and
            // putVehicle sets it back to false.
            if (CanPut(card, row) == false) return false;

            card.ExistsOnStage = true;

            if (card.IsVehicleCard)
            { 
                putVehicle(card);
                QuestSound.PlaySound("se_start_xwing");
                addPutCount(card, "vehicle");
                 
                return true;
            }
            else if (card.IsCharacterCard || card.IsStackCard)
            {
                putCharacterOrStack(card, row);
                addPutCount(card, row.ToString());

                return true;
            }

            return false;
        }

        //リジューム用
        public bool PutInResumePlay(QuestCard card, int line, int row)
        {
            // Only character and stack cards can be restored. No bounds or occupancy check is
            // made, so line and row must be a valid, free cell.
            if (card.IsCharacterCard || card.IsStackCard) 
            { 
                card.ExistsOnStage = true;
                putCharacterOrStackInResumePlay(card, line, row);
                addPutCount(card, row.ToString());  //デバッグログ用
                return true; 
            }

            return false;
        }

        public void PlayExplosion(Vector3 position)
        {
            // Reuses the oldest explosion: it is taken from the front, deactivated and reactivated
            // at the new position so it plays again, then queued at the back. When more explosions
            // overlap than the pool holds, the earliest one is cut short.
            GameObject explosion_go = this.explosions.Dequeue();
            explosion_go.SetActive(false);
            explosion_go.transform.position = position;
            explosion_go.SetActive(true);

            this.explosions.Enqueue(explosion_go);
        }

        /// <summary>
        /// 生存中のカードリストを盤面座標つきで返します
        /// </summary>
        /// <returns></returns>
        public Dictionary<QuestCard, Cell> GetCardsList()
        {
            // Keys are card instances, so each card must occupy at most one cell, because
            // Dictionary.Add throws on a duplicate key. The result is a new dictionary that
            // callers can iterate while the board changes.
            Dictionary<QuestCard, Cell> list = new Dictionary<QuestCard, Cell>();

            for (int line = 0; line < this.Lines; line++)
            {
                for (int row = 0; row < this.Rows; row++)
                {
                    QuestCard card = this.GetCard(line, row);

                    // Unity's bool conversion of an object is false for null and for destroyed
                    // objects, so both are left out.
                    if (card) { list.Add(card, new Cell(line, row)); }
                }
            }

            return list;
        }

        /// <summary>
        /// 指定された列のカードリストを返します
        /// </summary>
        /// <param name="row"></param>
        /// <param name="isPlayer"></param>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public List<QuestCard> GetCardsListRow(int row, bool isPlayer = true, bool isEnemy = true)
        {
            List<QuestCard> list = new List<QuestCard>();

            for (int i = 0; i < this.Lines; i++)
            {
                QuestCard card = this.GetCard(i, row);

                // The two flags filter by side. With both set to true, every card in the row is
                // returned, in line order from the player side.
                if (card) { if ((isPlayer && card.IsPlayer) || (isEnemy && card.IsEnemy)) { list.Add(card); } }
            }

            return list;
        }

        public List<QuestCard> GetPlayerCardsListRow(int row)
        {
            return GetCardsListRow(row, true, false);
        }

        public List<QuestCard> GetEnemyCardsListRow(int row)
        {
            return GetCardsListRow(row, false, true);
        }

        public Cell GetCardCell(QuestCard card)
        {
            if (card != null)
            {
                for (int line = 0; line < this.Lines; line++)
                {
                    for (int row = 0; row < this.Rows; row++)
                    {
                        QuestCard c = this.GetCard(line, row);

                        // Matches by CardSerial rather than by reference. The Cell (-1, -1) is
                        // returned when the card is null or not on the board.
                        if (c != null && c.CardSerial == card.CardSerial) { return new Cell(line, row); }
                    }
                }
            }

            return new Cell(-1, -1);
        }

        private void Awake()
        {
            // The grid is built before anything else uses Lines, Rows or the arrays. Start relies
            // on Rows when it sizes the explosion pool.
            createStageData();

            this.battleElapsedTime = 0;

            this.explosions = new Queue<GameObject>();

            PutCount = new SortedDictionary<string, int>();
        }

        private void Start()
        {
            // The pool holds two explosions per row; for example, 3 rows give 6 pooled explosions.
            for (int i = 0; i < this.Rows * 2; i++)
            {
                GameObject explosion_go = Instantiate(prefabExplosion, Vector3.zero, Quaternion.identity) as GameObject;

                explosion_go.SetActive(false);

                this.explosions.Enqueue(explosion_go);
            }

        }

        void Update()
        {
            if (QuestGameManager.Instance.GameState != QuestGameManager.GameStateType.Playing) { return; }

            // A battle tick fires once the accumulated time reaches the interval, and the timer
            // then restarts from zero. The frame that fires does not add its own deltaTime.
            if (this.battleElapsedTime >= this.BattleIntervalTime)
            {
                processDead();
                processBattle();

                this.battleElapsedTime = 0.0f;
            }
            else
            {
                this.battleElapsedTime += UnityEngine.Time.deltaTime;
            }

            //タイムのカウントダウン
            QuestSound.PlaySoundTimerCountDown(AlertTime, Time, UnityEngine.Time.deltaTime);

            // The stage clock runs every playing frame, separate from the battle interval. The UI
            // gets whole seconds by truncation.
            Time -= UnityEngine.Time.deltaTime;
            QuestGameUIManager.Time = (int)Time;
            QuestGameUIManager.ElapsedTime = (int)StageElapsedTime;
            QuestGameUIManager.SetTimeColorWithResttime(AlertTime, Time);

            // Checks run in priority order: both lives at zero or below while time remains is a
            // Draw, only the enemy's is a Win, and the player's life at zero or below, or the time
            // running out, is a Loss. Each result is pooled to the play log with the numeric
            // battle state.
            if (QuestGameManager.Instance.Player.Life <= 0 && QuestGameManager.Instance.Enemy.Life <= 0 && Time >= 0)
            {
                QuestGameManager.Instance.BattleState = QuestGameManager.BattleStateType.Draw;
                QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.System,
                    new Dictionary<string, string>() { { "i", "ge" }, { "s", ((int)QuestGameManager.Instance.BattleState).ToString() } });
                return;
            }
            else if (QuestGameManager.Instance.Enemy.Life <= 0 && Time >= 0)
            {
                QuestGameManager.Instance.BattleState = QuestGameManager.BattleStateType.Win;
                QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.System,
                    new Dictionary<string, string>() { { "i", "ge" }, { "s", ((int)QuestGameManager.Instance.BattleState).ToString() } });
                return;
            }
            else if (QuestGameManager.Instance.Player.Life <= 0 || Time < 0)
            {
                QuestGameManager.Instance.BattleState = QuestGameManager.BattleStateType.Lose;
                QuestGameManager.Instance.PlayLog.Pool(QuestPlayLog.LogLevel.System,
                    new Dictionary<string, string>() { { "i", "ge" }, { "s", ((int)QuestGameManager.Instance.BattleState).ToString() } });
                return;
            }
        }

        /// <summary>盤面位置を格納する構造体</summary>
        public struct Cell
        {
            /// <summary>
            /// Board coordinate that uses the same [line, row] order as the arrays; GetCardCell
            /// uses (-1, -1) to mean not found.
            /// </summary>
            public Cell(int line, int row)
            {
                this.Line = line;
                this.Row = row;
            }

            public int Line { get; set; }
            public int Row { get; set; }
        }


    }
}
