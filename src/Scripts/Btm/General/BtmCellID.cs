/*
 * An integer grid cell coordinate held as a mutable value type. It has value equality on both
 * components and a text form such as "(3/4)".
 */
using UnityEngine;

public struct BtmCellID
{
	public int x;
	public int y;

	public BtmCellID(int _x, int _y)
	{
		x = _x;
		y = _y;
	}

	private static BtmCellID _zero = new BtmCellID(0, 0);

	public int X { get { return x; } set { x = value; } }
	public int Y { get { return y; } set { y = value; } }
	public static BtmCellID zero { get { return _zero; } }

	public override bool Equals(object _other)
	{
		if (_other == null)
		{
			return false;
		}

		// Rejects boxed values of any other type before the unboxing cast below, so that cast
		// cannot throw.
		if (_other.GetType() != this.GetType())
		{
			return false;
		}

		return (BtmCellID)_other == this;
	}

	public override string ToString()
	{
		return "(" + x + "/" + y + ")";
	}

	public override int GetHashCode()
	{
		// XOR hashing gives (a,b) and (b,a) the same hash, and every cell with x equal to y hashes
		// to 0; Equals still tells them apart.
		return x ^ y;
	}

	public static bool operator ==(BtmCellID lhs, BtmCellID rhs)
	{
		return (lhs.x == rhs.x && lhs.y == rhs.y);
	}

	public static bool operator != (BtmCellID lhs, BtmCellID rhs)
	{
		return (lhs.x != rhs.x || lhs.y != rhs.y);
	}
}
