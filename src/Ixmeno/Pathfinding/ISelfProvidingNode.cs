/*
 * Lets a node type supply its own neighbours, step costs and estimates, through
 * SelfProvidingNodeProvider.
 */
using System.Collections.Generic;

namespace Ixmeno.Pathfinding
{
	public interface ISelfProvidingNode<T>
	{
		IEnumerable<T> GetAdjacentNodes();
		double GetDistanceTo(T node);
		double EstimateDistanceTo(T node);
	}
}
