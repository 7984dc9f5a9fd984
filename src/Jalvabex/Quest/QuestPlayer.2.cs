/*
 * Runs the player's side of a quest card battle: a fixed-size hand is filled from the deck, and
 * one hand card at a time is moved onto a stage row, either by dragging it with the mouse or by a
 * random pick in auto mode. Awake caches the anchor positions and clears the selection. The Start
 * coroutine builds one row highlight per stage row, waits for the base Start, then builds one card
 * back per hand slot and measures the screen and world limits used for dragging. Update runs only
 * while initialized, playing and unpaused. Each frame it refreshes the hand, draws a card,
 * selects, places the chosen card through selectedCardHandIndex and selectedCardRow (-1 means
 * none), and regenerates cost. Life and cost changes are also pushed to QuestUIManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVABEX.App;

namespace JALVABEX.Quest
{
	public class QuestPlayer : QuestCharacter
	{
		/// <summary>
		/// Resources path of the row highlight prefab that Start instantiates once for each stage
		/// row.
		/// </summary>
		const string RESOURCE_AREA = "Prefab/Quest/Select";
		
		[SerializeField]
		private Camera camera;
		
		/// <summary>
		/// World height above the stage anchor at column 0, row 0, which getScreenEdgePosition uses
		/// as the top limit for dragging a card.
		/// </summary>
		[SerializeField]
		private float height = 100;
		public float Height {
			get {
				return height;
			}
		}

		[SerializeField]
		private Transform transformAnchorHandMin;

		[SerializeField]
		private Transform transformAnchorHandMax;

		/// <summary>
		/// onMouseDown shifts the drag origin by noraml times minus this value.
		/// </summary>
		[SerializeField]
		[Tooltip("選択したカードが上がる高さ")]
		private float hoverHeight = 20;

		[SerializeField]
		private float thresholdMouseMoved = 0.01f;

		[SerializeField]
		private Transform transformAnchorDeck;

		/// <summary>
		/// Cached in Awake; hand slots are interpolated between these two points.
		/// </summary>
		private Vector3 positionAnchorHandMin;
		private Vector3 positionAnchorHandMax;
		
		[SerializeField]
		private float timeSecondsDrawingCard = 0.2f;
		/// <summary>
		/// Seconds since the last draw; Update draws only once this reaches timeSecondsDrawingCard,
		/// then resets it to zero.
		/// </summary>
		private float drawingCardElapsedTime;
		
		/// <summary>
		/// Length of the camera quake, and also the starting scale of its amplitude.
		/// </summary>
		[SerializeField]
		private float timeDamageEffect = 1f;
		
		[SerializeField]
		[Range(0f, 10f)]
		private float radiusDamageEffect = 8f;

		/// <summary>
		/// One entry per hand slot; null marks an empty slot.
		/// </summary>
		private QuestCard[] hands;
		public int HandsMax{
			get {
				return handsMax;
			}
			// Replaces the hand with a new, empty array of the given length, so any cards held in
			// the old slots leave the hand.
			set {
				handsMax = value;
				hands = new QuestCard[handsMax];
			}
		}
		/// <summary>
		/// Counts the filled slots; with handsMax 5 and only slots 0 and 3 filled, it returns 2.
		/// </summary>
		public virtual int HandsLeft{
			get {
				int num = 0;
				for(int i=0;i<handsMax;i++){
					if(hands[i] != null){
						num++;
					}
				}
				return num;
			}
		}
		
		/// <summary>
		/// Directions from the deck anchor to each end of the hand, computed once in Awake together
		/// with their distance and the angle between them in radians.
		/// </summary>
		private Vector3 vectorFromDeckToHandMin;
		private Vector3 vectorFromDeckToHandMax;
		private float anchorHandDistance;
		private float anchorHandAngleRad;
		
		[SerializeField]
		private GameObject prefabBack;
		
		/// <summary>
		/// Both are -1 when nothing is chosen. Update places the card once both are set, then
		/// resets both.
		/// </summary>
		private int selectedCardRow;
		private int selectedCardHandIndex;

		/// <summary>
		/// Screen position of the mouse press; the drag moves the card by the mouse's offset from
		/// this point.
		/// </summary>
		private Vector3 mouseOffset;
		
		private int handsMax;
		
		private int rows;
		
		private GameObject[] selects;

		private GameObject[] backs;

		/// <summary>
		/// The getter returns an array built from the Cards list, or null. The setter uses only the
		/// length of the given array and instantiates that many new cards from RESOURCE_CARD at the
		/// deck anchor. The list is recreated only at index 0, so a null or empty array leaves
		/// Cards unchanged.
		/// </summary>
		public override QuestCard[] CardsArray {
			get {
				if(Cards != null){
					return Cards.ToArray();
				}
				return null;
			}
			set {
				if(value != null){
					for(int index=0;index<value.Length;index++){
						if(index==0){
							Cards = new List<QuestCard>();
						}
						GameObject gameObject = Object.Instantiate(Resources.Load<GameObject>(RESOURCE_CARD), Vector3.zero, Quaternion.identity) as GameObject;
						QuestCard card = gameObject.GetComponent<QuestCard>();
						card.Owner = this;
						card.SetTargetPositionImmediately(transformAnchorDeck.position);
						card.SetTargetRotationImmediately(transformAnchorDeck.rotation);
						Cards.Add(card);
					}
				}
			}
		}
		
		private Vector3 initialCameraLocalPosition;
		
		/// <summary>
		/// noraml is a unit vector from the camera pitch; worldViewport is the view's world width
		/// and height on the hand plane; cardOffset is the world point where a drag starts.
		/// </summary>
		private Vector3 noraml;
		private Vector2 worldViewport;
		private Vector3 cardOffset;

		/// <summary>
		/// When DefaultLife is zero or below, the assigned value also becomes the UI's maximum
		/// life.
		/// </summary>
		public override float Life {
			get {
				return base.Life;
			}
			set {
				if(DefaultLife <= 0f){
					QuestUIManager.LifePlayerMax = value;
				}
				base.Life = QuestUIManager.LifePlayer = value;
			}
		}

		public override float CurrentCost {
			get {
				return base.CurrentCost;
			}
			protected set {
				base.CurrentCost = QuestUIManager.Cost = value;
			}
		}

		public override float CostMax {
			get {
				return base.CostMax;
			}
			set {
				base.CostMax = QuestUIManager.CostMax = value;
			}
		}

		public Camera Camera {
			get {
				return camera;
			}
		}
		
		public bool UseAutoMode {
			get;
			set;
		}
		
		public int DestroyCardNum {
			get;
			set;
		}

		/// <summary>
		/// True when paying leaves the cost at zero or above; with CurrentCost 3, a cost-3 card
		/// passes and a cost-3.5 card does not.
		/// </summary>
		private bool canPut(QuestCard card){
			return CurrentCost-card.Cost >= 0f;
		}
		
		#region SelectCard
		
		/// <summary>
		/// Waits until ElapsedTime reaches IntervalTime; Update resets ElapsedTime after each
		/// successful put. It then picks a random affordable slot and a row from DetermineRow. If
		/// nothing is affordable, the selection stays as it was.
		/// </summary>
		private void selectCardAutomatically(){
			if(ElapsedTime < IntervalTime) return;

			List<int> indecies = new List<int>();
			for(int index=0;index<handsMax;index++){
				QuestCard card = hands[index];
				if(card == null || CurrentCost-card.Cost < 0f){
					continue;
				}
				indecies.Add(index);
			}
			
			if(indecies.Count > 0){
				selectedCardRow = DetermineRow();
				selectedCardHandIndex = indecies[Random.Range(0, indecies.Count)];
			}
		}
		
		/// <summary>
		/// The row is cleared every frame, and at most one handler runs, checked in the order
		/// press, hold, release. While a card is held, its back stays shown and each row is
		/// highlighted if its column-0 cell is empty and Stage.CanPut accepts the card.
		/// </summary>
		private void selectCardByUser(){
			selectedCardRow = -1;
			
			bool down = onMouseDown();
			bool mouse = down ? false : onMouse();
			bool up = down || mouse ? false : onMouseUp();

			if(selectedCardHandIndex >= 0){
				backs[selectedCardHandIndex].SetActive(true && Controller.Header == Controller.HeaderType.Normal);
				for(int row=0;row<rows;row++){
					selects[row].SetActive(Stage.GetCard(0, row)==null && Stage.CanPut(hands[selectedCardHandIndex], row));
				}
			}
		}
		
		/// <summary>
		/// Returns true whenever the button went down with nothing selected, even if the ray hits
		/// no hand card, so hold and release are skipped on that frame. On a hit, it stores the
		/// slot and drag origin, previews the cost in the UI and plays the select sound.
		/// </summary>
		private bool onMouseDown(){
			if(!Input.GetMouseButtonDown(0) || selectedCardHandIndex >= 0){
				return false;
			}
			
			RaycastHit hit;
			Ray ray = Camera.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray, out hit)){
				QuestCard card = hit.collider.transform.GetComponent<QuestCard>();
				int index = getHandIndexOf(card);
				if(index >= 0 && canPut(card)){
					selectedCardHandIndex = index;
					cardOffset = hit.point + (noraml*-hoverHeight);
					mouseOffset = Input.mousePosition;

					QuestUIManager.CostDiminution = card.Cost;
					QuestUIManager.Puttable = card.Cost <= CurrentCost;
					DNSound.PlayWithName(QuestSound.LABEL_PLAYER_CARD_SELECT, -1, 100, false, false);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Clamps the mouse between the hand ends horizontally and between the hand and the top
		/// limit vertically. It then converts pixels to world units; for example, with Screen.width
		/// 1000 and worldViewport.x 20, a 50-pixel move gives 1 unit. Vertical movement follows the
		/// tilted plane through noraml.
		/// </summary>
		private bool onMouse(){
			if(!Input.GetMouseButton(0) || selectedCardHandIndex < 0){
				return false;
			}
			
			QuestCard selectedCard = hands[selectedCardHandIndex];

			Vector3 limit = new Vector3(Mathf.Clamp(Input.mousePosition.x, screenEdge[0].x, screenEdge[1].x),
			                            Mathf.Clamp(Input.mousePosition.y, screenEdge[0].y, screenEdge[2].y));
			
			Vector3 diff = limit - mouseOffset;
			Vector2 clampedDiff = new Vector2(diff.x * worldViewport.x / Screen.width, diff.y * worldViewport.y / Screen.height);
			selectedCard.SetTargetPosition(new Vector3(cardOffset.x + clampedDiff.x,
			                                           cardOffset.y + noraml.z*clampedDiff.y,
			                                           cardOffset.z - noraml.y*clampedDiff.y));
			
			// Once the card reaches stage height, the nearest row is highlighted.
			if(putCard(selectedCard)){
				int row = getNearestRow(selectedCard);
				setSelectOn(true, row);
			}
			
			return true;
		}
		
		/// <summary>
		/// Releasing the card at stage height hands the nearest row to Update for placement;
		/// otherwise the card returns to its slot and the selection is cleared. The UI cost preview
		/// is reset in both cases.
		/// </summary>
		private bool onMouseUp(){
			if(!Input.GetMouseButtonUp(0) || selectedCardHandIndex < 0){
				return false;
			}
			
			QuestCard selectedCard = hands[selectedCardHandIndex];
			
			if(putCard(selectedCard)){
				selectedCardRow = getNearestRow(selectedCard);
			}
			else{
				selectedCard.SetTargetPosition(getHandPosition(selectedCardHandIndex));
				selectedCardHandIndex = -1;
			}

			QuestUIManager.CostDiminution = 0f;
			QuestUIManager.Puttable = true;
			
			return true;
		}
		
		/// <summary>
		/// True when the card is at or above the height of the stage anchor at column 0, row 0.
		/// </summary>
		private bool putCard(QuestCard card){
			return card.transform.position.y >= Stage.GetAnchorPosition(0,0).y;
		}
		
		/// <summary>
		/// Spreads the slots evenly; with HandsMax 5, index 2 gives t 0.5, the midpoint between the
		/// anchors.
		/// </summary>
		private Vector3 getHandPosition(int index){
			return Vector3.Lerp(positionAnchorHandMin, positionAnchorHandMax, (float)index/(float)(HandsMax-1));
		}
		
		/// <summary>
		/// Sets the shader's _IsOn through a property block and ignores rows that are out of range.
		/// Update turns every row off each frame, and onMouse turns one back on.
		/// </summary>
		private void setSelectOn(bool isOn, int row){
			if(row < 0 || row >= rows){
				return;
			}
			
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			selects[row].renderer.GetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock.SetFloat("_IsOn", isOn ? 1f : 0f);
			selects[row].renderer.SetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock.Clear();
		}
		
		/// <summary>
		/// Measures to each row's column-0 anchor; on a tie the lower row wins, and the result is 0
		/// when there are no rows.
		/// </summary>
		private int getNearestRow(QuestCard card){
			float distance = float.MaxValue;
			int row = 0;
			for(int index=0;index<rows;index++){
				Vector3 position = Stage.GetAnchorPosition(0,index);
				float calcd = Vector3.Distance(position, card.transform.position);
                if (calcd < distance)
                {
					distance = calcd;
					row = index;
				}
			}
			return row;
		}
		/// <summary>
		/// First slot holding the card, or -1 if the card is absent or there is no hand array.
		/// </summary>
		private int getHandIndexOf(QuestCard card){
			int index = -1;
			if(hands != null)
				for(int i=0;i<handsMax;i++){
					if(hands[i] == card){
						index = i;
						return index;
					}
				}
			return index;
		}

		/// <summary>
		/// First empty slot, or -1 when the hand is full.
		/// </summary>
		private int getNextVacantHand(){
			int index = -1;
			for(int i=0;i<handsMax;i++){
				if(hands[i] == null){
					index = i;
					break;
				}
			}
			return index;
		}

		#endregion

		/// <summary>
		/// Makes a plane through the hand's min anchor, facing noraml, and casts the bottom-left,
		/// bottom-right and top-left viewport rays onto it. The distances between the hit points
		/// give the visible width and height. If any ray misses, worldViewport keeps its previous
		/// value.
		/// </summary>
		private void getWorldViewport(){
			float rad = camera.transform.eulerAngles.x*Mathf.Deg2Rad;
			noraml = new Vector3(0f,-Mathf.Sin(rad),Mathf.Cos(rad));
			
			float[] floats = new float[3];
			
			Ray[] rays = new Ray[3];
			rays[0] = camera.ViewportPointToRay(Vector3.zero);
			rays[1] = camera.ViewportPointToRay(Vector3.right);
			rays[2] = camera.ViewportPointToRay(Vector3.up);
			
			Plane plane = new Plane(noraml, positionAnchorHandMin);
			if(plane.Raycast(rays[0], out floats[0])
			   && plane.Raycast(rays[1], out floats[1])
			   && plane.Raycast(rays[2], out floats[2])){
				
				Vector3[] vectors = new Vector3[3];
				vectors[0] = rays[0].GetPoint(floats[0]);
				vectors[1] = rays[1].GetPoint(floats[1]);
				vectors[2] = rays[2].GetPoint(floats[2]);
				worldViewport = new Vector2(Vector3.Magnitude(vectors[1] - vectors[0]), Vector3.Magnitude(vectors[2] - vectors[0]));
			}
		}
		
		/// <summary>
		/// Screen positions of the hand's min end, its max end, and the point height above the
		/// stage anchor; filled once in Start.
		/// </summary>
		private Vector3[] screenEdge = new Vector3[3];
		private void getScreenEdgePosition(){
			screenEdge[0] = camera.WorldToScreenPoint(positionAnchorHandMin);
			screenEdge[1] = camera.WorldToScreenPoint(positionAnchorHandMax);
			screenEdge[2] = camera.WorldToScreenPoint(Stage.GetAnchorPosition(0,0) + Vector3.up * height);
		}

		/// <summary>
		/// Offsets are scaled by the time left, so the shake fades linearly. With timeDamageEffect
		/// 1 and 0.75 seconds elapsed, the scale is 0.25, so a radius of 8 gives at most 2. Paused
		/// frames do not advance the time, and the camera is restored at the end.
		/// </summary>
		private IEnumerator quakeCamera(){
			float elapsedTime = 0f;
			while(elapsedTime < timeDamageEffect){
				if(QuestManager.Pause){
					yield return null;
					continue;
				}

				float randomPosX = Random.Range(-radiusDamageEffect, radiusDamageEffect);
				float randomPosY = Random.Range(-radiusDamageEffect, radiusDamageEffect);
				float randomPosZ = Random.Range(-radiusDamageEffect, radiusDamageEffect);
				camera.transform.localPosition = new Vector3(randomPosX, randomPosY, randomPosZ)*(timeDamageEffect - elapsedTime) + initialCameraLocalPosition;
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			camera.transform.localPosition = initialCameraLocalPosition;
		}

		/// <summary>
		/// Stops and restarts by method name, so a new hit restarts the shake instead of stacking a
		/// second one.
		/// </summary>
		public void Quake(){
			string name = new System.Func<IEnumerator>(quakeCamera).Method.Name;
			StopCoroutine(name);
			StartCoroutine(name);
		}
		
		#region MonoBehaviour

		void Awake(){
			base.Awake();

			positionAnchorHandMin = transformAnchorHandMin.position;
			positionAnchorHandMax = transformAnchorHandMax.position;
			
			anchorHandDistance = Vector3.Distance(positionAnchorHandMin, positionAnchorHandMax);
			
			vectorFromDeckToHandMin = positionAnchorHandMin - transformAnchorDeck.position;
			vectorFromDeckToHandMax = positionAnchorHandMax - transformAnchorDeck.position;
			anchorHandAngleRad = Vector3.Angle(vectorFromDeckToHandMin, vectorFromDeckToHandMax) * Mathf.Deg2Rad;
			
			UseAutoMode = false;
			
			drawingCardElapsedTime = 0f;
			
			selectedCardRow = -1;
			selectedCardHandIndex = -1;
			
			initialCameraLocalPosition = camera.transform.localPosition;

			DestroyCardNum = 0;
		}
		
		/// <summary>
		/// Row highlights are built before the base Start. Backs are built after it, sized by
		/// HandsMax at that moment, and each gets a random _Seed. The screen edges and viewport are
		/// measured last.
		/// </summary>
		private IEnumerator Start () {
			rows = QuestManager.Stage.Rows;
			selects = new GameObject[rows];
			for(int i=0;i<rows;i++){
				selects[i] = Object.Instantiate(Resources.Load<GameObject>(RESOURCE_AREA), Vector3.zero, Quaternion.identity) as GameObject;
				selects[i].transform.position = QuestManager.Stage.GetAnchorPosition(0, i);
				selects[i].SetActive(false);
			}

			yield return StartCoroutine (base.Start ());

			backs = new GameObject[HandsMax];
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			for(int i=0;i<HandsMax;i++){
				backs[i] = Object.Instantiate(prefabBack, Vector3.zero, Quaternion.identity) as GameObject;
				backs[i].renderer.GetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.SetFloat("_Seed", Random.Range(0f, 100f));
				backs[i].renderer.SetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.Clear();
				backs[i].SetActive(false);
			}
			
			getScreenEdgePosition();
			getWorldViewport();
		}
		
		private void Update () {
			if(!IsInitialized) return;
			if(QuestManager.GameState != QuestManager.GameStateType.Playing) return;
			if(QuestManager.Pause) return;


			// Every highlight is cleared each frame; selectCardByUser and onMouse turn on the ones
			// that apply.
			for(int row=0;row<rows;row++){
				selects[row].SetActive(false);
				setSelectOn(false, row);
			}
			
			// Records the first empty slot as the target for the next draw, and hides the backs of
			// empty slots.
			int index = -1;
			for(int i=0;i<handsMax;i++){
				QuestCard card = hands[i];
				if(card == null){
					if(index < 0){
						index = i;
					}
					backs[i].SetActive(false);
					continue;
				}
				card.CostVisible = true;

				if(canPut(card)){
					if(!card.IsPlayingCardAnimationOf("PossessedByPlayer")){
						card.PlayCardAnimation("PossessedByPlayer");
					}
				}
				else {
					if(!card.IsPlayingCardAnimationOf("PossessedByPlayerButCantPut")){
						card.PlayCardAnimation("PossessedByPlayerButCantPut");
					}
				}
				
				// A back shows only in manual mode, for an affordable card, with nothing selected
				// and the header at Normal. When first shown on a card, it is parented to it,
				// placed at the card body and pushed one unit along its local forward.
				backs[i].SetActive(!UseAutoMode && canPut(card) && selectedCardHandIndex < 0 && Controller.Header == Controller.HeaderType.Normal);
				if(backs[i].activeSelf && backs[i].transform.parent != card.transform){
					backs[i].transform.SetParent(card.transform);
					backs[i].transform.rotation = card.transform.rotation;
					backs[i].transform.position = card.PositionCardBody;
					backs[i].transform.localPosition += Vector3.forward;
				}
			}
			
			// Draws only when a slot is free, the deck is not empty and the draw interval has
			// passed. The card starts hidden at the deck anchor, then moves to its slot and turns
			// to match the camera's rotation.
			if(index >= 0 && Deck != null && Deck.Count > 0 && drawingCardElapsedTime >= timeSecondsDrawingCard){
				QuestCard card = DrawCard();
				if(card != null){
					drawingCardElapsedTime = 0f;
					card.PlayCardAnimation("Invisible");
					card.SetTargetPositionImmediately(transformAnchorDeck.position);
					card.SetTargetRotationImmediately(transformAnchorDeck.rotation);
					
					card.SetTargetPosition(getHandPosition(index));
					card.SetTargetRotation(camera.transform.rotation);
					hands[index] = card;
					DNSound.PlayWithName(QuestSound.LABEL_PLAYER_CARD_INHAND, -1, 100, false, false);
				}
			}
			
			if(UseAutoMode){
				selectCardAutomatically();
			}
			else {
				selectCardByUser();
			}


			// A successful put resets the auto interval, pays the cost, plays an animation by card
			// type and frees the slot. A failed put sends the card back to its slot. Either way,
			// the selection is cleared.
			if(selectedCardRow >= 0 && selectedCardHandIndex >= 0){
				QuestCard selectedCard = hands[selectedCardHandIndex];
				if(Stage.Put(selectedCard, selectedCardRow)){
					ElapsedTime = 0f;
					CurrentCost -= selectedCard.Cost;
					selectedCard.CostVisible = false;
					if(selectedCard.IsCharacterCard || selectedCard.IsStackCard){
						selectedCard.PlayCardAnimation("Idle");
					}
					else if(selectedCard.IsVehicleCard){
						selectedCard.PlayCardAnimation("PutVehicle");
					}
					hands[selectedCardHandIndex] = null;
				}
				else {
					selectedCard.SetTargetPosition(getHandPosition(selectedCardHandIndex));
				}
				selectedCardRow = -1;
				selectedCardHandIndex = -1;
			}
		

			// Regenerated cost is capped: with CostMax 10, current cost 9.9, increment 1 and a
			// frame of 0.2, the result 10.1 is clamped to 10.
			CurrentCost = CurrentCost+CostIncrement*Time.deltaTime > CostMax ? CostMax : CurrentCost+CostIncrement*Time.deltaTime;
		

			// The timers advance only on frames that pass the guards above, so pauses and
			// non-playing states do not count.
			ElapsedTime += Time.deltaTime;
			drawingCardElapsedTime += Time.deltaTime;
		}
		
		#endregion
	}
}
