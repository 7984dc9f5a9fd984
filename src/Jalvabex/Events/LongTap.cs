/*
 * Fires OnLongTap once a press has been held for duration seconds, or, when isRepeat is set, every
 * repeatDuration seconds after that. Releasing the press cancels any pending or repeating call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Jalvabex.Events
{
	public class LongTap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public float duration = 0.7f;
		public float repeatDuration = 0.1f;
		public UnityEvent OnLongTap;
		public bool isRepeat;

		public void OnPointerDown(PointerEventData eventData)
		{
			if (isRepeat)
			{
				InvokeRepeating("invokeEvent", duration, repeatDuration);
			}
			else

			{
				Invoke("invokeEvent", duration);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			CancelInvoke("invokeEvent");
		}

		void invokeEvent()
		{
			OnLongTap.Invoke();
		}
	}
}
