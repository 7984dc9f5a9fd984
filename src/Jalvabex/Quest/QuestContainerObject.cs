/*
 * Animates one dropped container flying from where it appears into its footer icon, then updates
 * the footer count. Create instantiates the prefab for the rarity, records the pool count and
 * attaches a particle effect; Awake caches the transform and looks up the footer icon, and Start
 * shrinks the object to zero scale and begins a chain of iTween moves. Each tween names the next
 * step in its oncomplete, Appear, Pop, Dive, End, and the last step destroys the effect and the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Jalvabex.Quest
{
	// ドロップしたコンテナを描画するオブジェクト.
	public class QuestContainerObject : MonoBehaviour
	{
        const float APPEAR_TIME = 0.5f;
        const float APPEAR_SCALE = 0.5f;
        const float POP_TIME = 0.5f;
        const float POP_WIDTH = 7.5f;
        const float DIVE_TIME = 0.5f;

        /// <summary>
        /// Shared across instances; each Awake takes the next value, so ids count up from 1 within
        /// a run.
        /// </summary>
        static ulong idCounter = 1;
        private ulong id;

        private Transform transform;
        private RectTransform rectTransform;
        private System.DateTime startTime;
        private Vector3 orgPos;
        private Image iconImage;
        private GameObject effectGameObject;
        private Transform effectTtransform;

        [SerializeField]
        private QuestContainer.Rarity rarity;

        /// <summary>
        /// Create indexes this table directly, so only Bronze, Silver and Gold can be passed; any
        /// other rarity is not a key.
        /// </summary>
        private static readonly Dictionary<QuestContainer.Rarity, string> prehabIconList = new Dictionary<QuestContainer.Rarity, string>()
        {
            { QuestContainer.Rarity.Bronze, "Prefab/Quest/Container/DropBronze" },
            { QuestContainer.Rarity.Silver, "Prefab/Quest/Container/DropSilver" },
            { QuestContainer.Rarity.Gold,   "Prefab/Quest/Container/DropGold"   }
        };

        private static readonly Dictionary<QuestContainer.Rarity, string> footerIconNameList = new Dictionary<QuestContainer.Rarity, string>()
        {
            { QuestContainer.Rarity.Bronze, "DropBronze"   },
            { QuestContainer.Rarity.Silver, "DropSilver"   },
            { QuestContainer.Rarity.Gold,   "DropGold"     }
        };

        private static readonly string prehabIconEffect = "Prefab/Quest/Effect/EffectTreasure";

        /// <summary>
        /// Sorting order given by Create to each particle renderer in the attached effect.
        /// </summary>
        [SerializeField]
        private int sortingOrderIconEffect = 10;

        public QuestContainer.Rarity Rarity
        {
            get
            {
                return this.rarity;
            }
            private set
            {
                this.rarity = value;
            }
        }

        public int poolNum
        {
            get;
            set;
        }

        void Awake()
        {
            this.id = idCounter++;
            this.transform = this.gameObject.transform;
            this.rectTransform = this.gameObject.transform as RectTransform;
            this.orgPos = this.transform.position;
            // Rarity comes from the prefab's serialized field, because Awake runs inside
            // Instantiate, before Create can set anything.
            this.iconImage = QuestGameUIManager.GetContainerIconImage(Rarity);
        }

        void Start()
        {
            this.startTime = DateTime.Now;
            // Starting from zero scale lets the appear tween grow the object up to APPEAR_SCALE.
            this.transform.localScale = Vector3.zero;    // 適当に

            DropAnimeAppear();
        }

        void Update()
        {
        }

        void OnDestroy()
        {
        }

        private void DropAnimeAppear()
        {
            Vector3 start = this.transform.position;
            // Rises 20 units straight up over APPEAR_TIME while scaling to 0.5; oncomplete names
            // the next step as a string, so renaming DropAnimePop breaks the chain.
            Vector3 end = new Vector3(start.x, start.y + 20, start.z);
            Vector3[] arrayPos = new Vector3[] { start, end };

            System.Collections.Hashtable hashMove = new System.Collections.Hashtable();
            hashMove.Add("path", arrayPos);
            hashMove.Add("time", APPEAR_TIME);
            hashMove.Add("easetype", iTween.EaseType.linear);
            hashMove.Add("oncomplete", "DropAnimePop");

            iTween.MoveTo(this.gameObject, hashMove);

            float scale = APPEAR_SCALE;

            System.Collections.Hashtable hashScale = new System.Collections.Hashtable();
            hashScale.Add("x", scale);
            hashScale.Add("y", scale);
            hashScale.Add("time", APPEAR_TIME);
            hashScale.Add("easetype", iTween.EaseType.linear);

            iTween.ScaleTo(this.gameObject, hashScale);

            QuestSound.PlaySound("se_battle_vs");
        }

        private void DropAnimePop()
        {
            Vector3 start = this.transform.position;
            // Arcs through a point 7.5 up and right to a point 15 to the right at the starting
            // height, accelerating with easeInCubic.
            Vector3 start2 = new Vector3(start.x + POP_WIDTH, start.y + POP_WIDTH, start.z);
            Vector3 end = new Vector3(start.x + POP_WIDTH * 2, start.y, start.z);
            Vector3[] arrayPos = new Vector3[] { start, start2, end };

            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash.Add("path", arrayPos);
            hash.Add("time", POP_TIME);
            hash.Add("easetype", iTween.EaseType.easeInCubic);
            hash.Add("oncomplete", "DropAnimeDive");

            iTween.MoveTo(this.gameObject, hash);
        }

        private void DropAnimeDive()
        {
            // オブジェクトの存在チェック
            if (this.iconImage && this.rectTransform)
            {
                Vector3 start = this.transform.position;
                Vector3 end = this.iconImage.transform.position;
                Vector3[] arrayPos = new Vector3[] { start, end };

                System.Collections.Hashtable hashMove = new System.Collections.Hashtable();
                hashMove.Add("path", arrayPos);
                hashMove.Add("time", DIVE_TIME);
                hashMove.Add("easetype", iTween.EaseType.linear);
                hashMove.Add("oncomplete", "DropAnimeEnd");

                iTween.MoveTo(this.gameObject, hashMove);

                // Scale makes this object match the icon's width: an icon 40 wide and an object 80
                // wide give 0.5.
                float scale = this.iconImage.rectTransform.sizeDelta.x / this.rectTransform.sizeDelta.x;

                System.Collections.Hashtable hashScale = new System.Collections.Hashtable();
                hashScale.Add("x", scale);
                hashScale.Add("y", scale);
                hashScale.Add("time", APPEAR_TIME);
                hashScale.Add("easetype", iTween.EaseType.linear);

                iTween.ScaleTo(this.gameObject, hashScale);
            }
            else
            {
                DropAnimeEnd();
            }
        }

        private void DropAnimeEnd()
        {
            // Shows the pool count recorded by Create, not a value read at this moment.
            QuestGameUIManager.SetContainerNum(this.Rarity, this.poolNum);

            QuestSound.PlaySound("se_evolve_eff3");

            this.effectTtransform = null;
            Destroy(this.effectGameObject);

            Destroy(this.gameObject);

        }

		public static GameObject Create( QuestContainer.Rarity rarity, int pool_num )
		{
            // Awake runs during Instantiate, before poolNum is assigned; Start and the animation
            // begin later, so the count is in place when DropAnimeEnd reads it.
            QuestContainerObject load_prehub = UnityEngine.Object.Instantiate( UnityEngine.Resources.Load<GameObject>( prehabIconList[rarity] ) ).GetComponent<QuestContainerObject>();
            load_prehub.poolNum = pool_num;

            GameObject go = load_prehub.gameObject;

            load_prehub.effectGameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>(prehabIconEffect));
            load_prehub.effectTtransform = load_prehub.effectGameObject.transform;
            load_prehub.effectTtransform.parent = go.transform;
            // Gives each child particle renderer of the effect the sorting order from
            // sortingOrderIconEffect; children without a ParticleSystem or a Renderer are skipped.
            foreach (RectTransform childRectTransform in load_prehub.effectTtransform)
            {
                ParticleSystem effect = childRectTransform.GetComponent<ParticleSystem>();
                if (effect == null || effect.GetComponent<Renderer>() == null)
                {
                    continue;
                }

                effect.GetComponent<Renderer>().sortingOrder = load_prehub.sortingOrderIconEffect;
            }
			return go;
		}
	}
}
