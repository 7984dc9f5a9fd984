/*
 * Holds a non-generic event controller base plus a generic form keyed by event type. The generic
 * form adds itself to the shared UnitEventContainer under TEvent in Awake and removes itself in
 * OnDestroy. It skips both steps when no shared work exists. Both forms register as EVENT type by
 * default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Contra
{
	public class UnitEventController : GameUnit
	{
		public UnitEventController()
		{
		}

		/// <summary>
		/// Returns true for every message unless overridden.
		/// </summary>
		public virtual bool HandleMessage(string message, UnitEvent sender)
		{
			return true;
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

	public class UnitEventController<TEvent> : UnitEventController where TEvent : UnitEvent
	{
		public UnitEventController()
		{
		}

		private void Awake()
		{
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			if (commonWork != null)
			{
				commonWork.UnitEventContainer.Add<TEvent>(this);
			}
			base.Awake();
		}

		private void OnDestroy()
		{
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			if (commonWork != null)
			{
				commonWork.UnitEventContainer.Remove<TEvent>(this);
			}
			base.OnDestroy();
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
