/*
 * Builds and queries the grid of map pieces and shows where the player can move. GOMap.Initialize
 * reads cell types from GOParams.VariableDic and instantiates a floor or wall prefab per cell. It
 * stores each piece both in MapPieceDic by "x_y" and in MapPieceArray, fills the MapAstar grid and
 * centres the minimap camera target. GOMovableArea keeps a pool of cursor objects under
 * CursorPool. On each UpdateSelf it disables colliders on walkable pieces, finds reachable cells
 * with a depth-limited search, then re-enables cursors and colliders on those cells ring by ring.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations{

	/// <summary>
	/// GOのマップ全体を管理
	/// </summary>
	public class GOMap : Map<GOManager>
	{
		/// <summary>
		/// Indexed [x, y] with the same 1-based cell numbers as the "map" keys; index 0 and cells
		/// without a piece stay null.
		/// </summary>
		public GOMapPiece[,] MapPieceArray;
		public Dictionary<string, GOMapPiece> MapPieceDic { get; private set; }
		public override void Initialize (GOManager mapManager)
		{
			base.Initialize (mapManager);
			MapPieceDic = new Dictionary<string, GOMapPiece>();
			MapPieceArray = new GOMapPiece[MapScale.x,MapScale.y];

			var games = mapManager.GOParams.VariableDic;
			// Sentinels for the bounding box of built pieces; if no piece is built they stay 1000
			// and -1 and feed straight into the minimap position below.
			int minX = 1000 , minY = 1000, maxX = -1, maxY = -1;
			//　マップの生成は縦x横+1文作る(N+1)
			for (int i = 1; i < MapScale.x; i++) {
				for (int j = 1; j < MapScale.y; j++) {
					if (mapManager.GOParams.VariableDic.Contains ("map" + i + "_" + j)) {
						var number = (MapPiece<GOManager>.PieceType)(Convert.ToInt32 (mapManager.GOParams.VariableDic ["map" + i + "_" + j].ToString ()));
						GameObject obj = null;	
						switch (number) {
						case MapPiece<GOManager>.PieceType.Start:
							obj = Instantiate (Resources.Load ("Prefab/QuestMap/PieceFloorAdditive")) as GameObject;
							break;
						case MapPiece<GOManager>.PieceType.Goal:
							obj = Instantiate (Resources.Load ("Prefab/QuestMap/PieceFloorAdditive")) as GameObject;
							break;
						case MapPiece<GOManager>.PieceType.Road1:
						case MapPiece<GOManager>.PieceType.Road2:
						case MapPiece<GOManager>.PieceType.Road3:
						case MapPiece<GOManager>.PieceType.Road4:
						case MapPiece<GOManager>.PieceType.Road5:
						case MapPiece<GOManager>.PieceType.Road6:
						case MapPiece<GOManager>.PieceType.Road7:
							// The floor prefab is loaded once and cached in floorResource,
							// choosing the rain variant when WeatherType is "rain" or "rainnight";
							// later road cells reuse it.
							if (floorResource == null) {
								if (mapManager.GOParams.WeatherType == "rain" || mapManager.GOParams.WeatherType == "rainnight") {
									floorResource = Resources.Load ("Prefab/QuestMap/PieceFloorRain");
								} else {
									floorResource = Resources.Load ("Prefab/QuestMap/PieceFloor");
								}
							}                                                        
							obj = Instantiate (floorResource) as GameObject;
							break;
						case MapPiece<GOManager>.PieceType.Obstacle1:
						case MapPiece<GOManager>.PieceType.Obstacle2:
						case MapPiece<GOManager>.PieceType.Obstacle3:
							if (obstacleResource == null) {
								if (mapManager.GOParams.WeatherType == "rain" || mapManager.GOParams.WeatherType == "rainnight") {
									obstacleResource = Resources.Load ("Prefab/QuestMap/PieceWallRain");
								} else {
									obstacleResource = Resources.Load ("Prefab/QuestMap/PieceWall");
								}
							}                                                        
							obj = Instantiate (obstacleResource) as GameObject;
							break;
						case MapPiece<GOManager>.PieceType.None:
							break;
						}					
						if (obj != null) {			
							if(minX > i)
							   minX = i; 
							if(maxX < i)
							   maxX = i; 
							if(minY > j)
							   minY = j; 
							if(maxY < j)
							   maxY = j; 
							
							GOMapPiece mapPiece = obj.AddComponent<GOMapPiece> ();	
							mapPiece.Initialize (mapManager, i, j, number, base.transform);
							MapPieceDic.Add (i + "_" + j, mapPiece);
							MapPieceArray [i, j] = mapPiece;
							// Start, Goal and Road1 to Road4 count as Road in MapAstar, and the
							// three obstacles count as Obstacle; Road5 to Road7 fall to the
							// default branch and are marked None.
							switch (mapPiece.PieceTypeParam) {
							case MapPiece<GOManager>.PieceType.Road1:
							case MapPiece<GOManager>.PieceType.Road2:
							case MapPiece<GOManager>.PieceType.Road3:
							case MapPiece<GOManager>.PieceType.Road4:
							case MapPiece<GOManager>.PieceType.Start:
							case MapPiece<GOManager>.PieceType.Goal:
								MapAstar [i, j] = MapPiece<GOManager>.PieceTypeAstar.Road;
								break;
							case MapPiece<GOManager>.PieceType.Obstacle1:
							case MapPiece<GOManager>.PieceType.Obstacle2:
							case MapPiece<GOManager>.PieceType.Obstacle3:
								MapAstar [i, j] = MapPiece<GOManager>.PieceTypeAstar.Obstacle;
								break;
							default:
								MapAstar [i, j] = MapPiece<GOManager>.PieceTypeAstar.None;
								break;
							}	                     
						}
					}
				}
			}
			LoadMapTexture();
			Debug.Log ("MIN X : " + minX + " MAX X : " + maxX + " MIN Y " + minY + " MAX Y : " + maxY);
			// Places the target at the centre of the bounding box in piece units, with x negated.
			// For minX 2 and maxX 6 the x term is -(4/2 + 2) = -4 pieces, the middle column.
			mapManager.GOCamera.MiniMapTarget.position = new Vector3(
				-(maxX-minX)*PIECE_SIZE/2 - (minX*PIECE_SIZE),
				0,
				(maxY-minY)*PIECE_SIZE/2 + (minY*PIECE_SIZE));
		}

		public override bool isExistMapObject (MapUtil.Point point)
		{
			if (MapPieceArray == null)
				return false;

			// The point must be in range. A null entry returns false.
			if (MapPieceArray [point.x, point.y] == null)
				return false;
			return MapPieceArray [point.x, point.y].MapObject != null ? true : false;                  
		}

		/// <summary>
		/// Unlike isExistMapObject, this bounds-checks the point and returns null for any cell
		/// outside the array or without a piece.
		/// </summary>
		public override MapPiece<GOManager> GetMapPiece (MapUtil.Point point)
		{
			if (MapPieceArray == null)
				return null;
			if(point.x < 0 || point.y < 0)
				return null;
			if(point.x >= MapPieceArray.GetLength(0) || point.y >= MapPieceArray.GetLength(1))
				return null;

			if (MapPieceArray [point.x, point.y] == null) {
				return null;
			}
			return MapPieceArray [point.x, point.y];
		}

		public override MapPiece<GOManager>[,] GetMapPieceArray ()
		{
			return MapPieceArray;
		}


		/// <summary>
		/// Must run after Initialize, as it reads MapPieceArray's dimensions; GOManager calls it
		/// after every image reports loaded.
		/// </summary>
		public void ApplyMapTexture()
		{
			int x = MapPieceArray.GetLength(0);
			int y = MapPieceArray.GetLength(1);

			Debug.Log ("AMT COUNT " + MapTextureDic.Count);
			foreach (KeyValuePair<string, MapNetworkManager<GOManager>.TextureContainer> p in MapTextureDic) {
				Debug.Log ("AMT key:" + p.Key + " value:" + (p.Value.Texture != null ? 1 : 0));
			}	

			for (int i = 0; i < x; i++) {
				for (int j = 0; j < y; j++) {    
					if(MapPieceArray[i,j] != null) {
						MapPieceArray [i, j].ApplyMapTexture ();
					}
				}
			}                 
		}


	}

	/// <summary>
	/// These empty subclasses close the generic bases over GOManager so that they exist as concrete
	/// component types.
	/// </summary>
	public class GOMapObj : MapObj<GOManager>
	{
		
	}

	public class GOMapPieceCursor : MapPieceCursor<GOManager>
	{
	}
		
	/// <summary>
	/// Shows movable-range cursors around the player. Initialize must run before UpdateSelf, since
	/// it fills the pool that Execute draws cursors from.
	/// </summary>
	public class GOMovableArea : MapBase<GOManager>
	{
		private Transform pool;
		//　cursorのプール数(mapManager.GOParams.PlayerMovableNum * mapManager.GOParams.PlayerMoveRange であれば十分)
		private int cursorNum;
		private readonly float SHOW_WAIT = 0.1f;
		private readonly Vector3 OFFSET = new Vector3(0,1,0);
		private readonly MapUtil.Point[] aroundPoint = new MapUtil.Point[]{
			new MapUtil.Point(0,1),
			new MapUtil.Point(0,-1),
			new MapUtil.Point(1,0),
			new MapUtil.Point(-1,0)
		};

		private List<MapUtil.Point> pointList;
		public override void Initialize (GOManager mapManager)
		{
			base.Initialize(mapManager);
			this.pool = mapManager.GOMap.transform.FindChild ("CursorPool").transform;
			// Pool size is PlayerMoveRange squared times five, e.g. a range of 3 gives 45 cursors;
			// when all of them are active, further reachable cells simply get no cursor.
			cursorNum = mapManager.GOParams.PlayerMoveRange * mapManager.GOParams.PlayerMoveRange * 5;
			for (int i = 0; i < cursorNum; i++) {
				var prefab = Instantiate (Resources.Load ("Prefab/QuestMap/MapCursor")) as GameObject;
				prefab.transform.SetParent (pool);
				prefab.SetActive (false);
				prefab.name = i.ToString ();
			}
		}
			
		/// <summary>
		/// マップのカーソルを表示・移動
		/// </summary>
		/// <param name="playerPoint">プレイヤーの座標</param>
		/// <param name="range">移動幅</param>
		IEnumerator coroutineMethod;
		/// <summary>
		/// Stops any running Execute first, so only one reveal updates the shared pool and
		/// pointList at a time.
		/// </summary>
		public void UpdateSelf (MapUtil.Point playerPoint ,int range)
		{				
			if (coroutineMethod != null) {
				StopCoroutine (coroutineMethod);
			}
			coroutineMethod = Execute (playerPoint, range);
			StartCoroutine (coroutineMethod);
		}
			


		public void Show ()
		{
			pool.gameObject.SetActive (true);
		}

		public void Hide ()
		{
			pool.gameObject.SetActive (false);
		}
			

		public IEnumerator Execute(MapUtil.Point playerPoint ,int range)
		{				
			GOMapPiece[,] mapPieceArray = (GOMapPiece[,])mapManager.GOMap.GetMapPieceArray ();
			// Yの上限と下限、Xの上限と下限を決める(当然マップから外れないように)
			int pointUpLimit = Mathf.Max (playerPoint.y - range, 0);
			int pointDownLimit = Mathf.Min (Mathf.Min (playerPoint.y + range, mapPieceArray.GetLength (1)), mapManager.GOMap.MapScale.y-1);
			int pointLeftLimit = Mathf.Max (playerPoint.x - range, 0);
			int pointRightLimit = Mathf.Min (Mathf.Min (playerPoint.x + range, mapPieceArray.GetLength (0)), mapManager.GOMap.MapScale.x-1);

			pointList = new List<MapUtil.Point>();
			pool.gameObject.SetActive (true);
			// Every cursor is deactivated before the one-frame wait, so a free cursor found below
			// is one not yet used in this pass.
			for (int i = 0; i < pool.childCount; i++) {
				pool.GetChild (i).gameObject.SetActive (false);
			}
			yield return 0;
			// ImmovableMap turns off colliders on all road, start and goal pieces; only cells
			// given a cursor below get theirs back.
			ImmovableMap ();
			bool[,] isValidPieceArray = new bool[mapPieceArray.GetLength(0),mapPieceArray.GetLength(1)];
			Search (playerPoint, range,ref isValidPieceArray);

			// The ring count comes from GOParams.PlayerMoveRange, while Search is limited by the
			// range argument. Each pass scans the full square of side 2*distance+1, so inner cells
			// come up again; clearing isValidPieceArray and checking pointList stop a second
			// cursor. The wait after each pass reveals cursors outward one step per SHOW_WAIT.
			for (int distance = 1; distance <= mapManager.GOParams.PlayerMoveRange; distance++) {				
				for (int x = playerPoint.x - (distance); x <= playerPoint.x + (distance); x++) {
					if (x < 0 || x >= mapPieceArray.GetLength (0))
						continue;
					for (int y = playerPoint.y - (distance); y <= playerPoint.y + (distance); y++) {

						if (y < 0 || y >= mapPieceArray.GetLength (1))
							continue;
						// Searchで使える場所としてはじき出した座標情報かどうか
						if (!isValidPieceArray [x, y])
							continue;

						// プレイヤーの場所はスルー（そもそもカーソルは消しておくから来ないはずだが)
						if (x == playerPoint.x && y == playerPoint.y)
							continue;

						// プールからアクティブになっていないカーソルを出す
						Transform cursorTransform = null;
						for (int i = 0; i < pool.childCount; i++) {						
							if (!pool.GetChild (i).gameObject.activeInHierarchy) {
								cursorTransform = pool.GetChild (i);
								break;
							}
						}

						if (cursorTransform == null)
							continue;
						if (pointList.Contains (new MapUtil.Point (x, y)))
							continue;
						
						isValidPieceArray [x, y] = false;
						cursorTransform.gameObject.SetActive (true);
						pointList.Add (new MapUtil.Point (x, y));
						// ポジションの指定（プレイヤーの位置ー温度差＋床の位置）-> 座標＊大きさの値から得られる座標にカーソル＋位置調整
						cursorTransform.localPosition = mapPieceArray [x, y].transform.FindChild("Floor").position + OFFSET ;
						//　動けるマスクの取得

						mapManager.GOMap.MapPieceArray [x, y].GetComponent<BoxCollider> ().enabled = true;
					}
				} 
				yield return new WaitForSeconds (SHOW_WAIT);
			}

		}

		/// <summary>
		/// Walks depth-first over the four neighbours, marking every non-null piece whose group is
		/// not Obstacle, None or the enum default, and recursing with one less step. No cell is
		/// marked visited, so a cell is re-entered along every path and calls grow up to four to
		/// the power of range. Example: from (3,3) with range 2, the walkable neighbours are
		/// marked, then their walkable neighbours, which can include (3,3) itself; Execute skips
		/// the player cell.
		/// </summary>
		private void Search (MapUtil.Point point ,int range ,ref bool[,] isValidPieceArray)
		{			
			if (range <= 0)
				return;

			GOMapPiece[,] mapPieceArray = (GOMapPiece[,])mapManager.GOMap.GetMapPieceArray ();
			MapUtil.Point pieceNumber = point;
			MapUtil.Point[] pointList = new MapUtil.Point[]{
				new MapUtil.Point (0, +1), 
				new MapUtil.Point (0, -1), 
				new MapUtil.Point (+1, 0),
				new MapUtil.Point (-1, 0)
			};

			foreach (MapUtil.Point addValue in pointList) { 
				// 増減するポイントを作る
				MapUtil.Point calculatedPoint = pieceNumber + addValue;

				// 範囲外なら無視
				if (calculatedPoint.x < 0 || calculatedPoint.y < 0 || calculatedPoint.x >= mapPieceArray.GetLength(0) || calculatedPoint.y >= mapPieceArray.GetLength(1))
					continue;

				// そもそもマップが生成されているか、障害物系じゃないか
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y] == null)
					continue;
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y].PieceTypeGroupParam == MapPiece<GOManager>.PieceTypeGroup.Obstacle)
					continue;
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y].PieceTypeGroupParam == MapPiece<GOManager>.PieceTypeGroup.None)
					continue;
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y].PieceTypeGroupParam == default(MapPiece<GOManager>.PieceTypeGroup))
					continue;
				
				// 使用可能な座標が手に入る
				isValidPieceArray [calculatedPoint.x, calculatedPoint.y] = true;

				Search (calculatedPoint, range - 1,ref isValidPieceArray);
			}
		}

		/// <summary>
		/// Counts walkable neighbours among the four directions (0 to 4) using the same tests as
		/// Search, and enables each one's collider as a side effect.
		/// </summary>
		public int ValidMapAround(MapUtil.Point point)
		{
			int validWay = 0;
			GOMapPiece[,] mapPieceArray = (GOMapPiece[,])mapManager.GOMap.GetMapPieceArray ();
			for (int i = 0; i < aroundPoint.Length; i++) {
				// 増減するポイントを作る
				MapUtil.Point calculatedPoint = point + aroundPoint [i];

				// 範囲外なら無視
				if (calculatedPoint.x < 0 || calculatedPoint.y < 0 || calculatedPoint.x >= mapPieceArray.GetLength(0) || calculatedPoint.y >= mapPieceArray.GetLength(1))
					continue;

				// そもそもマップが生成されているか、障害物系じゃないか
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y] == null)
					continue;
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y].PieceTypeGroupParam == MapPiece<GOManager>.PieceTypeGroup.Obstacle)
					continue;
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y].PieceTypeGroupParam == MapPiece<GOManager>.PieceTypeGroup.None)
					continue;
				if (mapPieceArray [calculatedPoint.x, calculatedPoint.y].PieceTypeGroupParam == default(MapPiece<GOManager>.PieceTypeGroup))
					continue;
				validWay ++;

				mapPieceArray [calculatedPoint.x, calculatedPoint.y].GetComponent<BoxCollider> ().enabled = true;
			}
			return validWay;
		}

		/// <summary>
		/// Scans from index 1, matching how GOMap.Initialize fills the array; pieces in other
		/// groups keep whatever collider state they had.
		/// </summary>
		private void ImmovableMap()
		{
			var games = mapManager.GOParams.VariableDic;
			MapUtil.Point scale = mapManager.GOMap.MapScale;
			for (int i = 1; i < scale.x; i++) {
				for (int j = 1; j < scale.y; j++) {
					if (mapManager.GOMap.MapPieceArray [i, j] == null)
						continue;
					if (mapManager.GOMap.MapPieceArray [i, j].PieceTypeGroupParam != MapPiece<GOManager>.PieceTypeGroup.Road
						&& mapManager.GOMap.MapPieceArray [i, j].PieceTypeGroupParam != MapPiece<GOManager>.PieceTypeGroup.Start
						&& mapManager.GOMap.MapPieceArray [i, j].PieceTypeGroupParam != MapPiece<GOManager>.PieceTypeGroup.Goal)
						continue;
                    mapManager.GOMap.MapPieceArray [i, j].GetComponent<BoxCollider> ().enabled = false;
				}
			}
		}
	}

}
