/*
 * Static helpers for grid pathfinding. One gives a distance estimate between cells, two build
 * corner passability and per-cell adjacency flags, and one flood fill labels connected components.
 * CreateFloodGrid follows adjacency flags such as those CreateAdjacencyGrid builds instead of
 * re-testing neighbor passability. Both of those accept a sub-rectangle and index their results
 * relative to it.
 */
using System;
using System.Collections.Generic;
using Ixmeno.Geometry.Dim2;
using Ixmeno.Collections;

namespace Ixmeno.Pathfinding
{
  public static class GridTools
  {
    private const double DIST_STRAIGHT = 1d;
    private const double DIST_DIAGONAL = 1.41421356d; //sqrt(2)

    #region point distance calculators
    /// <summary>
    /// With diagonals the route is min(dx, dy) diagonal steps plus the remaining straight steps,
    /// e.g. delta (5, 2) gives 2 diagonals and 5 + 2 - 4 = 3 straights, so 3 + 2 * 1.41421356 ≈
    /// 5.83; without diagonals it is the Manhattan sum 7.
    /// </summary>
    public static double CalcGridDistanceBetween(ColRow p1, ColRow p2, bool diagonalsAllowed)
    {
      int colDelta = Math.Abs(p1.Column - p2.Column);
      int rowDelta = Math.Abs(p1.Row - p2.Row);
      int manhattanDistance = colDelta + rowDelta;
      if (diagonalsAllowed)
      {
        int numDiagonals = Math.Min(colDelta, rowDelta);
        int numStraights = manhattanDistance - (2 * numDiagonals);
        return (numStraights * DIST_STRAIGHT) + (numDiagonals * DIST_DIAGONAL);
      }
      else
      {
        return manhattanDistance;
      }
    }
    #endregion

    #region adjacency grid constructor
		/// <summary>
		/// The result is one smaller in each dimension: corner (c, r) sits between cells (c, r) and
		/// (c + 1, r + 1) and is passable only when all four surrounding cells are, so a 3x3 grid
		/// yields 2x2.
		/// </summary>
		public static bool[,] CreateCornerPassabilityGrid(bool[,] passability)
    {
      int numCols = passability.GetLength(0);
      int numRows = passability.GetLength(1);
      var result = new bool[numCols - 1, numRows - 1];

      for (int r = 0; r < numRows - 1; ++r)
      {
        for (int c = 0; c < numCols - 1; ++c)
        {
					result[c, r] = passability[c, r] &&
							passability[c + 1, r] &&
							passability[c, r + 1] &&
							passability[c + 1, r + 1];
        }
      }
      return result;
    }

    public static AdjacencyFlags[,] CreateAdjacencyGrid(bool[,] passability, bool diagonalsAllowed)
		{
			var rect = new IntRect(0, 0, passability.GetLength(0), passability.GetLength(1));
			return CreateAdjacencyGrid(passability, diagonalsAllowed, rect);
		}

		/// <summary>
		/// rect must lie inside the grid. Each passable cell in rect gets one flag per passable
		/// neighbor that is also inside rect, so border cells have no links leading out; impassable
		/// cells keep 0.
		/// </summary>
		public static AdjacencyFlags[,] CreateAdjacencyGrid(bool[,] passability, bool diagonalsAllowed, IntRect rect)
		{
			if (rect.Left < 0 || rect.Right > passability.GetLength(0) ||
					rect.Bottom < 0 || rect.Top > passability.GetLength(1)) {
				throw new ArgumentOutOfRangeException("rect");
			}

			// Indexed relative to rect's origin.
			var result = new AdjacencyFlags[rect.Width, rect.Height];

			for (int r = rect.Bottom; r < rect.Top; ++r) {
	      for (int c = rect.Left; c < rect.Right; ++c) {
	        if (IsValidNode(passability, new ColRow(c, r), rect)) {
	          var thisAdjacency = (AdjacencyFlags)0;
	          // North is row - 1 and South is row + 1.
	          thisAdjacency |= (IsValidNode(passability, new ColRow(c,     r - 1), rect) ? AdjacencyFlags.North : 0);
	          thisAdjacency |= (IsValidNode(passability, new ColRow(c - 1, r    ), rect) ? AdjacencyFlags.West : 0);
	          thisAdjacency |= (IsValidNode(passability, new ColRow(c + 1, r    ), rect) ? AdjacencyFlags.East : 0);
	          thisAdjacency |= (IsValidNode(passability, new ColRow(c,     r + 1), rect) ? AdjacencyFlags.South : 0);
	          if (diagonalsAllowed) {
	            thisAdjacency |= (IsValidNode(passability, new ColRow(c - 1, r - 1), rect) ? AdjacencyFlags.NorthWest : 0);
	            thisAdjacency |= (IsValidNode(passability, new ColRow(c + 1, r - 1), rect) ? AdjacencyFlags.NorthEast : 0);
	            thisAdjacency |= (IsValidNode(passability, new ColRow(c - 1, r + 1), rect) ? AdjacencyFlags.SouthWest : 0);
	            thisAdjacency |= (IsValidNode(passability, new ColRow(c + 1, r + 1), rect) ? AdjacencyFlags.SouthEast : 0);
	          }
	          result[c - rect.X, r - rect.Y] = thisAdjacency;
	        }
	      }
	    }
			return result;
		}
    #endregion

