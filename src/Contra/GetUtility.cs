/*
 * Static helpers shared across the game. They read dictionary values with a fallback default and
 * resolve the level time limit from level player settings. They also find ground points by casting
 * 2D rays and keeping the first non-trigger hit that belongs to a Ground.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
// ユーティリティー。
// 　ゲーム共通の取得系static関数をここにまとめる
public class GetUtility : SystemBase
{
	//------------------------------

	// 辞書から任意型値取得
	public static T				GetDictionaryCastValue<T>(Dictionary<string, object> dic, string key, T defaultValue)
	{
		// Returns the default when the key is missing or the stored value is not a T, including a
		// stored null.
		if(!dic.ContainsKey(key))
			return defaultValue;

		var value = dic[key];
		if(value is T)
			return (T)value;
		return defaultValue;
	}

	// 辞書からの値取得
	public static TV			GetDictionaryValue<TK, TV>(Dictionary<TK, TV> dic, TK key, TV defaultValue)
	{
		if(!dic.ContainsKey(key))
			return defaultValue;
		return dic[key];
	}

	// 制限時間取得
	public static float				GetTimeLimit()
	{
		GameLevelFlow levelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();

		// 難易度毎の制限時間。なければレベル基本の
		float levelTime = levelFlow.GetLevelPlayer().GetFloat(levelFlow.GetDifficulty() + ".Time", -1);
		if(0 < levelTime)
			return levelTime;

		// 時間
		return levelFlow.GetLevelPlayer().GetFloat("Time", 500);
	}

	// 地面の座標取得
	// origin から backOffset だけ戻った所を始点にして direction へ (backOffset + length) の範囲を調べ、
	// 最初に当たる地面ユニットの当たり判定(トリガー以外)の面を output に返す.
	public static bool				GetGroundPosition(ref Vector3 output, Vector3 origin, Vector3 direction, float length, float backOffset)
	{
		// Without common work no ray is cast and the output is left unchanged.
		if(ContraGameEngine.GetCommonWork() == null)
			return false;

		// Only X and Y are used, and the result keeps origin.z. From (0,5) straight down with
		// backOffset 1, the ray starts at (0,6) and runs 1001 units.
		Vector2 dir = new Vector2(direction.x, direction.y).normalized;
		Vector2 start = new Vector2(origin.x, origin.y) - dir * backOffset;
		// The hits come nearest first.
		foreach(RaycastHit2D h in Physics2D.RaycastAll(start, dir, length + backOffset))
		{
			// Trigger colliders and colliders with no Ground on themselves or their parents are
			// passed over.
			if(h.collider.isTrigger || h.collider.GetComponentInParent<Ground>() == null)
				continue;
			output = new Vector3(h.point.x, h.point.y, origin.z);
			return true;
		}
		return false;
	}

	// 地面の座標取得 (origin の真下)
	public static bool				GetGroundPosition(ref Vector3 output, Vector3 origin, float backOffset)
	{
		return GetGroundPosition(ref output, origin, -Vector3.up, GROUND_SEARCH_LENGTH, backOffset);
	}

	// 影を落とす地面の座標取得 (origin から adjustDistX だけ横にずらした所の真下)
	public static bool				GetShadowGroundPosition(ref Vector3 output, Vector3 origin, float adjustDistX)
	{
		// Shifts the origin sideways by adjustDistX, then searches straight down with the default
		// back offset.
		return GetGroundPosition(ref output, new Vector3(origin.x + adjustDistX, origin.y, origin.z), GROUND_SEARCH_BACK_OFFSET);
	}

	// 地面を探す長さ
	public const float				GROUND_SEARCH_LENGTH = 1000.0f;
	// 地面を探す始点を戻す長さ (足元が地面に少し埋まっていても見つける)
	public const float				GROUND_SEARCH_BACK_OFFSET = 1.0f;
}

}	// namespace
