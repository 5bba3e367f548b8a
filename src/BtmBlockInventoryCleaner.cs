/*
 * Casts a beam along the block's facing direction while it stands and is powered, and asks the
 * level each late update for the first actor in that line through a filter that also acts on what
 * it inspects. The filter gives the player actor element contact and consumes collectable blocks
 * unless a border void lies at their cell. The reached actor gets element contact every frame and
 * contact end once another actor, or none, replaces it, and the circle trail is aimed at it. Block
 * moves and player alignment between the block and the reached actor go back through the same
 * filter.
 */
using UnityEngine;

public class BtmBlockInventoryCleaner : OrientedBlockWithSwitchElectricBase, IBlockMoveHandler, IPlayerGridAlignedListerner
{
	protected eElement m_element = eElement.ResetBeam;
	
	#region Offsets
	
	[HideInInspector]
	[SerializeField]
	private Vector4 m_offsetN = Vector4.zero;
	
	[SerializeField]
	[HideInInspector]
	private Vector4 m_offsetS = Vector4.zero;
	
	[SerializeField]
	[HideInInspector]
	private Vector4 m_offsetE = Vector4.zero;
	
	[HideInInspector]
	[SerializeField]
	private Vector4 m_offsetW = Vector4.zero;
	
	[BtmEditorLiveTweakData("OffsetN")]
	public Vector4 OffsetN
	{
		get { return m_offsetN; }
		set {m_offsetN = value; _updateOffset(); }
	}
	
	[BtmEditorLiveTweakData("OffsetS")]
	public Vector4 OffsetS
	{
		get { return m_offsetS; }
		set {m_offsetS = value; _updateOffset(); }
	}
	
	[BtmEditorLiveTweakData("OffsetE")]
	public Vector4 OffsetE
	{
		get { return m_offsetE; }
		set {m_offsetE = value; _updateOffset(); }
	}
	
	[BtmEditorLiveTweakData("OffsetW")]
	public Vector4 OffsetW
	{
		get { return m_offsetW; }
		set {m_offsetW = value; _updateOffset(); }
	}
	
	protected void _updateOffset()
	{
	}
	#endregion
	
	#region Events
	/// <summary>
	/// Powering on starts the origin loop feedback, and powering off hides the trail and stops that
	/// loop. The central link sprite follows the same state.
	/// </summary>
	protected override void _onActivatedChanged()
	{
		base._onActivatedChanged();
		
		if(Activated)
			_powerOn();
		else
			_powerOff();
		
		if(m_linksCentralSprite != null)
		{
			if(Activated)
				m_linksCentralSprite.Visible = true;
			else
				m_linksCentralSprite.Visible = false;
		}
	}
	
	protected override void _onDirectionChanged()
	{
		base._onDirectionChanged();
		m_linksCentralSprite.Play (ActorBase.AnimLinkDictionnary [1 << (int) (m_direction)] + "_center");
	}

	#endregion
	
	#region Any Displayer
	public override void Init()
	{
		base.Init();

		// Late-update management and level registration are skipped in edit mode or when no level
		// is set.
		if (m_level != null && !m_level.IsInEditMode())
		{
			m_level.BlockManager.AddToLateUpdateManaged(this);

			m_level.Register(this);
		}
	}
	
	public override float EvalutateDistance(AudioNode _node)
	{
		// With no level, or off the current screen, the result is float.MaxValue. A hidden or
		// missing trail gives the same value, so such a block reports the largest possible
		// distance.
		if (m_level == null || !m_level.CurrentScreen.Contains(x, y))
			return float.MaxValue;
		
		Psychobot psychobot = m_level.Main.MainPlayer;
				
		float minDist;
		if (m_circleTrail != null && m_circleTrail.Visible)
			minDist = DistanceFromTrail(_node, m_circleTrail.StartX, m_circleTrail.StartY, m_circleTrail.EndX, m_circleTrail.EndY, Direction, psychobot);
		else
			minDist = float.MaxValue;
				
		return minDist;
	}
	#endregion
	
