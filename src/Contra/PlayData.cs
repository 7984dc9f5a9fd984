/*
 * Holds the in-memory state of the current run: per-stage play records, the play count, and the
 * stage, life and weapon to resume from. One lazily created object is shared through Instance, and
 * Clear puts every field it touches back to start-of-game values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Contra
{
	public class PlayData
	{
		static public PlayData instance = null;
		static public PlayData Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayData();
				}
				return instance;
			}
		}


		public List<StageInfo>	stageInfo;		// 途中までのプレイステージ情報
		public int				playCount = 0;	// 現在のプレイ回数

		public int				lastStageNumber;
		public int				lastLife;
		public Player.WEAPON_TYPE	weapon;
		public int				weaponPow;
		public bool				isContinued;
		public bool				isHighScore = false;

		public bool isManualShotMode = true;


		public int ContinueCount{ get { return 3; } }

		public PlayData()
		{
			Clear();
		}
		public void Clear()
		{
			// Rebuilds the list with four fresh StageInfo entries, so indices 0 to 3 are valid
			// after every Clear.
			stageInfo = new List<StageInfo>(4);
			for( int i = 0; i < 4; ++i )
			{
				stageInfo.Add( new StageInfo() );
			}

			playCount = 0;

			lastStageNumber = 0;
			lastLife		= 0;
			weapon			= Player.WEAPON_TYPE.UNKNOWN;
			weaponPow		= 0;
			isContinued		= false;
			isHighScore		= false;
		}


		public class StageInfo
		{
			//-----------------------
			// Variables.
			//-----------------------
			public bool isPlayed;		// プレイしたかどうか(昔はステージ番号で判断してた)
			public bool isStageClear;	// ステージクリアしたかどうか
			public int score;			// このステージのスコア
		}
	}
}
