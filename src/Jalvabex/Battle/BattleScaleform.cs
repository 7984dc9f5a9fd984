/*
 * Shows battle announcement animations on a shared RawImage and plays timed sound effects against
 * an animation frame count. All state is static. Initialize fills a table of scale, position and
 * end frame per label, finds the Scaleform/Swf image and sets the initialized flag; every playback
 * coroutine exits at once while that flag is false, and Clear resets only the flag. PlayGod and
 * PlayTrap place the image from the table, then poll GetCurrentFrame once per frame, firing each
 * sound once its threshold is passed, until a fixed stop frame. SetDisplay toggles the image and
 * can run before Initialize, because it looks the image up itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Controllers;

namespace Jalvabex.Battle
{
	public class BattleScaleform: MonoBehaviour
    {
        /// <summary>
        /// Found by path in Initialize or SetDisplay. In a scene without Scaleform/Swf,
        /// GameObject.Find returns null and the GetComponent call throws.
        /// </summary>
        private static RawImage image;

        /// <summary>
        /// SWFC表示に用いるパラメータの初期化
        /// </summary>
        private class BattleScaleformParam
        {
            public Vector3 scale;
            public Vector2 position;
            /// <summary>
            /// End frame per label. PlayGod and PlayTrap read only scale and position from the
            /// table and use their own literal stop frames.
            /// </summary>
            public int endframe;
            /// <summary>
            /// 固定値の場合
            /// </summary>
            public BattleScaleformParam(Vector3 scale, Vector2 position, int endframe)
            {
                this.scale = scale;
                this.position = position;
                this.endframe = endframe;
            }

        }
        private static Dictionary<string, BattleScaleformParam> battleScaleformParamDic = new Dictionary<string, BattleScaleformParam>();

        private static bool isInitialized = false;

        /// <summary>
        /// Write-only, so other classes can set the flag without running Initialize. Playback then
        /// uses whatever table and image are already present.
        /// </summary>
        public static bool IsInitialized
        {
            set
            {
                isInitialized = value;
            }
        }

        /// <summary>
        /// SWFCの初期化
        /// </summary>
        /// <returns>The initialize.</returns>
        public static void Initialize()
        {
            isInitialized = true;
            // Clearing first lets Initialize run again without Add throwing on labels that are
            // already present.
            battleScaleformParamDic.Clear();
            battleScaleformParamDic.Add("BattleGod", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, 0f), 342)); //神バトル
            battleScaleformParamDic.Add("BattleTrap", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, 0f), 156));	//罠バトル
            battleScaleformParamDic.Add("BattleTrapWin", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, 0f), 664));	//	罠バトル勝ち
            battleScaleformParamDic.Add("YouWin", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, 0f), 451));	//YOU WIN
            battleScaleformParamDic.Add("YouLose", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, -20f), 530));	//YOU LOSE
            battleScaleformParamDic.Add("Draw", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, 0f), 391));	//DRAW
            battleScaleformParamDic.Add("NewRecord", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, 85f), 592));	//NEW RECORD
            battleScaleformParamDic.Add("TimesUp", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, 0f), 664));	//TimesUp
            battleScaleformParamDic.Add("BattleStart", new BattleScaleformParam(new Vector3(1.5f, 1.0f, 1.0f), new Vector2(0f, -45f), 632));	//BattleStart

            if (Controller.IsAvailable)
            {
            }
            image = GameObject.Find("Scaleform/Swf").GetComponent<RawImage>();
        }

        /// <summary>
        /// アニメーションのパラメータ設定
        /// </summary>
        /// <returns>アニメーションのパラメータ設定</returns>
        public static IEnumerator SetParams()
        {
            if (!isInitialized)
            {
                yield break;
            }

            // Only hides the image; no label parameters are applied here.
            image.enabled = false;
            yield break;
        }

				/// <summary>
				/// SWFCのクリア処理
				/// </summary>
				/// <returns>The clear.</returns>
				public static void Clear()
        {
            if (!isInitialized)
            {
                return;
            }

            // Leaves the parameter table and image reference in place; a later Initialize rebuilds
            // the table.
            isInitialized = false;
        }

        /// <summary>
        /// 神バトル用
        /// </summary>
        /// <returns>The god.</returns>
        public static IEnumerator PlayGod()
		{
			if (!isInitialized)
			{
				yield break;
			}

			if ( image != null )
			{
				image.rectTransform.anchoredPosition = battleScaleformParamDic["BattleGod"].position;
				image.rectTransform.localScale = battleScaleformParamDic["BattleGod"].scale;

				image.enabled = true;
			}
			// One flag per sound, so each sound plays once even though its frame test stays true
			// on every later pass. The tests use >= and are independent: if the frame jumps from
			// 40 to 110 in one pass, charge, fire01 and fire02 all play in that pass.
			bool[] se_flag = new bool[7];
			
			// 停止フレーム到達するまで。
			while(true)
			{
				// Frames are counted from 158, so the death sound at offset 5 plays at raw frame
				// 163, and the loop stops once the raw frame reaches 501.
				int current_frame = GetCurrentFrame( ) - 158;
				if(current_frame >= 5 && se_flag[0] == false)
				{
					BattleUtil.PlaySound("se_battle_god_death", BattleUtil.SOUND_TYPE.OTHER, false);
					Debug.Log("SE_BATTLE_GOD_DEATH");
					se_flag[0] = true;
				}
				if(current_frame >= 48 && se_flag[1] == false)
				{
					BattleUtil.PlaySound("se_battle_god_charge", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[1] = true;
					Debug.Log("BATTLE_GOD_CHARGE");
				}
				if(current_frame >= 100 && se_flag[2] == false)
				{
					BattleUtil.PlaySound("se_battle_god_fire01", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[2] = true;
					Debug.Log("BATTLE_GOD_FIRE01");
				}
				if(current_frame >= 109 && se_flag[3] == false)
				{
					BattleUtil.PlaySound("se_battle_god_fire02", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[3] = true;
					Debug.Log("BATTLE_GOD_FIRE02");
				}
				if(current_frame >= 139 && se_flag[4] == false)
				{
					BattleUtil.PlaySound("se_battle_god_fire03", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[4] = true;
					Debug.Log("BATTLE_GOD_FIRE03");
				}
				if(current_frame >= 146 && se_flag[5] == false)
				{
					BattleUtil.PlaySound("se_battle_god_exp", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[5] = true;
					Debug.Log("BATTLE_GOD_EXP");
				}
				if(current_frame >= 178 && se_flag[6] == false)
				{
					BattleUtil.PlaySound("se_battle_god_text", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[6] = true;
					Debug.Log("BATTLE_GOD_TEXT");
				}
				if(current_frame >= 343)
				{
					break;
				}
				
				yield return 0;
			}
			
		}
        /// <summary>
        /// 罠バトル用
        /// </summary>
        /// <returns>The god.</returns>
        public static IEnumerator  PlayTrap(bool flag = false)
		{
			if (!isInitialized)
			{
				yield break;
			}

			if ( image != null )
			{
				image.rectTransform.anchoredPosition = battleScaleformParamDic["BattleTrap"].position;
				image.rectTransform.localScale = battleScaleformParamDic["BattleTrap"].scale;
				
				image.enabled = true;
			}
			
			bool[] se_flag = new bool[7];
			
			
			// 停止フレーム到達するまで。
			while(true)
			{
				// With flag set, the offset is 664, the same number as the BattleTrapWin end
				// frame, so the first sound at 21 fires at raw frame 685. Without the flag, raw
				// frames are used directly and the loop stops at 350.
				int current_frame = GetCurrentFrame( ) ;
				if(flag)
				{
					current_frame-=664;
				}
				if(current_frame >= 21 && se_flag[0] == false)
				{
					BattleUtil.PlaySound("se_battle_trap_on", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[0] = true;
				}
				if(current_frame >= 32 && se_flag[1] == false)
				{
					BattleUtil.PlaySound("se_battle_trap_charge", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[1] = true;
				}
				if(current_frame >= 59 && se_flag[2] == false)
				{
					BattleUtil.PlaySound("se_battle_trap_upward", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[2] = true;
				}
				if(current_frame >= 78 && se_flag[3] == false)
				{
					BattleUtil.PlaySound("se_battle_trap_extend", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[3] = true;
				}
				if(current_frame >= 123 && se_flag[4] == false)
				{
					BattleUtil.PlaySound("se_battle_trap_shield_01", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[4] = true;
				}
				if(current_frame >= 166 && se_flag[5] == false)
				{
					BattleUtil.PlaySound("se_battle_trap_shield_02", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[5] = true;
				}
				if(current_frame >= 190 && se_flag[6] == false)
				{
					BattleUtil.PlaySound("se_battle_god_text", BattleUtil.SOUND_TYPE.OTHER, false);
					se_flag[6] = true;
				}
				if(current_frame >= 350)
				{
					break;
				}
				
				yield return 0;
			}
			
		}
        /// <summary>
        /// SWFCの再生
        /// </summary>
        /// <returns>The play.</returns>
        /// <param name="label">Label.</param>
        /// <param name="autoStop">Auto stop.</param>
        public static IEnumerator Play(string label, bool autoStop = false)
		{
			if (!isInitialized)
			{
				yield break;
			}
			if ( image != null )
			{
				// Indexing the table throws KeyNotFoundException for a label that Initialize did
				// not register.
				image.rectTransform.anchoredPosition = battleScaleformParamDic[label].position;
				image.rectTransform.localScale = battleScaleformParamDic[label].scale;

				image.enabled = true;
				image.rectTransform.anchoredPosition = battleScaleformParamDic[label].position;
				image.rectTransform.localScale = battleScaleformParamDic[label].scale;
			}
			
		}
						/// <summary>
						/// 自動的に再生を止める
						/// </summary>
						/// <returns>The stop.</returns>
						/// <param name="label">Label.</param>
        public static IEnumerator AutoStop(string label)
        {
                if (!isInitialized)
                {
                        yield break;
                }

                yield return true;
        }

        /// <summary>
        /// 表示・非表示設定
        /// </summary>
        /// <param name="flag">表示：true, 非表示：false</param>
        public static void SetDisplay(bool flag)
        {
            if (image == null)
            {
                // Looks the image up lazily, so display can be toggled before Initialize has run.
                image = GameObject.Find("Scaleform/Swf").GetComponent<RawImage>();
            }
            image.enabled = flag;
        }

        public static int GetCurrentFrame()
        {
            if (!isInitialized)
            {
                return -1;
            }

            return -1;
        }

        public static bool IsPaused()
        {
            if (!isInitialized)
            {
                return true;
            }

            return false;
        }
    }
}
