/*
 * Models a laser beam as a chain of segments, each drawn with a WindTrail. The root segment starts
 * at its owner block. When a segment ends on a mirror that reflects it, a child segment is created
 * or reused, starting at that mirror in the reflected direction. Callers query NeedExpands, which
 * also drives hiding and showing, and then call Expands. Expands casts the beam, positions the
 * trail, notifies the reached actor of contact changes and recurses into the child the same way.
 * EvaluateDistance walks the visible part of the chain.
 */
using System;
using UnityEngine;

public class LaserTrail
{
    protected const int BlockMirrorID = 8;

    /// <summary>
    /// Null for the root segment; each child points back to the segment whose mirror spawned it.
    /// </summary>
    protected LaserTrail m_parent;
    protected LaserTrail m_child;

    protected OrientedBlockWithSwitchElectricBase m_owner;
    /// <summary>
    /// Set to the owner by the constructor and replaced by Attach; children are attached to the
    /// mirror that spawned them.
    /// </summary>
    protected BtmBlockBase m_blockStart;
    
    protected Color m_color;
    protected Material m_material;
    protected float m_width;

    protected float m_uvScale = 1.0f;
    protected WindTrail m_trail;

    protected float m_uvScrollSpeed = 1f;
    protected float m_uvOffset = 0f;

    protected float m_glowSpeed = 20;
    protected float m_glowAmplitude = .2f;
    
    protected ActorBase m_reachedActor;

    protected BeamImpact m_endImpact;
    protected BeamImpact m_crossImpact;
    protected BeamImpact m_startImpact;

    protected bool m_bActive;

	protected int m_dirx;
	protected int m_diry;
	protected eDirection m_direction;

    /// <summary>
    /// Phase of the alpha pulse in radians. It is randomized on activation and advanced by
    /// m_glowSpeed per second in Expands.
    /// </summary>
    protected float m_glowTime;

	public LaserTrail(OrientedBlockWithSwitchElectricBase _owner, Color _color, float _width)
    {
        m_owner = _owner;
		m_blockStart = _owner;
        m_color = _color;
        m_width = _width;

        m_trail = new WindTrail(_owner, _width, _color, null);
        m_trail.SetScaleWidthTarget(0.0f, 0.0f, true);
        m_trail.Hide();
        m_uvScrollSpeed = BtmMain.Instance.GameplayTable.LaserScrollSpeed;
        _hideChildRecurse();
    }

	public eDirection AttachDirection => m_direction;

    public WindTrail Trail => m_trail;

    public bool Active
    {
        get
        {
            return m_bActive;
        }
        set
        {
            // Activating clears any reached actor, picks a random pulse phase in [0, 2π) and grows
            // the width to 1. Deactivating shrinks the width and clears the reached actor. It
            // hides the trail at once only if the shrink is already complete, then deactivates the
            // child, which cascades down the chain.
            if (m_bActive != value)
            {
                m_bActive = value;
                if (m_bActive)
                {
                    _setReachedActor(null);
                    m_glowTime = UnityEngine.Random.value * 2.0f * Mathf.PI;
                    m_trail.SetScaleWidthTarget(1.0f, BtmMain.Instance.GameplayTable.LaserScaleSpeedAppearing);
                    m_trail.Show();
                }
                else
                {
                    m_trail.SetScaleWidthTarget(0.0f, BtmMain.Instance.GameplayTable.LaserScaleSpeedDisappearing);
                    _setReachedActor(null);
                    if (m_trail.ScaleWitdhTargetReached())
                    {
                        m_trail.Hide();
                    }
                    if (m_child != null)
                    {
                        m_child.Active = false;
                    }
                }
            }
        }
    }

	public void SetImpact(BeamImpact _cross, BeamImpact _end, BeamImpact _start)
    {
        m_crossImpact = _cross;
        m_endImpact = _end;
        m_startImpact = _start;
    }

    public ActorBase ReachedActor => m_reachedActor;

	public void Attach(BtmBlockBase _actor, int _dirx, int _diry)
    {
        m_blockStart = _actor;
		m_dirx = _dirx;
		m_diry = _diry;
		m_direction = (eDirection)ActorBase.DirIdFromDirxDiry(m_dirx, m_diry);
		// Collapses the trail to zero length at the new start block until the next Expands
		// stretches it.
		m_trail.Join(m_blockStart.x, m_blockStart.y, m_blockStart.x, m_blockStart.y, 0, false);
    }

