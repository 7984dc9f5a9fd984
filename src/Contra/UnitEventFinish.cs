/*
 * Event unit with an overridable FinishEvent hook that does nothing by default; it registers as
 * EVENT type.
 */
using UnityEngine;

namespace Contra
{
	public class UnitEventFinish : GameUnit
	{
		public UnitEventFinish()
		{
		}

		public virtual void FinishEvent()
		{
		}

		protected override void Construct(ContraType.UNIT_TYPE type)
		{
			if (type == ContraType.UNIT_TYPE.NONE)
			{
				type = ContraType.UNIT_TYPE.EVENT;
			}
			base.Construct(type);
		}
	}
}
