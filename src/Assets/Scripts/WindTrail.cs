using UnityEngine;

// A beam drawn as a stretched quad from a start point to an end point (laser, electricity, reject arrow):
// its width scales toward a target at a speed, its uvs scroll, and impacts are placed at its ends.
public class WindTrail
{
	// How far in front of the void water a beam that goes through it is drawn.
	protected const float VoidDepthOffset = 0.5f;

	// The trail's quad: a BtmSprite with the trail's hooks (impacts, offsets, width scale, depths).
	public class TrailSprite : BtmSprite
	{
		public float m_baseWidth = 1.0f;
		public Vector4 m_offset = Vector4.zero;
		public bool m_bFlip = false;

		protected BeamImpact m_impactEnd;
		protected BeamImpact m_impactStart;
		protected bool m_bStartOffset = false;
		protected bool m_bEndOffset = false;
		protected bool m_bVoidOffset = false;

		protected float m_scaleFrom = 1.0f;
		protected float m_scaleTarget = 1.0f;
		protected float m_scaleSpeed = 0.0f;
		protected float m_scaleStartTime = 0.0f;

		public float ScaleWidthTarget { get { return m_scaleTarget; } }

		// The width scale now: from its last value toward the target at the speed.
		public float ScaleWidth
		{
			get
			{
				float step = m_scaleSpeed * (Time.time - m_scaleStartTime);
				return (m_scaleFrom < m_scaleTarget) ? Mathf.Min(m_scaleFrom + step, m_scaleTarget) : Mathf.Max(m_scaleFrom - step, m_scaleTarget);
			}
		}

		public override void CheckVoidOffset(bool _bCheck)
		{
			m_bVoidOffset = _bCheck;
		}

		public override void SetBeamImpact(BeamImpact _impact, BeamImpact _impactStart = null)
		{
			if (m_impactEnd != null && m_impactEnd != _impact && m_impactEnd != _impactStart)
			{
				m_impactEnd.Hide();
			}
			if (m_impactStart != null && m_impactStart != _impactStart && m_impactStart != _impact)
			{
				m_impactStart.Hide();
			}
			m_impactEnd = _impact;
			m_impactStart = _impactStart;
		}

		public override void AddStartOffset(bool _bStartOffset)
		{
			m_bStartOffset = _bStartOffset;
		}

		public override void AddEndOffset(bool _bEndOffset)
		{
			m_bEndOffset = _bEndOffset;
		}

		public override void SetScaleWidthTarget(float _widthTarget, float _speed, bool _bInstant)
		{
			m_scaleFrom = _bInstant ? _widthTarget : ScaleWidth;
			m_scaleTarget = _widthTarget;
			m_scaleSpeed = _speed;
			m_scaleStartTime = Time.time;
		}

		public override bool ScaleWidthTargetReached()
		{
			return ScaleWidth == m_scaleTarget;
		}

		// offset: (x, y) moves the whole beam, z pushes its start forward and w its end further, when asked.
		public override void Orientate(float _startx, float _starty, float _endx, float _endy, float _maxDist)
		{
			Vector2 dir = new Vector2(_endx - _startx, _endy - _starty);
			float length = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y);
			if (length > 0.0f)
			{
				dir.x /= length;
				dir.y /= length;
			}
			_startx += m_offset.x + (m_bStartOffset ? dir.x * m_offset.z : 0.0f);
			_starty += m_offset.y + (m_bStartOffset ? dir.y * m_offset.z : 0.0f);
			_endx += m_offset.x + (m_bEndOffset ? dir.x * m_offset.w : 0.0f);
			_endy += m_offset.y + (m_bEndOffset ? dir.y * m_offset.w : 0.0f);

			m_size.x = m_baseWidth * ScaleWidth;
			base.Orientate(_startx, _starty, _endx, _endy, _maxDist);
			if (m_mesh == null)
			{
				return;
			}

			// vertices 0, 1 at the start, 2, 3 at the end; a flip mirrors the quad across the beam
			Vector3[] vertices = m_mesh.vertices;
			if (m_bFlip)
			{
				Vector3 v = vertices[0]; vertices[0] = vertices[1]; vertices[1] = v;
				v = vertices[2]; vertices[2] = vertices[3]; vertices[3] = v;
			}
			float baseZ = m_transform.position.z;
			float startZ = (m_customStartingDepth != 0.0f) ? m_customStartingDepth - baseZ : 0.0f;
			float endZ = (m_customEndingDepth != 0.0f) ? m_customEndingDepth - baseZ : 0.0f;
			if (m_bVoidOffset)
			{
				startZ -= VoidDepthOffset;
				endZ -= VoidDepthOffset;
			}
			vertices[0].z = startZ;
			vertices[1].z = startZ;
			vertices[2].z = endZ;
			vertices[3].z = endZ;
			m_mesh.vertices = vertices;

			float angle = (float)System.Math.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			if (m_impactEnd != null)
			{
				m_impactEnd.ShowAt(new Vector3(_endx, _endy, baseZ + endZ), angle);
			}
			if (m_impactStart != null)
			{
				m_impactStart.ShowAt(new Vector3(_startx, _starty, baseZ + startZ), angle);
			}
		}

