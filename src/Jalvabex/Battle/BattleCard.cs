/*
 * Holds one card's battle state as public fields on a Unity component: scene objects and animators
 * for the card, its weapon, trails, icons and effects, plus its stats, type enums and stack
 * counts. It has no methods, so other code reads and writes these fields directly. The three
 * IEnumerator fields can hold running coroutines, and three fields track effect state with the
 * None, Invoke and Delete values of ContinuousEffectParams.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xft;

namespace Jalvabex.Battle{
    public class BattleCard : MonoBehaviour {
		public GameObject obj ;
		public GameObject obj_card ;
		public Animator obj_card_anim ;
		public GameObject weapon_obj ;
		public XWeaponTrail[]			weapon_trail_obj;
		public bool						isPlayEffect	= false;
		public GameObject shadow_obj ;
		public Transform effect_obj ;
		public Animator effect_anim ;
		public Animator effect_weapon_anim ;
        public Animator effect_weapon_anim_add;
        public Animator[]			icon_anim ;
		public Animator[]			vehicle_effect_anim ;
		public string[] icon_anim_name ;
		public Animator stack_icon_anim;
		public Animator powerUpAnim ;
		public Animator powerDownAnim ;
		public ContinuousEffectParams powerUpParams = ContinuousEffectParams.None;
		public ContinuousEffectParams powerDownParams = ContinuousEffectParams.None;
		public List<BattleCollisionBullet> bulletList;
		public GameObject[]			trail_obj;
		public Texture[]			trail_texture;
		/// <summary>
		/// These coroutine slots start as null, so a null value means no coroutine is stored.
		/// </summary>
		public IEnumerator stackCoroutine = null;
		public IEnumerator shaderCoroutine = null;
		public ContinuousEffectParams shader_changed = ContinuousEffectParams.None;
		public IEnumerator cardRootCoroutine = null;

		/// <summary>
		/// A new Status has no animator, an empty name and a count of -1, so an untouched count can
		/// be told apart from a count of 0.
		/// </summary>
		public class Status{
			public Animator anim ;
			public string name ;
			public int count ;
			public Status(){
				anim = null ;
				name = string.Empty ;
				count = -1 ;
			}
		}
		public Status plus_status ;
		public Status minus_status ;

		/// <summary>
		/// None is 0, which is also the default for an enum field.
		/// </summary>
		public enum ContinuousEffectParams{
			None = 0,
			Invoke = 1,
			Delete = 2
		};

		/// <summary>
		/// This field has no initializer, so it stays null until something assigns a dictionary.
		/// </summary>
		public Dictionary<string, List<object> > weapon_dic ;

		public int tarkin_death_star_count = 0;

		public bool	ally_enemy_flag ;
		public bool death_flag = false ;

		public int		unitID;
		public long		cardID ;		
		public string	thumb ;
		// Card values the card generator copies from the fight data.
		public string	cml ;
		public int		rarity ;
		public int		evoLevel ;
		public int		Hp ;
		public int		attackDistMin ;
		public int		attackDistMax ;
		public long		characterID ;
		public long		userID ;
		public long		serialID ;
		public BattleCollisionBullet bullet ;
		public Vector2	size ;						//!< 描画サイズ
		public int		maxHp;
		public BattleDefine.CARD_TYPE		cardType ;
		public BattleDefine.WEAPON_CATEGORY weaponCategory ;
		public BattleDefine.WEAPON_TYPE		weaponType ;
		public BattleDefine.MOTION_TYPE		motionType ;
		public BattleDefine.ATTRIBUTE		attribute ;
		public bool			stackable	;							//!< スタック出来る
		public int			stackNum;
		public int			initStackNum ;
		public int			initHp ;
		public BattleDefine.ICON_DISP_MODE dispmode;
		public BattleDefine.ENTRY_DISP_MODE entry_dispmode;

		public Texture2D	texture ;		
		public Rect			textureSpriteUV ;
		public GameObject leader_effect_obj ;
		public Transform hp_bar ;
		public Transform hp_bar_red ;
    }
}
