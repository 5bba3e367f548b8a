/*
 * Base for per-material reactions attached to an actor. Init(owner, material) stores the owner and
 * material id before running the subclass Init, so subclass Init can use m_owner.
 * PropagateContactMessage forwards this behavior's Element to a neighbour, passing the direction
 * as neighbour minus owner in grid columns and rows. Every other hook is a no-op or returns true
 * until a subclass overrides it.
 */
using UnityEngine;

public abstract class MaterialBehavior
{
	protected eMaterial	m_materialID;
	protected ActorBase	m_owner;
	private eElement	m_element;

	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected abstract void Init();

	public eElement ElementActive { get { return Element; } }

	protected eElement Element
	{
		get { return m_element; }
		set { m_element = value; }
	}

	public eMaterial MaterialID { get { return m_materialID; } }

	public void Init( ActorBase _owner, eMaterial _materialID )
	{
		m_owner = _owner;
		m_materialID = _materialID;
		// Must run last, since subclass Init reads m_owner.
		Init();
	}

	///------------------------------------------------
	/// CONTACT 
	///------------------------------------------------
	public void PropagateContactMessage( ActorBase _actor, bool _bEndContact )
	{
		// A behavior whose Element is None never sends contact messages.
		if( Element != eElement.None )
		{
			if( !_canPropagateElement(_actor) )
				return;

			if( _bEndContact )
				_actor.OnElementContactEnd( m_owner, Element );
			else
				_actor.OnElementContact( m_owner, Element, _actor.GlobalCoID - m_owner.GlobalCoID, _actor.GlobalLiID - m_owner.GlobalLiID );
		}
	}

	/// <summary>
	/// Subclasses can veto propagation to specific actors.
	/// </summary>
	protected virtual bool _canPropagateElement( ActorBase _actor ) { return true; }

	public virtual void OnContact( ActorBase _actor ) {}
	public virtual void OnElementContact( ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry ) {}
	public virtual void OnElementContactContinue( ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry ) {}

	public void OnContactReaction( ActorBase _sourceOrNil, eElement _element )
	{
		// A reaction carries no direction, so both components are 0.
		OnElementContact( _sourceOrNil, _element, 0, 0 );
	}

	public virtual void OnElementContactEnd( ActorBase _sourceOrNil, eElement _element ) {}

	///------------------------------------------------
	/// UPDATE 
	///------------------------------------------------
	public virtual void Update() {}
	public virtual void OnEnterPool() {}
	public virtual void OnMoveAcrossGridCell() {}
	public virtual void HandleMoveContinue( ActorBase _actor ) {}
	public virtual void CheckMaterialMove() {}
	public virtual void OnStateChange( BtmBlockBase.eBlockState _previousState, BtmBlockBase.eBlockState _nextState ) {}
	public virtual void OnGridAlignMove( int _dirx, int _diry ) {}
	/// <summary>
	/// By default canon projectiles are retained and the actor is collectable by the player.
	/// </summary>
	public virtual bool RetainCanonProjectile() { return true; }
	public virtual void Save( BtmBlockBase.FrameArchive frame ) {}
	public virtual void Load( BtmBlockBase.FrameArchive frame ) {}
	public virtual bool IsPlayerCollectable() { return true; }
	public virtual void DestroyImmediate() {}
	public virtual void OnGppDestroy() {}
}
