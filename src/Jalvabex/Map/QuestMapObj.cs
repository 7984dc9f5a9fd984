/*
 * Binds the generic map object base to QuestMapManager and adds no members.
 */
using Jalvabex.MapBase;
using UnityEngine;
namespace Jalvabex.Map
{
    public class QuestMapObj : MapObj<QuestMapManager>
    {
    }
}
