/*
 * Lets the event start only when the level flow's difficulty string equals HARD, and otherwise
 * destroys the object holding the unit's DirectionalUnitEventBase.
 */
using System;
using UnityEngine;

namespace Contra
{

  public class IsHardOnly : UnitEventAttribute
  {
    public override bool CheckStart()
    {
      GameLevelFlow gameFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();

      // The difficulty is compared against the enum member's name as a string.
      bool result = (gameFlow.GetDifficulty() == ContraType.STAGE_DIFFICULT.HARD.ToString());

      if (!result) {
	// イベントオブジェクトの削除
	DirectionalUnitEventBase dir = GetUnitMainObject().GetComponent<DirectionalUnitEventBase>();
	UnityEngine.Object.Destroy(dir.gameObject);
      }

      return result;
    }
  }
}
