/*
 * Implements a directional magnet block. On each managed late update it finds the first actor
 * along its facing direction, sends it a magnet-beam contact, and pulls a standing block that
 * accepts attraction back toward the magnet. As an IBlockMoveHandler registered with the block
 * manager, it also claims moving blocks: UpdateHandleBlockMoveArea records the current target,
 * CanHandleBlockMove accepts that target or any attractable block between the magnet and the
 * target, and HandleBlockMove attracts the block when the move runs against the beam.
 * m_reachedActor, m_reachedBlock, m_areaTargetActor and m_blockHandled carry results between these
 * calls. _setReachedActor keeps the contact-end callbacks and the attracted-block feedback in step
 * with them.
 */
using UnityEngine;

public class BtmBlockMagnet : BtmBlockBase, IBlockMoveHandler
{
    /// <summary>
    /// These are the wobble constants that Update uses: the angular speed and the x and y scale
    /// amplitudes.
    /// </summary>
    public const float SinSpeed = 5.0f;
    public const float SinAmplitude = 0.03f;
    public const float CosAmplitude = 0.02f;
    
    #region Parameters / Inspector
    
    public tk2dAnimatedSprite           m_orientationSprite = null;
    public OnBecameVisibleProxy         VisibilityProxy     = null;
    public CircleTrailItem              CircleTrailItemPrefab;
    
    #endregion

    #region Members
    
    /// <summary>
    /// This is the actor the beam currently reaches. m_reachedBlock holds the same object when it
    /// is a block, and null otherwise.
    /// </summary>
    protected ActorBase                 m_reachedActor      = null;
    protected BtmBlockBase              m_reachedBlock      = null;
    protected CircleTrail               m_circleTrail       = null;
    /// <summary>
    /// This is the unit x,y step of m_direction, refreshed from Neighbour before each scan. Pulled
    /// blocks move along its negation.
    /// </summary>
    protected int                       m_trailDirX;
    protected int                       m_trailDirY;
    private FeedbackManager.LoopInstance m_feedbackLoopH = null;
    private FeedbackManager.LoopInstance m_feedbackBlockShieldH = null;
    
    #endregion
    
    [SerializeField][HideInInspector] protected eDirection m_direction = eDirection.North;
    [BtmEditorData("Direction", "Direction of the activation")]
    public  eDirection Direction { get {return m_direction; } set { if (m_direction != value) { m_direction = value; _onDirectionChanged(); } } }

    /// <summary>
    /// m_baseScale holds the orientation flip set in _onDirectionChanged, and m_shakeScale is that
    /// flip plus the wobble.
    /// </summary>
    protected Vector3 m_baseScale = Vector3.one;
    protected Vector3 m_shakeScale = Vector3.one;
    public float SinSpeedFactor = 1;
    
    #region IBlockMoveHandler Methods
    
    private ActorBase m_areaTargetActor = null;
    
    void IBlockMoveHandler.UpdateHandleBlockMoveArea()
    {
        int dirId = (int)m_direction;
        m_trailDirX = Neighbour[dirId, 0];
        m_trailDirY = Neighbour[dirId, 1];
        // This runs the same forward scan as LateUpdateManaged and stores the hit for
        // CanHandleBlockMove.
        m_areaTargetActor = m_level.GetFirstActorInDirection(GlobalLiID, GlobalCoID, m_trailDirX, m_trailDirY, null, 0, _filterReachedTargetActor, true, false, null);
    }

    bool IBlockMoveHandler.CanHandleBlockMove(BtmBlockBase _block, MoveInfo _moveInfo, out int _dirx,  out int _diry)
    {
        bool handle = false;
        
        if (_block.CanMagnetAttract(m_direction))
        {
            if (m_areaTargetActor == _block)
            {
                handle = true;
            }
            else if (m_areaTargetActor != null)
            {
                // These are the offsets of the target (xd,yd) and the moving block (xm,ym) from
                // the magnet. The block is handled when each component has the target's sign, or
                // is zero, and is no larger in magnitude, so it lies on the beam between magnet
                // and target. Example: with the target at (0,4) and the block at (0,2), the checks
                // are 0>=0, 8>=0, 0<=0 and 4<=16, so the block is handled.
                int xd = (m_areaTargetActor.GlobalCoID - GlobalCoID);
                int yd = (m_areaTargetActor.GlobalLiID - GlobalLiID);
                int xm = (_block.GlobalCoID - GlobalCoID);
                int ym = (_block.GlobalLiID - GlobalLiID);
                if( xm*xd >= 0 && ym*yd >= 0 && xm*xm <= xd*xd && ym*ym <= yd*yd)
                {
                    handle = true;
                }
            }
        }
        
        if (handle)
        {
            // A handled block is sent toward the magnet, against the beam step.
            _dirx = -m_trailDirX;
            _diry = -m_trailDirY;
        }
        else
        {
            _dirx = 0;
            _diry = 0;
        }
        
        return handle;
    }

