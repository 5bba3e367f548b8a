/*
 * Burning wood. Fire from another actor, LaserBeam, or TNTBlow when TNT cannot destroy the owner
 * lights the block. Fire from the owner itself lights it only when that contact ends. While lit,
 * Update adds elapsed time and drives the FireDecorator cursor from 0 to 1 over BurnDuration. It
 * then plays the end effect, destroys the owner, sends Fire contact-end to the four grid
 * neighbours and broadcasts a contact-end message. The decorator is instantiated once from the
 * level's decoration palette, parented to the block while lit, and parked under the pool transform
 * when stopped.
 */
using UnityEngine;

public class WoodMaterialBehavior : MaterialBehavior
{
	
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected override void Init() 
	{
		// Clears burn state on every Init so a reused behavior starts unlit.
		m_bFire = false;
		m_fireDurationElapsed = 0;
		m_propagateOnNextUpdate = false;
	}
	public override void OnEnterPool()
	{
		// Parks the decorator so it is kept for reuse instead of following the owner into the
		// pool.
		_stopFire();
	}
		
	///------------------------------------------------
	/// CONTACT 
	///------------------------------------------------
	public override void OnElementContact( ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry )
	{
		if( m_bFire==false )
		{
			if( _element == eElement.Fire )
			{
				if( _sourceOrNil==null || _sourceOrNil.ID!=m_owner.ID ) // to avoid endless loops
				{
					_startFire();
				}
			}
			else if( _element == eElement.LaserBeam )
			{
				_startFire();
			}
			else if( _element == eElement.TNTBlow )
			{
                // TNT destroys the owner outright when allowed; otherwise it only sets the wood
                // alight.
                if (m_owner.CanBeDestroyedByTNT)
				    m_owner.GppDestroy();
                else
                    _startFire();
			}
		}
		
		base.OnElementContact( _sourceOrNil, _element, _dirx, _diry );
	}
	
	public override void OnElementContactEnd( ActorBase _sourceOrNil, eElement _element )
	{
		// on exclut l interaction en mode "undo/rewind"
		if( BtmRewind.instance.isUndoingUntilLastKeyframe )
			return;
		
		if( m_bFire==false && _element==eElement.Fire )
		{
			// Only the owner's own Fire ending lights it here, the reverse of the start-contact
			// filter.
			if( _sourceOrNil != null && _sourceOrNil.ID == m_owner.ID )
			{
				_startFire();
			}
		}		
	}

	public override bool IsPlayerCollectable () 
	{
		// A burning block cannot be collected.
		return m_bFire == false;
	}

	///------------------------------------------------
	/// UPDATE 
	///------------------------------------------------
	public override void Update()
	{
		if( m_bFire )
		{
			m_fireDurationElapsed += BtmTime.frozenDeltaTime;
            if (m_fireDecorator != null)
                m_fireDecorator.UpdateCursor(Mathf.Clamp(m_fireDurationElapsed / BurnDuration, 0f, 1f));

			if( m_propagateOnNextUpdate==true )
			{
				// Sends only the Fire start. m_bFire is already true, so _propagate does not
				// return early.
				_propagate(false, true,false);
				m_propagateOnNextUpdate = false;
			}
			
            // Strictly greater, so the block burns slightly past 1.5 s before being destroyed.
            if( m_fireDurationElapsed > BurnDuration )
			{
				Manager.feedback.play(FeedbackBank.block.fireWoodEnd,m_owner.getScreen(),m_owner.position+new Vector3(0,0,-10),m_owner);
				m_owner.GppDestroy();
				// Neighbours are told the fire ended after the owner is destroyed, followed by the
				// general contact-end message.
				_propagate(false, false, true);
				m_owner.PropagateContactEndMessage(0,0);
			}
		}
	}
	
	///------------------------------------------------
	/// FUNCTIONS 
	///------------------------------------------------
	protected bool 				m_bFire;
	protected float				m_fireDurationElapsed;
	private bool				m_propagateOnNextUpdate;
    protected FireDecorator     m_fireDecorator;
	
