/*
 * Binds MapBackground to QuestMapManager without adding any member.
 */
using UnityEngine;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
    public class QuestMapBackground : MapBackground<QuestMapManager>
    {
    }
}
