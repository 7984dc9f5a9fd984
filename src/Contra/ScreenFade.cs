/*
 * Covers the screen with a coloured image to fade in or out. It uses one lazily created static
 * GameObject that carries a ScreenFade component. Each static call sets the colour and queues a
 * Start, fade and Finish task chain in the FADE category, replacing any chain already queued.
 * Update runs the task categories every frame, and Finish deactivates the object unless a FadeOut
 * asked to keep it shown.
 */
using UnityEngine;
using LORBERIA;
using UnityEngine.UI;
using static Contra.ContraType;

namespace Contra
{
// 画面消去
public class ScreenFade : ObjectBase
{
	/// <summary>
	/// MAX_NUM is the category count that Update loops over.
	/// </summary>
	enum TASK_TYPE
	{
		FADE = 0,
		MAX_NUM,
	}

	/// <summary>
	/// One fade object shared by all static calls; only the FadeIn path parents it under the
	/// engine's top object.
	/// </summary>
	static GameObject s_fadeObject = null;

	static public void FadeIn(float time)
	{
		FadeIn(time, Color.black);
	}
	static public void FadeOut(float time)
	{
		FadeOut(time, Color.black);
	}
	static public void FadeIn(float time, Color color)
	{
		if (s_fadeObject == null)
		{
			s_fadeObject = new GameObject ("ScreenFadeObject");
			s_fadeObject.transform.parent = ContraGameEngine.GetInstance().GetTopGameObject().transform;
			s_fadeObject.AddComponent<ScreenFade>();
		}
		//終了時無効
		ScreenFade fade = s_fadeObject.GetComponent<ScreenFade>();
		fade.SetColor(color);
		fade.StartFadeIn(time);
	}
	static public void FadeOut(float time, Color color, bool finishEnable = false)
	{
		if (s_fadeObject == null)
		{
			s_fadeObject = new GameObject ("ScreenFadeObject");
			s_fadeObject.AddComponent<ScreenFade>();
		}
		ScreenFade fade = s_fadeObject.GetComponent<ScreenFade>();
		fade.SetColor(color);
		fade.StartFadeOut(time, finishEnable);
	}
	static public void StopFade()
	{
		if (s_fadeObject == null)
			return;

		ScreenFade fade = s_fadeObject.GetComponent<ScreenFade>();	// GameObject staticだからいまいち
		fade.Stop();
	}
	static public bool IsFade()
	{
		if (s_fadeObject == null)
			return false;

		ScreenFade fade = s_fadeObject.GetComponent<ScreenFade>();
		return fade.IsFadeWorking();
	}


	Image m_fadeImage;
	Canvas m_canvas;
	readonly float	PLANE_DISTANCE = 1.0f;
	readonly int	SORTING_ORDER = 20;
	TaskManager     m_taskManager = new TaskManager(10, 50);
	Color			m_fadeColor = Color.black;


	void Awake()
	{
		Camera camera = ContraGameEngine.GetInstance().GetGameCamera();
		// The image starts fully transparent; the first fade sets the real alpha through
		// SetEnable.
		GameObject rootObject = UIBuilder.CreateBackground("ScreenFadeUI", camera, gameObject, (img) =>
			{
				m_fadeImage = img;
				m_fadeImage.color = new Color(0,0,0,0);
			});
		m_canvas = rootObject.GetComponent<Canvas>();

		// Without a canvas the component destroys its own object.
		if (m_canvas == null)
		{
			Destroy(gameObject);
			return;
		}
		m_canvas.planeDistance = PLANE_DISTANCE;
		m_canvas.sortingOrder = SORTING_ORDER;
	}
	void Update()
	{
		for(int i = 0, ni = (int)TASK_TYPE.MAX_NUM; i < ni; i++)
		{
			m_taskManager.Execute(i);
		}
	}


	public void SetColor(Color color)
	{
		m_fadeColor = color;
	}
	public void StartFadeIn(float time)
	{
		// Clearing the category first lets a new fade replace one in progress. Fade-in starts
		// fully covered at alpha 1; fade-out starts clear at alpha 0.
		m_taskManager.RemoveCategory((int)TASK_TYPE.FADE);

		SetEnable(true, 1.0f);

		m_taskManager.Add((int)TASK_TYPE.FADE, StateTask_Start);
		m_taskManager.Add((int)TASK_TYPE.FADE, StateTask_FadeIn, time);
		m_taskManager.Add((int)TASK_TYPE.FADE, StateTask_Finish);
	}
	public void StartFadeOut(float time, bool finishEnable)
	{
		m_taskManager.RemoveCategory((int)TASK_TYPE.FADE);

		SetEnable(true, 0);

		m_taskManager.Add((int)TASK_TYPE.FADE, StateTask_Start);
		m_taskManager.Add((int)TASK_TYPE.FADE, StateTask_FadeOut, time);
		m_taskManager.Add((int)TASK_TYPE.FADE, StateTask_Finish, finishEnable);
	}
	public void Stop()
	{
		m_taskManager.RemoveCategory((int)TASK_TYPE.FADE);
		m_taskManager.Add((int)TASK_TYPE.FADE, StateTask_Finish);
	}
	public bool IsFadeWorking()
	{
		// True while any FADE task is still queued, including the Finish step.
		return !m_taskManager.IsEmpty((int)TASK_TYPE.FADE);
	}

	void SetEnable(bool enable, float alpha)
	{
		if (m_fadeImage != null)
		{
			m_fadeImage.color = new Color(m_fadeImage.color.r, m_fadeImage.color.g, m_fadeImage.color.b, alpha);
		}

		// Activating the object is what lets Update, and so the task chain, run.
		gameObject.SetActive(enable);
	}


	//---------------

	bool StateTask_Start(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
	{
		// Holds the chain until Awake has set the fade image.
		if (m_fadeImage == null)
			return false;
		return true;
	}

	bool StateTask_FadeIn(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
	{
		float time = 1;
		if (tParam != null)
		{
			time = (float)tParam;
		}

		// With no time given it uses 1 s. Alpha falls as 1 - rate; with time 2 at 0.5 s, alpha is
		// 0.75, and it ends at exactly 0.
		float rate = fExecSec / time;
		if (rate >= 1.0f)
		{
			m_fadeImage.color = new Color(m_fadeColor.r, m_fadeColor.g, m_fadeColor.b, 0);
			return true;
		}

		float alpha = 1.0f - (rate < 1.0f ? rate : 1.0f);
		m_fadeImage.color = new Color(m_fadeColor.r, m_fadeColor.g, m_fadeColor.b, alpha);
		return false;
	}

	bool StateTask_FadeOut(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
	{
		float time = 1;
		if (tParam != null)
		{
			time = (float)tParam;
		}

		float rate = fExecSec / time;

		if (rate >= 1.0f)
		{
			m_fadeImage.color = new Color(m_fadeColor.r, m_fadeColor.g, m_fadeColor.b, 1.0f);
			return true;
		}

		// Mirror of fade-in: alpha rises with rate and ends at exactly 1.
		float alpha = rate < 1.0f ? rate : 1.0f;
		m_fadeImage.color = new Color(m_fadeColor.r, m_fadeColor.g, m_fadeColor.b, alpha);
		return false;
	}

	bool StateTask_Finish(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
	{
		// With no parameter, as after FadeIn or Stop, the object is hidden. After FadeOut it is
		// hidden only if finishEnable was true, so by default the screen stays covered.
		bool done_finishEnable = true;
		if (tParam != null)  {
			done_finishEnable = (bool)tParam;
		}

		if (done_finishEnable)  {
			SetEnable(false, 0);
		}

		return true;
	}
}

}	// namespace
