/*
 * Ice block material. While the block is in a level and not in BS_MouthAttracted, it keeps one
 * idle particle trail attached to the block. Fire or LaserBeam contact turns the block into Cloud
 * material. During grid-aligned moves it shows up to two slime contact trails, one for each slime
 * neighbour found diagonally ahead, and places them on the leading edge. Each trail handle lives
 * in a field. The create and destroy helpers are null-guarded, so Load, OnStateChange, Init,
 * DestroyImmediate and OnEnterPool can call them repeatedly in any order.
 */
using UnityEngine;

public class IceMaterialBehavior : MaterialBehavior
{
	private const float DepthOffset = -30.0f;
	private const float PositionOffsetX = 0.22f;
	private const float PositionOffsetY = 0.2f;
    /// <summary>
    /// Slime trail for the first neighbour cell checked in OnGridAlignMove; null while that
    /// neighbour is not slime.
    /// </summary>
    private FeedbackManager.LoopInstance feedbackSlimeTrail1H;
    /// <summary>
    /// Slime trail for the second, mirrored neighbour cell.
    /// </summary>
    private FeedbackManager.LoopInstance feedbackSlimeTrail2H;
	private FeedbackManager.LoopInstance iceIdleTrail;
	private BtmBlockBase	m_blockOwner;
	/// <summary>
	/// Corner positions relative to the block, used for slime trails. They are static and shared,
	/// so they must only ever be read through copies.
	/// </summary>
	private static Vector3 offsetRightBottom= new Vector3( 0.6680552f,-0.6819731f,DepthOffset);
	private static Vector3 offsetRightTop	= new Vector3( 0.612384f,  0.2783563f,DepthOffset);
	
	private static Vector3 offsetLeftBottom	= new Vector3(-0.3340275f,-0.6819731f,DepthOffset);
	private static Vector3 offsetLeftTop	= new Vector3(-0.3340275f,  0.2783563f,DepthOffset);
	/// <summary>
	/// Relies on Init having set m_blockOwner. Applies the same idle-trail rule as OnStateChange,
	/// but reads the current state because no transition is given.
	/// </summary>
	override public void Load(BtmBlockBase.FrameArchive frame) {

		if (m_owner.Level == null || m_blockOwner.State == BtmBlockBase.eBlockState.BS_MouthAttracted)
			checkIdleTrailDestroyed();
		else
			checkIdleTrailCreated();
	}
	override public void DestroyImmediate ()
	{
		// Slime trails are removed before the idle trail.
		checkDestroyAllHandlers();
		checkIdleTrailDestroyed();
	}
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected override void Init() 
	{
		// Direct cast: the owner must be a BtmBlockBase, or Init throws InvalidCastException.
		m_blockOwner = (BtmBlockBase)m_owner;
		if (m_owner.Level != null)
			checkIdleTrailCreated();
	}
	public override void OnEnterPool() 
	{
		checkDestroyAllHandlers();
		checkIdleTrailDestroyed();
	}

	private void checkDestroyAllHandlers()
	{
		checkHandlerDestroy(ref feedbackSlimeTrail1H);
		checkHandlerDestroy(ref feedbackSlimeTrail2H);
	}
	
	///------------------------------------------------
	/// CONTACT 
	///------------------------------------------------
	public override void OnElementContact( ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry )
	{
		base.OnElementContact( _sourceOrNil, _element, _dirx, _diry );
		if( _element == eElement.Fire ||
			_element == eElement.LaserBeam )
		{
			m_owner.Material = eMaterial.Cloud;
			// The effect is pushed 12 units toward the camera so it draws in front of the block.
			Manager.feedback.play(FeedbackBank.block.iceToCloud,m_owner.getScreen(),m_owner.position+new Vector3(0,0,-12),m_owner);
		}

	}

