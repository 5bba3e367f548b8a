/*
 * Keeps a serialized array with one slot per name in the Enum type, with lookups by index or enum
 * value, growth, shifting and wrap-around stepping. NumSlots is counted once per closed generic
 * type, and CheckSize grows the array to it or to a given size. CheckEmptySlot swaps entries equal
 * to default for new instances, and ShiftFrom runs it after moving entries so the vacated slot
 * gets a fresh Type.
 */
using UnityEngine;
using System;

public class PaletteTemplate<Type,Enum> : ScriptableObject where Type : new() where Enum : struct, IConvertible
{
	/// <summary>
	/// Counts enum names rather than distinct values, so aliased members each add a slot.
	/// </summary>
	public static int NumSlots = System.Enum.GetNames(typeof(Enum)).Length;

	[SerializeField]
	private Type[]	m_palette = new Type[NumSlots];

	/// <summary>
	/// Only grows: a longer array is left as is, and added slots hold default until CheckEmptySlot
	/// runs.
	/// </summary>
	public bool CheckSize( )
	{
		if( m_palette.Length < NumSlots )
		{
			Array.Resize( ref m_palette, NumSlots );
			return true;
		}
		
		return false;
	}

	public void CheckEmptySlot()
	{
		for(int iSlot = 0; iSlot < m_palette.Length; iSlot++)
		{
			if( Equals(m_palette[iSlot], default(Type) ) )
				m_palette[iSlot] = new Type();
		}	
	}

	public bool CheckSize( int _minimumSize )
	{
		if( m_palette.Length < _minimumSize )
		{
			Array.Resize( ref m_palette, _minimumSize );
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Shifting right drops the last entry; shifting left overwrites the entry at _shiftFrom-1 and
	/// moves nothing when _shiftFrom is 0.
	/// </summary>
	public void ShiftFrom( int _shiftFrom, bool _shiftRight = true )
	{
		if( _shiftRight )
		{
			for( int i = m_palette.Length-2; i >= _shiftFrom; i-- )
			{
				m_palette[i+1] = m_palette[i];
			}
			
			m_palette[_shiftFrom] = default(Type);
		}
		else if( _shiftFrom > 0 )
		{
			for( int i = _shiftFrom; i < m_palette.Length; i++ )
			{
				m_palette[i-1] = m_palette[i];
			}
			
			m_palette[m_palette.Length-1] = default(Type);
		}
		
		CheckEmptySlot();
	}
	
	public void SetItem( int _ID, Type _item )
	{
		m_palette[_ID] = _item;
	}

	public Type GetItem( int _ID )
	{
		if( m_palette == null || _ID >= m_palette.Length)
			return default(Type);
	
		return m_palette[_ID];
	}

	public Type GetItem( Enum _enumID )
	{
		return GetItem( Convert.ToInt32(_enumID) );
	}

	public int GetNextItem( int _ID, int _shift )
	{
		// Example with 5 items: _ID 0 and _shift -1 give -1, then 0, 0 % 4 = 0 and 4 - 0 = 4, the
		// last index; _shift -2 gives 3; _ID 4 and _shift 1 give 5 % 5 = 0.
		int nextID = _ID + _shift;
		if( nextID < 0 )
		{
			nextID = -nextID - 1; // we allow nextID = -1 to point the last item
			nextID %= (m_palette.Length-1); // We remove one to remove the 3DCube, always on last index
			nextID = (m_palette.Length-1) - nextID;
		}
		else if( nextID >= m_palette.Length )
		{
			nextID %= m_palette.Length;
		}
		
		return nextID;
	}

	public int GetItemCount()
	{
		return m_palette.Length;
	}

}
