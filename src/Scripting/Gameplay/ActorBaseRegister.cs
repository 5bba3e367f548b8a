/*
 * Base for actors registered directly on the level. Init registers once, guarded by the registered
 * flag. Actors not allowed to register are only parented under the level root, and nothing happens
 * without a level.
 */
using UnityEngine;

public abstract class ActorBaseRegister : ActorBase{

    public override void Init() {
        _register();
    }

    protected override void _register(){
        if ( m_level != null ) {
            if(m_bAllowRegister) {
                if (!m_bRegistered) {
                    m_level.RegisterActor(this);
                    m_bRegistered = true;
                }
            }
            else {
                m_transform.parent = m_level.Root;
            }
        }
    }

    protected override void _unregister() {
        if(m_bAllowRegister && m_bRegistered) {
            m_level.UnregisterActor(this);
            m_bRegistered = false;
        }
    }
}
