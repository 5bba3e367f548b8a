/*
 * An actor that draws a directional arrow as a base sprite plus a trail, both using one material.
 * Init creates both graphics and hides them, so it must run before the other methods. Dir sets the
 * direction vector and the base rotation. While only the base is shown, Update bobs it along that
 * direction from the stored start position. When the trail is shown, it is stretched one screen
 * width from the arrow and its texture scrolls over time. The active flag dims the base's alpha,
 * and the color property undoes or applies that dimming.
 */
using UnityEngine;

public class RejectArrow : ActorBase
{
    private const float kInactiveAlpha = 0.4f;

	public Material ArrowMaterial;

	protected const float Amplitude = 0.2f;
	protected const float Speed = 10.0f;
	protected BtmSprite m_arrowBasis;

	protected WindTrail m_trail;
	protected float m_uvOffset;
    [SerializeField] [HideInInspector] private float m_trailUvScale = 0.7f;
	public float TrailUvScale {
		get{
			return m_trailUvScale;
		}
		set{
			m_trailUvScale = value;
		}
	}
	protected Vector3 m_initPosition;

	protected bool m_bActive = true;

	protected Vector3 m_offsetDir;
	/// <summary>
	/// -1 means no direction is set yet, so the first Dir call with any id takes effect.
	/// </summary>
	protected int m_dir = -1;

	public override void Awake() {
		base.Awake();
		position = new Vector3(0.0f, 0.0f, -41.0f);
		m_initPosition = position;
	}

	public override void Init() {
		AllowRegister(false);
		m_arrowBasis = BtmSprite.CreateBtmSprite("RejectArrowBase", gameObject, null);
		m_arrowBasis.LoadGraphics(1, kInactiveAlpha, Color.white);
		m_arrowBasis.SetMaterial(ArrowMaterial);
		m_trail = new WindTrail(this, 1.0f, Color.white, null, false);
		m_trail.SetMaterial(ArrowMaterial);
		m_trail.SetUVscale(m_trailUvScale);

		m_arrowBasis.Visible = false;
		m_trail.Hide();
	}

	public void SetBaseColor(Color c) {
		m_arrowBasis.SetColor(c);
	}

	public void SetTrailColor(Color c) {
		m_trail.SetColor(c);
	}

	public void InitPosition(float _x, float _y) {
		x = _x;
		y = _y;
		m_initPosition = position;
		ForceSyncTransform(false);
	}

	protected void Destroy() {
		m_arrowBasis.Destroy();
		m_trail.Destroy();
	}

	/// <summary>
	/// Shared by every arrow so that all bases bob in phase.
	/// </summary>
	protected static float m_OffsetPosition;
	private static int m_lastFrameUpdate = 0;
	protected override void Update() {
		_refreshTrail(true);
		_refreshBaseArrows();
	}

	protected override void _recomputeDepthPositionning() {
	}

	protected override void _register() {
	}

	protected override void _unregister() {
	}

	public void Dir(int _dir) {
		if (m_dir != _dir) {
			int intX = 0;
			int intY = 0;
			ActorBase.DxDyFromDirId(_dir, out intX, out intY);
			m_offsetDir.x = intX;
			m_offsetDir.y = intY;
			m_dir = _dir;
            m_arrowBasis.SetRotation(ActorBase.DirAngleZ[_dir]);
        }
	}

	public void ShowBasis(bool _bShow, bool _flip) {
		m_arrowBasis.Visible = _bShow;
        Vector3 localScale = m_arrowBasis.transform.localScale;
        // Taking the absolute value first makes repeated calls with the same flag leave the scale
        // unchanged instead of toggling it.
        localScale.y = Mathf.Abs(localScale.y) * ((_flip == true) ? -1 : 1);
        m_arrowBasis.transform.localScale = localScale;
	}

	public bool IsBasisVisible() {
		return m_arrowBasis.Visible;
	}

	public bool IsTrailVisible() {
		return m_trail.Visible;
	}

    public void SetBasisActive(bool _bActive)
    {
        if (m_bActive != _bActive)
        {
            m_bActive = _bActive;
            Color c = m_arrowBasis.GetColor();
            c.a = _bActive ? 1f : kInactiveAlpha;
            m_arrowBasis.SetColor(c);
        }
    }

    public bool IsBasisActive()
    {
        return m_bActive;
    }

	public void ShowTrail(bool _bShow, bool _flip) {
		if (_bShow) {
			if (!m_trail.Visible) {
				// Resets any bobbing offset so the trail starts from the stored position.
				position = m_initPosition;
				_syncTransform(true);
				m_trail.Show();
				_refreshTrail(false);
			}
			m_trail.setFlip(_flip);
		} else {
			m_trail.Hide();
		}
	}

	protected void _refreshTrail(bool _bDt = true) {
		if (m_trail.Visible) {
			if (_bDt) {
				// The offset drops by the elapsed seconds each frame, which scrolls the trail
				// texture; a fresh show resets it to 0.
				m_uvOffset -= Time.deltaTime;
			} else {
				m_uvOffset = 0.0f;
			}
			m_trail.SetUVoffset(m_uvOffset);

			float dist = BtmMain.Instance.Level.FullScreenW;
			m_trail.Join(x, y, x + ActorBase.Neighbour[m_dir, 0] * dist, y + ActorBase.Neighbour[m_dir, 1] * dist, 0, false, null, null);
		}
	}

	protected void _refreshBaseArrows() {
		// The first arrow to update in a frame computes the shared offset; the others reuse it.
		if (m_lastFrameUpdate < Time.frameCount) {
			m_lastFrameUpdate = Time.frameCount;
			// The sine is mapped from [-1,1] to [0,1] and then scaled, so the offset stays in [0,
			// 0.2]; for example, a sine of 0 gives 0.1.
			m_OffsetPosition = (Mathf.Sin(Time.time * RejectArrow.Speed) * 0.5f + 0.5f) * RejectArrow.Amplitude;
		}

		// Bobbing is skipped while the trail is visible, so the trail's start point stays fixed.
		if (IsBasisVisible() && !m_trail.Visible) {
			x = m_initPosition.x + m_offsetDir.x * RejectArrow.m_OffsetPosition;
			y = m_initPosition.y + m_offsetDir.y * RejectArrow.m_OffsetPosition;
			_syncTransform(true);
		}
	}

	public Color color {
		get{
			Color c = m_arrowBasis.GetColor();
            if (!m_bActive)
            {
                // For example, a stored alpha of 0.32 on an inactive base reads back as 0.8.
                c.a /= kInactiveAlpha;	// as it was set, before the inactive dimming
            }
			return c;
		}
		set {
			// The trail always receives the undimmed color; only the base is dimmed.
			m_trail.SetColor(value);
            if (!m_bActive)
            {
                value.a *= kInactiveAlpha;
            }
			m_arrowBasis.SetColor(value);
		}
	}

	public float alpha {
		get{
			return color.a;
		}
		set{
            // Routing through color keeps the inactive dimming applied to the base.
            color = color.a(value);
		}
	}

	public float alphaTrail {
		get{
			return m_trail.GetColor().a;
		}
		set{
			m_trail.SetColor(m_trail.GetColor().a(value));
		}
	}
}
