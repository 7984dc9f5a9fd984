/*
 * Animates battle cards with per-frame coroutines: the opening slide-in of both decks, the ally
 * deck's advance each turn, a single card's entry into a lane and a card's move to a new slot.
 * Each coroutine raises CoroutineCount when it starts and lowers it after its last frame, so a
 * caller can wait for the count to return to zero. Movement is split into
 * MOVE_FRAME_NUM[BattleSpeed] equal steps, one per frame. Saber cards pass from EntryCard through
 * EntrySaberCardList into SaberCardList on the next MoveFront, which sets their weapon animation
 * and later turns their trails on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

using JALVABEX;
using JALVABEX.BattleData;
using JALVABEX.LogicData;

/// <summary>
/// バトルカード操作スクリプト
/// </summary>
namespace JALVABEX.Battle {
	/// <summary>
	/// Cards and decks are passed in on each call, indexed as [side, row, column] with side 0 for
	/// allies and 1 for enemies; the only card state kept here is the two saber lists.
	/// </summary>
	public class BattleCardControl : MonoBehaviour {

		// 関連スクリプト
		BattleManager			bMgr;
		/// <summary>
		/// Used only by EntryCard, to play the entry effect of non-vehicle cards.
		/// </summary>
		BattleEffectManager		beMgr;

		// コルーチン再生数カウント
		int 						coroutineCount;
		/// <summary>
		/// Number of coroutines from this class still running.
		/// </summary>
		public int CoroutineCount {
			get { return coroutineCount; }
			set { coroutineCount = value; }
		}

		/// <summary>
		/// Saber cards whose weapon animation was set to "Set"; MoveFront adds to it and enables
		/// trails on every card in it, and nothing in this class removes entries.
		/// </summary>
		List<BattleCard>			SaberCardList = new List<BattleCard>();
		/// <summary>
		/// Saber cards that entered mid-battle and still show "Invisible"; the next MoveFront plays
		/// "Set" on them, moves them to SaberCardList and clears this list.
		/// </summary>
		List<BattleCard>			EntrySaberCardList = new List<BattleCard>();



		// 各レーンの中心座標Ｚ軸
		readonly float GRID_BASE = 4.85f;

		// デッキ初期位置X座標
		readonly float[] DECK_INIT_POS = new float[] { 4.85f, 6.45f };


		/// <summary>
		/// バトルカード操作スクリプトの初期化
		/// </summary>
		public void Initialize( BattleManager bMgr, BattleEffectManager beMgr )
		{
			// Must be called before any coroutine runs, since they all read bMgr.BattleSpeed.
			this.bMgr = bMgr;
			this.beMgr = beMgr;
		}


		/// <summary>
		/// 味方と敵デッキの初期表示移動
		/// </summary>
		/// <para name="deck">バトルデッキ</para>
		/// <para name="gridInterval">移動マス目</para>
		/// <returns></returns>
		public IEnumerator MoveInit( BattleCard[,,] deck, int gridInterval )
		{
			coroutineCount++;

			int frameCount = 0;
			// The leader effect fades from 0 to 0.5, not to 1: with 10 move frames the step is
			// 0.05 and the tenth frame reaches 0.5.
			float alpha = 0.5f / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			float currentAlpha = 0.0f;

			// Both deck roots are looked up by name, so objects named Card_Ally and Card_Enemy
			// must exist in the scene.
			Transform[] tr = { GameObject.Find( "Card_Ally" ).transform,
				GameObject.Find( "Card_Enemy" ).transform
			};

			List<BattleCard> bcList = new List<BattleCard>();
			SpriteRenderer sr = null;
			// If several ally cards have a leader effect, the last one found in row-then-column
			// order is the one faded in; sr stays null when none has one.
			for( int j = 0; j < BattleDefine.DECK_Y; ++j ) {
				for( int k = 0; k < BattleDefine.DECK_X; ++k ) {
					if( deck[0, j, k] != null ) {
						bcList.Add( deck[0, j, k] );
						if( deck[0, j, k].leader_effect_obj != null ) {
							sr = deck[0, j, k].leader_effect_obj.GetComponent<SpriteRenderer>();
						}
					}
				}
			}
			// 味方
			currentAlpha = 0.0f;
			BattleUtil.SetAlpha( sr, currentAlpha );
			// Target Z is the first value of DECK_INIT_POS pulled back by gridInterval lanes;
			// gridInterval 2 puts it two GRID_INTERVAL steps behind.
			float targetZ = DECK_INIT_POS[0] - BattleDefine.GRID_INTERVAL * gridInterval;
			// デッキの位置を初期化する
			tr[0].localPosition = new Vector3( 0.0f, 0.35f, targetZ - BattleDefine.GRID_INTERVAL );

			// The deck starts exactly one GRID_INTERVAL behind its target, so each frame moves it
			// GRID_INTERVAL / MOVE_FRAME_NUM forward and the last frame lands on targetZ.
			float moveValueZ = ( targetZ - tr[0].localPosition.z ) / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];

			while( frameCount < moveFrameNumTemp ) {
				currentAlpha += alpha;
				foreach( BattleCard bc in bcList ) {
					bc.obj_card_anim.Play( "Show" );
					if( bc.stackable ) {
						bc.stack_icon_anim.Play( "Show" );
					}
				}
				BattleUtil.SetAlpha( sr, currentAlpha );

				// デッキの位置を変更
				tr[0].localPosition += new Vector3( 0, 0.0f, moveValueZ );
				// Yielding 0 waits one frame, so the slide lasts a fixed number of frames rather
				// than a fixed time.
				yield return 0;
				frameCount++;
			}

			// 初期配置時のエフェクトを再生する
			foreach( BattleCard bc in bcList ) {
				// For allies, icon and shadow animations start only after the slide has finished.
				if( bc.icon_anim != null ) {
					for( int i = 0; i < bc.icon_anim.Length; ++i ) {
						if( bc.icon_anim[i] != null ) {
							bc.icon_anim[i].Play( bc.icon_anim_name[i] );
						}
					}
				}
				if( bc.shadow_obj != null ) {
					bc.shadow_obj.GetComponent<Animator>().Play( "Show" );
				}
			}
			// One-second pause between the ally and enemy sequences.
			yield return new WaitForSeconds( 1.0f );

			// 敵
			frameCount = 0;
			bcList = new List<BattleCard>();
			sr = null;
			for( int j = 0; j < BattleDefine.DECK_Y; ++j ) {
				for( int k = 0; k < BattleDefine.DECK_X; ++k ) {
					if( deck[1, j, k] != null ) {
						bcList.Add( deck[1, j, k] );
						if( deck[1, j, k].leader_effect_obj != null ) {
							sr = deck[1, j, k].leader_effect_obj.GetComponent<SpriteRenderer>();
						}
					}
				}
			}
			currentAlpha = 0.0f;
			BattleUtil.SetAlpha( sr, currentAlpha );

			// The enemy root moves in world space from wherever it stands to the second value of
			// DECK_INIT_POS, while the ally root was placed first and moved in local space.
			moveValueZ = ( DECK_INIT_POS[1] - tr[1].position.z ) / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];

			// For enemies, icon and shadow animations start before the slide rather than after it.
			foreach( BattleCard bc in bcList ) {
				if( bc.icon_anim != null ) {
					for( int i = 0; i < bc.icon_anim.Length; ++i ) {
						if( bc.icon_anim[i] != null ) {
							bc.icon_anim[i].Play( bc.icon_anim_name[i] );
						}
					}
				}
				if( bc.shadow_obj != null ) {
					bc.shadow_obj.GetComponent<Animator>().Play( "Show" );
				}
			}

			while( frameCount < moveFrameNumTemp ) {
				currentAlpha += alpha;
				foreach( BattleCard bc in bcList ) {
					bc.obj_card_anim.Play( "Show" );
					if( bc.stackable ) {
						bc.stack_icon_anim.Play( "Show" );
					}
				}
				BattleUtil.SetAlpha( sr, currentAlpha );
				// デッキの位置を変更
				tr[1].position += new Vector3( 0, 0.0f, moveValueZ );
				yield return 0;
				frameCount++;
			}

			coroutineCount--;
		}


		/// <summary>
		/// カードを前に移動
		/// </summary>
		/// <para name="turn">ターン数</para>
		/// <para name="gridInterval">
		/// 移動マス目
		/// </para>
		/// <returns></returns>
		public IEnumerator MoveFront( int turn, int gridInterval, BattleCard[,,] deck )
		{
			coroutineCount++;

			int frameCount = 0;

			// On turn 0 both sides are scanned and every saber already on the field is registered
			// and set.
			if( turn == 0 ) {
				// サーベル開始ＳＥ
				BattleUtil.PlaySound( "se_battle_boss_saber_on", BattleUtil.SOUND_TYPE.OTHER, true );

				for( int i = 0; i < BattleDefine.GROUP_NAME.Length; ++i ) {
					for( int j = 0; j < BattleDefine.DECK_Y; ++j ) {
						for( int k = 0; k < BattleDefine.DECK_X; ++k ) {
							// A card counts as a saber when its weapon category lies between
							// SABER_NORMAL_RANGE_ALL and SABER_WIDE_RANGE_BEHIND inclusive, so
							// this test depends on the enum order.
							if( deck[i, j, k] != null && deck[i, j, k].weaponCategory >= BattleDefine.WEAPON_CATEGORY.SABER_NORMAL_RANGE_ALL
							&& deck[i, j, k].weaponCategory <= BattleDefine.WEAPON_CATEGORY.SABER_WIDE_RANGE_BEHIND ) {
								SaberCardList.Add( deck[i, j, k] );
								deck[i, j, k].effect_weapon_anim.Rebind();
								deck[i, j, k].effect_weapon_anim.Play( "Set" );
								if( deck[i, j, k].weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA ) {
									deck[i, j, k].effect_weapon_anim_add.Rebind();
									deck[i, j, k].effect_weapon_anim_add.Play( "Stanby" );
									// SABER_MAGNA also drives the animator on the child named
									// "Effect"; each animator is rebound before its state is
									// played so it starts from the beginning.
									Animator obj = deck[i, j, k].effect_weapon_anim_add.transform.FindChild( "Effect" ).GetComponent<Animator>();
									obj.Rebind();
									obj.Play( "StanbyEffect" );
								}
							}
							// Magna guard cards get their standby animations on turn 0 whether or
							// not they are sabers.
							if( deck[i, j, k] != null && deck[i, j, k].weaponType == BattleDefine.WEAPON_TYPE.MAGNAGUARD ) {
								deck[i, j, k].effect_weapon_anim.Rebind();
								deck[i, j, k].effect_weapon_anim.Play( "Stanby" );
								deck[i, j, k].effect_weapon_anim_add.Rebind();
								deck[i, j, k].effect_weapon_anim_add.Play( "StanbyEffect" );
							}
						}
					}
				}
			}

			// Sabers that entered since the last call switch from "Invisible" to "Set" here and
			// are handed over to SaberCardList.
			if( EntrySaberCardList.Count != 0 ) {
				// サーベル開始ＳＥ
				BattleUtil.PlaySound( "se_battle_boss_saber_on", BattleUtil.SOUND_TYPE.OTHER, false );

				foreach( BattleCard bc in EntrySaberCardList ) {
					bc.effect_weapon_anim.Rebind();
					bc.effect_weapon_anim.Play( "Set" );
					SaberCardList.Add( bc );
				}
				EntrySaberCardList.Clear();
			}

			// マグナガード効果時はデッキの移動を行わない
			if( gridInterval > 0 ) {
				// A gridInterval of 0 skips the move entirely.
				Transform tr = GameObject.Find( "Card_Ally" ).transform;
				// Target Z comes one lane closer each turn: with gridInterval 3, turn 0 aims at
				// GRID_BASE minus two lanes, turn 1 at one lane short, and turn 2 at GRID_BASE
				// itself.
				float targetZ = GRID_BASE - (gridInterval - turn - 1) * BattleDefine.GRID_INTERVAL;
				// The step is measured from the current world position, so the deck ends on the
				// target even if it started off the grid.
				float moveValueZ = (targetZ - tr.position.z) / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
				int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
				while( frameCount < moveFrameNumTemp ) {
				// デッキの位置を変更
					tr.position += new Vector3( 0, 0.0f, moveValueZ );
					yield return 0;
					frameCount++;
				}
			}

			// 残りターン数が 0になる状態ならウェポントレイルを表示する
			if( gridInterval - turn - 1 == 0 || (gridInterval == 0 && gridInterval - turn == 0) ) {
				// Trails turn on when this turn's move reaches GRID_BASE (gridInterval - turn - 1
				// is 0), or when gridInterval is 0, where the second test reduces to turn == 0.
				foreach( BattleCard bc in SaberCardList ) {
					for( int i = 0; i < bc.weapon_trail_obj.Length; ++i ) {
						bc.weapon_trail_obj[i].gameObject.SetActive( true );
						bc.weapon_trail_obj[i].AllowUpdate = true;
					}
				}
			}
			coroutineCount--;
		}


		/// <summary>
		/// カードの入場移動
		/// </summary>
		/// <para name="bc">バトルカードスクリプト</para>
		/// <para name="id">味方敵</para>
		/// <para name="tx">出現レーン位置X</para>
		/// <para name="ty">出現レーン位置Y</para>
		/// <para name="turn">ターン数</para>
		/// <returns></returns>
		public IEnumerator EntryCard( BattleCard bc, int id, int tx, int ty, int turn )
		{

			int frameCount = 0;
			coroutineCount++;
			Vector2 pos = Vector2.zero;
			// A vehicle spanning several cells is offset by half of its extra width and depth,
			// mirrored for the enemy; a 2 by 2 ally vehicle gets (0.5, -0.5) before scaling by
			// VEHICLE_MOVE_X and VEHICLE_MOVE_Y.
			if( bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE ) {
				if( id == 0 ) {
					pos = new Vector2( ( bc.size.x - 1.0f ) / 2.0f, -( bc.size.y - 1.0f ) / 2.0f );
				} else {
					pos = new Vector2( -( bc.size.x - 1.0f ) / 2.0f, ( bc.size.y - 1.0f ) / 2.0f );
				}
				pos = new Vector2( pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y );
			}

			// With ChangeView the start Z comes from the other side's row of DECK_INIT_POS_Z,
			// while the target Z below still uses id.
			int viewid = id;
			if( bMgr.ChangeView ) {
				viewid = ( id == 0 ? 1 : 0 );
			}

			if( id == 0 ) {
				// The card starts ENTRY_DISTANCE short of its row in Z but already at its final X,
				// so only Z changes during the walk-in.
				bc.obj.transform.localPosition
					= new Vector3(
						BattleDefine.DECK_POS_X[tx] + pos.x,
						BattleDefine.DECK_POS_Y
						, BattleDefine.DECK_INIT_POS_Z[viewid, ty] - BattleDefine.ENTRY_DISTANCE );
			} else {
				// Enemy columns are mirrored: column tx maps to DECK_POS_X[DECK_X - tx - 1], so
				// with DECK_X of 3 column 0 uses the last entry.
				bc.obj.transform.localPosition
					= new Vector3(
						BattleDefine.DECK_POS_X[BattleDefine.DECK_X - tx - 1] + pos.x,
						BattleDefine.DECK_POS_Y
						, BattleDefine.DECK_INIT_POS_Z[viewid, ty] - BattleDefine.ENTRY_DISTANCE );
			}
			if( bc.shadow_obj != null ) {
				bc.shadow_obj.transform.localPosition
					= bc.obj.transform.localPosition;
				// The shadow waits one frame at the start position before its "Show" animation
				// plays.
				yield return 0;
				bc.shadow_obj.GetComponent<Animator>().Play( "Show" );
			}

			bc.obj.SetActive( true );
			BattleDefine.RendererBlock rb = new BattleDefine.RendererBlock( (Texture2D) bc.texture, bc.obj_card.renderer );
			BattleUtil.SetAlpha( rb, 1.0f );

			// カードアニメ再生
			bc.obj_card_anim.Play( "Show" );
			if( bc.stackable && bc.stack_icon_anim != null ) {
				bc.stack_icon_anim.Play( "Show" );
			}

			if( bc.weaponCategory >= BattleDefine.WEAPON_CATEGORY.SABER_NORMAL_RANGE_ALL
				&& bc.weaponCategory <= BattleDefine.WEAPON_CATEGORY.SABER_WIDE_RANGE_BEHIND ) {
				// New sabers show "Invisible" and wait in EntrySaberCardList until the next
				// MoveFront switches them to "Set".
				EntrySaberCardList.Add( bc );
				bc.effect_weapon_anim.Rebind();
				bc.effect_weapon_anim.Play( "Invisible" );
				if( bc.weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA ) {
					bc.effect_weapon_anim_add.Rebind();
					bc.effect_weapon_anim_add.Play( "Stanby" );
					Animator obj = bc.effect_weapon_anim_add.transform.FindChild( "Effect" ).GetComponent<Animator>();
					obj.Rebind();
					obj.Play( "StanbyEffect" );
				}

				// After turn 6 the trails are activated and initialised here, and each trail mesh
				// is stored in trail_obj and made opaque when trail textures exist.
				if( turn > 6 ) {
					for( int i = 0; i < bc.weapon_trail_obj.Length; ++i ) {
						bc.weapon_trail_obj[i].gameObject.SetActive( true );
						bc.weapon_trail_obj[i].Init();
						bc.trail_obj[i] = bc.weapon_trail_obj[i].mMeshObj;
						if( bc.trail_texture != null ) {
							BattleDefine.RendererBlock renderBlock = new BattleDefine.RendererBlock( (Texture2D)bc.trail_texture[i], bc.trail_obj[i].renderer );
							BattleUtil.SetAlpha( renderBlock, 1.0f );
						}
					}
				}
			}

			if( bc != null && bc.weaponType == BattleDefine.WEAPON_TYPE.MAGNAGUARD ) {
				bc.effect_weapon_anim.Rebind();
				bc.effect_weapon_anim.Play( "Stanby" );
				bc.effect_weapon_anim_add.Rebind();
				bc.effect_weapon_anim_add.Play( "StanbyEffect" );
			}

			// 車両以外のカード入場時エフェクト
			if( bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE ) {
				// Vehicles skip this entry effect but still play their icon animations below.
				beMgr.PlayEffect( bc, BattleDefine.EFFECT_TYPE.ENTRY, false );
			}

			// カードの入場スプライトエフェクト再生
			if( bc.icon_anim != null ) {
				for( int i = 0; i < bc.icon_anim.Length; ++i ) {
					if( bc.icon_anim[i] != null ) {
						bc.icon_anim[i].Play( bc.icon_anim_name[i] );
					}
				}
			}

			int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			float moveValueZ;
			if( bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE ) {
				moveValueZ = ( BattleDefine.DECK_INIT_POS_Z[id, ty] - bc.obj.transform.localPosition.z )
						/ moveFrameNumTemp;
			} else {
				// Vehicles add pos.y to the target Z so the offset applied at the start is kept at
				// the end.
				moveValueZ = 
					( BattleDefine.DECK_INIT_POS_Z[id, ty] + pos.y - bc.obj.transform.localPosition.z )
						/ moveFrameNumTemp;
			}
			// The shadow takes the same step as the card each frame so it stays underneath.
			while( frameCount < moveFrameNumTemp ) {	// 決められた移動フレーム数
				bc.obj.transform.localPosition += new Vector3( 0, 0f, moveValueZ );
				if( bc.shadow_obj != null ) {
					bc.shadow_obj.transform.localPosition += new Vector3( 0, 0f, moveValueZ );
				}
				yield return 0;
				frameCount++;
			}

			coroutineCount--;
		}


		/// <summary>
		/// カードを移動
		/// </summary>
		/// <para name="bc">バトルカードスクリプト</para>
		/// <para name="id">味方敵</para>
		/// <para name="tx">レーン位置X</para>
		/// <para name="ty">レーン位置Y</para>
		/// <returns></returns>
		public IEnumerator MoveCard( BattleCard bc, int id, int tx, int ty )
		{
			coroutineCount++;
			int frameCount = 0;
			int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];

			// Same vehicle offset as EntryCard, so a vehicle keeps its half-cell shift in its new
			// slot.
			Vector2 pos = Vector2.zero;
			if( bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE ) {
				if( id == 0 ) {
					pos = new Vector2( ( bc.size.x - 1.0f ) / 2.0f, -( bc.size.y - 1.0f ) / 2.0f );
				} else {
					pos = new Vector2( -( bc.size.x - 1.0f ) / 2.0f, ( bc.size.y - 1.0f ) / 2.0f );
				}
				pos = new Vector2( pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y );
			}

			float moveValueZ;
			if( bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE ) {
				moveValueZ = ( BattleDefine.DECK_INIT_POS_Z[id, ty] - bc.obj.transform.localPosition.z )
						/ moveFrameNumTemp;
			} else {
				moveValueZ =
					( BattleDefine.DECK_INIT_POS_Z[id, ty] + pos.y - bc.obj.transform.localPosition.z )
						/ moveFrameNumTemp;
			}

			// Both X and Z move, each from the current local position to the slot in equal steps;
			// enemy columns use the mirrored index DECK_X - (tx + 1).
			float moveValueX;
			if( id == 0 ) {
				if( bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE ) {
					moveValueX = ( BattleDefine.DECK_POS_X[tx] - bc.obj.transform.localPosition.x )
							/ moveFrameNumTemp;
				} else {
					moveValueX = ( BattleDefine.DECK_POS_X[tx] + pos.x - bc.obj.transform.localPosition.x )
							/ moveFrameNumTemp;
				}
			} else {
				if( bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE ) {
					moveValueX = ( BattleDefine.DECK_POS_X[BattleDefine.DECK_X - ( tx + 1 )] - bc.obj.transform.localPosition.x )
							/ moveFrameNumTemp;
				} else {
					moveValueX = ( BattleDefine.DECK_POS_X[BattleDefine.DECK_X - ( tx + 1 )] + pos.x - bc.obj.transform.localPosition.x )
							/ moveFrameNumTemp;
				}
			}

			// With 10 frames and a target 2 units away in X, each frame adds 0.2 to X.
			while( frameCount < moveFrameNumTemp ) {	// 決められた移動フレーム数
				bc.obj.transform.localPosition += new Vector3( moveValueX, 0f, moveValueZ );
				if( bc.shadow_obj != null ) {
					bc.shadow_obj.transform.localPosition += new Vector3( moveValueX, 0f, moveValueZ );
				}
				yield return 0;
				frameCount++;
			}

			coroutineCount--;
		}
	}
}
