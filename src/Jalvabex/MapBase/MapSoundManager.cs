/*
 * Plays labelled sounds through USnd.AudioManager: immediately, after a fixed or random delay, or
 * repeatedly at an interval. The delayed and looping versions are iterators and do nothing until
 * something drives them, such as StartCoroutine.
 */
using UnityEngine;
using System.Collections;

namespace Jalvabex.MapBase
{
	public class MapSoundManager : MonoBehaviour
	{
		public void Initialize()
		{
		}

		public void Finalize()
		{
		}

		public static void Play(string label)
		{
			USnd.AudioManager.Play(label, -1f);
		}

		public static IEnumerator PlaySoundAsync(string label, float time, bool randomize = false)
		{
			float t = randomize ? Random.Range(0f, time) : time;
			yield return new WaitForSeconds(t);

			Play(label);
		}


		public static IEnumerator PlayLoop(string label, float time, int limit = -1)
		{
			int count = 0;
			// -1 means effectively unlimited, capped at 9999999 plays.
			limit = limit == -1 ? 9999999 : limit;


			while (count++ < limit)
			{
				Play(label);
				yield return new WaitForSeconds(time);
			}
		}
	}
}
