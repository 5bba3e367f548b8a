using UnityEngine;

/// <summary>
/// Animation nodes played together, as one: a menu transition, a shot of a cinematic.
/// </summary>
public class AnimationGroup : BaseMonoBehaviour
{
    public AnimationNode[] nodes;

    /// <summary>The length of its longest node.</summary>
    public virtual float length
    {
        get
        {
            // 0 for an empty node array.
            float longest = 0f;
            foreach (AnimationNode node in nodes) longest = Mathf.Max(longest, node.length);
            return longest;
        }
    }

    public virtual bool isPlaying
    {
        get
        {
            foreach (AnimationNode node in nodes)
            {
                if (node.isPlaying) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// reverse and skipToEnd are passed unchanged to every node.
    /// </summary>
    public virtual void play(bool reverse = false, bool skipToEnd = false)
    {
        foreach (AnimationNode node in nodes) node.play(reverse, skipToEnd);
    }

    public virtual void goToStart()
    {
        foreach (AnimationNode node in nodes) node.goToStart();
    }

    public virtual void goToEnd()
    {
        foreach (AnimationNode node in nodes) node.goToEnd();
    }
}
