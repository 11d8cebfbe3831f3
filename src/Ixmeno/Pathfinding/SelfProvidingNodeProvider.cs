/*
 * Adapts self-providing nodes to INodeProvider by forwarding each call to the first node with the
 * second as its argument. It keeps no state, so the one shared Instance per node type serves every
 * search.
 */
using System.Collections.Generic;

namespace Ixmeno.Pathfinding
{
	public class SelfProvidingNodeProvider<T> : INodeProvider<T> where T : ISelfProvidingNode<T>
	{
		public static readonly SelfProvidingNodeProvider<T> Instance = new SelfProvidingNodeProvider<T>();

		#region INodeProvider<T> Members
		IEnumerable<T> INodeProvider<T>.GetAdjacentNodes(T node)
		{
			return node.GetAdjacentNodes();
		}

		double INodeProvider<T>.GetDistanceBetween(T node1, T node2)
		{
			return node1.GetDistanceTo(node2);
		}

		double INodeProvider<T>.EstimateDistanceBetween(T node1, T node2)
		{
			return node1.EstimateDistanceTo(node2);
		}
		#endregion
	}
}
