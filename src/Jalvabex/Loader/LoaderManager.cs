/*
 * Drives the startup loading screen. Stored credentials decide whether the logo or the news panel
 * shows. Caches are cleared when the last recorded version is old, and then the asset download
 * check starts. Each frame, the check's counts become a smoothed percentage and bar width. Once
 * the check finishes and any sound table is loaded, the completion event fires once and the sleep
 * setting is later restored. A single instance is kept in a static field set in Awake and cleared
 * in OnDestroy.
 */
namespace Jalvabex.Loader
{
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.Events;
  using UnityEngine.SceneManagement;
  using UnityEngine.UI;
  using USnd;
  using Jalvabex.AssetBundles;
  using Jalvabex.Controllers;
  using Jalvabex.News;
  using Jalvabex.Core;
  using Jalvabex.Localizations;
  using Jalvabex.Login;

  [DisallowMultipleComponent]
  [RequireComponent(typeof (NewsManager))]
  public class LoaderManager : MonoBehaviour
  {
    private enum SoundState
    {
      Waiting,
      Loading,
      Finished,
    }
    
    /// <summary>
    /// Bar widths in pixels at 0% and 100%. Update interpolates between them, so at 50% the width
    /// is (320 - 80) * 0.5 + 80 = 200.
    /// </summary>
    [SerializeField]
    private float progressInitialNum = 80;
    [SerializeField]
    private float progressFinalNum = 320;

    [SerializeField]
    private Text textIndicatorNum = null;
    [SerializeField]
    private Button buttonNext = null;
    [SerializeField]
    private GameObject gameObjectLogo = null;
    [SerializeField]
    private GameObject gameObjectNews = null;
    [SerializeField]
    private RectTransform rectTransformProgress = null;
    [SerializeField]
    private UnityEvent onCompleted = null;

    /// <summary>
    /// Set once the completion invokes are scheduled, so later frames do not schedule them again.
    /// </summary>
    private bool isMoveScene = false;
    private bool isCacheClear = false;
    private float progress;
    private string loading;
    /// <summary>
    /// When the download check finishes, moves from Waiting to Loading or straight to Finished. It
    /// moves from Loading to Finished once the audio module is usable.
    /// </summary>
    private SoundState currentSoundState = SoundState.Waiting;

    private Dictionary<string, string> queries = new Dictionary<string, string>();    
    private NewsManager newsManager = null;
    
    private void Awake()
    {
      // A second loader destroys its own GameObject and skips setup, leaving the first instance in
      // charge.
      if (instance != null)
      {
        Destroy(gameObject);
        return;
      }

      instance = this;
      
      // Goes to the scene named in the scene parameters if one was passed. Otherwise it runs login
      // authorization with its default done action.
      buttonNext.onClick.AddListener(() =>
      {
        if (Controller.SceneParams != null && Controller.SceneParams.ContainsKey("scene"))
        {
          Controller.LoadScene((string) Controller.SceneParams["scene"]);
        }
        else
        {
          LoginAuthorize.GetInstance<LoginAuthorize>().Execute(LoginAuthorize.DoDefaultDoneAction);
        }
      });

      newsManager = GetComponent<NewsManager>();

      gameObjectLogo.SetActive(false);
      gameObjectNews.SetActive(false);
    }
    
