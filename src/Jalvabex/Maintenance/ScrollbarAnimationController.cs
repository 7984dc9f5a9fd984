#region Namespaces

using UnityEngine;
using UnityEngine.UI;

#endregion


namespace Jalvabex.Maintenance
{
    /// <summary>
    /// Scrollbar animation controller.<br />
    /// スクロールバーアニメーションコントローラです。
    /// </summary>
    [RequireComponent(typeof(Scrollbar), typeof(Animator))]
    public class ScrollbarAnimationController : MonoBehaviour
    {
        #region Constant

        /// <summary>
        /// Name of the animation state show.<br />
        /// アニメーションステートショーの名前です。
        /// </summary>
        private const string NAME_ANIMATION_STATE_SHOW = "Show";

        /// <summary>
        /// Name of the animation state hide.<br />
        /// アニメーションステートハイドの名前です。
        /// </summary>
        private const string NAME_ANIMATION_STATE_HIDE = "Hide";
    
        #endregion


        #region Field

        /// <summary>
        /// Current value.<br />
        /// 現在の値です。
        /// </summary>
        private float currentValue;

        /// <summary>
        /// Previous value.<br />
        /// 前回の値です。
        /// </summary>
        private float prevValue;

        /// <summary>
        /// The method name of the hide.<br />
        /// ハイドのメソッド名です。
        /// </summary>
        private string hideMehodName;

        /// <summary>
        /// Scrollbar.<br />
        /// スクロールバーです。
        /// </summary>
        private Scrollbar scrollbar;

        /// <summary>
        /// Animator.<br />
        /// アニメーターです。
        /// </summary>
        private Animator animator;

        #endregion


        #region Serialize Field

        /// <summary>
        /// Time waiting for hiding.<br />
        /// 稀釈を待つ時間です。<br />
        /// 稀釈 = 消えるの意。
        /// </summary>
        [SerializeField]
        private float duration = 1f;

        #endregion


        #region Method

        /// <summary>
        /// Shows.<br />
        /// 見せます。
        /// </summary>
        private void show()
        {
            // The animator is not restarted if the Show state is already active.
            float normalizedTime = 0f;

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            // It is show.
            if (stateInfo.IsName(NAME_ANIMATION_STATE_SHOW))
            {
                return;
            }

            // Reverses.
            normalizedTime = 1f - (stateInfo.normalizedTime > 1f ? 1f : stateInfo.normalizedTime);
            // Playing the reversed time starts Show from the mirror point of the interrupted Hide.
            // For example, Hide at 0.3 gives Show at 0.7, so there is no visible jump; a value
            // above 1 is clamped first.
            animator.Play(NAME_ANIMATION_STATE_SHOW, 0, normalizedTime);
        }

        /// <summary>
        /// Hides.<br />
        /// 隠します。
        /// </summary>
        private void hide()
        {
            float normalizedTime = 0f;

            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            // It is hide.
            if (stateInfo.IsName(NAME_ANIMATION_STATE_HIDE))
            {
                return;
            }

            // Reverses.
            normalizedTime = 1f - (stateInfo.normalizedTime > 1f ? 1f : stateInfo.normalizedTime);
            // Uses the same mirror rule as show, so reversing either way keeps the visual
            // position.
            animator.Play(NAME_ANIMATION_STATE_HIDE, 0, normalizedTime);
        }
    
        #endregion


        #region MonoBehaviour Method

        /// <summary>
        /// Awake(). Called when the script instance is being loaded.<br />
        /// Awake()。スクリプトインスタンスがロードされた時に呼び出されます。
        /// </summary>
        private void Awake()
        {
            this.scrollbar = GetComponent<Scrollbar>();
            this.animator = GetComponent<Animator>();
            // Invoke and CancelInvoke take a method name; it is taken from the delegate so a
            // rename stays in step.
            this.hideMehodName = new System.Action(this.hide).Method.Name;
        }

        /// <summary>
        /// Update(). Called every frame, if the MonoBehaviour is enabled.<br />
        /// Update()。MonoBehaviourが有効な場合、フレーム毎に呼び出されます。
        /// </summary>
        private void Update()
        {
            // prevValue starts at 0, so a scrollbar whose first value is not 0 counts as a change
            // on the first frame and is shown.
            currentValue = this.scrollbar.value;

            // Change.
            if (currentValue != prevValue)
            {
                // Show a image.
                this.CancelInvoke(hideMehodName);
                // Any movement cancels the pending hide and shows the bar.
                this.show();
            }
            // Don't change.
            else if (currentValue == prevValue)
            {
                // Each still frame queues another Invoke; after duration seconds the queued hides
                // start running, and hide's state check keeps repeats from restarting the
                // animation.
                this.Invoke(hideMehodName, this.duration);
            }

            this.prevValue = this.currentValue;
        }
    
        #endregion
    }
}