    public void SetColor(Color _color)
    {
        m_color = _color;
        m_trail.SetColor(_color);
        if (m_child != null)
        {
            m_child.SetColor(_color);
        }
	}

    /// <summary>
    /// Unlike color and UV scale, the material is not pushed to an existing child; children receive
    /// it when _checkChildCreated creates them.
    /// </summary>
    public void SetMaterial(Material _laserMaterial)
    {
        m_material = _laserMaterial;
        m_trail.SetMaterial(_laserMaterial);
    }

    public void SetUvScale(float _uvScale)
    {
        m_uvScale = _uvScale;
        m_trail.SetUVscale(_uvScale);
        if (m_child != null)
        {
            m_child.SetUvScale(_uvScale);
        }
    }

	/// <summary>
	/// Filter for the beam cast in Expands; it returns true for void water, glass, fence and actor
	/// IDs 30 and 16. It has side effects: void water sets goThroughWater for the current cast. A
	/// redirect block receives a laser contact each time the filter visits it, sent from
	/// m_blockStart, or from the owner if that is null.
	/// </summary>
	protected bool _filterReachedActor(ActorBase _actor)
	{
		if (_actor.Material == eMaterial.VoidWater)
        {
			goThroughWater = true;
            return true;
        }
        if (_actor.Material == eMaterial.Glass || _actor.Material == eMaterial.Fence)
        {
            return true;
        }
        if (_actor.ID == 30)//mirror light
        {
            return true;
        }
		if (_actor.ID == 16)//Redirect block
		{
			_actor.OnElementContact(m_blockStart ?? m_owner, eElement.LaserBeam, m_dirx, m_diry);

			return true;
		}
		return false;
	}

	/// <summary>
	/// Reset before each cast in Expands and read right after by CheckVoidOffset, so it reflects
	/// only the latest cast.
	/// </summary>
	bool goThroughWater;

    /// <summary>
    /// Getter with side effects, evaluated before each Expands. For a visible trail it lets
    /// AutoHide finish any shrink and returns whether the trail is still showing. A root whose
    /// trail has fully shrunk also clears its reached actor and force-hides the whole chain. A
    /// child with a hidden trail is shown again once it is active and its start block is standing
    /// and not shaking. An inactive child drops its reached actor.
    /// </summary>
    public bool NeedExpands
    {
        get
        {
            if (m_trail != null && m_trail.Visible)
            {
                bool bScaleHidden = m_trail.AutoHide();
                if (m_parent == null && bScaleHidden)
                {
                    _setReachedActor(null);
                    _hideChildRecurse(true);
                }
                return !bScaleHidden;
            }
            else if (m_parent != null)
            {
                if (m_trail.Visible)
                {
                    if (!m_blockStart.Standing || m_blockStart.Shaking)
                    {
                        m_trail.Hide();
                        _hideChildRecurse();
                        return false;
                    }
                }
                else if(Active)
                {
                    if (m_blockStart.Standing && !m_blockStart.Shaking)
                    {
                        m_trail.Show();
                        return true;
                    }
                }
                else
                {
                    _setReachedActor(null);
                }
            }
            return false;
        }
    }

