using UnityEngine;

// A trail of circles from an owner block to a target (magnet, canon, inventory cleaner): the circles are
// numItemPerCell per cell, shift along the trail at shiftSpeed (cells per second, < 0 toward the owner),
// grow from minMaxScale.x at the owner to minMaxScale.y at the target, each wobbling within
// minMaxScaleOffset at its own speed, and fade along the trail by the fade curve. Drawn every Update.
public class CircleTrail
{
	// Seconds for a trail hidden without _bInstant to fade out.
	protected const float FadeOutTime = 0.25f;
	// Depth of the first circle in front of its owner when it must be over it.
	protected const float OverOwnerDepth = 0.05f;

	protected ActorBase m_owner;
	protected CircleTrailItem m_itemPrefab;
	protected ActorBase m_target;
	protected int m_offsetLi;
	protected int m_offsetCo;
	protected float m_startOffset;
	protected float m_endOffset;

	protected float m_numItemPerCell = 2.0f;
	protected float m_shiftSpeed = 0.0f;
	protected Vector2 m_minMaxScale = Vector2.one;
	protected Vector2 m_minMaxScaleOffset = Vector2.zero;
	protected Vector2 m_minMaxScaleOffsetSpeeds = Vector2.one;
	protected AnimationCurve m_fadeCurve;
	protected float m_drawTwiceOffset = -1.0f;

	protected bool m_bShown = false;
	protected float m_alpha = 0.0f;
	protected float m_shift = 0.0f;
	protected float m_time = 0.0f;
	protected MaterialPropertyBlock m_properties = new MaterialPropertyBlock();

	protected float m_startX;
	protected float m_startY;
	protected float m_endX;
	protected float m_endY;

	public CircleTrail(ActorBase _owner, CircleTrailItem _itemPrefab)
	{
		m_owner = _owner;
		m_itemPrefab = _itemPrefab;
	}

	// True: as many circles as the density gives over the trail's length (the last partial one left out);
	// false: the count is rounded and the circles spread to fill the trail exactly.
	public bool DensityDrawing { get; set; }

	// The first circle is drawn in front of the owner.
	public bool FirstCircleAlwaysOverOwner { get; set; }

	// The circles also take the target's scale (a block shrinking while it is attracted).
	public bool UseTargetScaleFactor { get; set; }

	/// <summary>
	/// Stays visible while fading out after Hide(false).
	/// </summary>
	public bool Visible { get { return m_bShown || m_alpha > 0.0f; } }
	public float StartX { get { return m_startX; } }
	public float StartY { get { return m_startY; } }
	public float EndX { get { return m_endX; } }
	public float EndY { get { return m_endY; } }

	public void SetParams(float _numItemPerCell, float _shiftSpeed, Vector2 _minMaxScale, Vector2 _minMaxScaleOffset, Vector2 _minMaxScaleOffsetSpeeds, AnimationCurve _fadeCurve)
	{
		m_numItemPerCell = _numItemPerCell;
		m_shiftSpeed = _shiftSpeed;
		m_minMaxScale = _minMaxScale;
		m_minMaxScaleOffset = _minMaxScaleOffset;
		m_minMaxScaleOffsetSpeeds = _minMaxScaleOffsetSpeeds;
		m_fadeCurve = _fadeCurve;
	}

	// Every circle is drawn a second time, _offset (a fraction of the spacing) further along.
	public void DrawTwice(float _offset)
	{
		m_drawTwiceOffset = _offset;
	}

	// The trail goes to _target's cell moved by (_offsetLi, _offsetCo) cells; it starts _startOffset cells
	// after the owner and ends _endOffset cells before its end.
	public void SetTarget(ActorBase _target, int _offsetLi = 0, int _offsetCo = 0, float _startOffset = 0.0f, float _endOffset = 0.0f)
	{
		m_target = _target;
		m_offsetLi = _offsetLi;
		m_offsetCo = _offsetCo;
		m_startOffset = _startOffset;
		m_endOffset = _endOffset;
	}

	public void Show()
	{
		m_bShown = true;
		m_alpha = 1.0f;
	}

	// _bInstant: gone now; else the circles fade out.
	public void Hide(bool _bInstant = true)
	{
		m_bShown = false;
		if (_bInstant)
		{
			m_alpha = 0.0f;
		}
	}

