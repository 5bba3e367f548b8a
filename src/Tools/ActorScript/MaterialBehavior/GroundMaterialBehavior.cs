/*
 * Material behavior that adds nothing: Init is empty and every hook keeps its base default.
 */
using UnityEngine;

public class GroundMaterialBehavior : MaterialBehavior
{
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected override void Init() {}
}
