/*
 * Applies a stored battle result once, when this trigger first touches a collider whose tag
 * differs from its own. SetBattleCard must run before any contact, since the trigger uses the
 * managers and cards it stores.
 */
using UnityEngine;
using System.Collections;

namespace Jalvabex.Battle {
    public class BattleCollider : MonoBehaviour {
        private BattleManager bMgr;
        private BattleWeaponEffectManager beMgr;
        private IDictionary resultDic;
        private BattleCard[] battleCard = new BattleCard[2];

        //判定を毎フレーム呼んでいるので
        private bool enterFlag = true;
        /// <summary>
        /// ブラスターの初期化
        /// </summary>
        /// <param name="bm">BMG.</param>
        /// <param name="resultdic">Resultdic.</param>
        /// <param name="bcarr">Bcarr.</param>
        public void SetBattleCard (BattleManager bm, BattleWeaponEffectManager bem, IDictionary resultdic, params BattleCard[] bcarr) {
            bMgr = bm;
            beMgr = bem;
            resultDic = resultdic;
            battleCard = bcarr;
        }

        //コライダー同士が接触した（かもしれない）時呼ばれる
        void OnTriggerEnter (Collider other) {
            
            //タグが違う時のみ判定スタート　しかし、複数個ずつに当たっていくので、できるだけ多くのフレームのどこかで当たってたら判定を通す
            
            if (this.gameObject.tag != other.gameObject.tag && enterFlag) {
                // Destroy takes effect at frame end, so the damage call and counter decrement
                // below still run; clearing enterFlag stops repeat triggers in the same frame.
                Destroy(this.gameObject);
                bMgr.ReceiveDamage (resultDic, battleCard);
                beMgr.CoroutineCount = beMgr.CoroutineCount - 1;
                enterFlag = false;
            }
            
        }
    }
}
