/*
 * Plays the splash animation once, then loads the Opening scene. Awake keeps the animator off and
 * subscribes the scene load to the EventHandler. Start turns the animator on. Update waits until
 * layer 0's normalizedTime reaches 1, then stops the animator and fires the event.
 */
using UnityEngine;

using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Events;

namespace Jalvabex.Opening
{
    [RequireComponent(typeof(Canvas), typeof(Animator), typeof(EventHandler))]
    public class SplashManager : MonoBehaviour
    {
        private Animator animator;
        private EventHandler onAnimationEnd;

        public int PauseBootOrRebootAudioModule
        {
            set
            {
                // Zero pauses the audio module; any other value unpauses it.
                AudioHelper.PauseBootOrRebootAudioModule = (value == 0 ? true : false);
            }
        }

        private void Awake()
        {
            animator = GetComponent<Animator>();
            onAnimationEnd = GetComponent<EventHandler>();
            // The splash's end hands on to the title (the Opening scene).
            onAnimationEnd.OnEvent.AddListener(() => Controller.LoadScene("Opening"));
            animator.enabled = false;
        }

        private void Start()
        {
            Controller.OnBackPressed += () => { };
            animator.enabled = true;
        }

        private void Update()
        {
            if (!animator.isActiveAndEnabled)
                return;
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                return;

            // Turning the animator off first makes the check above return early on later frames,
            // so the event fires only once.
            animator.enabled = false;
            onAnimationEnd.Invoke();
        }
    }
}
