/*
 * These are thin wrappers over the System.Array statics. Find returns default(T) when nothing
 * matches, and IndexOf returns -1.
 */
using System;

// List-like calls on plain arrays (Chapters.FindAll(...), registeredObjects.Find(...), allObjects.IndexOf(...), InventoryActors.count(...)).
public static class ArrayExtensions
{
	public static bool IsNullOrEmpty<T>(this T[] _array)
	{
		return _array == null || _array.Length == 0;
	}

	public static T Find<T>(this T[] _array, Predicate<T> _match)
	{
		return Array.Find(_array, _match);
	}

	public static T[] FindAll<T>(this T[] _array, Predicate<T> _match)
	{
		return Array.FindAll(_array, _match);
	}

	public static int IndexOf<T>(this T[] _array, T _item)
	{
		return Array.IndexOf(_array, _item);
	}

	// how many items match
	public static int count<T>(this T[] _array, Predicate<T> _match)
	{
		// It calls _match once per item, in order; an empty array gives 0.
		int count = 0;
		foreach (T item in _array)
		{
			if (_match(item))
				count++;
		}
		return count;
	}
}
