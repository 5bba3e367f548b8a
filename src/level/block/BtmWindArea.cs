/*
 * The fan drives this each frame in order. UpdateHandleBlockMoveArea refreshes the reached actor
 * before blocks move, then CanHandleBlockMove and HandleBlockMove push flying blocks found on the
 * wind's line. Update refreshes again, sends the Air contact, moves a standing reached block and
 * redraws the trail and stripe. m_length, the distance from the fan's side to the wind's end, is
 * shared by the hit test and the stripe mesh. Start and Stop toggle m_bBlowing, and Stop also ends
 * the contact with the reached actor.
 */
using UnityEngine;

// The wind of a fan: it blows from the fan in its direction up to the first actor it reaches (at most
// MaxRange cells away, or to the edge of the screen when nothing is reached). The reached actor gets the
// Air element; the blocks that can fly (material palette) in the wind are pushed away from the fan.
// Shown as a textured stripe along the wind and a trail of circles (the wind parameters of the gameplay table).
public class BtmWindArea
{
    private static int PsychobotID = 16;
    private static int GhostSwitchID = (int)BtmBlockPalette.PaletteSlot.GhostSwitch;

    protected BtmBlockFan   m_fan;
    protected eDirection    m_direction;
    protected int           m_dirx;
    protected int           m_diry;
    protected int           m_maxRange;
    protected bool          m_bBlowing;
    protected ActorBase     m_reachedActor;
    protected float         m_length;
    protected float         m_uvScale;
    protected float         m_uvShift;
    protected CircleTrail   m_circleTrail;

    protected GameObject    m_stripe;
    protected Mesh          m_stripeMesh;
    protected MeshRenderer  m_stripeRenderer;
    protected Color         m_color;

    public ActorBase ReachedActor { get { return m_reachedActor; } }
    public bool Visible { get { return m_stripe.activeSelf; } }

    public BtmWindArea(BtmBlockFan _fan, float _uvScale, eDirection _direction, int _maxRange, Color _color, CircleTrailItem _trailItem)
    {
        m_fan = _fan;
        m_uvScale = _uvScale;
        m_maxRange = _maxRange;
        m_color = _color;

        // The stripe is a child of the fan at its origin, so the mesh vertices built in
        // _updateStripe are offsets from the fan's centre.
        m_stripe = new GameObject("Wind");
        m_stripe.transform.parent = _fan.gameObject.transform;
        m_stripe.transform.localPosition = Vector3.zero;
        m_stripeMesh = new Mesh();
        m_stripe.AddComponent<MeshFilter>().sharedMesh = m_stripeMesh;
        m_stripeRenderer = m_stripe.AddComponent<MeshRenderer>();

        m_circleTrail = new CircleTrail(_fan, _trailItem);
        BtmGameplayTable table = BtmGameplayTable.Current;
        m_circleTrail.SetParams(table.WindNumTrailItemPerCell, table.WindShiftSpeed, table.WindMinMaxScale, table.WindMinMaxScaleOffset, table.WindMinMaxScaleOffsetSpeeds, table.WindFadeCurve);

        SetDir(_direction);
    }

    public void SetDir(eDirection _direction)
    {
        m_direction = _direction;
        // The Neighbour row gives the unit step of the direction; _isInWind and _updateStripe use
        // it as the wind's axis.
        m_dirx = ActorBase.Neighbour[(int)_direction, 0];
        m_diry = ActorBase.Neighbour[(int)_direction, 1];
    }

    public void SetMaxRange(int _maxRange) { m_maxRange = _maxRange; }
    public void SetUvScale(float _uvScale) { m_uvScale = _uvScale; }

    public void SetMaterial(Material _material)
    {
        m_stripeRenderer.sharedMaterial = _material;
        SetColor(m_color);
    }

    public void SetColor(Color _color)
    {
        m_color = _color;
        // Reading material gives this renderer its own copy in Unity, so the colour stays on this
        // wind only; without a material the colour waits in m_color for SetMaterial.
        if (m_stripeRenderer.sharedMaterial != null)
            m_stripeRenderer.material.color = _color;
    }

    public void Start()
    {
        m_bBlowing = true;
        m_stripe.SetActive(true);
        m_circleTrail.Show();
    }

    public void Stop()
    {
        m_bBlowing = false;
        // Clearing the reached actor sends OnElementContactEnd to the one that was in the wind.
        _setReachedActor(null);
        m_stripe.SetActive(false);
        m_circleTrail.Hide(false);
    }

    // the actor the wind reaches, before the blocks move this frame
    public void UpdateHandleBlockMoveArea()
    {
        if (m_bBlowing)
            _updateReachedActor();
    }

    public bool CanHandleBlockMove(BtmBlockBase _block, MoveInfo _moveInfo, out int _dirx, out int _diry)
    {
        _dirx = 0;
        _diry = 0;
        // Cheapest checks first; the out values stay zero whenever the block is not pushed.
        if (!m_bBlowing || !_canFly(_block) || !_isInWind(_block.GlobalLiID, _block.GlobalCoID))
            return false;

        _dirx = m_dirx;
        _diry = m_diry;
        return true;
    }

    public void HandleBlockMove(BtmBlockBase _block, int _dirx, int _diry)
    {
        _block.MagnetMove(_dirx, _diry, true);
    }

