// Engine stand-in: UnityEngine.EventSystems.BaseRaycaster, the base of GraphicRaycaster.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Unity's registers itself on enable and unregisters on disable; this doesn't.
	/// </summary>
	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority
		{
			get { return int.MinValue; }
		}

		public virtual int renderOrderPriority
		{
			get { return int.MinValue; }
		}

		public override string ToString()
		{
			return "Name: " + gameObject + "\neventCamera: " + eventCamera + "\nsortOrderPriority: " + sortOrderPriority
				+ "\nrenderOrderPriority: " + renderOrderPriority;
		}
	}
}
