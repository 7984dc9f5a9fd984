/*
 * When this event finishes, it starts the UnitEvent on otherEventObject. Nothing happens if that
 * object is unset or has no UnitEvent component.
 */
using UnityEngine;

namespace Contra
{
    /// <summary>
    /// UnitEventAttribute派生クラス：他のイベントをアクティブに変更
    /// </summary>
    public class ActivateOtherEvent : UnitEventAttribute
    {
        public GameObject otherEventObject;

        public override void OnEventFinish()
        {
            if(otherEventObject == null)
            {
                return;
            }

            UnitEvent ue = otherEventObject.GetComponent<UnitEvent>();
            if(ue != null)
            {
                ue.StartEvent();
            }
        }
    }
}
