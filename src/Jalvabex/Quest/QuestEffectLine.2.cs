/*
 * Moves a coloured marker from one point to another along a raised arc, tinting its mesh and trail
 * for the player, the enemy or a heal. Shoot or Heal sets the endpoints and starts the flight.
 * Update then advances it each frame until it lands, plays the animator's Hide state, and destroys
 * the object after timeToDestroy. A Shoot or Heal call made during a flight is ignored.
 */
using UnityEngine;

namespace JALVABEX.Quest
{
    [RequireComponent(typeof(TrailRenderer))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(MeshRenderer))]
    public class QuestEffectLine : MonoBehaviour
    {
        /// <summary>
        /// Phase advance per second along the arc, separate from the animator speed. A flight lasts
        /// PI / speed seconds, so a speed of PI gives 1 second.
        /// </summary>
        [SerializeField] private float speed;
        [SerializeField] private Color colorPlayer;
        [SerializeField] private Color colorEnemy;
        [SerializeField] private Color colorHealer;
        [SerializeField] private float timeToDestroy = 1f;

        private MeshRenderer meshRenderer;
        private TrailRenderer trailRenderer;
        private Animator animator;

        /// <summary>
        /// Controls only the Animator's playback speed; flight speed comes from the serialized
        /// speed field.
        /// </summary>
        public float Speed
        {
            get
            {
                return animator.speed;
            }
            set
            {
                if (isAnimatorPlayable)
                {
                    animator.speed = value;
                }
            }
        }

        private Vector3 from;
        private Vector3 to;
        private bool isProcessing;
        /// <summary>
        /// Flight phase, running from 0 to PI; progress along the path is degree / PI.
        /// </summary>
        private float degree;
        private float radius;
        private float height;
        private float defHeight;
        private bool isAnimatorPlayable;

        private void Awake()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            trailRenderer = GetComponent<TrailRenderer>();
            animator = GetComponent<Animator>();
            // Counts as playable only with an Animator that has at least one layer; otherwise
            // Speed changes and the Hide state are skipped.
            isAnimatorPlayable = (animator != null) && !(animator.layerCount < 1);
            isProcessing = false;
        }

        private void Update()
        {
            if (!isProcessing)
            {
                return;
            }

            if (degree <= Mathf.PI)
            {
                Vector3 newPos = Vector3.Lerp(from, to, degree / Mathf.PI);
                // Offset from the midpoint, running from -radius at the start to +radius at the
                // end.
                float distance = Vector3.Distance(newPos, from) - radius;
                // 喜怒哀楽ならぬ高度距離カーブ
                float curve = 1 - distance * distance / radius / radius;
                // sqrt(1 - d²/r²) traces a half circle: 0 at both ends and 1 at the midpoint.
                // Example with radius 5 at 20% progress: d = -3, 1 - 9/25 = 0.64, so curve is 0.8.
                // When from and to coincide the ratio is NaN, which fails the > 0 test, so the
                // height stays at defHeight.
                curve = curve > 0 ? Mathf.Sqrt(curve) : 0;
                newPos.y = defHeight + height * curve;
                transform.position = newPos;
                degree += speed * Time.deltaTime;
            }
            else
            {
                // Keeps x and z from the last frame and restores the launch height.
                transform.position = new Vector3(transform.position.x, defHeight, transform.position.z);
                isProcessing = false;
                if (isAnimatorPlayable)
                {
                    animator.Play("Hide");
                }
                Destroy(gameObject, timeToDestroy);
            }
        }

        /**
         * @return void
         */
        public void Shoot(QuestCharacter character, Vector3 from, Vector3 to, float height)
        {
            if (isProcessing)
            {
                return;
            }

            // A character that is neither QuestManager.Player nor QuestManager.Enemy keeps the
            // default Color of all zeros.
            Color color = new Color();
            if (character == QuestManager.Player)
            {
                color = colorPlayer;
            }
            else if (character == QuestManager.Enemy)
            {
                color = colorEnemy;
            }

            setColor(color);

            // Vector2のままでやろうと思ったら距離調べる所とかシリンダーに依存する所とかがタコ部屋になるのでVector3のままやる事にした
            this.from = new Vector3(from.x, 0, from.z);
            this.to = new Vector3(to.x, 0, to.z);
            this.height = height;
            defHeight = from.y;
            radius = Vector3.Distance(this.from, this.to) / 2;

            transform.position = from;
            degree = 0;
            isProcessing = true;
        }

        /**
         * @return void
         */
        public void Heal(Vector3 from, Vector3 to, float height)
        {
            if (isProcessing)
            {
                return;
            }

            // Heal always uses colorHealer; the rest of the setup matches Shoot.
            setColor(colorHealer);

            // Vector2のままでやろうと思ったら距離調べる所とかシリンダーに依存する所とかがタコ部屋になるのでVector3のままやる事にした
            this.from = new Vector3(from.x, 0, from.z);
            this.to = new Vector3(to.x, 0, to.z);
            this.height = height;
            defHeight = from.y;
            radius = Vector3.Distance(this.from, this.to) / 2;

            transform.position = from;
            degree = 0;
            isProcessing = true;
        }

        /// <summary>
        /// Writes _Color through a MaterialPropertyBlock on both renderers, so only this instance
        /// is tinted and the shared materials are not edited.
        /// </summary>
        private void setColor(Color color)
        {
            MaterialPropertyBlock prop = new MaterialPropertyBlock();

            meshRenderer.GetPropertyBlock(prop);
            prop.SetColor("_Color", color);
            meshRenderer.SetPropertyBlock(prop);
            prop.Clear();

            trailRenderer.GetPropertyBlock(prop);
            prop.SetColor("_Color", color);
            trailRenderer.SetPropertyBlock(prop);
            prop.Clear();

            prop = null;
        }
    }
}
