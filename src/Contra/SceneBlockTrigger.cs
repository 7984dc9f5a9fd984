/*
 * Lets a unit event run only in chosen scene blocks: CheckStart always passes, and CheckActive
 * filters on the current block.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## シーンブロック条件トリガー
##
*/
public class SceneBlockTrigger : UnitEventAttribute
{
    public LORBERIA.SceneBlock[] m_whiteList = new LORBERIA.SceneBlock[0];
    public LORBERIA.SceneBlock[] m_blackList = new LORBERIA.SceneBlock[0];

    protected void Start()
    {
		GameObject gameObj = GetUnitMainObject();
		if (null != gameObj) {
			// Detaches the main object from its parent so it becomes a scene root.
			gameObj.transform.parent = null;
		}
    }

    public override bool CheckStart()
    {
        return true;
    }

    public override bool CheckActive()
    {
        var gameLevelFlow	= ContraGameEngine.GetInstance().GetGameLevelFlow();
        var sceneBlock		= gameLevelFlow.GetLevelPlayer().GetCurrentSceneBlock();
		
		// An empty white list or black list imposes no limit. With white list [A, B] and black
		// list [B], only block A passes.
		if (0 < m_whiteList.Length) {
			int index = System.Array.IndexOf(m_whiteList, sceneBlock);
			if (index < 0) return false;
		}
		if (0 < m_blackList.Length) {
			int index = System.Array.IndexOf(m_blackList, sceneBlock);
			if (0 <= index) return false;
		}
        return true;
    }
}
} // namespace Contra
