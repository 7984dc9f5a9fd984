/*
 * Base class for moving characters. At Awake it finds the foot and body collision parts.
 * SetupComponent gives the character a never-sleeping, rotation-locked Rigidbody2D, frictionless
 * and non-bouncy colliders, and a shared brightness material on its sprites. Update sets an entry
 * flag the first time the character appears inside the game camera. Facing is tracked in the
 * status data and mirrored by flipping the x scale, and the Control methods are empty hooks for
 * subclasses to act on.
 */
using UnityEngine;

namespace Contra {
	public class Character : GameUnit
    {
		/////////////////////////////////////////////////////////////////////
		// Field

		public class CharacterStatusData
		{
			/// <summary>
			/// Per-character state: facing direction, a grounded flag, and the foot and main body
			/// collision parts found at Awake.
			/// </summary>
			public Vector3        characterDir = Vector3.right;
			public bool           isGround = false;

			public FootCollision  foot = null;
			public BodyCollision  mainBody = null;
		}

		protected CharacterStatusData m_charaStatus = new CharacterStatusData();
		protected bool m_isEntry = false;
		private PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");

		/////////////////////////////////////////////////////////////////////
		// Method

		protected override void Awake ()
		{
			base.Awake();

			GameObject root = GetUnitCollisionObject();
			if (root != null) {
				// Either part may stay null if the collision object lacks it, in which case IsDead
				// reports false.
				m_charaStatus.foot = root.GetComponentInChildren<FootCollision>();
				m_charaStatus.mainBody = root.GetComponentInChildren<BodyCollision>();
			}
		}

		protected override void Update ()
		{
			base.Update();

			// Once set, nothing in this class clears the entry flag.
			if (!m_isEntry) {
				if (IsInnerCamera(ContraGameEngine.GetInstance().GetGameCamera())) {
					m_isEntry = true;
				}
			}
		}

		protected override bool SetupComponent ()
		{
			base.SetupComponent();

			if (gameObject.GetComponent<Rigidbody2D>() == null) {
			    Rigidbody2D rigidbody2D = gameObject.AddComponent<Rigidbody2D>();
				// Set only when the body is created here, so an authored Rigidbody2D keeps its own
				// sleep mode.
				rigidbody2D.sleepMode = RigidbodySleepMode2D.NeverSleep;
			}

			Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
			foreach (Collider2D collider2D in colliders) {
				if (collider2D.isTrigger) {
					continue;
				}
				// Trigger colliders are skipped. Writing sharedMaterial edits the material asset
				// itself, so every collider using that material also loses friction and bounce.
				if (collider2D.sharedMaterial == null) {
					collider2D.sharedMaterial = new PhysicsMaterial2D();
				}
				collider2D.sharedMaterial.friction = 0;
				collider2D.sharedMaterial.bounciness = 0;
			}

			GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
			GetComponent<Rigidbody2D>().drag = 0.1f;
			GetComponent<Rigidbody2D>().gravityScale = 1.5f;

			LORBERIA.ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager();
			Material bright = resourceManager.Load( m_commonBundlePath.GetPath("Material", "Sprite-Brightness")
			                                      , typeof(Material)) as Material;
			if (bright != null) {
				GameObject graphics2D = GetUnitGraphics2DObject();
				if (graphics2D != null) {
					SpriteRenderer[] sprites = graphics2D.GetComponentsInChildren<SpriteRenderer>();

					// One cloned material is given to every sprite renderer, so a brightness
					// change on it reaches all of the character's sprites together; if the shader
					// is not found, the sprites keep their old materials.
					Material material = new Material(bright);
					Shader targetShader = Shader.Find("LORBERIA/Brightness");
					if (targetShader != null) {
						material.shader = targetShader;
						foreach (SpriteRenderer sprite in sprites) {
							sprite.material = material;
						}
					}
					else {
						Debug.LogWarning("shader (Brightness) failed");
					}
				}
			}

			return true;
		}

		protected virtual bool ChangeCharacterDir ( Vector3 dir, bool move = true)
		{
			bool reverse = false;

			// A dir.x of 0 leaves facing unchanged. Facing right with scale x 2, a dir.x of -0.3
			// turns the character left, flips scale x to -2 and returns true; a second left
			// request returns false.
			if (dir.x < 0) {
				if (0 < m_charaStatus.characterDir.x) {
				    reverse = true;
				}
				m_charaStatus.characterDir = Vector3.left;
			}
			else if (0 < dir.x) {
				if (m_charaStatus.characterDir.x < 0) {
				    reverse = true;
				}
				m_charaStatus.characterDir = Vector3.right;
			}

		    if (reverse) {
		        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		    }

			return reverse;
		}

        protected override FootCollision GetFootCollision ()
        {
            return m_charaStatus.foot;
        }

		public virtual void ControlEnd ()
		{
		}

		public virtual void ControlMoveStop ()
		{
		}

        public virtual void ControlRightMove ()
        {
        }

		public virtual void ControlLeftMove ()
		{
		}

		public virtual void ControlAttack ()
		{
		}

		public virtual void ControlJump ()
		{
		}

		public virtual void ControlLieDown ()
		{
		}

		public virtual void ControlLieDownRelease ()
		{
		}

		public virtual void ControlKill (bool getScore = true)
		{
		}

        public Vector3 GetCharacterDir ()
        {
            return m_charaStatus.characterDir;
        }

        public BodyCollision GetMainBody ()
        {
            return m_charaStatus.mainBody;
        }

		public FootCollision GetFoot ()
		{
			return m_charaStatus.foot;
		}

		public virtual bool IsDead ()
		{
			BodyCollision mainBody = m_charaStatus.mainBody;
			if (mainBody == null) {
				return false;
			}
			// Only a hit point of exactly zero counts as dead.
			if (0 == mainBody.GetHitPoint()) {
				return true;
			}
			return false;
		}

		public bool IsEntry ()
		{
			return m_isEntry;
		}

		public bool IsBodyEnable ()
		{
			GameObject root = GetUnitCollisionObject();
			if (root == null) {
				return false;
			}
			BodyCollision[] bodyList = root.GetComponentsInChildren<BodyCollision>();
			if (bodyList == null) {
				return false;
			}
			// True as soon as any one body collision part is enabled.
			foreach (BodyCollision body in bodyList) {
				if (body.enabled) {
					return true;
				}
			}
			return false;
		}

        protected override void Construct (ContraType.UNIT_TYPE type)
        {
            // CHARACTER is used only when no type was requested.
            if (type == ContraType.UNIT_TYPE.NONE) {
                type = ContraType.UNIT_TYPE.CHARACTER;
            }

            base.Construct(type);
        }
    }
}
