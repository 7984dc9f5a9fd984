/*
 * Drives the player piece on a quest map. Initialize adds the path finding and cursor components
 * and registers CompleteMove as the move completion callback. GameStart then runs a first
 * CompleteMove at the start point. Each CompleteMove reacts to what stands on the reached tile,
 * sets flags for communication, event, screen and contact, checks for the goal, and passes the
 * flags to OnTheWayCommunication, which posts status through QuestMapNetworkManager. isGoal and
 * isIgnoreEvent carry a goal reached during an encounter over to UpdateEvent.
 */
using Jalvabex.MapBase;
using UnityEngine;
using UnityEngine.Events;
namespace Jalvabex.Map
{
    public class QuestMapPlayer : MapPlayer<QuestMapManager>
    {
        #region Field
        //Game開始時にTrue
        bool isGameStart = false;
        //ゴールした時にTrue
        bool isGoal = false;
        //一時的にイベント判定を一部無視するのに使用
        bool isIgnoreEvent = false;
        #endregion

        #region Initialize
        /// <summary>
        /// Order matters here: base setup runs first, and each component is initialized right after
        /// it is added. moveTable names CompleteMove, with this game object as target, as the
        /// oncomplete callback. isInitialized is set last.
        /// </summary>
        public override void Initialize(QuestMapManager mapManager)
        {
            base.Initialize(mapManager);

            //Load Resource
            LoadCardImage("player_img_m");

            //Component
            pathFinding = gameObject.AddComponent<QuestMapPathFinding>();
            pathFinding.Initialize(mapManager, this);
            mapCardCursor = gameObject.AddComponent<QuestMapCardCursor>();
            mapCardCursor.Initialize(mapManager, transform, point);
            mapPieceCursor = gameObject.AddComponent<QuestMapPieceCursor>();
            mapPieceCursor.Initialize(mapManager);

            //Set Params
            moveTable.Add("oncomplete", "CompleteMove");
            moveTable.Add("oncompletetarget", gameObject);

            //Animation
            animator.Play("Show");

            isInitialized = true;
        }
        #endregion

        #region GameStart
        /// <summary>
        /// goalPoint is set to the start point before the first CompleteMove. isGameStart is still
        /// false during that call, so it handles the start tile's object without counting a move,
        /// recording a move point or marking the minimap.
        /// </summary>
        public void GameStart()
        {
            SearchUpdate();
            goalPoint = point;
            CompleteMove(new MapObj<QuestMapManager>.CompleteMoveParams(point, true));
            isGameStart = true;
        }
        #endregion
        #region LoadImage
        /// <summary>
        /// True only when both the card image and the dummy image have loaded.
        /// </summary>
        public bool IsLoadImageComplete()
        {
            if (!IsLoadImage)
            {
                return false;
            }
            if (!IsLoadDummyImage)
            {
                return false;
            }
            return true;
        }

        #endregion
        #region UpdateEvent
        /// <summary>
        /// Finishes a goal that CompleteMove deferred because communication was needed. Nothing
        /// happens while an enemy or boss encounter has isIgnoreEvent set.
        /// </summary>
        public void UpdateEvent()
        {
            if (isIgnoreEvent)
            {
                return;
            }
            if (isGoal)
            {
                Goal();
            }
        }
        #endregion

        #region Goal
        /// <summary>
        /// Input is turned off before the goal UI is shown.
        /// </summary>
        void Goal()
        {
            mapManager.QuestMapUiManager.SetInputEnable(false);
            mapManager.QuestMapUiManager.Goal();
        }
        #endregion

