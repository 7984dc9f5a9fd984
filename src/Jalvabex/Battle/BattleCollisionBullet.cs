/*
 * Drives one blaster shot from launch to resolution. SetBattleCard stores the managers and
 * results, reads each result code, starts a LifeTime timeout, and puts the shot into a reflect
 * state decided by the first result. Hit applies damage and hit effects, or turns the shot around
 * as a reflection. HitCheck then polls z positions each frame and calls Hit again when the shot
 * passes its target. Whichever path settles the outcome clears enterFlag, so LifeTime applies the
 * result itself only if no hit was handled. Auto_Stop hides each effect animator after its clip
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Jalvabex.Battle {
    public class BattleCollisionBullet : MonoBehaviour {
        private BattleManager bMgr;
        private BattleWeaponEffectManager bceMgr;
        private BattleBillboard bBillboard;
        /// <summary>
        /// One result dictionary per target; entry 0 alone decides reflection and reflected damage.
        /// </summary>
        private IDictionary[] resultDic;
        /// <summary>
        /// Last effect animator this shot showed; LifeTime hides it on expiry except in the
        /// AVOID_SABER state.
        /// </summary>
        private Animator enemy;
        private BattleHitEffect.HitEffectData hitEffectData;
        private string soundLabel = string.Empty;
        private string animName;
        /// <summary>
        /// Incremented for each damage animation started in Hit, while anim_count_temp is
        /// incremented each time Auto_Stop finishes one.
        /// </summary>
        private int anim_count;
        private int anim_count_temp;
        [SerializeField]
        private BattleDefine.ACTION_RESULT[] actionResult;
        [SerializeField]
        private BattleCard[] battleCard = new BattleCard[2];
        [SerializeField]
        public BattleDefine.REFLECT_FLAG reflectFlag;
        public int bulletid;

        public bool moveFlag = true;
        public bool PenetrateFlag;
        /// <summary>
        /// Stays true until the outcome is applied; Hit and LifeTime check it so damage and the
        /// CoroutineCount decrement are not applied again.
        /// </summary>
        public bool enterFlag = true;
        /// <summary>
        /// Set by LifeTime so any HitCheck loop stops polling.
        /// </summary>
        private bool stopFlag;
        /// <summary>
        /// Reflect outcome recorded at setup, used by LifeTime when the shot expires still in
        /// LAUNCH state.
        /// </summary>
        private BattleDefine.REFLECT_FLAG hitResultFlag;
        /// <summary>
        /// ブラスターの初期化
        /// </summary>
        /// <param name="bm">BMG.</param>
        /// <param name="resultdic">Resultdic.</param>
        /// <param name="bcarr">Bcarr.</param>
        public void SetBattleCard (BattleManager bm, BattleWeaponEffectManager bcem, BattleBillboard bBillboard, IDictionary[] resultdic, params BattleCard[] bcarr) {
            // battleCard[0] is the attacker and battleCard[1] the defender throughout this class;
            // the params array is kept as passed, not copied.
            bMgr = bm;
            bceMgr = bcem;
            this.bBillboard = bBillboard;
            resultDic = resultdic;
            battleCard = bcarr;
            bulletid = bMgr.GetBulletID();
            // Registers the shot on the attacking card's bulletList.
            bcarr[0].bulletList.Add(this);

            // The tag follows the attacker's side, so same-side trigger checks elsewhere can
            // compare tags.
            gameObject.tag = battleCard[0].ally_enemy_flag ? "Player" : "Enemy";

            // resultDic needs at least one entry, because actionResult[0] is read right after this
            // loop.
            actionResult = new BattleDefine.ACTION_RESULT[resultDic.Length];
            for (int i = 0; i < resultDic.Length; i++) {
                IDictionary di = resultDic[i];
                actionResult[i] = (BattleDefine.ACTION_RESULT)BattleDefine.ToInt(di["result"]);
            }
            BattleDefine.REFLECT_FLAG reflectflagtemp = BattleDefine.REFLECT_FLAG.NONE;
            // Only the first result picks the reflect outcome: REFLECT_DAMAGE or REFLECT_DEFEAT
            // give DAMAGE, REFLECT_AVOID gives AVOID_SHIELD, and AVOID gives AVOID_SABER only for
            // a blaster attacker facing the weapon range checked below.
            if (actionResult[0] == BattleDefine.ACTION_RESULT.REFLECT_DAMAGE || actionResult[0] == BattleDefine.ACTION_RESULT.REFLECT_DEFEAT)
            {
                reflectflagtemp = BattleDefine.REFLECT_FLAG.DAMAGE;
            }
            else if (actionResult[0] == BattleDefine.ACTION_RESULT.AVOID && battleCard[0].weaponCategory == BattleDefine.WEAPON_CATEGORY.BLASTER)
            {
                // Compares enum values as a range, so it covers every category from SABER1 through
                // PUNCH in declaration order, except the SABER2_BLUE type.
                if (battleCard[1].weaponCategory >= BattleDefine.WEAPON_CATEGORY.SABER1 && battleCard[1].weaponCategory <= BattleDefine.WEAPON_CATEGORY.PUNCH && battleCard[1].weaponType != BattleDefine.WEAPON_TYPE.SABER2_BLUE)
                {
                    reflectflagtemp = BattleDefine.REFLECT_FLAG.AVOID_SABER;
                }
            }
            else if (actionResult[0] == BattleDefine.ACTION_RESULT.REFLECT_AVOID)
            {
                reflectflagtemp = BattleDefine.REFLECT_FLAG.AVOID_SHIELD;
            }
            // Any reflect outcome starts the shot in LAUNCH; the outcome waits in hitResultFlag
            // until Hit or LifeTime uses it. Both branches start the same full-length timeout.
            if (reflectflagtemp != BattleDefine.REFLECT_FLAG.NONE)
            {
                StartCoroutine(LifeTime(BattleDefine.BLASTER_DIE_TIME));
                reflectFlag = BattleDefine.REFLECT_FLAG.LAUNCH;
                hitResultFlag = reflectflagtemp;
            }
            else
            {
                StartCoroutine(LifeTime(BattleDefine.BLASTER_DIE_TIME));
            }
            // With no hit effect data, animName and soundLabel stay empty, and Hit then skips the
            // sound and the damage animations.
            this.hitEffectData = BattleHitEffect.GetHitEffectData(bcarr[0], bMgr);
            this.animName = hitEffectData != null ? hitEffectData.effect_name : string.Empty;
            this.soundLabel = hitEffectData != null ? hitEffectData.sound_label : string.Empty;
        }

        /// <summary>
        /// Timeout for the shot, started at setup and again at half length when Hit reflects;
        /// whichever instance ends first stops every other coroutine on this component.
        /// </summary>
        private IEnumerator LifeTime (float time) {
            yield return new WaitForSeconds (time);
            // enterFlag still true means no Hit applied the outcome, so it is applied here without
            // effects.
            if (enterFlag) {
                IDictionary resultTemp = null;

                switch (reflectFlag) {
                    case BattleDefine.REFLECT_FLAG.NONE:
                        bceMgr.ReceiveDamage (resultDic, battleCard [0], 0);
                        break;
                    case BattleDefine.REFLECT_FLAG.AVOID_SABER:
                        break;
                    case BattleDefine.REFLECT_FLAG.AVOID_SHIELD:
                        break;
                    case BattleDefine.REFLECT_FLAG.LAUNCH:
                        // A shot that expired in LAUNCH applies reflected damage only if setup
                        // recorded DAMAGE; the avoid outcomes deal nothing.
                        if (hitResultFlag == BattleDefine.REFLECT_FLAG.DAMAGE)
                        {
                            resultTemp = resultDic[0];
                            bMgr.ReflectBlasterDamage(resultTemp, battleCard[1], battleCard[0]);
                        }
                        break;
                    case BattleDefine.REFLECT_FLAG.DAMAGE:
                        resultTemp = resultDic[0];
                        bMgr.ReflectBlasterDamage (resultTemp, battleCard [1], battleCard [0]);
                        break;
                }
                // The manager's count is decremented here only when this timeout settles the shot.
                bceMgr.CoroutineCount--;
            }
            if (reflectFlag != BattleDefine.REFLECT_FLAG.AVOID_SABER) {
                if (enemy != null) {
                    enemy.gameObject.SetActive (false);
                }
            }
            // The lines after this still run, since they belong to the current coroutine step;
            // Destroy is also deferred to frame end.
            this.StopAllCoroutines();
            stopFlag = true;
            Destroy (this.gameObject);
        }

        /// <summary>
        /// HITCHECK
        /// </summary>
        /// <returns>The check.</returns>
        public IEnumerator HitCheck () {
            // A shot in DAMAGE or AVOID_SHIELD state is heading back, so its target is the
            // attacker; otherwise it is the defender.
            Transform enemy_tr = null;
            bool ally_enemy_flag = false;
            if (reflectFlag == BattleDefine.REFLECT_FLAG.DAMAGE || reflectFlag == BattleDefine.REFLECT_FLAG.AVOID_SHIELD)
            {
                enemy_tr = battleCard[0].transform;
                ally_enemy_flag = battleCard[0].ally_enemy_flag;
            }
            else
            {
                enemy_tr = battleCard[1].transform;
                ally_enemy_flag = battleCard[1].ally_enemy_flag;
            }
            // Which way the z test faces depends on the target's side. For an ally target at z 2,
            // a shot at z 3 waits, and one at z 2 or less calls Hit. Each loop checks stopFlag so
            // it ends once LifeTime expires.
            if (ally_enemy_flag) {
                while (!stopFlag) {
                    if (enemy_tr.position.z >= transform.position.z) {
                        Hit ();
                        break;
                    }
                    yield return 0;
                }
            } else {
                while (!stopFlag) {
                    if (enemy_tr.position.z <= transform.position.z) {
                        Hit ();
                        break;
                    }
                    yield return 0;
                }
            }
        }

        /// <summary>
        ///  HIT
        /// </summary>
        void Hit () {
            // Reflected shot reaching the attacker: it applies reflected damage with the defender
            // as source, plays the attacker's Damage and hit animations, and hides the shot unless
            // it penetrates.
            if (reflectFlag == BattleDefine.REFLECT_FLAG.DAMAGE && enterFlag) {
                IDictionary resultTemp = resultDic [0];

                // ブラスター化じゃなくするため必ず切らないといけない
                bMgr.ReflectBlasterDamage (resultTemp, battleCard [1], battleCard [0]);
                //反射カードのアニメーション
                battleCard[0].obj_card_anim.Play("Damage");
                // Stored so LifeTime can hide this animator when the shot expires.
                enemy = battleCard[0].effect_anim;
                enemy.transform.localPosition = new Vector3(0,0,  - 0.1f);
                enemy.gameObject.SetActive(true);
                enemy.Rebind();
                enemy.Play(animName);

                StartCoroutine(Auto_Stop(enemy));

                bceMgr.CoroutineCount--;

                //もととるカードの弾を消す
                SpriteRenderer sRenderer;
                // A sprite shot just has its renderer toggled by PenetrateFlag, while other shots
                // deactivate their children unless they penetrate.
                if ((sRenderer = gameObject.GetComponent<SpriteRenderer>()) != null) {
                    if (PenetrateFlag) {
                        gameObject.GetComponent<SpriteRenderer>().enabled = true;
                    } else {
                        gameObject.GetComponent<SpriteRenderer>().enabled = false;
                    }
                } else {
                    if (!PenetrateFlag) {
                        var children = gameObject.transform;
                        for (int i = 0; i < children.childCount; i++) {
                            children.GetChild (i).gameObject.SetActive (false);
                        }
                    }
                }
                enterFlag = false;
            }

            //跳ね返しシールドだったら
            if (reflectFlag == BattleDefine.REFLECT_FLAG.AVOID_SHIELD)
            {
                // Shield deflection back to the attacker plays Miss on the attacker's effect and
                // deals no damage.
                battleCard[0].effect_obj.gameObject.SetActive(true);
                battleCard[0].effect_anim.Rebind();
                battleCard[0].effect_anim.Play("Miss");
                bceMgr.CoroutineCount -= 1;
                enterFlag = false;
            }


            // Runs for NONE, LAUNCH or any other unhandled state while enterFlag is set, which is
            // the shot's first arrival at the defender. Damage for every result goes through the
            // effect manager.
            if (reflectFlag != BattleDefine.REFLECT_FLAG.AVOID_SABER &&
                reflectFlag != BattleDefine.REFLECT_FLAG.DAMAGE &&
                reflectFlag != BattleDefine.REFLECT_FLAG.AVOID_SHIELD && enterFlag) {
                //ほんとは他の反射で分けなければならないがブラスターアタックは基本3人反射しないことだし。bMgr.ReflectBlasterDamageを使わなければ勝手にブラスターフラグ
                bceMgr.ReceiveDamage (resultDic, battleCard [0], 0);


                IDictionary result = null;

                // An empty label, set when there is no hit effect data, means no sound.
                if (soundLabel != string.Empty) {
                    BattleUtil.PlaySound (soundLabel, BattleUtil.SOUND_TYPE.OTHER);
                }

                #region アニメーション
                //敵に当たった時の当たり判定演出のアニメーション
                for (int i = 0; i < actionResult.Length; i++) {

                    // Instantiated effects are spawned once, at the first result's target card,
                    // and the break ends the loop. SeismicChargeHit spawns two objects playing the
                    // clip name with 0 and 1 appended.
                    if (hitEffectData != null && hitEffectData.isInstantiate) {
                        result = resultDic[i];
                        enemy = bMgr.GetCard(BattleDefine.ToInt(result["tunid"])).effect_anim;
                        enemy.gameObject.SetActive(true);
                        if (animName != "SeismicChargeHit")
                        {
                            GameObject temp = Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject;
                            temp.transform.position = enemy.transform.position + hitEffectData.position;
                            temp.transform.localScale = hitEffectData.scale;
                            bBillboard.AddEffect(temp.transform);
                            Animator anim = temp.GetComponent<Animator>();
                            anim.Play(animName);
                        }
                        else
                        {
                            GameObject[] anims = { Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject, Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject };
                            for (int j = 0; j < anims.Length; j++)
                            {
                                anims[j].transform.position = enemy.transform.position + hitEffectData.position;
                                anims[j].transform.localScale = hitEffectData.scale;
                                bBillboard.AddEffect(anims[j].transform);
                                Animator anim = anims[j].GetComponent<Animator>();
                                anim.Play(animName + j);
                            }
                        }
                        break;
                    }
                    else if (actionResult[i] == BattleDefine.ACTION_RESULT.DAMAGE || actionResult[i] == BattleDefine.ACTION_RESULT.DEFEAT)
                    {
                        // Otherwise each DAMAGE or DEFEAT result plays animName on its target
                        // card's effect animator, and Auto_Stop later hides it.
                        if (animName != string.Empty)
                        {
                            anim_count++;
                            result = resultDic[i];
                            BattleCard bcard = bMgr.GetCard(BattleDefine.ToInt(result["tunid"]));
                            if (bcard != null)
                            {
                                enemy = bcard.effect_anim;
                                enemy.transform.localPosition = new Vector3(0, 0, -0.1f);
                                enemy.gameObject.SetActive(true);
                                // The shader is replaced only when the effect data names one that
                                // differs from the current shader.
                                if (hitEffectData != null && !string.IsNullOrEmpty(hitEffectData.shader_name) && enemy.GetComponent<Renderer>().material.shader.name != hitEffectData.shader_name)
                                {
                                    enemy.GetComponent<Renderer>().material.shader = UnityEngine.Shader.Find(hitEffectData.shader_name);
                                }
                                enemy.Rebind();
                                enemy.Play(animName);
                                StartCoroutine(Auto_Stop(enemy));
                            }
                        }
                    }
                }

                //ブラスターなら
                if (reflectFlag == BattleDefine.REFLECT_FLAG.NONE) {
                    // Plain shot: it is hidden unless it penetrates, a hidden sprite is also moved
                    // 3 units up, and the outcome is marked done.
                    SpriteRenderer sRenderer;
                    if ((sRenderer = gameObject.GetComponent<SpriteRenderer> ()) != null) {
                        if (PenetrateFlag) {
                            gameObject.GetComponent<SpriteRenderer> ().enabled = true;
                        } else {
                            gameObject.GetComponent<SpriteRenderer> ().enabled = false;
                            gameObject.transform.position += Vector3.up * 3;
                        }
                    } else {
                        if (!PenetrateFlag) {
                            var children = gameObject.transform;
                            for (int i = 0; i < children.childCount; i++) {
                                children.GetChild (i).gameObject.SetActive (false);
                            }
                        }
                    }


                    // Reached only in the plain-shot branch; a LAUNCH shot keeps enterFlag set, so
                    // the reflected Hit or LifeTime can still settle it later.
                    bceMgr.CoroutineCount--;

                    enterFlag = false;
                } else {
                    switch (actionResult [0]) {
                        //跳ね返し飛び道具だったら
                        case BattleDefine.ACTION_RESULT.AVOID:
                        //この時点では回避なのでブラスターフラグ。落下が早まることに対処できない
                        reflectFlag = BattleDefine.REFLECT_FLAG.AVOID_SABER;
                        // A deflection becomes AVOID_SABER with a half-length timeout. When that
                        // timeout ends with enterFlag still set, nothing is dealt but the count is
                        // still decremented, and the visible shot is left in place.
                        StartCoroutine (LifeTime (BattleDefine.BLASTER_DIE_TIME / 2));
                        BattleCard cTemp = battleCard [1];
                        // If the defender is already dead, a sprite shot is hidden and moved up
                        // right away.
                        if (cTemp != null && cTemp.death_flag) {
                            SpriteRenderer result2;
                            if ((result2 = gameObject.GetComponent<SpriteRenderer> ()) != null) {
                                gameObject.GetComponent<SpriteRenderer> ().enabled = false;
                                gameObject.transform.position += Vector3.up * 3;
                            }
                        }

                        break;
                        case BattleDefine.ACTION_RESULT.REFLECT_DAMAGE:
                        case BattleDefine.ACTION_RESULT.REFLECT_DEFEAT:

                        // Turns the shot around: HitCheck now targets the attacker, and Hit's
                        // first block applies the reflected damage on contact.
                        reflectFlag = BattleDefine.REFLECT_FLAG.DAMAGE;
                        StartCoroutine (HitCheck());
                        StartCoroutine (LifeTime (BattleDefine.BLASTER_DIE_TIME / 2));
                        
                        Debug.Log("<color=cyan>REFLECT SABER " + bulletid + "</color>");
                        break;
                        case BattleDefine.ACTION_RESULT.REFLECT_AVOID:
                        // Shield reflection also heads back, and Hit's second block plays Miss on
                        // contact. After the switch, moveFlag takes PenetrateFlag, so a
                        // non-penetrating shot reports false.
                        reflectFlag = BattleDefine.REFLECT_FLAG.AVOID_SHIELD;
                        StartCoroutine (HitCheck());
                        StartCoroutine (LifeTime (BattleDefine.BLASTER_DIE_TIME / 2));
                        break;
                    }
                }
                    #endregion


                //多段ブラスターか多段ビームは止める
                moveFlag = PenetrateFlag;
            }        

        }

        //自動で終了まで再生する
        public IEnumerator Auto_Stop(Animator anim) {
            // Polls layer 0 each frame until the animator's object is inactive or normalizedTime
            // passes 1.0, which means one full play of the clip.
            while (true) {
                AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
                if ((anim.gameObject.activeInHierarchy) == false || animInfo.normalizedTime > 1.0f) {
                    anim.gameObject.SetActive(false);
                    break;
                } else {
                    yield return 0;
                }
            }

            // Not reached if LifeTime stops all coroutines first.
            anim_count_temp++;
        }
    }
}
