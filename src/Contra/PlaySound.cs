/*
 * Plays the m_label sound once when the event starts, if the game engine has a sound engine.
 */
using UnityEngine;

namespace Contra {
  public class PlaySound : UnitEventAttribute {
    [SoundSelector.LabelAttribute]
    public string m_label = SoundDefine.LabelString.NON;

    public PlaySound()
    {
    }

    public override void OnEventStarted()
    {
      var s = ContraGameEngine.GetInstance().GetSoundEngine();
      if (s != null) {
	s.Play(m_label);
      }
    }
  }
}
