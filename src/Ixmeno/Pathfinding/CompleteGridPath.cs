/*
 * Walks a precomputed cell list one step at a time: _cur indexes the current cell, and the walk is
 * finished once it reaches the last cell.
 */
using System;
using System.Collections.ObjectModel;

namespace Ixmeno.Pathfinding
{
  public class CompleteGridPath : IPath<ColRow>
  {
		private int _cur;
		private double _curLength;

		public CompleteGridPath(double totalLength, ReadOnlyCollection<ColRow> path)
    {
		  TotalLength = totalLength;
      Path = path;
    }

		#region IPath<ColRow> Members
		ColRow IPath<ColRow>.CurrentNode
		{
			get { return Path[_cur]; }
		}

		double IPath<ColRow>.CurrentLength
		{
			get { return _curLength; }
		}

		bool IPath<ColRow>.IsFinished
		{
			get { return _cur == (Path.Count - 1); }
		}

		ColRow IPath<ColRow>.GetNextNode()
		{
			if (((IPath<ColRow>)this).IsFinished)
				throw new InvalidOperationException("The path has been finished; there is no next node to retrieve.");
			
			// Adds the Euclidean length of each step, so a straight step counts 1 and a diagonal
			// about 1.414; TotalLength comes from the constructor and is not computed here.
			_curLength += DistanceBetween(Path[_cur], Path[_cur+1]);
			++_cur;
			return Path[_cur];
		}

	  public double TotalLength { get; private set; }
	  #endregion

		public ReadOnlyCollection<ColRow> Path{ get; private set; }

    private static double DistanceBetween(ColRow p1, ColRow p2)
    {
      int colDist = Math.Abs(p1.Column - p2.Column);
      int rowDist = Math.Abs(p1.Row - p2.Row);
      return Math.Sqrt((colDist*colDist) + (rowDist*rowDist));
    }
  }
}
