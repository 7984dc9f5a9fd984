/*
 * Spawns an explosion once on a damaged unit, then keeps emitting smoke for as long as all of its
 * renderers are shown. Work runs through a task manager with one lane per TASK_TYPE. Update drains
 * the INITIALIZE lane first, then, when not paused, runs the EXPLOSION and SMOKE lanes each frame.
 * Initialization loads both prefabs from the common bundle, caches the graphics renderers and
 * queues the later tasks. In the SMOKE lane, a 0.3 second wait comes before the smoke task, which
 * never ends.
 */
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// 破壊エフェクトクラス
	/// </summary>
	public class DamageEffect : UnitEffect
	{
		private class PrefabData
		{
			public GameObject prefabExplosionEffect;

			public GameObject prefabSmokeEffect;
		}

		private enum TASK_TYPE
		{
			INITIALIZE,
			EXPLOSION,
			SMOKE,
			MAX_NUM
		}

		/// <summary>
		/// Renderers under the unit's graphics object, cached at initialization; no smoke is
		/// spawned while any of them is disabled.
		/// </summary>
		private Renderer[] m_rendererList;

		private PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");

		private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager(10, 50);

		private PrefabData m_prefabData = new PrefabData();

		protected override void Awake()
		{
			base.Awake();
			m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize, null);
		}

		protected override void Update()
		{
			// Returning here keeps the other lanes from running before the prefabs and renderers
			// are set up.
			if (!m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE))
			{
				m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
				return;
			}
			if (IsPause())
			{
				return;
			}
			int num = (int)TASK_TYPE.MAX_NUM;
			// Starts at 1 to skip the INITIALIZE lane, which is handled above.
			for (int i = 1; i < num; i++)
			{
				m_taskManager.Execute(i);
			}
		}

		private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			if (ContraGameEngine.GetInstance() == null)
			{
				// With no engine yet this returns false, so the task stays queued and is tried
				// again on a later update.
				return false;
			}
			LORBERIA.ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager();
			m_prefabData.prefabExplosionEffect = (resourceManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust01")) as GameObject);
			m_prefabData.prefabSmokeEffect = (resourceManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "damage_smoke01")) as GameObject);
			GameObject unitGraphics2DObject = GetUnitGraphics2DObject();
			m_rendererList = unitGraphics2DObject.GetComponentsInChildren<Renderer>();
			m_taskManager.Add((int)TASK_TYPE.EXPLOSION, Task_Explosion, null);
			m_taskManager.Add((int)TASK_TYPE.SMOKE, Task_Wait, 0.3f);
			m_taskManager.Add((int)TASK_TYPE.SMOKE, Task_Smoke, null);
			InitializeFinished();
			return true;
		}

		private bool IsAllGraphicEnable()
		{
			Renderer[] rendererList = m_rendererList;
			foreach (Renderer renderer in rendererList)
			{
				if (!renderer.enabled)
				{
					return false;
				}
			}
			return true;
		}

		private bool Task_Explosion(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			if (m_prefabData.prefabExplosionEffect == null)
			{
				return true;
			}
			Instantiate2D(m_prefabData.prefabExplosionEffect, base.transform.position);
			return true;
		}

		private bool Task_Smoke(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			if (m_prefabData.prefabSmokeEffect == null)
			{
				return true;
			}
			if (!IsAllGraphicEnable())
			{
				return false;
			}
			// Because the smoke task never finishes, this spawns one puff whenever the execution
			// count is a multiple of 20.
			if (nExecNum % 20 == 0)
			{
				Instantiate2D(m_prefabData.prefabSmokeEffect, base.transform.position);
			}
			return false;
		}

		private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			float num = (float)tParam;
			if (fExecSec < num)
			{
				return false;
			}
			return true;
		}
	}
}
