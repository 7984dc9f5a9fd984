/*
 * Holds one card's data and UI parts on the formation screen, and carries out what happens when
 * the card is touched or dropped on the grid. Initialize looks up the child objects that SetImage,
 * EndTouch and the drop handlers later use, so it has to run first. EndTouch selects the card,
 * loads its image if needed, sets up the Remove button and highlights the blocks a card of this
 * size may occupy. The four drop handlers keep two records per cell in step: the entry in
 * FormationManager.blockDeckFormationBlockDic and the FormationBlock component found under Grid.
 * They also clear any cards or vehicles that the dropped card covers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Jalvabex.AssetBundles;

namespace Jalvabex.Formation {
    //カードのデータを保持するクラス
    public class FormationCard : MonoBehaviour
    {
        /// <summary>
        /// Passed, together with "card" plus serial, to AssetBundleManager.Request when EndTouch
        /// finds that the thumbnail has not been loaded yet.
        /// </summary>
        public string imagePath;

        /// <summary>
        /// Must be set before Initialize runs, because Initialize allocates stackBlockDic only when
        /// this is STACK.
        /// </summary>
        public FormationDefine.CardType card_type = FormationDefine.CardType.CHARACTER; //カードの種類
        
		public Sprite rarity_sprite;//レアリティ
        public string card_name;//カード名
        public string serial;//カードのシリアル
        public int cost;//コスト
        public string range;//範囲
        public string range_short;//範囲のショートネーム
        public int atk;//攻撃力
        public int def;//防御力
        public int acc;//制御
        public int eva;//機動
        public int hp;//耐久
        public string action;//行動
        public bool is_pilot;//パイロットカードかどうか
        /// <summary>
        /// A card with this flag never gets a visible Remove button in EndTouch and is never
        /// offered grid blocks to be placed on.
        /// </summary>
        public bool is_in_support_deck;
        public string is_sp_rare;//SPREかどうか
        public string[] attributeArray;//属性
        public int attribute_num;//属性の数
        public string atk_ptn;//攻撃パターン
        public int lvl;
        public FormationDefine.CardSide side = FormationDefine.CardSide.NONE;

        public int rare;//レアリティ

        public string ex_atk_text;//EX攻撃のテキスト
        
		public string ex_atk_ptn_text;//EX攻撃のパターン
		

		public bool is_special;
        
		public bool is_leader;//リーダーかどうか
        public string card_id;

        public string skill;//スキル名
        public string skill_text;//スキルの説明
        public int skill_lvl;//スキルのレベル
        public string evo_text;//進化値
        public string evo_is_perfect;//完全な進化値かどうか
        public string ability_name;//アビリティ名
        public string ability_text;//アビリティの説明
        public string durability;
        public string x_size;
        public string y_size;
        public FormationDefine.CardSize size;


        /// <summary>
        /// For STACK cards, stack_in_field_num is lowered by the count shown in a cell's StackText
        /// whenever a vehicle drop clears that cell.
        /// </summary>
        public int stack_in_field_num = 0;
        public int stack_have_num = 0;
        public int stack_num_max = 0;
        /// <summary>
        /// Keyed by block name; it stays null unless Initialize ran with card_type STACK, which is
        /// why every Remove on it in this class sits behind a STACK type check.
        /// </summary>
        public Dictionary<string, int> stackBlockDic = null;

        public string eventeffect;

        /// <summary>
        /// Null while the card is not on the grid; BeginDrag and EndTouch branch on it, and
        /// EndTouch may replace it with the matching block from this size's block list, which the
        /// Remove handler then removes.
        /// </summary>
        public FormationBlock installedBlock;

        public GameObject InfoText;

        public UnityEngine.UI.Image cardImage;

        public UnityEngine.UI.Image ForeGroundImage;

        public UnityEngine.UI.Text ForeGroundText;

        public GameObject EventPObj;

        public GameObject PilotObj;

        public GameObject StackObj;

        public UnityEngine.UI.Image CardImage
        {
            get
            {
                return cardImage;
            }
        }

        /// <summary>
        /// Looks up the children Epc, Pilot, Stack, CardImage, ForeGround and ForeGround/Text; if a
        /// child is missing, the following .gameObject or GetComponent call throws
        /// NullReferenceException.
        /// </summary>
        public void Initialize()
        {
            //オブジェクトの取得
            EventPObj = transform.FindChild("Epc").gameObject;
            PilotObj = transform.FindChild("Pilot").gameObject;
            StackObj = transform.FindChild("Stack").gameObject;

            cardImage = transform.FindChild("CardImage").GetComponent<UnityEngine.UI.Image>();
            ForeGroundImage = transform.FindChild("ForeGround").GetComponent<UnityEngine.UI.Image>();
            ForeGroundText = transform.FindChild("ForeGround/Text").GetComponent<UnityEngine.UI.Text>();

            switch (card_type)
            {
                case FormationDefine.CardType.STACK:
                    stackBlockDic = new Dictionary<string, int>();
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// テクスチャを画像に適応
        /// </summary>
        /// <param name="tex"></param>
        public void SetImage(Texture2D tex)
        {
            //Texture2DからSpriteを作成。
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            //Spriteを貼り付け。
            cardImage.sprite = sp;
        }

        /// <summary>
        /// Turns on the colliders for this card's size only when the card is not installed yet, so
        /// dragging an installed card enables no drop targets.
        /// </summary>
        public void BeginDrag()
        {
            if (installedBlock != null)
                return;
            FormationManager.SetActiveColliderBlock(FormationManager.GetBlockColliderList(size), true);
        }

        /// <summary>
        /// Runs when a touch on the card ends: plays a sound, shows the card in the finger-follow
        /// image and in the info panel in List mode, and passes it to AssignSelectedCard before
        /// deciding on the image load, the Remove button and the placement highlight.
        /// </summary>
        public void EndTouch ()
		{
            FormationManager._PlaySound("se_sys_window_opn");
			FormationManager.FingerFollowImage.sprite = this.cardImage.sprite;
			FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.List;
            FormationManager.AssignCardInfo(this);
            FormationManager.AssignSelectedCard(this);
			// A thumbnail still named ThumbCardEmpty has no real image yet; the spinner and both
			// coroutines start only when the bundle status is NOT_EXIST, and for any other status
			// the spinner is left as it is. Convert.ToInt64 throws FormatException if serial is
			// not a number.
			if(cardImage.sprite.name == "ThumbCardEmpty"){
				if(AssetBundleManager.GetStatus("card" + serial) == AssetBundleManager.LOAD_STATUS.NOT_EXIST){
					FormationManager.cardInfo.card.transform.FindChild("Spinner").gameObject.SetActive(true);
					StartCoroutine(AssetBundleManager.Request("card" + serial,this.imagePath,30));
                    StartCoroutine(FormationManager.LoadImageAfter(this, Convert.ToInt64(serial), true));
				}
			}else{
				FormationManager.cardInfo.card.transform.FindChild("Spinner").gameObject.SetActive(false);
			}
            // The button is hidden when the selected card is not installed. Because && binds
            // tighter than ||, it is also hidden when this is a pilot and the selected card is not
            // a vehicle, when the selected card is STACK, or when it is in the support deck; only
            // otherwise is it shown and wired.
            Button RemoveButton = FormationManager.CardInfoAnim.transform.FindChild("Remove").GetComponent<Button>();
            if (FormationManager.SelectedCard.installedBlock == null)
            {
                RemoveButton.gameObject.SetActive(false);
            }else if(this.is_pilot && FormationManager.SelectedCard.card_type != FormationDefine.CardType.VEHICLE ||
               FormationManager.SelectedCard.card_type == FormationDefine.CardType.STACK ||
               FormationManager.SelectedCard.is_in_support_deck)
            {
                RemoveButton.gameObject.SetActive(false);
            }else{
				UnityEngine.Debug.Log("REMOVE BUTTON " + installedBlock);
				// Scans Block1 to Block{DECK_MAX} for a deck entry holding this card and sets
				// installedBlock to the block of the same name in this size's block list; if
				// several entries match, the last one wins.
				for (int i = 1; i <= FormationDefine.DECK_MAX; i++) {
					FormationBlock block = FormationManager.blockDeckFormationBlockDic["Block" + i];
					if(block.formationCard != null && block.formationCard == this){
						List<FormationBlock> FormationBlockList = FormationManager.GetFormationBlockList (size);
						foreach (var b in FormationBlockList) {
							if(b.name == block.name){
								installedBlock = b;
								break;
							}
						}
					}
				}
				RemoveButton.gameObject.SetActive(true);
				// Clearing first stops handlers from earlier taps piling up on the shared button,
				// so one click runs one removal.
				RemoveButton.onClick.RemoveAllListeners();
				// The handler reads installedBlock when it is clicked, not when it is added, so it
				// removes whatever block the field holds at that moment.
				RemoveButton.onClick.AddListener(() => {
					FormationManager._PlaySound("se_sys_menu_cls");
					FormationManager.HideCardInfo();
					FormationManager.RemoveCard(installedBlock);
					FormationManager.DispCardInfoFlag = FormationDefine.DispCardInfo.None;
                });
			}
			FormationManager.ShowCardInfo(this);
            Debug.Log("IS " + FormationManager.SelectedCard.is_in_support_deck);
            // Only an uninstalled card that is neither the pilot case above nor in the support
            // deck gets its size's blocks shown and focused; every other path just hides all
            // formation blocks.
            if (FormationManager.SelectedCard.installedBlock == null)
            {
                if (!(this.is_pilot && FormationManager.SelectedCard.card_type != FormationDefine.CardType.VEHICLE))
                {
                    if(!FormationManager.SelectedCard.is_in_support_deck)
                    {
                        List<BoxCollider2D> blockColliderList = FormationManager.GetBlockColliderList(size);
                        List<FormationBlock> FormationBlockList = FormationManager.GetFormationBlockList(size);
                        FormationManager.SetActivateAllFormationBlock(false);
                        FormationManager.SetActiveFormationBlock (FormationBlockList, true);
                        // In Unity UI the last sibling is drawn over its siblings, so this size's
                        // block layer is shown above the other block layers.
                        GameObject.Find("Grid/Block" + FormationManager.GetCollisionBlockParentPath(size)).GetComponent<RectTransform>().SetAsLastSibling();
                        FormationManager.SetFocusBlock (blockColliderList, true, size, FormationManager.TapString);
                    }
                    else
                        FormationManager.SetActivateAllFormationBlock(false);
                }
                else
                    FormationManager.SetActivateAllFormationBlock(false);
            }
            else
                FormationManager.SetActivateAllFormationBlock(false);
        }

        //カードからカードに重ねたとき
        public void CardToCard(GameObject collisionobj)
		{
			// Puts this card into a single occupied cell: the old occupant is marked uninstalled
			// through SetInstalledCard before both the grid component and the deck entry are
			// pointed at this card.
			var blockDeckFormationBlockDic = FormationManager.blockDeckFormationBlockDic;
			FormationBlock block = blockDeckFormationBlockDic [collisionobj.name];
			FormationBlock cobj = collisionobj.GetComponent<FormationBlock>();
			FormationManager.SetCollisionBlockImage(ref cobj, FormationManager.FingerFollowImage.sprite);
			FormationManager.SetInstalledCard(cobj.formationCard, null);
			cobj.formationCard = this;
			block.formationCard = this;
		}
        
        //車体からカードに重ねたとき
        public void CardToVehicle(GameObject collisionobj){
			// block.deckIndex names the anchor cell of the vehicle covering the dropped cell; for
			// example, dropping on Block7 when its deckIndex is 5 removes the vehicle stored at
			// Block5.
			FormationBlock block = FormationManager.blockDeckFormationBlockDic [collisionobj.name];
			FormationBlock vehicleBlock = FormationManager.blockDeckFormationBlockDic["Block" + block.deckIndex];
			FormationBlock cobj = collisionobj.GetComponent<FormationBlock>();
			FormationBlock vehicleCobj = null;
			FormationManager.SetCollisionBlockImage(ref cobj, FormationManager.FingerFollowImage.sprite);
			// The whole vehicle is dropped, not just the covered cell: its anchor goes to
			// SetVehicleFlag with -1, its image is cleared in the parent chosen by its size, and
			// both records of the anchor are emptied.
			FormationManager.SetVehicleFlag (vehicleBlock, vehicleBlock.formationCard, -1);
			string parentPath = "Block" + FormationManager.GetCollisionBlockParentPath (vehicleBlock.formationCard.size) + "/";
			vehicleCobj = GameObject.Find ("Grid/" + parentPath + vehicleBlock.name).GetComponent<FormationBlock>();
			FormationManager.SetCollisionBlockImage (ref vehicleCobj, null);
			FormationManager.SetInstalledCard(vehicleCobj.formationCard, null);
			vehicleCobj.formationCard = null;
			vehicleBlock.formationCard = null;
			cobj.formationCard = this;
			block.formationCard = this;
		}
        
        //カードから車体を重ねたとき
        public void VehicleToCard(GameObject collisionobj){
			// Places this vehicle with its anchor at the dropped cell, using the offsets that
			// vehicleBlockIncrementalDic holds for its size to mark the other covered cells; with
			// offsets {1}, a drop on Block4 also claims Block5.
			int[] vehicleBlockIncremental = FormationManager.vehicleBlockIncrementalDic [size];
			FormationBlock block = FormationManager.blockDeckFormationBlockDic [collisionobj.name];
			FormationBlock cobj = collisionobj.GetComponent<FormationBlock>();
			FormationManager.SetCollisionBlockImage(ref cobj, FormationManager.FingerFollowImage.sprite);
			cobj.formationCard = this;
			// Skips the five characters of "Block", so "Block12" gives deckIndex 12.
			block.deckIndex = int.Parse(collisionobj.name.Substring(5));
			// block.formationCard is set only at the end of the method, so this check still sees
			// the card that sat in the anchor cell before the drop.
			if (block.formationCard != null) {
				FormationBlock underBlock = FormationManager.blockDeckFormationBlockDic [collisionobj.name];
				FormationBlock underCobj = GameObject.Find ("Grid/Block1_1/" + collisionobj.name).GetComponent<FormationBlock>();
				FormationManager.SetCollisionBlockImage (ref underCobj, null);

                // For a STACK occupant, hides the count label, removes this cell from its
                // stackBlockDic and subtracts the shown count from stack_in_field_num; int.Parse
                // throws if the label is not a number.
                if(underCobj.formationCard.card_type == FormationDefine.CardType.STACK)
                {
                    underCobj.StackText.transform.parent.gameObject.SetActive(false);
                    underCobj.formationCard.stackBlockDic.Remove(collisionobj.name);
                    underCobj.formationCard.stack_in_field_num -= int.Parse(underCobj.StackText.text);
                }

				FormationManager.SetInstalledCard(underBlock.formationCard, null);
				underCobj.formationCard = null;
				underBlock.formationCard = null;

			}
			block.vehicleSetFlag = true;
			// Each covered cell is flagged as part of a vehicle and pointed back to the anchor's
			// deckIndex, which GetPileVehicleList and CardToVehicle later read; any card already
			// in that cell is cleared the same way as in the anchor cell.
			for (int i = 0; i < vehicleBlockIncremental.Length; i++) {
				FormationBlock nextBlock = FormationManager.blockDeckFormationBlockDic ["Block" + (block.deckIndex + vehicleBlockIncremental[i])];
				nextBlock.vehicleSetFlag = true;
				nextBlock.deckIndex = block.deckIndex;
				if (nextBlock.formationCard != null) {
					FormationBlock underBlock = GameObject.Find ("Grid/Block1_1/Block" + (block.deckIndex + vehicleBlockIncremental [i])).GetComponent<FormationBlock>();
					FormationManager.SetCollisionBlockImage (ref underBlock, null);

                    if (underBlock.formationCard.card_type == FormationDefine.CardType.STACK)
                    {
                        underBlock.StackText.transform.parent.gameObject.SetActive(false);
                        underBlock.formationCard.stackBlockDic.Remove(nextBlock.name);
                        underBlock.formationCard.stack_in_field_num -= int.Parse(underBlock.StackText.text);
                    }

					FormationManager.SetInstalledCard(nextBlock.formationCard, null);
					underBlock.formationCard = null;
					nextBlock.formationCard = null;

				}
			}
            block.formationCard = this;

        }
        
        //車体から車体を重ねたとき
        public void VehicleToVehicle(GameObject collisionobj){
			// Drops this vehicle onto a cell, clears every plain card and every other vehicle its
			// footprint touches, then installs it with the dropped cell as its anchor.
			int deckIndex = int.Parse (collisionobj.name.Substring (5));
			FormationBlock block = FormationManager.blockDeckFormationBlockDic[collisionobj.name];
			FormationBlock cobj = collisionobj.GetComponent<FormationBlock>();

            
            // Both lists are built before anything is cleared, because they read formationCard and
            // vehicleSetFlag, which the loops below reset.
            List<FormationBlock> pileCardList = GetPileCardList(collisionobj);
            List<FormationBlock> pileVehicleList = GetPileVehicleList(collisionobj);
			FormationManager.SetCollisionBlockImage(ref cobj, FormationManager.FingerFollowImage.sprite);
            
			foreach (var underBlock in pileCardList) {
				FormationBlock underCobj = GameObject.Find ("Grid/Block1_1/" + underBlock.name).GetComponent<FormationBlock>();
				FormationManager.SetCollisionBlockImage (ref underCobj, null);

                if (underCobj.formationCard.card_type == FormationDefine.CardType.STACK)
                {
                    underCobj.StackText.transform.parent.gameObject.SetActive(false);
                    underCobj.formationCard.stackBlockDic.Remove(underBlock.name);
                    underCobj.formationCard.stack_in_field_num -= int.Parse(underCobj.StackText.text);
                }

                FormationManager.SetInstalledCard(underBlock.formationCard, null);
				underCobj.formationCard = null;
				underBlock.formationCard = null;
			}
			// Each overlapped vehicle is handled through its anchor block, which goes to
			// SetVehicleFlag with -1 just as in CardToVehicle.
			foreach (var vehicleBlock in pileVehicleList) {
				FormationBlock vehicleCobj = null;
				FormationManager.SetVehicleFlag (vehicleBlock, vehicleBlock.formationCard, -1);
				string parentPath = "Block" + FormationManager.GetCollisionBlockParentPath (vehicleBlock.formationCard.size) + "/";
				vehicleCobj = GameObject.Find ("Grid/" + parentPath + vehicleBlock.name).GetComponent<FormationBlock>();
				FormationManager.SetCollisionBlockImage (ref vehicleCobj, null);
				vehicleCobj.formationCard = null;
				FormationManager.SetInstalledCard(vehicleBlock.formationCard, null);
				vehicleBlock.formationCard = null;
			}
			block.deckIndex = deckIndex;
			// The new footprint is marked with this card and deckIndex only after the old
			// occupants are gone.
			FormationManager.SetVehicleFlag (block, this, deckIndex);
			cobj.formationCard = this;
			block.formationCard = this;
		}

		//被ったカードへのリストを取得
		private List<FormationBlock> GetPileVehicleList(GameObject collisionobj){
			// Returns the anchor blocks of vehicles lying under this card's footprint, each at
			// most once; if cells Block5 and Block6 both point to deckIndex 5, Block5 is added a
			// single time.
			List<FormationBlock> pileList = new List<FormationBlock> ();
			FormationBlock block = FormationManager.blockDeckFormationBlockDic[collisionobj.name];
			int[] vehicleBlockIncremental = FormationManager.vehicleBlockIncrementalDic [size];
			int deckIndex = int.Parse (collisionobj.name.Substring (5));
			if (block.vehicleSetFlag)
				pileList.Add (FormationManager.blockDeckFormationBlockDic ["Block" + block.deckIndex]);
			for (int i = 0; i < vehicleBlockIncremental.Length; i++) {
				block = FormationManager.blockDeckFormationBlockDic ["Block" + (deckIndex + vehicleBlockIncremental[i])];
				if (block.vehicleSetFlag && !pileList.Contains (FormationManager.blockDeckFormationBlockDic ["Block" + block.deckIndex])) {
					pileList.Add (FormationManager.blockDeckFormationBlockDic["Block" + block.deckIndex]);
				}
			}
			return pileList;
			
		}

		//被ったカードへのリストを取得
		private List<FormationBlock> GetPileCardList(GameObject collisionobj){
			// Returns the cells in this card's footprint that hold a plain card, meaning one not
			// flagged as part of a vehicle, each listed once.
			List<FormationBlock> pileList = new List<FormationBlock> ();
			FormationBlock block = FormationManager.blockDeckFormationBlockDic[collisionobj.name];
			int[] vehicleBlockIncremental = FormationManager.vehicleBlockIncrementalDic [size];
			int deckIndex = int.Parse (collisionobj.name.Substring (5));

			if (!block.vehicleSetFlag && block.formationCard != null) {
				pileList.Add (FormationManager.blockDeckFormationBlockDic["Block" + deckIndex]);
			}
			for (int i = 0; i < vehicleBlockIncremental.Length; i++) {
				block = FormationManager.blockDeckFormationBlockDic ["Block" + (deckIndex + vehicleBlockIncremental[i])];
				if (!block.vehicleSetFlag && block.formationCard != null && !pileList.Contains (block)) {
					pileList.Add (FormationManager.blockDeckFormationBlockDic["Block" + (deckIndex + vehicleBlockIncremental[i])]);
				}
			}
			return pileList;
		}
    }
}
