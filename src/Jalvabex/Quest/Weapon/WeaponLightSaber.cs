/*
 * Drives a light saber model for a card: it picks a prefab by saber type, colours each blade and
 * its trail, and plays animator states for idle, guard, cut, set and hide. Hits are applied as
 * soon as a cut starts, with no projectile involved. Each renderer is paired by index with the
 * XWeaponTrail on its first child. Colours set before Start are held in colors and applied once
 * Start has initialised the trails.
 */
using System.Collections.Generic;
using UnityEngine;
using Xft;

namespace Jalvabex.Quest.Weapon
{
    public class WeaponLightSaber : MonoBehaviour, IWeapon
    {
        public enum ColorType
        {
            Red,
            Blue,
            Green,
            Purple
        }

        public enum SaberType
        {
            Noraml,
            TwoSwords,
            FourSwords,
            DoubleEdges,
            Cross
        }

        [SerializeField, Tooltip("ライトセーバーのAnimator")]
        private Animator animator;
        /// <summary>
        /// One renderer per blade; the indexes here match trails and colors.
        /// </summary>
        [SerializeField, Tooltip("ライトセーバーのRenderer")]
        private Renderer[] renderers;
        private XWeaponTrail[] trails;
        private ColorType[] colors;
        /// <summary>
        /// False until Start runs, so SetColor before then only stores the colour.
        /// </summary>
        private bool isInitialized;
        private QuestCard owner;

        private static readonly Dictionary<SaberType, string> paths = new Dictionary<SaberType, string>()
        {
            { SaberType.Noraml, "Prefab/Quest/Weapon/LightSaber1" },
            { SaberType.TwoSwords, "Prefab/Quest/Weapon/LightSaber2" },
            { SaberType.FourSwords, "Prefab/Quest/Weapon/LightSaber4" },
            { SaberType.DoubleEdges, "Prefab/Quest/Weapon/LightSaberDoubleEdges" },
            { SaberType.Cross, "Prefab/Quest/Weapon/LightSaberCross" },
        };

        private static readonly Dictionary<ColorType, string> mainTextures = new Dictionary<ColorType, string>()
        {
            { ColorType.Red, "2DImage/Battle/Effect/LightSaberRed" },
            { ColorType.Blue, "2DImage/Battle/Effect/LightSaberBlue" },
            { ColorType.Green, "2DImage/Battle/Effect/LightSaberGreen" },
            { ColorType.Purple, "2DImage/Battle/Effect/LightSaberPurple" },
        };
        private static readonly Dictionary<ColorType, string> trailTextures = new Dictionary<ColorType, string>()
        {
            { ColorType.Red, "2DImage/Battle/Effect/LightSaberRedEffect" },
            { ColorType.Blue, "2DImage/Battle/Effect/LightSaberBlueEffect" },
            { ColorType.Green, "2DImage/Battle/Effect/LightSaberGreenEffect" },
            { ColorType.Purple, "2DImage/Battle/Effect/LightSaberPurpleEffect" },
        };

        /// <summary>
        /// Scales every animator state, including the cut and guard clips.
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

