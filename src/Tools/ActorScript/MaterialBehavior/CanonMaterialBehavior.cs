/*
 * Material behavior whose Init does nothing, so every base hook keeps its default.
 */
using UnityEngine;

public class CanonMaterialBehavior : MaterialBehavior
{
	///------------------------------------------------
	/// LIFE TIME 
	///------------------------------------------------
	protected override void Init() {}
}
