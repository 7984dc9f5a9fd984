/*
 * Shows a count on a TextMesh and lets callers drive the Animator on the same object, either by
 * setting its speed or by jumping layer 0 to a state at a normalized time.
 */
using UnityEngine;

namespace JALVABEX.Quest
{
    [RequireComponent(typeof(Animator))]
    public class QuestCardStack : QuestObject
    {
        [SerializeField] private TextMesh textMesh;

        private Animator animator;

        private int stackNumber;
        public int StackNumber
        {
            set
            {
                // A negative value is stored and shown as 0.
                stackNumber = value >= 0 ? value : 0;
                string text = stackNumber.ToString();
                textMesh.text = text;
            }
        }

        public float Speed
        {
            set
            {
                animator.speed = value;
            }
        }

        public void Play(string state, float normalizedTime)
        {
            animator.Play(state, 0, normalizedTime);
        }

        void Awake()
        {
            animator = GetComponent<Animator>();
        }
    }
}
