using UnityEngine;

/// <summary>
/// The shield of a Psychobot: flashes on the side an actor hits it from (a block stopping on it, a door item, a canon projectile)
/// and tells the level the robot was shocked.
/// </summary>
public class PsychobotShield : MonoBehaviour
{
    public tk2dSprite Sprite;
    public float ImpulseTime = 0.3f;
    public float ImpulseOffset = 0.2f;
    public float SideCanonScale = 1.5f;

    protected float m_impulseTimeLeft = 0f;
    protected Vector3 m_impulseDir = Vector3.zero;
    protected float m_impulseScale = 1f;

    public Psychobot Owner { get; set; }

    /// <summary>
    /// The shield stays hidden until the first Impulse.
    /// </summary>
    void Awake()
    {
        _setVisible(false);
    }

    public void Impulse(ActorBase _from)
    {
        Impulse(_from, false);
    }

    /// <summary>
    /// _bSideCanon: hit by a block a canon shot from the side, a bigger flash
    /// </summary>
    public void Impulse(ActorBase _from, bool _bSideCanon)
    {
        m_impulseDir = Vector3.zero;
        if (_from != null)
        {
            // Unit direction from the owner toward the hitter in the xy plane; a hitter at the
            // owner's position, or none, gives no offset.
            m_impulseDir = _from.position - Owner.position;
            m_impulseDir.z = 0f;
            if (m_impulseDir.sqrMagnitude > 0f)
            {
                m_impulseDir.Normalize();
            }
        }
        m_impulseScale = _bSideCanon ? SideCanonScale : 1f;
        m_impulseTimeLeft = ImpulseTime;
        _setVisible(true);

        if (Owner.Level != null)
        {
            Owner.Level.NotifyPsychobotShockObservers(Owner);
        }
    }

    public void ForceHide()
    {
        m_impulseTimeLeft = 0f;
        _setVisible(false);
    }

    void Update()
    {
        if (m_impulseTimeLeft <= 0f)
        {
            return;
        }

        m_impulseTimeLeft -= Time.deltaTime;
        if (m_impulseTimeLeft <= 0f)
        {
            ForceHide();
            return;
        }

        // t falls from 1 to 0. Example with ImpulseTime 0.3, ImpulseOffset 0.2 and SideCanonScale
        // 1.5 at 0.15 s left: t 0.5, offset 0.1 toward the hitter, scale 1.25, alpha 0.5.
        float t = m_impulseTimeLeft / ImpulseTime;
        Vector3 local = m_impulseDir * (ImpulseOffset * t);
        local.z = -0.1f;
        transform.localPosition = local;
        float scale = Mathf.Lerp(1f, m_impulseScale, t);
        transform.localScale = new Vector3(scale, scale, 1f);
        if (Sprite != null)
        {
            Sprite.color = Sprite.color.a(t);
        }
    }

    protected void _setVisible(bool _bVisible)
    {
        if (Sprite != null)
        {
            Sprite.Visible = _bVisible;
        }
    }
}
