/*
 * Fires pooled bullets from the owning card at an opposing card or toward the opposing side, and
 * applies the hit when a bullet reports that it reached its target. Bullets are taken from the
 * pool and returned to it through static delegates, and SetDelegates must install those delegates
 * before any shot. allBullets keeps each bullet's target and bias. hitBullets maps a target to the
 * bullet that reached it, so DestroyBullet or ReflectBullet can act on that bullet later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Quest.Weapon
{
    public class WeaponBlaster : MonoBehaviour, IWeapon
    {
        private const string RESOURCE_BLASTER = "Prefab/Quest/Weapon/Blaster";

        private QuestCard owner;
        private Dictionary<WeaponBlasterBullet, KeyValuePair<QuestCard, float>> allBullets;
        /// <summary>
        /// Holds a null placeholder from the moment of firing until onAttackCard stores the bullet
        /// that reached the card.
        /// </summary>
        private Dictionary<QuestCard, WeaponBlasterBullet> hitBullets;
        private WeaponBlasterBullet.ColorType bulletColor;
        /// <summary>
        /// Shared by every blaster; both are null until SetDelegates runs.
        /// </summary>
        private static Func<WeaponBlasterBullet> activateBullet;
        private static Action<WeaponBlasterBullet> deactivateBullet;
        public string DamagedEffectState
        {
            get
            {
                return "BlasterHit01";
            }
        }
        
        public static WeaponBlaster Create(WeaponManager mgr, QuestCard owner, WeaponBlasterBullet.ColorType bulletColor)
        {
            // Returns null when no manager is given or when the owner equals the game manager's
            // Player or Enemy.
            if (mgr == null || owner == QuestGameManager.Instance.Player || owner == QuestGameManager.Instance.Enemy)
            {
                return null;
            }

            WeaponBlaster weapon = Instantiate(Resources.Load<GameObject>(RESOURCE_BLASTER)).GetComponent<WeaponBlaster>();
            weapon.allBullets = new Dictionary<WeaponBlasterBullet, KeyValuePair<QuestCard, float>>();
            weapon.hitBullets = new Dictionary<QuestCard, WeaponBlasterBullet>();
            weapon.bulletColor = bulletColor;
            weapon.owner = owner;
            return weapon;
        }

        public static void SetDelegates(WeaponManager mgr, Func<WeaponBlasterBullet> activateBulletDelegate, Action<WeaponBlasterBullet> deactivateBulletDelegate)
        {
            if (mgr == null)
            {
                return;
            }

            activateBullet = activateBulletDelegate;
            deactivateBullet = deactivateBulletDelegate;
        }

        public void AttackCard(QuestCard opp, float bias)
        {
            WeaponBlasterBullet bullet = activateBullet();
            bullet.Activate(owner.PositionCardBody, opp.PositionCardBody, bulletColor, onAttackCard);
            QuestSound.PlaySound("se_battle_gun_fire");

            // A bullet reused from the pool may already be a key here, so its target and bias are
            // replaced rather than added again.
            if (!allBullets.ContainsKey(bullet))
            {
                allBullets.Add(bullet, new KeyValuePair<QuestCard, float>(opp, bias));
            }
            else
            {
                allBullets[bullet] = new KeyValuePair<QuestCard, float>(opp, bias);
            }

            if (!hitBullets.ContainsKey(opp))
            {
                hitBullets.Add(opp, null);
            }
        }

        public void DamageCharacter()
        {
            WeaponBlasterBullet bullet = activateBullet();
            Vector3 destPos = owner.PositionCardBody;
            // Only z moves to the opposing anchor, so the bullet flies straight along z from the
            // card's body position.
            destPos.z = owner.Owner == QuestGameManager.Instance.Player
                ? QuestGameManager.Instance.Stage.PositionAnchorEnemy.z
                : QuestGameManager.Instance.Stage.PositionAnchorPlayer.z;

            bullet.Activate(owner.PositionCardBody, destPos, bulletColor, onDamageCharacter);
            QuestSound.PlaySound("se_battle_gun_fire");
        }

        public void DestroyBullet(QuestCard opp)
        {
            // Nothing happens while the entry is missing or is still the null placeholder.
            if (!hitBullets.ContainsKey(opp) || hitBullets[opp] == null)
            {
                return;
            }

            WeaponBlasterBullet bullet = hitBullets[opp];
            hitBullets.Remove(opp);
            deactivateBullet(bullet);
        }

        public void ReflectBullet(QuestCard opp)
        {
            if (!hitBullets.ContainsKey(opp) || hitBullets[opp] == null)
            {
                return;
            }

            WeaponBlasterBullet bullet = hitBullets[opp];
            hitBullets.Remove(opp);
            // The entry is removed first, so a later DestroyBullet for this card finds nothing;
            // the bullet then flies on until its lifetime ends.
            bullet.Reflect();
            QuestSound.PlaySound("se_battle_lightsaber_swing");
        }

        private void onAttackCard(WeaponBlasterBullet bullet)
        {
            hitBullets[allBullets[bullet].Key] = bullet;
            allBullets[bullet].Key.OnHit(owner, allBullets[bullet].Value);
        }

        private void onDamageCharacter(WeaponBlasterBullet bullet)
        {
            QuestCharacter target = owner.Owner == QuestGameManager.Instance.Player
                ? QuestGameManager.Instance.Enemy
                : QuestGameManager.Instance.Player;

            QuestGameManager.Instance.Stage.PlayExplosion(bullet.transform.position);
            // Damage is owner.Damage when OverrideDamage is set; otherwise it is the rarity
            // coefficient raised ten percent per evolution, so coefficient 100 at evolution 2
            // gives 120.
            target.Life -= owner.OverrideDamage ? owner.Damage : owner.Owner.LifeAttackCoefficients[owner.Rarity] * (1.0f + 0.1f * owner.Evolution);
            QuestSound.PlaySound(target == QuestGameManager.Instance.Player ? "se_battle_attack" : "se_battle_boss_gun_critical");
            // This bullet goes straight back to the pool, whereas a card-attack bullet waits for
            // DestroyBullet, ReflectBullet or its own lifetime.
            deactivateBullet(bullet);
        }
    }
}
