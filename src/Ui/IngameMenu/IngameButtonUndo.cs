/*
 * HUD button that rewinds to the last keyframe, also triggered by releasing U while usable.
 */
using UnityEngine;

public class IngameButtonUndo : IngameButton
{
	protected override void onButtonClicked ()
	{
		BtmRewind.instance.undoUntilLastKeyFrame();
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if (usable && Input.GetKeyUp(KeyCode.U))
			onButtonClicked();
	}
}
