/*
 * Builds weapons from a numeric weapon type and pools the projectiles they fire. Initialize
 * creates one hidden singleton. The static table maps each type to a factory lambda that reads
 * that singleton when invoked, so Initialize must run before Create or BulletsActived. Blaster
 * bullets and vehicle-bomb shells move between an active list and an inactive pool. Weapon and
 * projectile classes reach these pools only through the delegates the singleton registers in
 * Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Quest.Weapon
{
    public class WeaponManager : MonoBehaviour
    {
        #region Const
        /// <summary>
        /// Vehicle-bomb types share the same integer key space as the small saber and blaster ids
        /// in the table below, so they are kept far above them.
        /// </summary>
        private const int WEAPON_TYPE_VEHICLE_BOMB_LASER = 1000;
        private const int WEAPON_TYPE_VEHICLE_BOMB_MISSILE = 2000;

        #endregion Const

        #region Static_members.

        private static WeaponManager instance = null;

        /// <summary>
        /// Keys must be distinct: a duplicate in this initializer throws when the class is first
        /// used. Some entries build identical weapons, such as 11 and 215, or 42 and 46. Sized
        /// arrays like new ColorType[2] hold the enum's default value in every slot.
        /// </summary>
        private static readonly Dictionary<int, Func<QuestCard, IWeapon>> methods = new Dictionary<int, Func<QuestCard, IWeapon>>()
        {
            { 1,    (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Noraml, new WeaponLightSaber.ColorType[]{ WeaponLightSaber.ColorType.Blue }) },
            { 2,    (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Noraml, new WeaponLightSaber.ColorType[1]) },
            { 3,    (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Noraml, new WeaponLightSaber.ColorType[]{ WeaponLightSaber.ColorType.Green }) },
            { 4,    (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Noraml, new WeaponLightSaber.ColorType[]{ WeaponLightSaber.ColorType.Purple }) },
            { 12,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.DoubleEdges, new WeaponLightSaber.ColorType[2]) },
            { 13,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.DoubleEdges, new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Green} ) },
            { 14,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.DoubleEdges, new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Purple,WeaponLightSaber.ColorType.Purple} ) },
            { 11,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.TwoSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Blue}) },
            { 215,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.TwoSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Blue} ) },
            { 15,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.TwoSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Blue,WeaponLightSaber.ColorType.Blue}) },
            { 16,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.TwoSwords,new WeaponLightSaber.ColorType[2]) },
            { 17,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.TwoSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Green}) },
            { 18,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.TwoSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Purple,WeaponLightSaber.ColorType.Purple}) },
            { 21,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.FourSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Blue,WeaponLightSaber.ColorType.Blue,WeaponLightSaber.ColorType.Green} ) },
            { 22,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.FourSwords,new WeaponLightSaber.ColorType[4]) },
            { 23,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.FourSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Green}) },
            { 24,   (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.FourSwords,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Purple,WeaponLightSaber.ColorType.Purple,WeaponLightSaber.ColorType.Purple,WeaponLightSaber.ColorType.Purple}) },
            { 241,  (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Cross,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Blue,WeaponLightSaber.ColorType.Blue,WeaponLightSaber.ColorType.Blue} ) },
            { 242,  (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Cross,new WeaponLightSaber.ColorType[3]) },
            { 243,  (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Cross,new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Green,WeaponLightSaber.ColorType.Green} ) },
            { 244,  (owner) => instance.createLightSaber(owner,WeaponLightSaber.SaberType.Cross, new WeaponLightSaber.ColorType[]{WeaponLightSaber.ColorType.Purple,WeaponLightSaber.ColorType.Purple,WeaponLightSaber.ColorType.Purple} ) },

            { 41,   (owner) => WeaponBlaster.Create(instance,owner,WeaponBlasterBullet.ColorType.Blue) },
            { 42,   (owner) => WeaponBlaster.Create(instance,owner,WeaponBlasterBullet.ColorType.Red) },
            { 43,   (owner) => WeaponBlaster.Create(instance,owner,WeaponBlasterBullet.ColorType.Green) },
            { 46,   (owner) => WeaponBlaster.Create(instance,owner,WeaponBlasterBullet.ColorType.Red) },

            {WEAPON_TYPE_VEHICLE_BOMB_LASER, (owner) => WeaponVehicleBomb.Create(instance,owner,typeof(WeaponVehicleBombLaserShell)) },
            {WEAPON_TYPE_VEHICLE_BOMB_MISSILE, (owner) => WeaponVehicleBomb.Create(instance,owner,typeof(WeaponVehicleBombMissileShell)) },

        };

        #endregion Static_members.

        #region Static_porperties

        /// <summary>
        /// Reads instance directly, so it throws a NullReferenceException if Initialize has not run
        /// or the manager has been destroyed.
        /// </summary>
        public static bool BulletsActived
        {
            get { return instance.activeBullets.Count > 0; }
        }

        #endregion Static_porperties

        #region Static_methods

        /// <summary>
        /// 初始化武器模块
        /// </summary>
        public static void Initialize()
        {
            // Repeat calls are no-ops, so at most one manager is created through this path.
            if (instance != null)
                return;
            // AddComponent runs Awake before returning, while instance is still null, so Awake's
            // duplicate check passes and the lists are created. The assignment then makes this the
            // singleton.
            instance = new GameObject("WeaponManager").AddComponent<WeaponManager>();
        }

        /// <summary>
        /// 根据武器类型创建武器
        /// </summary>
        public static IWeapon Create(QuestCard owner, int type)
        {
            // Unknown types return null instead of throwing, so callers must check the result.
            if (methods.ContainsKey(type) == false || methods[type] == null)
                return null;
            IWeapon weapon = methods[type].Invoke(owner);
            return weapon;
        }

        #endregion Static_methods

        #region Non_static_members.

        private List<WeaponBlasterBullet> activeBullets;
        private List<WeaponBlasterBullet> deactivebullets;
        private List<WeaponVehicleBombShell> activebombShells;
        private Dictionary<Type, List<WeaponVehicleBombShell>> deactiveBombShells;

        #endregion Non_static_members.

        #region Non_static_methods

        /// <summary>
        /// Each color goes to the slot matching its array index. For type 21, the four colors go to
        /// slots 0 to 3 of a FourSwords saber. An empty or null color array returns null before any
        /// saber is created, though no table entry passes one.
        /// </summary>
        private WeaponLightSaber createLightSaber(QuestCard owner, WeaponLightSaber.SaberType type, params WeaponLightSaber.ColorType[] colors)
        {
            if (colors == null || colors.Length == 0)
                return null;
            WeaponLightSaber saber = WeaponLightSaber.Create(instance, owner, type);

            for (int i = 0, n = colors.Length; i < n; ++i)
                saber.SetColor(colors[i], i);
            return saber;
        }

        /// <summary>
        /// 激活从缓存池中激活一支激光枪的子弹
        /// </summary>
        private WeaponBlasterBullet activateBlasterBullet()
        {
            // Reuses the oldest pooled bullet when there is one and creates a new one otherwise,
            // so the pool grows only as far as the peak number of live bullets.
            WeaponBlasterBullet bullet;
            if (deactivebullets.Count == 0)
            {
                bullet = WeaponBlasterBullet.Create(instance);
            }
            else
            {
                bullet = deactivebullets[0];
                // Removing the bullet from the pool before adding it to the active list keeps each
                // bullet in only one of the two lists.
                deactivebullets.RemoveAt(0);
            }
            activeBullets.Add(bullet);
            bullet.gameObject.SetActive(true);

            return bullet;
        }

        /// <summary>
        /// 当子弹失活后called
        /// </summary>
        private void deactivateBlasterBullet(WeaponBlasterBullet bullet)
        {
            // Both weapons and bullets can call this through their delegates, so it may run more
            // than once for the same bullet.
            bullet.gameObject.SetActive(false);
            bullet.Deactivate(this);
            this.activeBullets.Remove(bullet);
            // Without this check, a second deactivation would put the bullet in the pool twice,
            // and two later activations could hand out the same object.
            if (deactivebullets.Contains(bullet) == false)
                deactivebullets.Add(bullet);
        }

        private WeaponVehicleBombShell activateBombShell(Type type)
        {
            WeaponVehicleBombShell bombShell;
            // The pool is keyed by the requested shell type. A missing key or an empty list both
            // fall through to creating a new shell.
            if (deactiveBombShells.ContainsKey(type) == true && deactiveBombShells[type].Count != 0)
            {
                bombShell = deactiveBombShells[type][0];
                deactiveBombShells[type].RemoveAt(0);
            }
            else
                bombShell = WeaponVehicleBombShell.Create(instance, type);

            this.activebombShells.Add(bombShell);
            bombShell.gameObject.SetActive(true);
            return bombShell;
        }

        /// <summary>
        /// Shells are returned under their runtime GetType(), so reuse happens only when the type
        /// later passed to activateBombShell equals that runtime type.
        /// </summary>
        private void deactivateBombShell(WeaponVehicleBombShell bombShell)
        {
            bombShell.gameObject.SetActive(false);
            instance.activebombShells.Remove(bombShell);
            var t = bombShell.GetType();
            // Lists are created lazily, one per concrete shell type, the first time a shell of
            // that type is returned.
            if (deactiveBombShells.ContainsKey(t) == false)
                deactiveBombShells.Add(t, new List<WeaponVehicleBombShell>());
            deactiveBombShells[t].Add(bombShell);
        }

        #endregion Non_static_methods

        #region Callbacks
        void Awake()
        {
            // A second WeaponManager added to any object is destroyed here, and its lists are
            // never created. Its OnDestroy leaves the existing singleton in place.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            activeBullets = new List<WeaponBlasterBullet>();
            deactivebullets = new List<WeaponBlasterBullet>();
            activebombShells = new List<WeaponVehicleBombShell>();
            deactiveBombShells = new Dictionary<Type, List<WeaponVehicleBombShell>>();
        }

        void Start()
        {
            // These registrations run in Start, a frame after Awake. Weapons that need the pools
            // before then have no delegates from this manager yet.
            WeaponBlaster.SetDelegates(instance, activateBlasterBullet, deactivateBlasterBullet);
            WeaponBlasterBullet.SetDelegates(instance, deactivateBlasterBullet);
            WeaponVehicleBomb.SetDelegates(instance, activateBombShell, deactivateBombShell);
            WeaponVehicleBombShell.SetDelegates(instance, deactivateBombShell);
        }

        void OnDestroy()
        {
            // Only the registered singleton clears the static reference, so destroying a duplicate
            // does not break the live manager. After this, Initialize can create a fresh one.
            if (instance == this)
                instance = null;
        }
        #endregion Callbacks
    }
}
