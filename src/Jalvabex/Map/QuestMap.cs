/*
 * Builds the quest map's grid of pieces from the map variables and answers lookups into it.
 * Initialize reads one map{x}_{y} value per cell, instantiates a floor or wall prefab for it and
 * attaches a QuestMapPiece. It records the piece under "x_y" in MapPieceDic and in MapPieceArray,
 * then marks the cell's A* type. The ally and boss managers later find pieces in MapPieceDic and
 * attach their cards, so Initialize must run before them. GetMapPiece and isExistMapObject
 * bounds-check the array, while ApplyMapTexture and SetMiniMap walk it and push textures or
 * minimap state to each piece.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
    public class QuestMap : Map<QuestMapManager>
    {
        /// <summary>
        /// Maps keys such as "3_5" to the piece built for that cell; a cell that built nothing has
        /// no entry, so indexing it throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, QuestMapPiece> MapPieceDic { get; private set; }

        /// <summary>
        /// Indexed [x, y] and sized from MapScale; row 0, column 0 and cells without a built piece
        /// stay null, because Initialize starts both loops at 1.
        /// </summary>
        public QuestMapPiece[,] MapPieceArray;

        readonly string startGoalShaderName = "QuestMap/FloorAdditive";

        public override void Initialize(QuestMapManager mapManager)
        {
            base.Initialize(mapManager);

            MapPieceDic = new Dictionary<string, QuestMapPiece>();
            MapPieceArray = new QuestMapPiece[MapScale.x, MapScale.y];

            IDictionary dic = mapManager.QuestMapParams.VariableDic;

            // The bounds start outside any real coordinate so the first built piece replaces all
            // four; afterwards they track the occupied rectangle used to centre the minimap.
            int minX = 1000;
            int minY = 1000;
            int maxX = -1;
            int maxY = -1;

            // For a MapScale of (5, 5) this visits the keys map1_1 through map4_4.
            for(int x = 1; x < MapScale.x; x++)
            {
                for(int y = 1; y < MapScale.y; y++)
                {
                    if (mapManager.QuestMapParams.VariableDic.Contains("map" + x + "_" + y))
                    {
                        // The value is parsed as an int and cast with no range check; a number
                        // matching no case below leaves mapPieceObj null, so the cell is skipped,
                        // and a non-numeric value makes Convert.ToInt32 throw.
                        QuestMapPiece.PieceType pieceType = (QuestMapPiece.PieceType)System.Convert.ToInt32(mapManager.QuestMapParams.VariableDic["map" + x + "_" + y].ToString());

                        GameObject mapPieceObj = null;

                        switch (pieceType)
                        {
                            case QuestMapPiece.PieceType.Start:
                                mapPieceObj = Instantiate(Resources.Load("Prefab/QuestMap/PieceFloorAdditive")) as GameObject;
                                break;
                            case QuestMapPiece.PieceType.Goal:
                                mapPieceObj = Instantiate(Resources.Load("Prefab/QuestMap/PieceFloorAdditive")) as GameObject;
                                break;
                            case QuestMapPiece.PieceType.Road1:
                            case QuestMapPiece.PieceType.Road2:
                            case QuestMapPiece.PieceType.Road3:
                            case QuestMapPiece.PieceType.Road4:
                            case QuestMapPiece.PieceType.Road5:
                            case QuestMapPiece.PieceType.Road6:
                            case QuestMapPiece.PieceType.Road7:
                                // The floor prefab is loaded while the cached field is null and
                                // reused for later roads; rain or rainnight weather takes priority
                                // over the scroll flag.
                                if (floorResource == null)
                                {
                                    if (mapManager.QuestMapParams.WeatherType == "rain" || mapManager.QuestMapParams.WeatherType == "rainnight")
                                    {
                                        floorResource = Resources.Load("Prefab/QuestMap/PieceFloorRain");
                                    }
                                    else if (mapManager.QuestMapParams.IsPieceFloorScroll)
                                    {
                                        floorResource = Resources.Load("Prefab/QuestMap/PieceFloorScroll");
                                    }
                                    else
                                    {
                                        floorResource = Resources.Load("Prefab/QuestMap/PieceFloor");
                                    }
                                }
                                mapPieceObj = Instantiate(floorResource) as GameObject;
                                break;
                            case QuestMapPiece.PieceType.Obstacle1:
                            case QuestMapPiece.PieceType.Obstacle2:
                            case QuestMapPiece.PieceType.Obstacle3:
                                // Walls are cached the same way, but their scroll variant follows
                                // IsPieceRoofScroll instead of IsPieceFloorScroll.
                                if (obstacleResource == null)
                                {
                                    if (mapManager.QuestMapParams.WeatherType == "rain" || mapManager.QuestMapParams.WeatherType == "rainnight")
                                    {
                                        obstacleResource = Resources.Load("Prefab/QuestMap/PieceWallRain");
                                    }
                                    else if (mapManager.QuestMapParams.IsPieceRoofScroll)
                                    {
                                        obstacleResource = Resources.Load("Prefab/QuestMap/PieceWallScroll");
                                    }
                                    else
                                    {
                                        obstacleResource = Resources.Load("Prefab/QuestMap/PieceWall");
                                    }
                                }

                                mapPieceObj = Instantiate(obstacleResource) as GameObject;
                                break;
                            // None builds nothing, so the cell gets no piece, no dictionary entry
                            // and no A* mark.
                            case QuestMapPiece.PieceType.None:
                                break;
                        }

                        // Only cells that produced an object widen the bounds and get a piece.
                        if(mapPieceObj != null) {
                            if (minX > x)
                            {
                                minX = x;
                            }
                            if (maxX < x)
                            {
                                maxX = x;
                            }
                            if (minY > y)
                            {
                                minY = y;
                            }
                            if (maxY < y)
                            {
                                maxY = y;
                            }

                            QuestMapPiece mapPiece = mapPieceObj.AddComponent<QuestMapPiece>();
                            mapPiece.Initialize(mapManager, x, y, pieceType, transform);

                            // Add throws on a repeated key, but each (x, y) is visited once per
                            // call and the dictionary is new.
                            MapPieceDic.Add(x + "_" + y, mapPiece);
                            MapPieceArray[x, y] = mapPiece;

                            // The A* grid is filled from the piece's own PieceTypeParam, read
                            // after the piece's Initialize: roads, start and goal are walkable and
                            // obstacles are blocked.
                            switch (mapPiece.PieceTypeParam)
                            {
                                case QuestMapPiece.PieceType.Road1:
                                case QuestMapPiece.PieceType.Road2:
                                case QuestMapPiece.PieceType.Road3:
                                case QuestMapPiece.PieceType.Road4:
                                case QuestMapPiece.PieceType.Start:
                                case QuestMapPiece.PieceType.Goal:
                                    MapAstar[x, y] = QuestMapPiece.PieceTypeAstar.Road;
                                    break;
                                case QuestMapPiece.PieceType.Obstacle1:
                                case QuestMapPiece.PieceType.Obstacle2:
                                case QuestMapPiece.PieceType.Obstacle3:
                                    MapAstar[x, y] = QuestMapPiece.PieceTypeAstar.Obstacle;
                                    break;
                                default:
                                    MapAstar[x, y] = QuestMapPiece.PieceTypeAstar.None;
                                    break;
                            }
                        }
                    }
                }
            }

            LoadMapTexture();

            Debug.Log("<color=lime>map minx :" + minX + " maxX : " + maxX + " minY : " + minY + " maxY : " + maxY + "</color>");

            // Centres the minimap target on the occupied rectangle, with X negated. With P as
            // PIECE_SIZE, minX 2, maxX 6, minY 1 and maxY 5 give X = -(4·P)/2 - 2·P = -4·P and Z =
            // (4·P)/2 + P = 3·P. If no piece was built, the starting values 1000 and -1 reach this
            // formula unchanged.
            mapManager.QuestMapCamera.MiniMapTarget.position = new Vector3(
                    (-(maxX - minX) * PIECE_SIZE) / 2 - (minX * PIECE_SIZE),
                    0,
                    ((maxY - minY) * PIECE_SIZE) / 2 + (minY * PIECE_SIZE)
                );
        }

        /// <summary>
        /// マップオブジェクトが存在するかどうか
        /// </summary>
        /// <returns><c>true</c> if is exist map object the specified point; otherwise, <c>false</c>.</returns>
        /// <param name="point">Point.</param>
        public override bool isExistMapObject(MapUtil.Point point)
        {
            // Before Initialize the array is null, so every lookup reports no object.
            if(MapPieceArray == null){
                return false;
            }

            // An out-of-range or empty cell, such as row 0, returns false.
            if (point.x < 0 || point.y < 0 || point.x >= MapPieceArray.GetLength(0) || point.y >= MapPieceArray.GetLength(1) || MapPieceArray[point.x, point.y] == null)
            {
                return false;
            }

            // True when the piece's MapObject is set, as the ally and boss managers do at
            // creation; encounters set it back to null.
            return (MapPieceArray[point.x, point.y].MapObject != null) ? true : false;
        }


        /// <summary>
        /// マップピースを取得
        /// </summary>
        /// <returns>The map piece.</returns>
        /// <param name="point">Point.</param>
        public override MapPiece<QuestMapManager> GetMapPiece(MapUtil.Point point)
        {
            if(MapPieceArray == null){
                return null;
            }

            // Negative or past-the-end coordinates return null instead of throwing, so callers can
            // probe neighbouring cells.
            if (point.x < 0 || point.y < 0)
            {
                return null;
            }

            if(point.x >= MapPieceArray.GetLength(0) || point.y >= MapPieceArray.GetLength(1)){
                return null;
            }

            if(MapPieceArray[point.x, point.y] == null){
                return null;
            }

            return MapPieceArray[point.x, point.y];
        }
                
        /// <summary>
        /// マップピース配列を取得
        /// </summary>
        /// <returns>The map piece array.</returns>
        public override MapPiece<QuestMapManager>[,] GetMapPieceArray()
        {
            // Returns the array itself, not a copy, so writes by callers change the map.
            return MapPieceArray;

        }
            
        public void ApplyMapTexture()
        {
            // Needs Initialize to have run, since GetLength on a null array throws.
            int x = MapPieceArray.GetLength(0);
            int y = MapPieceArray.GetLength(1);

            Debug.Log("AMT COUNT " + MapTextureDic.Count);

            // Only logs each texture key and whether its texture has loaded.
            foreach(KeyValuePair<string, MapNetworkManager<QuestMapManager>.TextureContainer> pair in MapTextureDic){
                
                Debug.Log("AMT key:" + pair.Key + " value:" + (pair.Value.Texture != null ? true : false));
            }

            // Unlike Initialize, this also walks index 0 and relies on the null check to skip
            // empty cells.
            for(int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    if (MapPieceArray[i, j] != null)
                    {
                        MapPieceArray[i, j].ApplyMapTexture();
                    }
                }
            }
        }

        public void SetMiniMap()
        {
            // Bounds come from MapScale but are checked against the array, so a MapScale larger
            // than the array built in Initialize is tolerated.
            for (int i = 1; i < MapScale.x; i++)
            {
                for (int j = 1; j < MapScale.y; j++)
                {
                    if(MapPieceArray.GetLength(0) <= i || MapPieceArray.GetLength(1) <= j){
                        continue;
                    }

                    if (MapPieceArray[i, j] != null)
                    {
                        // A cell holding a card shows that card's parameters, passing false where
                        // Show passes IsDiasableSearch; a bare cell shows its piece type.
                        if (MapPieceArray[i, j].MapObject != null)
                        {
                            MapPieceArray[i, j].SetMiniMap(MapPieceArray[i, j].MapObject.MapObjectParamsData, false);
                        }
                        else
                        {
                            MapPieceArray[i, j].SetMiniMap(MapPieceArray[i, j].PieceTypeParam);
                        }
                    }
                }
            }
        }

    }
}
