/*
 * Plays m_label on the sound engine each time the event receives the OnEventPop message; other
 * messages are ignored.
 */
using UnityEngine;

namespace Contra {
  public class PlayEnemyPopSound : UnitEventAttribute {
    [SoundSelector.LabelAttribute]
    public string m_label = SoundDefine.LabelString.NON;

    public PlayEnemyPopSound()
    {
    }

    public override void OnEventMessage(string message, object obj)
    {
      if (message == "OnEventPop") {
	var s = ContraGameEngine.GetInstance().GetSoundEngine();
	if (s != null) {
	  s.Play(m_label);
	}
      }
    }
  }
}
