/*
 * Always allows start, but reports active only after the level player has stayed in the same scene
 * block in the Next state for m_waitTime seconds; any block change or other state resets the
 * timer.
 */
using UnityEngine;

namespace Contra {
  public class IdleTrigger : UnitEventAttribute {
    public float m_waitTime = 10.0f;
    private float m_timer;
    private LORBERIA.SceneBlock m_currentSceneBlock = null;

    public IdleTrigger()
    {
    }

    // カメラ位置で発火するイベントに有効
    public override bool CheckStart()
    {
      return true;
    }

    public override bool CheckActive()
    {
      LORBERIA.LevelPlayer player = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
      LORBERIA.SceneBlock block = player.GetCurrentSceneBlock();
      LORBERIA.LevelPlayer.SceneBlockState state = player.GetCurrentSceneBlockState();

      if (block != m_currentSceneBlock || state != LORBERIA.LevelPlayer.SceneBlockState.Next) {
	m_currentSceneBlock = block;
	m_timer = 0f;
	return false;
      }

      // The timer counts only while below the wait, so the first true comes on the call after it
      // reaches m_waitTime.
      if (m_timer < m_waitTime) {
	m_timer += Time.deltaTime;
	return false;
      }

      return true;
    }
  }
}
