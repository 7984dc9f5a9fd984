/*
 * Plays the battle animations for a card: damage, dodging, bouncing blaster shots back, death, and
 * an endless floating motion. Each public method is a Unity coroutine that works on a BattleCard's
 * animators, transforms and effect objects. The battle and effect managers are set once through
 * Initialize and are used by the dodge, reflect and death paths. coroutineCount is raised and
 * lowered around the waits in Damage, the dodge branch of Avoid and DeathVehicle, so it stays
 * above zero while any of these is mid-animation. Death hands the card's final fade to AutoDeath
 * and does not wait for it; vehicle cards get their own multi-burst explosion sequence first.
 */
using UnityEngine;
using System;
using System.Collections;
using Jalvabex;

namespace Jalvabex.Battle
{
    public class BattleCardAction : MonoBehaviour
    {
        /// <summary>
        /// Three min/max pairs for random explosion placement: x in [-0.5, 0.5], y in [-0.3, 0.3],
        /// z between -0.1 and -0.3. DamageVehicle uses all six values; DeathVehicle uses the first
        /// four and fixes z at -0.1.
        /// </summary>
        private readonly float[] VEHICLE_DAMAGE_EXPLOSION_RANGE = {-0.5f, 0.5f, -0.3f, 0.3f, -0.1f, -0.3f};
        private readonly float VEHICLE_DAMAGE_ANIM_SPEED = 1.0f;
        private readonly float VEHICLE_DAMAGE_WAIT = 0.1f;
        private readonly int VEHICLE_DEATH_EXPLOSION_COUNT = 2;
        private readonly float EXPLOSION_VEHICLE_MIN = 0.5f;
        private readonly float EXPLOSION_VEHICLE_MAX = 0.9f;
        private readonly float EXPLOSION_VEHICLE_DESTROY = 3.0f;
        private readonly float CARD_VEHICLE_DEATH_TIME = 0.8f;
        private readonly float FLOAT_SPEED = 0.006f;
        private readonly float SHADOW_SPEED = 0.01f;
        /// <summary>
        /// These three tables are indexed by the card's area, size.x * size.y, so that product must
        /// be between 0 and 6. For example, a 2x2 card uses index 4: it bobs between 0.3 and 0.5
        /// and its shadow starts at scale 2.0.
        /// </summary>
        private readonly float[] FLOAT_UPPER_LIMIT = {0, 0.15f, 0.3f, 0.4f, 0.5f, 0, 0.6f};
        private readonly float[] FLOAT_LOWER_LIMIT = {0, 0, 0.1f, 0.2f, 0.3f, 0, 0.4f};
        private readonly float[] SHADOW_SCALE = {0, 0.7f, 1.5f, 1.5f, 2.0f, 1.0f, 2.0f};

        private BattleManager bMgr;
        private BattleEffectManager beMgr;

        /// <summary>
        /// Counts Damage, Avoid and DeathVehicle runs that are still inside their timed waits; each
        /// one increments before its wait and decrements after it.
        /// </summary>
        public int coroutineCount = 0;
 
        public int CoroutineCount
        {
            get
            {
                return this.coroutineCount;
            }
            set
            {
                this.coroutineCount = value;
            }
        }

        /// <summary>
        /// Must be called before Avoid, Reflect or Death run, because those methods use both
        /// managers.
        /// </summary>
        public void Initialize(BattleManager bMgr,BattleEffectManager beMgr)
        {
            this.bMgr = bMgr;
            this.beMgr = beMgr;
        }

