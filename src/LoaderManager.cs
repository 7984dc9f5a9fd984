/*
 * Shows asset download progress while InitCheck.Check runs as a coroutine, then leaves this scene
 * exactly once when the check and sound setup are both done. Start resets audio and bundle
 * requests, starts the check, and puts the bar at its initial width. Update reads InitCheck's
 * static counters every frame to draw the count, percent and bar, and to keep one log entry of the
 * latest count. After the check finishes, Update steps sound initialisation through a small state
 * machine. It then loads the scene named in BaseSystem.SceneParams, or starts LoginAuthorize when
 * no scene is given.
 */
using UnityEngine;
using MiniJSON;
using System;
using System.Collections.Generic;
using UI;
using WWWKit;

public class LoaderManager : SingletonBase<LoaderManager> 
{
	public GameObject	GameObjectDebug;
	public UnityEngine.UI.Text		TextTotalNum;
	public UnityEngine.UI.Text		TextDownloadedNum;
	public UnityEngine.UI.Text		TextFileName;
	public UnityEngine.UI.Text		TextProgress;
	public UnityEngine.UI.Text		TextIndicatorNum;
	public UnityEngine.UI.Text		TextSubIndicatorNum;
	public RectTransform RectTransformProgress;
	/// <summary>
	/// Bar widths at 0% and 100%; Update interpolates linearly between these two values.
	/// </summary>
	public float ProgressInitialNum = 80.0f;
	public float ProgressFinalNum	= 320.0f;
	
	/// <summary>
	/// Set once the scene change or login has started, so later frames do not repeat it.
	/// </summary>
	private bool isMoveScene;
	
	private int	totalNum;
	private int	downloadedNum;
	private string fileName;
	private float progress;
	
	private float downloadTime;
	private float lastDownloadTime;
	/// <summary>
	/// Count and elapsed time of the log entry that is currently written, kept so the identical
	/// string can be rebuilt and passed to RemoveLog.
	/// </summary>
	private int	  lastDownloadedNum = 0;
	private string logFormat = "Loader Num:{0} Time:{1}sec";

	private string indicatorText = string.Empty;

	private enum soundState
	{
		WAITING = 0,
		LOADING,
		FINISHED
	}
	/// <summary>
	/// Goes from WAITING to LOADING or FINISHED, and from LOADING to FINISHED; it never goes back.
	/// </summary>
	private soundState currentSoundState = soundState.WAITING;
	private System.Collections.IEnumerator soundLoad;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () 
	{
		if (DNSound.GetSystemStatus() == 2){
			DNSound.StopAll(-1);
		}
		AssetBundleManager.ResetAllRequest();
		
		StartCoroutine( InitCheck.Check() );
		
		GameObjectDebug.SetActive( this.isDebugMode() );

		// 初期化
		RectTransformProgress.sizeDelta = new Vector2(ProgressInitialNum, RectTransformProgress.rect.height);

		// Shown until InitCheck reports a nonzero total, after which Update overwrites it with a
		// "done/total" count.
		indicatorText = Localization.GetValue( "UNITY_CLIENT_LOADING", false, "Undefined" );
		// Writes the first entry with count 0 and time 0, which Update later removes using the
		// same values.
		LogFile.AddLog(LogFile.LOG_TYPE.ASSET_DOWNLOAD, string.Format(logFormat, lastDownloadedNum, (int)lastDownloadTime));
	}	
	
