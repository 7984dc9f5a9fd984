/*
 * Declares QuestMapUtil as a subclass of MapUtil that adds no members.
 */
using Jalvabex.Consts;
using Jalvabex.Controllers;
using Jalvabex.MapBase;

namespace Jalvabex.Map
{
    public class QuestMapUtil : MapUtil {}
}
