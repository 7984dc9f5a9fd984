/*
 * Moves one pooled bullet in a straight line each frame and calls its collision callback once,
 * when the bullet has travelled about as far as its target. After its destroy animation has
 * played, the bullet hands itself back to the pool. Activate starts the bullet and is ignored
 * while it is already flying; Deactivate clears the flag so the bullet can be activated again. The
 * static deactivate delegate from SetDelegates is the route back to the pool and must be set
 * before any bullet expires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvabex.Quest.Weapon
{
    [RequireComponent(typeof(Animator))]
    public class WeaponBlasterBullet : MonoBehaviour
    {
        private const string RESOURCE_BLASTER_BULLET = "Prefab/Quest/Weapon/BlasterBullet";

        public enum ColorType
        {
            Red,
            Blue,
            Green,
        }

        [SerializeField, Tooltip("弾のRenderer")]
        private SpriteRenderer spriteRenderer;
        [SerializeField, Tooltip("弾の速さ")]
        private float speed = 300.0f;
        [Tooltip("弾の最大生存時間(秒)")]
        [SerializeField]
        private float timeLife = 1.8f;
        [Tooltip("当たり判定を行う半径")]
        [SerializeField]
        private float radiusCollision = 45f;
        private Animator animator;
        private bool isActivate;
        private float elapsedTimeLife;
        private float distance;
        private float prevDistance;
        private Vector3 srcPos;
        private Vector3 destPos;
        private Vector3 direction;
        private bool alreadyHit;
        private Action<WeaponBlasterBullet> onCollisionEnter;
        private static Action<WeaponBlasterBullet> deactivate;

        private static readonly Dictionary<ColorType, string> spritesPath = new Dictionary<ColorType, string>()
        {
            { ColorType.Red, "2DImage/Battle/Effect/BlasterRed01" },
            { ColorType.Blue, "2DImage/Battle/Effect/BlasterBlue01" },
            { ColorType.Green, "2DImage/Battle/Effect/BlasterGreen01" },
        };
        /// <summary>
        /// Cache shared by every bullet and filled on the first use of each colour; a null load
        /// result is cached too and leaves the sprite unchanged.
        /// </summary>
        private static Dictionary<ColorType, Sprite> sprites = new Dictionary<ColorType, Sprite>();
        public static WeaponBlasterBullet Create(WeaponManager mgr)
        {
            if (mgr == null)
            {
                return null;
            }

            return Instantiate(Resources.Load<GameObject>(RESOURCE_BLASTER_BULLET)).GetComponent<WeaponBlasterBullet>();
        }

        public static void SetDelegates(WeaponManager mgr, Action<WeaponBlasterBullet> deactivateDelegate)
        {
            if (mgr == null)
            {
                return;
            }

            deactivate = deactivateDelegate;
        }

        public void Activate(Vector3 srcPos, Vector3 destPos, ColorType color, Action<WeaponBlasterBullet> onCollisionEnter)
        {
            if (isActivate)
            {
                return;
            }

            isActivate = true;
            this.srcPos = srcPos;
            this.destPos = destPos;
            setColor(color);
            this.onCollisionEnter = onCollisionEnter;
            distance = (destPos - srcPos).magnitude;
            direction = Vector3.Normalize(destPos - srcPos);
            elapsedTimeLife = 0.0f;
            prevDistance = 0.0f;
            alreadyHit = false;
            transform.position = srcPos;
            transform.rotation = Quaternion.LookRotation(direction);
            // Restarting Busy lets a reused bullet leave the Destroy state that checkLife watches
            // for.
            animator.Play("Busy", 0);
        }

        public void Reflect()
        {
            if (!isActivate)
            {
                return;
            }

            // 45度～135度
            float yaw = UnityEngine.Random.Range(Mathf.PI * 0.25f, Mathf.PI * 0.75f);
            yaw = UnityEngine.Random.Range(0.0f, 1.0f) >= 0.5f ? yaw : -yaw;
            float dirX = Mathf.Sin(yaw);
            // ±15度
            float dirY = UnityEngine.Random.Range(-Mathf.Deg2Rad * 15.0f, Mathf.Deg2Rad * 15.0f);
            float dirZ = Mathf.Cos(yaw);

            direction = new Vector3(dirX, dirY, dirZ);
            transform.rotation = Quaternion.LookRotation(direction);
        }

        public void Deactivate(WeaponManager mgr)
        {
            if (mgr == null || !isActivate)
            {
                return;
            }

            // Only the flag is cleared; position and animator state stay as they are until the
            // next Activate.
            isActivate = false;
        }

        private void setColor(ColorType color)
        {
            if (spriteRenderer == null || !spritesPath.ContainsKey(color) || string.IsNullOrEmpty(spritesPath[color]))
            {
                return;
            }

            Sprite sprite;

            if (sprites.ContainsKey(color))
            {
                sprite = sprites[color];
            }
            else
            {
                sprite = Resources.Load<Sprite>(spritesPath[color]);
                sprites.Add(color, sprite);
            }

            if (sprite == null)
            {
                return;
            }

            spriteRenderer.sprite = sprite;
        }

        private void checkCollision()
        {
            if (alreadyHit)
            {
                return;
            }

            float dist = (transform.position - srcPos).magnitude;

            // The hit fires when this frame has reached the target distance minus the radius and
            // the previous frame had not passed the target distance plus the radius. With distance
            // 600 and radius 45, a step from 540 to 700 still hits, because 700 ≥ 555 and 540 ≤
            // 645.
            if (dist >= distance - radiusCollision && prevDistance <= distance + radiusCollision)
            {
                onCollisionEnter(this);
                alreadyHit = true;
            }

            prevDistance = dist;
        }

        private void checkLife()
        {
            AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);

            // アニメーションの終了を確認して弾を破棄
            if (currentState.IsName("Destroy") && currentState.normalizedTime > 1.0f)
            {
                deactivate(this);
            }
            else if (!currentState.IsName("Destroy"))
            {
                // Running out of lifetime or dropping below the player's negative height starts
                // Destroy; skipping this check once Destroy is playing keeps the clip from
                // restarting.
                if (elapsedTimeLife >= timeLife || transform.position.y < -QuestGameManager.Instance.Player.Height)
                {
                    animator.Play("Destroy", 0);
                }
            }

            elapsedTimeLife += Time.deltaTime;
        }

        private void Awake()
        {
            animator = GetComponent<Animator>();
            isActivate = false;
        }

        private void Update()
        {
            if (!isActivate)
            {
                return;
            }

            // Moving first lets both checks see this frame's position.
            float delta = speed * Time.deltaTime;
            transform.position += direction * delta;
            checkCollision();
            checkLife();
        }
    }
}
