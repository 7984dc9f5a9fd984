/*
 * Each frame, follows the objects in m_destroyOrder as they are destroyed and, when they go in
 * array order, enables the secret exit on the owning ExitAreaEvent and removes itself; a
 * destruction out of order removes this object without enabling it.
 */
using UnityEngine;

namespace Contra {
  public class ExitAreaWatchSecret : UnitEventAttribute {
    public GameObject[] m_destroyOrder = {};
    [SoundSelector.LabelAttribute]
    public string m_playSound;
    public int m_playSoundIndex = -1;
    public float m_playSoundDelay = 0f;
    private int m_index = 0;

    override protected void Update()
    {
      if (m_destroyOrder == null || m_destroyOrder.Length <= 0)
	return;

      // Waits while the object at the current index is still alive.
      if (m_index < m_destroyOrder.Length && m_destroyOrder[m_index] != null)
	return;

      // A later entry already gone breaks the order; e.g. with three objects at index 0, entry 1
      // being null destroys this watcher.
      for (int i=(m_index + 1); i < m_destroyOrder.Length; i++) {
	if (m_destroyOrder[i] == null) {
	  // 順序が違うので削除
	  Object.Destroy(this.gameObject);
	  return;
	}
      }

      // The sound plays when the entry at m_playSoundIndex is found destroyed; the default -1
      // never matches.
      if (m_playSound != SoundDefine.LabelString.NON && m_index == m_playSoundIndex && m_index < m_destroyOrder.Length) {
	ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
	SoundEngine soundEngine = gameEngine.GetSoundEngine();
	soundEngine.Play(m_playSound, m_playSoundDelay);
      }

      if (m_index < m_destroyOrder.Length)
	m_index++;
      if (m_index < m_destroyOrder.Length) {
	return;
      }

      ExitAreaEvent evt = GetExitAreaEvent();
      if (evt == null)
	return;

      evt.EnableSecretExitArea();

      Object.Destroy(this.gameObject);
    }

    public ExitAreaEvent GetExitAreaEvent()
    {
      UnitEvent evt = GetUnitEvent();
      if (evt == null)
	return null;

      ExitAreaEvent exitEvt = evt as ExitAreaEvent;
      if (exitEvt == null)
	return null;

      return exitEvt;
    }
  }
} // end of namespace Contra
