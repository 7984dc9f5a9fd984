using UnityEngine;
using System.Collections.Generic;
using LORBERIA;
using static Contra.ContraType;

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
		// Missing keys and values of another type both yield defaultValue.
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
		CommonWork commonWork = ContraGameEngine.GetCommonWork();
		if(commonWork == null)
			return false;

		Vector2 dir = new Vector2(direction.x, direction.y).normalized;
		Vector2 start = new Vector2(origin.x, origin.y) - dir * backOffset;
		float maxDistance = length + backOffset;

		bool isHit = false;
		float nearest = maxDistance;
		foreach(GameUnit unit in commonWork.UnitContainer.GetTypeList(UNIT_TYPE.GROUND))
		{
			if(unit == null || !unit.gameObject.activeInHierarchy)
				continue;

			foreach(Collider2D col in unit.GetComponentsInChildren<Collider2D>())
			{
				if(!col.enabled || col.isTrigger)
					continue;

				float distance;
				if(RayToBounds(start, dir, col.bounds, out distance) && distance <= nearest)
				{
					nearest = distance;
					isHit = true;
				}
			}
		}

		if(!isHit)
			return false;

		Vector2 point = start + dir * nearest;
		output = new Vector3(point.x, point.y, origin.z);
		return true;
	}

	// 地面の座標取得 (origin の真下)
	public static bool				GetGroundPosition(ref Vector3 output, Vector3 origin, float backOffset)
	{
		return GetGroundPosition(ref output, origin, -Vector3.up, GROUND_SEARCH_LENGTH, backOffset);
	}

	// 影を落とす地面の座標取得 (origin から adjustDistX だけ横にずらした所の真下)
	public static bool				GetShadowGroundPosition(ref Vector3 output, Vector3 origin, float adjustDistX)
	{
		return GetGroundPosition(ref output, new Vector3(origin.x + adjustDistX, origin.y, origin.z), GROUND_SEARCH_BACK_OFFSET);
	}

	// 地面を探す長さ
	public const float				GROUND_SEARCH_LENGTH = 1000.0f;
	// 地面を探す始点を戻す長さ (足元が地面に少し埋まっていても見つける)
	public const float				GROUND_SEARCH_BACK_OFFSET = 1.0f;

	// 半直線と矩形(2D)の交差 (始点が矩形の中なら距離0)
	private static bool				RayToBounds(Vector2 start, Vector2 dir, Bounds bounds, out float distance)
	{
		float tMin = 0.0f;
		float tMax = float.MaxValue;
		distance = 0.0f;
		if(!ClipAxis(start.x, dir.x, bounds.min.x, bounds.max.x, ref tMin, ref tMax))
			return false;
		if(!ClipAxis(start.y, dir.y, bounds.min.y, bounds.max.y, ref tMin, ref tMax))
			return false;
		distance = tMin;
		return true;
	}

	// 1軸分の範囲で半直線の区間を絞る
	private static bool				ClipAxis(float s, float d, float min, float max, ref float tMin, ref float tMax)
	{
		if(Mathf.Abs(d) < 1e-6f)
			return (min <= s && s <= max);

		float t1 = (min - s) / d;
		float t2 = (max - s) / d;
		if(t1 > t2) { float t = t1; t1 = t2; t2 = t; }
		tMin = Mathf.Max(tMin, t1);
		tMax = Mathf.Min(tMax, t2);
		return (tMin <= tMax);
	}
}

}	// namespace