    public void Expands()
    {
        if (m_trail != null && m_trail.Visible)
        {
			goThroughWater = false;

			ActorBase reachedActor = m_owner.Level.GetFirstActorInDirection(m_blockStart.GlobalLiID, m_blockStart.GlobalCoID, m_dirx, m_diry, null, 0, _filterReachedActor, true, false, m_blockStart);
            
            m_glowTime += Time.deltaTime * m_glowSpeed;
			// The alpha pulses between 1 - m_glowAmplitude and 1. With amplitude 0.2 it swings
			// from 0.8 to 1, and at 20 rad/s one pulse lasts about 0.31 s.
			m_color.a = 1.0f - ((Mathf.Sin(m_glowTime) * 0.5f + 0.5f) * m_glowAmplitude);

			m_trail.SetColor(m_color);
            m_uvOffset += Time.deltaTime * m_uvScrollSpeed;
            m_trail.SetUVoffset(m_uvOffset);

            // RAYCAST
            float xHit;
            float yHit;
            // Only the root draws a start impact; children begin at a mirror.
            BeamImpact startImpact = (m_parent == null ? m_startImpact : null);
            BeamImpact endImpact = m_endImpact;

                m_trail.CheckVoidOffset(goThroughWater);
            m_trail.SetCustomEndingDepth(0);
            if (m_parent == null)
            {
                m_trail.SetCustomStartingDepth(0);
            }

            if (reachedActor != null)
            {
                // A mirror that can reflect this direction ends the beam at its centre with the
                // cross impact, and the ending depth is set 0.01 below the mirror's z. For the
                // root, the starting depth is 0.02 below the owner's z when dirx < 0 or diry > 0,
                // and 0.04 above the mirror's z otherwise.
                if (reachedActor.Material == eMaterial.Mirror && ((BtmBlockLaserMirror)reachedActor).CanReflect(m_dirx, m_diry, false))
                {
                    if (m_parent == null)
                    {
                        float startZ = m_owner.VisualBase.position.z;
                        if (m_dirx < 0 || m_diry > 0)
                        {
                            m_trail.SetCustomStartingDepth(startZ - 0.02f);
                        }
                        else
                        {
                            m_trail.SetCustomStartingDepth(reachedActor.VisualBase.position.z + 0.04f);
                        }
                    }

                    xHit = reachedActor.x;
                    yHit = reachedActor.y;
                    endImpact = m_crossImpact;

                    m_trail.AddEndOffset(true);
                    m_trail.SetCustomEndingDepth(reachedActor.VisualBase.position.z - 0.01f);
                }
                else
                {
                    // Any other actor ends the beam where the ray meets its collider.
                    reachedActor.RayCastCollider(m_blockStart.x, m_blockStart.y, m_dirx, m_diry, out xHit, out yHit);
                    m_trail.AddEndOffset();
                }

                // Projects the hit onto the beam axis so the segment stays straight. From x 2 with
                // dirx 1, a hit at x 5 stays at 5; with dirx 0, a hit at x 2.3 snaps back to 2.
                xHit = Mathf.Abs(m_blockStart.x - xHit);
                yHit = Mathf.Abs(m_blockStart.y - yHit);
                xHit = m_blockStart.x + m_dirx * xHit;
                yHit = m_blockStart.y + m_diry * yHit;
            }
            else
            {
				// Nothing was hit, so the beam runs to the far bound of the last screen in its
				// direction, moving only along its axis. For example, start (4, 7) with dirx 1 and
				// bound 20 gives (20, 7). Without such a screen, the beam extends one full screen
				// width or height.
				var lastScreenInDir = m_owner.Level.GetLastScreenInDirection(m_blockStart.GlobalLiID, m_blockStart.GlobalCoID, m_dirx, m_diry);
                if (lastScreenInDir != null)
                {
					float boundInDir = lastScreenInDir.GetBoundInDirID(ActorBase.DirIdFromDirxDiry(m_dirx, m_diry));
                    float dcx = (boundInDir - m_blockStart.x) * Mathf.Abs(m_dirx);
					float dcy = (boundInDir - m_blockStart.y) * Mathf.Abs(m_diry);
                    xHit = m_blockStart.x + dcx;
                    yHit = m_blockStart.y + dcy;
                }
				else
				{
					xHit = m_blockStart.x + m_dirx * 1 * m_owner.Level.FullScreenW;
					yHit = m_blockStart.y + m_diry * 1 * m_owner.Level.FullScreenH;
				}
			}
            m_trail.Join(m_blockStart.x, m_blockStart.y, xHit, yHit, 0, false, endImpact, startImpact);
            
            // Contact and children are reworked only when the reached actor changes or when a
            // mirror's ability to reflect no longer matches whether the child is shown.
            if (m_reachedActor != reachedActor || _reachedActorNeedReflect(reachedActor))
            {
                _setReachedActor(reachedActor);

                if (m_reachedActor != null)
                {
                    if (m_reachedActor.ID == BlockMirrorID)
                    {
                        BtmBlockLaserMirror mirrorActor = (BtmBlockLaserMirror)m_reachedActor;

                        int outDirx = 0;
                        int outDiry = 0;
                        if (mirrorActor.Reflect(m_dirx, m_diry, ref outDirx, ref outDiry))
                        {
                            // The child is regrown from zero width and its own descendants are
                            // hidden. It then restarts at the mirror in the reflected direction.
                            _checkChildCreated();
                            _hideChildRecurse();
                            m_child.Attach(mirrorActor, outDirx, outDiry);
                            m_child.Trail.AddStartOffset(true);
                            m_child.Trail.SetCustomStartingDepth(mirrorActor.VisualBase.position.z - 0.01f);
                            m_child.Active = true;
                        }
                        else
                        {
                            _hideChildRecurse();
                        }
                    }
                    else
                    {
                        _hideChildRecurse();
                    }
                }
                else
                {
                    _hideChildRecurse();
                }
            }
        }
        if (m_child != null && m_child.NeedExpands)
        {
            m_child.Expands();
        }
    }

