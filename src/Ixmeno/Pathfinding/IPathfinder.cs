namespace Ixmeno.Pathfinding
{
	public interface IPathfinder<T>
	{
		/// <returns>The path, or null where there is none.</returns>
		IPath<T> FindShortestPath(T start, T end);
	}
}
