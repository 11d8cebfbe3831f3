/*
 * Answers grid path queries in two levels. The constructor cuts the passability grid into
 * fixed-size regions and flood-fills each region into locally connected pieces. Each piece gets
 * one representative CoarseNode, and representatives of neighboring regions are linked when a grid
 * path joins them inside those regions. FindShortestPath maps start and end to their pieces' nodes
 * and asks the coarse pathfinder for a route over that graph. The returned Path then walks real
 * cells lazily: it asks the fine grid pathfinder for short legs toward upcoming coarse nodes and
 * replans as regions are crossed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixmeno.Geometry.Dim2;

namespace Ixmeno.Pathfinding
{
	public class CoarseGridPathfinderWrapper : IPathfinder<ColRow>
	{
		private readonly IPathfinder<ColRow> _gridPathfinder;
		private readonly IPathfinder<CoarseNode> _coarsePathfinder;
		/// <summary>
		/// Width (Column) and height (Row) of one region in cells; a zero in either makes the
		/// constructor's divisions throw DivideByZeroException.
		/// </summary>
		private readonly ColRow _coarseCellSize;
		/// <summary>
		/// Indexed [regionColumn, regionRow]; the last column and row of regions are narrower than
		/// _coarseCellSize when the grid size is not a multiple of it.
		/// </summary>
		private readonly CoarseRegion[,] _coarseRegions;

		public CoarseGridPathfinderWrapper(bool[,] passability, AdjacencyFlags[,] adjacency, bool diagonalsAllowed, ColRow coarseCellSize, IPathfinder<ColRow> gridPathfinder, IPathfinder<CoarseNode> coarsePathfinder)
		{
			if (passability == null) {
				throw new ArgumentNullException("passability");
			}

			_coarseCellSize = coarseCellSize;
			_gridPathfinder = gridPathfinder;
			_coarsePathfinder = coarsePathfinder;

			// Ceiling division: 25 columns with a region width of 10 gives 25 / 10 = 2, and since
			// 2 * 10 = 20 < 25 the count rises to 3, the last region covering columns 20 to 24.
			int numRegionsX = passability.GetLength(0)/coarseCellSize.Column;
			if (numRegionsX*coarseCellSize.Column < passability.GetLength(0)) {
				numRegionsX++;
			}
			int numRegionsY = passability.GetLength(1)/coarseCellSize.Row;
			if (numRegionsY*coarseCellSize.Row < passability.GetLength(1)) {
				numRegionsY++;
			}
			_coarseRegions = new CoarseRegion[numRegionsX, numRegionsY];

			for (int y = 0; y < numRegionsY; y++) {
				for (int x = 0; x < numRegionsX; x++) {
					_coarseRegions[x, y] = CreateCoarseRegion(x, y, passability, adjacency, diagonalsAllowed);
				}
			}

			// Runs only after every region is built, because ConnectNodeToNeighbors reads the node
			// sets of the regions beside and below it.
			for (int y = 0; y < numRegionsY; y++) {
				for (int x = 0; x < numRegionsX; x++) {
					ConnectNodeToNeighbors(x, y, passability, diagonalsAllowed);
				}
			}
		}

		/// <summary>
		/// CoarseNode implements ISelfProvidingNode, so a coarse pathfinder can get adjacency and
		/// distances from the nodes themselves through this shared provider.
		/// </summary>
		public static INodeProvider<CoarseNode> CoarseNodeProvider = SelfProvidingNodeProvider<CoarseNode>.Instance;

		#region IPathfinder<ColRow> Members
		/// <summary>
		/// Forwards to the public overload, which returns the concrete Path type.
		/// </summary>
		IPath<ColRow> IPathfinder<ColRow>.FindShortestPath(ColRow start, ColRow end)
		{
			return FindShortestPath(start, end);
		}

		public virtual Path FindShortestPath(ColRow start, ColRow end)
		{
			// Region indices come from integer division, e.g. cell (25, 7) with 10x10 regions lies
			// in region (2, 0).
			ColRow startCoarse = CellToCoarseNode(start);
			ColRow endCoarse = CellToCoarseNode(end);

			CoarseRegion startRegion = _coarseRegions[startCoarse.Column, startCoarse.Row];
			CoarseRegion endRegion = _coarseRegions[endCoarse.Column, endCoarse.Row];

			// Offset inside the region: (25, 7) in region (2, 0) becomes (5, 7), the index into
			// that region's LocalFloodGrid.
			var startRelativeCell = new ColRow(start.Column - (startCoarse.Column*_coarseCellSize.Column), start.Row - (startCoarse.Row*_coarseCellSize.Row));
			var endRelativeCell = new ColRow(end.Column - (endCoarse.Column*_coarseCellSize.Column), end.Row - (endCoarse.Row*_coarseCellSize.Row));

			short startFloodVal = startRegion.LocalFloodGrid[startRelativeCell.Column, startRelativeCell.Row];
			short endFloodVal = endRegion.LocalFloodGrid[endRelativeCell.Column, endRelativeCell.Row];

			// Flood value 0 marks an impassable cell and has no node, so a start or end on a
			// blocked cell makes this lookup throw KeyNotFoundException.
			CoarseNode startNode = startRegion.Nodes[startFloodVal];
			CoarseNode endNode = endRegion.Nodes[endFloodVal];

			// A null coarse path means the two pieces are not joined in the node graph, and null
			// is passed on to the caller.
			var coarsePath = _coarsePathfinder.FindShortestPath(startNode, endNode);

			if (coarsePath != null) {
				return new Path(this, start, end, coarsePath);
			}
			else {
				return null;
			}
		}
		#endregion

		#region Coarse structure construction
		/// <summary>
		/// Per-region data: LocalFloodGrid holds region-relative flood numbers (0 for impassable,
		/// then 1 upward per connected piece), and Nodes maps each flood number to its
		/// representative node.
		/// </summary>
		private class CoarseRegion
		{
			public CoarseRegion(short[,] localFloodGrid, Dictionary<short, CoarseNode> nodes)
			{
				LocalFloodGrid = localFloodGrid;
				Nodes = nodes;
			}

			public readonly short[,] LocalFloodGrid;
			public readonly Dictionary<short, CoarseNode> Nodes;
		}

		private CoarseRegion CreateCoarseRegion(int x, int y, bool[,] passability, AdjacencyFlags[,] adjacency, bool diagonalsAllowed)
		{
			var result = new Dictionary<short, CoarseNode>();

			// The last region in a row or column is clipped to the grid edge so the flood fill
			// stays in bounds.
			var coarseCell = new IntRect(x*_coarseCellSize.Column, y*_coarseCellSize.Row, _coarseCellSize.Column, _coarseCellSize.Row);
			if (coarseCell.Right > passability.GetLength(0)) {
				coarseCell.Right = passability.GetLength(0);
			}
			if (coarseCell.Top > passability.GetLength(1)) {
				coarseCell.Top = passability.GetLength(1);
			}

			//the existing flood grid might be useful for doing preliminary checks,
			//but we still need to use a reworked grid; there's no easy way
			//to extract the CoarseGrid from the existing flood grid in a useful format
			short[,] localFlood = GridTools.CreateFloodGrid(passability, adjacency, diagonalsAllowed, coarseCell);

			// For each local flood number, coarseFloodRegions grows the bounding box of its cells
			// and coarseFloodGrid collects the cells themselves.
			var coarseFloodRegions = new Dictionary<short, IntRect>();
			var coarseFloodGrid = new Dictionary<short, HashSet<ColRow>>();
			for (int occY = coarseCell.Bottom; occY < coarseCell.Top; occY++) {
				for (int occX = coarseCell.Left; occX < coarseCell.Right; occX++) {
					// localFlood is indexed relative to the region's origin, while occX and occY
					// are absolute.
					var localFloodNumber = localFlood[occX - coarseCell.X, occY - coarseCell.Y];
					if (localFloodNumber != 0) {
						var occCell = new IntRect(occX, occY, 1, 1);
						var envelopeOfFlood = coarseFloodRegions.ContainsKey(localFloodNumber) ?
						                      coarseFloodRegions[localFloodNumber].Union(occCell) : occCell;
						coarseFloodRegions[localFloodNumber] = envelopeOfFlood;
						HashSet<ColRow> floodCells;
						if (coarseFloodGrid.ContainsKey(localFloodNumber)) {
							floodCells = coarseFloodGrid[localFloodNumber];
						}
						else {
							floodCells = new HashSet<ColRow>();
							coarseFloodGrid.Add(localFloodNumber, floodCells);
						}
						floodCells.Add(new ColRow(occX, occY));
					}
				}
			}

			//we need to select the cell closest to the center of the region to use as the coarse flood representative
			foreach (var floodNum in coarseFloodRegions.Keys) {
				var envelopeOfFlood = coarseFloodRegions[floodNum];
				ColRow center = envelopeOfFlood.Center;
				var floodCells = coarseFloodGrid[floodNum];
				ColRow nodeLocation = new ColRow();
				double minDist = double.MaxValue;
				// Scans every member cell for the smallest grid distance to the box center, which
				// may be blocked or belong to another piece; on ties the first cell enumerated
				// wins because the comparison is strict.
				foreach (var occCell in floodCells) {
					double distToCenter = DistanceBetween(occCell, center, diagonalsAllowed);
					if (distToCenter < minDist) {
						nodeLocation = occCell;
						minDist = distToCenter;
					}
				}
				result.Add(floodNum, new CoarseNode(nodeLocation, diagonalsAllowed));
			}

			return new CoarseRegion(localFlood, result);
		}

		/// <summary>
		/// Links each node of region (x, y) to nodes of region (x + 1, y) and region (x, y + 1),
		/// and, with diagonals allowed, to (x - 1, y + 1) and (x + 1, y + 1). Each pair of
		/// neighboring regions is handled from one side only, and TryConnectNodes adds both
		/// directions, so no pair reaches Dictionary.Add twice. Every direction searches a
		/// passability copy of just the combined area with a fresh A* pathfinder, so a link exists
		/// only if the path stays inside it.
		/// </summary>
		private void ConnectNodeToNeighbors(int x, int y, bool[,] passability, bool diagonalsAllowed)
		{
			foreach (var node in _coarseRegions[x, y].Nodes.Values) {
				if (x < _coarseRegions.GetLength(0) - 1) {
					// Rectangle spanning this region and the one to its right, e.g. region (1, 0)
					// with 10x10 regions gives origin (10, 0) and size 20x10; node locations are
					// shifted into this frame.
					var rect = new IntRect(x*_coarseCellSize.Column, y*_coarseCellSize.Row, _coarseCellSize.Column*2, _coarseCellSize.Row);
					var relOurLoc = new ColRow(node.Location.Column - rect.X, node.Location.Row - rect.Y);
					// Cells of rect beyond the grid edge stay false in the copy, so a clipped last
					// region is treated as blocked past the edge.
					var grid = CopyPassability(rect, passability);
					var adj = GridTools.CreateAdjacencyGrid(grid, diagonalsAllowed);
					var pathfinder = new AStarGridPathfinder(adj, diagonalsAllowed);

					foreach (var potentialNode in _coarseRegions[x+1, y].Nodes.Values) {
						TryConnectNodes(rect.Location, relOurLoc, pathfinder, node, potentialNode);
					}
				}

				if (y < _coarseRegions.GetLength(1) - 1) {
					var rect = new IntRect(x*_coarseCellSize.Column, y*_coarseCellSize.Row, _coarseCellSize.Column, _coarseCellSize.Row*2);
					var relOurLoc = new ColRow(node.Location.Column - rect.X, node.Location.Row - rect.Y);
					var grid = CopyPassability(rect, passability);
					var adj = GridTools.CreateAdjacencyGrid(grid, diagonalsAllowed);
					var pathfinder = new AStarGridPathfinder(adj, diagonalsAllowed);

					foreach (var potentialNode in _coarseRegions[x, y+1].Nodes.Values) {
						TryConnectNodes(rect.Location, relOurLoc, pathfinder, node, potentialNode);
					}
				}

				if (diagonalsAllowed) {
					if (x > 0 && y < _coarseRegions.GetLength(1) - 1) {
						// The 2x2 block of regions starts one region to the left so it contains
						// both (x, y) and (x - 1, y + 1).
						var rect = new IntRect((x - 1)*_coarseCellSize.Column, y*_coarseCellSize.Row, _coarseCellSize.Column*2, _coarseCellSize.Row*2);
						var relOurLoc = new ColRow(node.Location.Column - rect.X, node.Location.Row - rect.Y);
						var grid = CopyPassability(rect, passability);
						var adj = GridTools.CreateAdjacencyGrid(grid, true);
						var pathfinder = new AStarGridPathfinder(adj, true);

						foreach (var potentialNode in _coarseRegions[x - 1, y + 1].Nodes.Values) {
							TryConnectNodes(rect.Location, relOurLoc, pathfinder, node, potentialNode);
						}
					}

					if (x < _coarseRegions.GetLength(0) - 1 && y < _coarseRegions.GetLength(1) - 1) {
						var rect = new IntRect(x*_coarseCellSize.Column, y*_coarseCellSize.Row, _coarseCellSize.Column*2, _coarseCellSize.Row*2);
						var relOurLoc = new ColRow(node.Location.Column - rect.X, node.Location.Row - rect.Y);
						var grid = CopyPassability(rect, passability);
						var adj = GridTools.CreateAdjacencyGrid(grid, true);
						var pathfinder = new AStarGridPathfinder(adj, true);

						foreach (var potentialNode in _coarseRegions[x + 1, y + 1].Nodes.Values) {
							TryConnectNodes(rect.Location, relOurLoc, pathfinder, node, potentialNode);
						}
					}
				}
			}
		}

		/// <summary>
		/// Translates the candidate's absolute location into the rectangle's frame and, when the
		/// local A* finds a path, records its TotalLength as the edge weight in both nodes.
		/// </summary>
		private static void TryConnectNodes(ColRow offset, ColRow relOurLoc, AStarGridPathfinder pathfinder, CoarseNode node, CoarseNode potentialNode)
		{
			var relTheirLoc = new ColRow(potentialNode.Location.Column - offset.Column,
			                             potentialNode.Location.Row - offset.Row);
			var path = pathfinder.FindShortestPath(relOurLoc, relTheirLoc);
			if (path != null) {
				node.AddNeighbor(potentialNode, path.TotalLength);
				potentialNode.AddNeighbor(node, path.TotalLength);
			}
		}

		/// <summary>
		/// Returns an array the size of copyRect with copyRect's origin at [0, 0]; the loop bounds
		/// skip any part of copyRect outside the grid.
		/// </summary>
		private static bool[,] CopyPassability(IntRect copyRect, bool[,] passability)
		{
			var copy = new bool[copyRect.Width, copyRect.Height];
			for (var row = copyRect.Bottom; row < copyRect.Top && row < passability.GetLength(1); row++) {
				for (var column = copyRect.Left; column < copyRect.Right && column < passability.GetLength(0); column++) {
					copy[column - copyRect.X, row - copyRect.Y] = passability[column, row];
				}
			}
			return copy;
		}

		private static double DistanceBetween(ColRow point1, ColRow point2, bool diagonalsAllowed)
		{
			return GridTools.CalcGridDistanceBetween(point1, point2, diagonalsAllowed);
		}
		#endregion

		#region Conversion operations
		/// <summary>
		/// Integer division turns a cell into its region index; with width 10, columns 0 to 9 map
		/// to region column 0.
		/// </summary>
		private ColRow CellToCoarseNode(ColRow cell)
		{
			return new ColRow(cell.Column / _coarseCellSize.Column, cell.Row / _coarseCellSize.Row);
		}
		#endregion

		#region Path/Node structures
		/// <summary>
		/// Graph node for one connected piece of one region, placed at a cell of that piece; edges
		/// live in _neighbors, weighted by grid path length.
		/// </summary>
		public class CoarseNode : ISelfProvidingNode<CoarseNode>
		{
			internal CoarseNode(ColRow location, bool diagonalsAllowed)
			{
				Location = location;
				_diagonalsAllowed = diagonalsAllowed;
			}

			internal ColRow Location { get; private set; }

			internal void AddNeighbor(CoarseNode node, double dist)
			{
				_neighbors.Add(node, dist);
			}

			#region ISelfProvidingNode<CoarseNode> Members
			IEnumerable<CoarseNode> ISelfProvidingNode<CoarseNode>.GetAdjacentNodes()
			{
				return _neighbors.Keys;
			}

			double ISelfProvidingNode<CoarseNode>.GetDistanceTo(CoarseNode node)
			{
				// Valid only for nodes in _neighbors; any other node throws KeyNotFoundException.
				return _neighbors[node];
			}

			double ISelfProvidingNode<CoarseNode>.EstimateDistanceTo(CoarseNode node)
			{
				// Estimate is the grid distance between the two representative cells, using the
				// same diagonal setting as the grid.
				return DistanceBetween(Location, node.Location, _diagonalsAllowed);
			}
			#endregion

			private readonly bool _diagonalsAllowed;
			private readonly Dictionary<CoarseNode, double> _neighbors = new Dictionary<CoarseNode, double>();
		}

		/// <summary>
		/// Yields cells lazily: the grid leg targets the coarse node after the next one (or the end
		/// cell once the coarse path runs out), and GetNextCell moves that target forward as
		/// regions are entered.
		/// </summary>
		public class Path : IPath<ColRow>
		{
			private readonly CoarseGridPathfinderWrapper _owner;
			private readonly IPath<CoarseNode> _coarsePath;
			private readonly ColRow _end;
			private CoarseNode _prevCoarseNode;
			private IPath<ColRow> _gridPath;

			internal Path(CoarseGridPathfinderWrapper owner, ColRow start, ColRow end, IPath<CoarseNode> coarsePath)
			{
				_owner = owner;
				_coarsePath = coarsePath;
				_end = end;

				// Advancing twice makes the third coarse node the target and remembers the second;
				// e.g. coarse nodes A, B, C, D leave _prevCoarseNode = B and the current node C.
				_prevCoarseNode = _coarsePath.CurrentNode;
				for (int i = 0; i < 2 && !_coarsePath.IsFinished; i++) {
					_prevCoarseNode = _coarsePath.CurrentNode;
					_coarsePath.GetNextNode();
				}

				// When the coarse path ends within those two steps, the walk is a single direct
				// grid path from start to end.
				if (_coarsePath.IsFinished) {
					_gridPath = _owner._gridPathfinder.FindShortestPath(start, end);
				}
				else {
					_gridPath = _owner._gridPathfinder.FindShortestPath(start, _coarsePath.CurrentNode.Location);
				}
			}

			#region IPath<ColRow> Members
			ColRow IPath<ColRow>.CurrentNode
			{
				get { return CurrentCell; }
			}

			ColRow IPath<ColRow>.GetNextNode()
			{
				return GetNextCell();
			}

			public ColRow CurrentCell {
				get {
					if (_gridPath != null) {
						return _gridPath.CurrentNode;
					}
					else {
						// Reached when the grid pathfinder returned null for the current leg.
						throw new InconsistentGridException();
					}
				}
			}

			/// <summary>
			/// Each step adds the change in the current leg's length, because a replanned leg
			/// starts counting from zero again.
			/// </summary>
			public double CurrentLength { get; private set; }

			public bool IsFinished
			{
				get { return _coarsePath.IsFinished && _gridPath.IsFinished; }
			}
			#endregion

			public ColRow GetNextCell()
			{
				if (IsFinished) {
					throw new InvalidOperationException("The path has been finished; there is no next cell to retrieve.");
				}

				double origLength = _gridPath.CurrentLength;
				_gridPath.GetNextNode();
				double newLength = _gridPath.CurrentLength;

				CurrentLength += newLength - origLength;

				ColRow thisInCoarse = _owner.CellToCoarseNode(_gridPath.CurrentNode);
				ColRow prevInCoarse = _owner.CellToCoarseNode(_prevCoarseNode.Location);

				bool coarseWasChanged = false;
				// Pushes the coarse target forward while the walker is in the previous node's
				// region, already in the target's region, or at the end of its leg. Example: with
				// previous B and target C, stepping into B's region makes C previous and D target;
				// stepping straight into C's region matches twice and ends with previous D and
				// target E.
				while (!_coarsePath.IsFinished && (thisInCoarse == prevInCoarse ||
						thisInCoarse == _owner.CellToCoarseNode(_coarsePath.CurrentNode.Location) ||
							_gridPath.IsFinished)) {
					_prevCoarseNode = _coarsePath.CurrentNode;
					_coarsePath.GetNextNode();
					coarseWasChanged = true;
					prevInCoarse = _owner.CellToCoarseNode(_prevCoarseNode.Location);
				}

				// A new leg is planned from the current cell only when the target changed, going
				// to the end cell once the coarse path is finished.
				if (coarseWasChanged) {
					if (_coarsePath.IsFinished) {
						_gridPath = _owner._gridPathfinder.FindShortestPath(_gridPath.CurrentNode, _end);
					}
					else {
						_gridPath = _owner._gridPathfinder.FindShortestPath(_gridPath.CurrentNode, _coarsePath.CurrentNode.Location);
					}
				}

				return CurrentCell;
			}
		}

		public class InconsistentGridException : InvalidOperationException
		{
			public InconsistentGridException()
			{
			}

			public InconsistentGridException(string message) : base(message) { }
		}
		#endregion
	}
}