    /// <summary>
    /// True when a mirror can reflect but there is no visible child, or when a visible child exists
    /// but the mirror can no longer reflect.
    /// </summary>
    protected bool _reachedActorNeedReflect(ActorBase _actor)
    {
        if (_actor != null)
        {
            if (_actor.ID == BlockMirrorID)
            {
                BtmBlockLaserMirror mirrorActor = (BtmBlockLaserMirror)_actor;
                bool bCanReflect = mirrorActor.CanReflect(m_dirx, m_diry);
                if (m_child == null || !m_child.Trail.Visible)
                {
                    if (bCanReflect)
                    {
                        return true;
                    }
                }
                if (m_child != null && m_child.Trail.Visible)
                {
                    if (!bCanReflect)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

	protected void _setReachedActor(ActorBase reachedActor)
    {
		// An inactive segment can only clear its contact, never gain a new one.
		if (reachedActor != null && !this.Active)
		{
			return;
		}

        if (m_reachedActor != reachedActor)
        {
            // The old actor is told the contact ended, and a pass-through feedback is played for
            // the new actor (possibly null) before the new actor gets its contact start.
            if(m_reachedActor != null)
			{
                m_reachedActor.OnElementContactEnd(m_owner, eElement.LaserBeam);

				Manager.feedback.helperPlayPassThrough(reachedActor, m_owner, FeedbackBank.block.laserBlockPassThrough);
            }

            m_reachedActor = reachedActor;
            if (m_reachedActor != null)
            {
				m_reachedActor.OnElementContact(m_owner, eElement.LaserBeam, m_dirx, m_diry);
			}
        }

        // Every call with a current actor, whether it changed or not, also sends a continue event.
        if (m_reachedActor != null)
        {
            m_reachedActor.OnElementContactContinue(m_owner, eElement.LaserBeam, m_dirx, m_diry);
		}
    }

    protected void _checkChildCreated()
    {
        // Created lazily with the same owner, color and width. Children share the cross and end
        // impacts but get no start impact.
        if (m_child == null)
        {
			m_child = new LaserTrail(m_owner, m_color, m_width);
            m_child.m_parent = this;
			m_child.SetImpact(m_crossImpact, m_endImpact, null);
			m_child.SetMaterial(m_material);
			m_child.SetUvScale(m_uvScale);
        }
        // Snaps the width to 0 and then animates it back to 1, so a reused child regrows each time
        // it is reattached.
        m_child.Trail.SetScaleWidthTarget(0.0f, 0.0f, true);
        m_child.Trail.SetScaleWidthTarget(1.0f, BtmMain.Instance.GameplayTable.LaserScaleSpeedAppearing);
    }

    /// <summary>
    /// Deactivates every descendant. With _bForce, each one is also snapped to zero width, loses
    /// its reached actor and is hidden at once instead of shrinking.
    /// </summary>
    protected void _hideChildRecurse(bool _bForce = false)
    {
        if (m_child != null)
        {
            if(_bForce)
            {
                m_child.m_trail.SetScaleWidthTarget(0.0f, 0.0f, true);
                m_child._setReachedActor(null);
                m_child.m_trail.Hide();
            }
            m_child.Active = false;
            m_child._hideChildRecurse(_bForce);
        }
    }

    /// <summary>
    /// Returns float.MaxValue when there is no level, when the owner is outside the current screen,
    /// or when the root trail is hidden. Otherwise it returns the smallest distance from the node
    /// to any segment, walking children until the first hidden one.
    /// </summary>
    public float EvaluateDistance(AudioNode _node)
    {
        if (m_owner.Level == null || !m_owner.Level.CurrentScreen.Contains(m_owner.x, m_owner.y))
        {
            return float.MaxValue;
        }
        Psychobot player = m_owner.Level.Main.MainPlayer;

        float minDist = float.MaxValue;
        LaserTrail trailIt = this;
        while (trailIt != null && trailIt.Trail != null && trailIt.Trail.Visible)
        {
            WindTrail trail = trailIt.Trail;
            float dist = ActorBase.DistanceFromTrail(_node, trail.StartX, trail.StartY, trail.EndX, trail.EndY, trailIt.AttachDirection, player);
            if (dist < minDist)
            {
                minDist = dist;
            }
            trailIt = trailIt.m_child;
        }
        return minDist;
    }
}
