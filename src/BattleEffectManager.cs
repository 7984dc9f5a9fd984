/*
 * Plays the visual and sound cues that battle skills put on cards, using a table of local offsets
 * for each animation name that Initialize fills and FindAdditionalEffect can extend.
 * PlayEffectList is the main path. GetEffectCardDictionary turns an effect type and a skill
 * dictionary into card-to-animation pairs, sets skillSoundLabel and starts some effects directly
 * (power-up glows, shader fades, standby animations). The label's sound then plays, and each pair
 * goes through PlayEffect to PlayEffectFunc. Effects that reuse a card's own effect object are
 * queued in autoStopList, and the AutoStop coroutine hides each one once its animation has run
 * through. Initialize has to come first, since bMgr and the offset table are used by almost every
 * other method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleEffectManager : MonoBehaviour {

	/// <summary>
	/// Pairs a card effect object with the Animator whose state 0 decides when AutoStop deactivates
	/// it.
	/// </summary>
	class AutoStopObj{
		public GameObject go;
		public Animator anim;
		public AutoStopObj(GameObject go, Animator anim){
			this.go 	= go;
			this.anim 	= anim;
		}
	}
	
	/// <summary>
	/// Set by Initialize and used to turn unit ids into BattleCard instances and to read battle
	/// speed, base data and the additional skill list.
	/// </summary>
	private BattleManager bMgr								= null;
	/// <summary>
	/// Effects waiting to be hidden. PlayEffectFunc's reuse path fills it, and only the
	/// parameterless AutoStop coroutine drains it.
	/// </summary>
	private List<AutoStopObj> autoStopList					= new List<AutoStopObj>();
	/// <summary>
	/// Maps an animation state name to the local position its effect takes under the card.
	/// PlayEffectFunc indexes it directly, so a name must be present before it is played.
	/// </summary>
	private Dictionary<string, Vector3> effectDic			= new Dictionary<string, Vector3>();
	/// <summary>
	/// Set by the last GetEffectCardDictionary or FindAdditionalEffect call and read by
	/// PlayEffectList. A branch that does not assign it leaves the earlier value in place, and an
	/// empty value means no sound.
	/// </summary>
	private string skillSoundLabel 							= string.Empty;
	
	/// <summary>
	/// Used as the local scale of the background object that TarkinTheMerciless creates, not as a
	/// position.
	/// </summary>
	private readonly Vector3 DEATH_STAR_BG_POS				= new Vector3(1.2f, 0.85f, 1.0f);
	private readonly int DEATH_STAR_LAUNCH_INIT_COUNT		= 19;

	// ----------------------------------------------------------------------------------

	public Dictionary<string, Vector3> EffectDic{ get{ return effectDic; } }

	// ================================================================================
	// ----------------------------------------------------------- Initialize Functions
	// ================================================================================

	public void Initialize(BattleManager bMgr){
		// Clearing first lets Initialize run again without Dictionary.Add throwing on keys already
		// present, and it also drops any names FindAdditionalEffect added earlier. Most entries
		// sit at z -0.10 relative to the card. Only the two leader markers and Entry use a
		// positive z.
		this.bMgr 				= bMgr;
		effectDic.Clear();
		effectDic.Add( "Skill", 				new Vector3(0.0f, 	0.55f, 	-0.10f) );
		effectDic.Add( "AttLight", 				new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "AttDark", 				new Vector3(0.0f, 	0.0f,	-0.10f) );
		effectDic.Add( "damage_saber", 			new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Destiny", 				new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Leader", 				new Vector3(0.0f, 	0.0f, 	+0.01f) );
		effectDic.Add( "LeaderVehicle", 		new Vector3(0.0f, 	0.1f, 	+0.05f) );
		effectDic.Add( "Stun", 					new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Miss", 					new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "DieLeader", 			new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Powerup", 				new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Recovery1",				new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Recovery2",				new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "SkillDownAttack",		new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "SkillDownDefence",		new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "SkillUpAttack",			new Vector3(0.0f, 	0.75f, 	-0.15f) );
		effectDic.Add( "SkillUpDefence",		new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Blaster1Hit",			new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Blaster2Hit",			new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "BombHit",				new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "geonosian_hit", 		new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "EnergyBallHit",			new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "StoneHit", 				new Vector3(0.0f, 	0.0f, 	-0.10f) );
		effectDic.Add( "Parry", 				new Vector3(0.0f, 	0.55f, 	-0.05f) );
		effectDic.Add( "Entry", 				new Vector3(0.0f, 	0.0f, 	+0.05f) );
		effectDic.Add( "DeathStarStanby", 		new Vector3(0.0f, 	-0.05f,	-0.10f) );
		effectDic.Add( "DeathStarSet", 			new Vector3(0.0f, 	-0.05f,	-0.10f) );
		effectDic.Add( "DeathStarBg", 			new Vector3(0.0f, 	-0.08f,	-0.05f) );
		effectDic.Add( "DeathStarAction1", 		new Vector3(-0.75f, 0.45f, 	-0.10f) );
		effectDic.Add( "Accelerate", 			new Vector3(0.0f, 	0.0f,	-0.10f) );
		effectDic.Add( "Explosion", 			new Vector3(0.0f, 	0.0f,	-0.10f) );
	}

	// ================================================================================
	// ----------------------------------------------------------------- Animator Stop 
	// ================================================================================

	public IEnumerator AutoStop(){
		// Never exits, so it must keep running as a coroutine while effects are queued. Finished
		// entries are gathered in stopList and removed after the scan, because removing from
		// autoStopList inside its own foreach would throw. A normalizedTime above 1 means state 0
		// has played through once, for example 1.02 on the frame after a one-shot clip ends.
		List<AutoStopObj> stopList = new List<AutoStopObj>();
		while(true){
			foreach(AutoStopObj aso in autoStopList){
				AnimatorStateInfo animInfo = aso.anim.GetCurrentAnimatorStateInfo(0);
				if( animInfo.normalizedTime > 1 ){
					aso.go.SetActive(false);
					stopList.Add(aso);
				}
			}
			foreach(AutoStopObj aso in stopList){
				autoStopList.Remove(aso);
			}
			stopList.Clear();
			yield return 0;
		}
	}

	/// <summary>
	/// One-shot variant for a single animator. It hides the object once its state 0 has played
	/// through, or when the object is already inactive in the hierarchy, which also ends the loop
	/// for objects switched off elsewhere.
	/// </summary>
	public IEnumerator AutoStop( Animator anim ){
		while( true ){
			AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
			if( !anim.gameObject.activeInHierarchy || animInfo.normalizedTime > 1 ){
				anim.gameObject.SetActive(false);
				break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Uses the same completion test as AutoStop(Animator), but instead of hiding the object it
	/// invokes method once and stops. TarkinTheMerciless uses it to start the standby animation
	/// after the current weapon animation ends.
	/// </summary>
	private IEnumerator AutoMethod( Animator anim, BattleDefine.BattleMethod method ){
		while( true ){
			AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(0);
			if( !anim.gameObject.activeInHierarchy || animInfo.normalizedTime > 1 ){
				method();
				break;
			}
			yield return 0;
		}
	}

	// ================================================================================
	// -------------------------------------------------------------------- Play Effect
	// ================================================================================

	private GameObject PlayEffectFunc(BattleCard bc, string name, bool flag = false){

		// Stays null on the reuse path, so only flag true returns an object. With flag false the
		// card's built-in effect object is reset: it is made active, given identity rotation and
		// the standard scale, and its animator is rebound so the state restarts. It is then queued
		// for AutoStop, and a null card is skipped silently. With flag true a fresh prefab is
		// instantiated under bc.obj and is not queued, so the caller owns it. Either way,
		// effectDic[name] throws KeyNotFoundException for an unknown name.
		GameObject new_effect = null;

		if( !flag ){
			// ---------------------------
			// 直に覚えるエフェクト
			// ---------------------------
			if( bc != null ){
				bc.effect_obj.		gameObject.SetActive(true);
				bc.effect_obj.		localPosition									= effectDic[name];
				bc.effect_obj.		localRotation									= Quaternion.identity;
				bc.effect_obj.		localScale										= BattleDefine.CARD_EFFECT_SCALE;
				bc.effect_anim.		Rebind();
				bc.effect_anim.		speed											= BattleDefine.CARD_EFFECT_ANIMATION_SPEED;
				bc.effect_anim.		Play(name);
				autoStopList.Add(new AutoStopObj(bc.effect_obj.gameObject, bc.effect_anim));
			}
			
		}else{
			// This path requires a non-null bc, since bc.obj's transform becomes the parent.
			new_effect											= Instantiate( Resources.Load(BattleDefine.EFFECT_CARD_PATH) )as GameObject;
			Transform effect_transform							= new_effect.transform;
			effect_transform.name								= name;
			Animator anim 										= effect_transform.GetComponent<Animator>();
			effect_transform.SetParent( bc.obj.transform );
			effect_transform.localPosition						= effectDic[name];
			effect_transform.localRotation						= Quaternion.identity;
			anim.speed											= BattleDefine.CARD_EFFECT_ANIMATION_SPEED;
			anim.Rebind();
			anim.Play(name);
		}
		
		return new_effect;
	}

	/// Plaies the effect.
	public GameObject PlayEffect(BattleCard bc, BattleDefine.EFFECT_TYPE effectType, bool flag = false){

		// GetEffectCardName yields an empty string for unmapped types such as ATK_TIME_UP, which
		// is logged and returns null. Every non-empty name it returns is a key Initialize adds, so
		// the lookup in PlayEffectFunc succeeds once Initialize has run.
		string effectName					= GetEffectCardName(effectType);

		if(effectName == string.Empty) {
			DebugEx.Log("Missing Skill!!! " + effectType);
			return null;
		}

		return PlayEffectFunc(bc, effectName, flag);
	}

	/// Plaies the effect.
	public GameObject PlayEffect(BattleCard bc, string effectName, bool flag = false){
		// Checking the key first lets names registered later by FindAdditionalEffect through,
		// while unknown names return null instead of throwing in PlayEffectFunc.
		if(!effectDic.ContainsKey( effectName )) {
			DebugEx.Log("Missing Skill!!! " + effectName);
			return null;
		}
		return PlayEffectFunc(bc, effectName, flag);
	}

	/// Plaies the effect list.
	public void PlayEffectList(BattleDefine.EFFECT_TYPE effectType, IDictionary skilldic, bool isBeforeBattle = false){	// デフォルトは戦闘前演出はなしとして確保
		// The map must be built before the sound plays, because building it is what sets
		// skillSoundLabel. Power-up and shader effects have already started during that call, and
		// only the returned pairs are played here, through the reuse path. For the buff types that
		// check it, isBeforeBattle true forces the plain SkillUp animations instead of the glow.
		Dictionary<BattleCard, string> bcSkillDic 		= GetEffectCardDictionary(effectType, skilldic, isBeforeBattle);
		// 発動演出によって対象カードのサウンドが変更される
		if( skillSoundLabel != string.Empty ) BattleUtil.PlaySound( skillSoundLabel );
		foreach(KeyValuePair<BattleCard, string> kv in bcSkillDic){
			PlayEffect(kv.Key, kv.Value, false);
		}
	}

	/// <summary>
	/// カード数分のエフェクト情報になるため、Dictionaryに情報を移すための関数
	/// </summary>
	/// <param name="bcSkillDic">Bc skill dic.</param>
	/// <param name="tunidary">Tunidary.</param>
	/// <param name="skillString">Skill string.</param>
	private void SetCardEffect(ref Dictionary<BattleCard,string> bcSkillDic, IList tunidary, string skillString){
		// Looks up each target unit id and maps its card to skillString, skipping ids with no
		// card. A repeated id makes Dictionary.Add throw ArgumentException.
		for(int i = 0; i < tunidary.Count; ++i){
			BattleCard bc = bMgr.GetCard(BattleDefine.ToInt(tunidary[i]));
			if(bc != null) bcSkillDic.Add(bMgr.GetCard(BattleDefine.ToInt(tunidary[i])), skillString);
		}
	}
	
	/// <summary>
	/// 対象をスキルした本人のユニットIDと比較して、違うか
	/// </summary>
	/// <returns> 自分以外に発動したスキル ⇒ true, 自分発動スキル ⇒ false</returns>
	/// <param name="tunidary">Tunidary.</param>
	/// <param name="unid">Unid.</param>
	private bool IsPowerUpEffect(IList tunidary, int unid){

		// Returns true only when the target list is non-empty, the first target is on the caster's
		// side, and the caster is not among the targets. With caster 10 and same-side targets 11
		// and 12 the result is true. Targets 10 and 11 give false in the loop, and an enemy first
		// target gives false before it. Only the first target's side is compared.
		if(tunidary.Count <= 0) return false;
		// enemy ⇒ offense, ally ⇒ deffence
		// 自分以外のユニットにスキルを発動する パワーアップ
		if(bMgr.GetCard(unid).ally_enemy_flag != bMgr.GetCard(BattleDefine.ToInt(tunidary[0])).ally_enemy_flag) return false;

		// tunidary の中に unid があるかどうかに則って、カード発動演出を変更する
		for(int i = 0; i < tunidary.Count; ++i){
			if(unid == BattleDefine.ToInt(tunidary[i])) return false;
		}
		return true;
	}
	
	/// <summary>
	/// パワーアップ演出の終了後に初期化すべき SHADERのプロパティがあるため
	/// </summary>
	/// <param name="bc">Bc.</param>
	private void PowerUpEffectProc(BattleCard bc){
		// Marks the card's power-up as invoked and builds the glow on first use. PlayEffectFunc
		// with flag true instantiates it under bc.obj; it is then tinted to 0.7 alpha, narrowed to
		// 0.75 width, moved under bc.obj_card, and its Animator is cached in bc.powerup_anim.
		// Later calls reactivate and replay that cached object instead of creating another.
		// Nothing here registers it with AutoStop.
		bc.powerup_flag						= BattleCard.POWERUP_FLAG.INVOKE;
		if(bc.powerup_anim == null){
			bc.powerup_anim													= PlayEffectFunc(bc, "Powerup", true).GetComponent<Animator>();
			bc.powerup_anim.GetComponent<SpriteRenderer>().color			= new Color(1, 1, 1, 0.7f);
			bc.powerup_anim.transform.localScale							= new Vector3(0.75f, 1.0f, 1.0f);
			bc.powerup_anim.transform.SetParent(bc.obj_card.transform);
		}else{
			bc.powerup_anim.gameObject.SetActive(true);
			bc.powerup_anim.Play("Powerup");
		}
	}

	/// <summary>
	/// Gives the caster the power-up glow and every other target the SkillDownDefence animation.
	/// Each target id must resolve to a card, because bc is used without a null check.
	/// </summary>
	private void SidiousSithMaster(IDictionary skilldic){

		IList tunidary							= (IList)skilldic["skltunidary"];
		int unid								= BattleDefine.ToInt(skilldic["unid"]);
		string skillString						= string.Empty;

		for(int i = 0; i < tunidary.Count; i++){
			skillString							= "SkillDownDefence";

			BattleCard bc						= bMgr.GetCard(BattleDefine.ToInt(tunidary[i]));
			if(bc.unitID == unid) PowerUpEffectProc(bc);
			else PlayEffectFunc(bc, skillString);
			
		}
	}
	
	/// <summary>
	/// Every target gets the power-up glow, with no distinction between caster and others.
	/// </summary>
	private void YodaGrandMaster(IDictionary skilldic){
		IList tunidary					= (IList)skilldic["skltunidary"];

		for(int i = 0; i < tunidary.Count; i++){
			BattleCard bc				= bMgr.GetCard(BattleDefine.ToInt(tunidary[i]));
			PowerUpEffectProc(bc);
		}
	}
	
	/// <summary>
	/// 自分のユニットの防御力2倍に対して、覚醒スキルの時
	/// </summary>
	/// <param name="skilldic">Skilldic.</param>
	private void TarkinTheMerciless(IDictionary skilldic){

		// Drives a per-card counter kept in bc.tarkin_death_star_count. At -1 the card has no
		// setup yet: a background sprite is built from the CardShadow prefab with the DeathStarBg
		// texture, and the weapon animator is shown at standby scale. The counter then becomes 1,
		// and standby plays once the current weapon animation ends; continue keeps that first call
		// from incrementing. Each later call moves the weapon to the DeathStarSet offset unless
		// the counter is 0, plays standby at once and adds one, so successive calls go -1, 1, 2,
		// 3.
		IList tunidary										= (IList)skilldic["skltunidary"];

		for(int i = 0; i < tunidary.Count; i ++){

			BattleCard bc									= bMgr.GetCard(BattleDefine.ToInt(tunidary[i]));

			int count										= bc.tarkin_death_star_count;
		
			if(count == -1){

				// Prefabからクローンを生成
				GameObject obj_death_star_bg 					= Instantiate( Resources.Load("Prefab/Battle/CardShadow") )as GameObject;
				
				// 頑張って回転しながら出てくる 感じを出すために画像を分ける苦渋の決断去されて以下処理を追加
				var tex2d 										= Resources.Load("2DImage/Battle/SpriteSheet/Weapon/DeathStarBg") as Texture2D;
				var rBlock										= new BattleDefine.RendererBlock( tex2d, obj_death_star_bg.renderer);
				BattleUtil.SetRenderBlock( rBlock, Color.white );

				// クローンはカードの親になるオブジェクトにつけて、情報を設定する
				obj_death_star_bg.transform.SetParent(bc.obj_card.transform);
				obj_death_star_bg.transform.localRotation		= Quaternion.identity;
				obj_death_star_bg.transform.localPosition		= effectDic["DeathStarBg"];
				obj_death_star_bg.transform.localScale			= DEATH_STAR_BG_POS;

				bc.effect_weapon_anim.		gameObject.SetActive(true);
				bc.effect_weapon_anim.		transform.localScale		= BattleDefine.DEATH_STAR_STANBY_SCALE;
				bc.effect_weapon_anim.		transform.localRotation 	= Quaternion.identity;
				
				bc.tarkin_death_star_count 						= 1;

				// -----------------------
				// 起動必要な回数の取得
				// -----------------------

				IList	skl										= (IList)bMgr.BaseDic["skill_info"];
				// The skill record is read from the skill_info list by sklid and is used here only
				// in the log line.
				IDictionary skdic								= (IDictionary)skl[BattleDefine.ToInt(skilldic["sklid"])];

				DebugEx.Log("TARKIN MERCILESS LAUNCH COUNT " + BattleDefine.ToInt(skdic["skill_level"]) + DEATH_STAR_LAUNCH_INIT_COUNT);

				// bc is declared inside the loop body, so each delegate captures its own card and
				// the deferred Play targets the right one after the loop has moved on.
				StartCoroutine( AutoMethod( bc.effect_weapon_anim, delegate(){
					bc.effect_weapon_anim.Play("DeathStarStanby");
				} ) );
				
				continue;
			}

			// A counter of 0 skips repositioning and leaves the weapon where it is.
			if( bc.tarkin_death_star_count != 0 ) {
				// 配置位置を更新
				bc.effect_weapon_anim.transform.localPosition = effectDic["DeathStarSet"];
			}

			DebugEx.Log("<color=lime>TARKIN STANBY " + bc.tarkin_death_star_count + "</color>");
			bc.effect_weapon_anim.Play("DeathStarStanby");
			// 起動回数を増やす
			bc.tarkin_death_star_count++;
		}
	}

	/// <summary>
	/// ヴェイダー卿
	/// </summary>
	/// <param name="bc">Bc.</param>
	private void CloakingDevices(BattleCard bc){
		// Flags the card's shader as changed. It then either installs the cloaking shader with
		// alpha 1 and the noise texture, or, if that shader is already installed, stops the
		// running fade. Both branches start a new fade toward 0.2 and keep its handle in
		// bc.shaderCoroutine so the next call can stop it before starting another.
		bc.shader_changed								= BattleCard.POWERUP_FLAG.INVOKE;
		if(((bc.obj_card.renderer.material.shader).name != BattleDefine.SHADER_CLOAKING_DEVICES)){
			bc.obj_card.renderer.material.shader		= Shader.Find(BattleDefine.SHADER_CLOAKING_DEVICES);
			BattleUtil.SetShaderFloat(bc.obj_card, "_Alpha", 1.0f);
			BattleUtil.SetShaderTexture(bc.obj_card, "_NoiseTex", Resources.Load(BattleDefine.NOISE_TEXTURE_PATH)as Texture2D);
			bc.shaderCoroutine							= CloakingDevicesProgress(bc, false);
			StartCoroutine(bc.shaderCoroutine);
			DebugEx.Log("init Cloking");

		}else{
			if(bc.shaderCoroutine != null) StopCoroutine(bc.shaderCoroutine);
			bc.shaderCoroutine							= CloakingDevicesProgress(bc, false);
			StartCoroutine(bc.shaderCoroutine);
			DebugEx.Log("Cloking");
		}
	}

	/// <summary>
	/// ヴェイダー卿の反撃動作
	/// </summary>
	/// <returns>The devices progress.</returns>
	/// <param name="bc">Bc.</param>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public IEnumerator CloakingDevicesProgress(BattleCard bc, bool flag){

		// Starts from the current _Alpha and moves it by 0.1 per frame: up to 1.0 when flag is
		// true, down to 0.2 otherwise. The test runs before each step and the written value is not
		// clamped, so it can pass the target by up to one step; from 0.25 the fade writes 0.15 and
		// stops. If the start is already past the target, nothing is written.
		float from										= BattleUtil.GetShaderFloat(bc.obj_card, "_Alpha");
		float to 										= 1.0f;
		float speed 									= 0.1f;

		if(flag){
			to	= 1.0f;
			while(from < to){
				from				+= speed;
				BattleUtil.SetShaderFloat(bc.obj_card, "_Alpha", from);
				yield return 0;
			}
			DebugEx.Log("fromto " + BattleUtil.GetShaderFloat(bc.obj_card, "_Alpha"));
		}else{
			to	= 0.2f;
			while(from > to){
				from				-= speed;
				BattleUtil.SetShaderFloat(bc.obj_card, "_Alpha", from);
				DebugEx.Log("from " + from);
				yield return 0;
			}
			DebugEx.Log("tofrom " + BattleUtil.GetShaderFloat(bc.obj_card, "_Alpha"));
		}
	}

	/// <summary>
	/// If a cardRootCoroutine is running, it is stopped and z is reset to the side's initial deck
	/// depth, so the push starts from the resting position. The card then moves 0.45 along z in
	/// limitPush[speed] frames and back 0.45 in limitPull[speed] frames, ending roughly where it
	/// began. At speed 0 that is 5 frames of 0.09 followed by 20 frames of 0.0225.
	/// </summary>
	public IEnumerator ForcePush(BattleCard bc){

		if(bc.cardRootCoroutine != null) {
			StopCoroutine(bc.cardRootCoroutine);

			if(bc.ally_enemy_flag) 	bc.obj.transform.localPosition		= new Vector3(bc.obj.transform.localPosition.x, bc.obj.transform.localPosition.y, BattleDefine.DECK_INIT_POS_Z[0, 0]);
			else 					bc.obj.transform.localPosition		= new Vector3(bc.obj.transform.localPosition.x, bc.obj.transform.localPosition.y, BattleDefine.DECK_INIT_POS_Z[1, 0]);
		}

		int frameCount					= 0;
		// Indexed by battle speed, so bMgr.battleSpeed must be 0 to 3. Higher speeds cover the
		// same distance in fewer frames.
		int[] limitPush					= new int[]{5, 4, 3, 2};
		int[] limitPull					= new int[]{20, 18, 16, 12};
		float distance					= 0.45f;
		// Read once so the push and pull frame counts stay paired even if the battle speed changes
		// mid-animation.
		int battleSpeedTemp				= bMgr.battleSpeed;
		Transform bcTransform			= bc.obj.transform;
		// The particle effect spawns at the card's x and y at a fixed z of 1.7, and
		// BattleUtil.AutoDestroy removes it.
		GameObject effect				= Instantiate( 	Resources.Load("Prefab/Battle/EfeForcePush"), 
														new Vector3(bcTransform.position.x, bcTransform.position.y, 1.7f),
														Quaternion.identity ) as GameObject;
		StartCoroutine(BattleUtil.AutoDestroy(effect.GetComponent<ParticleSystem>()));
		
		float moveValueZ				= distance / (float)limitPush[battleSpeedTemp];
		int moveFrameNumTemp			= limitPush[battleSpeedTemp];

		// Enemy cards (flag false) are pushed toward +z and pulled back. Ally cards below go the
		// other way, with the effect turned 180 degrees about y to face them.
		if(!bc.ally_enemy_flag)	{
			for(; frameCount < moveFrameNumTemp; frameCount++ ){
				bcTransform.position	+= new Vector3(0.0f, 0.0f, moveValueZ);
				yield return 0;
			}	
			frameCount					= 0;
			moveValueZ					= distance / limitPull[battleSpeedTemp];
			moveFrameNumTemp			= limitPull[battleSpeedTemp];
			
			for(; frameCount < moveFrameNumTemp; frameCount++ ){
				bcTransform.position	-= new Vector3(0.0f, 0.0f, moveValueZ);
				yield return 0;
			}
			
		}else{
			effect.transform.rotation	= Quaternion.Euler( 0.0f, 180.0f, 0.0f );
			for(; frameCount < moveFrameNumTemp; frameCount++ ){
				bcTransform.position	-= new Vector3(0.0f, 0.0f, moveValueZ);
				yield return 0;
			}	
			frameCount					= 0;
			moveValueZ					= distance / limitPull[battleSpeedTemp];
			moveFrameNumTemp			= limitPull[battleSpeedTemp];
			
			for(; frameCount < moveFrameNumTemp; frameCount++ ){
				bcTransform.position	+= new Vector3(0.0f, 0.0f, moveValueZ);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// スキル効果から、何をカードに付けるべきかを DICTIONARY値(カードのokject名,エフェクトで表示する文字列) で返す
	/// </summary>
	/// <returns>The effect card dictionary.</returns>
	/// <param name="effectType">Effect type.</param>
	/// <param name="skilldic">Skilldic.</param>
	private Dictionary<BattleCard, string> GetEffectCardDictionary(BattleDefine.EFFECT_TYPE effectType, IDictionary skilldic, bool isBeforeBattle){

		// Has three outcomes. Types whose cards take a plain animation are collected into the
		// returned map for PlayEffectList to play. The power-up, THE_GRAND_MASTER, SITH_DICTATOR,
		// DEATH_STAR and CLOAKING_DEVICES types start their effects here and return an empty map.
		// Unlisted types fall through to FindAdditionalEffect.
		Dictionary<BattleCard,string> bcSkillDic 		= new Dictionary<BattleCard, string>();

		IList	skltunidary 							= (IList)skilldic["skltunidary"];
		BattleCard bc									= null; 
		int unid 										= -1;

		switch( effectType ){
		case BattleDefine.EFFECT_TYPE.ATK_UP:			case BattleDefine.EFFECT_TYPE.ACC_UP:
		case BattleDefine.EFFECT_TYPE.EVA_UP:			case BattleDefine.EFFECT_TYPE.ALL_UP:
		case BattleDefine.EFFECT_TYPE.COUNTER_EVA_UP:	case BattleDefine.EFFECT_TYPE.DECOY_EVA_UP:
		case BattleDefine.EFFECT_TYPE.SABER_DANCE:		case BattleDefine.EFFECT_TYPE.ATK_ACC_EVA_UP_DEF_DOWN:
			unid						= BattleDefine.ToInt(skilldic["unid"]);
			// A caster buffing same-side cards other than itself during battle gets the glow on
			// each target with no sound. A self-buff, or any buff before battle, gets
			// SkillUpAttack with the parameter-up sound.
			if(IsPowerUpEffect(skltunidary, unid) && !isBeforeBattle){
				skillSoundLabel			= string.Empty;

				for(int i = 0; i < skltunidary.Count; ++i){
					bc					= bMgr.GetCard(BattleDefine.ToInt(skltunidary[i]));
					PowerUpEffectProc(bc);
				}
			}else{
				skillSoundLabel 		= "se_battle_param_up";	
				SetCardEffect(ref bcSkillDic, skltunidary, "SkillUpAttack");
			}
			break;

		case BattleDefine.EFFECT_TYPE.REFLECT_BLASTER: 	case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_OBIWAN: 	case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_ANAKIN:
			skillSoundLabel 			= "se_battle_param_up";	
			SetCardEffect(ref bcSkillDic, skltunidary, "SkillUpAttack");
			break;

		case BattleDefine.EFFECT_TYPE.THE_GRAND_MASTER:
			skillSoundLabel 			= string.Empty;
			YodaGrandMaster(skilldic);
			break;

		case BattleDefine.EFFECT_TYPE.SITH_DICTATOR:
			skillSoundLabel 			= string.Empty;
			SidiousSithMaster(skilldic);
			break;

		case BattleDefine.EFFECT_TYPE.ATK_DOWN:			case BattleDefine.EFFECT_TYPE.ACC_DOWN:
		case BattleDefine.EFFECT_TYPE.EVA_DOWN:			case BattleDefine.EFFECT_TYPE.SKILLEFFECT_CUT:	case BattleDefine.EFFECT_TYPE.ALL_ATK_DOWN:
			skillSoundLabel 			= "se_battle_param_down";
			SetCardEffect(ref bcSkillDic, skltunidary, "SkillDownAttack");
			break;

		case BattleDefine.EFFECT_TYPE.DEF_UP: 			case BattleDefine.EFFECT_TYPE.SCAPEGOAT_ATK_DOWN:
			unid						= BattleDefine.ToInt(skilldic["unid"]);
			if(IsPowerUpEffect(skltunidary, unid) && !isBeforeBattle){
				skillSoundLabel			= string.Empty;

				for(int i = 0; i < skltunidary.Count; ++i){
					bc					= bMgr.GetCard(BattleDefine.ToInt(skltunidary[i]));
					PowerUpEffectProc(bc);
				}
			}else{
				skillSoundLabel 		= "se_battle_param_up";	
				SetCardEffect(ref bcSkillDic, skltunidary, "SkillUpDefence");
			}
			break;

		case BattleDefine.EFFECT_TYPE.DEF_DOWN:			case BattleDefine.EFFECT_TYPE.TURNSKILLEFFECT_CUT:
			skillSoundLabel				= "se_battle_param_down";
			SetCardEffect(ref bcSkillDic, skltunidary, "SkillDownDefence");
			break;

		case BattleDefine.EFFECT_TYPE.DEATH_STAR:
			skillSoundLabel 			= string.Empty;
			TarkinTheMerciless(skilldic);
			break;

		case BattleDefine.EFFECT_TYPE.EVA_UP_ACCELERATE:
			skillSoundLabel				= "se_evolve_eff2";
			SetCardEffect(ref bcSkillDic, skltunidary, "Accelerate");
			break;

		case BattleDefine.EFFECT_TYPE.DEF_EVA_UP_FOR_LIGHTSAVER: 
		case BattleDefine.EFFECT_TYPE.SHIELD: 
		case BattleDefine.EFFECT_TYPE.ATTACK_ACCURACY_UP_BY_SAME_RACE_COUNT:
		case BattleDefine.EFFECT_TYPE.EVA_UP_BY_ON_SIDE_COUNT:
			skillSoundLabel 			= string.Empty;
			for(int i = 0; i < skltunidary.Count; ++i){
				bc						= bMgr.GetCard(BattleDefine.ToInt(skltunidary[i]));
				PowerUpEffectProc(bc);
			}
			break;

		case BattleDefine.EFFECT_TYPE.CONCENTRATED_FIRE:
			skillSoundLabel 			= "se_battle_param_up";	
			SetCardEffect(ref bcSkillDic, skltunidary, "SkillUpAttack");
			break;

		case BattleDefine.EFFECT_TYPE.DEF_EVA_UP:
			skillSoundLabel 			= string.Empty;
			for(int i = 0; i < skltunidary.Count; ++i){
				bc						= bMgr.GetCard(BattleDefine.ToInt(skltunidary[i]));
				PowerUpEffectProc( bc );
			}
			break;

		case BattleDefine.EFFECT_TYPE.CLOAKING_DEVICES:	skillSoundLabel = string.Empty;
			for(int i = 0; i < skltunidary.Count; ++i){
				bc						= bMgr.GetCard(BattleDefine.ToInt(skltunidary[i]));
				CloakingDevices(bc);
			}
			break;

		// Returns an empty map and keeps skillSoundLabel as it was.
		case BattleDefine.EFFECT_TYPE.SELF_DESTRUCT:
			break;

		case BattleDefine.EFFECT_TYPE.LEADER:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "Leader");
			break;

		case BattleDefine.EFFECT_TYPE.LEADER_VEHICLE:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "LeaderVehicle");
			break;

		case BattleDefine.EFFECT_TYPE.STUN:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "Stun");
			break;

		case BattleDefine.EFFECT_TYPE.DESTINY:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "Destiny");
			break;

		case BattleDefine.EFFECT_TYPE.SKILL:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "Skill");
			break;

		case BattleDefine.EFFECT_TYPE.DIE_LEADER:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "DieLeader");
			break;

		case BattleDefine.EFFECT_TYPE.PARRY:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "Parry");
			break;

		case BattleDefine.EFFECT_TYPE.ENTRY:
			skillSoundLabel 			= string.Empty;
			SetCardEffect(ref bcSkillDic, skltunidary, "Entry");
			break;

		default:
			// Playerは生成してくるSkillのEFFECT_TYPEが含まれる
			// ここで含まれており、持ってきたものは後ほどまとめて処理する
			DebugEx.Log("EFFECT_TYPE " + effectType + " is not found! ");
			bcSkillDic.Clear();
			// Replaced by the map FindAdditionalEffect builds, which also sets skillSoundLabel
			// when a match is found.
			bcSkillDic = FindAdditionalEffect(effectType, skilldic);
			break;
		}

		return bcSkillDic;
	}
	
	/// <summary>
	/// スキル効果から、エフェクトの見た目
	/// </summary>
	/// <returns>The effect card list.</returns>
	/// <param name="effectType">Effect type.</param>
	private string GetEffectCardName(BattleDefine.EFFECT_TYPE effectType){

		// Used only by the EFFECT_TYPE overload of PlayEffect. It maps each type to one state name
		// without the caster checks GetEffectCardDictionary makes, so THE_GRAND_MASTER, for
		// example, is just SkillUpAttack here. ATK_TIME_UP and unlisted types return an empty
		// string.
		string skillString									= string.Empty;

		switch( effectType ){

		case BattleDefine.EFFECT_TYPE.ATK_UP: 				case BattleDefine.EFFECT_TYPE.ACC_UP:
		case BattleDefine.EFFECT_TYPE.EVA_UP: 				case BattleDefine.EFFECT_TYPE.REFLECT_BLASTER:
		case BattleDefine.EFFECT_TYPE.ALL_UP: 				case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_OBIWAN: 
		case BattleDefine.EFFECT_TYPE.SELF_ALL_UP_ANAKIN: 	case BattleDefine.EFFECT_TYPE.THE_GRAND_MASTER:
		case BattleDefine.EFFECT_TYPE.SITH_DICTATOR:
			skillString 									= "SkillUpAttack";
			break;

		case BattleDefine.EFFECT_TYPE.ATK_DOWN:			
		case BattleDefine.EFFECT_TYPE.ACC_DOWN:
		case BattleDefine.EFFECT_TYPE.EVA_DOWN:
		case BattleDefine.EFFECT_TYPE.SKILLEFFECT_CUT: 	
			skillString 									= "SkillDownAttack";
			break;

		case BattleDefine.EFFECT_TYPE.DEF_UP: 
			skillString 									= "SkillUpDefence";
			break;

		case BattleDefine.EFFECT_TYPE.DEF_DOWN: 
		case BattleDefine.EFFECT_TYPE.TURNSKILLEFFECT_CUT:	
			skillString 									= "SkillDownDefence";
			break;

		case BattleDefine.EFFECT_TYPE.ATK_TIME_UP: 
			break;

		case BattleDefine.EFFECT_TYPE.LEADER: 
			skillString 									= "Leader";
			break;

		case BattleDefine.EFFECT_TYPE.LEADER_VEHICLE: 
			skillString 									= "LeaderVehicle";
			break;

		case BattleDefine.EFFECT_TYPE.STUN:
			skillString 									= "Stun";
			break;

		case BattleDefine.EFFECT_TYPE.DESTINY: 
			skillString 									= "Destiny";
			break;

		case BattleDefine.EFFECT_TYPE.SKILL: 
			skillString 									= "Skill";
			break;

		case BattleDefine.EFFECT_TYPE.DIE_LEADER: 
			skillString 									= "DieLeader";
			break;

		case BattleDefine.EFFECT_TYPE.PARRY: 
			skillString 									= "Parry";
			break;

		case BattleDefine.EFFECT_TYPE.ENTRY: 
			skillString 									= "Entry";
			break;

		case BattleDefine.EFFECT_TYPE.DEATH_STAR:
			skillString										= "DeathStarStanby";
			break;

		case BattleDefine.EFFECT_TYPE.VEHICLE_AVOID:
			skillString 									= "Miss";
			break;

		case BattleDefine.EFFECT_TYPE.EXPLOSION:
			skillString 									= "Explosion";
			break;

		default:
			DebugEx.Log("EFFECT_TYPE is not found! No Effect is Played.");
			break;
		}

		return skillString;
	}

	/// <summary>
	/// Applies the first entry in bMgr.addSkillList whose effect_type equals skill_type. Its
	/// anim_name becomes the animation, is_powerup chooses the glow path, sound becomes
	/// skillSoundLabel, and position gives the offset. A null list or no match only logs and
	/// returns an empty map.
	/// </summary>
	private Dictionary<BattleCard,string> FindAdditionalEffect(BattleDefine.EFFECT_TYPE skill_type, IDictionary skilldic){

		Dictionary<BattleCard,string> bcSkillDic			= new Dictionary<BattleCard, string>();
		
		IList	tunidary 									= (IList)skilldic["skltunidary"];
		
		IList addSklList									= bMgr.addSkillList;
		if(addSklList != null)
		{
			string effect_name								= string.Empty;
			bool ispowerup									= false;
			Vector3 position								= Vector3.zero;
			int i											= 0;

			for(;i<addSklList.Count;i++)
			{
				IDictionary skill_list						= addSklList[i] as IDictionary;		//返却先

				int effect_type								= BattleDefine.ToInt(skill_list["effect_type"]);		// 必要

				if(effect_type == (int)skill_type){
					effect_name								= skill_list["anim_name"].ToString();	// 必要
					// Only the exact text "true" counts, so a boxed bool true, whose ToString is
					// "True", reads as false.
					ispowerup								= skill_list["is_powerup"].ToString()=="true" ? true:false;			// 必要
					skillSoundLabel							= skill_list["sound"].ToString();

					// 位置の定義がなく適当に位置を決めることとして一時使いする
					IList pos								= skill_list["position"] as IList;									// 必要
					position.x								= (float)System.Convert.ToDouble(pos[0]);
					position.y								= (float)System.Convert.ToDouble(pos[1]);
					position.z								= (float)System.Convert.ToDouble(pos[2]);

					// A name keeps the first position registered for it, including those
					// Initialize set, so a later entry with a different position does not move it.
					if(!effectDic.ContainsKey(effect_name)){
						effectDic.Add( effect_name, position );
					}

					if(!ispowerup){
						// エフェクト表示
						SetCardEffect(ref bcSkillDic, tunidary, effect_name);
					}else{
						// パワーアップ表示
						for(int j = 0; j < tunidary.Count; ++j){
							BattleCard bc					= bMgr.GetCard(BattleDefine.ToInt(tunidary[j]));
							PowerUpEffectProc( bc );
						}
					}

					DebugEx.Log("Additional Skill is Found !!" + effect_type + " sound " + skillSoundLabel);
					break;
				}
			}
			
			// Only a full scan without a break leaves i equal to Count.
			if( i == addSklList.Count ){
				DebugEx.Log("Skill Type is Not Found!!");
			}
			
		}else{
			DebugEx.Log("AdditionalSkillList is NULL and skill is Missing!!" + skill_type);
		}
		return bcSkillDic;
	}
}
