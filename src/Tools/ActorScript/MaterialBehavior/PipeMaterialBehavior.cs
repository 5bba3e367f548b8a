/*
 * Magnet material that reacts to the MagnetBeam element.
 */
using UnityEngine;

public class PipeMaterialBehavior : MagnetCommonMaterialBehavior
{
	protected override eElement	GetFlyReactElement()
	{
		return eElement.MagnetBeam;
	}
}
