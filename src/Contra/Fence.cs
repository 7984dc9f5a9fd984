/*
 * Implements a fence enemy that replaces the base hit handling with its own destruction. It keeps
 * a separate task manager beside the base one and runs its initialization task only while the game
 * camera sees it, so setup waits until the fence is on screen and a player exists. On a killing
 * hit it plays the destroy sound, toggles its sprites, throws its debris away from the player,
 * disables all collisions, clears its attack target point so IsTargetEnable turns false, and adds
 * score. It never sets isDied or queues a DEAD task.
 */
using UnityEngine;

namespace Contra {
public class Fence : Enemy {
	/// <summary>
	/// 定期実行タスク
	/// </summary>
	private		LORBERIA.TaskManager		m_taskManager = new LORBERIA.TaskManager(10, 50);
	private enum TASK_TYPE {
		INITIALIZE = 0,

		MAX_NUM,
	}


	//=================================================================
	// 初期化
	//=================================================================
	protected override void Start() {
		base.Start();

		// Runs in this class's own task manager, apart from the base class tasks.
		m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize);
	}

	protected override void Update() {
		base.Update();

		Camera cam = ContraGameEngine.GetInstance().GetGameCamera();
		// The base tasks run every frame, but initialization waits until the fence is inside the
		// camera view.
		if (!IsActive(cam)) {
			return;
		}

		for (int tNum = (int)TASK_TYPE.MAX_NUM, tCnt = 0; tCnt < tNum; tCnt++) {
			m_taskManager.Execute(tCnt);
		}
	}

	/// <summary>
	/// 衝突したとき
	/// </summary>
	public override void OnUnitCollisionEnter2D(UnitCollisionData colData) {
		if (IsInitialized() == false) return;

		if ((colData.myUnitCol is BodyCollision) && (colData.hitUnitCol is DamageCollision)) {
			BodyCollision body	= (BodyCollision)colData.myUnitCol;
			DamageCollision damage = (DamageCollision)colData.hitUnitCol;

					// ダメージ通知
			int damagePoint = damage.GetDamage();
			body.Damage(damagePoint);
			damage.SetDamageEnable(false);
			// Every hit flashes, including zero damage.
			SystemEffect.StartFlashEffect(gameObject, new Color(1.00f, 0.25f, 0.00f), 0.7f, 1, 0.05f);

					// HPが0以下なら最終RendererをOffに
			int hp = body.GetHitPoint();
			if (hp <= 0) {
						// 本体破壊時の効果音を鳴らす
				BodyCollision.Sound snd = body.GetSoundInfo();
				SoundEngine soundMgr = ContraGameEngine.GetInstance().GetSoundEngine();
				soundMgr.Play(snd.destroy);

				GameObject unitGraphics2DObj = GetUnitGraphics2DObject();
				SpriteRenderer[] renderers = unitGraphics2DObj.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer rend in renderers) {
					// Flips each renderer, so renderers that were hidden become visible and
					// visible ones become hidden.
					rend.enabled = !rend.enabled;
				}

						// 上方向に飛ばされる
				Player player = ContraGameEngine.GetCommonWork().Player;
				Vector3 hitDir = LORBERIA.Math2D.Normalized(transform.position - player.transform.position);
				const float upY = 2f;
				// Aims debris away from the player and upward: with the player directly to the
				// left, the direction is (1, 2, 0).
				hitDir += Vector3.up * upY;
				SystemEffect.StartDestructionEffect(gameObject, hitDir, 60, 1f);

						// あたり判定を消す
				SetAllCollisionEnable(false);

						// 攻撃情報をクリア
				m_commonStatus.pivotAttackTargetPoint = null;

						// 重爆発ダメージならそのハッシュコードを記録
				if (colData.hitUnitCol is EnemyCriticalDamageCollision) {
					m_commonStatus.criticalDmgHash = colData.hitUnitCol.GetHashCode();
				}

				AddScore();
			}
		}
	}

	/// <summary>
	/// コンポーネントのセットアップ
	/// </summary>
	protected override bool SetupComponent() {
		// The base result is ignored, so this returns true even when the base setup stops early
		// for lack of a player.
		base.SetupComponent();

		return true;
	}


	//=================================================================
	// Task
	//=================================================================
	/// <summary>
	/// 初期化タスク
	/// </summary>
	bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		CommonWork work = ContraGameEngine.GetCommonWork();
		if (work == null) {
			return false;
		}
		Player player = work.Player;
		if (player == null) {
			// Waits, returning false, until the common work and a player exist, then sets up
			// collisions and marks the unit initialized.
			return false;
		}

				// このクラス専用初期化
		SetupComponent();

				// 初期化完了
		InitializeFinished();

		return true;
	}
}
}
