/*
 * Acts as a one-shot trigger volume. After SetBattleCard configures it, the first collider with a
 * different tag makes it destroy itself, report the stored result to the battle manager and lower
 * the effect manager's CoroutineCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaVinci;

public class BattleCollider : MonoBehaviour
{
    BattleManager bMgr = null;

    BattleWeaponEffectManager beMgr = null;

	IDictionary resultDic = null;
	
	BattleCard[] battleCard = new BattleCard[2];

    bool enterFlag = true;
	//==================================================================================================
	// Method
	//==================================================================================================

	public void SetBattleCard(BattleManager bm, BattleWeaponEffectManager bem, IDictionary resultdic, params BattleCard[] bcarr){
		bMgr = bm;
        beMgr = bem;
		resultDic = resultdic;
		battleCard = bcarr;
    }
    void OnTriggerEnter(Collider other){
        // enterFlag stops a second report if another trigger event arrives before Destroy takes
        // effect at the end of the frame.
        if (gameObject.tag != other.gameObject.tag && enterFlag)
        {
            Destroy(this.gameObject);
            bMgr.ReceiveDamage(resultDic, battleCard);
            beMgr.CoroutineCount--;
            enterFlag = false;
        }
    }
}
