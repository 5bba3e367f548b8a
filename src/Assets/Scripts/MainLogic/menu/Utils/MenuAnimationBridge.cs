/*
 * Gives animation events feedback calls that can fire in both directions or only when the
 * animation plays forward or reversed.
 */
using UnityEngine;

public class MenuAnimationBridge : BaseAnimationBridge
{
    /// <summary>
    /// True when any enabled animation state has a negative speed, which is how reversed playback
    /// shows up.
    /// </summary>
    private bool animIsReversed
    {
        get
        {
            foreach (AnimationState state in animation)
            {
                if (state.enabled && state.speed < 0) return true;
            }

            return false;
        }
    }

	protected void playFeedback(FeedbackOneshot _oneshot)
    {
        logAudioFeedback();
        Manager.feedback.play(_oneshot);
    }

    protected void playFeedbackForward(FeedbackOneshot _oneshot)
    {
        if (!animIsReversed)
        {
            logAudioFeedback();
            Manager.feedback.play(_oneshot);
        }
    }

    protected void playFeedbackReverse(FeedbackOneshot _oneshot)
    {
        if (animIsReversed)
        {
            logAudioFeedback();
            Manager.feedback.play(_oneshot);
        }
    }
}
