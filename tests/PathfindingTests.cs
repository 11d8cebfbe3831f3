using System;
using System.Collections.Generic;
using Ixmeno.Geometry.Dim2;
using Ixmeno.Pathfinding;
using Xunit;

public class PathfindingTests
{
    static readonly string[] Bend = { "S.........", "..........", "#######...", "..........", "........E." };
    static readonly string[] Split = { "S.#..", "..#.E", "..#.." };

    class Recorder : IPathfinder<ColRow>
    {
        public int Calls;
        public IPathfinder<ColRow> Inner;

        public IPath<ColRow> FindShortestPath(ColRow start, ColRow end)
        {
            Calls++;
            return Inner == null ? null : Inner.FindShortestPath(start, end);
        }
    }

    static void AssertSteps(List<ColRow> cells, MapPaths paths, bool diagonals)
    {
        Assert.Equal(paths.Start, cells[0]);
        Assert.Equal(paths.End, cells[cells.Count - 1]);
        for (int i = 1; i < cells.Count; i++)
        {
            int columns = Math.Abs(cells[i].Column - cells[i - 1].Column), rows = Math.Abs(cells[i].Row - cells[i - 1].Row);
            Assert.True(columns <= 1 && rows <= 1 && columns + rows >= 1 && (diagonals || columns + rows == 1), "step " + i);
            Assert.True(paths.Passable[cells[i].Column, cells[i].Row]);
        }
    }

    [Fact]
    public void GridToolsMeasureLinkAndFloodTheGrid()
    {
        Assert.Equal(5, GridTools.CalcGridDistanceBetween(new ColRow(0, 0), new ColRow(3, 2), false));
        Assert.Equal(1 + 2 * Math.Sqrt(2), GridTools.CalcGridDistanceBetween(new ColRow(0, 0), new ColRow(3, 2), true), 6);
        bool[,] passable = new MapPaths(Split, false).Passable;
        bool[,] corners = GridTools.CreateCornerPassabilityGrid(passable);
        Assert.True(corners[0, 0]);
        Assert.False(corners[1, 0]);
        AdjacencyFlags[,] adjacency = GridTools.CreateAdjacencyGrid(passable, true);
        Assert.Equal(AdjacencyFlags.East | AdjacencyFlags.South | AdjacencyFlags.SouthEast, adjacency[0, 0]);
        Assert.Equal(AdjacencyFlags.North | AdjacencyFlags.NorthWest | AdjacencyFlags.West, adjacency[1, 2]);
        Assert.Equal((AdjacencyFlags)0, adjacency[2, 1]);
        AdjacencyFlags[,] part = GridTools.CreateAdjacencyGrid(passable, false, new IntRect(3, 1, 2, 2));
        Assert.Equal(AdjacencyFlags.East | AdjacencyFlags.South, part[0, 0]);

        short[,] flood = GridTools.CreateFloodGrid(passable, adjacency, true);
        Assert.Equal(0, flood[2, 1]);
        Assert.Equal(flood[0, 0], flood[1, 2]);
        Assert.Equal(flood[3, 0], flood[4, 2]);
        Assert.NotEqual(flood[0, 0], flood[4, 1]);
        short[,] local = GridTools.CreateFloodGrid(passable, adjacency, true, new IntRect(2, 1, 3, 2));
        Assert.Equal(new short[,] { { 0, 0 }, { 1, 1 }, { 1, 1 } }, local);
    }

    [Fact]
    public void GridToolsRejectRectsOutsideTheGridAndMismatchedGrids()
    {
        bool[,] passable = new MapPaths(Split, false).Passable;
        Assert.Throws<ArgumentOutOfRangeException>(() => GridTools.CreateAdjacencyGrid(passable, false, new IntRect(3, 0, 3, 1)));
        Assert.Throws<ArgumentOutOfRangeException>(() => GridTools.CreateFloodGrid(passable, new AdjacencyFlags[5, 3], false, new IntRect(0, -1, 2, 2)));
        Assert.Throws<ArgumentException>(() => GridTools.CreateFloodGrid(passable, new AdjacencyFlags[2, 3], false));
    }

