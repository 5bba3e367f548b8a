/*
 * Base for blocks that register on the level screen covering their cell rather than on the level
 * itself. Each block caches that screen so that unregistering removes it from the same screen. Its
 * visual is kept at a fixed depth, and it is visible only in the level editor.
 */
using UnityEngine;

public abstract class InvisibleBlockBase  : ActorBase {


    protected void _checkRegister() {
    }

    private BtmLevelScreen m_lastRegisteredScreen;

    public override void Init() {
        _register();
    }

    protected override void _register() {
        if (m_bAllowRegister) {
            
            if (!m_bRegistered) {
                if (m_lastRegisteredScreen == null) {
                    // The screen is looked up once and cached. If the lookup returns null, the
                    // actor stays unregistered and a later call retries.
                    m_lastRegisteredScreen = m_level.GetScreenAtSafe(this.GlobalCellIDy, this.GlobalCellIDx);
                }
                if (m_lastRegisteredScreen != null) {
                    m_lastRegisteredScreen.RegisterActorAA(this);
                    m_bRegistered = true;
                }
            }
        }
        else {
            // Actors that may not register are still parented under the level root.
            if (m_level != null) {
                m_transform.parent = m_level.Root;
            }
        }
    }

    protected override void _unregister() {
        if(m_bAllowRegister && m_bRegistered) {
            if(m_lastRegisteredScreen != null) {
                m_lastRegisteredScreen.UnregisterActorAA(this);
                // Clearing the cache makes the next registration look up the screen again.
                m_lastRegisteredScreen = null;
                
            }
            m_bRegistered = false;
        }
    }

    protected override void _recomputeDepthPositionning() {
        if ( VisualBase != null ) {
            if ( m_level != null ) {
                var bkPos = this.m_position;
                // Depth is computed on a copy of the position with a factor of -0.6 on both axes,
                // and only the resulting z reaches the visual.
                float depthFactor = -0.6f;
                DepthSorter.ComputeDepth( 0, ref bkPos, depthFactor, depthFactor );
                m_shakePosition.z = bkPos.z;
                VisualBase.localPosition = m_shakePosition;
            }
            else {
                m_shakePosition.z = m_position.z;
                VisualBase.localPosition = m_shakePosition;
            }
        }
    }
    public override void Start()
    {
        base.Start();
        Visible = m_level.IsInEditMode();
    }

    
}
