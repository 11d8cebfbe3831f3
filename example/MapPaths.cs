/*
 * Reads a text map into a grid of open cells, where '#' is a wall and 'S' and 'E' mark the ends.
 * It then stacks three finders over one shared adjacency grid: plain A*, a flood-grid wrapper that
 * falls back on that A*, and a coarse wrapper built on the flooded one with its own A* over coarse
 * nodes. Print rebuilds the whole stack once without diagonal moves and once with them. For each
 * setting it writes each finder's answer, walking the coarse path cell by cell.
 */
using System.Collections.Generic;
using System.IO;
using Ixmeno.Pathfinding;

// The library's pathfinders over one map, joined as a game would join them.
public class MapPaths
{
    public readonly bool[,] Passable;
    public readonly ColRow Start;
    public readonly ColRow End;
    public readonly AStarGridPathfinder AStar;
    public readonly FloodedGridPathfinderWrapper Flooded;
    public readonly CoarseGridPathfinderWrapper Coarse;

    public MapPaths(string[] map, bool diagonalsAllowed)
    {
        // Indexed [column, row], with the width taken from the first row. Cells past the end of a
        // shorter row stay false and so count as walls. A row longer than the first throws
        // IndexOutOfRangeException.
        Passable = new bool[map[0].Length, map.Length];
        for (int row = 0; row < map.Length; row++)
        {
            for (int column = 0; column < map[row].Length; column++)
            {
                char c = map[row][column];
                Passable[column, row] = c != '#';
                // S and E cells stay passable. If a letter appears twice, the last one in
                // row-major order wins; if it is missing, that point stays (0, 0).
                if (c == 'S')
                    Start = new ColRow(column, row);
                if (c == 'E')
                    End = new ColRow(column, row);
            }
        }
        // Every finder below shares this grid, so they all see the same walls and the same
        // diagonal rule.
        AdjacencyFlags[,] adjacency = GridTools.CreateAdjacencyGrid(Passable, diagonalsAllowed);
        AStar = new AStarGridPathfinder(adjacency, diagonalsAllowed);
        Flooded = new FloodedGridPathfinderWrapper(GridTools.CreateFloodGrid(Passable, adjacency, diagonalsAllowed), AStar);
        Coarse = new CoarseGridPathfinderWrapper(Passable, adjacency, diagonalsAllowed, new ColRow(4, 4), Flooded,
            new AStarPathfinder<CoarseGridPathfinderWrapper.CoarseNode>(CoarseGridPathfinderWrapper.CoarseNodeProvider));
    }

    public List<ColRow> WalkCoarsePath(out double length)
    {
        CoarseGridPathfinderWrapper.Path path = Coarse.FindShortestPath(Start, End);
        // Zeroed before the null check so the out value is set even when there is no path.
        length = 0;
        if (path == null)
            return null;
        // The first cell is read before any step, so the list starts at Start.
        List<ColRow> cells = new List<ColRow> { path.CurrentCell };
        while (!path.IsFinished)
            cells.Add(path.GetNextCell());
        // Read after the walk, so it is the length at the last cell.
        length = path.CurrentLength;
        return cells;
    }

    public static void Print(string[] map, TextWriter output)
    {
        foreach (bool diagonals in new[] { false, true })
        {
            // Built fresh for each pass because the diagonal rule is fixed when the finders are
            // made.
            MapPaths paths = new MapPaths(map, diagonals);
            output.WriteLine("diagonals " + (diagonals ? "on" : "off"));
            CompleteGridPath path = paths.AStar.FindShortestPath(paths.Start, paths.End);
            // "0.###" keeps up to three decimals: a length of 4 + √2 prints 5.414, and 6 prints 6.
            output.WriteLine("A*: " + (path == null ? "no path" : string.Join(" ", path.Path) + " length " + path.TotalLength.ToString("0.###")));
            output.WriteLine("flood grid: path exists " + paths.Flooded.CheckPathExists(paths.Start, paths.End));
            double length;
            List<ColRow> cells = paths.WalkCoarsePath(out length);
            output.WriteLine("coarse: " + (cells == null ? "no path" : string.Join(" ", cells) + " length " + length.ToString("0.###")));
        }
    }
}
