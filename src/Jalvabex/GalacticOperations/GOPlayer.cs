/*
 * Drives the player piece on the grid map for one turn-based game mode. Initialize builds the
 * helper components and the iTween move table, and GameStart must run after it to open the first
 * turn. Moves go from a touch or button, through path finding and MoveByRouteArrayExecute, into
 * InputMove, which animates one step. CompleteMove then settles each step: it charges HP, picks up
 * items or starts trades, and decides whether to keep going, attack or end the turn. HP, input
 * blocking and move range live in the manager's shared GOParams, which the UI and enemy managers
 * also read.
 */
using Jalvabex.MapBase;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Piece = MapPiece<Jalvabex.GalacticOperations.GOManager>;
using Obj = Jalvabex.MapBase.MapObj<Jalvabex.GalacticOperations.GOManager>;

using Point = Jalvabex.MapBase.MapUtil.Point;

namespace Jalvabex.GalacticOperations
{
    // Inside the namespace, so it wins over the namespace Jalvabex.Card.
    using Card = Jalvabex.MapBase.MapCard<Jalvabex.GalacticOperations.GOManager>;
    /// <summary>
    /// Player card whose per-turn state is TurnMoveCount (steps taken) and ItemDic (count of each
    /// item type picked up).
    /// </summary>
    public class GOPlayer : MapPlayer<GOManager>
    {
        public Dictionary<GOItem.ItemType, int> ItemDic;
        public GameObject MiniMapObj;

        //移動力アイテム使用可能範囲
        private GOMovableArea movableArea;
        /// <summary>
        /// Transform whose X scale shows the HP ratio; its parent holds the whole bar and stays
        /// hidden until GameStart.
        /// </summary>
        private Transform hpBar;

        /// <summary>
        /// Steps taken this turn; touch input and normal button moves are allowed only while this
        /// is below PlayerMoveRange.
        /// </summary>
        public int TurnMoveCount = 0;

        /// <summary>
        /// The four orthogonal offsets used by SearchAround to look at adjacent pieces.
        /// </summary>
        private Point[] aroundPoint;

        public bool isGameOver = false;

        //カードのランク
        private int lvl;

        public override void Initialize(GOManager mapManager)
        {
            // The base class must run first: it provides obj, point, animator and moveTable, which
            // the lines below use.
            base.Initialize(mapManager);

            ItemDic = new Dictionary<GOItem.ItemType, int>();
            //隣接チェック用
            aroundPoint = new Point[] { new Point(0, 1), new Point(0, -1), new Point(1, 0), new Point(-1, 0) };
            // Finds the HP bar by child path and hides its parent until the game actually starts.
            hpBar = obj.transform.FindChild("Hp/Controller");
            hpBar.transform.parent.gameObject.SetActive(false);

            //バックアップデータ(playerの保持カード)が存在するか
            if (mapManager.GOParams.VariableDic.Contains("map_ally" + point.x + "_" + point.y))
            {
                // The saved value under "map_ally{x}_{y}" is the index of the card image to show;
                // without it, IsLoadImage is set so the piece counts as loaded with no image.
                Index = Convert.ToInt32(mapManager.GOParams.VariableDic["map_ally" + point.x + "_" + point.y].ToString());
                LoadCardImage("card_ms[" + Index + "]");
            }
            else
            {
                IsLoadImage = true;
            }



            // Defaults to 9999 and is replaced by "p1_lvl" from the parameters when that key
            // exists.
            lvl = 9999;
            if (MapUtil.CheckKey("p1_lvl"))
            {
                lvl = Convert.ToInt32(mapManager.GOParams.VariableDic["p1_lvl"]);
            }

            pathFinding = gameObject.AddComponent<GOPathFinding>();
            pathFinding.Initialize(mapManager, this);

            mapCardCursor = gameObject.AddComponent<GOCardCursor>();
            mapCardCursor.Initialize(mapManager, transform, point);
            mapCardCursor.Hide();

            mapPieceCursor = gameObject.AddComponent<GOMapPieceCursor>();
            mapPieceCursor.Initialize(mapManager);

            movableArea = gameObject.AddComponent<GOMovableArea>();
            movableArea.Initialize(mapManager);

            Debug.Log(moveTable);

            // Each step tween ends by calling CompleteMove on this object, which keeps the
            // step-by-step loop in MoveByRouteArrayExecute advancing.
            moveTable.Add("oncomplete", "CompleteMove");
            moveTable.Add("oncompletetarget", gameObject);
            // Marks the reachable area with the full move range before the first turn.
            movableArea.UpdateSelf(point, mapManager.GOParams.PlayerMoveRange);

            CameraTarget = transform.FindChild("CameraTarget");

            isInitialized = true;
        }

