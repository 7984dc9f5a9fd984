/*
 * Wraps the USnd AudioManager behind task-driven start-up and label-based play, stop, pause and
 * volume calls. Initialize only queues work; each UpdateSystem call then drives the INITIALIZE
 * queue (audio start-up, loading setting tables and clips, then switching m_systemActive on) and,
 * once that queue is empty, runs the play-list reset and any delayed plays. Play, Stop,
 * StopCategory and SetVolume return false or do nothing until m_systemActive is set, and
 * m_playLavelList keeps a label from starting twice between two resets. Terminate removes every
 * clip the load added.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

using USnd;

using Garvetra.SwfcContra.SwfcUtility;

namespace Contra
{
	public class SoundEngine : LORBERIA.SystemBase
	{
		// private
		private readonly int TABLE_ID = 0;

		private PathFactory m_soundPath = null;

		// task
		private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager(10, 50);
		/// <summary>
		/// Queue ids; UpdateSystem runs the queues from UPDATE_PLAY_LABEL_LIST up to, not
		/// including, MAX_NUM in numeric order, so the play list is cleared before delayed plays
		/// fire on each update.
		/// </summary>
		enum TASK_TYPE : int
		{
			INITIALIZE = 0,
			UPDATE_PLAY_LABEL_LIST,
			PLAY,
			MAX_NUM
		}

		private bool m_systemActive = false;
		/// <summary>
		/// Set only when AudioManager fails to initialize; nothing here clears it again, Terminate
		/// included.
		/// </summary>
		private bool m_systemError = false;

		// vsl
		private List<string> m_audioClipList = new List<string>();

		/// <summary>
		/// Labels started since the last reset by Task_UpatePlayLabelList; PlaySound refuses any
		/// label already in this list.
		/// </summary>
		private List<string> m_playLavelList = new List<string>();

		private bool m_useAssetBundle = false;

		public SoundEngine()
		{
		}

		/// <summary>
		/// Queues start-up work and returns true; returns false without queuing when the engine is
		/// already active.
		/// </summary>
		public bool Initialize(AssetBundle assetBundle = null)
		{
			if(m_systemActive) return false;

			// In standalone mode AudioManager is shut down here before Task_AudioInit starts it
			// again.
			if( SwfcApplication.IsContraStandalone ) {
				AudioManager.Terminate();
			}


			m_soundPath = new PathFactory( "AssetBundle/Sound" );

			if( assetBundle != null ) {
				m_useAssetBundle = true;
			}

			// Added in this order so audio is up before tables and clips load, and m_systemActive
			// turns on only after both; a failed Task_AudioInit empties the queues so the later
			// two never run.
			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task( Task_AudioInit ), null);
			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task( Task_ResourceLoadAll ), null);
			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task( Task_SystemActive ), null);
			// Lives in its own queue and stays there because it returns false, clearing the play
			// list on every update after start-up.
			m_taskManager.Add( (int)TASK_TYPE.UPDATE_PLAY_LABEL_LIST, new LORBERIA.TaskManager.Task( Task_UpatePlayLabelList ), null);


			return true;
		}

		/// <summary>
		/// Returns false if start-up has not finished; pending tasks, queued delayed plays
		/// included, are dropped before the clips are removed.
		/// </summary>
		public bool Terminate()
		{
			if(!m_systemActive) return false;
			m_taskManager.RemoveAll();

			// m_audioClipList holds each clip name added during loading once, so each clip is
			// removed exactly once.
			for(int i=0; i<m_audioClipList.Count; ++i) {
				AudioManager.RemoveAudioClip( m_audioClipList[i] );
			}
			m_audioClipList.Clear();
			m_playLavelList.Clear();
			m_systemActive = false;


			if( SwfcApplication.IsContraStandalone ) {
				AudioManager.Terminate();
			}

			return true;
		}

		public void UpdateSystem()
		{
			// While any start-up task remains only that queue runs; play-list resets and delayed
			// plays wait until start-up is done.
			if(!m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE))
			{
				m_taskManager.Execute((int)TASK_TYPE.INITIALIZE, true);
				return;//タスクが残っていれば、初期化関数以下を以下を実行しない
			}

			const int LOOP_MAX_NUM = ((int)TASK_TYPE.MAX_NUM);
			for(int loopNum=((int)TASK_TYPE.UPDATE_PLAY_LABEL_LIST); loopNum<LOOP_MAX_NUM; ++loopNum)
			{
				m_taskManager.Execute(loopNum, true);
			}
		}

		/// <summary>
		/// delayTime is in seconds and fadeInTime in milliseconds. A zero delay plays at once and
		/// returns PlaySound's result; any other delay queues a task and returns true whether or
		/// not the later play works.
		/// </summary>
		public bool Play(string label, float delayTime = 0.0f, int fadeInTime = -1)
		{
			if(LORBERIA.Math2D.IsFlaotEqual(delayTime, 0.0f))
			{//遅延なし
				return PlaySound( label, fadeInTime );
			}
			//遅延あり

			m_taskManager.Add(
				(int)TASK_TYPE.PLAY,
				new LORBERIA.TaskManager.Task(Task_PlaySound),
				new SoundPlayData(label, delayTime, fadeInTime) );

			return true;
		}

		public bool OnPause(string label, int fadeOutTime=0)
		{
			// Milliseconds become seconds, e.g. 500 gives 0.5; unlike Stop, OnPause and OffPause
			// do not check m_systemActive.
			AudioManager.OnPauseLabel( label, fadeOutTime/1000.0f );

			return true;
		}

		public bool OffPause(string label, int fadeInTime=0)
		{
			AudioManager.OffPauseLabel( label, fadeInTime/1000.0f );

			return true;
		}

		// fadeTime[ms]
		public bool Stop(string label, int fadeOutTime = -1)
		{
			if((label == null) ||
			   (label.Equals(SoundDefine.LabelString.NON))) return false;
			if(!m_systemActive) return false;

			AudioManager.StopLabel( label, fadeOutTime/1000.0f );

			return true;
		}

		public bool StopCategory(SoundDefine.Category category, int fadeOutTime = -1)
		{
			if(!m_systemActive) return false;

			// Each member maps to a string of the same name; a value outside the enum keeps the
			// "BGM" default.
			string categoryName = "BGM";
			switch(category)
			{
				case SoundDefine.Category.BGM:
					categoryName = "BGM";
					break;

				case SoundDefine.Category.SE_UI:
					categoryName = "SE_UI";
					break;

				case SoundDefine.Category.SE_ACT:
					categoryName = "SE_ACT";
					break;

				case SoundDefine.Category.SE_DUCK:
					categoryName = "SE_DUCK";
					break;

				case SoundDefine.Category.Category_Max:
					categoryName = "Category_Max";
					break;
			}

			AudioManager.StopCategory( categoryName, fadeOutTime/1000.0f );
			return true;
		}

		// int vol( 0 ～ 100 )
		public void SetVolume(int vol)
		{
			if(!m_systemActive) return;

			// vol 0 to 100 becomes 0.0 to 1.0, e.g. 75 gives 0.75, and the same level goes to
			// every master name AudioManager lists.
			string[] masterNameList = AudioManager.GetMasterNameList();
			foreach( var masterName in masterNameList ) {
				AudioManager.SetMasterVolume( masterName, vol/100.0f );
			}
		}

		public void SetCategoryVolume(SoundDefine.Category category, int vol)
		{
			// Same name mapping as StopCategory, but with no active check, so the call reaches
			// AudioManager even during start-up.
			string categoryName = "BGM";
			switch(category)
			{
				case SoundDefine.Category.BGM:
					categoryName = "BGM";
					break;

				case SoundDefine.Category.SE_UI:
					categoryName = "SE_UI";
					break;

				case SoundDefine.Category.SE_ACT:
					categoryName = "SE_ACT";
					break;

				case SoundDefine.Category.SE_DUCK:
					categoryName = "SE_DUCK";
					break;

				case SoundDefine.Category.Category_Max:
					categoryName = "Category_Max";
					break;
			}

			AudioManager.SetCategoryVolume( categoryName, vol/100.0f );
		}

		// int vol( 0 ～ 100 )
		public void SetSEVolume(int vol)
		{
			// Goes through the engine singleton's SoundEngine rather than this instance, setting
			// all three SE categories to the same level.
			ContraGameEngine.GetInstance().GetSoundEngine().SetCategoryVolume( SoundDefine.Category.SE_UI, vol );
			ContraGameEngine.GetInstance().GetSoundEngine().SetCategoryVolume( SoundDefine.Category.SE_ACT, vol );
			ContraGameEngine.GetInstance().GetSoundEngine().SetCategoryVolume( SoundDefine.Category.SE_DUCK, vol );
		}

		public void SetBGMVolume(int vol)
		{
			ContraGameEngine.GetInstance().GetSoundEngine().SetCategoryVolume( SoundDefine.Category.BGM, vol );
		}

		public void Suspend()
		{
			if(!m_systemActive) return;
		}

		public void Resume()
		{
			if(!m_systemActive) return;
		}

		public bool IsSystemActive()
		{
			return m_systemActive;
		}

		public bool IsSystemError()
		{
			return m_systemError;
		}

		//
		// 内部関数
		//

		// 楽曲を再生する
		protected bool PlaySound(string label, int fadeInTime = -1)
		{
			if((label == null) ||
			   (label.Equals(SoundDefine.LabelString.NON))) return false;

			if(!m_systemActive) return false;


			// 既に再生しようとしているかどうか
			if(0 <= m_playLavelList.IndexOf(label))
			{
				return false;
			}

			m_playLavelList.Add(label);

			// Success is judged by FindLabel after the call, not by result, which is only logged.
			var result = AudioManager.PlayOption( label, AudioDefine.VOLUME_MAX, fadeInTime/1000.0f );
			if( !AudioManager.FindLabel( label ) )
			{
				// ポーズ中は再生に失敗することが多いので、
				// ポーズ中の場合ログに残さないようにする
				if( ContraGameEngine.GetInstance().IsPause() )
				{
					return false;
				}

				Debug.LogError("AudioPlay NotFound = " + label + ", result=" + result);
				return false;
			}


			return true;
		}

		private bool Task_AudioInit(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// nExecNum counts runs of this task, so 1 is its first run; only standalone mode
			// starts AudioManager here.
			if( nExecNum == 1 ) {
				if( SwfcApplication.IsContraStandalone ) {
					AudioManager.Initialize();
				}
			}

			// Success stops anything already playing; failure flags the error and empties every
			// queue, so Task_SystemActive never runs and the engine stays inactive. Either way the
			// task ends after one run.
			if( AudioManager.IsInitialized() )
			{//初期化完了
				AudioManager.StopAll( 0.0f );
			}
			else
			{//失敗
				m_systemError = true;
				m_taskManager.RemoveAll();
				Debug.LogError("SoundEngine Initialize Failed");
			}

			return true;
		}

		private bool Task_ResourceLoadAll(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Loading happens only on the first run, and the task ends right after it.
			if(nExecNum == 1)
			{
				var resourceManager = ContraGameEngine.GetCommonWork().GameEngine.GetResourceManager();

				// VSLファイルのロード
				byte[] data = (resourceManager.Load( m_soundPath.GetPath( string.Empty, "MasterSettings" ) ) as TextAsset).bytes;
				AudioManager.LoadBinaryTable( data, TABLE_ID );

				// カテゴリの初期データのロード
				data = (resourceManager.Load( m_soundPath.GetPath( string.Empty, "CategorySettings" ) ) as TextAsset).bytes;
				AudioManager.LoadBinaryTable( data, TABLE_ID );

				// ラベルの初期データのロード
				data = (resourceManager.Load( m_soundPath.GetPath( string.Empty, "LabelSettings" ) ) as TextAsset).bytes;
				AudioManager.LoadBinaryTable( data, TABLE_ID );

				// クリップの初期データのロード
				using( var sr = new StringReader( (resourceManager.Load( m_soundPath.GetPath( string.Empty, "AudioClips" ) ) as TextAsset).text ) ) {
					// AudioClips is text with one clip name per line, read to the end.
					while( sr.Peek() > -1 ) {
						var clipName = sr.ReadLine();

						// 複数のラベルでひとつのクリップを使う場合があるため、ダブる可能性がある
						if( !m_audioClipList.Contains( clipName ) ) {
							// Recording the name here is also what lets Terminate remove the clip
							// later.
							m_audioClipList.Add( clipName );
							AudioManager.AddAudioClip( resourceManager.Load( m_soundPath.GetPath( string.Empty, clipName ) ) as AudioClip );
						}
					}
				}

				// クリップのラベルへのバインド
				AudioManager.SetAudioClipToLabelAll();
			}

			return true;
		}

		private bool Task_SystemActive(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			m_systemActive = true;

			return true;
		}

		private bool Task_UpatePlayLabelList(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Returning false keeps this task queued, as Task_PlaySound does while waiting, so the
			// list clears on every update.
			m_playLavelList.Clear();
			return false;
		}

		/// <summary>
		/// Field defaults are always overwritten by the constructor's arguments.
		/// </summary>
		private class SoundPlayData
		{
			public string label = string.Empty;
			public float delayTime = 0.0f;
			public int fadeInTime =  AudioDefine.DEFAULT_FADE;

			public SoundPlayData(string labelName, float delay, int fade)
			{
				label = labelName;
				delayTime = delay;
				fadeInTime = fade;
			}
		}


		private bool Task_PlaySound(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// A missing or wrong parameter returns true, ending the task without playing.
			if((tParam == null) || !(tParam is SoundPlayData)) { return true; }//パラメータなし

			var tD = ((SoundPlayData)tParam);

			// Until fExecSec reaches delayTime the task returns false and stays queued; with
			// delayTime 1.5 it plays on the first run at 1.5 or more.
			if(fExecSec < tD.delayTime) { return false; }//遅延中

			// The play result is ignored, so a refused or failed play still ends the task.
			PlaySound( tD.label, tD.fadeInTime );

			return true;
		}
	}
}
