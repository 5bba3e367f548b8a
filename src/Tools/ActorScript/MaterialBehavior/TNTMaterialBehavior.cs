/*
 * TNT block with a fuse stored in m_timeBeforeExplode: -1 means unlit, and 0 to 2 means seconds
 * left. Fire, TNTBlow or LaserBeam lights an unlit fuse and starts a bip loop. Update counts the
 * fuse down and blinks the sprite between white and red, faster as time runs out. At zero it
 * explodes once the block is standing: it sends TNTBlow to the eight surrounding cells on its own
 * layer and on the player layer, destroys the block and plays the explosion. The fuse value is
 * saved and restored through the frame archive, and the bip loop follows it.
 */
using UnityEngine;

public class TNTMaterialBehavior : MaterialBehavior
{
	
	///------------------------------------------------
	/// LIFE TIME
	///------------------------------------------------
	protected BtmBlockBase	m_blockOwner;
	protected tk2dSprite	m_sprite;
    private FeedbackManager.LoopInstance bipFeedbackH;
	
	protected override void Init()
	{
		m_blockOwner = m_owner as BtmBlockBase;
		// The owner must be a BtmBlockBase whose visual carries a tk2dSprite; otherwise this
		// dereference fails.
		m_sprite = m_blockOwner.VisualBase.GetComponent<tk2dSprite>();
	}
	
	///-------------------------------------------------
	/// FUNCTIONS
	///-------------------------------------------------
	
protected static float m_TimeBeforeExplode = 2.0f;
	/// <summary>
	/// Blink speed at ignition; m_EndSpeed is the speed reached at zero.
	/// </summary>
	protected static float 	m_BeginSpeed = 5;
	protected static float 	m_EndSpeed = 20;
	protected static Color 	m_Color1 = Color.white;
	protected static Color 	m_Color2 = Color.red;
	
	/// <summary>
	/// Sentinel -1 means unlit. Comparisons use -0.5 and -0.1 instead of exact equality.
	/// </summary>
	protected float 	m_timeBeforeExplode = -1.0f;
	protected Color		m_blinkColor = Color.white;
	private float t;
	
	public override void OnEnterPool() {}
	public override void OnElementContact( ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry ) 
	{
		_checkStartIgnition(_element);
	}
	
	public override void OnElementContactEnd( ActorBase _sourceOrNil, eElement _element ) 
	{
		if( BtmRewind.instance.isUndoingUntilLastKeyframe )
			return;
		
		_checkStartIgnition(_element);
	}

	public override bool IsPlayerCollectable () 
	{
		// Collectable only while unlit. A block that is burning, or sitting at 0 waiting to stand,
		// cannot be collected.
		return m_timeBeforeExplode < -0.5f;
	}

	protected void _checkStartIgnition( eElement _element )
	{
		// Only an unlit fuse ignites, so further contacts do not reset a running countdown.
		if( m_timeBeforeExplode < -0.1f )
		{
			if( _element == eElement.Fire || 
				_element == eElement.TNTBlow ||
				_element == eElement.LaserBeam ) 
			{
				m_timeBeforeExplode = m_TimeBeforeExplode;
                _checkBipFeedbackCreated();
			}
		}
	}
	
	private void _checkBipFeedbackCreated()
	{
		// No bip loop for a block that is already being destroyed.
		if (m_blockOwner.State == BtmBlockBase.eBlockState.BS_Destroying)
			return;
		if (bipFeedbackH == null)
			bipFeedbackH = Manager.feedback.play(FeedbackBank.block.tntBip,m_owner.getScreen(),m_owner.position,m_owner);
	}
	
	private void _checkBipFeedbackDestroyed()
	{
		if (bipFeedbackH != null)
        {
			Manager.feedback.stop(ref bipFeedbackH);
        }
	}
	
	public override void OnGppDestroy()
	{
		_checkBipFeedbackDestroyed();
	}
	
