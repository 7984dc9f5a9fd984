/*
 * Waits m_waitTime seconds, then starts a screen fade lasting m_fadeOutTime and finishes once the
 * fade ends. A fade time of zero or less finishes right after the wait.
 */
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// フェードアウトを始めて、完了までするもの
	/// </summary>
	public class FadeOutEvent : DirectionalUnitEventBase
	{
		public float m_waitTime = 2f;

		public float m_fadeOutTime = 2f;

		private bool isFadeOutStarted = false;

        protected override void OnEventUpdate()
		{
			if(isFadeOutStarted == false)
			{
				// Counts down the public field itself.
				m_waitTime -= Time.deltaTime;
				if(m_waitTime > 0f)
				{
					return;
				}

				if(m_fadeOutTime > 0f)
				{
					isFadeOutStarted = true;
					ScreenFade.FadeOut(m_fadeOutTime);
					return;
				}

				FinishEvent();
				return;
			}

			if(ScreenFade.IsFade() == true)
			{
				return;
			}

			FinishEvent();
		}
	}
}
