/*
 * When a body collision enters this object's trigger, sends the configured action name to the
 * Character on the hit unit's main object, passing m_parameter only when it is not empty; a
 * missing receiver is ignored.
 */
using UnityEngine;

namespace Contra {
	public class EnemyAIEvent : UnitEvent {
		public string m_actionName;
		public string m_parameter;
		
		public override void OnUnitCollisionEnter2D(UnitCollisionData colData) {
			base.OnUnitCollisionEnter2D(colData);

			if (colData.myUnitCol is TriggerCollision && colData.hitUnitCol is BodyCollision) {
				GameObject gobj = colData.hitUnitCol.GetUnitMainObject();
				if (gobj == null) {
					return;
				}
				Character c = gobj.GetComponent<Character>();
				if (string.IsNullOrEmpty(m_parameter)) {
					c.SendMessage(m_actionName, SendMessageOptions.DontRequireReceiver);
				}
				else {
					c.SendMessage(m_actionName, m_parameter, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
