/*
 * Binds MapCard to QuestMapManager without adding any member.
 */
using UnityEngine;
using MiniJSON;
using Jalvabex.Core;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
	public class QuestMapCard : MapCard<QuestMapManager>
	{
	}
}
