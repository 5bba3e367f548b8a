/*
 * Axis-aligned box collider stored as local min and max corners relative to its actor; Center and
 * Size are derived from those corners and rewrite both when set. minBounds and maxBounds add the
 * actor's x and y to give positioned bounds. AlignedTo uses those bounds for a one-axis overlap
 * test, and RayCast uses them to pick the face that a ray along a cardinal direction reaches.
 */
using UnityEngine;

public class BtmBoxCollider : MonoBehaviour {

	public ActorBase Actor;

	private static Vector2 HalfOnePos = new Vector2(0.5f,0.5f);
	private static Vector2 HalfOneNeg = new Vector2(-0.5f,-0.5f);
	[SerializeField][HideInInspector] protected Vector2 m_minBounds = HalfOneNeg;
	[HideInInspector][SerializeField] protected Vector2 m_maxBounds = HalfOnePos;

	private static Color SelectedColor = Color.red;
	private static Vector3 _Position = Vector3.zero;
	private static Vector3 _Size = Vector3.one;

	[BtmEditorData("Center")]
	public Vector2	 Center
	{
		get
		{
			// Midpoint of the corners; with the default corners (-0.5,-0.5) and (0.5,0.5) this is
			// (0,0).
			return this.m_minBounds + (this.m_maxBounds - this.m_minBounds) * 0.5f;
		}
		set
		{
			// Moves both corners by the same offset, so Size is unchanged.
			var change = value - this.Center;
			this.m_minBounds += change;
			this.m_maxBounds += change;
		}
	}

	[BtmEditorData("Size")]
	public Vector2   Size
	{
		get
		{
			return this.m_maxBounds - this.m_minBounds;
		}
		set
		{
			// Keeps the current center: setting (2,4) on the default box gives corners (-1,-2) and
			// (1,2).
			var center = this.Center;
			var halves = value * 0.5f;
			this.m_minBounds = center - halves;
			this.m_maxBounds = center + halves;
		}
	}

    /// <summary>
    /// Scratch vector reused by minBounds and maxBounds; Vector2 is a struct, so callers receive a
    /// copy.
    /// </summary>
    protected Vector2 m_helper = Vector2.zero;

	public Vector2 minBounds
	{
		get
		{
			m_helper.x = Actor.x + m_minBounds.x;
			m_helper.y = Actor.y + m_minBounds.y;
			return m_helper;
		}
	}

	public Vector2 maxBounds
	{
		get
		{
			m_helper.x = Actor.x + m_maxBounds.x;
			m_helper.y = Actor.y + m_maxBounds.y;
			return m_helper;
		}
	}

	public Vector2 minBoundsLocal
	{
		get
		{
			return m_minBounds;
		}
	}

	public Vector2 maxBoundsLocal
	{
		get
		{
			return m_maxBounds;
		}
	}
    protected virtual void OnDrawGizmosSelected()
	{
		_drawGizmo(SelectedColor);
        
	}

	protected void _drawGizmo(Color _color)
	{
		Gizmos.color = _color;
        // Positioned from the transform rather than from Actor, with a fixed depth of 1.
        _Position = transform.position;
		_Position.x += Center.x;
		_Position.y += Center.y;
        _Size = Vector3.one;
        _Size.x = Size.x;
        _Size.y = Size.y;
        Gizmos.DrawWireCube(_Position, _Size);
	}


	public bool AlignedTo(BtmBoxCollider other, bool horizontal, float otherInflatePerc)
	{
		Vector2 minA = this.minBounds;
		Vector2 maxA = this.maxBounds;
		Vector2 minB = other.minBounds;
		Vector2 maxB = other.maxBounds;

		// Grows the other box by otherInflatePerc of its size on each side before testing.
		minB -= other.Size * otherInflatePerc;
		maxB += other.Size * otherInflatePerc;
		
		// horizontal false compares x ranges and true compares y ranges; the result is true when
		// B's max or B's min falls inside A, or when A lies inside B. Example: A x in [0,2], B x
		// in [3,4], perc 1 inflates B to [2,5], so minB.x of 2 lies within A and the result is
		// true.
		if (!horizontal)
		{
			if ((minA.x <= maxB.x) && (maxB.x <= maxA.x) || (minB.x <= minA.x) && (maxA.x <= maxB.x))
			{
				return true;
			}
			if ((minA.x <= minB.x) && (minB.x <= maxA.x))
			{
				return true;
			}
		}
		else
		{
			if ((minA.y <= maxB.y) && (maxB.y <= maxA.y) || (minB.y <= minA.y) && (maxA.y <= maxB.y))
			{
				return true;
			}
			if ((minA.y <= minB.y) && (minB.y <= maxA.y))
			{
				return true;
			}
		}
		return false;
	}

    public void RayCast(float _fromx, float _fromy, int _dirx, int _diry, out float _x, out float _y)
    {
		int dirId = ActorBase.DirIdFromDirxDiry(_dirx, _diry);

		switch (dirId)
		{
			// The start coordinate on the other axis is kept, and the hit lies on a face of this
			// box: N gives minBounds.y, S maxBounds.y, W maxBounds.x, E minBounds.x.
			case ActorBase.N:
				_x = _fromx;
				_y = this.minBounds.y;
				break;
			case ActorBase.S:
				_x = _fromx;
				_y = this.maxBounds.y;
				break;
			case ActorBase.W:
				_x = this.maxBounds.x;
				_y = _fromy;
				break;
			case ActorBase.E:
				_x = this.minBounds.x;
				_y = _fromy;
				break;
			// Any other direction id returns the start point unchanged.
			default:
				_x = _fromx;
				_y = _fromy;
				break;
		}
    }
}