    #region flood grid constructor
		public static short[,] CreateFloodGrid(bool[,] passability, AdjacencyFlags[,] adjacency, bool diagonalsAllowed)
    {
			var rect = new IntRect(0, 0, passability.GetLength(0), passability.GetLength(1));
			return CreateFloodGrid(passability, adjacency, diagonalsAllowed, rect);
    }

		/// <summary>
		/// Labels each 4- or 8-connected component of passable cells in rect with numbers from 1,
		/// leaving 0 on impassable cells; adjacency is read at absolute coordinates, so it must
		/// match the full passability grid.
		/// </summary>
		public static short[,] CreateFloodGrid(bool[,] passability, AdjacencyFlags[,] adjacency, bool diagonalsAllowed, IntRect rect)
    {
			if (passability.GetLength(0) != adjacency.GetLength(0) || passability.GetLength(1) != adjacency.GetLength(1)) {
				throw new ArgumentException("The dimensions of the specified passability and adjacency grids must be the same.");
			}
			if (rect.Left < 0 || rect.Right > passability.GetLength(0) ||
					rect.Bottom < 0 || rect.Top > passability.GetLength(1)) {
				throw new ArgumentOutOfRangeException("rect");
			}

			var result = new short[rect.Width, rect.Height];
      // Despite its name, holds the passable cells of rect that are not yet labelled; the outer
      // loop runs until it is empty.
      var hasBeenAdded = new HashSet<ColRow>();
      for (int r = rect.Bottom; r < rect.Top; ++r) {
	      for (int c = rect.Left; c < rect.Right; ++c) {
	        if (passability[c, r]) {
						hasBeenAdded.Add(new ColRow(c, r));
					}
					else {
						result[c - rect.Left, r - rect.Bottom] = 0;
					}
	      }
	    }

			short floodNumber = 1;
      var queue = new Queue<ColRow>(result.Length);
      while(hasBeenAdded.Count > 0)
      {
        // Seeds the next component with a cell from the unvisited set, using a predicate that
        // accepts any cell.
        queue.Enqueue(Algorithms.Find(hasBeenAdded, point => true));
        while(queue.Count > 0)
        {
          var node = queue.Dequeue();
          // A cell can be queued more than once, and flags can point outside rect when adjacency
          // covers the full grid; only still-unvisited cells of rect are labelled and expanded,
          // which keeps the fill inside rect.
          if (hasBeenAdded.Contains(node))
          {
            hasBeenAdded.Remove(node);
						result[node.Column - rect.Left, node.Row - rect.Bottom] = floodNumber;
            var adj = adjacency[node.Column, node.Row];

            if ((adj & AdjacencyFlags.North) != 0) {
              queue.Enqueue(new ColRow(node.Column    , node.Row - 1));
            }
            if ((adj & AdjacencyFlags.West) != 0) {
              queue.Enqueue(new ColRow(node.Column - 1, node.Row    ));
            }
            if ((adj & AdjacencyFlags.East) != 0) {
              queue.Enqueue(new ColRow(node.Column + 1, node.Row    ));
            }
            if ((adj & AdjacencyFlags.South) != 0) {
              queue.Enqueue(new ColRow(node.Column    , node.Row + 1));
            }

            // Diagonal flags are ignored when diagonalsAllowed is false, even if the adjacency
            // grid contains them.
            if (diagonalsAllowed) {
              if ((adj & AdjacencyFlags.NorthWest) != 0) queue.Enqueue(new ColRow(node.Column - 1, node.Row - 1));
              if ((adj & AdjacencyFlags.NorthEast) != 0) queue.Enqueue(new ColRow(node.Column + 1, node.Row - 1));
              if ((adj & AdjacencyFlags.SouthWest) != 0) queue.Enqueue(new ColRow(node.Column - 1, node.Row + 1));
              if ((adj & AdjacencyFlags.SouthEast) != 0) queue.Enqueue(new ColRow(node.Column + 1, node.Row + 1));
            }
          }
        }
        queue.Clear();
        // Each drained queue completes one component, so the next seed gets the next number.
        ++floodNumber;
      }
			return result;
    }
    #endregion

    #region private helpers
    /// <summary>
    /// Bounds are checked against rect before indexing, so cells outside rect count as blocked even
    /// if passable.
    /// </summary>
    private static bool IsValidNode(bool[,] grid, ColRow node, IntRect rect)
    {
			if (node.Column < rect.Left || node.Column >= rect.Right ||
					node.Row < rect.Bottom || node.Row >= rect.Top) {
        return false;
      }
      return grid[node.Column, node.Row];
    }
		#endregion
  }
}