        #region CompleteMove
        /// <summary>
        /// Collects four flags from the reached tile, the goal check, level up and the move
        /// counter, and hands them to OnTheWayCommunication. The move cursor is then refreshed
        /// unless a chained button move has started.
        /// </summary>
        protected override void CompleteMove(MapObj<QuestMapManager>.CompleteMoveParams param)
        {
            bool isNeedCommunication = false;
            bool isEvent = false;
            bool isScreen = false;
            bool isContact = false;
            // Move bookkeeping runs only after GameStart, and each reached tile adds one to
            // ExecCount.
            if (isGameStart)
            {
                point = param.point;
                mapManager.QuestMapParams.ExecCount++;
                movePoint.Add(point);
                mapManager.QuestMap.MapPieceArray[point.x, point.y].SetMiniMap(MapObj<QuestMapManager>.MapObjectParams.Player, false);
            }

            // Tile objects are handled only when the move stops here, not on tiles passed through.
            if (param.isMoveStop)
            {
                moveSequence = MapObj<QuestMapManager>.MoveSequence.None;
                // An encounter met at an earlier stop is over once the player stops again.
                isIgnoreEvent = false;

                // Looked up by the x_y key; for example, point (3, 5) gives 3_5.
                MapPiece<QuestMapManager> currentPiece = mapManager.QuestMap.MapPieceDic[point.x + "_" + point.y];

                //Event
                MapCard<QuestMapManager> currentMapObj = currentPiece.MapObject;

                if (currentMapObj != null)
                {
                    // Ally, Cutin, Boss, Enemy and Popup need communication and count as contact.
                    // Boss and Enemy are also events and set isIgnoreEvent. A Popup is an event
                    // only if IsNeedCommunicationBefore is set, and it sets isScreen when its UI
                    // type is Popup. Items and Warps need no communication.
                    switch (currentMapObj.MapObjectParamsData)
                    {
                        case MapObj<QuestMapManager>.MapObjectParams.Ally:
                            isNeedCommunication = true;
                            isContact = true;
                            QuestMapAlly ally = (QuestMapAlly)currentMapObj;
                            ally.EncountPlayer();
                            break;
                        case MapObj<QuestMapManager>.MapObjectParams.Boss:
                            //Attack
                            isNeedCommunication = true;
                            isContact = true;
                            isEvent = true;
                            // Blocks UpdateEvent's goal handling until the player's next stop
                            // clears the flag.
                            isIgnoreEvent = true;
                            QuestMapBoss boss = (QuestMapBoss)currentMapObj;
                            boss.EncountPlayer();
                            break;
                        case MapObj<QuestMapManager>.MapObjectParams.Enemy:
                            isNeedCommunication = true;
                            isContact = true;
                            isEvent = true;
                            isIgnoreEvent = true;
                            QuestMapEnemy qestMapEnemy = (QuestMapEnemy)currentMapObj;
                            qestMapEnemy.EncountPlayer();

                            break;
                        case MapObj<QuestMapManager>.MapObjectParams.Item:
                            QuestMapItem item = currentMapObj.GetComponent<QuestMapItem>();
                            item.EncountPlayer();
                            Debug.Log("GET ITEM " + item.ItemTypeParams);
                            break;
                        case MapObj<QuestMapManager>.MapObjectParams.Popup:
                            isNeedCommunication = true;
                            QuestMapPopupEvent popEvent = (QuestMapPopupEvent)currentMapObj;
                            if (popEvent.UiTypeData == MapCard<QuestMapManager>.UiType.Popup)
                            {
                                isScreen = true;
                            }
                            isEvent = popEvent.IsNeedCommunicationBefore;
                            isContact = true;
                            popEvent.EncountPlayer();
                            break;
                        case MapObj<QuestMapManager>.MapObjectParams.Cutin:
                            isNeedCommunication = true;
                            isContact = true;
                            QuestMapCutin questMapCutin = (QuestMapCutin)currentMapObj;
                            questMapCutin.EncountPlayer();
                            break;
                        case MapObj<QuestMapManager>.MapObjectParams.Warp:
                            break;
                    }
                }
            }

            // Check goal.
            if (mapManager.QuestMap.GetMapPiece(point).PieceTypeGroupParam == MapPiece<QuestMapManager>.PieceTypeGroup.Goal)
            {
                // This goal check runs on every CompleteMove, stop or not. With nothing else to
                // send, the goal is shown at once; otherwise isGoal defers it to UpdateEvent. In
                // either case, reaching the goal forces communication.
                if (!isNeedCommunication)
                {
                    Goal();
                }
                else
                {
                    isGoal = true;
                }
                isNeedCommunication = true;
            }

            // MoveUpdate sees the flag before the level up check below can set it.
            mapManager.QuestMapUiManager.MoveUpdate(isGameStart, isNeedCommunication);

            //IsLevelUp
            if (mapManager.QuestMapUiManager.IsLevelUp)
            {
                isNeedCommunication = true;
                isEvent = true;
            }

            //Move先の更新
            SearchUpdate();

            //通信の必要がないときは通信しなきゃいけない回数を確認
            if (mapManager.QuestMapParams.ExecCount % mapManager.QuestMapParams.ExecCountLimit == 0)
            {
                // With ExecCountLimit 10, ExecCount returns to 1 after each successful status
                // post. After nine more reached tiles it becomes 10, and this move is flagged as
                // an event.
                isEvent = true;
            }

            // Communication cancels any queued button move and stops the sequence. This also
            // prevents the chained move below.
            if (isNeedCommunication)
            {
                nextButtonId = -1;
                moveSequence = MapObj<QuestMapManager>.MoveSequence.None;
            }

            bool isEnableMoveCursor = true;
            // A queued button move is chained only on a pass-through arrival with no event. If
            // that next move is possible, the cursor is not shown or updated because the player
            // keeps moving.
            if (point == goalPoint)
            {
                moveSequence = MapObj<QuestMapManager>.MoveSequence.None;

                // Check move by button.
                if (nextButtonId != -1 && !param.isMoveStop && !isEvent)
                {
                    MoveByButton(nextButtonId);

                    // Check can move.
                    if (IsEnableMove(nextButtonId))
                    {
                        isEnableMoveCursor = false;
                    }

                    nextButtonId = -1;
                }
            }
            else
            {
                moveSequence = MapObj<QuestMapManager>.MoveSequence.MoveToNext;
            }

            OnTheWayCommunication(isEvent, isNeedCommunication, isScreen, isContact);

            if (isEnableMoveCursor)
            {
                mapCardCursor.Show();
                mapCardCursor.UpdateSelf(point, moveSequence);
            }
        }
        #endregion

