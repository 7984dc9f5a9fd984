/*
 * Plays the visual and sound effects of each weapon attack in a battle, and applies the damage
 * results at the moment each effect lands. Initialize must run first: it caches the BattleManager,
 * the effect manager, the card billboard, the camera and two shaders, and maps each weapon-type
 * enum value by reflection to the public coroutine of the same name. EffectUpdate receives one
 * action record followed by result records and picks a coroutine from the acting card's weapon
 * type, from a configured additional-weapon pattern, or from BLOW as a fallback. Melee effects
 * call ReceiveDamage themselves after a short wait. Projectile effects spawn a prefab, give the
 * card pair and result records to its BattleCollisionBullet, start its HitCheck, and move it each
 * frame with MoveBlaster. Many of these coroutines raise and lower coroutineCount, which is
 * exposed through CoroutineCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalvabex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトルウェポンエフェクト.
/// </summary>
namespace Jalvabex.Battle
{
	//=========================================================================
	public class BattleWeaponEffectManager : MonoBehaviour
	{
		/// <summary>
		/// Added to the card's z for an ally shooter and subtracted for an enemy shooter in
		/// CommonBlaster, so the bolt starts 0.3 units from the card toward the side that shooter
		/// fires at.
		/// </summary>
		private readonly float CARD_BLASTER_DIFF = 0.3f; // CardとBlasterの差分
		/// <summary>
		/// Only the z part is non-zero. CommonBigBlaster and CommonAreaBlaster add it for an ally
		/// shooter and subtract it for an enemy one. MoveBlasterChild uses the same 0.7 as the
		/// distance past the shooter's card at which child bolts become visible.
		/// </summary>
		private readonly Vector3 VEHICLE_BLASTER_DIFF = new Vector3(0.0f,0.0f,0.7f); // VehicleとBlasterの差分
		/// <summary>
		/// Upper bound in seconds of the random delay before CommonBlaster fires, so shots from
		/// several cards in the same turn do not all start on the same frame.
		/// </summary>
		private readonly float BLASTER_RANDOM_TIME = 0.5f; // BlasterのRandom値
		/// <summary>
		/// Upper bound of the random start delay for SABER_COMMON, FORCE_PUSH, BLOW, MAGNAGUARD,
		/// SABER_MAGNA and CommonNearAnimation. Random.Range with float arguments returns a value
		/// from 0 to 0.7 inclusive.
		/// </summary>
		private readonly float NEAR_ATTACK_RANDOM_TIME = 0.7f; // NearAttackのRandom値

		/// <summary>
		/// Fixed world positions for the laser prefab in DEATH_STAR: index 0 when the acting card
		/// is on the ally side, index 1 otherwise.
		/// </summary>
		private readonly Vector3[] DEATH_STAR_LASER_POS = {new Vector3(0.0f, 1.0f,2.0f),new Vector3(0.0f,1.0f,1.4f)}; //　DeathStarのLaserの位置
		private readonly float TARKIN_WEAPON_SPEED = 1.5f; // TARKINの武器スピード
		/// <summary>
		/// Local position given to the acting card's weapon animator in DEATH_STAR before
		/// DeathStarAction1 plays.
		/// </summary>
		private readonly Vector3 TARKIN_MERCILESS_ACTION = new Vector3(-0.75f, 0.45f,-0.1f);
		/// <summary>
		/// Seconds between starting a melee swing animation and calling ReceiveDamage, so damage is
		/// applied 0.125 s after the swing clip begins rather than on the same frame.
		/// </summary>
		private readonly float NEAR_ATTACK_DAMAGE_WAIT = 0.125f; // NEAR_ATTACKのDamageを与える際int

		/// <summary>
		/// Both shaders are looked up once in Initialize by the names in BattleDefine. Shader.Find
		/// returns null for a name it cannot find, and CommonShoot then leaves the prefab's shader
		/// as it is.
		/// </summary>
		private Shader shaderTransparent;
		private Shader shaderAdditive;

		/// <summary>
		/// Filled by Initialize with one entry per defined WEAPON_TYPE value, each holding the
		/// public method here whose name equals the enum name. EffectUpdate invokes the entry on
		/// this instance with the whole record array as the single argument and casts the result to
		/// IEnumerator. Every such method must therefore take IDictionary[] and return IEnumerator.
		/// </summary>
		public Dictionary<BattleDefine.WEAPON_TYPE, MethodInfo> effectMethodDic = new Dictionary<BattleDefine.WEAPON_TYPE, MethodInfo>();
		/// <summary>
		/// Keyed by integer weapon type, for weapons without an entry in effectMethodDic. This
		/// class only reads it, in EffectUpdate, where the value's pattern picks one of the shared
		/// effect coroutines and supplies its animation, prefab, shader, speed and sound settings.
		/// </summary>
		public Dictionary<int, BattleDefine.AdditionalWeapon> additionalWeaponDic = new Dictionary<int, BattleDefine.AdditionalWeapon>();

		/// <summary>
		/// Taken in Initialize from this same GameObject, so this component must sit beside a
		/// BattleManager.
		/// </summary>
		private BattleManager bMgr;
		private BattleEffectManager beMgr;
		/// <summary>
		/// Found by the scene path 3D/Card and passed to every spawned BattleCollisionBullet.
		/// </summary>
		private BattleBillboard bBillboard;
		/// <summary>
		/// Transform of the object named Main Camera. BillBoard copies its rotation, and DEATH_STAR
		/// shakes the target of the BattleCamera found on it.
		/// </summary>
		private Transform cameraTransform;
		/// <summary>
		/// Target object for MethodInfo.Invoke. Initialize sets it to this, so dispatched methods
		/// run as instance methods of this component.
		/// </summary>
		private object instance;
		private int seNum;
		private readonly int seLimitNum = 6;

		/// <summary>
		/// Raised when many of the effect coroutines start and lowered when they finish. It is
		/// serialized so the value can be watched in the inspector, and CoroutineCount lets outside
		/// code read or write it.
		/// </summary>
		[SerializeField] private int coroutineCount;
		public int CoroutineCount
		{
			get { return coroutineCount; }
			set { coroutineCount = value; }
		}

		public void Initialize(BattleEffectManager beMgr)
		{
			// Clearing first lets Initialize run again without Add throwing on a key that is
			// already present. additionalWeaponDic is not cleared here.
			effectMethodDic.Clear();
			// GameObject.Find returns null when no active object has the name, so both 3D/Card and
			// Main Camera must be active when this runs. Initialize must also run before
			// EffectUpdate, because every effect uses the references cached here.
			bBillboard = GameObject.Find("3D/Card").GetComponent<BattleBillboard>();
			bMgr = GetComponent<BattleManager>();
			this.beMgr = beMgr;
			cameraTransform = GameObject.Find("Main Camera").transform;

			string className = "Jalvabex.Battle.BattleWeaponEffectManager";
			// Resolved by full name from this assembly. It is the type whose public methods are
			// looked up for each weapon name.
			Type t = Type.GetType(className);

			// Enum.GetValues returns the values sorted, so for non-negative values the last
			// element is the largest, and the loop below covers 0 through that value.
			Array type = Enum.GetValues(typeof(BattleDefine.WEAPON_TYPE));
			Type type2 = typeof(BattleDefine.WEAPON_TYPE);
			instance = this;
			// Walks every integer from 0 to the largest enum value and skips gaps with IsDefined.
			// For example, values 0, 1 and 5 give six iterations and three entries.
			for (int i = 0; i < (int)type.GetValue(type.Length - 1) + 1; ++i)
			{
				if (Enum.IsDefined(type2, i))
				{
					string weaponName = Enum.GetName(type2, i);
					// Type.GetMethod returns null when no public method has this name, so each
					// WEAPON_TYPE name must match a public method here for dispatch to reach an
					// effect. A name shared by several overloads makes GetMethod throw.
					effectMethodDic.Add((BattleDefine.WEAPON_TYPE)i, t.GetMethod(weaponName));
				}
			}

			shaderTransparent = Shader.Find(BattleDefine.SHADER_TRANSPARENT);
			shaderAdditive = Shader.Find(BattleDefine.SHADER_ADDITIVE);
		}

		/// <summary>
		/// Used by pattern 4 in EffectUpdate. It starts SABER_COMMON with its default category and
		/// weapon type.
		/// </summary>
		private void CommonSaber(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
		}

		//=========================================================================
		public void EffectUpdate(IDictionary[] dic)
		{
			// Entry point for each attack. dic[0] is the action record holding the acting card's
			// unid, and dic[1] onward are result records, each naming a target by tunid. With
			// fewer than two records there is no target, so nothing plays.
			if (dic.Length < 2)
			{
				return;
			}
			IDictionary actiondic = dic[0];
			IDictionary resultdic = dic[1];
			// Only the first result's target is read here. It is used to detect an action aimed at
			// the acting card itself.
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			BattleCard enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));

			if (effectMethodDic.ContainsKey(ally.weaponType))
			{
				// When the first target is the acting card, Recover plays the heal effect on it
				// instead of the weapon's attack, whatever the weapon type.
				if (ally.unitID == enemy.unitID)
				{
					Recover(ally,ally,dic);
				}
				else
				{
					// Invoke only builds the iterator, and StartCoroutine runs it. Many weapon
					// methods just start a shared coroutine and yield once, so the real effect
					// runs on its own.
					StartCoroutine((IEnumerator)effectMethodDic[ally.weaponType].Invoke(instance, new object[] { dic }));
				}

			}
			else
			{
				// Marks that an additional-weapon entry was found, so the BLOW fallback is skipped
				// even when the pattern is not 0 to 4 and nothing plays.
				bool flag = false;
				// A linear scan rather than a key lookup. The first entry whose key equals the
				// weapon type is used, and the loop then stops.
				foreach (var keyValuePair in additionalWeaponDic)
				{
					if (keyValuePair.Key == (int)ally.weaponType)
					{
						switch (keyValuePair.Value.pattern)
						{
						case 0: // 0:装弾不要の近接系のCommon　例：フレイムスローワー
							StartCoroutine(CommonNearAnimation(dic,keyValuePair.Value.attackAnim,
								keyValuePair.Value.position,keyValuePair.Value.attackShader, keyValuePair.Value.attackSoundLabel,Vector3.zero));
							break;
						case 1: // 1:装弾不要の遠隔系のCommon
							StartCoroutine(CommonFarAnimation(dic, keyValuePair.Value.attackAnim,keyValuePair.Value.speed, keyValuePair.Value.rotation, keyValuePair.Value.attackShader,
								keyValuePair.Value.isBillBoard, keyValuePair.Value.attackSoundLabel));
							break;
						case 2: // 2:プレハブ/Battle/EffectFarのEffectを飛ばすやつ
							StartCoroutine(CommonFar(dic, keyValuePair.Value.prefabPath,keyValuePair.Value.speed,
								keyValuePair.Value.rotation, keyValuePair.Value.isPlural, keyValuePair.Value.attackSoundLabel));
							break;
						case 3:  // 3:BLASTERなどのPrefabを飛ばすやつ
							// Pattern 3 reuses a built-in effect: altType is cast to WEAPON_TYPE
							// and looked up in effectMethodDic, so it must name a value present
							// there.
							StartCoroutine((IEnumerator)effectMethodDic[(BattleDefine.WEAPON_TYPE)keyValuePair.Value.altType].Invoke(instance, new object[] { dic }));
							break;
						case 4:  // 4:SABERとかPUNCHが当たった判定でエフェクト飛ばすやつ
							CommonSaber(dic);
							break;
						}
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					// Fallback for a weapon type with neither a reflected method nor an additional
					// entry. It plays a generic hit with the usual melee timing and logs the type
					// and card name.
					StartCoroutine(BLOW (dic));
					Debug.Log ("MISSING WEAPON " + ally.weaponType + ally.name);
				}
			}


		}


		//=========================================================================

		//--------------------------------------------------------------------------
		public IEnumerator SABER_COMMON(IDictionary[] dic,BattleDefine.WEAPON_CATEGORY weaponCategory=BattleDefine.WEAPON_CATEGORY.SABER,
			BattleDefine.WEAPON_TYPE weaponType=BattleDefine.WEAPON_TYPE.NONE)
		{
			// The count is held from the start, through the random wait, and released only after
			// the sound at the end.
			coroutineCount++;
			IDictionary actiondic = dic[0];
			IDictionary resultdic = dic[1];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			BattleCard enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));

			// Random.Range with int arguments excludes the upper bound. The default 4 therefore
			// picks Action1 to Action3, and the spinning double blades, which use 5, can also pick
			// Action4.
			int upperRange = 4;
			switch (weaponType)
			{
			case BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_BLUE:
			case BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_RED:
			case BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_GREEN:
			case BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_PURPLE:
					upperRange = 5;
				break;
			}
			string animName = "Action"+UnityEngine.Random.Range(1,upperRange);
			// The random wait of 0 to 0.7 s staggers several melee attackers acting in the same
			// turn.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,NEAR_ATTACK_RANDOM_TIME));

			// Rebind returns the animator to its default state before Play, so the chosen Action
			// clip starts over instead of continuing from a previous swing.
			ally.effect_weapon_anim.Rebind();
			ally.effect_weapon_anim.Play(animName);

			yield return new WaitForSeconds(NEAR_ATTACK_DAMAGE_WAIT);
			// Damage for every result record is applied 0.125 s after the swing starts. For
			// example, a random wait of 0.4 s puts the damage 0.525 s after this coroutine began.
			ReceiveDamage(dic,ally,1);

            // Vehicle targets take the damage but get no SaberHit flash on their effect object.
            if (enemy.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
            	enemy.effect_obj.gameObject.SetActive(true);
            	enemy.effect_anim.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
            	enemy.effect_anim.Rebind();
            	enemy.effect_anim.Play("SaberHit");
            	// AutoStop on the effect manager hides the hit effect once its clip has played
            	// through.
            	StartCoroutine(beMgr.AutoStop(enemy.effect_anim));
			}

            // The spin sound plays only for SABER_4 weapons that picked Action3. Every other case,
            // including SABER_4 with Action1 or Action2, uses the ordinary swing sound.
            if (weaponCategory == BattleDefine.WEAPON_CATEGORY.SABER_4 && animName.Equals("Action3"))
            {
	            BattleUtil.PlaySound("se_battle_boss_saber_spin",BattleUtil.SOUND_TYPE.WEAPON,true);
            }
            else
            {
	            BattleUtil.PlaySound("se_battle_lightsaber_swing",BattleUtil.SOUND_TYPE.WEAPON,true);
            }
			coroutineCount--;
		}



		//--------------------------------------------------------------------------
		public IEnumerator SABER_DARK(IDictionary[] dic)
		{
            // Starts SABER_COMMON as a separate coroutine and yields one frame. The swing, damage
            // and sound then run independently of this wrapper, which ends on the next frame. The
            // saber wrappers below follow the same pattern and differ only in the arguments they
            // pass.
            StartCoroutine(SABER_COMMON(dic));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator RIOT_CONTROL_BATON(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator WOODEN_STAFF(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator TONFA(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator VIBROSWORD_BLASTER(IDictionary[] dic)
		{
			IDictionary actiondic = dic[0];
			// While the acting card is invoking its skill, the attack is shown as a blaster shot.
			// Otherwise it is a saber swing.
			if(!bMgr.isInvokeSkill(BattleDefine.ToInt(actiondic["unid"])))
			{
			    StartCoroutine(SABER_COMMON(dic));
			}
			else
			{
				// BLASTER_SPEED is indexed by bMgr.BattleSpeed, so each battle speed setting has
				// its own per-frame bolt step.
				StartCoroutine(CommonBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
			}
			yield return 0;
		}


        //--------------------------------------------------------------------------
        public IEnumerator SABER_BLUE(IDictionary[] dic)
        {
            StartCoroutine(SABER_COMMON(dic));
            yield return 0;
        }

        //--------------------------------------------------------------------------
        public IEnumerator SABER_RED(IDictionary[] dic)
        {
            StartCoroutine(SABER_COMMON(dic));
            yield return 0;
        }

        //--------------------------------------------------------------------------
        public IEnumerator SABER_GREEN(IDictionary[] dic)
        {
            StartCoroutine(SABER_COMMON(dic));
            yield return 0;
        }

        //--------------------------------------------------------------------------
        public IEnumerator SABER_PURPLE(IDictionary[] dic)
        {
            StartCoroutine(SABER_COMMON(dic));
            yield return 0;
        }

	    //--------------------------------------------------------------------------
	    public IEnumerator SABER_YELLOW(IDictionary[] dic)
	    {
		    StartCoroutine(SABER_COMMON(dic));
		    yield return 0;
	    }

	    //--------------------------------------------------------------------------
	    public IEnumerator SABER_WHITE(IDictionary[] dic)
	    {
		    StartCoroutine(SABER_COMMON(dic));
		    yield return 0;
	    }

		//--------------------------------------------------------------------------
		public IEnumerator SABER_CROSS_BLUE(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_CROSS_RED(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_CROSS_GREEN(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_CROSS_PURPLE(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_BLUE(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_RED(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_GREEN(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_PURPLE(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_YELLOW(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_WHITE(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_BLUE2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}
		//--------------------------------------------------------------------------
		public IEnumerator SABER2_RED2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_GREEN2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_PURPLE2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_YELLOW2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_WHITE2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER4_BLUE(IDictionary[] dic)
		{
			// The SABER_4 category only changes which sound SABER_COMMON plays after an Action3
			// swing.
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_4));
			yield return 0;
		}
		//--------------------------------------------------------------------------
		public IEnumerator SABER4_RED(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_4));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER4_GREEN(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_4));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER4_PURPLE(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_4));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_BLUE_2(IDictionary[] dic)
		{
			// Passes the default SABER category explicitly, which behaves the same as the
			// one-argument call.
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_RED_2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_GREEN_2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_PURPLE_2(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER2_BLUEGREEN(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER));
			yield return 0;
		}


		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_SPINNING_BLUE(IDictionary[] dic)
		{
			// Passing the spinning weapon type widens SABER_COMMON's animation range to include
			// Action4. The SABER_DOUBLE_BLADE category itself leads to the ordinary swing sound.
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_DOUBLE_BLADE,
				BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_BLUE));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_SPINNING_RED(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_DOUBLE_BLADE,
				BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_RED));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_SPINNING_GREEN(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_DOUBLE_BLADE,
				BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_GREEN));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_SPINNING_PURPLE(IDictionary[] dic)
		{
			StartCoroutine(SABER_COMMON(dic,BattleDefine.WEAPON_CATEGORY.SABER_DOUBLE_BLADE,
				BattleDefine.WEAPON_TYPE.SABER_DOUBLE_BLADE_SPINNING_PURPLE));
			yield return 0;
		}


		/// <summary>
		/// Plays the Set clip on the weapon animator and waits 0.4 s; SABER_THROW_COMMON yields on
		/// it, so the throw starts only after this pose. SABER_MAGNA cards also play Stanby on the
		/// extra animator and StanbyEffect on that animator's child named Effect, which must exist.
		/// </summary>
		private IEnumerator SaberReady(BattleCard bc)
		{
			float saberReadyTime = 0.4f;
			bc.effect_weapon_anim.Rebind();
			bc.effect_weapon_anim.Play("Set");
			if (bc.weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA)
			{
				bc.effect_weapon_anim_add.Rebind();
				bc.effect_weapon_anim_add.Play("Stanby");
				Animator anim = bc.effect_weapon_anim_add.transform.FindChild("Effect").GetComponent<Animator>();
				anim.Rebind();
				anim.Play("StanbyEffect");
			}
			yield return new WaitForSeconds(saberReadyTime);
		}

		//--------------------------------------------------------------------------
		private IEnumerator SABER_THROW_COMMON(IDictionary[] dic, BattleDefine.WEAPON_TYPE weaponType)
		{
			// The count is held through the 0.4 s ready pose and released before handing off to
			// CommonShoot, which raises it again for the flight.
			coroutineCount++;
			float saberThrowAnimationSpeed = 5.0f;
			IDictionary actiondic = dic[0];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			yield return StartCoroutine(SaberReady(ally));

			// Invisible is played after the ready pose, so the held saber disappears just as the
			// thrown effect is launched.
			ally.effect_weapon_anim.Rebind();
			ally.effect_weapon_anim.Play("Invisible");

			string animName = String.Empty;
			// Any type other than the four SABER_THROW values leaves animName empty, so
			// CommonShoot is asked to play an empty state name.
			switch (weaponType)
			{
				case BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE:
					animName = "SaberThrowBlue";
					break;
				case BattleDefine.WEAPON_TYPE.SABER_THROW_RED:
					animName = "SaberThrowRed";
					break;
				case BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN:
					animName = "SaberThrowGreen";
					break;
				case BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE:
					animName = "SaberThrowPurple";
					break;
			}
			coroutineCount--;
			// The arguments are: flight step from BLASTER_SPEED at the current battle speed; a 90
			// degree x tilt after aiming; no shader change; no billboard; animation at five times
			// normal speed; no extra random wait, since the ready pose already delayed the throw;
			// sorting order 6; and no penetration.
			StartCoroutine(CommonShoot(dic, animName, BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed],
				new Vector3(90.0f, 0.0f, 0.0f), null, false, saberThrowAnimationSpeed, false, 6,false));
			BattleUtil.PlaySound("se_battle_lightsaber_swing",BattleUtil.SOUND_TYPE.WEAPON,true);
		}

		/// <summary>
		/// Public entry found by name through effectMethodDic. It passes its own colour so
		/// SABER_THROW_COMMON picks the matching throw clip, and the other colours below do the
		/// same.
		/// </summary>
		public IEnumerator SABER_THROW_BLUE(IDictionary[] dic)
		{
			StartCoroutine(SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE));
            yield return 0;
		}

		public IEnumerator SABER_THROW_RED(IDictionary[] dic)
		{
			StartCoroutine(SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_RED));
            yield return 0;
		}

		public IEnumerator SABER_THROW_GREEN(IDictionary[] dic)
		{
			StartCoroutine(SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN));
            yield return 0;
		}

		public IEnumerator SABER_THROW_PURPLE(IDictionary[] dic)
		{
			StartCoroutine(SABER_THROW_COMMON(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		private void SaberThrowAndCombatCommonProcess(IDictionary[] dic,BattleDefine.WEAPON_TYPE weaponType)
		{
			// Chooses between a close swing and a saber throw from the acting card's position and
			// the battle's interval count.
			IDictionary actiondic = dic[0];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			bool isCombat = false;

			// ally_enemy_flag selects which starting row to compare with: DECK_INIT_POS_Z[0,0] for
			// the ally side and [1,0] for the other side, with the comparison reversed.
			if (ally.ally_enemy_flag)
			{
				Debug.Log("ALLY OOO " + ally.transform.localPosition.z);
				// The 0.01 margin absorbs float error. With a threshold of 1.0, an ally card at z
				// 0.995 still counts as in front, since 0.995 + 0.01 = 1.005.
				if (ally.transform.localPosition.z + 0.01f >= BattleDefine.DECK_INIT_POS_Z[0, 0])
				{
					isCombat = true;
				}
			}
			else
			{
				if (ally.transform.localPosition.z - 0.01f <= BattleDefine.DECK_INIT_POS_Z[1, 0])
				{
					isCombat = true;
				}
			}

			// Melee happens only when getCurrentIntervalNum is zero or below and the card is in
			// front. Otherwise the saber is thrown.
			if (bMgr.getCurrentIntervalNum() <= 0 && isCombat)
			{
				StartCoroutine(SABER_COMMON(dic));
			}
			else
			{
				StartCoroutine(SABER_THROW_COMMON(dic,weaponType));
			}
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_BLUE2(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_RED2(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_RED);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_GREEN2(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_PURPLE2(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_BLUE(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_RED(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_RED);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_GREEN(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_THROW_AND_COMBAT_PURPLE(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_THROW_AND_COMBAT_BLUE(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_BLUE);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_THROW_AND_COMBAT_RED(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_RED);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_THROW_AND_COMBAT_GREEN(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_GREEN);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_DOUBLE_BLADE_THROW_AND_COMBAT_PURPLE(IDictionary[] dic)
		{
			SaberThrowAndCombatCommonProcess(dic, BattleDefine.WEAPON_TYPE.SABER_THROW_PURPLE);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		private void SaberAndBlusterCommonProcess(IDictionary[] dic,BattleDefine.WEAPON_TYPE weaponType)
		{
			// Uses the same front-row and interval test as SaberThrowAndCombatCommonProcess, but a
			// card that fails the test fires a blaster bolt instead of throwing.
			IDictionary actiondic = dic[0];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			bool isCombat = false;

			if (ally.ally_enemy_flag)
			{
				if (ally.transform.localPosition.z + 0.01f >= BattleDefine.DECK_INIT_POS_Z[0, 0])
				{
					isCombat = true;
				}
			}
			else
			{
				if (ally.transform.localPosition.z - 0.01f <= BattleDefine.DECK_INIT_POS_Z[1, 0])
				{
					isCombat = true;
				}
			}

			if (bMgr.getCurrentIntervalNum() <= 0 && isCombat)
			{
				StartCoroutine(SABER_COMMON(dic));
			}
			else
			{
				StartCoroutine(CommonBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
			}
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_BLUE_AND_BLASTER(IDictionary[] dic)
		{
			SaberAndBlusterCommonProcess(dic,BattleDefine.WEAPON_TYPE.SABER_BLUE_AND_BLASTER);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_RED_AND_BLASTER(IDictionary[] dic)
		{
			SaberAndBlusterCommonProcess(dic,BattleDefine.WEAPON_TYPE.SABER_RED_AND_BLASTER);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_GREEN_AND_BLASTER(IDictionary[] dic)
		{
			SaberAndBlusterCommonProcess(dic,BattleDefine.WEAPON_TYPE.SABER_GREEN_AND_BLASTER);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_PURPLE_AND_BLASTER(IDictionary[] dic)
		{
			SaberAndBlusterCommonProcess(dic,BattleDefine.WEAPON_TYPE.SABER_PURPLE_AND_BLASTER);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator FORCE_PUSH(IDictionary[] dic)
		{
			coroutineCount++;
			// The push and the damage start together after the random wait of 0 to 0.7 s, with no
			// extra delay between them.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,NEAR_ATTACK_RANDOM_TIME));
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			// Only the first result's target is pushed, while ReceiveDamage applies every result
			// record from dic[1] on.
			StartCoroutine(beMgr.ForcePush(enemy));
			ReceiveDamage(dic,ally,1);
			coroutineCount--;
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator LIGHTNING(IDictionary[] dic)
		{
			// Near effect placed 0.6 above and 0.1 in front of the card. The prefab's shader is
			// kept because the shader name is empty, and its scale is kept because Vector3.zero
			// means no change.
			StartCoroutine(CommonNearAnimation(dic,"Lightning",new Vector3(0.0f, 0.6f, 0.1f),
				string.Empty,"se_battle_boss_dengeki",Vector3.zero));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator BLASTER_BLUE(IDictionary[] dic)
		{
			// All three blaster colours share CommonBlaster. The texture comes from the card's
			// weaponType inside it.
			StartCoroutine(CommonBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator BLASTER_RED(IDictionary[] dic)
		{
			StartCoroutine(CommonBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator BLASTER_GREEN(IDictionary[] dic)
		{
			StartCoroutine(CommonBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		/// <summary>
		/// Resolves the acting card from dic[0] and the first target from dic[1], then copies every
		/// record after the first into resultdic for the bullet. For a three-record array,
		/// resultdic has two elements, the old dic[1] and dic[2]. An array shorter than two throws
		/// on dic[1].
		/// </summary>
		private void SetAllyEnemy(IDictionary[] dic, out BattleCard ally, out BattleCard enemy, out IDictionary[] resultdic)
		{
			IDictionary actiondic = dic[0];
			IDictionary resultdic2 = dic[1];
			ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic2["tunid"]));
			resultdic = new IDictionary[dic.Length - 1];
			for (int i = 1; i < dic.Length; ++i)resultdic[i-1] = dic[i];
		}

		/// <summary>
		/// Spawns one flat bolt sprite and moves it toward the first target. The per-frame step is
		/// taken from BLASTER_SPEED at the current battle speed.
		/// </summary>
		private IEnumerator CommonBlaster(IDictionary[] dic,float speed)
		{
			coroutineCount++;
			// The wait comes before the cards are resolved, so positions are read when the shot
			// actually fires.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,BLASTER_RANDOM_TIME));
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			GameObject bullet
				= Instantiate(Resources.Load("Prefab/Battle/EffectBlaster")) as GameObject;
			// The bullet's collision component receives the result records without the action
			// record, plus the shooter and the first target.
			bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr,this,bBillboard,resultdic, new []{ally,enemy});
			string weapon_name = string.Empty;

			// Known colours map to fixed textures. Any other type first tries an alt_image path
			// from the battle's added-weapon list, falls back to the blue bolt, and logs the path
			// it chose.
			switch (ally.weaponType)
			{
			case BattleDefine.WEAPON_TYPE.BLASTER_BLUE:
			case BattleDefine.WEAPON_TYPE.SABER_BLUE_AND_BLASTER:
			case BattleDefine.WEAPON_TYPE.SABER_PURPLE_AND_BLASTER:
				weapon_name = "2DImage/Battle/Effect/BlasterBlue01";
				break;
			case BattleDefine.WEAPON_TYPE.BLASTER_RED:
			case BattleDefine.WEAPON_TYPE.SHIELD_BLASTER_RED:
			case BattleDefine.WEAPON_TYPE.SABER_RED_AND_BLASTER:
				weapon_name = "2DImage/Battle/Effect/BlasterRed01";
				break;
			case BattleDefine.WEAPON_TYPE.BLASTER_GREEN:
			case BattleDefine.WEAPON_TYPE.SABER_GREEN_AND_BLASTER:
				weapon_name = "2DImage/Battle/Effect/BlasterGreen01";
				break;
			case BattleDefine.WEAPON_TYPE.ION_CANNON:
				weapon_name = "2DImage/Battle/Effect/IonCannon";
				break;
			case BattleDefine.WEAPON_TYPE.VIBROSWORD_BLASTER:
				weapon_name = "2DImage/Battle/Effect/BlasterRed01";
				break;
			default:
				weapon_name = GetAltImage(ally.weaponType);
					if (weapon_name == string.Empty)
					{
					 weapon_name = "2DImage/Battle/Effect/BlasterBlue01";
					}
					Debug.Log("Common_Blaster Weapon_TYPE Missing! " + weapon_name);
			break;
			}

			Texture2D tex = Resources.Load(weapon_name) as Texture2D;
			// The sprite is built from the whole texture with its pivot at the top-left corner (0,
			// 1).
			bullet.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f,
					tex.width, tex.height), new Vector2(0.0f, 1.0f));

			// The start point is pushed 0.3 along z: forward for an ally shooter, backward for an
			// enemy one.
			bullet.transform.position = ally.obj.transform.position + new Vector3(0.0f,0.0f, ally.ally_enemy_flag ? CARD_BLASTER_DIFF : -CARD_BLASTER_DIFF);

			// The direction is the full 3D difference between the card objects. For example, a
			// difference of (0, 0, 4) normalizes to (0, 0, 1); with a step of 0.2 from
			// BLASTER_SPEED, the bolt moves 0.2 per frame and covers the distance in 20 frames.
			Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
			Vector3 norm = diff.normalized;
			norm *= BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed];
			// LookRotation points the bolt's z axis at the target, then Rotate tilts it 90 degrees
			// about its own x axis.
			bullet.transform.rotation = Quaternion.LookRotation(diff);
			bullet.transform.Rotate(90.0f, 0.0f, 0.0f);

			BattleUtil.PlaySound("se_battle_gun_fire",BattleUtil.SOUND_TYPE.WEAPON,true);
			// MoveBlaster and HitCheck run as separate coroutines. This coroutine ends after one
			// more frame while the bolt keeps flying.
			StartCoroutine(MoveBlaster(bullet.transform,norm));
			StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SHIELD_BLASTER_RED(IDictionary[] dic)
		{
			StartCoroutine(CommonBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}


		//--------------------------------------------------------------------------
		private IEnumerator CommonBigBlaster(IDictionary[] dic,float speed)
		{
			coroutineCount++;
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			// The random window here is 0 to 1 s, longer than CommonBlaster's 0.5 s.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,1.0f));

			string weapon_name = string.Empty;
			switch (ally.weaponType)
			{
			case BattleDefine.WEAPON_TYPE.BIG_BLASTER_BLUE:
			case BattleDefine.WEAPON_TYPE.BIG_BLASTER4_BLUE:
				weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
				break;
			case BattleDefine.WEAPON_TYPE.BIG_BLASTER_RED:
				weapon_name = "2DImage/Battle/Effect/BlasterRed02";
				break;
			case BattleDefine.WEAPON_TYPE.BIG_BLASTER_GREEN:
				weapon_name = "2DImage/Battle/Effect/BlasterGreen02";
				break;
			default:
					weapon_name = GetAltImage(ally.weaponType);
					if(weapon_name==string.Empty)
					{
					weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
					}
					Debug.Log("Common_Big_Blaster Weapon_TYPE Missing!");
				break;
			}
			Texture2D tex = Resources.Load(weapon_name) as Texture2D;
			GameObject bullet
				= Instantiate(Resources.Load("Prefab/Battle/EffectBlasterArea")) as GameObject;
			bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr,this,bBillboard,resultdic, new []{ally,enemy});
			Transform bulletTransform = bullet.transform;

			Rect rect = new Rect(0.0f, 0.0f,tex.width, tex.height);

			if (ally.ally_enemy_flag)
			{
				// The start point is 0.7 along z from the card, added for an ally shooter and
				// subtracted for an enemy one.
				bulletTransform.position = ally.obj.transform.position + VEHICLE_BLASTER_DIFF;
			}
			else
			{
				bulletTransform.position = ally.obj.transform.position - VEHICLE_BLASTER_DIFF;
			}

			Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
			Vector3 norm = diff.normalized;
			norm *= speed;

			// Each child bolt gets the texture and a random z offset from -3 to 0. Child 0 keeps
			// its place, so at least one bolt leads the group.
			for (int i = 0; i < bulletTransform.childCount; ++i)
			{
				Transform tr = bulletTransform.GetChild(i);
				tr.GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex,rect, new Vector2(0.0f, 1.0f));

				float diffBullet = UnityEngine.Random.Range(-3.0f, 0.0f);
				if (i == 0)diffBullet = 0.0f;
				tr.localPosition += new Vector3(0.0f, 0.0f, diffBullet);
				// Per-child step: the parent's z step plus the offset divided by 7 (the offset is
				// negated for ally shooters), all divided by 3. For example, an ally shooter with
				// norm.z 0.3 and offset -1.4 gets (0.3 + 0.2) / 3 ≈ 0.167 per frame. An enemy
				// shooter with norm.z -0.3 gets -0.167, which MoveBlasterChild turns positive with
				// Mathf.Abs.
				float speedLocal = (norm.z + (ally.ally_enemy_flag ? -diffBullet : diffBullet)/7.0f)/3.0f;
				// Each child also slides along its local z on top of the parent's movement,
				// handled by MoveBlasterChild.
				StartCoroutine(MoveBlasterChild(tr,speedLocal,ally,enemy.obj_card.transform));
			}
			// The parent is aimed after the children are set up. MoveBlaster then moves the whole
			// group by norm each frame.
			bulletTransform.rotation = Quaternion.LookRotation(diff);
			StartCoroutine(MoveBlaster(bulletTransform,norm));
			StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
			BattleUtil.PlaySound("se_battle_laser",BattleUtil.SOUND_TYPE.WEAPON,true);
		}

        /// <summary>
        /// Direction-dependent z test used by MoveBlasterChild.
        /// </summary>
        private delegate bool Compare(float x, float y);
		/// <summary>
		/// Keeps a child bolt hidden until it has passed the shooter's card plus 0.7 along z, and
		/// hides it again once it passes the target card's z. Meanwhile it steps the child's local
		/// z by |speed| every frame.
		/// </summary>
		private IEnumerator MoveBlasterChild(Transform childTransform, float speed,BattleCard ally,Transform enemyTransform)
		{
			childTransform.gameObject.SetActive(false);
			Transform allyTransform = ally.obj_card.transform;
			float diff = ally.ally_enemy_flag ? VEHICLE_BLASTER_DIFF.z : -VEHICLE_BLASTER_DIFF.z;
            BattleWeaponEffectManager.Compare comp;

            // Ally shooters fire toward larger z, so positions are tested with >=. Enemy shooters
            // fire toward smaller z and use <=.
            if (ally.ally_enemy_flag)
            {
                comp = (float x, float y) =>
                {
                    return x >= y;
                };
            }
            else
            {
                comp = (float x, float y) =>
                {
                    return x <= y;
                };
            }

			// Unity's overloaded null check ends the loop once the child is destroyed with its
			// bullet. Until then the loop runs every frame, even after the child is hidden.
			while (childTransform != null)
			{
				if (comp(childTransform.position.z, allyTransform.position.z + diff))
				{
					childTransform.gameObject.SetActive(true);
				}
				// This test runs after the show test, so a child that is already past the target
				// in the same frame ends up hidden.
				if (comp(childTransform.position.z, enemyTransform.position.z))
				{
					childTransform.gameObject.SetActive(false);
				}

				childTransform.localPosition += new Vector3(0.0f, 0.0f, Mathf.Abs(speed));
				yield return 0;
			}
		}

		//--------------------------------------------------------------------------
		public IEnumerator BLOW(IDictionary[] dic)
		{
			// Used both as a weapon method and as the fallback in EffectUpdate.
			coroutineCount++;
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdics = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdics);

			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,NEAR_ATTACK_RANDOM_TIME));
			IDictionary actiondic = dic[0];
			IDictionary resultdic = dic[1];
			// The cards are looked up again from dic[0] and dic[1] after the wait.
			ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));
			Transform tr = enemy.effect_obj;
			enemy.effect_anim.gameObject.SetActive(true);
			// BlowHit plays on the first target's effect object, which is placed at local z -0.1.
			enemy.effect_anim.Play("BlowHit");
			tr.localPosition = new Vector3(0, 0, -0.1f);



			ReceiveDamage(dic,ally,1);
			BattleUtil.PlaySound("se_quest_attack_human",BattleUtil.SOUND_TYPE.WEAPON,true);
			// Uses this class's AutoStop rather than the one on beMgr that SABER_COMMON uses.
			StartCoroutine(AutoStop(enemy.effect_anim));
			coroutineCount--;
		}





		//--------------------------------------------------------------------------
		public IEnumerator CHAIN(IDictionary[] dic)
		{
			// Near effect with the transparent shader, looked up by name, and scale (3, 1.5, 1).
			// The shader and scale apply only the first time this card plays a near effect,
			// because CommonNearAnimation sets isPlayEffect.
			StartCoroutine(CommonNearAnimation(dic,"Chain",new Vector3(0.0f, 0.4f, 0.1f),
				BattleDefine.SHADER_TRANSPARENT,"se_battle_chain",new Vector3(3.0f,1.5f,1.0f)));
            yield return 0;
		}



		//--------------------------------------------------------------------------
		public IEnumerator CommonShoot(IDictionary[] dic,string label, float speed,Vector3 eulerAngle,Shader shader = null,
			bool isBillBoard = false,float animationSpeed = 1.0f,bool isWait = true, int sortingOrder = -1,
			bool isPenetrate = false)
		{
			// Shared flying-effect coroutine: it spawns EffectFar, plays the named animator state
			// on it, aims or billboards it, and moves it toward the first target until its
			// collision component stops it.
			coroutineCount++;

			// isWait adds a random delay of 0 to 1 s. SABER_THROW_COMMON turns it off because its
			// ready pose already delays the shot.
			if (isWait)
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 1.0f));
			}
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			GameObject bullet
				= Instantiate(Resources.Load("Prefab/Battle/EffectFar")) as GameObject;
			Renderer renderer = bullet.GetComponent<Renderer>();
			// A null shader, the default, keeps the prefab material's shader. Accessing
			// renderer.material gives this bullet its own material instance.
			if (shader != null)
			{
				renderer.material.shader = shader;
			}
			// -1 is the default and means the prefab's sorting order is kept.
			if (sortingOrder != -1)
			{
				renderer.sortingOrder = sortingOrder;
			}

			// Penetration is only switched on here, never off, so a prefab already set to
			// penetrate keeps it.
			if (isPenetrate)
			{
				bullet.GetComponent<BattleCollisionBullet>().PenetrateFlag = true;
			}

			bullet.GetComponent<Animator>().Play(label);
			// Animator speed multiplies clip playback, so the 5 from a saber throw plays the clip
			// five times faster.
			bullet.GetComponent<Animator>().speed = animationSpeed;
			bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr,this,bBillboard,resultdic, new []{ally,enemy});
			// The effect spawns exactly at the shooter's position, with no forward offset, unlike
			// CommonBlaster.
			bullet.transform.position = ally.obj.transform.position;

			Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
			Vector3 norm = diff.normalized;
			norm *= speed;
			// Billboarded effects copy the camera's rotation every frame and ignore eulerAngle.
			// Other effects face the target and then add eulerAngle as a rotation relative to that
			// aim, such as a 90 degree x tilt.
			if (isBillBoard)
			{
				StartCoroutine(BillBoard(bullet.GetComponent<SpriteRenderer>()));
			}
			else
			{
				bullet.transform.rotation = Quaternion.LookRotation(diff);
				if (eulerAngle != Vector3.zero)
				{
					bullet.transform.Rotate(eulerAngle);
				}
			}
			StartCoroutine(MoveBlaster(bullet.transform,norm));
			StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
			yield return 0;
		}

		/// <summary>
		/// Runs until the sprite renderer is destroyed or disabled. The null test uses Unity's
		/// overloaded comparison, so a destroyed renderer ends the loop.
		/// </summary>
		private IEnumerator BillBoard(SpriteRenderer spriteRenderer)
		{
			while (spriteRenderer != null && spriteRenderer.enabled)
			{
				spriteRenderer.transform.rotation = cameraTransform.rotation;
				yield return 0;
			}

			Debug.Log("REMOVE BILLBOARD PROC");
		}

		//--------------------------------------------------------------------------
		public IEnumerator ENERGYBALL(IDictionary[] dic)
		{
			// A fixed step of 0.1 per frame, so this ball's speed does not follow the battle speed
			// setting. It is billboarded and drawn with the transparent shader.
			StartCoroutine(CommonShoot(dic,"EnergyBall",0.1f,Vector3.zero,shaderTransparent, true));
            yield return 0;
		}



		//--------------------------------------------------------------------------
		public IEnumerator THROW_STONE(IDictionary[] dic)
		{

            StartCoroutine(CommonShoot(dic,"Stone",0.1f,Vector3.zero,shaderTransparent, true));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator THERMAL_DETONATOR(IDictionary[] dic)
		{
			StartCoroutine(CommonShoot(dic,"ThermalDetonator",0.1f,Vector3.zero,shaderTransparent, true));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator ROCKET_LAUNCHER(IDictionary[] dic)
		{
			// The launch sound below plays at once, while CommonShoot may still be in its random
			// wait of 0 to 1 s, so the sound can come up to a second before the rocket appears.
			StartCoroutine(CommonShoot(dic,"Rocket",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]
				,new Vector3(90.0f,0.0f,0.0f),
				shaderTransparent));
			BattleUtil.PlaySound("se_ud_battle_attack3",BattleUtil.SOUND_TYPE.WEAPON,true);
			yield return 0;
		}



		//--------------------------------------------------------------------------
		public IEnumerator BIG_BLASTER_BLUE(IDictionary[] dic)
		{
            // The three big blaster colours share CommonBigBlaster and differ only in the texture
            // chosen from weaponType.
            StartCoroutine(CommonBigBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator BIG_BLASTER_RED(IDictionary[] dic)
		{
            StartCoroutine(CommonBigBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator BIG_BLASTER_GREEN(IDictionary[] dic)
		{
            StartCoroutine(CommonBigBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator BIG_BLASTER4_BLUE(IDictionary[] dic)
		{
			// This big blaster uses the area version, whose switch gives it the blue texture and
			// turns on penetration.
			StartCoroutine(CommonAreaBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		private IEnumerator CommonAreaBlaster(IDictionary[] dic,float speed)
		{
			// Spawns the EffectBlasterArea prefab as a wide volley. The parent is doubled in x,
			// each child is doubled in y and jittered along z, and the whole group flies straight
			// along z.
			coroutineCount++;

			Vector3 bulletParentScale = new Vector3(2.0f, 1.0f, 1.0f);
			Vector3 bulletChildScale = new Vector3(1.0f, 2.0f, 1.0f);

			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);
			GameObject bullet
				= Instantiate(Resources.Load("Prefab/Battle/EffectBlasterArea")) as GameObject;


			string weapon_name = string.Empty;
			// AREA_PENETRATE and BIG_BLASTER4_BLUE also set PenetrateFlag on the bullet; AREA_WIDE
			// does not.
			switch (ally.weaponType)
			{
			case BattleDefine.WEAPON_TYPE.AREA_WIDE:
				weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
				break;
			case BattleDefine.WEAPON_TYPE.AREA_PENETRATE:
				weapon_name = "2DImage/Battle/Effect/BlasterRed02";
				bullet.GetComponent<BattleCollisionBullet>().PenetrateFlag = true;
				break;
			case BattleDefine.WEAPON_TYPE.BIG_BLASTER4_BLUE:
				weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
				bullet.GetComponent<BattleCollisionBullet>().PenetrateFlag = true;
				break;
			default:
					weapon_name = GetAltImage(ally.weaponType);
					if(weapon_name==string.Empty)
					{
					weapon_name = "2DImage/Battle/Effect/BlasterBlue02";
					}
					Debug.Log("Common_Area_Blaster Weapon_TYPE Missing!");
			break;
			}
			bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr,this,bBillboard,resultdic, new []{ally,enemy});

			Texture2D tex = Resources.Load(weapon_name) as Texture2D;
			Transform bulletTransform = bullet.transform;
			bulletTransform.localScale = bulletParentScale;

			for (int i = 0; i < bulletTransform.childCount; ++i)
			{
				bulletTransform.GetChild(i).GetComponent<SpriteRenderer>().sprite = Sprite.Create(tex,
					new Rect(0.0f, 0.0f,tex.width, tex.height), new Vector2(0.0f, 1.0f));

				// Random.Range with float arguments is inclusive, so each child shifts by -0.35 to
				// 0.35.
				bulletTransform.GetChild(i).localPosition += new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-0.35f, 0.35f));
				bulletTransform.GetChild(i).localScale = bulletChildScale;
			}


			if (ally.ally_enemy_flag)
			{
				bulletTransform.position = ally.obj.transform.position + VEHICLE_BLASTER_DIFF;
			}
			else
			{
				bulletTransform.position = ally.obj.transform.position - VEHICLE_BLASTER_DIFF;
			}

			Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
			// Dropping x and y makes the volley fly parallel to the z axis whatever the side
			// offset between the cards. For example, a difference of (1.5, 0.2, 3) becomes (0, 0,
			// 3), which normalizes to (0, 0, 1) and is then scaled by speed.
			diff = new Vector3(0.0f, 0.0f, diff.z);
			Vector3 norm = diff.normalized;
			norm *= speed;
			bulletTransform.rotation = Quaternion.LookRotation(diff);
			BattleUtil.PlaySound("se_battle_laser",BattleUtil.SOUND_TYPE.WEAPON,true);
			StartCoroutine(MoveBlaster(bullet.transform,norm));
			StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator AREA_WIDE(IDictionary[] dic)
		{
			StartCoroutine(CommonAreaBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator AREA_PENETRATE(IDictionary[] dic)
		{
			StartCoroutine(CommonAreaBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator AREA_CONVEX_MISSILE(IDictionary[] dic)
		{
			StartCoroutine(CommonShoot(dic,"Missile1",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]
				,new Vector3(90.0f,0.0f,0.0f),shaderTransparent));
			BattleUtil.PlaySound("se_ud_battle_attack3",BattleUtil.SOUND_TYPE.WEAPON,true);
			yield return 0;
		}



		//--------------------------------------------------------------------------
		public IEnumerator AREA_CROSS_PROTON_BOMB(IDictionary[] dic)
		{
			StartCoroutine(CommonShoot(dic,"Bomb",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed],
				Vector3.zero, null, true));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator AREA_CONVEX_ENERGY_BALL(IDictionary[] dic)
		{
			StartCoroutine(CommonShoot(dic,"EnergyBallVehicle",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed],
				Vector3.zero, null, true));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator AREA_CROSS_SEISMIC_CHARGE(IDictionary[] dic)
		{
			StartCoroutine(CommonShoot(dic,"SeismicCharge",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed],
				Vector3.zero,shaderTransparent, true));
            yield return 0;
		}



		//--------------------------------------------------------------------------
		public IEnumerator MAGNAGUARD(IDictionary[] dic)
		{
			// Plays one of Action1 to Action3 on the weapon animator (the int upper bound 4 is
			// excluded) and deals damage 0.125 s later, with the electric sound.
			coroutineCount++;
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,NEAR_ATTACK_RANDOM_TIME));
			IDictionary actiondic = dic[0];
			IDictionary resultdic = dic[1];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));

			string anim_name = "Action"+UnityEngine.Random.Range(1,4);
			ally.effect_weapon_anim.Rebind();
			ally.effect_weapon_anim.Play(anim_name);
			yield return new WaitForSeconds(NEAR_ATTACK_DAMAGE_WAIT);

			ReceiveDamage(dic,ally,1);
			BattleUtil.PlaySound("se_battle_boss_dengeki",BattleUtil.SOUND_TYPE.WEAPON,true);
			coroutineCount--;
            yield return 0;
		}




		//--------------------------------------------------------------------------
		public IEnumerator HUGE_CREATURE(IDictionary[] dic)
		{
            // No random wait here: the Boss clip, the title sound and the damage all start on the
            // frame the effect is dispatched.
            IDictionary actiondic = dic[0];
            IDictionary resultdic = dic[1];
            BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
            BattleCard enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));
			Animator anim = ally.effect_weapon_anim;
			Transform tr = anim.transform;
			tr.gameObject.SetActive(true);
			anim.Rebind();
			anim.Play("Boss");

			BattleUtil.PlaySound("se_forcebattle_title",BattleUtil.SOUND_TYPE.OTHER,false);
			// Local position and rotation are set only the first time this card plays an effect.
			// Later calls reuse whatever placement is left.
			if (!ally.isPlayEffect)
			{
				tr.localPosition = new Vector3(0.0f,-0.4f,-0.8f);
				tr.localRotation = Quaternion.identity;
				ally.isPlayEffect = true;
			}




			ReceiveDamage(dic,ally,1);
			// AutoStop hides the weapon animator's object once the clip has played through.
			StartCoroutine(AutoStop(anim));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		private IEnumerator CommonCardEffect(IDictionary[] dic, string label)
		{
			// Support effect: plays the label clip on the target's plus_status animator and on the
			// acting card's own card animator, then applies only the first result record.
			IDictionary actiondic = dic[0];
			IDictionary resultdic = dic[1];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			BattleCard target = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));
			target.plus_status.anim.gameObject.SetActive(true);
			Transform tr = target.plus_status.anim.transform;
			Vector3 localScale = Vector3.zero;
			// Vehicle scale follows the card's aspect ratio. With RECOVER_VEHICLE_SCALE S and size
			// (2, 1), x exceeds y, so the base is (S, 2S, 1). Characters use the fixed base scale
			// from BattleDefine.
			if (target.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				if (target.size.x > target.size.y)
				{
					localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE,
						BattleDefine.RECOVER_VEHICLE_SCALE*target.size.x/target.size.y,1.0f);
				}
				else
				{
					localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE*target.size.y/target.size.x,
						BattleDefine.RECOVER_VEHICLE_SCALE,1.0f);
				}
			}
			else
			{
				localScale = BattleDefine.RECOVER_CHARACTER_BASE_SCALE;
			}

			// Both axes are then multiplied by the smaller side. For size (2, 1) that is 1, so the
			// example above stays (S, 2S).
			float size = target.size.x > target.size.y ? target.size.y : target.size.x;
			tr.localScale = new Vector3(localScale.x*size,localScale.y*size,1.0f);
			tr.localPosition = new Vector3(0,0, -0.1f);
			tr.localRotation = Quaternion.identity;
			target.plus_status.anim.Rebind();
			target.plus_status.anim.Play(label);
			StartCoroutine(AutoStop(target.plus_status.anim));
			BattleUtil.PlaySound("se_battle_heal_01",BattleUtil.SOUND_TYPE.OTHER,false);
			ally.obj_card_anim.Rebind();
			ally.obj_card_anim.Play(label);
			// Unlike ReceiveDamage, this applies only the first result record, with the acting
			// card and this target.
			bMgr.ReceiveDamage(resultdic,new []{ally,target});
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator RECOVER_LIFE(IDictionary[] dic)
		{
			// The recover methods differ only in the clip label they pass.
			// RECOVER_MACHINE_LIGHTNING and the saber variants reuse the machine and life clips.
			StartCoroutine(CommonCardEffect(dic,"RecoverLife"));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator RECOVER_MACHINE(IDictionary[] dic)
		{
			StartCoroutine(CommonCardEffect(dic,"RecoverMachine"));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator RECOVER_MACHINE_LIGHTNING(IDictionary[] dic)
		{
            StartCoroutine(CommonCardEffect(dic,"RecoverMachine"));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator RECOVER_LIFE_SABER_BLUE(IDictionary[] dic)
		{
            StartCoroutine(CommonCardEffect(dic,"RecoverLife"));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator RECOVER_LIFE_SABER_GREEN(IDictionary[] dic)
		{
            StartCoroutine(CommonCardEffect(dic,"RecoverLife"));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator FLAME_THROWER_SWEEP(IDictionary[] dic)
		{
		    // Same clip, offset and scale as FLAME_THROWER2. FLAME_THROWER uses FlameThrower1,
		    // placed higher at 1.3.
		    StartCoroutine(CommonNearAnimation(dic,"FlameThrower2",new Vector3(0.0f, 1.05f, 0.1f),
				string.Empty,"se_boba_fett",new Vector3(4.081633f, 2.0f, 1.0f)));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator FLAME_THROWER(IDictionary[] dic)
		{
			StartCoroutine(CommonNearAnimation(dic,"FlameThrower1",new Vector3(0.0f, 1.3f, 0.1f),
				string.Empty,"se_boba_fett",new Vector3(4.081633f, 2.0f, 1.0f)));
            yield return 0;
		}
		//--------------------------------------------------------------------------
		public IEnumerator FLAME_THROWER2(IDictionary[] dic)
		{
			StartCoroutine(CommonNearAnimation(dic,"FlameThrower2",new Vector3(0.0f, 1.05f, 0.1f),
				string.Empty,"se_boba_fett",new Vector3(4.081633f, 2.0f, 1.0f)));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator STUNFORCE_GREEN(IDictionary[] dic)
		{
			// Tilted 90 degrees about x after aiming, with the prefab's shader. The swing sound
			// plays at once, ahead of CommonShoot's random wait.
			StartCoroutine(CommonShoot(dic,"StunForce",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]
				,new Vector3(90.0f,0.0f,0.0f)));
			BattleUtil.PlaySound("se_battle_lightsaber_swing",BattleUtil.SOUND_TYPE.WEAPON,true);
			yield return 0;
		}


		//--------------------------------------------------------------------------
		public IEnumerator STUNBLASTER_RED(IDictionary[] dic)
		{
			// Plays the StunBlasterBlue state with no extra rotation. The gun sound plays before
			// CommonShoot's random wait ends.
			StartCoroutine(CommonShoot(dic,"StunBlasterBlue",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed],Vector3.zero));
			BattleUtil.PlaySound("se_battle_gun_fire",BattleUtil.SOUND_TYPE.WEAPON,true);
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator ION_CANNON(IDictionary[] dic)
		{
            // Goes through CommonBlaster, whose switch gives ION_CANNON the IonCannon texture.
            StartCoroutine(CommonBlaster(dic,BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]));
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator DEATH_STAR(IDictionary[] dic)
		{
			// Runs at once, with no wait. It moves the weapon animator, plays DeathStarAction1,
			// spawns the laser particle at a fixed world position for the acting side, damages
			// every target, resets the card's death star counter and shakes the camera target.
			IDictionary actiondic = dic[0];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			ally.effect_weapon_anim.transform.localPosition = TARKIN_MERCILESS_ACTION;
			ally.effect_weapon_anim.Play("DeathStarAction1");
			GameObject deathstar = Instantiate(Resources.Load(BattleDefine.DEATH_STAR_LASER_PATH)
					, ally.ally_enemy_flag ? DEATH_STAR_LASER_POS[0] : DEATH_STAR_LASER_POS[1],
				Quaternion.identity) as GameObject;
			// BattleUtil.AutoDestroy receives the particle system, so the spawned object needs one
			// on its root.
			StartCoroutine(BattleUtil.AutoDestroy(deathstar.GetComponent<ParticleSystem>()));

			ReceiveDamage(dic,ally,1);
			ally.tarkin_death_star_count = 0;
			BattleCamera cameraMove
				= cameraTransform.GetComponent<BattleCamera>();

			// Shakes the BattleCamera's target object on x by -0.7 over 2 s, easing out.
			iTween.ShakePosition(cameraMove.TargetObj.gameObject,
				iTween.Hash("x", -0.7f, "time", 2.0f, "speed", 0.3f, "easeType", iTween.EaseType.easeOutQuad));
			BattleUtil.PlaySound("se_battle_god_fire01",BattleUtil.SOUND_TYPE.OTHER,false);
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator FINALIZER(IDictionary[] dic)
		{
			IDictionary actiondic = dic[0];
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			// Spawns the particle at the first target's position rather than the shooter's, then
			// damages every result record at once.
			GameObject deathstar = Instantiate(Resources.Load(BattleDefine.FINALIZER_PATH),
				enemy.obj.transform.position,Quaternion.identity) as GameObject;

			StartCoroutine(BattleUtil.AutoDestroy(deathstar.GetComponent<ParticleSystem>()));
			ReceiveDamage(dic,ally,1);
			BattleUtil.PlaySound("se_battle_god_fire01",BattleUtil.SOUND_TYPE.OTHER,false);
            yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator HARPOON(IDictionary[] dic)
		{
			// Tilted 90 degrees about x and drawn with the transparent shader. No sound is played
			// here.
			StartCoroutine(CommonShoot(dic,"Harpoon",BattleDefine.BLASTER_SPEED[bMgr.BattleSpeed]
				,new Vector3(90.0f,0.0f,0.0f), shaderTransparent));
			yield return 0;
		}

		//--------------------------------------------------------------------------
		public IEnumerator SABER_MAGNA(IDictionary[] dic)
		{
			// Two random waits stack: this one and the one inside SABER_COMMON, each 0 to 0.7 s.
			// Damage therefore lands between 0.125 and 1.525 s after this coroutine starts.
			coroutineCount++;
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,NEAR_ATTACK_RANDOM_TIME));
			IDictionary actiondic = dic[0];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			StartCoroutine(SABER_COMMON(dic));

			string anim_name = "Action"+UnityEngine.Random.Range(1,4);
			// The extra animator plays its own pick of Action1 to Action3, chosen independently of
			// the swing that SABER_COMMON picks.
			ally.effect_weapon_anim_add.Rebind();
			ally.effect_weapon_anim_add.Play(anim_name);

			coroutineCount--;
			yield return 0;
			// The electric sound plays one frame after the count is released.
			BattleUtil.PlaySound("se_battle_boss_dengeki",BattleUtil.SOUND_TYPE.WEAPON,true);
		}


		//--------------------------------------------------------------------------
		public IEnumerator BWING_LASER(IDictionary[] dic)
		{
			// The count covers the 0.5 s lead-in and the 1.5 s after the damage, 2 s in all.
			coroutineCount++;

			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			yield return new WaitForSeconds(0.5f);
			GameObject bullet
				= Instantiate(Resources.Load(BattleDefine.BWING_LASER_PATH)) as GameObject;
			StartCoroutine(BattleUtil.AutoDestroy(bullet.GetComponent<ParticleSystem>()));
			Transform bulletTransform = bullet.transform;
			// The laser starts one unit along z from the shooter, added on the ally side and
			// subtracted on the enemy side.
			Vector3 pos = new Vector3(0.0f, 0.0f, 1.0f);
			Debug.Log("<color=lime>POS </color>" +ally.obj.transform.position);
			if (ally.ally_enemy_flag)
			{
				bulletTransform.position = ally.obj.transform.position + pos;
				// The ally side keeps the prefab's orientation and sets sorting order 0. The enemy
				// side turns the laser 180 degrees about y and sets the particle start size to 2.
				bulletTransform.GetComponent<RendererSortingOrder>().SortingOrder = 0;


			}
			else
			{
				bulletTransform.position = ally.obj.transform.position - pos;
				bulletTransform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				bulletTransform.GetComponent<ParticleSystem>().startSize = 2.0f;
			}

			BattleUtil.PlaySound("se_battle_god_fire01",BattleUtil.SOUND_TYPE.OTHER,false);
			ReceiveDamage(dic,ally,1);
			yield return new WaitForSeconds(1.5f);
			coroutineCount--;
		}

		/// <summary>
		/// Returns the alt_image of the first entry in bMgr.AddWeaponList whose weapon_type matches
		/// and whose alt_image is not null. Entries that are not dictionaries are skipped. A
		/// missing list or no match gives an empty string, which the blaster switches replace with
		/// a default texture.
		/// </summary>
		private string GetAltImage(BattleDefine.WEAPON_TYPE weapon_type)
		{
			IList weapon_list = bMgr.AddWeaponList;
			if (weapon_list != null)
			{
				for (int i = 0; i < weapon_list.Count; ++i)
				{
					IDictionary dic = weapon_list[i] as IDictionary;
					if( dic != null )
					{
						if (BattleDefine.ToInt(dic["weapon_type"]) == (int)weapon_type
							&& dic["alt_image"] != null)
						{
						    Debug.Log("<color=lime>ALT IMAGE = " + dic["alt_image"].ToString() + "</color>");
							return dic["alt_image"].ToString();
					    }
					}
				}

				return string.Empty;
			}
			return string.Empty;
		}

		///////This methodis used for every weapons which strikes
		public void ReceiveDamage(IDictionary[] dic,BattleCard ally,int initnum)
		{
			// Starts at initnum to skip the action record, and each later record names its own
			// target by tunid. With four records and initnum 1, dic[1], dic[2] and dic[3] are
			// applied in order, each paired with the same acting card.
			for (int i = initnum; i < dic.Length; ++i)
			{
				IDictionary resultdic2 = dic[i];
				BattleCard enemy2 = bMgr.GetCard(BattleDefine.ToInt(resultdic2["tunid"]));
				bMgr.ReceiveDamage(dic[i],new []{ally,enemy2});
			}
		}

		/// <summary>
		/// Adds norm to the world position every frame, so the effect's speed depends on the frame
		/// rate.
		/// </summary>
		private IEnumerator MoveBlaster(Transform bullet,Vector3 norm)
		{
			// 追尾のできていないListBuster 対応するとき注意 bulletid 確認
			BattleCollisionBullet battleCollisionBullet = bullet.GetComponent<BattleCollisionBullet>();
			// Snapshot of the bullet id at launch. Movement stops when moveFlag turns false or
			// when the component's bulletid no longer equals this snapshot.
			int bulletid = battleCollisionBullet.bulletid;
			// The bullet != null test runs first and uses Unity's overloaded null check, so the
			// loop ends once the bullet is destroyed.
			while (bullet != null && (battleCollisionBullet.moveFlag && battleCollisionBullet.bulletid == bulletid))
			{
				bullet.position += new Vector3(norm.x, norm.y, norm.z);
				yield return 0;
			}
		}

		//--------------------------------------------------------------------------
		public void Recover(BattleCard from, BattleCard to, IDictionary[] dic)
		{
			// Self-heal path from EffectUpdate. The clip is RecoverMachine for vehicles and
			// RecoverLife otherwise, and the scale follows the same aspect-ratio rule as
			// CommonCardEffect.
			string se_label = string.Empty;
			to.plus_status.anim.gameObject.SetActive(true);
			Transform tr = to.plus_status.anim.transform;
			Vector3 localScale = Vector3.zero;
			if (to.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				se_label = "RecoverMachine";
				if (to.size.x > to.size.y)
				{
					localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE,
						BattleDefine.RECOVER_VEHICLE_SCALE*to.size.x/to.size.y,1.0f);
				}
				else
				{
					localScale = new Vector3(BattleDefine.RECOVER_VEHICLE_SCALE*to.size.y/to.size.x,
						BattleDefine.RECOVER_VEHICLE_SCALE,1.0f);
				}
			}
			else
			{
				se_label = "RecoverLife";
				localScale = BattleDefine.RECOVER_CHARACTER_BASE_SCALE;
			}

			float size = to.size.x > to.size.y ? to.size.y : to.size.x;

			tr.localScale = new Vector3(localScale.x*size,localScale.y*size,1.0f);
			tr.localPosition = new Vector3(0,0, -0.1f);
			tr.localRotation = Quaternion.identity;
			to.plus_status.anim.Rebind();
			to.plus_status.anim.Play(se_label);
			StartCoroutine(AutoStop(to.plus_status.anim));
			BattleUtil.PlaySound("se_battle_heal_01",BattleUtil.SOUND_TYPE.OTHER,false);
			// Every result record is applied with the healed card in the acting slot.
			ReceiveDamage(dic,to,1);
		}

		/// <summary>
		/// Polls layer 0 each frame and destroys the animator's GameObject once normalizedTime
		/// passes 1, meaning the current state has played through once. A looping state also passes
		/// 1 after its first loop.
		/// </summary>
		public IEnumerator AutoDestroy(Animator anim)
		{
			while (true)
			{
				AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);

				if (animInfo.normalizedTime > 1.0f)
				{
					Destroy(anim.gameObject);
					break;
				}
				yield return 0;
			}
		}

		//--------------------------------------------------------------------------
		public IEnumerator AutoStop(Animator anim)
		{
			// Uses the same test as AutoDestroy but only deactivates the object, so it can be
			// shown and played again later.
			while (true)
			{
				AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
				if (animInfo.normalizedTime > 1.0f)
				{
					anim.gameObject.SetActive(false);
					break;
				}
				yield return 0;
			}
		}




		/// <summary>
		/// Shared melee effect on the acting card's weapon animator. After a random wait of 0 to
		/// 0.7 s it shows and plays anim_label with its sound, places the effect (first time only),
		/// waits 0.125 s, applies every result record and hides the effect when the clip ends. For
		/// an enemy card the offset is negated and the effect turned 180 degrees about z, so (0,
		/// 0.6, 0.1) becomes (0, -0.6, -0.1).
		/// </summary>
		public IEnumerator CommonNearAnimation(IDictionary[] dic,string anim_label
			,Vector3 pos,string shader, string sound_label,Vector3 scale )
		{
			coroutineCount++;
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f,NEAR_ATTACK_RANDOM_TIME));
			IDictionary actiondic = dic[0];
			IDictionary resultdic = dic[1];
			BattleCard ally = bMgr.GetCard(BattleDefine.ToInt(actiondic["unid"]));
			BattleCard enemy = bMgr.GetCard(BattleDefine.ToInt(resultdic["tunid"]));
			Animator anim = ally.effect_weapon_anim;
			Transform tr = anim.transform;
			tr.gameObject.SetActive(true);
			anim.Rebind();
			anim.Play(anim_label);
			BattleUtil.PlaySound(sound_label,BattleUtil.SOUND_TYPE.WEAPON,true);
			// isPlayEffect is never cleared in this class, so the placement, shader and scale from
			// a card's first near effect stay for its later ones. An empty shader name or a zero
			// scale leaves the current value.
			if (!ally.isPlayEffect)
			{
				if (!string.IsNullOrEmpty(shader))
				{
					anim.transform.GetComponent<Renderer>().material.shader = Shader.Find(shader);
				}

				if (ally.ally_enemy_flag)
				{
					tr.localPosition = pos;
					tr.localRotation = Quaternion.identity;
				}
				else
				{
					tr.localPosition = -pos;
					tr.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
				}
				if (scale != Vector3.zero) tr.localScale = scale;
				ally.isPlayEffect = true;
			}
			yield return new WaitForSeconds(NEAR_ATTACK_DAMAGE_WAIT);

			ReceiveDamage(dic,ally,1);
			StartCoroutine(AutoStop(anim));
			coroutineCount--;
		}




		/// <summary>
		/// Used by additional-weapon pattern 1. It spawns EffectFar with no random wait, applies a
		/// shader looked up by name when one is given, and flies it like CommonShoot. A non-zero
		/// eulerAngle here replaces the aimed rotation with that absolute rotation instead of
		/// adding to it.
		/// </summary>
		public IEnumerator CommonFarAnimation(IDictionary[] dic,string label, float speed,Vector3 eulerAngle,string shader,
			bool isBillBoard,string soundLabel)
		{
			coroutineCount++;
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			GameObject bullet
				= Instantiate(Resources.Load("Prefab/Battle/EffectFar")) as GameObject;
			if (!string.IsNullOrEmpty(shader))
			{
				bullet.GetComponent<Renderer>().material.shader = Shader.Find(shader);
			}

			bullet.GetComponent<Animator>().Play(label);
			bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr,this,bBillboard,resultdic,
				new BattleCard[]{ally,enemy});
			bullet.transform.position = ally.obj.transform.position;

			Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
			Vector3 norm = diff.normalized;
			norm *= speed;
			if (isBillBoard)
			{
				StartCoroutine(BillBoard(bullet.GetComponent<SpriteRenderer>()));
			}
			else
			{
				bullet.transform.rotation = Quaternion.LookRotation(diff);
				if (eulerAngle != Vector3.zero)
				{
					bullet.transform.rotation = Quaternion.Euler(eulerAngle);
				}
			}
			BattleUtil.PlaySound(soundLabel,BattleUtil.SOUND_TYPE.WEAPON,true);
			StartCoroutine(MoveBlaster(bullet.transform,norm));
			StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
			yield return 0;
		}

		/// <summary>
		/// Used by additional-weapon pattern 2. It spawns any prefab by Resources path, which must
		/// carry BattleCollisionBullet, and can jitter each child by up to 0.35 along z. It then
		/// aims the prefab at the first target and adds eulerAngle relative to that aim.
		/// </summary>
		private IEnumerator CommonFar(IDictionary[] dic, string path, float speed,
			Vector3 eulerAngle,bool isPlural,string soundLabel)
		{
			coroutineCount++;
			BattleCard ally = null;
			BattleCard enemy = null;
			IDictionary[] resultdic = null;
			SetAllyEnemy(dic,out ally, out enemy, out resultdic);

			GameObject bullet
				= Instantiate(Resources.Load(path)) as GameObject;

			bullet.GetComponent<BattleCollisionBullet>().SetBattleCard(bMgr,this,bBillboard,resultdic, new []{ally,enemy});
			Transform tr = bullet.transform;
			bullet.transform.position = ally.obj.transform.position;

			if (isPlural)
			{
				for (int i = 0; i < tr.childCount; ++i)
				{
					tr.GetChild(i).localPosition += new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-0.35f, 0.35f));
				}
			}
			Vector3 diff = enemy.obj.transform.position - ally.obj.transform.position;
			Vector3 norm = diff.normalized;
			norm *= speed;
			bullet.transform.rotation = Quaternion.LookRotation(diff);
			// Rotate with Vector3.zero leaves the aim unchanged, so no zero check is needed here.
			bullet.transform.Rotate(eulerAngle);

			BattleUtil.PlaySound(soundLabel,BattleUtil.SOUND_TYPE.WEAPON,true);
			StartCoroutine(MoveBlaster(bullet.transform,norm));
			StartCoroutine(bullet.GetComponent<BattleCollisionBullet>().HitCheck());
			yield return 0;
		}
	}
	//=========================================================================
}
