using System;
using UnityEngine;

/// <summary>
/// An oriented switch block that casts a beam of WindTrail in its facing direction. The first actor
/// the beam reaches is kept under HighVoltageBeam contact.
/// </summary>
public class BtmBlockElectricAntenna : OrientedBlockWithSwitchElectricBase {

    private static int PsychobotID= 16;

    #region Editor editable fields

    /// <summary>
    /// Store the color of the ray
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Color m_rayColor = Color.white;
    /// <summary>
    /// Store the vertical offset in pixel of the block in its North, up orientation
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Vector4 m_offsetN = Vector4.zero;
    /// <summary>
    /// Store the vertical offset in pixel of the block in its South, down orientation
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Vector4 m_offsetS = Vector4.zero;
    /// <summary>
    /// Store the vertical offset in pixel of the block in its East, right orientation
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Vector4 m_offsetE = Vector4.zero;
    /// <summary>
    /// Store the vertical offset in pixel of the block in its West, left orientation
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Vector4 m_offsetW = Vector4.zero;

    /// <summary>
    /// Material to apply to the electric WindTrail
    /// </summary>
    public Material EletricMaterial;

    public Vector3 m_beamOriginOffset;
    #endregion


    #region Editor tweakable field
    /// <summary>
    /// Exposed ray color to tweak for the editor and game maker
    /// </summary>
    [BtmEditorLiveTweakData("RayColor")]
    public Color RayColor
    {
        get { return m_rayColor; }
        set
        {
            // Setting the same colour does nothing. Before Start there is no trail, so the colour
            // is only stored, and Start builds the trail with it.
            if (value != m_rayColor)
            {
                m_rayColor = value;
                if (m_trail != null)
                {
                    m_trail.SetColor(value);
                }
            }
        }
    }

    /// <summary>
    /// Exposed vertical offset to tweak for the editor and game maker
    /// </summary>
    [BtmEditorLiveTweakData("OffsetN")]
    public Vector4 OffsetN
    {
        get { return m_offsetN; }
        set
        {
            m_offsetN = value;
            // Each offset setter reapplies only the offset of the current direction. It has no
            // effect until the trail exists.
            _updateOffset();
        }
    }

    /// <summary>
    /// Exposed vertical offset to tweak for the editor and game maker
    /// </summary>
    [BtmEditorLiveTweakData("OffsetS")]
    public Vector4 OffsetS
    {
        get { return m_offsetS; }
        set
        {
            m_offsetS = value;
            _updateOffset();
        }
    }

    /// <summary>
    /// Exposed vertical offset to tweak for the editor and game maker
    /// </summary>
    [BtmEditorLiveTweakData("OffsetE")]
    public Vector4 OffsetE
    {
        get { return m_offsetE; }
        set
        {
            m_offsetE = value;
            _updateOffset();
        }
    }

    /// <summary>
    /// Exposed vertical offset to tweak for the editor and game maker
    /// </summary>
    [BtmEditorLiveTweakData("OffsetW")]
    public Vector4 OffsetW
    {
        get { return m_offsetW; }
        set
        {
            m_offsetW = value;
            _updateOffset();
        }
    }

    /// <summary>
    /// Helper to update the trail vertical offset from our fields
    /// </summary>
    protected void _updateOffset()
    {
        if (m_trail == null)
        {
            return;
        }

        // Only the offset matching m_direction is sent to the trail; the other three are only
        // stored here.
        switch (m_direction)
        {
            case eDirection.North:
                m_trail.SetOffset(m_offsetN);
                break;
            case eDirection.South:
                m_trail.SetOffset(m_offsetS);
                break;
            case eDirection.East:
                m_trail.SetOffset(m_offsetE);
                break;
            case eDirection.West:
                m_trail.SetOffset(m_offsetW);
                break;
        }
    }
    #endregion

    protected override void _onDirectionChanged()
    {
        base._onDirectionChanged();
        if (m_linksCentralSprite != null)
        {
            // The direction is used as a bit index into AnimLinkDictionnary, so direction 2 looks
            // up key 4 (1 << 2) and appends "_center".
            m_linksCentralSprite.Play(ActorBase.AnimLinkDictionnary[1 << (int)m_direction] + "_center");
        }
    }

    protected override void _onActivatedChanged()
    {
        // Power drives the trail width target and the origin feedback. The central link sprite
        // shows only while activated.
        if (Activated)
        {
            _powerOn();
        }
        else
        {
            _powerOff();
        }
        if (m_linksCentralSprite != null)
        {
            m_linksCentralSprite.Visible = Activated;
        }

    }