    void IBlockMoveHandler.HandleBlockMove(BtmBlockBase _block, int _dirx, int _diry)
    {
        // The block is attracted only when the requested move is exactly the pull direction, and
        // priority to change direction is set.
        if (m_trailDirX == -_dirx && m_trailDirY == -_diry)
        {
            _attract(_block, true);
        }
    }

    #endregion
    // MonoBehaviour override methods
    // -----------------------------------------------------------------
    #region MonoBehaviour
    
    public override void Start()
    {
        base.Start();

        // Visibility switches the component's enabled flag, so Update, and with it the wobble,
        // runs only while the magnet is visible.
        VisibilityProxy.Register(
            new OnBecameVisibleProxy.OnBecameVisibleCallback(this.OnBecameVisibleProxy),
            new OnBecameVisibleProxy.OnBecameInvisibleCallback(OnBecameInvisibleProxy)
            );
        
        m_circleTrail = new CircleTrail(this, CircleTrailItemPrefab);
        m_circleTrail.DensityDrawing = true;
        _updateCircleTrailParams();
        
        // In edit mode nothing is registered, so the magnet neither scans nor attracts.
        if (m_level != null && !m_level.IsInEditMode())
        {
            m_level.BlockManager.AddToLateUpdateManaged(this);
            m_level.BlockManager.AddBlockMoveHandler(this);
        }   
    }
    
    protected void OnBecameVisibleProxy() { enabled = true; }
    protected void OnBecameInvisibleProxy() { enabled = false; }
    
    protected override void Update()
    {
        float sinVal = Mathf.Sin(Time.time * SinSpeed * SinSpeedFactor);
        // The y term is 1 minus the sine, not a cosine. After scaling, x swings by ±0.03 while y
        // grows from 0 to 0.04.
        float cosVal = 1.0f - sinVal;
        sinVal *= SinAmplitude;
        cosVal *= CosAmplitude;
        
        m_shakeScale.x = m_baseScale.x + sinVal;
        m_shakeScale.y = m_baseScale.y + cosVal;
        m_orientationSprite.scale = m_shakeScale;

        // The handled block gets the same wobble around scale 1.
        if (m_blockHandled != null)
        {
            m_blockHandled.sx = 1.0f + sinVal;
            m_blockHandled.sy = 1.0f + cosVal;
        }
    }

    
    #endregion


    // Own Methods
    // -----------------------------------------------------------------
    
    protected void _onDirectionChanged()
    {
        // Sideways directions rotate the sprite by ±90° and mirror one axis. North and South share
        // the same unrotated pose.
        m_orientationSprite.Play(ActorBase.AnimLinkDictionnary[1 << (byte)m_direction]);
                
        Vector3 rot = m_orientationSprite.transform.localEulerAngles;
        switch (m_direction)
        {
            case eDirection.North:  rot.z = 0.0f; m_baseScale = new Vector3(1,1,1);break;
            case eDirection.South:  rot.z = 0.0f; m_baseScale = new Vector3(1,1,1);break;
            case eDirection.West:   rot.z = 90.0f; m_baseScale = new Vector3(-1,1,1);break;
            case eDirection.East:   rot.z = -90.0f; m_baseScale = new Vector3(1,-1,1);break;
            default:                rot.z = 0.0f;   break;
        }
        m_orientationSprite.scale = m_baseScale;
        m_orientationSprite.transform.localEulerAngles = rot;
    }
    
    private void _attract(BtmBlockBase _block, bool _bPriorityToChangeDir)
    {
        _setBlockHandled(_block);
        _block.MagnetMove(-m_trailDirX, -m_trailDirY, _bPriorityToChangeDir);
    }
    
