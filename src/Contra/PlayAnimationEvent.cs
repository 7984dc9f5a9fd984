/*
 * On start, applies the configured trigger, integer, float and bool parameters to the target's
 * Animator and plays an optional sound. Each update then finishes the event after m_waitDuration,
 * or at once if the target is gone. m_isFinished keeps FinishEvent to a single call.
 */
using UnityEngine;

namespace Contra
{
    /// <summary>
    /// UnitEvent派生クラス：アニメーション開始
    /// </summary>
	public class PlayAnimationEvent : DirectionalUnitEventBase
	{
		[System.Serializable]
		public class ParamInfo
		{
			public ParamType m_type;
			public string m_key;
			public string m_value;
		}

		public enum ParamType
		{
			Trigger = 0,
			Integer,
			Float,
			Bool,
		}

		public GameObject m_targetObject;
		public ParamInfo[] m_parameters = new ParamInfo[]{};
		/// <summary>
		/// Values below 0.001 disable the timed finish, leaving only the missing-target finish.
		/// </summary>
		public float m_waitDuration = 5f;

		[SoundSelector.Label]
		public string m_playSound;

		private float m_time = 0f;
		private bool m_isFinished = false;

		protected override void OnEventStarted()
		{
			SetParameters(m_targetObject, m_parameters);

            // The NON label means no sound is played.
            if(m_playSound != SoundDefine.LabelString.NON )
            {
                ContraGameEngine engine = ContraGameEngine.GetInstance();
                SoundEngine soundEngine = engine.GetSoundEngine();
                soundEngine.Play(m_playSound, 0f, -1);
            }
		}

		protected override void OnEventUpdate()
		{
			if(m_waitDuration >= 0.001f)
			{
				m_time += Time.deltaTime;
				if(m_time >= m_waitDuration && m_isFinished == false)
				{
					m_isFinished = true;
					FinishEvent();
				}
			}

			// Destroyed targets compare equal to null in Unity, so this also finishes the event
			// when the target is destroyed.
			if(m_targetObject == null && m_isFinished == false)
			{
				m_isFinished = true;
				FinishEvent();
			}
		}

		protected void SetParameters(GameObject gobj, params ParamInfo[] parameters)
		{
			if(gobj == null)
			{
				return;
			}
			Animator animator = gobj.GetComponent<Animator>();
			if(animator == null)
			{
				// Without an Animator, no parameters are applied, though the event still finishes
				// on its timer.
				Debug.LogError("GameObject '" + gobj.name + "' has no Animator Component.");
				return;
			}

			foreach(ParamInfo param in parameters)
			{
				switch(param.m_type)
				{
				case ParamType.Trigger:
					animator.SetTrigger(param.m_key);
					break;
				case ParamType.Integer:
					// Values are stored as strings and parsed here; int.Parse, float.Parse and
					// bool.Parse throw on text they cannot read.
					animator.SetInteger(param.m_key, int.Parse(param.m_value));
					break;
				case ParamType.Float:
					animator.SetFloat(param.m_key, float.Parse(param.m_value));
					break;
				case ParamType.Bool:
					animator.SetBool(param.m_key, bool.Parse(param.m_value));
					break;
				default:
					break;
				}
			}
		}
	}
}