    /// <summary>
    /// Reference to the actor currently reached by the beam
    /// </summary>
    protected ActorBase m_reachedActor;
    /// <summary>
    /// Reference to the WindTrail used to build the beam
    /// </summary>
    protected WindTrail m_trail;
    /// <summary>
    /// Store the cached direction in X of the detection trail
    /// </summary>
    protected int m_trailDirX;
    /// <summary>
    /// Store thte cached direction in Y of the detection trail
    /// </summary>
    protected int m_trailDirY;
    /// <summary>
    /// Prefab for the impact at the start of the beam
    /// </summary>
    public BeamImpact BeamImpactStartPrefab;
    /// <summary>
    /// Prefab for the impact at the end of the beam
    /// </summary>
    public BeamImpact BeamImpactEndPrefab;

    /// <summary>
    /// Instance of BeamImpact for the start of a beam
    /// </summary>
    protected static BeamImpact BeamImpactStartInstance = null;
    /// <summary>
    /// Instance of BeamImpact for the end of a beam
    /// </summary>
    protected static BeamImpact BeamImpactEndInstance = null;

    public override void Init()
    {
        base.Init();

        // Outside edit mode only, this block is registered for LateUpdateManaged, so the beam is
        // not traced in the editor.
        if (m_level != null && !m_level.IsInEditMode())
        {
            m_level.BlockManager.AddToLateUpdateManaged(this);
        }


        // The impact instances are static and shared by every antenna. The first antenna with a
        // prefab set creates each one and leaves it inactive.
        if (BeamImpactEndInstance == null && BeamImpactEndPrefab != null)
        {
            BeamImpactEndInstance = Instantiate(BeamImpactEndPrefab) as BeamImpact;
            BeamImpactEndInstance.gameObject.SetActive(false);
        }

        if (BeamImpactStartInstance == null && BeamImpactStartPrefab != null)
        {
            BeamImpactStartInstance = Instantiate(BeamImpactStartPrefab) as BeamImpact;
            BeamImpactStartInstance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// True while the trail does not hide by itself, which keeps LateUpdateManaged tracing the beam
    /// after power-off. False when there is no trail.
    /// </summary>
    public bool TrailNotAutoHidden
    {
        get
        {
            if (m_trail != null)
            {
                return !m_trail.AutoHide();
            }
            return false;
        }
    }

    /// <summary>
    /// Feedback management that is using the trail, and its owned platformer player (if any)
    /// </summary>
    /// <param name="_node">Node of the AudioBut message we want to evaluate the distance in.</param>
    /// <returns></returns>
    public override float EvalutateDistance(AudioNode _node)
    {
        // With no level, off screen, or with a hidden trail, the result is Single.MaxValue, the
        // farthest possible distance.
        if (m_level == null || m_level.CurrentScreen.Contains(x, y) == false)
        {
            return Single.MaxValue;
        }

        Psychobot first_player = m_level.Main.MainPlayer;

        float first_dist;
        if (m_trail != null && m_trail.Visible)
        {
            first_dist = DistanceFromTrail(
              _node,
              m_trail.StartX, m_trail.StartY,
              m_trail.EndX, m_trail.EndY,
              Direction,
              first_player);
        }
        else
        {
            first_dist = Single.MaxValue;
        }
        return first_dist;
    }

    private FeedbackManager.LoopInstance m_feedbackInstance;

    public override void LateUpdateManaged()
    {
        if (Standing)
        {
            if (Activated || TrailNotAutoHidden)
            {
                int _dirid = (int)m_direction;
                m_trailDirX = ActorBase.Neighbour[_dirid, 0];
                m_trailDirY = ActorBase.Neighbour[_dirid, 1];
                // The search skips every actor for which _filterReachedActor returns true, so
                // filtered actors never stop the beam.
                ActorBase first_actor = m_level.GetFirstActorInDirection(GlobalLiID, GlobalCoID, m_trailDirX, m_trailDirY, null, 0, _filterReachedActor, true, false, this);
                if (first_actor != null)
                {

                    // A moving block crossing between the antenna and the first actor ends the
                    // beam sooner. A filtered moving block is ignored and the first actor is used
                    // instead.
                    ActorBase moving = m_level.BlockManager.GetMovingBlockCrossing(x, y, first_actor.x, first_actor.y);
                    if (moving != null && _filterReachedActor(moving))
                    {
                        moving = null;
                    }

                    if (moving == null)
                    {
                        moving = first_actor;
                    }

                    if (moving != null)
                    {
                        float _newX; float _newY;
                        // Only the distance along each axis is kept, then reapplied along the
                        // direction step. The axis with a zero step adds nothing. With a step of
                        // (1, 0), x = 3 and a hit at x = 7.5, _newX is 4.5 and the end is at 3 + 1
                        // * 4.5 = 7.5.
                        moving.RayCastCollider(x, y, m_trailDirX, m_trailDirY, out _newX, out _newY);
                        _newX = Mathf.Abs(x - _newX);
                        _newY = Mathf.Abs(y - _newY);

                        m_trail.Show();
                        m_trail.Join(x, y, x + m_trailDirX * _newX, y + m_trailDirY * _newY,
                              0f,
                              false,
                              BeamImpactEndInstance,
                              BeamImpactStartInstance);
                    }
                }

                // Runs even when nothing was found; null ends the contact with the previous
                // target.
                _setReachedActor(first_actor);
            }
            else
            {
                _setReachedActor(null);
            }
        }
        else
        {
            _setReachedActor(null);
        }
    }

    public override void Start()
    {
        base.Start();

        // The trail is made in Start and starts hidden with a zero width target, so _powerOn grows
        // it from nothing.
        m_trail = new WindTrail(this, 1f * BtmMain.Instance.GameplayTable.ElecTrailWitdh, m_rayColor);
        m_trail.SetMaterial(EletricMaterial);
        m_trail.SetUVscale(BtmMain.Instance.GameplayTable.ElecTrailUvScale);
        m_trail.SetUVperturbator(0.05f, 0.1f);

        m_trail.SetScaleWidthTarget(0f, 0f, true);
        m_trail.Hide();

        // The offset and activation were set before the trail existed; apply them now.
        _updateOffset();

        _onActivatedChanged();

    }

    /// <summary>
    /// Check if the reached actor should be filtered as the override reached target by the electric beam
    /// </summary>
    /// <param name="_actor"></param>
    /// <returns>True if the actor should not be the one holding the impact. False otherwise (Psychobot for instance)</returns>
    protected bool _filterReachedActor(ActorBase _actor)
    {
        // This ID gets its contact here, during the search, and never becomes the reached actor.
        // ID 30 and Fence actors are skipped with no contact at all.
        if (_actor.ID == PsychobotID)
        {
            _actor.OnElementContact(this, eElement.HighVoltageBeam, m_trailDirX, m_trailDirY);
            return true;
        }
        else if (_actor.ID == 30)
        {
            return true;
        }
        else if (_actor.Material == eMaterial.Fence)
        {
            return true;
        }
        return false;
    }

    protected void _setReachedActor(ActorBase other)
    {
        // While unpowered, a new target is ignored and only clearing to null goes through. Tracing
        // after power-off therefore never starts a contact.
        if (other != null && !Activated)
        {
            return;
        }

        if (m_reachedActor != other)
        {
            // The old contact ends before the new one starts. The pass-through feedback is given
            // the new target, which may be null.
            if (m_reachedActor != null)
            {
                m_reachedActor.OnElementContactEnd(this, eElement.HighVoltageBeam);
                Manager.feedback.helperPlayPassThrough(other, this, FeedbackBank.block.elecBlockPassThrough);
            }

            m_reachedActor = other;

            if (other != null)
            {
                other.OnElementContact(this, eElement.HighVoltageBeam, m_trailDirX, m_trailDirY);
            }
        }
        // Continue is sent on every call that has a target, including the one that began the
        // contact.
        if (other != null)
        {
            other.OnElementContactContinue(this, eElement.HighVoltageBeam, m_trailDirX, m_trailDirY);
        }
    }

    protected void _powerOn()
    {
        if (m_trail != null)
        {
            m_trail.SetScaleWidthTarget(1f, BtmMain.Instance.GameplayTable.ElecScaleSpeedAppearing);
        }

        // Only one origin feedback loop at a time, and none in edit mode.
        if (m_feedbackInstance == null && m_level != null && !m_level.IsInEditMode())
        {
            Vector3 _beamOrigin = transformPos(m_beamOriginOffset);
            m_feedbackInstance = Manager.feedback.play(FeedbackBank.block.elecOrigin, getScreen(), _beamOrigin, rotation, this);
        }
    }

    protected void _powerOff()
    {
        m_trail.SetScaleWidthTarget(0f, BtmMain.Instance.GameplayTable.ElecScaleSpeedDisappearing);

        if(m_feedbackInstance!=null)
        {
            Manager.feedback.stop(ref m_feedbackInstance);
        }
    }
}
