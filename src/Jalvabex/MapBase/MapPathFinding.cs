/*
 * Finds a route between two grid points with an A*-style search that runs as a coroutine, one
 * layer of neighbours per frame. The route is stored on the card, and ShowPath draws it as pooled
 * trail objects that appear one step after another. Initialize must run first: it caches the card,
 * finds the pool root by name and derives the trail spacing. Search state lives in each piece's
 * AstarData and is reset once a search finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Jalvabex.MapBase
{
	public abstract class MapPathFinding<T> : MapBase<T> where T : MapManager<T>
	{
		#region static/const
		private const string ROOT_OBJECT_NAME = "TrailPool";
		private const string TRAIL_PREFB_PATH = "Prefab/QuestMap/TrailBit";

		/// <summary>
		/// 軌跡の表示時間
		/// </summary>
		private readonly float TRAIL_SHOW_TIME = 0.05f;
		/// <summary>
		/// コマあたりの軌跡の個数
		/// </summary>
		private readonly int TRAIL_NUM = 2;

		#endregion

		#region field

		private float TrailOffset;					// 軌跡の表示間隔
		private MapCard<T> mapCard;
		private Transform trailPool;				// 軌跡プール
		private List<IEnumerator> trailCoroutineList;

		/// <summary>
		/// マップチップの周囲4方向を指すindex配列
		/// </summary>
		private MapUtil.Point[] arroundArray = new MapUtil.Point[]{
						  new MapUtil.Point(-1, 0),
			new MapUtil.Point(1, 0),
						  new MapUtil.Point(0, -1),
						  new MapUtil.Point(0, 1),
		};

		#endregion

		#region システム関数

		protected MapPathFinding()
		{
			//　処理なし
		}

		public void Initialize(T mapManager, MapCard<T> mapCard)
		{
			base.Initialize(mapManager);
			this.mapCard = mapCard;
			this.trailCoroutineList = new List<IEnumerator>();
			// Needs an object named TrailPool in the scene; without it, .transform throws.
			this.trailPool = GameObject.Find(ROOT_OBJECT_NAME).transform;
			// The float cast avoids integer division: a piece size of 3 gives 1.5, not 1.
			this.TrailOffset = ((float) Map<T>.PIECE_SIZE) / TRAIL_NUM;
		}

		#endregion

		/// <summary>
		/// A*アルゴリズムで、最短経路を求める
		/// </summary>
		public void GetPath(MapUtil.Point oldPoint, MapUtil.Point newPoint)
		{
			// The route is not ready on return; it reaches mapCard.RoutePieceArray only after the
			// coroutine finishes.
			StartCoroutine(ExecutePathFinding(oldPoint, newPoint));
		}

		/// <summary>
		/// A*アルゴリズムで、最短経路を求める処理（コルーチン）
		/// </summary>
		private IEnumerator ExecutePathFinding(MapUtil.Point oldPoint, MapUtil.Point newPoint)
		{
			MapPiece<T>.PieceTypeAstar[,] mapAstar = this.mapManager.Map.MapAstar;
			var mapPieceArray = mapManager.Map.GetMapPieceArray();
			var isSuccess = false;

			var currentPieceList = new List<MapPiece<T>>();
			var nextPieceList = new List<MapPiece<T>>();
			var goalPiece = mapPieceArray[newPoint.x, newPoint.y];
			var startPiece = mapPieceArray[oldPoint.x, oldPoint.y];
			// The start piece has no parent, so its score is only its heuristic.
			CalcPathFinding(ref startPiece, goalPiece);
			currentPieceList.Add(startPiece);
			// A*処理
			while (oldPoint != newPoint)
			{
				foreach (var currentPiece in currentPieceList)
				{
					// Pieces already opened or closed are skipped, so each piece is expanded at
					// most once.
					if (currentPiece.AstarData.Status != MapPiece<T>.AstarParams.AstarStatus.None) continue;
					currentPiece.AstarData.Status = MapPiece<T>.AstarParams.AstarStatus.Open;
					for (var dir = 0; dir < arroundArray.Length; ++dir)
					{
						var arroundPoint = new MapUtil.Point(currentPiece.Point.x + arroundArray[dir].x, currentPiece.Point.y + arroundArray[dir].y);
						// Neighbours outside the grid are ignored.
						if (arroundPoint.x < 0 || arroundPoint.y < 0)
						{
							continue;
						}
						if (mapPieceArray.GetLength(0) <= arroundPoint.x || mapPieceArray.GetLength(1) <= arroundPoint.y)
						{
							continue;
						}
						var arroundPiece = mapPieceArray[arroundPoint.x, arroundPoint.y];
						var arroundPieceTypeAstar = mapAstar[arroundPoint.x, arroundPoint.y];
						// Only unvisited road pieces are queued. Any other existing neighbour is
						// closed so it is never expanded.
						if (arroundPiece != null && arroundPiece.AstarData.Status == MapPiece<T>.AstarParams.AstarStatus.None && arroundPieceTypeAstar == MapPiece<T>.PieceTypeAstar.Road)
						{
							arroundPiece.AstarData.Parent = currentPiece;
							CalcPathFinding(ref arroundPiece, goalPiece);
							// The break leaves only the direction loop. The check below then ends
							// the search, and the goal keeps its Parent for backtracking.
							if (arroundPiece.Point == goalPiece.Point)
							{
								nextPieceList.Clear();
								isSuccess = true;
								break;
							}
							nextPieceList.Add(arroundPiece);
						}
						else if (arroundPiece != null)
						{
							arroundPiece.AstarData.Status = MapPiece<T>.AstarParams.AstarStatus.Closed;
						}
					}
				}
				// If no new piece was reached, the search stops. The goal then has no parent, so
				// the route is just the goal.
				if (nextPieceList.Count != 0 && !isSuccess)
				{
					currentPieceList = new List<MapPiece<T>>(nextPieceList);
					// Lower scores come first, so cheaper pieces are expanded first in the next
					// layer.
					currentPieceList.Sort((a, b) => a.AstarData.Score - b.AstarData.Score);
					nextPieceList.Clear();
				}
				else
				{
					break;
				}
				// One layer per frame keeps large maps from stalling a frame.
				yield return 0;
			}

			// ゴールから逆順をたどり、ルートを割り出す
			var tempPiece = goalPiece;
			var routePieceList = new List<MapPiece<T>>();
			// Follows Parent links from the goal back to the start, whose parent is null.
			while (true)
			{
				routePieceList.Add(tempPiece);
				if (tempPiece.AstarData.Parent != null)
				{
					tempPiece = tempPiece.AstarData.Parent;
				}
				else
				{
					break;
				}
			}

			// 通った道の配列を作る
			var routeCount = routePieceList.Count;
			var routePieceArray = new MapPiece<T>[routeCount];
			for (var i = 0; i < routeCount; i++)
			{
				// Reverses the list so the array runs start to goal: [goal, B, start] becomes
				// [start, B, goal].
				routePieceArray[routeCount - i - 1] = routePieceList[i];
			}

			// Mapに通った道を設定
			this.mapCard.RoutePieceArray = routePieceArray;

			// Clears statuses and parents so the next search starts fresh. Null grid cells are
			// holes and are skipped.
			for (var i = 0; i < mapPieceArray.GetLength(0); i++)
			{
				for (var j = 0; j < mapPieceArray.GetLength(1); j++)
				{
					if (mapPieceArray[i, j] != null)
					{
						mapPieceArray[i, j].AstarData.Reset();
					}
				}
			}
		}

		/// <summary>
		/// 最短ルートを描画する
		/// </summary>
		public void ShowPath(MapPiece<T>[] routePieceArray)
		{
			HidePath();

			// PoolObject数調整
			for (var i = (routePieceArray.Length * TRAIL_NUM) - trailPool.childCount; 0 < i; i--)
			{
				GameObject newObj = Instantiate(Resources.Load(TRAIL_PREFB_PATH)) as GameObject;
				newObj.transform.SetParent(GameObject.Find(ROOT_OBJECT_NAME).transform);
				newObj.SetActive(false);
			}

			// 軌跡の表示処理
			for (var i = 1; i < routePieceArray.Length; i++)
			{
				// Each step waits 0.1 s longer than the previous one (0.05 × 2), so its two bits
				// follow the previous step's. Step 3 starts at 0.2 s.
				var trail = TrailProcess((i - 1) * TRAIL_SHOW_TIME * TRAIL_NUM, routePieceArray[i - 1], routePieceArray[i]);
				trailCoroutineList.Add(trail);
				StartCoroutine(trail);
			}
		}

		/// <summary>
		/// 最短ルートを非表示にする
		/// </summary>
		public void HidePath()
		{
			// Pending trail coroutines are stopped first so none reactivate a bit after hiding.
			ResetTrail();
			//// PoolObjectを全て非アクティブにする
			for (var objcount = 0; objcount < trailPool.childCount; objcount++)
			{
				trailPool.GetChild(objcount).gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 軌跡のリセット
		/// </summary>
		private void ResetTrail()
		{
			// Stops each coroutine through the same IEnumerator instance that was started.
			this.trailCoroutineList.ForEach(item => StopCoroutine(item));
			this.trailCoroutineList.Clear();
		}

		/// <summary>
		/// 軌跡を表示する
		/// </summary>
		private IEnumerator TrailProcess(float waitTime, MapPiece<T> oldPiece, MapPiece<T> newPiece)
		{
			yield return new WaitForSeconds(waitTime);
			var count = 0;
			// The sign of this difference picks the offset direction. Grid x maps to world x and
			// grid y to world z.
			MapUtil.Point pointTemp = oldPiece.Point - newPiece.Point;
			Transform TrailTransform = null;
			// After the increment, count is 1 and then 2 inside the loop. The bits sit one and two
			// offsets from the old piece, and the second lands one piece size away.
			while (count++ < TRAIL_NUM)
			{
				for (var i = 0; i < trailPool.childCount; i++)
				{
					// Activating the chosen bit below keeps it from being picked again.
					if (trailPool.GetChild(i).gameObject.activeInHierarchy == false)
					{
						TrailTransform = trailPool.GetChild(i);
						break;
					}
				}

				if (TrailTransform == null)
				{
					continue;
				}

				TrailTransform.gameObject.SetActive(true);
				if (pointTemp.x == 1)
				{
					TrailTransform.position = oldPiece.transform.position + new Vector3(count * this.TrailOffset, 0, 0);
				}
				else if (pointTemp.x == -1)
				{
					TrailTransform.position = oldPiece.transform.position + new Vector3(-count * this.TrailOffset, 0, 0);
				}
				else if (pointTemp.y == 1)
				{
					TrailTransform.position = oldPiece.transform.position + new Vector3(0, 0, -count * this.TrailOffset);
				}
				else if (pointTemp.y == -1)
				{
					TrailTransform.position = oldPiece.transform.position + new Vector3(0, 0, count * this.TrailOffset);
				}
				yield return new WaitForSeconds(TRAIL_SHOW_TIME);
			}
		}

		private void CalcPathFinding(ref MapPiece<T> piece, MapPiece<T> goalPiece)
		{
			var remainPoint = MapUtil.Point.Abs(goalPiece.Point - piece.Point);
			// Chebyshev distance: dx=3 and dy=1 give 3. This never exceeds the real number of
			// 4-directional steps.
			piece.AstarData.HeuristicCost = Mathf.Max(remainPoint.x, remainPoint.y);
			if (piece.AstarData.Parent != null)
			{
				// Adds the parent's cost plus one step to the piece's current cost.
				piece.AstarData.RealCost += piece.AstarData.Parent.AstarData.RealCost + 1;
			}
			piece.AstarData.Score = piece.AstarData.RealCost + piece.AstarData.HeuristicCost;
		}
	}
}
