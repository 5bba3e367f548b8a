using UnityEngine;

// The cogs of an electric block: one on each side that has a connector, turning while the block is charged
// (neighbouring cogs turn the opposite way, like meshed gears).
public class Cogs
{
	// Degrees per second.
	protected const float RotateSpeed = 90.0f;

	protected Transform[] m_cogs = new Transform[4];
	protected bool m_bRotating = false;
	protected float m_angle = 0.0f;

	// The cogs sit on the sides of _parent (the block's visual), _offsetZ in front of it.
	public Cogs(ActorBase _owner, Transform _parent, float _offsetZ)
	{
		// Half a cell from the centre along each direction puts every cog on an edge of the block.
		float halfCell = BtmGridUtil.CellUnitarySize * 0.5f;
		for (int i = 0; i < 4; ++i)
		{
			GameObject cog = new GameObject("cog_" + i);
			cog.AddComponent<tk2dSprite>();
			// Taking the owner's layer renders the cog with the owner.
			cog.layer = _owner.gameObject.layer;
			m_cogs[i] = cog.transform;
			m_cogs[i].parent = _parent;
			m_cogs[i].localPosition = new Vector3(ActorBase.Neighbour[i, 0] * halfCell, ActorBase.Neighbour[i, 1] * halfCell, _offsetZ);
		}
	}

	// Shows the cogs of the sides that have a connector (directions 0..3: north, south, west, east).
	public void Visibility(bool _bVisible, bool _north, bool _south, bool _east, bool _west)
	{
		m_cogs[0].gameObject.SetActive(_bVisible && _north);
		m_cogs[1].gameObject.SetActive(_bVisible && _south);
		m_cogs[2].gameObject.SetActive(_bVisible && _west);
		m_cogs[3].gameObject.SetActive(_bVisible && _east);
	}

	public void StartRotate()
	{
		m_bRotating = true;
	}

	public void StopRotate()
	{
		m_bRotating = false;
	}

	public void Update()
	{
		if (!m_bRotating)
		{
			return;
		}
		// Wrapping keeps the angle in [0, 360). At 60 fps each frame adds 1.5 degrees.
		m_angle = (m_angle + RotateSpeed * Time.deltaTime) % 360.0f;
		for (int i = 0; i < 4; ++i)
		{
			// north/south turn one way, west/east the other
			float sign = (i < 2) ? 1.0f : -1.0f;
			m_cogs[i].localEulerAngles = new Vector3(0.0f, 0.0f, sign * m_angle);
		}
	}

	public void Destroy()
	{
		for (int i = 0; i < 4; ++i)
		{
			Object.Destroy(m_cogs[i].gameObject);
		}
	}
}
