/*
 * A forward-only cursor over a route: the current node, the length up to it, whether it is the
 * last node, and a step to the next one, which in AStarPathfinder throws once finished.
 */
namespace Ixmeno.Pathfinding
{
	public interface IPath<T>
	{
		T CurrentNode { get; }
		double CurrentLength { get; }
		bool IsFinished { get; }
		T GetNextNode();
	}
}
