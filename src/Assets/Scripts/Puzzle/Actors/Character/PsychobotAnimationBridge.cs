using UnityEngine;

/// <summary>
/// Sits on an animated model (Psychobot, canon): links the model (and its Animation) to the actor owning it
/// </summary>
public class PsychobotAnimationBridge : MonoBehaviour
{
    /// <summary>
    /// Psychobot assigns itself here when its animated model is instantiated.
    /// </summary>
    public ActorBase m_actor;
}
