/*
 * When the event starts, this sets every listed GameObject active or inactive according to
 * m_isActivate.
 */
using UnityEngine;

namespace Contra
{
	public class ActivateObjects : UnitEventAttribute
	{
		public bool m_isActivate;
		public GameObject[] m_gameObjects = new GameObject[]{};

		public override void OnEventStarted()
		{
			foreach(GameObject go in m_gameObjects)
			{
				go.SetActive(m_isActivate);
			}
		}
	}
}
