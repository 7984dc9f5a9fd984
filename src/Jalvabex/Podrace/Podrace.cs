/*
 * Waits a frame, then waits until the particle system stops living or leaves the active hierarchy,
 * then logs and deactivates its object.
 */
using UnityEngine;
using System.Collections;

namespace Jalvabex.Podrace
{
	public class Podrace : MonoBehaviour
	{
		IEnumerator AutoStop(ParticleSystem particle)
		{
			yield return 0;

			while(particle.IsAlive() && particle.gameObject.activeInHierarchy)
			{
				yield return 0;
			}

			Debug.Log("AUTO STOP");
			particle.gameObject.SetActive(false);
		}
	}
}
