using System.Collections;
using UnityEngine;

/// <summary>
/// An animation group that starts a delay after it is asked to play; played as a coroutine, or with a wait for its end.
/// </summary>
public class AnimationGroupWithDelay : AnimationGroup
{
    public float delay;

    private bool waiting;

    /// <summary>The delay, then the nodes.</summary>
    public override float length
    {
        get { return delay + base.length; }
    }

    public override bool isPlaying
    {
        get { return waiting || base.isPlaying; }
    }

    public override void play(bool reverse = false, bool skipToEnd = false)
    {
        // Stopped first, so a delayed start still pending cannot fire after this new play.
        stop();
        // skipToEnd ignores the delay and jumps at once.
        if (skipToEnd || delay <= 0f) base.play(reverse, skipToEnd);
        else StartCoroutine(playDelayed(reverse));
    }

    private IEnumerator playDelayed(bool _reverse)
    {
        waiting = true;
        yield return waitForSeconds(delay);
        waiting = false;
        base.play(_reverse, false);
    }

    /// <summary>Play, and wait for the end (yield the returned wait).</summary>
    public WaitForSeconds playAndWait(bool reverse = false)
    {
        play(reverse);
        // The length includes the delay and is read at the moment of the call. For example, a
        // delay of 0.5 s and a longest node of 1.2 s give a 1.7 s wait.
        return new WaitForSeconds(length);
    }

    /// <summary>A coroutine that plays and ends with the animation.</summary>
    public IEnumerator playCoroutine(bool reverse = false)
    {
        yield return playAndWait(reverse);
    }

    public IEnumerator playReversedCoroutine()
    {
        return playCoroutine(true);
    }

    /// <summary>The delayed start is called off and the nodes stop where they are.</summary>
    public void stop()
    {
        // Stops every coroutine started on this component, not only playDelayed.
        StopAllCoroutines();
        waiting = false;
        // Stops the node animations directly, leaving them at their current pose.
        foreach (AnimationNode node in nodes) node.animation.Stop();
    }

    public override void goToStart()
    {
        stop();
        base.goToStart();
    }

    public override void goToEnd()
    {
        stop();
        base.goToEnd();
    }
}
