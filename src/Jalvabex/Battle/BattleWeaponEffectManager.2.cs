/*
 * Plays the battle animation for each attack and hands the attack's results to the battle manager
 * as damage or healing. Initialize must run first: it caches the manager, billboard and camera,
 * and builds a table that maps each weapon-type enum value to the public coroutine of the same
 * name, found by reflection. EffectUpdate takes the action and result dictionaries and picks one
 * of three paths: a self-target is treated as a heal, a mapped type starts its coroutine, and an
 * unmapped type is routed through additionalWeaponDic to a shared near, far, blaster or saber
 * routine. Most per-weapon coroutines are thin wrappers around a shared routine. Near attacks
 * apply damage after a short timed wait. Far attacks spawn a projectile that MoveBlaster steps
 * every frame, and its BattleCollisionBullet receives the result dictionaries together with the
 * attacker and the target.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using UnityEngine;
namespace JALVABEX.Battle
{
    /// <summary>
    /// Every effect coroutine is started on this component, so deactivating or destroying its
    /// GameObject stops all effects in flight. Initialize reads the BattleManager with
    /// GetComponent, so that manager must sit on the same GameObject.
    /// </summary>
    public class BattleWeaponEffectManager : MonoBehaviour
    {
        // 武器タイプと武器関数のコリレーション
        public Dictionary<BattleDefine.WEAPON_TYPE, MethodInfo> effectMethodDic = new Dictionary<BattleDefine.WEAPON_TYPE, MethodInfo>();
        /// <summary>
        /// Keyed by an integer weapon-type value. EffectUpdate reads it only when the acting card's
        /// weaponType has no entry in effectMethodDic, and the pattern of the matching value
        /// selects the shared routine.
        /// </summary>
        public Dictionary<int, BattleDefine.AdditionalWeapon> additionalWeaponDic = new Dictionary<int, BattleDefine.AdditionalWeapon>();
        private Shader shaderTransparent;
        private Shader shaderAdditive;
        private readonly float CARD_BLASTER_DIFF = 0.3f;	// カード同士でのブラスターの位置補正差分
        private readonly Vector3 VEHICLE_BLASTER_DIFF = new Vector3(0, 0, 0.7f);	// 戦艦同士でのブラスターの位置補正差分
        private readonly float BLASTER_RANDOM_TIME = 0.5f;	// 遠距離爆発系攻撃の際にランダムで出る値の調整値
        private readonly float NEAR_ATTACK_RANDOM_TIME = 0.7f;	// 近距離爆発系攻撃の際にランダムで出る値の調整値
        /// <summary>
        /// Death Star spawn points in world space: index 0 is used when the attacker's
        /// ally_enemy_flag is true, index 1 otherwise.
        /// </summary>
        private readonly Vector3[] DEATH_STAR_LASER_POS = new Vector3[] {
        new Vector3(0f, 1.75f, 1.65f),
        new Vector3(0f, 2.1f, 0.1f)
    };
        private readonly float TARKIN_WEAPON_SPEED = 1.5f;	// タルキンのデスドアビーム主砲速度
        private readonly Vector3 TARKIN_MERCILESS_ACTION = new Vector3(-0.75f, 0.45f, -0.1f);	// タルキンの非道な行い攻撃の位置補正値
        private readonly float NEAR_ATTACK_DAMAGE_WAIT = 0.125f;	// 近距離攻撃※基本直接ダメージの際に攻撃モーションからダメージを受けるまでの秒

        // シールドブラスターはブラスターで処理


        private readonly int seLimitNum = 6;
        private int seNum;
        /// <summary>
        /// Set in Initialize. Every card lookup and every damage call in this class goes through
        /// it.
        /// </summary>
        private BattleManager bMgr;
        /// <summary>
        /// Used here only for its AutoStop in SABER_COMMON.
        /// </summary>
        private BattleEffectManager beMgr;
        /// <summary>
        /// Passed to every spawned projectile's collision component, and given the Death Star
        /// effect transform.
        /// </summary>
        private BattleBillboard bBillboard;
        /// <summary>
        /// BillBoard copies its rotation each frame, and DEATH_STAR shakes the TargetObj of its
        /// BattleCamera.
        /// </summary>
        private Transform cameraTransform;
        /// <summary>
        /// Target object for the reflective invocations of effectMethodDic. Initialize assigns
        /// this, so the bound methods run against this component's fields.
        /// </summary>
        private object instance;

        // Updateの同時生成における座標ずれ回避の処理
        [SerializeField]
        private int coroutineCount;
        /// <summary>
        /// Exposes the raw counter for reading and writing. No clamping or validation is applied.
        /// </summary>
        public int CoroutineCount
        {
            get { return coroutineCount; }
            set { coroutineCount = value; }
        }
        // 初期化
        public void Initialize(BattleEffectManager beMgr)
        {
            // Clearing first lets Initialize run again without Dictionary.Add throwing on keys
            // that are already present.
            this.effectMethodDic.Clear();
            // Looks the object up by hierarchy path. If no object is found, the GetComponent call
            // runs on null and throws.
            bBillboard = GameObject.Find("3D/Card").GetComponent<BattleBillboard>();

            // bMgr must be on this same GameObject. It is used by nearly every method below.
            this.bMgr = this.GetComponent<BattleManager>();
            this.beMgr = beMgr;

            // Looked up by object name, so the camera object must be named exactly Main Camera
            // when Initialize runs.
            cameraTransform = GameObject.Find("Main Camera").transform;

            // The type whose public methods are bound to the enum names in the loop below.
            string className = "SWFC.Battle.BattleWeaponEffectManager";

            // Type.GetType with a namespace-qualified name and no assembly name searches only the
            // calling assembly and the core library.
            var type = System.Type.GetType(className);

            // Enum.GetValues returns the values sorted by magnitude, so its last element is the
            // largest value and bounds the loop below.
            var effectkinds = Enum.GetValues(typeof(BattleDefine.WEAPON_TYPE));

            var enumType = typeof(BattleDefine.WEAPON_TYPE);


            // Assigned before any method is invoked, so each reflective call runs on this
            // instance.
            instance = this;



            // Visits every integer from 0 up to the largest enum value, inclusive. For example, if
            // the largest value is 5, i runs from 0 to 5, and a gap such as an unused 3 is skipped
            // by IsDefined.
            for (int i = 0; i < (int)effectkinds.GetValue(effectkinds.Length - 1) + 1; ++i)
            {
                // Only integers that are defined members get an entry, and each integer is visited
                // once, so Add never meets a duplicate key.
                if (Enum.IsDefined(enumType, i))
                {
                    string methodName = Enum.GetName(enumType, i);
                    // GetMethod(string) searches public members only. An enum name with no public
                    // method of the same name stores null, and invoking that entry later fails.
                    this.effectMethodDic.Add((BattleDefine.WEAPON_TYPE)i, type.GetMethod(methodName));
                }
            }
            // Looked up once per Initialize. The transparent shader is then passed to several
            // CommonShoot callers.
            shaderTransparent = Shader.Find(BattleDefine.SHADER_TRANSPARENT);
            shaderAdditive = Shader.Find(BattleDefine.SHADER_ADDITIVE);
        }
        // サーベル系共通エフェクト
        void CommonSaber(IDictionary[] dic)
        {
            // Reached only from pattern 4 of the additionalWeaponDic fallback. It always uses the
            // default SABER category, so the spin sound cannot play on this path.
            this.StartCoroutine(SABER_COMMON(dic));
        }
        /// <summary>
        /// バトルエフェクトのアップデートメソッド
        /// </summary>
        /// <param name="dic"></param>
        public void EffectUpdate(IDictionary[] dic)
        {
            // The action entry and at least one result entry are both required. Shorter input is
            // ignored: nothing is played and no damage is applied.
            if (dic.Length < 2)
            {
                return;
            }
            // dic[0] is the action (it carries the attacker's unid). Each entry from dic[1] onward
            // is a result, and each carries a target's tunid.
            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];
            BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            // Only the first result's target is resolved here. Later result entries are read when
            // damage is applied.
            BattleCard enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));

            // Mapped weapon types take this branch. Everything else falls through to the
            // additionalWeaponDic lookup.
            if (this.effectMethodDic.ContainsKey(ally.weaponType))
            {
                // A card whose first target is itself always gets the heal effect, whatever its
                // weapon type, and its weapon coroutine is not started.
                if (ally.unitID == enemy.unitID)
                {
                    this.Recover(ally, ally, dic);
                }
                else
                {
                    // 武器タイプに紐づけられたエフェクトコルーチンを実行する
                    this.StartCoroutine((IEnumerator)effectMethodDic[ally.weaponType].Invoke(instance, new object[] { dic }));
                }


            }
            else
            {
                // Records whether an additional-weapon entry matched, so the fallback below runs
                // only when none did.
                bool IsAlt = false;
                // Compares each key with the weapon type's integer value, and the first match
                // decides the effect.
                foreach (var item in this.additionalWeaponDic)
                {
                    if (item.Key == (int)ally.weaponType)
                    {
                        var weapon = item.Value;
                        // Pattern 0 plays a near animation on the attacker. Pattern 1 fires the
                        // shared EffectFar prefab with an animation label. Pattern 2 fires the
                        // weapon's own prefab. Pattern 3 reuses the registered coroutine of
                        // altType. Pattern 4 plays the common saber swing.
                        switch ((int)weapon.pattern)
                        {
                            case 0://cn
                                this.StartCoroutine(CommonNearAnimation(dic, weapon.attackAnim, weapon.position, weapon.attackShader, weapon.attackSoundLabel, Vector3.zero));
                                break;
                            case 1://cfa
                                this.StartCoroutine(CommonFarAnimation(dic, weapon.attackAnim, (float)weapon.speed, weapon.rotation, weapon.attackShader, weapon.isBillBoard, weapon.attackSoundLabel));
                                break;
                            case 2://cf
                                this.StartCoroutine(CommonFar(dic, weapon.prefabPath, (float)weapon.speed, weapon.rotation, weapon.isPlural, weapon.attackSoundLabel));
                                break;
                            case 3:
                                // altType must be a key of effectMethodDic. Otherwise the
                                // dictionary indexer throws KeyNotFoundException.
                                this.StartCoroutine((IEnumerator)effectMethodDic[(BattleDefine.WEAPON_TYPE)weapon.altType].Invoke(instance, new object[] { dic }));
                                break;
                            case 4:
                                CommonSaber(dic);
                                break;
                        }
                        // Set for any matching key, even when pattern hits no case. In that case
                        // neither an effect nor the fallback damage runs.
                        IsAlt = true;
                        break;
                    }
                }
                if (!IsAlt)
                {
                    // With no effect found, damage for every result entry is still applied at
                    // once, without any animation, and the missing type is logged.
                    this.ReceiveDamage(dic, ally, 1);
                    Debug.Log("MISSING WEAPON " + ally.weaponType + ally.name);
                }
            }
        }
        // サーベル近距離共通
        public IEnumerator SABER_COMMON(IDictionary[] dic, BattleDefine.WEAPON_CATEGORY weaponCategory = BattleDefine.WEAPON_CATEGORY.SABER)
        {
            // Shared near-range saber swing: a random wait, then the swing animation, a 0.125
            // second hit wait, damage, and a hit overlay on the target.
            coroutineCount++;	// カウント加算

            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];

            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            BattleCard enemy = this.bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));

            // Random.Range with int arguments excludes the maximum, so the name is Action1,
            // Action2 or Action3.
            string animName = "Action" + UnityEngine.Random.Range(1, 4);

            //get random wait
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, NEAR_ATTACK_RANDOM_TIME));

            //play sword attack action
            ally.effect_weapon_anim.Play(animName);
            //wait for hit
            yield return new WaitForSeconds(NEAR_ATTACK_DAMAGE_WAIT);

            //ReceiveDamage
            this.ReceiveDamage(dic, ally, 1);

            // Vehicle targets get no SaberHit overlay, but they still took the damage applied just
            // above.
            if (enemy.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
            {
                // The overlay object may have been left inactive by an earlier AutoStop, so it is
                // switched on before it plays.
                enemy.effect_obj.gameObject.SetActive(true);
                enemy.effect_anim.transform.localPosition = new Vector3(0, 0, -0.1f);
                // Rebind resets the animator before Play, so SaberHit starts from its beginning
                // even if an earlier hit is still on screen.
                enemy.effect_anim.Rebind();
                enemy.effect_anim.Play("SaberHit");

                // AutoStop on beMgr deactivates the overlay after the SaberHit state completes one
                // pass.
                this.StartCoroutine(this.beMgr.AutoStop(enemy.effect_anim));
            }
            // サウンドの再生
            if (weaponCategory == BattleDefine.WEAPON_CATEGORY.SABER_4 && animName.Equals("Action3"))
            {
                // Only a SABER_4 weapon that drew Action3 plays the spin sound. Every other swing
                // plays the normal swing sound.
                BattleUtil.PlaySound("se_battle_boss_saber_spin", BattleUtil.SOUND_TYPE.WEAPON);
            }
            else
            {
                BattleUtil.PlaySound("se_battle_lightsaber_swing", BattleUtil.SOUND_TYPE.WEAPON);
            }
            this.coroutineCount--;
        }
        /// <summary>
        /// Like each saber wrapper below, it starts SABER_COMMON as a separate coroutine and ends
        /// after one frame, so EffectUpdate's coroutine does not wait for the swing.
        /// </summary>
        public IEnumerator SABER_DARK(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }

        public IEnumerator VIBROSWORD_BLASTER(IDictionary[] dic)
        {

            IDictionary actiondic = dic[0];
            // When bMgr.isInvokeSkill is false for the acting unit, this weapon swings like a
            // saber. Otherwise it fires a blaster, and CommonBlaster gives this type the red
            // texture.
            if (!bMgr.isInvokeSkill(BattleDefine.ToInt(actiondic["unid"])))
            {
                StartCoroutine(SABER_COMMON(dic));
            }
            else
            {
                StartCoroutine(CommonBlaster(dic, BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            }
            yield return 0;
        }
        // サーベル系
        public IEnumerator SABER_BLUE(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER_RED(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER_GREEN(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER_PURPLE(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_BLUE(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_RED(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_GREEN(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_PURPLE(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_BLUE2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_RED2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_GREEN2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_PURPLE2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER4_BLUE(IDictionary[] dic)
        {
            // Passing SABER_4 lets an Action3 swing play the boss spin sound instead of the normal
            // swing.
            this.StartCoroutine(this.SABER_COMMON(dic, BattleDefine.WEAPON_CATEGORY.SABER_4));
            yield return 0;
        }
        public IEnumerator SABER4_RED(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic, BattleDefine.WEAPON_CATEGORY.SABER_4));
            yield return 0;
        }
        public IEnumerator SABER4_GREEN(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic, BattleDefine.WEAPON_CATEGORY.SABER_4));
            yield return 0;
        }
        public IEnumerator SABER4_PURPLE(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic, BattleDefine.WEAPON_CATEGORY.SABER_4));
            yield return 0;
        }
        public IEnumerator SABER_DOUBLE_BLADE_BLUE_2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER_DOUBLE_BLADE_RED_2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER_DOUBLE_BLADE_GREEN_2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER_DOUBLE_BLADE_PURPLE_2(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        public IEnumerator SABER2_BLUEGREEN(IDictionary[] dic)
        {
            this.StartCoroutine(this.SABER_COMMON(dic));
            yield return 0;
        }
        // サーベルを投げる際の準備動作
        IEnumerator SaberReady(BattleCard bc)
        {
            // SABER_THROW_COMMON yields on this coroutine, so the projectile launches 0.4 seconds
            // after the Set pose begins.
            float saberReadyTime = 0.4f;
            bc.effect_weapon_anim.Rebind();
            bc.effect_weapon_anim.Play("Set");
            // Only SABER_MAGNA also drives the extra animator and its child named Effect into
            // their standby states.
            if (bc.weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA)
            {
                bc.effect_weapon_anim_add.Rebind();
                bc.effect_weapon_anim_add.Play("Stanby");
                // FindChild searches only the direct children of the extra animator's object, by
                // name.
                Animator anim = bc.effect_weapon_anim_add.gameObject.transform.FindChild("Effect").GetComponent<Animator>();
                anim.Rebind();
                anim.Play("StanbyEffect");
            }
            yield return new WaitForSeconds(saberReadyTime);
        }

        // サーベル投げ共通
        private IEnumerator SABER_THROW_COMMON(IDictionary[] dic, BattleDefine.WEAPON_TYPE weaponType)
        {

            // Passed to CommonShoot as the animator speed, so the thrown-saber animation plays
            // five times faster than normal.
            float saberThrowAnimationSpeed = 5.0f;

            IDictionary actiondic = dic[0];
            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            // Yielding on the started coroutine waits for SaberReady to finish before the weapon
            // is hidden and the throw is launched.
            yield return this.StartCoroutine(SaberReady(ally));
            ally.effect_weapon_anim.Rebind();
            // The attacker's weapon animator switches to its Invisible state while the thrown
            // projectile flies.
            ally.effect_weapon_anim.Play("Invisible");
            string animName = string.Empty;

            switch (weaponType)
            {
                // サーベル投げ共通
                case BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE:
                    animName = "SaberThrowBlue";
                    break;
                case BattleDefine.WEAPON_TYPE.SABER_THROW_RED:
                    animName = "SaberThrowRed";
                    break;
                case BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN:
                    animName = "SaberThrowGreen";
                    break;
                case BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE:
                    animName = "SaberThrowPurple";
                    break;
                // Any other weapon type leaves animName empty, and CommonShoot then plays that
                // empty state name.
                default:
                    break;
            }
            // isWait is false, so CommonShoot adds no random delay on top of SaberReady's 0.4
            // seconds. The 90 degree x rotation is applied after the projectile is turned toward
            // the target.
            this.StartCoroutine(this.CommonShoot(dic, animName, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], new Vector3(90, 0, 0), null, false, saberThrowAnimationSpeed, false));

            // The swing sound plays as soon as the throw coroutine is started. This coroutine ends
            // here, and it never touches coroutineCount.
            BattleUtil.PlaySound("se_battle_lightsaber_swing", BattleUtil.SOUND_TYPE.WEAPON);

        }
        // サーベル系投げ
        public IEnumerator SABER_THROW_BLUE(IDictionary[] dic)
        {
            // サーベル投げ共通
            this.StartCoroutine(this.SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE));
            yield return 0;
        }
        public IEnumerator SABER_THROW_RED(IDictionary[] dic)
        {
            // サーベル投げ共通
            this.StartCoroutine(this.SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_RED));
            yield return 0;
        }
        public IEnumerator SABER_THROW_GREEN(IDictionary[] dic)
        {
            // サーベル投げ共通
            this.StartCoroutine(this.SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN));
            yield return 0;
        }
        public IEnumerator SABER_THROW_PURPLE(IDictionary[] dic)
        {
            // サーベル投げ共通
            this.StartCoroutine(this.SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE));
            yield return 0;
        }
        public IEnumerator LIGHTNING(IDictionary[] dic)
        {
            // Near effect placed at (0, 0.6, 0.1), mirrored for the other side by
            // CommonNearAnimation. The empty shader keeps the current material, and the zero scale
            // keeps the current scale.
            this.StartCoroutine(this.CommonNearAnimation(dic, "Lightning", new Vector3(0, 0.6f, 0.1f), string.Empty, "se_battle_boss_dengeki", Vector3.zero));
            yield return 0;
        }
        //  ブラスター系
        public IEnumerator BLASTER_BLUE(IDictionary[] dic)
        {
            // The three color wrappers behave the same; CommonBlaster picks the texture from the
            // attacker's weaponType.
            this.StartCoroutine(this.CommonBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        public IEnumerator BLASTER_RED(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        public IEnumerator BLASTER_GREEN(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }

        /// <summary>
        /// Overwrites all three ref arguments. The attacker comes from dic[0] and the first target
        /// from dic[1], so dic needs at least two entries.
        /// </summary>
        void SetAllyEnemy(IDictionary[] dic, ref BattleCard ally, ref BattleCard enemy, ref IDictionary[] resultdic)
        {
            IDictionary actiondic = dic[0];
            IDictionary resultdic0 = dic[1];

            ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            enemy = this.bMgr.GetCard(BattleDefine.ToInt(resultdic0["tunid"]));
            // resultdic is dic without the action entry. For example, when dic has length 3,
            // resultdic has length 2 and holds dic[1] and dic[2].
            resultdic = new IDictionary[dic.Length - 1];
            for (int i = 1; i < dic.Length; i++)
            {
                resultdic[i - 1] = dic[i];
            }
        }
        /// <summary>
        /// カード・戦艦用の赤青ブラスター
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        private IEnumerator CommonBlaster(IDictionary[] dic, float speed)
        {
            // Single blaster bolt shared by the card, shield, ion cannon and vibrosword shots.
            coroutineCount++;	// カウント加算

            //ブラスター同時になるので、直す
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, BLASTER_RANDOM_TIME));

            BattleCard ally = null;
            BattleCard enemy = null;
            IDictionary[] resultdic = null;
            SetAllyEnemy(dic, ref ally, ref enemy, ref resultdic);

            // The bullet comes from a fresh prefab instance each time. The prefab must have both
            // BattleCollisionBullet and SpriteRenderer on its root.
            GameObject bullet = Instantiate(Resources.Load("Prefab/Battle/EffectBlaster")) as GameObject;

            // The collision component receives every result entry and the attacker/target pair.
            // This method applies no damage itself.
            bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr, this, bBillboard, resultdic, new BattleCard[] { ally, enemy });
            string weapon_name = string.Empty;

            // SHIELD_BLASTER_RED and VIBROSWORD_BLASTER reuse the red texture. Any other type asks
            // GetAltImage, and falls back to the blue texture when no alternate image is
            // registered.
            switch (ally.weaponType)
            {
                case BattleDefine.WEAPON_TYPE.BLASTER_BLUE:
                    weapon_name = "2DImage/Battle/Effect/BlasterBlue01";
                    break;
                case BattleDefine.WEAPON_TYPE.BLASTER_RED:
                case BattleDefine.WEAPON_TYPE.SHIELD_BLASTER_RED:
                    weapon_name = "2DImage/Battle/Effect/BlasterRed01";
                    break;
                case BattleDefine.WEAPON_TYPE.BLASTER_GREEN:
                    weapon_name = "2DImage/Battle/Effect/BlasterGreen01";
                    break;
                case BattleDefine.WEAPON_TYPE.ION_CANNON:
                    weapon_name = "2DImage/Battle/Effect/IonCannon";
                    break;
                case BattleDefine.WEAPON_TYPE.VIBROSWORD_BLASTER:
                    weapon_name = "2DImage/Battle/Effect/BlasterRed01";
                    break;
                default:
                    weapon_name = GetAltImage(ally.weaponType);
                    if (weapon_name == string.Empty)
                    {
                        weapon_name = "2DImage/Battle/Effect/BlasterBlue01";
                    }
                    Debug.Log("Common_Blaster Weapon_TYPE Missing! " + weapon_name);

                    break;
            }

            // 弾の画像を変更
            Texture2D tex = (Texture2D)Resources.Load(weapon_name);
            // The sprite covers the whole texture, and pivot (0, 1) anchors it at the top-left
            // corner.
            bullet.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0f, 1f));


            // 弾の生成座標を計算
            bullet.transform.position = ally.obj.transform.position + new Vector3(0, 0, (ally.ally_enemy_flag ? CARD_BLASTER_DIFF : -CARD_BLASTER_DIFF));

            // 徐々に進めていく値を計算
            Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
            // Step per frame: the unit direction scaled by BLASTER_SPEED for the current
            // BattleSpeed. For a target straight ahead at diff (0, 0, 4), norm is (0, 0, 1) before
            // scaling.
            Vector3 norm = diff.normalized;
            norm *= BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed];
			
            // 弾の向きを調整
            bullet.transform.rotation = Quaternion.LookRotation(diff);
            // After LookRotation points local z at the target, the bullet is turned a further 90
            // degrees about its own x axis.
            bullet.transform.Rotate(90, 0, 0);
            BattleUtil.PlaySound("se_battle_gun_fire", BattleUtil.SOUND_TYPE.WEAPON);
            // Movement and hit detection run as separate coroutines. This coroutine finishes one
            // frame later while the bullet keeps flying.
            this.StartCoroutine(this.MoveBlaster(bullet.transform, norm));
            this.StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
            yield return 0;
        }
        // シールドブラスター系
        public IEnumerator SHIELD_BLASTER_RED(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        /// <summary>
        /// 戦艦主砲
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        private IEnumerator CommonBigBlaster(IDictionary[] dic, float speed)
        {
            // Unlike CommonBlaster, this routine resolves the cards before its random wait, which
            // lasts up to one second.
            coroutineCount++;	// カウント加算
            BattleCard ally = null;
            BattleCard enemy = null;
            IDictionary[] resultdic = null;
            SetAllyEnemy(dic, ref ally, ref enemy, ref resultdic);

            // ブラスター同時になるので、直す
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));

            string weapon_name = string.Empty;

            // BIG_BLASTER4_BLUE is listed here with the blue texture, but its wrapper sends it to
            // CommonAreaBlaster.
            switch (ally.weaponType)
            {
                case BattleDefine.WEAPON_TYPE.BIG_BLASTER_BLUE:
                case BattleDefine.WEAPON_TYPE.BIG_BLASTER4_BLUE:
                    weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
                    break;
                case BattleDefine.WEAPON_TYPE.BIG_BLASTER_RED:
                    weapon_name = "2DImage/Battle/Effect/BlasterRed02";
                    break;
                case BattleDefine.WEAPON_TYPE.BIG_BLASTER_GREEN:
                    weapon_name = "2DImage/Battle/Effect/BlasterGreen02";
                    break;
                default:
                    weapon_name = GetAltImage(ally.weaponType);
                    if (weapon_name == string.Empty)
                    {
                        weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
                    }
                    Debug.Log("Common_Big_Blaster Weapon_TYPE Missing!");
                    break;
            }

            // 弾の画像を変更
            Texture2D tex = (Texture2D)Resources.Load(weapon_name);

            GameObject bullet = Instantiate(Resources.Load("Prefab/Battle/EffectBlasterArea")) as GameObject;
            bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr, this, bBillboard, resultdic, new BattleCard[] { ally, enemy });

            // 弾の生成座標を計算
            Transform bulletTransform = bullet.transform;
            Rect rect = new Rect(0, 0, tex.width, tex.height);

            // The spawn point is offset by VEHICLE_BLASTER_DIFF: +0.7 on z when ally_enemy_flag is
            // true, -0.7 otherwise.
            if (ally.ally_enemy_flag)
            {
                bulletTransform.position = ally.obj.transform.position + VEHICLE_BLASTER_DIFF;
            }
            else
            {
                bulletTransform.position = ally.obj.transform.position - VEHICLE_BLASTER_DIFF;
            }

            // 徐々に進めていく値を計算
            Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
            Vector3 norm = diff.normalized;
            norm *= speed;

            // 攻撃側を判別し、ラインを変更していく
            for (int i = 0; i < bulletTransform.childCount; i++)
            {
                // Each child of the area prefab is a separate beam line, and each gets the chosen
                // texture.
                Transform tr = bulletTransform.GetChild(i);
                tr.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, rect, new Vector2(0f, 1f));
                // Child 0 stays on the parent. Every other child starts a random 0 to 3 units back
                // along its local z.
                float diffBullet = UnityEngine.Random.Range(-3f, 0f);
                if (i == 0)
                {
                    diffBullet = 0;
                }
                tr.localPosition = tr.localPosition + new Vector3(0, 0, diffBullet);
                // Each line's own step. For example, with norm.z = 0.6, ally_enemy_flag true and
                // diffBullet = -2.1: -diffBullet / 7 = 0.3, and (0.6 + 0.3) / 3 = 0.3.
                float speedLocal = (norm.z + ((ally.ally_enemy_flag ? -diffBullet : diffBullet) / 7.0f)) / 3.0f;
                // MoveBlasterChild shows and hides each line by comparing its world z with the
                // attacker's and the target's card transforms.
                this.StartCoroutine(this.MoveBlasterChild(tr, speedLocal, ally, enemy.obj_card.transform));
            }

            // 弾の向きを調整
            bulletTransform.rotation = Quaternion.LookRotation(diff);
            // The parent moves by norm every frame, and each child adds its own local step on top
            // of that.
            this.StartCoroutine(this.MoveBlaster(bulletTransform, norm));
            this.StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
            BattleUtil.PlaySound("se_battle_laser", BattleUtil.SOUND_TYPE.WEAPON);
        }

        private IEnumerator MoveBlasterChild(Transform childTransform, float speed, BattleCard ally, Transform enemyTransform)
        {
            // Z軸設定
            childTransform.gameObject.SetActive(false);
            // The child stays hidden until it passes the attacker's card by the threshold computed
            // next.
            Transform allyTransform = ally.obj_card.transform;
            // Threshold beyond the attacker's card: +0.7 on z when ally_enemy_flag is true, -0.7
            // otherwise.
            float diff = ally.ally_enemy_flag ? VEHICLE_BLASTER_DIFF.z : -VEHICLE_BLASTER_DIFF.z;
            Compare compare;
            // When ally_enemy_flag is true, reaching a z position is tested as x >= y. On the
            // other side it is tested as x <= y.
            if (ally.ally_enemy_flag)
            {
                compare = (x, y) =>
                {
                    return x >= y;
                };
            }
            else
            {
                compare = (x, y) =>
                {
                    return x <= y;
                };
            }
            // 親オブジェクトから離れたタイミングで表示するようにする
            while (childTransform != null)
            {
                // Both tests run every frame, and the hide test comes second. Once a line passes
                // the target's z it stays hidden, even though it is also past the launch
                // threshold.
                if (compare(childTransform.position.z, allyTransform.position.z + diff))
                {
                    childTransform.gameObject.SetActive(true);
                }
                if (compare(childTransform.position.z, enemyTransform.position.z))
                {
                    childTransform.gameObject.SetActive(false);
                }
                // Abs always advances the child along its own local +z, whatever the sign of
                // speed. The loop ends only when the child object is destroyed, because Unity
                // treats destroyed objects as null.
                childTransform.localPosition = childTransform.localPosition + new Vector3(0, 0, Mathf.Abs(speed));
                yield return 0;
            }
        }
        // ブロー
        public IEnumerator BLOW(IDictionary[] dic)
        {
            // Near blow with no weapon animation: after a random wait, the hit overlay plays on
            // the target and damage is applied.
            coroutineCount++;	// カウント加算

            BattleCard ally = null;
            BattleCard enemy = null;
            IDictionary[] resultdics = null;
            SetAllyEnemy(dic, ref ally, ref enemy, ref resultdics);

            yield return
      new WaitForSeconds(UnityEngine.Random.Range(0f, NEAR_ATTACK_RANDOM_TIME));

            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];
            // The cards are looked up again here after the wait, from the same unid and tunid.
            ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            enemy = this.bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));

            Transform tr = enemy.effect_obj;
            enemy.effect_anim.gameObject.SetActive(true);
            // BlowHit plays on the target's effect animator, not on the attacker's.
            enemy.effect_anim.Play("BlowHit");
            tr.localPosition = new Vector3(0, 0, -0.1f);

            //ダメージ受ける
            this.ReceiveDamage(dic, ally, 1);

            BattleUtil.PlaySound("se_quest_attack_human", BattleUtil.SOUND_TYPE.WEAPON);

            // Uses this class's own AutoStop, while SABER_COMMON uses the one on beMgr.
            this.StartCoroutine(this.AutoStop(enemy.effect_anim));

            this.coroutineCount--;	// カウント減算
        }
        /// <summary>
        /// 鎖・鞘
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public IEnumerator CHAIN(IDictionary[] dic)
        {

            // CommonNearAnimation applies the transparent shader and the (3, 1.5, 1) scale only on
            // the card's first near effect, because it checks isPlayEffect.
            this.StartCoroutine(this.CommonNearAnimation(dic, "Chain", new Vector3(0, 0.4f, 0.1f), BattleDefine.SHADER_TRANSPARENT, "se_battle_chain", new Vector3(3f, 1.5f, 1f)));

            yield return 0;
        }

        // へとろと遠距離
        public IEnumerator CommonShoot(IDictionary[] dic, string label, float speed, Vector3 eulerAngle, Shader shader = null, bool isBillBoard = false, float animationSpeed = 1.0f, bool isWait = true)
        {
            // Animated projectile on the shared EffectFar prefab. The given state plays on its
            // animator while MoveBlaster steps it along the line from attacker to target.
            this.coroutineCount++;
            // With isWait the shot leaves after a random 0 to 1 seconds. SABER_THROW_COMMON passes
            // false because SaberReady has already delayed the throw.
            if (isWait)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
            }
            BattleCard ally = null;
            BattleCard enemy = null;
            IDictionary[] resultdic = null;
            this.SetAllyEnemy(dic, ref ally, ref enemy, ref resultdic);
            GameObject bullet = Instantiate(Resources.Load("Prefab/Battle/EffectFar")) as GameObject;
            if (shader != null)
            {
                // Setting material.shader through the renderer changes the material instance that
                // Unity creates for this bullet's renderer.
                bullet.renderer.material.shader = shader;
            }
            bullet.GetComponent<Animator>().Play(label);
            // Animator speed scales playback: 1.0 is normal, and 5.0 from the saber throw is five
            // times faster.
            bullet.GetComponent<Animator>().speed = animationSpeed;


            // The collision component gets the result entries without the action entry, plus the
            // attacker/target pair.
            bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(this.bMgr, this, this.bBillboard, resultdic, new BattleCard[] { ally, enemy });
            bullet.transform.position = ally.obj.transform.position;
            Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
            Vector3 norm = diff.normalized;
            // speed is a distance per frame, because MoveBlaster adds norm once every frame, so
            // how long the flight lasts depends on the frame rate.
            norm *= speed;

            // 必ずビルボードか向きか変更
            if (isBillBoard)
            {
                // A billboarded bullet copies the camera rotation every frame, and eulerAngle is
                // ignored.
                this.StartCoroutine(this.BillBoard(bullet.GetComponent<SpriteRenderer>()));
            }
            else
            {
                bullet.transform.rotation = Quaternion.LookRotation(diff);
                if (eulerAngle != Vector3.zero)
                {
                    // Rotate is applied relative to the LookRotation facing. CommonFarAnimation
                    // instead replaces the facing with the absolute eulerAngle.
                    bullet.transform.Rotate(eulerAngle);
                }
            }
            this.StartCoroutine(this.MoveBlaster(bullet.transform, norm));
            this.StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
            yield return 0;

        }

        private IEnumerator BillBoard(SpriteRenderer spriteRenderer)
        {
            // Runs until the renderer is destroyed or disabled, then logs once and ends.
            while (spriteRenderer != null && spriteRenderer.enabled)
            {
                spriteRenderer.transform.rotation = cameraTransform.rotation;
                yield return 0;
            }
            Debug.Log("REMOVE BILLBOARD PROC");
        }
        // 遠距離爆発物系
        public IEnumerator ENERGYBALL(IDictionary[] dic)
        {
            // Fixed speed of 0.1 per frame, independent of BattleSpeed. The same holds for the
            // stone and the thermal detonator below.
            this.StartCoroutine(this.CommonShoot(dic, "EnergyBall", 0.1f, Vector3.zero, this.shaderTransparent, true));
            yield return 0;
        }
        public IEnumerator THROW_STONE(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonShoot(dic, "Stone", 0.1f, Vector3.zero, this.shaderTransparent, true));
            yield return 0;
        }
        public IEnumerator THERMAL_DETONATOR(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonShoot(dic, "ThermalDetonator", 0.1f, Vector3.zero, this.shaderTransparent, true));
            yield return 0;
        }
        // ヘルス・トロ系遠距離
        public IEnumerator ROCKET_LAUNCHER(IDictionary[] dic)
        {
            // Uses blaster speed and a 90 degree x tilt after facing the target, not billboarding.
            this.StartCoroutine(this.CommonShoot(dic, "Rocket", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], new Vector3(90, 0, 0), this.shaderTransparent, false));
            yield return 0;
        }

        // へとろに属する武器群
        public IEnumerator BIG_BLASTER_BLUE(IDictionary[] dic)
        {
            // The red, blue and green big blasters share CommonBigBlaster, which picks the texture
            // from weaponType.
            this.StartCoroutine(this.CommonBigBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        public IEnumerator BIG_BLASTER_RED(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonBigBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        public IEnumerator BIG_BLASTER_GREEN(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonBigBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        public IEnumerator BIG_BLASTER4_BLUE(IDictionary[] dic)
        {
            // Routed to CommonAreaBlaster. There it takes the blue texture and the penetrate flag.
            this.StartCoroutine(this.CommonAreaBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        /// <summary>
        /// 前EFFECT_BLASTER_04
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        private IEnumerator CommonAreaBlaster(IDictionary[] dic, float speed)
        {
            // Area volley without a random wait: a widened parent with jittered child lines,
            // moving straight along z.
            coroutineCount++;	// カウント加算
            // The parent is doubled on x and every child is doubled on y, which widens the volley.
            Vector3 bulletParentScale = new Vector3(2, 1, 1);
            Vector3 bulletChildScale = new Vector3(1, 2, 1);
            BattleCard ally = null;
            BattleCard enemy = null;
            IDictionary[] resultdic = null;
            SetAllyEnemy(dic, ref ally, ref enemy, ref resultdic);

            // 弾のサイズ、画像を変更
            GameObject bullet = Instantiate(Resources.Load("Prefab/Battle/EffectBlasterArea")) as GameObject;

            string weapon_name = string.Empty;

            // Only AREA_PENETRATE and BIG_BLASTER4_BLUE set PenetrateFlag. Any other type falls
            // back to GetAltImage, or to the blue texture.
            switch (ally.weaponType)
            {
                case BattleDefine.WEAPON_TYPE.AREA_WIDE:
                    weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
                    break;
                case BattleDefine.WEAPON_TYPE.AREA_PENETRATE:
                    weapon_name = "2DImage/Battle/Effect/BlasterRed02";
                    // PenetrateFlag is set before SetBattleCard and HitCheck, so the collision
                    // component has it from the start.
                    bullet.GetComponent<BattleCollisionBullet>().PenetrateFlag = true;
                    break;
                case BattleDefine.WEAPON_TYPE.BIG_BLASTER4_BLUE:
                    weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
                    bullet.GetComponent<BattleCollisionBullet>().PenetrateFlag = true;
                    break;
                default:
                    weapon_name = GetAltImage(ally.weaponType);
                    if (weapon_name == string.Empty)
                    {
                        weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
                    }
                    Debug.Log("Common_Area_Blaster Weapon_TYPE Missing!");
                    break;
            }

            // The cards were resolved before the prefab was created. The pair here is the attacker
            // and the first target.
            bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr, this, bBillboard, resultdic, new BattleCard[] { ally, enemy });

            // 弾の画像を変更
            Texture2D tex = (Texture2D)Resources.Load(weapon_name);
            Transform bulletTransform = bullet.transform;
            bulletTransform.localScale = bulletParentScale;
            for (int i = 0; i < bulletTransform.childCount; i++)
            {
                bulletTransform.GetChild(i).GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0f, 1f));
                // Each child is shifted up to 0.35 either way along its local z, so the lines do
                // not arrive together.
                bulletTransform.GetChild(i).localPosition += new Vector3(0, 0, UnityEngine.Random.Range(-0.35f, 0.35f));
                bulletTransform.GetChild(i).localScale = bulletChildScale;
            }

            // 弾の生成座標の補正
            if (ally.ally_enemy_flag)
            {
                bulletTransform.position = ally.obj.transform.position + VEHICLE_BLASTER_DIFF;
            }
            else
            {
                bulletTransform.position = ally.obj.transform.position - VEHICLE_BLASTER_DIFF;
            }

            // 徐々に進めていく値を計算
            Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
            // Only the z component is kept, so the volley flies straight along z. For example,
            // diff (1.5, 0, -3) becomes (0, 0, -3), and norm becomes (0, 0, -1) times speed.
            diff = new Vector3(0, 0, diff.z);
            Vector3 norm = diff.normalized;
            norm *= speed;

            // 弾の向きを調整
            bulletTransform.rotation = Quaternion.LookRotation(diff);

            BattleUtil.PlaySound("se_battle_laser", BattleUtil.SOUND_TYPE.WEAPON);

            // MoveBlaster steps the parent with norm, carrying the children with it. HitCheck runs
            // in parallel.
            this.StartCoroutine(this.MoveBlaster(bullet.transform, norm));
            this.StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
            yield return 0;
        }

        //wide area
        public IEnumerator AREA_WIDE(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonAreaBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }

        //ip area
        public IEnumerator AREA_PENETRATE(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonAreaBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }

        //mp area
        public IEnumerator AREA_CONVEX_MISSILE(IDictionary[] dic)
        {
            // Missile1 flies at blaster speed with a 90 degree x tilt and the transparent shader.
            this.StartCoroutine(this.CommonShoot(dic, "Missile1", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], new Vector3(90, 0, 0), this.shaderTransparent));
            yield return 0;
        }
        //xp area
        public IEnumerator AREA_CROSS_PROTON_BOMB(IDictionary[] dic)
        {
            // A null shader keeps the prefab's own material, and the bomb is billboarded toward
            // the camera.
            this.StartCoroutine(this.CommonShoot(dic, "Bomb", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], Vector3.zero, null, true));
            yield return 0;
        }
        //wp area
        public IEnumerator AREA_CONVEX_ENERGY_BALL(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonShoot(dic, "EnergyBallVehicle", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], Vector3.zero, null, true));
            yield return 0;
        }
        //cp area
        public IEnumerator AREA_CROSS_SEISMIC_CHARGE(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonShoot(dic, "SeismicCharge", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], Vector3.zero, this.shaderTransparent, true));
            yield return 0;
        }
        // マグナサーベル
        public IEnumerator MAGNAGUARD(IDictionary[] dic)
        {
            // Near attack for the magna guard: random wait, paired weapon and effect animations, a
            // 0.125 second hit wait, then damage.
            coroutineCount++;	// カウント加算
            yield return
           new WaitForSeconds(UnityEngine.Random.Range(0f, NEAR_ATTACK_RANDOM_TIME));

            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];
            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));

            // Int Random.Range excludes 4, so the choice is Action1, Action2 or Action3.
            string anim_name = "Action" + UnityEngine.Random.Range(1, 4);

            ally.effect_weapon_anim.Rebind();
            ally.effect_weapon_anim.Play(anim_name);
            ally.effect_weapon_anim_add.Rebind();
            // The extra animator plays the matching state with an Effect suffix. For example,
            // Action2 pairs with Action2Effect.
            ally.effect_weapon_anim_add.Play(anim_name + "Effect");
            yield return
           new WaitForSeconds(NEAR_ATTACK_DAMAGE_WAIT);

            //ダメージ受ける
            this.ReceiveDamage(dic, ally, 1);

            BattleUtil.PlaySound("se_battle_boss_dengeki", BattleUtil.SOUND_TYPE.WEAPON);

            // The count is lowered before the final one-frame yield.
            coroutineCount--;	// カウント減算
            yield return 0;

        }
        // 怪獣カード系演出
        public IEnumerator HUGE_CREATURE(IDictionary[] dic)
        {
            // Giant-creature attack: no random wait, and damage is applied on the same frame as
            // the Boss animation.
            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];

            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            BattleCard enemy = this.bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));
            Animator anim = ally.effect_weapon_anim;
            Transform tr = anim.transform;

            // The weapon animator object is switched on in case an earlier AutoStop deactivated
            // it.
            tr.gameObject.SetActive(true);
            anim.Rebind();
            anim.Play("Boss");



            BattleUtil.PlaySound("se_forcebattle_title", BattleUtil.SOUND_TYPE.OTHER, false);

            // The position is set only on the card's first effect. Later calls keep whatever
            // position and rotation the transform already has.
            if (!ally.isPlayEffect)
            {
                tr.localPosition = new Vector3(0, -0.4f, -0.8f);
                tr.localRotation = Quaternion.identity;
                ally.isPlayEffect = true;
            }

            //ダメージ受ける
            this.ReceiveDamage(dic, ally, 1);
            // AutoStop deactivates the Boss animator object once the state has played through
            // once.
            this.StartCoroutine(this.AutoStop(anim));
            yield return 0;
        }

        private IEnumerator CommonCardEffect(IDictionary[] dic, string label)
        {
            // Heal-style card effect: an overlay plays on the target, a state plays on the
            // attacker's card, and one result is applied.
            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];
            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            BattleCard target = this.bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));

            // scale
            GameObject go = null;
            // The target's plus_status animator is reactivated, since AutoStop leaves it inactive
            // after each use.
            target.plus_status.anim.gameObject.SetActive(true);
            Transform tr = target.plus_status.anim.transform;

            Vector3 localScale = Vector3.zero;
            // Vehicles stretch the base scale on one axis by the size ratio. Other cards use
            // RECOVER_CHARACTER_BASE_SCALE unchanged.
            if (target.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
            {
                // For size (4, 2), x > y, so localScale is (S, 2S) with S = RECOVER_VEHICLE_SCALE.
                if (target.size.x > target.size.y)
                {
                    localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE, BattleDefine.RECOVER_VEHICLE_SCALE * target.size.x / target.size.y, 1);
                }
                else
                {
                    localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE * target.size.y / target.size.x, BattleDefine.RECOVER_VEHICLE_SCALE, 1);
                }
            }
            else
            {
                localScale = BattleDefine.RECOVER_CHARACTER_BASE_SCALE;
            }
            // The smaller side multiplies both axes. Continuing the (4, 2) example, size is 2 and
            // the final scale is (2S, 4S).
            float size = target.size.x > target.size.y ? target.size.y : target.size.x;
            tr.localScale = new Vector3(localScale.x * size, localScale.y * size, 1);

            tr.localPosition = new Vector3(0, 0, -0.1f);
            tr.localRotation = Quaternion.identity;

            target.plus_status.anim.Rebind();
            target.plus_status.anim.Play(label);
            this.StartCoroutine(this.AutoStop(target.plus_status.anim));
            BattleUtil.PlaySound("se_battle_heal_01", BattleUtil.SOUND_TYPE.OTHER, false);
            // The same label also plays on the attacker's card animator, so each label must exist
            // on both animators.
            ally.obj_card_anim.Rebind();

            ally.obj_card_anim.Play(label);
            // Only the first result entry, dic[1], is applied here, paired with the attacker and
            // that target.
            this.bMgr.ReceiveDamage(resultdic, new BattleCard[] { ally, target });

            yield return 0;
        }
        // 回復カード系演出
        public IEnumerator RECOVER_LIFE(IDictionary[] dic)
        {
            // The label chooses both the overlay on the target and the state on the attacker's
            // card.
            this.StartCoroutine(this.CommonCardEffect(dic, "RecoverLife"));
            yield return 0;
        }

        public IEnumerator RECOVER_MACHINE(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonCardEffect(dic, "RecoverMachine"));
            yield return 0;

        }
        public IEnumerator RECOVER_MACHINE_LIGHTNING(IDictionary[] dic)
        {
            // The lightning variant plays the same RecoverMachine effect as RECOVER_MACHINE.
            this.StartCoroutine(this.CommonCardEffect(dic, "RecoverMachine"));
            yield return 0;
        }
        public IEnumerator RECOVER_LIFE_SABER_BLUE(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonCardEffect(dic, "RecoverLife"));
            yield return 0;
        }
        public IEnumerator RECOVER_LIFE_SABER_GREEN(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonCardEffect(dic, "RecoverLife"));
            yield return 0;
        }


        public IEnumerator FLAME_THROWER_SWEEP(IDictionary[] dic)
        {
            // 70 / 17.15 is a float division (the int operand is promoted), so the x scale is
            // about 4.08.
            this.StartCoroutine(this.CommonNearAnimation(dic, "FlameThrower2", new Vector3(0, 1.05f, 0.1f), string.Empty, "se_boba_fett", new Vector3(70 / 17.15f, 2f, 1f)));
            yield return 0;

        }
        public IEnumerator FLAME_THROWER(IDictionary[] dic)
        {
            // Same scale and sound as FLAME_THROWER2, but with the FlameThrower1 state and a
            // higher offset of 1.3 on y.
            this.StartCoroutine(this.CommonNearAnimation(dic, "FlameThrower1", new Vector3(0, 1.3f, 0.1f), string.Empty, "se_boba_fett", new Vector3(70 / 17.15f, 2f, 1f)));
            yield return 0;

        }
        public IEnumerator FLAME_THROWER2(IDictionary[] dic)
        {
            this.StartCoroutine(this.CommonNearAnimation(dic, "FlameThrower2", new Vector3(0, 1.05f, 0.1f), string.Empty, "se_boba_fett", new Vector3(70 / 17.15f, 2f, 1f)));
            yield return 0;
        }
        public IEnumerator STUNFORCE_GREEN(IDictionary[] dic)
        {
            // The swing sound plays at once. CommonShoot launches the shot only after its random
            // wait of up to one second.
            this.StartCoroutine(this.CommonShoot(dic, "StunForce", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], new Vector3(90, 0, 0), null, false));
            BattleUtil.PlaySound("se_battle_lightsaber_swing", BattleUtil.SOUND_TYPE.WEAPON);
            yield return 0;
        }
        public IEnumerator STUNBLASTER_RED(IDictionary[] dic)
        {
            // StunBlasterBlue has no extra rotation beyond facing the target, and the gun sound
            // plays before the shot appears.
            this.StartCoroutine(this.CommonShoot(dic, "StunBlasterBlue", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], Vector3.zero, null, false));
            BattleUtil.PlaySound("se_battle_gun_fire", BattleUtil.SOUND_TYPE.WEAPON);
            yield return 0;
        }
        public IEnumerator ION_CANNON(IDictionary[] dic)
        {
            // CommonBlaster gives ION_CANNON its own texture in its switch.
            this.StartCoroutine(this.CommonBlaster(dic, BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed]));
            yield return 0;
        }
        public IEnumerator DEATH_STAR(IDictionary[] dic)
        {
            IDictionary actiondic = dic[0];
            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            // Moves the attacker's weapon animator to the fixed TARKIN_MERCILESS_ACTION offset
            // before its action plays.
            ally.effect_weapon_anim.transform.localPosition = TARKIN_MERCILESS_ACTION;
            ally.effect_weapon_anim.Play("DeathStarAction1");

            // Instantiated at a world position taken from DEATH_STAR_LASER_POS, not relative to
            // the attacker.
            GameObject deathstar = Instantiate(Resources.Load(BattleDefine.EFFECT_WEAPON_PATH), ally.ally_enemy_flag ? DEATH_STAR_LASER_POS[0] : DEATH_STAR_LASER_POS[1], Quaternion.identity) as GameObject;

            deathstar.transform.localScale = new Vector3(3, 3, 1);
            Animator anim = deathstar.GetComponent<Animator>();
            // Animator speed 1.5 makes the laser play faster than normal.
            anim.speed = TARKIN_WEAPON_SPEED;
            anim.Play("DeathStarLaser");
            this.bBillboard.AddEffect(deathstar.transform);

            //ダメージ受ける
            this.ReceiveDamage(dic, ally, 1);

            //フラグ初期化
            ally.tarkin_death_star_count = 0;

            // iTween shakes the camera target by -0.7 on x over 2 seconds with ease-out. Damage
            // was already applied above, before the shake starts.
            iTween.ShakePosition(this.cameraTransform.GetComponent<BattleCamera>().TargetObj.gameObject, iTween.Hash("x", -0.7f, "time", 2f, "speed", 0.3f, "easeType", iTween.EaseType.easeOutQuad));

            BattleUtil.PlaySound("se_battle_god_fire01", BattleUtil.SOUND_TYPE.OTHER, false);


            yield return 0;


        }
        public IEnumerator HARPOON(IDictionary[] dic)
        {
            // Harpoon uses blaster speed, the transparent shader and the 90 degree x tilt, not
            // billboarding.
            this.StartCoroutine(this.CommonShoot(dic, "Harpoon", BattleDefine.BLASTER_SPEED[this.bMgr.BattleSpeed], new Vector3(90, 0, 0), this.shaderTransparent, false));
            yield return 0;
        }
        public IEnumerator SABER_MAGNA(IDictionary[] dic)
        {
            // Two random waits stack: this one and the one inside SABER_COMMON. The swing
            // therefore starts 0 to 1.4 seconds after dispatch.
            coroutineCount++;

            //get random wait
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, NEAR_ATTACK_RANDOM_TIME));

            IDictionary actiondic = dic[0];
            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));

            this.StartCoroutine(this.SABER_COMMON(dic));

            // This Action number is drawn separately from the one in SABER_COMMON, so the extra
            // animator can play a different swing than the main weapon.
            string anim_name = "Action" + UnityEngine.Random.Range(1, 4);
            Animator anim = ally.effect_weapon_anim_add;
            // The effect animator sits on the child named Effect under the extra animator's
            // object.
            Animator anim2 = anim.transform.FindChild("Effect").GetComponent<Animator>();
            anim.Rebind();
            anim.Play(anim_name);
            anim2.Rebind();
            anim2.Play(anim_name + "Effect");


            // The count is lowered before the yield. The sound plays one frame later, when the
            // coroutine resumes.
            coroutineCount--;
            yield return 0;
            BattleUtil.PlaySound("se_battle_boss_dengeki", BattleUtil.SOUND_TYPE.WEAPON);
        }
        private string GetAltImage(BattleDefine.WEAPON_TYPE weapon_type)
        {
            // Scans the battle manager's extra weapon list for an entry whose weapon_type equals
            // this type.
            IList weapon_list = bMgr.AddWeaponList;
            // With no list, or no match, the method returns an empty string and the caller uses
            // its default texture.
            if (weapon_list != null)
            {
                for (int i = 0; i < weapon_list.Count; i++)
                {
                    IDictionary weapon_data = weapon_list[i] as IDictionary;
                    if (weapon_data != null)
                    {
                        if (BattleDefine.ToInt(weapon_data["weapon_type"]) == (int)weapon_type)
                        {
                            // A matching entry with a null alt_image is skipped, and the search
                            // continues with later entries.
                            if (weapon_data["alt_image"] != null)
                            {
                                Debug.Log("<color=lime>ALT IMAGE = " + weapon_data["alt_image"].ToString() + "</color>");
                                return weapon_data["alt_image"].ToString();
                            }
                        }
                    }
                }
            }
            // An empty string tells CommonBlaster, CommonBigBlaster and CommonAreaBlaster to use
            // their blue default.
            return string.Empty;
        }
        public void ReceiveDamage(IDictionary[] dic, BattleCard ally, int initnum)
        {

            // Applies every result from initnum onward, each against its own tunid target. Passing
            // 1 skips the action entry: for a dic of length 3, entries 1 and 2 are applied.
            for (int i = initnum; i < dic.Length; i++)
            {
                IDictionary resultdic = dic[i];
                BattleCard enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));
                bMgr.ReceiveDamage(dic[i], new BattleCard[] { ally, enemy });
            }
        }
        //遠距離のblaster
        private IEnumerator MoveBlaster(Transform bullet, Vector3 norm)
        {
            // The bullet's id is read once at the start, so a later change to bulletid ends this
            // coroutine.
            BattleCollisionBullet bulletShoot = bullet.GetComponent<BattleCollisionBullet>();
            int bulletid = bulletShoot.bulletid;
            // Stops when the bullet is destroyed, when its moveFlag is cleared, or when its id no
            // longer matches the captured one.
            while (bullet != null && bulletShoot.moveFlag && bulletShoot.bulletid == bulletid)
            {
                // Adds the full step every frame without deltaTime, so the speed is in units per
                // frame.
                bullet.position += new Vector3(norm.x, norm.y, norm.z);
                yield return 0;
            }
        }

        // 回復系
        public void Recover(BattleCard from, BattleCard to, IDictionary[] dic)
        {
            // 回復する対象が戦艦の場合の文字表示
            // 回復する対象がカードの場合の文字表示
            string label = string.Empty;
            // Reached from EffectUpdate when a card targets itself. The overlay object is
            // reactivated first, because AutoStop leaves it inactive.
            to.plus_status.anim.gameObject.SetActive(true);
            Transform tr = to.plus_status.anim.transform;
            Vector3 localScale = Vector3.zero;

            // Vehicles get RecoverMachine with a scale stretched by the size ratio. Other cards
            // get RecoverLife with the base character scale.
            if (to.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
            {
                label = "RecoverMachine";
                if (to.size.x > to.size.y)
                {
                    localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE, BattleDefine.RECOVER_VEHICLE_SCALE * to.size.x / to.size.y, 1);
                }
                else
                {
                    localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE * to.size.y / to.size.x, BattleDefine.RECOVER_VEHICLE_SCALE, 1);
                }
            }
            else
            {
                label = "RecoverLife";
                localScale = BattleDefine.RECOVER_CHARACTER_BASE_SCALE;
            }

            // The smaller of the two sizes multiplies both axes, as in CommonCardEffect.
            float size = to.size.x > to.size.y ? to.size.y : to.size.x;
            tr.localScale = new Vector3(localScale.x * size, localScale.y * size, 1);

            tr.localPosition = new Vector3(0, 0, -0.1f);
            tr.localRotation = Quaternion.identity;

            to.plus_status.anim.Rebind();
            to.plus_status.anim.Play(label);

            // AutoStop deactivates the overlay after one pass of the label's state.
            this.StartCoroutine(this.AutoStop(to.plus_status.anim));

            BattleUtil.PlaySound("se_battle_heal_01", BattleUtil.SOUND_TYPE.OTHER, false);

            //回復実行
            this.ReceiveDamage(dic, to, 1);
        }

        /// <summary>
        ///   Aminatorをオートでデストロイするコルーチンです
        /// </summary>
        /// <param name="anim">対象のアニメーター</param>
        public IEnumerator AutoDestroy(Animator anim)
        {
            // Polls layer 0 every frame and never checks anim for null, so the animator must
            // outlive this coroutine.
            while (true)
            {
                AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
                // normalizedTime above 1 means the current state has finished one full pass. On a
                // looping state it keeps rising, so this still fires after the first loop.
                if (animInfo.normalizedTime > 1.0f)
                {
                    Destroy(anim.gameObject);
                    break;
                }
                yield return 0;
            }
        }
        /// <summary>
        ///   Aminatorをオートでストップするコルーチンです
        /// </summary>
        /// <param name="anim">対象のアニメーター</param>
        public IEnumerator AutoStop(Animator anim)
        {
            // The same completion test as AutoDestroy, but the object is kept.
            while (true)
            {
                AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime > 1.0f)
                {
                    // Deactivates rather than destroys, so the same animator object can be
                    // switched back on by the next effect.
                    anim.gameObject.SetActive(false);
                    break;
                }
                yield return 0;
            }
        }
        /// <summary>
        /// 汎用的なアニメーションの近距離上にだけある攻撃関数 最後のShaderは基本Find()から取るからstringで大丈夫です
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="anim_label"></param>
        /// <param name="pos"></param>
        /// <param name="shader"></param>
        /// <returns></returns>
        public IEnumerator CommonNearAnimation(IDictionary[] dic, string anim_label, Vector3 pos, string shader, string sound_label, Vector3 scale)
        {
            coroutineCount++;	// カウント加算

            // A random start of up to 0.7 seconds, so several near attackers in one update do not
            // hit together.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, NEAR_ATTACK_RANDOM_TIME));

            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];
            BattleCard ally = this.bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            BattleCard enemy = this.bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));

            // The effect plays on the attacker's own weapon animator, not on the target.
            Animator anim = ally.effect_weapon_anim;
            Transform tr = anim.transform;

            // The object is reactivated, since an earlier AutoStop leaves it inactive.
            tr.gameObject.SetActive(true);

            anim.Rebind();
            anim.Play(anim_label);

            // The sound plays as the animation starts, 0.125 seconds before damage.
            BattleUtil.PlaySound(sound_label, BattleUtil.SOUND_TYPE.WEAPON);

            // Shader, position, rotation and scale are set only on the card's first near effect.
            // Later effects reuse that placement.
            if (!ally.isPlayEffect)
            {
                if (!string.IsNullOrEmpty(shader))
                {
                    // Shader.Find runs with the given name on every first placement. An empty
                    // string or null skips the change.
                    anim.transform.renderer.material.shader = Shader.Find(shader);
                }

                if (ally.ally_enemy_flag)
                {
                    tr.localPosition = pos;
                    tr.localRotation = Quaternion.identity;
                }
                else
                {
                    // The other side is mirrored. For example, pos (0, 0.6, 0.1) becomes (0, -0.6,
                    // -0.1), with a 180 degree rotation about z.
                    tr.localPosition = -pos;
                    tr.localRotation = Quaternion.Euler(0, 0, 180);
                }
                // A zero vector means the current scale is kept.
                if (scale != Vector3.zero)
                {
                    tr.localScale = scale;
                }
                // Set here so that later calls skip the placement block above.
                ally.isPlayEffect = true;
            }
            //wait for hit
            yield return new WaitForSeconds(NEAR_ATTACK_DAMAGE_WAIT);

            //ダメージ受ける
            this.ReceiveDamage(dic, ally, 1);

            //auto stop
            this.StartCoroutine(this.AutoStop(anim));

            this.coroutineCount--;	// カウント減算
        }
        /// <summary>
        /// 汎用的なアニメーションを使う遠距離攻撃 その1 最後のShaderは基本Find()から取るからstringで大丈夫です
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="label"></param>
        /// <param name="speed"></param>
        /// <param name="eulerAngle"></param>
        /// <param name="shader"></param>
        /// <param name="isBillBoard"></param>
        /// <returns></returns>
        public IEnumerator CommonFarAnimation(IDictionary[] dic, string label, float speed, Vector3 eulerAngle, string shader, bool isBillBoard, string soundLabel)
        {
            // Unlike CommonShoot, there is no random wait, and the shader is looked up by name.
            coroutineCount++;
            BattleCard ally = null;
            BattleCard enemy = null;
            IDictionary[] resultdic = null;
            this.SetAllyEnemy(dic, ref ally, ref enemy, ref resultdic);
            GameObject bullet = Instantiate(Resources.Load("Prefab/Battle/EffectFar")) as GameObject;


            // An empty or null name keeps the prefab's material.
            if (!string.IsNullOrEmpty(shader))
            {
                bullet.renderer.material.shader = Shader.Find(shader);
            }
            // The label must be a state on the EffectFar prefab's animator.
            bullet.GetComponent<Animator>().Play(label);

            bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(this.bMgr, this, this.bBillboard, resultdic, new BattleCard[] { ally, enemy });
            bullet.transform.position = ally.obj.transform.position;
            Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
            Vector3 norm = diff.normalized;
            norm *= speed;

            // 必ずビルボードか向きか変更
            // 最優先はビルボード
            if (isBillBoard)
            {
                this.StartCoroutine(this.BillBoard(bullet.GetComponent<SpriteRenderer>()));
            }
            else
            {
                // Faces the target first. A non-zero eulerAngle then replaces that facing with an
                // absolute rotation.
                bullet.transform.rotation = Quaternion.LookRotation(diff);
                if (eulerAngle != Vector3.zero)
                {
                    bullet.transform.rotation = Quaternion.Euler(eulerAngle);
                }
            }
            // The launch sound plays after the bullet is placed and aimed, on the same frame it
            // starts moving.
            BattleUtil.PlaySound(soundLabel, BattleUtil.SOUND_TYPE.WEAPON);
            this.StartCoroutine(this.MoveBlaster(bullet.transform, norm));
            this.StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
            yield return 0;
        }
        /// <summary>
        /// Direction-aware float comparison for MoveBlasterChild, chosen by the attacker's side.
        /// </summary>
        private delegate bool Compare(float x, float y);
        /// <summary>
        /// 汎用的な遠距離攻撃：挙動的にへとろ、ヘルス、怪獣、トロが混ざっていると思う。
        /// </summary>
        /// <param name="dic">サーバからもらうデータそのもの</param>
        /// <param name="path">弾丸のプレハブのPath</param>
        /// <param name="speed">弾丸のスピード</param>
        /// <param name="eulerAngle">弾丸の向き調整用。弾丸プレハブの子供が飛んで行くときはこれを使って</param>
        /// <param name="isPlural">弾丸のプレハブの子供はこの値がTrueなら生成時に位置ずれを引き起こす。複数飛んでる時にTrueにしてください</param>
        /// <param name="soundLabel">弾丸が放たれる時の音をこのラベルで検索して鳴る</param>
        /// <returns></returns>
        private IEnumerator CommonFar(IDictionary[] dic, string path, float speed, Vector3 eulerAngle, bool isPlural, string soundLabel)
        {
            // Far attack on an arbitrary prefab path with no random wait. Pattern 2 in
            // EffectUpdate passes its settings from the additional weapon data.
            coroutineCount++;
            BattleCard ally = null;
            BattleCard enemy = null;
            IDictionary[] resultdic = null;
            this.SetAllyEnemy(dic, ref ally, ref enemy, ref resultdic);

            // The prefab at path must have BattleCollisionBullet on its root, since it is fetched
            // right after.
            GameObject bullet = Instantiate(Resources.Load(path)) as GameObject;
            bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr, this, bBillboard, resultdic, new BattleCard[] { ally, enemy });

            Transform tr = bullet.transform;
            bullet.transform.position = ally.obj.transform.position;
            // isPlural shifts every child up to 0.35 either way along its local z, so several
            // projectiles are staggered.
            if (isPlural)
            {
                for (int i = 0; i < tr.childCount; i++)
                {
                    tr.GetChild(i).localPosition += new Vector3(0, 0, UnityEngine.Random.Range(-0.35f, 0.35f));
                }
            }
            Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
            Vector3 norm = diff.normalized;
            norm *= speed;

            // Faces the target, then rotates by eulerAngle relative to that facing. A zero vector
            // leaves the facing unchanged.
            bullet.transform.rotation = Quaternion.LookRotation(diff);
            bullet.transform.Rotate(eulerAngle);
            BattleUtil.PlaySound(soundLabel, BattleUtil.SOUND_TYPE.WEAPON);
            this.StartCoroutine(this.MoveBlaster(bullet.transform, norm));
            this.StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
            yield return 0;
        }
    }
}