        //ゲームスタートの時のみ呼ぶ
        public void GameStart()
        {

            // On a game-over state, the player is hidden and the UI goes straight to the lose
            // screen; no turn is started.
            if (!isGameOver)
            {
                SearchUpdate();
                mapCardCursor.Show();
                hpBar.transform.parent.gameObject.SetActive(true);
                transform.FindChild("Locator/AnimationObject/Shadow").gameObject.SetActive(true);
                animator.Play("Show");
                TurnStart();
            }
            else
            {
                locator.SetActive(false);
                mapManager.GOUiManager.SetAvailableUtitlityButton(false);
                mapManager.GOUiManager.Lose();

            }

        }


        private void checkPoint()
        {
            // Runs at turn start, so standing on a goal piece or lacking HP for even one step ends
            // play right away.
            if (mapManager.GOMap.GetMapPiece(point).PieceTypeGroupParam == Piece.PieceTypeGroup.Goal)
            {
                Debug.Log("<color=lime>CHECK POINT GOAL!!</color> " + point);
                mapManager.GOParams.isInputBlock = true;
                mapManager.GOUiManager.Goal();
            }

            // Example: HpNow 3 and HpPlayNum 3 give 0, so HP is exhausted. HpNow of 0 is excluded
            // here.
            if (mapManager.GOParams.HpNow - mapManager.GOParams.HpPlayNum <= 0 && mapManager.GOParams.HpNow != 0)
            {
                Debug.Log("HP is not enough");
                mapManager.GOUiManager.ExaustHp();
                mapManager.GOParams.isInputBlock = true;
            }
        }

        /// <summary>
        /// Resets the step count and move state, redraws the reachable area and cursor, tells the
        /// UI and enemies that the player's turn has begun, and unblocks input before checkPoint
        /// runs.
        /// </summary>
        public void TurnStart()
        {
            MapSoundManager.Play("se_comp_light");
            Debug.Log("<color=lime>TURNSTART </color>  " + point.x + "_" + point.y);
            mapManager.GOCamera.SetTarget(CameraTarget);
            TurnMoveCount = 0;
            moveSequence = MoveSequence.None;
            movableArea.UpdateSelf(point, mapManager.GOParams.PlayerMoveRange);
            mapCardCursor.UpdateSelf(point, moveSequence);
            mapCardCursor.Show();
            mapManager.GOUiManager.PlayerTurnStart();
            mapManager.GOEnemyManager.PlayerTurnStart();
            mapManager.GOParams.isInputBlock = false;
            checkPoint();
        }
        public void TurnEnd()
        {

            // Drops any queued button move, then blocks input and hides the move aids. Setting
            // TurnMoveCount to 5 also makes the count checks in isTouch and isTouchEnd fail when
            // PlayerMoveRange is 5 or less.
            nextButtonId = -1;
            TurnMoveCount = 5;
            movableArea.Hide();
            mapCardCursor.Hide();
            mapManager.GOParams.isInputBlock = true;
            mapManager.GOUiManager.PlayerTurnEnd();
        }



