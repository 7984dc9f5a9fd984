#region Namespaces

using Jalvabex.Core;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#endregion


namespace Jalvabex.Maintenance
{
    /// <summary>
    /// Maintenance news element.<br />
    /// メンテナンスのニュースの要素です。
    /// </summary>
    [RequireComponent(typeof(Button), typeof(LayoutElement))]
    public class MaintenanceNewsElement : MonoBehaviour
    {
        #region Serialize Field

        /// <summary>
        /// Speed of the main text.<br />
        /// メインテキストのスピードです。
        /// </summary>
        [SerializeField]
        private float speed;

        /// <summary>
        /// Time waiting of the main text.<br />
        /// メインテキストの待機時間です。
        /// </summary>
        [SerializeField]
        private float timeWait;

        /// <summary>
        /// RectTransform of the mask in the dialog.<br />
        /// ダイアログのマスクのRectTransformです。
        /// </summary>
        [SerializeField]
        private RectTransform rectTransformMask;

        /// <summary>
        /// Main text.<br />
        /// メインテキストです。
        /// </summary>
        [SerializeField]
        private Text textMain;

        /// <summary>
        /// Update date text.<br />
        /// 更新日付テキストです。
        /// </summary>
        [SerializeField]
        private Text textDate;
    
        #endregion


        #region Field

        /// <summary>
        /// Moving the text.<br />
        /// テキストの移動中です。
        /// </summary>
        private bool isMovingText = false;

        /// <summary>
        /// The amount of the margin.<br />
        /// マージン量です。
        /// </summary>
        private float margin;

        /// <summary>
        /// The name of the coroutine which moves the text.<br />
        /// テキストを移動させるコルーチンの名前です。
        /// </summary>
        private string moveTextCoroutineName;

        /// <summary>
        /// Button.<br />
        /// ボタンです。
        /// </summary>
        private Button button;

        /// <summary>
        /// LayoutElement.<br />
        /// レイアウトエレメントです。
        /// </summary>
        private LayoutElement layoutElement;

        #endregion


        #region Property

        /// <summary>
        /// The main text.<br />
        /// メインのテキストです。
        /// </summary>
        public string Main
        {
            // Reads and writes the text component directly; there is no separate field.
            get
            {
                return textMain.text;
            }
            set
            {
                textMain.text = value;
            }
        }

        /// <summary>
        /// The update date text.<br />
        /// 更新の日付テキストです。
        /// </summary>
        public string Date
        {
            get
            {
                return textDate.text;
            }
            set
            {
                textDate.text = value;
            }
        }

        /// <summary>
        /// The action when clicked.<br />
        /// クリックした時のアクションです。
        /// </summary>
        public Action OnClick
        {
            // Replaces any earlier handler, so setting this again never stacks actions on one row.
            set
            {
                // Clear actions.
                button.onClick.RemoveAllListeners();

                // Set an action.
                button.onClick.AddListener(
                    () =>
                    {
                        // value is the action passed to the setter and is called on each click.
                        value();
                    }
                );
            }
        }

        #endregion


        #region Method

        /// <summary>
        /// Moves the text.<br />
        /// テキストを移動させます。
        /// </summary>
        private void moveText()
        {
            // Update calls this every frame while the text overflows, so this guard keeps it to
            // one running coroutine.
            if (isMovingText)
            {
                return;
            }

            // Starts coroutine.
            StartCoroutine(this.moveTextCoroutineName);
        }

        /// <summary>
        /// Moves the text.<br />
        /// テキストを移動させます。
        /// </summary>
        private IEnumerator moveTextCoroutine()
        {
            // Scroll cycle: wait, slide left until the text is fully gone, jump to the visible
            // width, then slide back to x = 0.
            isMovingText = true;

            textMain.rectTransform.anchoredPosition = Vector2.zero;

            // Flag of direction in order of left and right.
            bool checkLeft = true;

            // Wait.
            yield return new WaitForSeconds(timeWait);

            while (true)
            {
                textMain.rectTransform.anchoredPosition -= new Vector2(Time.deltaTime * speed, 0f);

                if (checkLeft)
                {
                    // Left.
                    if (textMain.rectTransform.anchoredPosition.x < -textMain.preferredWidth)
                    {
                        // The restart point is the visible width: the layout width minus the mask
                        // insets.
                        textMain.rectTransform.anchoredPosition = new Vector2(layoutElement.preferredWidth - margin, 0f);
                        checkLeft = false;
                    }
                }
                else
                {
                    // Right.
                    if (textMain.rectTransform.anchoredPosition.x < 0)
                    {
                        textMain.rectTransform.anchoredPosition = Vector2.zero;
                        break;
                    }
                }

                yield return null;
            }

            isMovingText = false;
        }

        /// <summary>
        /// Stops the text moving.<br />
        /// テキストの移動を止めます。
        /// </summary>
        private void stopText()
        {
            if (!isMovingText)
            {
                return;
            }

            // Stopping by name works only because moveText started the coroutine with a string.
            StopCoroutine(moveTextCoroutineName);
            textMain.rectTransform.anchoredPosition = Vector2.zero;

            isMovingText = false;
        }

        /// <summary>
        /// Awake(). Called when the script instance is being loaded.<br />
        /// Awake()。スクリプトインスタンスがロードされた時に呼び出されます。
        /// </summary>
        private void Awake()
        {
            // Set in Awake because the OnClick setter uses button and can be called right after
            // Instantiate, before Start runs.
            moveTextCoroutineName = new Func<IEnumerator>(moveTextCoroutine).Method.Name;

            button = GetComponent<Button>();
            layoutElement = GetComponent<LayoutElement>();
        }

        /// <summary>
        /// Start(). Called in the update run before the first frame.<br />
        /// Start()。最初のフレームの前の更新で呼び出されます。
        /// </summary>
        private void Start()
        {
            // Mask inset total: left inset minus the negative right offset. For example, 10 -
            // (-10) = 20.
            this.margin = rectTransformMask.offsetMin.x - rectTransformMask.offsetMax.x;
        }

        /// <summary>
        /// Update(). Called every frame, if the MonoBehaviour is enabled.<br />
        /// Update()。MonoBehaviourが有効な場合、フレーム毎に呼び出されます。
        /// </summary>
        private void Update()
        {
            // margin is 0 until Start runs, so on the first frame the check uses the full layout
            // width.
            if (textMain.preferredWidth >= layoutElement.preferredWidth - margin)
            {
                this.moveText();
            }
            else
            {
                this.stopText();
            }
        }
    
        #endregion
    }
}
