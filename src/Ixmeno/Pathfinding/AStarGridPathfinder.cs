/*
 * Serves as its own node provider for the generic A*. Neighbours come from the precomputed
 * AdjacencyFlags of each cell, straight steps cost 1 and diagonal steps √2, and GridTools supplies
 * the estimate. FindShortestPath drains the generic path into a complete list of cells together
 * with its total length.
 */
using System;
using System.Collections.Generic;

namespace Ixmeno.Pathfinding
{
	public class AStarGridPathfinder : IPathfinder<ColRow>, INodeProvider<ColRow>
	{
		private readonly AdjacencyFlags[,] _adjacency;
		private readonly bool _diagonalsAllowed;
		private readonly AStarPathfinder<ColRow> _pathfinder;

		public AStarGridPathfinder(AdjacencyFlags[,] adjacency, bool diagonalsAllowed)
		{
			_adjacency = adjacency;
			_diagonalsAllowed = diagonalsAllowed;
			_pathfinder = new AStarPathfinder<ColRow>(this);
		}

		#region IPathfinder<ColRow> Members
		IPath<ColRow> IPathfinder<ColRow>.FindShortestPath(ColRow start, ColRow end)
		{
			return FindShortestPath(start, end);
		}

		public CompleteGridPath FindShortestPath(ColRow start, ColRow end)
		{
			// An unreachable end gives null, which passes straight through.
			IPath<ColRow> path = _pathfinder.FindShortestPath(start, end);
			if (path == null) {
				return null;
			}
			var cells = new List<ColRow> { path.CurrentNode };
			while (!path.IsFinished) {
				cells.Add(path.GetNextNode());
			}
			// Path lengths run cumulatively from the start, so the length at the last cell is the
			// total.
			return new CompleteGridPath(path.CurrentLength, cells.AsReadOnly());
		}
		#endregion

		#region INodeProvider<ColRow> Members
		IEnumerable<ColRow> INodeProvider<ColRow>.GetAdjacentNodes(ColRow node)
		{
			// Indexed [column, row] like MapPaths' grid, so a cell outside the grid throws.
			AdjacencyFlags adj = _adjacency[node.Column, node.Row];
			// Scans the 3x3 block around the cell. The centre maps to no direction, so the cell
			// never yields itself. With diagonals off, diagonal flags are ignored even when set.
			for (int r = -1; r <= 1; r++) {
				for (int c = -1; c <= 1; c++) {
					if ((adj & DirectionTo(c, r)) != 0 && (_diagonalsAllowed || c == 0 || r == 0)) {
						yield return new ColRow(node.Column + c, node.Row + r);
					}
				}
			}
		}

		double INodeProvider<ColRow>.GetDistanceBetween(ColRow node1, ColRow node2)
		{
			// Meant for adjacent cells only: any pair that differs in both column and row costs
			// √2.
			return node1.Column != node2.Column && node1.Row != node2.Row ? Math.Sqrt(2) : 1;
		}

		double INodeProvider<ColRow>.EstimateDistanceBetween(ColRow node1, ColRow node2)
		{
			return GridTools.CalcGridDistanceBetween(node1, node2, _diagonalsAllowed);
		}
		#endregion

		private static AdjacencyFlags DirectionTo(int columnDelta, int rowDelta)
		{
			// A negative row delta is north, so north means a smaller row; (-1, -1) gives
			// NorthWest.
			if (rowDelta < 0) {
				return columnDelta < 0 ? AdjacencyFlags.NorthWest : columnDelta > 0 ? AdjacencyFlags.NorthEast : AdjacencyFlags.North;
			}
			if (rowDelta > 0) {
				return columnDelta < 0 ? AdjacencyFlags.SouthWest : columnDelta > 0 ? AdjacencyFlags.SouthEast : AdjacencyFlags.South;
			}
			return columnDelta < 0 ? AdjacencyFlags.West : columnDelta > 0 ? AdjacencyFlags.East : 0;
		}
	}
}
