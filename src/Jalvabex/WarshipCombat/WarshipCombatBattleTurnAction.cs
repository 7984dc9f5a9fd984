/*
 * Plays back a precomputed warship battle turn by turn from the string-keyed values in
 * WarshipCombatBattleParams.VariableDic, turning each turn's effect name into camera animations,
 * effects, sounds and UI updates. Initialize must run first: it binds effect names to coroutine
 * methods, reads smoke thresholds, counts the scripted turns and works out the final result before
 * any turn plays. For each turn, Execute first runs the cleanup the previous turn left in
 * nextTurnAction. It then starts the coroutine for the turn's effect, which calls the UI manager's
 * ExecuteTurn and, after a delay, sets the game manager's IsTurnEnd flag so the next turn can
 * begin. Several actions read the keys of turn plus one to stage the opponent's shield or
 * explosion while the attack still plays, and helper methods handle ship sinking, vehicle
 * destruction and smoke levels from hp.
 */
namespace Jalvabex.WarshipCombat
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Must sit on an active GameObject, because every action runs as a coroutine through
    /// StartCoroutine and Unity stops those coroutines when the object is deactivated.
    /// </summary>
    public class WarshipCombatBattleTurnAction : MonoBehaviour
    {
        /// <summary>
        /// Serialized, so it shows in the Inspector, but Initialize overwrites it through
        /// getResult, and showResult hands it to the UI on the last turn.
        /// </summary>
        [SerializeField]
        private GameResult gameResult;
        /// <summary>
        /// Signature shared by every entry in turnActionDic: the acting player, the other side, and
        /// the turn number used to build VariableDic keys.
        /// </summary>
        private delegate IEnumerator TurnAction(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn);

        /// <summary>
        /// Camera shake amplitude passed to iTween as x and y, with shakeCameraTime as its duration
        /// in seconds; the canvas values below shake CanvasObj the same way with their own
        /// amplitude.
        /// </summary>
        private readonly float shakeCameraX = 0.5f;    //振れ幅
        private readonly float shakeCameraY = 0.4f;
        private readonly float shakeCameraTime = 1.0f;   //振れる時間

        private readonly float shakeCanvasX = 10.0f;
        private readonly float shakeCanvasY = 10.0f;
        private readonly float shakeCanvasTime = 1.0f;

        private readonly float DestroyVehicleWaitTime;
        private readonly float DestroyVehicleWaitTimeRatio;

        /// <summary>
        /// Target of the second shake in Shake, so the UI shakes together with the camera.
        /// </summary>
        public GameObject CanvasObj;
        public Animator CameraAnim;   //カメラに設定されているAnimation
        /// <summary>
        /// Fetched from CameraAnim's GameObject in Initialize; the actions call it to switch
        /// lasers, shields, explosions and smoke on for each side and off again.
        /// </summary>
        private AnimWithCam animWithCam;   //カメラに設定されている

        /// <summary>
        /// ターンアクションの辞書
        /// アニメーション名に対応するターンアクションメソッドを検索
        /// </summary>
        private static Dictionary<string, TurnAction> turnActionDic;
        private Dictionary<string, string> animationNameDic;  //アニメーションデータのアニメーション名を入力し、プレファブ用のアニメーション名を取得


        /// <summary>
        /// 黒煙が出る値
        /// </summary>
        private int[] smokeThreshold;

        /// <summary>
        /// Seen from player 1: getResult gives Lose when player 1's ship breaks, Win when player
        /// 2's does, Draw when both break and None when neither does.
        /// </summary>
        public enum GameResult
        {
            Win,
            Lose,
            Draw,
            None
        }

        /// <summary>
        /// Number of scripted turns, counted in Initialize; Execute and showResult compare the
        /// current turn against it.
        /// </summary>
        public int SumTurnNum;   //ターン数

        /// <summary>
        /// 黒煙ポイント
        /// </summary>
        private readonly int[] smokeThresholdDefault = new int[] { 50, 30, 10 };
        /// <summary>
        /// 黒煙出る数
        /// </summary>
        private readonly int SmokeScale = 3;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Clears any cleanup left from an earlier battle, so the first Execute does not run
            // it.
            this.nextTurnAction = null;

            //animWithCamを初期化
            this.animWithCam = this.CameraAnim.GetComponent<AnimWithCam>();

            //ターンアクション辞書を初期化
            turnActionDic = new Dictionary<string, TurnAction>();
            // The keys are the possible values of turnN_effect; Execute throws
            // KeyNotFoundException for an effect name not listed here. Because turnActionDic is
            // static, all instances share it, and its delegates are bound to whichever instance
            // called Initialize last.
            turnActionDic.Add("power_up", this.powerUp);
            turnActionDic.Add("recover", this.recover);
            turnActionDic.Add("shield", this.shield);
            turnActionDic.Add("attack_near", this.attackNear);
            turnActionDic.Add("deffence_near", this.deffenceNear);
            turnActionDic.Add("attack_vehicle", this.attackVehicle);
            turnActionDic.Add("attack_vehicle_dogfight", this.attackVehicleDogFight);
            turnActionDic.Add("deffence_vehicle_dogfight", this.deffenceVehicleDogFight);
            turnActionDic.Add("deffence_vehicle", this.deffenceVehicle);
            turnActionDic.Add("attack_approach_vehicle", this.attackApproachVehicle);
            turnActionDic.Add("deffence_approach_vehicle", this.deffenceApproachVehicle);
            turnActionDic.Add("attack_main", this.attackMain);
            turnActionDic.Add("deffence_main", this.deffenceMain);

            // One threshold per smoke level. smokeThresholdDefault must hold at least SmokeScale
            // values, or the fallback index goes out of range. The keys are numbered from 1, so
            // smoke_flag_param1 fills index 0.
            this.smokeThreshold = new int[SmokeScale];
            for (int i = 0; i < SmokeScale; i++)
            {
                //xmlを読み込んで、値があったら上書き、その他はdefaultで参照
                if (WarshipCombatBattleParams.VariableDic.Contains("smoke_flag_param" + (i + 1)))
                {
                    // The stored value is converted through its string form, so a value that is
                    // not an integer makes Convert.ToInt32 throw FormatException.
                    smokeThreshold[i] = System.Convert.ToInt32(WarshipCombatBattleParams.VariableDic["smoke_flag_param" + (i + 1)].ToString());
                }
                else
                {
                    smokeThreshold[i] = this.smokeThresholdDefault[i];
                }
            }

            // Counts consecutive turnK_player keys starting at turn1. With keys for turns 1 to 4,
            // the loop stops at 5 and the decrement leaves 4; with no turn1_player key, the result
            // is 0. A gap ends the count, so turns after a missing number are not counted.
            this.SumTurnNum = 1;
            while (WarshipCombatBattleParams.VariableDic.Contains("turn" + this.SumTurnNum + "_player"))
            {
                this.SumTurnNum++;
            }
            this.SumTurnNum--;

            // Reads SumTurnNum, so it must stay after the count.
            getResult();

        }

        /// <summary>
        /// Called once per turn with the acting player first. It returns right after starting
        /// coroutines; the turn's presentation runs over later frames and ends when a coroutine
        /// sets IsTurnEnd.
        /// </summary>
        public void Execute(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var dic = WarshipCombatBattleParams.VariableDic;
            var effect = string.Empty;

            // Runs the cleanup stored by the previous turn's action, such as switching off a
            // charge effect or resetting the laser cannon, before this turn's effects start.
            // Clearing it afterwards keeps it from running twice.
            if (nextTurnAction != null)
            {
                nextTurnAction();
                nextTurnAction = null;
            }

            if (dic.Contains("turn" + turn + "_effect"))
            {
                effect = dic["turn" + turn + "_effect"].ToString();
                // Player index 1 passes true to the gauge group switch and any other index passes
                // false; then the effect name picks the coroutine from turnActionDic.
                Debug.Log("<color=lime>TURN " + turn + " player: " + player.index + " " + effect + "</color>");
                //UIを開始
                WarshipCombatBattleManager.Instance.wcUiManager.SwitchGaugeGroup(player.index == 1 ? true : false);
                this.StartCoroutine(turnActionDic[effect](player, enemy, turn));

            }
            else
            {
                // Turns without an effect: a battle of exactly one scripted turn gets the opening
                // camera sweep, while longer battles only show the acting side's idle camera and
                // end the turn after 1 second.
                if(this.SumTurnNum == 1)
                {
                    this.StartCoroutine(encount(player, enemy, turn));

                }
                else
                {
                    this.CameraAnim.Play("CameraWarshipIdle" + player.index);
                    WarshipCombatBattleManager.Instance.wcUiManager.SwitchGaugeGroup(player.index == 1 ? true : false);
                    WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);
                    this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(1, () => {
                        WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
                    }));
                }
            }

            // Runs on every turn but only starts the result display when turn equals SumTurnNum.
            // It starts it right away, so the result runs alongside the last turn's coroutine
            // rather than after it.
            showResult(turn);
        }
        /// <summary>
        /// Opening sequence: shows gauge group false, plays CameraWarshipStart, and ends the turn
        /// through WaitAnimation on the acting side's idle animation with 0.2.
        /// </summary>
        private IEnumerator encount(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            WarshipCombatBattleManager.Instance.wcUiManager.SwitchGaugeGroup(false);

            var animName = "CameraWarshipStart";
            this.CameraAnim.Play(animName);

            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            animName = "CameraWarshipIdle" + player.index;
            this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.2f, () =>
                {
                    Debug.Log("turn end " + turn);

                    WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
                }));

            yield return 0;
        }

        /// <summary>
        /// Charge action, with the same pattern as recover and shield. Rebind resets the Animator
        /// before it crossfades into the acting side's charge camera over 0.2. The effect switches
        /// on now and switches off only when the next Execute runs nextTurnAction.
        /// </summary>
        private IEnumerator powerUp(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            Debug.Log("POWER UP " + player.index + "⇒" + enemy.index);
            var animName = "CameraWarshipCharge" + player.index;

            //CAMERA ANIMATION
            this.CameraAnim.Rebind();
            this.CameraAnim.CrossFade(animName, 0.2f);
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            // param_main = tlaserの空白保護
            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_param_main"))
            {
                //CAMERA ANIMATION
                this.animWithCam.TLaserCg(player.index, true);
                Debug.Log("Turbo Laser Charge");
            }
            else
            {
                //CAMERA ANIMATION
                this.animWithCam.LaserCg(player.index, true);
                Debug.Log("Laser Charge");
            }

            yield return 0;

            // After WaitForNextTurnTime, the off switch is stored rather than run, so the charge
            // effect stays visible until the next turn starts. The closure checks the same turn's
            // param_main key again, so it picks the same laser type as the switch-on branch as
            // long as VariableDic is unchanged.
            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
            {
                this.nextTurnAction = () =>
                {
                    // param_main = tlaserの空白保護
                    if (WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_param_main"))
                    {
                        //CAMERA ANIMATION
                        this.animWithCam.TLaserCg(player.index, false);
                        Debug.Log("Turbo Laser Charge");
                    }
                    else
                    {
                        //CAMERA ANIMATION
                        this.animWithCam.LaserCg(player.index, false);
                        Debug.Log("Laser Charge");
                    }
                };
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
        }

        /// <summary>
        /// Uses the same charge camera as powerUp with the recover effect. After one frame,
        /// SpitSmoke sets the acting ship's smoke from this turn's param_hp.
        /// </summary>
        private IEnumerator recover(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            Debug.Log("Recover " + player.index + "⇒" + enemy.index);
            var animName = "CameraWarshipCharge" + player.index;

            //CAMERA ANIMATION
            this.CameraAnim.Rebind();
            this.CameraAnim.CrossFade(animName, 0.2f);
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            //CAMERA ANIMATION
            this.animWithCam.Recover(player.index, true);
            Debug.Log("Recover");

            yield return 0;

            //煙弾チェック
            SpitSmoke(player, turn);

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
            {

                this.nextTurnAction = () =>
                {
                    //CAMERA ANIMATION
                    this.animWithCam.Recover(player.index, false);
                };
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
        }

        /// <summary>
        /// Same pattern as recover with the shield effect; the shield stays on until the next
        /// Execute runs the stored off switch.
        /// </summary>
        private IEnumerator shield(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            Debug.Log("Shield " + player.index + "⇒" + enemy.index);
            var animName = "CameraWarshipCharge" + player.index;

            //CAMERA ANIMATION
            this.CameraAnim.Rebind();
            this.CameraAnim.CrossFade(animName, 0.2f);
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);
            //CAMERA ANIMATION
            this.animWithCam.SheldCg(player.index, true);
            Debug.Log("Shield");

            yield return 0;

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
            {
                this.nextTurnAction = () =>
                {
                    //CAMERA ANIMATION
                    this.animWithCam.SheldCg(player.index, false);
                };
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
        }

        /// <summary>
        /// Boarding attack: it only plays the boarding camera and ends the turn after a fixed 2
        /// seconds.
        /// </summary>
        private IEnumerator attackNear(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var animName = "CameraBoardingShip" + player.index;
            this.CameraAnim.Play(animName);

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(2f, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }

        /// <summary>
        /// Crossfades over fadeRatio (0.3) into the hit side's damage camera. The explosion size
        /// comes from this turn's effect_size_explosion. Defeat runs only after
        /// WaitForNextTurnTime, in the same callback that ends the turn, so a sinking starts just
        /// as the next turn is allowed to begin.
        /// </summary>
        private IEnumerator deffenceNear(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var animName = "CameraWarshipDamage" + player.index;
            this.CameraAnim.CrossFade(animName, this.fadeRatio);

            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_effect_size_explosion"))
            {
                this.animWithCam.ExplosionScript(player.index, Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + turn + "_effect_size_explosion"]));
                Debug.Log("Deffence neaer Explosion " + Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + turn + "_effect_size_explosion"]));
                this.SpitSmoke(player, turn);
            }

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
                this.Defeat(player, enemy, turn);
            }));
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }

        /// <summary>
        /// Launch camera only; the turn ends after a fixed 3 seconds.
        /// </summary>
        private IEnumerator attackVehicle(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var animName = "CameraVehicleSet" + player.index;
            this.CameraAnim.Play(animName);

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(3f, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
            Debug.Log("Launch Vehicle Num : " + WarshipCombatBattleParams.VariableDic["turn" + turn + "_effect_vehicle_num"]);
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }

        /// <summary>
        /// The isVehicleExplosionAll flag is set at once, and its reset is stored immediately, so
        /// the next Execute clears it and resets the laser cannon whichever branch runs below.
        /// </summary>
        private IEnumerator deffenceVehicle(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var variableDic = WarshipCombatBattleParams.VariableDic;
            string key = "turn" + turn + "_param_sub";
            string animName = string.Empty;

            this.CameraAnim.SetBool("isVehicleExplosionAll", true);

            this.nextTurnAction = () =>
            {
                this.CameraAnim.SetBool("isVehicleExplosionAll", false);

                //レーザー砲台
                player.ResetLaserCannon();

            };

            // When param_sub equals down, the idle camera plays and nothing fires. Any other
            // value, or a missing key, plays the laser camera and fires the laser cannon after 0.5
            // seconds.
            if (variableDic.Contains(key) && variableDic[key].ToString().Equals("down"))
            {
                //カメラ動かす
                animName = "CameraWarshipIdle" + player.index;
                this.CameraAnim.Play(animName);

                this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
                {
                    WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
                }));
            }
            else
            {
                animName = "CameraWarshipAttackLaser" + player.index;
                this.CameraAnim.Play(animName);

                //レーザー砲台
                this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(0.5f, () =>
                {
                    player.FireLaserCannon();
                }));

                animName = "CameraVehicleDamage" + (player.index == 1 ? 2 : 1);
                this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
                {
                    WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
                }));
            }

            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }

        /// <summary>
        /// Dogfight attack camera; the turn ends after 1.5 seconds.
        /// </summary>
        private IEnumerator attackVehicleDogFight(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var animName = "CameraVehicleAttack" + player.index;
            this.CameraAnim.Play(animName);

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(1.5f, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }

        /// <summary>
        /// Rebind resets the Animator before the damage camera plays. After one frame, this turn's
        /// effect_vehicle_num gives how many vehicles remain, and the difference from vehicleNum is
        /// destroyed; the ExecuteTurn call at the end also waits for that frame.
        /// </summary>
        private IEnumerator deffenceVehicleDogFight(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var variableDic = WarshipCombatBattleParams.VariableDic;
            var animName = "CameraVehicleDamage" + player.index;

            this.CameraAnim.Rebind();
            this.CameraAnim.Play(animName);

            yield return 0;

            //VEHICLEを消す00000　現在の機体勢数を常に監視してそれを自動で消す
            var key = "turn" + turn + "_effect_vehicle_num";
            if (variableDic.Contains(key))
            {
                int remainNum = Convert.ToInt32(variableDic[key].ToString());
                Debug.Log("REMain Vehicle Num : " + remainNum + " key : " + key);

                // Example: vehicleNum 5 and remainNum 2 give destroyNum 3. If remainNum is not
                // lower, destroyNum is zero or negative and nothing is destroyed, while Min keeps
                // vehicleNum from rising.
                int destroyNum = player.vehicleNum - remainNum;
                Debug.Log("Destroy Vehicle Num : " + destroyNum);

                player.vehicleNum = Mathf.Min(player.vehicleNum, remainNum);

                int count = 0;
                // Walks VehicleList from its end and skips inactive vehicles, which DestroyVehicle
                // hides once they finish. It stops when destroyNum active ones are queued or the
                // list runs out, so the last active vehicles in the list go first.
                for (int i = player.VehicleList.Count - 1; count < destroyNum; i--)
                {
                    if (i < 0)
                    {
                        break;
                    }

                    if (player.VehicleList[i].gameObject.activeInHierarchy)
                    {
                        this.StartCoroutine(this.DestroyVehicle(player.VehicleList[i].animator, this.DestroyVehicleWaitTimeRatio));

                        count++;
                    }
                }
            }

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(1.5f, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;

            }));
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);
        }

        /// <summary>
        /// Waits time, then DestroyVehicleWaitTime, then a random 0 to 1 second, so vehicles
        /// destroyed together explode at staggered moments. The particle and sound play only when
        /// the animator has a child named EffExplosion. The object is deactivated once
        /// VehicleDestroy finishes, and that is the state later activeInHierarchy checks read.
        /// </summary>
        private IEnumerator DestroyVehicle(Animator anim, float time = 0.0f)
        {
            yield return new WaitForSeconds(time);

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(this.DestroyVehicleWaitTime, () =>
            {
                var times = Time.realtimeSinceStartup;

                this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(UnityEngine.Random.Range(0f, 1f), () =>
                {
                    // times is taken before the random delay, so the logged difference is negative
                    // and its size equals that delay.
                    Debug.Log("V name " + anim.transform.parent.name + " time " + (times - Time.realtimeSinceStartup));

                    var eff = anim.transform.FindChild("EffExplosion");
                    if (eff != null)
                    {
                        eff.GetComponent<ParticleSystem>().Play();
                        WarshipCombatBattleSound.Play("se_battle_explosion");
                    }

                    var name = "VehicleDestroy";
                    anim.CrossFade(name, 0.5f);
                    this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(anim, name, 2.0f, () =>
                    {
                        anim.gameObject.SetActive(false);
                    }));
                }));

            }));
        }

        /// <summary>
        /// Vehicles attack the enemy ship, and the turn end is scheduled first at a fixed 1.5
        /// seconds. Unlike deffenceVehicleDogFight, vehicleNum is set straight to remainNum. When
        /// remainNum is 0, the camera switches to the vehicle idle animation and the background to
        /// idle.
        /// </summary>
        private IEnumerator attackApproachVehicle(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var animName = "CameraVehicleShipAttack" + player.index;

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(1.5f, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));

            //VEHICLEを消す00000　現在の機体勢数を常に監視してそれを自動で消す
            var key = "turn" + turn + "_effect_vehicle_num";
            if (WarshipCombatBattleParams.VariableDic.Contains(key))
            {
                int remainNum = Convert.ToInt32(WarshipCombatBattleParams.VariableDic[key].ToString());

                int destroyNum = player.vehicleNum - remainNum;
                player.vehicleNum = remainNum;

                int count = 0;
                if (remainNum == 0)
                {
                    //カメラ動かす
                    animName = "CameraVehicleIdle" + player.index;
                    this.animWithCam.bg_idle();
                }

                for (int i = player.VehicleList.Count - 1; count < destroyNum; i--)
                {
                    if (i < 0)
                    {
                        break;
                    }

                    if (player.VehicleList[i].gameObject.activeInHierarchy)
                    {
                        this.StartCoroutine(this.DestroyVehicle(player.VehicleList[i].animator, this.DestroyVehicleWaitTimeRatio));
                        count++;
                    }
                }
            }


            // These three checks read the keys of turn plus one, the next scripted turn, so the
            // opponent's shield, explosion or shield break is staged during this attack. Each one
            // receives animName as it stands here, and the camera starts playing that animation
            // only after they are started.
            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + 1) + "_effect_size_shield"))
            {
                this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.58f, () =>
                    {
                        this.animWithCam.SetShield(player.index == 1 ? 2 : 1);
                        WarshipCombatBattleSound.Play("se_gacha_letter");
                        Debug.Log("SHIELD!!!!!");
                    }));
            }

            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + 1) + "_effect_size_explosion"))
            {
                this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.58f, () =>
                {
                    WarshipCombatBattleSound.Play("se_battle_explosion");
                    this.animWithCam.ExplosionScript(player.index == 1 ? 2 : 1, Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + (turn + 1) + "_effect_size_explosion"]));
                    this.SpitSmoke(player, turn);

                }));
            }

            //爆破
            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + 1) + "_param_shield")
                && WarshipCombatBattleParams.VariableDic["turn" + (turn + 1) + "_param_shield"].ToString().Equals("shield_break"))
            {
                this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.58f, () =>
                {
                    WarshipCombatBattleSound.Play("se_battle_explosion");
                    // A shield break always explodes with size 2 instead of a scripted size.
                    this.animWithCam.ExplosionScript(player.index == 1 ? 2 : 1, 2);
                    this.SpitSmoke(player, turn);
                }));
            }

            this.CameraAnim.Play(animName);

            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);
            yield return 0;
        }

        private IEnumerator deffenceApproachVehicle(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_effect_size_explosion"))
            {
                this.animWithCam.ExplosionScript(player.index, Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + turn + "_effect_size_explosion"]));
                Debug.Log("Deffence Aproach Explosion " + Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + turn + "_effect_size_explosion"]));
                this.SpitSmoke(player, turn);
            }

            this.Defeat(player, enemy, turn);


            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }

        /// <summary>
        /// Main turbo laser attack: the laser fires at once. When the laser camera ends or breaks
        /// at 1.0, the next turn's keys decide whether the opponent shows a shield or takes the
        /// hit. The closure captures animName and reassigns it, so the explosion wait that follows
        /// runs on the shield or damage animation, not the laser one.
        /// </summary>
        private IEnumerator attackMain(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            string animName = "CameraWarshipAttackTLaser" + player.index;
            this.CameraAnim.Play(animName);

            //レーザー砲台
            player.FireTurboLaser();

            this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimationOrBreak(this.CameraAnim, animName, 1.0f, () =>
            {
                Debug.Log("turn" + (turn + 1) + "_effect_size_shield");
                if (WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + 1) + "_effect_size_shield"))
                {
                    //シールド
                    Debug.Log("Shield");
                    this.animWithCam.TShield(player.index == 1 ? 2 : 1);

                    animName = "CameraWarshipTShield" + (player.index == 1 ? 2 : 1);
                    this.CameraAnim.Play(animName);

                    //爆破　相手のTlaserがシールドになる
                    if (WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + 1) + "_param_shield")
                        && WarshipCombatBattleParams.VariableDic["turn" + (turn + 1) + "_param_shield"].ToString().Equals("shield_break"))
                    {
                        // A broken shield explodes with size 2 after 3 seconds, through Explosion
                        // on the other side.
                        int explosionSize = 2;
                        this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(3.0f, () =>
                        {
                            Debug.Log("SHIELD EXPLODE");
                            this.Explosion(player, turn, explosionSize);

                        }));
                    }
                }
                else
                {
                    //TLASER
                    Debug.Log("laser ");
                    this.animWithCam.TDamage(player.index == 1 ? 2 : 1);

                    animName = "CameraWarshipDamage" + (player.index == 1 ? 2 : 1);
                    this.CameraAnim.Play(animName);
                }

                //爆破
                if (WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + 1) + "_effect_size_explosion"))
                {
                    Debug.Log("EXPLODE");
                    this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.25f, () =>
                    {
                        var explosionSize = Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + (turn + 1) + "_effect_size_explosion"]);
                        this.Explosion(player, turn, explosionSize);
                        // Smoke goes to enemy using turn plus one, whose param_hp is the next
                        // turn's value.
                        this.SpitSmoke(enemy, turn + 1);
                    }));
                }
            }));
            // The turn end does not depend on the animation callbacks above; it fires after
            // WaitForNextTurnTime whether or not they have run yet.
            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));

            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }

        /// <summary>
        /// Damage camera for the hit side. At 0.25 on that animation, the sinking check, the
        /// scripted explosion and the smoke update run. When an explosion key exists, two more
        /// sounds follow at 0.33 and 0.75 on the same animation.
        /// </summary>
        private IEnumerator deffenceMain(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            var animName = "CameraWarshipDamage" + player.index;
            this.CameraAnim.Play(animName);

            //ここの前に画面カット
            this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.25f, () =>
            {
                //CAMERA ANIMATION
                this.Defeat(player, enemy, turn);

                if (WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_effect_size_explosion"))
                {
                    this.animWithCam.ExplosionScript(player.index, Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + turn + "_effect_size_explosion"]));
                    Debug.Log("Deffence main Explosion " + Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + turn + "_effect_size_explosion"]));

                    WarshipCombatBattleSound.Play("se_battle_explosion");
                }

                // Runs with or without an explosion, so the smoke follows this turn's param_hp
                // whenever that key exists.
                this.SpitSmoke(player, turn);

            }));

            //爆破
            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_effect_size_explosion"))
            {
                this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.33f, () =>
                {
                    WarshipCombatBattleSound.Play("se_knt_bomb");
                }));
                this.StartCoroutine(WarshipCombatBattleUtil.WaitAnimation(this.CameraAnim, animName, 0.75f, () =>
                {
                    WarshipCombatBattleSound.Play("se_title_dark");
                }));
            }

            this.StartCoroutine(WarshipCombatBattleUtil.WaitMethod(WarshipCombatBattleParams.WaitForNextTurnTime, () =>
            {
                WarshipCombatBattleManager.Instance.wcGameManager.IsTurnEnd = true;
            }));
            WarshipCombatBattleManager.Instance.wcUiManager.ExecuteTurn(player, turn);

            yield return 0;
        }


        /// <summary>
        /// HPが0になった際の処理
        /// </summary>
        /// <param name="player"></param>
        /// <param name="enemy"></param>
        /// <param name="turn"></param>
        /// <returns>撃沈した時に "True"</returns>
        private bool Defeat(WarshipCombatPlayer player, WarshipCombatPlayer enemy, int turn)
        {
            // Only the exact string ship_break in this turn's param_hp starts ShipBreak; a numeric
            // hp, even 0, does not sink the ship.
            if (WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_param_hp") && WarshipCombatBattleParams.VariableDic["turn" + turn + "_param_hp"].ToString().Equals("ship_break"))
            {
                this.StartCoroutine(this.ShipBreak(player));

                return true;
            }

            return false;
        }

        /// <summary>
        /// 結果を表示
        /// </summary>
        /// <param name="turn"></param>
        private void showResult(int turn)
        {
            // The result was computed once in Initialize, so the value shown here is fixed before
            // the battle plays.
            if (turn == this.SumTurnNum)
            {
                this.StartCoroutine(WarshipCombatBattleManager.Instance.wcUiManager.Result(this.gameResult));
            }
        }

        /// <summary>
        /// Scans every scripted turn for ship_break and marks the side acting on that turn. The
        /// side comes from turnN_player as 1 or 2; any other value indexes outside loss and throws.
        /// Example: ship_break on one turn of player 2 only gives Win.
        /// </summary>
        private void getResult() {
            var loss = new bool[2];

            for (var i = 0; i < this.SumTurnNum; i++)
            {
                if (!WarshipCombatBattleParams.VariableDic.Contains("turn" + (i + 1) + "_player"))
                {
                    break;
                }

                if (!WarshipCombatBattleParams.VariableDic.Contains("turn" + (i + 1) + "_param_hp")) continue;

                if (WarshipCombatBattleParams.VariableDic["turn" + (i + 1) + "_param_hp"].ToString().Equals("ship_break"))
                {
                    var playerIndex = Convert.ToInt32(WarshipCombatBattleParams.VariableDic["turn" + (i + 1) + "_player"].ToString());
                    loss[playerIndex - 1] = true;
                }
            }
            if (loss[0] && loss[1])
            {
                this.gameResult = GameResult.Draw;
            }
            else if (loss[0] && !loss[1])
            {
                this.gameResult = GameResult.Lose;
            }
            else if (!loss[0] && loss[1])
            {
                this.gameResult = GameResult.Win;
            }
            else
            {
                this.gameResult = GameResult.None;
            }

        }

        /// <summary>
        /// Returns true when turn is the last scripted one, or when no later consecutive turn has
        /// ship_break in param_hp. Example: with turns 1 to 5 and ship_break on turn 4, turn 2
        /// gives false, while turn 4 gives true because the scan starts at turn plus one.
        /// </summary>
        private bool isDecided(int turn)
        {
            //最後のターンならば確定
            var scale = 0;
            Debug.Log("ISDECIDED " + scale);

            if (!WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + 1) + "_player"))
            {
                return true;
            }

            for (scale = 1; WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + scale) + "_player"); scale++)
            {
                //もし以降のターンで船が壊れるならば未確定
                if (WarshipCombatBattleParams.VariableDic.Contains("turn" + (turn + scale) + "_param_hp") && WarshipCombatBattleParams.VariableDic["turn" + (turn + scale) + "_param_hp"].ToString().Equals("ship_break"))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Crossfade length that deffenceNear uses for its damage camera.
        /// </summary>
        private float fadeRatio = 0.3f;

        /// <summary>
        /// カメラシェイク
        /// </summary>
        public void Shake()
        {
            Debug.Log("SHAKE");
            // Shakes the animated camera's parent and the canvas at the same time, each with its
            // own amplitude and duration; iTween returns at once and the shakes run on their own.
            iTween.ShakePosition(this.CameraAnim.transform.parent.gameObject, iTween.Hash("x", this.shakeCameraX, "y", this.shakeCameraY, "time", this.shakeCameraTime));
            iTween.ShakePosition(this.CanvasObj, iTween.Hash("x", this.shakeCanvasX, "y", this.shakeCanvasY, "time", this.shakeCanvasTime));
        }

        /// <summary>
        /// A single slot holding one deferred cleanup for the next Execute; an assignment made
        /// before that call replaces the earlier one.
        /// </summary>
        UnityAction nextTurnAction;

        /// <summary>
        /// 爆発
        /// </summary>
        /// <param name="player"></param>
        /// <param name="turn"></param>
        /// <param name="explosionSize"></param>
        private void Explosion(WarshipCombatPlayer player, int turn, int explosionSize)
        {
            // The effect goes to the other side: index 1 targets 2 and any other index targets 1.
            var targetIndex = player.index == 1 ? 2 : 1;
            this.CameraAnim.Play("CameraWarshipDamage" + targetIndex);


            //CAMERA ANIMATION
            this.animWithCam.ExplosionScript(targetIndex, explosionSize);
        }

        /// <summary>
        /// Starts the UI kill and the player's Kill at once, then plays three explosions of sizes
        /// 1, 2 and 3 half a second apart. It ends with Smoke at hp 100, which exceeds every
        /// default threshold and so passes -1.
        /// </summary>
        private IEnumerator ShipBreak(WarshipCombatPlayer player)
        {
            string animName = "CameraWarshipIdle" + player.index;
            this.CameraAnim.Play(animName);

            this.StartCoroutine(WarshipCombatBattleManager.Instance.wcUiManager.Kill(player));

            //レーザー砲台
            player.Kill();

            for (int i = 0; i < 3; i++)
            {
                //CAMERA ANIMATION
                this.animWithCam.ExplosionScript(player.index, i + 1);
                WarshipCombatBattleSound.Play("se_battle_explosion");
                yield return new WaitForSeconds(0.5f);
            }
            this.Smoke(player, 100);

            yield return 0;
        }

        /// <summary>
        /// セットされている黒煙ポイントによって黒煙演出を出す
        /// </summary>
        /// <param name="player"></param>
        /// <param name="turn"></param>
        private void SpitSmoke(WarshipCombatPlayer player, int turn)
        {
            // Without a param_hp for this turn, the smoke stays as it was.
            if(!WarshipCombatBattleParams.VariableDic.Contains("turn" + turn + "_param_hp"))
            {
                return;
            }

            var hpParam = WarshipCombatBattleParams.VariableDic["turn" + turn + "_param_hp"].ToString();

            var hp = 100;
            // int.TryParse sets hp to 0 when the text is not an integer, so the initial 100 never
            // survives. Any non-numeric value, ship_break or not, gives hp 0 and the level of the
            // smallest threshold.
            int.TryParse(hpParam,out hp);

            if(hpParam== "ship_break")
            {
                hp = 0;
            }

            this.Smoke(player, hp);
        }


        /// <summary>
        /// 船のＨＰを入力し、変化ポイントに応じた黒煙を出す
        /// </summary>
        /// <param name="player"></param>
        /// <param name="hp"></param>
        public void Smoke(WarshipCombatPlayer player, int hp)
        {
            //値を上から順に判定
            for (var i = this.smokeThreshold.Length - 1; i >= 0; i--)
            {
                // Checks from the last threshold to the first, so with descending values such as
                // {50, 30, 10} the smallest threshold that hp still fits under wins. Example: hp
                // 25 fails 10, passes 30 and sets level 1; hp 5 sets level 2; hp 60 matches none
                // and sets -1.
                if (hp <= this.smokeThreshold[i])
                {
                    //値が○以下　⇒　○番目の数値
                    this.animWithCam.SetSmoke(player.index, i);
                    return;
                }
            }
            //どの閾値も超える場合
            this.animWithCam.SetSmoke(player.index, -1);
        }


    }
}
