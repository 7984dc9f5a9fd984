/*
 * Loads a prefab from the configured asset bundle path when the event starts and instantiates it
 * at this event's position. The event finishes once that instance is gone.
 */
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// UnitEvent派生クラス：プレハブポップ
	/// </summary>
	public class PrefabPopEvent : UnitEvent
	{
		public string m_assetBundlePath;
		public string m_prefabName;
		public float m_destroyDuration;

		private float m_time = 0f;

		private GameObject m_gameObject = null;
		private bool m_isFinished = false;

		protected override void OnEventStarted()
		{
			PathFactory pathFactory = new PathFactory(m_assetBundlePath);
			LORBERIA.ResourceManager rm = ContraGameEngine.GetInstance().GetResourceManager();
			GameObject prefab = rm.Load(pathFactory.GetPath("Prefab", m_prefabName), null) as GameObject;
			m_gameObject = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
		}

		protected override void OnEventUpdate()
		{
			m_time += Time.deltaTime;
			// A duration below 0.001 means this event never destroys the instance itself, and it
			// then finishes only if something else destroys it.
			if(m_destroyDuration >= 0.001f && m_time >= m_destroyDuration && m_gameObject != null) 
			{
				Destroy(m_gameObject);
				m_gameObject = null;
			}

			if(m_gameObject == null && m_isFinished == false)
			{
				m_isFinished = true;
				FinishEvent();
			}
		}
	}
}
