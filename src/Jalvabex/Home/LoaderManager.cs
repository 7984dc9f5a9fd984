/*
 * Shows asset-bundle download progress while the InitCheck.Check coroutine started in Start runs,
 * then leaves the loading screen once. Each Update frame reads InitCheck's static counters to draw
 * a count indicator, a percentage and a bar, and keeps one log entry for the latest count. After
 * InitCheck reports FINISHED, Update steps a small sound-loading state machine. When both are
 * finished, it restores the sleep timeout and either loads the scene named in
 * Controller.SceneParams or starts login authorization.
 */
using UnityEngine;
using System.Collections;
using System.Net.Security;
using UnityEngine.UI;
using JALVABEX.App;
using JALVABEX.AssetBundle;
using JALVABEX.Core;
using JALVABEX.Login;
using JALVABEX.Maintenance;
using JALVABEX.Util;
using MiniJSON;
using System.Collections.Generic;

using System;
using JALVABEX.Singleton;
using JALVABEX.Contents;

namespace JALVABEX.Home
{
	public class LoaderManager : SingletonBase<LoaderManager>
	{
		public GameObject GameObjectDebug = null;
		public Text TextTotalNum = null;
		public Text TextDownloadedNum = null;
		public Text TextFileName = null;
		public Text TextProgress = null;
		public Text TextIndicatorNum = null;
		public Text TextSubIndicatorNum = null;
		
		
		public RectTransform RectTransformProgress = null;
		
		/// <summary>
		/// Bar widths at 0% and at 100%; Update interpolates linearly between them.
		/// </summary>
		public float ProgressInitialNum = 80;
		public float ProgressFinalNum = 320;
		
		private bool isMoveScene;
		private int totalNum = 0;
		private int downloadedNum = 0;
		private string fileName = "";
		private float progress = 0;

		/// <summary>
		/// Seconds since this loader started; lastDownloadedNum and lastDownloadTime, formatted
		/// with logFormat, rebuild the exact text of the current log entry so it can be removed.
		/// </summary>
		private float downloadTime = 0;
		private int lastDownloadedNum = 0;
		private float lastDownloadTime = 0;

		enum soundState : int 
		{
			WAITING = 0, // 開始前
			LOADING = 1, // ロード中
			FINISHED = 2, //ロード完了
		}

		private soundState currentSoundState = soundState.WAITING;
		/// <summary>
		/// Sound initialization enumerator, advanced by hand with one MoveNext per frame in Update
		/// rather than through StartCoroutine.
		/// </summary>
		private IEnumerator soundLoad = null;
		private string logFormat = "Loader Num:{0} Time:{1}sec";
		private string indicatorText = string.Empty;
		// Use this for initialization
		void Start ()
		{
			if(DNSound.GetSystemStatus() == 2)
			{
				DNSound.StopAll();
			}

			AssetBundleManager.ResetAllRequest();
			StartCoroutine(InitCheck.Check());
				
			GameObjectDebug.SetActive(isDebugMode ());

			RectTransformProgress.sizeDelta = new Vector2(ProgressInitialNum, RectTransformProgress.rect.height);
			this.indicatorText = Localization.GetValue("UNITY_CLIENT_LOADING");
			// Keeps the device awake during the download; Update restores it on transition and
			// OnDestroy restores it on teardown.
			UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

			// The first entry reads Num:0 Time:0; Update removes it by the same formatted string
			// when the count first changes.
			LogManager.AddLog(global::LogManager.LogType.SYSTEM, string.Format(this.logFormat , this.lastDownloadedNum, (int)this.lastDownloadTime));
			
			Controller.OnBackPressed += () => {};
		}
		
