/* EffectLine.cs
 * 
 * Revision History:
 *  2014/12/15 Ver.1.0.0
 */

using UnityEngine;

namespace Jalvabex.Quest
{
    /// <summary>
    /// Flies the object once from a launch point to a target across the XZ plane, lifting it on an
    /// elliptical arc, then plays the Hide state and destroys the object. Shoot or Heal start the
    /// flight, and both are ignored while a flight is in progress.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(TrailRenderer))]
    [RequireComponent(typeof(MeshRenderer))]
    public class QuestEffectLine : MonoBehaviour
    {
        /// <summary>
        /// Progress rate in radians per second. The flight ends once degree passes PI, so it lasts
        /// about PI / speed seconds; speed 3.14 gives about one second. The Speed property changes
        /// the Animator, not this field.
        /// </summary>
        [SerializeField]
        private float speed;

        [SerializeField]
        private Color colorPlayer;

        [SerializeField]
        private Color colorEnemy;

        [SerializeField]
        private Color colorHealer;

        [SerializeField]
        private float timeToDestroy = 1.0f;

        private MeshRenderer meshRenderer;
        private TrailRenderer trailRenderer;
        private Animator animator;

        private Vector3 from;
        private Vector3 to;
        private bool isProcessing;
        /// <summary>
        /// Flight parameter running from 0 to PI; degree / PI is the fraction of the straight path
        /// covered.
        /// </summary>
        private float degree;
        /// <summary>
        /// Half of the horizontal launch-to-target distance, used to normalise the arc.
        /// </summary>
        private float radius;
        private float height;
        /// <summary>
        /// Launch height. The arc is added on top of it, and the object lands back at it whatever
        /// the target's y is.
        /// </summary>
        private float defHeight;
        private bool isAnimatorPlayable;

        public float Speed
        {
            get
            {
                return animator.speed;
            }
            set
            {
                if (isAnimatorPlayable) animator.speed = value;
            }
        }

        void Awake()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            trailRenderer = GetComponent<TrailRenderer>();
            animator = GetComponent<Animator>();
            // Play and speed changes are only issued when an Animator with at least one layer is
            // present.
            isAnimatorPlayable = (animator != null) && animator.layerCount >= 1;
            isProcessing = false;
        }

        void Update()
        {
            if (!isProcessing) return;

            if (degree <= Mathf.PI)
            {
                var position = Vector3.Lerp(from, to, degree / Mathf.PI);
                // tmp runs from -radius at the launch point, through 0 at the midpoint, to +radius
                // at the target, so h = sqrt(1 - (tmp/radius)^2) is 0 at both ends and 1 in the
                // middle. Example: on a path of length 10 the radius is 5; a quarter of the way
                // along, tmp = -2.5 and h = sqrt(0.75) ≈ 0.87; halfway, y = defHeight + height.
                var tmp = Vector3.Distance(position, from) - radius;
                var h = 1.0f - tmp * tmp / radius / radius;
                // Negative values from rounding at the ends are clamped to 0. When launch and
                // target coincide, radius is 0 and h becomes NaN; the test then fails and the
                // height stays at defHeight.
                h = h > 0 ? Mathf.Sqrt(h) : 0;
                position.y = defHeight + height * h;

                transform.position = position;

                // The last step can jump past PI, so the last moving frame may stop short of the
                // target; the else branch then only resets the height.
                degree += speed * Time.deltaTime;
            }
            else
            {
                transform.position = new Vector3(transform.position.x, defHeight, transform.position.z);
                isProcessing = false;

                if (isAnimatorPlayable) animator.Play("Hide");
                // The object is removed timeToDestroy seconds after landing, with the Hide state
                // already started.
                Destroy(gameObject, timeToDestroy);
            }
        }

        /// <summary>
        /// 攻撃時
        /// </summary>
        /// <param name="from">発射位置</param>
        /// <param name="to">着弾位置</param>
        /// <param name="height">飛び上がる高さ</param>
        public void Shoot(QuestCharacter character, Vector3 from, Vector3 to, float height)
        {
            if (isProcessing) return;

            // A character that is neither the player nor the enemy gets the default Color, with
            // every component 0.
            Color color = new Color();
            if (character == QuestGameManager.Instance.Player)
            {
                color = colorPlayer;
            }
            else if (character == QuestGameManager.Instance.Enemy)
            {
                color = colorEnemy;
            }
            setColor(color);

            // y is dropped so the lerp and the radius measure horizontal distance only; the height
            // comes from defHeight plus the arc.
            this.from = new Vector3(from.x, 0, from.z);
            this.to = new Vector3(to.x, 0, to.z);
            this.height = height;

            defHeight = from.y;

            radius = Vector3.Distance(this.from, this.to) / 2.0f;

            transform.position = from;
            degree = 0.0f;
            isProcessing = true;
        }

        /// <summary>
        /// 回復時
        /// </summary>
        /// <param name="from">発射位置</param>
        /// <param name="to">着弾位置</param>
        /// <param name="height">飛び上がる高さ</param>
        public void Heal(Vector3 from, Vector3 to, float height)
        {
            if (isProcessing) return;

            setColor(colorHealer);

            this.from = new Vector3(from.x, 0, from.z);
            this.to = new Vector3(to.x, 0, to.z);
            this.height = height;

            defHeight = from.y;

            radius = Vector3.Distance(this.from, this.to) / 2.0f;

            transform.position = from;
            degree = 0.0f;
            isProcessing = true;
        }

        /// <summary>
        /// Sets _Color through a MaterialPropertyBlock on both renderers, so the colour applies per
        /// renderer and the shared material is not edited. Reading the current block first keeps
        /// any other values already set in it.
        /// </summary>
        private void setColor(Color color)
        {
            var materialPropertyBlock = new MaterialPropertyBlock();

            meshRenderer.GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetColor("_Color", color);
            meshRenderer.SetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.Clear();

            trailRenderer.GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetColor("_Color", color);
            trailRenderer.SetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.Clear();
            materialPropertyBlock = null;
        }
    }
}