        /// <summary>
        /// ダメージ
        /// </summary> 
        public IEnumerator Damage(BattleCard bc, int rstk)
        {
            // A card already flagged dead gets no damage reaction.
            if (bc.death_flag)
            {
                yield break;
            }
            else
            {
                // Non-vehicle cards play a card animation and hold the counter for 0.3 seconds.
                // Vehicles instead start DamageVehicle, which is neither awaited nor counted.
                if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                {
                    AnimatorStateInfo animInfo = bc.obj_card_anim.GetCurrentAnimatorStateInfo(0);
                    coroutineCount++;
                    // Within this branch the card is never a vehicle, so the choice depends only
                    // on rstk: any nonzero value plays Damage, and zero plays Hide.
                    if (rstk != 0 || bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                    {
                        if (animInfo.nameHash != Animator.StringToHash("Base Layer.Damage"))
                        {
                            bc.obj_card_anim.Play("Damage");
                        }
                        else
                        {
                            // If Damage is already the current state, Rebind resets the animator
                            // so that Play restarts the clip from its first frame.
                            bc.obj_card_anim.Rebind();
                            bc.obj_card_anim.Play("Damage");
                        }          
                    }
                    else
                    {
                        bc.obj_card_anim.Play("Hide");
                    }   
                    yield return new WaitForSeconds(0.3f);
                    coroutineCount--; 
                }
                else
                {
                    StartCoroutine(DamageVehicle(bc));                
                }
            }            
            yield return 0;
        }

        /// <summary>
        /// 回避
        /// </summary> 
        public IEnumerator Avoid(BattleCard ally, BattleCard enemy)
        {
            if (ally.death_flag)
            {
                yield break;
            }
            else
            {
                // A card whose weapon category lies in the SABER1..PUNCH range (except
                // SABER2_BLUE) parries blaster fire and deflects a shot. Other non-vehicle cards
                // without SHIELD_BLASTER_RED dodge. Every remaining card shows the vehicle avoid
                // effect.
                if (enemy.weaponCategory == BattleDefine.WEAPON_CATEGORY.BLASTER &&
                    (int)ally.weaponCategory >= (int)BattleDefine.WEAPON_CATEGORY.SABER1 && (int)ally.weaponCategory <= (int)BattleDefine.WEAPON_CATEGORY.PUNCH &&
                    ally.weaponType != BattleDefine.WEAPON_TYPE.SABER2_BLUE)
                {
                    int bulletId = -1;
                    float bulletDist = 1000f;
                    BattleCollisionBullet bCBullet = null;
                    // If the list is not empty, its first bullet is the fallback target. When no
                    // bullet qualifies in the loop, that fallback is still turned, but bulletId
                    // stays -1, so MoveBlaster moves it only while its bulletid equals -1.
                    if (enemy.bulletList.Count != 0)
                    {
                        bCBullet = enemy.bulletList[0];
                    }
                    foreach (BattleCollisionBullet bcb in enemy.bulletList)
                    {
                        if (bcb != null && bcb.enabled)
                        {
                            // Picks the enabled bullet whose |z| is closest below the ally's |z|,
                            // counting only bullets with a visible sprite. The starting value of
                            // 1000 lets the first qualifying bullet win.
                            float bulletDistTemp = Mathf.Abs(ally.obj.transform.position.z) - Mathf.Abs(bcb.transform.position.z);
                            SpriteRenderer sr = bcb.GetComponent<SpriteRenderer>();
                            if (bulletDistTemp < bulletDist && sr != null && sr.enabled)
                            {
                                bulletDist = bulletDistTemp;
                                bCBullet = bcb;
                                bulletId = bcb.bulletid;
                            }
                        }
                    }
                    this.beMgr.PlayEffect(ally, BattleDefine.EFFECT_TYPE.PARRY, false, 0);
                    BattleUtil.PlaySound("se_battle_lightsaber_swing", BattleUtil.SOUND_TYPE.DAMAGE, false);
                    ally.effect_weapon_anim.Rebind();
                    ally.effect_weapon_anim.CrossFade("Guard", 0.4f);
                    if (bCBullet != null)
                    {
                        // The deflected shot is aimed at a random point on the y = 0 plane, with x
                        // and z each in [-3, 3].
                        Vector3 position = new Vector3(UnityEngine.Random.Range(-3.0f, 3.0f), 0.0f, UnityEngine.Random.Range(-3.0f, 3.0f));

                        Vector3 diff = position - ally.obj.transform.position;
                        Vector3 norm = diff.normalized;
                        // The per-frame step is the unit direction times the blaster speed for the
                        // current battle speed setting; MoveBlaster adds it once per frame.
                        norm *= BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed];
                        // Faces the bullet along its travel direction, then tilts it 90 degrees
                        // about its local x axis.
                        bCBullet.transform.rotation = Quaternion.LookRotation(diff);
                        bCBullet.transform.Rotate(90.0f, 0.0f, 0.0f);
                        StartCoroutine(MoveBlaster(bCBullet, norm, bulletId));
                    }
                    // The coroutine does not finish until the Guard animation on the weapon effect
                    // has played through once (normalizedTime above 1).
                    while (true)
                    {
                        AnimatorStateInfo animInfo = ally.effect_weapon_anim.GetCurrentAnimatorStateInfo(0);
                        if (animInfo.normalizedTime > 1.0f)
                        { 
                            break;
                        }
                        yield return 0;
                    }
                }
                else if (ally.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE && ally.weaponType != BattleDefine.WEAPON_TYPE.SHIELD_BLASTER_RED)
                {
                    AnimatorStateInfo animInfo = ally.obj_card_anim.GetCurrentAnimatorStateInfo(0);
                    string animName = string.Empty;
                    coroutineCount++;
                    // Alternates dodge clips: a card already in Avoid1 plays Avoid2 and the
                    // reverse. Otherwise the integer Random.Range(1, 3) picks 1 or 2.
                    bool[] avoidAnim = new bool[] {animInfo.nameHash == Animator.StringToHash("Base Layer.Avoid1"), animInfo.nameHash == Animator.StringToHash("Base Layer.Avoid2")};
                    if (avoidAnim[0])
                    { 
                        animName = "Avoid2";
                    }
                    else if (avoidAnim[1])
                    { 
                        animName = "Avoid1";
                    }
                    else
                    {
                        animName = "Avoid" + UnityEngine.Random.Range(1, 3);
                    }
                    ally.obj_card_anim.Rebind();
                    ally.obj_card_anim.Play(animName);                        
                    yield return new WaitForSeconds(0.3f);
                    coroutineCount--;
                }
                else
                {
                    // The effect object is activated and reset before the vehicle avoid effect is
                    // played on it.
                    ally.effect_obj.gameObject.SetActive(true);
                    ally.effect_anim.Rebind();
                    this.beMgr.PlayEffect(ally, BattleDefine.EFFECT_TYPE.VEHICLE_AVOID, false, 0);
                }
            }
            yield return 0;
        }

