/*
 * Handles tap and drag input on one formation cell, moving a card into cells and keeping the
 * paired deck block, stack counts and marker icons in step. Each cell is paired with a deck-side
 * block of the same name through FormationManager.blockDeckFormationBlockDic, and a placement
 * writes the same FormationCard into both. A tap while the card list is open places
 * FormationManager.SelectedCard through LocateCard, while other taps open or switch the info view;
 * a drag starts in OnPointerDown, is tracked by OnDrag, and is resolved in OnEndDrag against
 * FormationManager.collisionList, which the trigger callbacks fill. Cards larger than one cell
 * first evict the cards and vehicles found by GetPileCardList and GetPileVehicleList, then mark
 * their footprint with vehicleSetFlag and deckIndex. The selection, the dialog mode, the collision
 * list and the floating image are all static members of FormationManager.
 */
using Jalvabex.Network;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Jalvabex.Formation
{
	/// <summary>
	/// 各GridBlockにつけるクラス
	/// 内部にマネージャクラスへのアクセスを持つ
	/// </summary>
	public class FormationBlock : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
	{
	/** Attributes **/
		/** FormationManager **/
		FormationManager fMgr = null;
		/** 対象のデッキにセットしてあるカードの情報 **/
		public FormationCard formationCard = null;
		/** フォーカス表示しているイメージ **/
		public Image focusImage = null;
		/** カードイメージ **/
		public Image cardImage = null;
		/** リーダーイメージ Block1_1のみ使用 **/
		public GameObject leaderObj = null;
		/** タップテキスト Block1_1のみ使用 **/
		public Text tapText = null;
		/** デッキの番号 布陣カードで、そのブロックに占有してるデッキ番号を格納する **/
		public int deckIndex = -1;
		/** ドラッグフラグ **/
		bool isDrag = false;
		/** ドラッグ可能フラグ **/
		bool canDrag = false;
		private string prevInfoDialogName = string.Empty;
		/// <summary>
		/// Set on a deck-side block while a multi-cell card covers it; deckIndex then holds the
		/// block number of that card's anchor, which is how GetPileVehicleList, LocateCard and
		/// OnEndDrag find the owning vehicle.
		/// </summary>
		public bool vehicleSetFlag = false;
		/// <summary>
		/// Shows the placed card's range_short; Initialize fetches it only for blocks whose parent
		/// is not named Deck.
		/// </summary>
		public Text RangeText = null;
		/// <summary>
		/// On Block1_1 cells, shows how many copies of a stack card sit in this cell, matching this
		/// block's entry in the card's stackBlockDic.
		/// </summary>
		public Text StackText = null;
		/// <summary>
		/// Marker switched on while the placed card has is_special set.
		/// </summary>
		public GameObject EventPObj = null;
		/// <summary>
		/// Marker switched on when the placed card has is_pilot set; Initialize fetches it only for
		/// cells outside Block1_1 and Deck.
		/// </summary>
		public GameObject PilotObj = null;

	// Use this for initialization
	public void Initialize(FormationManager fmgr)
		{
			// Must run before any pointer event, because every handler uses the child images and
			// texts found here. Which children are fetched depends on the parent's name: a block
			// under Deck gets only its card image; every other block also gets range text, event
			// marker and tap text; Block1_1 blocks add the stack text and leader marker, and the
			// rest add the pilot marker.
			fMgr = fmgr;
			// 取得
			cardImage = transform.FindChild("CardImage").GetComponent<Image>();
			// ブロック1_1以外の時、レンジテキストを取得
			if (transform.parent.name != "Deck")
			{
				RangeText = transform.FindChild("Range/Text").GetComponent<Text>();
				EventPObj = transform.FindChild("Epc").gameObject;
				tapText = transform.FindChild("TapText").GetComponent<Text>();
				tapText.gameObject.SetActive(false);
			}
			// ブロック1_1の時
			if (transform.parent.name == "Block1_1")
			{
				StackText = transform.FindChild("Stack/Text").GetComponent<Text>();
				// リーダーイメージを設定
				leaderObj = transform.FindChild("Leader").gameObject;
			}
			else if (transform.parent.name != "Deck")
			{
				PilotObj = transform.FindChild("Pilot").gameObject;
			}
			// The block's own Image is the focus highlight, whose sprite the trigger and drag code
			// swap between DeckFocus entries.
			focusImage = GetComponent<Image>();
		}

		void OnTriggerEnter2D(Collider2D collider)
		{
			// Collisions are tracked only while FormationManager.collisionList exists. The drag
			// code reads its last entry as the drop target, so the block entered most recently
			// wins.
			if (FormationManager.collisionList == null)
			{
				return;
			}
			// コリジョンリストに加える
			FormationManager.collisionList.Add(this.gameObject);
		}

		void OnTriggerExit2D(Collider2D collider)
		{
			// Leaving a block removes it from the list and resets its highlight to DeckFocus[1];
			// OnDrag paints the current target with DeckFocus[2].
			if (FormationManager.collisionList == null)
			{
				return;
			}
			// コリジョンリストから除外する
			FormationManager.collisionList.Remove(this.gameObject);
			// フォーカスを解除
			focusImage.sprite = FormationManager.DeckFocus[1];
		}
		/// <summary>
		/// ポインターダウン時　ドラッグ開始
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerDown(PointerEventData eventData)
		{
			Debug.Log("OnPointerDown");
			// A drag can start only from a block that holds a card, and only when the card list is
			// not open; otherwise canDrag stays false and OnDrag ignores all movement. The cell's
			// own image is hidden and FingerFollowImage takes its sprite, so the card seems to
			// lift off the grid.
			if (formationCard != null && FormationManager.DispCardInfoFlag != FormationDefine.DispCardInfo.List)
			{
				// 浮遊カードの表示
				FormationManager.FingerFollowImage.enabled = true;
				FormationManager.FingerFollowImage.sprite = cardImage.sprite;
				cardImage.enabled = false;
				Vector3 mousePos = Input.mousePosition;
				// Screen pixels are divided by dragRatio to get anchored UI coordinates; with
				// dragRatio 2, a pointer at (800, 600) places the floating card at (400, 300).
				FormationManager.FingerFollowObject.anchoredPosition = new Vector2(mousePos.x / FormationManager.dragRatio, mousePos.y / FormationManager.dragRatio);
                // フラグの設定
                canDrag = true;
				// ブロックコライダーの当り判定を有効化
				List<BoxCollider2D> lstBlockCollider = FormationManager.GetBlockColliderList(formationCard.size);
				// Colliders of the blocks returned for this card size are enabled, so their
				// triggers can fill collisionList during the drag.
				FormationManager.SetActiveColliderBlock(lstBlockCollider, true);
                // ブロックにフォーカスを当てる
                FormationManager.ResetFocusBlock();
				// Focus is cleared first so that highlights left from an earlier drag or info view
				// do not remain.
				FormationManager.SetFocusBlock(FormationManager.GetBlockColliderList(formationCard.size), true, formationCard.size, FormationManager.DragString);
			}
			else
			{
				canDrag = false;
			}
		}

        public void OnBeginDrag(PointerEventData eventData)
        {
		}
		/// <summary>
		/// ドラッグ時　浮遊カードの設定
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnDrag(PointerEventData eventData)
		{
			// isDrag is set on the first movement, and OnPointerUp returns early while it is true,
			// so a drag never also opens the info view.
			if (canDrag)
			{
				// カード情報ボタンが表示されていたら、ブロックコライダー有効/カード情報ボタン非表示
				if (!isDrag && FormationManager.DispCardInfoFlag == FormationDefine.DispCardInfo.Grid)
				{
					// On the first drag step with the grid info view open, the view is closed and
					// InfoBlock cleared, then the colliders for this size are enabled again.
					if(FormationManager.DispCardInfoDialog)
					{
						FormationManager.HideCardInfo();
						FormationManager.InfoBlock = string.Empty;
						FormationManager.SetActiveColliderBlock(FormationManager.GetBlockColliderList(formationCard.size), true);
					}
				}
				isDrag = true;
				// 浮遊カードの表示
				Vector3 mousePos = Input.mousePosition;
				FormationManager.FingerFollowObject.anchoredPosition = new Vector2(mousePos.x / FormationManager.dragRatio, mousePos.y / FormationManager.dragRatio);
				// ブロックにフォーカスを当てる
				FormationManager.SetFocusBlock(FormationManager.GetBlockColliderList(formationCard.size), true, formationCard.size, FormationManager.DragString);
                // コリジョンリストが空じゃない時
                if (FormationManager.collisionList.Count != 0)
                {
                    // The last block in collisionList is the one entered most recently, and it is
                    // shown with the DeckFocus[2] sprite as the drop target.
                    Image img = FormationManager.collisionList[FormationManager.collisionList.Count - 1].GetComponent<Image>();
                    img.enabled = true;
                    // Colission
                    img.sprite = FormationManager.DeckFocus[2];
                }
			}
		}

		void VehicleInsert()
		{
			// Places SelectedCard, a vehicle, with this block as its anchor. The block number is
			// parsed from the name after its five-character prefix, so Block23 gives 23. Single
			// cards under the footprint are cleared from both grid and deck, and their stack
			// copies go back to stock. Vehicles overlapping the footprint are removed with their
			// markers. Only then does SetVehicleFlag mark the new footprint with this number.
			int deck_index = int.Parse(gameObject.name.Substring(5));
			FormationBlock dist = this;
			FormationBlock vehicleBlock = FormationManager.blockDeckFormationBlockDic[gameObject.name];
			List<FormationBlock> pileCardBlockList = GetPileCardList(vehicleBlock, FormationManager.SelectedCard);
			List<FormationBlock> pileVehicleBlockList = GetPileVehicleList(vehicleBlock, FormationManager.SelectedCard);
			foreach (FormationBlock dupCardBlock in pileCardBlockList)
			{
				// Single cards live on the grid under Block1_1 with the same name as their deck
				// block, so the grid copy is found by path and cleared together with the deck
				// copy.
				FormationBlock dupBlock = GameObject.Find("Grid/Block1_1/" + dupCardBlock.name).GetComponent<FormationBlock>();
				FormationManager.SetCollisionBlockImage(ref dupBlock, null);
				if (dupBlock.formationCard.card_type == FormationDefine.CardType.STACK)
				{
					// 占有数を反映
					dupBlock.StackText.transform.parent.gameObject.SetActive(false);
					dupBlock.formationCard.stackBlockDic.Remove(dupCardBlock.name);
					// The count shown in the cell leaves the field total, and the remaining-stock
					// label shows stack_have_num - stack_in_field_num: with 10 held, 6 on the
					// field and 4 here, 2 stay on the field and 8 are shown as left.
					dupBlock.formationCard.stack_in_field_num -= int.Parse(dupBlock.StackText.text);
					dupBlock.formationCard.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (dupBlock.formationCard.stack_have_num - dupBlock.formationCard.stack_in_field_num).ToString();
				}
				// リーダー表示(消去)
				if (dupBlock.formationCard != null && dupBlock.formationCard.is_leader)
				{
					dupBlock.leaderObj.SetActive(false);
				}
				// Passing null as the block is how every path in this class records that a card
				// has left the field.
				FormationManager.SetInstalledCard(dupCardBlock.formationCard, null);
				dupBlock.formationCard = null;
				dupCardBlock.formationCard = null;
			}

			foreach (FormationBlock dupVehicleBlock in pileVehicleBlockList)
			{
				FormationBlock next = null;
				// SetVehicleFlag with -1 clears the displaced vehicle's footprint flags before its
				// blocks are emptied.
				FormationManager.SetVehicleFlag(dupVehicleBlock, dupVehicleBlock.formationCard, -1);
				// Vehicle grid blocks sit under a parent chosen by card size, so the path to the
				// vehicle's grid block is built from GetCollisionBlockParentPath.
				string parent_path = "Block" + FormationManager.GetCollisionBlockParentPath(dupVehicleBlock.formationCard.size) + "/";
				next = GameObject.Find("Grid/" + parent_path + dupVehicleBlock.name).GetComponent<FormationBlock>();
				FormationManager.SetCollisionBlockImage(ref next, null);
				if (next.formationCard != null && next.formationCard.is_pilot)
				{
					next.PilotObj.SetActive(false);
				}
				if (next.formationCard != null && next.formationCard.is_special)
				{
					next.EventPObj.SetActive(false);
				}
				if (next.formationCard != null && next.formationCard.is_leader)
				{
					next.leaderObj.SetActive(false);
				}
				next.formationCard = null;
				FormationManager.SetInstalledCard(dupVehicleBlock.formationCard, null);
				dupVehicleBlock.formationCard = null;
			}
			// The anchor's deckIndex is set to its own number, the same value its footprint cells
			// hold, so the pile lookups resolve to this block.
			vehicleBlock.deckIndex = deck_index;
			FormationManager.SetVehicleFlag(vehicleBlock, FormationManager.SelectedCard, deck_index);
			// 現在のブロックにカードを配置
			dist.formationCard = FormationManager.SelectedCard;
			FormationManager.SetInstalledCard(formationCard, dist);
			// デッキにカードを配置
			vehicleBlock.formationCard = FormationManager.SelectedCard;
		}
		
	    /// <summary>
	    /// Places FormationManager.SelectedCard into this block after a tap with the card list
	    /// open. Markers are set first from the selected card's flags. Vehicles go through
	    /// VehicleInsert. Other cards update the stack counts, push out any card or vehicle on the
	    /// paired deck block, and write the selected card to both grid and deck blocks. It ends by
	    /// closing the info view, clearing collisionList and calling CalcDeck, so deck totals
	    /// reflect the new layout.
	    /// </summary>
	    public void LocateCard()
        {
			FormationManager._PlaySound("se_battle_trap_on");
			FormationManager._PlaySound("se_sys_menu_cls");
			FormationBlock block_block = this;
			FormationBlock block_deck = null;
			// set event parasite icon
			if (EventPObj != null)
			{
				// The event marker follows is_special both ways, while the pilot marker below is
				// only ever switched on here.
				EventPObj.SetActive(FormationManager.SelectedCard.is_special);
			}
			// set pilot icon
			if (PilotObj != null && FormationManager.SelectedCard.is_pilot)
			{
				PilotObj.SetActive(true);
			}
			// set cap bonus
			if (leaderObj != null)
			{
				if (FormationManager.SelectedCard.is_leader)
				{
					leaderObj.SetActive(true);
				}
				else
				{
					leaderObj.SetActive(false);
				}
			}
			if (FormationManager.SelectedCard.card_type == FormationDefine.CardType.VEHICLE)
			{
				VehicleInsert();
				SetCollisionBlockImage(this, FormationManager.FingerFollowImage.sprite);
			}
			else
			{
				if (FormationManager.SelectedCard.card_type == FormationDefine.CardType.STACK)
				{
					// For a stack card, the count chosen in the info panel (cardInfo.stack_num) is
					// the number of copies put into this cell.
					StackText.transform.parent.gameObject.SetActive(true);
					StackText.text = FormationManager.cardInfo.stack_num.text;
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = true;
					if (FormationManager.SelectedCard.stackBlockDic.ContainsKey(this.name))
					{
						// If this cell already held copies of the same stack card, only the
						// difference is applied: with 3 here before and 5 chosen now,
						// stack_in_field_num grows by 2 and this cell's entry becomes 5.
						FormationManager.SelectedCard.stack_in_field_num -= FormationManager.SelectedCard.stackBlockDic[this.name] - int.Parse(FormationManager.cardInfo.stack_num.text);
						FormationManager.SelectedCard.stackBlockDic[this.name] = int.Parse(FormationManager.cardInfo.stack_num.text);
					}
					else
					{
						// Otherwise the chosen count is added to the field total, and a new entry
						// keyed by this block's name is created.
						FormationManager.SelectedCard.stack_in_field_num += int.Parse(FormationManager.cardInfo.stack_num.text);
						FormationManager.SelectedCard.stackBlockDic.Add(this.name, int.Parse(FormationManager.cardInfo.stack_num.text));
					}
					FormationManager.SelectedCard.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (FormationManager.SelectedCard.stack_have_num - FormationManager.SelectedCard.stack_in_field_num).ToString();
					// The panel count goes back to 0, which OnPointerUp treats as nothing to place
					// for a stack card.
					FormationManager.cardInfo.stack_num.text = "0";
					// The card is recorded as installed on this block only once stack_in_field_num
					// reaches stack_have_num.
					if (FormationManager.SelectedCard.stack_in_field_num >= FormationManager.SelectedCard.stack_have_num)
					{
						FormationManager.SetInstalledCard(FormationManager.SelectedCard, block_block);
					}
				}
				else
				{
					StackText.transform.parent.gameObject.SetActive(false);
					FormationManager.SetInstalledCard(FormationManager.SelectedCard, block_block);
				}
				// From here block_deck is the paired deck block and block_block is the grid copy
				// under Block1_1.
				block_deck = FormationManager.blockDeckFormationBlockDic[this.name];
				block_block = GameObject.Find("Grid/Block1_1/" + name).GetComponent<FormationBlock>();
				// 主パイロットが変更されたとき、キック
				if (formationCard != null && formationCard.size.Equals(FormationDefine.CardSize._11))
				{
					// A card of size _11 already in this cell is released with
					// SetInstalledCard(null) before it is overwritten.
					FormationManager.SetInstalledCard(formationCard, null);
				}
				// 配置済みコストを反映 Deck
				if (block_deck.formationCard != null && block_deck.formationCard.card_type == FormationDefine.CardType.STACK)
				{
					// A different stack card on the deck block returns its count to stock and
					// loses its entry for this block. When it is the same card, its count was
					// already adjusted above, so only the remaining-stock text is refreshed.
					if (block_deck.formationCard.serial != FormationManager.SelectedCard.serial)
					{
						block_deck.formationCard.stack_in_field_num -= block_deck.formationCard.stackBlockDic[block_deck.name];
						block_deck.formationCard.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (block_deck.formationCard.stack_have_num - block_deck.formationCard.stack_in_field_num).ToString();
// 削除
						Debug.Log("not SAME CARD");
						block_deck.formationCard.stackBlockDic.Remove(block_deck.name);
					}
					else
					{
						block_deck.formationCard.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (block_deck.formationCard.stack_have_num - block_deck.formationCard.stack_in_field_num).ToString();
						Debug.Log("SAME CARD");
					}
				}
				// If a vehicle covers the deck block, that vehicle is found through deckIndex and
				// removed completely, clearing its footprint flags, grid image and pilot marker,
				// before the new card takes the cell.
				if (block_deck.vehicleSetFlag)
				{
					FormationBlock vehicle_block = FormationManager.blockDeckFormationBlockDic["Block" + block_deck.deckIndex];
					FormationBlock next = null;
					FormationManager.SetVehicleFlag(vehicle_block, vehicle_block.formationCard, -1);
					string parent_path = "Block" + FormationManager.GetCollisionBlockParentPath(vehicle_block.formationCard.size) + "/";
					next = GameObject.Find("Grid/" + parent_path + vehicle_block.name).GetComponent<FormationBlock>();
					FormationManager.SetCollisionBlockImage(ref next, null);
					FormationManager.SetInstalledCard(vehicle_block.formationCard, null);
					next.formationCard = null;
					vehicle_block.formationCard = null;
					if (next.PilotObj != null)
					next.PilotObj.SetActive(false);
				}
				formationCard = FormationManager.SelectedCard;
				block_deck.formationCard = FormationManager.SelectedCard;
				SetCollisionBlockImage(this, FormationManager.FingerFollowImage.sprite);
			}
			// Both branches reach this write, so this block must be one that fetched RangeText in
			// Initialize.
			RangeText.text = FormationManager.SelectedCard.range_short;

			// カード情報ビューを非表示
			FormationManager.HideCardInfo();
			FormationManager.InfoBlock = string.Empty;
			// The coroutine that stops the info animation runs on this block's MonoBehaviour.
			StartCoroutine(FormationManager.AutoStopAnimation(FormationManager.CardInfoAnim));
			FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.None;
			FormationManager.prevInfoDialog = FormationDefine.CardType.NONE;
			FormationManager.collisionList.Clear();
			// CalcDeck runs last, after every block and card change has been made.
			FormationManager.CalcDeck();
        }

		public void SetStackNum(FormationCard card, int flag)
		{
			// Changes how many copies of a stack card sit in this cell, driven by the info panel
			// buttons: flag 0 takes one back to stock, flag 1 moves one from stock into the cell,
			// flag 3 only refreshes which buttons can be pressed. Non-stack cards return at once.
			// For any other flag the switch does nothing, but the updates after it still run.
			if (!card.card_type.Equals(FormationDefine.CardType.STACK))
			{
				return;
			}
			int stock = System.Convert.ToInt32(FormationManager.cardInfo.stock.text);
			int stackNum = System.Convert.ToInt32(FormationManager.cardInfo.stack_num.text);
			switch (flag)
			{
			case 0:
				// Minus needs more than one copy in the cell, so this path never takes the count
				// below 1; with stock 4 and 2 here it gives stock 5 and 1 here. The panel texts,
				// this cell's dictionary entry and the field total change together.
				if (stock < card.stack_have_num && stackNum > 1)
				{
					FormationManager.cardInfo.stock.text = (stock + 1).ToString();
					FormationManager.cardInfo.stack_num.text = (stackNum - 1).ToString();
					card.stackBlockDic[this.name] -= 1;
					card.stack_in_field_num--;
					if ((stackNum - 1) == 0)
					{
						FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = false;
					}
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = true;
				}
				break;
			case 1:
                // Plus needs stock left and caps a cell at 40 copies. The button is disabled as
                // soon as either limit is reached, for example going from 39 to 40 copies or from
                // stock 1 to 0.
                if (stock > 0 && stackNum < 40)
                {
					FormationManager.cardInfo.stock.text = (stock - 1).ToString();
					FormationManager.cardInfo.stack_num.text = (stackNum + 1).ToString();
					card.stackBlockDic[this.name] += 1;
					card.stack_in_field_num++;
					if ((stock - 1) <= 0 || (stackNum + 1) >= 40)
					{
						FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = false;
					}
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = true;
                }
                else
                {
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = false;
                }
                break;
			// Flag 3 sets both buttons from the current numbers without changing any count.
			case 3:
                if (stock > 0 && stackNum < 40)
                {
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = true;
                }
                else
                {
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = false;
                }
                if (stackNum > 0)
                {
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = true;
                }
                else
                {
					FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Minus").GetComponent<Button>().interactable = false;
                }
                break;
			}
			// The installed state follows whether every held copy is now on the field.
			if (card.stack_in_field_num >= card.stack_have_num)
			{
				FormationManager.SetInstalledCard(card, this);
			}
			else
			{
				FormationManager.SetInstalledCard(card, null);
			}
			card.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (card.stack_have_num - card.stack_in_field_num).ToString();
			// This needs an entry for this block in stackBlockDic; the Dictionary indexer throws
			// when the key is absent.
			StackText.text = card.stackBlockDic[this.name].ToString();
			FormationManager.SetStackParam(card, System.Convert.ToInt32(FormationManager.cardInfo.stack_num.text));
			FormationManager.CalcDeck();
		}

		/// <summary>
		/// エリア3のカード情報を表示
		/// </summary>
		void ShowCardInfo()
		{
			// Opens the card info view for this block's card; an empty block does nothing.
			if (formationCard != null)
			{
				cardImage.enabled = true;
				FormationManager.AssignCardInfo(formationCard);
				if (formationCard.cardImage != null)
				{
					cardImage.sprite = formationCard.cardImage.sprite;
				}
				FormationManager.cardInfo.card.transform.FindChild("Spinner").gameObject.SetActive(false);
				FormationManager.ShowCardInfo(formationCard);
				
				Button removeButton = FormationManager.CardInfoAnim.transform.FindChild("Remove").GetComponent<Button>();
				// スタックカードだったら、stockの数を更新　ボタン設定
				if (formationCard.card_type == FormationDefine.CardType.STACK)
				{
					Transform trfm = FormationManager.CardInfoAnim.transform;
					FormationManager.cardInfo.stock.text = (formationCard.stack_have_num - formationCard.stack_in_field_num).ToString();
					// Listeners are removed before new ones are added, so reopening the view does
					// not pile up handlers left by earlier blocks. The lambdas capture this block,
					// so Plus and Minus act on this cell's entry.
					trfm.FindChild("Mask/Content/Minus").GetComponent<Button>().onClick.RemoveAllListeners();
					trfm.FindChild("Mask/Content/Plus").GetComponent<Button>().onClick.RemoveAllListeners();
					trfm.FindChild("Mask/Content/Max").GetComponent<Button>().onClick.RemoveAllListeners();
					trfm.FindChild("Mask/Content/Minus").GetComponent<Button>().onClick.AddListener(() =>
						{
							FormationManager._PlaySound("se_sys_tap");
							SetStackNum(formationCard, 0);
						});
					trfm.FindChild("Mask/Content/Plus").GetComponent<Button>().onClick.AddListener(() =>
						{
							FormationManager._PlaySound("se_sys_tap");
							SetStackNum(formationCard, 1);
						});
					// The Max button is hidden for cells, and flag 3 below sets Plus and Minus
					// from the current counts.
					trfm.FindChild("Mask/Content/Max").gameObject.SetActive(false);
					trfm.FindChild("Mask/Content/Stack/Text").GetComponent<Text>().text = formationCard.stackBlockDic[this.name].ToString();
					FormationManager.SetStackParam(formationCard, formationCard.stackBlockDic[this.name]);
					SetStackNum(formationCard, 3);
				}
				removeButton.gameObject.SetActive(true);
				removeButton.onClick.RemoveAllListeners();
				// Remove closes the view, clears InfoBlock and hands this block to
				// FormationManager.RemoveCard.
				removeButton.onClick.AddListener(() =>
					{
						FormationManager._PlaySound("se_sys_menu_cls");
						FormationManager.HideCardInfo();
						FormationManager.InfoBlock = string.Empty;
						FormationManager.RemoveCard(this);
						FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.None;
                        // 現在フォーカスを当てているブロックのフォーカスを解除。
                        FormationManager.ResetFocusBlock();
					});
				if (formationCard.card_type == FormationDefine.CardType.STACK)
				{
					// Stack cards get a second listener, which makes Plus pressable again after
					// the removal.
					removeButton.onClick.AddListener(() => 
						{
							FormationManager.CardInfoAnim.transform.FindChild("Mask/Content/Plus").GetComponent<Button>().interactable = true;
						});
				}
				// Grid mode sends the next taps to the Grid branch of OnPointerUp.
				FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.Grid;
			}
		}

		void UpdateRemoveButton(FormationBlock block_collision)
		{
			// Binds Remove to the block a card was just dropped on, so an open info view removes
			// the card from its new cell and not from the block it left.
			Button removeButton = FormationManager.CardInfoAnim.transform.FindChild("Remove").GetComponent<Button>();
			Debug.Log("update remove " + removeButton.transform.parent.name + "/" + removeButton.name);
			removeButton.gameObject.SetActive(true);
			removeButton.onClick.RemoveAllListeners();
			removeButton.onClick.AddListener(() =>
				{
					FormationManager._PlaySound("se_sys_menu_cls");
					FormationManager.HideCardInfo();
					FormationManager.RemoveCard(block_collision);
					FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.None;
					// 現在フォーカスを当てているブロックのフォーカスを解除。
					FormationManager.ResetFocusBlock();
				});
		}
		/// <summary>
		/// ポインターアップ 情報表示の実行 カード配置の判定
		/// </summary>
		/// <param name="eventData">Event data.</param>
        public void OnPointerUp(PointerEventData eventData)
        {
			// A release that ends a drag is handled by OnEndDrag instead.
			if (isDrag)
			{
				return;
			}
			Debug.Log("pointer up");
			// The dialog mode decides the action: None opens info for this block, List places the
			// selected card, and Grid opens, switches or closes the info view.
			switch (FormationManager.DispCardInfoFlag)
			{
			case FormationDefine.DispCardInfo.None:
				FormationManager._PlaySound("se_sys_window_opn");
				ShowCardInfo();
				FormationManager.InfoBlock = this.name;
				break;
			case FormationDefine.DispCardInfo.List:
				if (FormationManager.SelectedCard == null)
				{
					Debug.Log("FM.SelectedCard is NULL");
					break;
				}
				// A stack card is placed only when a non-zero count was chosen in the panel; any
				// other card is placed at once.
				if ((FormationManager.SelectedCard.card_type != FormationDefine.CardType.STACK) || (FormationManager.cardInfo.stack_num.text != "0"))
				{
					LocateCard();
				}
				break;
			case FormationDefine.DispCardInfo.Grid:
				if (formationCard != null)
				{
					// If the panel animator is not in its Show state, the view is opened.
					// Otherwise, tapping the block already shown closes it, and tapping another
					// block switches the view to that block.
					if (FormationManager.CardInfoAnim.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base Layer.Show"))
					{
						FormationManager._PlaySound("se_sys_window_opn");
						ShowCardInfo();
						FormationManager.InfoBlock = this.name;
					}
					else
					{
						cardImage.enabled = true;
						if (this.name == FormationManager.InfoBlock)
						{
							FormationManager._PlaySound("se_sys_menu_cls");
							FormationManager.HideCardInfo();
							FormationManager.InfoBlock = string.Empty;
							FormationManager.ResetFocusBlock();
						}
						else
						{
							FormationManager._PlaySound("se_sys_window_opn");
							ShowCardInfo();
							FormationManager.InfoBlock = this.name;
						}
					}
					if (formationCard.card_type == FormationDefine.CardType.STACK)
					{
						SetStackNum(formationCard, 3);
					}
				}
				break;
            }
            // Every release that was not a drag clears collisions, disables all block colliders
            // and hides the floating image.
            FormationManager.collisionList.Clear();
            FormationManager.SetActivateAllColliderBlock(false);
            FormationManager.FingerFollowImage.enabled = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
			Debug.Log("ONENDDRAG " + isDrag);
			// Only a real drag is resolved here; a press without movement leaves isDrag false and
			// goes straight to the reset at the end.
			if (isDrag)
			{
                FormationManager.SetFocusBlock(FormationManager.GetBlockColliderList(formationCard.size), false, formationCard.size, FormationManager.DragString);
				// 衝突リストが0場合、場に配置したカードを未配置に戻す。
				if (FormationManager.collisionList.Count == 0)
                {
					// event parasite
					EventPObj.SetActive(false);
					// An empty collision list means the card was dropped away from every enabled
					// block, so it leaves the field: stack copies go back to stock, images and
					// markers are cleared, a vehicle's footprint flags are reset on the deck
					// block, and CalcDeck runs.
					FormationManager._PlaySound("se_sys_menu_cls");
					FormationBlock block = FormationManager.blockDeckFormationBlockDic[this.name];
					// スタックカード
					if (formationCard.card_type == FormationDefine.CardType.STACK)
					{
                        StackText.transform.parent.gameObject.SetActive(false);
						// The cell's shown count leaves the field total: 7 on the field with 3
						// here becomes 4.
						formationCard.stack_in_field_num -= int.Parse(StackText.text);
						formationCard.stackBlockDic.Remove(this.name);
                    }
					SetCollisionBlockImage(this, null);
					formationCard = null;
					// A size other than _11 means a vehicle, so its footprint flags are cleared
					// as well.
					if (!block.formationCard.size.Equals(FormationDefine.CardSize._11))
					{
						PilotObj.SetActive(false);
						FormationManager.SetVehicleFlag(block, block.formationCard, -1);
					}
					if (leaderObj != null)
					{
						leaderObj.SetActive(false);
					}
					FormationManager.SetInstalledCard(block.formationCard, null);
					if (block.formationCard != null && block.formationCard.card_type == FormationDefine.CardType.STACK)
					{
						block.formationCard.StackObj.transform.FindChild("Text").GetComponent<Text>().text = (block.formationCard.stack_have_num - block.formationCard.stack_in_field_num).ToString();
					}
					block.formationCard = null;
					FormationManager.CalcDeck();
			    }
				else
                {
					cardImage.enabled = true;
                    // カードの配置
					FormationManager._PlaySound("se_battle_trap_on");
					FormationManager._PlaySound("se_sys_menu_cls");
					// Otherwise the last block entered is the drop target, and both the target and
					// the dragged block are resolved to their deck blocks by name.
					FormationBlock block_collision = FormationManager.collisionList[FormationManager.collisionList.Count - 1].GetComponent<FormationBlock>();
					FormationBlock block_collision_deck = FormationManager.blockDeckFormationBlockDic[block_collision.name];
					FormationBlock block_drag_deck = FormationManager.blockDeckFormationBlockDic[this.name];
					// 削除ボタン update
					UpdateRemoveButton(block_collision);
					// パラサイトイベント
					if (block_drag_deck.formationCard.is_special)
					{
						// The target takes the dragged card's event marker. For non-vehicle moves
						// this block shows a marker afterwards when the target's deck card had
						// one, since that card moves here in a swap.
						block_collision.EventPObj.SetActive(true);
						EventPObj.SetActive(false);
						if (block_collision_deck.formationCard != null && block_collision_deck.formationCard.is_special && !block_drag_deck.formationCard.card_type.Equals(FormationDefine.CardType.VEHICLE))
						{
							EventPObj.SetActive(true);
						}
					}
					else
					{
						block_collision.EventPObj.SetActive(false);
						if (block_collision_deck.formationCard != null && block_collision_deck.formationCard.is_special && !block_drag_deck.formationCard.card_type.Equals(FormationDefine.CardType.VEHICLE))
						{
							EventPObj.SetActive(true);
						}
					}
					// パイロット
					if (block_drag_deck.formationCard.is_pilot)
					{
						// The pilot marker moves with a pilot card from this block to the target.
						block_collision.PilotObj.SetActive(true);
						PilotObj.SetActive(false);
					}
					// リーダー
					if (leaderObj != null)
					{
						// The leader marker on each side follows the card that ends up there, and
						// it is hidden here when the target held nothing.
						block_collision.leaderObj.SetActive(block_drag_deck.formationCard.is_leader);
						if (block_collision_deck.formationCard != null)
						{
							leaderObj.SetActive(block_collision_deck.formationCard.is_leader);
						}
						else
						{
							leaderObj.SetActive(false);
						}
					}
					// 移動先が自分ではない場合
                	if (block_collision.name != this.gameObject.name)
                	{
						// Dropping on a different block moves the card; dropping it back on its
						// own block only restores its image and markers in the else branch.
						block_collision.RangeText.transform.parent.gameObject.SetActive(true);
						block_collision.RangeText.text = formationCard.range_short;
						// スタックのドラッグの場合
						if (formationCard.card_type == FormationDefine.CardType.STACK)
						{
							// Per-cell stack counts are keyed by block name, so the entries are
							// re-keyed. Two cells of the same stack card swap counts, a different
							// stack card in the target moves its entry to this block, and an empty
							// or non-stack target just takes this cell's entry. With 3 here and 5
							// in the target for the same card, this block ends with 5 and the
							// target with 3.
							int prevStackNum = formationCard.stackBlockDic[this.name];
							block_collision.StackText.transform.parent.gameObject.SetActive(true);
							block_collision.StackText.text = StackText.text;
							if (block_collision.formationCard != null)
							{
								if (block_collision.formationCard.card_type == FormationDefine.CardType.STACK)
								{
									if (formationCard.stackBlockDic.ContainsKey(block_collision.name))
									{
										formationCard.stackBlockDic[this.name] = formationCard.stackBlockDic[block_collision.name];
										formationCard.stackBlockDic[block_collision.name] = prevStackNum;
										StackText.text = formationCard.stackBlockDic[this.name].ToString();
									}
									else
									{
										formationCard.stackBlockDic.Remove(this.name);
										formationCard.stackBlockDic.Add(block_collision.name, prevStackNum);
										int collisionStackNum = block_collision.formationCard.stackBlockDic[block_collision.name];
										block_collision.formationCard.stackBlockDic.Remove(block_collision.name);
										block_collision.formationCard.stackBlockDic.Add(this.name, collisionStackNum);
										StackText.text = collisionStackNum.ToString();
									}
								}
								else
								{
									StackText.transform.parent.gameObject.SetActive(false);
									formationCard.stackBlockDic.Remove(this.name);
									formationCard.stackBlockDic.Add(block_collision.name, prevStackNum);
								}
							}
							else
							{
								StackText.transform.parent.gameObject.SetActive(false);
								formationCard.stackBlockDic.Remove(this.name);
								formationCard.stackBlockDic.Add(block_collision.name, prevStackNum);
							}
						}
						else if (block_collision.StackText != null)
						{
							block_collision.StackText.transform.parent.gameObject.SetActive(false);
						}
						// 上の処理でスタックのプロパティを変更したので、衝突したカードと今カードがスタックの場合
						if (block_collision.formationCard != null
							&& block_collision.formationCard.card_type == FormationDefine.CardType.STACK
							&& formationCard.card_type != FormationDefine.CardType.STACK)
						{
							// When a non-stack card displaces a stack card, the stack card's entry
							// and label move to this block, which it takes in the swap.
							string tempText = block_collision.StackText.text;
							int block_collision_stackNum = block_collision.formationCard.stackBlockDic[block_collision.name];
							block_collision.formationCard.stackBlockDic.Remove(block_collision.name);
							block_collision.formationCard.stackBlockDic.Add(this.name, block_collision_stackNum);
							StackText.text = tempText;
							StackText.transform.parent.gameObject.SetActive(true);
						}

						// カードがユニットの場合
						if (formationCard.size.Equals(FormationDefine.CardSize._11))
						{
							// A card of size _11 swaps with another card of that size in the
							// target, so the target's card and sprite are saved to be put back in
							// this block.
							FormationCard temp_fc = null;
							Sprite tempSprite = null;
							// カードの交差が場合
							if (block_collision.formationCard != null && block_collision.formationCard.size.Equals(FormationDefine.CardSize._11))
							{
								temp_fc = block_collision.formationCard;
								tempSprite = block_collision.cardImage.sprite;
							}
							// 操縦席にセットしてあったパイロットユニットを収納する処理
							if (block_collision_deck.vehicleSetFlag)
							{
								// If a vehicle covers the target deck block, the whole vehicle is
								// removed first, including its markers and grid image.
								FormationBlock blockVehicle = FormationManager.blockDeckFormationBlockDic["Block" + block_collision_deck.deckIndex];
								FormationBlock next = null;
								FormationManager.SetVehicleFlag(blockVehicle, blockVehicle.formationCard, -1);
								string parent_path = "Block" + FormationManager.GetCollisionBlockParentPath(blockVehicle.formationCard.size) + "/";
								next = GameObject.Find("Grid/" + parent_path + blockVehicle.name).GetComponent<FormationBlock>();
								next.EventPObj.SetActive(false);
								next.PilotObj.SetActive(false);
								SetCollisionBlockImage(next, null);
								FormationManager.SetInstalledCard(blockVehicle.formationCard, null);
								next.formationCard = null;
								blockVehicle.formationCard = null;
							}
							SetCollisionBlockImage(block_collision, FormationManager.FingerFollowImage.sprite);
							// The target's grid and deck blocks both receive the dragged card in
							// one chained assignment.
							block_collision.formationCard = block_collision_deck.formationCard = formationCard;
							if (block_collision.name != this.gameObject.name)
							{
								// This block takes the saved card, or becomes empty with its range
								// label hidden when the target was empty or held no card of size
								// _11.
								formationCard = block_drag_deck.formationCard = temp_fc;
								cardImage.sprite = tempSprite;
								if (formationCard == null)
								{
									cardImage.enabled = false;
									RangeText.transform.parent.gameObject.SetActive(false);
								}
								else
								{
									RangeText.text = formationCard.range_short;
								}
							}
                        }
                        else
                        {
							// Larger cards move as a whole footprint: cards and other vehicles
							// overlapping the target footprint are removed, the source footprint
							// is cleared, and the target footprint is marked with the target's
							// block number as anchor.
							List<FormationBlock> pileCardBlockList = GetPileCardList(block_collision_deck, block_drag_deck.formationCard);
							List<FormationBlock> pileVehicleBlockList = GetPileVehicleList(block_collision_deck, block_drag_deck.formationCard);
							int[] vehicle_block_incAry = null;
							vehicle_block_incAry = FormationManager.vehicleBlockIncrementalDic[formationCard.size];
							int vehicle_block_no = int.Parse(block_collision_deck.name.Substring(5));
							Debug.Log("DDD " + pileCardBlockList.Count + " " + pileVehicleBlockList.Count);
							foreach (FormationBlock dupCardBlock in pileCardBlockList)
							{
								FormationBlock dupBlock = GameObject.Find("Grid/Block1_1/" + dupCardBlock.name).GetComponent<FormationBlock>();
								dupBlock.EventPObj.SetActive(false);
								dupBlock.leaderObj.SetActive(false);
								SetCollisionBlockImage(dupBlock, null);
								if (dupBlock.formationCard.card_type == FormationDefine.CardType.STACK)
								{
									dupBlock.StackText.transform.parent.gameObject.SetActive(false);
									dupBlock.formationCard.stackBlockDic.Remove(dupCardBlock.name);
									dupBlock.formationCard.stack_in_field_num -= int.Parse(dupBlock.StackText.text);
								}
								dupBlock.formationCard = null;
								FormationManager.SetInstalledCard(dupCardBlock.formationCard, null);
								dupCardBlock.formationCard = null;
                            }
                            foreach (FormationBlock dupVehicleBlock in pileVehicleBlockList)
                            {
                                // When the old and new footprints overlap, the dragged vehicle's
                                // own anchor appears in the overlap list, and it is skipped here
                                // so it is not removed.
                                if (block_drag_deck.name != dupVehicleBlock.name)
                                {
                                    FormationManager.SetVehicleFlag(dupVehicleBlock, dupVehicleBlock.formationCard, -1);
                                    string parent_path = "Block" + FormationManager.GetCollisionBlockParentPath(dupVehicleBlock.formationCard.size) + "/";
                                    FormationBlock nextBlock = GameObject.Find("Grid/" + parent_path + dupVehicleBlock.name).GetComponent<FormationBlock>();
                                    nextBlock.EventPObj.SetActive(false);
                                    nextBlock.PilotObj.SetActive(false);
                                    SetCollisionBlockImage(nextBlock, null);
									nextBlock.formationCard = null;
									FormationManager.SetInstalledCard(dupVehicleBlock.formationCard, null);
									dupVehicleBlock.formationCard = null;
                                }
                            }
                            SetCollisionBlockImage(block_collision, FormationManager.FingerFollowImage.sprite);
							block_collision.formationCard = formationCard;
							block_collision_deck.formationCard = formationCard;
							block_drag_deck.deckIndex = -1;
							block_drag_deck.vehicleSetFlag = false;
							block_drag_deck.formationCard = null;
							deckIndex = -1;
							vehicleSetFlag = false;
							formationCard = null;
							cardImage.enabled = false;
							cardImage.sprite = null;
							focusImage.enabled = false;
							RangeText.transform.parent.gameObject.SetActive(false);
							// The source footprint is cleared from the dragged block's number plus
							// the offsets stored for the card's size; with offsets {1, 10},
							// Block12 clears Block13 and Block22 as well as itself above.
							vehicle_block_no = int.Parse(block_drag_deck.name.Substring(5));
							vehicle_block_incAry = FormationManager.vehicleBlockIncrementalDic[block_collision_deck.formationCard.size];
							for (int i = 0; i < vehicle_block_incAry.Length; ++i)
							{
								FormationBlock block_deck_pile = FormationManager.blockDeckFormationBlockDic["Block" + (vehicle_block_no + vehicle_block_incAry[i])];
								block_deck_pile.vehicleSetFlag = false;
								block_deck_pile.deckIndex = -1;
							}
							// The same offsets from the target's number mark the new footprint,
							// with each covered block pointing back to the target through
							// deckIndex.
							vehicle_block_no = int.Parse(block_collision_deck.name.Substring(5));
							block_collision_deck.vehicleSetFlag = true;
							block_collision_deck.deckIndex = vehicle_block_no;
	                        for (int i = 0; i < vehicle_block_incAry.Length; ++i)
	                        {
	                            FormationBlock block_deck_pile = FormationManager.blockDeckFormationBlockDic["Block" + (vehicle_block_no + vehicle_block_incAry[i])];
	                            block_deck_pile.vehicleSetFlag = true;
	                            block_deck_pile.deckIndex = vehicle_block_no;
	                        }
						}
                	}
					else
					{
						// Dropped back on its own block: the card image and any markers the card
						// calls for are shown again.
						cardImage.enabled = true;
						if (formationCard.is_special && EventPObj != null)
						{
							EventPObj.SetActive(true);
						}
						if (formationCard.is_pilot && PilotObj != null)
						{
							PilotObj.SetActive(true);
						}
						if (formationCard.is_leader && leaderObj != null)
						{
							leaderObj.SetActive(true);
						}
					}
					FormationManager.prevInfoDialog = FormationDefine.CardType.NONE;
					// CalcDeck runs only when the card actually changed blocks.
					if (block_collision.name != this.gameObject.name)
					{
						FormationManager.CalcDeck();
					}
			    }
			}
            // Whatever the outcome, the drag state is fully reset, canDrag included, so the next
            // press must start over in OnPointerDown.
            FormationManager.collisionList.Clear();
            FormationManager.SetActivateAllColliderBlock(false);
            FormationManager.FingerFollowImage.enabled = false;
			isDrag = false;
			canDrag = false;
        }

		List<FormationBlock> GetPileVehicleList(FormationBlock block_dist, FormationCard fc)
		{
			// Collects the anchor deck blocks of each vehicle covering the footprint a card of
			// size fc.size would take at block_dist, meaning that block plus each offset from
			// vehicleBlockIncrementalDic. Owners are found through the covered block's deckIndex,
			// and each vehicle is listed once.
			List<FormationBlock> result = new List<FormationBlock>();
			FormationBlock fb = block_dist;
			int[] vehicleBlockInc = FormationManager.vehicleBlockIncrementalDic[fc.size];
			int vehicle_block_no = int.Parse(fb.name.Substring(5));
			if (fb.vehicleSetFlag)
			{
				result.Add(FormationManager.blockDeckFormationBlockDic["Block" + fb.deckIndex]);
			}
			for (int i = 0; i < vehicleBlockInc.Length; ++i)
			{
				fb = FormationManager.blockDeckFormationBlockDic["Block" + (vehicle_block_no + vehicleBlockInc[i])];
                if (fb.vehicleSetFlag && !result.Contains(FormationManager.blockDeckFormationBlockDic["Block" + fb.deckIndex]))
				{
					result.Add(FormationManager.blockDeckFormationBlockDic["Block" + fb.deckIndex]);
				}
			}
			return result;
		}

		List<FormationBlock> GetPileCardList(FormationBlock block_dist, FormationCard fc)
		{
			// Collects the deck blocks in the same footprint that hold a card but are not covered
			// by a vehicle, which are the single cards a placement there would overwrite; each
			// block is listed once.
			List<FormationBlock> result = new List<FormationBlock>();
			FormationBlock fb = block_dist;
			int[] vehicleBlockInc = FormationManager.vehicleBlockIncrementalDic[fc.size];
			int vehicle_block_no = int.Parse(fb.name.Substring(5));
			if (!fb.vehicleSetFlag && fb.formationCard != null)
			{
				result.Add(FormationManager.blockDeckFormationBlockDic["Block" + vehicle_block_no]);
			}
			for (int i = 0; i < vehicleBlockInc.Length; ++i)
			{
				fb = FormationManager.blockDeckFormationBlockDic["Block" + (vehicle_block_no + vehicleBlockInc[i])];
				if (!fb.vehicleSetFlag && fb.formationCard != null && !result.Contains(fb))
				{
					result.Add(FormationManager.blockDeckFormationBlockDic["Block" + (vehicle_block_no + vehicleBlockInc[i])]);
				}
			}
			return result;
		}

		public void SetCollisionBlockImage(FormationBlock block_collision, Sprite sprite)
		{
			// A non-null sprite shows the card image and range label; null hides both and clears
			// the sprite. The focus highlight is switched off in both cases.
			bool val = (sprite != null) ? true : false;
			block_collision.cardImage.enabled = val;
			block_collision.focusImage.enabled = false;
			block_collision.RangeText.transform.parent.gameObject.SetActive(val);
			block_collision.cardImage.sprite = sprite;
		}
	}
}