    public void Update()
    {
        if (!m_bBlowing || m_fan.Level == null)
            return;

        _updateReachedActor();

        if (m_reachedActor != null)
        {
            m_reachedActor.OnElementContactContinue(m_fan, eElement.Air, m_dirx, m_diry);

            BtmBlockBase reachedBlock = m_reachedActor as BtmBlockBase;
            if (reachedBlock != null && reachedBlock.Standing && _canFly(reachedBlock))
                reachedBlock.MagnetMove(m_dirx, m_diry, false);

            m_circleTrail.Show();
            m_circleTrail.SetTarget(m_reachedActor);
        }
        else
        {
            m_circleTrail.Hide(false);
        }
        m_circleTrail.Update();

        // Growing the U offset scrolls the texture along the stripe at WindShiftSpeed per second.
        m_uvShift += Time.deltaTime * BtmGameplayTable.Current.WindShiftSpeed;
        _updateStripe();
    }

    protected void _updateReachedActor()
    {
        BtmLevel level = m_fan.Level;
        ActorBase reached = level.GetFirstActorInDirection(m_fan.GlobalLiID, m_fan.GlobalCoID, m_dirx, m_diry, m_fan, m_maxRange, _filterReachedActor, true, false, null);
        _setReachedActor(reached);

        if (m_reachedActor != null)
        {
            // The stripe ends at the reached actor's centre: with cell size 1, fan x=2 and actor
            // x=5, this gives 3 - 0.5 = 2.5, and the stripe runs from 0.5 to 3.0.
            m_length = Mathf.Abs((m_reachedActor.x - m_fan.x) * m_dirx + (m_reachedActor.y - m_fan.y) * m_diry) - 0.5f * BtmGridUtil.CellUnitarySize;
        }
        else
        {
            BtmLevelScreen screen = level.GetScreenAtSafe(m_fan.GlobalLiID, m_fan.GlobalCoID);
            float toEdge = (screen != null) ? Mathf.Abs(screen.GetBoundInDirID((int)m_direction) - (m_dirx != 0 ? m_fan.x : m_fan.y)) : 0.0f;
            // A max range of zero or less means the wind reaches the screen edge; otherwise the
            // nearer of both, e.g. range 3 with the edge 7 away gives 3.
            m_length = (m_maxRange > 0) ? Mathf.Min(m_maxRange * BtmGridUtil.CellUnitarySize, toEdge) : toEdge;
        }
        // A distance of zero (same cell) would give -0.5, so the length is floored at zero.
        m_length = Mathf.Max(m_length, 0.0f);
    }

    protected void _setReachedActor(ActorBase _actor)
    {
        // A dead actor counts as nothing reached.
        if (_actor != null && !_actor.isAlive)
            _actor = null;

        // Only a change sends calls: the end to the old actor, then the start to the new one,
        // while Update sends the continue call every frame.
        if (m_reachedActor != _actor)
        {
            if (m_reachedActor != null)
                m_reachedActor.OnElementContactEnd(m_fan, eElement.Air);
            m_reachedActor = _actor;
            if (m_reachedActor != null)
                m_reachedActor.OnElementContact(m_fan, eElement.Air, m_dirx, m_diry);
        }
    }

    // the wind goes through the robot (which still feels it), the ghost switches and the fences
    protected bool _filterReachedActor(ActorBase _actor)
    {
        if (!_actor.isAlive)
            return true;

        // The robot hears of the wind each time the search meets it, yet the wind goes on past it.
        if (_actor.ID == PsychobotID)
        {
            _actor.OnElementContact(m_fan, eElement.Air, m_dirx, m_diry);
            return true;
        }

        return _actor.ID == GhostSwitchID || _actor.Material == eMaterial.Fence;
    }

    protected bool _canFly(BtmBlockBase _block)
    {
        return m_fan.Level.ActorPalette.m_materialPalette.CanFly(_block.Material);
    }

    // between the fan and the end of the wind, on its line
    protected bool _isInWind(int _li, int _co)
    {
        int dli = _li - m_fan.GlobalLiID;
        int dco = _co - m_fan.GlobalCoID;
        // A horizontal wind needs the same row, a vertical one the same column.
        if (m_dirx != 0 ? dli != 0 : dco != 0)
            return false;

        int along = dco * m_dirx + dli * m_diry;
        // Counts cells ahead of the fan; the fan's cell and cells behind are excluded. With
        // m_length 2.5 and cell size 1, cells 1 to 3 ahead qualify, the reached actor's cell
        // included.
        return along > 0 && along * BtmGridUtil.CellUnitarySize <= m_length + 0.5f * BtmGridUtil.CellUnitarySize;
    }

    // a quad from the side of the fan to the end of the wind, the texture running along it
    protected void _updateStripe()
    {
        float width = BtmGameplayTable.Current.WindTrailWitdh * 0.5f;
        float start = 0.5f * BtmGridUtil.CellUnitarySize;
        float end = start + m_length;
        Vector3 along = new Vector3(m_dirx, m_diry, 0.0f);
        // The direction turned a quarter turn, scaled to half the width, so the quad is
        // WindTrailWitdh wide.
        Vector3 side = new Vector3(-m_diry, m_dirx, 0.0f) * width;

        m_stripeMesh.Clear();
        m_stripeMesh.vertices = new Vector3[] { along * start - side, along * start + side, along * end + side, along * end - side };
        // U spans the stripe's length times m_uvScale, so the texture repeats with distance
        // instead of stretching; V spans the width.
        m_stripeMesh.uv = new Vector2[] {
            new Vector2(m_uvShift, 0.0f), new Vector2(m_uvShift, 1.0f),
            new Vector2(m_uvShift + m_length * m_uvScale, 1.0f), new Vector2(m_uvShift + m_length * m_uvScale, 0.0f) };
        m_stripeMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        // Bounds follow the new vertices, so the stripe is culled by its current length.
        m_stripeMesh.RecalculateBounds();
    }
}
