/*
 * Shows the four direction arrows around the player's map position, turning each one on only where
 * the neighbouring map piece can be stepped onto. Initialize creates the Cursor prefab under the
 * given parent and pairs the Up, Down, Left and Right child objects with their grid offsets in two
 * dictionaries keyed by the same names. It then starts each arrow's Show animation and draws once.
 * After that, UpdateSelf is called with the player's point and move state, and Show and Hide
 * toggle the whole set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.MapBase {
    public class MapCardCursor<T> : MapBase<T> where T : MapManager<T> {
        protected GameObject cursorParentObject;

        protected Dictionary<string, GameObject> cursorObjectDic;
        protected Dictionary<string, MapUtil.Point> cursorPointDic;

        /// <summary>
        /// Defaults to true, which turns off the enemy check in UpdateSelf so arrows still show
        /// over enemies. A subclass sets it to false to hide them.
        /// </summary>
        protected bool isCoverEnemy = true;

        public virtual void Initialize(T mapManager, Transform parent, MapUtil.Point point) {
            base.Initialize(mapManager);
            cursorParentObject = Instantiate(Resources.Load("Prefab/QuestMap/Cursor")) as GameObject;
            cursorParentObject.name = "Cursor";
            cursorParentObject.transform.SetParent(parent);
            cursorParentObject.transform.localPosition = Vector3.zero;

            this.cursorPointDic = new Dictionary<string, MapUtil.Point>();
            this.cursorObjectDic = new Dictionary<string, GameObject>();
            string[] keyArray ={ "Up", "Down", "Left", "Right" };
            // Offsets match keyArray by position: Up adds one to y, Down subtracts one, Left adds
            // one to x and Right subtracts one.
            MapUtil.Point[] pointArray ={
                new MapUtil.Point(   0,    1 ),
                new MapUtil.Point(   0,   -1 ),
                new MapUtil.Point(   1,    0 ),
                new MapUtil.Point(  -1,    0 )
            };
            int index = 0;
            foreach( var keyTemp in keyArray ) {
                cursorObjectDic.Add(keyTemp, this.transform.FindChild("Cursor/" + keyTemp).gameObject);
                cursorPointDic.Add(keyTemp, pointArray[index++]);
            }

            foreach( var cursorObjTemp in cursorObjectDic ) {
                var cursor = cursorObjTemp.Value.transform.FindChild("Cursor").GetComponent<Animator>();
                cursor.Rebind();
                cursor.Play("Show");
            }

            // MoveSequence.None is passed so this first call is not skipped.
            UpdateSelf(point, MapObj<T>.MoveSequence.None);
        }

        /// <summary>
        /// Runs only while no move is in progress. Any other MoveSequence leaves every arrow as it
        /// was.
        /// </summary>
        public virtual void UpdateSelf(MapUtil.Point point, MapObj<T>.MoveSequence moveSequence) {

            if (moveSequence != MapObj<T>.MoveSequence.None) {
                return;
            }

            cursorParentObject.SetActive(true);

            var mapPieceArray = mapManager.Map.GetMapPieceArray();

            // Each neighbour is point plus the offset. For point (2,3) on a map whose second
            // dimension is 4, Up gives (2,4), and since 4 <= 4 that arrow is hidden.
            foreach( KeyValuePair<string, MapUtil.Point> cursorPointTemp in this.cursorPointDic ) {
                var p = point + cursorPointTemp.Value;

                // When IsPlayerNotBack is set, the piece the player just left also hides its
                // arrow. This is on top of the off-map and empty-piece checks in the next branch.
                if( mapManager.MapParams.IsPlayerNotBack   &&
                   (  p.x < 0 ||
                      p.y < 0 ||
                      mapPieceArray.GetLength(0) <= p.x ||
                      mapPieceArray.GetLength(1) <= p.y ||
                      mapPieceArray[p.x, p.y] == null   ||
                      p == mapManager.MapPlayer.PassedPoint) ) {
                    cursorObjectDic[cursorPointTemp.Key].SetActive(false);
                    continue;
                }
                else if(    p.x < 0 ||
                            p.y < 0 ||
                            mapPieceArray.GetLength(0) <= p.x ||
                            mapPieceArray.GetLength(1) <= p.y ||
                            mapPieceArray[p.x, p.y] == null ) {
                    cursorObjectDic[cursorPointTemp.Key].SetActive(false);
                    continue;
                }

                // A piece of group None is skipped without touching its arrow, so the arrow keeps
                // its state from the previous update.
                if( mapPieceArray[p.x, p.y].PieceTypeGroupParam == MapPiece<T>.PieceTypeGroup.None ) {
                    continue;
                }
                else {
                    var pieceTypeGroup = mapPieceArray[p.x, p.y].PieceTypeGroupParam;

                    // Only Road, Start and Goal pieces show an arrow.
                    if(    pieceTypeGroup == MapPiece<T>.PieceTypeGroup.Road   ||
                        pieceTypeGroup == MapPiece<T>.PieceTypeGroup.Start  ||
                        pieceTypeGroup == MapPiece<T>.PieceTypeGroup.Goal   )
                    {
                        cursorObjectDic[cursorPointTemp.Key].SetActive(true);
                    }
                    else {
                        cursorObjectDic[cursorPointTemp.Key].SetActive(false);
                    }

                    // 敵がいる場合はカーソルを表示しない
                    if (!isCoverEnemy &&
                        mapPieceArray[p.x, p.y].MapObject != null && mapPieceArray[p.x, p.y].MapObject.MapObjectParamsData == MapObj<T>.MapObjectParams.Enemy) {
                        cursorObjectDic[cursorPointTemp.Key].SetActive(false);
                    }
                }
            }
        }

        public void Show() {
            cursorParentObject.SetActive(true);
        }

        public void Hide() {
            cursorParentObject.SetActive(false);
        }

        /// <summary>
        /// Reports true only for an in-bounds, non-null piece with no map object on it.
        /// </summary>
        protected bool isExistPiece(MapPiece<T>[,] mapPieceArray, MapUtil.Point point) {
            if (point.x < 0 || point.y < 0) {
                return false;
            }
            if (mapPieceArray.GetLength(0) <= point.x) {
                return false;
            }
            if (mapPieceArray.GetLength(1) <= point.y) {
                return false;
            }
            if (mapPieceArray[point.x, point.y] == null) {
                return false;
            }
            if (mapPieceArray[point.x, point.y].MapObject != null) {
                return false;
            }

            return true;
        }

    }
}
