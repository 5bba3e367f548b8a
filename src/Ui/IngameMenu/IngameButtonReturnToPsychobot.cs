/*
 * HUD button that plays its GUI feedback and returns the camera to Psychobot.
 */
using UnityEngine;

public class IngameButtonReturnToPsychobot : IngameButton
{
	protected override void onButtonClicked ()
	{
		Manager.feedback.play( FeedbackBank.gui.guiReturnToPsy );
		BtmMain.Instance.MainCamera.ReturnToPsychobot();
	}
}
