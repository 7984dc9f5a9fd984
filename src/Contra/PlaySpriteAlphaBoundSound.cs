/*
 * Plays m_enterSound or m_exitSound when the event receives the sprite alpha bound enter or exit
 * message; with m_isPlayOnce set, only the first of either plays.
 */
using UnityEngine;

namespace Contra {
  public class PlaySpriteAlphaBoundSound : UnitEventAttribute {
    public bool m_isPlayOnce = true;
    [SoundSelector.LabelAttribute]
    public string m_enterSound = SoundDefine.LabelString.NON;
    [SoundSelector.LabelAttribute]
    public string m_exitSound = SoundDefine.LabelString.NON;

    private bool m_isPlayed;

    public PlaySpriteAlphaBoundSound()
    {
    }

    public override void OnEventMessage(string message, object obj)
    {
      if (m_isPlayOnce && m_isPlayed) {
	return;
      }

      if (message == "OnSpriteAlphaBoundEnter") {
	var s = ContraGameEngine.GetInstance().GetSoundEngine();
	if (s != null) {
	  s.Play(m_enterSound);
	  // The flag is set only when a sound engine existed, so a message without one does not use up
	  // the single play.
	  m_isPlayed = true;
	}
      } else if (message == "OnSpriteAlphaBoundExit") {
	var s = ContraGameEngine.GetInstance().GetSoundEngine();
	if (s != null) {
	  s.Play(m_exitSound);
	  m_isPlayed = true;
	}
      }
    }
  }
}
