/*
 * Renders a coloured quad on its own GameObject, using a mesh built at runtime and reusing one
 * shared material when none is given. CreateBtmSprite adds the component, which runs Awake to
 * cache the mesh components, transform, position and rotation, then sets the parent, material and
 * a forced zero position. LoadGraphics must run before SetColor, because _setColor reads m_mesh
 * without a null check. Position and rotation setters compare against cached copies, so the
 * transform is written only on an actual change. Orientate stretches the quad between two points
 * and optionally rescrolls its UVs, while the empty virtual hooks give subclasses points to
 * override.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BtmSprite : MonoBehaviour
{
	protected GameObject m_owner;
	protected Transform m_transform;
	protected MeshFilter m_meshFilter;
	protected MeshRenderer m_meshRenderer;
	protected Mesh m_mesh;
	protected Material m_material;
	protected Vector3 m_pivot = Vector3.zero;
	protected Vector2 m_size = Vector2.zero;
	protected Color m_color = Color.white;
	protected bool m_bVisible = true;
	protected float m_uvScale = 1f;
	/// <summary>
	/// A copy of the current UVs, so Orientate can rewrite them without reading them back from the
	/// mesh.
	/// </summary>
	protected Vector2[] m_uvRef;
	protected float m_uvOffset;
	protected Vector3 m_rotation;
	protected Vector3 m_position;
	protected float m_customEndingDepth = 0.0f;
	protected float m_customStartingDepth = 0.0f;

	/// <summary>
	/// Filled lazily by SetMaterial and shared by every sprite created without its own material.
	/// </summary>
	protected static Material m_SharedMaterial = null;

	#region Public interface

	public GameObject Root { get { return m_owner; } }
	public Transform RootTR { get { return m_transform; } }

	public float rz
	{
		get { return m_rotation.z; }
		set { _setRotation(value); }
	}

	public float x
	{
		get { return m_position.x; }
		set { _setPosition(value, m_position.y); }
	}

	public float y
	{
		get { return m_position.y; }
		set { _setPosition(m_position.x, value); }
	}

	/// <summary>
	/// Only z is written here, so x and y keep their cached values.
	/// </summary>
	public float z
	{
		get { return m_position.z; }
		set
		{
			if (value != m_position.z)
			{
				m_position.z = value;
				m_transform.localPosition = m_position;
			}
		}
	}

	public bool Visible
	{
		get { return m_bVisible; }
		set
		{
			if (m_bVisible != value)
			{
				m_bVisible = value;
				m_meshRenderer.enabled = value;
			}
		}
	}

	/// <summary>
	/// Only stored here; the new scale takes effect at the next Orientate call.
	/// </summary>
	public float UvScale
	{
		get { return m_uvScale; }
		set
		{
			if (m_uvScale != value)
			{
				m_uvScale = value;
			}
		}
	}

	public float UvOffset
	{
		get { return m_uvOffset; }
		set { m_uvOffset = value; }
	}

	public void SetPosition(float _x, float _y, bool _bForce = false)
	{
		_setPosition(_x, _y, _bForce);
	}

	/// <summary>
	/// _bForce writes the transform even when the cached values already match, which
	/// CreateBtmSprite relies on so the transform equals the cache after creation.
	/// </summary>
	protected void _setPosition(float _x, float _y, bool _bForce = false)
	{
		if (_bForce == true || m_position.x != _x || m_position.y != _y)
		{
			m_position.x = _x;
			m_position.y = _y;
			m_transform.localPosition = m_position;
		}
	}

	public void SetRotation(float _z)
	{
		_setRotation(_z);
	}

	protected void _setRotation(float _z)
	{
		if (m_rotation.z != _z)
		{
			m_rotation.z = _z;
			m_transform.localEulerAngles = m_rotation;
		}
	}
	public float Width { get { return m_size.x; } }
	public float Height { get { return m_size.y; } }

	public virtual void CheckVoidOffset(bool _bCheck)
	{
	}

	public virtual void SpecificDraw()
	{
	}

    public virtual void SetBeamImpact(BeamImpact _impact, BeamImpact _impactStart = null)
    {

    }

	public virtual void AddStartOffset(bool _bStartOffset)
    {

    }

    public virtual void AddEndOffset(bool _bEndOffset)
    {

    }

	public virtual void SetScaleWidthTarget(float _widthTarget, float _speed, bool _bInstant)
	{

	}

	public virtual bool ScaleWidthTargetReached()
	{
		return true;
	}

	#endregion

	#region Ctor

	public static BtmSprite CreateBtmSprite(string _name, GameObject _parent, Material _baseMaterialOrNil = null)
	{
		return CreateBtmSprite<BtmSprite>(_name, _parent, _baseMaterialOrNil);
	}

	/// <summary>
	/// Awake has already run by the time AddComponent returns, so SetParent and SetMaterial can use
	/// the cached transform and renderer.
	/// </summary>
	public static T CreateBtmSprite<T>(string _name, GameObject _parent, Material _baseMaterialOrNil = null) where T : BtmSprite
	{
		GameObject newObj = new GameObject(_name);
		T newSprite = newObj.AddComponent<T>();
		newSprite.SetParent(_parent);
		newSprite.SetMaterial(_baseMaterialOrNil);
		newSprite._setPosition(0f, 0f, true);
		return newSprite;
	}

	#endregion

	void Awake()
	{
		m_owner = gameObject;
		m_meshFilter = m_owner.GetComponent<MeshFilter>();
		m_meshRenderer = m_owner.GetComponent<MeshRenderer>();
		m_transform = m_owner.transform;
		m_position = m_transform.localPosition;
		m_rotation = m_transform.localEulerAngles;
	}

	public void SetMaterial(Material _material)
	{
		m_material = _material;
		if (_material != null)
		{
			m_meshRenderer.material = _material;
		}
		else
		{
			if (m_SharedMaterial == null)
			{
				m_SharedMaterial = BtmMain.Instance.GameplayTable.m_defaultBlockPalette.m_btmSpriteSharedMaterial;
			}
			m_meshRenderer.material = m_SharedMaterial;
		}
	}

	/// <summary>
	/// The sprite also takes the parent's layer; a null parent leaves both the hierarchy and the
	/// layer unchanged.
	/// </summary>
	protected void SetParent(GameObject _parent)
	{
		if (_parent != null)
		{
			m_transform.parent = _parent.transform;
			m_owner.layer = _parent.layer;
		}
	}

	public void Destroy()
	{
		_destroy();
	}

	protected void _destroy()
	{
		// Clearing m_owner lets _destroy run more than once without destroying the object twice.
		if (m_owner != null)
		{
			GameObject.Destroy(m_owner);
			m_owner = null;
		}
		if (m_mesh != null)
		{
			// the mesh made at runtime (not saved with the scene) goes with the sprite
			Mesh.Destroy(m_mesh);
		}
	}

	/// <summary>
	/// The pivot is half the size, which centres the quad on the transform: w=4 and h=2 give a
	/// pivot of (2,1).
	/// </summary>
	public void LoadGraphics(float _w, float _h, Color _color)
	{
		m_size.x = _w;
		m_size.y = _h;
		m_pivot.x = _w * 0.5f;
		m_pivot.y = _h * 0.5f;

		_buildMesh();

		_setColor(_color);
	}

	/// <summary>
	/// Orientate the sprite in a direction for a given distance.
	/// </summary>
	/// <param name="_startx">Start x.</param>
	/// <param name="_starty">Start y.</param>
	/// <param name="_endx">End x.</param>
	/// <param name="_endy">End y.</param>
	/// <param name="_maxDist">Max dist, or 0 for no limit.</param>
	public virtual void Orientate(float _startx, float _starty, float _endx, float _endy, float _maxDist)
	{
		if (m_mesh != null)
		{
			Vector3 dif = Vector3.zero;
			dif.x = _endx - _startx;
			dif.y = _endy - _starty;
			float sqrMagnitude = dif.sqrMagnitude;

			Vector3[] vertices = m_mesh.vertices;

			if (sqrMagnitude > 0.0f)
			{
				dif.Normalize();
				// A maximum distance clamps the end point along the direction: start (0,0), end
				// (10,0) and _maxDist 4 give an end of (4,0).
				if (_maxDist > 0f && sqrMagnitude > (_maxDist * _maxDist))
				{
					_endx = _startx + dif.x * _maxDist;
					_endy = _starty + dif.y * _maxDist;
				}

				// The end points are in world space, so they are shifted by the transform's world
				// position before they are used as vertex positions.
				Vector3 pos = m_transform.position;
				_startx -= pos.x;
				_starty -= pos.y;
				_endx -= pos.x;
				_endy -= pos.y;

				// The cross product with forward gives a perpendicular for the quad's half-width:
				// direction (1,0) gives (0,-1), so with Width 2 the vertices become (0,-1), (0,1),
				// (10,-1) and (10,1).
				Vector3 radial = Vector3.Cross(dif, Vector3.forward);

				radial.x *= (Width * 0.5f);
				radial.y *= (Width * 0.5f);

				vertices[0].x = _startx + radial.x;
				vertices[0].y = _starty + radial.y;

				vertices[1].x = _startx - radial.x;
				vertices[1].y = _starty - radial.y;

				vertices[2].x = _endx + radial.x;
				vertices[2].y = _endy + radial.y;

				vertices[3].x = _endx - radial.x;
				vertices[3].y = _endy - radial.y;
			}
			else
			{
				// A zero-length segment collapses every vertex onto the start point, so the quad
				// covers no area.
				for (int i = 0; i < vertices.Length; i++)
				{
					vertices[i].x = _startx;
					vertices[i].y = _starty;
				}
			}

			// The v coordinate spans the longer side divided by m_uvScale: with length 10, width 2
			// and scale 2, it runs from UvOffset to UvOffset + 5.
			if (m_uvScale != 1f || UvOffset > 0f)
			{
				float offset = 1.0f / m_uvScale;
				float ax = Mathf.Abs(vertices[3].x - vertices[0].x);
				float ay = Mathf.Abs(vertices[3].y - vertices[0].y);
				if (ax > ay)
				{
					offset *= ax;
				}
				else
				{
					offset *= ay;
				}

				m_uvRef[0] = new Vector2(0f, UvOffset);
				m_uvRef[1] = new Vector2(1f, UvOffset);
				m_uvRef[2] = new Vector2(0f, 1f * offset + UvOffset);
				m_uvRef[3] = new Vector2(1f, 1f * offset + UvOffset);

				m_mesh.uv = m_uvRef;
			}

			m_mesh.vertices = vertices;
			m_mesh.RecalculateBounds();
		}
	}

	public void SetColor(Color _color)
	{
		_setColor(_color);
	}

	public Color GetColor()
	{
		return m_color;
	}

	public void SetLayer(int _layerID)
	{
		m_transform.gameObject.layer = _layerID;
	}

	protected void _buildMesh()
	{
		// An existing mesh is reused, so calling LoadGraphics again only rewrites its data;
		// DontSave keeps it out of the scene, which is why _destroy frees it explicitly.
		if (m_mesh == null)
		{
			m_mesh = new Mesh();
			m_mesh.hideFlags = HideFlags.DontSave;
		}

		Vector3[] vertices = new Vector3[4];
		// With w=4 and h=2, the corners are (-2,1), (2,1), (-2,-1) and (2,-1), in the order
		// top-left, top-right, bottom-left, bottom-right that Orientate and the UVs expect.
		vertices[0] = new Vector3(0f - m_pivot.x, 0f + m_pivot.y, 0f);
		vertices[1] = new Vector3(m_size.x - m_pivot.x, 0f + m_pivot.y, 0f);
		vertices[2] = new Vector3(0f - m_pivot.x, -m_size.y + m_pivot.y, 0f);
		vertices[3] = new Vector3(m_size.x - m_pivot.x, -m_size.y + m_pivot.y, 0f);
		m_mesh.vertices = vertices;

		// Two triangles, (0,1,2) and (2,1,3), share the edge between vertices 1 and 2.
		int[] triangles = new int[6];
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 2;
		triangles[4] = 1;
		triangles[5] = 3;
		m_mesh.triangles = triangles;

		m_uvRef = new Vector2[4];
		m_uvRef[0] = new Vector2(0f, 1f);
		m_uvRef[1] = new Vector2(1f, 1f);
		m_uvRef[2] = new Vector2(0f, 0f);
		m_uvRef[3] = new Vector2(1f, 0f);
		m_mesh.uv = m_uvRef;

		Vector3[] normals = new Vector3[4];
		normals[0] = new Vector3(0f, 0f, -1f);
		normals[1] = new Vector3(0f, 0f, -1f);
		normals[2] = new Vector3(0f, 0f, -1f);
		normals[3] = new Vector3(0f, 0f, -1f);
		m_mesh.normals = normals;

		Color[] colors = new Color[4];
		colors[0] = m_color;
		colors[1] = m_color;
		colors[2] = m_color;
		colors[3] = m_color;
		m_mesh.colors = colors;

		m_mesh.RecalculateBounds();
		m_meshFilter.mesh = m_mesh;
		m_meshRenderer.material = m_material != null ? m_material : m_SharedMaterial;
	}

	protected virtual void _setColor(Color _color)
	{
		// An unchanged colour skips the vertex rewrite; _buildMesh has already written m_color
		// into the vertex colours, so the mesh stays consistent either way.
		if (_color != m_color)
		{
			m_color = _color;
			Color[] colors = m_mesh.colors;
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = _color;
			}
			m_mesh.colors = colors;
		}
	}

	public void SetCustomEndingDepth(float _depth)
	{
		m_customEndingDepth = _depth;
	}

	public void SetCustomStartingDepth(float _depth)
	{
		m_customStartingDepth = _depth;
	}
}
