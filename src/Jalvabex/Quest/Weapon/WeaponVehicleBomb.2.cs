/*
 * Fires pooled shells rather than striking directly: Create instantiates the vehicle-bomb prefab
 * and stores the owner and a shell type. Play fetches a shell of that type through the delegate
 * WeaponManager registered and activates it for the card owner's character.
 */
using System;

using UnityEngine;

namespace JALVABEX.Quest.Weapon
{
    public class WeaponVehicleBomb : MonoBehaviour, IWeapon
    {

        private const string RESOURCE_VEHICLE_BOMB = "Prefab/Quest/Weapon/VehicleBomb";

        private static Func<Type, WeaponVehicleBombShell> activateBombShell;
        private static Action<WeaponVehicleBombShell> deactivateBombShell;

        #region プロパティ

        public string DamagedEffectState
        {

            get
            {
                return null;
            }
        }

        #endregion

        private Type bombShellType;

        private QuestCard owner;

        public static WeaponVehicleBomb Create(WeaponManager mgr, QuestCard owner, Type bombShellType)
        {

            // Returns null for a null manager, an owner equal to the Player or Enemy object, or a
            // type not derived from WeaponVehicleBombShell, which includes a null type.
            if (mgr == null || owner == QuestManager.Player || owner == QuestManager.Enemy || !typeof(WeaponVehicleBombShell).IsAssignableFrom(bombShellType))
                return null;

            GameObject obj = Instantiate(Resources.Load<GameObject>(RESOURCE_VEHICLE_BOMB), Vector3.zero, Quaternion.identity) as GameObject;
            WeaponVehicleBomb result = obj.GetComponent<WeaponVehicleBomb>();
            result.bombShellType = bombShellType;
            result.owner = owner;
            return result;
        }

        public static void SetDelegates(WeaponManager mgr, Func<Type, WeaponVehicleBombShell> activateBombShellDelegate, Action<WeaponVehicleBombShell> deactivateBombShellDelegate)
        {

            if (mgr == null)
                return;

            activateBombShell = activateBombShellDelegate;
            deactivateBombShell = deactivateBombShellDelegate;
        }

        public void AttackCard(QuestCard opp, float bias)
        {

            if (!opp.ExistsOnStage)
                return;

            opp.OnHit(owner, bias);
        }

        public void DamageCharacter()
        {
            return;
        }

        public void Play()
        {

            // Needs SetDelegates to have run, which WeaponManager does in Start; every call takes
            // a new shell from the pool.
            WeaponVehicleBombShell shell = activateBombShell(bombShellType);
            shell.Activate(owner.Owner);
        }
    }
}