	#region Displayer
	public Vector3 m_beamOriginOffset;
	public CircleTrailItem CircleTrailItemPrefab;
	public override void LateUpdateManaged()
	{
		// When not standing or not activated, the reached actor is cleared so that it still
		// receives its contact-end call.
		if (Standing && Activated)
		{
			// Beam
			int dir = (int)(m_direction);

			// Get beam dir to handle
			m_trailDirX = ActorBase.Neighbour[dir, 0];
			m_trailDirY = ActorBase.Neighbour[dir, 1];

			// Find reached actor (if any)
			ActorBase reachedActor = m_level.GetFirstActorInDirection(GlobalLiID, GlobalCoID, m_trailDirX, m_trailDirY, null, 0, _filterReachedActor, true);

			if (reachedActor != null)
			{
				float px, py;
				reachedActor.RayCastCollider(x, y, m_trailDirX, m_trailDirY, out px, out py);

				float dx = Mathf.Abs(x - px);
				float dy = Mathf.Abs(y - py);
				
				m_circleTrail.Show();
				
				// Apply beam element to actor
				reachedActor.OnElementContact(this, m_element, m_trailDirX, m_trailDirY);
			}

			// This is also called when nothing is hit, so a previously reached actor still gets
			// OnElementContactEnd.
			_setReachedActor(reachedActor);

			m_circleTrail.Update();       

		} // Standing?
		else
		{
			_setReachedActor(null);
		}        
	}
	protected int m_trailDirX;
	protected int m_trailDirY;
	
	public override void Start()
	{
		base.Start();

		// The trail is created before _onActivatedChanged because _powerOff calls
		// m_circleTrail.Hide without a null check.
		m_circleTrail = new CircleTrail(this, CircleTrailItemPrefab);
		_updateCircleTrailParams();

		_updateOffset();
		_onActivatedChanged();

		if (m_level != null && !m_level.IsInEditMode())
			m_level.BlockManager.AddBlockMoveHandler(this);
	}
	#endregion

	#region Internal
	private static int PsychobotID = 16;
	
    protected bool _filterReachedActor(ActorBase _actor)
    {
        return _filterReachedActor(_actor, true);
    }

    private void _updateCircleTrailParams()
    {
		if(m_circleTrail != null)
		{
			m_circleTrail.SetParams(
					BtmGameplayTable.Current.CleanerNumTrailItemPerCell
				,	BtmGameplayTable.Current.CleanerShiftSpeed
				,	BtmGameplayTable.Current.CleanerMinMaxScale
				,	BtmGameplayTable.Current.CleanerMinMaxScaleOffset
				,	BtmGameplayTable.Current.CleanerMinMaxScaleOffsetSpeeds
				,	BtmGameplayTable.Current.CleanerFadeCurve
				);
		}
    }

    /// <summary>
    /// The order of the tests matters. The player actor gets contact and returns true first, and
    /// fences return true. A non-static actor returns true if it is not a block, or if
    /// _bStandingOnly is set and it is not standing. A canon-rejecting block returns
    /// _bStandingOnly. A collectable block away from a border void is consumed and returns true,
    /// but on a border void it returns false. Everything else, including always-static actors,
    /// returns false.
    /// </summary>
    protected bool _filterReachedActor(ActorBase _actor, bool _bStandingOnly)
    {
        if(_actor.ID == PsychobotID)
        {
            _actor.OnElementContact(this, m_element, m_trailDirX, m_trailDirY);
            return true;
        }

        if (_actor.Material == eMaterial.Fence)
            return true;

		if (!_actor.AlwaysStatic)
        {
            BtmBlockBase block = _actor as BtmBlockBase;
			if (block == null || (_bStandingOnly && !block.Standing))
				return true;
                
			if (block.CanonRejecting)
				return _bStandingOnly;

			if(block.IsCollectable || block.IsBeamCollectable)
			{
				if(!BtmGridUtil.IsBorderVoidAt(m_level, block.GlobalLiID, block.GlobalCoID))
				{
					Manager.feedback.play(FeedbackBank.block.cleanerBlockConsume, block.getScreen(), block.position + new Vector3(0, 0, -10), this);
					
					block.GppDestroyEndFrame();
					
					return true;
				}
				
				return false;
			}
        }

		return false;
    }

