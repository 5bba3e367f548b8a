/*
 * Shows a full-screen inspector for one actor: TweakActor stores the actor, builds a helper for it
 * and shows the menu, then OnGUI draws a Done button above the helper's fields.
 */
using UnityEngine;

public class BtmMenuTweak : BtmMenu
{
	protected ActorBase m_toTweak;
	
	protected BtmEditorDataAttributeTemplateHelper<ActorBase> m_uiHelper;

	public override void ManagedUpdate()
	{
		
	}

	public void TweakActor(ActorBase _actor)
	{
		m_toTweak = _actor;
		m_uiHelper = new BtmEditorDataAttributeTemplateHelper<ActorBase>(m_toTweak);
		Show();
	}

	protected override void _onShow()
	{
		// Restricts input to this menu's listener; _onHide passes null to lift the restriction.
		Manager.input.OnlyListener(m_listener);
	}

	protected override void _onHide()
	{
		m_toTweak = null;
		m_uiHelper = null;
		Manager.input.OnlyListener(null);
	}

	void OnGUI()
	{
		_pushScaleGUI();
		float width = _scaledScreenWidth();
		float height = _scaledScreenHeight();
		GUILayout.BeginArea(new Rect(0, 0, width, height));
		GUI.Box(new Rect(0, 0, width, height), string.Empty);
		GUILayout.BeginHorizontal();
		_scaleDownGUI();
		if (GUILayout.Button("Done"))
		{
			Hide();
		}
		_scaleUpGUI();
		GUILayout.EndHorizontal();

		// _onHide clears the helper, so this check skips the fields once the menu is hidden.
		if (m_uiHelper != null)
		{
			m_uiHelper.CustomAttributeOnInspectorGUI(false);
		}

		GUILayout.EndArea();
		_popScaleGUI();
	}
}
