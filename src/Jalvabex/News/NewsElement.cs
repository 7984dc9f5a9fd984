/*
 * Shows one news item's title and date on a clickable button and, when the title is wider than the
 * visible area, scrolls it as a marquee. Update recomputes the mask's horizontal inset each frame
 * and starts or stops the scroll coroutine depending on whether the title fits; only one coroutine
 * runs, tracked in moveTextWorker. Each pass waits, slides the title off the left, re-enters from
 * the right edge and stops at its home position, after which the next Update starts another pass.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;



namespace Jalvabex.News {
	[RequireComponent (typeof(Button), typeof(LayoutElement))]
	public class NewsElement : MonoBehaviour {
		[SerializeField]
		private RectTransform rectTransformMask;

		[FormerlySerializedAs("textMain")]
		[FormerlySerializedAs("textDetail")]
		[SerializeField]
		private Text textTitle;

		[SerializeField]
		private Text textDate;

		/// <summary>
		/// Sum of the mask's left and right insets, e.g. offsetMin.x 10 and offsetMax.x -10 give
		/// 20; the title's room is layoutElement.preferredWidth minus this.
		/// </summary>
		private float margin;

		private IEnumerator moveTextWorker;

		public string Title {
			get {return textTitle.text;}
			set {textTitle.text = value;}
		}

		public string Date {
			get {return textDate.text;}
			set {textDate.text = value;}
		}

		public Button.ButtonClickedEvent ClickedEvent {
			get {return button.onClick;}
		}

		[Range(0, 320)]
		[SerializeField]
		private float speed = 40f;

		[Range(0, 60)]
		[SerializeField]
		private float timeWait = 4f;

		private void moveText() {
			if (moveTextWorker != null) {
				return;
			}

			moveTextWorker = moveTextCoroutine();
			StartCoroutine(moveTextWorker);
		}

		private IEnumerator moveTextCoroutine() {
			textTitle.rectTransform.anchoredPosition = Vector2.zero;

			bool checkLeft = true;

			yield return new WaitForSeconds(timeWait);

			while (true) {
				// At speed 40 a 200-wide title takes 5 seconds to clear the left edge.
				textTitle.rectTransform.anchoredPosition -= new Vector2(Time.deltaTime * speed, 0f);

				if (checkLeft) {
					if (textTitle.rectTransform.anchoredPosition.x < -textTitle.preferredWidth) {
						// Re-enters just past the visible width, e.g. 300 - 20 = 280, then slides
						// back toward 0.
						textTitle.rectTransform.anchoredPosition = new Vector2(layoutElement.preferredWidth - margin, 0f);
						checkLeft = false;
					}
				} else {
					if (textTitle.rectTransform.anchoredPosition.x < 0f) {
						textTitle.rectTransform.anchoredPosition = Vector2.zero;
						// Clearing the handle lets the next Update start a new pass, with another
						// timeWait pause, if the title still does not fit.
						moveTextWorker = null;
						break;
					}
				}

				yield return null;
			}
		}

		private void stopText() {
			if (moveTextWorker == null) {
				return;
			}

			StopCoroutine(moveTextWorker);
			moveTextWorker = null;
			// Puts the title back at its home position so a title that now fits is shown from its
			// start.
			textTitle.rectTransform.anchoredPosition = Vector2.zero;
		}

		private void OnEnable() {
			// Unity stops coroutines when the object is deactivated but leaves this handle set;
			// clearing it keeps moveText from refusing to restart.
			if (moveTextWorker != null) {
				StopCoroutine(moveTextWorker);
				moveTextWorker = null;
			}
		}

		private Button button;
		private LayoutElement layoutElement;

		private void Awake() {
			button        = GetComponent<Button>();
			layoutElement = GetComponent<LayoutElement>();
		}

		private void Update() {
			margin = rectTransformMask.offsetMin.x - rectTransformMask.offsetMax.x;

			// A title exactly as wide as the available room still scrolls.
			if (textTitle.preferredWidth >= layoutElement.preferredWidth - margin) {
				moveText();
			} else {
				stopText();
			}
		}
	}
}
