/*
 * Displays a non-negative stack count on a TextMesh and forwards speed and state playback to the
 * sibling Animator, which Awake caches.
 */
using UnityEngine;

namespace Jalvabex.Quest
{
	[RequireComponent (typeof (Animator))]
	public class QuestCardStack : MonoBehaviour
	{
		#region members

		[SerializeField]
		private TextMesh textMesh;

		Animator animator;

		private int stackNumber;

		#endregion

		#region properties

		public int StackNumber {
			set {

				// Negatives clamp to zero, so -3 displays "0".
				stackNumber = value >= 0 ? value : 0;
				var text = stackNumber.ToString ();
				textMesh.text = text;
			}
		}

		public float Speed {
			set {
				animator.speed = value;
			}
		}

		public void Play (string state, float normalizedTime) {
			// Always plays on base layer 0.
			animator.Play (state, 0, normalizedTime);
		}

		#endregion

		#region unityMethods


		private void Awake ()
		{
			animator = GetComponent<Animator> ();
		}

		#endregion
	}
}
