/*
 * Event that only waits: it finishes once the accumulated frame time reaches m_waitTime seconds.
 */
using UnityEngine;

namespace Contra
{
	public class EmptyEvent : DirectionalUnitEventBase
	{
		public float m_waitTime;

		private float m_time;

		protected override void OnEventUpdate()
		{
			m_time += Time.deltaTime;
			if (!(m_time < m_waitTime))
			{
				FinishEvent();
			}
		}
	}
}
