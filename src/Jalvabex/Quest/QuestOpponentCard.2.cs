/*
 * Chooses which cards a card's action hits on the stage grid, and with what multiplier, returning
 * them as OpponentCard entries. GetHostileCardList dispatches on the card's attack area type to a
 * single-target scan, a backward scan, an all-board sweep or a fixed table of cell offsets.
 * GetRecoveryCardList picks at most one ally, or the card itself, for healing or repair. Offsets
 * are mirrored by side, since a player card's forward direction is +1 on the line axis and an
 * enemy card's is -1. Multipliers come from the owner's coefficient tables, given in percent and
 * divided by 100, with 100 assumed when a key is absent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVABEX.Quest
{
    public class QuestOpponentCard : QuestObject
    {
        /// <summary>
        /// Member order matters: card.AtkAreaType is compared against these members cast to int, so
        /// the first member is 0, the second 1, and so on.
        /// </summary>
        private enum AttackAreaTypeDef
        {
                ATTACK_AREA_TYPE_SINGLE,			///< 順列直線
                ATTACK_AREA_TYPE_WIDE,				///< 拡散攻撃
                ATTACK_AREA_TYPE_PENETRATE,			///< 貫通攻撃
                ATTACK_AREA_TYPE_CONVEX,			///< 凸型攻撃
                ATTACK_AREA_TYPE_SINGLE_PRIO_VEHICLE,	///< 単打優先車両攻撃
                ATTACK_AREA_TYPE_CROSS,				///< 十字
                ATTACK_AREA_TYPE_SINGLE_BACKWARD,	///< うしろ斜め攻撃＋回復対象
                ATTACK_AREA_TYPE_ALL,				///< 全体攻撃
        };

        /// <summary>
        /// A cell offset relative to the acting card: Line counts steps forward and Row steps
        /// sideways, and both are multiplied by the card's forward direction when the cell is
        /// looked up.
        /// </summary>
        private struct AttackRangeParam
        {
            public AttackRangeParam(int line, int row, float bias)
            {
                Line = line;
                Row = row;
                Bias = bias;
            }

            public int Line { get; set; }
            public int Row { get; set; }
            public float Bias { get; set; }
        };

        // 同士討ち補正の倍率があるものかどうか
        private static Dictionary<AttackAreaTypeDef, string>specialCoefficientsStringList = new Dictionary<AttackAreaTypeDef, string>()
        {
            {AttackAreaTypeDef.ATTACK_AREA_TYPE_WIDE, "Sweep"},
            {AttackAreaTypeDef.ATTACK_AREA_TYPE_PENETRATE, "Pierce"},
            {AttackAreaTypeDef.ATTACK_AREA_TYPE_CONVEX, "SemiCircle"},
            {AttackAreaTypeDef.ATTACK_AREA_TYPE_SINGLE_BACKWARD, "Sniper"},
            {AttackAreaTypeDef.ATTACK_AREA_TYPE_ALL, "All"},
        };
        
        // 範囲攻撃・回復のデフォルトの設定
        private static AttackRangeParam[] WideRangeParam =
        {
            new AttackRangeParam(1, 0, 1.0f),   // 前
            new AttackRangeParam(1, -1, 1.0f),  // 右前
            new AttackRangeParam(1, 1, 1.0f),   // 左前
        };

        private static AttackRangeParam[] PenetrateRangeParam =
        {
            new AttackRangeParam(1, 0, 1.0f),   // 前
            new AttackRangeParam(2, 0, 1.0f),   // 前の前
            new AttackRangeParam(3, 0, 1.0f),   // 前の前の前
        };

        /// <summary>
        /// The wide pattern plus the cell two ahead, four cells in all.
        /// </summary>
        private static AttackRangeParam[] ConvexRangeParam =
        {
            new AttackRangeParam(1, 0, 1.0f),   // 前
            new AttackRangeParam(1, -1, 1.0f),  // 右前
            new AttackRangeParam(1, 1, 1.0f),   // 左前
            new AttackRangeParam(2, 0, 1.0f),   // 前の前
        };


        /// <summary>
        /// 敵勢方向をあらわす係数を取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <returns>敵勢方向をあらわす係数</returns>
        private static int getFowardDirection(QuestCard card)
        {
            return (card.IsPlayer == true) ? 1 : -1;
        }

        /// <summary>
        /// 同士討ち補正の倍率を取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <returns>同士討ち補正の倍率</returns>
        private static float getSpecialCoefficients(QuestCard card)
        {
            // A missing card gives 0, area types without an entry in specialCoefficientsStringList
            // give 1.0, and mapped types read the owner's SpecialCoefficients in percent.
            if (!(bool)card)
            {
                return 0.0f;
            }

            string key = "";
            if (specialCoefficientsStringList.ContainsKey((AttackAreaTypeDef)card.AtkAreaType))
            {
                key = specialCoefficientsStringList[(AttackAreaTypeDef)card.AtkAreaType];
            }
            else
            {
                return 1.0f;
            }

            // An absent key counts as 100 percent; for example, a stored Pierce value of 60 gives
            // 0.6 for every penetrate target beyond the front cell.
            float coefficientsValue = 100.0f;
            if(card.Owner.SpecialCoefficients.ContainsKey(key)){coefficientsValue = card.Owner.SpecialCoefficients[key];}
            Debug.Log("getSpecialCoefficients value:" + coefficientsValue);

            return coefficientsValue / 100.0f;
        }

        /// <summary>
        /// 単一カードのみ取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <param name="line">行番</param>
        /// <param name="row">列番</param>
        /// <returns>攻撃対象カードのリスト</returns>
        private static List<OpponentCard> getHostileCardSingle(QuestCard card, int line, int row)
        {
            List<OpponentCard> hostileCardList = new List<OpponentCard>();
            int fowardDirection = getFowardDirection(card);

            if (card == null)
            {
                return hostileCardList;
            }

            // 攻撃セル情報にそって、対戦相手の情報を習得する
            for (int i = 1; i <= card.Range; i++)
            {
                QuestCard targetCandidatesCard = QuestManager.Stage.GetCard(line + (i * fowardDirection), row);
                if ((bool)targetCandidatesCard == true)
                {
                    if (card.IsHostile(targetCandidatesCard) == true)
                    {
                        // 対戦相手のカードを決定する
                        hostileCardList.Add(new OpponentCard(targetCandidatesCard, 1.0f));
                        break;
                    }
                }
            }

            return hostileCardList;
        }


        /// <summary>
        /// 後方から単一カードのみ取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <param name="line">行番</param>
        /// <param name="row">列番</param>
        /// <returns>攻撃対象カードのリスト</returns>
        private static List<OpponentCard> getHostileCardBackward(QuestCard card, int line, int row)
        {
            List<OpponentCard> hostileCardList = new List<OpponentCard>();
            int fowardDirection = getFowardDirection(card);

            if (card == null)
            {
                return hostileCardList;
            }

            // Unlike the forward scan, this one starts at the farthest cell within Range and walks
            // back toward the card. With Range 3 it checks +3, +2, then +1, and takes the farthest
            // hostile card, scaled by the special coefficient.
            float specialCoefficients = getSpecialCoefficients(card);

            // 攻撃セル情報にそって、対戦相手の情報を習得する
            for (int i = card.Range; i >= 1; i--)
            {
                QuestCard targetCandidatesCard = QuestManager.Stage.GetCard(line + (i * fowardDirection), row);
                if ((bool)targetCandidatesCard == true)
                {
                    if (card.IsHostile(targetCandidatesCard) == true)
                    {
                        // 対戦相手のカードを決定する
                        hostileCardList.Add(new OpponentCard(targetCandidatesCard, specialCoefficients));
                        break;
                    }
                }
            }
            return hostileCardList;
        }

        /// <summary>
        /// 全体攻撃を行う対象を取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <returns>攻撃対象カードのリスト</returns>
        private static List<OpponentCard> getHostileCardAll(QuestCard card)
        {
            List<OpponentCard> hostileCardList = new List<OpponentCard>();
            int fowardDirection = getFowardDirection(card);

            if (card == null)
            {
                return hostileCardList;
            }

            // 同士討ち補正値を取得する
            float specialCoefficients = getSpecialCoefficients(card);

            // Every hostile card on the whole stage is a target, all with the same special
            // coefficient, in line-then-row order; the acting card's position plays no part.
            for (int line = 0; line < QuestManager.Stage.Lines; line++)
            {
                for (int row = 0; row < QuestManager.Stage.Rows; row++)
                {
                    QuestCard targetCandidatesCard = QuestManager.Stage.GetCard(line, row);
                    if ((bool)targetCandidatesCard == true)
                    {
                        if (card.IsHostile(targetCandidatesCard) == true)
                        {
                            // 対戦相手のカードを決定する
                            hostileCardList.Add(new OpponentCard(targetCandidatesCard, specialCoefficients));                            
                        }
                    }
                }
            }
            return hostileCardList;
        }


        /// <summary>
        /// 攻撃対象カードを取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <param name="paramlist">生成対象を特定する座標リスト</param>
        /// <returns>攻撃対象カードのリスト</returns>
        private static List<OpponentCard> getHostileCardRangeParam(QuestCard card, int line, int row, AttackRangeParam[] paramlist)
        {
            List<OpponentCard> hostileCardList = new List<OpponentCard>();
            int fowardDirection = getFowardDirection(card);

            if (card == null)
            {
                return hostileCardList;
            }

            // 同士討ち補正値を取得する
            float specialCoefficients = getSpecialCoefficients(card);

            // 攻撃対象の座標を参照し、攻撃可能対象であれば抽出する
            foreach (var range in paramlist)
            {
                QuestCard targetCandidatesCard = QuestManager.Stage.GetCard(line + (range.Line * fowardDirection), row + (range.Row * fowardDirection));
                if ((bool)targetCandidatesCard == true)
                {
                    if (card.IsHostile(targetCandidatesCard) == true)
                    {
                        // 対戦相手のカードを決定する
                        float bias = 1.0f;
                        // Only the cell directly in front, offset (1, 0), keeps full strength; for
                        // example, with a coefficient of 0.8, a convex attack hits the front card
                        // at 1.0 and the others at 0.8.
                        if (range.Line != 1 || range.Row != 0)
                        {
                            // 後ろに位置してるものでngの場合の補正
                            bias = specialCoefficients;
                        }
                        hostileCardList.Add(new OpponentCard(targetCandidatesCard, bias));
                    }
                }
            }
            return hostileCardList;
        }

        /// <summary>
        /// 対象カードを取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <param name="line">行番</param>
        /// <param name="row">列番</param>
        /// <returns>攻撃対象カードのリスト</returns>
        public static List<OpponentCard> GetHostileCardList(QuestCard card, int line, int row)
        {
            List<OpponentCard> hostileCardList = new List<OpponentCard>();

            if (card == null)
            {
                return hostileCardList;
            }

            // Types without a case of their own, including SINGLE_PRIO_VEHICLE, CROSS and any
            // unknown value, fall through to the single-target scan.
            switch (card.AtkAreaType)
            {
                // 拡散攻撃（三列に影響
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_WIDE:
                    hostileCardList = getHostileCardRangeParam(card, line, row, WideRangeParam);
                    break;

                // 貫通攻撃（一列に影響
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_PENETRATE:
                    hostileCardList = getHostileCardRangeParam(card, line, row, PenetrateRangeParam);
                    break;

                // 凸型攻撃（大きな範囲に影響
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_CONVEX:
                    hostileCardList = getHostileCardRangeParam(card, line, row, ConvexRangeParam);
                    break;

                // うしろ斜め攻撃
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_SINGLE_BACKWARD:
                    hostileCardList = getHostileCardBackward(card, line, row);
                    break;

                // 全体攻撃
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_ALL:
                    hostileCardList = getHostileCardAll(card);
                    break;

                // デフォルトは単打扱いとする
                case (int)AttackAreaTypeDef.ATTACK_AREA_TYPE_SINGLE:
                default:
                    hostileCardList = getHostileCardSingle(card, line, row);
                    break;
            }

            return hostileCardList;
        }

        private static bool isNeedRecovery(QuestCard therapist, QuestCard target)
        {
            // A fully recovered card never needs treatment. Otherwise a healer can treat only
            // living cards and a repairer only machines, and a therapist that is neither may treat
            // any target.
            if (target.IsCompleteRecovery == true)
            {
                // 回復が必要ない状態の場合
                return false;
            }

            // 回復術師で、生体じゃないなら回復できない
            if (therapist.IsHealer && !target.IsLife)
            {
                return false;
            }

            // 修理師で、機械じゃないなら回復できない
            if (therapist.IsRepairer && !target.IsMachine)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 技能可能なカードを取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <param name="line">行番</param>
        /// <param name="row">列番</param>
        /// <returns>該当するカードオブジェクト</returns>
        private static QuestCard getRecoveryQuestCard(QuestCard card, int line, int row)
        {
            if (card == null)
            {
                return null;
            }

            // カードが回復ユニットでなければ終了
            if (!card.IsTherapist)
            {
                return null;
            }

            // Only the cell directly in front is considered for an ally; the card never looks
            // further ahead or sideways.
            QuestCard frontCard      = QuestManager.Stage.GetCard(line + (1 * getFowardDirection(card)), row);
            QuestCard recoverFrontCard = null;

            // 前方の対象を得られなかった場合は自信のみを対象とする
            if (frontCard == null)
            {
                // An empty front cell, a hostile card there, or an ally that cannot be treated all
                // make the card fall back to itself.
                recoverFrontCard = card;
            }
            // 対象が敵の場合自分のみを対象とする
            else if (card.IsHostile(frontCard))
            {
                recoverFrontCard = card;
            }
            // 回復できない状態にのユニットは自分を対象とする
            else if (!isNeedRecovery(card, frontCard))
            {
                recoverFrontCard = card;
            }

            // 自分自身を回復できない状態の場合は対象が自分自身は除く
            if (recoverFrontCard)
            {
                // When falling back to itself, the front card is dropped, and the card itself is
                // dropped too if it needs no treatment. So the result is the front ally, otherwise
                // the card itself, otherwise null.
                frontCard = null;
                if (!isNeedRecovery(card, recoverFrontCard))
                {
                    recoverFrontCard = null;
                }
            }

            return frontCard != null ? frontCard : recoverFrontCard;
        }

        /// <summary>
        /// 回復係数を取得する.
        /// </summary>
        /// <param name="card">回復をおこなうカードの情報</param>
        /// <returns>回復係数</returns>
        private static float getRecoveryCoefficients(QuestCard card)
        {
            if (!(bool)card)
            {
                return 0.0f;
            }

            // Repairers use the Repair entry and every other therapist uses Heal; an absent entry
            // counts as 100 percent, and Heal 150 gives a factor of 1.5.
            string key = "Heal";
            if (card.IsRepairer)
            {
                key = "Repair";
            }
            Debug.Log("getRecoveryCoefficients key:" + key);

            float coefficientsValue = 100.0f;
            if(card.Owner.RecoveryCoefficients.ContainsKey(key)){coefficientsValue = card.Owner.RecoveryCoefficients[key];}
            Debug.Log("getRecoveryCoefficients value:" + coefficientsValue);

            return coefficientsValue / 100.0f;
        }

        /// <summary>
        /// 回復対象のカードを取得する.
        /// </summary>
        /// <param name="card">基準にするカードオブジェクト</param>
        /// <param name="line">行番</param>
        /// <param name="row">列番</param>
        /// <returns>回復対象カードのリスト</returns>
        public static List<OpponentCard> GetRecoveryCardList(QuestCard card, int line, int row)
        {
            List<OpponentCard> opponentCardList = new List<OpponentCard>();

            QuestCard frontCard = getRecoveryQuestCard(card, line, row);

            // The list holds at most one entry, pairing the chosen target with the acting card's
            // recovery factor, and it is empty when there is nothing to treat.
            if ((bool)frontCard == true)
            {
                opponentCardList.Add(new OpponentCard(frontCard, getRecoveryCoefficients(card)));
            }

            return opponentCardList;
        }


        /// <summary>
        /// Pairs a target card with the multiplier to apply to it: a damage factor from the hostile
        /// searches, or a recovery factor from GetRecoveryCardList.
        /// </summary>
        public class OpponentCard
        {
            public OpponentCard(QuestCard card, float bias)
            {
                Card = card;
                Bias = bias;
            }

            /// <summary>
            /// QuestCardのインスタンスを取得・設定する.
            /// </summary>
            public QuestCard Card { get; set; }

            /// <summary>
            /// 与ダメージ補正を取得・設定する.
            /// </summary>
            public float Bias { get; set; }
        }
    }
}
