using UnityEngine;

/// <summary>
/// The grab hint of a Psychobot: while it waits, the block it would collect in its facing direction is hilighted,
/// the hilight appearing over ApparitionTime, and the grab beam (a circle trail, gameplay table PsyGrabBeam*) goes from the robot to it
/// </summary>
public class BtmGrabHandler
{
    public const float ApparitionTime = 0.1f;

    protected BtmMovesHandler m_movesHandler;
    protected Psychobot m_owner;
    protected BtmBlockBase m_hilighted = null;
    protected float m_hilightTime = 0f;
    protected CircleTrail m_beam = null;

    public BtmGrabHandler(BtmMovesHandler _movesHandler, Psychobot _owner)
    {
        m_movesHandler = _movesHandler;
        m_owner = _owner;

        if (_owner.CircleTrailPrefab != null)
        {
            BtmGameplayTable table = BtmGameplayTable.Current;
            m_beam = new CircleTrail(_owner, _owner.CircleTrailPrefab);
            m_beam.SetParams(table.PsyGrabBeamNumTrailItemPerCell, table.PsyGrabBeamShiftSpeed, table.PsyGrabBeamMinMaxScale,
                table.PsyGrabBeamMinMaxScaleOffset, table.PsyGrabBeamMinMaxScaleOffsetSpeeds, table.PsyGrabBeamFadeCurve);
        }
    }

    /// <summary>
    /// A block is hilighted
    /// </summary>
    public bool Enabled
    {
        get { return m_hilighted != null; }
    }

    public bool IsHilightedActor(ActorBase _actor)
    {
        // The null test matters: if nothing is hilighted, a null actor would otherwise compare
        // equal and count as hilighted.
        return m_hilighted != null && m_hilighted == _actor;
    }

    /// <summary>
    /// 0 when the hilight starts, 1 once it has appeared
    /// </summary>
    public float ApparitionFactor()
    {
        // Worked number: with ApparitionTime 0.1, the factor is 0.5 after 0.05 s; the clamp keeps
        // it at 1 from 0.1 s on, and at 0 on the first frame of a new hilight.
        return Mathf.Clamp(m_hilightTime / ApparitionTime, 0f, 1f);
    }

    public void Update(bool _bActive)
    {
        BtmBlockBase target = null;
        // Inactive, or no level: the target stays null, which clears the hilight below.
        if (_bActive && m_owner.Level != null)
        {
            target = m_movesHandler.FindCollectTarget(m_movesHandler.FaceDirx, m_movesHandler.FaceDiry);
        }

        // The time restarts only when the target changes, so each new block fades in from 0;
        // losing the target also resets it.
        if (target != m_hilighted)
        {
            m_hilighted = target;
            m_hilightTime = 0f;
            _updateBeam();
        }
        else if (m_hilighted != null)
        {
            // Time runs only while the same block stays hilighted.
            m_hilightTime += Time.deltaTime;
        }

        if (m_beam != null)
        {
            // The beam is updated every frame, whether it is shown or hidden.
            m_beam.Update();
        }
    }

    protected void _updateBeam()
    {
        if (m_beam == null)
        {
            return;
        }

        // The table flag can hide the beam while the block itself stays hilighted.
        if (m_hilighted != null && BtmGameplayTable.Current.PsyGrabBeamActive)
        {
            m_beam.SetTarget(m_hilighted);
            m_beam.Show();
        }
        else
        {
            m_beam.Hide(false);
        }
    }
}