	public void Update()
	{
		float dt = Time.deltaTime;
		m_time += dt;
		// Time and shift keep running while hidden; the shift is wrapped only when drawn.
		m_shift += dt * m_shiftSpeed;
		if (!m_bShown && m_alpha > 0.0f)
		{
			// Alpha falls from 1 to 0 in FadeOutTime: at 60 frames per second, that is 15 frames.
			m_alpha = Mathf.Max(0.0f, m_alpha - dt / FadeOutTime);
		}
		if (!Visible || m_target == null)
		{
			return;
		}

		float cell = BtmGridUtil.CellUnitarySize;
		Vector3 start = m_owner.position;
		Vector3 end = m_target.position;
		end.x += m_offsetCo * cell;
		end.y += m_offsetLi * cell;
		Vector3 dir = end - start;
		float length = dir.magnitude;
		// The owner and target are at the same spot, so there is no direction. Nothing is drawn,
		// and StartX/EndX keep their old values.
		if (length <= 0.0f)
		{
			return;
		}
		dir /= length;
		start += dir * (m_startOffset * cell);
		end -= dir * (m_endOffset * cell);
		length -= (m_startOffset + m_endOffset) * cell;
		m_startX = start.x;
		m_startY = start.y;
		m_endX = end.x;
		m_endY = end.y;
		// Offsets longer than the trail leave nothing to draw, but StartX..EndY are already
		// updated.
		if (length <= 0.0f || m_numItemPerCell <= 0.0f)
		{
			return;
		}

		// 2.7 cells at 2 per cell gives 5.4. Density mode draws 5 circles spaced length/5.4, which
		// leaves a gap at the end. Otherwise it draws 5 circles spaced length/5, which fill the
		// trail.
		float exactCount = length / cell * m_numItemPerCell;
		int count = DensityDrawing ? (int)exactCount : Mathf.Max(1, (int)Mathf.Round(exactCount));
		float spacing = length / (DensityDrawing ? exactCount : count);
		Vector3 targetScale = UseTargetScaleFactor ? m_target.VisualBase.lossyScale : Vector3.one;
		int layer = m_owner.gameObject.layer;

		_drawItems(start, dir, length, spacing, count, m_shift, targetScale, layer);
		if (m_drawTwiceOffset >= 0.0f)
		{
			// The offset is a fraction of the spacing, turned into cells because the shift is in
			// cells. An offset of 0.5 puts each second circle halfway between two first ones.
			_drawItems(start, dir, length, spacing, count, m_shift + m_drawTwiceOffset * spacing / cell, targetScale, layer);
		}
	}

	protected void _drawItems(Vector3 _start, Vector3 _dir, float _length, float _spacing, int _count, float _shift, Vector3 _targetScale, int _layer)
	{
		// the shift is in cells; the circles wrap around the trail
		float phase = _shift * BtmGridUtil.CellUnitarySize / _spacing;
		phase = Mathf.Repeat(phase, 1.0f);
		Quaternion rotation = Quaternion.identity;
		for (int i = 0; i < _count; ++i)
		{
			// A circle pushed past the end comes back one full cycle (count * spacing), so the
			// circles loop along the trail.
			float along = (i + phase) * _spacing;
			if (along > _length)
			{
				along -= _count * _spacing;
			}
			float t = Mathf.Clamp01(along / _length);
			Vector3 position = _start + _dir * along;
			if (i == 0 && FirstCircleAlwaysOverOwner)
			{
				position.z = m_owner.VisualBase.position.z - OverOwnerDepth;
			}

			// i * 0.618 mod 1 spreads neighbouring circles' speeds over the range: 0, 0.618,
			// 0.236, 0.854.
			float wobbleSpeed = Mathf.Lerp(m_minMaxScaleOffsetSpeeds.x, m_minMaxScaleOffsetSpeeds.y, (i * 0.618f) % 1.0f);
			// The sine is mapped to 0..1, and + i shifts each circle's phase.
			float wobble = Mathf.Lerp(m_minMaxScaleOffset.x, m_minMaxScaleOffset.y, Mathf.Sin(m_time * wobbleSpeed + i) * 0.5f + 0.5f);
			// Clamped at 0 so that a negative wobble never gives a negative scale.
			float size = Mathf.Max(0.0f, Mathf.Lerp(m_minMaxScale.x, m_minMaxScale.y, t) + wobble);
			Vector3 scale = new Vector3(size * _targetScale.x, size * _targetScale.y, 1.0f);

			Color color = m_itemPrefab.Sprite.color;
			color.a *= m_alpha * ((m_fadeCurve != null) ? m_fadeCurve.Evaluate(t) : 1.0f);
			// The single property block is cleared and refilled for each circle.
			m_properties.Clear();
			m_properties.AddColor("_Color", color);
			m_itemPrefab.DrawAt(position, rotation, scale, m_properties, _layer);
		}
	}
}