    private IEnumerator Start()
    {
      // Flags a cache clear when the last recorded version is older than this one. It must be read
      // before UpdateLastVersion overwrites it.
      if (SystemData.LastVersion < new System.Version(5, 2, 0))
      {
        isCacheClear = true;
      }

      SystemData.UpdateLastVersion();

      Controller.SetContentArea();
      
      string userID = SystemData.GetUserId();
      string userToken = SystemData.GetUserToken();

      // An empty ID or token, or either one equal to "__NULL_STRING__", counts as logged out, so
      // the logo shows instead of the news panel.
      bool isLoggedOut = string.IsNullOrEmpty(userID) || string.IsNullOrEmpty(userToken) || userID == "__NULL_STRING__" || userToken == "__NULL_STRING__";
      gameObjectLogo.SetActive(isLoggedOut);
      gameObjectNews.SetActive(!isLoggedOut);

      AudioManager.StopAll(-1);
      AssetBundleManager.ReleaseAll();

      rectTransformProgress.sizeDelta = new Vector2(progressInitialNum, rectTransformProgress.rect.height);
      // Keeps the screen awake while loading. The system setting comes back 30 seconds after
      // completion, or when this loader is destroyed.
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
      
      Controller.OnBackPressed += () => { };
      loading = LocalizationManager.Instance.GetValue("UNITY_CLIENT_LOADING");
      textIndicatorNum.text = loading;
      
      // ネットワーク未接続時のエラー表示処理
      newsManager.OnErrorWithLoadingElement.AddListener(() =>
      {
        var alertDialog = Apps.AlertDialog.Create();
        alertDialog.Title = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR");
        alertDialog.Detail = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_SIMPLE");
        alertDialog.PositiveButtonSettings = new Apps.AlertDialog.ButtonSettings(true, Localization.StringConsts.OK);
        alertDialog.NegativeButtonSettings =
        alertDialog.NeutralButtonSettings = new Apps.AlertDialog.ButtonSettings(false);
        alertDialog.Show();
        return;
      });
      
      // Waits one frame before the news is processed.
      yield return null;
      
      newsManager.Process();

      // キャッシュ削除後の初回起動時
      if (isCacheClear)
      {
        Controller.StartProcessing();

        yield return StartCoroutine(AudioHelper.BootOrRebootAudioModule());
        InitCheck.DeleteLocalData();
        yield return StartCoroutine(AssetBundleManager.Clear());

        Controller.EndProcessing();

        isCacheClear = false;
      }

      // The download check starts after any cache clear, so the clear cannot delete what it saves.
      StartCoroutine(InitCheck.Check());
    }

    private void Update()
    {
      // While the cache clear runs, the progress text and bar are left untouched.
      if (isCacheClear)
      {
        return;
      }

      int total = InitCheck.AbTotalNum;
      int downloaded = InitCheck.AbDownloadedNum;
      if (downloaded > total)
        downloaded = total;
      // Integer division truncates: 3 of 8 bundles gives 300 / 8 = 37, not 37.5. With no total,
      // the target is 0.
      float percent = total > 0 ? downloaded * 100 / total : 0f;
      // Each frame moves the shown value part of the way toward the target, scaled by unscaled
      // frame time, so the number eases rather than jumps.
      progress = Mathf.Lerp(progress, percent, Time.unscaledDeltaTime);
      textIndicatorNum.text = total > 0 ? string.Format("{0}: {1}%", loading, progress.ToString("F1")) : loading;
      if (rectTransformProgress != null)
        rectTransformProgress.sizeDelta = new Vector2((progressFinalNum - progressInitialNum) * (progress / 100f) + progressInitialNum, rectTransformProgress.rect.height);
      if (InitCheck.CheckState == InitCheck.InitCheckState.FINISHED)
      {
        if (currentSoundState == SoundState.Waiting)
        {
          // Audio is rebooted only when the check reports a sound table to add. The state then
          // waits in Loading until the module is usable and the master volume has been applied.
          if (InitCheck.NeedSoundAddTable)
          {
            currentSoundState = SoundState.Loading;

            StartCoroutine(AudioHelper.BootOrRebootAudioModule());
          }
          else
          {
            currentSoundState = SoundState.Finished;
          }
        }

        if (currentSoundState == SoundState.Loading && AudioHelper.CanUseAudioModule)
        {
          AudioHelper.ApplyMasterVolumeFromSystemData();

          currentSoundState = SoundState.Finished;
        }

        if (currentSoundState == SoundState.Finished && !isMoveScene)
        {
          // Completion fires after 1 second; the sleep setting is restored after 30 seconds.
          Invoke(nameof(setScreenSleepTimeOutSystemSetting), 30f);
          Invoke(nameof(invokeOnCompleted), 1f);
          isMoveScene = true;
        }
      }
    }
    
    /// <summary>
    /// こちらでスリープ状態を制御します。
    /// バックグラウンド時にスリープ状態になると、Androidは通信処理が遅延し、
    /// iOSはゲームを強制終了します。
    /// </summary>
    private void setScreenSleepTimeOutSystemSetting()
    {
      Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    private void invokeOnCompleted()
    {
      onCompleted.Invoke();
    }

    private void OnDestroy()
    {
      // Only the registered instance restores the sleep setting and clears the static reference; a
      // destroyed duplicate does neither.
      if (instance != this)
      {
        return;
      }

      setScreenSleepTimeOutSystemSetting();

      instance = null;
    }
    
    private static LoaderManager instance = null;
  }
}
