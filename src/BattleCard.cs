/// <summary>
/// Holds the battle state of one card as public fields: its scene objects and animators (card,
/// weapon, shadow, effects, icons), handles for running coroutines, bullet references, and its
/// identity, stats and combat settings. It has no behaviour of its own. BattleCardAction reads and
/// drives these fields: death_flag gates hit reactions, trail_obj, hp_bar and shadow_obj are hidden
/// on death, vehicle_effect_anim holds the vehicle explosion animators, and size and texture
/// dimensions pick and scale effects.
/// </summary>
public class BattleCard : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject obj;
    public UnityEngine.GameObject obj_card;
    public UnityEngine.Animator obj_card_anim;
    public UnityEngine.GameObject weapon_obj;
    public Xft.XWeaponTrail[] weapon_trail_obj;
    public bool isPlayEffect;
    public UnityEngine.GameObject shadow_obj;
    public UnityEngine.Transform effect_obj;
    public UnityEngine.Animator effect_anim;
    public UnityEngine.Animator effect_weapon_anim;
    public UnityEngine.Animator effect_weapon_anim_add;
    public UnityEngine.Animator[] icon_anim;
    public UnityEngine.Animator[] vehicle_effect_anim;
    public string[] icon_anim_name;
    public UnityEngine.Animator stack_icon_anim;
    public UnityEngine.Animator powerup_anim;
    public POWERUP_FLAG powerup_flag;
    /// <summary>
    /// Bullet currently fired by this card; deflect and reflect code redirects the attacker's
    /// bullet and remembers its bulletid to know when it has been reused.
    /// </summary>
    public BattleCollisionBullet bullet;
    public System.Collections.Generic.List<BattleCollisionBullet> bulletList;
    /// <summary>
    /// Entries may be null; death code skips null entries one by one.
    /// </summary>
    public UnityEngine.GameObject[] trail_obj;
    public UnityEngine.Texture[] trail_texture;
    public System.Collections.IEnumerator stackCoroutine;
    public System.Collections.IEnumerator shaderCoroutine;
    public POWERUP_FLAG shader_changed;
    public System.Collections.IEnumerator cardRootCoroutine;
    public Status plus_status;
    public Status minus_status;
    public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<object>> weapon_dic;
    public int tarkin_death_star_count;
    // ALLY:TRUE, ENEMY:FALSE
    public bool ally_enemy_flag;
    public bool death_flag;
    public string[] main_pilot_name;
    public string[] sub_pilot_name;
    public string[] parts_name;
    public int unitID;
    public long cardID;
    public long characterID;
    public long userID;
    public long serialID;
    public string thumb;
    public string cml;
    public UnityEngine.Vector2 point;
    /// <summary>
    /// The product of the truncated x and y is used as an index into the per-size float and shadow
    /// tables, so each product must be a valid index there.
    /// </summary>
    public UnityEngine.Vector2 size;
    public int rarity;
    public int evoLevel;
    public int maxHp;
    public int Hp;
    public int addHp;
    public BattleDefine.CARD_TYPE cardType;
    public BattleDefine.WEAPON_TYPE weaponType;
    public BattleDefine.MOTION_TYPE motionType;
    public BattleDefine.ATTRIBUTE attribute;
    public int attackDistMin;
    public int attackDistMax;
    public bool stackable;
    public int stackNum;
    public int initHp;
    public BattleDefine.ICON_DISP_MODE dispmode;
    public BattleDefine.ENTRY_DISP_MODE entry_dispmode;
    /// <summary>
    /// Unlike the other reference fields, this list is created empty with the card.
    /// </summary>
    public System.Collections.Generic.List<BattleDefine.SkillInfo> receive_skill_turn = new System.Collections.Generic.List<BattleDefine.SkillInfo>();
    /// <summary>
    /// Its width and height set the aspect correction of vehicle explosion scales.
    /// </summary>
    public UnityEngine.Texture2D texture;
    public UnityEngine.Rect textureSpriteUV;
    public UnityEngine.Vector2[] textureUV;
    public UnityEngine.GameObject leader_effect_obj;
    public UnityEngine.Transform hp_bar;
    public UnityEngine.Transform hp_bar_red;

    /// <summary>
    /// Three-state flag shared by powerup_flag and shader_changed.
    /// </summary>
    public enum POWERUP_FLAG { NONE, INVOKE, DELETE }

    /// <summary>
    /// Pairs an animator with a name and a counter; a new instance has no animator, an empty name
    /// and a count of -1, which no zero or positive count can be mistaken for.
    /// </summary>
    public class Status {
        public UnityEngine.Animator anim;
        public string name;
        public int count;
        public Status() {
            this.anim = null;
            this.name = string.Empty;
            this.count = -1;
        }
    }
}
