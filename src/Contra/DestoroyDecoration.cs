/*
 * Makes a decoration that player attacks can break apart. Initialization waits for the engine and
 * skips its first run. It then sets up collisions and can snap the object to the ground.
 * SetupComponent makes the body collider a trigger and disables the foot collision.
 * OnUnitCollisionEnter2D applies damage, and once hit points reach zero it plays the destruction
 * effect and sound and turns off all collisions.
 */
using UnityEngine;
using LORBERIA;

namespace Contra {
/*
##
## プレイヤーから攻撃を受けると破壊される演出
##
 */
public class DestoroyDecoration : Gimick
{
	// Ｉｎｓｐｅｃｔｏｒ Ｖａｒｉａｂｌｅ

	/* How a gimmick is installed to the ground. */
	[SerializeField] private bool m_setGroundPos = true;	
	

	// プライベート変数
	private TaskManager	m_taskManager = new TaskManager(10, 50);
	private AirBodyCollision m_body;


	// タスク
	private enum TASK_TYPE {
		INITIALIZE = 0,

		MAX_NUM,
	}
	
    private void Start()
    {
		m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize);
    }

	protected override void Update()
	{
		base.Update();

		if (!m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE)) {
			m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
			return;
		}
		
		if (IsPause()) return;
		
		for (int i=1; i<(int)TASK_TYPE.MAX_NUM; i++) {
			m_taskManager.Execute(i);
		}
	}

    // attacked from player
    public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
    {
        // Reacts only when this unit's air body is struck by a damage collision; other collision
        // pairs are ignored.
        if (colData.myUnitCol is AirBodyCollision && colData.hitUnitCol is DamageCollision) {
            AirBodyCollision	myCol		= (AirBodyCollision)colData.myUnitCol;
            DamageCollision		hitCol		= (DamageCollision)colData.hitUnitCol;

            myCol.Damage(hitCol.GetDamage());
			SystemEffect.StartFlashEffect(gameObject, new Color(1.0f, 0.25f, 0), 0.7f, 1, 0.05f);
			int hitPoint = myCol.GetHitPoint();
			if (hitPoint <= 0) {
				GameObject graphiceObject = GetUnitGraphics2DObject();
				SpriteRenderer[] renderers = graphiceObject.GetComponentsInChildren<SpriteRenderer>();
				for (int i=0; i<renderers.Length; i++) {
				    SpriteRenderer spr = renderers[i];
				    // Flips each child sprite's enabled flag, so shown sprites hide and hidden
				    // ones appear.
				    spr.enabled = !spr.enabled;
				}

				Player player = ContraGameEngine.GetCommonWork().Player;
				// Pieces fly away from the player and upward. With the player directly to the
				// left, the direction is (1,0,0) plus (0,2,0), giving (1,2,0), which is not
				// renormalized.
				Vector3 destDir = (transform.position - player.transform.position).Normalized();
				float up = 2.0f;
				destDir += Vector3.up * up;
				SystemEffect.StartDestructionEffect(gameObject, destDir, 60.0f, 0.7f);
				// Turning collisions off keeps further hits from repeating the destruction.
				SetAllCollisionEnable(false);

				var engine = ContraGameEngine.GetInstance();
				engine.GetSoundEngine().Play(myCol.GetSoundInfo().destroy);
			}
        }
    }

    protected override bool SetupComponent()
    {
        base.SetupComponent();
        
        var collisionObj = GetUnitCollisionObject();
        if (null != collisionObj) {
            m_body = collisionObj.GetComponentInChildren<AirBodyCollision>();
            // 踏まれても倒されない
            
            if (null != m_body.GetComponent<Collider2D>()) {
                m_body.GetComponent<Collider2D>().isTrigger = true;
            }
        }
        FootCollision foot = collisionObj.GetComponentInChildren<FootCollision>();
        foot.SetCollisionEnable(false);
        return true;
    }
    
    // send task; ( bool )
	private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
	{
	    var engine = ContraGameEngine.GetInstance();
	    if (null == engine) return false;
	    
		// The first execution only returns false, so component setup happens no earlier than the
		// next frame.
		if (1 == nExecNum) {
	        return false;
		}
		
		SetupComponent();
		if (m_setGroundPos) SetGroundPosition();

		InitializeFinished();
        return true;
    }
    
}
} // namespace Contra
