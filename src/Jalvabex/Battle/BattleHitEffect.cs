/*
 * Maps each weapon type to the hit effect to play for it: an effect name, a shader name, an
 * optional sound label, an instantiate flag, and a position and scale. Initilize fills a static
 * table with fixed entries. That table is shared by every instance, and Initilize must run before
 * GetHitEffectData for lookups to find those entries. GetHitEffectData first checks the table by
 * the card's weapon type. On a miss it scans the manager's added weapon list for a record with the
 * same weapon type and builds a new entry from that record's fields. It returns null if no record
 * matches or the list is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Battle
{
    public class BattleHitEffect : MonoBehaviour
    {
        /// <summary>
        /// This table is shared across all instances and filled only by Initilize. Each weapon type
        /// can appear once, because Add throws on a repeated key.
        /// </summary>
        private static Dictionary<BattleDefine.WEAPON_TYPE, HitEffectData> hitEffectDic = new Dictionary<BattleDefine.WEAPON_TYPE, HitEffectData>();

        public BattleHitEffect()
        {
        }

        /// <summary>
        /// Each instance describes one hit effect. Entries in the static table are returned by
        /// reference, so changing a returned one changes it for every later lookup of that weapon
        /// type.
        /// </summary>
        public class HitEffectData
        {
            public string effect_name;
            public string shader_name;
            public string sound_label;
            public bool isInstantiate;
            public Vector3 scale;
            public Vector3 position;
            /// <summary>
            /// By default there is no sound label, the effect is not instantiated, the position is
            /// the origin and the scale is one. Call Initialize afterwards to set a different
            /// position and scale.
            /// </summary>
            public HitEffectData(string effect_name, string shader_name, string sound_label = "", bool isInstantiate = false)
            {
                this.effect_name = effect_name;
                this.shader_name = shader_name;
                this.sound_label = sound_label;
                this.isInstantiate = isInstantiate;
                this.position = Vector3.zero;
                this.scale = new Vector3(1f, 1f, 1f);
            }

            /// <summary>
            /// This replaces both values at once, so a caller that only wants a new scale still
            /// passes a position, as Initilize does with the zero vector.
            /// </summary>
            public void Initialize(Vector3 position, Vector3 scale)
            {
                this.position = position;
                this.scale = scale;
            }
        }

        public static void Initilize()
        {
            // Clearing first lets this run more than once without Add throwing on keys that are
            // already present.
            hitEffectDic.Clear();
            // Five blaster-type weapons share the Blaster1Hit effect with the additive shader and
            // no sound.
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.BLASTER_BLUE, new HitEffectData("Blaster1Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.BLASTER_RED, new HitEffectData("Blaster1Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.BLASTER_GREEN, new HitEffectData("Blaster1Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SHIELD_BLASTER_RED, new HitEffectData("Blaster1Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.VIBROSWORD_BLASTER, new HitEffectData("Blaster1Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.BIG_BLASTER_BLUE, new HitEffectData("Blaster2Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.BIG_BLASTER_RED, new HitEffectData("Blaster2Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.BIG_BLASTER_GREEN, new HitEffectData("Blaster2Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.ENERGYBALL, new HitEffectData("EnergyBallHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.AREA_CONVEX_ENERGY_BALL, new HitEffectData("EnergyBallVehicleHit", BattleDefine.SHADER_ADDITIVE));
            // Both bomb entries get a sound label and pass true for the instantiate flag.
            // THERMAL_DETONATOR keeps the default unit scale, because only the proton bomb gets
            // the Initialize call below.
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.AREA_CROSS_PROTON_BOMB, new HitEffectData("BombHit", BattleDefine.SHADER_ADDITIVE, "se_battle_explosion", true));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.THERMAL_DETONATOR, new HitEffectData("BombHit", BattleDefine.SHADER_ADDITIVE, "se_battle_explosion", true));
            // This must follow the Add for this key, because the indexer throws for a key that is
            // not yet present. The scale becomes 1.7 on x and y, and z stays 1.
            hitEffectDic[BattleDefine.WEAPON_TYPE.AREA_CROSS_PROTON_BOMB].Initialize(new Vector3(0f, 0f, 0f), new Vector3(1.7f, 1.7f, 1f));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.AREA_CROSS_SEISMIC_CHARGE, new HitEffectData("SeismicChargeHit", BattleDefine.SHADER_ADDITIVE, "se_battle_seismic", true));
            // The same pattern applies here, with a scale of 2.88 on x and y and the position at
            // the origin.
            hitEffectDic[BattleDefine.WEAPON_TYPE.AREA_CROSS_SEISMIC_CHARGE].Initialize(new Vector3(0f, 0f, 0f), new Vector3(2.88f, 2.88f, 1f));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.THROW_STONE, new HitEffectData("StoneHit", BattleDefine.SHADER_ADDITIVE, "se_battle_boss_punch_b"));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.ION_CANNON, new HitEffectData("IonCannonHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.STUNBLASTER_RED, new HitEffectData("StunBlasterHit", BattleDefine.SHADER_ADDITIVE));
            // This entry passes the explosion sound but keeps the instantiate flag false, unlike
            // the two bomb entries.
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.AREA_CONVEX_MISSILE, new HitEffectData("Blaster2Hit", BattleDefine.SHADER_ADDITIVE, "se_battle_explosion", false));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.HARPOON, new HitEffectData("HarpoonHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.ROCKET_LAUNCHER, new HitEffectData("Explosion", BattleDefine.SHADER_ADDITIVE));
            // Every saber throw variant, including the double blade and the second-set colours,
            // shares the SaberHit effect.
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_RED, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_BLUE, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_RED, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_GREEN, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_PURPLE, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_THROW_AND_COMBAT_BLUE, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_THROW_AND_COMBAT_RED, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_THROW_AND_COMBAT_GREEN, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_THROW_AND_COMBAT_PURPLE, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_BLUE2, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_RED2, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_GREEN2, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.SABER_THROW_AND_COMBAT_PURPLE2, new HitEffectData("SaberHit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.AREA_WIDE, new HitEffectData("Blaster2Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.AREA_PENETRATE, new HitEffectData("Blaster2Hit", BattleDefine.SHADER_ADDITIVE));
            hitEffectDic.Add(BattleDefine.WEAPON_TYPE.BIG_BLASTER4_BLUE, new HitEffectData("Blaster2Hit", BattleDefine.SHADER_ADDITIVE));
        }

        /// <summary>
        /// Returns the shared table entry when the card's weapon type is listed. Otherwise it
        /// returns a new entry built from the manager's added weapon records, or null.
        /// </summary>
        public static HitEffectData GetHitEffectData(BattleCard bc, BattleManager bmgr)
        {
            if (BattleHitEffect.hitEffectDic.ContainsKey(bc.weaponType))
            {
                return BattleHitEffect.hitEffectDic[bc.weaponType];
            }
            // This is the fallback for weapon types not in the static table. Each record is read
            // as a dictionary with string keys.
            IList weaponList = bmgr.AddWeaponList;
            BattleHitEffect.HitEffectData result = null;
            if (weaponList != null)
            {
                string text = string.Empty;
                string text2 = string.Empty;
                // The counter is declared outside the loop so that its final value shows, after
                // the loop, whether a match was found.
                int i;
                for (i = 0; i < weaponList.Count; i++)
                {
                    IDictionary dictionary = weaponList[i] as IDictionary;
                    // The stored weapon type is converted with BattleDefine.ToInt before it is
                    // compared with the enum's integer value. For example, a record whose
                    // weapon_type converts to 7 matches a card whose weaponType casts to 7.
                    if (BattleDefine.ToInt(dictionary["weapon_type"]) == (int)bc.weaponType)
                    {
                        // The entry is built fresh on every call and is not stored in the static
                        // table, so each lookup for the same added weapon scans the list again.
                        // The instantiate flag is always false here, and position and scale keep
                        // their defaults.
                        result = new BattleHitEffect.HitEffectData(dictionary["hit_anim"].ToString(), dictionary["hit_shader"].ToString(), dictionary["hit_sound_label"].ToString(), false);
                        Debug.Log(string.Concat(new object[]
                        {
                                "HitEffectData discover hit!! ",
                                result.effect_name,
                                " ",
                                result.shader_name,
                                " ",
                                result.sound_label
                        }));
                        // The loop stops at the first matching record, so later records with the
                        // same weapon type are ignored.
                        break;
                    }
                }
                // Only a loop that ran to the end without a break leaves i equal to Count. An
                // empty list also ends up here and logs the missing weapon.
                if (i == weaponList.Count)
                {
                    Debug.Log(string.Concat(new object[]
                    {
                        "MISSING WEAPON ",
                        bc.weaponType,
                        bc.name
                    }));
                }
            }
            else
            {
                // In this case result stays null.
                Debug.Log("HitEffectData weaponList is NULL");
            }
            // The result is null unless a matching record was found in the added weapon list.
            return result;
        }
    }
}
