/*
 * Spawns enemies at random for a level event. When the event starts, every configured spawn entry
 * goes into one weighted list. Each update, once per interval, it rolls a chance; on success it
 * picks an entry by weight and tries it, falling back to the remaining entries when a try fails.
 * Position, left, right and top entries instantiate a prefab relative to the game camera's view
 * and terrain. Controller entries forward a message to a registered controller in view. Spawned
 * objects are tracked so that CanPop can enforce stock and caps, and the public Pop methods let
 * other code request spawns directly.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace Contra
{
    /// <summary>
    /// UnitEvent派生クラス：ランダム敵出現
    /// </summary>
    public class EnemyRandomPopEvent : UnitEvent
    {
        /// <summary>
        /// Spawn chance numerator; the roll in OnEventUpdate shows how it combines with
        /// m_denominator.
        /// </summary>
        public int m_numerator = 1;
        /// <summary>
        /// Exclusive upper bound of the chance roll. Random.Range(1, m_denominator) yields 1 to
        /// m_denominator - 1, and a pop happens when the result is at most m_numerator, so the
        /// defaults 1 and 10 give one chance in nine per judgement.
        /// </summary>
        public int m_denominator = 10;
        /// <summary>
        /// Seconds between chance rolls.
        /// </summary>
        public float m_judgeInterval = 1f;
        /// <summary>
        /// Remaining spawns allowed. Zero blocks spawning in CanPop, and each successful prefab
        /// spawn lowers a positive value by one. A negative value is never decremented, so it never
        /// blocks.
        /// </summary>
        public int m_stock = 10;
        /// <summary>
        /// Cap on live objects spawned by this event; zero or less disables the cap.
        /// </summary>
        public int m_eventMax = 3;
        /// <summary>
        /// Cap on enemy units across the whole game, checked against the unit container; zero or
        /// less disables it.
        /// </summary>
        public int m_max = 6;

        /// <summary>
        /// Spawn entries per kind; all five arrays are merged into m_popList when the event starts.
        /// </summary>
        public PositionPopInfo[] m_positionPop = new PositionPopInfo[0];
        public LeftPopInfo[] m_leftPop = new LeftPopInfo[0];
        public RightPopInfo[] m_rightPop = new RightPopInfo[0];
        public TopPopInfo[] m_topPop = new TopPopInfo[0];
        public ControllerPopInfo[] m_controllerPop = new ControllerPopInfo[0];

        [System.Serializable]
        public class PopInfo
        {
            /// <summary>
            /// Relative weight of this entry in the random pick: an entry weighted 20 is chosen
            /// twice as often as one weighted 10.
            /// </summary>
            public int m_popWeight = 10;
        }

        [System.Serializable]
        public class PositionPopInfo : PopInfo
        {
            public GameObject m_prefab;
            public bool m_isForce;
            /// <summary>
            /// A position within 0.001 of the origin is replaced by this event's own position when
            /// spawning.
            /// </summary>
            public Vector3 m_position = Vector3.zero;
        }

        [System.Serializable]
        public class LeftPopInfo : PopInfo
        {
            public GameObject m_prefab;
            /// <summary>
            /// Fractions of the camera height, measured from the top edge, where the downward
            /// terrain ray starts and ends; 0 is the top and 1 the bottom.
            /// </summary>
            public float m_yMin;
            public float m_yMax = 1f;
            public bool m_isForce;
        }

        [System.Serializable]
        public class RightPopInfo : PopInfo
        {
            public GameObject m_prefab;
            public float m_yMin;
            public float m_yMax = 1f;
            public bool m_isForce;
        }

        [System.Serializable]
        public class TopPopInfo : PopInfo
        {
            public GameObject m_prefab;
            /// <summary>
            /// Fractions of the camera width that bound the random horizontal spawn point along the
            /// top edge.
            /// </summary>
            public float m_xMin;
            public float m_xMax = 1f;
            public bool m_isForce;
        }

        [System.Serializable]
        public class ControllerPopInfo : PopInfo
        {
            /// <summary>
            /// Message handed to a randomly chosen controller that is in view.
            /// </summary>
            public string m_message;
        }

        /// <summary>
        /// Seconds accumulated since the last chance roll.
        /// </summary>
        private float m_intervalTimer;
        /// <summary>
        /// Sum of all entry weights, computed in OnEventStart.
        /// </summary>
        private int m_popWeightMax;

        /// <summary>
        /// Merged spawn entries from all five arrays, in the order position, left, right, top,
        /// controller.
        /// </summary>
        private List<PopInfo> m_popList = new List<PopInfo>();
        /// <summary>
        /// Objects spawned by prefab entries. Destroyed ones become null and are pruned each
        /// update, so the count reflects live spawns for the m_eventMax check.
        /// </summary>
        private List<GameObject> m_gameObjectList = new List<GameObject>();

        /// <summary>
        /// 位置出現させる
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="position"></param>
        /// <param name="force">在庫、出現最大数を無効化する</param>
        /// <returns></returns>
        public bool PositionPop(GameObject prefab, Vector3 position, bool force = false)
        {
            // Direct spawn outside the random schedule; returns false when limits or placement
            // prevent it.
            return TryPositionPop(prefab, position, force);
        }

        /// <summary>
        /// 左から出現させる
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="yMin">0-1</param>
        /// <param name="yMax">0-1</param>
        /// <param name="force">在庫、出現最大数を無効化する</param>
        /// <returns></returns>
        public bool LeftPop(GameObject prefab, float yMin, float yMax, bool force = false)
        {
            return TryLeftPop(prefab, yMin, yMax, force);
        }

        /// <summary>
        /// 右から出現させる
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="yMin">0-1</param>
        /// <param name="yMax">0-1</param>
        /// <param name="force">在庫、出現最大数を無効化する</param>
        /// <returns></returns>
        public bool RightPop(GameObject prefab, float yMin, float yMax, bool force = false)
        {
            return TryRightPop(prefab, yMin, yMax, force);
        }
        /// <summary>
        /// 天井から出現させる
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="xMin">0-1</param>
        /// <param name="xMax">0-1</param>
        /// <param name="force">在庫、出現最大数を無効化する</param>
        /// <returns></returns>
        public bool TopPop(GameObject prefab, float xMin, float xMax, bool force = false)
        {
            return TryTopPop(prefab, xMin, xMax, force);
        }

        /// <summary>
        /// コントローラー経由で出現させる
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool ControllerPop(string message)
        {
            // Unlike the prefab spawns, this path ignores stock and caps and never lowers m_stock.
            return TryControllerPop(message);
        }

        /// <summary>
        /// Builds the weighted list and sums the weights, so the roll in RandomPop covers 1 up to
        /// that total.
        /// </summary>
        protected override void OnEventStart()
        {
            // 出現情報を追加
            m_popList.AddRange(m_positionPop.ToList<PopInfo>());
            m_popList.AddRange(m_leftPop.ToList<PopInfo>());
            m_popList.AddRange(m_rightPop.ToList<PopInfo>());
            m_popList.AddRange(m_topPop.ToList<PopInfo>());
            m_popList.AddRange(m_controllerPop.ToList<PopInfo>());

            // 出現ウェイト値算出
            m_popWeightMax = 0;
            foreach (PopInfo info in m_popList)
            {
                m_popWeightMax += info.m_popWeight;
            }
        }

        protected override void OnEventUpdate()
        {
            // 不要になったオブジェクトを削除
            for (int i = m_gameObjectList.Count - 1; i >= 0; i--)
            {
                // Unity's overloaded equality makes destroyed GameObjects compare equal to null,
                // which is how finished spawns drop out of the list here.
                if (m_gameObjectList[i] == null)
                {
                    m_gameObjectList.RemoveAt(i);
                }
            }

            m_intervalTimer += Time.deltaTime;
            if (m_intervalTimer < m_judgeInterval)
            {
                return;
            }
            // The timer restarts from zero instead of carrying the overshoot, so rolls happen at
            // most once per interval and do not catch up after a long frame.
            m_intervalTimer = 0f;

            //  ランダム確率を求める
            int rand = UnityEngine.Random.Range(1, m_denominator);
            // On a failed roll nothing spawns until the next interval.
            if (rand > m_numerator)
            {
                return;
            }

            // ランダム出現
            RandomPop();
        }

        /// <summary>
        /// ランダム出現
        /// </summary>
        protected void RandomPop()
        {
            // Passes the full list and total; the overload shrinks only its own copy of the total,
            // so failed entries are excluded for this call only.
            RandomPop(m_popList, m_popWeightMax);
        }

        /// <summary>
        /// ランダム出現
        /// </summary>
        /// <param name="popList"></param>
        /// <param name="popWeightMax"></param>
        private void RandomPop(List<PopInfo> popList, int popWeightMax)
        {
            // Marks entries that failed in this call, so they are skipped and their weight removed
            // from later rolls.
            bool[] isFaulted = new bool[popList.Count];
            int faultedCount = 0;
            // Each pass draws rand from 1 to popWeightMax and walks the non-failed entries,
            // accumulating weight; the first entry whose running total reaches rand is tried. With
            // weights 10 and 30 (total 40), rand 1 to 10 picks the first and 11 to 40 the second.
            // If the second fails, the total drops to 10 and the next pass can only reach the
            // first.
            while (true)
            {
                // ウェイト値ランダム値を求める
                int rand = UnityEngine.Random.Range(0, popWeightMax) + 1;

                // 確率上、選択されたオブジェクトを検索
                int weightValue = 0;
                bool isPop = false;
                int i;
                PopInfo info = null;
                for (i = 0; i < popList.Count; i++)
                {
                    if (isFaulted[i])
                    {
                        continue;
                    }
                    info = popList[i];

                    weightValue += info.m_popWeight;
                    if (rand <= weightValue)
                    {
                        isPop = TryPop(info);
                        break;
                    }
                }

                // A failed try excludes that entry and retries. Success, or an empty list where
                // info stays null, ends the loop.
                if ((info != null) && (isPop == false))
                {
                    isFaulted[i] = true;
                    faultedCount++;
                    popWeightMax -= info.m_popWeight;
                    // Gives up once every entry has failed, so a call that cannot spawn anything
                    // still returns.
                    if (faultedCount >= popList.Count)
                    {
                        return;
                    }
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// 出現試行
        /// </summary>
        /// <param name="info"></param>
        /// <returns>成功可否</returns>
        private bool TryPop(PopInfo info)
        {
            // Dispatches on the entry's runtime subclass. An unrecognised subclass returns false
            // and counts as a failure in RandomPop.
            bool isSucceeded = false;

            if (info == null)
            {
                return isSucceeded;
            }

            if (info is PositionPopInfo)
            {
                isSucceeded = TryPositionPop(info as PositionPopInfo);
            }
            else if (info is LeftPopInfo)
            {
                isSucceeded = TryLeftPop(info as LeftPopInfo);
            }
            else if (info is RightPopInfo)
            {
                isSucceeded = TryRightPop(info as RightPopInfo);
            }
            else if (info is TopPopInfo)
            {
                isSucceeded = TryTopPop(info as TopPopInfo);
            }
            else if (info is ControllerPopInfo)
            {
                isSucceeded = TryControllerPop(info as ControllerPopInfo);
            }

            return isSucceeded;
        }

        private bool TryPositionPop(PositionPopInfo info)
        {
            return TryPositionPop(info.m_prefab, info.m_position, info.m_isForce);
        }

        private bool TryLeftPop(LeftPopInfo info)
        {
            return TryLeftPop(info.m_prefab, info.m_yMin, info.m_yMax, info.m_isForce);
        }

        private bool TryRightPop(RightPopInfo info)
        {
            return TryRightPop(info.m_prefab, info.m_yMin, info.m_yMax, info.m_isForce);
        }

        private bool TryTopPop(TopPopInfo info)
        {
            return TryTopPop(info.m_prefab, info.m_xMin, info.m_xMax, info.m_isForce);
        }

        private bool TryControllerPop(ControllerPopInfo info)
        {
            return TryControllerPop(info.m_message);
        }

        private bool TryPositionPop(GameObject prefab, Vector3 position, bool force = false)
        {
            // force skips CanPop entirely, but a successful spawn still lowers a positive m_stock.
            if (!force && !CanPop())
            {
                return false;
            }

            // 無効座標?
            if (LORBERIA.Math2D.Magnitude(position) < 0.001f)
            {
                position = transform.position;
            }

            // インスタンス生成
            GameObject go = Instantiate(prefab) as GameObject;
            // Unlike the edge spawns, this object is not parented to the current scene block.
            go.transform.position = position;
            m_gameObjectList.Add(go);

            // 在庫を減算
            if (m_stock > 0)
            {
                m_stock--;
            }

            return true;
        }

        private bool TryLeftPop(GameObject prefab, float yMin, float yMax, bool force = false)
        {
            if (!force && !CanPop())
            {
                return false;
            }

            // 地形と交差しているか判定
            Rect rect = GetGameCameraRect();
            // The ray runs down the camera's left edge. For a rect at y 0 with height 10, yMin 0
            // and yMax 1 give a ray from y 10 down to y 0.
            Vector2 from = new Vector2(rect.x, rect.y + rect.height - (rect.height * yMin));
            Vector2 to   = new Vector2(rect.x, rect.y + rect.height - (rect.height * yMax));
            List<Vector2> points = GetPopPointsOnTerrain(from, to);
            // Fails when no terrain crosses that band of the left edge, which lets RandomPop try
            // another entry.
            if (points.Count <= 0)
            {
                // 交差しない
                return false;
            }
            Vector2 pos = points[UnityEngine.Random.Range(0, points.Count - 1)];

            // インスタンス生成
            GameObject go = Instantiate(prefab) as GameObject;

            // 頂点バウンディングの半分と高さ分上にずらす
            Rect bounds = GetBoundsRect(go);
            LORBERIA.SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                go.transform.parent = block.gameObject.transform;
            }

            // ずらして出現
            float x = pos.x - (bounds.width / 2);
            float y = pos.y + bounds.height;
            go.transform.position = new Vector3(x, y);
            m_gameObjectList.Add(go);

            // 在庫を減算
            if (m_stock > 0)
            {
                m_stock--;
            }

            return true;
        }

        private bool TryRightPop(GameObject prefab, float yMin, float yMax, bool force = false)
        {
            if (!force && !CanPop())
            {
                return false;
            }

            // 地形と交差しているか判定
            Rect rect = GetGameCameraRect();
            // Same as the left spawn but along the right edge, and the horizontal offset below
            // moves right instead of left.
            Vector2 from = new Vector2(rect.x + rect.width, rect.y + rect.height - (rect.height * yMin));
            Vector2 to   = new Vector2(rect.x + rect.width, rect.y + rect.height - (rect.height * yMax));
            List<Vector2> points = GetPopPointsOnTerrain(from, to);
            if (points.Count <= 0)
            {
                // 交差しない
                return false;
            }
            Vector2 pos = points[UnityEngine.Random.Range(0, points.Count - 1)];

            // インスタンス生成
            GameObject go = Instantiate(prefab) as GameObject;

            // 頂点バウンディングの半分と高さ分上にずらす
            Rect bounds = GetBoundsRect(go);
            LORBERIA.SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                go.transform.parent = block.gameObject.transform;
            }

            // ずらして出現
            float x = pos.x + bounds.width / 2;
            float y = pos.y + bounds.height;
            go.transform.position = new Vector3(x, y);
            m_gameObjectList.Add(go);

            // 在庫を減算
            if (m_stock > 0)
            {
                m_stock--;
            }

            return true;
        }

        private bool TryTopPop(GameObject prefab, float xMin, float xMax, bool force = false)
        {
            if (!force && !CanPop())
            {
                return false;
            }

            // カメラサイズと幅を取得
            Rect rect = GetGameCameraRect();

            // 天井位置を求める
            float xPos = rect.x + rect.width * UnityEngine.Random.Range(xMin, xMax);

            // 天井ライン座標を求める
            Vector2 from = new Vector2(xPos, rect.y + rect.height);

            // インスタンス生成
            GameObject go = Instantiate(prefab) as GameObject;

            // 頂点バウンディングの半分と高さ分上にずらす
            Rect bounds = GetBoundsRect(go);
            LORBERIA.SceneBlock block = GetCurrentSceneBlock();
            if (block != null)
            {
                go.transform.parent = block.gameObject.transform;
            }

            // ずらして出現
            float x = (from.x - (bounds.width / 2));
            float y = (from.y + bounds.height);
            go.transform.position = new Vector3(x, y);
            m_gameObjectList.Add(go);

            // 在庫を減算
            if (m_stock > 0)
            {
                m_stock--;
            }

            return true;
        }

        /// <summary>
        /// Looks up controllers registered for this event type in the shared unit event container;
        /// no spawn limits are checked on this path.
        /// </summary>
        private bool TryControllerPop(string message)
        {
            // ゲームエンジンの情報を取得
            List<UnitEventController> controller = null;
            CommonWork cw = ContraGameEngine.GetCommonWork();
            if (cw != null)
            {
                controller = cw.UnitEventContainer.GetControllers<EnemyRandomPopEvent>();
            }
            if (controller == null || controller.Count <= 0)
            {
                // コントローラー毎無し
                return false;
            }

            // 有効の状態のコントローラーを取得
            Rect rect = GetGameCameraRect();
            List<UnitEventController> validController = new List<UnitEventController>();
            foreach (UnitEventController uec in controller)
            {
                // Only controllers whose position lies inside the camera rect qualify;
                // Rect.Contains with a Vector3 tests x and y only.
                if (rect.Contains(uec.gameObject.transform.position))
                {
                    validController.Add(uec);
                }
            }
            if (validController.Count <= 0)
            {
                // 有効なコントローラー無し
                return false;
            }
            // The chosen controller's HandleMessage result becomes this method's result.
            UnitEventController ec = validController[UnityEngine.Random.Range(0, validController.Count - 1)];

            // ランダムで選ばれたコントローラーのメッセージを通知
            return ec.HandleMessage(message, this);
        }

        /// <summary>
        /// The checks run in order: stock, then this event's live spawns, then the game-wide enemy
        /// count. A missing common work skips only the last check.
        /// </summary>
        private bool CanPop()
        {
            // 在庫無し、イベント出現最大数分生成中、ゲーム上の最大数分生成中なら生成不可
            if (m_stock == 0)
            {
                return false;
            }
            if (m_eventMax > 0 && m_gameObjectList.Count >= m_eventMax)
            {
                return false;
            }

            // ゲーム上の最大数取得
            CommonWork cw = ContraGameEngine.GetCommonWork();
            if (cw != null)
            {
                IList<GameUnit> unitList = cw.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
                if (unitList != null && m_max > 0 && unitList.Count >= m_max)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 地形の中で有効な出現座標を取得する
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        private List<Vector2> GetPopPointsOnTerrain(Vector2 from, Vector2 to)
        {
            // 地形と交差しているか判定
            Vector2 diff = to - from;
            // RaycastAll returns every hit along the segment, so several terrain pieces under the
            // edge each yield a candidate point.
            RaycastHit2D[] hits = Physics2D.RaycastAll(from, diff.normalized, diff.magnitude);

            // 地形上で出現可能な座標
            List<Vector2> points = new List<Vector2>();
            foreach (RaycastHit2D hit in hits)
            {
                NormalCollision nc = hit.collider.gameObject.GetComponent<NormalCollision>();
                if (nc != null)
                {
                    // Only objects carrying a NormalCollision count as terrain, and hits lying
                    // exactly on the ray origin are dropped.
                    if (hit.point.x != from.x || hit.point.y != from.y)
                    {
                        points.Add(hit.point);
                    }
                }
            }

            return points;
        }

        private Rect GetBoundsRect(GameObject gobj)
        {
            // Merges the world-space bounds of every child 2D collider into one rectangle.
            Collider2D[] cols = gobj.GetComponentsInChildren<Collider2D>();
            float xMin = float.MaxValue;
            float yMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMax = float.MinValue;
            foreach (Collider2D col in cols)
            {
                Bounds bounds = col.bounds;
                xMin = (xMin > bounds.min.x) ? bounds.min.x : xMin;
                yMin = (yMin > bounds.min.y) ? bounds.min.y : yMin;
                xMax = (xMax < bounds.max.x) ? bounds.max.x : xMax;
                yMax = (yMax < bounds.max.y) ? bounds.max.y : yMax;
            }

            Rect ret = new Rect();
            ret.x = xMin;
            ret.y = yMin;
            ret.width = xMax - xMin;
            ret.height = yMax - yMin;

            return ret;
        }

        /// <summary>
        /// Falls back to an empty rect at the origin when the engine or its camera is missing.
        /// </summary>
        private Rect GetGameCameraRect()
        {
            // ゲームエンジンのカメラ情報取得
            ContraGameEngine ge = ContraGameEngine.GetInstance();
            if (ge != null)
            {
                Camera camera = ge.GetGameCamera();
                if (camera != null)
                {
                    return GetCameraRect(camera);
                }
            }

            return new Rect(0f, 0f, 0f, 0f);
        }

        /// <summary>
        /// カメラのレクトを取得
        /// </summary>
        /// <param name="camera"></param>
        /// <returns></returns>
        private Rect GetCameraRect(Camera camera)
        {
            // and I need the screen's orthographic size.
            // since Camera.orthgraphicSize only return it vertically
            // I need to get the horizontal by multiplying the aspect ratio.
            if (!camera.orthographic)
            {
                // A perspective camera has no orthographic extents, so an empty rect is returned.
                Debug.LogError("カメラが orthographic ではありません。プロパティを確認して下さい。");
                return new Rect(0f, 0f, 0f, 0f);
            }

            float x = camera.transform.position.x;
            float y = camera.transform.position.y;
            float ortho = camera.orthographicSize;
            // Example: orthographicSize 5 at aspect 16:9 gives half extents of 8.89 by 5, so the
            // rect is 17.78 wide and 10 high, centred on the camera.
            float horizontalOrtho = ortho * camera.aspect;

            return new Rect(x - horizontalOrtho, y - ortho, horizontalOrtho * 2f, ortho * 2f);
        }
    }
}
