/*
 * Keeps one shared manager that turns numeric weapon type IDs into weapons and pools blaster
 * bullets and vehicle-bomb shells. Initialize creates the GameObject, and Awake builds the pool
 * lists. Start passes the private activate and deactivate methods to the blaster, bullet,
 * vehicle-bomb and shell classes as static delegates, so pooling works only from the first frame
 * after Initialize. Create looks up a factory lambda by ID; the lambdas reach the manager through
 * the static instance, so Initialize must run first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace JALVABEX.Quest.Weapon
{
    public class WeaponManager : MonoBehaviour
    {

        private const int WEAPON_TYPE_VEHICLE_BOMB_LASER = 1000;
        private const int WEAPON_TYPE_VEHICLE_BOMB_MISSILE = 2000;

        private static WeaponManager instance = null;

        /// <summary>
        /// Each ID maps to a saber type and blade colours, a blaster bullet colour, or a shell
        /// type. new ColorType[1] holds one default value, Red (the first member), so IDs 2, 12, 16
        /// and 22 make red sabers. Blades beyond the colours passed, such as the second blade of ID
        /// 15, also stay Red. IDs 11 and 215 build the same saber, as do 42 and 46 for blasters.
        /// </summary>
        private static readonly Dictionary<int, Func<QuestCard, IWeapon>> methods = new Dictionary<int, Func<QuestCard, IWeapon>>()
        {

            { 1, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.Noraml, WeaponLightSaber.ColorType.Blue); } },
            { 2, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.Noraml, new WeaponLightSaber.ColorType[1]); } },
            { 3, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.Noraml, WeaponLightSaber.ColorType.Green); } },
            { 4, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.Noraml, WeaponLightSaber.ColorType.Purple); } },

            { 12, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.DoubleEdges, new WeaponLightSaber.ColorType[1]); } },
            { 13, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.DoubleEdges, WeaponLightSaber.ColorType.Green); } },
            { 14, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.DoubleEdges, WeaponLightSaber.ColorType.Purple); } },

            { 11, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.TwoSwords, WeaponLightSaber.ColorType.Green, WeaponLightSaber.ColorType.Blue); } },
            { 215, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.TwoSwords, WeaponLightSaber.ColorType.Green, WeaponLightSaber.ColorType.Blue); } },
            { 15, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.TwoSwords, WeaponLightSaber.ColorType.Blue); } },
            { 16, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.TwoSwords, new WeaponLightSaber.ColorType[1]); } },
            { 17, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.TwoSwords, WeaponLightSaber.ColorType.Green); } },
            { 18, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.TwoSwords, WeaponLightSaber.ColorType.Purple); } },

            { 21, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.FourSwords, WeaponLightSaber.ColorType.Green, WeaponLightSaber.ColorType.Blue, WeaponLightSaber.ColorType.Blue, WeaponLightSaber.ColorType.Green); } },
            { 22, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.FourSwords, new WeaponLightSaber.ColorType[1]); } },
            { 23, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.FourSwords, WeaponLightSaber.ColorType.Green); } },
            { 24, (owner) => { return instance.createLightSaber(owner, WeaponLightSaber.SaberType.FourSwords, WeaponLightSaber.ColorType.Purple); } },

            /*
             * ブラスターです
             */
            { 41, (owner) => { return WeaponBlaster.Create(instance, owner, WeaponBlasterBullet.ColorType.Blue); } },
            { 42, (owner) => { return WeaponBlaster.Create(instance, owner, WeaponBlasterBullet.ColorType.Red); } },
            { 43, (owner) => { return WeaponBlaster.Create(instance, owner, WeaponBlasterBullet.ColorType.Green); } },
            { 46, (owner) => { return WeaponBlaster.Create(instance, owner, WeaponBlasterBullet.ColorType.Red); } },

            { WEAPON_TYPE_VEHICLE_BOMB_LASER, (owner) => { return WeaponVehicleBomb.Create(instance, owner, typeof(WeaponVehicleBombLaserShell)); } },
            { WEAPON_TYPE_VEHICLE_BOMB_MISSILE, (owner) => { return WeaponVehicleBomb.Create(instance, owner, typeof(WeaponVehicleBombMissileShell)); } }
        };

        /// <summary>
        /// True while any bullet is out of the pool; throws a NullReferenceException if Initialize
        /// has never run.
        /// </summary>
        public static bool BulletsActived
        {

            get
            {
                return instance.activeBullets.Count > 0;
            }
        }

        private List<WeaponBlasterBullet> activeBullets;
        /// <summary>
        /// Free bullets, reused oldest first.
        /// </summary>
        private List<WeaponBlasterBullet> deactivebullets;

        private List<WeaponVehicleBombShell> activebombShells;
        /// <summary>
        /// Free shells grouped by their concrete type, so a request for one shell type never
        /// receives another.
        /// </summary>
        private Dictionary<Type, List<WeaponVehicleBombShell>> deactiveBombShells;

        public static void Initialize()
        {

            // Repeated calls are ignored; AddComponent runs Awake at once, while Start runs later,
            // before the object's first Update.
            if (instance != null)
                return;

            instance = new GameObject("WeaponManager").AddComponent<WeaponManager>();
        }

        public static IWeapon Create(QuestCard owner, int type)
        {

            // Unknown IDs give null, as does any factory whose Create returns null.
            if (!methods.ContainsKey(type) || methods[type] == null)
                return null;

            return methods[type](owner);
        }

        private WeaponLightSaber createLightSaber(QuestCard owner, WeaponLightSaber.SaberType type, params WeaponLightSaber.ColorType[] colors)
        {

            if (colors == null || colors.Length == 0)
                return null;

            // Returns null when the colours are missing or Create returns null.
            WeaponLightSaber saber = WeaponLightSaber.Create(instance, owner, type);
            if (saber == null)
                return null;
            // Colour i goes to blade i, so colour order follows the prefab's renderer order.
            for (int i = 0; i < colors.Length; i++)
            {
             
                saber.SetColor(colors[i], i);
            }

            return saber;
        }

        private WeaponBlasterBullet activateBlasterBullet()
        {

            WeaponBlasterBullet result;

            // An empty free list instantiates a new bullet; otherwise the first free one is
            // reused. Either way it is listed as active and enabled, and the caller must still
            // Activate it.
            if (deactivebullets.Count == 0)
                result = WeaponBlasterBullet.Create(instance);
            else
            {

                result = deactivebullets[0];
                deactivebullets.RemoveAt(0);
            }

            activeBullets.Add(result);
            result.gameObject.SetActive(true);
            return result;
        }
        private WeaponVehicleBombShell activateBombShell(Type type)
        {

            WeaponVehicleBombShell result;

            // Same reuse rule as bullets, but per shell type; a type never returned before has no
            // list yet and gets a new shell.
            if (deactiveBombShells.ContainsKey(type) && deactiveBombShells[type].Count != 0)
            {

                result = deactiveBombShells[type][0];
                deactiveBombShells[type].RemoveAt(0);
            }
            else
                result = WeaponVehicleBombShell.Create(instance, type);

            activebombShells.Add(result);
            result.gameObject.SetActive(true);
            return result;
        }

        private void deactivateBlasterBullet(WeaponBlasterBullet bullet)
        {

            bullet.gameObject.SetActive(false);
            // Passing this satisfies the bullet's non-null manager check, so its isActivate flag
            // is cleared; the Contains check keeps a bullet returned twice from sitting in the
            // free list twice.
            bullet.Deactivate(this);
            activeBullets.Remove(bullet);

            if (!deactivebullets.Contains(bullet))
                deactivebullets.Add(bullet);
        }

        private void deactivateBombShell(WeaponVehicleBombShell bombShell)
        {

            bombShell.gameObject.SetActive(false);
            instance.activebombShells.Remove(bombShell);

            // The runtime type is the key, which matches the Type passed to activateBombShell when
            // shells are requested by their concrete class.
            Type type = bombShell.GetType();
            if (!deactiveBombShells.ContainsKey(type))
                deactiveBombShells.Add(type, new List<WeaponVehicleBombShell>());

            deactiveBombShells[type].Add(bombShell);
        }

        #region
        private void Awake()
        {

            // A second manager destroys itself and leaves instance and its pools untouched.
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

        private void Start()
        {

            // The weapons get both activate and deactivate; bullets and shells only need
            // deactivate to return themselves.
            WeaponBlaster.SetDelegates(instance, activateBlasterBullet, deactivateBlasterBullet);
            WeaponBlasterBullet.SetDelegates(instance, deactivateBlasterBullet);

            WeaponVehicleBomb.SetDelegates(instance, activateBombShell, deactivateBombShell);
            WeaponVehicleBombShell.SetDelegates(instance, deactivateBombShell);
        }

        private void OnDestroy()
        {

            // Only the registered instance clears the field, so Initialize can create a new
            // manager afterwards.
            if (instance == this)
                instance = null;
        }
        #endregion
    }
}
