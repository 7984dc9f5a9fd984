/*
 * Fades out the current background music when the event starts, then after m_playStartTime of
 * update time starts the m_label track with a fade-in.
 */
using UnityEngine;

namespace Contra {
  public class ChangeBGM : UnitEventAttribute
  {
    [SoundSelector.LabelAttribute]
    public string m_label = SoundDefine.LabelString.NON;
    public int m_fadeOutTime = 300;
    public int m_playStartTime = 100;
    public int m_fadeInTime = 100;

    private float m_time = 0f;
    private bool m_isPlayed = false;

    public override void OnEventStarted()
    {
      var player = ContraGameEngine.GetCommonWork().BgmPlayer;
      if (player != null) {
	player.StopBGM(m_fadeOutTime);
      }
      m_time = 0f;
    }

    public override void OnEventUpdate()
    {
      if (m_isPlayed)
	return;

      m_time += Time.deltaTime;
      // Times are in milliseconds, so the default 100 waits for 0.1 s of accumulated deltaTime.
      if (m_time < m_playStartTime/1000f)
	return;

      // Marked played before the label check, so a NON label ends the updates without starting any
      // music.
      m_isPlayed = true;

      if (m_label == SoundDefine.LabelString.NON)
	return;

      var player = ContraGameEngine.GetCommonWork().BgmPlayer;
      if (player != null) {
	player.StartBGM(m_label, m_fadeInTime);
      }
    }
  }
}
