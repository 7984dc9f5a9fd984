/*
 * Scrolls a shop panel vertically by mouse drag, keeps it moving with decaying momentum after
 * release, and clamps its y between m_UpperLimit and m_LowerLimit. CanControl switches all of this
 * on or off.
 */
using UnityEngine;

namespace Jalvabex.Shop
{
    //ショップパネルにスクロールをつける
    public class PanelScroll : MonoBehaviour
    {
        //スクロール対象のRectTransform
        private RectTransform rectTransform;

        public float m_Speed = 150.0f;//スクロールのスピード
        public float m_UpperLimit;//アイテムが上端に到達したとき
        public float m_LowerLimit = 1000f;//アイテムが下端に到達した時

        Vector3 mousePos;
        float m_Scroll;

        public bool m_ControlFlag = true;

        public float m_SpeedDrag = 0.5f;
        public float reduction = 1.1f;

        void Start()
        {
            //Scrollbar（スクロールするパネル）のRectTransformを取得
            rectTransform = GetComponent<RectTransform>();
        }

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
                    // Scroll step is the mouse's y movement since the last frame times
                    // m_SpeedDrag, so 20 pixels at 0.5 gives 10.
                    m_Scroll = (Input.mousePosition.y - mousePos.y) * m_SpeedDrag;

                    rectTransform.anchoredPosition += new Vector2(0, m_Scroll);
                    mousePos = Input.mousePosition;
                }

                // Dividing by reduction every frame gives the momentum: 10 becomes about 9.09,
                // then 8.26. While the button is held, this reduced step is also added in the same
                // frame.
                m_Scroll /= reduction;

                rectTransform.anchoredPosition += new Vector2(0, m_Scroll);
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

        /// <summary>
        /// When false, Update does nothing, so any leftover momentum pauses and resumes once
        /// enabled again.
        /// </summary>
        public void CanControl(bool flag)
        {
            m_ControlFlag = flag;
        }
    }
}
