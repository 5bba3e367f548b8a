/*
 * Each shield is a looping feedback effect attached to an actor's visual, kept in a list with its
 * start and fade times. StartAttractionShield replaces any shield already on that actor. Each
 * later UpdateAttractionShield call grows the shield and leans it. StopAttractionShield or
 * StopShield ends it, and OnLevelUnloaded ends all of them at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shields around the actors a canon (or a mouth) attracts:
/// the shield grows in, follows the actor leaning toward its attractor, and stops when the actor is collected.
/// </summary>
public class RejectCanonShieldManager
{
    protected class Shield
    {
        public ActorBase actor;
        public float startTime;
        public float fadeTime;
        public FeedbackManager.LoopInstance loop;
    }

    protected const float ShieldDepth = -0.08f;
    protected const float ShieldLean = 0.5f;

    protected BtmMain m_main;
    protected List<Shield> m_shields = new List<Shield>(4);

    public RejectCanonShieldManager(BtmMain _main)
    {
        m_main = _main;
    }

    public void StartAttractionShield(float _fadeTime, ActorBase _actor, ActorBase _attractor)
    {
        // This keeps at most one shield per actor: the old one is stopped instantly before the new
        // one is added.
        StopShield(_actor);

        Shield shield = new Shield();
        shield.actor = _actor;
        shield.startTime = Time.time;
        shield.fadeTime = _fadeTime;
        shield.loop = Manager.feedback.play(FeedbackBank.block.blockMagnetAttracted, _actor.getScreen(), _actor.position, _actor);
        if (shield.loop != null)
        {
            shield.loop.AttachTo(_actor.VisualBase, new Vector3(0, 0, ShieldDepth));
            // The shield starts at zero size, and UpdateAttractionShield grows it.
            shield.loop.particle.scale = Vector3.zero;
        }
        m_shields.Add(shield);
    }

    /// <summary>
    /// _scale: size of the attracted actor, (_deltax, _deltay): from the actor to its attractor
    /// </summary>
    public void UpdateAttractionShield(ActorBase _actor, float _scale, float _deltax, float _deltay)
    {
        Shield shield = _find(_actor);
        if (shield == null || shield.loop == null)
        {
            return;
        }

        // fade goes from 0 to 1 over fadeTime since the start, and a fadeTime of zero or less
        // gives full size at once. For example, with fadeTime 0.5, 0.25 s in and _scale 0.8, the
        // scale is 0.4.
        float fade = shield.fadeTime > 0f ? Mathf.Clamp((Time.time - shield.startTime) / shield.fadeTime, 0f, 1f) : 1f;
        float scale = _scale * fade;
        shield.loop.particle.scale = new Vector3(scale, scale, 0f);

        Vector3 lean = new Vector3(_deltax, _deltay, 0f);
        // The lean is capped at length 1 and shrinks as the actor's scale grows. Deltas (3, 4)
        // normalize to (0.6, 0.8); with _scale 0.5 they become (0.15, 0.2), and at _scale 1 the
        // shield sits centred.
        if (lean.sqrMagnitude > 1f)
        {
            lean.Normalize();
        }
        lean *= ShieldLean * (1f - _scale);
        lean.z = ShieldDepth;
        shield.loop.AttachTo(_actor.VisualBase, lean);
    }

    /// <summary>
    /// _bInstant: the shield leaves the actor at once, else it ends attached to it
    /// </summary>
    public void StopAttractionShield(ActorBase _actor, bool _bInstant)
    {
        // It walks backwards so that RemoveAt skips no entry.
        for (int i = m_shields.Count - 1; i >= 0; --i)
        {
            Shield shield = m_shields[i];
            if (shield.actor == _actor)
            {
                _stop(shield, _bInstant);
                m_shields.RemoveAt(i);
            }
        }
    }

    public void StopShield(ActorBase _actor)
    {
        for (int i = m_shields.Count - 1; i >= 0; --i)
        {
            if (m_shields[i].actor == _actor)
            {
                _stop(m_shields[i], true);
                m_shields.RemoveAt(i);
            }
        }
    }

    public void OnLevelUnloaded()
    {
        for (int i = 0; i < m_shields.Count; ++i)
        {
            _stop(m_shields[i], true);
        }
        m_shields.Clear();
    }

    protected Shield _find(ActorBase _actor)
    {
        for (int i = 0; i < m_shields.Count; ++i)
        {
            if (m_shields[i].actor == _actor)
            {
                return m_shields[i];
            }
        }
        return null;
    }

    protected void _stop(Shield _shield, bool _bInstant)
    {
        if (_shield.loop != null)
        {
            if (_bInstant)
            {
                // Only an instant stop detaches the loop first; otherwise the loop ends still
                // attached to the actor.
                _shield.loop.Unattach();
            }
            Manager.feedback.stop(ref _shield.loop);
        }
    }
}
