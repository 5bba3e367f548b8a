/*
 * Sand turns into Glass when Fire or LaserBeam touches it, and plays a sand-to-glass effect 12
 * units in front of the block. The check runs when a contact starts and again when it ends, so
 * either message alone is enough.
 */
using UnityEngine;

public class SandMaterialBehavior : MaterialBehavior
{
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected override void Init() {}
	public override void OnEnterPool() {}
	
	///------------------------------------------------
	/// CONTACT 
	///------------------------------------------------
	public override void OnElementContact( ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry )
	{
		base.OnElementContact( _sourceOrNil, _element, _dirx, _diry );
		_checkTurnIntoGlass(_element);
	}

	public override void OnElementContactEnd( ActorBase _sourceOrNil, eElement _element )
	{
		base.OnElementContactEnd( _sourceOrNil, _element );
		// A Fire or LaserBeam contact that only reports its end still converts the block.
		_checkTurnIntoGlass(_element);
	}
	
	private void _checkTurnIntoGlass( eElement _element )
	{
		if( _element == eElement.Fire ||
			_element == eElement.LaserBeam )
		{
			m_owner.Material = eMaterial.Glass;
			Manager.feedback.play(FeedbackBank.block.sandToGlass, m_owner.getScreen(), m_owner.position+new Vector3(0,0,-12), m_owner);
		}
	}
}