        /// <summary>
        /// Called by iTween after every single step. The step is charged HP, counted, and recorded
        /// in movePoint. When the step was marked to stop, any item or trader on the new piece is
        /// handled. The method then decides whether the route continues, a queued button move runs,
        /// the goal ends the game, or the turn ends.
        /// </summary>
        protected override void CompleteMove(Obj.CompleteMoveParams param)
        {
            GOParams goParams = mapManager.GOParams;

            bool isTrade = false;
            point = param.point;

            // Every step costs HpPlayNum HP, including a step that ends on an item or a trader.
            mapManager.GOParams.HpNow -= mapManager.GOParams.HpPlayNum;
            mapManager.GOUiManager.HpEffect();

            TurnMoveCount++;
            movePoint.Add(point);
            MapPiece<GOManager>[,] tempArray = mapManager.GOMap.MapPieceArray;
            tempArray[point.x, point.y].SetMiniMap(Obj.MapObjectParams.Player, false);

            if (param.isMoveStop)
            {

                moveSequence = MoveSequence.None;
                Card card = mapManager.GOMap.MapPieceDic[point.x + "_" + point.y].MapObject;
                // The reachable area shrinks by the steps used. Example: range 5 after 2 steps
                // leaves 3.
                movableArea.UpdateSelf(point, mapManager.GOParams.PlayerMoveRange - TurnMoveCount);
                if (card != null)
                {
                    switch (card.MapObjectParamsData)
                    {
                        case Obj.MapObjectParams.Item:
                            {
                                GOItem item = card.GetComponent<GOItem>();
                                if (ItemDic.ContainsKey(item.ItemTypeParams))
                                {
                                    // Item pickups stack by type, so a second item of the same
                                    // type raises its count to 2.
                                    ItemDic[item.ItemTypeParams]++;
                                }
                                else
                                {
                                    ItemDic.Add(item.ItemTypeParams, 1);
                                }
                                item.EncountPlayer();
                                Debug.Log("GET ITEM " + item.ItemTypeParams);
                                break;
                            }
                        case Obj.MapObjectParams.Trader:
                            {
                                GOTrader goTrader = card.GetComponent<GOTrader>();
                                isTrade = true;
                                goTrader.EncountPlayer();
                                break;
                            }
                    }
                    mapManager.GOUiManager.SetAvailableUtitlityButton(true);
                }
                else
                {
                    Debug.Log("IS MOVE STOP TRUE");
                    mapManager.GOUiManager.SetAvailableUtitlityButton(true);
                }
            }

            // The UI is refreshed before SearchUpdate and before the trade check, so a trade also
            // cancels any queued button move below.
            mapManager.GOUiManager.UpdateDisplayMove(isTrade);
            SearchUpdate();
            if (isTrade)
            {
                nextButtonId = -1;
                moveSequence = MoveSequence.None;
            }


            // goalPoint is the destination set by Move. Only on arrival is a button press queued
            // during the walk replayed, and only if this step was not a forced stop or a trade.
            if (point == goalPoint)
            {
                moveSequence = MoveSequence.None;
                movableArea.UpdateSelf(point, mapManager.GOParams.PlayerMoveRange - TurnMoveCount);
                if (nextButtonId != -1 && !param.isMoveStop && !isTrade)
                {
                    MoveByButton(nextButtonId);
                    nextButtonId = -1;
                }
            }
            else
            {
                // Not yet at the destination, so the route loop keeps going once it sees
                // moveSequence leave Moving.
                moveSequence = MoveSequence.MoveToNext;
            }

            mapCardCursor.UpdateSelf(point, moveSequence);


            if (mapManager.GOMap.GetMapPiece(point).PieceTypeGroupParam == Piece.PieceTypeGroup.Goal)
            {

                Debug.Log("GOAL!! " + point);
                mapManager.GOUiManager.Goal();
                return;
            }

            // When all steps are used and HP is above 1, the turn ends on its own unless a visible
            // enemy is adjacent or a trade is open. In those cases the player stays to attack or
            // trade.
            if (TurnMoveCount == mapManager.GOParams.PlayerMoveRange && mapManager.GOParams.HpNow > 1)
            {
                movableArea.ValidMapAround(point);
                if (SearchAround().Count == 0 && !isTrade)
                {
                    MapSoundManager.Play("se_event_join_me_cong");
                    mapManager.GOUiManager.UtilityButton.interactable = false;
                    TurnEnd();
                    // Reports the turn end to the network side after the UI button is disabled.
                    mapManager.GONetworkManager.CallbackStatus(false, false);
                }
            }

        }

