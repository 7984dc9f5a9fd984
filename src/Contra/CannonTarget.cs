/*
 * Slides a cannon target marker with an eased motion and shows a timed lock-on warning, using a
 * TaskManager with INITIALIZE, MOVE and WARNING slots. Awake queues initialization, and Update
 * runs only that slot until it empties; after that, unless paused, it runs MOVE and WARNING each
 * frame. Move and SetWarning queue tasks from outside, and IsMoving and IsWarning report whether
 * those slots are busy. Reset clears every task and ends any blink effect.
 */
using UnityEngine;
using LORBERIA;

namespace Contra {
/*
##
## CannonTarget
##
 */
public class CannonTarget : Gimick
{
    private Animator	m_animationController;
    

	// タスク出入口
	private enum TASK_TYPE {
		INITIALIZE = 0,
		MOVE,
		WARNING,
		
		MAX_NUM,
	}

	// プライベート変数
	private TaskManager	m_taskManager = new TaskManager(10, 50);
    

    protected override void Awake()
    {
		base.Awake();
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
		
		for (int i=(int)TASK_TYPE.MOVE; i<(int)TASK_TYPE.MAX_NUM; i++) {
			m_taskManager.Execute(i);
		}
	}
	
    public void Move(Vector3 startPos, Vector3 targetPos, float time)
	{
        // A request made while a move is running is ignored rather than queued.
        if (!m_taskManager.IsEmpty((int)TASK_TYPE.MOVE)) return;

		MoveParam param = new MoveParam();
		param.startPos  = startPos;
		param.targetPos = targetPos;
		param.time      = time;
        m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, param);
	}
	
    public void SetWarning(float time)
	{
		// This checks the MOVE slot, not WARNING, so a warning cannot start during a move.
		if (!m_taskManager.IsEmpty((int)TASK_TYPE.MOVE)) return;
		
		m_taskManager.Add((int)TASK_TYPE.WARNING, Task_Warning, time);
	}

    public void Reset()
	{
	    m_taskManager.RemoveAll();
		if (SystemEffect.IsEffect<BlinkEffect>(gameObject)) {
			SystemEffect.EndEffect(gameObject, typeof(BlinkEffect));
		}
	}
	
    public bool IsMoving()
	{
		return (!m_taskManager.IsEmpty((int)TASK_TYPE.MOVE));
	}

    public bool IsWarning()
	{
		return (!m_taskManager.IsEmpty((int)TASK_TYPE.WARNING));
	}

    // ( bool )
    private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
   {
		var engine = ContraGameEngine.GetInstance();
		if (null == engine) {
			return false;
		}

		// アニメーションの再生に必要な設定

		var unitGraphics2D  = GetUnitGraphics2DObject();
		m_animationController = unitGraphics2D.GetComponent<Animator>();
		
		InitializeFinished();
		
        return true;
    }
    
    // ( bool )
    private bool Task_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
    {
		if (null == tParam || !(tParam is MoveParam)) {
			return true;
		}
		MoveParam param = (MoveParam)tParam;
        
		Vector3 targetPos = param.targetPos;
		Vector3 startPos  = param.startPos;
		
		// time should be positive. For example, with time 2, at 2.5 seconds s is 1.25 and the
		// target snaps to targetPos.
		float s = fExecSec / param.time;
		if (1.0f <= s) {
			transform.position = targetPos;
	        return true;
	    }

		// sin
		float e = Mathf.Sin(Math2D.R_PI_H * s);

		Vector3 pos = startPos + (targetPos - startPos) * e;
		// During the slide z keeps its current value; only the final snap at s of 1 or more also
		// writes targetPos.z.
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		return false;
    }
    
    // ( bool )
    private bool Task_Warning( TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
    {
		// Falls back to one second when no duration is passed.
		float warningTime = 1.0f;
		if (null != tParam) {
			warningTime = (float)tParam;
		}

		if (1 == nExecNum) {
			m_animationController.Play("cannon_focus_locked");
		}
		if (fExecSec < warningTime) return false;
		
		m_animationController.Play("enemy_focus01_normal");
		return true;
	}

	
    private class MoveParam {
		public Vector3 startPos = Vector3.zero;
		public Vector3 targetPos = Vector3.zero;
		public float time = 1.0f;
	}
}
} // namespace Contra
