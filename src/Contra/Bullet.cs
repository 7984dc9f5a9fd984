/*
 * Creates and configures projectiles for players and enemies. A static table maps each bullet type
 * to a base prefab name. CreateBullet and GetStatus load the prefab for a given power from the
 * common asset bundle on first use and cache it by power. CreateBullet then takes a pooled copy,
 * places it and calls Initialize to record the owner and apply difficulty. Difficulty scales an
 * enemy bullet's speed and reload through ratios held in its Status, and Update turns the damage
 * collider on only while the bullet's core point is on screen. Subclasses supply the actual motion
 * through Fire, Throw and Sniping.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Contra {
    public class Bullet : GameUnit {
        /////////////////////////////////////////////////////////////////////

        [System.Serializable]
		public class Status {
		    /// <summary>
		    /// Status scales its serialized base values by ratios each time they are read: with
		    /// m_reload 0.6 and a reload ratio of 0.5, reload reads 0.3. The Set methods change
		    /// only the ratios, and the speed setter writes the base value, so a ratio stays in
		    /// effect after SetSpeed.
		    /// </summary>
		    [SerializeField] private float m_speed = 20.0f;
		    [SerializeField] private float m_reload = 0.6f;
		    [SerializeField] private int   m_burstPoint = 1;
		    [SerializeField] private float m_burstReload = 0.12f;

		    [HideInInspector] private float speedRatio = 1.0f;
			[HideInInspector] private float reloadRatio = 1.0f;
			[HideInInspector] private float burstPointRatio = 1.0f;
			[HideInInspector] private float burstReloadRatio = 1.0f;

            public float speed {
		        get { return (m_speed * speedRatio); }
		        set { m_speed = value; }
		    }

		    public float reload {
		        get { return (m_reload * reloadRatio); }
		    }

		    public int burstPoint {
		        // The product is truncated to an int: a base of 1 with ratio 1.5 gives 1, and any
		        // ratio below 1 gives 0 for that base.
		        get { return (int)(m_burstPoint * burstPointRatio); }
		    }

		    public float burstReload {
		        get { return (m_burstReload * burstReloadRatio); }
		    }

		    public void SetSpeedRatio (float ratio)
			{
				speedRatio = ratio;
			}

			public void SetReloadRatio (float ratio)
			{
				reloadRatio = ratio;
			}

			public void SetBurstPointRatio (float ratio)
			{
				burstPointRatio = ratio;
			}

			public void SetBurstReloadRatio (float ratio)
			{
				burstReloadRatio = ratio;
			}
		}

        /////////////////////////////////////////////////////////////////////

        [System.Serializable]
		public class Sound {
			[SoundSelector.Label]
			public string fire = SoundDefine.Label.CT_SE_PLY_SHOT_01.ToString();
		}

		/////////////////////////////////////////////////////////////////////

		private class PrefabData
		{
			/// <summary>
			/// Holds one bullet type's base prefab name and its loaded prefabs, indexed by power
			/// minus one, so power 1 lives at slot 0.
			/// </summary>
			public string name;
			public bool is3D;

			private List<Bullet> prefabs;

			public PrefabData (string prefabName)
			{
				name      = prefabName;
				// Any name containing "_3D" marks the type as 3D, which decides the Info3D area
				// and how the difficulty ratios are applied.
				is3D      = (0 <= (name.IndexOf("_3D")));
				prefabs   = new List<Bullet>();
			}

			public void SetPrefab (Bullet obj, int pow)
			{
				int index = (pow - 1);
				// Pads with nulls so a higher power can be stored before lower ones: storing power
				// 3 into an empty list adds slots 0, 1 and 2.
				while (prefabs.Count <= index) {
					prefabs.Add(null);
				}
				// The prefab records the power slot it was stored under, even when it is the
				// unsuffixed fallback.
				obj.m_weaponPow = pow;
				prefabs[index] = obj;
			}

			public Bullet GetPrefab (int pow)
			{
				int index = (pow - 1);
				// A power beyond the filled slots yields null, which callers treat as not loaded
				// yet; callers clamp power to at least 1 before calling.
				if (prefabs == null || prefabs.Count <= index) {
					return null;
				}

				return prefabs[index];
			}
		}

        /////////////////////////////////////////////////////////////////////
        // パラメータ

        private static Dictionary<ContraType.BULLET_TYPE, PrefabData> s_prefabList;
	    private static readonly PathFactory s_commonBundlePath = new PathFactory("AssetBundle/Common");

		/// <summary>
		/// Builds the type-to-name table once; any type missing from it makes CreateBullet and
		/// GetStatus return null.
		/// </summary>
		static Bullet () {
			Dictionary<ContraType.BULLET_TYPE, PrefabData> _s_prefabList = new Dictionary<ContraType.BULLET_TYPE, PrefabData>();
			_s_prefabList.Add(ContraType.BULLET_TYPE.PLAYER_NORMAL,                 new PrefabData("player_bullet"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.PLAYER_SPREAD,                 new PrefabData("player_bullet_spread"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.PLAYER_MACHINEGUN,             new PrefabData("player_bullet_laser"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.PLAYER_NORMAL_3D,              new PrefabData("player_bullet_3D"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.PLAYER_SPREAD_3D,              new PrefabData("player_bullet_spread_3D"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.PLAYER_MACHINEGUN_3D,          new PrefabData("player_bullet_laser_3D"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_NORMAL,                  new PrefabData("enemy_bullet"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_GRENADE,                 new PrefabData("enemy_grenade"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_EXPLOSION_BULLET,        new PrefabData("enemy_bullet_large"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_MIDDLE,                  new PrefabData("enemy_bullet_middle"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_NORMAL_3D,               new PrefabData("enemy_bullet_3D"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_RUN_NORMAL_3D,           new PrefabData("enemy_bullet_run_3D"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_GRENADE_3D,              new PrefabData("enemy_grenade_3D"));
			_s_prefabList.Add(ContraType.BULLET_TYPE.ENEMY_EXPLOSION_BULLET_3D,     new PrefabData("enemy_bullet_large_3D"));
			s_prefabList = _s_prefabList;
		}

        /////////////////////////////////////////////////////////////////////
        // Field

        protected DamageCollision m_damage = null;

		[SerializeField]
		private Status m_statusData = new Status();
        [SerializeField]
		protected Sound m_soundData  = new Sound();

        protected float m_deleteScreenOutDistance = 0.2f;

        protected int m_weaponPow = 1;
        protected bool m_isDamageEnable = false;

        protected bool m_is3D = false;
        protected bool m_noHitEffectEnable = false;

	    protected GameUnit m_ownerUnit = null;
	    /// <summary>
	    /// Stays NONE until Initialize gets a non-null owner, and IsEnemyOwner counts NONE as an
	    /// enemy.
	    /// </summary>
	    protected ContraType.UNIT_TYPE m_ownerType = ContraType.UNIT_TYPE.NONE;
	    /// <summary>
	    /// Child named [CorePoint] under the pivot object; when present, Update uses its screen
	    /// position to gate the damage collider.
	    /// </summary>
	    protected GameObject m_pivotCorePoint = null;

        /////////////////////////////////////////////////////////////////////
        // Method

        public static void CacheResource ()
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetInstance();
			if (gameEngine == null) {
				return;
			}
			LORBERIA.ResourceManager resourceManager = gameEngine.GetResourceManager();
			if (resourceManager == null) {
				return;
			}

			// Powers 0 to 2 are requested, but GetStatus clamps 0 to 1, so the first pass loads
			// power 1, the next finds it cached, and the last loads power 2.
			int durationPow = 2;

			// Loading through GetStatus also applies the current difficulty to the prefabs of
			// enemy types.
			foreach ( ContraType.BULLET_TYPE type in s_prefabList.Keys) {
				for (int i = 0; i <= durationPow; i ++) {
					GetStatus(type, i);
				}
			}
		}

        public static Bullet CreateBullet(GameUnit owner, ContraType.BULLET_TYPE type, Vector3 position, int pow = 1)
		{
			if (pow <= 0) {
				pow = 1;
			}

			PrefabData data = null;
			s_prefabList.TryGetValue(type, out data);
			if (data == null) {
				return null;
			}
			Bullet prefab = data.GetPrefab(pow);
			if (prefab == null) {
				LORBERIA.ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager();

                // For PLAYER_SPREAD at power 2 this tries player_bullet_spread_2 under
                // Prefab/Effect, then falls back to player_bullet_spread; whichever loads is
                // cached under power 2.
                string path = data.name + "_" + pow;
				GameObject temp = resourceManager.Load(s_commonBundlePath.GetPath("Prefab/Effect", path)) as GameObject;
				if (temp == null) {
					temp = resourceManager.Load(s_commonBundlePath.GetPath("Prefab/Effect", data.name)) as GameObject;
					if (temp == null) {
						return null;
					}
				}
				prefab = temp.GetComponent<Bullet>();
				data.SetPrefab(prefab, pow);
			}
			// The copy takes x and y from the request but keeps the prefab's own z, so depth stays
			// as authored.
			GameObject obj = PrefabPool.Instantiate(prefab.gameObject);
			obj.transform.position = new Vector3(position.x, position.y, obj.transform.position.z);

			Bullet bullet = obj.GetComponent<Bullet>();
			if (bullet == null) {
				Destroy(obj);
				return null;
			}
            
			// Sets the owner and 3D area, then applies difficulty to this copy's own Status.
			bullet.Initialize(owner, data.is3D);

			return bullet;
		}

        /// <summary>
        /// Loads and caches the prefab exactly as CreateBullet does, then returns the Status object
        /// held by the cached prefab itself, not one belonging to a spawned copy.
        /// </summary>
        public static Status GetStatus (ContraType.BULLET_TYPE type, int pow = 1)
		{
			if (pow <= 0) {
				pow = 1;
			}

			PrefabData data = null;
			s_prefabList.TryGetValue(type, out data);
			if (data == null) {
				return null;
			}
			Bullet prefab = data.GetPrefab(pow);
			if (prefab == null) {
				LORBERIA.ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager();

                string path = data.name + "_" + pow;
				GameObject temp = resourceManager.Load(s_commonBundlePath.GetPath("Prefab/Effect", path)) as GameObject;
				if (temp == null) {
					temp = resourceManager.Load(s_commonBundlePath.GetPath("Prefab/Effect", data.name)) as GameObject;
					if (temp == null) {
						return null;
					}
				}
				prefab = temp.GetComponent<Bullet>();
				data.SetPrefab(prefab, pow);
			}

			Bullet obj = prefab;
			// For enemy bullet types, applies the ratios to the shared prefab itself, so the
			// returned Status reflects the current difficulty.
			if (!data.name.StartsWith("player_")) {
				// The prefab's owner type stays NONE unless something has set it, so IsEnemyOwner
				// lets the ratios through here.
				obj.ResetDifficultySetting(data.is3D);
			}
			return obj.GetStatus();
		}

		protected override void Awake ()
		{
			base.Awake();

			SetupComponent();
			// Fetched after SetupComponent; Update, SetDamageEnable and GetAttackPower all go
			// through this reference.
			m_damage = GetComponentInChildren<DamageCollision>();

			GameObject root = GetUnitPivotObject();
			if (root != null) {
			    Transform corePoint = root.transform.FindChild("[CorePoint]");
			    if (corePoint != null) {
			     	m_pivotCorePoint = corePoint.gameObject;
			    }
			}
		}

		protected override void Update ()
		{
			base.Update();

			// Without a core point the damage collider is left as it is.
			if(m_pivotCorePoint != null) {
				Camera gameCamera = ContraGameEngine.GetInstance().GetGameCamera();
				Vector3 pos = gameCamera.WorldToViewportPoint(m_pivotCorePoint.transform.position);
				// Viewport coordinates run 0 to 1 across the camera, so a core point at x 1.05 is
				// just past the right edge and its damage is turned off; the bounds are exclusive,
				// so a point exactly on an edge also counts as off screen.
				if (0 < pos.x && pos.x < 1 && 0 < pos.y && pos.y < 1) {
					m_damage.SetCollisionEnable(true);
				}
				else {
					m_damage.SetCollisionEnable(false);
				}
			}
		}

        public override void ResetGameUnit ()
        {
        	// Graphics are re-enabled before the base reset, so a bullet whose graphics were
        	// turned off shows again after it.
        	SetGraphicsEnable( true);
            base.ResetGameUnit();
        }

		protected override bool SetupComponent ()
		{
			base.SetupComponent();

			// Kinematic, so gravity and collisions never move the bullet and its motion comes only
			// from code; the trigger collider reports overlaps without pushing bodies apart.
			if (gameObject.GetComponent<Rigidbody2D>() == null) {
			    gameObject.AddComponent<Rigidbody2D>();
			}
			GetComponent<Rigidbody2D>().isKinematic = true;

			if (GetComponent<Collider2D>() != null) {
			    GetComponent<Collider2D>().isTrigger = true;
			}
			return true;
		}

		public GameUnit GetOwner ()
		{
			return m_ownerUnit;
		}

		public bool IsPlayerOwner ()
		{
			return m_ownerType == ContraType.UNIT_TYPE.PLAYER;
		}

		public bool IsEnemyOwner ()
		{
			// Anything other than PLAYER counts as an enemy owner, including NONE when no owner
			// was given.
			return m_ownerType != ContraType.UNIT_TYPE.PLAYER;
		}

		public Status GetStatus () {
        	return m_statusData;
		}

        public GameObject GetBulletCorePointObject () {
        	return m_pivotCorePoint;
        }

        /// <summary>
        /// Empty hooks; subclasses override them to launch the bullet.
        /// </summary>
        public virtual void Fire (Vector3 vec, bool fireVisible = true) {
        }

        public virtual void Throw (Vector3 pos, float throwPow, float time) {
        }

        public virtual void Sniping (Vector3 pos) {
        }

		public void Initialize (GameUnit owner, bool is3D)
		{
			// With a null owner the previous owner fields are left as they were and the 3D area is
			// not initialised.
			if (owner != null) {
				m_ownerUnit = owner;
				m_ownerType = owner.GetMainUnitType();

				// A player's 3D shot goes into the BACKWARD area; everyone else's goes into
				// FORWARD.
				if (is3D) {
					if (m_ownerType == ContraType.UNIT_TYPE.PLAYER) {
						InitializeInfo3D(Info3D.AREA.BACKWARD);
					}
					else {
						InitializeInfo3D(Info3D.AREA.FORWARD);
					}
				}
			}

			m_is3D = is3D;

			ResetDifficultySetting(m_is3D);
		}

		/// <summary>
		/// Scales only bullets with an enemy owner; player bullets keep their ratios. Grenades read
		/// the grenade ratios and everything else reads the bullet ratios. The burst ratios are
		/// never touched here.
		/// </summary>
		public void ResetDifficultySetting (bool is3D)
		{
			if (IsEnemyOwner()) {
				GameLevelParameter levelParameter = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelParameter();
				// Without level parameters the current ratios stay unchanged.
				if (levelParameter == null) {
					return;
				}

				float speedRatio = 1.0f;
				float reloadRatio = 1.0f;
				if (this is Grenade || this is Grenade3D) {
					speedRatio = levelParameter.enemyGrenadeSpeedRatio;
					reloadRatio = levelParameter.enemyGrenadeReloadRatio;
				}
				else {
					speedRatio = levelParameter.enemyBulletSpeedRatio;
					reloadRatio = levelParameter.enemyBulletReloadRatio;
				}

				// Reload always takes the reciprocal, so a level ratio of 2 halves the reload
				// time. Speed takes the level ratio directly in 2D and its reciprocal in 3D: with
				// a ratio of 2, a 2D bullet moves at double speed and a 3D one at half speed.
				if (is3D) {
					m_statusData.SetSpeedRatio( 1.0f / speedRatio);
					m_statusData.SetReloadRatio( 1.0f / reloadRatio);
				}
				else {
					m_statusData.SetSpeedRatio( speedRatio);
					m_statusData.SetReloadRatio( 1.0f / reloadRatio);
				}
			}
		}

		/// <summary>
		/// Non-positive speeds are ignored. The value becomes the base speed, so the difficulty
		/// ratio still multiplies it: SetSpeed(10) with a ratio of 2 reads back 20.
		/// </summary>
		public void SetSpeed (float speed)
		{
			if (speed <= 0) {
				return;
			}
			m_statusData.speed = speed;
		}

        public void SetDamageEnable (bool enable)
        {
            m_damage.SetDamageEnable( enable);
        }

		public int GetAttackPower ()
		{
			return m_damage.GetDamage();
		}
        
		public void SetNoHitEffectEnable (bool enable)
		{
			m_noHitEffectEnable = enable;
		}

		protected override void Construct (ContraType.UNIT_TYPE type)
		{
			// BULLET is used only when no type was requested, which lets subclasses pass their
			// own.
			if (type == ContraType.UNIT_TYPE.NONE) {
				type = ContraType.UNIT_TYPE.BULLET;
			}

			base.Construct(type);
		}
	}
}
