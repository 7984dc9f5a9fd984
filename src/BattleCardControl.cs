/*
 * Animates battle cards frame by frame as Unity coroutines: bringing each side's deck onto the
 * field, advancing the ally deck each turn, sliding a newly entering card in from behind its slot,
 * and moving a card to another slot. Each move divides the remaining distance by MOVE_FRAME_NUM
 * for the current battle speed and adds that step once per frame. EntryCard queues weapon cards in
 * EntrySaberCardList, and MoveFront later moves them into AllySaberCardList. Initialize must run
 * first, because every coroutine reads bMgr.BattleSpeed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// バトルのカード関連を制御
public class BattleCardControl : MonoBehaviour {

	public delegate void WEAPON_METHOD(int x, int y, int z);						// 武器攻撃ターンの時に使用する武器メソッド

	private BattleManager				bMgr;
	private BattleEffectManager			beMgr;
	private int							coroutineCount=0;									// コルーチン呼び出し回数管理
	private List<BattleCard>			AllySaberCardList  = new List<BattleCard>();		// フィールド上にいる味方武器リスト
	/// <summary>
	/// Filled by EntryCard and emptied by the next MoveFront, which passes each queued card into
	/// AllySaberCardList once.
	/// </summary>
	private List<BattleCard>			EntrySaberCardList = new List<BattleCard>();			// 登場時のみに使用するリスト（このリストのデータは消すことはない)
	
	/// <summary>
	/// Each coroutine here increments this on entry and decrements it after its last frame, so a
	/// non-zero value means a move is still in progress.
	/// </summary>
	public int CoroutineCount{
		get{ return coroutineCount;}
		set{ coroutineCount=value;}
	}


	/// <summary>
	/// Stores the managers used for battle speed, view switching and entry effects; call before
	/// starting any coroutine.
	/// </summary>
	public void Initialize(BattleManager bMgr,BattleEffectManager beMgr){
		this.bMgr=bMgr;
		this.beMgr=beMgr;

	}

	// カードのデッキをデッキの位置に移動させる前の準備
	public IEnumerator MoveInit(BattleCard[,,] deck){
		coroutineCount++;
		int frameCount=0;

		// Per-frame alpha step, sized so the leader effect reaches 0.5 after the full move; with
		// 10 frames each step is 0.05.
		float alpha=0.5f/(float)BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];	// 移動時の透明度
		float	currentAlpha = 0;								// 現時点での透明度(0以上1以下)

		// フィールドのデッキ用のゲームオブジェクトの取得
		Transform[] tr=new Transform[2];
		tr[0]=GameObject.Find("Card_Ally").transform;
		tr[1]=GameObject.Find("Card_Enemy").transform;

		// 味方のカードをリストで管理する
		List<BattleCard> bcList=new List<BattleCard>();
		// Only the last card found with a leader effect is kept, so a single leader sprite per
		// side is faded in.
		SpriteRenderer	sr=null;
		for(int y=0;y<BattleDefine.DECK_Y;y++){
			for(int z=0;z<BattleDefine.DECK_X;z++){
				if(deck[0,y,z]!=null){
					bcList.Add(deck[0,y,z]);
					if(deck[0,y,z].leader_effect_obj!=null){
						sr=deck[0,y,z].leader_effect_obj.GetComponent<SpriteRenderer>();
					}
				}
			}
		}

		currentAlpha=0;
		BattleUtil.SetAlpha(sr,currentAlpha);

		// 味方の移動関連を初期化する
		float moveValueZ=(BattleDefine.moveInitTable[0]-tr[0].localPosition.z)/BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		int moveFrameNumTemp=BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		// The post-increment comparison runs the body exactly moveFrameNumTemp times, so the deck
		// covers the whole distance in that many frames.
		while(frameCount++<moveFrameNumTemp){
			currentAlpha+=alpha;
			foreach(BattleCard bc in bcList){
				// Show is replayed on every frame of the move for every card in the list.
				bc.obj_card_anim.Play("Show");
				if(bc.stackable){bc.stack_icon_anim.Play("Show");}
			}
			BattleUtil.SetAlpha(sr,currentAlpha);
			tr[0].localPosition+=new Vector3(0,0,moveValueZ);
			yield return 0;
		}

		// 移動完了したらアイコンのアニメーションを開始する
		foreach(BattleCard bc in bcList){
			// Icon animations start only after the move ends; icon_anim_name must be at least as
			// long as icon_anim, since both share the index.
			if(bc.icon_anim!=null){
				for(int i=0; i < bc.icon_anim.Length; i++)
				{
					bc.icon_anim[i].Play(bc.icon_anim_name[i]);
				}
			}
		}

		// 敵側の移動前の待機時間
		yield return new WaitForSeconds(1f);

		// 敵の移動関連を初期化する
		frameCount=0;
		// The enemy side repeats the ally sequence with a fresh list and sprite, after the
		// one-second pause.
		bcList=new List<BattleCard>();
		sr=null;
		for(int y=0;y<BattleDefine.DECK_Y;y++){
			for(int z=0;z<BattleDefine.DECK_X;z++){
				if(deck[1,y,z]!=null){
					bcList.Add(deck[1,y,z]);
					if(deck[1,y,z].leader_effect_obj!=null){
						sr=deck[1,y,z].leader_effect_obj.GetComponent<SpriteRenderer>();
					}
				}
			}
		}
		
		currentAlpha=0;
		BattleUtil.SetAlpha(sr,currentAlpha);
		moveValueZ=(BattleDefine.moveInitTable[1]-tr[1].position.z)/BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		moveFrameNumTemp=BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		while(frameCount++<moveFrameNumTemp){
			currentAlpha+=alpha;
			foreach(BattleCard bc in bcList){
				bc.obj_card_anim.Play("Show");
				if(bc.stackable){bc.stack_icon_anim.Play("Show");}
			}
			BattleUtil.SetAlpha(sr,currentAlpha);
			tr[1].position+=new Vector3(0,0,moveValueZ);
			yield return 0;
		}

		// 移動完了したらアイコンのアニメーションを開始する
		foreach(BattleCard bc in bcList){
			if(bc.icon_anim!=null){
				for(int i=0; i < bc.icon_anim.Length; i++)
				{
					bc.icon_anim[i].Play(bc.icon_anim_name[i]);
				}
			}
		}


		
		coroutineCount--;
	}

	/// <summary>
	/// Slides the ally deck to the Z stored in moveFrontTable for this turn, so turn must be a
	/// valid index into that table.
	/// </summary>
	public IEnumerator MoveFront(int turn,BattleCard[,,] deck){
		coroutineCount++;
		int frameCount=0;

		// 最初のターンは味方の武器リストを作る
		if(turn==0){

			BattleUtil.PlaySound("se_battle_boss_saber_on");
			// The loop covers every group in GROUP_NAME, not only the ally side, so weapon cards
			// of every group join AllySaberCardList.
			for(int x=0;x<BattleDefine.GROUP_NAME.Length;x++){
				for(int y=0;y<BattleDefine.DECK_Y;y++){
					for(int z=0;z<BattleDefine.DECK_X;z++){
						if(deck[x,y,z]!=null){
							// 武器判定
							if((int)deck[x,y,z].weaponType<=(int)BattleDefine.WEAPON_TYPE.WEAPON_TYPE_PISTOL5
								|| deck[x,y,z].weaponType==BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_BLUEGREEN
							){
								AllySaberCardList.Add(deck[x,y,z]);
								// Rebind resets the Animator to its default state before Set
								// plays.
								deck[x,y,z].effect_weapon_anim.Rebind();
								deck[x,y,z].effect_weapon_anim.Play("Set");
							}
						}
					}
				}
			}
		}

		// 登場時の待機リストに武器が登場している場合は武器リストに加える
		if(EntrySaberCardList.Count!=0){
			// Cards that entered since the last call get their Set animation now; clearing the
			// queue afterwards stops them from being added again.
			BattleUtil.PlaySound("se_battle_boss_saber_on");
			foreach(BattleCard bc in EntrySaberCardList){
				bc.effect_weapon_anim.Rebind();
				bc.effect_weapon_anim.Play("Set");
				AllySaberCardList.Add(bc);
			}
			EntrySaberCardList.Clear();
		}

			
		Transform tr=GameObject.Find("Card_Ally").transform;
		float moveValueZ=(BattleDefine.moveFrontTable[turn]-tr.position.z)/BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];

		int moveFrameNumTemp=BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		while(frameCount++<moveFrameNumTemp){
			tr.position+=new Vector3(0,0,moveValueZ);
			yield return 0;
		}


		#region 最後のターンで武器エフェクトの軌跡をONにする

		// 最後のターンは武器エフェクトの軌跡をONにする
		// トレイルの設定もOFFにしている関係で必要な時にONにする
		// 毎フレームでONすると処理が重くなるためこのようにしている
		if(turn==6){
			foreach(BattleCard bc in AllySaberCardList){
				for(int i=0;i<bc.weapon_trail_obj.Length;i++){
					foreach(Xft.XWeaponTrail x in bc.weapon_trail_obj){
						bc.weapon_trail_obj[i].gameObject.SetActive(true);
						bc.weapon_trail_obj[i].Init();
						bc.trail_obj[i]=bc.weapon_trail_obj[i].mMeshObj;
						bc.trail_obj[i].renderer.material.mainTexture=bc.trail_texture[i];
					}
				}
			}
		}

		#endregion

		
		coroutineCount--;
	}

	/// <summary>
	/// Places the card ENTRY_DISTANCE short of its slot, shows it with its icons and entry effect,
	/// then slides it along Z into the slot.
	/// </summary>
	public IEnumerator EntryCard(BattleCard bc,int id,int tx,int ty,int turn,BattleDefine.ENTRY_DISP_MODE mode){
		int frameCount=0;

		coroutineCount++;
		Vector2 pos=Vector2.zero;
		// 空母機の場合のみ位置調整を行う
		if(bc.cardType==BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
		{
			if(id==0){
				// A vehicle spans several slots, so it is offset by half its extra size; a 3x3
				// vehicle on side 0 gets (1,-1) before scaling by VEHICLE_MOVE_X/Y.
				pos=new Vector2((bc.size.x-1)/2, -(bc.size.y-1)/2);
			}else{
				pos=new Vector2(-(bc.size.x-1)/2, (bc.size.y-1)/2);
			}
			pos = new Vector2(pos.x*BattleDefine.VEHICLE_MOVE_X,pos.y*BattleDefine.VEHICLE_MOVE_Y);
		}

		#region エフェクトの識別をしている場合は、味方の数値で扱うように変更

		int viewid=id;
		// 視点を切り替えている場合は切り替えたIDを見るようにしている
		if(bMgr.ChangeView){
			// With the view switched, the starting Z is taken from the other side's row, while the
			// target Z further down still uses id.
			if(id==0){viewid=1;}else{viewid=0;}
		}
		
		// 位置調整
		if(id==0){
			bc.obj.transform.localPosition=new Vector3(BattleDefine.DECK_POS_X[tx]+pos.x,BattleDefine.DECK_POS_Y
				,BattleDefine.DECK_INIT_POS_Z[viewid,ty]-BattleDefine.ENTRY_DISTANCE);
		}else{
			// Side 1 columns are mirrored; if DECK_X were 3, tx 0 would use DECK_POS_X[2].
			bc.obj.transform.localPosition=new Vector3(BattleDefine.DECK_POS_X[BattleDefine.DECK_X-tx-1]+pos.x,BattleDefine.DECK_POS_Y
				,BattleDefine.DECK_INIT_POS_Z[viewid,ty]-BattleDefine.ENTRY_DISTANCE);
		}

		#endregion

		if(bc.shadow_obj!=null){
			bc.shadow_obj.transform.localPosition=bc.obj.transform.localPosition;
		}

		#region エフェクトの識別をしているときは援軍関係アイコンを非表示にする

		// Like the later loop, this one skips a null icon_anim array.
		for(int i=0; bc.icon_anim!=null && i < bc.icon_anim.Length; i++)
		{
			// Cards marked Helper show the icon in ally and intrude modes and hide it in both
			// reinforcement modes; other modes leave it unchanged.
			if(
				bc.icon_anim_name[i]=="Helper"	// カードセットEX2ではアイコン名を入れ替えてるので”Reinforcement”では識別できないため変更
			)
			{
				switch(mode){
				case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_ALLY:
				case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_INTRUDE:
					bc.icon_anim[i].gameObject.SetActive(true);
					break;
				case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_PLAYER_REINFORCEMENT:
				case BattleDefine.ENTRY_DISP_MODE.DISP_MODE_NPC_REINFORCEMENT:
					bc.icon_anim[i].gameObject.SetActive(false);
					break;
				}
			}
		}
		
		#endregion

		bc.obj.SetActive(true);
		bc.obj_card_anim.Play("Show");
		if(bc.stackable){bc.stack_icon_anim.Play("Show");}

		// 武器でも登場時はWEAPON連鎖がされないため、ここに武器リストを作成
		if((int)bc.weaponType<=(int)BattleDefine.WEAPON_TYPE.WEAPON_TYPE_PISTOL5
			|| bc.weaponType==BattleDefine.WEAPON_TYPE.WEAPON_TYPE_SABER2_BLUEGREEN
		){
			EntrySaberCardList.Add(bc);
			bc.effect_weapon_anim.Rebind();
			// Stays invisible until the next MoveFront plays Set on it.
			bc.effect_weapon_anim.Play("Invisible");
			// After turn 6 the trail pass in MoveFront has already happened, so a late-entering
			// weapon enables its own trails here.
			if(turn>6){
				for(int i=0;i<bc.weapon_trail_obj.Length;i++){
					foreach(Xft.XWeaponTrail x in bc.weapon_trail_obj){
						bc.weapon_trail_obj[i].gameObject.SetActive(true);
						bc.weapon_trail_obj[i].Init();
						bc.trail_obj[i]=bc.weapon_trail_obj[i].mMeshObj;
						bc.trail_obj[i].renderer.material.mainTexture=bc.trail_texture[i];
					}
				}
			}
		}

		// 登場エフェクトの再生
		GameObject skill=beMgr.PlayEffect(bc,BattleDefine.EFFECT_TYPE.ENTRY,false);

		// アイコンを動作させる
		if(bc.icon_anim!=null){
			for(int i=0; i < bc.icon_anim.Length; i++)
			{
				bc.icon_anim[i].Play(bc.icon_anim_name[i]);
			}
		}
		
		// カードの移動
		int moveFrameNumTemp=BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		float moveValueZ;
		if(bc.cardType!=BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
		{
			moveValueZ=(BattleDefine.DECK_INIT_POS_Z[id,ty]-bc.obj.transform.localPosition.z)/BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		}else{
			// A vehicle's target Z includes its Y offset, which matches the offset at its start so
			// the whole body arrives centred.
			moveValueZ=(BattleDefine.DECK_INIT_POS_Z[id,ty]+pos.y-bc.obj.transform.localPosition.z)/BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		}
		while(frameCount++<moveFrameNumTemp){
			bc.obj.transform.localPosition+=new Vector3(0,0,moveValueZ);
			#region 影の移動
			
			if(bc.shadow_obj!=null){
				bc.shadow_obj.transform.localPosition+=new Vector3(0,0,moveValueZ);
			}

			#endregion
			yield return 0;
		}
		coroutineCount--;
	}

	/// <summary>
	/// Moves a placed card on X and Z to slot (tx,ty) of side id over MOVE_FRAME_NUM frames, taking
	/// the shadow with it.
	/// </summary>
	public IEnumerator MoveCard(BattleCard bc,int id,int tx,int ty){
		coroutineCount++;
		int frameCount=0;

		int moveFrameNumTemp=BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
		Vector2 pos=Vector2.zero;
		// 空母機の場合のみ位置調整を行う
		if(bc.cardType==BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
		{
			if(id==0){
				pos=new Vector2((bc.size.x-1)/2, -(bc.size.y-1)/2);
			}else{
				pos=new Vector2(-(bc.size.x-1)/2, (bc.size.y-1)/2);
			}
			pos = new Vector2(pos.x*BattleDefine.VEHICLE_MOVE_X,pos.y*BattleDefine.VEHICLE_MOVE_Y);
		}

		
		// カードの移動
		float moveValueZ;
		if(bc.cardType!=BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
		{
			moveValueZ=(BattleDefine.DECK_INIT_POS_Z[id,ty]-bc.obj.transform.localPosition.z)/moveFrameNumTemp;
		}else{
			moveValueZ=(BattleDefine.DECK_INIT_POS_Z[id,ty]+pos.y-bc.obj.transform.localPosition.z)/moveFrameNumTemp;
		}
		float moveValueX;
		// X target uses the same mirrored column for side 1 and the same vehicle offset as
		// EntryCard.
		if(id==0){
			if(bc.cardType!=BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				moveValueX=(BattleDefine.DECK_POS_X[tx]-bc.obj.transform.localPosition.x)/moveFrameNumTemp;
			}else{
				moveValueX=(BattleDefine.DECK_POS_X[tx]+pos.x-bc.obj.transform.localPosition.x)/moveFrameNumTemp;
			}
		}else{
			if(bc.cardType!=BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				moveValueX=(BattleDefine.DECK_POS_X[BattleDefine.DECK_X-(tx+1)]-bc.obj.transform.localPosition.x)/moveFrameNumTemp;
			}else{
				moveValueX=(BattleDefine.DECK_POS_X[BattleDefine.DECK_X-(tx+1)]+pos.x-bc.obj.transform.localPosition.x)/moveFrameNumTemp;
			}
		}
		while(frameCount++<moveFrameNumTemp){
			// Adding equal steps leaves the card exactly on the target after the last frame, apart
			// from float rounding.
			bc.obj.transform.localPosition+=new Vector3(moveValueX,0,moveValueZ);
			#region 影の移動
			
			if(bc.shadow_obj!=null){
				bc.shadow_obj.transform.localPosition+=new Vector3(moveValueX,0,moveValueZ);
			}
			
			#endregion
			yield return 0;
		}
		coroutineCount--;
	}
}
