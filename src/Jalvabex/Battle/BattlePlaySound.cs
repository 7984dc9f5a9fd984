/*
 * Plays a sound by label through USnd.AudioManager, passing -1.0 as the second argument.
 */
using UnityEngine;

namespace Jalvabex.Battle {
	public class BattlePlaySound : MonoBehaviour {
		public void Play(string label) {
			USnd.AudioManager.Play(label, -1.0f);
		}
	}
}
