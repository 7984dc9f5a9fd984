/*
 * Binds MapCardCursor to QuestMapManager without adding any member.
 */
using UnityEngine;
using MiniJSON;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapCardCursor : MapCardCursor<QuestMapManager>
	{
	}
}
