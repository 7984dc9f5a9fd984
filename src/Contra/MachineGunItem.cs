/*
 * A pickup that gives the player the machine gun when touched while the player is on the ground
 * and not jumping. It spawns the equip effect at the player's core point, switches the weapon and
 * destroys itself.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    // マシンガンアイテム.
    public class MachineGunItem : Item
    {
        #region Variables
        // ========================================.
        // 変数.
        // ========================================.
        // 終了フラグ.
        private bool m_isFinished = false;
        #endregion
        
        #region Functions
        // 初期化.
        private void Start()
        {
            // 装備エフェクトプレハブ設定.
            SetEquipEffect(Item.EFFECT.MACHINE_GUN);

            InitializeFinished();
        }
        
        // ユニットの接触.
        public override void OnUnitCollisionStay2D(UnitCollisionData colData)
        {
            // Destroy only removes the object at the end of the frame, so this flag stops any Stay
            // callbacks in the meantime from equipping again.
            if(m_isFinished) return;
            
            // プレイヤーの場合処理.
            if(colData.hitUnitCol.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER)
            {
                Player player = ContraGameEngine.GetCommonWork().Player;
                Player.StatusData statusData = player.GetPlayerStatus();
                if(player != null)
                {
                    // A player who is jumping or off the ground gets nothing, and the item stays
                    // for a later frame of contact.
                    if(player.GetPlayerStatus().isJump == false && player.GetPlayerStatus().isGround == true)
                    {
                        // エフェクトプレハブ.
                        GameObject effect = GetEquipEffect();
                        if(effect != null)
                        {
                            // 生成.
                            player.InstantiateChild2D(effect, statusData.corePoint.transform.position);
                        }

                        // 装備.
                        player.SetWeapon(Player.WEAPON_TYPE.MACHINEGUN);

                        // 消す.
                        Destroy(gameObject);

                        // 終了.
                        m_isFinished = true;
                    }
                }
            }
        }
        #endregion
    }
}
