/*
 * Runs one cell of a card formation editor. A tap shows or toggles the card info panel, a tap
 * while a card is chosen from the list places it, and dragging a placed card moves it, swaps it or
 * removes it. Blocks share state through static members of FormationManager: collisionList is
 * filled by 2D trigger events while the drag image overlaps blocks, and SelectedCard and
 * DispCardInfoFlag are read by the handlers. blockDeckFormationBlockDic maps a block name to the
 * deck-side block that holds occupancy flags. A drag runs OnPointerDown (arms canDrag and shows
 * the follow image), then OnDrag (sets isDrag, moves the image, highlights the target), then
 * OnEndDrag (applies the move and resets both flags).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FormationBlock : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IEndDragHandler, IDragHandler
{

	/// <summary>
	/// Index of the block where the vehicle covering this block is anchored, looked up as "Block" +
	/// deckIndex. It is -1 when no vehicle covers the block, and it is always set together with
	/// vehicleSetFlag.
	/// </summary>
	public int deckIndex = -1;
	FormationManager fMgr;
	public FormationCard formationCard;
	public Image focusImage;
	public Image cardImage;

	/// <summary>
	/// isDrag turns true on the first OnDrag step, and canDrag only in OnPointerDown on a block
	/// that holds a card. OnEndDrag clears both, and OnPointerUp ignores the release while isDrag
	/// is still set.
	/// </summary>
	bool isDrag;
	bool canDrag;

	/// <summary>
	/// True while a multi-cell vehicle's footprint covers this deck block. GetPileCardList skips
	/// such blocks, and GetPileVehicleList follows their deckIndex to the vehicle's anchor.
	/// </summary>
	public bool vehicleSetFlag;

	public Text	RangeText;
	public Text StackText;
	public GameObject EventPObj;
	public GameObject PilotObj;

	static UnityEngine.Events.UnityAction qs;

	string prevInfoDialogName = string.Empty;

	/// <summary>
	/// Must run before any pointer event, because the handlers use the child references found here.
	/// Deck blocks get only the card image. Blocks under Block1_1 also get the range text, the
	/// special marker and the stack counter. Blocks under any other parent get the range text, the
	/// special marker and the pilot marker.
	/// </summary>
	public void Initialize(FormationManager fmgr)
	{
		fMgr = fmgr;
		cardImage = transform.FindChild ("CardImage").GetComponent<Image> ();

		if (transform.parent.name != "Deck") {
			RangeText = transform.FindChild ("Range/Text").GetComponent<Text> ();
			EventPObj = transform.FindChild ("Epc").gameObject;
		} 

		if (transform.parent.name == "Block1_1") {
			
			StackText = transform.FindChild ("Stack/Text").GetComponent<Text> ();

		} else if (transform.parent.name != "Deck") {
			
			PilotObj = transform.FindChild ("Pilot").gameObject;
		}

		// focusImage is this object's own Image, used as the highlight frame that drag and trigger
		// code swap sprites on.
		focusImage = GetComponent<Image> ();
	}

	/// <summary>
	/// Each overlap during a drag appends this block, so the most recently entered block sits last
	/// in the list. OnDrag and OnEndDrag treat that last entry as the drop target.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider)
	{
		FormationManager.collisionList.Add(this.gameObject);

	}

	void OnTriggerExit2D(Collider2D collider)
	{
		FormationManager.collisionList.Remove(this.gameObject);
		// Leaving restores the normal frame sprite, undoing the drop highlight that OnDrag set on
		// this same Image.
		focusImage.sprite = FormationManager.DeckFocus[1];
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// A drag is armed only for an occupied block and only outside list mode. In list mode a
		// tap instead places SelectedCard through OnPointerUp.
		DebugEx.Log("OnPointerDown");
		//カードがセットされている場合
		if (formationCard != null && FormationManager.DispCardInfoFlag != FormationDefine.DispCardInfo.List) {

			//カードの画像情報を、ドラッグ用UIImageにセットする。
			FormationManager.FingerFollowImage.enabled = true;
			FormationManager.FingerFollowImage.sprite = cardImage.sprite;
			cardImage.enabled = false;

			// The mouse position is divided by dragRatio to turn screen pixels into the follow
			// object's anchored coordinates. OnDrag repeats this on every step.
			FormationManager.FingerFollowObject.anchoredPosition = new Vector2 (Input.mousePosition.x / FormationManager.dragRatio, Input.mousePosition.y / FormationManager.dragRatio);

			//ドラッグ可能状態にする
			canDrag = true;

			// The colliders returned for this card size are activated, so trigger events can fill
			// collisionList while the card is dragged.
			List<BoxCollider2D> colliderdasd = FormationManager.GetBlockColliderList (formationCard.size);
			FormationManager.SetActiveColliderBlock (colliderdasd, true);
			FormationManager.ResetFocusBlock();

			FormationManager.SetFocusBlock (FormationManager.GetBlockColliderList (formationCard.size), true, formationCard.size);
		} else {
			canDrag = false;
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Without canDrag (an empty block or list mode) drag events do nothing. isDrag then stays
		// false, so OnEndDrag also skips its work.
		if (canDrag) {

			//ドラッグ状態にする
			if (isDrag == false && 
				( FormationManager.DispCardInfoFlag == FormationDefine.DispCardInfo.Grid ) && 
				FormationManager.DispCardInfoDialog == true) {

				FormationManager.HideCardInfo ();
				FormationManager.InfoBlock = string.Empty;
				FormationManager.SetActiveColliderBlock (FormationManager.GetBlockColliderList (formationCard.size), true);
			}
			isDrag = true;

			//ドラッグが移動中の「画像」をドラッグに合わせて移動させる。
			FormationManager.FingerFollowObject.anchoredPosition = new Vector2 (Input.mousePosition.x / FormationManager.dragRatio , Input.mousePosition.y  / FormationManager.dragRatio);

			FormationManager.SetFocusBlock (FormationManager.GetBlockColliderList (formationCard.size), true , formationCard.size );

			// The last block entered is where a drop would land, so only that block gets the drop
			// highlight sprite.
			if (FormationManager.collisionList.Count != 0) {
				Image i = FormationManager.collisionList [FormationManager.collisionList.Count - 1].GetComponent<Image> ();
				i.enabled = true;
				i.sprite = FormationManager.DeckFocus [2];
			}
		}
	}

	/// <summary>
	/// Places SelectedCard as a vehicle anchored at this block. First, each card under its
	/// footprint that is not vehicle-covered is removed from the Block1_1 layer, with stack counts
	/// returned to stock. Next, each vehicle overlapping the footprint is removed from its size
	/// layer. The new anchor flags are set only after that, because the old vehicles' flag clearing
	/// could otherwise unset blocks the new footprint shares.
	/// </summary>
	void VehicleInsert()
	{
		// Substring(5) skips the "Block" prefix, so a block named Block12 gives anchor index 12.
		int i = int.Parse (this.name.Substring (5));
		FormationBlock current = this;
		FormationBlock d_block = FormationManager.blockDeckFormationBlockDic [name];
		List < FormationBlock > pile_list = GetPileCardList (d_block, FormationManager.SelectedCard);
		List < FormationBlock > pv_list = GetPileVehicleList (d_block, FormationManager.SelectedCard);

		foreach (FormationBlock b in pile_list) {
			// Single-cell cards are drawn on the Grid/Block1_1 object with the same name, so that
			// copy is the one whose image and card are cleared.
			FormationBlock bl = GameObject.Find ("Grid/Block1_1/" + b.name).GetComponent<FormationBlock> ();
			FormationManager.SetCollisionBlockImage (ref bl, null);
			if (bl.formationCard.card_type == FormationDefine.CardType.STACK) {
				bl.StackText.transform.parent.gameObject.SetActive (false);
				bl.formationCard.stackBlockDic.Remove (b.name);
				// The count on the covered block goes back to stock. For example, with
				// stack_have_num 10, stack_in_field_num 7 and 3 on this block, the field total
				// drops to 4 and the counter shows 6 remaining.
				bl.formationCard.stack_in_field_num -= int.Parse (bl.StackText.text);
				bl.formationCard.StackObj.transform.FindChild ("Text").GetComponent<Text> ().text = (bl.formationCard.stack_have_num - bl.formationCard.stack_in_field_num).ToString ();
			}
			FormationManager.SetInstalledCard (b.formationCard, null);

			bl.formationCard = null;

			b.formationCard = null;
		}

		foreach (FormationBlock b in pv_list) {
			FormationBlock bl = null;
			FormationManager.SetVehicleFlag (b, b.formationCard, -1);

			// Vehicles are drawn on a grid layer chosen by their size, so the path is rebuilt from
			// the vehicle's size before its image block is found.
			string blocknum = "Block" + FormationManager.GetCollisionBlockParentPath (b.formationCard.size) + "/";

			bl = GameObject.Find ("Grid/" + blocknum + b.name).GetComponent<FormationBlock> ();
			FormationManager.SetCollisionBlockImage (ref bl, null);
			if (bl.formationCard != null && bl.formationCard.is_pilot) {
				bl.PilotObj.SetActive (false);
			}
			if (bl.formationCard != null && bl.formationCard.is_special) {
				bl.EventPObj.SetActive (false);
			}
			bl.formationCard = null;
			FormationManager.SetInstalledCard (b.formationCard, null);

			b.formationCard = null;

		}

		d_block.deckIndex = i;

		FormationManager.SetVehicleFlag (d_block, FormationManager.SelectedCard, i);
		current.formationCard = FormationManager.SelectedCard;
		FormationManager.SetInstalledCard (formationCard, current);
		d_block.formationCard = FormationManager.SelectedCard;
	}

	/// <summary>
	/// Places FormationManager.SelectedCard on this block after it was chosen from the list.
	/// Vehicles go through VehicleInsert. Other cards replace whatever occupied the deck block,
	/// including another stack card's count or a vehicle covering the block. Afterwards the panel
	/// is closed, the display state resets to None, collisionList is cleared and CalcDeck runs.
	/// </summary>
	public void LocateCard()
	{
		FormationManager._PlaySound ("se_battle_trap_on");
		FormationManager._PlaySound("se_sys_menu_cls");

		FormationBlock current = this;
		FormationBlock d_block = null;

		if(FormationManager.SelectedCard.is_special){

			EventPObj.SetActive (true);
		}

		if(FormationManager.SelectedCard.is_pilot){

			PilotObj.SetActive (true);
		}


		if (FormationManager.SelectedCard.card_type == FormationDefine.CardType.VEHICLE) {
			VehicleInsert ();
			SetCollisionBlockImage (this, FormationManager.FingerFollowImage.sprite);
		} else {
			//スタックConter
			if (FormationManager.SelectedCard.card_type == FormationDefine.CardType.STACK) {	
				StackText.transform.parent.gameObject.SetActive (true);
				// The count placed here is whatever the info panel's chooser currently shows.
				StackText.text = FormationManager.cardInfo.stack_num.text;
				FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent<Button> ().interactable = true;
				// Re-placing the same stack card on a block it already holds adjusts the field
				// total by the difference. With 3 stored and 5 chosen, stack_in_field_num -= (3 -
				// 5) adds 2, and the entry becomes 5.
				if (FormationManager.SelectedCard.stackBlockDic.ContainsKey (name)) {
					FormationManager.SelectedCard.stack_in_field_num -= (FormationManager.SelectedCard.stackBlockDic [name] - int.Parse(FormationManager.cardInfo.stack_num.text));
					FormationManager.SelectedCard.stackBlockDic [name] = int.Parse(FormationManager.cardInfo.stack_num.text);
				} else {

					FormationManager.SelectedCard.stack_in_field_num += int.Parse(FormationManager.cardInfo.stack_num.text);
					FormationManager.SelectedCard.stackBlockDic.Add (name, int.Parse(FormationManager.cardInfo.stack_num.text));
				}

				// The card's counter shows the remaining stock, stack_have_num minus
				// stack_in_field_num.
				FormationManager.SelectedCard.StackObj.transform.FindChild ("Text").GetComponent<Text> ().text = (FormationManager.SelectedCard.stack_have_num - FormationManager.SelectedCard.stack_in_field_num).ToString ();
				// The chooser is reset to 0, which OnPointerUp treats as nothing to place for a
				// stack card.
				FormationManager.cardInfo.stack_num.text = "0";

				//スタック数(場におかれているスタック数の合計)がスタック保持数より多い場合 貼り付け完了
				if (FormationManager.SelectedCard.stack_in_field_num >= FormationManager.SelectedCard.stack_have_num) {
					FormationManager.SetInstalledCard (FormationManager.SelectedCard, current);
				}

			} else {
				StackText.transform.parent.gameObject.SetActive (false);

				//スタックじゃない場合はブロックに登録する
				FormationManager.SetInstalledCard (FormationManager.SelectedCard, current);
			}

			d_block = FormationManager.blockDeckFormationBlockDic [name];

			current = GameObject.Find ("Grid/Block1_1/" + name).GetComponent<FormationBlock>();

			//車両を外して他のカードに差し替えてたらDeckの車両セット解除
			if (formationCard != null && formationCard.size == FormationDefine.FormationSize.ONE && formationCard.serial != FormationManager.SelectedCard.serial) {
				FormationManager.SetInstalledCard (formationCard, null);
			}

			// A different stack card on this deck block gives back its whole count for this block
			// and loses its entry. For the same card, the count was already adjusted above.
			if (d_block.formationCard != null && d_block.formationCard.card_type == FormationDefine.CardType.STACK) {
				if (d_block.formationCard.serial != FormationManager.SelectedCard.serial) {
					d_block.formationCard.stack_in_field_num -= (d_block.formationCard.stackBlockDic [d_block.name]);
					d_block.formationCard.StackObj.transform.FindChild ("Text").GetComponent<Text> ().text = (d_block.formationCard.stack_have_num - d_block.formationCard.stack_in_field_num).ToString ();
					DebugEx.Log ("not SAME CARD");
					d_block.formationCard.stackBlockDic.Remove (d_block.name);
				} else {
					DebugEx.Log ("SAME CARD");
				}
			}

			//このブロックが車両ブロックだったらセットフラグをリセットして色を消す
			if (d_block.vehicleSetFlag) {
				FormationBlock d_vehicle = FormationManager.blockDeckFormationBlockDic ["Block" + d_block.deckIndex ];

				FormationBlock d_block_tmp = null;
				FormationManager.SetVehicleFlag (d_vehicle, d_vehicle.formationCard ,-1);

				string blocknum = "Block" + FormationManager.GetCollisionBlockParentPath (d_vehicle.formationCard.size) + "/";

				d_block_tmp = GameObject.Find ("Grid/" + blocknum + d_vehicle.name).GetComponent<FormationBlock> ();

				FormationManager.SetCollisionBlockImage (ref d_block_tmp, null);

				FormationManager.SetInstalledCard (d_vehicle.formationCard, null);
				d_block_tmp.formationCard = null;
				d_vehicle.formationCard = null;


			}
				
			// Both this grid block and its deck counterpart reference the placed card, because the
			// drag and removal code reads each of them.
			formationCard = FormationManager.SelectedCard;
			d_block.formationCard = FormationManager.SelectedCard;
			SetCollisionBlockImage (this,FormationManager.FingerFollowImage.sprite);
		}

		// RangeText is set for both paths, so every placement shows the card's short range.
		RangeText.text = FormationManager.SelectedCard.range_short;

		FormationManager.HideCardInfo ();
		FormationManager.InfoBlock = string.Empty;
		StartCoroutine (FormationManager.AutoStopAnimation(FormationManager.CardInfoAnim));
		FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.None;
		FormationManager.prevInfoDialog = FormationDefine.CardType.NONE;	
		FormationManager.collisionList.Clear ();
		FormationManager.CalcDeck();
	}

	/// <summary>
	/// スタック数 加算・減算 SFlag = 0:減算, 1: 加算, 3: 固定
	/// </summary>
	public void SetStackNum(FormationCard card , int flag)	//0:減算, 1: 加算, 3: 固定
	{
		// Reads the remaining stock and the chosen count from the info panel texts and applies the
		// step. It then writes back the remaining count, installed state, this block's counter and
		// SetStackParam, and recalculates the deck. Steps 0 and 1 need an entry for this block's
		// name in card.stackBlockDic. Any flag other than 0, 1 or 3 only runs the final refresh.
		if (card.card_type != FormationDefine.CardType.STACK)
			return;

		int stock =  System.Convert.ToInt32 (FormationManager.cardInfo.stock.text);
		int stack =  System.Convert.ToInt32 (FormationManager.cardInfo.stack_num.text);
		switch(flag){
		case 0:	//引き算
			// A decrement needs stock below stack_have_num and keeps the count at 1 or more. For
			// example, stock 4 and stack 2 become stock 5 and stack 1.
			if (stock < card.stack_have_num && stack > 1) {
				FormationManager.cardInfo.stock.text =  (stock + 1).ToString ( );
				FormationManager.cardInfo.stack_num.text =  (stack - 1).ToString ( );
				// 減算なので更新
				card.stackBlockDic [name] = (card.stackBlockDic [name] - 1);
				card.stack_in_field_num--;

				if (stack - 1 == 0) {
					FormationManager.CardInfoAnim.transform.FindChild ("Minus").GetComponent <Button> ().interactable = false;
				}

				FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().interactable = true;
			}
			break;
		case 1: //足し算
			// An increment needs stock left and caps the count at 40. With stock 1 and stack 39
			// the result is 0 and 40, and Plus is disabled.
			if (stock > 0 && stack < 40) {
				FormationManager.cardInfo.stock.text =  (stock - 1).ToString ( );
				FormationManager.cardInfo.stack_num.text = (stack + 1).ToString ( );
				//足し算なので更新
				card.stackBlockDic [name] = (card.stackBlockDic [name] + 1);
				card.stack_in_field_num++;

				if (stock - 1 <= 0 || stack + 1 >= 40) {
					FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().interactable = false;
				}

				FormationManager.CardInfoAnim.transform.FindChild ("Minus").GetComponent <Button> ().interactable = true;

			} else {
				FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().interactable = false;
			}
			break;
		case 3: //固定
			// Mode 3 changes no counts. It only sets Plus and Minus to match the current stock and
			// count.
			if (stock <= 0 || stack >= 40) {
				FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().interactable = false;
			} else {
				FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().interactable = true;
			}
			if (stack <= 0) {
				FormationManager.CardInfoAnim.transform.FindChild ("Minus").GetComponent <Button> ().interactable = false;
			} else {
				FormationManager.CardInfoAnim.transform.FindChild ("Minus").GetComponent <Button> ().interactable = true;
			}
			break;
		}
			
		card.StackObj.transform.FindChild ("Text").GetComponent<Text> ().text = (card.stack_have_num - card.stack_in_field_num).ToString ();

		// The card is registered at this block once all its stock is on the field, and
		// unregistered otherwise.
		if (card.stack_in_field_num >= card.stack_have_num) {
			FormationManager.SetInstalledCard (card, this);
		} else {
			FormationManager.SetInstalledCard (card, null);
		}

		// The block's own counter is taken from the per-block dictionary, not from the panel text.
		StackText.text = card.stackBlockDic [name].ToString ();

		FormationManager.SetStackParam (card, System.Convert.ToInt32 (FormationManager.cardInfo.stack_num.text));

		FormationManager.CalcDeck ();

	}

	/// <summary>
	/// Opens the info panel for this block's card and wires its buttons; an empty block does
	/// nothing. RemoveAllListeners before each AddListener keeps repeated opens from stacking
	/// handlers. The lambdas read the formationCard field when clicked, not when they were wired.
	/// </summary>
	void ShowCardInfo()
	{
		//アイコン表示の時
		if (formationCard != null) {
			
			cardImage.enabled = true;
			FormationManager.AssignCardInfo (formationCard);

			// A card with no image keeps the block's current sprite.
			if (formationCard.cardImage != null) {
				cardImage.sprite = formationCard.cardImage.sprite;
			}

			FormationManager.cardInfo.card.transform.FindChild ("Spinner").gameObject.SetActive(false);
			FormationManager.ShowCardInfo (formationCard);

			Transform my = FormationManager.CardInfoAnim.transform;
			Button RemoveButton = my.FindChild ("Remove").GetComponent<Button> ();

			//スタック機能
			if (formationCard.card_type == FormationDefine.CardType.STACK) {
				FormationManager.cardInfo.stock.text = (formationCard.stack_have_num - formationCard.stack_in_field_num).ToString ();
				FormationManager.CardInfoAnim.transform.FindChild ("Minus").GetComponent <Button> ().onClick.RemoveAllListeners();
				FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().onClick.RemoveAllListeners();
				FormationManager.CardInfoAnim.transform.FindChild ("Max").GetComponent <Button> ().onClick.RemoveAllListeners();
				FormationManager.CardInfoAnim.transform.FindChild ("Minus").GetComponent <Button> ().onClick.AddListener (() => {
					FormationManager._PlaySound("se_sys_tap");
					SetStackNum (formationCard,0);
				});
				FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().onClick.AddListener (() => {
					FormationManager._PlaySound("se_sys_tap");
					SetStackNum (formationCard,1);
				});
				// The Max button is hidden for cards opened from the grid.
				FormationManager.CardInfoAnim.transform.FindChild ("Max").gameObject.SetActive (false);

				FormationManager.CardInfoAnim.transform.FindChild ("Stack/Text").GetComponent <Text>().text = formationCard.stackBlockDic[name].ToString();
				FormationManager.SetStackParam (formationCard, formationCard.stackBlockDic [name]);
				// Mode 3 then enables Plus and Minus according to the counts just loaded.
				SetStackNum (formationCard, 3);
			}


			RemoveButton.gameObject.SetActive (true);
			RemoveButton.onClick.RemoveAllListeners ();
			RemoveButton.onClick.AddListener (() => {
				FormationManager._PlaySound("se_sys_menu_cls");
				FormationManager.HideCardInfo();
				FormationManager.InfoBlock = string.Empty;
				FormationManager.RemoveCard (this);

				FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.None;
				FormationManager.ResetFocusBlock ();
			});


			// Stack cards get a second Remove listener, which runs after the removal listener
			// added above and re-enables Plus.
			if (formationCard.card_type == FormationDefine.CardType.STACK) {
				RemoveButton.onClick.AddListener (() => {

					FormationManager.CardInfoAnim.transform.FindChild ("Plus").GetComponent <Button> ().interactable = true;
				});
			}

			// Grid mode makes later taps in OnPointerUp toggle or switch the panel instead of
			// opening it fresh.
			FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.Grid;

		}
	}
	/// <summary>
	/// Rewires Remove to the block a card was just dropped onto, so the open panel removes the card
	/// from its new place. Unlike the listener in ShowCardInfo, this one leaves InfoBlock as it
	/// was.
	/// </summary>
	void UpdateRemoveButton(FormationBlock block_collision)
	{
		Button RemoveButton = FormationManager.CardInfoAnim.transform.FindChild ("Remove").GetComponent<Button> ();

		DebugEx.Log ("update remove " + RemoveButton.transform.parent.name + "/" + RemoveButton.name);
		RemoveButton.gameObject.SetActive (true);
		RemoveButton.onClick.RemoveAllListeners ();
		RemoveButton.onClick.AddListener (() => {
			FormationManager._PlaySound("se_sys_menu_cls");
			FormationManager.HideCardInfo();
			FormationManager.RemoveCard (block_collision);

			FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.None;
			FormationManager.ResetFocusBlock ();
		});
	}


	//ボタンがＵＰしたとき（クリックしたとき）
	public void OnPointerUp(PointerEventData eventData)
	{
		//ドラッグ状態であれば処理をしない
		if (isDrag) return;
		DebugEx.Log("pointer up");

		// A release that ends a drag has already returned above, since isDrag is cleared only at
		// the end of OnEndDrag. The cases below handle a plain tap, chosen by the panel state.
		switch (FormationManager.DispCardInfoFlag) {
		//カード情報を表示してない状態の時
		case FormationDefine.DispCardInfo.None:
			{
				FormationManager._PlaySound("se_sys_window_opn");
				ShowCardInfo ();
				FormationManager.InfoBlock = this.name;
				break;
			}
		//カード情報を表示している状態の時
		case FormationDefine.DispCardInfo.List:
			{
				
				if (FormationManager.SelectedCard == null) DebugEx.Log ("FM.SelectedCard is NULL");
				
				// A stack card with count 0 in the chooser is not placed.
				if (FormationManager.SelectedCard.card_type == FormationDefine.CardType.STACK && FormationManager.cardInfo.stack_num.text == "0") {
				} else {
					LocateCard();
				}

				break;
			}
		
		//グリッド上のカードをタップした場合
		case FormationDefine.DispCardInfo.Grid:
			{
				if (this.formationCard != null) {

					//カード情報がまだ展開されてない時
					if (FormationManager.CardInfoAnim.GetCurrentAnimatorStateInfo (0).nameHash != Animator.StringToHash ("Base Layer.Show") ) {
						FormationManager._PlaySound("se_sys_window_opn");
						ShowCardInfo ();
						FormationManager.InfoBlock = name;

					} else {

						//既にカード情報が展開されている場合
						cardImage.enabled = true;

						//選択状態のカードをトグルしたとき　もしくは カードレベルの更新を行ったとき
						if (name == FormationManager.InfoBlock) {
							// InfoBlock holds the name of the block whose info is shown. Tapping
							// that same block closes the panel, and tapping another block switches
							// the panel to it.
							FormationManager._PlaySound("se_sys_menu_cls");
							FormationManager.HideCardInfo ();
							FormationManager.InfoBlock = string.Empty;

						} else {
							FormationManager._PlaySound("se_sys_window_opn");
							ShowCardInfo ();
							FormationManager.InfoBlock = name;
						}

					}

					//ここからはルール１追加分の記述
					if (this.formationCard.card_type == FormationDefine.CardType.STACK) {
						// Mode 3 refreshes the Plus and Minus buttons for the stack card just
						// tapped.
						SetStackNum (this.formationCard, 3);
					}


				}

				break;		
			}	
		}

		// Every tap ends by undoing the setup OnPointerDown may have done, since no OnEndDrag work
		// follows a tap.
		FormationManager.collisionList.Clear ();
		FormationManager.SetActivateAllColliderBlock (false);
		FormationManager.FingerFollowImage.enabled = false;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		DebugEx.Log ("ONENDDRAG " + isDrag);

		//セット中 かつ　ドラッグ中に呼ばれる
		if (isDrag) {

			// The focus frames shown for this card size during the drag are turned off.
			FormationManager.SetFocusBlock (FormationManager.GetBlockColliderList (formationCard.size), false , formationCard.size);

			//現在対象しているコライダーの数が０（位置を動かして元に戻した状態）の場合
			if (FormationManager.collisionList.Count == 0) {

				// Dropped onto no block, the card is taken off this block. Stack counts return to
				// stock, a multi-cell vehicle's flags are cleared, and the card is marked not
				// installed.
				EventPObj.SetActive (false);

				FormationManager._PlaySound("se_sys_menu_cls");
				FormationBlock d_block = FormationManager.blockDeckFormationBlockDic [name];

				SetCollisionBlockImage (this, null);
				if (formationCard.card_type == FormationDefine.CardType.STACK) {
					StackText.transform.parent.gameObject.SetActive (false);
					formationCard.stack_in_field_num -= int.Parse (StackText.text);
					formationCard.stackBlockDic.Remove (name);
					formationCard.StackObj.transform.FindChild ("Text").GetComponent<Text> ().text = (formationCard.stack_have_num - formationCard.stack_in_field_num).ToString ();
				}
				// formationCard is cleared here, but d_block is the separate deck object and still
				// holds the card for the steps below.
				formationCard = null;

				if (d_block.formationCard.size != FormationDefine.FormationSize.ONE) {
					PilotObj.SetActive (false);
					FormationManager.SetVehicleFlag (d_block, d_block.formationCard, -1);
				}

				FormationManager.SetInstalledCard (d_block.formationCard, null);
				d_block.formationCard = null;


				FormationManager.CalcDeck ();

			} else {

				cardImage.enabled = true;

				FormationManager._PlaySound("se_battle_trap_on");
				FormationManager._PlaySound("se_sys_menu_cls");

				// The last block entered is the target. dest and org are the deck counterparts of
				// the target and the source, and they hold card references and vehicle flags.
				FormationBlock b = FormationManager.collisionList [FormationManager.collisionList.Count - 1].GetComponent<FormationBlock> ();
				FormationBlock dest = FormationManager.blockDeckFormationBlockDic [b.name];
				FormationBlock org = FormationManager.blockDeckFormationBlockDic [name];

				// The open panel's Remove button now acts on the target block.
				UpdateRemoveButton(b);

				//　ソートのアニメーション
				if (org.formationCard.is_special) {
					// The special marker follows the moved card. This block keeps one only when a
					// non-vehicle move brings a special card from the target back here.
					b.EventPObj.SetActive (true);
					EventPObj.SetActive (false);
					if (dest.formationCard != null && dest.formationCard.is_special && org.formationCard.card_type != FormationDefine.CardType.VEHICLE) {
						EventPObj.SetActive (true);
					}
				} else {
					b.EventPObj.SetActive (false);
					if (dest.formationCard != null && dest.formationCard.is_special && org.formationCard.card_type != FormationDefine.CardType.VEHICLE) {
						EventPObj.SetActive (true);
					}
				}
				if (org.formationCard.is_pilot) {
					b.PilotObj.SetActive (true);
					PilotObj.SetActive (false);
				}


				// The names differ only when the card moves to another block. Otherwise the else
				// branch just restores what the drag start hid.
				if (b.name != gameObject.name) {

					//（カード操作１）カードレンジ表示特殊
					b.RangeText.transform.parent.gameObject.SetActive (true);

					b.RangeText.text = formationCard.range_short;

					// Stack counts are keyed by block name, so a move re-keys them. If the same
					// stack card also sits on the target, the two counts are swapped. If another
					// stack card is there, each card's entry is re-keyed to the other block, and
					// this block shows the incoming count.
					if (formationCard.card_type == FormationDefine.CardType.STACK) {
						int stack_num = formationCard.stackBlockDic [name];
						b.StackText.transform.parent.gameObject.SetActive (true);
						b.StackText.text = StackText.text;
						if (b.formationCard != null) {
							if (b.formationCard.card_type == FormationDefine.CardType.STACK) {
								if (formationCard.stackBlockDic.ContainsKey (b.name)) {
									formationCard.stackBlockDic [name] = formationCard.stackBlockDic [b.name];
									formationCard.stackBlockDic [b.name] = stack_num;
									StackText.text = formationCard.stackBlockDic [name].ToString ();
								} else {
									formationCard.stackBlockDic.Remove (name);
									formationCard.stackBlockDic.Add (b.name, stack_num);
									int i = b.formationCard.stackBlockDic [b.name];
									b.formationCard.stackBlockDic.Remove (b.name);
									b.formationCard.stackBlockDic.Add (name, i);
									StackText.text = i.ToString ();
								}
							} else {
								StackText.transform.parent.gameObject.SetActive (false);
								formationCard.stackBlockDic.Remove (name);
								formationCard.stackBlockDic.Add (b.name, stack_num);
							}
						} else {
							StackText.transform.parent.gameObject.SetActive (false);
							formationCard.stackBlockDic.Remove (name);
							formationCard.stackBlockDic.Add (b.name, stack_num);
						}

					} else {
						if (b.StackText != null) {
							b.StackText.transform.parent.gameObject.SetActive (false);
						}
					}

					// When a non-stack card moves onto a stack card, that stack card comes to this
					// block. Its entry is re-keyed to this name, and its counter text moves here.
					if (b.formationCard != null) {
						if (b.formationCard.card_type == FormationDefine.CardType.STACK) {
							if (formationCard.card_type != FormationDefine.CardType.STACK) {
								string tempStackText = b.StackText.text;
								int i = b.formationCard.stackBlockDic [b.name];
								b.formationCard.stackBlockDic.Remove (b.name);
								b.formationCard.stackBlockDic.Add (name, i);
								StackText.text = tempStackText;
								StackText.transform.parent.gameObject.SetActive (true);
							}
						}
					}
					// For a single-cell card, any multi-cell vehicle covering the target is
					// removed first. A single-cell card already on the target is swapped back to
					// this block.
					if (formationCard.size == FormationDefine.FormationSize.ONE) {
						// 一マス車両

						// 一時保持
						FormationCard temp_vehicle_fc = null;
						Sprite temp_vehicle_image = null;
						// Only a single-cell card on the target is kept for the swap; any other
						// card there is overwritten.
						if (b.formationCard != null && b.formationCard.size == FormationDefine.FormationSize.ONE) {
							temp_vehicle_fc = b.formationCard;
							temp_vehicle_image = b.cardImage.sprite;
						}

						if (dest.vehicleSetFlag) {
							FormationBlock d_vehicle = FormationManager.blockDeckFormationBlockDic ["Block" + dest.deckIndex];

							FormationManager.SetVehicleFlag (d_vehicle, d_vehicle.formationCard, -1);

							string blocknum = "Block" + FormationManager.GetCollisionBlockParentPath (d_vehicle.formationCard.size) + "/";
							FormationBlock d_block_tmp = null;
							d_block_tmp = GameObject.Find ("Grid/" + blocknum + d_vehicle.name).GetComponent<FormationBlock> ();
							d_block_tmp.EventPObj.SetActive (false);
							d_block_tmp.PilotObj.SetActive (false);

							SetCollisionBlockImage (d_block_tmp, null);

							FormationManager.SetInstalledCard (d_vehicle.formationCard, null);
							d_block_tmp.formationCard = null;
							d_vehicle.formationCard = null;
						}

						SetCollisionBlockImage (b, FormationManager.FingerFollowImage.sprite);
						b.formationCard = dest.formationCard = formationCard;

						if (b.name != gameObject.name) {
							// The source block and its deck counterpart take the swapped card, or
							// become empty if there was none.
							formationCard = org.formationCard = temp_vehicle_fc;
							cardImage.sprite = temp_vehicle_image;
							if (formationCard == null) {
								cardImage.enabled = false;
								RangeText.transform.parent.gameObject.SetActive (false);
							} else {
								RangeText.text = formationCard.range_short;
							}
						}

					} else {
						// 二マス以上の車体

						List < FormationBlock > pile_list = GetPileCardList (dest, org.formationCard);
						// For a multi-cell vehicle, cards and other vehicles under the footprint
						// at dest are removed. The check on org skips the moved vehicle itself
						// when its old and new footprints overlap.
						List < FormationBlock > pv_list = GetPileVehicleList (dest, org.formationCard);

						int[] vehicle_incremental_arr = null;

						vehicle_incremental_arr = FormationManager.vehicleBlockIncrementalDic [formationCard.size];

						// Substring(5) drops the "Block" prefix to get the new anchor's index.
						int index_now = int.Parse (dest.name.Substring (5));

						DebugEx.Log ("DDD " + pile_list.Count + " " + pv_list.Count);

						foreach (FormationBlock p in pile_list) {
							FormationBlock bl = GameObject.Find ("Grid/Block1_1/" + p.name).GetComponent<FormationBlock> ();
							bl.EventPObj.SetActive(false);
							SetCollisionBlockImage (bl, null);
							if (bl.formationCard.card_type == FormationDefine.CardType.STACK) {
								bl.StackText.transform.parent.gameObject.SetActive (false);
								bl.formationCard.stackBlockDic.Remove (p.name);
								bl.formationCard.stack_in_field_num -= int.Parse (bl.StackText.text);

							}
							bl.formationCard = null;

							FormationManager.SetInstalledCard (p.formationCard, null);

							p.formationCard = null;

						}


						foreach (FormationBlock p in pv_list) {

							// 自身でなければ
							if (org.name != p.name) {
								FormationManager.SetVehicleFlag (p, p.formationCard, -1);

								string blocknum = "Block" + FormationManager.GetCollisionBlockParentPath (p.formationCard.size) + "/";
								FormationBlock d_block_tmp = null;
								d_block_tmp = GameObject.Find ("Grid/" + blocknum + p.name).GetComponent<FormationBlock> ();
								d_block_tmp.EventPObj.SetActive (false);
								d_block_tmp.PilotObj.SetActive (false);
								SetCollisionBlockImage (d_block_tmp, null);
								d_block_tmp.formationCard = null;

								FormationManager.SetInstalledCard (p.formationCard, null);

								p.formationCard = null;
							}
						}

						SetCollisionBlockImage (b, FormationManager.FingerFollowImage.sprite);
						b.formationCard = formationCard;
						dest.formationCard = formationCard;

						// The old anchor and this block are emptied before the flags are rewritten
						// below.
						org.deckIndex = -1;
						org.vehicleSetFlag = false;
						org.formationCard = null;

						deckIndex = -1;
						vehicleSetFlag = false;

						// set card null
						formationCard = null;
						cardImage.enabled = false;
						cardImage.sprite = null;
						focusImage.enabled = false;
						RangeText.transform.parent.gameObject.SetActive (false);
						
						// set flag
						index_now = int.Parse(name.Substring(5));
						// formationCard is already null, so the size is read from dest. The old
						// footprint around this block is cleared first and the new one around dest
						// is set afterwards, so blocks shared by both stay flagged.
						vehicle_incremental_arr = FormationManager.vehicleBlockIncrementalDic [dest.formationCard.size];
						for (int i = 0; i < vehicle_incremental_arr.Length; i++) {
							// For example, an anchor at Block3 with offsets 1 and 6 unflags Block4
							// and Block9.
							FormationBlock fb = FormationManager.blockDeckFormationBlockDic ["Block" + (index_now + vehicle_incremental_arr [i])];
							fb.vehicleSetFlag = false;
							fb.deckIndex = -1;
						}

						index_now = int.Parse(dest.name.Substring(5));
						dest.vehicleSetFlag = true;
						dest.deckIndex = index_now;
						for (int i = 0; i < vehicle_incremental_arr.Length; i++) {
							FormationBlock fb = FormationManager.blockDeckFormationBlockDic ["Block" + (index_now + vehicle_incremental_arr [i])];
							fb.vehicleSetFlag = true;
							fb.deckIndex = index_now;
						}
					}
				} else {					//同じのを指してたら
					// Dropped back on its own block, the image and markers hidden at drag start
					// are restored.
					cardImage.enabled = true;
					if (formationCard.is_special) {
						
						if(EventPObj != null) EventPObj.SetActive (true);
					}
					if (formationCard.is_pilot) {

						if(PilotObj != null)PilotObj.SetActive (true);
					}
				}

				FormationManager.prevInfoDialog = FormationDefine.CardType.NONE;

				// The deck is recalculated only when the card actually changed blocks.
				if(b.name != gameObject.name){
					FormationManager.CalcDeck ();
				}

			}


		}

		// This cleanup runs for every end of drag, including ones where no drag was armed.
		FormationManager.collisionList.Clear();
		FormationManager.SetActivateAllColliderBlock (false);
		FormationManager.FingerFollowImage.enabled = false;
		isDrag = false;
		canDrag = false;

	}

	/// <summary>
	/// Returns the anchor deck blocks of every vehicle covering block_dist or any block at the
	/// offsets for fc's size, each anchor listed once. For example, Block3 with offsets 1 and 6
	/// checks Block3, Block4 and Block9. Every offset block must exist in
	/// blockDeckFormationBlockDic.
	/// </summary>
	List<FormationBlock> GetPileVehicleList(FormationBlock block_dist, FormationCard fc)
	{
		List<FormationBlock> l = new List<FormationBlock> ();

		FormationBlock b = block_dist;
		int[] vehicle_incremental_arr;

		vehicle_incremental_arr = FormationManager.vehicleBlockIncrementalDic [fc.size];
		int index_now = int.Parse (b.name.Substring (5));

		// The first add needs no Contains check, because the list is still empty.
		if( b.vehicleSetFlag )
			 l.Add (FormationManager.blockDeckFormationBlockDic ["Block" + b.deckIndex]);
		 
		for (int i = 0; i < vehicle_incremental_arr.Length; i++) {
			b = FormationManager.blockDeckFormationBlockDic ["Block" + (index_now + vehicle_incremental_arr [i])];
			if (b.vehicleSetFlag) {
				if (!l.Contains (FormationManager.blockDeckFormationBlockDic ["Block" + b.deckIndex])) {
					l.Add (FormationManager.blockDeckFormationBlockDic ["Block" + b.deckIndex]);
				}
			}
		}
		return l;
	}

	/// <summary>
	/// Returns the deck blocks in the same footprint that hold a card and are not vehicle-covered.
	/// These are the cards a vehicle placed at block_dist would displace, each listed once.
	/// </summary>
	List<FormationBlock> GetPileCardList(FormationBlock block_dist ,FormationCard fc)
	{
		List<FormationBlock> l = new List<FormationBlock> ();
		FormationBlock b = block_dist;
		int[] vehicle_incremental_arr;

		vehicle_incremental_arr = FormationManager.vehicleBlockIncrementalDic [fc.size];
		int index_now = int.Parse (b.name.Substring (5));

		if ( !b.vehicleSetFlag && b.formationCard != null)
			l.Add (FormationManager.blockDeckFormationBlockDic ["Block" + index_now]);

		for (int i = 0; i < vehicle_incremental_arr.Length; i++) {
			b = FormationManager.blockDeckFormationBlockDic ["Block" + (index_now + vehicle_incremental_arr [i])];
			if ( !b.vehicleSetFlag && b.formationCard != null && l.Contains(b) == false) {
				l.Add (FormationManager.blockDeckFormationBlockDic ["Block" + (index_now + vehicle_incremental_arr [i])]);
			}
		}
		return l;
	}

	/// <summary>
	/// A sprite shows the card image and range display on the block; null hides both. The focus
	/// frame is turned off in either case.
	/// </summary>
	public void SetCollisionBlockImage(FormationBlock block_collision, Sprite sprite)
	{
		bool flag = (sprite != null) ? true : false;
		block_collision.cardImage.enabled = flag;
		block_collision.focusImage.enabled = false;
		block_collision.RangeText.transform.parent.gameObject.SetActive (flag);
		block_collision.cardImage.sprite = sprite;
	}
}
