/*
 * Starts a screen fade-in over m_fadeInTime when the event starts, or stops any fade if the time
 * is zero or less.
 */
using UnityEngine;

namespace Contra {
  public class FadeIn : UnitEventAttribute {
    public float m_fadeInTime = 1.0f;

    public FadeIn()
    {
    }

    public override void OnEventStarted()
    {
      if (m_fadeInTime > 0.0f) {
	ScreenFade.FadeIn(m_fadeInTime);
      } else {
	ScreenFade.StopFade();
      }
    }
  }
}
