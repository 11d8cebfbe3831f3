using System;

namespace Ixmeno.Pathfinding
{
	/// <summary>
	/// Flags of directions in which there are walkable tiles.
	/// </summary>
	[Flags] public enum AdjacencyFlags : byte
	{
		TopLeft = 1,
		Top = 2,
		TopRight = 4,
		Left = 8,
		Right = 16,
		BottomLeft = 32,
		Bottom = 64,
		BottomRight = 128,
	}
}
