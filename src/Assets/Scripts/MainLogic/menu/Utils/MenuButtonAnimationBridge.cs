/*
 * Lets a button's animation event play its click feedback when one is assigned.
 */
using UnityEngine;


public class MenuButtonAnimationBridge : MenuAnimationBridge
{
    public FeedbackOneshot clickFeedback;

	public void PlayClickFeedback()
	{
        if (clickFeedback != null)
            playFeedback(clickFeedback);
	}
}
