/*
 * Holds per-difficulty enemy bullet and grenade ratios, returned by
 * GameLevelFlow.GetLevelParameter for the current difficulty string. Every ratio defaults to 1.0.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
	/*! @brief	ゲームレベルパラメータ
	 */
	public class GameLevelParameter : LevelPlayer.LevelParameter
	{
		//	Enemy
		public float enemyBulletSpeedRatio		= 1.0f;		//!<	敵球速度比率
		public float enemyGrenadeSpeedRatio		= 1.0f;		//!<	敵グレネード速度比率
		public float enemyBulletReloadRatio		= 1.0f;		//!<	敵弾リロード比率
		public float enemyGrenadeReloadRatio	= 1.0f;		//!<	敵グレネードリロード比率
		public float enemyBulletRangeRatio		= 1.0f;		//!<	敵球の距離比率(大きくなるほど遠距離に強くなる)
		public float enemyGrenadeRangeRatio		= 1.0f;		//!<	敵グレネードの距離比率(大きくなるほど遠距離に強くなる)
	};
}
