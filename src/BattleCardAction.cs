/// <summary>
/// Plays a card's battle reactions as coroutines: hit, dodge or blaster deflect, reflect, death,
/// vehicle damage and destruction, and an endless floating bob. Initialize must supply the battle
/// and effect managers first, because the deflect, reflect and death paths use them. coroutineCount
/// rises while timed card animations run and falls when they finish, so a caller can poll
/// CoroutineCount to wait for them. Not every path counts: vehicle damage, deflects and vehicle
/// dodges leave it unchanged. Vehicle cards take separate paths that fire explosion animators
/// instead of the card's own clips.
/// </summary>
public class BattleCardAction : UnityEngine.MonoBehaviour {
    private BattleManager bMgr;
    private BattleEffectManager beMgr;
    /// <summary>
    /// Raised and lowered in matching pairs by Damage, Avoid, Death and DeathVehicle; a nonzero
    /// value means one of those animations is still in its wait.
    /// </summary>
    public int coroutineCount;

    public int CoroutineCount {
        get {
            return this.coroutineCount;
        }
        set {
            this.coroutineCount = value;
        }
    }

    /// <summary>
    /// Must run before Avoid, Reflect or Death, which call into both managers.
    /// </summary>
    public void Initialize(BattleManager bMgr, BattleEffectManager beMgr) {
        this.bMgr = bMgr;
        this.beMgr = beMgr;
    }

