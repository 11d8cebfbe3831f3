/*
 * An immutable grid coordinate compared by value, used as a dictionary and set key by the finders
 * and PartManager. The hash is Column * 397 XOR Row, so (1, 2) gives 397 ^ 2 = 399, and it prints
 * as "(1, 2)".
 */
using System;

public struct ColRow : IEquatable<ColRow>
{
	public readonly int Column;
	public readonly int Row;

	public ColRow(int column, int row)
	{
		Column = column;
		Row = row;
	}

	public static bool operator ==(ColRow a, ColRow b)
	{
		return a.Column == b.Column && a.Row == b.Row;
	}

	public static bool operator !=(ColRow a, ColRow b)
	{
		return !(a == b);
	}

	public bool Equals(ColRow other)
	{
		return this == other;
	}

	public override bool Equals(object obj)
	{
		return obj is ColRow && this == (ColRow)obj;
	}

	public override int GetHashCode()
	{
		return (Column * 397) ^ Row;
	}

	public override string ToString()
	{
		return "(" + Column + ", " + Row + ")";
	}
}