        public override IEnumerator Move(Point oldPoint, Point newPoint)
        {
            // Clears the old route so the wait loop below only continues once pathFinding has
            // written a new one.
            RoutePieceArray = null;
            mapManager.GOUiManager.SetAvailableUtitlityButton(false);
            goalPoint = newPoint;
            moveSequence = MoveSequence.Moving;
            // Path finding fills RoutePieceArray, possibly on a later frame, so the coroutine
            // polls once per frame until the route appears.
            pathFinding.GetPath(oldPoint, newPoint);
            while (RoutePieceArray == null)
            {
                yield return 0;
            }
            MoveByRouteArray(RoutePieceArray);
            RoutePieceArray = null;
        }


        protected override void ShowSearchPiece(MapPiece<GOManager> mapPiece)
        {
            mapPiece.Show();
        }

        public override void MoveByButton(int id)
        {

            // Once all steps are used, the direction buttons become attacks. 1 is y-1, 2 is x-1, 3
            // is x+1 and 4 is y+1. Nothing happens unless that neighbour holds an enemy.
            if (mapManager.GOParams.isInputBlock) return;
            if (TurnMoveCount >= mapManager.GOParams.PlayerMoveRange)
            {
                MapPiece<GOManager>[,] pieceArray = mapManager.GOMap.GetMapPieceArray();
                Point tempPoint = point;

                switch (id)
                {
                    case 1:
                        {
                            tempPoint += new Point(0, -1);
                            break;
                        }
                    case 2:
                        {
                            tempPoint += new Point(-1, 0);
                            break;
                        }
                    case 3:
                        {
                            tempPoint += new Point(1, 0);
                            break;
                        }
                    case 4:
                        {
                            tempPoint += new Point(0, 1);
                            break;
                        }
                    default:
                        {
                            Debug.LogError("MoveByButton Error");
                            break;
                        }
                }
                Piece tempPiece = mapManager.GOMap.GetMapPiece(tempPoint);
                if (tempPiece == null)
                {
                    return;
                }
                else if (tempPiece.MapObject == null)
                {
                    return;
                }
                else if (tempPiece.MapObject.MapObjectParamsData != Obj.MapObjectParams.Enemy)
                {
                    return;
                }
                Attack((GOMapPiece)tempPiece);
            }
            else
            {
                base.MoveByButton(id);
            }

        }
        bool isTouchDown()
        {
            int currentButtonId = -1;

            if (Input.GetMouseButtonDown(0))
            {
                Debug.Log((UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null) ? true : false);
                Debug.Log("MOVE " + moveSequence);
            }
            if (Input.GetMouseButtonDown(0) && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
            {
                return true;
            }
            return false;
        }
        protected override bool isTouch()
        {
            bool flag = base.isTouch();
            // Touch is accepted only when input is not blocked and steps remain this turn.
            return (!(mapManager.GOParams.isInputBlock) && flag && TurnMoveCount < mapManager.GOParams.PlayerMoveRange);
        }

        protected override bool isTouchEnd()
        {
            bool flag = base.isTouchEnd();
            return (!(mapManager.GOParams.isInputBlock) && flag && TurnMoveCount < mapManager.GOParams.PlayerMoveRange);
        }

        bool Attack(GOMapPiece piece)
        {
            // Attacking needs more than 5 HP. On false the caller shows the unable-to-attack UI
            // instead.
            if (mapManager.GOParams.HpNow <= 5) return false;
            MapSoundManager.Play("se_evolve_eff2");
            mapManager.GOCamera.SetTarget(piece.MapObject.gameObject.transform);
            ((GOEnemy)piece.MapObject).EncountPlayer();
            mapManager.GOParams.isInputBlock = true;
            return true;
        }

        protected override bool InputMove(KeyCode keyCode, Point point)
        {
            MapSoundManager.Play("se_forcebattle_switch");
            moveSequence = MoveSequence.Moving;
            bool flag = false;
            string key = point.x + "_" + point.y;

            // A step onto any map object stops the route so CompleteMove can handle what is there.
            flag = mapManager.Map.isExistMapObject(point);

            // The step that uses the last unit of range also stops. Example: range 3 with 2 steps
            // taken gives (2+1)%3 = 0, so this step is a stop.
            if (((TurnMoveCount + 1) % mapManager.GOParams.PlayerMoveRange) == 0)
            {
                flag = true;
            }

            Obj.CompleteMoveParams promise = new Obj.CompleteMoveParams(point, flag);
            // The shared moveTable is copied so that each step adds its own completion parameters
            // and direction.
            Hashtable ht = new Hashtable(moveTable);
            ht.Add("oncompleteparams", promise);


            string animationKey = string.Empty;
            // Grid +x maps to world +x ("Right"), and grid +y maps to world -z ("Down"). Each step
            // moves one PIECE_SIZE.
            switch (keyCode)
            {
                case KeyCode.A:
                    {
                        ht.Add("x", Map<GOManager>.PIECE_SIZE);
                        animationKey = "Right";
                        break;

                    }
                case KeyCode.W:
                    {
                        ht.Add("z", Map<GOManager>.PIECE_SIZE);
                        animationKey = "Up";
                        break;
                    }
                case KeyCode.S:
                    {
                        ht.Add("z", -Map<GOManager>.PIECE_SIZE);
                        animationKey = "Down";
                        break;
                    }
                case KeyCode.D:
                    {
                        ht.Add("x", -Map<GOManager>.PIECE_SIZE);
                        animationKey = "Left";
                        break;
                    }

            }
            iTween.MoveBy(gameObject, ht);
            // Rebind resets the animator so the walk animation restarts for each step.
            animator.Rebind();
            animator.Play(animationKey);

            // True means this step stops the route; the route loop exits once it is returned.
            return flag;
        }

        /// <summary>
        /// Walks the route one piece at a time. Before each step it stops at a goal piece, when HP
        /// cannot pay for another step, at the end of the route, or before an enemy, which it
        /// attacks if HP allows. Otherwise it converts the grid difference to a key for InputMove
        /// and waits for CompleteMove to change moveSequence.
        /// </summary>
        protected override IEnumerator MoveByRouteArrayExecute(Piece[] routePieceArray)
        {
            int i = 0;
            while (i < routePieceArray.Length)
            {

                if (routePieceArray[i].PieceTypeParam == Piece.PieceType.Goal)
                {
                    moveSequence = MoveSequence.None;
                    TurnEnd();
                    Debug.Log("GOAL!!");
                    break;
                }
                if (mapManager.GOParams.HpNow - mapManager.GOParams.HpPlayNum <= 0)
                {
                    Debug.Log("HP is not enough");
                    mapManager.GOUiManager.ExaustHp();
                    break;
                }
                if (i + 1 >= routePieceArray.Length)
                {
                    moveSequence = MoveSequence.None;
                    // Reaching the last piece while already standing on it means the route was
                    // zero length or is finished, so only the utility button is re-enabled.
                    if (point == routePieceArray[i].Point)
                    {
                        moveSequence = MoveSequence.None;
                        mapManager.GOUiManager.SetAvailableUtitlityButton(true);
                        break;
                    }
                    if (routePieceArray[i].AstarData.Parent == null)
                    {
                        CursorUpdate();
                    }

                    break;
                }

                if (routePieceArray[i + 1].MapObject != null && routePieceArray[i + 1].MapObject.MapObjectParamsData == Obj.MapObjectParams.Enemy)
                {
                    moveSequence = MoveSequence.None;
                    Debug.Log("ENEM BREAK!!");
                    if (!Attack((GOMapPiece)routePieceArray[i + 1]))
                    {
                        if (mapCardCursor != null)
                        {
                            mapCardCursor.Show();
                        }
                        mapManager.GOUiManager.UnableAttack();
                        mapManager.GOUiManager.SetAvailableUtitlityButton(true);
                    }
                    break;
                }
                // Adjacent route pieces differ by one unit on a single axis. Example: (3,4) to
                // (3,5) gives y=1, so S, a downward move.
                Point tempPoint = routePieceArray[i + 1].Point - routePieceArray[i].Point;
                KeyCode tempKeyCode = KeyCode.A;
                if (tempPoint.x == 1)
                {
                    tempKeyCode = KeyCode.A;
                }
                else if (tempPoint.x == -1)
                {
                    tempKeyCode = KeyCode.D;
                }
                else if (tempPoint.y == 1)
                {
                    tempKeyCode = KeyCode.S;
                }
                else if (tempPoint.y == -1)
                {
                    tempKeyCode = KeyCode.W;
                }
                if (InputMove(tempKeyCode, routePieceArray[i + 1].Point))
                {
                    Debug.Log("isMoveStop true");
                    //止まったら終わり
                    yield break;
                }
                // CompleteMove sets moveSequence to None or MoveToNext when the tween ends, and
                // that releases this wait.
                while (moveSequence == MoveSequence.Moving)
                {
                    yield return 0;
                }
                i++;

            }
        }

        public void UpdateCommunicate(Dictionary<string, string> wwwDic)
        {
            //バトルの直後呼ばれたら現在のパラメーターで更新	
            if (wwwDic.ContainsKey("hp_now"))
            {
                // Each stat is updated only when its key is present, so a partial response leaves
                // the other values unchanged.
                mapManager.GOParams.HpNow = Convert.ToInt32(wwwDic["hp_now"].ToString());
            }
            if (wwwDic.ContainsKey("hp_max"))
            {
                mapManager.GOParams.HpMax = Convert.ToInt32(wwwDic["hp_max"].ToString());
            }

            if (wwwDic.ContainsKey("ep_now"))
            {
                mapManager.GOParams.EpNow = Convert.ToInt32(wwwDic["ep_now"].ToString());
            }
            if (wwwDic.ContainsKey("ep_max"))
            {
                mapManager.GOParams.EpMax = Convert.ToInt32(wwwDic["ep_max"].ToString());
            }

            if (wwwDic.ContainsKey("bp_now"))
            {
                mapManager.GOParams.BpNow = Convert.ToInt32(wwwDic["bp_now"].ToString());
            }
            if (wwwDic.ContainsKey("bp_max"))
            {
                mapManager.GOParams.BpMax = Convert.ToInt32(wwwDic["bp_max"].ToString());
            }

            if (wwwDic.ContainsKey("exp_now"))
            {
                mapManager.GOParams.ExpNow = Convert.ToInt64(wwwDic["exp_now"].ToString());
            }
            if (wwwDic.ContainsKey("exp_max"))
            {
                long tempExp = Convert.ToInt64(wwwDic["exp_max"].ToString());
                // Level-up is shown only when the new exp threshold is larger, so a repeated or
                // lower value changes nothing.
                if (tempExp > mapManager.GOParams.ExpMax)
                {
                    mapManager.GOUiManager.LevelUp();
                    mapManager.GOParams.ExpMax = tempExp;

                }
            }

            if (wwwDic.ContainsKey("player_position_x") && wwwDic.ContainsKey("player_position_y"))
            {
                // The piece moves to the server's position by snapping its transform to that
                // piece. Without both coordinates the grid point falls back to (0,0) and the
                // transform is left as it is.
                point = new Point(Convert.ToInt32(wwwDic["player_position_x"].ToString()), Convert.ToInt32(wwwDic["player_position_y"].ToString()));
                MapPiece<GOManager> tempPiece = mapManager.Map.GetMapPiece(point);
                if (tempPiece != null)
                {
                    transform.position = tempPiece.transform.localPosition;
                }
                MiniMapObj.SetActive(true);
            }
            else
            {
                point = new Point(0, 0);
            }

            //バックアップデータ
            string pointKey = point.x + "_" + point.y;
            // The card image is restored from the saved ally index at the updated position.
            if (wwwDic.ContainsKey("map_ally" + pointKey))
            {
                Index = Convert.ToInt32(wwwDic["map_ally" + pointKey].ToString());
                LoadCardImage("card_ms[" + Index + "]");
            }

        }
        public void MovePointClear()
        {
            // Restarts the recorded path with only the current position.
            movePoint.Clear();
            movePoint.Add(point);
        }

        public List<Card> SearchAround()
        {
            GOMapPiece[,] pieceArray = (GOMapPiece[,])mapManager.GOMap.GetMapPieceArray();
            List<Card> list = new List<Card>();

            foreach (Point aroundP in aroundPoint)
            {
                Point tempPoint = point + aroundP;
                // The grid bounds and the enemy type are checked before the piece is read. Enemies
                // that are invisible are skipped, so an empty list means no attack is possible.
                if (tempPoint.x > 0 && tempPoint.y > 0
                    && pieceArray.GetLength(0) > tempPoint.x && pieceArray.GetLength(1) > tempPoint.y
                    && pieceArray[tempPoint.x, tempPoint.y] != null 
					&& pieceArray [tempPoint.x, tempPoint.y].MapObject != null && pieceArray [tempPoint.x, tempPoint.y].MapObject.MapObjectParamsData == Obj.MapObjectParams.Enemy)
                {
                    Debug.Log("AROUND " + tempPoint.x + "_" + tempPoint.y);
                    if (pieceArray[tempPoint.x, tempPoint.y].MapObject.IsInvisible)
                    {
                        continue;
                    }
                    list.Add(pieceArray[tempPoint.x, tempPoint.y].MapObject);
                }
            }
            return list;
        }

        public void UpdateHp()
        {
            // The HP ratio sets the bar's X scale. Example: 30 of 120 HP gives 0.25.
            float scale = (float)mapManager.GOParams.HpNow / (float)mapManager.GOParams.HpMax;
            if (hpBar != null)
            {
                hpBar.localScale = new Vector3(scale, 1, 1);
            }
        }

        public void RecoverHp(int hp)
        {
            Debug.Log("<color=lime>RECOVER HP </color>" + hp);
            mapManager.GOParams.HpNow += hp;
            // Healing is capped at HpMax, so 20 HP healed at 110 of 120 HP ends at 120.
            mapManager.GOParams.HpNow = Mathf.Min(mapManager.GOParams.HpMax, mapManager.GOParams.HpNow);
            mapManager.GOUiManager.UpdateDisplay(false);
            UpdateHp();
        }
        public void ExceedHp(int hp)
        {
            // Only the maximum rises. Current HP stays as it is, so the bar ratio drops.
            mapManager.GOParams.HpMax += hp;
            mapManager.GOUiManager.UpdateDisplay(false);
            UpdateHp();
        }


        public override void Recover(int hp)
        {
            // Sets HP to the given value, not adding to it, then ends the turn once the "Recover"
            // animation finishes.
            mapManager.GOParams.HpNow = hp;
            mapManager.GOUiManager.UpdateDisplay(false);
            UpdateHp();
            StartCoroutine(MapUtil.WaitAnimation(animator, "Recover", () =>
            {
                mapManager.GOTurnManager.EndTurn();
            }));
        }

        public override void Damage(int hp)
        {
            // HP is set to the given value. Once the damage animation finishes, a value of 0 or
            // less also plays "Hide" and deactivates the player before the turn ends.
            mapManager.GOParams.HpNow = hp;
            mapManager.GOUiManager.UpdateDisplay(false);
            UpdateHp();
            StartCoroutine(MapUtil.WaitAnimation(animator, "Damage", () =>
            {
                if (hp <= 0)
                {
                    Debug.Log(name + " DEAD" + Time.timeSinceLevelLoad);
                    StartCoroutine(MapUtil.WaitAnimation(animator, "Hide", () =>
                    {
                        Debug.Log(name + " HIDE" + Time.timeSinceLevelLoad);
                        gameObject.SetActive(false);
                        mapManager.GOTurnManager.EndTurn();
                    }));
                }
                else
                {
                    mapManager.GOTurnManager.EndTurn();
                }

            }));
        }

        public override void Disappear()
        {
            // The turn only ends after the hide animation finishes and the player is deactivated.
            mapManager.GOUiManager.UpdateDisplay(false);
            StartCoroutine(MapUtil.WaitAnimation(animator, "Hide", () =>
            {
                gameObject.SetActive(false);
                mapManager.GOTurnManager.EndTurn();
            }));
        }

        /// <summary>
        /// Shows or hides the cursor and the move area, and unblocks or blocks input to match.
        /// </summary>
        public void RecoverToggle(bool flag)
        {
            if (flag)
            {
                mapCardCursor.Show();
                movableArea.Show();
                mapManager.GOParams.isInputBlock = false;
            }
            else
            {
                mapCardCursor.Hide();
                movableArea.Hide();
                mapManager.GOParams.isInputBlock = true;
            }
        }
    }
}