    public System.Collections.IEnumerator Damage(BattleCard bc) {
        // Dead cards get no hit reaction and the counter is left untouched.
        if(bc.death_flag) yield break;
        if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE) {
            UnityEngine.AnimatorStateInfo animInfo = bc.obj_card_anim.GetCurrentAnimatorStateInfo(0);
            this.coroutineCount++;
            // When the card is already in its Damage state, the animator is reset with Rebind
            // before playing, so a second hit starts the clip over.
            if(animInfo.nameHash != UnityEngine.Animator.StringToHash ("Base Layer.Damage")) {
                bc.obj_card_anim.Play("Damage");
            }
            else {
                bc.obj_card_anim.Rebind();
                bc.obj_card_anim.Play("Damage");
            }

            // The counter is held for a fixed 0.3 s, not for the length of the clip.
            yield return new UnityEngine.WaitForSeconds(0.3f);
            this.coroutineCount--;
        }
        else {
            // Vehicle damage runs as its own coroutine and is not waited for, so this coroutine
            // ends on the next frame without counting.
            StartCoroutine(this.DamageVehicle(bc));
        }
        yield return 0;
    }

    public System.Collections.IEnumerator Avoid(BattleCard ally, BattleCard enemy) {
        if(ally.death_flag) yield break;
        // Deflect case: a blaster shot against a card whose weapon is ordered at or before
        // SABER2_BLUE in the enum, or is SABER2_BLUEGREEN.
        if((enemy.weaponType == BattleDefine.WEAPON_TYPE.WEAPON_TYPE_BLASTER_RED || enemy.weaponType == BattleDefine.WEAPON_TYPE.WEAPON_TYPE_BLASTER_BLUE || enemy.weaponType == BattleDefine.WEAPON_TYPE.WEAPON_TYPE_BLASTER_GREEN) &&
           (ally.weaponType <= BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_BLUE || ally.weaponType == BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_BLUEGREEN)) {
            // SABER2_BLUE is excluded here, so it falls through to a normal dodge.
            if(ally.weaponType != BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_BLUE) {
                // Captured before redirecting, so MoveBlaster stops once this bullet object is
                // given a different id.
                int bulletId = enemy.bullet.bulletid;
                this.beMgr.PlayEffect(ally, BattleDefine.EFFECT_TYPE.PARRY, false);
                ally.effect_weapon_anim.Rebind();
                ally.effect_weapon_anim.CrossFade("Guard", 0.4f);
                // Random point on the ground plane within ±3 of the origin; the bullet is sent off
                // from the ally toward it.
                UnityEngine.Vector3 position = new UnityEngine.Vector3(UnityEngine.Random.Range(-3f, 3f), 0f, UnityEngine.Random.Range(-3f, 3f));
                UnityEngine.Vector3 diff = position-ally.obj.transform.position;
                UnityEngine.Vector3 norm = diff.normalized;
                // norm becomes the per-frame step; its length is the speed table entry for the
                // current battle speed.
                norm *= BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed];
                enemy.bullet.transform.rotation = UnityEngine.Quaternion.LookRotation(diff);
                enemy.bullet.transform.Rotate(90f, 0f, 0f);
                StartCoroutine(this.MoveBlaster(enemy.bullet, norm, bulletId));
                // Waits until the Guard state has played past one full cycle (normalizedTime above
                // 1), then fades back to Idle; this branch never touches the counter.
                while (true) {
                    UnityEngine.AnimatorStateInfo animInfo = ally.effect_weapon_anim.GetCurrentAnimatorStateInfo(0);
                    if(animInfo.normalizedTime > 1.0f) {
                        ally.effect_weapon_anim.CrossFade("Idle", 0.5f);
                        break;
                    }
                    yield return 0;
                }
                yield return 0;
                yield break;
            }
        }
        if(ally.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE && ally.weaponType != BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SHIELD_BLASTER_RED) {
            UnityEngine.AnimatorStateInfo animInfo = ally.obj_card_anim.GetCurrentAnimatorStateInfo(0);
            string animName = string.Empty;
            this.coroutineCount++;
            // Alternates between the two dodge clips, so a dodge during Avoid1 plays Avoid2 and
            // the reverse; otherwise the integer Range(1, 3) excludes 3 and gives 1 or 2.
            bool[] avoidAnim = {
                animInfo.nameHash == UnityEngine.Animator.StringToHash ("Base Layer.Avoid1"),
                animInfo.nameHash == UnityEngine.Animator.StringToHash ("Base Layer.Avoid2")
            };
            if(avoidAnim[0]) {
                animName = "Avoid2";
            }
            else if(avoidAnim[1]) {
                animName = "Avoid1";
            }
            else {
                animName = "Avoid" + UnityEngine.Random.Range(1, 3).ToString();
            }
            ally.obj_card_anim.Rebind();
            ally.obj_card_anim.Play(animName);
            yield return new UnityEngine.WaitForSeconds(0.3f);
            this.coroutineCount--;
        }
        else {
            // Vehicles and the SHIELD_BLASTER_RED weapon show the vehicle dodge effect instead,
            // without raising the counter.
            ally.effect_obj.gameObject.SetActive(true);
            ally.effect_anim.Rebind ();
            this.beMgr.PlayEffect(ally, BattleDefine.EFFECT_TYPE.VEHICLE_AVOID, false);
        }
        yield return 0;
    }

    /// <summary>
    /// Like the deflect in Avoid, but the bullet flies back toward the enemy's position and takes
    /// the ally's tag. There is no death_flag check here.
    /// </summary>
    public System.Collections.IEnumerator Reflect(BattleCard ally, BattleCard enemy) {
        int bulletId = enemy.bullet.bulletid;
        this.beMgr.PlayEffect(ally, BattleDefine.EFFECT_TYPE.PARRY, false);
        ally.effect_weapon_anim.Rebind();
        ally.effect_weapon_anim.CrossFade("Guard", 0.4f);
        enemy.bullet.tag = ally.tag;
        UnityEngine.Vector3 diff = enemy.obj.transform.position-ally.obj.transform.position;
        UnityEngine.Vector3 norm = diff.normalized;
        norm *= BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed];
        enemy.bullet.transform.rotation = UnityEngine.Quaternion.LookRotation(diff);
        enemy.bullet.transform.Rotate(90f, 0f, 0f);
        StartCoroutine(this.MoveBlaster(enemy.bullet, norm, bulletId));
        while (true) {
            UnityEngine.AnimatorStateInfo animInfo = ally.effect_weapon_anim.GetCurrentAnimatorStateInfo(0);
            if(animInfo.normalizedTime > 1.0f) {
                // Unlike Avoid, the weapon animator is reset before fading to Idle.
                ally.effect_weapon_anim.Rebind();
                ally.effect_weapon_anim.CrossFade("Idle", 0.5f);
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Moves the bullet by norm every frame, with no time or distance limit. It stops only when the
    /// bullet is destroyed (Unity's null comparison) or its bulletid no longer matches, which is
    /// what ends a deflect or reflect.
    /// </summary>
    private System.Collections.IEnumerator MoveBlaster(BattleCollisionBullet bullet, UnityEngine.Vector3 norm, int bulletid) {
        UnityEngine.Transform tr = bullet.transform;
        while(bullet != null && bullet.bulletid == bulletid) {
            tr.position += norm;
            yield return 0;
        }
    }

    /// <summary>
    /// The counter stays raised for the whole sequence, including the nested DeathVehicle, which
    /// adds its own matching raise and drop.
    /// </summary>
    public System.Collections.IEnumerator Death(BattleCard bc, int leader_id, string death_effect = "", float death_effect_scale = 0f) {
        this.coroutineCount++;
        if (bc.trail_obj != null) {
            for (int i = 0; i < bc.trail_obj.Length; i++) {
                if (bc.trail_obj [i] != null) {
                    bc.trail_obj [i].SetActive (false);
                }
            }
        }
        bc.hp_bar.parent.gameObject.SetActive(false);
        // Leader death adds a leader effect and a "Down" particle under the ally or enemy card
        // root; flag gives 0 for ally and 1 for enemy as the index into LEADER_SKILL_EFFECT_POS.
        if (bc.unitID == leader_id) {
            this.beMgr.PlayEffect(bc, BattleDefine.EFFECT_TYPE.DIE_LEADER, false);
            int flag = bc.ally_enemy_flag ? 0 : 1;
            string flag_str = bc.ally_enemy_flag ? "Card_Ally" : "Card_Enemy";
            UnityEngine.GameObject particleObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(BattleDefine.LEADER_SKILL_EFFECT_PATH+"Down"));
            particleObject.transform.SetParent (UnityEngine.GameObject.Find ("3D/Card/" + flag_str).transform);
            particleObject.transform.localPosition = BattleDefine.LEADER_SKILL_EFFECT_POS [flag];
            particleObject.transform.rotation = UnityEngine.Quaternion.identity;
            BattleUtil.PlaySound ("se_battle_param_down");
        }
        if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE) {
            // Any non-empty death_effect turns on the explosion; its text is not otherwise used,
            // and death_effect_scale sets only the x and y scale.
            if (death_effect != string.Empty) {
                UnityEngine.GameObject explosionObject = this.beMgr.PlayEffect(bc, BattleDefine.EFFECT_TYPE.EXPLOSION, true);
                explosionObject.transform.localScale = new UnityEngine.Vector3(death_effect_scale, death_effect_scale, 1f);
                BattleUtil.PlaySound ("se_battle_explosion");
            }
            bc.obj_card_anim.Rebind();
            bc.obj_card_anim.Play("Hide");
            // Stackable cards also hide their stack icon.
            if (bc.stackable) {
                bc.stack_icon_anim.Rebind();
                bc.stack_icon_anim.Play("Hide");
            }
            yield return new UnityEngine.WaitForSeconds(BattleDefine.CARD_DEATH_TIME);
        } else {
            // Waiting on DeathVehicle makes the cleanup below run only after the whole vehicle
            // explosion sequence.
            yield return StartCoroutine (this.DeathVehicle (bc));
        }
        // Shared cleanup for both paths; obj_card is deactivated again even after DeathVehicle has
        // already done so.
        if (bc.weapon_obj != null) {
            bc.weapon_obj.SetActive (false);
        }
        if (bc.shadow_obj != null) {
            bc.shadow_obj.SetActive (false);
        }
        bc.obj_card.SetActive(false);
        this.coroutineCount--;
    }

    /// <summary>
    /// Fires each vehicle explosion animator in turn, VEHICLE_DAMAGE_WAIT apart, at a random
    /// position inside the box given by range pairs [0,1], [2,3] and [4,5] for x, y and z.
    /// </summary>
    public System.Collections.IEnumerator DamageVehicle(BattleCard bc) {
        bc.obj_card_anim.Rebind ();
        bc.obj_card_anim.Play ("Shake");
        float scale = 0f;
        float ratio = 1f;
        BattleUtil.PlaySound ("se_battle_explosion");
        for (int i = 0; i < bc.vehicle_effect_anim.Length; i++) {
            scale = UnityEngine.Random.Range(BattleDefine.EXPLOSION_VEHICLE_MIN, BattleDefine.EXPLOSION_VEHICLE_MAX);
            bc.vehicle_effect_anim[i].transform.localPosition = new UnityEngine.Vector3(UnityEngine.Random.Range(BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE[0], BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE[1]), UnityEngine.Random.Range(BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE[2], BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE[3]), UnityEngine.Random.Range(BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE[4], BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE[5]));
            bc.vehicle_effect_anim[i].transform.localScale = new UnityEngine.Vector3(scale, scale, 1f);
            UnityEngine.Vector3 effectScale = bc.vehicle_effect_anim[i].transform.localScale;
            // Aspect correction from the card texture: at 100×200, ratio is 0.5 and the x scale is
            // doubled; at 200×100, ratio is 0.5 and the y scale is doubled; a square texture keeps
            // the scale.
            if (bc.texture.width < bc.texture.height) {
                ratio = (float)bc.texture.width / (float)bc.texture.height;
                bc.vehicle_effect_anim[i].transform.localScale = new UnityEngine.Vector3(1f / ratio * effectScale.x, effectScale.y, 1f);
            } else {
                ratio = (float)bc.texture.height / (float)bc.texture.width;
                bc.vehicle_effect_anim[i].transform.localScale = new UnityEngine.Vector3(effectScale.x, effectScale.y * (1f / ratio), 1f);
            }
            bc.vehicle_effect_anim[i].Rebind ();
            bc.vehicle_effect_anim[i].speed = BattleDefine.VEHICLE_DAMAGE_ANIM_SPEED;
            bc.vehicle_effect_anim[i].Play ("Explosion");
            yield return new UnityEngine.WaitForSeconds (BattleDefine.VEHICLE_DAMAGE_WAIT);
        }
    }

    /// <summary>
    /// Fires rounds of explosions, one per animator, until VEHICLE_DEATH_EXPLOSION_COUNT rounds are
    /// done. flag true starts a round, and flag false polls for its end. With a count of 2: round
    /// one fires, count drops to 1, round two fires, count drops to 0, and the loop exits.
    /// </summary>
    public System.Collections.IEnumerator DeathVehicle(BattleCard bc) {
        this.coroutineCount++;
        int count = BattleDefine.VEHICLE_DEATH_EXPLOSION_COUNT;
        bool flag = true;
        float scale = 0f;

        while(true) {
            if (flag) {
                float ratio = 1f;
                for (int i = 0; i < bc.vehicle_effect_anim.Length; i++) {
                    scale = UnityEngine.Random.Range(BattleDefine.EXPLOSION_VEHICLE_MIN, BattleDefine.EXPLOSION_VEHICLE_MAX);
                    // Unlike damage explosions, z is fixed at -0.1 instead of random.
                    bc.vehicle_effect_anim [i].transform.localPosition = new UnityEngine.Vector3 (UnityEngine.Random.Range (BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE [0], BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE [1]), UnityEngine.Random.Range (BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE [2], BattleDefine.VEHICLE_DAMAGE_EXPLOSION_RANGE [3]), -0.1f);
                    bc.vehicle_effect_anim [i].transform.localScale = new UnityEngine.Vector3 (scale, scale, 1f);

                    UnityEngine.Vector3 effectScale = bc.vehicle_effect_anim[i].transform.localScale;
                    if (bc.texture.width < bc.texture.height) {
                        ratio = (float)bc.texture.width / (float)bc.texture.height;
                        bc.vehicle_effect_anim[i].transform.localScale = new UnityEngine.Vector3(1f / ratio *
                            effectScale.x, effectScale.y, 1f);
                    } else {
                        ratio = (float)bc.texture.height / (float)bc.texture.width;
                        bc.vehicle_effect_anim[i].transform.localScale = new UnityEngine.Vector3(effectScale.x, effectScale.y * (1f / ratio), 1f);
                    }
                    bc.vehicle_effect_anim [i].Rebind ();
                    bc.vehicle_effect_anim [i].speed = BattleDefine.VEHICLE_DAMAGE_ANIM_SPEED;
                    bc.vehicle_effect_anim [i].Play ("Explosion");
                    yield return new UnityEngine.WaitForSeconds (BattleDefine.VEHICLE_DAMAGE_WAIT);
                }
                flag = false;
            } else {
                // Only the last animator started in the round is polled; past 80% of its state the
                // next round begins.
                UnityEngine.AnimatorStateInfo animInfo = bc.vehicle_effect_anim[bc.vehicle_effect_anim.Length - 1].GetCurrentAnimatorStateInfo (0);
                if(animInfo.normalizedTime > 0.8f) {
                    BattleUtil.PlaySound ("se_battle_explosion");
                    flag = true;
                    count--;
                    if (count == 0) {
                        break;
                    }
                }
            }
            yield return 0;
        }
        // Shakes the camera's target object once the rounds are over.
        iTween.ShakePosition(UnityEngine.Camera.main.GetComponent<BattleCamera>().TargetObj.gameObject, iTween.Hash("x", -0.5f, "time", 1.0f, "speed", 0.3f, "easeType", iTween.EaseType.easeOutQuad));
        // Final large explosion on the first animator, centred. Here the shorter side is scaled
        // down: at 100×200 the scale is (D, D·0.5), where D is EXPLOSION_VEHICLE_DESTROY.
        bc.vehicle_effect_anim[0].transform.localPosition = new UnityEngine.Vector3(0f, 0f, -0.1f);
        float ratioExplosion = 1f;
        if (bc.texture.width < bc.texture.height) {
            ratioExplosion = (float)bc.texture.width / (float)bc.texture.height;
            bc.vehicle_effect_anim[0].transform.localScale = new UnityEngine.Vector3(BattleDefine.EXPLOSION_VEHICLE_DESTROY, BattleDefine.EXPLOSION_VEHICLE_DESTROY * ratioExplosion, 1f);
        } else {
            ratioExplosion = (float)bc.texture.height / (float)bc.texture.width;
            bc.vehicle_effect_anim[0].transform.localScale = new UnityEngine.Vector3(BattleDefine.EXPLOSION_VEHICLE_DESTROY * ratioExplosion, BattleDefine.EXPLOSION_VEHICLE_DESTROY, 1f);
        }
        bc.vehicle_effect_anim[0].Rebind();
        bc.vehicle_effect_anim[0].Play("Explosion");
        BattleUtil.PlaySound ("se_battle_explosion");

        bc.obj_card_anim.Rebind ();
        bc.obj_card_anim.Play ("Hide");
        if (bc.shadow_obj != null) {
            bc.shadow_obj.SetActive (false);
        }
        // The card is hidden by animation first and deactivated only after
        // CARD_VEHICLE_DEATH_TIME.
        yield return new UnityEngine.WaitForSeconds (BattleDefine.CARD_VEHICLE_DEATH_TIME);
        bc.obj_card.SetActive(false);

        this.coroutineCount--;
    }

    /// <summary>
    /// Endless bob: the card rises by a fixed step per frame until it passes the upper limit for
    /// its size, then falls to the lower limit, and so on. The shadow shrinks as the card rises and
    /// grows as it falls. The loop has no exit, so it runs until stopped from outside.
    /// </summary>
    public System.Collections.IEnumerator MotionFloat(BattleCard bc) {

        bool flag = true;
        UnityEngine.Transform cardTransform = bc.obj.transform;
        // Truncates each size component, then multiplies: size (2, 1) gives index 2 into the
        // shadow scale and both limit tables.
        int index = (int)bc.size.x * (int)bc.size.y;
        UnityEngine.Transform shadowTransform = bc.shadow_obj.transform;

        // Huge creatures skip both the shadow reset and the bob, so the coroutine ends at once.
        if (bc.weaponType != BattleDefine.WEAPON_TYPE.WEAPON_TYPE_HUGE_CREATURE) {
            shadowTransform.localScale = new UnityEngine.Vector3(
                BattleDefine.SHADOW_SCALE[index],
                BattleDefine.SHADOW_SCALE[index],
                BattleDefine.SHADOW_SCALE[index]
            );

            while (true) {
                if (flag) {
                    cardTransform.localPosition += new UnityEngine.Vector3(0f, BattleDefine.FLOAT_SPEED, 0f);
                    shadowTransform.localScale -= new UnityEngine.Vector3(BattleDefine.SHADOW_SPEED, BattleDefine.SHADOW_SPEED, 0f);
                    if (cardTransform.localPosition.y > BattleDefine.FLOAT_UPPER_LIMIT[index]) {
                        flag = false;
                    }
                } else {
                    cardTransform.localPosition -= new UnityEngine.Vector3(0f, BattleDefine.FLOAT_SPEED, 0f);
                    shadowTransform.localScale += new UnityEngine.Vector3(BattleDefine.SHADOW_SPEED, BattleDefine.SHADOW_SPEED, 0f);
                    if (cardTransform.localPosition.y < BattleDefine.FLOAT_LOWER_LIMIT[index]) {
                        flag = true;
                    }
                }
                yield return 0;
            }
        }
    }
}