		void Update () {
			this.downloadTime += Time.deltaTime;
			var currentProgress = 0f;
			var intProgress = (int)InitCheck.AbDownloadProgress;
			var abTotalNum = InitCheck.AbTotalNum;
			var abDownloadedNum = InitCheck.AbDownloadedNum;
			
			//　メインの数字だけ特別対応
			if(abDownloadedNum > abTotalNum)
			{
				// Clamps the shown count so it never passes the total: 21 of 20 shows 20/20 and a
				// full bar. The debug panel still shows the raw count.
				abDownloadedNum = abTotalNum;
			}
			
			if(abDownloadedNum != this.lastDownloadedNum)
			{
				LogManager.RemoveLog(global::LogManager.LogType.SYSTEM, string.Format(this.logFormat , this.lastDownloadedNum, (int)this.lastDownloadTime));
				this.lastDownloadedNum = abDownloadedNum;
				this.lastDownloadTime = downloadTime;


				// No entry is added once the count reaches the total, so no loader entry is left
				// when downloads finish.
				if(abDownloadedNum != abTotalNum)
				{
					LogManager.AddLog(global::LogManager.LogType.SYSTEM, string.Format(this.logFormat , this.lastDownloadedNum, (int)this.lastDownloadTime));
				}

			}
			
			if(abTotalNum != 0)
			{
				// Integer division truncates: 7 of 20 gives 700/20 = 35, so the bar is (320 - 80)
				// * 0.35 + 80 = 164 wide with the default widths. Until the total is nonzero, the
				// localized loading text and the initial width stay.
				currentProgress = ((abDownloadedNum*100)/abTotalNum);
				this.indicatorText = abDownloadedNum.ToString() + "/" + abTotalNum.ToString();

			}
			
			this.TextIndicatorNum.text = this.indicatorText;
			// The percentage comes from AbDownloadProgress, not from the counts, so it can differ
			// from the bar.
			this.TextSubIndicatorNum.text = intProgress.ToString() + "%";
			
			if (RectTransformProgress != null) {
				RectTransformProgress.sizeDelta = new Vector2 (((ProgressFinalNum - ProgressInitialNum) * (currentProgress/ 100f)) + ProgressInitialNum, RectTransformProgress.rect.height);
				
			}

			if (isDebugMode ()) {
				if (fileName != InitCheck.AbDownloadFileName) {
					fileName = InitCheck.AbDownloadFileName;
					TextFileName.text = fileName;
				}
				if (progress != intProgress) {
					progress = intProgress;
					TextProgress.text = progress.ToString();
				}
				if (totalNum != InitCheck.AbTotalNum) {
					totalNum = InitCheck.AbTotalNum;
					TextTotalNum.text = totalNum.ToString();
				}
				if (downloadedNum != InitCheck.AbDownloadedNum) {
					downloadedNum = InitCheck.AbDownloadedNum;
					TextDownloadedNum.text = downloadedNum.ToString();
				}
			}

			// Sound loading waits for checking to finish; if no sound table must be added, the
			// state goes straight to FINISHED.
			if (InitCheck.CheckState == InitCheck.InitCheckState.FINISHED && currentSoundState == soundState.WAITING) {
                if (InitCheck.NeedSoundAddTable)
                {
					currentSoundState = soundState.LOADING;
                    Debug.Log("Init sound system.");

					LogManager.AddLog(global::LogManager.LogType.SYSTEM, "Loader sound init");
					this.soundLoad = SoundAssetBundleManager.InitSound ();
				}
				else
                {
                    currentSoundState = soundState.FINISHED;
				}
			}

			// When MoveNext returns false, the enumerator is done and the sound settings are
			// applied.
			if (InitCheck.CheckState == InitCheck.InitCheckState.FINISHED && currentSoundState == soundState.LOADING && !this.soundLoad.MoveNext()) {
				SoundAssetBundleManager.SetSoundSetting ();
				this.currentSoundState = soundState.FINISHED;			
				LogManager.RemoveLog(global::LogManager.LogType.SYSTEM, "Loader sound init");
			}

			// すべての通信完了
			if (InitCheck.CheckState == InitCheck.InitCheckState.FINISHED && currentSoundState == soundState.FINISHED && !isMoveScene) {
				UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;

				if (Controller.SceneParams != null && Controller.SceneParams.ContainsKey("scene"))
				{
					Controller.LoadScene((string)Controller.SceneParams["scene"], null, true, false);
				}
				else
				{
					// Login authorization receives Controller's MonoBehaviour when available,
					// otherwise this loader.
					MonoBehaviour behaviour = Controller.IsAvailable ? Controller.MonoBehaviour : this;
					LoginAuthorize.Execute(behaviour, false);
				}
				isMoveScene = true;
			}
		}
		
		private bool isDebugMode ()
        {
			return "d".StartsWith("d") && UnityEngine.Debug.isDebugBuild;
        }

		void OnDestroy()
		{
			UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
		}

	}
}