        /// <summary>
        /// 反射
        /// </summary>
        public IEnumerator Reflect(BattleCard ally, BattleCard enemy)
        {
            // Uses the same nearest-bullet choice as Avoid, but without the sprite visibility
            // check.
            int bulletId = -1;
            float bulletDist = 1000f;
            BattleCollisionBullet bCBullet = null;
            if (enemy.bulletList.Count != 0)
            {
                bCBullet = enemy.bulletList[0];
            }
            foreach (BattleCollisionBullet bcb in enemy.bulletList)
            {
                if (bcb != null && bcb.enabled)
                {
                    float bulletDistTemp = Mathf.Abs(ally.obj.transform.position.z) - Mathf.Abs(bcb.transform.position.z);
                    if (bulletDistTemp < bulletDist)
                    {
                        bulletDist = bulletDistTemp;
                        bCBullet = bcb;
                        bulletId = bcb.bulletid;
                    }
                }
            }
            if (bCBullet != null)
            {
                // Retagging gives the bullet the ally's tag, so from now on it counts as the
                // ally's shot. The same bullet is then aimed straight at the enemy's current
                // position.
                bCBullet.tag = ally.tag;
            }
            this.beMgr.PlayEffect(ally, BattleDefine.EFFECT_TYPE.PARRY, false, 0);
            BattleUtil.PlaySound("se_battle_lightsaber_swing", BattleUtil.SOUND_TYPE.DAMAGE, false);
            ally.effect_weapon_anim.Rebind();
            ally.effect_weapon_anim.CrossFade("Guard", 0.4f);

            if (bCBullet != null)
            {
                Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
                Vector3 norm = diff.normalized;
                norm *= BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed];
                bCBullet.transform.rotation = Quaternion.LookRotation(diff);
                bCBullet.transform.Rotate(90.0f, 0.0f, 0.0f);
                StartCoroutine(MoveBlaster(bCBullet, norm, bulletId));
            }
            // As in Avoid, the coroutine finishes only after the Guard animation completes.
            while (true)
            {
                AnimatorStateInfo animInfo = ally.effect_weapon_anim.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime > 1.0f) 
                {   
                    break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Moves the bullet by norm each frame, so its speed is tied to the frame rate. The loop
        /// ends when the bullet object is destroyed or its bulletid changes from the captured
        /// value.
        /// </summary>
        private IEnumerator MoveBlaster(BattleCollisionBullet bullet, Vector3 norm, int bulletid)
        {
            Transform tr = bullet.transform;
            while (bullet != null && bullet.bulletid == bulletid)
            {
                tr.position += norm;
                yield return 0;
            }
        }

        /// <summary>
        /// 死亡
        /// </summary>
        public IEnumerator Death(BattleCard bc, int leader_id, BattleCard[,,] deck, string death_effect = "", float death_effect_scale = 0)
        {
            // 並び直すのでDictionaryでなくListにいれる
            int[] index = this.bMgr.GetDeckIndex(bc.unitID);
            // The card goes on the manager's death list only when GetDeckIndex returns a real
            // position for its unitID.
            if (index[0] != -1) // 念のためenemy_deckにない奴が死ぬことも想定
            {
                this.bMgr.deathCardList.Add(bc);
            }

            if (bc.trail_obj != null)
            {
                for (int i = 0; i < bc.trail_obj.Length; i++)
                {
                    if (bc.trail_obj[i] != null)
                    { 
                        bc.trail_obj[i].SetActive(false);
                    }                                    
                }
            }
           
            // The HP bar is hidden by disabling its parent object, not the bar itself.
            bc.hp_bar.parent.gameObject.SetActive(false);

            if (bc.unitID == leader_id)
            {
                this.beMgr.PlayEffect(bc, BattleDefine.EFFECT_TYPE.DIE_LEADER, false, 0);
                // flag is 0 for an ally card and 1 for an enemy card. It selects the spawn
                // position, and flag_str selects the parent under "3D/Card/".
                int flag = bc.ally_enemy_flag ? 0 : 1;
                string flag_str = bc.ally_enemy_flag ? "Card_Ally" : "Card_Enemy";

                GameObject particleObject = (GameObject)Instantiate(Resources.Load(BattleDefine.LEADER_SKILL_EFFECT_PATH + "Down"));
                particleObject.transform.SetParent(GameObject.Find("3D/Card/" + flag_str).transform);
                particleObject.transform.localPosition = BattleDefine.LEADER_SKILL_EFFECT_POS[flag];
                particleObject.transform.rotation = Quaternion.identity;
                BattleUtil.PlaySound("se_battle_param_down", BattleUtil.SOUND_TYPE.OTHER, false);
            }

            if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
            {
                // An explosion is shown only when a non-empty death_effect is passed. Its x and y
                // scale are both set to death_effect_scale, which defaults to 0.
                if (death_effect != string.Empty)
                { 
                    GameObject explosionObject = beMgr.PlayEffect(bc, BattleDefine.EFFECT_TYPE.EXPLOSION, true, 0);
                    explosionObject.transform.localScale = new Vector3(death_effect_scale, death_effect_scale, 1);
                    BattleUtil.PlaySound("se_battle_explosion", BattleUtil.SOUND_TYPE.OTHER, false);                    
                }
                bc.obj_card_anim.Play("Hide");
                if (bc.stackable)
                { 
                    bc.stack_icon_anim.Rebind();
                    bc.stack_icon_anim.Play("Hide");
                }       
            }
            else
            {
                // Vehicle deaths wait for the whole explosion sequence before the weapon and
                // shadow are hidden.
                yield return StartCoroutine(DeathVehicle(bc));
            }

            if (bc.weapon_obj != null)
            {     
                bc.weapon_obj.SetActive(false);
            }
            if (bc.shadow_obj != null)
            {
                bc.shadow_obj.SetActive(false); 
            }
            // Started but not awaited, so Death returns while the card is still fading out.
            StartCoroutine(AutoDeath(bc));
        }

        private IEnumerator AutoDeath(BattleCard bc)
        {
            // Waits one frame so the Hide animation played by the caller is the current animator
            // state before its progress is read.
            yield return 0;
            SpriteRenderer effectSprite = null;
            SpriteRenderer powerUpSprite = null;
            SpriteRenderer powerDownSprite = null;
            SpriteRenderer stunSprite = null;
            // The main effect sprite is faded only when its animator exists and is enabled; the
            // other status sprites only need their animator to exist.
            if (bc.effect_anim != null && bc.effect_anim.enabled)
            { 
                effectSprite = bc.effect_anim.GetComponent<SpriteRenderer>();
            }
            if (bc.powerUpAnim != null)
            { 
                powerUpSprite = bc.powerUpAnim.GetComponent<SpriteRenderer>();
            }
            if (bc.powerDownAnim != null)
            { 
                powerDownSprite = bc.powerDownAnim.GetComponent<SpriteRenderer>();
            }
            if (bc.minus_status.anim != null)
            { 
                stunSprite = bc.minus_status.anim.GetComponent<SpriteRenderer>();
            }
            while (true)
            {
                AnimatorStateInfo animInfo = bc.obj_card_anim.GetCurrentAnimatorStateInfo(0);
                // Alpha follows the Hide clip's progress. For example, at normalizedTime 0.25
                // every tracked sprite is drawn at alpha 0.75.
                Color colorTemp = new Color(1.0f, 1.0f, 1.0f, 1.0f - animInfo.normalizedTime);

                if (effectSprite != null)
                {
                    effectSprite.color = colorTemp;
                }
                if (powerUpSprite != null)
                { 
                    powerUpSprite.color = colorTemp;    
                }
                if (powerDownSprite != null)
                { 
                    powerDownSprite.color = colorTemp;    
                }
                if (stunSprite != null)
                { 
                    stunSprite.color = colorTemp;
                }

                // Once the clip has fully played, the whole card object is deactivated and the
                // fade ends.
                if (animInfo.normalizedTime > 1.0f) 
                {   
                    bc.obj_card.SetActive(false);                                       
                    break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// ヴィークルダメージエフェクト
        /// </summary>
        public IEnumerator DamageVehicle(BattleCard bc)
        {
            bc.obj_card_anim.Rebind();
            bc.obj_card_anim.Play("Shake");
            float scale = 0;
            float ratio = 1;                            
            BattleUtil.PlaySound("se_battle_explosion", BattleUtil.SOUND_TYPE.DAMAGE, true);
            // Fires each vehicle explosion animator in turn, 0.1 seconds apart. Each one gets a
            // random size from 0.5 to 0.9 and a random offset.
            for (int i = 0; i < bc.vehicle_effect_anim.Length; i++)
            { 
                scale = UnityEngine.Random.Range(EXPLOSION_VEHICLE_MIN, EXPLOSION_VEHICLE_MAX);
                bc.vehicle_effect_anim[i].transform.localPosition = new Vector3(UnityEngine.Random.Range(VEHICLE_DAMAGE_EXPLOSION_RANGE[0], VEHICLE_DAMAGE_EXPLOSION_RANGE[1]), UnityEngine.Random.Range(VEHICLE_DAMAGE_EXPLOSION_RANGE[2], VEHICLE_DAMAGE_EXPLOSION_RANGE[3]), UnityEngine.Random.Range(VEHICLE_DAMAGE_EXPLOSION_RANGE[4], VEHICLE_DAMAGE_EXPLOSION_RANGE[5]));
                // The shorter side of the card scales down the matching explosion axis. For a card
                // scaled (1, 2) with scale 0.8, ratio is 0.5, giving an explosion of (0.8, 0.4,
                // 1).
                if (bc.obj.transform.localScale.x < bc.obj.transform.localScale.y)
                { 
                    ratio = bc.obj.transform.localScale.x / bc.obj.transform.localScale.y;  
                    bc.vehicle_effect_anim[i].transform.localScale = new Vector3(scale, ratio * scale, 1);                
                }
                else
                {
                    ratio = bc.obj.transform.localScale.y / bc.obj.transform.localScale.x;  
                    bc.vehicle_effect_anim[i].transform.localScale = new Vector3(ratio * scale, scale, 1);
                }            
                bc.vehicle_effect_anim[i].gameObject.SetActive(true);
                bc.vehicle_effect_anim[i].Rebind();
                bc.vehicle_effect_anim[i].speed = VEHICLE_DAMAGE_ANIM_SPEED;
                bc.vehicle_effect_anim[i].Play("Explosion");  
                yield return new WaitForSeconds(VEHICLE_DAMAGE_WAIT);
            }           
        }

        /// <summary>
        /// ヴィークルデスエフェクト
        /// </summary>
        public IEnumerator DeathVehicle(BattleCard bc)
        {
            // vehicle_effect_anim must hold at least one animator, because the last one is polled
            // and the first one is reused for the final blast.
            coroutineCount++;
            // Each pass fires one burst and then waits for it. With a count of 2, the trace is:
            // burst, sound, count 1; burst, sound, count 0; then the loop exits. That gives two
            // bursts in total.
            int count = VEHICLE_DEATH_EXPLOSION_COUNT;
            bool flag = true;
            float scale = 0;
            float ratio = 1;
            while (true)
            {
                if (flag)
                { 
                    for (int i = 0; i < bc.vehicle_effect_anim.Length; i++)
                    {                    
                        scale = UnityEngine.Random.Range(EXPLOSION_VEHICLE_MIN, EXPLOSION_VEHICLE_MAX);
                        bc.vehicle_effect_anim[i].transform.localPosition = new Vector3(UnityEngine.Random.Range(VEHICLE_DAMAGE_EXPLOSION_RANGE[0], VEHICLE_DAMAGE_EXPLOSION_RANGE[1]), UnityEngine.Random.Range(VEHICLE_DAMAGE_EXPLOSION_RANGE[2], VEHICLE_DAMAGE_EXPLOSION_RANGE[3]), -0.1f);                        
                        if (bc.obj.transform.localScale.x < bc.obj.transform.localScale.y)
                        {  
                            ratio = bc.obj.transform.localScale.x / bc.obj.transform.localScale.y;
                            bc.vehicle_effect_anim[i].transform.localScale = new Vector3(scale, ratio * scale, 1);                
                        }
                        else
                        {
                            ratio = bc.obj.transform.localScale.y / bc.obj.transform.localScale.x;  
                            bc.vehicle_effect_anim[i].transform.localScale = new Vector3(ratio * scale, scale, 1);
                        }
                        bc.vehicle_effect_anim[i].Rebind();
                        bc.vehicle_effect_anim[i].speed = VEHICLE_DAMAGE_ANIM_SPEED;
                        bc.vehicle_effect_anim[i].Play("Explosion");              
                        yield return new WaitForSeconds(VEHICLE_DAMAGE_WAIT); 
                    }
                    flag = false;                    
                }
                else
                {
                    // Waits until the last animator of the burst is past 0.8 of its clip before
                    // playing the sound and allowing the next burst.
                    AnimatorStateInfo animInfo = bc.vehicle_effect_anim[bc.vehicle_effect_anim.Length - 1].GetCurrentAnimatorStateInfo(0);
                    if (animInfo.normalizedTime > CARD_VEHICLE_DEATH_TIME) 
                    {
                        BattleUtil.PlaySound("se_battle_explosion", BattleUtil.SOUND_TYPE.OTHER, false);
                        flag = true;
                        count--;
                        if(count == 0)
                        { 
                            break; 
                        }
                    }
                }
                yield return 0;
            }
            
            // Shakes the object the battle camera targets, for one second with ease-out.
            iTween.ShakePosition(Camera.main.GetComponent<BattleCamera>().TargetObj.gameObject, iTween.Hash("x", -0.5f, "time", 1.0f, "speed", 0.3f, "easeType", iTween.EaseType.easeOutQuad));
            
            // The first explosion animator is reused for a centred final blast at scale 3.0, with
            // the same aspect correction as the bursts.
            bc.vehicle_effect_anim[0].transform.localPosition = new Vector3(0, 0, -0.1f);
            scale = EXPLOSION_VEHICLE_DESTROY;
            if (bc.obj.transform.localScale.x < bc.obj.transform.localScale.y)
            {  
                ratio = bc.obj.transform.localScale.x / bc.obj.transform.localScale.y;
                bc.vehicle_effect_anim[0].transform.localScale = new Vector3(scale, ratio * scale, 1);                
            }
            else
            {
                ratio = bc.obj.transform.localScale.y / bc.obj.transform.localScale.x;  
                bc.vehicle_effect_anim[0].transform.localScale = new Vector3(ratio * scale, scale, 1);
            }
            beMgr.PlayEffectFree(bc.vehicle_effect_anim[0], BattleDefine.EFFECT_TYPE.EXPLOSION);
            bc.obj_card_anim.Rebind();
            bc.obj_card_anim.Play("Hide");
            if (bc.shadow_obj != null)
            { 
                bc.shadow_obj.SetActive(false);
            }
            // Keeps the final blast visible for 0.8 seconds before the blast and the card are
            // deactivated and the counter is released.
            yield return new WaitForSeconds(CARD_VEHICLE_DEATH_TIME);
            bc.vehicle_effect_anim[0].gameObject.SetActive(false);
            bc.obj_card.SetActive(false);
            coroutineCount--;                
        }

        /// <summary>
        /// Never ends on its own; the caller has to stop it. HUGE_CREATURE cards return at once.
        /// shadow_obj must not be null.
        /// </summary>
        public IEnumerator MotionFloat(BattleCard bc)
        {            
            bool flag = true;
            Transform cardTransform = bc.obj.transform;

            int index = (int)bc.size.x * (int)bc.size.y;
            Transform shadowTransform = bc.shadow_obj.transform;

            if (bc.weaponType != BattleDefine.WEAPON_TYPE.HUGE_CREATURE)
            {
                // The shadow starts at its full size for the card's area and then shrinks as the
                // card rises.
                shadowTransform.localScale = new Vector3(SHADOW_SCALE[index], SHADOW_SCALE[index], SHADOW_SCALE[index]);
                while (true)
                {
                    // Each frame the card moves 0.006 and the shadow's x and y change by 0.01, in
                    // opposite directions. Both are per-frame steps, so the speed depends on the
                    // frame rate.
                    if (flag)
                    {
                        cardTransform.localPosition += new Vector3(0, FLOAT_SPEED, 0);
                        shadowTransform.localScale -= new Vector3(SHADOW_SPEED, SHADOW_SPEED, 0);
                        // Direction flips once y passes the upper limit. A card starting below the
                        // lower limit rises first, because flag starts true.
                        if (cardTransform.localPosition.y > FLOAT_UPPER_LIMIT[index])
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        cardTransform.localPosition -= new Vector3(0, FLOAT_SPEED, 0);
                        shadowTransform.localScale += new Vector3(SHADOW_SPEED, SHADOW_SPEED, 0);
                        // Turning back up happens only after y drops below the lower limit.
                        if (cardTransform.localPosition.y < FLOAT_LOWER_LIMIT[index])
                        {
                            flag = true;
                        }
                    }
                    yield return 0;
                }
            }
        }
    }
}
