/*
 * An integer rectangle whose X and Y are the bottom-left cell. Right and Top are exclusive edges
 * at X + Width and Y + Height, and their setters move that edge while keeping X or Y.
 */
using System;

namespace Ixmeno.Geometry.Dim2
{
	public struct IntRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public IntRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public int Left
		{
			get { return X; }
		}

		public int Bottom
		{
			get { return Y; }
		}

		public int Right
		{
			get { return X + Width; }
			set { Width = value - X; }
		}

		public int Top
		{
			get { return Y + Height; }
			set { Height = value - Y; }
		}

		public ColRow Location
		{
			get { return new ColRow(X, Y); }
		}

		public ColRow Center
		{
			// Integer division rounds down for positive sizes: X 0 with Width 3 gives column 1,
			// and Width 4 gives column 2.
			get { return new ColRow(X + Width/2, Y + Height/2); }
		}

		/// <summary>
		/// Returns the bounding box of both: (0, 0, 1, 1) with (2, 3, 1, 1) has right edge 3 and
		/// top edge 4, giving (0, 0, 3, 4).
		/// </summary>
		public IntRect Union(IntRect other)
		{
			int left = Math.Min(Left, other.Left);
			int bottom = Math.Min(Bottom, other.Bottom);
			return new IntRect(left, bottom, Math.Max(Right, other.Right) - left, Math.Max(Top, other.Top) - bottom);
		}
	}
}
