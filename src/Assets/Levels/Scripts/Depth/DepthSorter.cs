using UnityEngine;

/// <summary>
/// Singleton: the constructor sets the instance, and the static methods need it. A position's z is
/// the sum of two planes' z over its place within a screen, plus Offset.
/// </summary>
public class DepthSorter
{
	private const float
        // This offset is to set the depth upward the floor in the z
		Offset = 20f; 

	protected static DepthSorter
		m_Instance = null;

	protected BtmMain
		m_main;

	// X * a + Y * b + WD = 0, and we want Z = f(_x, _y)
	// same for the second
	protected Vector4
		m_planEquation1 = Vector4.zero,
		m_planEquation2 = Vector4.zero;

	protected int
		m_screenw = BtmLevel.DefaultScreenBlockWidth,
		m_screenh = BtmLevel.DefaultScreenBlockHeight;

	public static void ComputeDepth( int _layerID, ref Vector3 _inOutPosition, float _offsetx, float _offsety )
	{
		m_Instance._computeDepth( _layerID, ref _inOutPosition, _offsetx, _offsety );
	}

	/// <summary>
	/// Offset is the highest z. The lowest z is taken at the far screen corner (width, height).
	/// </summary>
	public static float GetMaxZ()
	{
		return m_Instance._getMaxZ();
	}

    public static float GetMinZ()
    {
        return m_Instance._getMinZ();
    }

	protected float _getMaxZ()
	{
		return DepthSorter.Offset;
	}

    protected float _getMinZ()
    {
        if (m_planEquation1.z != 0f)
        {
            Vector3 _p = new Vector3((float)m_screenw, (float)m_screenh, 0f);

            float _minZ = -1f * _getZ(ref m_planEquation1, ref _p);
            _minZ += -1f * _getZ(ref m_planEquation2, ref _p);
            _minZ += DepthSorter.Offset;

            return _minZ;
        }
        else
        {
            return 0f;
        }
    }

	public static void ChangeScreenSize( int _newW, int _newH )
	{
		m_Instance.m_screenh = _newH;
		m_Instance.m_screenw = _newW;

		m_Instance._computePlanEquation();
	}

	public DepthSorter( BtmMain _main )
	{
		m_Instance = this;

		m_main = _main;

		_computePlanEquation();
	}

	protected void _computeDepth( int _layerID, ref Vector3 _inOutPosition, float _offsetx, float _offsety )
    {
        // A zero z coefficient is a vertical plane, which gives no single z for an (x, y).
        if (m_planEquation1.z != 0f)
        {
			Vector3 _p = _inOutPosition;
			// Only the place within a screen counts: x 37 on a 16-wide screen gives 5, plus the
			// offset, then rounded. The % keeps the sign, so negative x stays negative.
			_p.x = _p.x % m_screenw + _offsetx;
			_p.y = _p.y % m_screenh + _offsety;

			_p.x = Mathf.Round(_p.x);
			_p.y = Mathf.Round(_p.y);
			
			_inOutPosition.z = -1f * _getZ(ref m_planEquation1, ref _p);
			_inOutPosition.z += -1f * _getZ(ref m_planEquation2, ref _p);
			_inOutPosition.z += DepthSorter.Offset;
		}
		else
		{
			Debug.Log("Infinite depth solutions");
			_inOutPosition.z = 0f;
		}
	}

	protected float _getZ( ref Vector4 _plane, ref Vector3 _value )
	{
		// Solves a*x + b*y + c*z + d = 0 and returns -z; callers negate it.
		return (_plane.x * (_value.x) + _plane.y * (_value.y) + _plane.w) / _plane.z;
	}

	protected Vector4 _getPlaneEquation( Vector3 _pt0, Vector3 _pt1, Vector3 _pt2 )
	{
		Vector3 U = _pt1 - _pt0;
		U.Normalize();
		Vector3 V = _pt2 - _pt0;
		V.Normalize();
		// The order Cross(V, U) sets which side the normal faces, and so the sign of every z.
		Vector3 _n = Vector3.Cross( V, U );

		// Now compute the last part of the plan equation
		float f = -1f * (Vector3.Dot(_pt0, _n));

		return new Vector4(
			_n.x,
			_n.y,
			_n.z,
			f );
	}

	// ISO projection simulated like
	/*
	_
\
|\
| \
|  \
|   \
|    \
	 \
	  \
	   \
	   |\
	   | \
	   |  \
		\  \
		 \  \
		  \  \
		   \  \
		   | \ |
		  /   \|
		 /    
		/
		*/
	// Plane equation are determined like this :
	/*
		-----------
		|\    X0\1| Y1 = 0
		| \       |
		|  \      |
		|   \     |
		|    \    |
		| 0 3 \ 2 |
		|	   \  |
		|	    \ |
		|		 \| X1 = 0
		-----------
		Y0 = 0
	*/
	// The width of the plan will be fixed to the screen width, the
	// Height will depend on _z and the projection shape
	protected void _computePlanEquation()
	{
		float
			// Z is just like negative and floating on top of the floor plane
			_shapeHeight = 2f; // 2f for the current ISO project setting

		Vector3
			p0 = Vector3.zero,
			p1 = new Vector3((float)m_screenw, 0f, 0f),
			p2 = new Vector3((float)m_screenw, (float)m_screenh, -m_screenh * _shapeHeight);

		m_planEquation1 = _getPlaneEquation( p0, p1, p2 );

		p0 = Vector3.zero;
		p1 = new Vector3(0f, _shapeHeight * 0.5f, 0f);
		p2 = new Vector3((float)m_screenw, _shapeHeight * 0.5f, 0f); // The z of this point is set below

		// p2 is put on the first plane so that both planes share the edge from p0 through p2.
		p2.z = -1f * _getZ( ref m_planEquation1, ref p2 );
        m_planEquation2 = _getPlaneEquation(p0, p1, p2);
	}
}
