/*
 * Base for quest map managers that gives each one a point-keyed ObjDic of cells. The dictionary is
 * created anew in Initialize and is null before it.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapManagerBase : MapBase.MapManagerBase<QuestMapManager>
	{
		public Dictionary<MapUtil.Point, QuestMapPiece> ObjDic { get; protected set; }

		public override void Initialize (QuestMapManager questMapManager)
		{
			base.Initialize (questMapManager);
			ObjDic = new Dictionary<MapUtil.Point, QuestMapPiece> ();
		}
	}
}
