/*
 * Moves one pooled blaster shot in a straight line, fires a hit callback once near its target
 * distance, then plays Destroy and hands itself back to the manager. WeaponManager creates bullets
 * through Create, hands them out from its pool and registers the shared deactivate delegate
 * through SetDelegates. The caller then calls Activate with start, target, colour and callback.
 * Each Update moves the bullet, then runs the collision check before the life check.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace JALVABEX.Quest.Weapon
{
    [RequireComponent(typeof(Animator))]
    public class WeaponBlasterBullet : MonoBehaviour
    {

        public enum ColorType
        {

            Red, Blue, Green
        }
        private static readonly Dictionary<ColorType, string> spritesPath = new Dictionary<ColorType, string>()
        {

            { ColorType.Red, "2DImage/Battle/Effect/BlasterRed01" },
            { ColorType.Blue, "2DImage/Battle/Effect/BlasterBlue01" },
            { ColorType.Green, "2DImage/Battle/Effect/BlasterGreen01" }
        };

        private const string RESOURCE_BLASTER_BULLET = "Prefab/Quest/Weapon/BlasterBullet";

        #region 変数宣言

        /// <summary>
        /// Sprite cache shared by all bullets and filled lazily by setColor, so each colour is
        /// loaded once; a failed load is stored as null, and later calls then leave the sprite
        /// unchanged.
        /// </summary>
        private static Dictionary<ColorType, Sprite> sprites = new Dictionary<ColorType, Sprite>();

        /// <summary>
        /// Set once for every bullet by SetDelegates; checkLife calls it when Destroy finishes, so
        /// it must be set before any bullet gets that far.
        /// </summary>
        private static Action<WeaponBlasterBullet> deactivate;

        [SerializeField]
        [Tooltip("弾のRenderer")]
        private SpriteRenderer spriteRenderer;

        [SerializeField]
        [Tooltip("弾の速さ")]
        private float speed = 300f;
        [SerializeField]
        [Tooltip("弾の最大生存時間(秒)")]
        private float timeLife = 1.8f;
        [SerializeField]
        [Tooltip("当たり判定を行う半径")]
        private float radiusCollision = 45f;

        private Animator animator;

        private bool isActivate;
        private float elapsedTimeLife;

        #region 当たり判定用の変数

        private float distance;
        private float prevDistance;
        private Vector3 srcPos;
        private Vector3 destPos;
        private Vector3 direction;
        private bool alreadyHit;

        private Action<WeaponBlasterBullet> onCollisionEnter;

        #endregion

        #endregion

        public static WeaponBlasterBullet Create(WeaponManager mgr)
        {

            if (mgr == null)
                return null;

            return (Instantiate(Resources.Load<GameObject>(RESOURCE_BLASTER_BULLET)) as GameObject).GetComponent<WeaponBlasterBullet>();
        }

        public static void SetDelegates(WeaponManager mgr, Action<WeaponBlasterBullet> deactivateDelegate)
        {

            if (mgr == null)
                return;
            deactivate = deactivateDelegate;
        }

        public void Activate(Vector3 srcPos, Vector3 destPos, ColorType color, Action<WeaponBlasterBullet> onCollisionEnter)
        {

            // A second Activate on a live bullet is ignored, so a pooled bullet must be
            // deactivated before it is reused.
            if (isActivate)
                return;

            isActivate = true;

            #region 当たり判定用の変数の設定
            this.srcPos = srcPos;
            this.destPos = destPos;
            setColor(color);
            this.onCollisionEnter = onCollisionEnter;

            distance = (destPos - srcPos).magnitude;
            direction = Vector3.Normalize(destPos - srcPos);
            elapsedTimeLife = 0f;
            prevDistance = 0f;
            alreadyHit = false;

            #endregion

            transform.position = srcPos;
            transform.rotation = Quaternion.LookRotation(direction);
            // Switches the animator back to Busy, so checkLife doesn't see a Destroy state left
            // from the bullet's last use.
            animator.Play("Busy", 0);
        }
        public void Reflect()
        {

            if (!isActivate)
                return;

            // Random yaw between 45 and 135 degrees to either side, giving a mostly sideways
            // heading; alreadyHit and srcPos are kept, so the collision check still measures from
            // the original start.
            float angle = UnityEngine.Random.Range(Mathf.PI / 4f, Mathf.PI * 3f / 4f);
            angle = UnityEngine.Random.Range(0f, 1f) >= 0.5f ? angle : -angle;
            direction = new Vector3(Mathf.Sin(angle), UnityEngine.Random.Range(-Mathf.PI / 12f, Mathf.PI / 12f), Mathf.Cos(angle));
            transform.rotation = Quaternion.LookRotation(direction);
        }
        public void Deactivate(WeaponManager mgr)
        {

            // Only clears the flag; hiding and pooling are done by the manager's
            // deactivateBlasterBullet, which calls this.
            if (mgr == null || !isActivate)
                return;

            isActivate = false;
        }

        private void setColor(ColorType color)
        {

            if (spriteRenderer == null || !spritesPath.ContainsKey(color) || String.IsNullOrEmpty(spritesPath[color]))
                return;

            Sprite sprite;
            if (sprites.ContainsKey(color))
                sprite = sprites[color];
            else
            {

                sprite = Resources.Load<Sprite>(spritesPath[color]);
                sprites.Add(color, sprite);
            }

            if (sprite == null)
                return;
            spriteRenderer.sprite = sprite;
        }
        private void checkCollision()
        {

            if (alreadyHit)
                return;

            float value = (transform.position - srcPos).magnitude;

            // Example: target 300 away, radius 45: the callback fires on the first frame the
            // bullet has travelled at least 255 and the prior frame's value is at most 345;
            // alreadyHit then stops repeats.
            if (value >= distance - radiusCollision && prevDistance <= distance + radiusCollision)
            {
                
                onCollisionEnter(this);
                alreadyHit = true;
            }
            prevDistance = value;
        }

        private void checkLife()
        {

            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            // Once Destroy has played through, the bullet returns to the pool; otherwise Destroy
            // starts when the timer reaches timeLife (1.8 s at speed 300 is 540 units) or the
            // bullet falls below the player's negative height.
            if (info.IsName("Destroy") && info.normalizedTime > 1)
                deactivate(this);
            else if (!info.IsName("Destroy") && (elapsedTimeLife >= timeLife || transform.position.y < -QuestManager.Player.Height))
                animator.Play("Destroy", 0);

            elapsedTimeLife += Time.deltaTime;
        }
        #region

        private void Awake()
        {

            animator = GetComponent<Animator>();
            isActivate = false;
        }

        private void Update()
        {

            if (!isActivate)
                return;

            float deltaDistance = speed * Time.deltaTime;
            transform.position += direction * deltaDistance;

            checkCollision();
            checkLife();
        }
        #endregion
    }
}
