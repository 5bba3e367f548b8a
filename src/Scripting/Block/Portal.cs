using UnityEngine;

/// <summary>
/// A portal of the level: not in the grid (nothing collides with it), seen in game as in the editor,
/// known by the level portal manager
/// </summary>
public class Portal : InvisibleBlockBase {
	public string AnimIdle = "idle";

	public override void Init() {
		base.Init();
		if (m_level != null) {
			// Without a level the portal is not known to any manager.
			m_level.PortalManager.Add(this);
		}
	}

	public override void Start() {
		base.Start();
		// Shown even though it is an invisible block.
		Visible = true;
		Play(AnimIdle, false);
	}

	public override bool CanDoEditorCopyFrom(int _li, int _co) {
		return false;
	}

	public override void OnEditiorDestroyed() {
		base.OnEditiorDestroyed();
		m_level.PortalManager.Remove(this);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// Guards both level and manager, which may already be gone while the scene tears down.
		if (m_level != null && m_level.PortalManager != null) {
			m_level.PortalManager.Remove(this);
		}
	}
}
