/*
 * Drives battle card animation as Unity coroutines that step positions a fixed amount per frame:
 * the opening slide-in of both decks, the ally deck's advance each turn, a single card's entry,
 * and a card's move to another grid cell. Every coroutine raises CoroutineCount when it starts and
 * lowers it when it finishes, so a caller can poll that count to learn when running animations are
 * done. Initialize must run first, because the coroutines read bMgr.BattleSpeed to pick the frame
 * count. Saber-category cards added by EntryCard wait in EntrySaberCardList until the next
 * MoveFront arms them and moves them into SaberCardList, whose weapon trails MoveFront turns on at
 * the last advance step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Jalvabex.Battle
{
	public class BattleCardControl : MonoBehaviour
	{
		private BattleManager bMgr;
		private BattleEffectManager beMgr;
		/// <summary>
		/// Number of these coroutines still running; each one adds one at its start and subtracts
		/// one after its last frame.
		/// </summary>
		private int coroutineCount;
		public int CoroutineCount {
			get {
				return this.coroutineCount;
			}
			set {
				this.coroutineCount = value;
			}
		}
		/// <summary>
		/// Saber-category cards whose weapon trails MoveFront switches on at the final advance
		/// step.
		/// </summary>
		private List<BattleCard> SaberCardList = new List<BattleCard>();
		/// <summary>
		/// Saber-category cards entered by EntryCard with their weapon hidden; the next MoveFront
		/// plays their "Set" animation and moves them to SaberCardList.
		/// </summary>
		private List<BattleCard> EntrySaberCardList = new List<BattleCard>();
		
		/// <summary>
		/// Z the ally card root reaches when MoveFront runs with turn equal to gridInterval - 1.
		/// </summary>
		private readonly float GRID_BASE = 4.85f;
		/// <summary>
		/// Resting z for the ally root (index 0, before the gridInterval offset) and for the enemy
		/// root (index 1) after MoveInit.
		/// </summary>
		private readonly float[] DECK_INIT_POS = new float[]{4.85f, 6.45f};

		public void Initialize(BattleManager bMgr, BattleEffectManager beMgr)
		{
			this.bMgr = bMgr;
			this.beMgr = beMgr;
		}

		/// <summary>
		/// Brings in the ally side, waits one second, then brings in the enemy side. The leader
		/// effect fades from 0 to 0.5 alpha over the move, because each frame adds 0.5 / frame
		/// count; with 10 frames that is 0.05 per frame.
		/// </summary>
		public IEnumerator MoveInit(BattleCard[,,] deck, int gridInterval)
		{
			coroutineCount++;

			int frameCount = 0;

			float alpha = 0.5f / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			float currentAlpha = 0.0f;
			
			// Both card roots are looked up by name, so they must exist and be active in the scene
			// when this runs.
			Transform[] tr = new Transform[]{ GameObject.Find("Card_Ally").transform, GameObject.Find("Card_Enemy").transform};
			
			List<BattleCard> bcList = new List<BattleCard>();
			// Ends up holding the leader effect renderer of the last card in scan order that has
			// one; it stays null when no card has a leader effect.
			SpriteRenderer sr = null;
			for (int j = 0; j < BattleDefine.DECK_Y; j++)
			{
				for (int k = 0; k < BattleDefine.DECK_X; k++)
				{
					if (deck[0, j, k] != null)
					{
						bcList.Add(deck[0, j, k]);
						if (deck[0, j, k].leader_effect_obj != null)
						{
							sr = deck[0, j, k].leader_effect_obj.GetComponent<SpriteRenderer>();
						}
					}
				}
			}
			
			currentAlpha = 0;
			BattleUtil.SetAlpha(sr, currentAlpha);
			
			// The ally root rests one GRID_INTERVAL behind GRID_BASE for each grid step, and it
			// starts one further interval back so it slides forward exactly one interval. With
			// gridInterval 2 the target is 4.85 - 2 * GRID_INTERVAL.
			float targetZ = DECK_INIT_POS[0] - (BattleDefine.GRID_INTERVAL * gridInterval);
			tr[0].localPosition = new Vector3(0, 0.35f, targetZ - BattleDefine.GRID_INTERVAL);
			
			float moveValueZ = (targetZ - tr[0].localPosition.z) / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			
			int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];

			// The post-increment test runs the body exactly moveFrameNumTemp times, so the summed
			// steps land the root on targetZ.
			while (frameCount++ < moveFrameNumTemp)
			{
				currentAlpha += alpha;

				foreach (BattleCard bc in bcList)
				{
					bc.obj_card_anim.Play("Show");

					if(bc.stackable == true)
					{
						bc.stack_icon_anim.Play("Show");
					}
				}
				
				BattleUtil.SetAlpha(sr, currentAlpha);
				tr[0].localPosition += new Vector3(0f, 0f, moveValueZ);

				yield return 0;
			}


			// Ally icon, weapon and shadow animations start only after the ally slide ends; the
			// enemy side starts the same animations before its slide.
			foreach (BattleCard bc in bcList)
			{
				if(bc.icon_anim != null)
				{
					for(int i=0; i<bc.icon_anim.Length; i++)
					{
						if(bc.icon_anim[i] != null)
						{
							bc.icon_anim[i].gameObject.SetActive(true);
							bc.icon_anim[i].Play(bc.icon_anim_name[i]);
						}
					}
				}

				if(bc.weaponType == BattleDefine.WEAPON_TYPE.MAGNAGUARD)
				{
					BattleUtil.SetAlpha(bc.effect_weapon_anim.GetComponent<Renderer>(), 1.0f);
					bc.effect_weapon_anim.Rebind();
					bc.effect_weapon_anim.Play("Set");
				}
				
				if(bc.weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA){
					BattleUtil.SetAlpha(bc.effect_weapon_anim_add.GetComponent<Renderer>(), 1.0f);
					bc.effect_weapon_anim_add.Rebind();
					bc.effect_weapon_anim_add.Play("Set");
				}
				
				if(bc.shadow_obj != null)
				{
					bc.shadow_obj.GetComponent<Animator>().Play("Show");
				}
			}

			// One-second pause between the ally and enemy entrances.
			yield return new WaitForSeconds(1.0f);

			frameCount = 0;

			bcList = new List<BattleCard>();
			sr = null;
			for (int j = 0; j < BattleDefine.DECK_Y; j++)
			{
				for (int k = 0; k < BattleDefine.DECK_X; k++)
				{
					if (deck[1, j, k] != null)
					{
						bcList.Add(deck[1, j, k]);
						if (deck[1, j, k].leader_effect_obj != null)
						{
							sr = deck[1, j, k].leader_effect_obj.GetComponent<SpriteRenderer>();
						}
					}
				}
			}

			currentAlpha = 0;
			BattleUtil.SetAlpha(sr, currentAlpha);

			
			// The enemy root is moved in world space from wherever it currently is to
			// DECK_INIT_POS[1], whereas the ally root was positioned in local space.
			moveValueZ = (DECK_INIT_POS[1] - tr[1].position.z) / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			
			moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];

			foreach (BattleCard bc in bcList)
			{
				if(bc.icon_anim != null)
				{
					for(int i=0; i<bc.icon_anim.Length; i++)
					{
						if(bc.icon_anim[i] != null)
						{
							bc.icon_anim[i].gameObject.SetActive(true);
							bc.icon_anim[i].Play(bc.icon_anim_name[i]);
						}
					}
				}

				if(bc.weaponType == BattleDefine.WEAPON_TYPE.MAGNAGUARD)
				{
					BattleUtil.SetAlpha(bc.effect_weapon_anim.GetComponent<Renderer>(), 1.0f);
					bc.effect_weapon_anim.Rebind();
					bc.effect_weapon_anim.Play("Set");
				}


				if(bc.weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA){
					BattleUtil.SetAlpha(bc.effect_weapon_anim_add.GetComponent<Renderer>(), 1.0f);
					bc.effect_weapon_anim_add.Rebind();
					bc.effect_weapon_anim_add.Play("Set");
				}

				if(bc.shadow_obj != null)
				{
					bc.shadow_obj.GetComponent<Animator>().Play("Show");
				}
			}
			
			while (frameCount++ < moveFrameNumTemp)
			{
				currentAlpha += alpha;

				foreach (BattleCard bc in bcList)
				{
					bc.obj_card_anim.Play("Show");

					if(bc.stackable == true)
					{
						bc.stack_icon_anim.Play("Show");
					}
				}
				
				BattleUtil.SetAlpha(sr, currentAlpha);
				tr[1].position += new Vector3(0f, 0f, moveValueZ);

				yield return 0;
			}

			coroutineCount--;
		}

		/// <summary>
		/// On turn 0 this arms every saber-category and MAGNAGUARD card on both sides. On any turn
		/// it flushes the entry queue, slides the ally root one step toward GRID_BASE, and enables
		/// saber trails on the final step.
		/// </summary>
		public IEnumerator MoveFront(int turn, int gridInterval, BattleCard[,,] deck)
		{
			coroutineCount++;
			
			int frameCount = 0;
			
			bool isExistLightSaber = false;
			
			if (turn == 0)
			{
				for (int i = 0; i < BattleDefine.GROUP_NAME.Length; i++)
				{
					for (int j = 0; j < BattleDefine.DECK_Y; j++)
					{
						for (int k = 0; k < BattleDefine.DECK_X; k++)
						{
							// The saber category is the inclusive enum range from DARKLIGHTSABER
							// to SURFBOARD, so the check relies on the enum's declared order.
							if (deck[i, j, k] != null && ((int)deck[i, j, k].weaponCategory >= (int)BattleDefine.WEAPON_CATEGORY.DARKLIGHTSABER && (int)deck[i, j, k].weaponCategory <= (int)BattleDefine.WEAPON_CATEGORY.SURFBOARD))
							{
								isExistLightSaber = true;
								SaberCardList.Add(deck[i, j, k]);
								deck[i, j, k].weapon_obj.gameObject.SetActive(true);
								
								deck[i, j, k].effect_weapon_anim.Rebind();

								deck[i, j, k].effect_weapon_anim.Play("Set");
								
								if(deck[i, j, k].weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA){
									Animator[] lightningAnim = deck[i, j, k].effect_weapon_anim_add.transform.GetComponentsInChildren<Animator>();
									foreach(Animator anim in lightningAnim){
										// All child animators except one named "Body" are switched
										// on; GetComponentsInChildren also returns the root
										// object's own animator.
										if(anim.name != "Body"){
											anim.Play("On");
										}
									}
								}
							}
							
							if(deck[i, j, k] != null && deck[i, j, k].weaponType == BattleDefine.WEAPON_TYPE.MAGNAGUARD)
							{
								Animator[] lightningAnim = deck[i, j, k].effect_weapon_anim.transform.GetComponentsInChildren<Animator>();
								foreach(Animator anim in lightningAnim){
									if(anim.name != "Body"){
										anim.Play("On");
									}
								}
							}
						}
					}
				}

				// The sound plays once for the whole scan, not once per card.
				if (isExistLightSaber)
				{
					BattleUtil.PlaySound("se_battle_boss_saber_on", BattleUtil.SOUND_TYPE.OTHER, true);
				}
			}
			
			// Entry-queued sabers get their "Set" animation here, the first MoveFront after
			// EntryCard hid them with "Invisible".
			if (this.EntrySaberCardList.Count != 0)
			{
				BattleUtil.PlaySound("se_battle_boss_saber_on", BattleUtil.SOUND_TYPE.OTHER, false);
				foreach (BattleCard bc in this.EntrySaberCardList)
				{
					bc.effect_weapon_anim.Rebind();

					bc.effect_weapon_anim.Play("Set");
					this.SaberCardList.Add(bc);
				}
				this.EntrySaberCardList.Clear();
			}
			
			if (gridInterval > 0)
			{
				Transform tr = GameObject.Find("Card_Ally").transform;
				// The target sits (gridInterval - turn - 1) intervals behind GRID_BASE. With
				// gridInterval 3, turn 0 aims two intervals back and turn 2 reaches GRID_BASE.
				float targetZ = GRID_BASE - ((gridInterval - turn - 1) * BattleDefine.GRID_INTERVAL);
				float moveValueZ = (targetZ - tr.position.z) / BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
				int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
				
				while (frameCount++ < moveFrameNumTemp)
				{
					tr.position += new Vector3(0f, 0f, moveValueZ);
					yield return 0;
				}
			}

			// True on the last advance step (turn == gridInterval - 1), or on turn 0 when there is
			// no advance at all.
			if ((gridInterval - turn - 1) == 0 || (gridInterval == 0 && gridInterval - turn == 0))
			{
				foreach (BattleCard bc in this.SaberCardList)
				{
					for (int j = 0; j < bc.weapon_trail_obj.Length; j++)
					{
						bc.weapon_trail_obj[j].gameObject.SetActive(true);
						bc.weapon_trail_obj[j].AllowUpdate = true;
					}
				}
			}
			
			coroutineCount--;
		}


		/// <summary>
		/// Places a card ENTRY_DISTANCE behind its cell row, makes it visible, starts its
		/// animations and effects, then slides it forward in z onto the cell over the
		/// speed-dependent frame count.
		/// </summary>
		public IEnumerator EntryCard(BattleCard bc, int id, int tx, int ty, int turn)
		{
			int frameCount = 0;
			coroutineCount++;

			Vector2 pos = Vector2.zero;

			// Multi-cell vehicles are offset to the centre of their footprint, mirrored for the
			// enemy side. A 3x2 ally vehicle gives (1, -0.5) before scaling by VEHICLE_MOVE_X and
			// VEHICLE_MOVE_Y.
			if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				if (id == 0)
				{
					pos = new Vector2((bc.size.x - 1) / 2.0f, -(bc.size.y - 1) / 2.0f);
				}
				else
				{
					pos = new Vector2(-(bc.size.x - 1) / 2.0f, (bc.size.y - 1) / 2.0f);
				}
				pos = new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);
			}

			int viewid = id;
			// With ChangeView set, the start row comes from the other side's z table, while the
			// destination later still uses id.
			if (bMgr.ChangeView == true)
			{
				viewid = (id == 0) ? 1 : 0;
			}


			if (id == 0)
			{
				bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[tx] + pos.x, BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[viewid, ty] - BattleDefine.ENTRY_DISTANCE);
			}
			else
			{
				// Enemy columns are mirrored: with DECK_X of 5, column 0 maps to DECK_POS_X[4].
				bc.obj.transform.localPosition = new Vector3(BattleDefine.DECK_POS_X[BattleDefine.DECK_X - tx - 1] + pos.x, BattleDefine.DECK_POS_Y, BattleDefine.DECK_INIT_POS_Z[viewid, ty] - BattleDefine.ENTRY_DISTANCE);
			}

			if(bc.shadow_obj != null)
			{
				bc.shadow_obj.transform.localPosition = bc.obj.transform.localPosition;
				// Only cards with a shadow wait this one frame, which lets the moved shadow settle
				// before its "Show" plays.
				yield return 0;
				bc.shadow_obj.GetComponent<Animator>().Play("Show");
			}
			
			bc.obj.SetActive(true);
			
			BattleDefine.RendererBlock rb = new BattleDefine.RendererBlock(bc.texture, bc.obj_card.GetComponent<Renderer>());
			BattleUtil.SetAlpha(rb, 1.0f);
			
			bc.obj_card_anim.Play("Show");
			
			if(bc.stackable == true && bc.stack_icon_anim != null)
			{
				bc.stack_icon_anim.Play("Show");
			}

			if (((int)bc.weaponCategory >= (int)BattleDefine.WEAPON_CATEGORY.DARKLIGHTSABER && (int)bc.weaponCategory <= (int)BattleDefine.WEAPON_CATEGORY.SURFBOARD))
			{
				this.EntrySaberCardList.Add(bc);
				bc.effect_weapon_anim.Rebind();

				// The saber weapon stays hidden here; MoveFront reveals it through
				// EntrySaberCardList.
				bc.effect_weapon_anim.Play("Invisible");
				if(bc.weaponType == BattleDefine.WEAPON_TYPE.SABER_MAGNA){
					BattleUtil.SetAlpha(bc.effect_weapon_anim_add.GetComponent<Renderer>(), 1.0f);
					bc.effect_weapon_anim_add.Rebind();
					bc.effect_weapon_anim_add.Play("Set");
					Animator[] lightningAnim = bc.effect_weapon_anim_add.transform.GetComponentsInChildren<Animator>();
					foreach(Animator anim in lightningAnim){
						if(anim.name != "Body"){
							anim.Play("On");
						}
					}
				}

				// Only past turn 6 are the trail meshes set up here; otherwise trail activation is
				// left to MoveFront. trail_obj receives each trail's mesh object so its texture
				// alpha can be set.
				if (turn > 6)
				{
					for (int i = 0; i < bc.weapon_trail_obj.Length; i++)
					{
						bc.weapon_trail_obj[i].gameObject.SetActive(true);
						bc.weapon_trail_obj[i].Init();
						bc.trail_obj[i] = bc.weapon_trail_obj[i].mMeshObj;

						if (bc.trail_texture != null)
						{
							BattleDefine.RendererBlock renderBlock = new BattleDefine.RendererBlock((Texture2D)bc.trail_texture[i], bc.trail_obj[i].GetComponent<Renderer>());
							BattleUtil.SetAlpha(renderBlock, 1.0f);
						}
					}
				}
			}
			
			if(bc != null && bc.weaponType == BattleDefine.WEAPON_TYPE.MAGNAGUARD)
			{
				BattleUtil.SetAlpha(bc.effect_weapon_anim.GetComponent<Renderer>(), 1.0f);
					
				bc.effect_weapon_anim.Rebind();
				bc.effect_weapon_anim.Play("Set");
				Animator[] lightningAnim = bc.effect_weapon_anim.transform.GetComponentsInChildren<Animator>();
				foreach(Animator anim in lightningAnim){
					if(anim.name != "Body"){
						anim.Play("On");
					}
				}
			}
			
			// Vehicles skip the entry effect.
			if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				beMgr.PlayEffect(bc, BattleDefine.EFFECT_TYPE.ENTRY, false, 0);
			}


			if(bc.icon_anim != null)
			{
				for(int i=0; i<bc.icon_anim.Length; i++)
				{
					if(bc.icon_anim[i] != null)
					{
						bc.icon_anim[i].Play(bc.icon_anim_name[i]);
					}
				}
			}
			
			int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			
			float moveValueZ;
			
			if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				moveValueZ = (BattleDefine.DECK_INIT_POS_Z[id, ty] - bc.obj.transform.localPosition.z)
					/ BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			}
			else
			{
				// Vehicles add their centring offset to the destination z; the start z was set
				// without it, so the slide also covers that offset.
				moveValueZ = (BattleDefine.DECK_INIT_POS_Z[id, ty] + pos.y - bc.obj.transform.localPosition.z)
					/ BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			}
			
			while (frameCount++ < moveFrameNumTemp)
			{
				bc.obj.transform.localPosition += new Vector3(0f, 0f, moveValueZ);
				if(bc.shadow_obj != null)
				{
					bc.shadow_obj.transform.localPosition += new Vector3(0f, 0f, moveValueZ);
				}
				yield return 0;
			}
			
			coroutineCount--;
		}

		/// <summary>
		/// Moves a card from its current local position to cell (tx, ty) on side id in equal
		/// per-frame steps of x and z, with the same mirroring and vehicle centring as EntryCard.
		/// Its shadow moves by the same steps.
		/// </summary>
		public IEnumerator MoveCard(BattleCard bc, int id, int tx, int ty)
		{
			coroutineCount++;
			int frameCount = 0;
			
			int moveFrameNumTemp = BattleDefine.MOVE_FRAME_NUM[bMgr.BattleSpeed];
			
			Vector2 pos = Vector2.zero;
			if (bc.cardType == BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				if (id == 0)
				{
					pos = new Vector2((bc.size.x - 1) / 2.0f, -(bc.size.y - 1) / 2.0f);
				} else {
					pos = new Vector2(-(bc.size.x - 1) / 2.0f, (bc.size.y - 1) / 2.0f);
				}
				pos = new Vector2(pos.x * BattleDefine.VEHICLE_MOVE_X, pos.y * BattleDefine.VEHICLE_MOVE_Y);
			}
			
			float moveValueZ;
			
			if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
			{
				moveValueZ = (BattleDefine.DECK_INIT_POS_Z[id, ty] - bc.obj.transform.localPosition.z)
					/ moveFrameNumTemp;
			} else {
				moveValueZ = (BattleDefine.DECK_INIT_POS_Z[id, ty] + pos.y - bc.obj.transform.localPosition.z)
					/ moveFrameNumTemp;
			}
			float moveValueX;
			
			if (id == 0)
			{
				if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
				{
					moveValueX = (BattleDefine.DECK_POS_X[tx] - bc.obj.transform.localPosition.x)
						/ moveFrameNumTemp;
				} else {
					moveValueX = (BattleDefine.DECK_POS_X[tx] + pos.x - bc.obj.transform.localPosition.x)
						/ moveFrameNumTemp;
				}
			} else {
				if (bc.cardType != BattleDefine.CARD_TYPE.CARD_TYPE_VEHICLE)
				{
					moveValueX = (BattleDefine.DECK_POS_X[BattleDefine.DECK_X - (tx + 1)] - bc.obj.transform.localPosition.x)
						/ moveFrameNumTemp;
				} else {
					moveValueX = (BattleDefine.DECK_POS_X[BattleDefine.DECK_X - (tx + 1)] + pos.x - bc.obj.transform.localPosition.x)
						/ moveFrameNumTemp;
				}
			}
			
			while (frameCount++ < moveFrameNumTemp)
			{
				bc.obj.transform.localPosition += new Vector3(moveValueX, 0f, moveValueZ);
				if(bc.shadow_obj != null)
				{
					// The shadow gets the same per-frame delta as the card, not an absolute
					// position, so it keeps whatever offset it already had from the card.
					bc.shadow_obj.transform.localPosition += new Vector3(moveValueX, 0f, moveValueZ);
				}
				yield return 0;
			}
			
			coroutineCount--;
		}
	}
}
