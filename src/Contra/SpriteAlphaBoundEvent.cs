/*
 * Fades a set of sprites while the player stands in this event's trigger area. Collisions with the
 * player's foot collider toggle an inside flag, send enter or exit messages and can lock level
 * progress. Each update moves a blend factor toward the flag and applies the blended alpha.
 */
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// ある範囲に入ったらスプライトのアルファが変化するUnitEvent
	/// </summary>
    public class SpriteAlphaBoundEvent : UnitEvent
    {
        public SpriteRenderer[] m_spriteRenderers = new SpriteRenderer[]{};		// 透明処理をかけるスプライト

        public float m_alphaEnter = 0f;				// 範囲内でのアルファ値
        public float m_alphaExit = 1f;					// 範囲外でのアルファ値
        public float m_alphaSpeed = 0.02f;				// アルファ変化量
        public bool m_lockProgress = false;				// LevelPlayer上の進行をロックフラグ
        
        /// <summary>
        /// Blend factor from 0, which gives m_alphaExit, to 1, which gives m_alphaEnter.
        /// </summary>
        private float m_alphaT = 0f;
        private bool m_isEnter = false;
        
        public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
        {
            base.OnUnitCollisionEnter2D(colData);
            // Only this event's trigger collider touching a foot collider owned by a player
            // counts; other contacts reach the base class only.
            if (colData.myUnitCol is TriggerCollision 
                && colData.hitUnitCol is FootCollision)
            {
                FootCollision fc = (FootCollision)colData.hitUnitCol;
                if(fc.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER)
                {
                    SendEventMessage("OnSpriteAlphaBoundEnter", this);
                    m_isEnter = true;
                    if(m_lockProgress == true)
                    {
                        ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
                        GameLevelFlow glf = ge.GetGameLevelFlow();
                        LORBERIA.LevelPlayer levelPlayer = glf.GetLevelPlayer();
                        // The lock is set on enter and cleared on exit, and only while
                        // m_lockProgress is on.
                        levelPlayer.SetLockProgressEnd(true);
                    }
                }
            }
        }
        
        public override void OnUnitCollisionExit2D(UnitCollisionData colData)
        {
            base.OnUnitCollisionExit2D(colData);
            if (colData.myUnitCol is TriggerCollision
                && colData.hitUnitCol is FootCollision)
            {
                FootCollision fc = (FootCollision)colData.hitUnitCol;
                if(fc.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER)
                {
                    m_isEnter = false;
                    SendEventMessage("OnSpriteAlphaBoundExit", this);
                    if(m_lockProgress == true)
                    {
                        ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
                        GameLevelFlow glf = ge.GetGameLevelFlow();
                        LORBERIA.LevelPlayer levelPlayer = glf.GetLevelPlayer();
                        levelPlayer.SetLockProgressEnd(false);
                    }
                }
            }
        }
        
        protected override void OnEventUpdate()
        {
            // Steps by a fixed amount per frame, not per second, so at 0.02 a full change takes 50
            // frames. With the default alphas, a factor of 0.5 gives alpha 0.5.
            m_alphaT += m_alphaSpeed * (m_isEnter ? 1f : -1f);
            m_alphaT = Mathf.Clamp(m_alphaT, 0, 1);
            
            float alpha = Mathf.Lerp(m_alphaExit, m_alphaEnter, m_alphaT);
            foreach (SpriteRenderer render in m_spriteRenderers)
            {
                if (render == null)
				{
                    continue;
                }

                // Color is a struct, so the modified copy must be written back for the change to
                // apply.
                Color color = render.color;
                color.a = alpha;
                render.color = color;
            }


        }
    }
}
