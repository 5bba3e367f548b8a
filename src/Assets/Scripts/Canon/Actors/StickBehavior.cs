/*
 * Keeps, for one actor, which of its four sides stick to a neighbour, and the SlimeStick that
 * draws the glue there. SetStick changes a side and shows or hides its glue. Sides that stick then
 * get a depth offset, set by the block itself when the owner is a block and DefaultStickOffset
 * otherwise. UpdateStickCropAndCustomOffset hides the glue of a sticking side that has no actor
 * beside it in the owner's layer, then reapplies the offsets.
 */
using UnityEngine;

// Slime sticks of an actor: on which sides it sticks to its neighbours, and the glue drawn there.
public class StickBehavior
{
	public const float DefaultStickOffset = -0.002f;

	protected ActorBase		m_owner;
	protected bool[]		m_sticks	= new bool[4];
	protected SlimeStick	m_visuals;

	public StickBehavior(ActorBase _owner)
	{
		m_owner = _owner;
		m_visuals = new SlimeStick(_owner.VisualBase != null ? _owner.VisualBase : _owner.transform);
	}

	public void SetStick(int _dir, bool _bValue)
	{
		// Directions outside 0 to 3, and values already set, change nothing.
		if (_dir < 0 || _dir >= 4 || m_sticks[_dir] == _bValue)
			return;

		m_sticks[_dir] = _bValue;
		m_visuals.Show(_dir, _bValue);
		if (_bValue)
		{
			_updateCustomOffset(_dir);
		}
	}

	public void GetSticks(ref bool _n, ref bool _s, ref bool _e, ref bool _w)
	{
		_n = m_sticks[ActorBase.N];
		_s = m_sticks[ActorBase.S];
		_e = m_sticks[ActorBase.E];
		_w = m_sticks[ActorBase.W];
	}

	public bool IsStickingInDir(int _dir)
	{
		return _dir >= 0 && _dir < 4 && m_sticks[_dir];
	}

	public void UpdateCustomOffset()
	{
		for (int i = 0; i < 4; ++i)
		{
			if (m_sticks[i])
			{
				_updateCustomOffset(i);
			}
		}
	}

	// the glue only shows on sides that touch something, then takes its depth
	public void UpdateStickCropAndCustomOffset()
	{
		BtmLevel level = m_owner.Level;
		for (int i = 0; i < 4; ++i)
		{
			if (!m_sticks[i])
				continue;

			bool bVisible = true;
			if (level != null)
			{
				bVisible = level.GetActorAt(m_owner.LayerID, m_owner.GlobalLiID + ActorBase.Neighbour[i, 1], m_owner.GlobalCoID + ActorBase.Neighbour[i, 0]) != null;
			}
			m_visuals.Show(i, bVisible);
		}
		UpdateCustomOffset();
	}

	protected void _updateCustomOffset(int _dir)
	{
		BtmBlockBase block = m_owner as BtmBlockBase;
		if (block != null)
		{
			block.SetCustomStickOffset(m_visuals, _dir);
		}
		else
		{
			m_visuals.SetCustomOffset(_dir, DefaultStickOffset);
		}
	}
}
