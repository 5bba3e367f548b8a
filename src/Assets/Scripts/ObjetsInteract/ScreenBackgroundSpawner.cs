/*
 * Spawns a screen's background from the level's default palette, picked by ground skin, sub-skin
 * and background ID. Init attaches the spawner to the screen at its position, OnParamLoaded
 * creates the background, and changing IDBackground destroys the current instance and spawns the
 * new one. A single instance at a time is kept, parented under the spawner.
 */
using System;
using UnityEngine;

public class ScreenBackgroundSpawner : ActorBase {
    public int m_IDBackground = 0;

    protected ScreenBackground m_background = null;
    protected BtmLevelScreen m_screen = null;

    [BtmEditorData("IDBackground")]
    public int IDBackground {
        get { return m_IDBackground; }
        set {
            if (m_IDBackground != value) {
                // Number of backgrounds for the current skin and sub-skin, which bounds the valid
                // IDs.
                int count = m_level.Main.GameplayTable.m_defaultBackgroundPalette.GetBackgroundList(m_level.GroundSkin,m_level.SubSkinID).Length;
				
				// if the client is trying to set an out of bounds background, bounce back to valid range
				if (value < 0) {
					// With 5 backgrounds, setting -1 gives 4 and setting 5 gives 0, so stepping
					// past either end wraps around.
					m_IDBackground = count -1;
				}else
				if (value >= count) {
					m_IDBackground = 0;
				}else {
					m_IDBackground = value;
				}
				
                // Reached only when the assigned value differs, so setting the same ID keeps the
                // current instance.
                _onBackgroundIDchanged();
            }
        }
    }

    public BtmLevelScreen AttachedScreen { get { return m_screen; } }
    public ScreenBackground ScreenBackground { get { return m_background; } }
    public Color ScreenAmbiantColor { get { return m_level.Main.GameplayTable.m_defaultBackgroundPalette.GetBackgroundAmbiantColor(m_level.GroundSkin,m_level.SubSkinID); } }

    public void SpawnBackgroundIfNotCreated() {
        if(m_background == null) {
            _spawnBackground();
        }
    }

    public override bool CanDoEditorCopyFrom(int _li,int _co) {
        return false;
    }

    protected void _onBackgroundIDchanged() {

        if(m_background != null) {
            UnityEngine.Object.DestroyImmediate(m_background.gameObject);
            // Cleared so that the null guard in _spawnBackground does not skip creating the
            // replacement.
            m_background = null;
        }

        _spawnBackground();
    }

    protected void _spawnBackground() {
        if(m_background != null) return;

        ScreenBackground prefab = m_level.Main.GameplayTable.m_defaultBackgroundPalette.GetBackground(m_level.GroundSkin,m_level.SubSkinID,m_IDBackground);

        m_background = UnityEngine.Object.Instantiate(prefab) as ScreenBackground;
        m_background.Spawner = this;
        m_background.transform.parent = this.gameObject.transform;

        // m_screen stays null if Init found no screen at x,y.
        m_background.init(m_screen);
    }

    public override void Init() {
        base.Init();

        m_screen = m_level.GetScreenAtSafe(x,y);
        if(m_screen != null) {
            m_screen.AttachBackgroundSpawner(this);
        }
    }

    public override void OnParamLoaded () {
        _spawnBackground();
    }

    protected override void _recomputeDepthPositionning() {
    }

    protected override void _register() {
        // When registering is not allowed, the level does not track this spawner and only
        // reparents it under the level root.
        if(m_bAllowRegister) {
            if(!m_bRegistered) {
                m_level.RegisterActor(this);
                m_bRegistered = true;
            }
        }else {
            if(m_level != null) {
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
