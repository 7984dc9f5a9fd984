/*
 * Holds the pod's effect particle systems and objects, with one public method per effect that
 * plays it; each takes an int argument it does not read. Launcher activates a GameObject instead
 * of playing a particle system. AutoStop waits until a particle system is no longer alive or no
 * longer active in the hierarchy, then deactivates its object.
 */
using UnityEngine;
using System.Collections;

namespace Jalvabex.Podrace
{
	public class PodracePod : MonoBehaviour
	{
		public ParticleSystem PodRecover;
		public ParticleSystem PodShield;
		public ParticleSystem PodReflexBoost;
		public ParticleSystem PodSmoke;
		public ParticleSystem PodDamage;
		public ParticleSystem PodBigDamage;
		public ParticleSystem PodMine;
		public ParticleSystem PodDamageShield;
		public ParticleSystem PodDamageDead;
		public ParticleSystem PodDustCollision;
		public GameObject PodLauncher;
		public ParticleSystem PodFire;
		public ParticleSystem PodDebris;

		// こっからModule
		public GameObject PodThrow;
		public GameObject PodAttack;
		// こっからModule

		public void PlaySound(string label)
		{
			print(label);
		}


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


		public void Recover(int intParam)
		{
			PodRecover.Play ();
		}

		public void Shield(int intParam)
		{
			PodShield.Play ();
		}

		public void ReflexBoost(int intParam)
		{
			PodReflexBoost.Play ();
		}

		public void Smoke(int intParam)
		{
			//ちょっと気になるのでパス
		}

		public void Damage(int intParam)
		{
			PodDamage.Play ();
		}

		public void BigDamage(int intParam)
		{
			PodBigDamage.Play ();
		}

		public void Mine(int intParam)
		{
			PodMine.Play ();
		}

		public void DamageShield(int intParam)
		{
			PodDamageShield.Play ();
		}

		public void Dead(int intParam)
		{
			PodDamageDead.Play ();
		}

		public void DustCollision(int intParam)
		{
			PodDustCollision.Play ();
		}

		/// <summary>
		/// Turns on the launcher object rather than playing particles.
		/// </summary>
		public void Launcher(int intParam)
		{
			PodLauncher.SetActive (true);
		}

		public void Fire(int intParam)
		{
			PodFire.Play ();
		}

		public void Debris(int intParam)
		{
			PodDebris.Play ();
		}

		private void onDestoroy(int intParam)
		{
		}

		private void SetExplosion(int intParam)
		{
		}
	}
}
