/*
 * Holds one card's stats and UI references in the formation editor and moves the card between grid
 * blocks, keeping all shared grid state in FormationManager's static members. Initialize caches
 * child objects by name. EndTouch handles a tap: it fills the info panel and selection, requests
 * the thumbnail if only the placeholder is shown, sets up the remove button, and shows only the
 * blocks that fit the card's size. The four placement methods put this card on a block named
 * "Block" plus a number. Each clears whatever held that spot, in both the on-screen FormationBlock
 * and its entry in blockDeckFormationBlockDic. GetPileCardList and GetPileVehicleList gather the
 * blocks that a vehicle drop would overlap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

using FDefine = FormationDefine;

public class FormationCard : MonoBehaviour {
	
	/// <summary>
	/// Passed with the bundle key "card" + serial to AssetBundleManager.Request when the thumbnail
	/// is still the placeholder.
	/// </summary>
	public string imagePath;

	public FDefine.CardType card_type;
	public Sprite rarity_sprite;
	public string card_name;
	/// <summary>
	/// Must be a numeric string, because EndTouch passes it through Convert.ToInt64, which throws
	/// on anything else.
	/// </summary>
	public string serial;
	public int cost;
	public string range;
	public string range_short;
	public int atk;
	public int def;
	public int acc;
	public int eva;
	public int hp;

	public string action;
	public bool is_pilot;
	public string is_sp_rare;
	public string[] attributeArray;
	public int attribute_num;
	public string atk_ptn;
	public int lvl;

	public FDefine.CardSide side;

	public int rare;
	public string ex_atk_text;
	public string ex_atk_ptn_text;
	public bool is_special;
	public string card_id;
	public string skill;
	public string skill_text;
	public int skill_lvl;
	public string evo_text;
	public string evo_is_perfect;
	public string durability;
	public string x_size;
	public string y_size;
	/// <summary>
	/// Chooses the collider list, the block list, the grid parent path and the neighbour offset
	/// table for this card.
	/// </summary>
	public FDefine.CardSize size;
	/// <summary>
	/// Reduced by the number shown in a block's StackText whenever this stack card is pushed off a
	/// block.
	/// </summary>
	public int stack_in_field_num;
	public int stack_have_num;
	public int stack_num_max;
	/// <summary>
	/// Created only in Initialize, and only for STACK cards, so it stays null for other types; it
	/// is keyed by block name.
	/// </summary>
	public Dictionary<string, int> stackBlockDic;

	public string eventeffect;
	/// <summary>
	/// Null means the card is not placed; BeginDrag and EndTouch both branch on this, and EndTouch
	/// may swap it for the size-specific block of the same name.
	/// </summary>
	public FormationBlock installedBlock;

	public GameObject InfoText;
	
	public Image cardImage;
	public UnityEngine.UI.Image CardImage {
		get{ return cardImage; }
	}
	public Image ForeGroundImage;
	public Text ForeGroundText;
	public GameObject EventPObj;
	public GameObject PilotObj;
	public GameObject StackObj;
	
	/// <summary>
	/// Must run after card_type is set and before SetImage or EndTouch, which use cardImage; a
	/// missing child name makes FindChild return null and the chained call throw.
	/// </summary>
	public void Initialize()
	{
		EventPObj = this.transform.FindChild( "Epc" ).gameObject;
		PilotObj  = this.transform.FindChild( "Pilot" ).gameObject;
		StackObj  = this.transform.FindChild( "Stack" ).gameObject;
		
		cardImage      = this.transform.FindChild( "CardImage" ).GetComponent<Image>();
		ForeGroundImage= this.transform.FindChild( "ForeGround" ).GetComponent<Image>();
		ForeGroundText = this.transform.FindChild( "ForeGround/Text" ).GetComponent<Text>();

		if ( card_type == FDefine.CardType.STACK ) {
			stackBlockDic = new Dictionary<string, int>();
		}
	}

	public void SetImage( Texture2D tex )
	{
		// Builds a new sprite over the whole texture with its pivot at the bottom-left corner,
		// replacing the current one.
		Sprite tmpSprite = Sprite.Create( tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero );
		cardImage.sprite = tmpSprite;
	}

	public void BeginDrag()
	{
		// Cards already on a block do not turn on drop colliders.
		if( installedBlock != null ) return;

		FormationManager.SetActiveColliderBlock(
			FormationManager.GetBlockColliderList( size )
			, true
		);
	}
	
	
	public void EndTouch()
	{
		FormationManager._PlaySound("se_sys_window_opn");
	
		// get formation image
		FormationManager.FingerFollowImage.sprite = this.cardImage.sprite;

		//　カード情報に適用
		FormationManager.DispCardInfoFlag = FDefine.DispCardInfo.List;
		// The selection is assigned before the checks below, which read
		// FormationManager.SelectedCard rather than this.
		FormationManager.AssignCardInfo( this );
		FormationManager.AssignSelectedCard( this );
		
		//　カード画像をやりくり
		if( cardImage.sprite.name == "ThumbCardEmpty" )
		{
			// The spinner and both coroutines start only when this check returns 0; otherwise
			// nothing is requested.
			if( AssetBundleManager.CheckWwwAccessMode( "card" + this.serial ) == 0 )
			{
				FormationManager.cardInfo.card.transform.FindChild( "Spinner" ).gameObject.SetActive( true );
				StartCoroutine( AssetBundleManager.Request( "card" + this.serial, this.imagePath, 30, 0, string.Empty ) );
				StartCoroutine( FormationManager.LoadImageAfter( this, Convert.ToInt64( this.serial ), true, null ) );
			}
		}
		else
		{
			FormationManager.cardInfo.card.transform.FindChild( "Spinner" ).gameObject.SetActive( false );
		}
		
		// ブロックにあるカードを外す
		UnityEngine.UI.Button CardRemoveButton = FormationManager.CardInfoAnim.transform.FindChild("Remove").GetComponent<Button>();
		// The remove button is hidden for an unplaced card, for a pilot card that is not a
		// VEHICLE, and for any STACK card.
		if( FormationManager.SelectedCard.installedBlock == null || ( this.is_pilot && FormationManager.SelectedCard.card_type != FDefine.CardType.VEHICLE ) ||
		                                     FormationManager.SelectedCard.card_type == FDefine.CardType.STACK )
        {
			// 削除ボタン非表示
			CardRemoveButton.gameObject.SetActive(false);
			
		}
		else
		{
			// Loops over keys "Block1" to "Block" + DECK_MAX inclusive. If one holds this card,
			// installedBlock is reset to the block of the same name in this size's list, e.g. a
			// card in "Block5" gets the "Block5" of its size layer.
			DebugEx.Log("REMOVE BUTTON "+this.installedBlock);
			// 仮でデッキブロック上のカードのみ削除できます(発射カタパルト、マザーブロック周辺のブロック消すとややこしくなる)
			for(int i=1; i<=FDefine.DECK_MAX; i++)
			{
				var deckBlock = FormationManager.blockDeckFormationBlockDic["Block"+i];
				if( deckBlock.formationCard != null && deckBlock.formationCard == this )
				{
					var targetList = FormationManager.GetFormationBlockList(size);
					for(int j=0; j<targetList.Count; j++)
					{
						if( targetList[j].name == deckBlock.name )
						{
							this.installedBlock = targetList[j];
							break;
						}
					}
				}
			}
			
			CardRemoveButton.gameObject.SetActive(true);
			// Clears old handlers so repeated taps do not pile up removals; the lambda reads
			// this.installedBlock when clicked, not when added.
			CardRemoveButton.onClick.RemoveAllListeners();
			CardRemoveButton.onClick.AddListener(() => { 
				FormationManager._PlaySound("se_sys_menu_cls");
				
				// 配置エリアを非表示
				FormationManager.HideCardInfo();

				FormationManager.RemoveCard(this.installedBlock);
				
				FormationManager.DispCardInfoFlag = FDefine.DispCardInfo.None;
			});
		}

		// カード情報を表示
		FormationManager.ShowCardInfo( this );

		// Unplaced cards that can be placed get their size's blocks shown; every other case hides
		// all blocks.
		if( FormationManager.SelectedCard.installedBlock == null )
		{
			// 指揮官もしくはベルトでなければ
			if( !is_pilot || FormationManager.SelectedCard.card_type == FDefine.CardType.VEHICLE
			){
				// サイズ別のブロックコライダを取得
				var targetColliderList = FormationManager.GetBlockColliderList( size );
				var targetList = FormationManager.GetFormationBlockList( size );

				// とりあえずすべてのブロックを非表示にしておく
				FormationManager.SetActivateAllFormationBlock( false );

				// サイズ＆配置情報で一意のブロックのみ表示(非アクティブブロックは操作も不能)
				FormationManager.SetActiveFormationBlock( targetList, true );
				
				// 親から見たブロックのローカル階層をサイズ別に変動させて常に一番上にあることを保証
				GameObject.Find("Grid/Block" + FormationManager.GetCollisionBlockParentPath(this.size) ).GetComponent<RectTransform>().SetAsLastSibling();
				// SetAsLastSibling makes this size's block layer draw over the others.
				FormationManager.SetFocusBlock( targetColliderList, true, size );
			}
			else
			{
				FormationManager.SetActivateAllFormationBlock( false );
			}
		}
		else
		{
			FormationManager.SetActivateAllFormationBlock( false );
		}
	}

	/// <summary>
	/// collisionobj.name must be a key of blockDeckFormationBlockDic. A displaced stack card's
	/// count is taken from StackText before its block link is cleared.
	/// </summary>
	public void CardToCard( GameObject collisionobj )
	{
		// 配置したいFormationBlock
		var declidedBlock = FormationManager.blockDeckFormationBlockDic[ collisionobj.name ];
		
		var block = collisionobj.GetComponent<FormationBlock>();

		// すでにCardImageがある場合はImageを変更しておく
		FormationManager.SetCollisionBlockImage( ref block, FormationManager.FingerFollowImage.sprite );

		// if スタックブロックなら
		if( block.formationCard != null && block.formationCard.card_type == FDefine.CardType.STACK )
		{
			// スタック情報もろもろ削除しておく
			block.StackText.transform.parent.gameObject.SetActive(false);
			block.formationCard.stackBlockDic.Remove( collisionobj.name );
			// int.Parse throws if StackText is not a whole number.
			block.formationCard.stack_in_field_num -= int.Parse(block.StackText.text);
		}

		// 直接入れるパターンはbaseになる
		FormationManager.SetInstalledCard( block.formationCard, null );
		// The visible block component and the dictionary entry must both point at this card.
		block.formationCard = this;
		// 実データもbaseカードになる
		declidedBlock.formationCard = this;
	}

	/// <summary>
	/// カード→母艦
	/// </summary>
	/// <param name="collisionobj">Collisionobj.</param>
	public void CardToVehicle( GameObject collisionobj )
	{
		// 実データ
		var declidedBlock = FormationManager.blockDeckFormationBlockDic[ collisionobj.name ];
		// 親ブロック
		var parentDeckBlock = FormationManager.blockDeckFormationBlockDic[ "Block" + declidedBlock.deckIndex ];
		// カードを収めるブロック
		var cardSetBlock = collisionobj.GetComponent<FormationBlock>();
		// Handles a drop onto a spot held by a vehicle: the owner is found through the data
		// block's deckIndex, which names the vehicle's top-left block.
		FormationBlock targetBlock = null;

		// 表示状態
		FormationManager.SetCollisionBlockImage( ref cardSetBlock, FormationManager.FingerFollowImage.sprite );

		// SetVehicleFlag and the path lookup read parentDeckBlock.formationCard, so both must run
		// before it is nulled below.
		FormationManager.SetVehicleFlag( parentDeckBlock, parentDeckBlock.formationCard, -1 );

		// 無効にしていたカードブロックに新規ブロックを入れる
		string setBlockPath = "Block" + FormationManager.GetCollisionBlockParentPath( parentDeckBlock.formationCard.size ) + "/";
		// The path is built from the owner's size, e.g. "Grid/Block" + parent path + "/" + owner
		// block name.
		targetBlock = GameObject.Find( "Grid/" + setBlockPath + parentDeckBlock.name ).GetComponent<FormationBlock>();
		FormationManager.SetCollisionBlockImage( ref targetBlock, null );
		FormationManager.SetInstalledCard( targetBlock.formationCard, null );
		targetBlock.formationCard = null;
		
		// The vehicle is dropped from both the owner entry and its shown block before this card is
		// written in.
		parentDeckBlock.formationCard = null;
		cardSetBlock.formationCard = this;
		declidedBlock.formationCard = this;
	}

	/// <summary>
	/// 母艦→カード
	/// </summary>
	/// <param name="collisionobj">Collisionobj.</param>
	public void VehicleToCard( GameObject collisionobj )
	{
		// インクリメンタルリスト
		var incrementalList = FormationManager.vehicleBlockIncrementalDic[ size ];
		// 実データ
		var declidedBlock = FormationManager.blockDeckFormationBlockDic[ collisionobj.name ];
		// カードを収めるブロック
		var cardSetBlock = collisionobj.GetComponent<FormationBlock>();

		// 表示状態
		FormationManager.SetCollisionBlockImage( ref cardSetBlock, FormationManager.FingerFollowImage.sprite );
		// 格納カードを常駐カードに
		cardSetBlock.formationCard = this;
		// 左上ブロック番号取得
		declidedBlock.deckIndex = int.Parse(collisionobj.name.Substring(5));

		// すでに何かある場合
		if( declidedBlock.formationCard != null )
		{
			// 実データ
			var formerDeclidedBlock = FormationManager.blockDeckFormationBlockDic[ collisionobj.name ];
			// カードを収めるブロック
			var formerCardSetBlock = GameObject.Find( "Grid/Block1_1/" + collisionobj.name ).GetComponent<FormationBlock>();

			// 表示状態
			FormationManager.SetCollisionBlockImage( ref formerCardSetBlock, null );

			// if スタックブロックなら
			if( formerCardSetBlock.formationCard.card_type == FDefine.CardType.STACK )
			{
				// スタック情報もろもろ削除しておく
				formerCardSetBlock.StackText.transform.parent.gameObject.SetActive(false);
				formerCardSetBlock.formationCard.stackBlockDic.Remove( collisionobj.name );
				formerCardSetBlock.formationCard.stack_in_field_num -= int.Parse(formerCardSetBlock.StackText.text);
			}

			// 直接入れるパターンはbaseになる
			FormationManager.SetInstalledCard( formerDeclidedBlock.formationCard, null );

			// 格納カードを常駐カードに
			formerCardSetBlock.formationCard = null;

			// カードを除外
			formerDeclidedBlock.formationCard = null;
		}

		// パイロットブロックフラグはON
		declidedBlock.vehicleSetFlag = true;

		// パイロットブロック周辺にもフラグを立てる
		for ( int i = 0; i < incrementalList.Length; i++ )
		{
			// 該当ブロックを取得
			var eachBlock = FormationManager.blockDeckFormationBlockDic[ "Block" + (declidedBlock.deckIndex + incrementalList[i]) ];

			eachBlock.vehicleSetFlag = true;
			eachBlock.deckIndex = declidedBlock.deckIndex;

			// すでにカードブロックを配置していたら日和らず管理から外す
			if( eachBlock.formationCard != null )
			{
				// カードを収めるブロック
				var formerCardSetBlock = GameObject.Find( "Grid/Block1_1/" + "Block" + (declidedBlock.deckIndex + incrementalList[i]) ).GetComponent<FormationBlock>();

				// 表示状態
				FormationManager.SetCollisionBlockImage( ref formerCardSetBlock, null );

				// if スタックブロックなら
				if( formerCardSetBlock.formationCard.card_type == FDefine.CardType.STACK )
				{
					// スタック情報もろもろ削除しておく
					formerCardSetBlock.StackText.transform.parent.gameObject.SetActive(false);
					formerCardSetBlock.formationCard.stackBlockDic.Remove( eachBlock.name );
					formerCardSetBlock.formationCard.stack_in_field_num -= int.Parse(formerCardSetBlock.StackText.text);
				}

				// 直接入れるパターンはbaseになる
				FormationManager.SetInstalledCard( eachBlock.formationCard, null );

				// 格納カードを常駐カードに
				formerCardSetBlock.formationCard = null;

				// カードを除外
				eachBlock.formationCard = null;
			}
		}


		// 親ブロックに自分を参照させる
		declidedBlock.formationCard = this;
	}

	/// <summary>
	/// 母艦→母艦
	/// </summary>
	/// <param name="collisionobj">Collisionobj.</param>
	public void VehicleToVehicle( GameObject collisionobj )
	{
		// Substring(5) drops the five-letter "Block" prefix, so "Block12" gives 12; names must
		// keep that form.
		int left_up_num = int.Parse(collisionobj.name.Substring(5));

		// 実データ
		var declidedBlock = FormationManager.blockDeckFormationBlockDic[ collisionobj.name ];
		// カードを収めるブロック
		var cardSetBlock = collisionobj.GetComponent<FormationBlock>();

		// 影響のあるブロック
		var pileCardList = GetPileCardList( collisionobj );
		// 影響のある母艦ブロック
		var pileVehicleList = GetPileVehicleList( collisionobj );



		// 表示状態
		FormationManager.SetCollisionBlockImage( ref cardSetBlock, FormationManager.FingerFollowImage.sprite );

		// もともとあったカードも無効に
		foreach( var eachFormationBlock in pileCardList )
		{
			// Displaced plain cards are always looked up under "Grid/Block1_1".
			var targetCardBlock = GameObject.Find( "Grid/Block1_1/"+ eachFormationBlock.name ).GetComponent<FormationBlock>();
			// 表示状態
			FormationManager.SetCollisionBlockImage( ref targetCardBlock, null );

			// if スタックブロックなら
			if( targetCardBlock.formationCard.card_type == FDefine.CardType.STACK )
			{
				// スタック情報もろもろ削除しておく
				targetCardBlock.StackText.transform.parent.gameObject.SetActive(false);
				targetCardBlock.formationCard.stackBlockDic.Remove( eachFormationBlock.name );
				targetCardBlock.formationCard.stack_in_field_num -= int.Parse(targetCardBlock.StackText.text);
			}
			// 直接入れるパターンはbaseになる
			FormationManager.SetInstalledCard( eachFormationBlock.formationCard, null );
			// 格納カードを常駐カードに
			targetCardBlock.formationCard = null;
			// カードを除外
			eachFormationBlock.formationCard = null;
		}

		// もともとあったカードも無効に
		foreach( var eachFormationBlock in pileVehicleList )
		{
			FormationBlock targetCardBlock = null;

			// The vehicle's size is read to build the path, so eachFormationBlock.formationCard
			// must stay set until the last step of this loop.
			FormationManager.SetVehicleFlag( eachFormationBlock, eachFormationBlock.formationCard, -1 );

			// 無効にしていたカードブロックに新規ブロックを入れる
			string setBlockPath = "Block" + FormationManager.GetCollisionBlockParentPath( eachFormationBlock.formationCard.size ) + "/";
			targetCardBlock = GameObject.Find( "Grid/" + setBlockPath + eachFormationBlock.name ).GetComponent<FormationBlock>();
			FormationManager.SetCollisionBlockImage( ref targetCardBlock, null );
			// 格納カードを常駐カードに
			targetCardBlock.formationCard = null;
			// 直接入れるパターンはbaseになる
			FormationManager.SetInstalledCard( eachFormationBlock.formationCard, null );
			
			eachFormationBlock.formationCard = null;
		}

		// 左上ブロック番号取得
		declidedBlock.deckIndex = left_up_num;

		// 母艦カード建設
		FormationManager.SetVehicleFlag( declidedBlock, this, left_up_num );

		// 格納カードを常駐カードに
		cardSetBlock.formationCard = this;
		// The new vehicle is stored only in the top-left data block; its neighbours point back
		// through deckIndex.
		declidedBlock.formationCard = this;
		
	}


	/// <summary>
	/// 巻き込まれる母艦ブロック
	/// </summary>
	/// <returns>The pile vehicle list.</returns>
	/// <param name="collisionobj">Collisionobj.</param>
	private List<FormationBlock> GetPileVehicleList( GameObject collisionobj)
	{
		// Returns the top-left data block of every vehicle that overlaps the target spot or its
		// offset spots. It returns each owner once and may return an empty list.
		List<FormationBlock> returnObjList = new List<FormationBlock>();

		// 表示しようとしてるブロック
		var SelectedBlock = FormationManager.blockDeckFormationBlockDic[ collisionobj.name ];
		
		// 巻き込み母艦ブロックリストを取得
		var incrementalList = FormationManager.vehicleBlockIncrementalDic[ size ];
		
		// 巻き込んでいるカードと母艦ブロックを表示
		int left_up_num = int.Parse(collisionobj.name.Substring(5));
		
		
		
		// 親の母艦ブロックの周辺が影響を受けている場合はチェックしに行く
		if( SelectedBlock.vehicleSetFlag == true )
		{
			// A flagged block points to its owner through deckIndex, e.g. a vehicle at "Block3"
			// that covers "Block4" yields "Block3" when "Block4" is checked.
			returnObjList.Add( FormationManager.blockDeckFormationBlockDic[ "Block" + SelectedBlock.deckIndex ] );
		}
		
		// 他の母艦ブロックの影響による共有状態となっているか
		for ( int i = 0; i < incrementalList.Length; i++ )
		{
			// 該当ブロックを取得
			SelectedBlock = FormationManager.blockDeckFormationBlockDic["Block" + (left_up_num + incrementalList[i])];
			
			// 親のカードブロックが入っている場合があるので
			if( SelectedBlock.vehicleSetFlag == true && !returnObjList.Contains( FormationManager.blockDeckFormationBlockDic["Block" + SelectedBlock.deckIndex ] ) )
			{
				// The Contains test skips an owner already found through another covered block.
				returnObjList.Add( FormationManager.blockDeckFormationBlockDic["Block" + SelectedBlock.deckIndex ] );
			}
		}
		
		// VehicleToVehicle calls this before changing any flags, so the list reflects the grid as
		// it was.
		return returnObjList;
	}
	
	
	/// <summary>
	/// 巻き込まれるカードブロック
	/// </summary>
	/// <returns>The pile card list.</returns>
	/// <param name="collisionobj">Collisionobj.</param>
	private List<FormationBlock> GetPileCardList( GameObject collisionobj)
	{
		// Returns the blocks at the target spot and its offset spots that hold a card and belong
		// to no vehicle.
		List<FormationBlock> returnObjList = new List<FormationBlock>();
		
		
		// 表示しようとしてるブロック
		var SelectedBlock = FormationManager.blockDeckFormationBlockDic[ collisionobj.name ];

		// 巻き込み母艦ブロックリストを取得
		var incrementalList = FormationManager.vehicleBlockIncrementalDic[ size ];

		// 巻き込んでいるカードと母艦ブロックを表示
		int left_up_num = int.Parse(collisionobj.name.Substring(5));
		
		
		
		// とりあえず自分の周辺の状態を調べておく
		if( SelectedBlock.vehicleSetFlag == false && SelectedBlock.formationCard != null )
		{
			// "Block" + left_up_num is the same key as collisionobj.name when the name has no
			// leading zeros.
			returnObjList.Add( FormationManager.blockDeckFormationBlockDic["Block" + left_up_num ] );
		}
		
		// 他の母艦ブロックの影響による共有状態となっているか
		for ( int i = 0; i < incrementalList.Length; i++ )
		{
			// 該当ブロックを取得
			SelectedBlock = FormationManager.blockDeckFormationBlockDic["Block" + (left_up_num + incrementalList[i])];

			// パイロットブロックがある ＆ そのカードがすでにある様な場所もしくはリストにない場合
			if( SelectedBlock.vehicleSetFlag == false && SelectedBlock.formationCard != null &&
			    !returnObjList.Contains( FormationManager.blockDeckFormationBlockDic["Block" + (left_up_num + incrementalList[i])] ) )
			{
				// For an offset of 1 from index 12, the block checked and added is "Block13".
				returnObjList.Add( FormationManager.blockDeckFormationBlockDic["Block" + (left_up_num + incrementalList[i])] );
			}
		}

		// The caller clears every block in this list, so a block listed twice would be cleared
		// twice; the Contains test prevents that.
		return returnObjList;
	}
}
