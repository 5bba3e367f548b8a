/*
 * Material behavior whose only change is that canon projectiles are not retained.
 */
using UnityEngine;

public class VoidMaterialBehavior : MaterialBehavior
{
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected override void Init() {}
	public override bool RetainCanonProjectile() {return false;}
}
