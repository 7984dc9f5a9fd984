/*
 * Raycaster whose sortOrderPriority is 200 minus uiPriority, so the default 10 gives 190.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Contra
{
	public class ContraGraphicRaycaster : GraphicRaycaster
	{
		public int uiPriority = 10;

		public override int sortOrderPriority
		 {
			 get { return 200 - uiPriority; }
		 }
	}
}
