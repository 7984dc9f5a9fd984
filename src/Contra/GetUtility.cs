using UnityEngine;
using System.Collections.Generic;
using LORBERIA;
using ContraType;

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
}

}	// namespace
