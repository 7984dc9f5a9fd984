/*
 * Decoration unit that registers as a background, using BACKGROUND whenever no unit type is given.
 */
using UnityEngine;

namespace Contra
{
	public class Background : Decoration
	{
		public Background()
		{
		}

		protected override void Construct(ContraType.UNIT_TYPE type)
		{
			if (type == ContraType.UNIT_TYPE.NONE)
			{
				type = ContraType.UNIT_TYPE.BACKGROUND;
			}
			base.Construct(type);
		}
	}
}
