/*
 * Runs one enemy card on the map. Initialize fills its stats either from the shared variable
 * dictionary or from a communication dictionary, draws hp pips and one action pip per step of
 * MoveRange, and shows the card only on a visible piece. Moves follow a route from GOPathFinding
 * or go one tile at a time through an iTween whose completion calls CompleteMove, which rewrites
 * piece references, ObjDic and the minimap and spends an action pip. A card the enemy steps onto
 * is kept in OverlapObj and put back when the enemy leaves or is removed. Damage, Recover, death
 * and Disappear each end the turn once their animation finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.GalacticOperations
{
    public class GOEnemy : MapCard<GOManager>
    {
        /// <summary>
        /// This prefab is loaded once per action pip in Initialize.
        /// </summary>
        protected static string actionBitPrefabPath = "Prefab/QuestMap/GalacticOperations/ActionBit";

        /// <summary>
        /// Each enemy adds and initializes its own path finder in Initialize, and Move asks it for
        /// a route.
        /// </summary>
        protected GOPathFinding goPathFinding;
        /// <summary>
        /// Current hp. UpdateHp lights this many hp pips and starts the Death sequence at 0 or
        /// less.
        /// </summary>
        [SerializeField]
        int hp;
        /// <summary>
        /// Read from the _life_max key when that key is present.
        /// </summary>
        [SerializeField]
        int hpMax;
        public string EncountComment; // エンカウント時のセリフ
        public string LoseComment; // ゲームオーバー時のセリフ
        /// <summary>
        /// Also sets how many action pips Initialize creates and how many PlayerTurnStart relights.
        /// </summary>
        public int MoveRange; // 行動可能歩数

        /// <summary>
        /// Pip i sits at x = 2.3 - i * 0.8, so MoveRange 3 gives x values of 2.3, 1.5 and 0.7.
        /// </summary>
        protected static float actionBitPositionBase = 2.3f;
        protected static float actionBitPositionRatio = 0.8f;

        /// <summary>
        /// These are the "Hp" and "Action" children of obj, and their child counts cap how many
        /// pips UpdateHp and PlayerTurnStart can light.
        /// </summary>
        Transform hpBitParent;
        Transform actionBitParent;
        /// <summary>
        /// Index of the next action pip that CompleteMove turns off; PlayerTurnStart resets it to
        /// 0.
        /// </summary>
        int actionCount;
        /// <summary>
        /// Set once a Death sequence starts or Disappear begins, so later hp updates start no
        /// second Death sequence.
        /// </summary>
        bool isDying;

        #region // 重ね合わせるカード //

        /// <summary>
        /// The card that was on the piece this enemy now stands on. It goes back onto its piece
        /// when the enemy leaves or is removed.
        /// </summary>
        public MapCard<GOManager> OverlapObj;
        /// <summary>
        /// A value of (-1,-1) means no card is covered.
        /// </summary>
        public MapUtil.Point OverlapPoint;

        #endregion

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="mapManager">マップマネージャー・一覧の参照を取得するのに使用</param>
        /// <param name="x">x座標</param>
        /// <param name="y">y座標</param>
        public void Initialize(GOManager mapManager, int x, int y,
            Dictionary<string, string> wwwDic = null, bool isApplyIndex = true)
        {
            // The base setup registers the card as an Enemy map object at (x, y).
            base.Initialize(mapManager, x, y, MapObjectParams.Enemy);
            transform.localPosition += positionOffset;

            CameraTarget = transform.FindChild("CameraTarget");

            goPathFinding = gameObject.AddComponent<GOPathFinding>();
            goPathFinding.Initialize(mapManager, this);

            // With no dictionary, the shared variables are read. A given dictionary is a
            // communication payload, and isApplyIndex false keeps an Index the caller set
            // beforehand.
            if (wwwDic == null)
            { // 変数を解析
                Parse();
            }
            else
            { // 通信時変数を解析
                ParseAppear(wwwDic, isApplyIndex);
            }

            // hpBitParent must be found before UpdateHp, which runs after parsing so that hp holds
            // the parsed value. An hp of 0 or less here already starts the Death sequence.
            hpBitParent = obj.transform.FindChild("Hp");
            UpdateHp(hp);

            actionCount = 0;
            //行動できる歩数
            actionBitParent = obj.transform.FindChild("Action");
            // One pip is created and lit per step of MoveRange, so MoveRange 0 makes none.
            for (int i = 0; i < MoveRange; i++)
            {
                GameObject actionBitObj;
                actionBitObj = GameObject.Instantiate(Resources.Load(actionBitPrefabPath)) as GameObject;
                actionBitObj.transform.SetParent(actionBitParent);

                actionBitObj.transform.localPosition = new Vector3(actionBitPositionBase - i * actionBitPositionRatio, 0, 0);
                actionBitObj.transform.localRotation = new Quaternion(0, 0, 0, 0);
                actionBitObj.transform.localScale = new Vector3(1, 1, 1);

                actionBitParent.GetChild(i).gameObject.SetActive(true);
            }

            // Both pip rows stay hidden until Show reveals them.
            hpBitParent.gameObject.SetActive(false);
            actionBitParent.gameObject.SetActive(false);
            mapManager.GOMap.MapPieceArray[x, y].SetMiniMap(MapObjectParamsData);

            // Image names carry Index, so Index 7 loads "card_ms[7]".
            LoadCardImage("card_ms[" + Index + "]");
            // ダミー画像を読み込む

            if (IsDummy)
            {
                // Dummy cards load a second image, for example "dummy_card_ms[7]" for Index 7.
                LoadDummyCardImage("dummy_card_ms[" + Index + "]");
            }
            else
            {
                // For other cards no dummy image is loaded, and the flag is set true directly.
                IsLoadDummyImage = true;
            }

            // Every one-tile iTween move built from this table calls CompleteMove on this
            // GameObject when it ends.
            moveTable.Add("oncomplete", "CompleteMove");
            moveTable.Add("oncompletetarget", gameObject);

            // Clears any covered card. The enemy manager assigns OverlapObj only after Initialize
            // returns, because this line would wipe it.
            OverlapObj = null;
            OverlapPoint = new MapUtil.Point(-1, -1);

            // Cards on hidden pieces stay hidden here, and Show also returns early while
            // IsInvisible is set.
            if (mapManager.GOMap.MapPieceArray[x, y].IsVisible)
            {
                Show();
            }

            isInitialized = true;
        }

        /// <summary>
        /// Coroutine that asks the path finder for a route from oldPoint to newPoint and then walks
        /// it with MoveByRouteArray.
        /// </summary>
        public override IEnumerator Move(MapUtil.Point oldPoint, MapUtil.Point newPoint)
        {
            //移動経路作成中は待機
            RoutePieceArray = null;
            // RoutePieceArray was cleared just above so that the wait below does not pick up a
            // route left from an earlier move.
            moveSequence = MoveSequence.Moving;
            goPathFinding.GetPath(oldPoint, newPoint);

            // Yields one frame per pass until RoutePieceArray is filled, logging each frame in
            // which it is still empty.
            while (RoutePieceArray == null)
            {
                Debug.Log("<color=lime>ROUTE IS NULL</color>");
                yield return 0;
            }

            MoveByRouteArray(RoutePieceArray);
            // Cleared again after use so the next Move starts from null.
            RoutePieceArray = null;
        }

        /// <summary>
        /// 変数を解析
        /// </summary>
        protected void Parse()
        {
            // The position key is read first. At (4,6), a "map_enemy4_6" value of "2" sets Index
            // 2, and every later key uses that index, such as "p2_name" and "p2_life". A missing
            // key leaves its field unchanged, and non-numeric text in a numeric key makes
            // Convert.ToInt32 throw FormatException.
            IDictionary dic = mapManager.GOParams.VariableDic;
            var key0 = point.x + "_" + point.y;
            Debug.Log("map_enemy" + key0 + " contains: " + dic.Contains("map_enemy" + key0) + " index :" + Index);
            if (dic.Contains("map_enemy" + key0))
            {
                Index = Convert.ToInt32(dic["map_enemy" + key0].ToString());
            }
            if (dic.Contains("p" + Index + "_name"))
            {
                Name = dic["p" + Index + "_name"].ToString();
            }
            if (dic.Contains("p" + Index + "_lvl"))
            {
                Lvl = dic["p" + Index + "_lvl"].ToString();
            }
            if (dic.Contains("p" + Index + "_cost"))
            {
                Capacity = dic["p" + Index + "_cost"].ToString();
            }
            if (dic.Contains("p" + Index + "_life_max"))
            {
                hpMax = Convert.ToInt32(dic["p" + Index + "_life_max"].ToString());
            }
            if (dic.Contains("p" + Index + "_life"))
            {
                hp = Convert.ToInt32(dic["p" + Index + "_life"].ToString());
            }
            if (dic.Contains("p" + Index + "_move_range"))
            {
                MoveRange = Convert.ToInt32(dic["p" + Index + "_move_range"].ToString());
            }
            if (dic.Contains("p" + Index + "_encount_comment"))
            {
                EncountComment = dic["p" + Index + "_encount_comment"].ToString();
            }
            if (dic.Contains("p" + Index + "_loser_comment"))
            {
                LoseComment = dic["p" + Index + "_loser_comment"].ToString();
            }


            Debug.Log("map_enemy Parse " + key0 + " contains: " + dic.Contains("map_enemy" + key0) + " index :" + Index);

            // A "map_enemy_visible" value for this position sets IsInvisible when it passes
            // MapUtil.CheckKey and is neither "undefined" nor empty. The flag is never cleared
            // here.
            if (MapUtil.CheckKey("map_enemy_visible" + key0) &&
                !dic["map_enemy_visible" + key0].ToString().Equals("undefined") &&
                !dic["map_enemy_visible" + key0].ToString().Equals(string.Empty)
                )
            {
                IsInvisible = true;
            }

            // ダミーとして扱う
            MapUtil.SetParams(ref IsDummy, "enemy_dummy" + Index);
        }

        /// <summary>
        /// 変数を解析
        /// </summary>
        protected void ParseAppear(Dictionary<string, string> wwwDic, bool isApplyIndex)
        {
            //通信時の引数によるロードを作成引数での初期化
            var key0 = point.x + "_" + point.y;
            // With isApplyIndex false the map_enemy key is ignored and the caller's Index stays,
            // so Appear can place a given card at any point.
            if (isApplyIndex && wwwDic.ContainsKey("map_enemy" + key0))
            {
                Index = Convert.ToInt32(wwwDic["map_enemy" + key0].ToString());
            }
            if (wwwDic.ContainsKey("p" + Index + "_name"))
            {
                Name = wwwDic["p" + Index + "_name"].ToString();
            }
            if (wwwDic.ContainsKey("p" + Index + "_lvl"))
            {
                Lvl = wwwDic["p" + Index + "_lvl"].ToString();
            }
            if (wwwDic.ContainsKey("p" + Index + "_cost"))
            {
                Capacity = wwwDic["p" + Index + "_cost"].ToString();
            }
            if (wwwDic.ContainsKey("p" + Index + "_life_max"))
            {
                hpMax = Convert.ToInt32(wwwDic["p" + Index + "_life_max"].ToString());
            }
            if (wwwDic.ContainsKey("p" + Index + "_life"))
            {
                hp = Convert.ToInt32(wwwDic["p" + Index + "_life"].ToString());
            }
            if (wwwDic.ContainsKey("p" + Index + "_move_range"))
            {
                MoveRange = Convert.ToInt32(wwwDic["p" + Index + "_move_range"].ToString());
            }
            if (wwwDic.ContainsKey("p" + Index + "_encount_comment"))
            {
                EncountComment = wwwDic["p" + Index + "_encount_comment"].ToString();
            }
            if (wwwDic.ContainsKey("p" + Index + "_loser_comment"))
            {
                LoseComment = wwwDic["p" + Index + "_loser_comment"].ToString();
            }

            // Unlike Parse, visibility here is keyed by Index, as in "p2_enemy_visible" for Index
            // 2, rather than by position.
            if (
                wwwDic.ContainsKey("p" + Index + "_enemy_visible") &&
                !wwwDic["p" + Index + "_enemy_visible"].ToString().Equals("undefined") &&
                !wwwDic["p" + Index + "_enemy_visible"].ToString().Equals(string.Empty)
                )
            {
                IsInvisible = true;
            }

            // ダミーとして扱う
            string dummyKeyName = "enemy_dummy" + Index;
            // Matching is exact text. "1" or "True" sets IsDummy, while "true" or "0" leave it as
            // it was, and a true flag is never reset here.
            if (wwwDic.ContainsKey(dummyKeyName))
            {
                if (IsDummy == false && wwwDic[dummyKeyName].Equals(1))
                {
                    IsDummy = true;
                }
                if (IsDummy == false && wwwDic[dummyKeyName].Equals("1"))
                {
                    IsDummy = true;
                }
                if (IsDummy == false && wwwDic[dummyKeyName].Equals("True"))
                {
                    IsDummy = true;
                }
            }
        }


        public void Appear()
        {
            //登場エフェクト
            Transform appearEffectTr = transform.FindChild("Locator/AnimationObject/Object/Effect/Appear");
            // Plays the particle system under the Appear effect child of the card's model.
            ParticleSystem particleSystem = appearEffectTr.GetComponent<ParticleSystem>();
            particleSystem.Play();
        }

        /// <summary>
        /// 通信情報で更新
        /// </summary>
        /// <param name="wwwDic"></param>
        public void UpdateCommunicate(Dictionary<string, string> wwwDic)
        {
            IDictionary dic = mapManager.GOParams.VariableDic;
            // Only the name and hp are refreshed, looked up by this card's current Index. UpdateHp
            // then redraws the pips, and an hp of 0 or less starts the Death sequence.
            if (wwwDic.ContainsKey("p" + Index + "_name"))
            {
                Name = wwwDic["p" + Index + "_name"].ToString();
            }
            if (wwwDic.ContainsKey("p" + Index + "_life"))
            {
                hp = Convert.ToInt32(wwwDic["p" + Index + "_life"].ToString());
            }

            UpdateHp(hp);
        }

        public override void Show()
        {
            /* 透明時は返す(ダミーは表示する) */
            if (IsInvisible) return;

            // Otherwise the base Show runs, both pip rows appear and the minimap marks the piece
            // as an enemy.
            base.Show();
            hpBitParent.gameObject.SetActive(true);
            actionBitParent.gameObject.SetActive(true);

            mapManager.Map.GetMapPiece(point).SetMiniMap(MapObjectParams.Enemy);
        }

        public override void EncountPlayer()
        {
            // Hands the UI the card on this enemy's own piece. The cast needs that card to be a
            // GOEnemy, and CompleteMove places this enemy on every piece it reaches.
            mapManager.GOUiManager.EncountEnemy
                ((GOEnemy)mapManager.GOMap.MapPieceArray[point.x, point.y].MapObject);
        }

        protected override bool InputMove(KeyCode keyCode, MapUtil.Point point)
        {
            MapSoundManager.Play("se_forcebattle_switch");

            // Stays Moving until CompleteMove sets it back to None when the tween ends.
            moveSequence = MoveSequence.Moving;
            bool isInputable = false;

            var key = point.x + "_" + point.y;

            var completeParams = new CompleteMoveParams(point, isInputable);
            // The shared moveTable is copied for each move so that oncompleteparams is never added
            // to it twice, since Hashtable.Add throws on a repeated key.
            Hashtable moveParams = new Hashtable(moveTable);
            moveParams.Add("oncompleteparams", completeParams);

            string dirName = string.Empty;

            // Each key moves the card one PIECE_SIZE along one axis with a matching clip: A is +x
            // as "Right", D is -x as "Left", W is +z as "Up" and S is -z as "Down".
            switch (keyCode)
            {
                case KeyCode.A:
                    moveParams.Add("x", Map<GOManager>.PIECE_SIZE);
                    dirName = "Right";
                    break;
                case KeyCode.W:
                    moveParams.Add("z", Map<GOManager>.PIECE_SIZE);
                    dirName = "Up";
                    break;
                case KeyCode.S:
                    moveParams.Add("z", -Map<GOManager>.PIECE_SIZE);
                    dirName = "Down";
                    break;
                case KeyCode.D:
                    moveParams.Add("x", -Map<GOManager>.PIECE_SIZE);
                    dirName = "Left";
                    break;
            }

            iTween.MoveBy(gameObject, moveParams);

            // Rebind resets the animator before the direction clip plays.
            animator.Rebind();
            animator.Play(dirName);

            // The flag returned here, and passed to CompleteMove, is false.
            return isInputable;
        }

        protected override void CompleteMove(CompleteMoveParams param)
        {
            Debug.Log("ENEMY prev: " + point.x + "_" + point.y + " next: " + param.point.x + "_" + param.point.y);
            /* マップの参照を変更 */
            #region //駒の上げ下げ//

            //重なっていた駒がある場合は元の位置に戻す
            if (OverlapObj != null && OverlapPoint != param.point)
            {
                // When leaving a covered card, that card goes back on OverlapPoint and the overlap
                // is cleared. For example, standing on card D at (2,3) and moving to (2,4) puts D
                // back on (2,3).
                Debug.Log("OVERLAP OBJ PUT " + OverlapPoint.x + "_" + OverlapPoint.y + " param : " + param.point.x + "_" + param.point.y);
                mapManager.GOMap.GetMapPiece(OverlapPoint).MapObject = OverlapObj;
                OverlapObj = null;
                OverlapPoint = new MapUtil.Point(-1, -1);
            }
            //自分一人の駒
            else
            {
                // With no covered card, the old piece is simply emptied.
                Debug.Log("OVERLAP OBJ NULL");
                mapManager.GOMap.GetMapPiece(point).MapObject = null;
            }

            //駒が乗っていたら アタッチ
            if (mapManager.GOMap.GetMapPiece(param.point).MapObject != null)
            {
                // A card already on the destination is remembered as the new overlap before this
                // enemy replaces it on that piece.
                Debug.Log("OVERLAP OBJ PICK UP " + mapManager.GOMap.GetMapPiece(param.point).MapObject);
                OverlapObj = mapManager.GOMap.GetMapPiece(param.point).MapObject;
                OverlapPoint = param.point;
            }

            #endregion

            // ObjDic gets the new point before the old point is removed, and the new piece then
            // holds this enemy.
            mapManager.GOEnemyManager.ObjDic[param.point] = mapManager.GOMap.GetMapPiece(param.point);
            mapManager.GOMap.GetMapPiece(param.point).MapObject = this;
            mapManager.GOEnemyManager.ObjDic.Remove(point);

            // The old minimap cell is cleared before point changes, and the new cell is marked
            // after it changes.
            mapManager.GOMap.MapPieceArray[point.x, point.y].SetMiniMap(MapObjectParams.None);


            point = param.point;

            mapManager.GOMap.MapPieceArray[point.x, point.y].SetMiniMap(MapObjectParamsData);

            // Spends one action pip per step. With MoveRange 3, after two steps pips 0 and 1 are
            // off and pip 2 stays lit.
            if (actionBitParent.GetChild(actionCount) != null)
            {
                actionBitParent.GetChild(actionCount).gameObject.SetActive(false);
                actionCount++;
            }
            // Ends the Moving state that InputMove set.
            moveSequence = MoveSequence.None;
        }

        public void PlayerTurnStart()
        {
            // Relights pips from the first one up to the smaller of MoveRange and the number of
            // Action children.
            actionCount = 0;
            for (int i = 0; i < this.MoveRange && i < actionBitParent.childCount; i++)
            {
                actionBitParent.GetChild(i).gameObject.SetActive(true);
            }
        }

        void UpdateHp(int hp)
        {
            Debug.Log("ENEMY HP " + this.hp + " --> " + hp);

            /*Health 更新*/
            this.hp = hp;

            // All hp pips are turned off, then the first hp of them are lit. With 5 pips, hp 3
            // lights pips 0 to 2, and hp 0 or less lights none.
            for (int i = 0; i < hpBitParent.childCount; i++)
            {
                hpBitParent.GetChild(i).gameObject.SetActive(false);
            }

            for (int i = 0; i < hpBitParent.childCount && i < this.hp; i++)
            {
                hpBitParent.GetChild(i).gameObject.SetActive(true);
            }

            // The first time hp reaches 0 or less, the action pips are hidden and the Death clip
            // plays. Afterwards the card leaves ObjDic and its piece, any covered card goes back
            // on that piece, the GameObject is disabled and the turn ends.
            if (hp <= 0 && !isDying)
            {
                isDying = true;
                obj.transform.FindChild("Action").gameObject.SetActive(false);
                StartCoroutine(MapUtil.WaitAnimation(animator, "Death",
                    () =>
                    {
                        Debug.Log(name + " HIDE" + Time.timeSinceLevelLoad);
                        mapManager.GOEnemyManager.ObjDic.Remove(point);
                        mapManager.GOMap.GetMapPiece(point).MapObject = null;

                        #region //ダミーを戻す//
                        if (OverlapObj != null)
                        {
                            mapManager.GOMap.GetMapPiece(point).MapObject = OverlapObj;
                        }
                        #endregion

                        gameObject.SetActive(false);
                        mapManager.GOTurnManager.EndTurn();
                    }
                    , 0.95f));
            }
        }

        public override void Damage(int hp)
        {
            // UpdateHp already starts the Death sequence when hp is 0 or less, so this branch
            // only runs if no Death sequence has started yet.
            UpdateHp(hp);

            if (hp <= 0 && !isDying)
            {
                obj.transform.FindChild("Action").gameObject.SetActive(false);
                StartCoroutine(MapUtil.WaitAnimation(animator, "Death",
                    () =>
                    {
                        Debug.Log(name + " HIDE" + Time.timeSinceLevelLoad);
                        mapManager.GOEnemyManager.ObjDic.Remove(point);
                        mapManager.GOMap.GetMapPiece(point).MapObject = null;

                        #region //ダミーを戻す//
                        if (OverlapObj != null)
                        {
                            mapManager.GOMap.GetMapPiece(point).MapObject = OverlapObj;
                        }
                        #endregion

                        gameObject.SetActive(false);
                        mapManager.GOTurnManager.EndTurn();
                    }
                    , 0.95f));
            }
            else if (hp > 0)
            {
                // A hit that leaves hp above 0 plays Damage and then ends the turn. For hp of 0 or
                // less, the Death sequence started in UpdateHp ends the turn.
                StartCoroutine(MapUtil.WaitAnimation(animator, "Damage",
                    () =>
                    {
                        mapManager.GOTurnManager.EndTurn();
                    }
                    , 0.95f));
            }
        }

        public override void Recover(int hp)
        {
            // hp is set and drawn first, and the turn ends after the Recover clip.
            UpdateHp(hp);

            StartCoroutine(MapUtil.WaitAnimation(animator, "Recover",
                    () =>
                    {
                        mapManager.GOTurnManager.EndTurn();
                    }
                    , 0.95f));
        }

        /// <summary>
        /// 消滅
        /// </summary>
        public override void Disappear()
        {
            // Marked as dying first, so UpdateHp(0) starts no Death sequence and only the Hide
            // sequence below removes the piece and ends the turn.
            isDying = true;
            UpdateHp(0);

            // The action pips are hidden and the Hide clip plays. When it ends, the card is
            // removed from ObjDic and its piece, any covered card is put back, the GameObject is
            // disabled and the turn ends.
            obj.transform.FindChild("Action").gameObject.SetActive(false);
            StartCoroutine(MapUtil.WaitAnimation(animator, "Hide",
                () =>
                {
                    mapManager.GOEnemyManager.ObjDic.Remove(point);
                    mapManager.GOMap.GetMapPiece(point).MapObject = null;

                    #region //ダミーを戻す//
                    if (OverlapObj != null)
                    {
                        mapManager.GOMap.GetMapPiece(point).MapObject = OverlapObj;
                    }
                    #endregion

                    gameObject.SetActive(false);
                    mapManager.GOTurnManager.EndTurn();
                }
                , 0.95f));
        }
    }
}