        /// <summary>
        /// Write-only; switches every blade's trail on or off together.
        /// </summary>
        public bool Trail
        {
            set
            {
                foreach (var trail in trails)
                {
                    if (value)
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

        public static WeaponLightSaber Create(WeaponManager mgr, QuestCard owner, SaberType type)
        {
            // Also returns null for a saber type that has no prefab path.
            if (mgr == null || owner == QuestGameManager.Instance.Player || owner == QuestGameManager.Instance.Enemy || !paths.ContainsKey(type) || string.IsNullOrEmpty(paths[type]))
            {
                return null;
            }

            GameObject weaponObj = Instantiate(Resources.Load<GameObject>(paths[type]), Vector3.zero, Quaternion.identity) as GameObject;
            WeaponLightSaber weapon = weaponObj.GetComponent<WeaponLightSaber>();
            weapon.owner = owner;
            return weapon;
        }

        private void cut()
        {
            Trail = true;
            // Integer Random.Range excludes the upper bound, so this picks Action1, Action2 or
            // Action3, the three states that Guard checks.
            animator.Play("Action" + Random.Range(1, 4).ToString(), 0, 0.0f);
            QuestSound.PlaySound("se_battle_lightsaber_swing");
        }

        private void setColor(ColorType color, int index)
        {
            // Reading each renderer's current block first keeps its other properties and replaces
            // only _MainTex; one block serves the blade and then its trail mesh.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            Renderer renderer = renderers[index];
            renderer.GetPropertyBlock(block);
            // Textures are loaded from Resources on every call; every ColorType value has an entry
            // in both texture tables.
            block.SetTexture("_MainTex", Resources.Load<Texture>(mainTextures[color]));
            renderer.SetPropertyBlock(block);
            block.Clear();
            Renderer trailRenderer = trails[index].mMeshObj.GetComponent<Renderer>();
            trailRenderer.GetPropertyBlock(block);
            block.SetTexture("_MainTex", Resources.Load<Texture>(trailTextures[color]));
            trailRenderer.SetPropertyBlock(block);
            block.Clear();
            block = null;
        }

        public void OnPutOnStage()
        {
            gameObject.SetActive(true);
            // Putting the saber on stage resets it to the Set pose with its trails off.
            Set();
        }

        public void OnRemoveFromStage()
        {
            Invisible();
            gameObject.SetActive(false);
        }

        public void AttackCard(QuestCard opp, float bias)
        {
            cut();

            // Only a card still on stage is hit; the swing animation and sound play either way.
            if (opp.ExistsOnStage)
            {
                opp.OnHit(owner, bias);
            }
        }

        public void DamageCharacter()
        {
            cut();

            QuestCharacter target = owner.Owner == QuestGameManager.Instance.Player
                ? QuestGameManager.Instance.Enemy
                : QuestGameManager.Instance.Player;

            Vector3 destPos = owner.PositionCardBody;
            // Only z changes, so the explosion sits at the card's x and y, at the target side's
            // anchor depth.
            destPos.z = target == QuestGameManager.Instance.Enemy
                ? QuestGameManager.Instance.Stage.PositionAnchorEnemy.z
                : QuestGameManager.Instance.Stage.PositionAnchorPlayer.z;

            QuestGameManager.Instance.Stage.PlayExplosion(destPos);
            // Same rule as the blaster: owner.Damage when overridden, otherwise rarity coefficient
            // × (1 + 0.1 × evolution), so 80 at evolution 3 gives 104.
            target.Life -= owner.OverrideDamage ? owner.Damage : owner.Owner.LifeAttackCoefficients[owner.Rarity] * (1.0f + 0.1f * owner.Evolution);
            QuestSound.PlaySound(target == QuestGameManager.Instance.Player ? "se_battle_attack" : "se_battle_boss_gun_critical");
        }

        public void Idle()
        {
            Trail = true;
            animator.Play("Idle", 0, 0.0f);
        }

        public void Guard()
        {
            Trail = true;
            AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);

            // A guard does not interrupt a cut that is still in its first pass (normalizedTime up
            // to 1), although the trail is switched on regardless.
            if ((currentState.IsName("Action1") || currentState.IsName("Action2") || currentState.IsName("Action3")) && currentState.normalizedTime <= 1.0f)
            {
                return;
            }

            animator.Play("Guard", 0, 0.0f);
        }

        public void Set()
        {
            Trail = false;
            animator.Play("Set", 0, 0.0f);
        }

        public void Invisible()
        {
            Trail = false;
            animator.Play("Invisible", 0, 0.0f);
        }

        public void SetColor(ColorType color, int index)
        {
            // index must be within the length of renderers; a slot that is never set stays Red,
            // the enum's default value.
            colors[index] = color;

            if (isInitialized)
            {
                setColor(color, index);
            }
        }

        private void Awake()
        {
            trails = new XWeaponTrail[renderers.Length];
            colors = new ColorType[renderers.Length];
            isInitialized = false;

            for (int i = 0; i < renderers.Length; ++i)
            {
                // Each renderer needs a first child that carries an XWeaponTrail.
                trails[i] = renderers[i].transform.GetChild(0).GetComponent<XWeaponTrail>();
            }
        }

        private void Start()
        {
            isInitialized = true;

            for (int i = 0; i < renderers.Length; ++i)
            {
                // Init runs before colouring, because setColor reads the trail's mMeshObj.
                trails[i].Init();
                setColor(colors[i], i);
            }
        }
    }
}
