/*
 * The player's side of a quest battle. Each playing frame it refills a fixed-size hand from the
 * deck. The user drags a card onto a stage row, or in auto mode a card is picked at random; the
 * player pays the card's cost, and cost regenerates over time. Start builds one drop marker per
 * stage row and one glow per hand slot, then measures the screen edges and world-space viewport
 * that map mouse drags onto the tilted hand plane. The selection methods fill
 * selectedCardHandIndex and selectedCardRow, and Update places the card once both are
 * non-negative. The Life, cost and cost max setters mirror their values into QuestGameUIManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Quest
{
	public class QuestPlayer : QuestCharacter
	{
		/// <summary>
		/// Resources path of the prefab that Start instantiates once per stage row, at that row's
		/// anchor, as the drop-target marker.
		/// </summary>
		private const string RESOURCE_AREA = "Prefab/Quest/Select";

		[SerializeField]
		private float height = 100f;

		[SerializeField, Tooltip("選択したカードが上がる高さ")]
		private float hoverHeight = 20f;

		[SerializeField]
		private float thresholdMouseMoved = 0.01f;

		[SerializeField]
		private float timeSecondsDrawingCard = 0.2f;

		[SerializeField]
		private new Camera camera = null;

		[SerializeField]
		private float timeDamageEffect = 1f;

		[SerializeField, Range(0f, 10f)]
		private float radiusDamageEffect = 8f;

		[SerializeField]
		private Transform transformAnchorHandMin = null;

		[SerializeField]
		private Transform transformAnchorHandMax = null;

		[SerializeField]
		private Transform transformAnchorDeck = null;

		[SerializeField]
		private GameObject prefabBack = null;

		/// <summary>
		/// Screen-space clamp points for dragging: [0] is the hand min anchor, [1] is the hand max
		/// anchor, and [2] is the top point above the stage. The mouse x is clamped between [0] and
		/// [1], and y between [0] and [2].
		/// </summary>
		private Vector3[] screenEdge = new Vector3[3];

		private Vector3 positionAnchorHandMin;

		private Vector3 positionAnchorHandMax;

		private float drawingCardElapsedTime;

		/// <summary>
		/// One slot per hand position, where null means the slot is empty. The HandsMax setter
		/// reallocates it.
		/// </summary>
		private QuestCard[] hands;

		private Vector3 vectorFromDeckToHandMin;

		private Vector3 vectorFromDeckToHandMax;

		private float anchorHandDistance;

		private float anchorHandAngleRad;

		/// <summary>
		/// Both hold -1 when unset. Update places the card only when both the row and the hand
		/// index are set.
		/// </summary>
		private int selectedCardRow;

		private int selectedCardHandIndex;

		/// <summary>
		/// Mouse position at the press; drag movement is measured from it.
		/// </summary>
		private Vector3 mouseOffset;

		private int handsMax;

		private int rows;

		private GameObject[] selects;

		private GameObject[] backs;

		private Vector3 initialCameraLocalPosition;

		public float Height
		{
			get
			{
				return height;
			}
		}

		public int HandsMax
		{
			get
			{
				return handsMax;
			}
			set
			{
				handsMax = value;
				hands = new QuestCard[handsMax];
			}
		}

		public virtual int HandsLeft
		{
			// Counts the non-empty slots. For example, handsMax 5 with slots 1 and 3 filled gives
			// 2.
			get
			{
				int num = 0;
				for (int i = 0; i < handsMax; i++)
				{
					if (hands[i] != null)
					{
						num++;
					}
				}
				return num;
			}
		}

		public List<QuestCard> HandsList
		{
			// Returns the held cards in slot order, skipping empty slots.
			get
			{
				List<QuestCard> list = new List<QuestCard>();
				for (int i = 0; i < handsMax; i++)
				{
					if (hands[i] != null)
					{
						list.Add(hands[i]);
					}
				}
				return list;
			}
		}

		public override QuestCard[] CardsArray
		{
			// The getter returns a copy of Cards, or null. The setter reads only the array's
			// length. It replaces Cards only when the array has at least one element, so a null or
			// empty array keeps the current list. For each element it instantiates a fresh card
			// owned by this player and snaps it to the deck anchor.
			get
			{
				if (Cards != null)
				{
					return Cards.ToArray();
				}
				return null;
			}
			set
			{
				if (value == null)
				{
					return;
				}
				for (int i = 0; i < value.Length; i++)
				{
					if (i == 0)
					{
						Cards = new List<QuestCard>();
					}
					GameObject gameObject = Instantiate(Resources.Load<GameObject>(RESOURCE_CARD), Vector3.zero, Quaternion.identity) as GameObject;
					QuestCard component = gameObject.GetComponent<QuestCard>();
					component.Owner = this;
					component.SetTargetPositionImmediately(transformAnchorDeck.position);
					component.SetTargetRotationImmediately(transformAnchorDeck.rotation);
					Cards.Add(component);
				}
			}
		}

		public override float Life
		{
			get
			{
				return base.Life;
			}
			// When DefaultLife is 0 or less, the value is also taken as the UI maximum. The value
			// then goes to the UI and the base, and is logged with one decimal.
			set
			{
				if (base.DefaultLife <= 0f)
				{
					QuestGameUIManager.LifePlayerMax = value;
				}
				float lifePlayer = value;
				QuestGameUIManager.LifePlayer = lifePlayer;
				base.Life = lifePlayer;

				QuestPlayLog PlayLog = QuestGameManager.Instance.PlayLog;
				PlayLog.Pool(QuestPlayLog.LogLevel.Life, new Dictionary<string, string>(){
					{"i", "lm"},
					{"l", base.Life.ToString("f1")},
				});
			}
		}

		public override float CurrentCost
		{
			get
			{
				return base.CurrentCost;
			}
			set
			{
				base.CurrentCost = (QuestGameUIManager.Cost = value);
			}
		}

		public override float CostMax
		{
			get
			{
				return base.CostMax;
			}
			set
			{
				base.CostMax = (QuestGameUIManager.CostMax = value);
			}
		}

		public Camera Camera
		{
			get
			{
				return camera;
			}
		}

		public bool UseAutoMode { get; set; }

		public int DestroyCardNum { get; set; }

		/// <summary>
		/// A card is affordable when paying its cost leaves the current cost at 0 or more. For
		/// example, current 3.5 and cost 4 gives -0.5, so the card cannot be played.
		/// </summary>
		private bool canPut(QuestCard card)
		{
			return CurrentCost - card.Cost >= 0f;
		}

		/// <summary>
		/// Does nothing until ElapsedTime reaches IntervalTime; Update resets ElapsedTime after
		/// each successful placement. Among the affordable slots it picks one uniformly at random
		/// and takes its row from DetermineRow. If no card is affordable, the selection is left
		/// unchanged.
		/// </summary>
		private void selectCardAutomatically()
		{
			if (ElapsedTime < IntervalTime)
			{
				return;
			}
			List<int> list = new List<int>();
			for (int i = 0; i < handsMax; i++)
			{
				QuestCard questCard = hands[i];
				if (!(questCard == null) && CurrentCost - questCard.Cost >= 0f)
				{
					list.Add(i);
				}
			}
			if (list.Count > 0)
			{
				selectedCardRow = DetermineRow();
				selectedCardHandIndex = list[Random.Range(0, list.Count)];
			}
		}

		/// <summary>
		/// Clears the row every frame. Because of the short-circuit, a frame where the button goes
		/// down never runs the drag or release handler. While a card is held, its glow is shown and
		/// a marker is enabled for each row whose column 0 is empty and which Stage.CanPut accepts
		/// for that card.
		/// </summary>
		private void selectCardByUser()
		{
			selectedCardRow = -1;
			if (onMouseDown() || onMouse() || onMouseUp())
			{
			}
			if (selectedCardHandIndex >= 0)
			{
				backs[selectedCardHandIndex].SetActive(true);
				for (int i = 0; i < rows; i++)
				{
					selects[i].SetActive(QuestGameManager.Instance.Stage.GetCard(0, i) == null && QuestGameManager.Instance.Stage.CanPut(hands[selectedCardHandIndex], i));
				}
			}
		}

		/// <summary>
		/// Returns true for any fresh press while nothing is selected, even when the ray misses or
		/// the card cannot be paid for. Selection happens only when the hit collider is a card in
		/// the hand. getHandIndexOf returns -1 for a null component, so canPut never sees null.
		/// cardOffset is the hit point pulled back along the plane normal by hoverHeight.
		/// </summary>
		private bool onMouseDown()
		{
			if (!Input.GetMouseButtonDown(0) || selectedCardHandIndex >= 0)
			{
				return false;
			}
			RaycastHit hitInfo;
			if (Physics.Raycast(Camera.ScreenPointToRay(Input.mousePosition), out hitInfo))
			{
				QuestCard component = hitInfo.collider.transform.GetComponent<QuestCard>();
				int handIndexOf = getHandIndexOf(component);
				if (handIndexOf >= 0 && canPut(component))
				{
					selectedCardHandIndex = handIndexOf;
					cardOffset = hitInfo.point + noraml * (0f - hoverHeight);
					mouseOffset = Input.mousePosition;
					QuestGameUIManager.CostDiminution = component.Cost;
					QuestGameUIManager.Puttable = (component.Cost <= CurrentCost);
					QuestSound.PlaySound("se_sys_window_opn");
				}
			}
			return true;
		}

		/// <summary>
		/// Clamps the mouse to screenEdge, subtracts the press position, and converts pixels to
		/// world units as worldViewport divided by screen size. For example, worldViewport.x 20 on
		/// a 1000 px screen turns a 50 px drag into 1 unit. Screen x moves world x, while screen y
		/// moves along the tilted plane using the normal's z and y. Once the card is above the
		/// stage line, the nearest row's marker is lit.
		/// </summary>
		private bool onMouse()
		{
			if (!Input.GetMouseButton(0) || selectedCardHandIndex < 0)
			{
				return false;
			}
			QuestCard questCard = hands[selectedCardHandIndex];
			Vector3 vector = new Vector3(Mathf.Clamp(Input.mousePosition.x, screenEdge[0].x, screenEdge[1].x), Mathf.Clamp(Input.mousePosition.y, screenEdge[0].y, screenEdge[2].y)) - mouseOffset;
			Vector2 vector2 = new Vector2(vector.x * worldViewport.x / (float)Screen.width, vector.y * worldViewport.y / (float)Screen.height);
			questCard.SetTargetPosition(new Vector3(cardOffset.x + vector2.x, cardOffset.y + noraml.z * vector2.y, cardOffset.z - noraml.y * vector2.y));
			if (putCard(questCard))
			{
				int nearestRow = getNearestRow(questCard);
				setSelectOn(true, nearestRow);
			}
			return true;
		}

		/// <summary>
		/// If the card is released above the stage line, the nearest row is stored for Update to
		/// place. Otherwise the card goes back to its slot and the selection is cleared. The UI
		/// cost preview is reset in both cases.
		/// </summary>
		private bool onMouseUp()
		{
			if (!Input.GetMouseButtonUp(0) || selectedCardHandIndex < 0)
			{
				return false;
			}
			QuestCard questCard = hands[selectedCardHandIndex];
			if (putCard(questCard))
			{
				selectedCardRow = getNearestRow(questCard);
			}
			else
			{
				questCard.SetTargetPosition(getHandPosition(selectedCardHandIndex));
				selectedCardHandIndex = -1;
			}
			QuestGameUIManager.CostDiminution = 0f;
			QuestGameUIManager.Puttable = true;
			return true;
		}

		/// <summary>
		/// The card counts as over the stage when its world y is at or above the y of stage anchor
		/// (0,0).
		/// </summary>
		private bool putCard(QuestCard card)
		{
			return card.transform.position.y >= QuestGameManager.Instance.Stage.GetAnchorPosition(0, 0).y;
		}

		private Vector3 getHandPosition(int index)
		{
			// Spreads slots evenly between the two anchors. For example, HandsMax 5 and index 2
			// gives t = 0.5, the midpoint.
			return Vector3.Lerp(positionAnchorHandMin, positionAnchorHandMax, (float)index / (float)(HandsMax - 1));
		}

		/// <summary>
		/// Out-of-range rows are ignored. _IsOn is written through a property block, so the change
		/// affects this renderer only and not the shared material.
		/// </summary>
		private void setSelectOn(bool isOn, int row)
		{
			if (row < 0 || row >= rows)
			{
				return;
			}
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			selects[row].GetComponent<Renderer>().GetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock.SetFloat("_IsOn", isOn ? 1f : 0f);
			selects[row].GetComponent<Renderer>().SetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock.Clear();
		}

		/// <summary>
		/// Returns the row whose column-0 anchor is closest to the card. On a tie the lower row
		/// wins, and the result is 0 when there are no rows.
		/// </summary>
		private int getNearestRow(QuestCard card)
		{
			float num = float.MaxValue;
			int result = 0;
			for (int i = 0; i < rows; i++)
			{
				Vector3 anchorPosition = QuestGameManager.Instance.Stage.GetAnchorPosition(0, i);
				float num2 = Vector3.Distance(anchorPosition, card.transform.position);
				if (num2 < num)
				{
					num = num2;
					result = i;
				}
			}
			return result;
		}

		private int getHandIndexOf(QuestCard card)
		{
			int result = -1;
			if (hands != null && card != null)
			{
				for (int i = 0; i < handsMax; i++)
				{
					if (hands[i] == card)
					{
						result = i;
						break;
					}
				}
			}
			return result;
		}

		private int getNextVacantHand()
		{
			int result = -1;
			for (int i = 0; i < handsMax; i++)
			{
				if (hands[i] == null)
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Normal of the drag plane, taken from the camera's pitch: (0, -sin, cos). A pitch of 0
		/// gives (0, 0, 1).
		/// </summary>
		private Vector3 noraml;

		private Vector2 worldViewport;

		/// <summary>
		/// Casts viewport rays through the bottom-left, bottom-right and top-left corners onto the
		/// plane through the hand min anchor. The distances between the hit points give the view's
		/// width and height in world units. If any ray misses, worldViewport keeps its earlier
		/// value.
		/// </summary>
		private void getWorldViewport()
		{
			float num = camera.transform.eulerAngles.x * Mathf.Deg2Rad;
			noraml = new Vector3(0f, 0f - Mathf.Sin(num), Mathf.Cos(num));
			float[] array = new float[3];
			Ray[] array2 = new Ray[3];
			array2[0] = Camera.ViewportPointToRay(Vector3.zero);
			array2[1] = Camera.ViewportPointToRay(Vector3.right);
			array2[2] = Camera.ViewportPointToRay(Vector3.up);
			Plane plane = new Plane(noraml, positionAnchorHandMin);
			if (plane.Raycast(array2[0], out array[0]) && plane.Raycast(array2[1], out array[1]) && plane.Raycast(array2[2], out array[2]))
			{
				Vector3[] array3 = new Vector3[3];
				array3[0] = array2[0].GetPoint(array[0]);
				array3[1] = array2[1].GetPoint(array[1]);
				array3[2] = array2[2].GetPoint(array[2]);
				worldViewport = new Vector2(Vector3.Magnitude(array3[1] - array3[0]), Vector3.Magnitude(array3[2] - array3[0]));
			}
		}

		/// <summary>
		/// Runs once from Start, so later camera movement is not reflected in these points.
		/// </summary>
		private void getScreenEdgePosition()
		{
			screenEdge[0] = Camera.WorldToScreenPoint(positionAnchorHandMin);
			screenEdge[1] = Camera.WorldToScreenPoint(positionAnchorHandMax);
			screenEdge[2] = Camera.WorldToScreenPoint(QuestGameManager.Instance.Stage.GetAnchorPosition(0, 0) + Vector3.up * height);
		}

		private Vector3 cardOffset;

		/// <summary>
		/// While paused the shake neither advances nor moves the camera. Each frame it sets a fresh
		/// random offset that shrinks linearly to zero, and at the end it restores the stored rest
		/// position.
		/// </summary>
		private IEnumerator quakeCamera()
		{
			float elapsedTime = 0f;
			while (elapsedTime < timeDamageEffect)
			{
				if (QuestGameManager.Instance.Pause)
				{
					yield return null;
					continue;
				}
				float x = UnityEngine.Random.Range(-radiusDamageEffect, radiusDamageEffect);
				float y = UnityEngine.Random.Range(-radiusDamageEffect, radiusDamageEffect);
				float z = UnityEngine.Random.Range(-radiusDamageEffect, radiusDamageEffect);
				Camera.transform.localPosition = new Vector3(x, y, z) * (timeDamageEffect - elapsedTime) + initialCameraLocalPosition;
				elapsedTime += Time.deltaTime;
				yield return null;
			}
			Camera.transform.localPosition = initialCameraLocalPosition;
		}

		public void Quake()
		{
			// Coroutines started by name can be stopped by name. A new quake therefore cancels any
			// running one and starts again from full amplitude.
			string methodName = new System.Func<IEnumerator>(quakeCamera).Method.Name;
			StopCoroutine(methodName);
			StartCoroutine(methodName);
		}

		protected override void resumePlayLoadData ()
        {
			// Hands player resume data to ResumePlay with a null argument and ignores the result.
			if (QuestGameManager.Instance.ResumePlay.ReflectPlayerResumeData(null))
			{
				// 特に何も無し
			}
        }

		/// <summary>
		/// Puts the card with the given serial into the first empty slot and animates it from the
		/// deck like a normal draw. It plays no sound and does not touch the draw timer, and when
		/// the hand is full nothing is drawn.
		/// </summary>
		public void DrawHandsSerialCardInResumePlay(string serial)
		{
			int emptyHandsIndex = -1;

			for (int i = 0; i < handsMax; i++)
			{
				QuestCard card = hands[i];
				if (card == null && emptyHandsIndex < 0)
				{
					emptyHandsIndex = i;
				}
			}

			if (emptyHandsIndex >= 0)
			{
				QuestCard serialCard = DrawSerialCardInResumePlay(serial);
				if (serialCard != null)
				{
					serialCard.PlayCardAnimation("Invisible", 0f);
					serialCard.SetTargetPositionImmediately(transformAnchorDeck.position);
					serialCard.SetTargetRotationImmediately(transformAnchorDeck.rotation);
					serialCard.SetTargetPosition(getHandPosition(emptyHandsIndex));
					serialCard.SetTargetRotation(Camera.transform.rotation);
					hands[emptyHandsIndex] = serialCard;
				}
			}
		}

		private void Awake()
		{
			// Caches the anchor world positions that the drag mapping and slot layout use. It also
			// stores the camera's local position as the rest point that quakeCamera returns to.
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
			initialCameraLocalPosition = Camera.transform.localPosition;
			DestroyCardNum = 0;
		}

		/// <summary>
		/// The row markers are built before the base Start. The glows come after it, sized from
		/// HandsMax, and each gets a random _Seed between 0 and 100 so they differ. The screen
		/// edges and viewport are measured last.
		/// </summary>
		private IEnumerator Start()
		{
			rows = QuestGameManager.Instance.Stage.Rows;
			selects = new GameObject[rows];
			for (int i = 0; i < rows; i++)
			{
				selects[i] = (Instantiate(Resources.Load<GameObject>(RESOURCE_AREA), Vector3.zero, Quaternion.identity) as GameObject);
				selects[i].transform.position = QuestGameManager.Instance.Stage.GetAnchorPosition(0, i);
				selects[i].SetActive(false);
			}
			yield return StartCoroutine(base.Start());
			backs = new GameObject[HandsMax];
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			for (int j = 0; j < HandsMax; j++)
			{
				backs[j] = (Instantiate(prefabBack, Vector3.zero, Quaternion.identity) as GameObject);
				backs[j].GetComponent<Renderer>().GetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.SetFloat("_Seed", UnityEngine.Random.Range(0f, 100f));
				backs[j].GetComponent<Renderer>().SetPropertyBlock(materialPropertyBlock);
				materialPropertyBlock.Clear();
				backs[j].SetActive(false);
			}
			materialPropertyBlock = null;
			getScreenEdgePosition();
			getWorldViewport();
		}

		/// <summary>
		/// Per frame it hides the markers and refreshes the hand visuals. It then draws at most one
		/// card and runs selection, places any completed selection, and regenerates cost and
		/// timers.
		/// </summary>
		private void Update()
		{
			if (!IsInitialized)
			{
				return;
			}
			if (QuestGameManager.Instance.GameState != QuestGameManager.GameStateType.Playing)
			{
			    return;
			}
			if (QuestGameManager.Instance.Pause)
			{
				return;
			}

			for (int i = 0; i < rows; i++)
			{
				selects[i].SetActive(false);
				setSelectOn(false, i);
			}
			int num = -1;
			for (int j = 0; j < handsMax; j++)
			{
				QuestCard questCard = hands[j];
				if (questCard == null)
				{
					if (num < 0)
					{
						num = j;
					}
					backs[j].SetActive(false);
					continue;
				}
				questCard.CostVisible = true;
				if (canPut(questCard))
				{
					if (!questCard.IsPlayingCardAnimationOf("PossessedByPlayer"))
					{
						questCard.PlayCardAnimation("PossessedByPlayer", 0f);
					}
				}
				else if (!questCard.IsPlayingCardAnimationOf("PossessedByPlayerButCantPut"))
				{
					questCard.PlayCardAnimation("PossessedByPlayerButCantPut", 0f);
				}
				// A glow shows only outside auto mode, for an affordable card, while no card is
				// held. The first time it shows it is parented to the card and pushed one local
				// unit along z.
				backs[j].SetActive(!UseAutoMode && canPut(questCard) && selectedCardHandIndex < 0);
				if (backs[j].activeSelf && backs[j].transform.parent != questCard.transform)
				{
					backs[j].transform.SetParent(questCard.transform);
					backs[j].transform.rotation = questCard.transform.rotation;
					backs[j].transform.position = questCard.PositionCardBody;
					backs[j].transform.localPosition += Vector3.forward;
				}
			}
			// Draws into the lowest empty slot, found in the loop above, once the draw interval
			// has passed.
			if (num >= 0 && Deck != null && Deck.Count > 0 && drawingCardElapsedTime >= timeSecondsDrawingCard)
			{
				QuestCard questCard2 = DrawCard(0);
				if (questCard2 != null)
				{
					drawingCardElapsedTime = 0f;
					questCard2.PlayCardAnimation("Invisible", 0f);
					questCard2.SetTargetPositionImmediately(transformAnchorDeck.position);
					questCard2.SetTargetRotationImmediately(transformAnchorDeck.rotation);
					questCard2.SetTargetPosition(getHandPosition(num));
					questCard2.SetTargetRotation(Camera.transform.rotation);
					hands[num] = questCard2;
					QuestSound.PlaySound("se_forcebattle_apr_dark");
				}
			}
			if (UseAutoMode)
			{
				selectCardAutomatically();
			}
			else
			{
				selectCardByUser();
			}
			if (selectedCardRow >= 0 && selectedCardHandIndex >= 0)
			{
				QuestCard questCard3 = hands[selectedCardHandIndex];
				// On success the player pays the cost, resets the auto-mode interval, picks an
				// animation by card type and frees the slot. On failure the card returns to its
				// slot, and the selection is cleared either way.
				if (QuestGameManager.Instance.Stage.Put(questCard3, selectedCardRow))
				{
					ElapsedTime = 0f;
					CurrentCost -= questCard3.Cost;
					questCard3.CostVisible = false;
					if (questCard3.IsCharacterCard || questCard3.IsStackCard)
					{
						questCard3.PlayCardAnimation("Idle", 0f);
					}
					else if (questCard3.IsVehicleCard)
					{
						questCard3.PlayCardAnimation("PutVehicle", 0f);
					}
					hands[selectedCardHandIndex] = null;
				}
				else
				{
					questCard3.SetTargetPosition(getHandPosition(selectedCardHandIndex));
				}
				selectedCardRow = -1;
				selectedCardHandIndex = -1;
			}
			// Regenerates cost, capped at CostMax. For example, 9.9 plus an increment of 1 over
			// 0.2 s gives 10.1, which is capped to a max of 10.
			CurrentCost = ((CurrentCost + CostIncrement * Time.deltaTime > CostMax) ? CostMax : (CurrentCost + CostIncrement * Time.deltaTime));
			ElapsedTime += Time.deltaTime;
			drawingCardElapsedTime += Time.deltaTime;
		}
	}
}
