using UnityEngine;

/// <summary>
/// The snore feedback of a Psychobot left idle: after SnoreDelay seconds without moving, the snore node loops until the robot moves again
/// </summary>
public class SnoreAnimationPlayer : NodeAnimationPlayer
{
    public float SnoreDelay = 10f;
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
        StopLastUberNode(StopMode.PlayOut);
    }
}
