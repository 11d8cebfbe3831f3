using System.Collections.Generic;

namespace Ixmeno.Pathfinding
{
	public interface INodeProvider<T>
	{
		IEnumerable<T> GetAdjacentNodes(T node);
		/// <summary>The distance between two adjacent nodes.</summary>
		double GetDistanceBetween(T node1, T node2);
		double EstimateDistanceBetween(T node1, T node2);
	}
}
