/*
 * Spawns enemy prefabs just outside the edges of the game camera's view, or at a set point,
 * relative to this event's transform, and tracks what each event spawned. Each pop request is
 * checked against a cap on this event's live objects, a cap on active on-camera enemies, and an
 * optional block slot shared by entries with nearly equal pop positions. Start-up runs in stages:
 * Awake, OnEventStart and OnEventStarted drop scene statics and pop entries that do not match the
 * difficulty, register the remaining statics, assign block ids and index goto labels. Each
 * OnEventUpdate takes in the objects left in a static list by finished events, prunes destroyed
 * objects, and ends the event or triggers the boss bomb once every boss is dead or gone. That
 * static list is shared by all instances, so leftover enemies are taken over by whichever event
 * updates next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LORBERIA;

namespace Contra
{
    /// <summary>
    /// 敵ポップのベースイベント
    /// </summary>
    public class EnemyPopEventBase : DirectionalUnitEventBase
    {
        /// 共有距離
        public static readonly float ShareDistance = 0.1f;
        
        /// ブロック距離
        public static readonly float BlockDistance = 5f;
        
		/// <summary>
		/// 敵ポップタイプ
		/// </summary>
        public enum PopType
        {
            /// <summary>
            /// Default and Reverse are resolved by GetTruePopType against the event's move
            /// direction; the other values are used as they are.
            /// </summary>
            Default = 0,
            Reverse,
            Left,
            Right,
            Top,
            Bottom,
            Position,
        }

		/// <summary>
		/// 敵出現情報定義
		/// </summary>
        [Serializable]
        public class PopInfo
        {
            [HideInInspector]
            public string m_caption;
            public GameObject m_prefab = null;
            public bool m_isBoss = false;
            public bool m_isHardOnly = false;
            /// <summary>
            /// Edge or position mode used by TryPop, after Default or Reverse has been resolved.
            /// </summary>
            public PopType m_popType = PopType.Right;
            /// <summary>
            /// Filled in by OnEventStart when m_popBlock is set; a positive id lets only one live
            /// object per id exist at a time.
            /// </summary>
            [HideInInspector]
            public int m_blockId = 0;

            /// <summary>
            /// Both positions are offsets from (OriginX, OriginY): m_position is used while
            /// IsPrimaryPopMode (or IsPrimaryPositionPopMode for Position pops) is true,
            /// m_popPosition otherwise.
            /// </summary>
            public Vector3 m_position = new Vector3(0, 0, 0);
            public Vector3 m_popPosition = new Vector3(0, 0, 0);

            public float m_delay = 1f;
            public DetailInfo m_detail = new DetailInfo();

            [Serializable]
            public class DetailInfo
            {
                /// <summary>
                /// When true the pop skips both count caps and the block check, but a null prefab
                /// still fails.
                /// </summary>
                public bool m_isForce = false;
                public string m_gotoIndex;
                /// <summary>
                /// OnEventStarted maps this label to the entry's index in the pop list as filtered
                /// for difficulty.
                /// </summary>
                public string m_gotoLabel;
            }
        }

		/// <summary>
		/// 敵舞台物定義
		/// </summary>
        [Serializable]
        public class StaticInfo
        {
            [HideInInspector]
            public string caption;
            public GameObject staticObject;
            /// <summary>
            /// Checked against the current difficulty in Awake and OnEventStarted; objects of the
            /// other difficulty are destroyed.
            /// </summary>
            public StaticType staticType;
            /// <summary>
            /// Bg objects are never registered; Enemy and Boss objects go into both object lists,
            /// and Boss objects also into the boss list.
            /// </summary>
            public RoleType roleType;
        }

        /// <summary>
        /// Hard-mode overrides: a negative value keeps the normal m_eventMax or m_max, while zero
        /// or above replaces it.
        /// </summary>
        [Serializable]
        public class ParameterInfo
        {
            public int m_eventMax = -1;
            public int m_max = -1;
        }

        public enum StaticType
        {
            ALL,
            NormalOnly,
            HardOnly,
        }

        public enum RoleType
        {
            Boss,
            Enemy,
            Bg,
        }

        /// <summary>
        /// Cap on this event's live non-static objects; zero or below turns the cap off in CanPop.
        /// </summary>
        public int m_eventMax = 3;

        /// <summary>
        /// Cap on active enemies inside the camera rect, counted over every enemy unit; zero or
        /// below turns it off.
        /// </summary>
        public int m_max = 6;

        public ParameterInfo m_hardParameter = new ParameterInfo();

        public StaticInfo[] m_sceneStaticList = new StaticInfo[0];

        public PopInfo[] m_popList = new PopInfo[0];

        /// <summary>
        /// Turns on block-id grouping of pop entries in OnEventStart.
        /// </summary>
        public bool m_popBlock = false;

        /// <summary>
        /// When every boss is dead or gone, kill the event's enemies through BossBomb instead of
        /// finishing the event.
        /// </summary>
        public bool m_bossBomb = false;

        /// <summary>
        /// Stop the game timer once every boss is dead; cleared after use so StopTimer runs only
        /// once.
        /// </summary>
        public bool m_bossStopTimer = false;

        /// <summary>
        /// Once-only guard for BossBomb, exposed through IsBossBomb.
        /// </summary>
        private bool m_isBossBomb = false;


        /// <summary>
        /// The event origin that pop-entry positions are offset from; both axes can be overridden.
        /// </summary>
        public virtual float OriginX
        {
            get
            {
                return base.transform.position.x;
            }
        }

        public virtual float OriginY
        {
            get
            {
                return base.transform.position.y;
            }
        }
		
		/// <summary>
		/// ポップ矩形
		/// </summary>
        public virtual Rect PopRect
        {
            get
            {
                // The camera's visible world rect; the edge pops place objects just outside it.
                return GetGameCameraRect();
            }
        }
		
		/// <summary>
		/// BOSSを爆発
		/// </summary>
        public virtual bool IsBossBomb
        {
            get
            {
                return m_isBossBomb;
            }
        }
		
		/// <summary>
		/// 主ポップモード
		/// </summary>
        public virtual bool IsPrimaryPopMode
        {
            // Chooses m_position over m_popPosition for the edge pops, following IsHorizontal().
            get
            {
                return IsHorizontal();
            }
        }

		/// <summary>
		/// 主ポップ位置モード
		/// </summary>
        public virtual bool IsPrimaryPositionPopMode
        {
            // Same choice for Position pops; false here, so m_popPosition is used unless
            // overridden.
            get
            {
                return false;
            }
        }

		/// <summary>
		/// 補助軸表示
		/// </summary>
        public virtual bool IsDisplaySecondaryPointer
        {
            get
            {
                return true;
            }
        }
		
        [HideInInspector]
        public int m_selectedIndex = -1;

        [HideInInspector]
        public Rect m_lastPopRect = new Rect(0, 0, 0, 0);
        

        /// <summary>
        /// Every object this event counts as its own: its popped enemies, registered statics and
        /// objects taken over from finished events.
        /// </summary>
        protected List<GameObject> m_gameObjectList = new List<GameObject>();

        /// <summary>
        /// The registered statics, a subset of m_gameObjectList, kept apart so they do not count
        /// toward m_eventMax.
        /// </summary>
        protected List<GameObject> m_gameStaticList = new List<GameObject>();

        /// <summary>
        /// Enemy components of bosses, either popped with the boss flag or statics with the Boss
        /// role; a destroyed boss reads as null here.
        /// </summary>
        private List<Enemy> m_bossList = new List<Enemy>();

        /// <summary>
        /// Block id to the object last popped for it; the slot is free again once that object is
        /// destroyed and reads as null.
        /// </summary>
        private Dictionary<int, GameObject> m_blockMap = new Dictionary<int, GameObject>();

        /// <summary>
        /// Goto label to pop-list index; with duplicate labels the later entry wins.
        /// </summary>
        protected Dictionary<string, int> m_gotoLabels = new Dictionary<string, int>();
		
		/// <summary>
		/// 左から敵ポップ
		/// </summary>
        public bool LeftPop(GameObject prefab, Vector3 position, bool force = false, bool boss = false)
        {
            // The public pops pass block id -1, so only the count caps can refuse them.
            return TryLeftPop(prefab, position, -1, force, boss);
        }
		
		/// <summary>
		/// 右から敵ポップ
		/// </summary>
        public bool RightPop(GameObject prefab, Vector3 position, bool force = false, bool boss = false)
        {
            return TryRightPop(prefab, position, -1, force, boss);
        }
		
		/// <summary>
		/// 上から敵ポップ
		/// </summary>
        public bool TopPop(GameObject prefab, Vector3 position, bool force = false, bool boss = false)
        {
            return TryTopPop(prefab, position, -1, force, boss);
        }
		
		/// <summary>
		/// 敵ポップ位置
		/// </summary>
        public bool PositionPop(GameObject prefab, Vector3 position, bool force = false, bool boss = false)
        {
            return TryPositionPop(prefab, position, -1, force, boss);
        }
		
		/// <summary>
		/// 開始
		/// </summary>
        protected override void Awake()
        {
            // Destroys statics of the wrong difficulty before the event starts; OnEventStarted
            // repeats this check for the lists.
            base.Awake();

            if (m_sceneStaticList.Length > 0)
            {
                // If the engine or level flow is missing, diffStr stays null, the stage is treated
                // as not hard, and HardOnly statics are destroyed.
                String diffStr = null;
                ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
                if (gameEngine != null)
                {
                    GameLevelFlow levelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();
                    if (levelFlow != null)
                    {
                        diffStr = levelFlow.GetDifficulty().ToString();
                    }
                }

                bool isHard = diffStr == ContraType.STAGE_DIFFICULT.HARD.ToString();
                foreach (StaticInfo info in m_sceneStaticList)
                {
                    // Example: on hard, a NormalOnly object is destroyed; on normal, a HardOnly
                    // one is; ALL objects are always kept.
                    if (isHard && info.staticType == StaticType.NormalOnly ||
                        !isHard && info.staticType == StaticType.HardOnly)
                    {
                        Destroy(info.staticObject);
                    }
                }
            }
        }
		
		/// <summary>
		/// イベント開始
		/// </summary>
        protected override void OnEventStart()
        {
            // Statics destroyed in Awake read as null through Unity's equality check and are
            // skipped here.
            foreach (StaticInfo info in m_sceneStaticList)
            {
                if (info.staticObject == null)
                {
                    continue;
                }

                if (info.roleType == RoleType.Bg)
                {
                    continue;
                }

                // Registered in both lists so GetEventEnemyCountWithoutStatic cancels them out of
                // the m_eventMax check.
                m_gameObjectList.Add(info.staticObject);
                m_gameStaticList.Add(info.staticObject);
                if (info.roleType == RoleType.Boss)
                {
                    AddBoss(info.staticObject);
                }
            }

            if (m_popBlock)
            {
                // Example: entries 0 and 2 share a pop position and entry 1 does not; entry 0 gets
                // id 1, entry 2 takes id 1 from it, and entry 1 gets id 2.
                for (int i = 0; i < m_popList.Length; i++)
                {
                    PopInfo a = m_popList[i];
                    // An entry that already has a positive id, serialized or given by an earlier
                    // entry, keeps it, so the first entry in list order owns a group.
                    if (a.m_blockId <= 0)
                    {
                        a.m_blockId = i + 1;
                    }

                    // Only later entries without an id are pulled into this entry's group.
                    for (int j = i + 1; j < m_popList.Length; j++)
                    {
                        PopInfo b = m_popList[j];
                        float dis = Math2D.Magnitude(a.m_popPosition, b.m_popPosition);
                        if (b.m_blockId <= 0 && Mathf.Abs(dis) <= ShareDistance)
                        {
                            b.m_blockId = a.m_blockId;
                        }
                    }
                }
            }
        }
		
		/// <summary>
		/// イベント開始完了
		/// </summary>
        protected override void OnEventStarted()
        {
            // GetInstance and the level flow are used here without a null check, unlike in Awake.
            GameLevelFlow levelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();

            bool isHard = levelFlow.GetDifficulty() == ContraType.STAGE_DIFFICULT.HARD.ToString();

            if (m_sceneStaticList.Length > 0)
            {
                foreach (StaticInfo info in m_sceneStaticList)
                {
                    if (isHard && info.staticType == StaticType.NormalOnly ||
                        !isHard && info.staticType == StaticType.HardOnly)
                    {
                        // Also removed from both lists in case OnEventStart has already registered
                        // them.
                        Destroy(info.staticObject);
                        m_gameObjectList.Remove(info.staticObject);
                        m_gameStaticList.Remove(info.staticObject);
                    }
                }
            }

            if (isHard)
            {
                // Example: m_hardParameter.m_eventMax = 0 sets m_eventMax to 0, which turns the
                // per-event cap off instead of blocking every pop.
                if (m_hardParameter.m_eventMax >= 0)
                {
                    m_eventMax = m_hardParameter.m_eventMax;
                }
                
                if (m_hardParameter.m_max >= 0)
                {
                    m_max = m_hardParameter.m_max;
                }
            }

            if (!isHard)
            {
                // Walks backward so RemoveAt does not shift entries that have not been checked
                // yet.
                List<PopInfo> filter = m_popList.ToList();
                for (int i = filter.Count - 1; i >= 0; i--)
                {
                    if (filter[i].m_isHardOnly)
                    {
                        filter.RemoveAt(i);
                    }
                }

                m_popList = filter.ToArray();
            }

            // Built after filtering so each index points into the final m_popList; e.g. [A, B(hard
            // only), C labelled "x"] on normal becomes [A, C] with "x" → 1.
            for (int i = 0; i < m_popList.Length; i++)
            {
                PopInfo info = m_popList[i];
                String label = info.m_detail.m_gotoLabel;
                if (!String.IsNullOrEmpty(label))
                {
                    m_gotoLabels[label] = i;
                }
            }
        }
		
		/// <summary>
		/// イベント更新
		/// </summary>
        protected override void OnEventUpdate()
        {
            // Objects left by finished events (from any instance) join this event's list, so they
            // count toward its cap and are hit by KillEventEnemies.
            if (m_remainList.Count > 0)
            {
                foreach (GameObject obj in m_remainList)
                {
                    if (obj != null)
                    {
                        m_gameObjectList.Add(obj);
                    }
                }
                m_remainList.Clear();
            }

            // Backward removal of destroyed objects keeps the counts used by CanPop current.
            for (int i = m_gameObjectList.Count - 1; i >= 0; i--)
            {
                if (m_gameObjectList[i] == null)
                {
                    m_gameObjectList.RemoveAt(i);
                }
            }

            for (int i = m_gameStaticList.Count - 1; i >= 0; i--)
            {
                if (m_gameStaticList[i] == null)
                {
                    m_gameStaticList.RemoveAt(i);
                }
            }

            if (m_bossList.Count > 0)
            {
                // Destroyed bosses are skipped, so isDeadAll also holds when every entry is null.
                bool isDeadAll = true;
                bool isNullAll = true;
                foreach (Enemy boss in m_bossList)
                {
                    if (boss == null)
                    {
                        continue;
                    }
                    
                    if (!boss.IsDead())
                    {
                        isDeadAll = false;
                    }
                    
                    isNullAll = false;
                }

                // Runs once every remaining boss reports IsDead, before the boss objects are
                // destroyed.
                if (isDeadAll && m_bossStopTimer)
                {
                    m_bossStopTimer = false;
                    StopTimer();

                    if (m_bossBomb)
                    {
                        BossBomb();
                    }
                }

                // Every boss object has been destroyed: stop the timer if the earlier branch did
                // not, then bomb or finish.
                if (isNullAll)
                {
                    if (m_bossStopTimer)
                    {
                        m_bossStopTimer = false;
                        StopTimer();
                    }

                    // BossBomb does nothing after its first call, so calling it again each frame
                    // is harmless; FinishEvent is not called on this path.
                    if (m_bossBomb)
                    {
                        BossBomb();
                    }
                    else
                    {
                        FinishEvent();
                    }
                }
            }
        }
		/// <summary>
		/// イベント終了
		/// </summary>
        protected override void OnEventFinish()
        {
            // Live objects are handed to the static list for the next updating event; this event's
            // own list is left as it is.
            foreach (GameObject obj in m_gameObjectList)
            {
                if (obj != null)
                {
                    m_remainList.Add(obj);
                }
            }
        }
        
        public static int RemoveEnemyBullet()
        {
            // Returns how many active enemy-owned bullets were removed; 0 when there is no common
            // work or bullet list.
            CommonWork work = ContraGameEngine.GetCommonWork();
            if (work == null)
            {
                return 0;
            }

            IList<GameUnit> bulletList = work.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.BULLET);
            if (bulletList == null)
            {
                return 0;
            }

            int num = 0;
            foreach (GameUnit unit in bulletList)
            {
                if(unit == null)
                {
                    continue;
                }

                if (!unit.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // Every unit in the BULLET list is cast to Bullet and used without a type check.
                Bullet bullet = unit as Bullet;

                if (!bullet.IsEnemyOwner())
                {
                    continue;
                }

                unit.DestroyUnitGameObject();
                num++;
            }

            return num;
        }

        /// <summary>
        /// Destroys every non-null item unit, active or not, and returns how many; Unity's Destroy
        /// completes at the end of the frame.
        /// </summary>
        public static int RemoveItem()
        {
            CommonWork work = ContraGameEngine.GetCommonWork();
            if (work == null)
            {
                return 0;
            }

            IList<GameUnit> itemList = work.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.ITEM);
            if (itemList == null)
            {
                return 0;
            }

            int num = 0;
            foreach (GameUnit unit in itemList)
            {
                if (unit == null)
                {
                    continue;
                }

                Destroy(unit.gameObject);
                num++;
            }

            return num;
        }
        
        public static void ClearStatics()
        {
            // Empties the static list shared by all instances, dropping any leftover objects not
            // yet taken over.
            if (m_remainList != null)
            {
                m_remainList.Clear();
            }
        }

        /// <summary>
        /// Hook called after each successful pop, once the object is placed, tracked and possibly
        /// added as a boss, but before its block slot is recorded.
        /// </summary>
        protected virtual void OnEventPop(GameObject gobj)
        {

        }

        /// <summary>
        /// Hook called at the end of the first BossBomb, after the event's enemies have been
        /// killed.
        /// </summary>
        protected virtual void OnEventBomb()
        {

        }
		
		/// <summary>
		/// 敵ポップ試行
		/// </summary>
        protected bool TryPop(PopInfo info)
        {
            bool ret = false;
            if (info == null)
            {
                return false;
            }

            // A Default or Reverse type whose move direction has no case in GetTruePopType comes
            // back unchanged, matches no branch, and the pop fails.
            PopType type = GetTruePopType(info.m_popType);
            if (type == PopType.Left)
            {
                ret = TryLeftPop(info);
            }
            else if (type == PopType.Right)
            {
                ret = TryRightPop(info);
            }
            else if (type == PopType.Top)
            {
                ret = TryTopPop(info);
            }
            else if (type == PopType.Bottom)
            {
                ret = TryBottomPop(info);
            }
            else if (type == PopType.Position)
            {
                ret = TryPositionPop(info);
            }

            return ret;
        }

        private bool TryLeftPop(PopInfo info)
        {
            // Offset from the event origin; edge pops then use only y and z (Left, Right) or x and
            // z (Top, Bottom) of the result.
            Vector3 originPos = IsPrimaryPopMode ? info.m_position : info.m_popPosition;
            Vector3 position = originPos + new Vector3(OriginX, OriginY, 0);
            return TryLeftPop(info.m_prefab, position, info.m_blockId, info.m_detail.m_isForce, info.m_isBoss);
        }

        private bool TryRightPop(PopInfo info)
        {
            Vector3 originPos = IsPrimaryPopMode ? info.m_position : info.m_popPosition;
            Vector3 position = originPos + new Vector3(OriginX, OriginY, 0);
            return TryRightPop(info.m_prefab, position, info.m_blockId, info.m_detail.m_isForce, info.m_isBoss);
        }

        private bool TryTopPop(PopInfo info)
        {
            Vector3 originPos = IsPrimaryPopMode ? info.m_position : info.m_popPosition;
            Vector3 position = originPos + new Vector3(OriginX, OriginY, 0);
            return TryTopPop(info.m_prefab, position, info.m_blockId, info.m_detail.m_isForce, info.m_isBoss);
        }

        private bool TryBottomPop(PopInfo info)
        {
            Vector3 originPos = IsPrimaryPopMode ? info.m_position : info.m_popPosition;
            Vector3 position = originPos + new Vector3(OriginX, OriginY, 0);
            return TryBottomPop(info.m_prefab, position, info.m_blockId, info.m_detail.m_isForce, info.m_isBoss);
        }

        private bool TryPositionPop(PopInfo info)
        {
            // Position pops choose their offset with IsPrimaryPositionPopMode instead of
            // IsPrimaryPopMode.
            Vector3 originPos = IsPrimaryPositionPopMode ? info.m_position : info.m_popPosition;
            Vector3 position = originPos + new Vector3(OriginX, OriginY, 0);
            return TryPositionPop(info.m_prefab, position, info.m_blockId, info.m_detail.m_isForce, info.m_isBoss);
        }

        private bool TryLeftPop(GameObject prefab, Vector3 position, int blockId = -1, bool force = false, bool boss = false)
        {
            // Caps and block are checked before the prefab; force skips them, but the null-prefab
            // check still applies.
            if (!force && !CanPop(blockId, position))
            {
                return false;
            }

            if (prefab == null)
            {
                return false;
            }

            // Taken from PrefabPool, which places the object in this scene block and tracks it
            // like every other pop.
            GameObject obj = PrefabPool.Instantiate(prefab);

            // Reset to the origin before measuring the colliders.
            obj.transform.position = Vector3.zero;
            Rect bRect = GetBoundsRect(obj);
            SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                obj.transform.parent = block.gameObject.transform;
            }

            Rect rect = PopRect;
            // Places the object's centre half its collider width left of the camera's left edge;
            // e.g. rect.min.x -8 and width 2 give x = -9.
            float x = rect.min.x - (bRect.width / 2f);
            // Raised by the full collider height above the requested y.
            float y = position.y + bRect.height;
            float z = position.z;
            obj.transform.position = new Vector3(x, y, z);

            // Tracked before the hook runs, so OnEventPop already sees it in the list and counts.
            m_gameObjectList.Add(obj);
            if (boss)
            {
                AddBoss(obj);
            }

            OnEventPop(obj);

            // Block id -1 from the public pops, or 0, records no slot.
            if (blockId > 0)
            {
                m_blockMap[blockId] = obj;
            }

            return true;
        }

        private bool TryRightPop(GameObject prefab, Vector3 position, int blockId = -1, bool force = false, bool boss = false)
        {
            if (!force && !CanPop(blockId, position))
            {
                return false;
            }

            if (prefab == null)
            {
                return false;
            }
            
            GameObject obj = PrefabPool.Instantiate(prefab);

            Rect bRect = GetBoundsRect(obj);
            SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                obj.transform.parent = block.gameObject.transform;
            }

            Rect rect = PopRect;
            float x = rect.max.x + (bRect.width / 2f);
            float y = position.y + bRect.height;
            float z = position.z;
            // Subtracting (current − target) from the current position leaves the object at the
            // target point.
            obj.transform.position -= obj.transform.position - new Vector3(x, y, z);

            m_gameObjectList.Add(obj);
            if (boss)
            {
                AddBoss(obj);
            }

            OnEventPop(obj);

            if (blockId > 0)
            {
                m_blockMap[blockId] = obj;
            }

            return true;
        }

        private bool TryTopPop(GameObject prefab, Vector3 position, int blockId = -1, bool force = false, bool boss = false)
        {
            if (!force && !CanPop(blockId, position))
            {
                return false;
            }

            if (prefab == null)
            {
                return false;
            }

            GameObject obj = PrefabPool.Instantiate(prefab);

            Rect bRect = GetBoundsRect(obj);
            SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                obj.transform.parent = block.gameObject.transform;
            }

            Rect rect = PopRect;
            float x = position.x;
            // Top pops keep the requested x and start one collider height above the camera's top
            // edge.
            float y = rect.max.y + bRect.height;
            float z = position.z;
            obj.transform.position -= obj.transform.position - new Vector3(x, y, z);

            m_gameObjectList.Add(obj);
            if (boss)
            {
                AddBoss(obj);
            }

            OnEventPop(obj);
            if (blockId > 0)
            {
                m_blockMap[blockId] = obj;
            }

            return true;
        }

        private bool TryBottomPop(GameObject prefab, Vector3 position, int blockId = -1, bool force = false, bool boss = false)
        {
            if (!force && !CanPop(blockId, position))
            {
                return false;
            }

            if (prefab == null)
            {
                return false;
            }

            GameObject obj = PrefabPool.Instantiate(prefab);

            Rect bRect = GetBoundsRect(obj);
            SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                obj.transform.parent = block.gameObject.transform;
            }

            Rect rect = PopRect;
            float x = position.x;
            // Bottom pops start one collider height below the camera's bottom edge.
            float y = rect.min.y - bRect.height;
            float z = position.z;
            obj.transform.position -= obj.transform.position - new Vector3(x, y, z);

            m_gameObjectList.Add(obj);
            if (boss)
            {
                AddBoss(obj);
            }

            OnEventPop(obj);
            if (blockId > 0)
            {
                m_blockMap[blockId] = obj;
            }

            return true;
        }

        private bool TryPositionPop(GameObject prefab, Vector3 position, int blockId = -1, bool force = false, bool boss = false)
        {
            if (!force && !CanPop(blockId, position))
            {
                return false;
            }

            if (prefab == null)
            {
                return false;
            }
            
            GameObject obj = PrefabPool.Instantiate(prefab);
            // Placed at the requested point first, then raised by the collider height below.
            obj.transform.position = position;

            Rect bRect = GetBoundsRect(obj);
            SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                obj.transform.parent = block.gameObject.transform;
            }

            float x = position.x;
            float y = position.y + bRect.height;
            float z = position.z;
            obj.transform.position -= obj.transform.position - new Vector3(x, y, z);
            
            m_gameObjectList.Add(obj);
            if (boss)
            {
                AddBoss(obj);
            }
            
            OnEventPop(obj);
            
            if (blockId > 0)
            {
                m_blockMap[blockId] = obj;
            }
            
            return true;
        }

		/// <summary>
		/// 敵リスト取得
		/// </summary>
        public List<GameObject> GetGameObjectList()
        {
            return m_gameObjectList;
        }
		
		/// <summary>
		/// Bossリスト取得
		/// </summary>
        public List<Enemy> GetBossList()
        {
            return m_bossList;
        }
	 
		/// <summary>
		/// ボス爆発
		/// </summary>
        public void Bomb()
        {
            BossBomb();
        }
		
		/// <summary>
		/// 出現可能
		/// </summary>
        protected bool CanPop()
        {
            // Example: m_eventMax 3 with five tracked objects of which two are statics gives 3, so
            // the pop is refused.
            if (m_eventMax > 0 && GetEventEnemyCountWithoutStatic() >= m_eventMax)
            {
                return false;
            }

            // Global count of active enemies inside the camera rect, whichever event spawned them.
            int count = GetEnemyCount();
            if (m_max > 0 && count >= m_max)
            {
                return false;
            }

            return true;
        }
		
		/// <summary>
		/// ポップ可能
		/// </summary>
        protected bool CanPop(int blockId, Vector3 position)
        {
            if (!CanPop())
            {
                return false;
            }

            // Blocked while the object last popped for this id is still alive; a destroyed one
            // reads as null and frees the slot.
            if (blockId > 0 && m_blockMap.ContainsKey(blockId) && m_blockMap[blockId] != null)
            {
                return false;
            }

            return true;
        }
		
		/// <summary>
		/// コリジョンレクト取得
		/// </summary>
        protected Rect GetBoundsRect(GameObject gobj)
        {
            // World-space union of every 2D collider on the object and its children; only the
            // width and height are used by the pops.
            Collider2D[] colliderArray = gobj.GetComponentsInChildren<Collider2D>();
            if (colliderArray.Length <= 0)
            {
                // With no colliders the size is zero, so edge pops place the object right on the
                // camera edge.
                return new Rect(0f, 0f, 0f, 0f);
            }

            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            foreach (Collider2D collider in colliderArray)
            {
                Bounds bounds = collider.bounds;
                // Example: colliders spanning x -1..1 and 0.5..3 give minX -1, maxX 3, so width 4.
                minX = minX > bounds.min.x ? bounds.min.x : minX;
                minY = minY > bounds.min.y ? bounds.min.y : minY;
                maxX = maxX < bounds.max.x ? bounds.max.x : maxX;
                maxY = maxY < bounds.max.y ? bounds.max.y : maxY;
            }
            
            return new Rect(minX, minY, (maxX - minX), (maxY - minY));
        }
		
		/// <summary>
		/// ゲームカメラレクト取得
		/// </summary>
        protected Rect GetGameCameraRect()
        {
            ContraGameEngine engine = ContraGameEngine.GetInstance();
            if (engine != null)
            {
                Camera camera = engine.GetGameCamera();
                if (camera != null)
                {
                    return GetCameraRect(camera);
                }
            }

            // With no engine or camera the rect is zero-sized, which puts edge pops near the world
            // origin and leaves GetEnemyCount with nothing inside it.
            return new Rect(0, 0, 0, 0);
        }
		
		/// <summary>
		/// カメラレクト取得
		/// </summary>
        protected Rect GetCameraRect(Camera camera)
        {
            // The rect math below depends on orthographicSize, which only describes the view of an
            // orthographic camera.
            if (!camera.orthographic)
            {
                Debug.LogError("カメラが orthographic ではありません。プロパティを確認して下さい。");
                return new Rect(0, 0, 0, 0);
            }

            float x = camera.transform.position.x;
            float y = camera.transform.position.y;
            float orthographicSize = camera.orthographicSize;
            // Half width is the half height times the aspect ratio; size 5 at 16:9 gives about
            // 8.89.
            float width = orthographicSize * camera.aspect;
		
		    // Centred on the camera: a camera at (10, 0) with the values above gives a rect from x
		    // 1.11, y -5, about 17.78 wide and 10 high.
		    return new Rect(x - width, y - orthographicSize, width * 2, orthographicSize * 2);
        }
		
		/// <summary>
		/// ポップタイプを取得
		/// </summary>
        public PopType GetTruePopType(PopType type)
        {
            // Default spawns on the side the view moves toward, e.g. Right for
            // MoveDirection.Right.
            if (type == PopType.Default)
            {
                switch (m_moveDirection)
                {
                    case MoveDirection.Left: return PopType.Left;
                    case MoveDirection.Right: return PopType.Right;
                    case MoveDirection.Up: return PopType.Top;
                    case MoveDirection.Down: return PopType.Bottom;
                }
            }
            else if (type == PopType.Reverse)
            {
                // Reverse spawns on the opposite side, e.g. Left when the view moves right.
                switch (m_moveDirection)
                {
                    case MoveDirection.Left: return PopType.Right;
                    case MoveDirection.Right: return PopType.Left;
                    case MoveDirection.Up: return PopType.Bottom;
                    case MoveDirection.Down: return PopType.Top;
                }
            }

            return type;
        }

		/// <summary>
		/// イベント時の敵の数取得
		/// </summary>
        protected int GetEventEnemyCount()
        {
            return m_gameObjectList.Count;
        }
		
		/// <summary>
		/// 舞台物以外のイベント敵の数
		/// </summary>
        protected int GetEventEnemyCountWithoutStatic()
        {
            // Subtracts the statics, so only popped and adopted objects count toward m_eventMax.
            return m_gameObjectList.Count - m_gameStaticList.Count;
        }
		
		/// <summary>
		/// 敵の数を取得
		/// </summary>
        protected int GetEnemyCount()
        {
            CommonWork work = ContraGameEngine.GetCommonWork();
            if (work == null)
            {
                return 0;
            }

            // Counts active enemy units whose position lies inside the camera rect; off-screen or
            // inactive enemies are not counted.
            IList<GameUnit> enemyList = work.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
            if (enemyList == null)
            {
                return 0;
            }

            Rect cameraRect = GetGameCameraRect();

            int num = 0;
            foreach (GameUnit unit in enemyList)
            {
                if (unit == null)
                {
                    continue;
                }

                if (!unit.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (!cameraRect.Contains(unit.transform.position))
                {
                    continue;
                }

                num++;
            }

            return num;
        }
		
		/// <summary>
		/// 敵の弾の数取得
		/// </summary>
        protected int GetEnemyBulletCount()
        {
            CommonWork work = ContraGameEngine.GetCommonWork();
            if (work == null)
            {
                return 0;
            }

            IList<GameUnit> bulletList = work.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.BULLET);
            if (bulletList == null)
            {
                return 0;
            }

            Rect cameraRect = GetGameCameraRect();

            int num = 0;
            foreach (GameUnit unit in bulletList)
            {
                // Unlike the other counters, this loop has no null check before using each unit.
                if (!unit.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (!cameraRect.Contains(unit.transform.position))
                {
                    continue;
                }

                // Each unit is cast to Bullet and only enemy-owned bullets are counted.
                Bullet bullet = unit as Bullet;

                if (!bullet.IsEnemyOwner())
                {
                    continue;
                }

                num++;
            }

            return num;
        }
		
		/// <summary>
		/// イベントエネミーを殺す
		/// </summary>
        protected void KillEventEnemies(bool getScore)
        {
            // Every tracked object, including statics and adopted leftovers, is looked up; only
            // active objects with an Enemy component are killed.
            foreach (GameObject obj in m_gameObjectList)
            {
                Enemy enemy = obj.GetComponent<Enemy>();
                if (enemy != null && enemy.gameObject.activeInHierarchy)
                {
                    enemy.ControlKill(getScore);
                }
            }
        }

        protected void AddBoss(GameObject gobj)
        {
            if (gobj == null)
            {
                return;
            }

            // Objects without an Enemy component are ignored, so they never count as bosses.
            Enemy enemy = gobj.GetComponent<Enemy>();
            if (enemy == null)
            {
                return;
            }

            m_bossList.Add(enemy);
        }
        
        protected void BossBomb()
        {
            // The guard keeps the repeated calls from OnEventUpdate from killing again or
            // re-running OnEventBomb.
            if (m_isBossBomb)
            {
                return;
            }

            m_isBossBomb = true;

            // Killed with getScore false.
            KillEventEnemies(false);

            // The pop table is cleared, so the event has no entries left to pop after the bomb.
            m_popList = null;

            OnEventBomb();
        }
		
		/// <summary>
		/// タイマーの停止
		/// </summary>
        protected void StopTimer()
        {
            // Common work is used without a null check here.
            CommonWork common = ContraGameEngine.GetCommonWork();
            common.GameTimer.StopTimer();

            UIObject c = common.GameUI;
            if (c != null)
            {
                // The pause button is hidden only when the game UI exists; the player is made
                // invincible either way.
                UIObject pause = c.GetUIObject("btn_pause", false);
                pause.SetVisibility(false);
            }

            common.Player.SetInvincible(true);
        }

        /// <summary>
        /// Static and shared by every instance: OnEventFinish fills it, the next OnEventUpdate of
        /// any instance takes it over, and ClearStatics empties it.
        /// </summary>
        private static List<GameObject> m_remainList = new List<GameObject>();
    }
}
