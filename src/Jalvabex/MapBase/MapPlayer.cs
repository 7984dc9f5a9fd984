/*
 * Drives the player piece on a grid map. It reads its start cell from the map parameters and moves
 * along routes requested from path finding. It also turns touch input and direction buttons into
 * moves, and reveals hidden pieces within a diamond-shaped search range. Move and ShowPath clear
 * RoutePieceArray, request a path, then poll each frame until RoutePieceArray is set again. While
 * they wait, moveSequence is not None. That blocks Update's input handling and makes MoveByButton
 * store the pressed id instead of moving. SearchUpdate builds a visibility mask in two passes: it
 * marks hidden pieces in range, then optionally clears the cells shadowed by obstacles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.MapBase
{
    public abstract class MapPlayer<T> : MapCard<T> where T : MapManager<T>
    {
        /// <summary>
        /// Used to request routes with GetPath and to draw or hide the route preview.
        /// </summary>
        protected MapPathFinding<T> pathFinding;
        /// <summary>
        /// Null-checked before each Hide call, so this cursor may be absent.
        /// </summary>
        protected MapCardCursor<T> mapCardCursor;
        /// <summary>
        /// Shown over the "Floor" child of the piece under the pointer, and hidden when the pointer
        /// misses or the touch ends.
        /// </summary>
        protected MapPieceCursor<T> mapPieceCursor;
        [SerializeField]
        protected MapUtil.Point goalPoint;
        [SerializeField]
        protected List<MapUtil.Point> movePoint;
        public List<MapUtil.Point> MovePoint { get { return movePoint; } }

        /// <summary>
        /// Set when a touch raycast hits something, and cleared only in TouchEnd; isTouchEnd
        /// reports a release only while it is true.
        /// </summary>
        protected bool isTouchPiece = false;
        /// <summary>
        /// Compared with oldTouchObj each frame, so the cursor and path preview restart only when
        /// the pointer reaches a different object.
        /// </summary>
        protected GameObject touchObj;
        protected GameObject oldTouchObj;
        [SerializeField]
        public MapUtil.Point PassedPoint;

        /// <summary>
        /// Called by SearchUpdate for each hidden piece in range that the visibility mask still
        /// allows.
        /// </summary>
        protected abstract void ShowSearchPiece(MapPiece<T> mapPiece);

        [SerializeField]
        protected int nextButtonId = -1;

        public override void Initialize(T mapManager)
        {
            // Values are read through ToString and Convert.ToInt32, so both numeric and string
            // entries parse, but a non-numeric entry throws.
            var hashTable = mapManager.MapParams.VariableDic;
            // Both coordinates must be present; if either is missing, the player starts at (0,0).
            if (hashTable.Contains("player_position_x") && hashTable.Contains("player_position_y"))
            {
                point = new MapUtil.Point(System.Convert.ToInt32(hashTable["player_position_x"].ToString()), System.Convert.ToInt32(hashTable["player_position_y"].ToString()));
            }
            else
            {
                point = new MapUtil.Point(0, 0);
            }

            // If either old-position key fails MapUtil.CheckKeyNotEmpty, PassedPoint keeps its
            // serialized value.
            if (MapUtil.CheckKeyNotEmpty("player_position_x_old") && MapUtil.CheckKeyNotEmpty("player_position_y_old"))
            {
                PassedPoint = new MapUtil.Point(System.Convert.ToInt32(hashTable["player_position_x_old"].ToString()), System.Convert.ToInt32(hashTable["player_position_y_old"].ToString()));
            }

            // The point must be parsed before this call, because its coordinates are passed to the
            // base initializer.
            base.Initialize(mapManager, point.x, point.y, MapObjectParams.Player);
            var mapPiece = this.mapManager.Map.GetMapPiece(point);
            if (mapPiece != null)
            {
                // Copies the piece's local position into the player's world position. If no piece
                // exists at the start cell, the transform is left unchanged.
                this.transform.position = mapPiece.transform.localPosition;
            }
            movePoint = new List<MapUtil.Point>();
            movePoint.Add(point);

            IsLoadDummyImage = true;
        }

        public override IEnumerator Move(MapUtil.Point oldPoint, MapUtil.Point newPoint)
        {
            // Cleared first, so the wait loop below waits for a fresh route instead of returning
            // on a stale one.
            RoutePieceArray = null;
            goalPoint = newPoint;
            // Setting Moving makes Update ignore input, and makes MoveByButton store button
            // presses until moveSequence returns to None.
            moveSequence = MoveSequence.Moving;
            pathFinding.GetPath(oldPoint, newPoint);
            // Yields one frame at a time. If RoutePieceArray is never set, this coroutine keeps
            // waiting and moveSequence stays Moving.
            while (RoutePieceArray == null)
            {
                yield return 0;
            }
            // The route is handed off and then cleared. This method never resets moveSequence
            // itself; a later step has to do that.
            MoveByRouteArray(RoutePieceArray);
            RoutePieceArray = null;
        }

        protected IEnumerator ShowPath(MapUtil.Point oldPoint, MapUtil.Point newPoint)
        {
            RoutePieceArray = null;
            goalPoint = newPoint;
            moveSequence = MoveSequence.Moving;
            // Requests the same route as Move, but only previews it; Update starts this while the
            // pointer is still held down.
            pathFinding.GetPath(oldPoint, newPoint);
            while (RoutePieceArray == null)
            {
                yield return 0;
            }
            // Returns to None as soon as the route arrives, so a preview blocks input only while
            // it waits for the path.
            moveSequence = MoveSequence.None;
            pathFinding.ShowPath(RoutePieceArray);
            RoutePieceArray = null;
        }

        protected void OnTheWayCommunication(bool isNeedCommunication)
        {
            // Calls back when the execution count is a multiple of the limit, or when a call is
            // forced. With a limit of 5, counts 0, 5 and 10 trigger it and 7 does not.
            if (mapManager.MapParams.ExecCount % mapManager.MapParams.ExecCountLimit == 0 || isNeedCommunication)
            {
                // moveSequence is reset before the network callback, so input handling can resume
                // once the callback returns.
                moveSequence = MoveSequence.None;
                mapManager.MapNetworkManager.CallbackStatus(false, false);
            }
        }

        public void MovePointClear()
        {
            movePoint.Clear();
            movePoint.Add(point);
            // Counts every clear, even when the list already held only the current cell.
            mapManager.MapParams.MapMoveClearCount++;
        }

        protected virtual bool isTouch()
        {
            // Requires the primary button to be held, exactly one active touch, and no UI element
            // selected. Mouse input alone, with a touch count of 0, does not count.
            if (Input.GetMouseButton(0) && Input.touchCount == 1 && EventSystem.current.currentSelectedGameObject == null)
            {
                return true;
            }
            return false;
        }

        protected virtual bool isTouchEnd()
        {
            if (isTouchPiece)
            {
                // Reports a release only for a press whose raycast hit a piece, so releases over
                // UI or empty space do nothing here.
                if (Input.GetMouseButtonUp(0))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual void Update()
        {
            // Input is ignored until the base initializer has run.
            if (!isInitialized)
            {
                return;
            }
            // Blocks touch handling while a move runs or a path preview is still waiting for its
            // route.
            if (moveSequence != MoveSequence.None)
            {
                return;
            }

            // The release check runs before the new-touch check, so a release in this frame starts
            // the move toward the last object hit.
            if (isTouchEnd())
            {
                TouchEnd();
            }

            if (isTouch())
            {
                // Casts from the main camera through the pointer. The collider's object is treated
                // as a map piece: its "Floor" child places the cursor, and its MapPiece<T>
                // component supplies the target cell.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit))
                {
                    isTouchPiece = true;
                    oldTouchObj = touchObj;
                    touchObj = hit.collider.gameObject;
                    // The preview restarts only when the pointer reaches a new object. Because
                    // ShowPath sets Moving, later frames return early until the route arrives.
                    if (touchObj != oldTouchObj)
                    {
                        mapPieceCursor.Show(touchObj.transform.FindChild("Floor").position);
                        var piece = touchObj.GetComponent<MapPiece<T>>();
                        StartCoroutine(ShowPath(point, piece.Point));
                    }
                }
                else
                {
                    // Clearing touchObj on a miss means a release over empty space starts no move,
                    // even though isTouchPiece stays true.
                    touchObj = null;
                    pathFinding.HidePath();
                    mapPieceCursor.Hide();
                }
            }
        }

        public virtual void TouchEnd()
        {
            Debug.Log("touch end " + touchObj + " " + Input.touchCount);
            // A move starts only if the last raycast hit an object; the preview is removed first,
            // then the player moves from its current cell to that piece.
            if (touchObj != null)
            {
                isTouchPiece = false;
                mapPieceCursor.Hide();
                pathFinding.HidePath();
                var piece = touchObj.GetComponent<MapPiece<T>>();
                StartCoroutine(Move(point, piece.Point));
            }
        }

        public virtual void MoveByButton(int id)
        {
            // Buttons are ignored while EpNow is below EpPlayNum; for example, with EpNow 0 and
            // EpPlayNum 1, nothing happens.
            if (mapManager.MapParams.EpNow < mapManager.MapParams.EpPlayNum)
            {
                return;
            }
            // Stores the id instead of moving, so presses made mid-move never start a second move.
            if (moveSequence != MoveSequence.None)
            {
                nextButtonId = id;
                return;
            }

            // In this mode the id is ignored and the player steps to the first walkable neighbour
            // that is not PassedPoint. If none exists, Move is still started toward (-1,-1).
            if (mapManager.MapParams.IsPlayerNotBack)
            {
                if (mapCardCursor != null)
                {
                    mapCardCursor.Hide();
                }
                StartCoroutine(Move(point, GetNextMovePointNotBack()));
            }
            else
            {
                MapUtil.Point nextPoint = point;
                MapPiece<T>[,] mapPieceArray = mapManager.Map.GetMapPieceArray();
                // Ids map to steps 1: y-1, 2: x-1, 3: x+1 and 4: y+1. Any other id logs an error
                // and leaves nextPoint at the current cell, which is still checked below.
                switch (id)
                {
                    case 1:
                        nextPoint = nextPoint + new MapUtil.Point(0, -1);
                        break;
                    case 2:
                        nextPoint = nextPoint + new MapUtil.Point(-1, 0);
                        break;
                    case 3:
                        nextPoint = nextPoint + new MapUtil.Point(1, 0);
                        break;
                    case 4:
                        nextPoint = nextPoint + new MapUtil.Point(0, 1);
                        break;
                    default:
                        Debug.LogError("MoveByButton Error");
                        break;
                }
                if (nextPoint.x < 0 || nextPoint.y < 0)
                {
                    return;
                }
                // Dimension 0 is x and dimension 1 is y. On a 5×4 map, pressing 3 at (4,2) gives
                // (5,2), and GetLength(0) = 5 rejects it.
                if (mapPieceArray.GetLength(0) <= nextPoint.x || mapPieceArray.GetLength(1) <= nextPoint.y)
                {
                    return;
                }
                var mapPiece = mapPieceArray[nextPoint.x, nextPoint.y];
                if (mapPiece == null)
                {
                    return;
                }
                // Only Road, Start and Goal pieces can be entered; for any other group the press
                // is dropped without a message.
                if (mapPiece.PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Road || mapPiece.PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Start || mapPiece.PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Goal)
                {
                    if (mapCardCursor != null)
                    {
                        mapCardCursor.Hide();
                    }
                    StartCoroutine(Move(point, nextPoint));
                }
            }
        }

        protected bool IsEnableMove(int id)
        {
            // Repeats MoveByButton's step, bounds and walkability checks for the same ids, but
            // only reports the result and never moves.
            MapUtil.Point nextPoint = point;
            MapPiece<T>[,] mapPieceArray = mapManager.Map.GetMapPieceArray();
            switch (id)
            {
                case 1:
                    nextPoint = nextPoint + new MapUtil.Point(0, -1);
                    break;
                case 2:
                    nextPoint = nextPoint + new MapUtil.Point(-1, 0);
                    break;
                case 3:
                    nextPoint = nextPoint + new MapUtil.Point(1, 0);
                    break;
                case 4:
                    nextPoint = nextPoint + new MapUtil.Point(0, 1);
                    break;
                default:
                    Debug.LogError("MoveByButton Error");
                    break;
            }
            if (nextPoint.x < 0 || nextPoint.y < 0)
            {
                return false;
            }
            if (mapPieceArray.GetLength(0) <= nextPoint.x || mapPieceArray.GetLength(1) <= nextPoint.y)
            {
                return false;
            }
            var mapPiece = mapPieceArray[nextPoint.x, nextPoint.y];
            if (mapPiece == null)
            {
                return false;
            }
            if (mapPiece.PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Road || mapPiece.PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Start || mapPiece.PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Goal)
            {
                return true;
            }
            return false;
        }


        protected MapUtil.Point GetNextMovePointNotBack()
        {
            // Each offset is subtracted below, so candidates are tried in the order y-1, y+1, x-1,
            // x+1.
            MapUtil.Point[] nextPoint ={	new MapUtil.Point(0, 1),
											new MapUtil.Point(0, -1),
											new MapUtil.Point(1, 0),
											new MapUtil.Point(-1, 0)};
            // (-1,-1) is returned when no neighbour qualifies; PassedPoint is then left unchanged.
            MapUtil.Point nextMovePoint = new MapUtil.Point(-1, -1);
            foreach (var point in nextPoint)
            {
                // The loop variable shadows the field, which is why the current cell is read
                // through this.point.
                var pieceTemp = this.point - point;
                // Skips the cell just left. At (3,3) with PassedPoint (3,2), the cell (3,2) is
                // skipped and (3,4) is tried next; if (3,4) is picked, PassedPoint becomes (3,3).
                if (pieceTemp != PassedPoint)
                    if (mapManager.Map.GetMapPiece(pieceTemp) != null)
                    {
                        if (mapManager.Map.GetMapPiece(pieceTemp).PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Start || mapManager.Map.GetMapPiece(pieceTemp).PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Goal || mapManager.Map.GetMapPiece(pieceTemp).PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Road)
                        {
                            nextMovePoint = pieceTemp;
                            PassedPoint = this.point;
                            break;
                        }
                    }
            }
            return nextMovePoint;
        }

        protected void SearchUpdate()
        {
            MapPiece<T>[,] mapPieceArray = mapManager.Map.GetMapPieceArray();
            // A visibility mask shaped like the map, starting with every cell false.
            bool[,] isPieceVisible = new bool[mapPieceArray.GetLength(0), mapPieceArray.GetLength(1)];
            int searchValue = mapManager.MapParams.PlayerSearch;

            // Marking must run before shadowing, because SetSearchResultPiece only clears cells;
            // reversing the order would lose the shadows.
            SetSearchTargetPiece(ref isPieceVisible);

            if (mapManager.MapParams.IsWallVisible)
            {
                SetSearchResultPiece(ref isPieceVisible);
            }

            // Walks every cell whose Manhattan distance from the player is at most searchValue.
            // With 2 at (5,5), row 3 covers x 5, row 4 covers x 4..6 and row 5 covers x 3..7, for
            // 13 cells in total.
            for (int y = (point.y - searchValue); y <= (point.y + searchValue); y++)
            {
                // Rows above the map are skipped with continue; rows past its end stop the loop
                // with break, since y only grows. The x loop below follows the same rule.
                if (y < 0)
                {
                    continue;
                }
                if (mapPieceArray.GetLength(1) <= y)
                {
                    break;
                }
                int offsetY = Mathf.Abs(y - this.point.y);
                for (int x = (point.x - searchValue + offsetY); x <= (point.x + searchValue - offsetY); x++)
                {
                    if (x < 0)
                    {
                        continue;
                    }
                    if (mapPieceArray.GetLength(0) <= x)
                    {
                        break;
                    }
                    // A piece is revealed only if it exists, is still hidden, and was not cleared
                    // by obstacle shadowing.
                    if (mapPieceArray[x, y] != null && mapPieceArray[x, y].IsVisible == false && isPieceVisible[x, y])
                    {
                        ShowSearchPiece(mapPieceArray[x, y]);
                    }
                }
            }
        }

        protected void SetSearchTargetPiece(ref bool[,] isPieceVisibleRef)
        {
            MapPiece<T>[,] mapPieceArray = mapManager.Map.GetMapPieceArray();
            int searchValue = mapManager.MapParams.PlayerSearch;

            // Uses the same diamond walk as SearchUpdate.
            for (int y = (point.y - searchValue); y <= (point.y + searchValue); y++)
            {
                if (y < 0)
                {
                    continue;
                }
                if (mapPieceArray.GetLength(1) <= y)
                {
                    break;
                }
                int offsetY = Mathf.Abs(y - this.point.y);
                for (int x = (point.x - searchValue + offsetY); x <= (point.x + searchValue - offsetY); x++)
                {
                    if (x < 0)
                    {
                        continue;
                    }
                    if (mapPieceArray.GetLength(0) <= x)
                    {
                        break;
                    }
                    // Only sets cells to true, for existing hidden pieces; cells outside the
                    // diamond stay false.
                    if (mapPieceArray[x, y] != null && !mapPieceArray[x, y].IsVisible)
                    {
                        isPieceVisibleRef[x, y] = true;
                    }
                }
            }
        }

        protected void SetSearchResultPiece(ref bool[,] isPieceVisibleRef)
        {
            // For each obstacle in the diamond, clears the mask cells that lie behind it as seen
            // from the player.
            MapPiece<T>[,] mapPieceArray = mapManager.Map.GetMapPieceArray();
            int searchValue = mapManager.MapParams.PlayerSearch;
            // Loop Y
            for (int y = (point.y - searchValue); y <= (point.y + searchValue); y++)
            {
                if (y < 0)
                    continue;
                if (mapPieceArray.GetLength(1) <= y)
                    break;
                int offsetY = Mathf.Abs(y - this.point.y);
                // Loop X
                for (int x = (point.x - searchValue + offsetY); x <= (point.x + searchValue - offsetY); x++)
                {
                    if (x < 0)
                        continue;
                    if (mapPieceArray.GetLength(0) <= x)
                        break;
                    // Only Obstacle pieces cast shadows; the obstacle's own cell keeps its mask
                    // value.
                    if (mapPieceArray[x, y] != null &&
                        mapPieceArray[x, y].PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.Obstacle)
                    {

                        // An obstacle in the player's row clears up to searchValue cells beyond
                        // it. With the player at (5,5), range 3 and an obstacle at (3,5), cells
                        // (0,5) to (2,5) are cleared.
                        if (y == this.point.y)
                        {
                            if (x < this.point.x)
                            {
                                // Out-of-range indices use continue, not break, because this loop
                                // runs toward the obstacle and reaches valid cells after negative
                                // ones.
                                for (int i = x - searchValue; i < x; i++)
                                {
                                    if (i < 0)
                                        continue;
                                    if (i >= mapPieceArray.GetLength(0))
                                        continue;
                                    isPieceVisibleRef[i, y] = false;
                                }
                            }
                            else
                            {
                                // Runs from the far end back toward the obstacle, so indices past
                                // the map edge come first and are skipped with continue.
                                for (int i = x + searchValue; i > x; i--)
                                {
                                    if (i < 0)
                                        continue;
                                    if (i >= mapPieceArray.GetLength(0))
                                        continue;
                                    isPieceVisibleRef[i, y] = false;
                                }
                            }
                        }
                        else if (x == this.point.x)
                        {
                            // An obstacle in the player's column is handled the same way along y.
                            if (y < this.point.y)
                            {
                                for (int i = y - searchValue; i < y; i++)
                                {
                                    if (i < 0)
                                        continue;
                                    if (i >= mapPieceArray.GetLength(1))
                                        continue;
                                    isPieceVisibleRef[x, i] = false;
                                }
                            }
                            else
                            {
                                for (int i = y + searchValue; i > y; i--)
                                {
                                    if (i < 0)
                                        continue;
                                    if (i >= mapPieceArray.GetLength(1))
                                        continue;
                                    isPieceVisibleRef[x, i] = false;
                                }
                            }
                        }
                        else
                        {
                            // A diagonal obstacle clears a square of searchValue+1 cells on each
                            // side, on its far side. With the player at (5,5), range 2 and an
                            // obstacle at (4,4), cells x 1..3 by y 1..3 are cleared.
                            if (y < this.point.y && x < this.point.x)
                            {
                                for (int ty = y - searchValue - 1; ty < y; ty++)
                                {
                                    if (ty < 0)
                                        continue;
                                    if (ty >= mapPieceArray.GetLength(1))
                                        continue;
                                    for (int tx = x - searchValue - 1; tx < x; tx++)
                                    {
                                        if (tx < 0)
                                            continue;
                                        if (tx >= mapPieceArray.GetLength(0))
                                            continue;
                                        // Some cleared cells may fall outside the diamond; that
                                        // has no effect, because SearchUpdate reads the mask only
                                        // inside it.
                                        isPieceVisibleRef[tx, ty] = false;
                                    }
                                }
                            }
                            else if (y < this.point.y && x > this.point.x)
                            {
                                for (int ty = y - searchValue - 1; ty < y; ty++)
                                {
                                    if (ty < 0)
                                        continue;
                                    if (ty >= mapPieceArray.GetLength(1))
                                        continue;
                                    for (int tx = x + searchValue + 1; tx > x; tx--)
                                    {
                                        if (tx < 0)
                                            continue;
                                        if (tx >= mapPieceArray.GetLength(0))
                                            continue;
                                        isPieceVisibleRef[tx, ty] = false;
                                    }
                                }
                            }
                            else if (y > this.point.y && x < this.point.x)
                            {
                                for (int ty = y + searchValue + 1; ty > y; ty--)
                                {
                                    if (ty < 0)
                                        continue;
                                    if (ty >= mapPieceArray.GetLength(1))
                                        continue;
                                    for (int tx = x - searchValue - 1; tx < x; tx++)
                                    {
                                        if (tx < 0)
                                            continue;
                                        if (tx >= mapPieceArray.GetLength(0))
                                            continue;
                                        isPieceVisibleRef[tx, ty] = false;
                                    }
                                }
                            }
                            else if (y > this.point.y && x > this.point.x)
                            {
                                for (int ty = y + searchValue + 1; ty > y; ty--)
                                {
                                    if (ty < 0)
                                        continue;
                                    if (ty >= mapPieceArray.GetLength(1))
                                        continue;
                                    for (int tx = x + searchValue + 1; tx > x; tx--)
                                    {
                                        if (tx < 0)
                                            continue;
                                        if (tx >= mapPieceArray.GetLength(0))
                                            continue;
                                        isPieceVisibleRef[tx, ty] = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
