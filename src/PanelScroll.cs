/*
 * Scrolls a UI panel vertically: while the left mouse button is held, the panel follows the
 * pointer's vertical movement scaled by m_SpeedDrag, then the last step decays each frame so the
 * panel coasts, and the position stays clamped between m_UpperLimit and m_LowerLimit.
 */
using UnityEngine;

public class PanelScroll : MonoBehaviour
{
	RectTransform rectTransform;

	public float m_UpperLimit = 0f;

	private Vector3 mousePos;
	private float m_Scroll;
	public float m_Speed = 150f;
	public float m_SpeedDrag = 0.5f;
	public float m_LowerLimit = 1000f;
	public bool m_ControlFlag = true;

	public float reduction = 1.1f;

	// Use this for initialization
	void Start()
	{

		rectTransform = GetComponent<RectTransform>();
	}

	// Update is called once per frame
	void Update()
	{
		if (m_ControlFlag)
		{
			if (Input.GetMouseButtonDown(0))
			{
				mousePos = Input.mousePosition;
			}
			if (Input.GetMouseButton(0))
			{
				m_Scroll = (Input.mousePosition.y - mousePos.y) * m_SpeedDrag;
				rectTransform.anchoredPosition += new Vector2(0f, m_Scroll);
				mousePos = Input.mousePosition;
			}

			// With reduction 1.1, a 10-unit step becomes about 9.09, then 8.26; on a drag frame
			// this is added on top of the drag move.
			m_Scroll /= reduction;
			rectTransform.anchoredPosition += new Vector2(0f, m_Scroll);

			if (rectTransform.anchoredPosition.y < m_UpperLimit)
			{
				// Clamping also resets x to 0.
				rectTransform.anchoredPosition = new Vector2(0, m_UpperLimit);
			}
			else if (rectTransform.anchoredPosition.y > m_LowerLimit)
			{
				rectTransform.anchoredPosition = new Vector2(0, m_LowerLimit);
			}
		}
	}

	void Limit()
	{
	}
	public void CanControl(bool flag)
	{
		m_ControlFlag = flag;
	}
}
