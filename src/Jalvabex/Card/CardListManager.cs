/*
 * Holds integer codes for card types, list filters and list sort orders, with no methods or state;
 * the numbers are the meaning, so changing one makes any code comparing against it match a
 * different option.
 */
namespace Jalvabex.Card
{
	public static class CardListManager
	{
		/// <summary>
		/// The three card type codes carry the same numbers as CardDefine.CARD_TYPE CHARA, VEHICLE
		/// and STACK.
		/// </summary>
		public const int CARD_TYPE_CHARA = 1;
		public const int CARD_TYPE_VEHICLE = 2;
		public const int CARD_TYPE_STACK = 3;
		public const int FILTER_NO_ALL = 0;
		/// <summary>
		/// Light, Dark and Neutral use 1 to 3, the same numbers as Force.ForceType; filter codes
		/// run without gaps from 0 to 15.
		/// </summary>
		public const int FILTER_NO_LIGHT = 1;
		public const int FILTER_NO_DARK = 2;
		public const int FILTER_NO_NEUTRAL = 3;
		public const int FILTER_NO_SKILL = 4;
		public const int FILTER_NO_RANGE_SHORT = 5;
		public const int FILTER_NO_RANGE_MEDIUM = 6;
		public const int FILTER_NO_BELOW_2STARS = 7;
		public const int FILTER_NO_1STAR = 8;
		public const int FILTER_NO_BELOW_3STARS = 9;
		public const int FILTER_NO_FORMATION = 10;
		public const int FILTER_NO_HEAL = 11;
		public const int FILTER_NO_REPAIR = 12;
		public const int FILTER_NO_HEALREPAIR = 13;
		public const int FILTER_NO_EVENTPOWER = 14;
		public const int FILTER_NO_SUPPORT_ABILITY = 15;
		public const int SORT_ADD = 1;
		public const int SORT_ATTACK_HIGH = 2;
		public const int SORT_ATTACK_LOW = 3;
		public const int SORT_DEFENCE_HIGH = 4;
		public const int SORT_DEFFENCE_LOW = 5;
		public const int SORT_COST_HIGH = 6;
		public const int SORT_COST_LOW = 7;
		public const int SORT_RARITY_HIGH = 8;
		public const int SORT_RARITY_LOW = 9;
		public const int SORT_GROW_HIGH = 10;
		public const int SORT_GROW_LOW = 11;
		public const int SORT_ATTACK_COST = 12;
		public const int SORT_DEFENCE_COST = 13;
		public const int SORT_PRICE_HIGH = 14;
		public const int SORT_PRICE_LOW = 15;
		public const int SORT_ATKDEF_HIGH = 16;
		public const int SORT_RANGE_LONG = 17;
		public const int SORT_RANGE_SHORT = 18;
		/// <summary>
		/// HIGH and LOW variants are not always adjacent: ATKDEF_HIGH is 16 but ATKDEF_LOW is 19,
		/// and LEVEL_LOW sits at 24.
		/// </summary>
		public const int SORT_ATKDEF_LOW = 19;
		public const int SORT_LEVEL_HIGH = 20;
		public const int SORT_ATTACK_AWAKE_POWER = 21;
		public const int SORT_SKILL_GRD_HIGH = 22;
		public const int SORT_SKILL_GRD_LOW = 23;
		public const int SORT_LEVEL_LOW = 24;
		public const int SORT_MAIN_PILOT_APTITUDE_HIGH = 25;
		public const int SORT_SUB_PILOT_APTITUDE_HIGH = 26;
		public const int SORT_MAIN_PILOT_ADD_ATK = 27;
		public const int SORT_MAIN_PILOT_ADD_DEF = 28;
		public const int SORT_SUB_PILOT_ADD_ATK = 29;
		public const int SORT_SUB_PILOT_ADD_DEF = 30;
		/// <summary>
		/// Sort codes jump from 30 to 41 here, so 31 to 40 match no constant.
		/// </summary>
		public const int SORT_SKILL_CARDNAME_ASC = 41;
		public const int SORT_SKILL_CARDNAME_DESC = 42;
		public const int SORT_SKILL_SKILLNAME_ASC = 43;
		public const int SORT_SKILL_SKILLNAME_DESC = 44;
	}
}
