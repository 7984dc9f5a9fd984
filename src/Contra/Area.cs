/*
 * Turns a GameUnit into a fixed region: its collision bounds are captured in world space at Awake
 * and served as a rectangle, alongside a depth value.
 */
using UnityEngine;

namespace Contra {
    public class Area : GameUnit
    {
        /////////////////////////////////////////////////////////////////////
        // Field

        protected float m_basePositionZ = 0.0f;
		protected Rect  m_areaRect = new Rect();

		/////////////////////////////////////////////////////////////////////
		// Method

		protected override void Awake ()
		{
			base.Awake();

			// Captured once, so moving the unit afterwards does not change what GetAreaRect
			// returns.
			m_areaRect = GetUnitCollisionWorldBounds();
		}

		public virtual Rect GetAreaRect ()
		{
			return m_areaRect;
		}

        // 奥行きの座標を取得
        public float GetPositionZ()
        {
            return m_basePositionZ;
        }

		protected override void Construct (ContraType.UNIT_TYPE type)
		{
			if  (type == ContraType.UNIT_TYPE.NONE) {
				type = ContraType.UNIT_TYPE.AREA;
			}

			base.Construct(type);
		}
    }
}
