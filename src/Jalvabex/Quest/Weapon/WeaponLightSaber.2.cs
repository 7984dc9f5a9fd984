/*
 * Drives a light saber made of one or more blades, each a Renderer whose first child carries an
 * XWeaponTrail. Create instantiates the prefab for a SaberType and stores the card owner. Colours
 * passed to SetColor before Start are only recorded; Start initialises each trail and then applies
 * the recorded colour. Attacks play a random cut and then hit the opposing card or lower the
 * opposing character's life, while Idle, Guard, Set and Invisible switch animator states and
 * toggle the trails.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace JALVABEX.Quest.Weapon
{
    public class WeaponLightSaber : MonoBehaviour, IWeapon
    {

        public enum SaberType
        {

            Noraml, TwoSwords, FourSwords, DoubleEdges
        }
        public enum ColorType
        {

            Red, Blue, Green, Purple
        }

        private static readonly Dictionary<SaberType, string> paths = new Dictionary<SaberType, string>()
        {

            { SaberType.Noraml, "Prefab/Quest/Weapon/LightSaber1" },
            { SaberType.TwoSwords,  "Prefab/Quest/Weapon/LightSaber2" },
            { SaberType.FourSwords,  "Prefab/Quest/Weapon/LightSaber4" },
            { SaberType.DoubleEdges, "Prefab/Quest/Weapon/LightSaberDoubleEdges" }
        };
        private static readonly Dictionary<ColorType, string> mainTextures = new Dictionary<ColorType, string>()
        {

            { ColorType.Red, "2DImage/Battle/Effect/LightSaberRed" },
            { ColorType.Blue, "2DImage/Battle/Effect/LightSaberBlue" },
            { ColorType.Green, "2DImage/Battle/Effect/LightSaberGreen" },
            { ColorType.Purple, "2DImage/Battle/Effect/LightSaberPurple" }
        };
        private static readonly Dictionary<ColorType, string> trailTextures = new Dictionary<ColorType, string>()
        {

            { ColorType.Red, "2DImage/Battle/Effect/LightSaberRedEffect" },
            { ColorType.Blue, "2DImage/Battle/Effect/LightSaberBlueEffect" },
            { ColorType.Green, "2DImage/Battle/Effect/LightSaberGreenEffect" },
            { ColorType.Purple, "2DImage/Battle/Effect/LightSaberPurpleEffect" }
        };

        #region プロパティ

        /// <summary>
        /// Scales the animator's playback rate, so it speeds up or slows down every saber animation
        /// at once.
        /// </summary>
        public float Speed
        {

            get
            {
                return animator.speed;
            }
            set
            {

                animator.speed = value;
            }
        }

        public string DamagedEffectState
        {

            get
            {
                return "SaberHit";
            }
        }

        public bool Trail
        {

            set
            {
                
                foreach(Xft.XWeaponTrail trail in trails)
                {

                    if(value)
                    {

                        Debug.Log("アクティブ");
                        trail.Activate();
                    }
                    else
                    {

                        trail.Deactivate();
                    }
                    
                }
            }
        }

        #endregion

        #region 変数宣言

        [SerializeField]
        [Tooltip("ライトセーバーのAnimator")]
        private Animator animator;
        [SerializeField]
        [Tooltip("ライトセーバーのRenderer")]
        private Renderer[] renderers;

        /// <summary>
        /// Index-aligned with renderers: trails[i] and colors[i] belong to blade i.
        /// </summary>
        private Xft.XWeaponTrail[] trails;
        private ColorType[] colors;

        /// <summary>
        /// False until Start; before then SetColor only records the colour, so that Start can apply
        /// it after the trails are initialised.
        /// </summary>
        private bool isInitialized;
        private QuestCard owner;

        #endregion

        public static WeaponLightSaber Create(WeaponManager mgr, QuestCard owner, SaberType type)
        {

            // Returns null without instantiating when the manager is null, the owner is the Player
            // or Enemy object itself, or the type has no prefab path.
            if (mgr == null || owner == QuestManager.Player || owner == QuestManager.Enemy ||  !paths.ContainsKey(type) || String.IsNullOrEmpty(paths[type]))
            {

                return null;
            }

            GameObject obj = Instantiate(Resources.Load<GameObject>(paths[type]), Vector3.zero, Quaternion.identity) as GameObject;
            WeaponLightSaber result = obj.GetComponent<WeaponLightSaber>();
            result.owner = owner;

            return result;
        }

        public void OnPutOnStage()
        {

            gameObject.SetActive(true);
            Set();
        }

        public void OnRemoveFromStage()
        {

            Invisible();
            gameObject.SetActive(false);
        }

        public void AttackCard(QuestCard opp, float bias)
        {

            // The cut animation and sound play even if the target has left the stage; only the hit
            // is skipped.
            cut();
            if(opp.ExistsOnStage)
                opp.OnHit(owner, bias);
        }
        public void DamageCharacter()
        {

            cut();
            // The victim is whichever character doesn't own this card; for example, owner cost 3
            // and enemy life 20 leave the enemy at 17.
            QuestCharacter opp = owner.Owner == QuestManager.Player ? QuestManager.Enemy : QuestManager.Player;

            Vector3 pos = owner.PositionCardBody;
            // The explosion keeps the card body's x and y but takes z from the victim's stage
            // anchor.
            pos.z = (opp == QuestManager.Enemy ? QuestManager.Stage.PositionAnchorEnemy.z : QuestManager.Stage.PositionAnchorPlayer.z);
            QuestManager.Stage.PlayExplosion(pos);

            opp.Life -= owner.Cost;
            QuestSound.PlaySound(opp == QuestManager.Player ? QuestSound.LABEL_PLAYER_DAMAGE : QuestSound.LABEL_ENEMY_DAMAGE);
        }

        public void Idle()
        {

            Trail = true;
            animator.Play("Idle", 0, 0f);
        }
        public void Guard()
        {

            Trail = true;
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            // A cut that is still playing (normalizedTime at most 1, e.g. 0.6) is not interrupted
            // by Guard; once it has run through, Guard starts from its beginning.
            if (info.IsName("Action1") || info.IsName("Action2") || info.IsName("Action3"))
            {

                if (info.normalizedTime <= 1)
                    return;
            }

            animator.Play("Guard", 0, 0f);
        }
        public void Set()
        {

            Trail = false;
            animator.Play("Set", 0, 0f);
        }
        public void Invisible()
        {

            Trail = false;
            animator.Play("Invisible", 0, 0f);
        }
        public void SetColor(ColorType color, int index)
        {

            // Throws for an index outside the blade count, since colors is sized to renderers in
            // Awake.
            colors[index] = color;
            if (!isInitialized)
                return;

            setColor(color, index);
        }

        private void cut()
        {
            Trail = true;
            // The integer Range excludes 4, so one of Action1, Action2 and Action3 is chosen.
            animator.Play("Action" + UnityEngine.Random.Range(1, 4), 0, 0f);
            QuestSound.PlaySound(QuestSound.LABEL_SABER);
        }
        private void setColor(ColorType color, int index)
        {

            // A property block overrides _MainTex on this renderer only and leaves the shared
            // material as it is; reading the current block first keeps other overrides, and the
            // same block is cleared and reused for the trail.
            MaterialPropertyBlock block = new MaterialPropertyBlock();

            Renderer renderer = renderers[index];
            renderer.GetPropertyBlock(block);
            block.SetTexture("_MainTex", Resources.Load<Texture>(mainTextures[color]));
            renderer.SetPropertyBlock(block);
            block.Clear();

            Renderer trailRenderer = trails[index].mMeshObj.renderer;
            trailRenderer.GetPropertyBlock(block);
            block.SetTexture("_MainTex", Resources.Load<Texture>(trailTextures[color]));
            trailRenderer.SetPropertyBlock(block);
            block.Clear();
            block = null;
        }
        #region 

        private void Awake()
        {

            trails = new Xft.XWeaponTrail[renderers.Length];
            colors = new ColorType[renderers.Length];
            isInitialized = false;

            for (int i = 0; i < renderers.Length; i++)
            {

                // Each renderer must have a child at index 0 carrying the trail, or GetChild
                // throws.
                trails[i] = renderers[i].transform.GetChild(0).GetComponent<Xft.XWeaponTrail>();

            }
        }

        private void Start()
        {
  
            // Set before the loop; blades never given a colour keep colors' default, Red.
            isInitialized = true;
            for (int i = 0; i < renderers.Length; i++)
            {

                trails[i].Init();
                setColor(colors[i], i);
            }
        }
        #endregion
    }
}
