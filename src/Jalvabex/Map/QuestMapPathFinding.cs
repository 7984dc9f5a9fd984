/*
 * Binds the generic path finding base to QuestMapManager and adds no members.
 */
using Jalvabex.MapBase;
namespace Jalvabex.Map
{
    public class QuestMapPathFinding : MapPathFinding<QuestMapManager>
    {
    }
}