	/// <summary>
	/// Only a change of actor ends contact on the old one and retargets the trail, so passing the
	/// same actor again does nothing.
	/// </summary>
	protected void _setReachedActor(ActorBase other)
	{
		if (m_reachedActor != other)
		{
			// Old actor out of the beam
			if (m_reachedActor != null)
				m_reachedActor.OnElementContactEnd(this, m_element);

			// Set new actor
			m_reachedActor = other;
			
			if (m_circleTrail != null)
				m_circleTrail.SetTarget(other);
		}
	}
	
	protected void _powerOn()
	{
		// The null check stops a repeated power-on from starting a second loop. The loop starts at
		// m_beamOriginOffset transformed into world space, with the block's rotation.
		if(m_feedbackInstance == null && m_level != null && !m_level.IsInEditMode())
		{
			Vector3 beamOrigin = transformPos(m_beamOriginOffset);
			m_feedbackInstance = Manager.feedback.play(FeedbackBank.block.cleanerOrigin, getScreen(), beamOrigin, rotation, this);
		}
	}
	
	protected void _powerOff()
	{
		m_circleTrail.Hide();
		if(m_feedbackInstance != null)
			Manager.feedback.stop(ref m_feedbackInstance);
	}
	
	protected ActorBase m_reachedActor;
	protected CircleTrail m_circleTrail;
	private FeedbackManager.LoopInstance m_feedbackInstance;
	
	
	/// <summary>
	/// Accepts a cell on the segment from this block to the reached actor. Each axis offset must
	/// share the sign of the actor's offset and not exceed it in size. Example: with the block at
	/// column 5 and the actor at column 9, dx1 is 4. Column 7 passes (product 8, 4 ≤ 16), column 3
	/// fails (product -8) and column 10 fails (25 &gt; 16). Cells that pass are filtered without
	/// the standing requirement.
	/// </summary>
	protected bool _canHandle(ActorBase _actor, int _li, int _co)
    {
		if(m_reachedActor == null)
			return false;
		
		int dx1 = m_reachedActor.GlobalCoID - GlobalCoID;
		int dy1 = m_reachedActor.GlobalLiID - GlobalLiID;
		
		// cell is in the correct mouvment direction
		int dx2 = _co - GlobalCoID;
		int dy2 = _li - GlobalLiID;
		if(dx2*dx1 < 0)
			return false;
		if(dy2*dy1 < 0)
			return false;
		
		// cell is inside reachedActor
		if(dx2*dx2 > dx1*dx1)
			return false;
		if(dy2*dy2 > dy1*dy1)
			return false;
		
		return _filterReachedActor(_actor, false);
	}
	#endregion
	
	#region IBlockMoveHandler
	void IBlockMoveHandler.UpdateHandleBlockMoveArea()
	{}
	
	/// <summary>
	/// The out direction is always zero. Acceptance depends only on _canHandle at the block's own
	/// cell, and HandleBlockMove then destroys the block at once.
	/// </summary>
	bool IBlockMoveHandler.CanHandleBlockMove(BtmBlockBase _block, MoveInfo _moveInfo, out int _dirx, out int _diry)
	{
		_dirx = 0;
		_diry = 0;
				
		return _canHandle(_block, _block.GlobalLiID, _block.GlobalCoID);
	}
	
	void IBlockMoveHandler.HandleBlockMove(BtmBlockBase _block, int _dirx, int _diry)
	{
		_block.GppDestroy();
	}
	#endregion
	
	#region IPlayerGridAlignedListerner
	/// <summary>
	/// The result of _canHandle is discarded, and the call is made for the filter's side effect of
	/// giving the aligned player element contact.
	/// </summary>
	void IPlayerGridAlignedListerner.OnPlayerGridAlign(Psychobot _psychobot, int _li, int _co)
	{
		if(!Activated)
			return;

		// Colinear?
		if(_co != GlobalCoID && _li != GlobalLiID)
			return;
		
		_canHandle(_psychobot, _li, _co);
	}
	#endregion
}
