/*
 * A GameUnit with no behaviour of its own, which registers as DECORATION whenever no more specific
 * unit type is requested.
 */
using UnityEngine;

namespace Contra {
	public class Decoration : GameUnit
    {
        /////////////////////////////////////////////////////////////////////
        // Method

        protected override void Construct (ContraType.UNIT_TYPE type)
        {
            if (type == ContraType.UNIT_TYPE.NONE) {
                type = ContraType.UNIT_TYPE.DECORATION;
            }

            base.Construct(type);
        }
    }
}
