using UnityEngine;
using System.Collections.Generic;

// Blocks stuck together (same sticky material, slime sticks): they fall, slide and fly as one.
public class BtmBlockGroup
{
	// set while groups are made that must not blink (the level starting, a door spawning its items at start)
	public static bool DiscardBlockHilight = false;

	protected List<BtmBlockBase>	m_blocks		= new List<BtmBlockBase>(8);
	protected int					m_lastMoveFrame	= -1;
	protected float					m_hilightTimeLeft = 0.0f;

	public int Count { get { return m_blocks.Count; } }

	public BtmBlockBase GetBlock(int _id) { return m_blocks[_id]; }

	public void Add(BtmBlockBase _block)
	{
		if (!m_blocks.Contains(_block))
		{
			m_blocks.Add(_block);
		}
		_block.Group = this;

		if (!DiscardBlockHilight)
		{
			m_hilightTimeLeft = BtmGameplayTable.Current.GroupBlinkTime;
		}
	}

	public void Clear()
	{
		m_blocks.Clear();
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
			Add(_other.m_blocks[i]);
		}
		_other.m_blocks.Clear();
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
