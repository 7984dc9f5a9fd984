/*
 * Plain holder for the current score, stage score, high score and a time in seconds, each behind a
 * get/set property with no checks or limits. It derives from LORBERIA.SystemBase.
 */
using UnityEngine;

namespace Contra
{
	public class UserData : LORBERIA.SystemBase
	{
		//-----------------------
		// Variables.
		//-----------------------
		private	int		_score;
		private	int		_stageScore;
		private	int		_scoreHigh;
		private	float	_timeSec;

		//=====================================================================
		public	int		Score { get{ return _score; } set{ _score = value; } }
		public	int		StageScore { get{ return _stageScore; } set{ _stageScore = value; } }
		public	int		ScoreHigh { get{ return _scoreHigh; } set{ _scoreHigh = value; } }
		public	float	TimeSec { get{ return _timeSec; } set{ _timeSec = value; } }
	}
}
