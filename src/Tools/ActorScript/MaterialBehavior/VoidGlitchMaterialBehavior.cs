/*
 * Destroys a block that has just come to a standing state next to this material. It must have been
 * sliding and sit exactly one column away, or have been falling and sit exactly one row away.
 * Canon projectiles are not retained.
 */
using UnityEngine;

public class VoidGlitchMaterialBehavior : MaterialBehavior
{
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected override void Init() {}
	
	public override void OnContact( ActorBase _actor )
	{
		BtmBlockBase blockContact = _actor as BtmBlockBase;
		if( blockContact != null ) 
		{
			bool resOk = false;
			
			if (BtmBlockBase.IsStandingState(blockContact.State))
			{
				if (BtmBlockBase.IsSlidingState(blockContact.StateOld))
				{
					resOk = _tryDestroy( blockContact, true );
				}
			    // The falling test runs only if the sliding test did not already succeed.
			    if (!resOk && BtmBlockBase.IsFallingState(blockContact.StateOld))
				{
					resOk = _tryDestroy( blockContact, false );
				}
			}
		
			if( resOk ) 
			{
				blockContact.GppDestroy();
			}	
		}
	}
	
	protected bool _tryDestroy( BtmBlockBase _block, bool _bHorizontal )
	{
		// Only one axis is checked. A block at column 6 or column 4 beside an owner at column 5
		// gives dx*dx = 1 and passes, whatever its row.
		int dx = _block.GlobalCoID - m_owner.GlobalCoID;
		int dy = _block.GlobalLiID - m_owner.GlobalLiID;
		
		if( _bHorizontal ) 
			return (dx*dx==1); 
		else
			return (dy*dy==1);
	}
	
	public override bool RetainCanonProjectile() {return false;}
	
}
