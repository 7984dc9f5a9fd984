using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Jalvabex.DeckEdit
{
	/// <summary>
	/// Blocks can put card.
	/// </summary>
	public class DeckEditBlock : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler, IEndDragHandler {

		/// <summary>
		/// Check whether DeckEditBlock is valid.
		/// </summary>
		public bool IsValid;

		/// <summary>
		/// The index.
		/// </summary>
		public int Index;

		/// <summary>
		/// The edit card.
		/// </summary>
		public DeckEditCard EditCard;

		/// <summary>
		/// The focus image.
		/// </summary>
		public Image FocusImage;

		/// <summary>
		/// The focus animator.
		/// </summary>
		public Animator FocusAnim;

		/// <summary>
		/// The card image.
		/// </summary>
		public Image CardImage;

		/// <summary>
		/// The tap text.
		/// </summary>
		public Text TapText;

		/// <summary>
		/// The leader object.
		/// </summary>
		public GameObject LeaderObj;

		/// <summary>
		/// The range object.
		/// </summary>
		public GameObject RangeObj;

		/// <summary>
		/// The range text.
		/// </summary>
		public Text RangeText;

		[Header("Stack"), Space(20)]

		/// <summary>
		/// The stack count.
		/// </summary>
		public int StackNum;

		/// <summary>
		/// The stack object.
		/// </summary>
		public GameObject StackObj;

		/// <summary>
		/// The stack text.
		/// </summary>
		public Text StackText;

		[Space(20), Header("Icon")]

		/// <summary>
		/// The event power icon object.
		/// </summary>
		public GameObject EventPowerIconObj;

		/// <summary>
		/// The pilot icon object.
		/// </summary>
		public GameObject PilotIconObj;

		/// <summary>
		/// The box collider.
		/// </summary>
		public BoxCollider2D Collider { get; private set; }

		/// <summary>
		/// Whether DeckBlock is in drag status or not.
		/// </summary>
		[SerializeField]
		private bool isDrag;

		/// <summary>
		/// Whether DeckBlock can start drag or not.
		/// </summary>
		[SerializeField]
		private bool canDrag;

		/// <summary>
		/// Initialize DeckBlock.
		/// </summary>
		public void Initialize() {

			isDrag  = false;
			canDrag = true;

			IsValid = true;

			// StackObj and StackText are cleared so blocks outside Block1_1 keep them null and
			// SetStackInfo returns early.
			EditCard   = null;
			StackObj   = null;
			StackText  = null;

			Collider = GetComponent<BoxCollider2D>();

			TapText = transform.FindChild("TapText").GetComponent<Text>();

			var range = transform.FindChild("Range");
			if (range != null) {
				RangeObj = range.gameObject;
				RangeText = RangeObj.transform.FindChild("Text").GetComponent<Text>();
			}

			var epc = transform.FindChild("Epc");
			if (epc != null) {
				EventPowerIconObj = epc.gameObject;
			}

			FocusImage = GetComponent<Image>();
			FocusAnim = GetComponent<Animator>();

			CardImage  = transform.FindChild("CardImage").GetComponent<Image>();

			// Only blocks under the parent named Block1_1 get the stack badge and leader icon; the
			// rest may get a pilot icon.
			if ( transform.parent.name == "Block1_1") {
				// stack
				StackObj   = transform.FindChild("Stack").gameObject;
				StackText  = transform.FindChild("Stack/Text").GetComponent<Text>();

				// mastercharacter
				LeaderObj = transform.FindChild("Leader").gameObject;

			}else {
				// pilot

				var pilot = transform.FindChild("Pilot");

				if (pilot != null) {
					PilotIconObj = pilot.gameObject;
				}
			}

			// With no arguments this hides focus and tap text at start.
			SetFocus();
		}

		/// <summary>
		/// Raises the trigger enter2d event.
		/// </summary>
		/// <param name="collider">Collider.</param>
		void OnTriggerEnter2D(Collider2D collider) {
			// This list holds the blocks the dragged card is over, in entry order; the last one is
			// the drop target.
			DeckEditManager.Instance.BlockManager.CollisionList.Add(gameObject);

			if (DeckEditManager.Instance.CardManager.SelectedCard != null) {
				var size = DeckEditManager.Instance.CardManager.SelectedCard.Size;
				// In support mode every card uses the _Support grid size, whatever its own size.
				if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
					// sort all specified card
					// block that showing no wildcard
					size = DeckEditCard.CardSize._Support;
				}
				DeckEditManager.Instance.BlockManager.UpdateFocusBlock(size, true, DeckEditManager.Instance.Params.DragText);
			}
		}

		/// <summary>
		/// Raises the trigger exit2d event.
		/// </summary>
		/// <param name="collider">Collider.</param>
		void OnTriggerExit2D(Collider2D collider) {
			DeckEditManager.Instance.BlockManager.CollisionList.Remove(gameObject);

			if (DeckEditManager.Instance.CardManager.SelectedCard != null) {
				var size = DeckEditManager.Instance.CardManager.SelectedCard.Size;
				if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
					// sort all specified card
					// block that showing no wildcard
					size = DeckEditCard.CardSize._Support;
				}
				DeckEditManager.Instance.BlockManager.UpdateFocusBlock(size, true, DeckEditManager.Instance.Params.DragText);
			}
		}

		/// <summary>
		/// Raises the pointer up event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerUp(PointerEventData eventData) {

			// A pointer up that ends a drag is handled by OnEndDrag, so the tap logic is skipped.
			if (isDrag) {
				return;
			}

			switch (DeckEditManager.Instance.Params.EditPatternData) {
				case DeckEditParams.EditPattern.None :
					Debug.Log("PU None", this); 
					if (EditCard == null) {
						break;
					}
					DeckEditManager.Instance.BlockManager.SelectedBlock = this;
					DeckEditManager.Instance.Params.EditPatternData = DeckEditParams.EditPattern.FromDeck;
					DeckEditManager.Instance.UiManager.ShowCardInfo(EditCard, this);
					DeckEditManager.Instance.UiManager.BlockParents[(int)EditCard.Size].SetAsLastSibling();
					break;
				case DeckEditParams.EditPattern.FromCardList :
					LocateCardFromCardList();
					break;
				case DeckEditParams.EditPattern.FromDeck :
					Debug.Log("PU FromDeck", this);
					var card = DeckEditManager.Instance.CardManager.SelectedCard;

					Debug.Log("SELECTED : " + card);
					Debug.Log("EDIT : " + EditCard);

					DeckEditManager.Instance.UiManager.GetDeckEditUiCard(card.CardTypeData).CloseProcess();
					DeckEditManager.Instance.BlockManager.SelectedBlock = this;

					// EditからSelectedになったときフラグ立て
					if (EditCard != null && EditCard != card) {
						DeckEditUtil.Play("se_sys_window_opn");
						Debug.Log("EDIT NOT EQUAL SELECTED " + name);
						DeckEditManager.Instance.Params.EditPatternData = DeckEditParams.EditPattern.FromDeck;
						var size = EditCard.Size;
						if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
							// sort all specified card
							// block that showing no wildcard
							size = DeckEditCard.CardSize._Support;
						}
						DeckEditManager.Instance.CardManager.SelectedCard = EditCard;
						DeckEditManager.Instance.BlockManager.SetCollisionBySize(size, true);
						DeckEditManager.Instance.UiManager.BlockParents[(int)size].SetAsLastSibling();
						DeckEditManager.Instance.UiManager.ShowCardInfo(EditCard, this);

						// image
						CardImage.sprite = EditCard.CardImage.sprite != null
							? EditCard.CardImage.sprite
							: DeckEditManager.Instance.Params.EmptyCardSprite;

						DeckEditManager.Instance.BlockManager.ClearFocusBlock();
						DeckEditManager.Instance.BlockManager.UpdateFocusBlock(size, true, DeckEditManager.Instance.Params.DragText);

					}

					break;
			}

			// clear collision
			DeckEditManager.Instance.BlockManager.CollisionList.Clear();

			// Calling SetCard with no arguments clears the card following the pointer.
			DeckEditManager.Instance.UiManager.EditFollow.SetCard();
		}

		/// <summary>
		/// Raises the pointer down event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerDown(PointerEventData eventData) {

			switch (DeckEditManager.Instance.Params.EditPatternData) {
				case DeckEditParams.EditPattern.FromCardList :
					Debug.Log("PD FromCardList", this);
					// While a list card is being placed, drags that start on a block are ignored.
					canDrag = false;
					break;
				case DeckEditParams.EditPattern.FromDeck :
					Debug.Log("PD FromDeck", this);

					// An empty block cannot start a drag.
					if (EditCard == null) {
						canDrag = false;
						return;
					}

					DeckEditManager.Instance.UiManager.EditFollow.SetCard(EditCard, StackNum);
					DeckEditManager.Instance.UiManager.EditFollow.UpdatePosition();

					break;
				case DeckEditParams.EditPattern.None :
					Debug.Log("PD None", this);

					// check whether card is null 
					if (EditCard == null) {
						canDrag = false;
						return;
					}

					var size = EditCard.Size;
					if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
						// sort all specified card
						// block that showing no wildcard
						size = DeckEditCard.CardSize._Support;
					}

					DeckEditManager.Instance.CardManager.SelectedCard = EditCard;

					canDrag = true;

					DeckEditManager.Instance.UiManager.EditFollow.SetCard(EditCard, StackNum);
					DeckEditManager.Instance.UiManager.EditFollow.UpdatePosition();

					DeckEditManager.Instance.BlockManager.SetCollisionBySize(size, true);

					DeckEditManager.Instance.BlockManager.ClearFocusBlock();
					DeckEditManager.Instance.BlockManager.UpdateFocusBlock(size, true, DeckEditManager.Instance.Params.DragText);
					
					break;
				default :
					Debug.LogError("EditPatternData is invalid.");
					break;
			}
		}

		/// <summary>
		/// Raises the begin drag event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnBeginDrag(PointerEventData eventData) {
			Debug.LogError("OnBeginDrag", this);
		}

		/// <summary>
		/// Raises the drag event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnDrag(PointerEventData eventData) {

			// if not first tap, we can't start drag.
			if (!canDrag) {
				return;
			}

			// Disable self card image.
			CardImage.enabled = false;
			DeckEditManager.Instance.UiManager.EditFollow.UpdatePosition();

			// support 用に、Selectedを上書き継続ずる

			// over writing selected card
			if (DeckEditManager.Instance.CardManager.SelectedCard != EditCard) {
				DeckEditManager.Instance.UiManager.HideCardInfo(DeckEditManager.Instance.CardManager.SelectedCard);
			}
			DeckEditManager.Instance.CardManager.SelectedCard = EditCard;

			// Only when From Deck

			// first drag
			if (!isDrag && DeckEditManager.Instance.Params.EditPatternData == DeckEditParams.EditPattern.FromDeck) {
				var card = DeckEditManager.Instance.CardManager.SelectedCard;
				var size = card.Size;
				if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
					// sort all specified card
					// block that showing no wildcard
					size = DeckEditCard.CardSize._Support;
				}

				DeckEditManager.Instance.UiManager.HideCardInfo(card);
				DeckEditManager.Instance.BlockManager.SetCollisionBySize(size, true);

				DeckEditManager.Instance.UiManager.BlockParents[(int)size].SetAsLastSibling();

				DeckEditManager.Instance.BlockManager.ClearFocusBlock();
				DeckEditManager.Instance.BlockManager.UpdateFocusBlock(size, true, DeckEditManager.Instance.Params.DragText);
				Debug.Log("ON DRAG");
			}

			// onpointeup時の判定用フラグ
			isDrag  = true;

			if (DeckEditManager.Instance.BlockManager.CollisionList.Count != 0) {
				var img = DeckEditManager.Instance.BlockManager.CollisionList[DeckEditManager.Instance.BlockManager.CollisionList.Count -1].GetComponent<Image>();
				img.enabled = true;
				// Index 2 of FocusSprites marks the current drop target.
				img.sprite = DeckEditManager.Instance.BlockManager.FocusSprites[2];
			}
		}
			
		/// <summary>
		/// Raises the end drag event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnEndDrag(PointerEventData eventData) {
			Debug.Log("OnEndDrag", this);
			LocateCardFromDeck();
		}

		/// <summary>
		/// Sets DeckBlock focus.
		/// </summary>
		/// <param name="sprite">Sprite.</param>
		/// <param name="tapText">Tap text.</param>
		/// <param name="animFlag">If set to <c>true</c> anim flag.</param>
		public void SetFocus(Sprite sprite = null, string tapText = "", bool animFlag = true) {

			// A null sprite hides the focus image and plays the Hide animation.
			FocusImage.enabled = sprite != null;

			FocusImage.sprite = sprite;
			TapText.text = tapText;
			// The tap text shows only when the text is not empty.
			TapText.gameObject.SetActive(!string.IsNullOrEmpty(tapText));

			if (sprite == null) {
				FocusAnim.Play("Hide");
			}

		}

		/// <summary>
		/// Sets the card image.
		/// </summary>
		/// <param name="sprite">Sprite.</param>
		public void SetCardImage(Sprite sprite) {

			var act = sprite != null ? true : false;

			CardImage.enabled = act;
			CardImage.sprite = act ? sprite : DeckEditManager.Instance.Params.EmptyCardSprite;
		}

		/// <summary>
		/// Sets the card info.
		/// </summary>
		/// <param name="card">Card.</param>
		public void SetCardInfo(DeckEditCard card) {

			var act = card != null ? true : false;

			CardImage.enabled = act;
			// A null card or a card with no sprite both fall back to the empty card sprite.
			CardImage.sprite = act ? card.CardSprite : DeckEditManager.Instance.Params.EmptyCardSprite;

			if (CardImage.sprite == null) {
				CardImage.sprite = DeckEditManager.Instance.Params.EmptyCardSprite;
			}

			FocusImage.enabled = false;

			if (RangeObj != null) {
				RangeObj.SetActive(act);
			}
			if (RangeText != null) {
				RangeText.text = (card != null) ? card.RangeShort : string.Empty;
			}

			TapText.gameObject.SetActive(act);
		}

		/// <summary>
		/// Sets stack info.
		/// </summary>
		/// <param name="card">Card.</param>
		/// <param name="stackNum">Stack number.</param>
		/// <param name="flag">If set to <c>true</c> flag.</param>
		public void SetStackInfo(DeckEditCard card, int stackNum, bool flag = true) {

			// Only blocks under Block1_1 get a StackObj in Initialize; other blocks skip stack
			// display.
			if (StackObj == null) {
				return;
			}

			// A count of 0 hides the stack badge.
			StackObj.SetActive(stackNum != 0);

			// With flag false the badge shows stackNum but StackNum keeps its value.
			if (flag) {
				StackNum = stackNum;
			}

			StackText.text = stackNum.ToString();

			if (card != null) {
				card.SetStackInfo();
			}

		}

		/// <summary>
		/// Sets card process.
		/// </summary>
		/// <param name="card">Card.</param>
		/// <param name="stackNum">Stack number.</param>
		public void SetCardProcess(DeckEditCard card, int stackNum = -1) {
			// set block

			if (card == null) {
				EditCard = null;
				return;
			}

			// SetSrcBlockIndex must run before the card is marked placed so the covered cells
			// point at this block.
			var ui = DeckEditManager.Instance.UiManager.GetDeckEditUiCard(card.CardTypeData);

			DeckEditManager.Instance.DeckManager.SetSrcBlockIndex(card, this, Index);

			// A stackNum of -1 means take the count from the stack UI, so a moved block keeps its
			// own count instead of the list's current value.
			int num = stackNum != -1 ? stackNum : ui.StackIntValue;

			switch (card.CardTypeData) {
				case DeckEditCardManager.CardType.Character :
				case DeckEditCardManager.CardType.Vehicle :
					card.SetPlacedCard(this);
					break;

				case DeckEditCardManager.CardType.Stack :

					// Stack cards add up copies across blocks; the card counts as placed only once
					// the field count reaches the number held, for example 3 held and 2 then 1
					// placed.
					card.StackInFieldNum += num;

					Debug.Log("Stack in field : " + card.StackInFieldNum + " havenum : " + card.StackHaveNum);

					if (card.StackInFieldNum >= card.StackHaveNum) {
						
						Debug.Log("Stack!!! in field : " + card.StackInFieldNum + " havenum : " + card.StackHaveNum);

						card.SetPlacedCard(this);
					}
					break;

				default :
					Debug.LogError("CardType is invalid");
					break;
			}
			SetStackInfo(card, num);

			if (EventPowerIconObj != null) {
				EventPowerIconObj.SetActive(card.CheckBitFlag(DeckEditCard.BitFlag.Event));
			}
			if (PilotIconObj != null) {
				PilotIconObj.SetActive(card.CheckBitFlag(DeckEditCard.BitFlag.Pilot));
			}

			if (LeaderObj != null) {
				LeaderObj.SetActive(card.CheckBitFlag(DeckEditCard.BitFlag.Leader));
			}

			EditCard = card;
			DeckEditManager.Instance.DeckManager.GetDeckBlock(Index).SetCard(card);
			SetCardInfo(card);
		}

		/// <summary>
		/// Returns whether DeckEditBlock overlapped or not. 
		/// </summary>
		/// <returns><c>true</c>, if overlap was ised, <c>false</c> otherwise.</returns>
		/// <param name="card">Card.</param>
		private bool IsOverlap(DeckEditCard card) {

			if (card == null) {
				return false;
			}

			if (EditCard != null) {
				return true;
			}

			// A SrcBlockIndex other than -1 means a placed card already covers this deck cell.
			if (DeckEditManager.Instance.DeckManager.GetDeckBlock(Index).SrcBlockIndex != -1) {
				return true;
			}

			// vehicle...
			var size = card.Size;
			if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
				size = DeckEditCard.CardSize._Support;
			}
			int[] incrementalDic = DeckEditManager.Instance.BlockManager.VehicleBlockIncrementalDic[size];
			DeckEditDeck deck = DeckEditManager.Instance.DeckManager.GetDeckBlock(Index);

			for (int i = 0, max = incrementalDic.Length; i < max; i++) {
				DeckEditDeck targetDeck = DeckEditManager.Instance.DeckManager.GetDeckBlock(Index + incrementalDic[i]);

				// One covered cell already claimed is enough to count as an overlap.
				if (targetDeck.SrcBlockIndex != -1) {
					return true;
				}

			}

			return false;
		}

		/// <summary>
		/// Gets the overlap source block.
		/// </summary>
		/// <returns>The overlap source block.</returns>
		/// <param name="card">Card.</param>
		private List<DeckEditBlock> GetOverlapSrcBlock(DeckEditCard card) {
			var srcBlocks = new List<DeckEditBlock>();

			var deck = DeckEditManager.Instance.DeckManager.GetDeckBlock(Index);
			var size = card.Size;

			if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
				// sort all specified card
				// block that showing no wildcard
				size = DeckEditCard.CardSize._Support;
			}

			int[] incrementalDic = DeckEditManager.Instance.BlockManager.VehicleBlockIncrementalDic[size];
			for (int i = 0, max = incrementalDic.Length; i < max; i++) {
				DeckEditDeck targetDeck = DeckEditManager.Instance.DeckManager.GetDeckBlock(Index + incrementalDic[i]);

				if (targetDeck.SrcBlockIndex != -1) {

					var sz = targetDeck.Size;
					if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
						// sort all specified card
						// block that showing no wildcard
						sz = DeckEditCard.CardSize._Support;
					}

					// Under support mode every source block is looked up in the _Support grid,
					// matching how it was placed.
					var srcBlock = DeckEditManager.Instance.BlockManager.GetBlock(sz, targetDeck.SrcBlockIndex);

					// A multi-cell card claims several cells with the same source, so it is listed
					// once and removed once.
					if (srcBlocks.Contains(srcBlock)) {
						continue;
					}

					srcBlocks.Add(srcBlock);

					Debug.Log("overlap block : " + srcBlock.transform.parent.name + "/" + srcBlock.name);
				}
			}

			// Returns null rather than an empty list when no source block is found.
			return (srcBlocks.Count != 0) ? srcBlocks : null;
		}

		/// <summary>
		/// Removes the overlap card process.
		/// </summary>
		/// <param name="card">Card.</param>
		private void RemoveOverlapCardProcess(DeckEditCard card) {
			// GetOverlapSrcBlock is only reached after IsOverlap, so a null result would fail the
			// loop below.
			if (IsOverlap(card)) {
				Debug.Log("Overlap TRUE", this);

				var srcBlocks = GetOverlapSrcBlock(card);
				foreach (var block in srcBlocks) {
					block.RemoveCardProcess();
				}
			}
		}

		/// <summary>
		/// Removes the card.
		/// </summary>
		private void RemoveCard() {
			DeckEditManager.Instance.DeckManager.SetSrcBlockIndex(EditCard, this, -1);

			// StackであればかかっているCard数の引き算を行う
			if (EditCard != null && EditCard.CardTypeData == DeckEditCardManager.CardType.Stack) {
				// The field count drops by this block's count before it is zeroed, so the stack
				// total stays the sum over the remaining blocks.
				EditCard.StackInFieldNum -= StackNum;
				// The stack count must be subtracted before SetStackInfo resets StackNum to 0;
				// reversed, nothing would be subtracted.
				SetStackInfo(EditCard, 0);
			}

			SetCardInfo(null);

			if (RangeText != null) {
				RangeText.transform.parent.gameObject.SetActive(false);
			}
			if (StackText != null) {
				StackText.transform.parent.gameObject.SetActive(false);
			}
			if (EventPowerIconObj != null) {
				EventPowerIconObj.SetActive(false);
			}
			if (PilotIconObj != null) {
				PilotIconObj.SetActive(false);
			}
			if (LeaderObj != null) {
				LeaderObj.SetActive(false);
			}

			DeckEditManager.Instance.DeckManager.GetDeckBlock(Index).SetCard(null);
			CardImage.sprite = DeckEditManager.Instance.Params.EmptyCardSprite;
			EditCard = null;
		}

		/// <summary>
		/// Removes the card process.
		/// </summary>
		/// <param name="isRemovePlacedBlock">If set to <c>true</c> is remove placed block.</param>
		public void RemoveCardProcess(bool isRemovePlacedBlock = true) {
			
			// Nothing to remove on an empty block, and the selected block stays as it is.
			if (EditCard == null) {
				return;
			}

			// The card is told it was removed before the block clears its own state, while
			// EditCard is still set.
			EditCard.RemoveCard();
			RemoveCard();

			DeckEditManager.Instance.BlockManager.SelectedBlock = null;
		}

		/// <summary>
		/// Locates the card from card list.
		/// </summary>
		public void LocateCardFromCardList() {

			var card = DeckEditManager.Instance.CardManager.SelectedCard;
			if (card == null) {
				return;
			}

			// A stack card cannot be placed while the chosen count is 0.
			if (card.CardTypeData == DeckEditCardManager.CardType.Stack
				&& DeckEditManager.Instance.UiManager.GetDeckEditUiCard(DeckEditCardManager.CardType.Stack).StackIntValue == 0) {
				
				return;
			}


			DeckEditUtil.Play("se_battle_trap_on");
			DeckEditUtil.Play("se_sys_menu_cls");

			// Overlapping cards must be cleared before this card claims its cells.
			RemoveOverlapCardProcess(card);
			SetCardProcess(card);

			DeckEditManager.Instance.UiManager.GetDeckEditUiCard(card.CardTypeData).CloseProcess();

			DeckEditManager.Instance.Params.EditPatternData = DeckEditParams.EditPattern.None;

			// Support mode recalculates race strength; otherwise the normal deck strength is
			// recalculated.
			if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
				DeckEditManager.Instance.DeckManager.CalcRaceStrength();				
			}else {
				DeckEditManager.Instance.DeckManager.Calc();
			}


		}

		/// <summary>
		/// Locates the card from deck.
		/// </summary>
		private void LocateCardFromDeck() {

			// Only a real drag moves the card; a press and release without dragging does nothing
			// here.
			if (!isDrag) {
				return;
			}

			var card = DeckEditManager.Instance.CardManager.SelectedCard;

			// deck
			var size = card.Size;
			if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
				// sort all specified card
				// block that showing no wildcard
				size = DeckEditCard.CardSize._Support;
			}
			DeckEditManager.Instance.BlockManager.UpdateFocusBlock(size, false, DeckEditManager.Instance.Params.DragText);

			// Releasing the drag over no block removes the card from the deck rather than
			// returning it to its slot.
			if (DeckEditManager.Instance.BlockManager.CollisionList.Count == 0) {
				DeckEditUtil.Play("se_sys_menu_cls");
				RemoveCardProcess();
			} else {
				DeckEditUtil.Play("se_battle_trap_on");

				DeckEditUtil.Play("se_sys_menu_cls");

				// The last collider entered is taken as the drop target, matching the block OnDrag
				// highlighted.
				var block = DeckEditManager.Instance.BlockManager.CollisionList[DeckEditManager.Instance.BlockManager.CollisionList.Count -1].GetComponent<DeckEditBlock>();

				Debug.Log("Index src : " + Index + " dest : " + block.Index);

				// Dropping on the same block only shows the image that OnDrag hid, leaving the
				// deck unchanged.
				if (Index == block.Index) {
					CardImage.enabled = true;
				} else {

					var dest = block;

					DeckEditCard destCard = dest.EditCard;
					int destStack = dest.StackNum;

					// 中身確認
					PlacedBlockDebug(block, 1);

					block.RemoveOverlapCardProcess(EditCard); 
					// The destination's old card and stack count were read before this call so the
					// swap can put them back here afterwards.
					PlacedBlockDebug(block, 2);

					block.SetCardProcess(card, StackNum);

					PlacedBlockDebug(block, 3);

					// Clearing this block must come after the card is placed at the destination
					// and before the old destination card is set here; reversed, the card lands on
					// itself or the stale card is wiped.
					RemoveCardProcess(true);


					PlacedBlockDebug(block, 4);

					// Passing a null destCard only sets EditCard to null, so dragging onto an
					// empty block turns the swap into a move.
					SetCardProcess(destCard, destStack);	

					PlacedBlockDebug(block, 5);

					DeckEditManager.Instance.DeckManager.CheckCardPlaced();
				}
			}

			DeckEditManager.Instance.BlockManager.CollisionList.Clear();

			DeckEditManager.Instance.UiManager.EditFollow.SetCard();

			DeckEditManager.Instance.Params.EditPatternData = DeckEditParams.EditPattern.None;
			DeckEditManager.Instance.CardManager.SelectedCard = null;

			if (DeckEditManager.Instance.Params.SupportDeckEditMode) {
				DeckEditManager.Instance.DeckManager.CalcRaceStrength();				
			}else {
				DeckEditManager.Instance.DeckManager.Calc();
			}

			// Resets the drag flags so the next press starts a new drag.
			isDrag  = false;
			canDrag = true;
		}

		private void PlacedBlockDebug(DeckEditBlock dest,int num) {
		}
	}
}