	private void checkIdleTrailCreated()
	{
		// At most one idle trail exists at a time; repeated calls do nothing.
		if (iceIdleTrail == null)
		{
			iceIdleTrail = Manager.feedback.play(FeedbackBank.block.iceIdleTrail, m_owner.getScreen(), m_owner.position,m_owner);
			iceIdleTrail.AttachTo(m_owner.VisualBase,new Vector3(0,0,-.05f));
			// A zero z scale flattens the particles onto the block plane.
			iceIdleTrail.particle.scale = new Vector3(1,1,0);
			iceIdleTrail.particle.ForceRestart();
		}
	}

	private void checkIdleTrailDestroyed()
	{
		if (iceIdleTrail != null)
		{
			iceIdleTrail.Unattach();
			Manager.feedback.stop(ref iceIdleTrail);
		}
	}
	
	/// <summary>
	/// Checks the incoming state, not the current one, because the transition may not be applied
	/// yet.
	/// </summary>
	public override void OnStateChange(BtmBlockBase.eBlockState _previousState, BtmBlockBase.eBlockState _nextState)
	{
		if (m_owner.Level == null || _nextState == BtmBlockBase.eBlockState.BS_MouthAttracted)
			checkIdleTrailDestroyed();
		else
			checkIdleTrailCreated();

		// Outside a level no slime trail may survive.
		if (m_owner.Level == null)
		{
			checkDestroyAllHandlers();
			return;
		}
		// A block with no movement direction has no leading edge, so both slime trails go. The
		// idle trail is left as decided above.
		if (m_blockOwner.Dirx == 0 && m_blockOwner.Diry == 0)
		{
			checkDestroyAllHandlers();
			return;
		}
	}

	public override void OnGridAlignMove(int _dirx, int _diry)
	{
		// A zero direction gives no cells to inspect and no orientation.
		if (_dirx == 0 && _diry == 0)
			return;
		
		/*
cbloc1       cbloc2
 +           +
| |---------| |
| | Slider  | |
| |---------| |
 +           +
MOVE /\
      || 
      dirx,diry
look for a block in the direction of movement, if found it's a slime : cloud1 target is slime, cloud 2 is nothing
then look for a perpendicular nieghbor, on which side is located cbloc1, if found it's a slime cloud1 target is slime
same for cbloc2 on the opposite side

		*/
		
		bool bLast1 = feedbackSlimeTrail1H != null && feedbackSlimeTrail1H.particle.ParticleSystem.enableEmission;
		bool bLast2 = feedbackSlimeTrail2H != null && feedbackSlimeTrail2H.particle.ParticleSystem.enableEmission;		
		
		// Looks at a cell diagonally ahead. Moving right (dirx 1, diry 0) checks row +1, column
		// +1. Moving dirx 0, diry 1 checks row +1, column +1.
		ActorBase ab = m_owner.Level.GetActorAt(m_owner.LayerID, m_owner.GlobalLiID + _diry+_dirx, m_owner.GlobalCoID + _dirx+_diry); 
		if (ab != null && ActorBase.IsMaterialSlime(ab.Material) )
			checkHandlerCreated(ref feedbackSlimeTrail1H, FeedbackBank.block.iceSlimeContactTrail);
		else
			checkHandlerDestroy(ref feedbackSlimeTrail1H);

		// Looks at the mirrored diagonal. Moving right checks row -1, column +1. For dirx 0, diry
		// 1 it checks row +1, column -1.
		ab = m_owner.Level.GetActorAt(m_owner.LayerID, m_owner.GlobalLiID + _diry - _dirx, m_owner.GlobalCoID + _dirx - _diry);
		if (ab != null && ActorBase.IsMaterialSlime(ab.Material))
			checkHandlerCreated(ref feedbackSlimeTrail2H, FeedbackBank.block.iceSlimeContactTrail);
		else
			checkHandlerDestroy(ref feedbackSlimeTrail2H);

		checkSlimeSplashOrientation(_dirx, _diry);

		bool bNew1 = feedbackSlimeTrail1H != null && feedbackSlimeTrail1H.particle.ParticleSystem.enableEmission;
		bool bNew2 = feedbackSlimeTrail2H != null && feedbackSlimeTrail2H.particle.ParticleSystem.enableEmission;		
		checkStart(bLast1,bNew1,feedbackSlimeTrail1H);
		checkStart(bLast2,bNew2,feedbackSlimeTrail2H);
		
		
	}
	