	/// <summary>
	/// Does nothing on an unlit block unless _bForced is set. _bStart sends Fire contact and _bEnd
	/// sends Fire contact-end, to each of the four neighbours.
	/// </summary>
	protected void _propagate(bool _bForced, bool _bStart, bool _bEnd)
	{
		if( m_bFire==false && _bForced==false ) return;
		
		// The y cell id is used as the row and the x cell id as the column.
		int liid = m_owner.GlobalCellIDy;
		int coid = m_owner.GlobalCellIDx;

        for (int neighbourDir = 0; neighbourDir < 4; neighbourDir++) 
		{
            int dx = ActorBase.Neighbour[neighbourDir, 0];
            // Neighbour[dir, 0] offsets the row and Neighbour[dir, 1] offsets the column. They are
            // passed back as (dy, dx), column offset first, matching the base convention.
            int dy = ActorBase.Neighbour[neighbourDir, 1];

            {
                ActorBase ac = m_owner.Level.GetActorAt(m_owner.LayerID, liid + dx, coid + dy, null);
                // Unity's bool conversion skips both empty cells and destroyed actors.
                if (!ac)
                    continue;

                if (_bStart)
                    ac.OnElementContact(m_owner, eElement.Fire, dy, dx);
                if (_bEnd)
                    ac.OnElementContactEnd(m_owner, eElement.Fire);
            }
		}
	}
	
	protected void _startFire()
	{
		m_bFire = true;
		
		// generate the part we'll use to show that we have fire
        if (m_fireDecorator == null && m_owner.Level != null)
        {
            // The decorator is created at most once per behavior, and only while the owner is in a
            // level. It stays hidden until it is positioned.
            GameObject fireData = m_owner.Level.Main.GameplayTable.m_decorationPalette.GetItem(eDecoBranch.Fire);
            if (fireData != null)
            {
                m_fireDecorator = ((GameObject)GameObject.Instantiate(fireData, Vector3.zero, Quaternion.identity)).GetComponent<FireDecorator>();
                m_fireDecorator.Visible = false;
            }
        }

        if (m_fireDecorator != null)
        {
            // Attaches to the visual when there is one, otherwise to the actor's own transform.
            m_fireDecorator.Tr.parent = m_owner.VisualBase != null ? m_owner.VisualBase.transform : m_owner.transform;
            Vector3 fireDecoratorPosition = Vector3.zero;
            // A tiny negative z places the flames just in front of the block.
            fireDecoratorPosition.z = -0.0001f;
            m_fireDecorator.Tr.localPosition = fireDecoratorPosition;
            m_fireDecorator.Tr.localScale = Vector3.one;
            m_fireDecorator.Visible = true;
            
			m_fireDecorator.UpdateCursor(0);
            // Takes the owner's render layer so it draws with the block.
            m_fireDecorator.transform.setLayerRecursively(m_owner.gameObject.layer);
        }

        Manager.feedback.play(Manager.feedback.blockFeedbackBank.fireWoodStart, m_owner.getScreen(), m_owner.position, m_owner);
	}
	
	protected void _stopFire()
	{
		m_bFire = false;
		
        if (m_fireDecorator != null)
        {
			// The decorator is kept rather than destroyed, so the next _startFire reuses it.
			m_fireDecorator.Tr.parent = ActorBase.MaterialBehaviorPoolFactory.PoolTR;
            m_fireDecorator.Tr.localScale = Vector3.one;
            m_fireDecorator.Visible = false;
        }
	}

	override public void Save(BtmBlockBase.FrameArchive frame)
	{
		// Stores burn time in the shared helper slot; 0 means not burning.
		frame.materialBehaviorHelper = m_fireDurationElapsed;
	}
	
	override public void Load(BtmBlockBase.FrameArchive frame)
	{
		m_fireDurationElapsed = frame.materialBehaviorHelper;
		if (m_fireDurationElapsed > 0)
		{
			_startFire();
			// Sending Fire to neighbours is deferred to the next Update instead of happening
			// during Load.
			m_propagateOnNextUpdate = true;
            if (m_fireDecorator != null)
                m_fireDecorator.UpdateCursor(Mathf.Clamp(m_fireDurationElapsed / BurnDuration, 0f, 1f));
		}
		else
		{
			_stopFire();
			m_propagateOnNextUpdate = false;
		}
	}
	
    /// <summary>
    /// Seconds from lighting until the wood is destroyed.
    /// </summary>
    const float BurnDuration = 1.5f;
}
