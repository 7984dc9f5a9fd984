/*
 * Shows one chat message as a row. Assigning Chat fills the name, date and message texts, picks
 * the bubble sprite, and aligns the row right for the user's own messages and left for others.
 * Each frame, the body's preferred height is copied into a spacer layout element, and the body's
 * CanvasGroup alpha follows the duration curve over unscaled time. Show restarts that fade from
 * zero. OnEnable jumps to the curve's last key, so a newly enabled row shows the final state
 * without replaying the fade.
 */
using Jalvabex.Chats;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvabex.Controllers
{
	[RequireComponent(typeof(RectTransform), typeof(HorizontalLayoutGroup))]
	public class ControllerChatElement : MonoBehaviour
	{
		#region Inspectors

		[SerializeField]
		private LayoutElement layoutElementSpace = null;

		[SerializeField]
		private GameObject gameObjectBody = null;

		[SerializeField]
		private Text textName = null;

		[SerializeField]
		private Text textDate = null;

		[SerializeField]
		private Text textMessage = null;

		[SerializeField]
		private Sprite spriteMe = null;

		[SerializeField]
		private Sprite spriteOther = null;

		[SerializeField]
		private AnimationCurve duration = new AnimationCurve();

		#endregion

		private float prevHeight;
		private float timeLine;
		private Image imageBody;
		private CanvasGroup canvasGroupBody;
		private Chat chat;
		private RectTransform rectTransform;
		private HorizontalLayoutGroup layout;
		private VerticalLayoutGroup layoutBody;

		public Chat Chat
		{
			set
			{
                chat = value;
				textName.text = chat.Name;
				textDate.text = chat.Date;
				textMessage.text = chat.Message;
                if (imageBody != null)
                {
                    imageBody.sprite = chat.IsMine ? spriteMe : spriteOther;
                }
                layout.childAlignment = chat.IsMine ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                (chat.IsMine ? new System.Action(gameObjectBody.transform.SetAsLastSibling) : gameObjectBody.transform.SetAsFirstSibling)();
            }
            get
            {
                return chat;
            }
		}

		private void Update()
		{
            float h = layoutBody.preferredHeight;
			// A zero height is skipped so the spacer keeps its last size. The spacer is written
			// only when the height changes.
			if (h != 0 && prevHeight != h)
			{
				layoutElementSpace.minHeight = layoutElementSpace.preferredHeight = prevHeight = h;
			}
			if (canvasGroupBody != null)
			{
				canvasGroupBody.alpha = duration.Evaluate(timeLine);
			}
			timeLine += Time.unscaledDeltaTime;
		}

		public void Show()
		{
			if (!gameObjectBody.activeSelf)
            {
                gameObjectBody.SetActive(true);
                timeLine = 0;
			}
		}

		public void HideImmediately()
		{
			if (gameObjectBody.activeSelf)
			{
				gameObjectBody.SetActive(false);
			}
		}

		public RectTransform RectTransform
		{
			get { return rectTransform; }
		}

		private void Awake()
		{
			rectTransform = transform as RectTransform;
			layout = GetComponent<HorizontalLayoutGroup>();
			imageBody = gameObjectBody.GetComponent<Image>();
			canvasGroupBody = gameObjectBody.GetComponent<CanvasGroup>();
			layoutBody = gameObjectBody.GetComponent<VerticalLayoutGroup>();
		}

		private void OnEnable()
		{
            gameObjectBody.SetActive(true);
            // With an empty curve, lastIndex is -1 and the time falls back to 0.
            var lastIndex = duration.length - 1;
			timeLine = lastIndex >= 0 ? duration.keys[lastIndex].time : 0;
		}

		public void Speak()
		{
			if (chat == null)
			{
				return;
			}
		}
	}
}