    public override float EvalutateDistance(AudioNode _node)
    {
        // The result is float.MaxValue unless the magnet is on the current screen, the attraction
        // loop is playing and an actor is reached. In that case the distance is measured to a
        // trail that runs 100 Neighbour steps in the facing direction.
        if (m_level == null || !m_level.CurrentScreen.Contains(x,y))
            return float.MaxValue;
        
        Psychobot player = m_level.Main.MainPlayer;
        float dist = m_feedbackLoopH != null && m_reachedActor != null?
            ActorBase.DistanceFromTrail(_node, x, y, x + 100 * Neighbour[(byte)Direction,0], y+100* Neighbour[(byte)Direction,1], Direction, player)
            : float.MaxValue;
        return dist;
    }
    
    public override bool IsEditorOrientable()
    {
        return true;
    }
    
    public override void OnEditorOrientate(int _dirx, int _diry)
    {
        int dirId = DirIdFromDirxDiry(_dirx, _diry);
        Direction = (eDirection)dirId;
    }
    
    public override void LateUpdateManaged()
    {
        // A reached actor that has died is dropped before the rescan, which fires its contact-end
        // callback.
        _checkReachedActorIsAlive();
        
        int dirId = (int)m_direction;
        m_trailDirX = Neighbour[dirId, 0];
        m_trailDirY = Neighbour[dirId, 1];
        
        ActorBase reachedActor = m_level.GetFirstActorInDirection(GlobalLiID, GlobalCoID, m_trailDirX, m_trailDirY, null, 0, _filterReachedActor, true, false, null);
        
        if (reachedActor != null)
        {
            // A moving block that crosses the beam segment is used for the ray cast unless the
            // reach filter would skip it. The contact event still goes to reachedActor.
            ActorBase crossActor = m_level.BlockManager.GetMovingBlockCrossing(x, y, reachedActor.x, reachedActor.y, true);
            if (crossActor != null && _filterReachedActor(crossActor)) crossActor = null;
    
            if (crossActor == null)
                crossActor = reachedActor;
            
            if (crossActor != null)
            {
                crossActor.RayCastCollider(x, y, m_trailDirX, m_trailDirY, out float fx, out float fy);
                fx = Mathf.Abs(x - fx);
                fy = Mathf.Abs(y - fy);
                reachedActor.OnElementContact(this, eElement.MagnetBeam, m_trailDirX, m_trailDirY);
            }

            // Here only a standing block that accepts attraction from this direction is pulled.
            // Moving blocks are claimed through the IBlockMoveHandler path.
            if (reachedActor is BtmBlockBase)
            {
                BtmBlockBase reachedBlock = (BtmBlockBase)reachedActor;
                if (reachedBlock.CanMagnetAttract(m_direction) && reachedBlock.Standing)
                {
                    _attract(reachedBlock, false);
                }
            }
        }
        
        // This runs even when nothing is reached, so a null result clears the previous actor and
        // its contact.
        _setReachedActor(reachedActor);
        _updateCircleTrailAndFeedback();
    }

    private static int PsychobotID = 16;

    private void _updateCircleTrailParams()
    {
        if (m_circleTrail != null)
        {
            m_circleTrail.UseTargetScaleFactor = true;
            m_circleTrail.DrawTwice(0.25f);
            m_circleTrail.SetParams(BtmGameplayTable.Current.MagnetNumTrailItemPerCell, BtmGameplayTable.Current.MagnetShiftSpeed, BtmGameplayTable.Current.MagnetMinMaxScale, BtmGameplayTable.Current.MagnetMinMaxScaleOffset, BtmGameplayTable.Current.MagnetMinMaxScaleOffsetSpeeds, null);
        }
    }