        #region OnTheWayCommunication
        /// <summary>
        /// The first parameter decides whether a status post is made; when it is, queued movement
        /// is cancelled first. The finish action runs only after a successful post, and it shows
        /// upgrade info only when upgrades are valid, a level up happened and the move was not a
        /// contact.
        /// </summary>
        void OnTheWayCommunication(bool isNeedCommunication, bool isEvent = false, bool isScreen = false, bool isContact = false)
        {
            if (isNeedCommunication)
            {
                moveSequence = MapObj<QuestMapManager>.MoveSequence.None;
                nextButtonId = -1;
                mapManager.QuestMapNetworkManager.CallbackStatus(isScreen, isEvent, () =>
                {
                    if (!mapManager.QuestMapParams.IsValidUpgrade
                        || !mapManager.QuestMapUiManager.IsLevelUp || isContact)
                    {
                        return;
                    }
                    mapManager.QuestMapUiManager.ShowUpgradeInfo();
                });
            }
        }
        #endregion

        #region ShowSearchPiece
        /// <summary>
        /// Calls the virtual Show, so a QuestMapPiece also reveals its object.
        /// </summary>
        protected override void ShowSearchPiece(MapPiece<QuestMapManager> mapPiece)
        {
            mapPiece.Show();
        }
        #endregion

        #region review
        /// <summary>
        /// Both touch checks always report false and Update does nothing; none of the three calls
        /// its base version.
        /// </summary>
        protected override bool isTouchEnd()
        {
            return false;
        }
        protected override bool isTouch()
        {
            return false;
        }
        protected override void Update()
        {

        }
        #endregion

        public override void MoveByButton(int id)
        {
            base.MoveByButton(id);
        }
    }
}
