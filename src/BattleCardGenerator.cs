/*
 * Builds the battle board's card objects from dictionary and list data, and ends the loading scene
 * once every card is ready. Initialize must run first. It stores the data, reads both user ids and
 * decides whether to swap sides so the viewing user is drawn as side 0. It then fills deckArray
 * with one unit id per side, row and column. CreateDeck makes one BattleCard per unit through
 * CreateCard, puts grid units into deck and the others into entryDic, and starts a Loading or
 * LoadingEntry coroutine for each card while counting them in loadCount. Each coroutine waits for
 * the asset-bundle download, applies the texture and vehicle sizing, and positions and decorates
 * its card before decrementing loadCount. LoadCompleteNoAtlas finishes the scene when that count
 * is zero and CreateDeck has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvabex.Battle;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Singleton;

public class BattleCardGenerator : MonoBehaviour
{

	/// <summary>
	/// Per-battle values; only "view_user_id" is read here, to decide whether the view is swapped.
	/// </summary>
	private IDictionary variableDic;
	/// <summary>
	/// Battle-wide values: both user ids are read in Initialize and the two leader unit ids in
	/// SetLeaderEffect.
	/// </summary>
	private IDictionary baseDic;
	/// <summary>
	/// Card master rows, indexed directly by a unit's "card_id" in CreateCard.
	/// </summary>
	private IList cardList;
	/// <summary>
	/// One dictionary per unit; a unit's position in this list is its unit id, the value stored in
	/// deckArray cells and in BattleCard.unitID.
	/// </summary>
	private IList unitList;
	/// <summary>
	/// Raw layout as nested lists: side, then row, then column, with each cell holding a unit id.
	/// </summary>
	private IList deckList;
	/// <summary>
	/// Units created by CreateDeck that appear in no deckArray cell, keyed by unit id.
	/// </summary>
	private Dictionary<int, BattleCard>	entryDic = new Dictionary<int, BattleCard>();
	/// <summary>
	/// Unit id per [side, row, column]; after a view swap, side 0 holds the viewing user's units,
	/// and side 0 is always the one drawn as the player's.
	/// </summary>
	private int[, ,] deckArray;
	/// <summary>
	/// Filled before any view swap, so it keeps the layout in the order deckList gives it.
	/// </summary>
	private int[, ,] deckArrayForReplay;	//リプレイ用
	public int[, ,] DeckArrayForReplay{ get { return deckArrayForReplay; } }	//リプレイ用のプロパティ
	/// <summary>
	/// Index 0 holds the owner user id and index 1 the enemy user id.
	/// </summary>
	private long[] userID;
	/// <summary>
	/// Same shape as deckArray; a unit that covers several cells has the same BattleCard in each of
	/// them.
	/// </summary>
	private BattleCard[, ,] deck;
	private BattleCardAction bCardAction;
	private BattleEffectManager beMgr;
	private BattleWeaponEffectManager bweMgr;
	public BattleBillboard bBillboard;
	/// <summary>
	/// Number of started loading coroutines that have not finished; each Loading or LoadingEntry
	/// decrements it once when done.
	/// </summary>
	private int loadCount;
	public BattleCard[, ,] Deck { get { return deck; } }
	public int LoadCount { get { return loadCount; } }
	public Dictionary<int, BattleCard> EntryDic { get{ return entryDic; } }
	/// <summary>
	/// Set only at the end of CreateDeck's loop, so LoadCompleteNoAtlas cannot end the scene while
	/// cards are still being created.
	/// </summary>
	public bool createDeckFlag=false;
	public bool CreateDeckFlag { get { return createDeckFlag; } }
	/// <summary>
	/// True when the viewing user is the enemy user; the deckArray sides are then swapped, and ally
	/// flags and leader keys are read the other way round.
	/// </summary>
	private bool changeView;

	/// <summary>
	/// Must run before CreateDeck: it allocates deck and deckArray, and sets changeView before
	/// CreateDeckArray reads it.
	/// </summary>
	public void Initialize(IDictionary vdic, IDictionary bdic, IList cl, IList ul, IList dl,BattleWeaponEffectManager bwemgr,BattleEffectManager beMgr, IList addWeaponList, bool isChangeView)
	{
		this.beMgr=beMgr;
		bweMgr = bwemgr;
		variableDic = vdic;
		baseDic = bdic;
		cardList = cl;
		unitList = ul;
		deckList = dl;

		deck = new BattleCard[2, BattleDefine.DECK_Y, BattleDefine.DECK_X];
		deckArray = new int[2, BattleDefine.DECK_Y, BattleDefine.DECK_X];
		bCardAction = GetComponent<BattleCardAction>();

		// Sized from GROUP_NAME, though only the first two slots are filled.
		userID = new long[BattleDefine.GROUP_NAME.Length];
		userID[0] = BattleDefine.ToInt64(baseDic["owner_user_id"]);
		userID[1] = BattleDefine.ToInt64(baseDic["enemy_user_id"]);

		// With no view user id, changeView stays false and the owner's layout stays at side 0.
		if (variableDic["view_user_id"] != null)
		{
			if (BattleDefine.ToInt64(variableDic["view_user_id"]) == userID[1])
			{
				changeView = true;
			}
		}

		CreateDeckArray();

		// Every card placed on the grid by Loading is added to this billboard.
		bBillboard = GameObject.Find("3D/Card").GetComponent<BattleBillboard>();
		bBillboard.Initailize();
	}

	/// <summary>
	/// Copies deckList into deckArray and the replay copy, then swaps the two sides when the view
	/// belongs to the enemy user.
	/// </summary>
	private void CreateDeckArray()
	{
		deckArrayForReplay = new int[2, BattleDefine.DECK_Y, BattleDefine.DECK_X];	//	リプレイ用

		for (int u = 0; u < 2; u++)
		{
			IList idlist = (IList)deckList[u];

			for (int y = 0; y < BattleDefine.DECK_Y; y++)
			{
				IList iilist = (IList)idlist[y];

				for (int x = 0; x < BattleDefine.DECK_X; x++)
				{
					deckArray[u, y, x] = BattleDefine.ToInt(iilist[x]);
					deckArrayForReplay[u, y, x] = BattleDefine.ToInt(iilist[x]);	//リプレイ用
				}
			}
		}

		if (changeView)
		{
			// The pass with num = 0 copies side 1 into slot 0 and the pass with num = 1 copies
			// side 0 into slot 1, so the sides are exchanged; a fresh array is needed because
			// copying in place would overwrite side 0 before it is read.
			int[, ,] tempDeckArray = new int[2, BattleDefine.DECK_Y, BattleDefine.DECK_X];
			bool flag = true;
			for (int num = 0; num < 2; num++)
			{
				for (int y = 0; y < BattleDefine.DECK_Y; y++)
				{
					for (int x = 0; x < BattleDefine.DECK_X; x++)
					{
						if (flag)
							tempDeckArray[0, y, x] = deckArray[1, y, x];
						else
							tempDeckArray[1, y, x] = deckArray[0, y, x];
					}
				}
				flag = false;
			}
			deckArray = tempDeckArray;
		}
		ShowDeckArray();
	}

	/// <summary>
	/// Creates each unit's card and starts its loading coroutine; x and y bound the columns and
	/// rows scanned. As a coroutine it waits one frame after each matched cell.
	/// </summary>
	public IEnumerator CreateDeck(int x, int y)
    {
        bool flag = false;
		int count = 0;
		int unitId = 0;

		//カード毎にダウンロード済かどうかを行う代わりに、はじめにすべてのカードのダウンロードを開始する。
		StartCoroutine( SingletonBase<BattleAssetBundleLoader>.GetInstance.LoadCardImg(cardList) );

		// Each pass handles one unit id; flag records whether that id was found in any cell.
		for (int id = 0; id < unitList.Count; id++)
		{
			BattleCard bc = CreateCard((IDictionary)unitList[id], id);

			for (int u = 0; u < 2; u++)
			{
				for (int iy = 0; iy < y; iy++)
				{
					for (int ix = 0; ix < x; ix++)
					{
						// A unit may occupy several cells, and each of them gets the same card,
						// but only the first match increments loadCount and starts Loading. The
						// break leaves only the column loop, so later rows and the other side are
						// still searched.
						if (id == deckArray[u, iy, ix])
						{
							// Side 0 means ally; after a view swap, side 0 already holds the
							// viewer's units.
							bc.ally_enemy_flag = u == 0 ? true : false;
							deck[u, iy, ix] = bc;

							if (!flag)
							{
								loadCount++;
								StartCoroutine(Loading(id, bc));
							}

							flag = true;
							yield return 0;
							break;
						}
					}
				}
			}

			unitId = id;
			// Units in no cell take their side from uid instead. Example: with changeView true, a
			// unit whose uid equals the owner id is marked as enemy, matching the swapped grid.
			if (!flag)
			{
				IDictionary unit = (IDictionary)unitList[id];

				if (changeView)
				{
					if (BattleDefine.ToInt64(unit["uid"]) == userID[0])
						bc.ally_enemy_flag = false;
					else
						bc.ally_enemy_flag = true;
				}
				else
				{
					if (BattleDefine.ToInt64(unit["uid"]) == userID[0])
						bc.ally_enemy_flag = true;
					else
						bc.ally_enemy_flag = false;
				}

				Debug.Log("Entry name " + bc.name + " id " + unitId);
				entryDic.Add(unitId, bc);
				loadCount++;
				StartCoroutine(LoadingEntry(bc));
				count++;
			}
			flag = false;
		}

		// A coroutine that finishes before this point sees createDeckFlag false and leaves
		// completion to this call, so the check is repeated here once every unit has been handled.
		createDeckFlag = true;
		LoadCompleteNoAtlas();
	}

	/// <summary>
	/// Instantiates the card prefab tilted 45 degrees on X and fills a BattleCard from the card row
	/// chosen by the unit's card_id and from the unit row itself. The card starts in its
	/// "Invisible" state with its HP bar inactive and the default texture, which Loading or
	/// LoadingEntry later replace.
	/// </summary>
	public BattleCard CreateCard(IDictionary unitdic, int unitid)
    {
        GameObject obj = Instantiate(Resources.Load("Prefab/Battle/Card"),
                                     new Vector3(0f, 0f, 0f),
                                     Quaternion.Euler(45f, 0f, 0f)) as GameObject;
		BattleCard bc = obj.AddComponent<BattleCard>();
		bc.obj = obj;
		bc.obj_card =  obj.transform.FindChild(BattleDefine.CARD_PARENT_PATH).gameObject;
		bc.obj_card_anim = bc.obj_card.GetComponent<Animator>();
		bc.obj_card_anim.speed = BattleDefine.CARD_ANIMATION_SPEED;
		bc.obj_card_anim.Play("Invisible");
		bc.stack_icon_anim = null;		
		bc.hp_bar = bc.obj.transform.FindChild("HP/Controller");
		bc.hp_bar_red = bc.obj.transform.FindChild("HP/Controller_Red");
		Texture2D tex = (Texture2D)Resources.Load(BattleDefine.IMAGE_HP_DAMAGE_GAUGE);
		BattleDefine.RendererBlock rb = new BattleDefine.RendererBlock(tex, bc.hp_bar_red.FindChild("Content").renderer);
		BattleUtil.SetRenderBlock(rb, Color.white);
		bc.hp_bar.parent.gameObject.SetActive(false);
		bc.effect_obj =  bc.obj_card.transform.FindChild("EffectCard");
		bc.effect_anim = bc.effect_obj.GetComponent<Animator>();
		bc.weapon_obj = bc.obj_card.transform.FindChild("EffectWeapon").gameObject;
		bc.effect_weapon_anim = bc.weapon_obj.GetComponent<Animator>();
		bc.trail_obj = null;
		bc.weapon_trail_obj = null;
		bc.effect_obj.gameObject.SetActive(false);
		bc.effect_weapon_anim.gameObject.SetActive(false);
		bc.isPlayEffect = false;
		bc.death_flag = false;
		bc.icon_anim = null;
		bc.icon_anim_name = null;
		bc.leader_effect_obj = null;

		// card_id is used as a position in cardList, not looked up by value.
		IDictionary carddic = (IDictionary)cardList[BattleDefine.ToInt(unitdic["card_id"])];
		obj.name = (string)carddic["name"];
		bc.name = (string)carddic["name"];
		bc.thumb = (string)carddic["thumb"];
		bc.cml = (string)carddic["cml"];
		bc.size.x = BattleDefine.ToInt(carddic["size_x"]);
		bc.size.y = BattleDefine.ToInt(carddic["size_y"]);
		bc.rarity = BattleDefine.ToInt(carddic["rarity"]);
		bc.evoLevel = BattleDefine.ToInt(carddic["evol_level"]);
		bc.maxHp = BattleDefine.ToInt(carddic["max_hp"]);
		// Hp starts at the card maximum; the unit's init_hp is kept separately in initHp.
		bc.Hp = BattleDefine.ToInt(carddic["max_hp"]);
		bc.cardType = (BattleDefine.CARD_TYPE)BattleDefine.ToInt(carddic["type"]);
		bc.weaponType = (BattleDefine.WEAPON_TYPE)BattleDefine.ToInt(carddic["weapon_type"]);
		// The battle code tells sabers and blasters by the category; CreateSaber sets a saber's own.
		bc.weaponCategory = (bc.weaponType >= BattleDefine.WEAPON_TYPE.BLASTER_BLUE && bc.weaponType <= BattleDefine.WEAPON_TYPE.SHIELD_BLASTER_RED) ? BattleDefine.WEAPON_CATEGORY.BLASTER : BattleDefine.WEAPON_CATEGORY.OTHER;
		bc.motionType = (BattleDefine.MOTION_TYPE)BattleDefine.ToInt(carddic["motion_type"]);
		bc.attribute = (BattleDefine.ATTRIBUTE)BattleDefine.ToInt(carddic["attribute"]);
		bc.attackDistMin = BattleDefine.ToInt(carddic["attack_dist_min"]);
		bc.attackDistMax = BattleDefine.ToInt(carddic["attack_dist_max"]);
		// Only the value 1 counts as stackable.
		bc.stackable = BattleDefine.ToInt(carddic["stackable"]) == 1 ? true : false;
		bc.cardID = BattleDefine.ToInt64(carddic["card_id"]);
		bc.characterID = BattleDefine.ToInt64(carddic["character_id"]);

		bc.userID = BattleDefine.ToInt(unitdic["uid"]);
		bc.stackNum = BattleDefine.ToInt(unitdic["stack"]);
		bc.initHp = BattleDefine.ToInt(unitdic["init_hp"]);
		bc.serialID = BattleDefine.ToInt64(unitdic["serial"]); 
		bc.unitID = unitid;
		bc.dispmode = (BattleDefine.ICON_DISP_MODE)BattleDefine.ToInt(unitdic["disp_mode"]);
		bc.bullet = null;
		bc.powerUpAnim = null;
		bc.powerUpParams = BattleCard.ContinuousEffectParams.None;
		bc.vehicle_effect_anim = null;
		bc.tarkin_death_star_count = - 1;
		bc.stackCoroutine= null;
		bc.shaderCoroutine = null;
		bc.shader_changed = BattleCard.ContinuousEffectParams.None;
		bc.cardRootCoroutine = null;
		bc.plus_status = new BattleCard.Status();
		bc.minus_status = new BattleCard.Status();
		bc.plus_status.anim = bc.obj_card.transform.FindChild("PlusStatus").GetComponent<Animator>()  ;
		bc.minus_status.anim = bc.obj_card.transform.FindChild("MinusStatus").GetComponent<Animator>();
    
		// Placeholder texture; it stays in use when GetTexture later returns null.
		bc.texture = Resources.Load(BattleDefine.IMAGE_DEFAULT_CARD) as Texture2D;

        // Huge creatures get a wide fixed scale, and the HP bar's parent is halved on X and Y.
        if (bc.weaponType == BattleDefine.WEAPON_TYPE.HUGE_CREATURE)
		{
			bc.obj.transform.localScale = new Vector3(6.21f, 2.1f, 1f);
			Vector3 scale = bc.hp_bar.parent.localScale;
			bc.hp_bar.parent.localScale = new Vector3(scale.x/2f,scale.y/2f,1f);
		}
		return bc;
	}

	/// <summary>
	/// Fills array with one name per entry in carddic[key]; a missing or empty list leaves array as
	/// passed in. For the key "parts" each name comes from the entry's nested "card" dictionary,
	/// and for any other key directly from the entry.
	/// </summary>
	private void GetPilotAndPartsName(IDictionary carddic, ref string[] array, string key)
	{
		IList ilist = carddic[key] as IList;
		if (ilist == null)	return;
		if (ilist.Count == 0)	return;

		array = new string[ilist.Count];

		for (int i = 0; i < ilist.Count; i++)
		{
			IDictionary idictionary = ilist[i] as IDictionary;
			if (key != "parts")
			{
				array[i] = (string)idictionary["name"];
			}
			else
			{
				IDictionary pcard = idictionary["card"] as IDictionary;
				array[i] = (string)pcard["name"];
			}
		}
	}

	/// <summary>
	/// Ends the loading scene once every card has been created and loadCount is at or below zero.
	/// </summary>
	private void LoadCompleteNoAtlas()
	{
		if (loadCount <= 0 && createDeckFlag)
		{
			//	カードのロード完了
			LogManager.RemoveLog(LogManager.LogType.PUSH, "BattleStanby");
			LogManager.AddLog(LogManager.LogType.PUSH, "BattleStart");
			Controller.FinishLoadingScene();
		}
	}

	/// <summary>
	/// Waits each frame for the asset-bundle loader, then textures and sizes a grid card and places
	/// it at the first deckArray cell holding its unit id. flag first marks the download as done,
	/// then is cleared after placement to stop all three search loops, so a multi-cell unit is
	/// placed from its first cell in side, row, column order.
	/// </summary>
	private IEnumerator Loading(int id, BattleCard bc)
	{
		bool flag = false;

		while (true)
		{
			if (SingletonBase<BattleAssetBundleLoader>.GetInstance.IsFinishDownload())
			{
				flag = true;
			}

			if (flag)
			{
				// テクスチャを作る代わりにロード
				Texture2D tex = SingletonBase<BattleAssetBundleLoader>.GetInstance.GetTexture((ulong)bc.cardID);
				// A missing texture falls back to the placeholder set in CreateCard.
				if(tex != null)
				{
					bc.texture = tex;
				}
				else
				{
					tex = bc.texture;
				}
				// The texture is applied before VehicleInitialize and SetIcon, which both read its
				// size.
				bc.obj_card.renderer.material.mainTexture = tex;

				//Vehicle生成
				VehicleInitialize(bc, tex);

				//キャラクターのカードIDとフィールドの配置が一緒かチェックし、あったら座標を設定
				for (int i = 0; i < 2 && flag; i++)
				{
					for (int j = 0; j < BattleDefine.DECK_Y && flag; j++)
					{
						for (int k = 0; k < BattleDefine.DECK_X && flag; k++)
						{
							if (deckArray[i, j, k] == bc.unitID)
							{
								// Reparenting under the side's group makes the positions below
								// local to that side.
								GameObject cardGroup = GameObject.Find(BattleDefine.GROUP_NAME[i]);
								bc.obj.transform.SetParent(cardGroup.transform);
								bBillboard.Add(bc.obj.transform);
								deck[i, j, k].obj = bc.obj;

								bc.obj.tag = i == 0 ? "Player" : "Enemy";

								// player
								if (i == 0)
								{
									// Column k picks DECK_POS_X[k]; side and row pick the starting
									// Z.
									bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[k], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[i, j]);

									if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
									{
										// The card sits at its unit's first cell, so vehicles are
										// shifted to the middle of their footprint. For a 2 by 2
										// vehicle the offset is (0.5, -0.5) times VEHICLE_MOVE_X
										// and VEHICLE_MOVE_Y; a 1 by 1 card gets no offset.
										Vector2 pos = new Vector2((bc.size.x - 1) / 2.0f, -(bc.size.y - 1) / 2.0f);
										pos = new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);
										bc.obj.transform.localPosition += new Vector3(pos.x, 0f, pos.y);
									}
								}
								// enemy
								else
								{
									// Enemy columns are mirrored: k = 0 uses DECK_POS_X[DECK_X -
									// 1], the last entry, and the vehicle offset below flips its
									// signs to match.
									bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[BattleDefine.DECK_X - (k+1)], BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[i, j]);

									if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
									{
										Vector2 pos = new Vector2(-(bc.size.x - 1) / 2.0f, (bc.size.y - 1) / 2.0f);
										pos = new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);
										bc.obj.transform.localPosition += new Vector3(pos.x, 0f, pos.y);
									}
								}

								//デススター
								if (bc.weaponType == BattleDefine.WEAPON_TYPE.HUGE_CREATURE)
								{
									// For huge creatures this fixed position replaces the grid
									// position.
									bc.obj.transform.localPosition = new Vector3(0f, 0.3f, -4.15f);
								}

								// Shadows copy the card's current position, so they are made only
								// after the final position is set; floating cards also start their
								// float motion coroutine.
								if (bc.motionType == BattleDefine.MOTION_TYPE.FLOAT)
								{
									if (bc.ally_enemy_flag)
										SetShadow(bc, "Card_Ally");
									else
										SetShadow(bc, "Card_Enemy");
									StartCoroutine(bCardAction.MotionFloat(bc));
								}
								else if(bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
								{
									// Vehicles that do not float are raised by their height in
									// cells times VEHICLE_SCALE_RATE.
									bc.obj.transform.localPosition += new Vector3(0f, bc.size.y * BattleDefine.VEHICLE_SCALE_RATE, 0f);
								}	

								// These read the card's side, cell and texture, so they run after
								// placement; SetWeapon looks the card up in deck by the same cell.
								SetLeaderEffect(bc);
								SetWeapon(i, j, k);
								SetStack(bc);
								SetIcon(bc);
								flag = false;
							}
						}
					}
				}
				break;
			}
			yield return 0;
		}

		// The card counts as done whether or not a cell matched.
		loadCount--;
		LoadCompleteNoAtlas();
	}

	/// <summary>
	/// Same download wait and texture setup as Loading, but the card is only parented to its side's
	/// group by ally_enemy_flag, given its stack and entry icons, and hidden. It gets no grid
	/// position, weapon or leader effect here.
	/// </summary>
	private IEnumerator LoadingEntry(BattleCard bc)
	{
		bool flag = false;

		while (true)
		{
			if (SingletonBase<BattleAssetBundleLoader>.GetInstance.IsFinishDownload())
			{
				flag = true;
			}

			if (flag)
			{
				// テクスチャを作る代わりにロード
				Texture2D tex = SingletonBase<BattleAssetBundleLoader>.GetInstance.GetTexture((ulong)bc.cardID);
				if(tex != null)
				{
					bc.texture = tex;
				}
				else
				{
					tex = bc.texture;
				}
				bc.obj_card.renderer.material.mainTexture = tex;

				//Vehicle生成
				VehicleInitialize(bc, tex);

				int index = bc.ally_enemy_flag == true ? 0 : 1;
				GameObject cardgroup = GameObject.Find(BattleDefine.GROUP_NAME[index]);
				bc.obj.tag = index == 0 ? "Player" : "Enemy";
				bc.obj.transform.SetParent(cardgroup.transform);

				SetStack(bc);
				SetEntryIcon(bc);
				bc.obj.SetActive(false);
				break;
			}
			yield return 0;
		}

		loadCount--;
		LoadCompleteNoAtlas();
	}

	//Weaponのベースとが違い、パーツの組み合わせなので、まず共通部分を設定。
	private string GetSaberPath(BattleDefine.WEAPON_TYPE weapontype, ref BattleDefine.WEAPON_CATEGORY category)
	{
		string path;
		switch (weapontype)
		{
			//ベース
			case BattleDefine.WEAPON_TYPE.SABER_BLUE:
			case BattleDefine.WEAPON_TYPE.SABER_RED:
			case BattleDefine.WEAPON_TYPE.SABER_GREEN:
			case BattleDefine.WEAPON_TYPE.SABER_PURPLE:
				path = "Prefab/Battle/LightSaber1";
				category = BattleDefine.WEAPON_CATEGORY.SABER;
				break;
			//ダークサイド
			case BattleDefine.WEAPON_TYPE.SABER2_RED:
			case BattleDefine.WEAPON_TYPE.SABER2_GREEN:
			case BattleDefine.WEAPON_TYPE.SABER2_PURPLE:
				path = "Prefab/Battle/LightSaberDM";
				category = BattleDefine.WEAPON_CATEGORY.SABER_DOUBLE_BLADE;
				break;
			//エンパイア
			case BattleDefine.WEAPON_TYPE.SABER2_BLUE:
			case BattleDefine.WEAPON_TYPE.SABER2_BLUE2:
			case BattleDefine.WEAPON_TYPE.SABER2_RED2:
			case BattleDefine.WEAPON_TYPE.SABER2_GREEN2:
			case BattleDefine.WEAPON_TYPE.SABER2_PURPLE2:
			case BattleDefine.WEAPON_TYPE.SABER2_BLUEGREEN:
				path = "Prefab/Battle/LightSaber2";
				category = BattleDefine.WEAPON_CATEGORY.SABER_2;
				break;
			//レイ
			case BattleDefine.WEAPON_TYPE.SABER4_BLUE:
			case BattleDefine.WEAPON_TYPE.SABER4_RED:
			case BattleDefine.WEAPON_TYPE.SABER4_GREEN:
			case BattleDefine.WEAPON_TYPE.SABER4_PURPLE:
				path = "Prefab/Battle/LightSaber4";
				category = BattleDefine.WEAPON_CATEGORY.SABER_4;
				break;
			//エラー
			default:
				Debug.Log("SaberPrefabPath Missing!! " + weapontype);
				path = "Prefab/Battle/LightSaber1";
				break;
		}
		return path;
	}


	//設定を一度行えば、左右分コピーも行われる(XWeaponTrailを除く)ので、左右があるができるだけ一人で処理を
	private void SetSaberMaterial(BattleCard bc,  BattleDefine.WEAPON_CATEGORY category, string[] color_str, Color[] trail_color)
    {
		Transform weapon_transform = bc.weapon_obj.transform;
		string effect_path = "2DImage/Battle/Effect/LightSaber";
		Texture lightsaber_tex = (Texture)Resources.Load(effect_path+color_str[0]);
       
		switch (category)
		{
			//基本
			case BattleDefine.WEAPON_CATEGORY.SABER:
				weapon_transform.FindChild("Body").renderer.material.mainTexture = lightsaber_tex;
				bc.effect_weapon_anim = weapon_transform.FindChild("Body").GetComponent<Animator>();
				//trailを設定
				bc.weapon_trail_obj = new Xft.XWeaponTrail[1];
				bc.weapon_trail_obj[0] = weapon_transform.FindChild("Body/X-WeaponTrail").GetComponent<Xft.XWeaponTrail>();
				bc.weapon_trail_obj[0].gameObject.SetActive(false);
				//エフェクト用のobjectを生成
				bc.trail_obj = new GameObject[1];
				bc.trail_texture = new Texture[1];
				string trail_str = effect_path+color_str[0]+"Effect";
			    bc.trail_texture[0] = Resources.Load(trail_str) as Texture;

				// Enemy sabers were turned 180 degrees in CreateSaber, so they take a different
				// offset.
				if (bc.ally_enemy_flag)
				{
					bc.weapon_obj.transform.localPosition = new Vector3(0f, 0.3f, 0.1f);
				}
				else
				{
					bc.weapon_obj.transform.localPosition = new Vector3(0f, -0.4f, -0.1f);
				}
				break;
			//アナキン
			case BattleDefine.WEAPON_CATEGORY.SABER_2:
				weapon_transform.FindChild("EF_Lightsaver1_M_lightsaver_05").renderer.material.mainTexture = lightsaber_tex;
				bc.weapon_trail_obj = new Xft.XWeaponTrail[2];
				bc.weapon_trail_obj[0] = weapon_transform.FindChild("EF_Lightsaver1_M_lightsaver_05/X-WeaponTrail").GetComponent<Xft.XWeaponTrail>();
				bc.weapon_trail_obj[1] = weapon_transform.FindChild("EF_Lightsaver1_M_lightsaver_06/X-WeaponTrail").GetComponent<Xft.XWeaponTrail>();
				
				string trail_str2 = effect_path+color_str[0]+"Effect";
				Texture sub_trail_tex=Resources.Load(trail_str2) as Texture;
				bc.trail_obj = new GameObject[2];
				bc.trail_texture = new Texture[2];
				bc.trail_texture[0] = sub_trail_tex;
				
				// The second blade gets its own color only when SetSaberParams chose one;
				// otherwise it repeats the first blade's textures.
				if (color_str[1] != string.Empty)
				{
					weapon_transform.FindChild("EF_Lightsaver1_M_lightsaver_06").renderer.material.mainTexture = (Texture)Resources.Load(effect_path+color_str[1]);
					
					bc.trail_texture[1] = Resources.Load(effect_path+color_str[1]+"Effect") as Texture  ;
					
				}
				else
				{
					weapon_transform.FindChild("EF_Lightsaver1_M_lightsaver_06").renderer.material.mainTexture = lightsaber_tex;
					bc.trail_texture[1] = sub_trail_tex;
				}
		
				bc.weapon_trail_obj[0].gameObject.SetActive(false);
				bc.weapon_trail_obj[1].gameObject.SetActive(false);
				bc.effect_weapon_anim = weapon_transform.GetComponent<Animator>();
	
				if (bc.ally_enemy_flag)
				{
					weapon_transform.localPosition = new Vector3(0f, 0.3f, 0.1f);
					weapon_transform.localRotation = Quaternion.Euler(330f, 0f, 0f);
				}
				else
				{
					weapon_transform.localPosition = new Vector3(0f, -0.4f, -0.1f);
				}
				weapon_transform.localScale = new Vector3(1.26f, 0.86f, 1.21f);
				break;
			//レイ
			case BattleDefine.WEAPON_CATEGORY.SABER_4:
				Texture third_tex=(Texture)Resources.Load(effect_path+"Green");
				string third_path=effect_path+color_str[0]+"Effect";
				Texture third_sub_tex=Resources.Load(third_path) as Texture;
				
				Texture third_b_tex=Resources.Load(effect_path+"GreenEffect") as Texture  ;
				Transform[] children = { weapon_transform.FindChild("EF_Lightsaver1_M_lightsaver_05"),
										 weapon_transform.FindChild("EF_Lightsaver1_M_lightsaver_06"),
										 weapon_transform.FindChild("pasted__EF_Lightsaver1_M_lightsaver_05"), 
										 weapon_transform.FindChild("pasted__EF_Lightsaver1_M_lightsaver_06") };
				bc.weapon_trail_obj = new Xft.XWeaponTrail[4];
				bc.trail_obj = new GameObject[4];
				bc.trail_texture = new Texture[4];
				
				for (int i = 0; i < children.Length; i++)
				{
					Color col; 
					Texture tex;
					Texture trail_tex;
					
					// i % 3 is zero only for children 0 and 3, which take the card's own color;
					// children 1 and 2 always take the green textures.
					if (i % 3 == 0)
					{
						col = Color.blue;
						tex = lightsaber_tex;
						trail_tex = third_sub_tex;
					}
					else	//左右レイダブルG
					{
						col = Color.green;
						tex = third_tex;
						trail_tex = third_b_tex;
						
					}
					
					children[i].renderer.material.mainTexture = tex;
					bc.weapon_trail_obj[i] = children[i].FindChild("X-WeaponTrail").GetComponent<Xft.XWeaponTrail>();
					bc.trail_texture[i] = trail_tex;
					bc.weapon_trail_obj[i].gameObject.SetActive(false);
				}
				bc.effect_weapon_anim = weapon_transform.GetComponent<Animator>();
				bc.weapon_obj.transform.localPosition = new Vector3(0f,-0.15f, -0.1f);
				break;
			//ダークサイド
			case BattleDefine.WEAPON_CATEGORY.SABER_DOUBLE_BLADE:
				weapon_transform.FindChild("Body/M_lightsaver_2").renderer.material.mainTexture = lightsaber_tex;
				weapon_transform.FindChild("Body/pasted__pasted__M_lightsaver_2").renderer.material.mainTexture = lightsaber_tex;
				bc.weapon_trail_obj = new Xft.XWeaponTrail[2];
				bc.weapon_trail_obj[0] = weapon_transform.FindChild("Body/M_lightsaver_2/X-WeaponTrail").GetComponent<Xft.XWeaponTrail>();
				bc.weapon_trail_obj[1] = weapon_transform.FindChild("Body/pasted__pasted__M_lightsaver_2/X-WeaponTrail").GetComponent<Xft.XWeaponTrail>();
				bc.effect_weapon_anim = weapon_transform.FindChild("Body").GetComponent<Animator>();
				bc.weapon_trail_obj[0].gameObject.SetActive(false);
				bc.weapon_trail_obj[1].gameObject.SetActive(false);
				bc.trail_obj = new GameObject[2];
				bc.trail_texture = new Texture[2];
				bc.trail_texture[0] = Resources.Load(effect_path+color_str[0]+"Effect") as Texture  ;
				// Both blades share one trail texture.
				bc.trail_texture[1] = bc.trail_texture[0];
				bc.weapon_obj.transform.localPosition = Vector3.zero;
				break;
			default:
				Debug.Log("Missing Weapon Category!!");
				break;
		}
		// Applies to whichever Animator the case above assigned to effect_weapon_anim.
		bc.effect_weapon_anim.speed = BattleDefine.LIGHTSABER_SPEED;
		bc.effect_weapon_anim.Rebind();
		bc.effect_weapon_anim.Play("Invisible");
    }
    
	/// <summary>
	/// Chooses up to two color names from the exact weapon type and passes them on. Only
	/// SABER2_BLUE and SABER2_BLUEGREEN set a second color, in opposite orders, and unlisted types
	/// default to blue.
	/// </summary>
	private void SetSaberParams(BattleCard bc, BattleDefine.WEAPON_CATEGORY category)
	{
		string[] color_str = {string.Empty, string.Empty};
		Color[] trail_color = {Color.white, Color.white};
		switch (bc.weaponType)
		{
			//ベース青
			case BattleDefine.WEAPON_TYPE.SABER_BLUE:
			case BattleDefine.WEAPON_TYPE.SABER2_BLUE2:
			case BattleDefine.WEAPON_TYPE.SABER4_BLUE:
				color_str[0] = "Blue";
				trail_color[0] = Color.blue;
				break;
			//アナキン青
			case BattleDefine.WEAPON_TYPE.SABER2_BLUE:
				color_str[0] = "Blue";
				color_str[1] = "Green";
				trail_color[0] = Color.blue;
				trail_color[1] = Color.green;
				break;
			//アナキン青緑
			case BattleDefine.WEAPON_TYPE.SABER2_BLUEGREEN:
				color_str[0] = "Green";
				color_str[1] = "Blue";
				trail_color[0] = Color.green;
				trail_color[1] = Color.blue;
				break;
			//レッド
			case BattleDefine.WEAPON_TYPE.SABER_RED:
			case BattleDefine.WEAPON_TYPE.SABER2_RED:
			case BattleDefine.WEAPON_TYPE.SABER2_RED2:
			case BattleDefine.WEAPON_TYPE.SABER4_RED:
				color_str[0] = "Red";
				trail_color[0] = Color.red;
				break;
			//グリーン
			case BattleDefine.WEAPON_TYPE.SABER_GREEN:
			case BattleDefine.WEAPON_TYPE.SABER2_GREEN:
			case BattleDefine.WEAPON_TYPE.SABER2_GREEN2:
			case BattleDefine.WEAPON_TYPE.SABER4_GREEN:
				color_str[0] = "Green";
				trail_color[0] = Color.green;
				break;
			//パープル
			case BattleDefine.WEAPON_TYPE.SABER_PURPLE:
			case BattleDefine.WEAPON_TYPE.SABER2_PURPLE:
			case BattleDefine.WEAPON_TYPE.SABER2_PURPLE2:
			case BattleDefine.WEAPON_TYPE.SABER4_PURPLE:
				color_str[0] = "Purple";
				trail_color[0] = Color.blue;
				break;
			default:
				color_str[0] = "Blue";
				trail_color[0] = Color.blue;
				break;
		}
		SetSaberMaterial(bc, category, color_str, trail_color);
	}

	/// <summary>
	/// Replaces the card's prefab weapon child with a saber prefab chosen by weapon type and turns
	/// it to face its side. It also replaces the category set in CreateCard with the saber category
	/// before the materials are applied. category starts as AREA, so an unlisted type keeps a value
	/// that is not a saber category.
	/// </summary>
	private void CreateSaber(BattleCard bc)
	{
		Destroy(bc.weapon_obj);
		BattleDefine.WEAPON_CATEGORY category = BattleDefine.WEAPON_CATEGORY.AREA; 
		bc.weapon_obj = Instantiate(Resources.Load(GetSaberPath(bc.weaponType, ref category))) as GameObject;
		bc.weapon_obj.transform.SetParent(bc.obj_card.transform);
		if (bc.ally_enemy_flag)
		{
			bc.weapon_obj.tag = "Player";
			bc.weapon_obj.transform.localRotation = Quaternion.identity;
		}
		else
		{
			bc.weapon_obj.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			bc.weapon_obj.tag = "Enemy"; ;
		}
		bc.weaponCategory = category;
		SetSaberParams(bc, category);
	}

	/// <summary>
	/// The parameters are the side, row and column of a deck cell.
	/// </summary>
	public void SetWeapon(int ix, int iy, int iz)
	{
		GameObject cardGroup = GameObject.Find(BattleDefine.GROUP_NAME[ix]);
		BattleCard bc = deck[ix, iy, iz];

		// Every WEAPON_TYPE at or below SABER4_PURPLE counts as a saber, plus SABER2_BLUEGREEN, so
		// the saber types have to stay first in that enum.
		if (bc.weaponType <= BattleDefine.WEAPON_TYPE.SABER4_PURPLE || bc.weaponType == BattleDefine.WEAPON_TYPE.SABER2_BLUEGREEN)
		{
			CreateSaber(bc);
		}

		// MAGNAGUARD gets its own weapon prefab and uses that object's Animator.
		if (bc.weaponType == BattleDefine.WEAPON_TYPE.MAGNAGUARD)
		{
			Destroy(bc.weapon_obj);
			bc.weapon_obj = Instantiate(Resources.Load(BattleDefine.MAGNA_GUARD_WEAPON_PATH)) as GameObject;
			bc.weapon_obj.transform.SetParent(bc.obj_card.transform);
			bc.effect_weapon_anim = bc.weapon_obj.GetComponent<Animator>();
		}
	}

    /// <summary>
    /// icon_anim and icon_anim_name are parallel arrays; the combined mode puts the event icon in
    /// slot 0 and the vehicle icon in slot 1. DISP_MARK_NONE and unlisted modes leave both arrays
    /// null, as CreateCard set them.
    /// </summary>
    public void SetIcon(BattleCard bc)
	{
		switch (bc.dispmode)
		{
			case BattleDefine.ICON_DISP_MODE.DISP_MARK_NONE:
				break;
			case BattleDefine.ICON_DISP_MODE.DISP_MARK_EVENT_P:
				bc.icon_anim = new Animator[1];
				bc.icon_anim_name = new string[]{ "Epc" };
				SetIconDetail(bc, BattleDefine.IMAGE_ICON_EVENT_P, BattleDefine.ICON_DISP_MODE.DISP_MARK_EVENT_P);
				break;
			case BattleDefine.ICON_DISP_MODE.DISP_MARK_VEHICLE_CUSTOMIZED:
				bc.icon_anim = new Animator[1];
				bc.icon_anim_name = new string[]{ "Pilot" };
				SetIconDetail(bc,BattleDefine.IMAGE_ICON_VEHICLE, BattleDefine.ICON_DISP_MODE.DISP_MARK_VEHICLE_CUSTOMIZED);
				break;
			case BattleDefine.ICON_DISP_MODE.DISP_MARK_EVENT_P_AND_VEHICLE_CUSTOMIZED:
				bc.icon_anim = new Animator[2];
				bc.icon_anim_name = new string[]{ "Epc", "Pilot" };
				SetIconDetail(bc, BattleDefine.IMAGE_ICON_EVENT_P, BattleDefine.ICON_DISP_MODE.DISP_MARK_EVENT_P, 0);
				SetIconDetail(bc, BattleDefine.IMAGE_ICON_VEHICLE, BattleDefine.ICON_DISP_MODE.DISP_MARK_VEHICLE_CUSTOMIZED, 1);
				break;
		}
	}

    /// <summary>
    /// Entry cards always get one slot named "Helper". The ally and intrude modes fill it with the
    /// ally icon, while both reinforcement modes leave its Animator null.
    /// </summary>
    private void SetEntryIcon(BattleCard bc)
	{
		bc.icon_anim = new Animator[1];
		bc.icon_anim_name = new string[]{"Helper"};
		switch (bc.entry_dispmode)
		{
			case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_ALLY:
				SetIconDetail(bc, BattleDefine.IMAGE_ICON_ALLY, BattleDefine.ICON_DISP_MODE.DISP_MARK_ALLY);
				break;
			case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_INTRUDE:
				SetIconDetail(bc, BattleDefine.IMAGE_ICON_ALLY, BattleDefine.ICON_DISP_MODE.DISP_MARK_ALLY);
				break;
			case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_NPC_REINFORCEMENT:
				break;
			case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_PLAYER_REINFORCEMENT:
				break;
		}
    }

    /// <summary>
    /// Instantiates an icon under the card face, stores its Animator in icon_anim[index], and
    /// positions, names and hides it according to kind.
    /// </summary>
    private void SetIconDetail(BattleCard bc, string path, BattleDefine.ICON_DISP_MODE kind, int index = 0)
    {
		GameObject icon_obj = Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as  GameObject;

		icon_obj.renderer.material.shader = Shader.Find(BattleDefine.SHADER_TRANSPARENT_COLOR);
		Transform icon_transform = icon_obj.transform;
		icon_transform.SetParent(bc.obj_card.transform);
		icon_transform.localScale = BattleDefine.ICON_SCALE;
		icon_transform.localRotation = Quaternion.identity;
		icon_transform.name = "Icon";
		Animator icon_anim = icon_obj.GetComponent<Animator>();
		bc.icon_anim[index] = icon_anim;
		icon_anim.Rebind();

		switch (kind)
		{
			case BattleDefine.ICON_DISP_MODE.DISP_MARK_EVENT_P:
				icon_transform.localPosition = BattleDefine.ICON_EPC_POS;
				icon_transform.name += "EPC";
				icon_anim.Play("Invisible");
				break;
			case BattleDefine.ICON_DISP_MODE.DISP_MARK_VEHICLE_CUSTOMIZED:
				icon_transform.localPosition = BattleDefine.ICON_VEHICLE_CUSTOMIZED_POS;
				icon_anim.Play("Invisible");
				icon_transform.name += "Pilot";
				break;
			case BattleDefine.ICON_DISP_MODE.DISP_MARK_ALLY:
				icon_transform.localPosition = BattleDefine.ICON_ALLY_POS;
				icon_anim.Play("Invisible");
				icon_transform.name += "Ally";
				break;
			default:
				Debug.Log("Missing Icon!" + kind);
				break;
		}

		// VehicleInitialize stretched vehicle faces to the texture's aspect and scaled them by
		// VEHICLE_SCALE; this undoes both so icons keep their size. Example: a 200 by 400 texture
		// gives rate 0.5, so X is doubled and Y multiplied by CARD_RATIO before both are divided
		// by VEHICLE_SCALE.
		if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
		{
			float rate = 1f;
			Vector3 scale = icon_transform.localScale;
			if (bc.texture.width < bc.texture.height)
			{
				rate = (float) bc.texture.width / (float) bc.texture.height;
				icon_transform.localScale = new Vector3(1f / rate * scale.x, scale.y * BattleDefine.CARD_RATIO, 1f);
			}
			else
			{
				rate = (float) bc.texture.height / (float) bc.texture.width;
				icon_transform.localScale = new Vector3(scale.x, scale.y * (1f / rate) * BattleDefine.CARD_RATIO, 1f);
			}
			icon_transform.localScale /= BattleDefine.VEHICLE_SCALE;
		}
    }

	/// <summary>
	/// Only stackable cards get this icon; it shows stackNum as text and starts invisible.
	/// </summary>
	private void SetStack(BattleCard bc)
	{
		if (bc.stackable == true)
		{
			GameObject stack_icon = Instantiate(Resources.Load("Prefab/Battle/IconStack")) as GameObject;
			stack_icon.name = "IconStack";
			stack_icon.transform.SetParent(bc.obj_card.transform);
			stack_icon.transform.localPosition = BattleDefine.ICON_STACK_POS;
			stack_icon.transform.localRotation = Quaternion.identity;
			stack_icon.transform.localScale = BattleDefine.ICON_STACK_SCALE;
			stack_icon.transform.FindChild("Text").GetComponent<TextMesh>().text = bc.stackNum.ToString();
			bc.stack_icon_anim = stack_icon.GetComponent<Animator>();
			bc.stack_icon_anim.Play("Invisible");
		}
	}

	/// <summary>
	/// Puts the shadow under the side's Shadow group at the card's X and at its Z minus
	/// SHADOW_Z_DIFF, so the card must already be positioned; side must name a child of "3D/Card".
	/// </summary>
	public void SetShadow(BattleCard bc, string side)
	{
		Texture2D tex;
		GameObject obj = Instantiate(Resources.Load("Prefab/Battle/CardShadow")) as GameObject;
		obj.transform.SetParent(GameObject.Find(	"3D/Card/" 
												+ side 
												+ "/Shadow"
												)
								.transform);
		obj.transform.localPosition = new Vector3(bc.obj.transform.localPosition.x, 0f, bc.obj.transform.localPosition.z - BattleDefine.SHADOW_Z_DIFF);
		obj.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
		obj.transform.localScale = new Vector3(2f, 2f, 2f);
		obj.name = bc.name;
		tex = (Texture2D)Resources.Load("2DImage/Battle/Other/CardShadow");
		BattleDefine.RendererBlock rb = new BattleDefine.RendererBlock(tex, obj.renderer);
		BattleUtil.SetRenderBlock(rb, Color.white);
		bc.shadow_obj = obj;
	}

	/// <summary>
	/// Adds a leader effect when this card's unit id equals its side's leader unit id in baseDic.
	/// The key follows the view: with changeView, ally cards belong to the enemy user, so they read
	/// "enemy_leader_unit_id". A leader id of -1 never matches.
	/// </summary>
	private void SetLeaderEffect(BattleCard bc)
	{
		string playerKey = string.Empty;

		if (bc.ally_enemy_flag)
		{
			playerKey = changeView == true ? "enemy_leader_unit_id" : "owner_leader_unit_id";
		}
		else
		{
			playerKey = changeView == true ? "owner_leader_unit_id" : "enemy_leader_unit_id";
		}

		int leaderid = BattleDefine.ToInt(baseDic[playerKey]);

		if (leaderid != -1 && leaderid == bc.unitID)
		{
			GameObject leader_effect_obj = null;
			string obj_name = string.Empty;
			// Character cards and all other card types use different effects; for non-character
			// cards that move on the ground, the effect's Y offset is also negated.
			if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_CHARACTER)
			{
				leader_effect_obj = beMgr.PlayEffect(bc,BattleDefine.EFFECT_TYPE.LEADER, true);
				obj_name = "Leader";
			}
			else
			{
				leader_effect_obj = beMgr.PlayEffect(bc,BattleDefine.EFFECT_TYPE.LEADER_VEHICLE, true);
				obj_name = "LeaderVehicle";
				if (bc.motionType == BattleDefine.MOTION_TYPE.GROUND)
				{
					leader_effect_obj.transform.localPosition = new Vector3(leader_effect_obj.transform.localPosition.x, -leader_effect_obj.transform.localPosition.y, leader_effect_obj.transform.localPosition.z);
				}
			}
			leader_effect_obj.transform.SetParent(bc.obj_card.transform);
			leader_effect_obj.transform.localScale = new Vector3(2.5f,1.65f,1f);
			// The effect starts fully transparent.
			leader_effect_obj.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
			bc.leader_effect_obj = leader_effect_obj;
		}
	}

	/// <summary>
	/// Writes unitId into the cell at side index, row y and column x. The arguments give x before
	/// y, while the array is indexed by row first.
	/// </summary>
	public void UpdateDeckArray(int unitId, int index, int x, int y)
	{
		deckArray[index, y, x] = unitId;
	}

	/// <summary>
	/// Logs every layout cell of both sides over three rows and six columns.
	/// </summary>
	public void ShowDeckArray()
	{
		for (int u = 0; u < 2; u++)
		{
			for (int y = 0; y < 3; y++)
			{
				for (int x = 0; x < 6; x++)
				{
					Debug.Log("DECK " + deckArray[u, y, x] );
				}
			}
		}
	}

	/// <summary>
	/// For vehicles only: fits the card to the texture's aspect with the long side at full size,
	/// and gives the HP bar the inverse factor so it is not distorted. It then scales the card and
	/// the bar by VEHICLE_SCALE in opposite directions and adds one effect Animator per footprint
	/// cell. Example: a 300 by 600 texture gives rate 0.5 and card scale (0.5, 0.7, 1); a 600 by
	/// 300 texture gives (1, 0.35, 1).
	/// </summary>
	private void VehicleInitialize(BattleCard bc, Texture2D tex)
	{
		if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
		{
			float rate = -1;
			Vector3 scale = bc.hp_bar.parent.localScale;
			
			if (tex.width < tex.height)
			{
				rate = (float) tex.width / (float) tex.height;
				bc.obj.transform.localScale = new Vector3(rate, 0.7f, 1f);
				bc.hp_bar.parent.localScale = new Vector3((1.0f/rate)*scale.x, scale.y * BattleDefine.CARD_RATIO, 1f);
			}
			else
			{
				rate = (float) tex.height / (float) tex.width;
				Debug.Log(bc.name + " " + rate + " rate");
				bc.obj.transform.localScale = new Vector3(1f, rate*0.7f, 1f);
				bc.hp_bar.parent.localScale = new Vector3(scale.x, scale.y * (1.0f / rate) * BattleDefine.CARD_RATIO, 1f);
			}

			// There is one effect per footprint cell, so a 2 by 3 vehicle gets six.
			bc.vehicle_effect_anim = new Animator[(int)bc.size.x*(int)bc.size.y];
			bc.obj.transform.localScale *= BattleDefine.VEHICLE_SCALE;
			bc.hp_bar.parent.localScale /= BattleDefine.VEHICLE_SCALE;

			for (int i = 0; i < bc.size.x * bc.size.y; i++)
			{
				GameObject effect_obj = Instantiate(Resources.Load(BattleDefine.EFFECT_CARD_PATH)) as GameObject;
				Transform effect_transform = effect_obj.transform;
				effect_transform.SetParent(bc.obj_card.transform);
				effect_transform.localPosition = new Vector3(0f, 0f, -0.1f);
				effect_transform.localRotation = Quaternion.identity;
				bc.vehicle_effect_anim[i] = effect_transform.GetComponent<Animator>();
			}
			// Vehicle faces switch to the transparent color shader.
			bc.obj_card.renderer.material.shader = Shader.Find(BattleDefine.SHADER_TRANSPARENT_COLOR);
		}
	}
}
