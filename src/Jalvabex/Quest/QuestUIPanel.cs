/*
 * Shows one info message for the quest HUD: the manager fills it from a Content and sets a target
 * position, and the panel slides there each frame while its animator plays Show and Hide. Every
 * public method needs a non-null QuestUIManager argument.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVABEX.Quest
{
    [RequireComponent(typeof(Animator))]
    public class QuestUIPanel : MonoBehaviour
    {
        /// <summary>
        /// Message data; SetContent reads the internal fields, and the properties are write-only.
        /// </summary>
        public class Content
        {
            internal QuestCharacter character;
            internal string text;
            internal TextAnchor alignment;
            internal Sprite image;

            private Content() { }
            /// <summary>
            /// Without an image the card picture is hidden.
            /// </summary>
            public Content(QuestCharacter character, string text, TextAnchor alignment) : this(character, text, alignment, null) { }
            public Content(QuestCharacter character, string text, TextAnchor alignment, Sprite image)
            {
                this.character = character;
                this.text = text;
                this.alignment = alignment;
                this.image = image;

            }

            public QuestCharacter Character { set { character = value; } }
            public string Text { set { text = value; } }
            public TextAnchor Alignment { set { alignment = value; } }
            public Sprite Image { set { image = value; } }
        }

        [SerializeField]
        SpriteRenderer spriteRenderer = null;
        [SerializeField]
        Image imageCard = null;
        [SerializeField]
        Text infoDetail = null;

        [SerializeField]
        Sprite spritePlayer = null;
        [SerializeField]
        Sprite spriteEnemy = null;

        Animator animator = null;
        Vector3 targetPosition;

        [SerializeField]
        float scaleTimeAnimation = 10f;

        private void checkUIManager(QuestUIManager mgr)
        {
            // Throws System.Exception on null, so every public method below fails on a null
            // manager.
            if(mgr == null)
            {
                throw new System.Exception();
            }
        }

        public void Initialize(QuestUIManager mgr)
        {
            checkUIManager(mgr);
            if (mgr == null)
            {
                Destroy(gameObject);
            }
        }

        public void SetTargetPosition(QuestUIManager mgr, Vector3 pos)
        {
            checkUIManager(mgr);
            targetPosition = pos;
        }

        public void SetTargetPositionImmediately(QuestUIManager mgr, Vector3 pos)
        {
            checkUIManager(mgr);
            // Sets both the current and target positions, so Update has nothing left to move.
            transform.position = targetPosition = pos;
        }

        public void SetContent(QuestUIManager mgr, Content content)
        {
            checkUIManager(mgr);
            //キャラクター情報
            if (content.character == QuestManager.Enemy)
            {
                // Only QuestManager.Enemy gets the enemy sprite; any other character gets the
                // player sprite.
                spriteRenderer.sprite = spriteEnemy;
            }
            else
            {
                spriteRenderer.sprite = spritePlayer;
            }

            infoDetail.text = content.text;
            infoDetail.alignment = content.alignment;

            if(content.image != null)
            {
                imageCard.gameObject.SetActive(true);
                imageCard.sprite = content.image;
            }
            else
            {
                imageCard.gameObject.SetActive(false);
            }
        }

        public Animator GetAnimator(QuestUIManager mgr)
        {
            checkUIManager(mgr);
            return animator;
        }

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        private void Update()
        {
            // Each frame covers a share of the remaining distance equal to unscaled delta time
            // times scaleTimeAnimation, about 0.17 at 60 fps and 10, so movement goes on while
            // time is scaled or stopped.
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.unscaledDeltaTime * scaleTimeAnimation);
        }
    }
}
