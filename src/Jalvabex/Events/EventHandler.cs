using UnityEngine;
using UnityEngine.Events;

namespace Jalvabex.Events
{
	/// <summary>
	/// Hands an event of its object (for example the end of an animation) on to the listeners set
	/// on it.
	/// </summary>
	public class EventHandler : MonoBehaviour
	{
		public UnityEvent OnEvent = new UnityEvent();

		/// <summary>
		/// イベントを発行する
		/// </summary>
		public void Invoke()
		{
			OnEvent.Invoke();
		}
	}
}
