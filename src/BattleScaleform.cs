/*
 * Plays battle overlay animations from one Scaleform movie that is shown through a UI RawImage.
 * Initialize fills a label table, picks the SwfCamera and finds the image. The SetParams coroutine
 * then loads the movie once the Scaleform manager is ready. Play, PlayGod and PlayTrap place the
 * image, unpause the movie and jump to a frame label, and AutoStop pauses it at that label's end
 * frame. All state is static and shared, and every method except SetDisplay does nothing while
 * isInitialized is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleScaleform : MonoBehaviour
{
	/// <summary>
	/// Per-label layout for the RawImage, plus the frame number at which AutoStop pauses the movie.
	/// </summary>
	private class BattleScaleformParam
	{
		public Vector3 scale;
		public Vector2 position;
		public int endframe;

		public BattleScaleformParam( Vector3 scale, Vector2 position, int endframe )
		{
			this.scale = scale;
			this.position = position;
			this.endframe = endframe;
		}
	}

	/// <summary>
	/// Keyed by frame label; Play indexes it directly, so a label missing from the table throws
	/// KeyNotFoundException.
	/// </summary>
	private static Dictionary<string, BattleScaleformParam> battleScaleformParamDic = new Dictionary<string, BattleScaleformParam>();
	private static bool isInitialized = false;

	/// <summary>
	/// Write-only, so outside code can set or reset the gate without running Initialize or Clear.
	/// </summary>
	public static bool IsInitialized { set { isInitialized = value; } }

	private static SwfCamera swfCamera;
	private static RawImage image;


		
	/// <summary>
	/// Must run before any other method here. Clearing first lets it be called again without Add
	/// throwing on duplicate keys.
	/// </summary>
	public static void Initialize()
	{
		isInitialized = true;
		battleScaleformParamDic.Clear();
		battleScaleformParamDic.Add( "BattleGod", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, 0 ), 342 ) );
		battleScaleformParamDic.Add( "BattleTrap", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, 0 ), 156 ) );
		battleScaleformParamDic.Add( "BattleTrapWin", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, 0 ), 664 ) );
		battleScaleformParamDic.Add( "YouWin", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, 0 ), 451 ) );
		battleScaleformParamDic.Add( "YouLose", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, -20 ), 530 ) );
		battleScaleformParamDic.Add( "Draw", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, 0 ), 391 ) );
		battleScaleformParamDic.Add( "NewRecord", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, 85 ), 592 ) );
		battleScaleformParamDic.Add( "TimesUp", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, 0 ), 664 ) );
		battleScaleformParamDic.Add( "BattleStart", new BattleScaleformParam( new Vector3( 1.5f, 1, 1 ), new Vector2( 0, -45 ), 632 ) );

		// Without BaseSystem a new SwfCamera is added to the object named "Main Camera". Otherwise
		// the shared camera is reused, and both paths set it to render after the canvas.
		if( !BaseSystem.IsAvailable )
		{
			swfCamera = GameObject.Find( "Main Camera" ).AddComponent<SwfCamera>();
			swfCamera.WhenToRender = Scaleform.SFCamera.RenderTime.AFTER_CANVAS;
		}
		else
		{
			swfCamera = BaseSystem.SwfCamera;
			swfCamera.WhenToRender = Scaleform.SFCamera.RenderTime.AFTER_CANVAS;
		}

		image = GameObject.Find( "Scaleform/Swf" ).GetComponent<RawImage>();
	}

	/// <summary>
	/// Polls every 0.1 seconds until the manager exists and reports Scaleform initialized, then
	/// loads the movie into the image's texture. The loop has no limit, so it keeps polling as long
	/// as the manager never becomes ready.
	/// </summary>
	public static IEnumerator SetParams()
	{
		if( !isInitialized )
		{
			yield break;
		}

		// シェーダー表示タイミング調整でアルファが0になると、データ容量の大きなSWFを読み込んだフレームでムービーが表示されてしまうため暫定対応
		image.enabled = false;

		while( true )
		{
			if
			(
				swfCamera.GetSFManager() != null
				&&
				swfCamera.GetSFManager().IsSFInitialized()
			)
			{
				image.texture = swfCamera.LoadSwf( "Battle/direction.swf", new Color32( 255, 255, 255, 0 ), string.Empty, true, null );

				SwfMovie swfm = swfCamera.GetSwf();
				image.enabled = false;
				break;
			}
			else
			{
				yield return new WaitForSeconds( 0.1f );
			}
		}
	}

	/// <summary>
	/// Pauses the current movie before clearing it and drops the gate, so later calls return early
	/// until Initialize runs again.
	/// </summary>
	public static void Clear()
	{
		if( !isInitialized )
		{
			return;
		}

		if( swfCamera != null )
		{
			SwfMovie swfm = swfCamera.GetSwf();
			if( swfm != null )
			{
				swfm.SetPaused( true );
			}
		}
		swfCamera.ClearSwf();

		isInitialized = false;
	}
		
	/// <summary>
	/// Starts the "BattleGod" label and then, once per frame, plays each sound when its frame is
	/// reached. The sounds are timed against the frame count minus 158.
	/// </summary>
	public static IEnumerator PlayGod()
	{
		if( !isInitialized )
		{
			yield break;
		}

		if( image != null )
		{
			// Layout is applied before the image is shown.
			image.rectTransform.anchoredPosition = battleScaleformParamDic[ "BattleGod" ].position;
			image.rectTransform.localScale = battleScaleformParamDic[ "BattleGod" ].scale;

			image.enabled = true;

			// First waits for the movie to exist, then retries each frame until its root value is
			// available, jumps to the label and leaves the loop.
			while( swfCamera.GetSwf() == null )
			{
				yield return 0;
			}

			while( swfCamera.GetSwf() != null )
			{
				bool fff = false;
				SwfMovie swfm = swfCamera.GetSwf();

				swfm.SetPaused( false );

				if( fff == false )
				{
					Scaleform.Value v = swfm.GetValue();

					if( v != null )
					{
						v.GotoAndPlayFrame( "BattleGod" );
						fff = true;
						break;
					}
					else
					{
						yield return 0;
					}
				}
					
				yield return 0;
			}
		}
			
		// SE再生
		bool[] se_flag = new bool[ 7 ];

		while( true )
		{
			// Example: absolute frame 206 gives 48, which plays the charge sound, plus the death
			// sound if it has not played yet.
			int current_frame = GetCurrentFrame() - 158;

			// The tests use >= together with a flag, so a sound still plays exactly once if
			// polling skips its exact frame.
			if( current_frame >= 5 && !se_flag[ 0 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_death" );
				DebugEx.Log( "SE_BATTLE_GOD_DEATH" );
				se_flag[ 0 ] = true;
			}

			if( current_frame >= 48 && !se_flag[ 1 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_charge" );
				se_flag[ 1 ] = true;
				DebugEx.Log( "BATTLE_GOD_CHARGE" );
			}

			if( current_frame >= 100 && !se_flag[ 2 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_fire01" );
				se_flag[ 2 ] = true;
				DebugEx.Log( "BATTLE_GOD_FIRE01" );
			}

			if( current_frame >= 109 && !se_flag[ 3 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_fire02" );
				se_flag[ 3 ] = true;
				DebugEx.Log( "BATTLE_GOD_FIRE02" );
			}

			if( current_frame >= 139 && !se_flag[ 4 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_fire03" );
				se_flag[ 4 ] = true;
				DebugEx.Log( "BATTLE_GOD_FIRE03" );
			}

			if( current_frame >= 146 && !se_flag[ 5 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_exp" );
				se_flag[ 5 ] = true;
				DebugEx.Log( "BATTLE_GOD_EXP" );
			}

			if( current_frame >= 178 && !se_flag[ 6 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_text" );
				se_flag[ 6 ] = true;
				DebugEx.Log( "BATTLE_GOD_TEXT" );
			}

			// Relative frame 343 is absolute frame 501, after which the coroutine ends.
			if( current_frame >= 343 )
			{
				break;
			}

			yield return 0;
		}
	}

	// trap on/off flag-> speed mode winning animation
	public static IEnumerator PlayTrap( bool flag = false )
	{
		if( !isInitialized )
		{
			yield break;
		}

		if( image != null )
		{
			image.rectTransform.anchoredPosition = battleScaleformParamDic[ "BattleTrap" ].position;
			image.rectTransform.localScale = battleScaleformParamDic[ "BattleTrap" ].scale;
			
			image.enabled = true;

			while( swfCamera.GetSwf() == null )
			{
				yield return 0;
			}

			while( swfCamera.GetSwf() != null )
			{
				bool fff = false;
				SwfMovie swfm = swfCamera.GetSwf();

				swfm.SetPaused( false );

				if( fff == false )
				{
					Scaleform.Value v = swfm.GetValue();

					if( v != null )
					{
						if( flag )
						{
							v.GotoAndPlayFrame( "BattleTrapWin" );
						}
						else
						{
							v.GotoAndPlayFrame( "BattleTrap" );
						}
						fff = true;
						break;
					}
					else
					{
						yield return 0;
					}
				}

				yield return 0;
			}
		}

		// SE再生
		bool[] se_flag = new bool[ 7 ];

		while( true )
		{
			int current_frame = GetCurrentFrame();

			if( flag )
			{
				// Example: with the flag set, frame 696 becomes 32, which plays the charge sound,
				// plus the "on" sound if it has not played yet.
				current_frame -= 664;
			}

			if( current_frame >= 21 && !se_flag[ 0 ] )
			{
				BattleUtil.PlaySound( "se_battle_trap_on" );
				se_flag[ 0 ] = true;
			}

			if( current_frame >= 32 && !se_flag[ 1 ] )
			{
				BattleUtil.PlaySound( "se_battle_trap_charge" );
				se_flag[ 1 ] = true;
			}

			if( current_frame >= 59 && !se_flag[ 2 ] )
			{
				BattleUtil.PlaySound( "se_battle_trap_upward" );
				se_flag[ 2 ] = true;
			}

			if( current_frame >= 78 && !se_flag[ 3 ] )
			{
				BattleUtil.PlaySound( "se_battle_trap_extend" );
				se_flag[ 3 ] = true;
			}

			if( current_frame >= 123 && !se_flag[ 4 ] )
			{
				BattleUtil.PlaySound( "se_battle_trap_shield_01" );
				se_flag[ 4 ] = true;
			}

			if( current_frame >= 166 && !se_flag[ 5 ] )
			{
				BattleUtil.PlaySound( "se_battle_trap_shield_02" );
				se_flag[ 5 ] = true;
			}

			if( current_frame >= 190 && !se_flag[ 6 ] )
			{
				BattleUtil.PlaySound( "se_battle_god_text" );
				se_flag[ 6 ] = true;
			}

			// Ends at relative frame 350, which is later than the last sound at 190.
			if( current_frame >= 350 )
			{
				break;
			}

			yield return 0;
		}
	}

	/// <summary>
	/// Returns as soon as the label starts playing; stopping at the end frame is left to AutoStop.
	/// Layout is set both before the image is shown and again after the jump.
	/// </summary>
	public static IEnumerator Play( string label, bool autoStop = false )
	{
		if( !isInitialized )
		{
			yield break;
		}

		if( image != null )
		{
			image.rectTransform.anchoredPosition = battleScaleformParamDic[ label ].position;
			image.rectTransform.localScale = battleScaleformParamDic[ label ].scale;
			
			image.enabled = true;

			while( swfCamera.GetSwf() == null )
			{
				yield return 0;
			}

			while( swfCamera.GetSwf() != null )
			{
				bool fff = false;
				SwfMovie swfm = swfCamera.GetSwf();

				swfm.SetPaused( false );

				if( fff == false )
				{
					Scaleform.Value v = swfm.GetValue();

					if( v != null )
					{
						v.GotoAndPlayFrame( label );
						fff = true;
						break;
					}
					else
					{
						yield return 0;
					}
				}

				yield return 0;
			}
			image.rectTransform.anchoredPosition = battleScaleformParamDic[ label ].position;
			image.rectTransform.localScale = battleScaleformParamDic[ label ].scale;
		}
	}

	/// <summary>
	/// Pauses the movie and hides the image at the label's end frame, then yields true.
	/// </summary>
	public static IEnumerator AutoStop( string label )
	{
		if( !isInitialized )
		{
			yield break;
		}

		if( battleScaleformParamDic.ContainsKey( label ) )
		{
			int frame = battleScaleformParamDic[ label ].endframe;
			// int.MaxValue makes the skipped-frame test false on the first poll, so only an exact
			// match can stop the movie there.
			int lastFrame = int.MaxValue;

			while( true )
			{
				if( swfCamera != null && swfCamera.GetSwf() != null )
				{
					SwfMovie swfm = swfCamera.GetSwf();

					// Stops on the end frame, or when it was passed between two polls. The label
					// must be a table key or nothing is paused and only true is yielded.
					int currentFrame = swfm.GetCurrentFrame();
					// Example for "YouWin" (451): polls at 449 and then 453 pass the second test
					// and pause the movie.
					if( frame == currentFrame || ( lastFrame < frame && currentFrame > frame ) )
					{
						swfm.SetPaused( true );
						image.enabled = false;
						break;
					}
					lastFrame = currentFrame;
				}
				yield return 0;
			}
		}
		yield return true;
	}

	/// <summary>
	/// Looks the image up if it is not set yet, so it works before Initialize and ignores the gate.
	/// </summary>
	public static void SetDisplay( bool flag )
	{
		if( image == null )
		{
			image = GameObject.Find( "Scaleform/Swf" ).GetComponent<RawImage>();
		}

		image.enabled = flag;
	}

	/// <summary>
	/// Returns -1 when not initialized, and otherwise the loaded movie's current frame.
	/// </summary>
	public static int GetCurrentFrame()
	{
		if( !isInitialized )
		{
			return -1;
		}

		SwfMovie swfm = swfCamera.GetSwf();
		return swfm.GetCurrentFrame();
	}

	/// <summary>
	/// Reports paused when not initialized.
	/// </summary>
	public static bool IsPaused()
	{
		if( !isInitialized )
		{
			return true;
		}

		SwfMovie swfm = swfCamera.GetSwf();
		return swfm.IsPaused();
	}
}