	void Update() 
	{
		downloadTime += Time.deltaTime;

		float	DownloadProgress		= 0.0f ;
		int		DownloadedProgress	= (int)InitCheck.AbDownloadProgress;
		int		TotalNum			= InitCheck.AbTotalNum;
		int		DownloadedNum		= InitCheck.AbDownloadedNum;
		// Clamped so the count text and the bar never go past 100%.
		if (DownloadedNum > TotalNum)
			DownloadedNum = TotalNum;

		// Replaces the old log entry with one for the new count, so at most one entry exists at a
		// time. No new entry is added once the count reaches the total.
		if (DownloadedNum != lastDownloadedNum)
		{
			LogFile.RemoveLog(LogFile.LOG_TYPE.ASSET_DOWNLOAD, string.Format(logFormat, lastDownloadedNum, (int)lastDownloadTime));
			lastDownloadedNum = DownloadedNum;
			lastDownloadTime = downloadTime;
			if (DownloadedNum != TotalNum)
				LogFile.AddLog(LogFile.LOG_TYPE.ASSET_DOWNLOAD, string.Format(logFormat, lastDownloadedNum, (int)lastDownloadTime));
		}

		if (TotalNum != 0)
		{
			// Integer arithmetic truncates the result. For example, 3 of 8 gives 300/8 = 37, so
			// the bar is (320-80)*0.37+80 = 168.8 wide with the default widths.
			DownloadProgress = DownloadedNum * 100 / TotalNum ;
			indicatorText = DownloadedNum.ToString() + "/" + TotalNum.ToString();
		}

		TextIndicatorNum.text = indicatorText;
		// This percentage comes from InitCheck.AbDownloadProgress, not from the file count used
		// for the bar.
		TextSubIndicatorNum.text = DownloadedProgress.ToString() + "%";

		if( RectTransformProgress != null )
		{
			RectTransformProgress.sizeDelta = new Vector2( ( ProgressFinalNum - ProgressInitialNum ) * ( DownloadProgress / 100.0f) + ProgressInitialNum, RectTransformProgress.rect.height);
		}

		if( this.isDebugMode() ){
			//Log
			if(this.fileName != InitCheck.AbDownloadFileName){
				this.fileName = InitCheck.AbDownloadFileName;
				TextFileName.text = fileName;
			}
			
			if(this.progress != DownloadedProgress){
				this.progress = DownloadedProgress;
				TextProgress.text = progress.ToString();
			}
			
			if(this.totalNum != InitCheck.AbTotalNum){
				this.totalNum = InitCheck.AbTotalNum;
				TextTotalNum.text = totalNum.ToString();
			}
			
			if(this.downloadedNum != InitCheck.AbDownloadedNum){
				this.downloadedNum = InitCheck.AbDownloadedNum;
				TextDownloadedNum.text = downloadedNum.ToString();
			}
		}
		// Chooses only once, on the first frame after the check finishes, whether sound tables
		// must be loaded.
		if (InitCheck.CheckState == InitCheck.InitCheckState.FINISHED && currentSoundState == soundState.WAITING)
		{
			if (InitCheck.NeedSoundAddTable)
			{
				currentSoundState = soundState.LOADING;
				DebugEx.Log("Init sound system.");
				LogFile.AddLog(LogFile.LOG_TYPE.ASSET_DOWNLOAD, "Loader sound init");
				soundLoad = SoundAssetBundleManager.InitSound();
			}
			else
			{
				currentSoundState = soundState.FINISHED;
			}
		}
		if (InitCheck.CheckState == InitCheck.InitCheckState.FINISHED && currentSoundState == soundState.LOADING)
		{
			// The enumerator is advanced by hand, one step per frame, rather than run with
			// StartCoroutine. Sound settings are applied only after it is exhausted.
			if (!soundLoad.MoveNext())
			{
				SoundAssetBundleManager.SetSoundSetting();
				currentSoundState = soundState.FINISHED;
				LogFile.RemoveLog(LogFile.LOG_TYPE.ASSET_DOWNLOAD, "Loader sound init");
			}
		}
		
		if(InitCheck.CheckState == InitCheck.InitCheckState.FINISHED && currentSoundState == soundState.FINISHED && !isMoveScene){
			// A "scene" entry in the scene parameters skips login and goes straight to that scene.
			if (BaseSystem.SceneParams != null && BaseSystem.SceneParams.ContainsKey ("scene")) {
				BaseSystem.LoadScene((string)BaseSystem.SceneParams["scene"]);
			}
			else {
				// Uses BaseSystem's MonoBehaviour when it is available, so the login request does
				// not depend on this loader object.
				MonoBehaviour mb = BaseSystem.IsAvailable ? BaseSystem.MonoBehaviour : this;
				Login.LoginAuthorize.Execute(mb);
			}
			isMoveScene = true;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is debug mode.
	/// </summary>
	/// <returns><c>true</c> if this instance is debug mode; otherwise, <c>false</c>.</returns>
	private bool isDebugMode(){
		return "c".StartsWith("d") && Debug.isDebugBuild;
	}
}
