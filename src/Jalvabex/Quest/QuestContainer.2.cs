/*
 * Decides whether a card yields a drop container, and of which rarity, and counts the containers
 * won. Prob picks one of five ProbParam tables by the card's rarity, rolls a drop chance, and then
 * makes a weighted Bronze/Silver/Gold choice. It refuses the result if it would exceed that
 * rarity's limit. Pool then commits a result by raising that rarity's count, and CreateDropObject
 * spawns the on-screen container for it. Limits start at 0, so nothing can drop until LimitBronze,
 * LimitSilver and LimitGold are set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVABEX.Quest
{
    public class QuestContainer
    {
        /// <summary>
        /// Each committed drop raises a pool count by this amount, and the limit checks test the
        /// count after adding it.
        /// </summary>
        private const int ADD_NUM = 1;

        /// <summary>
        /// Percent settings for one card rarity. Drop is the chance out of 100 of any drop at all,
        /// and Bronze, Silver and Gold are relative weights for which kind drops.
        /// </summary>
        public class ProbParam
        {
            public int Rarity // 1~5
            {
                get;
                set;
            }

            public int drop;
            public int Drop
            {
                get { return drop; }
                set { drop = value; }
            }

            public int gold;
            public int Gold
            {
                get { return gold; }
                set { gold = value; }
            }

            public int silver;
            public int Silver
            {
                get { return silver; }
                set { silver = value; }
            }

            public int bronze;
            public int Bronze
            {
                get { return bronze; }
                set { bronze = value; }
            }

            public ProbParam ( int rarity )
            {
                Rarity = rarity;
            }

            private void Log( string str )
            {
                Debug.Log( "[QuestContainerLog][ProbLog]" + str );
            }

            public void Print()
            {
                Log( "Rarity:" + Rarity );
                Log( "Drop:" + Drop );
                Log( "Gold:" + Gold );
                Log( "Silver:" + Silver );
                Log( "Bronze:" + Bronze );
            }
        }

        /// <summary>
        /// Invalid means no drop. Max has no entry in the pool or limit tables, so looking it up
        /// there throws.
        /// </summary>
        public enum Rarity
        {
            Invalid = 0,
            Bronze = 1,
            Silver = 2,
            Gold = 3,
            Max = 4
        }
        


        private int limitGold = 0;
        private int limitSilver = 0;
        private int limitBronze = 0;

        /// <summary>
        /// Running count of containers won per rarity; only Pool changes it.
        /// </summary>
        private Dictionary<Rarity, int> poolList = new Dictionary<Rarity, int>(){
            {Rarity.Bronze ,0},
            {Rarity.Silver, 0},
            {Rarity.Gold, 0},
        };


        public int PoolBronze
        {
            get
            {
                return poolList[Rarity.Bronze];
            }
        }
        public int PoolSilver
        {
            get
            {
                return poolList[Rarity.Silver];
            }
        }
        public int PoolGold
        {
            get
            {
                return poolList[Rarity.Gold];
            }
        }

        public int LimitGold
        {
            get
            {
                return limitGold;
            }
            set
            {
                limitGold = value;
                Debug.Log("ContainerJson LimitGold:"+ value.ToString());
            }
        }

        public int LimitSilver
        {
            get
            {
                return limitSilver;
            }
            set
            {
                limitSilver = value;
                Debug.Log("ContainerJson LimitSilver:" + value.ToString());
            }
        }

        public int LimitBronze
        {
            get
            {
                return limitBronze;
            }
            set
            {
                limitBronze = value;
                Debug.Log("ContainerJson LimitBronze:" + value.ToString());
            }
        }

        public ProbParam Prob1
        {
            get;
            set;
        }

        public ProbParam Prob2
        {
            get;
            set;
        }

        public ProbParam Prob3
        {
            get;
            set;
        }

        public ProbParam Prob4
        {
            get;
            set;
        }
        public ProbParam Prob5
        {
            get;
            set;
        }

        
        public QuestContainer()
        {
            Prob1 = new ProbParam(1);
            Prob2 = new ProbParam(2);
            Prob3 = new ProbParam(3);
            Prob4 = new ProbParam(4);
            Prob5 = new ProbParam(5);
            
        }


        private void Log(string str)
        {
            Debug.Log("[QuestContainerLog]" + str);
        }


        public void Print()
        {
            Log("LimitGold:" + LimitGold);
            Log("LimitSilver:" + LimitSilver);
            Log("LimitBronze:" + LimitBronze);
            Log("Prob1:");
            Prob1.Print();
            Log("Prob2:");
            Prob2.Print();
            Log("Prob3:");
            Prob3.Print();
            Log("Prob4:");
            Prob4.Print();
            Log("Prob5:");
            Prob5.Print();
        }




        /// <summary>
        /// Returns the rarity to drop for card, or Invalid on a null card, an unknown rarity, a
        /// missed drop roll, a zero weight total or a full limit. It changes no count, so call Pool
        /// with the result to commit it. The same seed, tables and counts give the same outcome.
        /// </summary>
        public Rarity Prob(QuestCard card, int seed)
        {
            if (card == null)
            {
                return Rarity.Invalid;
            }

            ProbParam prob_param = null;
            // Card rarities 0 to 4 map to Prob1 through Prob5; any other value yields Invalid.
            switch (card.Rarity)
            {
                case 0: prob_param = Prob1; break;
                case 1: prob_param = Prob2; break;
                case 2: prob_param = Prob3; break;
                case 3: prob_param = Prob4; break;
                case 4: prob_param = Prob5; break;
                default: break;
            }
            if (prob_param == null)
            {
                return Rarity.Invalid;
            }

            Log("[Do Prob]");
            prob_param.Print();

            // drop
            System.Random drop_random = new System.Random(seed++);
            // The drop roll uses seed, and the colour roll uses seed + 1. Next(100) gives 0 to 99,
            // so a Drop of 30 passes on rolls 0 to 29, a 30% chance. A Drop of 0 never drops, and
            // 100 or more always passes.
            int drop_jadge = drop_random.Next(100);
            Log("[Drop Prob Check]");
            Log("drop_jadge:" + drop_jadge);
            Log("prob_param.Drop:" + prob_param.Drop);

            if (drop_jadge >= prob_param.Drop)
            {
                Log("drop miss");
                return Rarity.Invalid;
            }

            // colorset
            int sum = 0;
            // Values are running totals in the order Bronze, Silver, Gold. Example: weights 50, 30
            // and 20 give thresholds 50, 80 and 100.
            Dictionary<Rarity, int> colorprob_list = new Dictionary<Rarity, int>(){
                {Rarity.Bronze, sum += prob_param.Bronze},
                {Rarity.Silver, sum += prob_param.Silver},
                {Rarity.Gold, sum += prob_param.Gold},
            };
            System.Random color_random = new System.Random(seed++);
            // Next(sum) gives 0 to sum - 1, and the first threshold above the roll wins; with the
            // thresholds above, a roll of 65 falls to Silver. A total of 0 makes the roll 0, which
            // passes no threshold and ends as a miss.
            int color_jadge = color_random.Next(sum);

            // 計算
            foreach (Rarity key in colorprob_list.Keys)
            {
                Log("[Color Prob Check]");
                Log("color judge key:" + key);
                Log("color_jadge:" + color_jadge);
                Log("colorprob_list[key]:" + colorprob_list[key]);

                if (color_jadge < colorprob_list[key])
                {
                    // A rarity already at its limit returns Invalid instead of falling through to
                    // another rarity.
                    if (!limitCountCheck(key, ADD_NUM))
                    {
                        Log("limit miss");
                        return Rarity.Invalid;
                    }

                    Log("drop fix:" + key);
                    return key;
                }
            }

            Log("miss");
            return Rarity.Invalid;
        }

        /// <summary>
        /// Commits one drop of rarity and returns that rarity's new count. It returns 0 and changes
        /// nothing when rarity is Invalid or the limit is reached.
        /// </summary>
        public int Pool(Rarity rarity)
        {
            if (rarity == Rarity.Invalid)
            {
                return 0;
            }

            if (!(limitCountCheck(rarity, ADD_NUM)))
            {
                return 0;
            }

            poolList[rarity]++;
            Log("get fix[" + rarity + "]:" + poolList[rarity]);
            return poolList[rarity];
        }

        /// <summary>
        /// True when adding add_num to the current count stays at or under the limit. Example: with
        /// limit 3 and count 2 the check passes, Pool raises the count to 3, and the next check
        /// fails.
        /// </summary>
        private bool limitCountCheck(Rarity rarity, int add_num)
        {
            if (rarity == Rarity.Invalid)
            {
                return false;
            }

            Dictionary<Rarity, int> limitcount_list = new Dictionary<Rarity, int>(){
                {Rarity.Bronze,LimitBronze},
                {Rarity.Silver, LimitSilver},
                {Rarity.Gold, LimitGold},
            };

            Log("[Limit Check]");
            Log("getList[key]:" + poolList[rarity]);
            Log("limitcount_list[key]:" + limitcount_list[rarity]);

            if (poolList[rarity] + add_num <= limitcount_list[rarity])
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// pool_num is the count to show; the container writes it to the UI when its animation
        /// ends.
        /// </summary>
        public GameObject CreateDropObject(Rarity rarity,int pool_num)
        {
            GameObject container = QuestContainerObject.Create(rarity, pool_num);
            return container;
        }

    }
}
