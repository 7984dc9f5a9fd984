/*
 * Event trigger unit whose start check returns false and whose active check returns true by
 * default; it registers as EVENT type.
 */
using UnityEngine;

namespace Contra
{
	public class UnitEventTrigger : GameUnit
	{
		public UnitEventTrigger()
		{
		}

		public virtual bool CheckStartEvent()
		{
			return false;
		}

		public virtual bool CheckActive()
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

		/// <summary>
		/// Reads the current scene block from the level player, which requires a live engine
		/// instance.
		/// </summary>
		protected LORBERIA.SceneBlock GetCurrentSceneBlock()
		{
			LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
			return levelPlayer.GetCurrentSceneBlock();
		}
	}
}
