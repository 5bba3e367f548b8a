/*
 * Passes green to the inherited gizmo drawing when this collider is selected.
 */
using UnityEngine;

public class BtmBeamBoxCollider : BtmBoxCollider {

	protected override void OnDrawGizmosSelected()
	{
		_drawGizmo( Color.green);
	}
	
}
