/*
 * Lets an animation event play the feedback that ScreenLevelEnd stored last.
 */
using UnityEngine;

public class ScreenLevelEndAnimationBridge : MenuAnimationBridge
{
	protected void playFeedbackMemoryBlock()
	{
		Manager.feedback.play(ScreenLevelEnd.feedbackMemoryBlock);
	}
}
