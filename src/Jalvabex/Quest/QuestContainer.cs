/*
 * Tracks how many drop containers of each rarity (Bronze, Silver, Gold) have been pooled, caps
 * each count with a per-rarity limit, and rolls whether a card yields one. Prob picks one of five
 * ProbParam tables by the card's rarity, rolls a percentage drop check and then a weighted colour
 * check, and tests the limit without changing the pool; Pool, Add and Set change the counts, with
 * Add also reporting to the play log. CreateDropObject hands the drawing of a dropped container to
 * QuestContainerObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Quest
{
	public class QuestContainer 
	{
        /// <summary>
        /// Amount one drop adds, used by Pool and by the limit test in Prob.
        /// </summary>
        const int ADD_NUM = 1;

        /// <summary>
        /// Invalid means no drop; Max is not a key in the pool.
        /// </summary>
        public enum Rarity
        {
            Invalid = 0,
            Bronze,
            Silver,
            Gold,
            Max
        }

		// プール配列.
		Dictionary<Rarity, int> poolList;
		// 初期化時にLimit設定可能.
		int limitGold;
		int limitSilver;
		int limitBronze;

		/// <summary>
		/// Every rarity starts with an empty pool and every limit starts at 0, so until the limits
		/// are set each check that adds a container fails, as 0 + 1 &lt;= 0 is false. Prob1 to
		/// Prob5 start with all rates at 0.
		/// </summary>
		public QuestContainer()
		{
			poolList = new Dictionary<Rarity, int>();
			// シート、設定がない場合は０で初期化.
			poolList.Add (Rarity.Bronze	, 0);
			poolList.Add (Rarity.Silver	, 0);
			poolList.Add (Rarity.Gold	, 0);
			Prob1 = new ProbParam(1);
			Prob2 = new ProbParam(2);
			Prob3 = new ProbParam(3);
			Prob4 = new ProbParam(4);
			Prob5 = new ProbParam(5);
		}

		// プール数取得
		public int	PoolBronze	    { get{ return poolList[Rarity.Bronze] ;} }
		public int	PoolSilver		{ get{ return poolList[Rarity.Silver] ;} }
		public int	PoolGold		{ get{ return poolList[Rarity.Gold]   ;} }

		// 上限数設定取得
		public int LimitGold		{ get{ return limitGold   ;} set{ limitGold   = value; } }
		public int LimitSilver		{ get{ return limitSilver ;} set{ limitSilver = value; } }
		public int LimitBronze		{ get{ return limitBronze ;} set{ limitBronze = value; } }

		public ProbParam Prob1	{ get; set; }
		public ProbParam Prob2	{ get; set; }
		public ProbParam Prob3	{ get; set; }
		public ProbParam Prob4	{ get; set; }
		public ProbParam Prob5	{ get; set; }

		void Log(string str){ 
			}
		public void Print()
		{
			Log( "LimitGold:"	+ LimitGold.ToString() );
			Log( "LimitSilver:"	+ LimitSilver.ToString() );
			Log( "LimitBronze:"	+ LimitBronze.ToString() );
			Log( "Prob1:" 	);	Prob1.Print();
			Log( "Prob2:" 	);	Prob2.Print();
			Log( "Prob3:" 	);	Prob3.Print();
			Log( "Prob4:" 	);	Prob4.Print();
			Log( "Prob5:" 	);	Prob5.Print();
		}

		/// <summary>
		/// コンテナ取得確率取得.
		/// </summary>
		/// <returns>The prob.</returns>
		/// <param name="card">Card.</param>
		/// <param name="seed">Seed.</param>
		public Rarity Prob(QuestCard card, int seed )
		{
            // Returns Invalid for a null card or a card rarity outside 0..4; rarities 0 to 4
            // select Prob1 to Prob5.
            if( card == null )
            {
                return Rarity.Invalid;
            }

            ProbParam prob_param = null;
            switch (card.Rarity)
			{
			case 0:		prob_param = this.Prob1;  break;
			case 1:		prob_param = this.Prob2;  break;
			case 2:		prob_param = this.Prob3;  break;
			case 3:		prob_param = this.Prob4;  break;
			case 4:		prob_param = this.Prob5;  break;
			}
			if( prob_param == null )
			{
				return Rarity.Invalid;
			}
			Log( "[Do Prob]" );
			prob_param.Print();

			System.Random drop_rnd = new System.Random(seed++);
			// Next(100) gives 0..99, so Drop acts as a percentage: Drop 30 lets rolls 0..29
			// through, and Drop 100 or more always passes.
			int drop_jadge = drop_rnd.Next(100);

			Log( "[Drop Prob Check]" );
			Log( "drop_jadge:"  			+ drop_jadge.ToString()	);
			Log( "prob_param.Drop:" 		+ prob_param.Drop.ToString()	);

			if( drop_jadge >= prob_param.Drop )
			{
				Log( "drop miss" );
				return Rarity.Invalid;
			}

			int col_prob_max = 0;
			// Each entry stores a running total, giving cumulative bounds: weights Bronze 50,
			// Silver 30, Gold 20 become 50, 80, 100.
			Dictionary<Rarity, int> colorprob_list = new Dictionary<Rarity, int>()
			{
				{ Rarity.Bronze	, col_prob_max = col_prob_max + prob_param.Bronze	},
				{ Rarity.Silver	, col_prob_max = col_prob_max + prob_param.Silver	},
				{ Rarity.Gold	, col_prob_max = col_prob_max + prob_param.Gold		},
			};
			System.Random col_rnd = new System.Random(seed++);	// drop_rndのシードがのこってるので、ずらす.
			// color_jadge falls in 0..col_prob_max - 1; with the bounds above, 0..49 is Bronze,
			// 50..79 Silver and 80..99 Gold, testing the keys in the order they were added. If all
			// weights are 0, Next(0) returns 0 and no bound exceeds it, so the result is Invalid.
			int color_jadge = col_rnd.Next(col_prob_max);

			foreach( Rarity key in colorprob_list.Keys )
			{
				Log( "[Color Prob Check]" );
				Log( "color judge key:" 	+ key.ToString() );
				Log( "color_jadge:"			+ color_jadge.ToString() );
				Log( "colorprob_list[key]:"		+ colorprob_list[key] );
				if( color_jadge < colorprob_list[key] )
				{
					// A hit on a rarity at its limit returns Invalid rather than trying another
					// colour; the pool itself is not changed here.
					if( !limitCountCheck( key, ADD_NUM ) )
					{
						Log( "limit miss" );
						return Rarity.Invalid;
					}
					Log( "drop fix:" + key.ToString() );
					return key;
				}
			}
			Log( "miss" );
			return Rarity.Invalid;
		}


		/// <summary>
		/// プールに追加.
		/// </summary>
		/// <returns>The pool.</returns>
		/// <param name="rarity">Rarity.</param>
		/// <param name="num">Number.</param>
		public int	Pool( Rarity rarity ){ return Add( rarity, ADD_NUM ); }
		/// <summary>
		/// Rejects Invalid and any amount that would exceed the limit, returning 0; otherwise
		/// stores the sum floored at 0, logs a reward entry through the play log and returns the
		/// new count.
		/// </summary>
		public int	Add( Rarity rarity, int num )
		{
			if( rarity == Rarity.Invalid )
			{
				return 0;
			}
			if( !limitCountCheck( rarity, num ) )
			{
				return 0;
			}
			poolList[rarity] = Math.Max( 0, poolList[rarity] + num );

			// テレメトリ追加.
            QuestPlayLog log = QuestGameManager.Instance.PlayLog;
            log.Pool(QuestPlayLog.LogLevel.Reward, new Dictionary<string, string>()
            {
                { "i", "ct" },
                { "r", ((int)rarity).ToString() },
                { "a", num.ToString() }
            });


            Log( "Add[" + rarity.ToString() + "]:" + poolList[rarity].ToString() );

			return poolList[rarity];
		}


		/// <summary>
		/// プール。
		/// </summary>
		/// <param name="rarity">Rarity.</param>
		/// <param name="num">Number.</param>
		public int	Set( Rarity rarity, int num )
		{
			if( rarity == Rarity.Invalid )
			{
				return 0;
			}
			// A negative num always passes the limit check when the limit is not negative; the
			// stored value is then clamped to zero.
			if( !limitCountCheck( rarity, num - poolList[rarity] ) )
			{
				return 0;
			}
			// The check uses the change from the current count rather than num itself: pool 3,
			// limit 5, Set 5 tests 3 + 2 <= 5 and passes. No play log entry is written, unlike
			// Add.
			poolList[rarity] = Math.Max( 0, num );

			Log( "Set[" + rarity.ToString() + "]:" + poolList[rarity].ToString() );

			return poolList[rarity];
		}


		/// <returns><c>true</c>, if count check was limited, <c>false</c> otherwise.</returns>
		/// <param name="rarity">Rarity.</param>
		/// <param name="add_num">Add number.</param>
		private bool limitCountCheck( Rarity rarity, int add_num )
		{
			// Builds the limit table on each call so it reflects the current Limit properties;
			// passes when pool + add_num is at most the limit, so a count may reach the limit
			// exactly.
			if( rarity == Rarity.Invalid )
			{
				return false;
			}

			Dictionary<Rarity, int> limitcount_list = new Dictionary<Rarity, int>()
			{
				{ Rarity.Bronze , LimitBronze	},
				{ Rarity.Silver	, LimitSilver	},
				{ Rarity.Gold	, LimitGold		},
			};

			Log( "[Limit Check]" );
			Log( "getList[key]:" 			+ poolList[rarity].ToString()	);
			Log( "limitcount_list[key]:" 	+ limitcount_list[rarity].ToString()	);
			if( poolList[rarity] + add_num <= limitcount_list[rarity] )
			{
				return true;
			}
			return false;
		}

		//ドロップオブジェクトの生成
		public GameObject CreateDropObject(Rarity rarity, int pool_num)
		{
			GameObject go = QuestContainerObject.Create( rarity, pool_num );
			return go;
		}

		#region ProbParam_class

		/// <summary>
		/// Prob parameter.
		/// </summary>
		public class ProbParam
		{
			/// <summary>
			/// drop is a percentage compared against a 0..99 roll; gold, silver and bronze are
			/// relative weights, not percentages.
			/// </summary>
			public int drop;
			public int gold;
			public int silver;
			public int bronze;
            public int Rarity { get; set; }

            public ProbParam(int rarity)
			{
				// Rarity holds the table number, 1 to 5, given by the container's constructor.
				this.Rarity = rarity;
            }

            public int Drop { get{ return drop;   } set{ drop   = value; } }
			public int Gold { get{ return gold;   } set{ gold   = value; } }
			public int Silver{ get{ return silver;} set{ silver = value; } }
			public int Bronze{ get{ return bronze;} set{ bronze = value; } }

			void Log(string str){ 
			}
			public void Print()
			{
				Log( "Rarity:" + this.Rarity.ToString() );
				Log( "Drop:"+ Drop.ToString() );
				Log( "Gold:" 	+ Gold.ToString() );
				Log( "Silver:" 	+ Silver.ToString() );
				Log( "Bronze:" 	+ Bronze.ToString() );
			}
		}

		#endregion
	}
}
