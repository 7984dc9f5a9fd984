/*
 * Plays a labelled sound through the engine's SoundEngine for the lifetime of a unit. With
 * m_autoPlay set, Start queues a play task delayed by playDelay, and Update runs that task lane
 * every frame without a pause check. The task waits for the engine, the delay and an active sound
 * system before playing. OnDestroy clears pending tasks and stops the sound. A negative fade time
 * means the stored default is used.
 */
using System;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// サウンドルートGameUnitアトリビュートクラス
	/// </summary>
	public class UnitSound : GameUnit
	{
		[Serializable]
		private class SoundData
		{
			[SoundSelector.Label]
			public string label = SoundDefine.LabelString.NON.ToString();

			public float playDelay;

			/// <summary>
			/// -1 is the unset value; play and stop calls that pass a negative time use these
			/// fields instead.
			/// </summary>
			public int fadeInTime = -1;

			public int fadeOutTime = -1;
		}

		private enum TASK_TYPE
		{
			SOUND,
			MAX_NUM
		}

		[SerializeField]
		private SoundData m_mainSoundData = new SoundData();

		[SerializeField]
		private bool m_autoPlay = true;

		private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager(10, 50);

		public UnitSound()
		{
		}

		protected virtual void Start()
		{
			if (m_autoPlay)
			{
				m_taskManager.Add((int)TASK_TYPE.SOUND, Task_Play, m_mainSoundData.playDelay);
			}
		}

		protected override void Update()
		{
			int num = (int)TASK_TYPE.MAX_NUM;
			for (int i = 0; i < num; i++)
			{
				m_taskManager.Execute(i);
			}
		}

		protected override void OnDestroy()
		{
			// Pending play tasks are removed first, so a delayed play cannot start after the stop.
			m_taskManager.RemoveAll();
			FinishSound();
			base.OnDestroy();
		}

		protected virtual bool PlaySound()
		{
			// Passing -1 routes to the stored fade-in time.
			return PlaySound(-1);
		}

		protected virtual bool PlaySound(int fadeInTime)
		{
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			if (soundEngine != null)
			{
				// A negative argument takes the stored default: PlaySound(-1) with fadeInTime 30
				// plays with 30, while PlaySound(10) plays with 10.
				if (fadeInTime < 0)
				{
					fadeInTime = m_mainSoundData.fadeInTime;
				}
				soundEngine.Play(m_mainSoundData.label, fadeInTime);
				return true;
			}
			return false;
		}

		protected virtual void StopSound()
		{
			StopSound(-1);
		}

		protected virtual void StopSound(int fadeOutTime)
		{
			if (ContraGameEngine.GetInstance() == null)
			{
				return;
			}
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			if (soundEngine != null)
			{
				if (fadeOutTime < 0)
				{
					fadeOutTime = m_mainSoundData.fadeOutTime;
				}
				soundEngine.Stop(m_mainSoundData.label, fadeOutTime);
			}
		}

		/// <summary>
		/// Unlike StopSound, this passes the fade time on as given, without substituting the stored
		/// default.
		/// </summary>
		protected virtual void OnPauseSound(int fadeOutTime)
		{
			if (ContraGameEngine.GetInstance() == null)
			{
				return;
			}
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			if (soundEngine != null)
			{
				soundEngine.OnPause(m_mainSoundData.label, fadeOutTime);
			}
		}

		protected virtual void OffPauseSound(int fadeInTime)
		{
			if (ContraGameEngine.GetInstance() == null)
			{
				return;
			}
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			if (soundEngine != null)
			{
				soundEngine.OffPause(m_mainSoundData.label, fadeInTime);
			}
		}

		protected virtual void FinishSound()
		{
			StopSound();
		}

		private bool Task_Play(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			ContraGameEngine contraGameEngine = ContraGameEngine.GetInstance();
			if (contraGameEngine == null)
			{
				return false;
			}
			// playDelay is always boxed as a float here, so the delay check runs even when the
			// delay is 0, and then passes at once.
			if (tParam != null)
			{
				float num = (float)tParam;
				if (fExecSec < num)
				{
					return false;
				}
			}
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			// If the sound system is inactive, the task stays queued and is tried again on the
			// next update.
			if (!soundEngine.IsSystemActive())
			{
				return false;
			}
			PlaySound(-1);
			return true;
		}

		/// <summary>
		/// The stored times only affect later calls that pass a negative time.
		/// </summary>
		public void SetMainSoundFeedTime(int fadeIn, int fadeOut)
		{
			m_mainSoundData.fadeInTime = fadeIn;
			m_mainSoundData.fadeOutTime = fadeOut;
		}

		public void SetMainSoundFeedInTime(int fadeIn)
		{
			m_mainSoundData.fadeInTime = fadeIn;
		}

		public void SetMainSoundFeedOutTime(int fadeOut)
		{
			m_mainSoundData.fadeOutTime = fadeOut;
		}

		public void SetMainSound(string label)
		{
			m_mainSoundData.label = label;
		}

		public string GetMainSound()
		{
			return m_mainSoundData.label;
		}

		protected override void Construct(ContraType.UNIT_TYPE type)
		{
			if (type == ContraType.UNIT_TYPE.NONE)
			{
				type = ContraType.UNIT_TYPE.SOUND;
			}
			base.Construct(type);
		}
	}
}
