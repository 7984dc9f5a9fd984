/*
 * Holds one battle card's data and scene references as public fields and has no behaviour of its
 * own. Status groups an Animator, a name and a count for each of the plus_status and minus_status
 * slots, and the nested POWERUP_FLAG enum types both powerup_flag and shader_changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALVABEX.Battle
{
	public class BattleCard : MonoBehaviour
	{
        public enum POWERUP_FLAG
        {
            NONE = 0,
            INVOKE,
            DELETE
        }

		/// <summary>
		/// A new Status starts with no animator, an empty name and a count of -1 rather than 0.
		/// </summary>
		public class Status
		{
			public Animator anim;
			public string name;
			public int count;

			public Status()
			{
				anim = null;
				name = string.Empty;
				count = -1;
			}
		}

        public bool ally_enemy_flag = false;

        public GameObject obj;
        public Status plus_status;
        public Status minus_status;

        public int unitID;
        public long cardID;
        public string thumb;
        /// <summary>
        /// BattleCamera reads x as the number of deck columns the card spans and uses it to find
        /// the card's last column when centring the view.
        /// </summary>
        public Vector2 size;
        public int maxHp;
        public BattleDefine.CARD_TYPE cardType;
        public BattleDefine.WEAPON_CATEGORY weaponCategory;
        public BattleDefine.WEAPON_TYPE weaponType;
        public BattleDefine.MOTION_TYPE motionType;
        public BattleDefine.ATTRIBUTE attribute;
        public bool stackable;
        public int stackNum;
        public int initHp;
        public BattleDefine.ICON_DISP_MODE dispmode;
        public BattleDefine.ENTRY_DISP_MODE entry_dispmode;

		public GameObject obj_card;
		public Animator obj_card_anim;
		public GameObject weapon_obj;
		public Xft.XWeaponTrail[] weapon_trail_obj;
		public bool isPlayEffect;

		public GameObject shadow_obj;

		// エフェクト
		public Transform effect_obj;
		public Animator effect_anim;
		public Animator effect_weapon_anim;
		public Animator effect_weapon_anim_add;

        public Animator[] icon_anim;
        public Animator[] vehicle_effect_anim;
        public string[] icon_anim_name;
        public Animator stack_icon_anim;

        public Animator powerup_anim;
        public POWERUP_FLAG powerup_flag;

		public List<BattleCollisionBullet> bulletList;

		public GameObject[] trail_obj;
		public Texture[] trail_texture;

		public Dictionary<string, List<object>> weapon_dic;

		public int tarkin_death_star_count = 0;
		public bool death_flag;

		public Texture2D texture;
		public Rect textureSpriteUV;

        public GameObject leader_effect_obj;
		
		public System.Collections.IEnumerator stackCoroutine;
		public System.Collections.IEnumerator shaderCoroutine;
        public System.Collections.IEnumerator cardRootCoroutine;

		public POWERUP_FLAG shader_changed;
		
		// hp_bar
		public Transform hp_bar;
		public Transform hp_bar_red;
	}
}
