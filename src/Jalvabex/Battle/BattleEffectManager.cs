/*
 * Plays battle effects on cards in a Unity scene. A skill record names its target cards through
 * the "skltunidary" list and its caster through "unid". The skill info gives an effect type, which
 * is mapped to an animator state name. Targets are resolved through BattleManager, and each card
 * then gets either a one-shot animation on its own effect object or a lasting visual
 * (power-up/down, cloaking shader, Death Star). effectDic pairs every playable state name with a
 * local position and must be filled by Initialize before any play call. skillSoundLabel is chosen
 * while effects are resolved and read straight afterwards to play one sound.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Battle;

namespace Jalvabex.Battle
{

    /// <summary>
    /// Component that owns the effect-name table and the auto-stop queue; every method that
    /// resolves cards needs Initialize to have run first, since bMgr is only set there.
    /// </summary>
    public class BattleEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Pairs an object to hide with the animator whose progress decides when to hide it;
        /// entries live in autoStopList until AutoStop() deactivates them.
        /// </summary>
        private class AutoStopObj
        {
            public GameObject go;
            public Animator anim;

            public AutoStopObj(GameObject go, Animator anim)
            {
                this.go = go;
                this.anim = anim;
            }
        }


        /// <summary>
        /// Set by Initialize and used for every card lookup by unit ID; play paths that resolve
        /// targets fail with a null reference until it is set.
        /// </summary>
        private BattleManager bMgr;

        /// <summary>
        /// Local scale given to the card's weapon animator transform when the Death Star is first
        /// set up on that card.
        /// </summary>
        private readonly Vector3 DEATH_STAR_STANBY_SCALE = new Vector3(2.14f, 1.5f, 1);
        /// <summary>
        /// Animator speed multiplier for card effects: at 1.5, a one-second clip finishes in about
        /// 0.67 seconds.
        /// </summary>
        private readonly float CARD_EFFECT_ANIMATION_SPEED = 1.5f;
        /// <summary>
        /// One-shot effects waiting to be hidden; PlayEffectFree and the non-instantiating path of
        /// PlayEffectFunc add to it, and only the AutoStop() loop removes from it.
        /// </summary>
        private List<AutoStopObj> autoStopList = new List<AutoStopObj>();


        /// <summary>
        /// スキル名称と座標格納
        /// effectDicのKeyとアニメーション名は一致しなければならない
        /// </summary>
        private Dictionary<string, Vector3> effectDic = new Dictionary<string, Vector3>();
        /// <summary>
        /// Returns the live dictionary rather than a copy, so any caller edit changes the positions
        /// used by every later play call.
        /// </summary>
        public Dictionary<string, Vector3> EffectDic
        {
            get
            {
                return effectDic;
            }
        }

        /// <summary>
        /// Empty means no sound. Most switch branches overwrite it, but the additional-list lookups
        /// only set it when the matched entry has a "sound" key, so otherwise the label from the
        /// previous skill remains and is played again.
        /// </summary>
        private string skillSoundLabel = string.Empty;
        /// <summary>
        /// Despite its name, this vector is applied as the local scale of the Death Star background
        /// shadow, not as a position.
        /// </summary>
        private readonly Vector3 DEATH_STAR_BG_POS = new Vector3(1.2f, 0.85f, 1.0f);

        private readonly int DEATH_STAR_LAUNCH_INIT_COUNT = 19;

        // json パス
        private string filePath = "Json/Battle/BattleParam";

        /// <summary>
        /// Must run before any effect is played: it stores the manager and rebuilds the
        /// name-to-position table that PlayEffectFunc indexes. Each key has to equal an animator
        /// state name, because the same string is passed to Animator.Play.
        /// </summary>
        public void Initialize(BattleManager bMgr)
        {
            this.bMgr = bMgr;
            // Dictionary.Add throws on an existing key, so without this clear a second Initialize
            // would fail; it also drops names registered earlier from the additional skill lists,
            // which are re-added the next time they are matched.
            effectDic.Clear();

            // Positions are local offsets applied to the card's effect object or the instantiated
            // effect; for example "Skill" sits 0.55 up and 0.11 along negative z.
            effectDic.Add("Skill", new Vector3(0f, 0.55f, -0.11f));
            effectDic.Add("AttLight", new Vector3(0, 0, -0.1f));
            effectDic.Add("AttDark", new Vector3(0, 0, -0.11f));
            effectDic.Add("damage_saber", new Vector3(0, 0, -0.11f));
            effectDic.Add("Destiny", new Vector3(0, 0, -0.11f));
            effectDic.Add("Leader", new Vector3(0, 0, 0.01f));
            effectDic.Add("LeaderVehicle", new Vector3(0f, 0.1f, 0.05f));
            effectDic.Add("Stun", new Vector3(0, 0, -0.11f));
            effectDic.Add("Miss", new Vector3(0, 0, -0.11f));
            effectDic.Add("DieLeader", new Vector3(0, 0, -0.11f));
            effectDic.Add("Powerup", new Vector3(0, 0, -0.05f));
            effectDic.Add("Powerdown", new Vector3(0, 0, -0.05f));
            effectDic.Add("Recovery1", new Vector3(0, 0, -0.11f));
            effectDic.Add("Recovery2", new Vector3(0, 0, -0.11f));
            effectDic.Add("SkillDownAttack", new Vector3(0, 0, -0.11f));
            effectDic.Add("SkillDownDefence", new Vector3(0, 0, -0.11f));
            effectDic.Add("SkillUpAttack", new Vector3(0f, 0.75f, -0.16f));
            effectDic.Add("SkillUpDefence", new Vector3(0, 0, -0.11f));
            effectDic.Add("Blaster1Hit", new Vector3(0, 0, -0.11f));
            effectDic.Add("Blaster2Hit", new Vector3(0, 0, -0.11f));
            effectDic.Add("BombHit", new Vector3(0, 0, -0.11f));
            effectDic.Add("geonosian_hit", new Vector3(0, 0, -0.11f));
            effectDic.Add("EnergyBallHit", new Vector3(0, 0, -0.11f));
            effectDic.Add("StoneHit", new Vector3(0, 0, -0.11f));
            effectDic.Add("Parry", new Vector3(0f, 0.55f, -0.05f));
            effectDic.Add("Entry", new Vector3(0, 0, 0.05f));
            effectDic.Add("DeathStarStanby", new Vector3(0f, -0.05f, -0.11f));
            effectDic.Add("DeathStarSet", new Vector3(0f, -0.05f, -0.11f));
            effectDic.Add("DeathStarBg", new Vector3(0f, -0.08f, -0.05f));
            effectDic.Add("DeathStarAction1", new Vector3(-0.75f, 0.45f, -0.11f));
            effectDic.Add("Accelerate", new Vector3(0, 0, -0.11f));
            effectDic.Add("Explosion", new Vector3(0, 0, -0.11f));
            effectDic.Add("Rancor", new Vector3(0, 0.55f, -0.11f));
            effectDic.Add("Confuse", new Vector3(0, 0.5f, -0.11f));
        }

        /// <summary>
        /// Endless polling loop that must be started as a coroutine for queued one-shot effects to
        /// ever hide. Every frame it reads layer 0 of each queued animator, and once normalizedTime
        /// passes 1 (the first play-through of the current state is over), it deactivates the
        /// object and removes the entry.
        /// </summary>
        public IEnumerator AutoStop()
        {
            var stopList = new List<AutoStopObj>();

            while (true)
            {
                // Objects are only collected here, because removing from autoStopList inside its
                // own foreach would throw InvalidOperationException; removal happens in the loop
                // below.
                foreach (var aso in autoStopList)
                {
                    var animInfo = aso.anim.GetCurrentAnimatorStateInfo(0);

                    // normalizedTime keeps growing on looping states (1.5 means one and a half
                    // loops), so looping clips are also hidden after their first pass.
                    if (animInfo.normalizedTime > 1)
                    {
                        aso.go.SetActive(false);
                        stopList.Add(aso);
                    }
                }
                foreach (var aso in stopList)
                {
                    autoStopList.Remove(aso);
                }
                // Yielding 0 resumes the loop on the next frame, so each queued effect is checked
                // once per frame.
                yield return 0;
            }
        }

        /// <summary>
        /// Single-animator variant that does not use autoStopList: it waits frame by frame until
        /// the object is inactive or its layer-0 state has passed its end, then deactivates it and
        /// ends.
        /// </summary>
        public IEnumerator AutoStop(Animator anim)
        {
            while (true)
            {
                var animInfo = anim.GetCurrentAnimatorStateInfo(0);
                if (anim.gameObject.activeInHierarchy && animInfo.normalizedTime <= 1)
                {
                    yield return 0;
                }
                else
                {
                    anim.gameObject.SetActive(false);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Same wait as the single-animator AutoStop, but it runs the callback instead of
        /// deactivating. The callback also runs when the object is deactivated before the clip
        /// finishes, because either condition ends the wait.
        /// </summary>
        private IEnumerator AutoMethod(Animator anim, BattleDefine.BattleMethod method)
        {
            while (true)
            {
                var animInfo = anim.GetCurrentAnimatorStateInfo(0);
                if (anim.gameObject.activeInHierarchy && animInfo.normalizedTime <= 1)
                {
                    yield return 0;
                }
                else
                {
                    method.Invoke();
                    yield break;
                }
            }
        }

        #region play animator
        /// <summary>
        /// Plays a one-shot effect on any animator chosen by the caller. The effect type is mapped
        /// to a state name, and types with no mapping are only logged. A null animator is ignored
        /// without a log. Unlike PlayEffectFunc, it neither applies an effectDic position nor
        /// changes the animator speed.
        /// </summary>
        public void PlayEffectFree(Animator animator, BattleDefine.EFFECT_TYPE effectType)
        {
            var effectName = GetEffectCardName(effectType);
            if (effectName == string.Empty)
            {
                Debug.Log("Missing Skill!!! " + effectType);
                return;
            }
            if (animator != null)
            {
                animator.gameObject.SetActive(true);
                // Rebind returns the animator to its default state, so the following Play starts
                // the named state from the beginning even if that state was already playing.
                animator.Rebind();
                animator.Play(effectName);
                autoStopList.Add(new AutoStopObj(animator.gameObject, animator));
            }
        }

        /// <summary>
        /// Two modes. With flag false it reuses the card's own effect_obj and effect_anim,
        /// positions them from effectDic, queues them for auto-stop and returns null; a null card
        /// does nothing. With flag true it instantiates the card-effect prefab under bc.obj and
        /// returns it without queuing, so the caller owns its lifetime; this path dereferences bc,
        /// so the card must not be null. In both modes a name missing from effectDic throws
        /// KeyNotFoundException.
        /// </summary>
        private GameObject PlayEffectFunc(BattleCard bc, string name, bool flag = false, int sortingOrder = 0)
        {
            GameObject effect = null;
            if (!flag)
            {
                if (bc != null)
                {
                    bc.effect_obj.gameObject.SetActive(true);
                    // The indexer throws for unknown names; the public PlayEffect overloads filter
                    // names first, but the private callers pass fixed names that must exist in the
                    // table.
                    bc.effect_obj.localPosition = effectDic[name];
                    bc.effect_obj.localRotation = Quaternion.identity;
                    bc.effect_obj.localScale = BattleDefine.CARD_EFFECT_SCALE;
                    // Rebind before Play makes a repeated trigger restart the clip instead of
                    // being ignored while the same state is still running.
                    bc.effect_anim.Rebind();
                    bc.effect_anim.speed = CARD_EFFECT_ANIMATION_SPEED;
                    bc.effect_anim.Play(name);
                    // Queued so the AutoStop() loop hides effect_obj once this clip has played
                    // through once.
                    autoStopList.Add(new AutoStopObj(bc.effect_obj.gameObject, bc.effect_anim));
                }
            }
            else
            {
                effect = GameObject.Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject;
                var eTr = effect.transform;
                // The instance is named after the animation state, which makes persistent
                // power-up/down objects recognisable in the card hierarchy.
                eTr.name = name;
                var eAnim = eTr.GetComponent<Animator>();
                // Parented to the card root bc.obj, not to effect_obj, so several instantiated
                // effects can coexist with the card's reusable one.
                eTr.SetParent(bc.obj.transform);
                eTr.localPosition = effectDic[name];
                eTr.localRotation = Quaternion.identity;
                eAnim.speed = CARD_EFFECT_ANIMATION_SPEED;
                eAnim.Rebind();
                eAnim.Play(name);
            }

            return effect;
        }
        #endregion

        /// <summary>
        /// Maps an effect type to its state name and plays it; an unmapped type is logged and
        /// returns null. For example DEF_UP maps to "SkillUpDefence", which plays at local position
        /// (0, 0, -0.11).
        /// </summary>
        public GameObject PlayEffect(BattleCard bc, BattleDefine.EFFECT_TYPE effectType, bool flag = false, int sortingOrder = 0)
        {
            var effectName = GetEffectCardName(effectType);
            if (effectName == string.Empty)
            {
                Debug.Log("Missing Skill!!! " + effectType);
                return null;
            }
            else
            {
                return PlayEffectFunc(bc, effectName, flag, sortingOrder);
            }
        }

        /// <summary>
        /// Checks the name against effectDic before playing, so unknown names are logged and return
        /// null instead of reaching the throwing indexer in PlayEffectFunc.
        /// </summary>
        public GameObject PlayEffect(BattleCard bc, string effectName, bool flag = false)
        {
            if (!effectDic.ContainsKey(effectName))
            {
                Debug.Log("Missing Skill!!! " + effectName);
                return null;
            }
            else
            {
                return PlayEffectFunc(bc, effectName, flag);
            }
        }

        /// <summary>
        /// Entry point for one skill activation. Resolving the effect runs lasting visuals
        /// immediately, returns the card-to-animation pairs that still need one-shot playback, and
        /// sets skillSoundLabel. That is why resolution comes before the sound, which plays once no
        /// matter how many cards are targeted.
        /// </summary>
        public void PlayEffectList(IDictionary skilldic, IDictionary skillInfoDic, bool isBeforeBattle = false)
        {
            Dictionary<BattleCard, string> bcSkillDic = GetEffectCardDictionary(skilldic, skillInfoDic, isBeforeBattle);

            // play effect sound
            if (skillSoundLabel != string.Empty)
            {
                BattleUtil.PlaySound(skillSoundLabel, Jalvabex.Battle.BattleUtil.SOUND_TYPE.OTHER);
            }

            // play card animation
            foreach (KeyValuePair<BattleCard, string> pair in bcSkillDic)
            {
                // flag false, so each card reuses its own effect object and the clip is hidden by
                // the AutoStop() loop after one pass.
                PlayEffect(pair.Key, pair.Value, false);
            }
        }

        /// <summary>
        /// Maps every target that GetCard resolves to the same animation name and silently skips
        /// unresolved IDs. A unit ID listed twice makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private void SetCardEffect(ref Dictionary<BattleCard, string> bcSkillDic
                                    , IList tunidary
                                    , string skillString)
        {
            for (int i = 0; i < tunidary.Count; ++i)
            {
                BattleCard bcTemp = bMgr.GetCard(BattleDefine.ToInt(tunidary[i]));
                if (bcTemp != null)
                {
                    bcSkillDic.Add(bMgr.GetCard(BattleDefine.ToInt(tunidary[i])), skillString);
                }
            }
        }

        /// <summary>
        /// Decides whether a buff shows the lasting power-up visual (true) or a one-shot SkillUp
        /// animation (false). It returns false for an empty target list, or when the first target
        /// is on a different side from the caster. It returns true when skill_prob is 100 or more.
        /// Otherwise it returns false if the caster is among the targets. Example: caster 7,
        /// targets [3, 7] on the same side, skill_prob 50 gives false; with skill_prob 100 it gives
        /// true.
        /// </summary>
        private bool IsPowerUpEffect(IDictionary skillInfoDic, IList tunidary, int unid)
        {
            if (tunidary.Count <= 0)
            {
                return false;
            }
            // check skill effect target ally or enemy
            if (bMgr.GetCard(unid).ally_enemy_flag != bMgr.GetCard(BattleDefine.ToInt(tunidary[0])).ally_enemy_flag)
            {
                return false;
            }
            // check common sense
            if (BattleDefine.ToInt(skillInfoDic["skill_prob"]) >= 100)
            {
                return true;
            }
            // search target self
            for (int i = 0; i < tunidary.Count; ++i)
            {
                if (unid == BattleDefine.ToInt(tunidary[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Marks the card's power-up state as invoked and shows its lasting power-up visual. The
        /// first call creates an instance through PlayEffectFunc with flag true; it is not queued
        /// for auto-stop, so it stays. Later calls reactivate and replay the stored animator.
        /// Vehicle and non-vehicle cards get different placement.
        /// </summary>
        private void PowerUpEffectProc(BattleCard bc)
        {
            bc.powerUpParams = BattleCard.ContinuousEffectParams.Invoke;
            if (bc.powerUpAnim == null)
            {
                bc.powerUpAnim = PlayEffectFunc(bc, "Powerup", true, 5).GetComponent<Animator>();
                // Tints the power-up sprite to the POWER_UP_ALPHA transparency; the prefab's
                // animator object has to carry a SpriteRenderer, or this line throws.
                bc.powerUpAnim.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, BattleDefine.POWER_UP_ALPHA);
                // Starting scale; vehicles divide it below, while non-vehicles overwrite it with
                // 1.42 after reparenting.
                bc.powerUpAnim.transform.localScale = new Vector3(0.7f, 1f, 1f);

                if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                {
                    var POWER_UP_VSCALE = 1.5f;
                    var bcPuTr = bc.powerUpAnim.transform;
                    // float motion offset y
                    if (bc.motionType == BattleDefine.MOTION_TYPE.FLOAT)
                    {
                        // Floating vehicles are raised by 0.1 unless they are exactly 1 wide and 2
                        // tall.
                        if (bc.size.y != 2f || bc.size.x != 1f)
                            bcPuTr.localPosition += new Vector3(0, 0.1f, 0);
                    }

                    // The divisor stays 1.5 only for 2x2 vehicles and is 1.2 otherwise: a 2x2 ends
                    // at about (0.467, 0.667, 1) and a 1x1 at about (0.583, 0.833, 1).
                    if (bc.size.x == 2f && bc.size.y == 2f)
                    {
                        // 2x2
                    }
                    else
                    {
                        POWER_UP_VSCALE = 1.2f;
                    }
                    bcPuTr.localScale = new Vector3(bcPuTr.localScale.x / POWER_UP_VSCALE, bcPuTr.localScale.y / POWER_UP_VSCALE, 1);
                    // The transform is placed relative to bc.obj first, then moved under obj_card.
                    // SetParent keeps world position and scale by default, so these adjustments
                    // carry over to the new parent.
                    bc.powerUpAnim.transform.SetParent(bc.obj_card.transform);
                }
                else
                {
                    // Here the parent changes first and the local values are set afterwards, so
                    // the effectDic "Powerup" offset and the 1.42 scale are relative to obj_card.
                    bc.powerUpAnim.transform.SetParent(bc.obj_card.transform);
                    var powTr = bc.powerUpAnim.transform;
                    powTr.localPosition = effectDic["Powerup"];
                    powTr.localRotation = Quaternion.identity;
                    powTr.localScale = new Vector3(1.42f, 1.42f, 1f);
                }
            }
            else
            {
                bc.powerUpAnim.gameObject.SetActive(true);
                // The stored animator is replayed without Rebind, so Play does not restart the
                // state if it is still in "Powerup".
                bc.powerUpAnim.Play("Powerup");
            }
        }

        /// <summary>
        /// Mirror of PowerUpEffectProc for the power-down visual: it marks powerDownParams, creates
        /// the persistent instance on first use with the same vehicle and non-vehicle layout (but
        /// without an alpha tint), and replays it afterwards.
        /// </summary>
        private void PowerDownEffectProc(BattleCard bc)
        {
            bc.powerDownParams = BattleCard.ContinuousEffectParams.Invoke;
            if (bc.powerDownAnim == null)
            {
                bc.powerDownAnim = PlayEffectFunc(bc, "Powerdown", true, 5).GetComponent<Animator>();
                bc.powerDownAnim.transform.localScale = new Vector3(0.7f, 1f, 1f);

                if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
                {
                    var POWER_DOWN_VSCALE = 1.5f;
                    var bcPdTr = bc.powerDownAnim.transform;
                    if (bc.motionType == BattleDefine.MOTION_TYPE.FLOAT)
                    {
                        if (bc.size.y != 2f || bc.size.x != 1f)
                            bcPdTr.localPosition += new Vector3(0, 0.1f, 0);
                    }

                    if (bc.size.x == 2f && bc.size.y == 2f)
                    {
                        // 2x2
                    }
                    else
                    {
                        POWER_DOWN_VSCALE = 1.2f;
                    }
                    bcPdTr.localScale = new Vector3(bcPdTr.localScale.x / POWER_DOWN_VSCALE, bcPdTr.localScale.y / POWER_DOWN_VSCALE, 1);
                    // Reparented after local adjustments, keeping world placement, as on the
                    // power-up side.
                    bc.powerDownAnim.transform.SetParent(bc.obj_card.transform);
                }
                else
                {
                    bc.powerDownAnim.transform.SetParent(bc.obj_card.transform);
                    var powTr = bc.powerDownAnim.transform;
                    powTr.localPosition = effectDic["Powerdown"];
                    powTr.localRotation = Quaternion.identity;
                    powTr.localScale = new Vector3(1.42f, 1.42f, 1f);
                }
            }
            else
            {
                bc.powerDownAnim.gameObject.SetActive(true);
                bc.powerDownAnim.Play("Powerdown");
            }
        }

        /// <summary>
        /// The caster among the targets gets the lasting power-up visual; every other target gets a
        /// one-shot "SkillDownDefence" played at once rather than through the returned dictionary.
        /// Unlike SetCardEffect, it does not skip IDs that GetCard cannot resolve.
        /// </summary>
        private void SidiousSithMaster(IDictionary skilldic)
        {
            var bcSkilltunidary = skilldic["skltunidary"] as IList;
            int unid = BattleDefine.ToInt(skilldic["unid"]);
            var effectName = string.Empty;
            for (int i = 0; i < bcSkilltunidary.Count; ++i)
            {
                effectName = "SkillDownDefence";

                BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                if (bc.unitID == unid)
                {
                    PowerUpEffectProc(bc);
                }
                else
                {
                    // flag false: the target's own effect object is reused and queued for the
                    // AutoStop() loop.
                    PlayEffectFunc(bc, effectName);
                }
            }
        }

        /// <summary>
        /// Every target, caster included, gets the lasting power-up visual; nothing is returned for
        /// one-shot playback.
        /// </summary>
        private void YodaGrandMaster(IDictionary skilldic)
        {
            var bcSkilltunidary = skilldic["skltunidary"] as IList;
            for (int i = 0; i < bcSkilltunidary.Count; ++i)
            {
                BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                PowerUpEffectProc(bc);
            }
        }

        /// <summary>
        /// Same handling as SidiousSithMaster; FindAdditionalEffect also routes entries with
        /// is_reduce_powerup here.
        /// </summary>
        private void GludgeOfRevenge(IDictionary skilldic)
        {
            var bcSkilltunidary = skilldic["skltunidary"] as IList;
            int unid = BattleDefine.ToInt(skilldic["unid"]);
            var effectName = string.Empty;
            for (int i = 0; i < bcSkilltunidary.Count; ++i)
            {
                effectName = "SkillDownDefence";

                BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                if (bc.unitID == unid)
                {
                    PowerUpEffectProc(bc);
                }
                else
                {
                    PlayEffectFunc(bc, effectName);
                }
            }
        }

        /// <summary>
        /// Each card keeps its Death Star progress in tarkin_death_star_count, where -1 means not
        /// set up. On setup it adds a background shadow, configures the weapon animator, sets the
        /// counter to 1, and queues "DeathStarStanby" to start after the weapon's current clip
        /// ends. On later calls it moves the weapon to the "DeathStarSet" position when the counter
        /// is non-zero, replays standby, and adds 1. Example: -1 goes to 1, then the next call
        /// gives 2.
        /// </summary>
        private void TarkinTheMerciless(IDictionary skilldic)
        {
            var bcSkilltunidary = skilldic["skltunidary"] as IList;
            for (int i = 0; i < bcSkilltunidary.Count; ++i)
            {
                BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                if (bc.tarkin_death_star_count == -1)
                {
                    // The shadow is kept in no field; it exists only as a child of obj_card.
                    GameObject effectCardShadow = GameObject.Instantiate(Resources.Load("Prefab/Battle/CardShadow")) as GameObject;
                    object loadImageFile = Resources.Load("2DImage/Battle/SpriteSheet/Weapon/DeathStarBg") as Texture2D;

                    // Loads the Death Star background texture onto the shadow's renderer and
                    // applies it with a white tint.
                    var rb = new BattleDefine.RendererBlock(loadImageFile as Texture2D, effectCardShadow.GetComponent<Renderer>());
                    BattleUtil.SetRenderBlock(rb, Color.white);

                    effectCardShadow.transform.SetParent(bc.obj_card.transform);
                    effectCardShadow.transform.localRotation = Quaternion.identity;
                    effectCardShadow.transform.localPosition = effectDic["DeathStarBg"];
                    effectCardShadow.transform.localScale = DEATH_STAR_BG_POS;

                    bc.effect_weapon_anim.gameObject.SetActive(true);
                    var ewaTr = bc.effect_weapon_anim.transform;
                    ewaTr.localScale = DEATH_STAR_STANBY_SCALE;
                    ewaTr.localRotation = Quaternion.identity;

                    // The counter is set before the coroutine starts, so a second activation
                    // arriving meanwhile takes the increment branch.
                    bc.tarkin_death_star_count = 1;

                    // calculate stanby effect elements
                    var skillInfoArray = bMgr.BaseDic["skill_info"] as IList;
                    // The skill_info entry is looked up by sklid as a list index, so an sklid
                    // outside the list throws.
                    var skilldic2 = skillInfoArray[BattleDefine.ToInt(skilldic["sklid"])] as IDictionary;
                    Debug.Log("TARKIN MERCILESS LAUNCH COUNT " + BattleDefine.ToInt(skilldic2["skill_level"]) + DEATH_STAR_LAUNCH_INIT_COUNT);
                    // AutoMethod waits until the weapon animator's current state has played
                    // through, or its object is deactivated, and only then switches it to standby.
                    StartCoroutine(AutoMethod(bc.effect_weapon_anim, () =>
                    {
                        bc.effect_weapon_anim.Play("DeathStarStanby");
                    }));
                }
                else
                {
                    // A counter of 0 skips the repositioning but still replays standby and becomes
                    // 1.
                    if (bc.tarkin_death_star_count != 0)
                    {
                        bc.effect_weapon_anim.transform.localPosition = effectDic["DeathStarSet"];
                    }
                    Debug.Log("<color=lime>TARKIN STANBY " + bc.tarkin_death_star_count + "</color>");
                    bc.effect_weapon_anim.Play("DeathStarStanby");
                    bc.tarkin_death_star_count += 1;
                }
            }
        }

        /// <summary>
        /// Marks the card's shader state and fades it to partly transparent. On the first call the
        /// card's material is switched to the cloaking shader found by name, _Alpha is set to 1 and
        /// the noise texture is applied. Repeat calls skip that setup. Either way only one fade
        /// runs per card, because the coroutine stored on the card is stopped before a new one
        /// replaces it.
        /// </summary>
        private void CloakingDevices(BattleCard bc)
        {
            bc.shader_changed = BattleCard.ContinuousEffectParams.Invoke;
            // 行動したカードのシェーダーを変更
            if (bc.obj_card.GetComponent<Renderer>().material.shader.name != BattleDefine.SHADER_CLOAKING_DEVICES)
            {
                // Renderer.material gives this renderer its own material instance, so the shader
                // swap affects only this card.
                bc.obj_card.GetComponent<Renderer>().material.shader = Shader.Find(BattleDefine.SHADER_CLOAKING_DEVICES);
                BattleUtil.SetShaderFloat(bc.obj_card, "_Alpha", 1f);
                BattleUtil.SetShaderTexture(bc.obj_card, "_NoiseTex", Resources.Load(BattleDefine.NOISE_TEXTURE_PATH) as Texture2D);
                // The enumerator is stored on the card so a later activation can stop it before
                // starting another fade.
                bc.shaderCoroutine = CloakingDevicesProgress(bc, false);
                StartCoroutine(bc.shaderCoroutine);
                Debug.Log("init Cloking");
            }
            else
            {
                if (bc.shaderCoroutine != null)
                {
                    StopCoroutine(bc.shaderCoroutine);
                }
                bc.shaderCoroutine = CloakingDevicesProgress(bc, false);
                StartCoroutine(bc.shaderCoroutine);
                Debug.Log("Cloking");
            }
        }

        /// <summary>
        /// Steps _Alpha by 0.1 per frame from its current value: up until it reaches at least 1
        /// when flag is true, otherwise down until it is at most 0.2. The last step is not clamped,
        /// so starting at 0.25 gives one step to 0.15. A value already at or past the target
        /// changes nothing.
        /// </summary>
        public IEnumerator CloakingDevicesProgress(BattleCard bc, bool flag)
        {
            float from = BattleUtil.GetShaderFloat(bc.obj_card, "_Alpha");   // get now alpha
            float to = 1f;
            float speed = 0.1f;

            if (flag)
            {
                to = 1f;
                while (from < to)
                {
                    from += speed;
                    BattleUtil.SetShaderFloat(bc.obj_card, "_Alpha", from);
                    yield return 0;
                }
            }
            else
            {
                to = 0.2f;
                while (from > to)
                {
                    from -= speed;
                    BattleUtil.SetShaderFloat(bc.obj_card, "_Alpha", from);
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Coroutine that stops the card's running root coroutine and snaps its z to the pre-battle
        /// deck position for its side. It then plays a pooled push particle and moves the card 0.45
        /// away along z and back. Frame counts come from BattleSpeed: at speed 0, 5 frames of 0.09
        /// out and 20 frames of 0.0225 back, so the card returns to its snapped z.
        /// </summary>
        public IEnumerator ForcePush(BattleCard bc)
        {
            if (bc.cardRootCoroutine != null)
            {
                StopCoroutine(bc.cardRootCoroutine);

                // ally_enemy_flag true is treated as the player side and selects the player row of
                // DECK_INIT_POS_Z.
                if (bc.ally_enemy_flag)
                {
                    // player side
                    bc.obj.transform.localPosition = new Vector3(bc.obj.transform.localPosition.x, bc.obj.transform.localPosition.y, BattleDefine.DECK_INIT_POS_Z[(int)BattleDefine.COMMAND_TYPE.COMMAND_TYPE_PLAYER, (int)BattleDefine.CARD_DECK_AREA.BEFORE]);
                }
                else
                {
                    // cpu side
                    bc.obj.transform.localPosition = new Vector3(bc.obj.transform.localPosition.x, bc.obj.transform.localPosition.y, BattleDefine.DECK_INIT_POS_Z[(int)BattleDefine.COMMAND_TYPE.COMMAND_TYPE_ENEMY, (int)BattleDefine.CARD_DECK_AREA.BEFORE]);
                }
            }

            // The post-increment test runs each loop exactly limit times: with a limit of 5,
            // frameCount is tested at 0 to 4.
            int frameCount = 0;
            // Indexed by BattleSpeed, so only speeds 0 to 3 are valid; higher speeds use fewer
            // frames, for example a 2-frame push and 12-frame pull at speed 3.
            var limitPush = new int[] { 5, 4, 3, 2 };
            var limitPull = new int[] { 20, 18, 16, 12 };
            var distance = 0.45f;

            var effectHeight = 0.65f;
            var effectRotationX = 30;

            // Read once, so a speed change during the push does not alter the frame counts already
            // chosen.
            var battleSpeedTemp = bMgr.BattleSpeed;

            var bcTransform = bc.obj.transform;

            var effect = BattleObjectPool.Instance.Get("EfeForcePush", "Prefab/Battle/EfeForcePush");
            // The particle is placed at the card's world x, at a fixed height of 0.65 and a fixed
            // z of 1.7, tilted 30 degrees around x.
            effect.transform.position = new Vector3(bcTransform.position.x, effectHeight, 1.7f);
            effect.transform.rotation = Quaternion.Euler(effectRotationX, 0, 0);
            effect.SetActive(true);
            var particleSystem = effect.GetComponent<ParticleSystem>();
            particleSystem.Play();

            StartCoroutine(BattleUtil.AutoStop(particleSystem));

            var moveValueZ = distance / limitPush[battleSpeedTemp];
            var moveFrameNumTemp = limitPush[battleSpeedTemp];

            // Cards with ally_enemy_flag false move towards positive z first, then back.
            if (!bc.ally_enemy_flag)
            {
                while (frameCount++ < moveFrameNumTemp)
                {
                    bcTransform.position += new Vector3(0, 0, moveValueZ);
                    yield return 0;
                }
                frameCount = 0;
                moveValueZ = distance / limitPull[battleSpeedTemp];
                moveFrameNumTemp = limitPull[battleSpeedTemp];
                while (frameCount++ < moveFrameNumTemp)
                {
                    bcTransform.position -= new Vector3(0, 0, moveValueZ);
                    yield return 0;
                }
            }
            else
            {
                // Player cards move the other way, so the effect is turned 180 degrees around y;
                // this replaces the 30-degree tilt set above.
                effect.transform.rotation = Quaternion.Euler(0, 180, 0);
                while (frameCount++ < moveFrameNumTemp)
                {
                    bcTransform.position -= new Vector3(0, 0, moveValueZ);
                    yield return 0;
                }
                frameCount = 0;
                moveValueZ = distance / limitPull[battleSpeedTemp];
                moveFrameNumTemp = limitPull[battleSpeedTemp];
                while (frameCount++ < moveFrameNumTemp)
                {
                    bcTransform.position += new Vector3(0, 0, moveValueZ);
                    yield return 0;
                }
            }
        }

        #region セリフ用エフェクトタイプ判定
        /// <summary>
        /// セリフ用エフェクトタイプ判定
        /// </summary>
        /// <param name="skilldic"></param>
        private Dictionary<BattleCard, string> GetEffectCardDictionary(IDictionary skilldic, IDictionary skillInfoDic, bool isBeforeBattle)
        {
            // Chooses the visuals for a skill's effect type. Lasting visuals (power-up, Grand
            // Master, Sith Dictator, Death Star, cloaking) run immediately and add nothing to the
            // result. One-shot animations are returned as card-to-name pairs for the caller to
            // play. Each branch also sets skillSoundLabel for PlayEffectList. Types not listed
            // fall through to the additional skill list. RESURRECTION,
            // CALL_REPUBLIC_REINFORCEVEHICLE and FORCE_PUSH only log a count that is always 0 at
            // that point.
            var skill_type = (BattleDefine.EFFECT_TYPE)BattleDefine.ToInt(skillInfoDic["skill_effect_type"]);
            var bcSkillDic = new Dictionary<BattleCard, string>();
            var bcSkilltunidary = skilldic["skltunidary"] as IList;           // skill court

            BattleCard bc = null;
            int unid = -1;
            switch (skill_type)
            {
                case BattleDefine.EFFECT_TYPE.ATK_UP:
                case BattleDefine.EFFECT_TYPE.ACC_UP:
                case BattleDefine.EFFECT_TYPE.EVA_UP:
                case BattleDefine.EFFECT_TYPE.ALL_UP:
                case BattleDefine.EFFECT_TYPE.COUNTER_EVA_UP:
                case BattleDefine.EFFECT_TYPE.DECOY_EVA_UP:
                case BattleDefine.EFFECT_TYPE.SABER_DANCE:
                case BattleDefine.EFFECT_TYPE.ATK_ACC_EVA_UP_DEF_DOWN:
                case BattleDefine.EFFECT_TYPE.DUAL_RANGE:
                case BattleDefine.EFFECT_TYPE.STRENGTH_IN_NUBERS:
                case BattleDefine.EFFECT_TYPE.PAIN_FOR_POWER:
                case BattleDefine.EFFECT_TYPE.BARRAGE:
                case BattleDefine.EFFECT_TYPE.DAUNTLESS_HEROINE:
                case BattleDefine.EFFECT_TYPE.REBEL_SPIRIT:
                case BattleDefine.EFFECT_TYPE.DANGEROUS_SURVIVOR:

                    unid = BattleDefine.ToInt(skilldic["unid"]);
                    // Before battle the lasting visual is never used; the one-shot "SkillUpAttack"
                    // with its sound plays instead.
                    if (IsPowerUpEffect(skillInfoDic, bcSkilltunidary, unid) && !isBeforeBattle)
                    {
                        // Cleared so PlayEffectList plays no sound for the lasting power-up
                        // visuals.
                        skillSoundLabel = string.Empty;
                        for (int i = 0; i < bcSkilltunidary.Count; ++i)
                        {
                            bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                            PowerUpEffectProc(bc);
                        }
                    }
                    else
                    {
                        skillSoundLabel = "se_battle_param_up";
                        // The pairs added here are played later by the caller, not by this method.
                        SetCardEffect(ref bcSkillDic, bcSkilltunidary, "SkillUpAttack");
                    }
                    break;

                case BattleDefine.EFFECT_TYPE.THE_GRAND_MASTER:
                    skillSoundLabel = string.Empty;
                    YodaGrandMaster(skilldic);
                    break;
                case BattleDefine.EFFECT_TYPE.SITH_DICTATOR:
                    skillSoundLabel = "se_battle_param_down";
                    SidiousSithMaster(skilldic);
                    break;
                case BattleDefine.EFFECT_TYPE.REFLECT_BLASTER:
                case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_OBIWAN:
                case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_ANAKIN:
                    skillSoundLabel = "se_battle_param_up";
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "SkillUpAttack");
                    break;

                case BattleDefine.EFFECT_TYPE.ATK_DOWN:
                case BattleDefine.EFFECT_TYPE.ACC_DOWN:
                case BattleDefine.EFFECT_TYPE.EVA_DOWN:
                case BattleDefine.EFFECT_TYPE.SKILLEFFECT_CUT:
                case BattleDefine.EFFECT_TYPE.ALL_ATK_DOWN:
                case BattleDefine.EFFECT_TYPE.ATK_ACC_DOWN_LIGHTSIDETWICE:
                    skillSoundLabel = "se_battle_param_down";
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "SkillDownAttack");
                    break;
                case BattleDefine.EFFECT_TYPE.DEF_UP:
                case BattleDefine.EFFECT_TYPE.BODY_GUARD:
                case BattleDefine.EFFECT_TYPE.SCAPEGOAT_ATK_DOWN:
                    unid = BattleDefine.ToInt(skilldic["unid"]);

                    if (IsPowerUpEffect(skillInfoDic, bcSkilltunidary, unid) && !isBeforeBattle)
                    {
                        skillSoundLabel = string.Empty;
                        for (int i = 0; i < bcSkilltunidary.Count; ++i)
                        {
                            bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                            PowerUpEffectProc(bc);
                        }
                    }
                    else
                    {
                        skillSoundLabel = "se_battle_param_up";
                        SetCardEffect(ref bcSkillDic, bcSkilltunidary, "SkillUpDefence");
                    }
                    break;
                case BattleDefine.EFFECT_TYPE.DEF_DOWN:
                case BattleDefine.EFFECT_TYPE.TURNSKILLEFFECT_CUT:
                    skillSoundLabel = "se_battle_param_down";
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "SkillDownDefence");
                    break;
                case BattleDefine.EFFECT_TYPE.DEATH_STAR:
                    skillSoundLabel = string.Empty;
                    TarkinTheMerciless(skilldic);
                    break;
                case BattleDefine.EFFECT_TYPE.EVA_UP_ACCELERATE:
                    skillSoundLabel = "se_evolve_eff2";
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Accelerate");
                    break;
                case BattleDefine.EFFECT_TYPE.DEF_EVA_UP_FOR_LIGHTSAVER:
                case BattleDefine.EFFECT_TYPE.DEF_EVA_UP:
                case BattleDefine.EFFECT_TYPE.SHIELD:
                case BattleDefine.EFFECT_TYPE.EVA_UP_BY_ON_SIDE_COUNT:
                case BattleDefine.EFFECT_TYPE.ATTACK_ACCURACY_UP_BY_SAME_RACE_COUNT:
                    skillSoundLabel = string.Empty;
                    for (int i = 0; i < bcSkilltunidary.Count; ++i)
                    {
                        bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                        PowerUpEffectProc(bc);
                    }
                    break;
                case BattleDefine.EFFECT_TYPE.CONCENTRATED_FIRE:
                    skillSoundLabel = "se_battle_param_up";
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "SkillUpAttack");
                    break;
                case BattleDefine.EFFECT_TYPE.GLUDGE_OF_REVENGE:
                    skillSoundLabel = "se_battle_param_down";
                    GludgeOfRevenge(skilldic);
                    break;
                case BattleDefine.EFFECT_TYPE.CLOAKING_DEVICES:
                case BattleDefine.EFFECT_TYPE.COVERT_ACTION:
                    skillSoundLabel = string.Empty;
                    for (int i = 0; i < bcSkilltunidary.Count; ++i)
                    {
                        bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[i]));
                        CloakingDevices(bc);
                    }
                    break;

                case BattleDefine.EFFECT_TYPE.PREDATOR:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Rancor");
                    break;

                case BattleDefine.EFFECT_TYPE.FRIENDLY_FIRE:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Confuse");
                    break;

                case BattleDefine.EFFECT_TYPE.RESURRECTION:
                    skillSoundLabel = string.Empty;
                    Debug.Log("<color=lime>RESURRECTION bcSkill dic count " + bcSkillDic.Count + "</color>");
                    break;
                case BattleDefine.EFFECT_TYPE.CALL_REPUBLIC_REINFORCEVEHICLE:
                    skillSoundLabel = string.Empty;
                    Debug.Log("<color=lime>REPUBLIC REINFORCE bcSkill dic count " + bcSkillDic.Count + "</color>");
                    break;
                case BattleDefine.EFFECT_TYPE.FORCE_PUSH:
                    skillSoundLabel = string.Empty;
                    Debug.Log("<color=lime>FORCE PUSH bcSkill dic count " + bcSkillDic.Count + "</color>");
                    break;

                #region 特殊エフェクト
                //コマンダの戦術
                case BattleDefine.EFFECT_TYPE.LEADER:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Leader");
                    break;

                case BattleDefine.EFFECT_TYPE.LEADER_VEHICLE:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "LeaderVehicle");
                    break;

                //気絶
                case BattleDefine.EFFECT_TYPE.STUN:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Stun");
                    break;

                //運命力
                case BattleDefine.EFFECT_TYPE.DESTINY:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Destiny");
                    break;

                //スキル発動
                case BattleDefine.EFFECT_TYPE.SKILL:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Skill");
                    break;

                // SELFダメージ
                case BattleDefine.EFFECT_TYPE.SELF_DESTRUCT:
                    // This branch neither adds cards nor resets skillSoundLabel, so whatever label
                    // the previous skill left is played again.
                    break;

                // 戦術返し
                case BattleDefine.EFFECT_TYPE.DIE_LEADER:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "DieLeader");
                    break;
                #endregion

                // カウンター
                case BattleDefine.EFFECT_TYPE.PARRY:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Parry");
                    break;

                // one time playing effect
                case BattleDefine.EFFECT_TYPE.ENTRY:
                    skillSoundLabel = string.Empty;
                    SetCardEffect(ref bcSkillDic, bcSkilltunidary, "Entry");
                    break;

                default:
                    Debug.Log("EFFECT_TYPE " + skill_type + " is not found! ");
                    // The local dictionary is replaced by the one FindAdditionalEffect builds,
                    // which is empty when no entry matches.
                    bcSkillDic.Clear();
                    bcSkillDic = FindAdditionalEffect(skill_type, skilldic);
                    break;
            }
            return bcSkillDic;
        }
        #endregion

        /// <summary>
        /// effect_typeからエフェクト名を検索して返す。
        /// </summary>
        /// <param name="effectType"></param>
        private string GetEffectCardName(BattleDefine.EFFECT_TYPE effectType)
        {
            // Maps an effect type to the animator state name used by PlayEffectFree and
            // PlayEffect(type); the name must also be an effectDic key for PlayEffect. This
            // mapping is separate from GetEffectCardDictionary: THE_GRAND_MASTER and SITH_DICTATOR
            // map to "SkillUpAttack" here. Unlisted types, including ATK_TIME_UP, return an empty
            // string, which callers treat as a missing effect.
            var effectName = string.Empty;
            // particle system name
            switch (effectType)
            {
                case BattleDefine.EFFECT_TYPE.ATK_UP:
                case BattleDefine.EFFECT_TYPE.ACC_UP:
                case BattleDefine.EFFECT_TYPE.EVA_UP:
                case BattleDefine.EFFECT_TYPE.ALL_UP:
                case BattleDefine.EFFECT_TYPE.REFLECT_BLASTER:
                case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_OBIWAN:
                case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_ANAKIN:
                case BattleDefine.EFFECT_TYPE.THE_GRAND_MASTER:
                case BattleDefine.EFFECT_TYPE.SITH_DICTATOR:
                    effectName = "SkillUpAttack";
                    break;

                case BattleDefine.EFFECT_TYPE.ATK_DOWN:
                case BattleDefine.EFFECT_TYPE.ACC_DOWN:
                case BattleDefine.EFFECT_TYPE.EVA_DOWN:
                case BattleDefine.EFFECT_TYPE.SKILLEFFECT_CUT:
                    effectName = "SkillDownAttack";
                    break;
                case BattleDefine.EFFECT_TYPE.DEF_UP:
                    effectName = "SkillUpDefence";
                    break;
                case BattleDefine.EFFECT_TYPE.DEF_DOWN:
                case BattleDefine.EFFECT_TYPE.TURNSKILLEFFECT_CUT:
                    effectName = "SkillDownDefence";
                    break;
                case BattleDefine.EFFECT_TYPE.ATK_TIME_UP:
                    /*not used*/
                    break;

                // 特殊エフェクト
                // コマンダの戦術
                case BattleDefine.EFFECT_TYPE.LEADER:
                    effectName = "Leader";
                    break;

                case BattleDefine.EFFECT_TYPE.LEADER_VEHICLE:
                    effectName = "LeaderVehicle";
                    break;

                // 気絶
                case BattleDefine.EFFECT_TYPE.STUN:
                    effectName = "Stun";
                    break;

                // 運命力
                case BattleDefine.EFFECT_TYPE.DESTINY:
                    effectName = "Destiny";
                    break;

                // スキル発動
                case BattleDefine.EFFECT_TYPE.SKILL:
                    effectName = "Skill";
                    break;

                // 戦術返し
                case BattleDefine.EFFECT_TYPE.DIE_LEADER:
                    effectName = "DieLeader";
                    break;

                // カウンター
                case BattleDefine.EFFECT_TYPE.PARRY:
                    effectName = "Parry";
                    break;

                // one time playing effect
                case BattleDefine.EFFECT_TYPE.ENTRY:
                    effectName = "Entry";
                    break;

                // actually death star
                case BattleDefine.EFFECT_TYPE.DEATH_STAR:
                    effectName = "DeathStarStanby";
                    break;
                case BattleDefine.EFFECT_TYPE.VEHICLE_AVOID:
                    effectName = "Miss";
                    break;
                case BattleDefine.EFFECT_TYPE.EXPLOSION:
                    effectName = "Explosion";
                    break;
                default:
                    Debug.Log("EFFECT_TYPE is not found! No Effect is Played.");
                    break;
            }
            return effectName;
        }

        // 追加カード
        private Dictionary<BattleCard, string> FindAdditionalEffect
        (
            BattleDefine.EFFECT_TYPE skill_type,
            IDictionary skilldic
        )
        {
            // Finds the first AddSkillList entry whose effect_type equals the given type. It
            // registers the entry's anim_name and position in effectDic, and takes the optional
            // sound. It then acts on the first true flag in this order: powerup, powerdown,
            // reduce_powerup, cloak. With no flag set, the targets are returned mapped to
            // anim_name for one-shot playback. A null list or no match returns an empty
            // dictionary.
            Dictionary<BattleCard, string> bcSkillDic = new Dictionary<BattleCard, string>();
            var bcSkilltunidary = skilldic["skltunidary"] as IList;           // skill court
            var additionalSkillList = bMgr.AddSkillList;
            if (additionalSkillList != null)
            {
                var anim_name = string.Empty;
                var is_powerup = false;
                var is_powerdown = false;
                var is_reduce_powerup = false;
                var is_cloak = false;
                Vector3 position = Vector3.zero;
                int i = 0;
                // i is declared outside the loop so the check after it can tell a match (break
                // leaves i below Count) from exhaustion (i equals Count).
                for (; i < additionalSkillList.Count; ++i)
                {
                    var items = additionalSkillList[i] as IDictionary;
                    var effectType = BattleDefine.ToInt(items["effect_type"]);

                    // 送られてきたEffectと追加Effectリストが一致してたら
                    if (effectType == (int)skill_type)
                    {
                        anim_name = items["anim_name"].ToString();
                        if (items.Contains("is_powerup"))
                            is_powerup = (items["is_powerup"].ToString() == "true") ? true : false;
                        if (items.Contains("is_powerdown"))
                            is_powerdown = (items["is_powerdown"].ToString() == "true") ? true : false;
                        if (items.Contains("is_reduce_powerup"))
                            is_reduce_powerup = (items["is_reduce_powerup"].ToString().Equals("true")) ? true : false;
                        if (items.Contains("is_cloak"))
                            is_cloak = (items["is_cloak"].ToString().Equals("true")) ? true : false;

                        if (items.Contains("sound"))
                            skillSoundLabel = items["sound"].ToString();

                        // "position" must be a list of at least three numbers, read as x, y and z;
                        // a missing key or shorter list throws.
                        var positionParams = items["position"] as IList;
                        position = new Vector3((float)Convert.ToDouble(positionParams[0]),
                                    (float)Convert.ToDouble(positionParams[1]),
                                    (float)Convert.ToDouble(positionParams[2]));

                        // The first registration of a name wins: later entries with the same
                        // anim_name but another position do not change the table until Initialize
                        // clears it.
                        if (!effectDic.ContainsKey(anim_name))
                        {
                            effectDic.Add(anim_name, position);
                        }

                        if (is_powerup)
                        {
                            for (int j = 0; j < bcSkilltunidary.Count; ++j)
                            {
                                BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[j]));
                                PowerUpEffectProc(bc);
                            }
                        }
                        else if (is_powerdown)
                        {
                            for (int j = 0; j < bcSkilltunidary.Count; ++j)
                            {
                                BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[j]));
                                PowerDownEffectProc(bc);
                            }
                        }
                        else if (is_reduce_powerup)
                        {
                            // GludgeOfRevenge reads "skltunidary" and "unid" from the same skill
                            // record itself.
                            GludgeOfRevenge(skilldic);
                        }
                        else if (is_cloak)
                        {
                            for (int j = 0; j < bcSkilltunidary.Count; ++j)
                            {
                                BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(bcSkilltunidary[j]));
                                CloakingDevices(bc);
                            }
                        }
                        else
                        {
                            SetCardEffect(ref bcSkillDic, bcSkilltunidary, anim_name);
                        }

                        Debug.Log("Additional Skill is Found !!" + effectType + " sound " + skillSoundLabel);
                        break;
                    }
                }
                if (i == additionalSkillList.Count)
                {
                    Debug.Log("Skill Type is Not Found!!");
                }
            }
            else
            {
                Debug.Log("AdditionalSkillList is NULL and skill is Missing!!" + skill_type);
            }
            return bcSkillDic;
        }

        // support番号
        public void PlaySupportSkillEffect(IDictionary skilldic)
        {
            // Support-skill counterpart of PlayEffectList. It matches the first
            // AddSupportSkillList entry whose effect_no text equals the record's, registers its
            // anim_name and position in effectDic, and maps every resolvable target to that name.
            // It then plays the sound and the one-shot animations. skillSoundLabel is not reset
            // first, so with no match or no "sound" key the previous label plays.
            Dictionary<BattleCard, string> bcSkillDic = new Dictionary<BattleCard, string>();
            var bcSkilltunidary = skilldic["skltunidary"] as IList;           // skill court
            var bcAddSupportSkillList = bMgr.AddSupportSkillList;
            // Both sides are compared as text, so an effect_no stored as a number and one stored
            // as a string match when their text is equal.
            var effect_no = skilldic["effect_no"].ToString();

            if (bcAddSupportSkillList != null)
            {
                var anim_name = string.Empty;
                Vector3 position = Vector3.zero;
                int i = 0;
                for (; i < bcAddSupportSkillList.Count; ++i)
                {
                    var items = bcAddSupportSkillList[i] as IDictionary;
                    var supp_effect_no = items["effect_no"].ToString();

                    if (supp_effect_no.Equals(effect_no))
                    {
                        anim_name = items["anim_name"].ToString();

                        if (items.Contains("sound"))
                            skillSoundLabel = items["sound"].ToString();

                        var positionParams = items["position"] as IList;
                        position = new Vector3((float)Convert.ToDouble(positionParams[0]),
                                    (float)Convert.ToDouble(positionParams[1]),
                                    (float)Convert.ToDouble(positionParams[2]));

                        if (!effectDic.ContainsKey(anim_name))
                        {
                            effectDic.Add(anim_name, position);
                        }

                        // Support effects are always one-shot; the flags read by
                        // FindAdditionalEffect are not consulted here.
                        SetCardEffect(ref bcSkillDic, bcSkilltunidary, anim_name);
                        Debug.Log("Additional Support Skill is Found !!" + supp_effect_no + " sound " + skillSoundLabel);
                        break;
                    }
                }
                if (i == bcAddSupportSkillList.Count)
                {
                    Debug.Log("Skill Type is Not Found!!");
                }
            }
            else
            {
                Debug.Log("AdditionalSupportSkillList is NULL and skill is Missing!!" + effect_no);
            }

            // play effect sound
            if (skillSoundLabel != string.Empty)
            {
                BattleUtil.PlaySound(skillSoundLabel, Jalvabex.Battle.BattleUtil.SOUND_TYPE.OTHER);
            }

            // play card animation
            foreach (KeyValuePair<BattleCard, string> pair in bcSkillDic)
            {
                // Each card reuses its own effect object, and the clip is hidden by the AutoStop()
                // loop after one pass.
                PlayEffect(pair.Key, pair.Value, false);
            }
        }
    }
}
