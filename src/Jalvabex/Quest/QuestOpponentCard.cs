/*
 * Works out which cards a given card hits or restores, from its grid position on the stage and its
 * attack area type. GetHostileCardList switches on AtkAreaType and hands off to helpers that walk
 * the stage grid through QuestGameManager.Instance.Stage.GetCard. Each hit comes back as an
 * OpponentCard holding the target, a multiplier and the target's cell; the multiplier is read from
 * the owner's percentage tables and divided by 100. GetRecoveryCardList follows the same pattern
 * for a healer or repairer, choosing either the cell ahead or the card itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Jalvabex.Quest
{
    public class QuestOpponentCard : MonoBehaviour
    {
        /// <summary>
        /// Maps area types to keys in the owner's SpecialCoefficients table; getSpecialCoefficients
        /// gives any type missing from this map (SINGLE, SINGLE_PRIO_VEHICLE, CROSS) a multiplier
        /// of 1.0.
        /// </summary>
        static private Dictionary<AttackAreaTypeDef, string> specialCoefficientsStringList;

        /// <summary>
        /// One search result: the target card, the multiplier to apply to the effect, and the
        /// target's line and row on the stage grid.
        /// </summary>
        public class OpponentCard
        {
            public OpponentCard(QuestCard card, float bias, int line, int row)
            {
                Card = card;
                Bias = bias;
                Line = line;
                Row = row;
            }

            public QuestCard Card { get; set; }
            public float Bias { get; set; }
            public int Line { get; set; }
            public int Row { get; set; }
        }

        /// <summary>
        /// A cell offset from a search origin: Line counts cells forward and Row counts cells
        /// sideways, and getHostileCardRangeParam multiplies both by the forward direction.
        /// </summary>
        private struct AttackRangeParam
        {
            public AttackRangeParam(int line, int row, float bias) : this()
            {
                Line = line;
                Row = row;
                Bias = bias;
            }

            public int Line { get; set; }
            public int Row { get; set; }
            public float Bias { get; set; }
        }

        /// <summary>
        /// The three cells of the line just ahead: centre, then both sides.
        /// </summary>
        static private AttackRangeParam[] WideRangeParam =
        {
            new AttackRangeParam( 1, 0, 1.0f ),
            new AttackRangeParam( 1, -1, 1.0f ),
            new AttackRangeParam( 1, 1, 1.0f ),
        };

        //横一列貫通
        static private AttackRangeParam[] PenetrateRangeParam =
        {
            new AttackRangeParam( 1, 0, 1.0f ),
            new AttackRangeParam( 2, 0, 1.0f ),
            new AttackRangeParam( 3, 0, 1.0f ),
        };

        /// <summary>
        /// The three Wide cells plus one more cell two lines ahead of the centre.
        /// </summary>
        static private AttackRangeParam[] ConvexRangeParam =
        {
            new AttackRangeParam( 1, 0, 1.0f ),
            new AttackRangeParam( 1, -1, 1.0f ),
            new AttackRangeParam( 1, 1, 1.0f ),
            new AttackRangeParam( 2, 0, 1.0f ),
        };

        /// <summary>
        /// Values are implicit, so the order fixes the ints that GetHostileCardList compares with
        /// card.AtkAreaType; SINGLE_PRIO_VEHICLE and CROSS have no case of their own and fall to
        /// the default single search.
        /// </summary>
        private enum AttackAreaTypeDef
        {
            ATTACK_AREA_TYPE_SINGLE = 0,
            ATTACK_AREA_TYPE_WIDE,
            ATTACK_AREA_TYPE_PENETRATE,
            ATTACK_AREA_TYPE_CONVEX,
            ATTACK_AREA_TYPE_SINGLE_PRIO_VEHICLE,
            ATTACK_AREA_TYPE_CROSS,
            ATTACK_AREA_TYPE_SINGLE_BACKWARD,
            ATTACK_AREA_TYPE_SUPERLASER,
            ATTACK_AREA_TYPE_TURBOLASER,
        }
        /// <summary>
        /// TURBOLASER shares the SemiCircle key with CONVEX, matching the convex shape both types
        /// use in GetHostileCardList.
        /// </summary>
        static QuestOpponentCard()
        {
            specialCoefficientsStringList = new Dictionary<AttackAreaTypeDef, string>();
            specialCoefficientsStringList.Add(AttackAreaTypeDef.ATTACK_AREA_TYPE_WIDE, "Sweep");
            specialCoefficientsStringList.Add(AttackAreaTypeDef.ATTACK_AREA_TYPE_PENETRATE, "Pierce"); // 貫通補正
            specialCoefficientsStringList.Add(AttackAreaTypeDef.ATTACK_AREA_TYPE_CONVEX, "SemiCircle"); // 半円補正
            specialCoefficientsStringList.Add(AttackAreaTypeDef.ATTACK_AREA_TYPE_SINGLE_BACKWARD, "Sniper"); // 狙撃補正
            specialCoefficientsStringList.Add(AttackAreaTypeDef.ATTACK_AREA_TYPE_SUPERLASER, "All"); // 全補正
            specialCoefficientsStringList.Add(AttackAreaTypeDef.ATTACK_AREA_TYPE_TURBOLASER, "SemiCircle"); // 半円補正
        }

        private static int getFowardDirection(QuestCard card)
        {
            return card.IsPlayer ?  1 : -1;
        }

        /// <summary>
        /// Turns the owner's percentage into a factor, so a stored 150 gives 1.5 and a missing key
        /// falls back to 100, giving 1.0; a null card gives 0 and an unmapped area type gives 1.0
        /// without any table lookup.
        /// </summary>
        private static float getSpecialCoefficients(QuestCard card)
        {
            if (!card)
            {
                return 0.0f;
            }
            string key = string.Empty;
            if (specialCoefficientsStringList.ContainsKey((AttackAreaTypeDef)card.AtkAreaType))
            {
                key = specialCoefficientsStringList[(AttackAreaTypeDef)card.AtkAreaType];
            }
            else
            {
                // 補正対象外の値の場合
                return 1.0f;
            }
            float ret = 100.0f;
            if (card.Owner.SpecialCoefficients.ContainsKey(key))
            {
                ret = (float)card.Owner.SpecialCoefficients[key];
            }
            Debug.Log("getSpecialCoefficients value:" + ret.ToString());
            return ret / 100.0f;
        }

        private static List<OpponentCard> getHostileCardSingle(QuestCard card, int line, int row)
        {
            List<OpponentCard> ret = new List<OpponentCard>();

            int ffd = getFowardDirection(card);
            if (card == null)
                return ret;

            for (int i = 1; i <= card.Range; i++)
            {
                int dLine = line + i * ffd;
                int dRow = row;

                QuestCard opponent = QuestGameManager.Instance.Stage.GetCard(dLine, dRow);
                if (opponent)
                {

                    if (card.IsHostile(opponent))
                    {
                        ret.Add(new OpponentCard(opponent, 1.0f, dLine, dRow));
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same walk as the single search but from the farthest cell back toward the card, so it
        /// returns the farthest hostile within Range and applies the Sniper coefficient.
        /// </summary>
        private static List<OpponentCard> getHostileCardBackward(QuestCard card, int line, int row)
        {
            List<OpponentCard> ret = new List<OpponentCard>();

            int ffd = getFowardDirection(card);
            if (card == null)
                return ret;
            float specialCoefficients = getSpecialCoefficients(card);

            for (int i = card.Range; i >= 1; i--)
            {
                int dLine = line + i * ffd;
                int dRow = row;

                QuestCard opponent = QuestGameManager.Instance.Stage.GetCard(dLine, dRow);
                if (opponent)
                {

                    if (card.IsHostile(opponent))
                    {
                        ret.Add(new OpponentCard(opponent, specialCoefficients, dLine, dRow));
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Scans every cell of the stage regardless of the card's position, returning every hostile
        /// card, each with the same coefficient.
        /// </summary>
        private static List<OpponentCard> getHostileCardAll(QuestCard card)
        {
            List<OpponentCard> ret = new List<OpponentCard>();
            if (card == null)
                return ret;

            float specialCoefficients = getSpecialCoefficients(card);
            //敵がいるか
            for (int line = 0; line < QuestGameManager.Instance.Stage.Lines; line++)
            {
                for (int row = 0; row < QuestGameManager.Instance.Stage.Rows; row++)
                {
                    QuestCard opponent = QuestGameManager.Instance.Stage.GetCard(line, row);
                    if (opponent)
                    {
                        if (card.IsHostile(opponent))
                        {
                            ret.Add(new OpponentCard(opponent, specialCoefficients, line, row));
                        }
                    }
                }
            }

            return ret;
        }


        private static List<OpponentCard> getHostileCardRangeParam(QuestCard card, int line, int row, AttackRangeParam[] paramlist)
        {
            List<OpponentCard> ret = new List<OpponentCard>();

            int ffd = getFowardDirection(card);
            if (card == null)
                return ret;

            float specialCoefficients = getSpecialCoefficients(card);
            foreach (AttackRangeParam param in paramlist)
            {


                int dLine = line + param.Line * ffd;
                int dRow = row + param.Row * ffd;
                QuestCard opponent = QuestGameManager.Instance.Stage.GetCard(dLine, dRow);
                if (opponent)
                {

                    if (card.IsHostile(opponent))
                    {
                        float attCoef = 1.0f; // 中心の敵
                        // Only the offset (1,0), the cell straight ahead, keeps a full 1.0; with
                        // Penetrate, the cells two and three ahead get the coefficient.
                        if (param.Line != 1 || param.Row != 0)
                        {
                            attCoef = specialCoefficients; // 中心以外の敵
                        }
                        ret.Add(new OpponentCard(opponent, attCoef, dLine, dRow));
                    }
                }

            }
            return ret;
        }

        /// <summary>
        /// Returns an empty list for a null card or when no hostile card is inside the area.
        /// </summary>
        public static List<OpponentCard> GetHostileCardList(QuestCard card, int line, int row)
        {
            List<OpponentCard> ret = new List<OpponentCard>();
            if (card == null)
                return ret;

            switch (card.AtkAreaType)
            {
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_SINGLE:
                    ret = getHostileCardSingle(card, line, row);
                    break;
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_WIDE:
                    ret = getHostileCardRangeParam(card, line, row, WideRangeParam);
                    break;
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_PENETRATE:
                    ret = getHostileCardRangeParam(card, line, row, PenetrateRangeParam);
                    break;
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_CONVEX:
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_TURBOLASER:
                    List<OpponentCard> singleHostileList = getHostileCardSingle(card, line, row);
                    if (singleHostileList.Count > 0)
                    {
                        ret = getHostileCardRangeParam(card, singleHostileList[0].Line + (-1 * getFowardDirection(card)), singleHostileList[0].Row, ConvexRangeParam);
                    }
                    break;
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_SINGLE_BACKWARD:
                    ret = getHostileCardBackward(card, line, row);
                    break;
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_SUPERLASER:
                    ret = getHostileCardAll(card);
                    break;
                default:
                    ret = getHostileCardSingle(card, line, row);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// A target already at full recovery never qualifies; a card flagged both healer and
        /// repairer needs a target that is both life and machine.
        /// </summary>
        private static bool isNeedRecovery(QuestCard therapist, QuestCard target)
        {
            if (target.IsCompleteRecovery)
                return false;

            //生命にしか回復できない
            if (therapist.IsHealer && !target.IsLife)
                return false;
            //機械にしか回復できない
            if (therapist.IsRepairer && !target.IsMachine)
                return false;

            return true;
        }

        /// <summary>
        /// Looks one cell ahead. That card is the target only if it is friendly and needs recovery;
        /// otherwise the therapist itself is chosen, but only if it needs recovery. Returns null
        /// for a null card, for a non-therapist, or when neither candidate qualifies.
        /// </summary>
        private static OpponentCard getRecoveryQuestCard(QuestCard card, int line, int row)
        {
            if (card == null)
                return null;
            if (!card.IsTherapist)
                return null;

            int ffd = getFowardDirection(card);

            //移動方向に一つ進んだ先
            int dLine = line + 1 * ffd;
            int dRow = row;

            QuestCard opponent = QuestGameManager.Instance.Stage.GetCard(dLine, dRow);

            QuestCard my = null;

            //その先が空のマス
            if (opponent == null)
            {
                //オブジェクトを代理に選定
                my = card;
            }
            //その先に敵がいる
            else if (card.IsHostile(opponent))
            {
                //オブジェクトを代理に選定
                my = card;
            }
            //味方だけどレストアの必要無い
            else if (!isNeedRecovery(card, opponent))
            {
                //オブジェクトを代理に選定
                my = card;
            }

            // Clearing opponent makes sure the self branch below is taken whenever a fallback was
            // chosen, even when the cell ahead held a card.
            if (my)
            {
                opponent = null;
                if (!isNeedRecovery(card, my))
                {
                    my = null;
                }
            }

            //ターゲット
            if (opponent)
            {
                Debug.Log("recavery target:" + (line + 1 * ffd).ToString() + row.ToString());
                return new OpponentCard(opponent, getRecoveryCoefficients(card), line + 1 * ffd, row);
            }
            //ミー
            else if (my)
            {
                Debug.Log("recavery mine:" + line.ToString() + row.ToString());
                return new OpponentCard(my, getRecoveryCoefficients(card), line, row);
            }

            return null;
        }
        /// <summary>
        /// Uses the Repair key for repairers and Heal for any other card, then scales the
        /// percentage as getSpecialCoefficients does, with a missing key giving 1.0.
        /// </summary>
        private static float getRecoveryCoefficients(QuestCard card)
        {
            if (!card)
            {
                return 0.0f;
            }
            string key = "Heal";
            if (card.IsRepairer)
            {
                key = "Repair";
            }
            Debug.Log("getRecoveryCoefficients key:" + key);
            float ret = 100.0f;
            if (card.Owner.RecoveryCoefficients.ContainsKey(key))
            {
                ret = (float)card.Owner.RecoveryCoefficients[key];
            }
            Debug.Log("getRecoveryCoefficients value:" + ret.ToString());
            return ret / 100.0f;
        }
        /// <summary>
        /// The list holds either one entry or none.
        /// </summary>
        public static List<OpponentCard> GetRecoveryCardList(QuestCard card, int line, int row)
        {
            List<OpponentCard> ret = new List<OpponentCard>();
            OpponentCard recCard = getRecoveryQuestCard(card, line, row);
            if (recCard != null)
            {
                ret.Add(recCard);
            }
            return ret;
        }
    }
}
