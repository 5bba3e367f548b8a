/*
 * Keeps a last-in-first-out stack of item IDs for its owner, plus a count per ID, and AddItem and
 * PopItem update both together. The owner's MaxItemInInventory caps the stack size, with 0 meaning
 * no limit, so IsFull is then always false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Changelog -----------------------------------------------------
// 4/12/2014: + created
// ---------------------------------------------------------------
public class BtmBlockInventory
{
	protected Psychobot m_owner;
	protected Dictionary<int, int> m_items;
	protected Stack<int> m_itemIDs;
	protected int m_lastItemIdAdded = -1;

	public BtmBlockInventory(Psychobot _owner)
	{
		m_owner = _owner;

		m_items = new Dictionary<int, int>(10);
		m_itemIDs = new Stack<int>(10);
	}

	public int MaxSize
	{
		get
		{
			return m_owner.MaxItemInInventory;
		}
	}

	public void Clear()
	{
		m_items.Clear();
		m_itemIDs.Clear();
	}

	public bool HaveItem() { return m_itemIDs.Count > 0; }

	public bool IsFull()
	{
		return m_owner.MaxItemInInventory != 0 && m_itemIDs.Count >= m_owner.MaxItemInInventory;
	}

	public bool CanAddItem(int _ID)
	{
		if (m_owner.MaxItemInInventory == 0)
		{
			return true;
		}

		// The ID plays no part; only the stack size is checked.
		return m_itemIDs.Count < m_owner.MaxItemInInventory;
	}

	public bool AddItem(int _ID)
	{
		if (CanAddItem(_ID))
		{
			if (!m_items.ContainsKey(_ID))
			{
				m_items.Add(_ID, 1);
			}
			else
			{
				m_items[_ID]++;
			}

			m_lastItemIdAdded = _ID;
			m_itemIDs.Push(_ID);

			return true;
		}

		return false;
	}

	public int PopItem()
	{
		int itemID = -1;

		if (m_itemIDs.Count > 0)
		{
			itemID = m_itemIDs.Pop();

			// Counts that reach 0 stay in the dictionary; an empty stack returns -1 without
			// touching it.
			if (m_items.ContainsKey(itemID) && m_items[itemID] > 0)
			{
				m_items[itemID]--;
			}
			else
			{
				Debug.LogError("Sync error between stack and dictionnary");
			}
		}

		return itemID;
	}
}
