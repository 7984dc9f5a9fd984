/*
 * Builds and drives one side's warship in the combat scene from the shared
 * WarshipCombatBattleParams.VariableDic, whose keys are prefixed with this side's number, for
 * example p1_param_hp. Initialize reads the ship parameters, then creates turbo laser and laser
 * cannon particle emitters, boarding pods and vehicles, and moves effect anchors held by
 * animationController.player[index - 1]. Pods and vehicles come from the first turn, found by
 * scanning turn1, turn2 and onward, in which this side performs the matching action. They are
 * added both to this component's lists and to the animation controller's. Side 2 mirrors positions
 * and rotations, and Initialize must run before ExecuteTurn, because it stores the enemy that
 * turns act against.
 */
using Jalvabex.WarshipCombat;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.WarshipCombat
{
    /// <summary>
    /// WarshipCombatPlayer
    /// </summary>
    public class WarshipCombatPlayer : MonoBehaviour
    {
        /// <summary>
        /// コントローラータイプ
        /// </summary>
        public enum Controller
        {
            Player = 1,
            Enemy = 2,
        }
        /// <summary>
        /// Set by CreateVehicle to the requested vehicle count capped at MaxVehicleNum; keeps its
        /// serialized value when this side has no vehicle turn.
        /// </summary>
        public int vehicleNum;
        public AnimWithCam animationController;
        #region WarshipCombatInit
        /// <summary>
        /// 艦艇名
        /// </summary>
        public enum Warship
        {
            CR70_Corvette = 3,
            CR90_Corvette = 4,
            Lucrehulk_Class_BattleShip = 5,
            Munificent_Class_Star_Frigate = 7,
            Venator_Class_Star_Destroyer = 8,
            Recusant_Class_Light_Destroyer = 9,
            Imperial_Class_Star_Destroyer = 10,
            EF76_Nebulon_Bescort_Frigate = 11,
            Imperial_2_Class_Star_Destroyer = 12,
            Providence_Class_Carrier_Destroyer = 13,
            MC80_Liberty_Type_Star_Cruiser = 14,
            Executor_Class_Star_Dreadnought = 15,
            MC80_Home_One_Type_Star_Cruiser = 16,
        }

        /// <summary>
        /// The Inspector values act as defaults; Initialize overwrites each field only when
        /// VariableDic contains its key.
        /// </summary>
        [SerializeField]
        private int warshipNumber;
        [SerializeField]
        private string warshipName;
        [SerializeField]
        private string warshipNameHeaderText;
        [SerializeField]
        private int paramMain;
        [SerializeField]
        private int paramSub;
        [SerializeField]
        private int paramShield;
        /// <summary>
        /// Read from p{index}_param_hp and passed to the turn action's Smoke call during
        /// Initialize.
        /// </summary>
        public int paramHp;
        public Animator WarShipAnim;
        #endregion

        #region Vehicle
        /// <summary>
        /// Vehicle is a struct, so the copy added to VehicleList and the copy added to the
        /// animation controller's list are separate values: they share the GameObject and Animator
        /// references, but each has its own isCloak and isKilled.
        /// </summary>
        [System.Serializable]
        public struct Vehicle
        {
            public GameObject gameObject;
            public Animator animator;
            public bool isCloak;
            public bool isKilled;

            /// <summary>
            /// isCloak defaults to false; CreateVehicle sets it afterwards on its local copy,
            /// before that copy is added to the lists.
            /// </summary>
            public Vehicle(GameObject gameObject, Animator animator, bool isCloak = false) : this()
            {
                this.gameObject = gameObject;
                this.animator = animator;
                this.isCloak = isCloak;

                this.isKilled = false;
            }
            /// <summary>
            /// Changes only the instance it is called on; calling it on a copy, such as a value
            /// read through a List&lt;Vehicle&gt; indexer, leaves the stored element unchanged.
            /// </summary>
            public void SetIsKilled(bool flag)
            {
                Debug.LogWarning("<color=cyan>SET IS KILLED </color>" + flag);
                isKilled = flag;
                Debug.LogWarning("<color=cyan>SET IS KILLED2 </color>" + isKilled);
            }
        }
        public List<Vehicle> VehicleList;
        #endregion

        #region Pod
        /// <summary>
        /// Replaced with a new list by InitializeNearAction and filled by CreatePod; it stays empty
        /// when this side has no near-attack turn.
        /// </summary>
        public List<ParticleSystem> PodList;
        #endregion

        /// <summary>
        /// Assigned at the end of Initialize, after the Smoke call, and handed to the turn action
        /// by ExecuteTurn.
        /// </summary>
        private WarshipCombatPlayer enemy;
        /// <summary>
        /// Both lists stay null until InitializeWarship builds them, and remain null when
        /// warshipNumber is 0; the fire and reset methods return early in that case.
        /// </summary>
        private List<ParticleSystem> turboLaserList = null;
        private List<ParticleSystem> laserCannonList = null;

        /// <summary>
        /// VehiclePrefab and TurboLaserPrefab get the side number appended when loaded
        /// (EffectTLaser2 for side 2), while the pod and laser cannon prefabs are shared by both
        /// sides.
        /// </summary>
        private readonly string VehiclePrefab = "Prefab/WarshipCombat/Battle/Vehicle";
        private readonly string PodPrefab = "Prefab/Effect/EffectBoardingShip";
        private readonly string TurboLaserPrefab = "Prefab/Effect/EffectTLaser";
        private readonly string LaserCannonPrefab = "Prefab/Effect/EffectwarshipLaser";

        private readonly int VehicleIdleNum = 4;
        /// <summary>
        /// Caps on what the data may request: at most 9 vehicles and 3 pods are created, whatever
        /// count the turn data holds.
        /// </summary>
        private readonly int MaxVehicleNum = 9;
        private readonly int MaxPodNum = 3;
        /// <summary>
        /// Pods are scattered on y and z uniformly within plus or minus this value around the Pod
        /// container, with x fixed at 0.
        /// </summary>
        private readonly float PodPositionRange = 1.5f;
        /// <summary>
        /// 正面番号
        /// </summary>
        public int index { get; private set; }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enemy"></param>
        public void Initialize(int index, WarshipCombatPlayer enemy)
        {
            // Set first, because every key read below and in the helper steps is built from it.
            this.index = index;
            // 共通初期化
            var v = WarshipCombatBattleParams.VariableDic;

            // プレイヤー情報のセット
            if (v.Contains("p" + index + "_warship_number") && !v["p" + index + "_warship_number"].ToString().Equals("null"))
            {
                warshipNumber = System.Convert.ToInt32(v["p" + index + "_warship_number"].ToString());
            }
            if (v.Contains("p" + index + "_warship_name"))
            {
                warshipName = v["p" + index + "_warship_name"].ToString();
            }
            if (v.Contains("p" + index + "_warship_name_header_text"))
            {
                warshipNameHeaderText = v["p" + index + "_warship_name_header_text"].ToString();
            }
            if (v.Contains("p" + index + "_param_main"))
            {
                paramMain = System.Convert.ToInt32(v["p" + index + "_param_main"].ToString());
            }
            if (v.Contains("p" + index + "_param_sub"))
            {
                paramSub = System.Convert.ToInt32(v["p" + index + "_param_sub"].ToString());
            }
            if (v.Contains("p" + index + "_param_shield"))
            {
                paramShield = System.Convert.ToInt32(v["p" + index + "_param_shield"].ToString());
            }
            if (v.Contains("p" + index + "_param_hp"))
            {
                paramHp = System.Convert.ToInt32(v["p" + index + "_param_hp"].ToString());
            }

            // The parameters above must be read first: InitializeWarship depends on warshipNumber,
            // and Smoke below receives paramHp.
            InitializeWarship();
            // 近接攻撃開始地点表示処理
            InitializeNearAction();
            // 艦載機表示処理
            InitializeVehicle();
            //アニメーションポジション初期化処理
            InitializeEffect();

            // 煙の表示処理
            if (WarshipCombatBattleManager.Instance.wcTurnAction != null)
            {
                // Smoke is called only when the battle manager already has a turn action.
                WarshipCombatBattleManager.Instance.wcTurnAction.Smoke(this, paramHp);
            }
            this.enemy = enemy;
        }
        void InitializeEffect()
        {
            // Each anchor moves only when p{index}_{suffix}_pos exists; for the laser, turbo
            // laser, shield CG and recover effects the parent transform is moved, and for
            // EffShield the object itself.
            SetPosition(animationController.player[index - 1].LaserCg.transform.parent, GetPositionByKey("p" + index + "_lcg"));
            SetPosition(animationController.player[index - 1].TLaserCg.transform.parent, GetPositionByKey("p" + index + "_tlcg"));
            SetPosition(animationController.player[index - 1].SheldCg.transform.parent, GetPositionByKey("p" + index + "_scg"));
            SetPosition(animationController.player[index - 1].EffShield.transform, GetPositionByKey("p" + index + "_shd"));
            SetPosition(animationController.player[index - 1].EffRecover.transform.parent, GetPositionByKey("p" + index + "_rec"));

        }
        void SetPosition(Transform transformTemp,Vector3 positionTemp)
        {
            // (1000, 1000, 1000) is what GetPositionByKey returns for an absent key, so here it
            // means leave the transform where it is.
            Vector3 defaultValue = new Vector3(1000, 1000, 1000);
            if (positionTemp != defaultValue)
            {
                transformTemp.localPosition = positionTemp;
                Debug.Log("<color=cyan>" + "PSO " + transformTemp.name + " " + positionTemp + "</color>");
            }
        }
        Vector3 GetPositionByKey(string key)
        {
            IDictionary variableDic = WarshipCombatBattleParams.VariableDic;
            // The key gets _pos appended, so p2_tl0 reads p2_tl0_pos, whose value must be a list
            // of at least three numeric entries taken as x, y and z.
            Vector3 GetPosition = new Vector3(1000, 1000, 1000);

            if (WarshipCombatBattleParams.CheckKey(key + "_pos"))
            {
                IList ilist = (IList)variableDic[key + "_pos"];
                GetPosition = new Vector3((float)System.Convert.ToDouble(ilist[0].ToString()), (float)System.Convert.ToDouble(ilist[1].ToString()), (float)System.Convert.ToDouble(ilist[2].ToString()));
            }
            return GetPosition;
        }
        #region WarshipCombatInitialize
        private void InitializeWarship()
        {
            // A warship number of 0 skips all setup, leaving the laser lists null and the sprite
            // unchanged.
            if (warshipNumber == 0)
            {
                return;
            }

            IDictionary variableDic = WarshipCombatBattleParams.VariableDic;

            float angle = 0;
            List<Vector3> turboLaserPosition = new List<Vector3>();
            List<Vector3> laserCannonPosition = new List<Vector3>();
            //正面母艦アングル取得
            if (WarshipCombatBattleParams.CheckKey("p" + index + "_angle"))
            {
                angle = (float)System.Convert.ToDouble(variableDic["p" + index + "_angle"].ToString());
            }
            // Indices are read from 0 upward and stop at the first gap: with tl0, tl1 and tl3
            // present, only two turbo lasers are created.
            for (int i = 0; WarshipCombatBattleParams.CheckKey("p" + index + "_tl" + i + "_pos"); i++)
            {
                turboLaserPosition.Add(GetPositionByKey("p" + index + "_tl" + i));
            }
            for (int i = 0; WarshipCombatBattleParams.CheckKey("p" + index + "_lc" + i + "_pos"); i++)
            {
                laserCannonPosition.Add(GetPositionByKey("p" + index + "_lc" + i));
            }
            // Side 1 uses the angle as given and side 2 its negation, so 15 becomes -15 on side 2.
            transform.FindChild("WarShip/WarShipBillboard/WarShip").localRotation = Quaternion.Euler(0, 0, index == 1 ? angle : -angle); //YreverseでCGの角度を調整

            var warShipObj = transform.FindChild("WarShip/WarShipBillboard");

            // 母艦情報初期化
            turboLaserList = new List<ParticleSystem>();
            foreach (var pos in turboLaserPosition)
            {
                GameObject tempTL = Instantiate(Resources.Load(TurboLaserPrefab + index)) as GameObject;
                tempTL.transform.SetParent(warShipObj);
                // Side 2 mirrors the stored offset across x, so a position of (2, 1, 0) is placed
                // at (-2, 1, 0).
                if (index == 1)
                {
                    tempTL.transform.localPosition = pos;
                }
                else
                {
                    tempTL.transform.localPosition = new Vector3(-pos.x, pos.y, pos.z);
                }
                turboLaserList.Add(tempTL.GetComponent<ParticleSystem>());
            }

            laserCannonList = new List<ParticleSystem>();
            foreach (var pos in laserCannonPosition)
            {

                GameObject tempLC = Instantiate(Resources.Load(LaserCannonPrefab)) as GameObject;
                tempLC.transform.SetParent(warShipObj);
                if (index == 1)
                {
                    tempLC.transform.localPosition = pos;

                }
                else
                {
                    tempLC.transform.localPosition = new Vector3(-pos.x , pos.y, pos.z);
                    // Side 2 laser cannons are also turned 270 degrees about Y, while side 2 turbo
                    // lasers keep the prefab rotation.
                    tempLC.transform.localRotation = Quaternion.Euler(0, 270, 0);
                }
                laserCannonList.Add(tempLC.GetComponent<ParticleSystem>());
            }

            // 母艦提灯表示用Spriteの書き換え
            string path = "p" + index + "_ship";
            // The sprite is replaced later, when the coroutine delivers the texture; the new
            // sprite covers the whole texture and has a centred pivot.
            StartCoroutine(WarshipCombatBattleImage.SetImage(path, (Texture2D tex) =>
            {
                transform.FindChild("WarShip/WarShipBillboard/WarShip").GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }));
        }
        public void FireTurboLaser()
        {
            if (turboLaserList == null)
            {
                return;
            }
            // Plays every turbo laser emitter built from the data at the same time.
            foreach (var tl in turboLaserList)
            {
                tl.Play();
            }
        }
        public void FireLaserCannon()
        {
            if (laserCannonList == null)
            {
                return;
            }
            foreach (var tl in laserCannonList)
            {
                Debug.Log("laser cannon " + tl.name);
                tl.Play();
            }
        }
        public void ResetLaserCannon()
        {
            if (laserCannonList == null)
            {
                return;
            }
            // Deactivates the emitters' GameObjects; neither fire method sets them active again.
            foreach (var laserCannon in laserCannonList)
            {
                Debug.Log("laser cannon " + laserCannon.name);
                laserCannon.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 近接攻撃開始地点の表示
        /// </summary>
        private void InitializeNearAction()
        {
            PodList = new List<ParticleSystem>();

            int turn = 0;

            var v = WarshipCombatBattleParams.VariableDic;

            while (true)
            {
                // Scans turns 1, 2, 3 and so on until turn{n}_player is missing; only the first
                // near-attack turn for this side creates pods, so later ones add none.
                turn++;
                if (!v.Contains("turn" + turn + "_player"))
                {
                    Debug.Log("MISSING attack_near" + turn);
                    return;
                }
                if (isAttackNear(turn))
                {
                    // ポッド描画
                    CreatePod(turn);
                    break;
                }
            }
        }

        /// <summary>
        /// 対象プレイヤーの近接攻撃行動か
        /// </summary>
        /// <param name="turn"></param>
        /// <returns></returns>
        private bool isAttackNear(int turn)
        {
            var v = WarshipCombatBattleParams.VariableDic;

            // プレーヤー番号の判定
            if (this.index.ToString() != v["turn" + turn + "_player"].ToString())
            {
                return false;
            }
            // 行動の判定
            if (!v.Contains("turn" + turn + "_effect"))
            {
                return false;
            }
            // The comparison is exact and case-sensitive, so any other effect text is rejected.
            if (v["turn" + turn + "_effect"].ToString() != "attack_near")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ポッドを描画
        /// </summary>
        /// <param name="turn"></param>
        private void CreatePod(int turn)
        {
            var v = WarshipCombatBattleParams.VariableDic;

            // Without a pod count nothing is created: PodList stays empty and the animation
            // controller's pod list is left as it was.
            if (!v.Contains("turn" + turn + "_effect_pod_num"))
            {
                return;
            }

            // ポッド数の取得
            int podNum = Mathf.Min(MaxPodNum, System.Convert.ToInt32(v["turn" + turn + "_effect_pod_num"]));

            // Prefabの読込
            Object prefab = Resources.Load(PodPrefab);

            Transform container = transform.FindChild("Pod");
            // Cleared before refilling, so the controller's list holds the same pods as PodList.
            animationController.player[index-1].PodList.Clear();
            // podNum is the requested count capped at MaxPodNum: a request of 5 creates 3 pods,
            // and 0 or a negative count creates none.
            for (int i = 0; i < podNum; ++i)
            {
                GameObject temp = Instantiate(prefab) as GameObject;
                temp.transform.SetParent(container);
                temp.transform.localPosition = new Vector3(0, Random.Range(-PodPositionRange, PodPositionRange), Random.Range(-PodPositionRange, PodPositionRange));
                // The first ParticleSystem found under each pod is added to both lists.
                PodList.Add(temp.GetComponentInChildren<ParticleSystem>());
                animationController.player[index - 1].PodList.Add(temp.GetComponentInChildren<ParticleSystem>());
            }
        }
        #region vehicle
        /// <summary>
        /// 艦載機表示
        /// </summary>
        private void InitializeVehicle()
        {
            // Reset before the scan, so VehicleList is empty when this side never launches
            // vehicles.
            VehicleList = new List<Vehicle>();

            int turn = 0;
            var v = WarshipCombatBattleParams.VariableDic;

            // 最初に艦載機出撃を行うターンを取得する
            while (true)
            {
                // Same scan as InitializeNearAction, but looking for this side's first
                // attack_vehicle turn.
                turn++;
                if (!v.Contains("turn" + turn + "_player"))
                {
                    Debug.Log("MISSING attack_vehicle" + turn);
                    return;
                }
                if (isAttackVehicle(turn))
                {
                    // 艦載機描画
                    CreateVehicle(turn);
                    break;
                }
            }
        }

        /// <summary>
        /// 対象プレイヤーの艦載機攻撃行動か
        /// </summary>
        /// <param name="turn"></param>
        /// <returns></returns>
        private bool isAttackVehicle(int turn)
        {
            var v = WarshipCombatBattleParams.VariableDic;

            // プレーヤー番号の判定
            if (this.index.ToString() != v["turn" + turn + "_player"].ToString())
            {
                return false;
            }
            // 行動の判定
            if (!v.Contains("turn" + turn + "_effect"))
            {
                return false;
            }
            // Only an exact attack_vehicle effect on this side's turn qualifies.
            if (v["turn" + turn + "_effect"].ToString() != "attack_vehicle")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 艦載機を描画
        /// </summary>
        /// <param name="turn"></param>
        private void CreateVehicle(int turn)
        {
            var v = WarshipCombatBattleParams.VariableDic;

            if (!v.Contains("turn" + turn + "_effect_vehicle_num"))
            {
                return;
            }
            // Replaced only once a vehicle count exists, and then filled in the same order as
            // VehicleList.
            animationController.player[index-1].VehicleList = new List<Vehicle>();
            // 艦載機数の取得
            vehicleNum = Mathf.Min(MaxVehicleNum, System.Convert.ToInt32(v["turn" + turn + "_effect_vehicle_num"]));

            // Prefabの読込
            Object prefab = Resources.Load(VehiclePrefab + index);

            Transform vehicleLocatorContainer = transform.FindChild("VehicleLocator");
            Transform vehicleContainer = transform.FindChild("Vehicle");

            List<Vehicle> tempVehicleList = new List<Vehicle>();
            // vehicleNum is capped at MaxVehicleNum, so a request of 12 yields 9 vehicles.
            for (int i = 0; i < vehicleNum; ++i)
            {
                GameObject objTemp = Instantiate(prefab) as GameObject;
                objTemp.name = "Vehicle" + i;
                objTemp.transform.SetParent(vehicleContainer);

                // Locators are reused in a cycle: with 4 locator children, vehicles 0, 4 and 8 all
                // use locator 0. The VehicleLocator container needs at least one child.
                objTemp.transform.localPosition = vehicleLocatorContainer.GetChild(i % vehicleLocatorContainer.childCount).localPosition;
                objTemp.transform.localRotation = vehicleLocatorContainer.GetChild(i % vehicleLocatorContainer.childCount).localRotation;

                // Side 2 turns the model 180 degrees about Y, negates the laser effect's offset,
                // turns the laser 270 degrees about Y and resets the explosion rotation.
                if (index == 2)
                {
                    objTemp.transform.FindChild("VehicleModel").localRotation = Quaternion.Euler(0, 180, 0);
                    Transform t = objTemp.transform.FindChild("VehicleModel/EffLaser");
                    t.localPosition = -t.localPosition;
                    t.localRotation = Quaternion.Euler(0, 270, 0);
                    objTemp.transform.FindChild("VehicleModel/EffExplosion").localRotation = Quaternion.Euler(0, 0, 0);
                }
                // アニメーション
                var vehicleAnimation = "VehicleStanby";
                var animator = objTemp.transform.FindChild("VehicleModel").GetComponent<Animator>();
                // Starts each vehicle in the VehicleStanby state of the model's Animator.
                animator.Play(vehicleAnimation);

                // 艦載機Spriteの書き換え
                string path = "p" + index + "_vehicle[" + i + "]";
                // The image key uses brackets (p1_vehicle[0]), unlike the cloak key below
                // (p1_vehicle0_is_cl). When the texture arrives, the model receives the new sprite
                // and is then deactivated.
                StartCoroutine(WarshipCombatBattleImage.SetImage(path, (Texture2D tex) =>
                {
                    objTemp.transform.FindChild("VehicleModel").GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    objTemp.transform.FindChild("VehicleModel").gameObject.SetActive(false);
                }));

                // temp is a local copy, so isCloak must be set on it before Add for the stored
                // copies to carry the flag.
                var temp = new Vehicle(objTemp, objTemp.GetComponentInChildren<Animator>());
                // ステルスの表示を行なっているなら
                if (v.Contains("p" + index + "_vehicle" + i + "_is_cl") && v["p" + index + "_vehicle" + i + "_is_cl"].ToString().Equals("1"))
                {
                    objTemp.transform.FindChild("VehicleModel").GetComponent<SpriteRenderer>().material = Resources.Load("Material/WarshipCombat/CloakingDevice") as Material;
                    temp.isCloak = true;
                    tempVehicleList.Add(temp);
                }
                else
                {
                    VehicleList.Add(temp);
                    animationController.player[index - 1].VehicleList.Add(temp);
                }
            }
            // Cloaked vehicles are appended after all others, in creation order: with vehicle 1 of
            // 0 to 3 cloaked, both lists read 0, 2, 3, 1, while the GameObject names keep their
            // creation numbers.
            foreach (var temp in tempVehicleList)
            {
                VehicleList.Add(temp);
                animationController.player[index - 1].VehicleList.Add(temp);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// 雑魚艦撃沈
        /// </summary>
        public void Kill()
        {
            // Plays the Kill state on the ship's Animator.
            WarShipAnim.Play("Kill");
        }
        /// <summary>
        /// ターン実行
        /// </summary>
        /// <param name="turn"></param>
        public void ExecuteTurn(int turn)
        {
            // Relies on Initialize having stored enemy; this ship, the enemy and the turn number
            // are handed to the shared turn action.
            WarshipCombatBattleManager.Instance.wcTurnAction.Execute(this, enemy, turn);
        }

        /// <summary>
        /// GameStart
        /// </summary>
        public void GameStart()
        {
            show();
        }

        private void show()
        {
            // Plays the Show state on the ship's Animator; GameStart is the public entry to it.
            WarShipAnim.Play("Show");
        }
    }
}
