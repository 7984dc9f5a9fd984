/*
 * Runs one projectile between two cards: battleCard[0] owns the bullet, and its first target is
 * battleCard[1]. SetBattleCard must run first; it reads the result entries, picks whether the shot
 * will be reflected or dodged, starts the LifeTime fallback timer and looks up the hit effect.
 * HitCheck, once started, polls z positions each frame and calls Hit on contact. Hit reports
 * damage, plays effects and, for reflected shots, restarts HitCheck aimed back at battleCard[0].
 * enterFlag tells Hit and the timer whether the outcome is still open, and both lower the effect
 * manager's CoroutineCount when they settle it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaVinci;

public class BattleCollisionBullet : MonoBehaviour
{
    BattleManager bMgr = null;

    BattleWeaponEffectManager bceMgr = null;

    BattleBillboard bBillboard = null;

    public int bulletid = 0;
    
    /// <summary>
    /// Holds one result dictionary per affected card, each read for its "result" and "tunid" keys;
    /// entry 0 decides how the shot as a whole behaves.
    /// </summary>
    IDictionary[] resultDic = null;
    
    /// <summary>
    /// Holds the animator of the card effect most recently started by Hit; LifeTime hides it before
    /// destroying the bullet unless the shot was dodged by a saber.
    /// </summary>
    Animator enemy = null;
    
    [SerializeField]
    BattleDefine.ACTION_RESULT[] actionResult;
    
    /// <summary>
    /// Null when no hit effect exists for the shooter; animName and soundLabel then become empty
    /// strings, which turns off the effect and sound steps in Hit.
    /// </summary>
    BattleHitEffect.HitEffectData hitEffectData = null; 
    string animName;
    /// <summary>
    /// anim_count rises for each effect started in Hit's damage loop, and anim_count_temp rises
    /// whenever Auto_Stop sees a watched effect end.
    /// </summary>
    int anim_count = 0;
    int anim_count_temp = 0;

    string soundLabel = string.Empty;

    [SerializeField]
    BattleCard[] battleCard = new BattleCard[2];

    [SerializeField]
    public BattleDefine.REFLECT_FLAG reflectFlag = BattleDefine.REFLECT_FLAG.NONE;

    public bool PenetrateFlag = false;
    public bool moveFlag = true;
    /// <summary>
    /// True while the shot's outcome is still open; Hit clears it when it settles the outcome, and
    /// LifeTime only applies damage and lowers CoroutineCount while it is still set.
    /// </summary>
    public bool enterFlag = true;
    /// <summary>
    /// Set by LifeTime just before destruction, which ends any HitCheck loop.
    /// </summary>
    bool stopFlag = false;

    /// <summary>
    /// Stores the mode chosen in SetBattleCard while reflectFlag reads LAUNCH during the outbound
    /// flight.
    /// </summary>
    BattleDefine.REFLECT_FLAG hitResultFlag = BattleDefine.REFLECT_FLAG.NONE;
    //==================================================================================================
    // Method
    //==================================================================================================

    public void SetBattleCard(BattleManager bm, BattleWeaponEffectManager bcem, BattleBillboard bBillboard, IDictionary[] resultdic, params BattleCard[] bcarr)
    {
        bMgr = bm;
        bceMgr = bcem;
        this.bBillboard = bBillboard;
		resultDic = resultdic;
		battleCard = bcarr;
        // Registers the bullet on the shooting card and tags it Player or Enemy by that card's
        // side.
        bulletid = bMgr.GetBulletID();
        bcarr[0].bullet = this;
        gameObject.tag = bcarr[0].ally_enemy_flag ? "Player" : "Enemy";
        // resultDic needs at least one entry, because actionResult[0] is read below.
        actionResult = new BattleDefine.ACTION_RESULT[resultDic.Length];

        for (int i = 0; i < resultDic.Length; i++)
        {
            IDictionary dic = resultDic[i];
            actionResult[i] = (BattleDefine.ACTION_RESULT)BattleDefine.ToInt(dic["result"]);
        }

        BattleDefine.REFLECT_FLAG rflag = BattleDefine.REFLECT_FLAG.NONE;
        // Only the first result picks the mode. A reflected hit gives DAMAGE. A dodge counts as
        // AVOID_SABER only when the shooter's weapon lies above BAZOOKA_YELLOW and up to
        // BLASTER_YELLOW, and the target's weapon is at or below SABER2_GREEN or is
        // SABER2_BLUEGREEN, but is not SABER2_BLUE. A reflected dodge gives AVOID_SHIELD. Any
        // other result leaves NONE.
        if (actionResult[0] == BattleDefine.ACTION_RESULT.REFLECT_DAMAGE ||
            actionResult[0] == BattleDefine.ACTION_RESULT.REFLECT_DEFEAT)
        {
            rflag = BattleDefine.REFLECT_FLAG.DAMAGE;
        }
        else if (actionResult[0] == BattleDefine.ACTION_RESULT.AVOID &&
                (int)battleCard[0].weaponType > (int)BattleDefine.WEAPON_TYPE.WEAPON_TYPE_BAZOOKA_YELLOW &&
                (int)battleCard[0].weaponType <= (int)BattleDefine.WEAPON_TYPE.WEAPON_TYPE_BLASTER_YELLOW &&
                (((int)battleCard[1].weaponType <= (int)BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_GREEN
                || battleCard[1].weaponType == BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_BLUEGREEN)
                && battleCard[1].weaponType != BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_BLUE))
        {
            rflag = BattleDefine.REFLECT_FLAG.AVOID_SABER;
        }
        else if (actionResult[0] == BattleDefine.ACTION_RESULT.REFLECT_AVOID)
        {
            rflag = BattleDefine.REFLECT_FLAG.AVOID_SHIELD;
        }
        
        // Both branches start the same timer as a fallback; a reflect mode is kept in
        // hitResultFlag, and reflectFlag reads LAUNCH until Hit switches it to the real mode.
        if (rflag != BattleDefine.REFLECT_FLAG.NONE)
        {
            StartCoroutine(LifeTime(BattleDefine.BLASTER_DIE_TIME));
            reflectFlag = BattleDefine.REFLECT_FLAG.LAUNCH;
            hitResultFlag = rflag;
        }
        else
        {
            StartCoroutine(LifeTime(BattleDefine.BLASTER_DIE_TIME));
        }

        // The effect and sound are looked up once here so Hit can reuse them for every affected
        // card.
        hitEffectData = BattleHitEffect.GetHitEffectData(bcarr[0], bMgr);
        animName = (hitEffectData != null) ? hitEffectData.effect_name : string.Empty;

        soundLabel = (hitEffectData != null) ? hitEffectData.sound_label : string.Empty;
    }
    /// <summary>
    /// Ends the bullet after the given delay. If no hit has settled the outcome, it first applies
    /// what the current mode still owes; then it hides the last effect, stops the coroutines and
    /// destroys the object.
    /// </summary>
    IEnumerator LifeTime(float time){
        yield return new WaitForSeconds(time);
        if (enterFlag)
        {
            IDictionary result_temp = null;
            switch (reflectFlag)
            {
                case BattleDefine.REFLECT_FLAG.NONE:
                    {
                        bceMgr.ReceiveDamage(resultDic, battleCard[0], 0);
                    } break;
                case BattleDefine.REFLECT_FLAG.AVOID_SABER:
                    {
                    } break;
                case BattleDefine.REFLECT_FLAG.AVOID_SHIELD:
                    {
                    } break;
                // When the timer runs out during the outbound flight, only a shot meant to be
                // reflected for damage still reports it, with the two cards passed in swapped
                // order as in Hit's reflect path.
                case BattleDefine.REFLECT_FLAG.LAUNCH:
                    {
                        if (hitResultFlag == BattleDefine.REFLECT_FLAG.DAMAGE)
                        {
                            DebugEx.Log("LIFTETETE");
                            result_temp = resultDic[0];
                            bMgr.ReflectBlasterDamage(result_temp, battleCard[1], battleCard[0]);
                        }
                    } break;
                case BattleDefine.REFLECT_FLAG.DAMAGE:
                    {
                        result_temp = resultDic[0];
                        bMgr.ReflectBlasterDamage(result_temp, battleCard[1], battleCard[0]);
                    } break;
            }
            bceMgr.CoroutineCount--;
        }
        // A saber dodge leaves the effect animator alone; every other mode hides the one Hit last
        // started.
        if (reflectFlag != BattleDefine.REFLECT_FLAG.AVOID_SABER && 
            enemy != null)
        {
            enemy.gameObject.SetActive(false);
        }
        // Stopping every coroutine also ends HitCheck and any Auto_Stop still running.
        StopAllCoroutines();
        stopFlag = true;
        Destroy(gameObject);
    }

    /// <summary>
    /// Waits for the bullet to reach a card along z and then calls Hit once; it ends early if
    /// stopFlag is set.
    /// </summary>
    public IEnumerator HitCheck()
    {
        Transform enemy_tr = null;
        bool ally_enemy_flag = false;
        // A returning shot (DAMAGE or AVOID_SHIELD) is checked against the shooter, and any other
        // shot against the target.
        if (reflectFlag == BattleDefine.REFLECT_FLAG.DAMAGE || 
            reflectFlag == BattleDefine.REFLECT_FLAG.AVOID_SHIELD)
        {
            enemy_tr = battleCard[0].transform;

            ally_enemy_flag = battleCard[0].ally_enemy_flag;
        } else
        {
            enemy_tr = battleCard[1].transform;
            ally_enemy_flag = battleCard[1].ally_enemy_flag;
        }
        // For an ally card at z = 0, a bullet at z = 3 has not arrived, and one at z = -0.1 has (0
        // >= -0.1). An enemy card uses the opposite comparison.
        if (ally_enemy_flag)
        {
            while (!stopFlag)
            {
                if (enemy_tr.position.z >= this.transform.position.z)
                {
                    Hit();
                    break;
                }
                // Waits one frame between checks.
                yield return 0;
            }
        }
        else
        {
            while (!stopFlag)
            {
                if (enemy_tr.position.z <= this.transform.position.z)
                {
                    Hit();
                    break;
                }
                yield return 0;
            }
        }
    }
    /// <summary>
    /// Settles a contact according to reflectFlag. The three checks run in sequence rather than as
    /// else-ifs, but each mode reaches at most one of them.
    /// </summary>
    void Hit()
    {
        // A reflected shot that has come back damages the shooter: it plays the shooter's Damage
        // animation and its hit effect in front of the card, then hides the bullet.
        if (reflectFlag == BattleDefine.REFLECT_FLAG.DAMAGE && 
            enterFlag)
        {
            IDictionary dic = resultDic[0];
            bMgr.ReflectBlasterDamage(dic, battleCard[1], battleCard[0]);
            battleCard[0].obj_card_anim.Play("Damage");
            enemy = battleCard[0].effect_anim;
            enemy.transform.localPosition = new Vector3(0, 0, -0.1f);
            enemy.gameObject.SetActive(true);
            enemy.Rebind();
            enemy.Play(animName);
            StartCoroutine(Auto_Stop(enemy));
            bceMgr.CoroutineCount--;
            // A sprite bullet only has its renderer turned off; otherwise a non-penetrating bullet
            // hides each child, and a penetrating one stays visible.
            if(gameObject.GetComponent<SpriteRenderer>() != null)
            {
                this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            } else if(!PenetrateFlag)
            {
                Transform tr = this.gameObject.transform;
                for (int i = 0; i < tr.childCount; i++)
                {
                    tr.GetChild(i).gameObject.SetActive(false);
                }
            }
            enterFlag = false;
        }
        // A shield-reflected shot shows Miss on the shooter and hides the shooter's registered
        // bullet sprite.
        if (reflectFlag == BattleDefine.REFLECT_FLAG.AVOID_SHIELD)
        {
            battleCard[0].effect_obj.gameObject.SetActive(true);
            battleCard[0].effect_anim.Rebind();
            battleCard[0].effect_anim.Play("Miss");
            if (battleCard[0].bullet != null)
            {
                battleCard[0].bullet.GetComponent<SpriteRenderer>().enabled = false;
            }
            bceMgr.CoroutineCount -= 1;
            enterFlag = false;
        }
        // Among the modes set here, this covers NONE and LAUNCH: the first contact with the
        // target, which always reports the damage result.
        if (reflectFlag != BattleDefine.REFLECT_FLAG.AVOID_SABER &&
            reflectFlag != BattleDefine.REFLECT_FLAG.DAMAGE &&
            reflectFlag != BattleDefine.REFLECT_FLAG.AVOID_SHIELD &&
            enterFlag)
        {
            bceMgr.ReceiveDamage(resultDic, battleCard[0], 0);
            IDictionary dic = null;

            if (soundLabel != string.Empty)
            {
                BattleUtil.PlaySound(soundLabel);
            }

            // Plays hit effects for the affected cards, looked up through each entry's "tunid".
            for (int i = 0;i < actionResult.Length;i++)
            {
                if (hitEffectData != null && hitEffectData.isInstantiate)
                {
                    dic = resultDic[i];
                    enemy = bMgr.GetCard(BattleDefine.ToInt(dic["tunid"])).effect_anim;
                    enemy.gameObject.SetActive(true);
                    // SeismicChargeHit spawns two effect objects playing "SeismicChargeHit0" and
                    // "SeismicChargeHit1"; other names spawn one. The loop breaks after the first
                    // entry either way.
                    if (animName != "SeismicChargeHit")
                    {
                        GameObject suicide_charge = Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject;
                        suicide_charge.transform.position = enemy.transform.position + hitEffectData.position;
                        suicide_charge.transform.localScale = hitEffectData.scale;
                        bBillboard.AddEffect(suicide_charge.transform);
                        Animator suicideanim = suicide_charge.GetComponent<Animator>();
                        suicideanim.Play(animName);
                    } else
                    {
                        GameObject[] suicide_charge = { 
                            Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject,
                            Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject
                        };
                        for (int a = 0; a < suicide_charge.Length; a++)
                        {
                            suicide_charge[a].transform.position = enemy.transform.position + hitEffectData.position;
                            suicide_charge[a].transform.localScale = hitEffectData.scale;
                            bBillboard.AddEffect(suicide_charge[a].transform);
                            Animator suicideanim = suicide_charge[a].GetComponent<Animator>();
                            suicideanim.Play(animName + a);
                        }
                    }
                    break;
                }
                else if(actionResult[i] == BattleDefine.ACTION_RESULT.DAMAGE ||
                   actionResult[i] == BattleDefine.ACTION_RESULT.DEFEAT)
                {
                    // Only DAMAGE or DEFEAT results get an effect on that card's own animator, and
                    // only when an effect name was found.
                    if (animName != string.Empty)
                    {
                        anim_count++;
                        dic = resultDic[i];
                        enemy = bMgr.GetCard(BattleDefine.ToInt(dic["tunid"])).effect_anim;
                        enemy.transform.localPosition = new Vector3(0, 0, -0.1f);
                        enemy.gameObject.SetActive(true);
                        // The shader is swapped only when a name is given and differs from the
                        // current one, so Shader.Find is skipped otherwise.
                        if (hitEffectData != null &&
                            !string.IsNullOrEmpty(hitEffectData.shader_name) &&
                            enemy.renderer.material.shader.name != hitEffectData.shader_name)
                        {
                            enemy.renderer.material.shader = Shader.Find(hitEffectData.shader_name);
                        }
                        enemy.Rebind();
                        enemy.Play(animName);
                        StartCoroutine(Auto_Stop(enemy));
                    }
                }
            }
            // A plain shot is settled here; a LAUNCH shot stays open and switches to its real
            // reflect mode below.
            if (reflectFlag == BattleDefine.REFLECT_FLAG.NONE)
            {
                if (this.gameObject.GetComponent<SpriteRenderer>() != null)
                {
                    this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                }
                else if (!PenetrateFlag)
                {
                    Transform tr = this.gameObject.transform;
                    for (int i = 0; i < tr.childCount; i++)
                    {
                        tr.GetChild(i).gameObject.SetActive(false);
                    }
                }
                bceMgr.CoroutineCount -= 1;
                enterFlag = false;
            }
            else
            {
                // Each reflect mode restarts the timer at half the normal lifetime; modes that
                // return to the shooter also restart HitCheck, which now tracks battleCard[0].
                switch (actionResult[0])
                {
                    case BattleDefine.ACTION_RESULT.AVOID:
                        {
                            reflectFlag = BattleDefine.REFLECT_FLAG.AVOID_SABER;
                            StartCoroutine(LifeTime(BattleDefine.BLASTER_DIE_TIME / 2));
                        } break;
                    case BattleDefine.ACTION_RESULT.REFLECT_DAMAGE:
                    case BattleDefine.ACTION_RESULT.REFLECT_DEFEAT:
                        {
                            reflectFlag = BattleDefine.REFLECT_FLAG.DAMAGE;
                            StartCoroutine(HitCheck());
                            StartCoroutine(LifeTime(BattleDefine.BLASTER_DIE_TIME / 2));
                        } break;
                    case BattleDefine.ACTION_RESULT.REFLECT_AVOID:
                        {
                            reflectFlag = BattleDefine.REFLECT_FLAG.AVOID_SHIELD;
                            StartCoroutine(HitCheck());
                            StartCoroutine(LifeTime(BattleDefine.BLASTER_DIE_TIME / 2));
                        } break;
                }
            }

            // After this contact, moveFlag is true only for a penetrating bullet.
            moveFlag = PenetrateFlag;
        }
    }

    /// <summary>
    /// Watches an effect animator each frame and deactivates it once it is hidden or its current
    /// state on layer 0 has played through.
    /// </summary>
    public IEnumerator Auto_Stop(Animator anim)
    {
        while (true)
        {
            AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
            // normalizedTime passes 1.0 when the current state has finished one full playthrough.
            if (!anim.gameObject.activeInHierarchy || animInfo.normalizedTime > 1.0f)
            {
                anim.gameObject.SetActive(false);
                break;
            }
            yield return 0;
        }
        anim_count_temp++;
    }
}
