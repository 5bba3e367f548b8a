using UnityEngine;

/// <summary>
/// The behaviour beside an Animation that its clips' events call. Set logAudio to learn which clip of which object plays
/// a sound.
/// </summary>
public class BaseAnimationBridge : BaseMonoBehaviour
{
    public bool logAudio;

    protected void logAudioFeedback()
    {
        // Does nothing unless logAudio is set in the inspector.
        if (!logAudio) return;

        // Every enabled state is logged, so clips playing at the same time each give a line.
        foreach (AnimationState state in animation)
        {
            if (state.enabled)
            {
                DebugExt.Log("audio feedback from '{0}', clip '{1}' at {2}s", name, state.name, state.time);
            }
        }
    }
}
