/*
 * Binds the generic piece cursor base to QuestMapManager and adds no members.
 */
using Jalvabex.MapBase;
using UnityEngine;
namespace Jalvabex.Map
{
    public class QuestMapPieceCursor : MapPieceCursor<QuestMapManager>
    {
    }
}