		public void HideImpacts()
		{
			SetBeamImpact(null, null);
		}
	}

	protected TrailSprite m_sprite;
	protected float m_startX;
	protected float m_startY;
	protected float m_endX;
	protected float m_endY;
	protected float m_uvOffset = 0.0f;
	protected float m_uvPerturbAmplitude = 0.0f;
	protected float m_uvPerturbPeriod = 0.0f;
	protected float m_uvPerturb = 0.0f;
	protected float m_nextPerturbTime = 0.0f;

	// _bParentToOwner: the quad moves with the owner's object; else it stands alone.
	public WindTrail(ActorBase _owner, float _width, Color _color, Material _baseMaterialOrNil = null, bool _bParentToOwner = true)
	{
		m_sprite = BtmSprite.CreateBtmSprite<TrailSprite>("WindTrail", _bParentToOwner ? _owner.gameObject : null, _baseMaterialOrNil);
		m_sprite.m_baseWidth = _width;
		m_sprite.LoadGraphics(_width, 1.0f, _color);
		m_startX = m_endX = _owner.x;
		m_startY = m_endY = _owner.y;
	}

	public float StartX { get { return m_startX; } }
	public float StartY { get { return m_startY; } }
	public float EndX { get { return m_endX; } }
	public float EndY { get { return m_endY; } }
	public bool Visible { get { return m_sprite.Visible; } }

	public void Show()
	{
		m_sprite.Visible = true;
	}

	public void Hide()
	{
		m_sprite.Visible = false;
		m_sprite.HideImpacts();
	}

	// Hides the trail once its width went down to nothing; returns whether it is hidden that way.
	public bool AutoHide()
	{
		if (m_sprite.ScaleWidthTarget <= 0.0f && m_sprite.ScaleWidthTargetReached())
		{
			if (m_sprite.Visible)
			{
				Hide();
			}
			return true;
		}
		return false;
	}

	public void Destroy()
	{
		m_sprite.HideImpacts();
		m_sprite.Destroy();
	}

	// Stretches the trail from (start) to (end) (_maxDist: 0 for no limit), with impacts at its ends;
	// _bInstantScale puts the width at its target at once.
	public void Join(float _startx, float _starty, float _endx, float _endy, float _maxDist, bool _bInstantScale, BeamImpact _endImpact = null, BeamImpact _startImpact = null)
	{
		m_startX = _startx;
		m_startY = _starty;
		m_endX = _endx;
		m_endY = _endy;
		if (_bInstantScale)
		{
			m_sprite.SetScaleWidthTarget(m_sprite.ScaleWidthTarget, 0.0f, true);
		}
		if (m_uvPerturbAmplitude > 0.0f && Time.time >= m_nextPerturbTime)
		{
			m_uvPerturb = Random.Range(-m_uvPerturbAmplitude, m_uvPerturbAmplitude);
			m_nextPerturbTime = Time.time + m_uvPerturbPeriod;
		}
		m_sprite.UvOffset = m_uvOffset + m_uvPerturb;
		m_sprite.SetBeamImpact(_endImpact, _startImpact);
		m_sprite.Orientate(_startx, _starty, _endx, _endy, _maxDist);
	}

	public void SetScaleWidthTarget(float _target, float _speed, bool _bInstant = false)
	{
		m_sprite.SetScaleWidthTarget(_target, _speed, _bInstant);
	}

	public bool ScaleWitdhTargetReached()
	{
		return m_sprite.ScaleWidthTargetReached();
	}

	public void AddStartOffset(bool _bStartOffset)
	{
		m_sprite.AddStartOffset(_bStartOffset);
	}

	public void AddEndOffset(bool _bEndOffset = false)
	{
		m_sprite.AddEndOffset(_bEndOffset);
	}

	public void CheckVoidOffset(bool _bCheck)
	{
		m_sprite.CheckVoidOffset(_bCheck);
	}

	public void SetCustomStartingDepth(float _depth)
	{
		m_sprite.SetCustomStartingDepth(_depth);
	}

	public void SetCustomEndingDepth(float _depth)
	{
		m_sprite.SetCustomEndingDepth(_depth);
	}

	public void SetOffset(Vector4 _offset)
	{
		m_sprite.m_offset = _offset;
	}

	public void setFlip(bool _bFlip)
	{
		m_sprite.m_bFlip = _bFlip;
	}

	public Color GetColor()
	{
		return m_sprite.GetColor();
	}

	public void SetColor(Color _color)
	{
		m_sprite.SetColor(_color);
	}

	public void SetMaterial(Material _material)
	{
		m_sprite.SetMaterial(_material);
	}

	public void SetUVscale(float _uvScale)
	{
		m_sprite.UvScale = _uvScale;
	}

	public void SetUVoffset(float _uvOffset)
	{
		m_uvOffset = _uvOffset;
	}

	// Electricity: the uvs jump by up to _amplitude every _period seconds.
	public void SetUVperturbator(float _amplitude, float _period)
	{
		m_uvPerturbAmplitude = _amplitude;
		m_uvPerturbPeriod = _period;
	}
}
