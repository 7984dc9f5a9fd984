#region Namespaces

using JALVABEX.App;
using JALVABEX.Core;
using UnityEngine;

#endregion


namespace JALVABEX.Opening
{
    /// <summary>
    /// Opening manager.<br />
    /// オープニングマネージャです。
    /// </summary>
    public class OpeningManager : MonoBehaviour
    {
        #region Constant
    
        /// <summary>
        /// Not used by the code in this class.
        /// </summary>
        private static string SENDER_ID = "YOUR_SENDER_ID";

        #endregion


        #region Static Field

        /// <summary>
        /// Instance.<br />
        /// インスタンスです。
        /// </summary>
        private static OpeningManager instance = null;

        /// <summary>
        /// Instantiated.<br />
        /// インスタンス化済みです。
        /// </summary>
        private static bool isInitialized = false;

        /// <summary>
        /// Has a splash finished?<br />
        /// スプラッシュは終了しましたか？
        /// </summary>
        private static bool hasSplashFinished = false;

        #endregion


        #region Serialize Field

        /// <summary>
        /// Parent object of the splash.<br />
        /// スプラッシュの親オブジェクトです。
        /// </summary>
        [SerializeField]
        [Tooltip("スプラッシュ親オブジェクト")]
        private Splash splash;

        /// <summary>
        /// Parent object of the title.<br />
        /// タイトルの親オブジェクトです。
        /// </summary>
        [SerializeField]
        [Tooltip("タイトル親オブジェクト")]
        private Title title;
    
        #endregion


        #region Property

        /// <summary>
        /// Has a splash finished?<br />
        /// スプラッシュは終了しましたか？
        /// </summary>
        public static bool HasSplashFinished
        {
            get
            {
                return hasSplashFinished;
            }
            // The setter also switches between the splash and the title, so the static flag and
            // the visible objects stay in step.
            private set
            {
                hasSplashFinished = value;
                // The flag is static and outlives the scene; a later instance reapplies it in
                // Awake.
                if (instance != null)
                {
                    instance.splash.gameObject.SetActive(!hasSplashFinished);
                    instance.title.gameObject.SetActive(hasSplashFinished);
                }
            }
        }

        #endregion


        #region MonoBehaviour Method

        /// <summary>
        /// Awake(). Called when the script instance is being loaded.<br />
        /// Awake()。スクリプトインスタンスがロードされた時に呼び出されます。
        /// </summary>
        private void Awake()
        {
            // Picks up instance.
            if (instance != null)
            {
                // Execution goes on after Destroy, so the duplicate still becomes instance and
                // wires its own splash.
                Destroy(this.gameObject);
            }
            instance = this;

            // Sets.
            HasSplashFinished = hasSplashFinished;
            // The callback runs when the splash sequence ends and switches to the title screen.
            this.splash.OnManagerInitialized(() => { HasSplashFinished = true; });


            // The prologue flag is turned off each time this scene loads.
            Tutorial.Tutorial.IsPrologue = false;
        }

        /// <summary>
        /// Start(). Called in the update run before the first frame.<br />
        /// Start()。最初のフレームの前の更新で呼び出されます。
        /// </summary>
        private void Start()
        {
            // Sets a screen for the back button.
            Controller.OnBackPressed += () =>
            {
                Controller.ConfirmToQuit();
            };
        }

        /// <summary>
        /// Update(). Called every frame, if the MonoBehaviour is enabled.<br />
        /// Update()。MonoBehaviourが有効な場合、フレーム毎に呼び出されます。
        /// </summary>
        private void Update()
        {
        }

        /// <summary>
        /// This function is called when the MonoBehaviour will be destroyed.<br />
        /// このMonoBehaviourが破棄される際に呼び出されます。
        /// </summary>
        private void OnDestroy()
        {
            // Cleared whether or not this is the current instance.
            instance = null;
        }
    
        #endregion
    }
}