    [Fact]
    public void AStarWalksTheShortestPathCellByCell()
    {
        MapPaths paths = new MapPaths(Bend, false);
        CompleteGridPath path = paths.AStar.FindShortestPath(paths.Start, paths.End);
        IPath<ColRow> walk = path;
        List<ColRow> cells = new List<ColRow> { walk.CurrentNode };
        while (!walk.IsFinished)
        {
            cells.Add(walk.GetNextNode());
            Assert.Equal(cells.Count - 1, walk.CurrentLength);
        }
        AssertSteps(cells, paths, false);
        Assert.Equal(12, path.TotalLength);
        Assert.Equal(path.Path, cells);
        Assert.Throws<InvalidOperationException>(() => walk.GetNextNode());
    }

    [Fact]
    public void AStarCountsDiagonalStepsAsRootTwo()
    {
        MapPaths paths = new MapPaths(Bend, true);
        Assert.Equal(6 + 3 * Math.Sqrt(2), paths.AStar.FindShortestPath(paths.Start, paths.End).TotalLength, 6);
    }

    [Fact]
    public void FloodedWrapperAsksTheInnerPathfinderOnlyWithinARegion()
    {
        MapPaths paths = new MapPaths(Split, false);
        Recorder inner = new Recorder();
        FloodedGridPathfinderWrapper flooded = new FloodedGridPathfinderWrapper(GridTools.CreateFloodGrid(paths.Passable, GridTools.CreateAdjacencyGrid(paths.Passable, false), false), inner);
        Assert.False(flooded.CheckPathExists(paths.Start, paths.End));
        Assert.Null(flooded.FindShortestPath(paths.Start, paths.End));
        Assert.Equal(0, inner.Calls);
        Assert.True(flooded.CheckPathExists(paths.Start, new ColRow(1, 2)));
        flooded.FindShortestPath(paths.Start, new ColRow(1, 2));
        Assert.Equal(1, inner.Calls);
        Assert.IsType<CompleteGridPath>(paths.Flooded.FindShortestPath(paths.Start, new ColRow(1, 2)));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CoarseWrapperStepsAcrossRegionsToTheEnd(bool diagonals)
    {
        MapPaths paths = new MapPaths(Bend, diagonals);
        double length;
        AssertSteps(paths.WalkCoarsePath(out length), paths, diagonals);
        Assert.Equal(paths.AStar.FindShortestPath(paths.Start, paths.End).TotalLength, length, 6);
        IPath<ColRow> walk = paths.Coarse.FindShortestPath(paths.Start, paths.End);
        while (!walk.IsFinished)
            walk.GetNextNode();
        Assert.Equal(paths.End, walk.CurrentNode);
    }

    [Fact]
    public void CoarseWrapperReroutesOnceARegionOnALongWalk()
    {
        MapPaths paths = new MapPaths(new[] { "S......................E" }, false);
        Recorder grid = new Recorder { Inner = paths.AStar };
        IPath<ColRow> walk = new CoarseGridPathfinderWrapper(paths.Passable, GridTools.CreateAdjacencyGrid(paths.Passable, false), false, new ColRow(4, 4), grid,
            new AStarPathfinder<CoarseGridPathfinderWrapper.CoarseNode>(CoarseGridPathfinderWrapper.CoarseNodeProvider)).FindShortestPath(paths.Start, paths.End);
        while (!walk.IsFinished)
            walk.GetNextNode();
        Assert.Equal(4, grid.Calls);
    }

    [Fact]
    public void UnreachableEndHasNoPath()
    {
        MapPaths paths = new MapPaths(new[] { "S...", "....", "..##", "..#E" }, true);
        Assert.Null(paths.AStar.FindShortestPath(paths.Start, paths.End));
        Assert.Null(paths.Flooded.FindShortestPath(paths.Start, paths.End));
        double length;
        Assert.Null(paths.WalkCoarsePath(out length));
        Assert.Throws<ArgumentNullException>(() => new CoarseGridPathfinderWrapper(null, null, false, new ColRow(4, 4), paths.AStar, null));
    }
}
