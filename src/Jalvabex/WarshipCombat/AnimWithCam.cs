/*
 * Drives battle effects for two sides, with most methods taking a 1-based side number that indexes
 * player as intParam - 1. Each effect plays or hides particle systems and sounds, then moves the
 * background planet animator into a bg_ state. Each bg_ state also switches the speed-star
 * particles, swaps the idle and moving mob vehicle sets, and shows or hides the background laser.
 * The charge effects Recover, TLaserCg, LaserCg and SheldCg pass their particle to AutoStop, which
 * deactivates it after it has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.WarshipCombat
{
    public class AnimWithCam : MonoBehaviour
    {
        [SerializeField]
        public Player[] player;
        public GameObject BgPlanet;
        /// <summary>
        /// Speed-star particles per side, indexed like player.
        /// </summary>
        public ParticleSystem[] BgSpeedStar;
        public ParticleSystem BgLaser;

        public Animator animator;

        /// <summary>
        /// Serializable so the per-side effect references can be assigned in the Inspector.
        /// </summary>
        [System.Serializable]
        public struct Player
        {
            public ParticleSystem EffRecover;
            public ParticleSystem TLaserCg;
            public ParticleSystem LaserCg;
            public ParticleSystem SheldCg;
            public ParticleSystem TLaserAttack;
            public ParticleSystem TShield;
            public ParticleSystem LaserAttack;
            public List<ParticleSystem> PodList;
            public ParticleSystem EffSmokeExplosion;
            public ParticleSystem[] EffSmoke;
            public ParticleSystem[] EffExplosion;
            public ParticleSystem EffShield;
            public ParticleSystem EffTLaserDamage;
            public List<WarshipCombatPlayer.Vehicle> VehicleList;
            public ParticleSystem EffVehicleLaser;
            public ParticleSystem EffVehicleExplosion;
            public GameObject[] MobVehicles;
            public GameObject[] MobVehiclesMove;
        }

        public void PlaySound(string label)
        {
            USnd.AudioManager.Play(label);
        }

        /// <summary>
        /// Waits one frame first so a particle just started by Play has time to become alive. It
        /// then polls every frame until no particles are alive or something else has deactivated
        /// the object, for example a call with flag false. Finally it deactivates the object.
        /// </summary>
        private IEnumerator AutoStop(ParticleSystem particle)
        {
            yield return 0;

            while (particle.IsAlive() && particle.gameObject.activeInHierarchy)
            {
                yield return 0;
            }

            Debug.Log("AUTO STOP");

            particle.gameObject.SetActive(false);
        }

        /// <summary>
        /// With flag false the effect is only hidden and nothing else runs. Otherwise the sound
        /// plays and the object is activated before Play, because a particle on an inactive object
        /// does not play. The background then returns to idle and AutoStop hides the effect once it
        /// is done. TLaserCg, LaserCg and SheldCg follow the same steps with their own particle and
        /// sound.
        /// </summary>
        public void Recover(int intParam, bool flag = true)
        {
            if (!flag)
            {
                player[intParam - 1].EffRecover.gameObject.SetActive(false);

                return;
            }

            WarshipCombatBattleSound.Play("se_knt_recover");
            player[intParam - 1].EffRecover.gameObject.SetActive(true);
            player[intParam - 1].EffRecover.Play();
            bg_idle();

            StartCoroutine(AutoStop(player[intParam - 1].EffRecover));
        }

        public void TLaserCg(int intParam, bool flag = true)
        {
            if (!flag)
            {
                player[intParam - 1].TLaserCg.gameObject.SetActive(false);

                return;
            }

            WarshipCombatBattleSound.Play("se_knt_main_battery");
            player[intParam - 1].TLaserCg.gameObject.SetActive(true);
            player[intParam - 1].TLaserCg.Play();
            bg_idle();

            StartCoroutine(AutoStop(player[intParam - 1].TLaserCg));
        }

        public void LaserCg(int intParam, bool flag = true)
        {
            if (!flag)
            {
                player[intParam - 1].LaserCg.gameObject.SetActive(false);

                return;
            }

            Debug.Log("LaserCg Play");
            WarshipCombatBattleSound.Play("se_knt_main_battery");
            player[intParam - 1].LaserCg.gameObject.SetActive(true);
            player[intParam - 1].LaserCg.Play();
            bg_idle();

            StartCoroutine(AutoStop(player[intParam - 1].LaserCg));
        }

        public void SheldCg(int intParam, bool flag = true)
        {
            if (!flag)
            {
                player[intParam - 1].SheldCg.gameObject.SetActive(false);

                return;
            }

            WarshipCombatBattleSound.Play("se_knt_shield");
            player[intParam - 1].SheldCg.gameObject.SetActive(true);
            player[intParam - 1].SheldCg.Play();
            bg_idle();

            StartCoroutine(AutoStop(player[intParam - 1].SheldCg));
        }
		public void SetBgLaser (bool flag)
		{
            if (flag)
            {
                BgLaser.gameObject.SetActive(true);
            }
            else
            {
                BgLaser.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Moves the background to the fast state for side 1 or 2, then starts each pod particle in
        /// list order, 0.15 seconds apart; with four pods the last one starts 0.45 seconds after
        /// the first.
        /// </summary>
        private IEnumerator SetBoardingShip(int intParam)
        {

            if (intParam == 1)
            {
                bg_left_ft();
            }
            if (intParam == 2)
            {
                bg_right_ft();
            }


            foreach (ParticleSystem particle in player[intParam - 1].PodList)
            {
                particle.gameObject.SetActive(true);
                particle.Play();
                yield return new WaitForSeconds(0.15f);
            }


        }

        public void SmokeExplosion(int intParam)
        {
            player[intParam - 1].EffSmokeExplosion.Play();
            bg_idle();
        }

        /// <summary>
        /// Each vehicle gets a random idle index from 0 to 3, because integer Random.Range excludes
        /// its upper bound of 4, and restarts its VehicleSet state before the background goes to
        /// the fast state.
        /// </summary>
        private void VehicleSet(int intParam)
        {
            foreach (WarshipCombatPlayer.Vehicle vehicle in player[intParam - 1].VehicleList)
            {
                vehicle.animator.gameObject.SetActive(true);
                int index = UnityEngine.Random.Range(0, 4);
                vehicle.animator.SetInteger("IdleIndex", index);
                vehicle.animator.Play("VehicleSet");
            }

            if (intParam == 1)
            {
                bg_left_ft();
            }
            if (intParam == 2)
            {
                bg_right_ft();
            }
        }

        private void VehicleIdle(int intParam)
        {
            foreach (WarshipCombatPlayer.Vehicle vehicle in player[intParam - 1].VehicleList)
            {
                vehicle.animator.Play("VehicleIdle0");
            }
        }

        /// <summary>
        /// Killed vehicles are skipped. Each remaining vehicle fires its child EffLaser at once,
        /// while its gun sound waits a random 0 to 0.5 seconds, so the sounds of several vehicles
        /// are spread out.
        /// </summary>
        private void VehicleFire(int intParam)
        {
            foreach (WarshipCombatPlayer.Vehicle vehicle in player[intParam - 1].VehicleList)
            {
                if (vehicle.isKilled) continue;

                vehicle.animator.transform.FindChild("EffLaser").GetComponent<ParticleSystem>().Play();
                StartCoroutine(WarshipCombatBattleUtil.WaitMethod(UnityEngine.Random.Range(0f, 0.5f), () =>
                  {
                      WarshipCombatBattleSound.Play("se_quest_attack_gun_2");
                  }));
            }
        }

        private void VehicleExplosion(int intParam)
        {
            // Read once so every vehicle in this call uses the same value, even though each
            // explosion runs later.
            bool isAll = animator.GetBool("isVehicleExplosionAll");

            foreach (WarshipCombatPlayer.Vehicle vehicle in player[intParam - 1].VehicleList)
            {
                vehicleEffectExplosion(vehicle, isAll);
            }
        }

        /// <summary>
        /// After a random delay of up to 1 second, plays the vehicle's child EffExplosion with a
        /// sound. A cloaked vehicle explodes only when isAll is true, and a vehicle without that
        /// child does nothing.
        /// </summary>
        private void vehicleEffectExplosion(WarshipCombatPlayer.Vehicle vehicle, bool isAll)
        {
            StartCoroutine(WarshipCombatBattleUtil.WaitMethod(UnityEngine.Random.Range(0f, 1f), () =>
            {
                var effect = vehicle.animator.transform.FindChild("EffExplosion");
                if (effect != null)
                {
                    if (isAll || !vehicle.isCloak)
                    {
                        effect.GetComponent<ParticleSystem>().Play();
                        WarshipCombatBattleSound.Play("se_battle_explosion");
                    }
                }
            }));
        }

        /// <summary>
        /// Side 1 turns the background left and side 2 turns it right. AttackLaser uses the same
        /// mapping, while AttackTLaser, TShield and TDamage use the opposite one.
        /// </summary>
        private void VehicleShipAttack(int intParam)
        {
            foreach (WarshipCombatPlayer.Vehicle vehicle in player[intParam - 1].VehicleList)
            {
                vehicle.animator.Play("VehicleShipAttack");
            }

            if (intParam == 1)
            {
                bg_left();
            }


            if (intParam == 2)
            {
                bg_right();
            }
        }

        private void AttackTLaser(int intParam)
        {

            if (intParam == 1)
            {
                bg_right();
            }


            if (intParam == 2)
            {
                bg_left();
            }

        }

        public void TShield(int intParam)
        {
            Debug.Log("<color=lime>TSHIELD " + intParam + "</color>");
            player[intParam - 1].TShield.Play();

            if (intParam == 1)
            {
                bg_right();
            }
            if (intParam == 2)
            {
                bg_left();

            }
        }

        public void TDamage(int intParam)
        {
            player[intParam - 1].EffTLaserDamage.gameObject.SetActive(true);
            player[intParam - 1].EffTLaserDamage.Play();

            if (intParam == 1)
            {
                bg_right();

            }
            if (intParam == 2)
            {
                bg_left();
            }
        }

        private void AttackLaser(int intParam)
        {

            // LaserAttack may be unset; then only the particle is skipped and the background still
            // moves.
            if (player[intParam - 1].LaserAttack != null)
            {
                player[intParam - 1].LaserAttack.Play();
            }

            if (intParam == 1)
            {
                bg_left();
            }


            if (intParam == 2)
            {
                bg_right();
            }
        }

		/// <summary>
		/// Always plays EffExplosion[1], so each side needs at least two explosion particles.
		/// </summary>
		public void Explosion(int intParam)
		{
			WarshipCombatBattleManager.Instance.wcTurnAction.Shake ();
			player[intParam - 1].EffExplosion[1].Play();
			WarshipCombatBattleSound.Play("se_battle_explosion");
			bg_idle();
		}

		/// <summary>
		/// scale is 1-based and capped at index 2: scale 1 plays [0], scale 2 plays [1], and scale
		/// 5 plays [2]. scale must be at least 1, and EffExplosion needs as many entries as the
		/// largest index used.
		/// </summary>
		public void ExplosionScript(int index, int scale)
		{
			WarshipCombatBattleManager.Instance.wcTurnAction.Shake ();
			int maxIndex = 2;
			player [index - 1].EffExplosion [Mathf.Min(scale - 1, maxIndex)].Play ();
			WarshipCombatBattleSound.Play("se_battle_explosion");
			bg_idle();
		}

        /// <summary>
        /// The slow states bg_idle, bg_left and bg_right stop both speed stars, which shows the
        /// idle mob vehicles of both sides, and show the background laser.
        /// </summary>
        public void bg_idle()
        {
            BgPlanet.GetComponent<Animator>().CrossFade("Idle", 10f);
            UnSetSpeedStar(1);
            UnSetSpeedStar(2);
            SetBgLaser(true);
        }

        private void bg_left()
        {

            BgPlanet.GetComponent<Animator>().CrossFade("Left", 10f);
            UnSetSpeedStar(1);
            UnSetSpeedStar(2);
            SetBgLaser(true);
        }

        private void bg_right()
        {

            BgPlanet.GetComponent<Animator>().CrossFade("Right", 10f);
            UnSetSpeedStar(1);
            UnSetSpeedStar(2);
            SetBgLaser(true);
        }

        /// <summary>
        /// The fast states run speed stars and moving mob vehicles only for the acting side, reset
        /// the other side to idle, and hide the background laser.
        /// </summary>
        private void bg_left_ft()
        {

            BgPlanet.GetComponent<Animator>().CrossFade("LeftFast", 10f);
            SetSpeedStar(1);
            UnSetSpeedStar(2);
            SetBgLaser(false);
        }

        private void bg_right_ft()
        {

            BgPlanet.GetComponent<Animator>().CrossFade("RightFast", 10f);
            SetSpeedStar(2);
            UnSetSpeedStar(1);
            SetBgLaser(false);
        }

        private void onDestoroy(int intParam)
        {

        }

        private void SetExplosion(int intParam)
        {
        }

		/// <summary>
		/// Every smoke particle is stopped first, so at most one level plays. scale is 0-based:
		/// scale 1 plays EffSmoke[1], and an out-of-range scale such as -1 leaves every smoke
		/// stopped.
		/// </summary>
		public void SetSmoke(int intParam, int scale)
		{
			foreach (ParticleSystem particle in player[intParam - 1].EffSmoke) {
				particle.Stop ();
			}
			Debug.Log ("SET SMOKE " + intParam + " " + scale);
			if (0 <= scale && scale < player[intParam - 1].EffSmoke.Length)
				player [intParam - 1].EffSmoke [scale].Play ();
			else {
				foreach (ParticleSystem particle in player[intParam - 1].EffSmoke) {
					particle.Stop ();
				}
			}
		}

        public void SetShield(int intParam)
        {
            player[intParam - 1].EffShield.Play();
        }

        public void SetSpeedStar(int intParam)
        {
            BgSpeedStar[intParam - 1].Play();
            SetMobVehicles(player[intParam - 1], true);
        }

        public void UnSetSpeedStar(int intParam)
        {
            BgSpeedStar[intParam - 1].Stop();
            SetMobVehicles(player[intParam - 1], false);
        }

        /// <summary>
        /// The struct parameter is a copy, but its arrays refer to the same scene objects, so
        /// SetActive still changes them. The two sets are always opposite: isMove true shows
        /// MobVehiclesMove and hides MobVehicles.
        /// </summary>
        private void SetMobVehicles(Player player, bool isMove)
        {
            foreach(GameObject go in player.MobVehicles)
            {
                go.SetActive(!isMove);
            }

            foreach (GameObject go in player.MobVehiclesMove)
            {
                go.SetActive(isMove);
            }
        }

        //Anim Test
        private static void ats()
        {
            WarshipCombatBattleSound.Play("se_quest_attack_gun_2");
        }
    }
}
