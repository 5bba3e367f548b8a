using UnityEngine;

/// <summary>
/// The snore feedback of a Psychobot left idle (gameplay table: PsychobotUseSnooze, PsychobotSnoozeTime):
/// the snore node loops until the robot moves again
/// </summary>
public class SnoreAnimationPlayer : NodeAnimationPlayer
{
    public AnimationPlayerNode nodeSnore;

    protected bool m_bSnoring = false;

    public bool Snoring
    {
        get { return m_bSnoring; }
    }

    public void StartSnore()
    {
        m_bSnoring = true;
        Play(nodeSnore);
    }

    public void StopSnore()
    {
        m_bSnoring = false;
        // PlayOut lets the running snore node finish instead of cutting it, while Snoring reads
        // false at once.
        StopLastUberNode(StopMode.PlayOut);
    }
}
