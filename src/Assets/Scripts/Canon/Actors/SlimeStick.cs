using UnityEngine;

// The slime glue drawn on the sides of an actor that sticks (one piece per side, N S W E).
// Each side is an empty object under the actor's visual.
public class SlimeStick
{
	/// <summary>
	/// These names follow the N S W E order of the direction index that is also used with
	/// ActorBase.DirAngleZ and ActorBase.Neighbour.
	/// </summary>
	private static string[] SideNames = { "StickN", "StickS", "StickW", "StickE" };

	protected Transform		m_parent;
	protected Transform[]	m_sides				= new Transform[4];
	protected float[]		m_customOffsets		= new float[4];

	public SlimeStick(Transform _parent)
	{
		m_parent = _parent;
	}

	public void Show(int _dir, bool _bVisible)
	{
		if (m_sides[_dir] == null)
		{
			// Sides are built lazily: hiding a side that was never built creates nothing, and
			// nothing is built without a parent.
			if (!_bVisible || m_parent == null)
				return;

			GameObject side = new GameObject(SideNames[_dir]);
			m_sides[_dir] = side.transform;
			m_sides[_dir].parent = m_parent;
			m_sides[_dir].localEulerAngles = new Vector3(0, 0, ActorBase.DirAngleZ[_dir]);
			m_sides[_dir].localScale = Vector3.one;
			_place(_dir);
		}
		m_sides[_dir].gameObject.SetActive(_bVisible);
	}

	// depth of the glue of side _dir, relative to the actor's visual
	public void SetCustomOffset(int _dir, float _z)
	{
		m_customOffsets[_dir] = _z;
		// Until the side exists, this only stores the depth; Show applies it when it first builds
		// the side.
		_place(_dir);
	}

	public void Destroy()
	{
		for (int i = 0; i < 4; ++i)
		{
			if (m_sides[i] != null)
			{
				Object.Destroy(m_sides[i].gameObject);
				m_sides[i] = null;
			}
		}
	}

	protected void _place(int _dir)
	{
		if (m_sides[_dir] != null)
		{
			// The side sits half a cell out along its neighbour offset; for example, an offset of
			// (1, 0) gives x 0.5, y 0.
			m_sides[_dir].localPosition = new Vector3(ActorBase.Neighbour[_dir, 0] * 0.5f, ActorBase.Neighbour[_dir, 1] * 0.5f, m_customOffsets[_dir]);
		}
	}
}
