//
// Changelog  ---------------------
// 
//  1/12/2013: created
//  1/02/2013: added next/previous actor
// 
// --------------------------------
// status : 100%
// global view on editor controllers
//

using UnityEngine;

/// <summary>
/// Builds the editor's row of HUD buttons and a slot between the previous and next actor buttons
/// where the current actor is drawn. It exposes each button through a read-only property and calls
/// an optional callback when button state should be refreshed.
/// </summary>
public class BtmEditorView : BtmHudItem
{
	//
	// Buttons Section
	//
	protected BtmMenuButton m_playEditButton;
	protected BtmMenuButton m_addDeleteButton;
	protected BtmMenuButton m_tweakButton;
	protected BtmMenuButton m_pickButton;
	protected BtmMenuButton m_nextActor;
	protected BtmMenuButton m_previousActor;
	protected BtmMenuButton m_loadMenu;
	protected BtmMenuButton m_centerCamera;

	protected ActorBase m_currentActor = null;

	public delegate void OnUpdateButtonState();
	/// <summary>
	/// Runs only from _updateButtonsState, and only when non-null; the write-only
	/// UpdateButtonStateCallback property sets it, and assigning null turns it off.
	/// </summary>
	protected OnUpdateButtonState m_updateButtonStateCallback = null;

	public BtmEditorView(BtmHud _hud, BtmHudItem _parent)
		: base("editorView", _hud, _parent)
	{
		// Every button except next and previous actor uses this background; those two are built
		// with null instead.
		GameObject buttonAsset = BtmMain.Instance.GameplayTable.m_defaultBlockPalette.m_hudButtonBackground;

		m_playEditButton = new BtmMenuButton(_hud, this, 5f, 0, buttonAsset);
		// Toggle is enabled (true) for the four mode buttons, but the load and center-camera
		// buttons pass false.
		m_playEditButton.SetToggleProperty(true, "play", "edit");
		m_playEditButton.Text = "Pl";
		m_playEditButton.SetBackgroundColor(Color.red);

		m_addDeleteButton = new BtmMenuButton(_hud, this, 5f, 0, buttonAsset);
		m_addDeleteButton.SetToggleProperty(true, "add", "delete");
		m_addDeleteButton.Text = "Add";
		m_addDeleteButton.SetBackgroundColor(Color.green);

		m_tweakButton = new BtmMenuButton(_hud, this, 5f, 0, buttonAsset);
		m_tweakButton.SetToggleProperty(true, "param_on", "param_off");
		m_tweakButton.Text = "Twk";
		m_tweakButton.SetBackgroundColor(Color.gray);

		m_pickButton = new BtmMenuButton(_hud, this, 5f, 0, buttonAsset);
		m_pickButton.SetToggleProperty(true, "copy_on", "copy_off");
		m_pickButton.Text = "Cpy";
		m_pickButton.SetBackgroundColor(Color.gray);


		m_nextActor = new BtmMenuButton(_hud, this, 5f, 0, null);
		m_nextActor.Text = ">";
		m_nextActor.SetBackgroundColor(Color.black);

		m_previousActor = new BtmMenuButton(_hud, this, 5f, 0, null);
		m_previousActor.Text = "<";
		m_previousActor.SetBackgroundColor(Color.black);

		m_loadMenu = new BtmMenuButton(_hud, this, 5f, 0, buttonAsset);
		m_loadMenu.SetToggleProperty(false, "saveload", "saveload");
		m_loadMenu.Text = "L";
		m_loadMenu.SetBackgroundColor(Color.gray);

		m_centerCamera = new BtmMenuButton(_hud, this, 5f, 0, buttonAsset);
		m_centerCamera.SetToggleProperty(false, "layer1", "layer2");
		m_centerCamera.Text = "C";
		m_centerCamera.SetBackgroundColor(Color.gray);

		// Starts hidden, and _onShow does not show it, so showing this view leaves it hidden.
		m_centerCamera.Hide();

		// Called only after all eight buttons exist, because _positionnate places every one of
		// them.
		_positionnate();
	}

	public BtmMenuButton PlayEditButton { get { return m_playEditButton; } }

