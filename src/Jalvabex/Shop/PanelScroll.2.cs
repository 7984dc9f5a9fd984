/*
 * Scrolls its RectTransform vertically by drag: while the button is held, each frame's pointer
 * delta times m_SpeedDrag moves the panel. After that, the last delta keeps being applied, divided
 * by reduction every frame. The y position is clamped between the two limits.
 */
using UnityEngine;

namespace JALVABEX.Shop
{
	/// <summary>
	/// パネルの上で、指ドラッグでスクロールさせる
	/// </summary>
	public class PanelScroll : MonoBehaviour {
		RectTransform rectTransform;
		
		//位置
		public float m_UpperLimit;
		public float m_LowerLimit = 1000f;
	
		Vector3 mousePos = new Vector3();
		
		float m_Scroll;
		public float reduction = 1.1f;
		
		public float m_Speed = 150f;			//スライド上スピード
		public float m_SpeedDrag = 0.5f;			//スライド上スピード
		public bool m_ControlFlag = true;
		
		void Start () {
			rectTransform = this.GetComponent<RectTransform>();
	    }
	    
	    void Update () {
			if(m_ControlFlag)
			{
				// クリックして
				if (Input.GetMouseButtonDown(0))
				{
					mousePos = Input.mousePosition;
				}
				
				// ドラック
				if (Input.GetMouseButton(0))
				{
					m_Scroll = (Input.mousePosition.y - mousePos.y) * m_SpeedDrag;
					rectTransform.anchoredPosition += new Vector2(0, m_Scroll);
					mousePos = Input.mousePosition;
				}
				
				// This runs every frame, so a delta of 10 continues as 9.09, then 8.26, after
				// release; reduction must exceed 1 for the motion to settle.
				m_Scroll = m_Scroll / reduction;
				rectTransform.anchoredPosition += new Vector2(0, m_Scroll);
				
				//上限
				if (rectTransform.anchoredPosition.y < m_UpperLimit) {
					// Clamping also resets x to 0.
					rectTransform.anchoredPosition = new Vector2(0, m_UpperLimit);
				}
				//下限
				else if (rectTransform.anchoredPosition.y > m_LowerLimit)
				{
					rectTransform.anchoredPosition = new Vector2(0, m_LowerLimit);
				}
			}
		}
		
		void Limit()
		{
		}


		/// <summary>
		/// Cans the control.
		/// </summary>
		/// <param name="flag">If set to <c>true</c> flag.</param>
		public void CanControl(bool flag)
		{
			m_ControlFlag = flag;
		}
	}
}
