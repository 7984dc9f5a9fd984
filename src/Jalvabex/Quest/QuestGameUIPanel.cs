using UnityEngine;
using UnityEngine.UI;
using Jalvabex.Utils;

namespace Jalvabex.Quest
{
    /// <summary>
    /// One info line of the quest HUD (a skill message). QuestGameUIManager pools these panels,
    /// moves them between its anchors and plays their "Show" and "Hide" states.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class QuestGameUIPanel : MonoBehaviour
    {
        /// <summary>
        /// What one panel shows: whose message it is and its text.
        /// </summary>
        public class Content
        {
            internal QuestCharacter character;
            internal string text;

            public Content(QuestCharacter character, string text)
            {
                this.character = character;
                this.text = text;
            }
        }

        [SerializeField]
        private Image imageCharacter = null;
        [SerializeField]
        private Text textInfo = null;
        [SerializeField]
        private TextMarquee textMarquee = null;

        [SerializeField]
        private Sprite spritePlayer = null;
        [SerializeField]
        private Sprite spriteEnemy = null;

        [SerializeField]
        private float scaleTimeAnimation = 10f;

        private Animator animator = null;
        private Vector3 targetPosition;

        /// <summary>
        /// Only the UI manager drives a panel: every public call takes it and throws without it.
        /// </summary>
        private void checkUIManager(QuestGameUIManager mgr)
        {
            if (mgr == null)
            {
                throw new System.ArgumentNullException("mgr");
            }
        }

        public void Initialize(QuestGameUIManager mgr)
        {
            checkUIManager(mgr);
            targetPosition = transform.position;
        }

        public void SetTargetPosition(QuestGameUIManager mgr, Vector3 pos)
        {
            checkUIManager(mgr);
            targetPosition = pos;
        }

        public void SetTargetPositionImmediately(QuestGameUIManager mgr, Vector3 pos)
        {
            checkUIManager(mgr);
            transform.position = targetPosition = pos;
        }

        public void SetContent(QuestGameUIManager mgr, Content content)
        {
            checkUIManager(mgr);
            // The enemy's messages carry the enemy picture; every other owner is the player.
            imageCharacter.sprite = content.character == QuestGameManager.Instance.Enemy ? spriteEnemy : spritePlayer;
            textInfo.text = content.text;
        }

        public Animator GetAnimator(QuestGameUIManager mgr)
        {
            checkUIManager(mgr);
            return animator;
        }

        public TextMarquee GetTextMarquee(QuestGameUIManager mgr)
        {
            checkUIManager(mgr);
            return textMarquee;
        }

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void Update()
        {
            // Unscaled time: the panels slide at the same pace while paused or fast-forwarding.
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.unscaledDeltaTime * scaleTimeAnimation);
        }
    }
}
