/*
 * Rejects queries whose endpoints lie in different flood-fill components before handing the rest
 * to the wrapped pathfinder.
 */
namespace Ixmeno.Pathfinding
{
	public class FloodedGridPathfinderWrapper : IPathfinder<ColRow>
	{
		private readonly IPathfinder<ColRow> _pathfinder;
		private readonly short[,] _flood;
		
		public FloodedGridPathfinderWrapper(short[,] floodGrid, IPathfinder<ColRow> pathfinder)
		{
			_flood = floodGrid;
			_pathfinder = pathfinder;
		}
		
		public IPath<ColRow> FindShortestPath(ColRow start, ColRow end)
		{
			if (!CheckPathExists(start, end)) {
				return null;
			}
			else {
				return _pathfinder.FindShortestPath(start, end);
			}
		}
		
		public bool CheckPathExists(ColRow start, ColRow end)
		{
			// Flood value 0 marks impassable cells, so a blocked start fails even when the end is
			// the same cell.
			return _flood[start.Column, start.Row] != 0 && _flood[start.Column, start.Row] == _flood[end.Column, end.Row];
		}
	}
}
