using UnityEngine;
using System.Collections.Generic;

// Blocks stuck together (same sticky material, slime sticks): they fall, slide and fly as one.
public class BtmBlockGroup
{
	// set while a door spawns its items at start: no hilight blink for the groups made then
	public static bool DiscardBlockHilight = false;

	protected List<BtmBlockBase>	m_blocks		= new List<BtmBlockBase>(8);
	protected int					m_lastMoveFrame	= -1;
	protected float					m_hilightTimeLeft = 0.0f;

	public int Count { get { return m_blocks.Count; } }

	public BtmBlockBase GetBlock(int _id) { return m_blocks[_id]; }

	public bool Contains(BtmBlockBase _block) { return m_blocks.Contains(_block); }

	public void Add(BtmBlockBase _block)
	{
		if (!m_blocks.Contains(_block))
		{
			m_blocks.Add(_block);
		}
	}

	public void Remove(BtmBlockBase _block)
	{
		m_blocks.Remove(_block);
	}

	// merge _other into this group
	public void Merge(BtmBlockGroup _other)
	{
		if (_other == this)
			return;

		for (int i = 0; i < _other.m_blocks.Count; ++i)
		{
			BtmBlockBase block = _other.m_blocks[i];
			Add(block);
			block.Group = this;
		}
		_other.m_blocks.Clear();

		if (!DiscardBlockHilight)
		{
			m_hilightTimeLeft = BtmGameplayTable.Current.GroupBlinkTime;
		}
	}

	// blocks of the group whose cell in direction (_dirx, _diry) is not inside the group: the ones that lead the move
	public bool IsLeading(BtmBlockBase _block, int _dirx, int _diry)
	{
		for (int i = 0; i < m_blocks.Count; ++i)
		{
			BtmBlockBase other = m_blocks[i];
			if (other.GlobalCoID == _block.GlobalCoID + _dirx && other.GlobalLiID == _block.GlobalLiID + _diry)
				return false;
		}
		return true;
	}

	// the group moves once a frame, its members leading the move first (a member never enters a cell another still holds)
	public bool TakeMoveFrame()
	{
		if (m_lastMoveFrame == Time.frameCount)
			return false;
		m_lastMoveFrame = Time.frameCount;
		return true;
	}

	public void SortAlongMove(int _dirx, int _diry)
	{
		m_blocks.Sort((a, b) => (b.GlobalCoID * _dirx + b.GlobalLiID * _diry).CompareTo(a.GlobalCoID * _dirx + a.GlobalLiID * _diry));
	}

	// the blink showing a newly made group
	public void UpdateHilight(float _dt)
	{
		if (m_hilightTimeLeft <= 0.0f)
			return;

		m_hilightTimeLeft -= _dt;
		if (m_hilightTimeLeft > 0.0f)
		{
			Material hilightMaterial = BtmFactory.GetPalette().m_btmSpriteSharedMaterial;
			for (int i = 0; i < m_blocks.Count; ++i)
			{
				m_blocks[i].DrawGroupStickHilight(new Vector3(0, 0, -0.01f), hilightMaterial);
			}
		}
	}
}
