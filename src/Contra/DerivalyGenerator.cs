/*
 * Spawns an R2D2 support unit each time the score fed through SetScore climbs a further step from
 * a moving base, with step sizes taken from m_popTable. Update walks the table and advances the
 * base by each step reached. The index is clamped to the last entry, so that step size repeats
 * indefinitely. A crossing made while an R2D2 is out only checks whether it has gone, so this
 * generator keeps at most one alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LORBERIA;

namespace Contra
{
	/*! @brief	赤ちゃん生成
	 */
	public class DerivalyGenerator : ObjectBase
	{
		/*! @brief	コンテキスト
		 */
		private class PrefabData
		{
			public GameObject prefabR2D2;						//!<	R2D2

		}
		[SerializeField] private int[] m_popTable;						//!<	赤ちゃん出現スコア
		private PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");	//!<	共通バンドルパス
		private PrefabData m_prefabData = new PrefabData();			//!<	プレハブデータ

		private int			m_ScoreBase;							//!<	前回赤ちゃんが出現した時の基準スコア
		private int			m_score;								//!<	自分に加算するスコア
		private int			m_nowPopIndex;							//!<	現在の出現スコアインデックス
		private bool		m_nowDerivaly;							//!<	赤ちゃん出現中か

		/*! @brief	Start
		 */
		private void Start()
		{
			//	出現スコアが指定されていないなら2000を出現ポイントにする
			if (m_popTable == null || m_popTable.Length == 0)
			{
				m_popTable = new int[]{ 2000 };			
			}

			//	スコアの基準値を設定
			ResetScoreBase();

			//	プレハブロード
			ResourceManager rm = ContraGameEngine.GetInstance().GetResourceManager();
			m_prefabData.prefabR2D2 = rm.Load(m_commonBundlePath.GetPath("Prefab", "R2D2")) as GameObject;
			if (m_prefabData.prefabR2D2 == null)
			{
				Destroy(gameObject);
				return;
			}
		}


		/*! @brief	Update
		 */
		private void Update()
		{
			//	必要であれば出現スコアを進める
			bool move = false;
			// Example with table {2000, 3000}, base 0 and m_score 5200: the base goes to 2000 and
			// then 5000, and the index goes to 2 and is clamped back to 1. One spawn is triggered
			// for both steps.
			while (m_nowPopIndex < m_popTable.Length)
			{
				int popPoint = m_popTable[m_nowPopIndex];
				int diff = m_score - m_ScoreBase;

				//	ポップポイントの未達
				if (diff < popPoint) break;

				//	指定スコアに達した
				m_ScoreBase += popPoint;
				m_nowPopIndex++;
				move = true;
			}

			//	範囲外を抑制する
			if (m_popTable.Length <= m_nowPopIndex) m_nowPopIndex = m_popTable.Length - 1;

			//	現在のポップポイントに応じて登場者をかえる
			if (!move) return;

			//	赤ちゃん出現フラグ解除
			if (m_nowDerivaly)
			{
				//	R2D2が消えたかどうか
				UnitContainer unitContainer	= ContraGameEngine.GetCommonWork().UnitContainer;
				// Any R2D2 among the support units keeps the flag set, not only one spawned here.
				IList<GameUnit> unitList = unitContainer.GetTypeList(ContraType.UNIT_TYPE.SUPPORT);
				foreach(var unit in unitList)
				{
					if (unit.GetComponent<R2D2>() != null)
						return;
				}

				//	R2D2消失
				m_nowDerivaly = false;
				// Once no R2D2 is left, this crossing only clears the flag and the next crossing
				// spawns.
				return;
			}

			CreateR2D2(Vector3.right);
			m_nowDerivaly = true;
		}


		/*!	@brief	スコア加算
		 */
		public void SetScore(int score)
		{
			m_score += score;
		}


		/*!	@brief	新しいゲーム用にスコア変動を監視する上での基準値をリセットする
		 */
		public void ResetScoreBase()
		{
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			m_ScoreBase = commonWork.UserData.Score;
		}


		/*! @brief	R2D2生成
		 */
		private void CreateR2D2(Vector3 dir)
		{
			//	プレイヤーを取得
			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null) return;

			//	X方向だけ生成位置ずらす
			float posX = player.transform.position.x + dir.x * 10000;
			// Spawns far to the side of the player, offset along dir.x only, at a fixed y of
			// -1000.
			GameObject r2d2Object = PrefabPool.Instantiate(m_prefabData.prefabR2D2,
														new Vector3(posX, -1000, 0));

			if (r2d2Object != null)
				r2d2Object.transform.parent = ContraGameEngine.GetInstance().GetTopGameObject().transform;
		}
	}
}
