/*
 * A pickup that switches the player to the spread gun when touched while the player stands on the
 * ground without jumping. It shows the equip effect at the player's core point before destroying
 * itself.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    // スプレッドガンアイテム.
    public class SpreadGunItem : Item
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
            SetEquipEffect(Item.EFFECT.SPREAD_GUN);

            InitializeFinished();
        }
        
        // ユニットの接触.
        public override void OnUnitCollisionStay2D(UnitCollisionData colData)
        {
            // Stay callbacks keep arriving until Destroy takes effect at the end of the frame, so
            // this flag makes the pickup happen only once.
            if(m_isFinished) return;
            
            // プレイヤーの場合処理.
            if(colData.hitUnitCol.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER)
            {
                Player player = ContraGameEngine.GetCommonWork().Player;
                Player.StatusData statusData = player.GetPlayerStatus();
                if(player != null)
                {
                    // There is no pickup while the player is jumping or off the ground; the item
                    // then waits for a later frame of contact.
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
                        player.SetWeapon(Player.WEAPON_TYPE.SPREAD);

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
