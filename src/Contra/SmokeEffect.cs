/*
 * Spawns a smoke puff that drifts and fades out, then destroys itself. Initialization is retried
 * until the engine exists. It gives the object a Rigidbody2D with slight negative gravity, starts
 * a fade-out and queues one random sideways push. It also queues a timed SYSTEM lane that waits,
 * fades again, waits and deletes the object. Update runs the INITIALIZE lane until it is empty,
 * then the other lanes when not paused.
 */
using System;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// 煙エフェクトクラス
	/// 平行移動しつつフェードアウトする
	/// </summary>
	public class SmokeEffect : UnitEffect
	{
		private enum TASK_TYPE
		{
			INITIALIZE,
			SYSTEM,
			ADD_FORCE,
			MAX_NUM
		}

		[SerializeField]
		private float m_effectTime = 2f;

		private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager(10, 50);

		protected override void Awake()
		{
			m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize, null);
		}

		protected override void Update()
		{
			base.Update();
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
			for (int i = 1; i < num; i++)
			{
				m_taskManager.Execute(i);
			}
		}

		protected override bool SetupComponent()
		{
			base.SetupComponent();
			if (base.gameObject.GetComponent<Rigidbody2D>() == null)
			{
				base.gameObject.AddComponent<Rigidbody2D>();
			}
			// A negative gravity scale makes the body rise slowly, and the drag damps the initial
			// push.
			base.GetComponent<Rigidbody2D>().gravityScale = -0.1f;
			base.GetComponent<Rigidbody2D>().drag = 1f;
			return true;
		}

		private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			if (ContraGameEngine.GetInstance() == null)
			{
				return false;
			}
			SetupComponent();
			SystemEffect.StartFadeEffect(base.gameObject, FadeEffect.FADE_TYPE.FADE_OUT, m_effectTime);
			// Random sideways force between -50 and 50, applied once and passed as a Vector2 task
			// parameter.
			float x = UnityEngine.Random.Range(-50f, 50f);
			m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, Task_AddForce, new Vector2(x, 0f));
			// With m_effectTime 2, the lane waits about 1.33 s, starts a 0.67 s fade, waits 0.67
			// s, then destroys the object, about 2 s in all.
			float num = m_effectTime / 3f;
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Wait, m_effectTime - num);
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_FadeOut, num);
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Wait, num);
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Delete, null);
			InitializeFinished();
			return true;
		}

		private bool Task_AddForce(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Anything other than a boxed Vector2 is ignored and the task ends.
			if (tParam == null || !(tParam is Vector2))
			{
				return true;
			}
			base.GetComponent<Rigidbody2D>().AddForce((Vector2)tParam);
			return true;
		}

		private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// tParam must be a boxed float, because unboxing any other type throws.
			float num = (float)tParam;
			if (fExecSec < num)
			{
				return false;
			}
			return true;
		}

		private bool Task_FadeOut(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			float fadeTime = (float)tParam;
			SystemEffect.StartFadeEffect(base.gameObject, FadeEffect.FADE_TYPE.FADE_OUT, fadeTime);
			return true;
		}

		private bool Task_Delete(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return true;
		}
	}
}
