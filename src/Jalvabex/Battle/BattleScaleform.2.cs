/*
 * Plays labelled segments of one Scaleform movie, "Battle/direction.swf", through a scene
 * RawImage, using only static state. Initialize fills the per-label table of scale, position and
 * end frame, picks the SwfCamera and finds the image. SetParams then waits for the Scaleform
 * manager and loads the movie. Play, PlayGod and PlayTrap place the image, wait for the movie and
 * jump to a frame label; PlayGod and PlayTrap also poll the current frame to fire each sound
 * effect once. AutoStop pauses and hides the movie at a label's end frame, and Clear unloads it
 * and resets the flag that most methods check first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using JALVABEX.App;

namespace JALVABEX.Battle
{
	public class BattleScaleform : MonoBehaviour
	{

		/// <summary>
		/// Display settings for one frame label: image scale, anchored position, and the frame at
		/// which AutoStop stops the movie.
		/// </summary>
		private class BattleScaleformParam {
			public Vector3 scale;
			public Vector2 position;
			public int endframe;
			public BattleScaleformParam(Vector3 scale, Vector2 position, int endframe){
				this.scale = scale;
				this.position = position;
				this.endframe = endframe;
			}
		}

		private static SwfCamera swfCamera;
		private static RawImage image;

		/// <summary>
		/// While false, the coroutines end at once, GetCurrentFrame returns -1 and IsPaused returns
		/// true.
		/// </summary>
		private static bool isInitialized = false;
		
		/// <summary>
		/// Write-only, so callers can change the flag without running Initialize or Clear.
		/// </summary>
		public static bool IsInitialized {
			set{
				isInitialized = value;
			}
		}

		/// <summary>
		/// Keys are passed to GotoAndPlayFrame, so they have to match frame labels in the movie;
		/// reading an absent key through the indexer throws KeyNotFoundException.
		/// </summary>
		private static Dictionary<string, BattleScaleformParam> battleScaleformParamDic = new Dictionary<string, BattleScaleformParam>();

		public static void Initialize()
		{
			// 初期化フラグ (これがたたってないとだめ)
			isInitialized = true;

			// パラメータをリストに追加
			battleScaleformParamDic.Clear();
			battleScaleformParamDic.Add("BattleGod", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, 0f), 342));
			battleScaleformParamDic.Add("BattleTrap", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, 0f), 156));
			battleScaleformParamDic.Add("BattleTrapWin", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, 0f), 664));
			battleScaleformParamDic.Add("YouWin", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, 0f), 451));
			battleScaleformParamDic.Add("YouLose", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, -20f), 530));
			battleScaleformParamDic.Add("Draw", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, 0f), 391));
			battleScaleformParamDic.Add("NewRecord", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, 85f), 592));
			// This end frame, 664, is the same offset that PlayTrap subtracts when its flag is
			// set.
			battleScaleformParamDic.Add("TimesUp", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, 0f), 664));
			battleScaleformParamDic.Add("BattleStart", new BattleScaleformParam(new Vector3(1.5f, 1f, 1f), new Vector2(0f, -45f), 632));
			
			// カメラ取得
			if(Controller.IsAvailable == false){
				swfCamera = GameObject.Find("Main Camera").AddComponent<SwfCamera>();
				swfCamera.WhenToRender = Scaleform.SFCamera.RenderTime.RENDER_AFTER_UI;
			}else{
				swfCamera = Controller.SwfCamera;
				swfCamera.WhenToRender = Scaleform.SFCamera.RenderTime.RENDER_AFTER_UI;
			}
			image = GameObject.Find("Scaleform/Swf").GetComponent<RawImage>();
		}
		
		public static IEnumerator SetParams()
		{
			if(isInitialized == false){ yield break; }
			
			// SWFの取得
			SwfMovie swfm = null;
			// Keeps the image hidden while loading, and retries every 0.1 seconds until the
			// Scaleform manager reports it is initialized.
			image.enabled = false;
			while(true){
				if(swfCamera.GetSFManager() != null && swfCamera.GetSFManager().IsSFInitialized()){
					// The movie becomes the image's texture, cleared to white with zero alpha.
					image.texture = swfCamera.LoadSwf("Battle/direction.swf", new Color32(255,255,255,0));
					
					// SWFMの取得           
					swfm = swfCamera.GetSwf();
					image.enabled = false;
					break;
				}
				
				yield return new WaitForSeconds(0.1f);
			}			
		}
		
		public static void Clear()
		{
			if(isInitialized == false){ return; }

			// 破棄
			if(swfCamera != null){
				var swfm = swfCamera.GetSwf();
				if(null != swfm){
					swfm.SetPaused(true);
				}
			}
			swfCamera.ClearSwf();

			isInitialized = false;
		}
		
		public static IEnumerator PlayGod()
		{
			if(isInitialized == false){ yield break; }

			// 出力START
			if(image != null){

				// 位置変更
				image.rectTransform.anchoredPosition = battleScaleformParamDic["BattleGod"].position;

				// スケール変更
				image.rectTransform.localScale = battleScaleformParamDic["BattleGod"].scale;

				// 表示
				image.enabled = true;
				
				// Waits for a loaded movie, then on each pass unpauses it and jumps to the label
				// as soon as its root value is available. The loop also ends if the movie goes
				// away.
				while(swfCamera.GetSwf() == null){ yield return 0; }
				while(swfCamera.GetSwf() != null){					
					bool fff = false;
					
					SwfMovie swfm = swfCamera.GetSwf();
					swfm.SetPaused(false);
					if(fff == false){
						Scaleform.Value v = swfm.GetValue();
						if(v != null){
							v.GotoAndPlayFrame("BattleGod");
							fff = true;
							break;
						}
						yield return 0;
					}
					yield return 0;
				}
			}
			
			// SEを鳴らしたかどうかのフラグ
			bool[] se_flag = new bool[7];
			while(true){

				// Thresholds below count from movie frame 158: for example, absolute frame 163
				// gives 5 and plays the first sound, and the loop ends at 343, which is absolute
				// frame 501.
				int current_frame = GetCurrentFrame() - 158;

				if(current_frame >= 5 && se_flag[0] == false){
					BattleUtil.PlaySound("se_battle_god_death", BattleUtil.SOUND_TYPE.OTHER, false);
					Debug.Log("SE_BATTLE_GOD_DEATH");
					se_flag[0] = true;
				}
				if(current_frame >= 48 && se_flag[1] == false){
					BattleUtil.PlaySound("se_battle_god_charge", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[1] = true;
					Debug.Log("BATTLE_GOD_CHARGE");
				}
				if(current_frame >= 100 && se_flag[2] == false){
					BattleUtil.PlaySound("se_battle_god_fire01", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[2] = true;
					Debug.Log("BATTLE_GOD_FIRE01");
				}
				if(current_frame >= 109 && se_flag[3] == false){
					BattleUtil.PlaySound("se_battle_god_fire02", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[3] = true;
					Debug.Log("BATTLE_GOD_FIRE02");
				}
				if(current_frame >= 139 && se_flag[4] == false){
					BattleUtil.PlaySound("se_battle_god_fire03", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[4] = true;
					Debug.Log("BATTLE_GOD_FIRE03");
				}
				if(current_frame >= 146 && se_flag[5] == false){
					BattleUtil.PlaySound("se_battle_god_exp", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[5] = true;
					Debug.Log("BATTLE_GOD_EXP");
				}
				if(current_frame >= 178 && se_flag[6] == false){
					BattleUtil.PlaySound("se_battle_god_text", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[6] = true;
					Debug.Log("BATTLE_GOD_TEXT");
				}

				if(current_frame >= 343){
					break;
				}
				
				yield return 0;
			}
			
		}
		
		public static IEnumerator PlayTrap(bool flag = false)
		{
			if(isInitialized == false){ yield break; }
			
			// 出力START
			if(image != null){
				
				// 位置変更
				image.rectTransform.anchoredPosition = battleScaleformParamDic["BattleTrap"].position;
				
				// スケール変更
				image.rectTransform.localScale = battleScaleformParamDic["BattleTrap"].scale;
				
				// 表示
				image.enabled = true;
				
				while(swfCamera.GetSwf() == null){ yield return 0; }
				while(swfCamera.GetSwf() != null){					
					bool fff = false;
					
					SwfMovie swfm = swfCamera.GetSwf();
					swfm.SetPaused(false);
					if(fff == false){
						Scaleform.Value v = swfm.GetValue();
						if(v != null){
							if(flag){
								v.GotoAndPlayFrame("BattleTrapWin");
							}else{
								v.GotoAndPlayFrame("BattleTrap");
							}
							fff = true;
							break;
						}
						yield return 0;
					}
					yield return 0;
				}
			}

			// SEを鳴らしたかどうかのフラグ
			bool[] se_flag = new bool[7];
			while(true){
			
				// With flag set, the win variant is offset by 664: for example, absolute frame 685
				// gives 21 and plays se_battle_trap_on. Without flag, the thresholds use the raw
				// frame.
				int current_frame = GetCurrentFrame();
				if(flag){
					current_frame -= 664;
				}
				
				if(current_frame >= 21 && se_flag[0] == false){
					BattleUtil.PlaySound("se_battle_trap_on", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[0] = true;
				}
				if(current_frame >= 32 && se_flag[1] == false){
					BattleUtil.PlaySound("se_battle_trap_charge", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[1] = true;
				}
				if(current_frame >= 59 && se_flag[2] == false){
					BattleUtil.PlaySound("se_battle_trap_upward", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[2] = true;
				}
				if(current_frame >= 78 && se_flag[3] == false){
					BattleUtil.PlaySound("se_battle_trap_extend", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[3] = true;
				}
				if(current_frame >= 123 && se_flag[4] == false){
					BattleUtil.PlaySound("se_battle_trap_shield_01", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[4] = true;
				}
				if(current_frame >= 166 && se_flag[5] == false){
					BattleUtil.PlaySound("se_battle_trap_shield_02", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[5] = true;
				}
				if(current_frame >= 190 && se_flag[6] == false){
					BattleUtil.PlaySound("se_battle_god_text", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[6] = true;
				}
				
				// Ends the coroutine at relative frame 350, after all seven sounds.
				if(current_frame >= 350){
					break;
				}
				
				yield return 0;
			}
		}
		

		public static IEnumerator Play(string label, bool autoStop = false)
		{
			if(isInitialized == false){ yield break; }

			// 出力START
			if(image != null){

				// 位置変更
				image.rectTransform.anchoredPosition = battleScaleformParamDic[label].position;
				
				// スケール変更
				image.rectTransform.localScale = battleScaleformParamDic[label].scale;

				// 表示
				image.enabled = true;
				while(swfCamera.GetSwf() == null){ yield return 0; }
				while(swfCamera.GetSwf() != null){					
					bool fff = false;
					
					SwfMovie swfm = swfCamera.GetSwf();
					swfm.SetPaused(false);
					if(fff == false){
						Scaleform.Value v = swfm.GetValue();
						if(v != null){
							v.GotoAndPlayFrame(label);
							fff = true;
							break;
						}
						yield return 0;
					}
					yield return 0;
				}

				// 位置変更
				image.rectTransform.anchoredPosition = battleScaleformParamDic[label].position;
				
				// スケール変更
				image.rectTransform.localScale = battleScaleformParamDic[label].scale;

			}
			
		}
		
		/// <summary>
		/// Pauses the movie and hides the image once the current frame reaches or passes the
		/// label's stop frame, so a skipped frame still stops it.
		/// </summary>
		public static IEnumerator AutoStop(string label)
		{
			if(isInitialized == false){ yield break; }

			// For an unknown label the coroutine skips straight to the final yield, without
			// waiting.
			if(battleScaleformParamDic.ContainsKey(label)){
				int frame = battleScaleformParamDic[label].endframe;
				while(true){

					// Keeps polling while the camera or movie is missing, so the wait does not end
					// early.
					if(swfCamera != null && swfCamera.GetSwf() != null){
						SwfMovie swfm = swfCamera.GetSwf();
						if(swfm.GetCurrentFrame() >= frame){
							swfm.SetPaused(true);
							image.enabled = false;
							break;
						}	
					}

					yield return 0;
				}
			}
			
			// This final yield adds one more step for a caller that iterates the coroutine by
			// hand.
			yield return true;

		}

		public static void SetDisplay(bool flag)
		{
			// Finds the image itself when needed, so SetDisplay works even before Initialize.
			if(image == null){
				image = GameObject.Find("Scaleform/Swf").GetComponent<RawImage>();
			}
			image.enabled = flag;
		}

		public static int GetCurrentFrame()
		{
			if(isInitialized == false){ return -1; }
			
			SwfMovie swfm = swfCamera.GetSwf();
			return swfm.GetCurrentFrame();
		}

		public static bool IsPaused()
		{
			if(isInitialized == false){ return true; }

			SwfMovie swfm = swfCamera.GetSwf();
			return swfm.IsPaused();
		}

	}
}
