/*
 * Runs a background cannon through a repeating cycle of cooldown, warning and burst fire, using a
 * TaskManager with one slot per TASK_TYPE. Start queues the INITIALIZE task, and Update runs only
 * that slot until it empties; after that, unless paused, it runs STATE and then ATTACK each frame.
 * Each state task adds the next state before returning true. StateTask_Attack fills the ATTACK
 * slot through ExecuteAttack and waits for that slot to drain.
 */
using UnityEngine;
using LORBERIA;

namespace Contra {
/*
##
## 背景大砲・砲台クラス
##
*/
public class BackgroundCannon : Gimick
{
	// Ｉｎｓｐｅｃｔｏｒ Ｖａｒｉａｂｌｅ

	/* 弾の参照 */
	[SerializeField] private Bullet	m_prefabBullet;

	/* 攻撃する前に予兆でチャージしておく */
	[SerializeField] private float	m_warningTime = 1.5f;

	
	// ＧＡＭＥ ＯＢＪＥＣＴ ＰＡＲＴＳ
	
	private Animator m_animationController;

	/// <summary>
	/// Copied from m_prefabBullet during initialization. reload sets the cooldown length, and
	/// burstPoint and burstReload shape each burst.
	/// </summary>
	private Bullet.Status m_bulletStatus;
	
	/// <summary>
	/// Stays null when the unit pivot has no [BulletFirePoint] child; shots then spawn at the
	/// cannon's own position.
	/// </summary>
	private GameObject m_pivotBulletFirePoint;
	
	
	// プライベート変数
	private TaskManager	m_taskManager = new TaskManager(10, 50);

	// タスク
	private enum TASK_TYPE {
		/// <summary>
		/// The values double as TaskManager slot indices, and MAX_NUM bounds the per-frame loop in
		/// Update.
		/// </summary>
		INITIALIZE = 0,
		STATE,
		ATTACK,

		MAX_NUM,
	}
	
    private void Start()
    {
		m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize);
    }

	protected override void Update()
	{
		base.Update();

		// Until initialization finishes, nothing else runs, not even the pause check.
		if (!m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE)) {
			m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
			return;
		}
		
		if (IsPause()) return;
		
		// STATE runs before ATTACK, so shots queued by StateTask_Attack start in the same frame.
		for (int i=(int)TASK_TYPE.STATE; i<(int)TASK_TYPE.MAX_NUM; i++) {
			m_taskManager.Execute(i);
		}
	}
	
	
    // ( bool )
	private void ExecuteAttack()
	{
		// Queues alternating shots and waits in the ATTACK slot. With burstPoint 3 that is shot,
		// wait, shot, wait, shot: three shots and two waits of burstReload. A burstPoint of 0 or 1
		// skips the loop and still fires one shot.
		var bulletStatus = m_bulletStatus;
		
		int numBurst  = bulletStatus.burstPoint;
	
		// 連射

		for (int i=1; i<numBurst; i++) {
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackShot);
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_Wait, bulletStatus.burstReload);
		}

		// 最後の一発 ( 重複無し )
		
		m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackShot);
	}
	
    // ( float )
	private float GetReloadTime()
	{
		return (m_bulletStatus.reload);
	}

    // ( bool )
    private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
   {
	    var engine      = ContraGameEngine.GetInstance();
	    var gameCamera  = engine.GetGameCamera();
		// Returning false keeps initialization pending until the cannon is inside the game camera,
		// so an off-screen cannon stays idle.
		if (false == IsInnerCamera(gameCamera)) return false;
		
		var unitPivot   = GetUnitPivotObject();
		if (null != unitPivot) {
			// [BulletFirePoint] セットアップ
        
			Transform firePoint = unitPivot.transform.FindChild("[BulletFirePoint]");
			if (null != firePoint) {
				m_pivotBulletFirePoint = firePoint.gameObject;
			}
		}
		
		// 弾の能力情報を取得しておく
		
		m_bulletStatus = m_prefabBullet.GetStatus();
		

		// アニメーションの再生に必要な設定

		GameObject unitGraphics2D = GetUnitGraphics2DObject();
		m_animationController = unitGraphics2D.GetComponent<Animator>();

        
		InitializeFinished();
		
		m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Cooldown);
        return true;
    }
    
    // クールダウン ( bool )
    private bool StateTask_Cooldown( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
    {
	    // The first execution only starts the idle animation. Later frames wait until the elapsed
	    // time reaches the bullet reload.
	    if (1 == nExecNum) {
			if (null != m_animationController) {
				m_animationController.Play("BaseTower_cannon01_normal");
			}
			return false;
		}
		
		if (fExecSec < m_bulletStatus.reload) return false;
		m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Warning);
		return true;
    }
    
    // ( bool )
    private bool StateTask_Warning( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
    {
		if (1 == nExecNum) {
			if (null != m_animationController) {
				m_animationController.Play("BaseTower_cannon01_attack");
			}
			
			var engine = ContraGameEngine.GetInstance();
			engine.GetSoundEngine().Play(SoundDefine.LabelString.CT_SE_CANNON_READY);
			return false;
		}
		
		if (fExecSec < m_warningTime) return false;
		m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Attack);
		return true;
	}
    
    // ( bool )
    private bool StateTask_Attack( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
    {
	    var engine      = ContraGameEngine.GetInstance();
	    var gameCamera  = engine.GetGameCamera();
		// Leaving the camera view drops back to cooldown instead of firing.
		if (false == IsInnerCamera(gameCamera)) {
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Cooldown);
			return true;
		}

		if (1 == nExecNum) {
			ExecuteAttack();
		}
		
		// The attack state ends only after every queued shot and wait has run.
		if (false == m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK)) return false;
		
		
		m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Cooldown);
		return true;
	}
	
    // send task; ( bool )
	private bool Task_Wait( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
   {
       // tParam carries the delay in seconds passed by ExecuteAttack.
       float waitTime = (float)tParam;
       if (fExecSec < waitTime) return false;
       return true;
    }
    
    // ( bool )
	private bool Task_AttackShot( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
	{
		if (null == m_prefabBullet) return true;
		
		GameObject firePointObj = m_pivotBulletFirePoint;
		if (null == firePointObj) firePointObj = gameObject;

        GameObject bulletObj = Instantiate2D(m_prefabBullet.gameObject, firePointObj.transform.position);
        Bullet bullet = bulletObj.GetComponent<Bullet>();
        if (null == bullet) {
            Destroy(bulletObj);
			return true;
        }
        
		// Aim comes from the cannon's local rotation applied to the right vector, so rotating the
		// object turns the firing direction.
		Vector3 direction = (transform.localRotation * Vector3.right);
		
		bullet.Initialize(this, false);
		bullet.Fire(direction, true);

		return true;
	}
}
} // namespace Contra
