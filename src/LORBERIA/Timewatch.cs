using UnityEngine;

namespace LORBERIA
{
	// 計測時間クラス
	// 計測中に UpdateSystem が呼ばれる度に、そのフレームの経過時間 (Time.deltaTime) を加算する.
	public class Timewatch : SystemBase
	{
		private double	m_time		= 0.0;		// 計測時間 (秒)
		private bool	m_isRunning	= false;	// 計測中か

		// 計測開始 (計測時間は引き継ぐ)
		public void Start()
		{
			m_isRunning = true;
		}

		// 計測停止
		public void Stop()
		{
			m_isRunning = false;
		}

		// 計測時間を0に戻す
		public void Reset()
		{
			m_time = 0.0;
		}

		// 計測時間 (秒)
		public double GetTime()
		{
			return m_time;
		}

		// 更新
		public void UpdateSystem()
		{
			if (m_isRunning)
			{
				m_time += Time.deltaTime;
			}
		}
	}
}
