/*
 * Initializes through its base class only, and its per-frame Update has no body.
 */
using UnityEngine;

namespace Jalvabex.Map
{
	public class QuestMapEffectManager : QuestMapManagerBase
	{
		public override void Initialize (QuestMapManager questMapManager)
		{
			base.Initialize (questMapManager);
		}

		private void Update ()
		{
		}
	}
}