	public override void DestroyImmediate()
	{
		_checkBipFeedbackDestroyed();
	}
	
	///------------------------------------------------
	/// UPDATE 
	///------------------------------------------------
	public override void Update()
	{
		// Active while the fuse is at 0 or above.
		if( m_timeBeforeExplode > -0.5f ) 
		{
			if( m_owner.Level==null )
			{
				// Leaving the level cancels the fuse; _updateColor then resets the sprite to
				// white.
				m_timeBeforeExplode = -1;
				_updateColor();
			} 
			else 
			{
				_updateColor();
				
				if( m_timeBeforeExplode > 0 )
				{
					m_timeBeforeExplode -= Time.deltaTime;
				}
				// A fuse that reaches zero while the block is not standing stays at 0 and explodes
				// on the first Update where it stands.
				if( m_timeBeforeExplode <= 0 )
				{
					m_timeBeforeExplode = 0;
					if( m_blockOwner.Standing )
					{
						// Clearing the fuse first stops later Updates from re-entering this
						// branch.
						m_timeBeforeExplode = -1.0f;
						_propagateBlow();
						m_blockOwner.GppDestroy();
						Manager.feedback.play(FeedbackBank.block.tntExplosion,m_owner.getScreen(),m_owner.position+new Vector3(0,0,-10),m_owner);	
						_checkBipFeedbackDestroyed();
					}
				}
			}
		}
	}
	
	private void _updateColor()
	{
		if (m_owner.Level != null)
		{
			// t runs from 1 at ignition to 0. At ignition the speed is Lerp(20, 5, 1) = 5 and the
			// elapsed time is 0, so cos gives 1 and the sprite is fully red. With 1 s left the
			// speed is 12.5.
			t = m_timeBeforeExplode/m_TimeBeforeExplode;
			float lerp = .5f+.5f*Mathf.Cos((m_TimeBeforeExplode-m_timeBeforeExplode)*Mathf.Lerp(m_EndSpeed, m_BeginSpeed, t));
			m_blinkColor = Color.Lerp(m_Color1,m_Color2,lerp);
            m_sprite.color = m_blinkColor;
		}
		else
		{
            m_sprite.color = m_Color1;
		}
	}

	public override void Save(BtmBlockBase.FrameArchive frame)
	{
		// The archive holds one float per frame. Wood uses the same slot for its own value.
		frame.materialBehaviorHelper = m_timeBeforeExplode;
	}
	
	public override void Load(BtmBlockBase.FrameArchive frame)
	{
		m_timeBeforeExplode = frame.materialBehaviorHelper;
		_updateColor();
		// The bip loop is brought back in line with the restored fuse.
		if (m_timeBeforeExplode < 0)
			_checkBipFeedbackDestroyed();
		else
			_checkBipFeedbackCreated();
	}

	///-------------------------------------------------
	/// PROPAGATION 
	///-------------------------------------------------
	protected void _propagateBlow()
	{
		int liid = m_blockOwner.GlobalLiID;
		int coid = m_blockOwner.GlobalCoID;
		
		// 3x3 neighbourhood without the centre, so 8 cells. The direction is passed with the
		// column offset first, then the row offset.
		for( int offLI=-1; offLI<=1; offLI++ )
		{
			for( int offCO=-1; offCO<=1; offCO++ )
			{
				if( offLI==0 && offCO==0 ) continue; // on passe
				// case on layer
				{
					BtmBlockBase block = m_owner.Level.GetActorAt( m_owner.LayerID, liid+offLI, coid+offCO, null ) as BtmBlockBase;
					if( block != null )
					{
						block.OnElementContact( m_owner, eElement.TNTBlow, offCO, offLI );
					}
				}
				
				// case on player layer
				{
					ActorBase ac = m_owner.Level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Player, liid+offLI, coid+offCO, null );
					if( ac != null )
					{
						ac.OnElementContact( m_owner, eElement.TNTBlow, offCO, offLI );
					}
				}
			}
		}
	}
}
