/*
 * Fires once the watched GameObject is destroyed, because Unity's overloaded equality reports a
 * destroyed object as null. If nothing was assigned at Start, it never fires.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## ＵｎｉｔＥｖｅｎｔが解放されたタイミングでトリガーします
##
*/
public class WaitOtherEventTrigger : UnitEventAttribute
{
    // インスペクター
    public GameObject m_eventForWait = null;
    
    // Ｐｒｉｖａｔｅ
    bool m_hasEventForWait  = false;

    void Start()
    {
        m_hasEventForWait = null != m_eventForWait;
    }

    public override bool CheckStart()
    {
        if (m_hasEventForWait && null == m_eventForWait) return true;
        return false;
    }
}
} // namespace Contra
