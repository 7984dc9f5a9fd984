/*
 * Copies a three-index card grid (side, row, slot) into six named arrays, three rows each for ally
 * and enemy. Initialize allocates the arrays and fills them, DeckUpdate refreshes them from the
 * grid, and Show logs every filled slot.
 */
using UnityEngine;

namespace Jalvabex.Battle {
    public class BattleDeck : MonoBehaviour {
        public BattleCard[] allydeck1;
        public BattleCard[] allydeck2;
        public BattleCard[] allydeck3;
        public BattleCard[] enemydeck1;
        public BattleCard[] enemydeck2;
        public BattleCard[] enemydeck3;

        /// <summary>
        /// 最初にこれを呼んで初期化
        /// </summary>
        /// <param name="bcdeck">Bcdeck.</param>
        public void Initialize (BattleCard[,,] bcdeck) {
            // Each array holds 6 slots, and DeckUpdate writes DECK_X of them, so DECK_X must be at
            // most 6. Call Initialize before DeckUpdate or Show, since they index these arrays.
            allydeck1 = new BattleCard[6];
            allydeck2 = new BattleCard[6];
            allydeck3 = new BattleCard[6];
            enemydeck1 = new BattleCard[6];
            enemydeck2 = new BattleCard[6];
            enemydeck3 = new BattleCard[6];
            DeckUpdate (bcdeck);
        }

        /// <summary>
        /// 毎フレーム呼び出して、
        /// </summary>
        /// <param name="bcdeck">Bcdeck.</param>
        public void DeckUpdate (BattleCard[,,] bcdeck) {
            // The first index is the side (0 ally, 1 enemy), the second the row, the third the
            // slot. For example, bcdeck[1,2,3] goes to enemydeck3[3]. References are copied, so
            // empty grid slots become nulls here. bcdeck must be at least [2,3,DECK_X].
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                allydeck1 [i] = bcdeck [0, 0, i];
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                allydeck2 [i] = bcdeck [0, 1, i];
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                allydeck3 [i] = bcdeck [0, 2, i];
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                enemydeck1 [i] = bcdeck [1, 0, i];
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                enemydeck2 [i] = bcdeck [1, 1, i];
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                enemydeck3 [i] = bcdeck [1, 2, i];
            }

        }

        /// <summary>
        /// 発展途上コード
        /// </summary>
        public void Show () {
            // Null slots are skipped, so only occupied positions are logged, with a side and row
            // label and the card's name.
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                if (allydeck1 [i] != null) {
                    Debug.Log ("<color=lime>Ally前列 " + i + "番目　" + allydeck1 [i].name + "</color>");
                }
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                if (allydeck2 [i] != null) {
                    Debug.Log ("<color=lime>Ally中列 " + i + "番目　" + allydeck2 [i].name + "</color>");
                }
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                if (allydeck3 [i] != null) {
                    Debug.Log ("<color=lime>Ally後列 " + i + "番目　" + allydeck3 [i].name + "</color>");
                }
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                if (enemydeck1 [i] != null) {
                    Debug.Log ("<color=blue>Enemy前列 " + i + "番目　" + enemydeck1 [i].name + "</color>");
                }
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                if (enemydeck2 [i] != null) {
                    Debug.Log ("<color=blue>Enemy中列 " + i + "番目　" + enemydeck2 [i].name + "</color>");
                }
            }
            for (int i = 0; i < BattleDefine.DECK_X; i++) {
                if (enemydeck3 [i] != null) {
                    Debug.Log ("<color=blue>Enemy後列 " + i + "番目　" + enemydeck3 [i].name + "</color>");
                }
            }
        }
    }
}