	/// <summary>
	/// Restarts only on an off-to-on change. handler is never null when _activeNew is true, because
	/// _activeNew was computed from a non-null handler.
	/// </summary>
	private void checkStart(bool _activeOld,bool _activeNew, FeedbackManager.LoopInstance handler)
	{
		if (_activeOld != _activeNew && _activeNew)
			handler.particle.ForceRestart();
	}

	private void checkSlimeSplashOrientation(int _dirx, int _diry)
	{
		if (feedbackSlimeTrail1H==null && feedbackSlimeTrail2H==null) 
			return;
		
		if (_dirx == 0 && _diry == 0)
			return;
		
		Vector3 dir;
		Vector3 offset;
		Vector3 offsetOther;
		// Ids 0 and 1 put both trails on the top or bottom edge, rotated 90 degrees about z. Id 3
		// puts them on the right edge and any other id on the left edge, both unrotated.
		int dirId = ActorBase.DirIdFromDirxDiry(_dirx,_diry);
		switch (dirId)
		{
		case 0:
			// Vector3 is a struct, so offset is a copy and the += below leaves the static corners
			// unchanged. For id 0 the trail ends at (-0.334, 0.478, -30).
			offset = offsetLeftTop;
			offsetOther = offsetRightTop;
			dir = new Vector3(0,0,90.0f);
			offset.y+=PositionOffsetY;
			offsetOther.y+=PositionOffsetY;
			break;
			
		case 1:
			offset = offsetLeftBottom;
			offsetOther = offsetRightBottom;
			dir = new Vector3(0,0,90.0f);
			offset.y-=PositionOffsetY;
			offsetOther.y-=PositionOffsetY;
			break;
			
		case 3:
			offset = offsetRightTop;
			offsetOther = offsetRightBottom;
			dir = new Vector3(0,0,0);
			offset.x+=PositionOffsetX;
			offsetOther.x+=PositionOffsetX;
			break;
			
		default:
			offset = offsetLeftBottom;
			offsetOther = offsetLeftTop;
			dir = new Vector3(0,0,0);
			offset.x-=PositionOffsetX;
			offsetOther.x-=PositionOffsetX;
			break;
		}

		if (feedbackSlimeTrail1H != null && feedbackSlimeTrail1H.particle != null)
		{
			feedbackSlimeTrail1H.particle.localPosition = offset;
			feedbackSlimeTrail1H.particle.localRotation = dir;
		}
		if (feedbackSlimeTrail2H != null && feedbackSlimeTrail2H.particle != null)
		{
			feedbackSlimeTrail2H.particle.localPosition = offsetOther;	
			feedbackSlimeTrail2H.particle.localRotation = dir;
		}
	}
	
	private void checkHandlerCreated(ref FeedbackManager.LoopInstance handler, FeedbackLoop feedback)
	{
		// Outside a level, creation is refused and any existing trail is removed instead.
		if (m_owner.Level == null)
		{
			checkHandlerDestroy(ref handler);
			return;
		}

		_createAndAttachTrail(ref handler, feedback);
	}
	
	private void checkHandlerDestroy(ref FeedbackManager.LoopInstance handler)
	{
		if (handler != null)
		{
			handler.Unattach();
			Manager.feedback.stop(ref handler);
		}
	}
	
	private void _createAndAttachTrail(ref FeedbackManager.LoopInstance handler, FeedbackLoop feedback)
	{
		if (handler == null)
		{
			handler = Manager.feedback.play(feedback, m_owner.getScreen(),m_owner.position,m_owner);
			// Attached 15 units in front of the visual, closer to the camera than the idle trail.
			handler.AttachTo(m_owner.VisualBase,new Vector3(0,0,-15));
			if (handler.particle != null)
			{
				handler.particle.scale = Vector3.one;
				handler.particle.ForceRestart();
			}
		}
	}
}
