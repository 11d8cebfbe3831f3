using System;

namespace Ixmeno.Pathfinding
{
	/// <summary>
	/// Flags of directions in which there are walkable tiles.
	/// </summary>
	[Flags] public enum AdjacencyFlags : byte
	{
		/// <summary>
		/// Each direction owns one bit, so any set of neighbours fits in a byte.
		/// </summary>
		NorthWest = 1,
		North = 2,
		NorthEast = 4,
		West = 8,
		East = 16,
		SouthWest = 32,
		South = 64,
		SouthEast = 128,
	}
}