    protected void _updateCircleTrailAndFeedback()
    {
        var attract = false;
        // The trail shows and the wobble speeds up only while the reached block is in one of the
        // listed attraction states. Every other case hides the trail and resets SinSpeedFactor to
        // 1.
        if (m_reachedBlock != null && m_reachedBlock.CanMagnetAttract(m_direction))
        {
            if(m_reachedBlock.State == eBlockState.BS_ShakeAttracting || m_reachedBlock.State == eBlockState.BS_MagnetStanding || m_reachedBlock.State == eBlockState.BS_MagnetFlying && m_reachedBlock.Dirx == -m_trailDirX && m_reachedBlock.Diry == -m_trailDirY)
            {
                SinSpeedFactor = 5;
                m_circleTrail.Show();
                attract = true;
                m_circleTrail.SetTarget(m_reachedBlock, 0, 0, 0, 0);
            }
            else
            {
                SinSpeedFactor = 1;
                m_circleTrail.Hide(false);
            }
        }
        else
        {
            SinSpeedFactor = 1;
            m_circleTrail.Hide(false);
        }
        
        // The attraction loop starts on the first attracting update and stops on the first update
        // that is not attracting. The handle marks whether it is playing.
        if (attract && m_feedbackLoopH == null)
            m_feedbackLoopH = Manager.feedback.play(FeedbackBank.block.magnetAttract, getScreen(), position, this);
        else if (!attract && m_feedbackLoopH != null)
            Manager.feedback.stop(ref m_feedbackLoopH);
        
        // The trail advances on every call, whether it is shown or hidden.
        m_circleTrail.Update();
    }
    
    protected bool _filterReachedTargetActor(ActorBase _actor)
    {
        bool b = _filterReachedActor(_actor);
        if (!b && _actor.AlwaysStatic) return false;
        return b;
    }
    
    /// <summary>
    /// Returns true to skip an actor in the scan: dead actors, the actor with ID 30, actors with
    /// Fence material, and the PsychobotID actor. The PsychobotID actor still gets a beam contact
    /// event before it is skipped.
    /// </summary>
    protected bool _filterReachedActor(ActorBase _actor)
    {
        if (!_actor.isAlive)
            return true;

        if (_actor.ID == PsychobotID)
        {
            _actor.OnElementContact(this, eElement.MagnetBeam, m_trailDirX, m_trailDirY);
            return true;
        }
        
        if (_actor.ID == 30)
            return true;
        
        if (_actor.Material == eMaterial.Fence) return true;
        
        return false;
    }
    
    private void _checkReachedActorIsAlive()
    {
        if (m_reachedActor != null && !m_reachedActor.isAlive)
        {
            _setReachedActor(null);
        }
    }
    
    protected void _setReachedActor(ActorBase other)
    {
        // Dead actors are treated as null. The contact-end call and the cached block change only
        // when the target changes, while m_areaTargetActor and the shield feedback are refreshed
        // on every call.
        if (other != null && !other.isAlive) other = null;
        if (m_reachedActor != other)
        {
            if (m_reachedActor != null)
            {
                m_reachedActor.OnElementContactEnd(this, eElement.MagnetBeam);
            }
            
            m_reachedActor = other;
            m_reachedBlock = other as BtmBlockBase;
        }
        
        m_areaTargetActor = other;
        _checkAttractionFeedback();
    }

    /// <summary>
    /// This is the block currently being pulled. _attract sets it, and _checkAttractionFeedback
    /// clears it once the reached actor is something else.
    /// </summary>
    private BtmBlockBase            m_blockHandled = null;

    private void _setBlockHandled(BtmBlockBase _block)
    {
        // Switching to another block stops the previous block's shield feedback, and
        // _checkAttractionFeedback later starts one for the new block.
        if (m_blockHandled != _block && m_feedbackBlockShieldH != null)
        {
            m_feedbackBlockShieldH.Unattach();
            Manager.feedback.stop(ref m_feedbackBlockShieldH);
        }
        m_blockHandled = _block;
    }
    
    private void _checkAttractionFeedback()
    {
        if (m_reachedActor != m_blockHandled)
        {
            m_blockHandled = null;
        }
        
        if (m_blockHandled != null && m_feedbackBlockShieldH == null)
        {
            // The shield feedback is attached to the block's visual at z offset -0.08, given a
            // flat z scale, and restarted.
            m_feedbackBlockShieldH = Manager.feedback.play(FeedbackBank.block.blockMagnetAttracted, m_blockHandled.getScreen(), m_blockHandled.position, m_blockHandled);
            m_feedbackBlockShieldH.AttachTo(m_blockHandled.VisualBase.transform, new Vector3(0, 0, -0.08f));
            m_feedbackBlockShieldH.particle.scale = new Vector3(1, 1, 0);
            m_feedbackBlockShieldH.particle.ForceRestart(false);
        }
        
        if (m_blockHandled == null && m_feedbackBlockShieldH != null)
        {
            m_feedbackBlockShieldH.Unattach();
            Manager.feedback.stop(ref m_feedbackBlockShieldH);
        }
    }
}
