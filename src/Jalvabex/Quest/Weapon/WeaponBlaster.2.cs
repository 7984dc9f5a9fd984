/*
 * Gives a card a blaster that fires pooled bullets drawn and returned through static delegates set
 * by SetDelegates. AttackCard records each bullet's target and bias, and when the bullet arrives
 * onAttackCard links it to that target and calls OnHit. DestroyBullet and ReflectBullet then act
 * on the bullet linked to a target and drop the link. DamageCharacter fires at the opposing
 * character and, on impact, subtracts the owner's cost from its life.
 */
using JALVABEX.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.Quest.Weapon
{
    public class WeaponBlaster : MonoBehaviour, IWeapon
    {
        const string RESOURCE_BLASTER = "Prefab/Quest/Weapon/Blaster";

        /// <summary>
        /// Shared by every blaster; SetDelegates must run before any attack or damage call draws a
        /// bullet.
        /// </summary>
        static Func<WeaponBlasterBullet> activateBullet = null;
        static Action<WeaponBlasterBullet> deactivateBullet = null;

        QuestCard owner = null;
        /// <summary>
        /// allBullets maps each fired bullet to its target and bias; hitBullets maps a target to
        /// the bullet that last reached it, or null until one arrives.
        /// </summary>
        Dictionary<WeaponBlasterBullet, KeyValuePair<QuestCard, float>> allBullets = null;
        Dictionary<QuestCard, WeaponBlasterBullet> hitBullets = null;
        WeaponBlasterBullet.ColorType bulletColor;

        public string DamagedEffectState
        {
            get
            {
                return "BlasterHit01";
            }
        }

        public static WeaponBlaster Create(WeaponManager mgr, QuestCard owner, WeaponBlasterBullet.ColorType bulletColor)
        {
            // Returns null without a manager or when the owner is one of the two characters, so
            // only cards get a blaster.
            if(mgr == null || owner == QuestManager.Player || owner == QuestManager.Enemy)
            {
                return null;
            }

            var weaponBlaster = (Instantiate(Resources.Load<GameObject>(RESOURCE_BLASTER)) as GameObject).GetComponent<WeaponBlaster>();
            weaponBlaster.allBullets = new Dictionary<WeaponBlasterBullet, KeyValuePair<QuestCard, float>>();
            weaponBlaster.hitBullets = new Dictionary<QuestCard, WeaponBlasterBullet>();
            weaponBlaster.bulletColor = bulletColor;
            weaponBlaster.owner = owner;
            return weaponBlaster;
        }

        public static void SetDelegates(WeaponManager mgr, Func<WeaponBlasterBullet> activateBulletDelegate, Action<WeaponBlasterBullet> deactivateBulletDelegate)
        {
            if(mgr == null)
            {
                return;
            }

            activateBullet = activateBulletDelegate;
            deactivateBullet = deactivateBulletDelegate;
        }

        public void AttackCard(QuestCard opp, float bias)
        {
            var bullet = activateBullet();
            bullet.Activate(owner.PositionCardBody, opp.PositionCardBody, bulletColor, onAttackCard);
            QuestSound.PlaySound(QuestSound.LABEL_BLASTER);

            // Pooled bullets are reused, so an existing entry is overwritten with the new target.
            if (!allBullets.ContainsKey(bullet))
            {
                allBullets.Add(bullet, new KeyValuePair<QuestCard, float>(opp, bias));
            }
            else
            {
                allBullets[bullet] = new KeyValuePair<QuestCard, float>(opp, bias);
            }

            // The target is registered with no bullet; onAttackCard fills it in on impact.
            if (!hitBullets.ContainsKey(opp))
            {
                hitBullets.Add(opp, null);
            }
        }

        void onAttackCard(WeaponBlasterBullet bullet)
        {
            // The bullet isn't returned to the pool here; DestroyBullet or ReflectBullet handles
            // it later.
            hitBullets[allBullets[bullet].Key] = bullet;
            allBullets[bullet].Key.OnHit(owner, allBullets[bullet].Value);
        }

        public void DamageCharacter()
        {
            var bullet = activateBullet();
            var targetPosition = owner.PositionCardBody;
            // The shot keeps the card's x and y but takes the depth of the opposing character's
            // anchor.
            targetPosition.z = owner.Owner == QuestManager.Player ? 
                QuestManager.Stage.PositionAnchorEnemy.z : 
                QuestManager.Stage.PositionAnchorPlayer.z;
            bullet.Activate(owner.PositionCardBody, targetPosition, bulletColor, onDamageCharacter);
            QuestSound.PlaySound(QuestSound.LABEL_BLASTER);
        }

        void onDamageCharacter(WeaponBlasterBullet bullet)
        {
            var targetChar = owner.Owner == QuestManager.Player ? QuestManager.Enemy : QuestManager.Player;
            QuestManager.Stage.PlayExplosion(bullet.transform.position);
            // The damage equals the owner's cost.
            targetChar.Life -= owner.Cost;
            QuestSound.PlaySound(targetChar == QuestManager.Player ?
                QuestSound.LABEL_PLAYER_DAMAGE :
                QuestSound.LABEL_ENEMY_DAMAGE);
            deactivateBullet(bullet);
        }

        public void DestroyBullet(QuestCard opp)
        {
            // Nothing happens until a bullet has reached this target; the entry is then removed,
            // so a second call does nothing.
            if (!hitBullets.ContainsKey(opp) || hitBullets[opp] == null)
            {
                return;
            }

            var hitBullet = hitBullets[opp];
            hitBullets.Remove(opp);
            deactivateBullet(hitBullet);
        }

        public void ReflectBullet(QuestCard opp)
        {
            if (!hitBullets.ContainsKey(opp) || hitBullets[opp] == null)
            {
                return;
            }
            var hitBullet = hitBullets[opp];
            hitBullets.Remove(opp);
            // The bullet is reflected rather than returned to the pool.
            hitBullet.Reflect();
            QuestSound.PlaySound(QuestSound.LABEL_REFLECT);
        }
    }
}
