/*
 * Reports start only after OnSceneBlockMoveIn has set m_isMovedIn, and when started turns on the
 * player position filter of the current 3D area if there is one.
 */
using UnityEngine;

namespace Contra {
  public class EnterSceneBlockTrigger : UnitEventAttribute {
    private bool m_isMovedIn;

    public EnterSceneBlockTrigger() {
    }

    // カメラ位置で発生するイベントタイプのみに適用できる実装
    public override bool CheckStart()
    {
      return m_isMovedIn;
    }

    public override void OnEventStarted()
    {
      ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
      GameLevelFlow gameFlow = gameEngine.GetGameLevelFlow();
      Player3DArea area = gameFlow.GetNowPlayer3DArea();
      if (area != null) {
	area.SetPlayerPositionFilterEnable(true);
      }
    }

    private void OnSceneBlockMoveIn()
    {
      m_isMovedIn = true;
    }
  }
}
