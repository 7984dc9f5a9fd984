/*
 * Galactic operation pathfinding that inherits all of MapPathFinding's behaviour for GOManager.
 */
using Jalvabex.MapBase;
namespace Jalvabex.GalacticOperations
{
	public class GOPathFinding : MapPathFinding<GOManager>
	{

	}
}
