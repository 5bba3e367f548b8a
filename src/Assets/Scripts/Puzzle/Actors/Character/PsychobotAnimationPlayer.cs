using UnityEngine;

/// <summary>
/// The animations of the Psychobot animated model, and the bones the game follows (body for the shadow, eye for the attraction anchor)
/// </summary>
public class PsychobotAnimationPlayer : NodeAnimationPlayer
{
    public Transform animationBoneBody;
    public Transform animationBoneEye;

    /// <summary>
    /// Played by Psychobot when shown and in MakePoseT.
    /// </summary>
    public AnimationPlayerNode nodeIdle;
}
