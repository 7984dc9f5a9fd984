/*
 * Collects play statistics twice, in a running total and in a per-day record chosen by date. Each
 * public Count method fetches both records, applies the same private update to each and saves
 * through the PlayerPrefs base class; the play and result paths also copy a summary of unlocked
 * keys from SaveData. The day comes from an externally supplied time plus realtime elapsed since
 * Initialize, so Initialize should run before counting. ToJson sends totals, the daily list and
 * the local UTC offset with the SaveData user id, under short keys.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Contra
{
	//------------------------------------------------------------------------------------
	/// <summary>
	/// 集計情報(総集計＆日別集計に保存するため、Serializable確定) 
	/// </summary>
	[Serializable, XmlType]
	public class StatData : SaveDataBase<StatData, StatData.SaveProfile>
	{
		/// <summary>
		/// Realtime clock reading taken in Initialize; daily dates are measured from it.
		/// </summary>
		[XmlIgnore]
		private float startupClientTime;

		/// <summary>
		/// Until Initialize runs this holds the device clock in UTC from the constructor, while
		/// startupClientTime stays 0.
		/// </summary>
		[XmlIgnore]
		private DateTime startupExternalTime;	// UTC

		//-------------------------------------------------------------------------------
		// 総合集計クラス
		//-------------------------------------------------------------------------------
		public class TotalStatInfo
		{
			/// <summary>
			/// One entry per difficulty name within a StatInfo; the score sum and count allow a
			/// mean score per difficulty to be worked out.
			/// </summary>
			public string difficultyName;		// [string] 
			public int startCount;				// [integer] 
			public int retryCount;				// [integer] 
			public long resultSumScore;			// [long] 
			public int resultSumCount;			// [integer] 
			public int highScore;				// [integer] 
		}

		//-------------------------------------------------------------------------------
		// ステージ集計クラス
		//-------------------------------------------------------------------------------
		public class StageStatInfo
		{
			/// <summary>
			/// One entry per stage and difficulty pair; each result adds to the overall sum and to
			/// exactly one of the clear or dead sums, so resultSumCount equals the clear count plus
			/// the dead count.
			/// </summary>
			public int    stage;					// [integer]
			public string difficultyName;		// [string] 
			public int    startCount;			// [integer] 
			public int    retryCount;			// [integer] 
			public long   resultSumScore;		// [long] 
			public int    resultSumCount;		// [integer] 
			public long   resultSumClearScore;	// [long] 
			public int    resultSumClearCount;	// [integer] 
			public long   resultSumDeadScore;	// [long] 
			public int    resultSumDeadCount;	// [integer] 
			public int    highScore;			// [integer] 
		}

		//-------------------------------------------------------------------------------
		// 総集計クラス
		//-------------------------------------------------------------------------------
		public class StatInfo
		{
			//-----------------------
			// Variables.
			//-----------------------
			public DateTime dateTime = DateTime.Now.ToUniversalTime();

			[XmlArray("Totals")]
			[XmlArrayItem("TotalStatInfo", typeof(TotalStatInfo))]
			public List<TotalStatInfo>	totals = new List<TotalStatInfo>();		// [TotalStatInfo] 

			[XmlArrayItem("StageStatInfo", typeof(StageStatInfo))]
			[XmlArray("Stages")]
			public List<StageStatInfo> stages = new List<StageStatInfo>();		// [StageStatInfo] 

			/// <summary>
			/// Counts every CountPlay call, retries included, across all difficulties.
			/// </summary>
			public int					startCount;		// [integer] 
			/// <summary>
			/// Rebuilt from SaveData by UpdateStatInfo on each play or result update, never
			/// accumulated.
			/// </summary>
			public HashSet<ContraType.GAME_KEY> gameKeys = new HashSet<ContraType.GAME_KEY>();

			public int highScore;							// [integer] 

			public int shareCountFacebookAd;				// [integer] 
			public int shareCountTwitterAd;					// [integer] 
			public int shareCountFacebookIp;				// [integer] 
			public int shareCountTwitterIp;					// [integer] 
			public int shareCountPostFacebook;				// [integer] 
			public int shareCountPostTwitter;				// [integer] 
		}

		[XmlArray("daily")]
		[XmlArrayItem("statInfo", typeof(StatInfo))]
		public List<StatInfo> daily;						// [StatInfo] 

		/// <summary>
		/// Running totals for the life of the stored data; daily holds one StatInfo per date, in
		/// the order they were created.
		/// </summary>
		public StatInfo total;								// [StatInfo] 

		//-------------------------------------------------------------------------------
		// セーブプロファイルクラス
		//-------------------------------------------------------------------------------
		public class SaveProfile : SaveProfileBase
		{
			public SaveProfile()
			{
				prefsKey = "ContraStatData";
			}
		}

		public StatData()
		{
			// This constructor also runs during XML deserialization, after which total and daily
			// are replaced by stored values where present.
			startupExternalTime = DateTime.Now.ToUniversalTime();

			total = new StatInfo();
			daily = new List<StatInfo>();
		}

		public void Initialize(DateTime externalTime)
		{
			// Pairs a realtime reading with the external time so later dates follow from elapsed
			// seconds without reading the device clock again.
			startupClientTime	= Time.realtimeSinceStartup;
			startupExternalTime	= externalTime;

			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			// Refreshes both key summaries and saves, which also creates today's daily entry if it
			// is missing.
			UpdateStatInfo(totalStatInfo);
			UpdateStatInfo(dailyStatInfo);
			Save();
		}

		public void CountPlay(int stage, string difficultyName, bool isRetry)
		{
			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			// Both records get identical updates, so the total's counters equal the sum over all
			// daily entries unless ClearDailyData has removed some.
			CountPlay(totalStatInfo, stage, difficultyName, isRetry);
			CountPlay(dailyStatInfo, stage, difficultyName, isRetry);
			UpdateStatInfo(totalStatInfo);
			UpdateStatInfo(dailyStatInfo);
			Save();
		}

		public void CountResult(int stage, string difficultyName, int score, bool isClear)
		{
			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			// Per-stage result only; run totals and high scores per difficulty are kept by
			// CountTotalResult.
			CountResult(totalStatInfo, stage, difficultyName, score, isClear);
			CountResult(dailyStatInfo, stage, difficultyName, score, isClear);
			UpdateStatInfo(totalStatInfo);
			UpdateStatInfo(dailyStatInfo);
			Save();
		}

		public void CountTotalResult(string difficultyName, int score)
		{
			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			CountTotalResult(totalStatInfo, difficultyName, score);
			CountTotalResult(dailyStatInfo, difficultyName, score);
			UpdateStatInfo(totalStatInfo);
			UpdateStatInfo(dailyStatInfo);
			Save();
		}

		public void CountShareFacebook()
		{
			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			// Share counters skip UpdateStatInfo, so key summaries change only on the Initialize,
			// play and result paths.
			CountShareFacebook(totalStatInfo);
			CountShareFacebook(dailyStatInfo);
			Save();
		}

		public void CountShareTwitter()
		{
			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			CountShareTwitter(totalStatInfo);
			CountShareTwitter(dailyStatInfo);
			Save();
		}

		public void CountSharePostFacebook()
		{
			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			CountSharePostFacebook(totalStatInfo);
			CountSharePostFacebook(dailyStatInfo);
			Save();
		}

		public void CountSharePostTwitter()
		{
			StatInfo totalStatInfo = GetTotalStatInfo();
			StatInfo dailyStatInfo = GetDailyStatInfo();
			CountSharePostTwitter(totalStatInfo);
			CountSharePostTwitter(dailyStatInfo);
			Save();
		}

		public void ClearDailyData()
		{
			// Only the daily entries are dropped; the total stays, and the next count creates a
			// fresh entry for the current date.
			daily.Clear();
			Save();
		}

		public void ClearAllData()
		{
			// Deletes the stored entry and the cached Instance, while this object keeps its data
			// in memory, so counting on it again saves it again.
			Clear();
		}

		private void CountPlay(StatInfo statInfo, int stage, string difficultyName, bool isRetry)
		{
			TotalStatInfo totalInfo = GetTotalStatInfo(statInfo, difficultyName);
			StageStatInfo stageInfo = GetStageStatInfo(statInfo, stage, difficultyName);
			// statInfo.startCount covers all difficulties, totalInfo one difficulty and stageInfo
			// one stage of it; retries add to the last two but not to statInfo.
			statInfo.startCount++;
			totalInfo.startCount++;
			stageInfo.startCount++;
			if (isRetry)
			{
				totalInfo.retryCount++;
				stageInfo.retryCount++;
			}
		}

		private void CountResult(StatInfo statInfo, int stage, string difficultyName, int score, bool isClear)
		{
			StageStatInfo stageInfo = GetStageStatInfo(statInfo, stage, difficultyName);
			stageInfo.resultSumScore += score;
			stageInfo.resultSumCount++;
			if (isClear)
			{
				// Results of 300 cleared and 100 dead give sums of 400 over 2, clear 300 over 1
				// and dead 100 over 1.
				stageInfo.resultSumClearScore += score;
				stageInfo.resultSumClearCount++;
			}
			else
			{
				stageInfo.resultSumDeadScore += score;
				stageInfo.resultSumDeadCount++;
			}
			// The high score only rises; starting from 0, a negative score never replaces it.
			if (stageInfo.highScore < score)
			{
				stageInfo.highScore = score;
			}
		}

		private void CountTotalResult(StatInfo statInfo, string difficultyName, int score)
		{
			TotalStatInfo totalInfo = GetTotalStatInfo(statInfo, difficultyName);
			totalInfo.resultSumScore += score;
			totalInfo.resultSumCount++;
			if (totalInfo.highScore < score)
			{
				totalInfo.highScore = score;
			}
			// The same score also updates the record-wide high score across all difficulties.
			if (statInfo.highScore < score)
			{
				statInfo.highScore = score;
			}
		}

		private void CountShareFacebook(StatInfo statInfo)
		{
			statInfo.shareCountFacebookAd++;
		}

		private void CountShareTwitter(StatInfo statInfo)
		{
			statInfo.shareCountTwitterAd++;
		}

		private void CountSharePostFacebook(StatInfo statInfo)
		{
			statInfo.shareCountPostFacebook++;
		}

		private void CountSharePostTwitter(StatInfo statInfo)
		{
			statInfo.shareCountPostTwitter++;
		}


		private StatInfo GetTotalStatInfo()
		{
			return total;
		}

		private StatInfo GetDailyStatInfo()
		{
			// Elapsed realtime is added to the external start time, so a start of 23:59:30 UTC
			// plus 45 seconds gives 00:00:15 the next day, which starts a new entry.
			double nowTime		= Time.realtimeSinceStartup;
			double offsetSec	= nowTime - startupClientTime;
			DateTime nowDate	= startupExternalTime.AddSeconds(offsetSec);

			StatInfo dailyStatInfo = null;
			if (daily.Count > 0)
			{
				dailyStatInfo = daily[daily.Count - 1];
				// Only the last entry is compared, by calendar date, so entries must stay in date
				// order for the lookup to reuse the right one.
				if (dailyStatInfo.dateTime.Date != nowDate.Date)
				{	//日時が日をまたいでる！
					dailyStatInfo = null;
				}
			}
			if (dailyStatInfo == null)
			{
				dailyStatInfo = new StatInfo();
				// The new entry takes the computed time, not the device clock reading from its
				// field initializer.
				dailyStatInfo.dateTime = nowDate;
				daily.Add(dailyStatInfo);
			}
			return dailyStatInfo;
		}

		private void UpdateStatInfo(StatInfo statInfo)
		{
			// ゲームキー
			var saveData = SaveData.Instance;
			// The first read of SaveData.Instance can load SaveData from prefs.
			var saveGameKeys = saveData.gameKeys;
			// Clearing first makes the summary reflect only the current SaveData keys.
			statInfo.gameKeys.Clear();
			// Only the highest cleared normal stage is recorded, so stages 1 to 3 cleared yields
			// just STAGE3_NORMAL_CLEAR; the hard chain below works the same way.
			if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE4_NORMAL_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE4_NORMAL_CLEAR);
			}
			else if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE3_NORMAL_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE3_NORMAL_CLEAR);
			}
			else if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE2_NORMAL_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE2_NORMAL_CLEAR);
			}
			else if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE1_NORMAL_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE1_NORMAL_CLEAR);
			}
			if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE4_HARD_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE4_HARD_CLEAR);
			}
			else if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE3_HARD_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE3_HARD_CLEAR);
			}
			else if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE2_HARD_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE2_HARD_CLEAR);
			}
			else if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGE1_HARD_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGE1_HARD_CLEAR);
			}
			// These three keys are copied independently of the two chains above.
			if (saveGameKeys.Contains(ContraType.GAME_KEY.HARD_UNLOCK))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.HARD_UNLOCK);
			}
			if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGEALL_NORMAL_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGEALL_NORMAL_CLEAR);
			}
			if (saveGameKeys.Contains(ContraType.GAME_KEY.STAGEALL_HARD_CLEAR))
			{
				statInfo.gameKeys.Add(ContraType.GAME_KEY.STAGEALL_HARD_CLEAR);
			}
		}

		/// <summary>
		/// Linear search with an append on a miss, as in SaveData.GetPlayInfo, matching on exact
		/// string equality.
		/// </summary>
		private TotalStatInfo GetTotalStatInfo(StatInfo statInfo, string difficultyName)
		{
			foreach (var info in statInfo.totals)
			{
				if (info.difficultyName == difficultyName)
				{
					return info;
				}
			}

			// 見つからないので追加
			var totalInfo = new TotalStatInfo();
			totalInfo.difficultyName = difficultyName;
			statInfo.totals.Add(totalInfo);
			return totalInfo;
		}

		private StageStatInfo GetStageStatInfo(StatInfo statInfo, int stage, string difficultyName)
		{
			foreach (var info in statInfo.stages)
			{
				// Keyed on both stage and difficulty, so stage 2 normal and stage 2 hard are
				// separate entries.
				if (info.stage == stage && info.difficultyName == difficultyName)
				{
					return info;
				}
			}

			// 見つからないので追加
			var stageInfo = new StageStatInfo();
			stageInfo.stage = stage;
			stageInfo.difficultyName = difficultyName;
			statInfo.stages.Add(stageInfo);
			return stageInfo;
		}

		public string ToJson()
		{
			var saveData = SaveData.Instance;
			using (var sw = new System.IO.StringWriter())
			{
				sw.Write("{");
				Key(sw, "userId");							BuildField(sw, saveData.userId);			Delim(sw);
				Key(sw, "t");								BuildField(sw, total);						Delim(sw);
				Key(sw, "d");								BuildField(sw, daily);						Delim(sw);
				// Uses TimeSpan formatting, so a zone nine hours ahead of UTC gives "09:00:00" and
				// a zone behind UTC gets a leading minus.
				Key(sw, "o");								BuildField(sw, System.DateTimeOffset.Now.Offset.ToString());
				sw.Write("}");
				return sw.ToString();
			}
		}

		protected void BuildField(System.IO.StringWriter sw, StatInfo info)
		{
			// Quoted separators keep the layout fixed across cultures; the trailing Z is a
			// literal, so the text is UTC only when dateTime already holds UTC.
			string dateString = info.dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
			sw.Write("{");
			Key(sw, "date");							BuildField(sw, dateString);						Delim(sw);
			Key(sw, "start");							BuildField(sw, info.startCount);				Delim(sw);
			Key(sw, "hs");								BuildField(sw, info.highScore);					Delim(sw);
			Key(sw, "t");								BuildField(sw, info.totals);					Delim(sw);
			Key(sw, "s");								BuildField(sw, info.stages);					Delim(sw);
			Key(sw, "keys");							BuildField(sw, info.gameKeys);					Delim(sw);
			Key(sw, "fb_ad");							BuildField(sw, info.shareCountFacebookAd);		Delim(sw);
			Key(sw, "tw_ad");							BuildField(sw, info.shareCountTwitterAd);		Delim(sw);
			Key(sw, "fb_ip");							BuildField(sw, info.shareCountFacebookIp);		Delim(sw);
			Key(sw, "tw_ip");							BuildField(sw, info.shareCountTwitterIp);		Delim(sw);
			Key(sw, "fbp");								BuildField(sw, info.shareCountPostFacebook);	Delim(sw);
			Key(sw, "twp");								BuildField(sw, info.shareCountPostTwitter);
			sw.Write("}");
		}

		protected void BuildField(System.IO.StringWriter sw, TotalStatInfo info)
		{
			sw.Write("{");
			Key(sw, "name");							BuildField(sw, info.difficultyName);			Delim(sw);
			Key(sw, "start");							BuildField(sw, info.startCount);				Delim(sw);
			Key(sw, "retry");							BuildField(sw, info.retryCount);				Delim(sw);
			Key(sw, "sums");							BuildField(sw, info.resultSumScore);			Delim(sw);
			Key(sw, "sumc");							BuildField(sw, info.resultSumCount);			Delim(sw);
			Key(sw, "hs");								BuildField(sw, info.highScore);
			sw.Write("}");
		}

		protected void BuildField(System.IO.StringWriter sw, StageStatInfo info)
		{
			sw.Write("{");
			Key(sw, "stage");							BuildField(sw, info.stage);						Delim(sw);
			Key(sw, "name");							BuildField(sw, info.difficultyName);			Delim(sw);
			Key(sw, "start");							BuildField(sw, info.startCount);				Delim(sw);
			Key(sw, "retry");							BuildField(sw, info.retryCount);				Delim(sw);
			Key(sw, "sums");							BuildField(sw, info.resultSumScore);			Delim(sw);
			Key(sw, "sumc");							BuildField(sw, info.resultSumCount);			Delim(sw);
			Key(sw, "sums_c");							BuildField(sw, info.resultSumClearScore);		Delim(sw);
			Key(sw, "sumc_c");							BuildField(sw, info.resultSumClearCount);		Delim(sw);
			Key(sw, "sums_d");							BuildField(sw, info.resultSumDeadScore);		Delim(sw);
			Key(sw, "sumc_d");							BuildField(sw, info.resultSumDeadCount);		Delim(sw);
			Key(sw, "hs");								BuildField(sw, info.highScore);
			sw.Write("}");
		}

		/// <summary>
		/// Writes a delimiter before every element but the first; an empty list yields [].
		/// </summary>
		protected void BuildField(System.IO.StringWriter sw, List<StatInfo> list)
		{
			int count = list.Count;
			sw.Write("[");
			for (int i = 0; i < count; ++i)
			{
				if (i > 0)
				{
					Delim(sw);
				}
				BuildField(sw, list[i]);
			}
			sw.Write("]");
		}

		protected void BuildField(System.IO.StringWriter sw, List<TotalStatInfo> list)
		{
			int count = list.Count;
			sw.Write("[");
			for (int i = 0; i < count; ++i)
			{
				if (i > 0)
				{
					Delim(sw);
				}
				BuildField(sw, list[i]);
			}
			sw.Write("]");
		}

		protected void BuildField(System.IO.StringWriter sw, List<StageStatInfo> list)
		{
			int count = list.Count;
			sw.Write("[");
			for (int i = 0; i < count; ++i)
			{
				if (i > 0)
				{
					Delim(sw);
				}
				BuildField(sw, list[i]);
			}
			sw.Write("]");
		}
		
		protected void BuildField(System.IO.StringWriter sw, HashSet<ContraType.GAME_KEY> val)
		{
			string text = string.Empty;
			foreach (ContraType.GAME_KEY key in val)
			{
				// Puts a comma before each name once text is non-empty, giving ["A","B"] with no
				// spaces, unlike Delim.
				text += (string.IsNullOrEmpty(text) ? string.Empty : ",") + "\"" + key.ToString() + "\"";
			}
			sw.Write("[" + text + "]");
		}

		protected void BuildField(System.IO.StringWriter sw, int val)
		{
			sw.Write(string.Format("{0}", val));
		}

		protected void BuildField(System.IO.StringWriter sw, long val)
		{
			// Needed because the long score sums cannot convert implicitly to the int overload.
			sw.Write(string.Format("{0}", val));
		}

		protected void BuildField(System.IO.StringWriter sw, string val)
		{
			sw.Write(string.Format("\"{0}\"", val));
		}

		protected void Key(System.IO.StringWriter sw, string key)
		{
			sw.Write(string.Format("\"{0}\":", key));
		}

		protected void Delim(System.IO.StringWriter sw)
		{
			sw.Write(", ");
		}

		/// <summary>
		/// Empty override, so loading StatData adds no keys and triggers no save.
		/// </summary>
		protected override void	OnLoad()
		{
		}
	}
}
