#region Namespaces

using System;
using JALVABEX.Core;
using UnityEngine;
using UnityEngine.UI;

#endregion


namespace JALVABEX.Opening
{
    /// <summary>
    /// Splash.<br />
    /// スプラッシュです。
    /// </summary>
    public class Splash : MonoBehaviour
    {
        #region Serialize Field

        /// <summary>
        /// Camera.<br />
        /// カメラです。
        /// </summary>
        [SerializeField]
        private Camera camera;

        /// <summary>
        /// Image of the panel.<br />
        /// パネルの画像です。
        /// </summary>
        [SerializeField]
        private Image imagePanel;

        /// <summary>
        /// Image of the garvetra logo.<br />
        /// コナミのロゴの画像です。
        /// </summary>
        [SerializeField]
        private Image imageGarvetra;

        /// <summary>
        /// Image of the meldara logo.<br />
        /// ルーカスのロゴの画像です。
        /// </summary>
        [SerializeField]
        private Image imageMeldara;
    
        /// <summary>
        /// Time viewing the image.<br />
        /// 看板の時間です。
        /// </summary>
        [SerializeField]
        private float timeViewing = 1f;

        /// <summary>
        /// Time changing the image.<br />
        /// 看板を変更する時間です。
        /// </summary>
        [SerializeField]
        private float timeChanging = 0.2f;

        /// <summary>
        /// Duration of the fading.<br />
        /// フェードの時間です。
        /// </summary>
        [SerializeField]
        private float fadeDuration = 0.333f;

        #endregion


        #region Field

        /// <summary>
        /// Time awake.<br />
        /// 起こされた時間です。
        /// </summary>
        private float timeAwake;

        /// <summary>
        /// Sets action to set the splash finished.<br />
        /// スプラッシュを終了させるアクションを設定します。
        /// </summary>
        private Action setSplashFinished;
    
        #endregion


        #region MonoBehaviour Method

        /// <summary>
        /// Awake(). Called when the script instance is being loaded.<br />
        /// Awake()。スクリプトインスタンスがロードされた時に呼び出されます。
        /// </summary>
        private void Awake()
        {
            // Start time.
            this.timeAwake = Time.realtimeSinceStartup;

            // All images start hidden so nothing shows before Start runs the sequence.
            imagePanel.gameObject.SetActive(false);
            imageGarvetra.gameObject.SetActive(false);
            imageMeldara.gameObject.SetActive(false);

            // Gets attention.
            camera.backgroundColor = Color.black;
        }

        /// <summary>
        /// Start(). Called in the update run before the first frame.<br />
        /// Start()。最初のフレームの前の更新で呼び出されます。
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            // Gets attention.
            camera.backgroundColor = Color.white;

            // Displays.
            imagePanel.gameObject.SetActive(true);
            // With a duration of 0 the panel turns black at once, before the timed fades.
            imagePanel.CrossFadeColor(Color.black, 0f, ignoreTimeScale: true, useAlpha: false);
            // Waits as long as the time that passed between Awake and Start; if both ran in the
            // same frame, this is about zero.
            yield return new WaitForSeconds(
                Time.realtimeSinceStartup - this.timeAwake
            );

            // Changes a color.
            imagePanel.CrossFadeColor(Color.white, fadeDuration, ignoreTimeScale: true, useAlpha: false);
            yield return new WaitForSeconds(fadeDuration);

            // First, displays.
            imageGarvetra.gameObject.SetActive(true);
            // Fade out.
            imagePanel.CrossFadeAlpha(0f, fadeDuration, ignoreTimeScale: true);
            // The logo shows while the panel fades out, stays for timeViewing, and is covered
            // again by the fade-in. For example, 1 + 0.333 s.
            yield return new WaitForSeconds(timeViewing + fadeDuration);
            // Fade in.
            imagePanel.CrossFadeAlpha(1f, fadeDuration, ignoreTimeScale: true);
            // Waits through the fade-in plus timeChanging so the logo swap happens while the panel
            // covers it.
            yield return new WaitForSeconds(fadeDuration + timeChanging);

            // Second, displays.
            imageGarvetra.gameObject.SetActive(false);
            imageMeldara.gameObject.SetActive(true);
            // Fade out.
            imagePanel.CrossFadeAlpha(0f, fadeDuration, ignoreTimeScale: true);
            yield return new WaitForSeconds(timeViewing + fadeDuration);

            // Fade in.
            imagePanel.CrossFadeAlpha(1f, fadeDuration, ignoreTimeScale: true);
            yield return new WaitForSeconds(fadeDuration);

            // Gets attention.
            camera.backgroundColor = Color.black;

            // Hides.
            imageMeldara.gameObject.SetActive(false);
            // Fade out.
            imagePanel.CrossFadeColor(Color.black, fadeDuration, ignoreTimeScale: true, useAlpha: false);
            // This WaitForSeconds uses scaled time while the fades ignore the time scale, so a
            // time scale of zero stalls the sequence here.
            yield return new WaitForSeconds(fadeDuration);

            // Sets.
            if (this.setSplashFinished != null)
            {
                // The action is null if no manager registered one, and then the splash ends
                // without switching to the title.
                setSplashFinished();
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Called when manager is initialized.<br />
        /// マネージャが初期化済みの場合、呼び出されます。
        /// </summary>
        /// <param name="setSplashFinished">
        /// Sets action to set the splash finished.<br />
        /// スプラッシュを終了させるアクションを設定します。
        /// </param>
        public void OnManagerInitialized(Action setSplashFinished)
        {
            // Only one action is kept; a later call replaces the earlier one.
            this.setSplashFinished = setSplashFinished;
        }

        #endregion
    }
}
