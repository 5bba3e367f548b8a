using UnityEngine;

// What a block move handler (fan, magnet, canon, inventory cleaner) is told about a block
// reaching a cell: the direction it moves in and the state of its move.
public class MoveInfo
{
	public int						m_dirx;
	public int						m_diry;
	public BtmBlockBase.eBlockState	m_state;

	/// <summary>
	/// Overwrites all three fields, so one instance can serve every cell reached.
	/// </summary>
	public void Set(int _dirx, int _diry, BtmBlockBase.eBlockState _state)
	{
		m_dirx = _dirx;
		m_diry = _diry;
		m_state = _state;
	}
}
