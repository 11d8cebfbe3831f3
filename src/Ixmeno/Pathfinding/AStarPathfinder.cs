/*
 * A* search with duplicate queue entries: a node is enqueued again whenever a shorter length
 * reaches it, and entries for nodes already in closed are skipped on dequeue. The priority is the
 * length from the start plus the provider's estimate to the end. lengths holds the best known
 * length and previous the node it came from. When end is dequeued, Path rebuilds the route by
 * following previous backwards.
 */
using System;
using System.Collections.Generic;

namespace Ixmeno.Pathfinding
{
	public class AStarPathfinder<T> : IPathfinder<T>
	{
		private readonly INodeProvider<T> _provider;

		public AStarPathfinder(INodeProvider<T> provider)
		{
			_provider = provider;
		}

		public IPath<T> FindShortestPath(T start, T end)
		{
			var comparer = EqualityComparer<T>.Default;
			var lengths = new Dictionary<T, double>();
			var previous = new Dictionary<T, T>();
			var closed = new HashSet<T>();
			var open = new PriorityQueue<T, double>();
			lengths[start] = 0;
			open.Enqueue(start, _provider.EstimateDistanceBetween(start, end));

			while (open.Count > 0) {
				T node = open.Dequeue();
				// End is tested when dequeued, not when discovered, so a start equal to end
				// returns a one-node path of length 0.
				if (comparer.Equals(node, end)) {
					return new Path(node, lengths, previous);
				}
				// Add fails for a node already expanded, which skips its outdated extra entries.
				if (!closed.Add(node)) {
					continue;
				}
				foreach (T next in _provider.GetAdjacentNodes(node)) {
					double length = lengths[node] + _provider.GetDistanceBetween(node, next);
					double known;
					// A shorter length overwrites the predecessor and queues the node again
					// instead of changing its old entry.
					if (!lengths.TryGetValue(next, out known) || length < known) {
						lengths[next] = length;
						previous[next] = node;
						open.Enqueue(next, length + _provider.EstimateDistanceBetween(next, end));
					}
				}
			}
			// The queue ran dry without reaching end, so there is no path.
			return null;
		}

		private class Path : IPath<T>
		{
			private readonly List<T> _nodes = new List<T>();
			private readonly List<double> _lengths = new List<double>();
			private int _cur;

			internal Path(T end, Dictionary<T, double> lengths, Dictionary<T, T> previous)
			{
				// Walks previous from end back to start, inserting at the front so both lists run
				// from start to end. The start has no predecessor, which stops the loop. Start A,
				// A to B costing 1 and B to C costing √2 give nodes A, B, C with lengths 0, 1,
				// 2.414.
				for (T node = end; ; node = previous[node]) {
					_nodes.Insert(0, node);
					_lengths.Insert(0, lengths[node]);
					if (!previous.ContainsKey(node)) {
						break;
					}
				}
			}

			#region IPath<T> Members
			T IPath<T>.CurrentNode
			{
				get { return _nodes[_cur]; }
			}

			double IPath<T>.CurrentLength
			{
				get { return _lengths[_cur]; }
			}

			bool IPath<T>.IsFinished
			{
				// A one-node path is finished from the outset.
				get { return _cur == _nodes.Count - 1; }
			}

			T IPath<T>.GetNextNode()
			{
				if (_cur == _nodes.Count - 1) {
					throw new InvalidOperationException("The path has been finished; there is no next node to retrieve.");
				}
				// The cursor advances first, so the call returns the new current node.
				return _nodes[++_cur];
			}
			#endregion
		}
	}
}
