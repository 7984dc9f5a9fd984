/*
 * Plays its sound whenever it enters a unit collision whose main object has the GROUND unit type.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    public class GroundInpactSound : UnitSound
    {
        #region Functions
        // 初期化.
        protected override void Start()
        {
        }
        
        // 地面に接触したら音を鳴らす.
        public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
        {
            ContraType.UNIT_TYPE type = GameUnit.GetGameObjectUnitType(colData.hitUnitCol.GetUnitMainObject());
            if (type == ContraType.UNIT_TYPE.GROUND)
            {
                PlaySound();
            }
        }
        #endregion
    }
}