	public BtmMenuButton AddDelButton { get { return m_addDeleteButton; } }

	public BtmMenuButton TweakButton { get { return m_tweakButton; } }

	public BtmMenuButton PickButton { get { return m_pickButton; } }

	public BtmMenuButton CenterCameraButton { get { return m_centerCamera; } }

	public BtmMenuButton NextActorButton
	{
		get
		{
			return m_nextActor;
		}
	}

	public BtmMenuButton LoadMenuButton
	{
		get
		{
			return m_loadMenu;
		}
	}

	public BtmMenuButton PreviousActorButton
	{
		get
		{
			return m_previousActor;
		}
	}

	/// <summary>
	/// Passing null clears the current actor and moves nothing.
	/// </summary>
	public void SetCurrentActor(ActorBase _actor)
	{
		m_currentActor = _actor;

		if (_actor != null)
		{
			m_hud.ConfigureActorToBeInHud(_actor);

			// Centers the actor midway between the two arrow buttons' local positions: with
			// previous at x=-2 and next at x=4, x = -2 + (4 - -2) * 0.5 = 1.
			m_currentActor.x = m_previousActor.RootTR.localPosition.x + (m_nextActor.RootTR.localPosition.x - m_previousActor.RootTR.localPosition.x) * .5f;
			m_currentActor.y = m_previousActor.RootTR.localPosition.y;
			// The actor sits at z 0.4 and y level with the previous button.
			m_currentActor.z = 0.4f;

			Vector3 scale = m_currentActor.transform.localScale;
			// The scale is uniform at 0.7 on all three axes, whatever the actor's scale was
			// before.
			scale.x = 0.7f;
			scale.y = scale.x;
			scale.z = scale.x;

			m_currentActor.transform.localScale = scale;

			// Applies the x, y, z and scale written above to the actor.
			m_currentActor.ForceSyncTransform(false);
		}
	}

	// 
	// HudItem specific overload

	protected override void _onShow()
	{
		// The play/edit button is never shown or hidden here, and tweak is hidden in _onHide but
		// not shown again in this method.
		m_addDeleteButton.Show();
		m_pickButton.Show();
		m_previousActor.Show();
		m_nextActor.Show();
		m_loadMenu.Show();
	}

	protected override void _onHide()
	{
		m_addDeleteButton.Hide();
		m_tweakButton.Hide();
		m_pickButton.Hide();
		m_previousActor.Hide();
		m_nextActor.Hide();
		m_loadMenu.Hide();
	}

	protected override void _onDestroy()
	{
		// Destroys all eight buttons, including the hidden ones.
		m_addDeleteButton.Destroy();
		m_playEditButton.Destroy();
		m_tweakButton.Destroy();
		m_pickButton.Destroy();
		m_nextActor.Destroy();
		m_previousActor.Destroy();
		m_loadMenu.Destroy();
		m_centerCamera.Destroy();
	}

	public override void OnBorderAdjusted()
	{
		// Positions are constant values, so calling this again after a border change just
		// reapplies the same layout.
		_positionnate();
	}

	//
	// internal member

	protected void _updateButtonsState()
	{
		if (m_updateButtonStateCallback != null)
		{
			m_updateButtonStateCallback();
		}
	}

	protected void _positionnate()
	{
		m_playEditButton.SetPosition(5f, 5f);
		m_addDeleteButton.SetPosition(12f, 5f);
		m_pickButton.SetPosition(19f, 5f);

		// The arrow buttons mirror around 50: previous at 25, next at 100 - 25 = 75.
		float previousNextP = 25f;

		m_previousActor.SetPosition(previousNextP, 5f);
		m_nextActor.SetPosition(100 - previousNextP, 5f);
		m_loadMenu.SetPosition(81f, 5f);
		m_tweakButton.SetPosition(88f, 5f);
		m_centerCamera.SetPosition(95f, 5f);
	}

	public void SetText(string _text)
	{
	}

	//
	// Accessors

	public OnUpdateButtonState UpdateButtonStateCallback { set { m_updateButtonStateCallback = value; } }


}
