/*
 * Animates one drop container from where it spawns to its counter in the quest UI, then updates
 * that counter. Create instantiates the prefab for the rarity, records the pool count and attaches
 * a treasure effect. Start shrinks the container to zero and begins a chain of iTween moves linked
 * by oncomplete callbacks: rise and grow, arc sideways, dive into the UI icon, then end. The end
 * step writes the count to the UI, plays a sound, and destroys both the effect and the container.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace JALVABEX.Quest
{

    public class QuestContainerObject : MonoBehaviour
    {
        private const float APPEAR_TIME = 0.5f;
        private const float APPEAR_SCALE = 0.5f;

        private const float POP_TIME = 0.5f;
        private const float POP_WIDTH = 7.5f;

        private const float DIVE_TIME = 0.5f;

        /// <summary>
        /// Static counter shared across instances, so each container gets a distinct id for its
        /// destroy log.
        /// </summary>
        private static ulong idCounter = 1;
        private ulong id;
        /// <summary>
        /// Hides Component.transform. It is filled in Awake and used by every animation step.
        /// </summary>
        private Transform transform;
        private RectTransform rectTransform;

        private DateTime startTime;
        private Vector3 orgPos;

        /// <summary>
        /// Set on each prefab. Awake reads it to find the matching UI icon, which works because the
        /// prefab already carries the value when instantiated.
        /// </summary>
        [SerializeField]
        private QuestContainer.Rarity rarity;
        public QuestContainer.Rarity Rarity {
            get { return rarity; }
            private set { rarity = value; }
        }

        /// <summary>
        /// The count shown in the UI when the animation ends. Create sets it after Awake has
        /// already run.
        /// </summary>
        public int poolNum
        {
            get;set;
        }

        /// <summary>
        /// Prefab path per rarity. Create throws for Invalid or Max, since neither has an entry.
        /// </summary>
        private static readonly Dictionary<QuestContainer.Rarity, string> prehabIconList = new Dictionary<QuestContainer.Rarity, string>{
            {QuestContainer.Rarity.Bronze, "Prefab/Quest/Container/DropBronze"},
            {QuestContainer.Rarity.Silver, "Prefab/Quest/Container/DropSilver"},
            {QuestContainer.Rarity.Gold, "Prefab/Quest/Container/DropGold"},
        };

        private static readonly Dictionary<QuestContainer.Rarity, string> footerIconNameList = new Dictionary<QuestContainer.Rarity, string>{
            {QuestContainer.Rarity.Bronze,"DropBronze"},
            {QuestContainer.Rarity.Silver, "DropSilver"},
            {QuestContainer.Rarity.Gold,"DropGold"},
        };
        private UnityEngine.UI.Image iconImage;

        private static readonly string prehabIconEffect = "Prefab/Quest/Effect/EffectTreasure";

        /// <summary>
        /// Sorting order applied to each child particle renderer of the attached effect.
        /// </summary>
        [SerializeField]
        private int sortingOrderIconEffect = 10;
        private GameObject effectGameObject;
        private Transform effectTtransform;

        private void Awake()
        {
            id = idCounter++;
            transform = gameObject.transform;
            rectTransform = transform as RectTransform;
            orgPos = transform.position;
            // The target icon is looked up once here; if none comes back, the dive step is
            // skipped.
            iconImage = QuestUIManager.GetContainerIconImage(this.Rarity);
        }
        // Use this for initialization
        void Start ()
        {
            startTime = DateTime.Now;
            // Starting at zero scale lets the appear step visibly grow the container to
            // APPEAR_SCALE.
            transform.localScale = Vector3.zero;
            DropAnimeAppear();
        }
        
        // Update is called once per frame
        void Update()
        {

        }

        void OnDestroy()
        {
            Debug.Log("QuestContainerObject OnDestroy:" + id.ToString());
        }

        private void DropAnimeAppear()
        {
            Vector3 now = transform.position;
            // Rises 20 units straight up over APPEAR_TIME while scaling to 0.5.
            Vector3 appearPos = new Vector3(now.x, now.y + 20, now.z);
            Vector3[] appearPath = { now, appearPos };

            Hashtable appearParam = new Hashtable();
            appearParam.Add("path", appearPath);
            appearParam.Add("time", APPEAR_TIME);
            appearParam.Add("easetype",iTween.EaseType.linear);
            // iTween invokes oncomplete methods by name, so renaming DropAnimePop, DropAnimeDive
            // or DropAnimeEnd breaks the chain without any compile error.
            appearParam.Add("oncomplete", "DropAnimePop");

            iTween.MoveTo(gameObject, appearParam);

            float appearScale = APPEAR_SCALE;
            Hashtable appearParamScale = new Hashtable();
            appearParamScale.Add("x", appearScale);
            appearParamScale.Add("y", appearScale);
            appearParamScale.Add("time", APPEAR_TIME);
            appearParamScale.Add("easetype", iTween.EaseType.linear);

            iTween.ScaleTo(gameObject, appearParamScale);

            QuestSound.PlaySound(QuestSound.LABEL_CONTAINER_APPEAR);
        }

        private void DropAnimePop()
        {
            Vector3 now = transform.position;
            // Arcs through a point 7.5 right and 7.5 up, ending 15 right at the starting height.
            // The easing in makes it speed up along the way.
            Vector3 popPosCenter = new Vector3(now.x + POP_WIDTH, now.y + POP_WIDTH, now.z);
            Vector3 popPosEnd = new Vector3(now.x + 15, now.y, now.z);
            Vector3[] path = { now, popPosCenter, popPosEnd };

            Hashtable param = new Hashtable();
            param.Add("path", path);
            param.Add("time", POP_TIME);
            param.Add("easetype",iTween.EaseType.easeInCubic);
            param.Add("oncomplete", "DropAnimeDive");

            iTween.MoveTo(gameObject, param);
        }

        private void DropAnimeDive()
        {
            // Without the UI icon, or without a RectTransform on this object, it goes straight to
            // the end step.
            if (iconImage && rectTransform)
            {
                Vector3 now = transform.position;
                Vector3 end = iconImage.transform.position;
                Vector3[] path = { now, end };

                Hashtable param = new Hashtable();
                param.Add("path", path);
                param.Add("time", DIVE_TIME);
                param.Add("easetype", iTween.EaseType.linear);
                param.Add("oncomplete", "DropAnimeEnd");

                iTween.MoveTo(gameObject, param);

                // Scales the container so its width matches the icon's; for example, an icon 40
                // wide and a container 80 wide give 0.5.
                float scale = iconImage.rectTransform.sizeDelta.x / rectTransform.sizeDelta.x;
                Hashtable paramScale = new Hashtable();
                paramScale.Add("x", scale);
                paramScale.Add("y", scale);
                paramScale.Add("time", DIVE_TIME);
                paramScale.Add("easetype", iTween.EaseType.linear);

                iTween.ScaleTo(gameObject, paramScale);
            }
            else
            {
                DropAnimeEnd();
            }
        }

        private void DropAnimeEnd()
        {
            // The UI count changes only here, so the counter updates when the container arrives
            // rather than when it is won.
            QuestUIManager.SetContainerNum(this.Rarity, poolNum);

            QuestSound.PlaySound(QuestSound.LABEL_CONTAINER_COUNT);

            effectTtransform = null;
            Destroy(effectGameObject);
            
            Destroy(gameObject);
        }

        public static GameObject Create(QuestContainer.Rarity rarity, int pool_num)
        {
            // Awake runs during Instantiate, so it sees the prefab's serialized rarity before
            // poolNum is set below.
            GameObject prehab = Instantiate(Resources.Load(prehabIconList[rarity])) as GameObject;
            QuestContainerObject container = prehab.GetComponent<QuestContainerObject>();
            container.poolNum = pool_num;

            GameObject go = container.gameObject;

            container.effectGameObject = Instantiate(Resources.Load(prehabIconEffect)) as GameObject;
            container.effectTtransform = container.effectGameObject.transform;
            // Parenting the effect to the container makes it follow every move.
            container.effectTtransform.parent = go.transform;
            // The effect's direct children are enumerated as RectTransform. Any child without a
            // ParticleSystem or renderer is left alone.
            foreach (RectTransform inst in container.effectTtransform)
            {
                ParticleSystem particle = inst.GetComponent<ParticleSystem>();
                if( particle == null || particle.renderer == null )
                {
                    continue;
                }
                particle.renderer.sortingOrder = container.sortingOrderIconEffect;
            }

            return go;
        }
    }
}
